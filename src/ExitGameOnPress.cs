/*
 * Saves PlayerPrefs and quits the application when the top-row 0 key is pressed.
 */
using UnityEngine;

public class ExitGameOnPress : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            ExitGame();
        }
    }

    void ExitGame()
    {
        PlayerPrefs.Save();
        Debug.Log("Exiting game and saving...");
        Application.Quit();
    }
}
