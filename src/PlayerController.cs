/*
 * Moves the player sideways from input, jumps automatically whenever ground is detected, and keeps
 * a persistent high score. FixedUpdate sets isGrounded from an overlap circle at groundCheck, and
 * the next Update uses it up by jumping. currentScore holds the best height reached. When it beats
 * the stored high score, the new value is saved to PlayerPrefs at once and shown rounded in
 * scoreText.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class PlayerController : MonoBehaviour
{
    public float moveSpeed = 5f;
    public float jumpForce = 10f;
    public float groundCheckRadius = 0.2f;
    public LayerMask groundLayer;
    public Transform groundCheck;
    private bool isGrounded;
    private Rigidbody2D rb;
    private Collider2D playerCollider;

    public TextMeshProUGUI scoreText;
    private float currentScore;
    private float highScore;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        playerCollider = GetComponent<Collider2D>();

        // Load high score from PlayerPrefs when the game starts
        highScore = PlayerPrefs.GetFloat("HighScore", 0f);
        UpdateScoreText();
    }

    void Update()
    {
        float moveInput = Input.GetAxis("Horizontal");
        // Horizontal velocity is replaced every frame, while vertical velocity is kept so gravity
        // and jumps carry on.
        rb.velocity = new Vector2(moveInput * moveSpeed, rb.velocity.y);

        if (isGrounded)
        {
            Jump();
        }

        // Update current score and high score
        currentScore = Mathf.Max(currentScore, transform.position.y);

        if (currentScore > highScore)
        {
            highScore = currentScore;
            PlayerPrefs.SetFloat("HighScore", highScore);
            PlayerPrefs.Save();
        }

        // Update score text UI
        UpdateScoreText();
    }

    void Jump()
    {
        // Setting vertical velocity directly gives every jump the same upward speed, however fast
        // the player was falling.
        rb.velocity = new Vector2(rb.velocity.x, jumpForce);
        // Cleared here so Update does not jump again until FixedUpdate detects ground again.
        isGrounded = false;
    }

    void UpdateScoreText()
    {
        // Only the high score is shown, rounded to the nearest whole unit.
        scoreText.text = "High Score: " + Mathf.RoundToInt(highScore);
    }

    IEnumerator DropThroughPlatform()
    {
        Collider2D platform = Physics2D.OverlapBox(transform.position, playerCollider.bounds.size, 0, LayerMask.GetMask("OneWayPlatform"));

        if (platform != null)
        {
            Physics2D.IgnoreCollision(playerCollider, platform, true);
            yield return new WaitForSeconds(0.2f);
            Physics2D.IgnoreCollision(playerCollider, platform, false);
        }
    }

    void FixedUpdate()
    {
        isGrounded = Physics2D.OverlapCircle(groundCheck.position, groundCheckRadius, groundLayer);
    }

    public void GameOver()
    {
        if (currentScore > highScore)
        {
            highScore = currentScore;
            PlayerPrefs.SetFloat("HighScore", highScore);
            PlayerPrefs.Save();
        }

        Debug.Log("Game Over! High Score: " + Mathf.RoundToInt(highScore));
    }

    void OnApplicationQuit()
    {
        // Save high score when the game is closed
        PlayerPrefs.SetFloat("HighScore", highScore);
        PlayerPrefs.Save();
    }
}
