/*
 * Logs a message when a collider tagged Player enters this trigger.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            Debug.Log("Player Hit Obstacle!");
        }
    }
}
