/*
 * Keeps a column of platforms spawning ahead of the climbing player, recycles those that drop
 * below the camera, and shows a height-based score. Start fills the pool and sets the next spawn
 * height. Each Update then spawns until that height is spawnAheadDistance above the player, hides
 * platforms below the view, and reloads the scene if the player's renderer leaves the orthographic
 * view. It then refreshes the score. currentYPosition is the shared next-spawn height, and every
 * spawn advances it by verticalSpacing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class PlatformSpawner : MonoBehaviour
{
    public GameObject platformPrefab;
    public Transform player;
    public Camera mainCamera;

    public int platformPoolSize = 10;
    public float platformWidth = 2f;
    public float verticalSpacing = 2f;
    public float startingVerticalOffset = 3f;
    public float spawnAheadDistance = 10f;
    public float despawnDistance = 2f;

    private List<GameObject> platforms;
    private float currentYPosition;
    private Renderer playerRenderer;
    public TextMeshProUGUI scoreText; // Reference to the UI Text element

    private float highestYReached;  // Track the player's maximum height
    private int score;              // Track the score based on height

    void Start()
    {
        platforms = new List<GameObject>();
        // The first platform sits startingVerticalOffset above the player; with the player at y=0,
        // offset 3 and spacing 2, platforms go at 3, 5, 7 and so on.
        currentYPosition = player.position.y + startingVerticalOffset;
        playerRenderer = player.GetComponent<Renderer>();

        if (playerRenderer == null)
        {
            Debug.LogError("Player GameObject must have a Renderer.");
            return;
        }

        // With a pool size of 10 this places platforms from y=3 to y=21 and leaves
        // currentYPosition at 23.
        for (int i = 0; i < platformPoolSize; i++)
        {
            SpawnPlatform();
        }

        UpdateScoreText();  // Initialize the score display
    }

    void Update()
    {
        // A loop rather than one call, so a big upward move fills every gap; with the player at 15
        // and spawnAheadDistance 10, spawning continues until the next height reaches 25 or more.
        while (currentYPosition < player.position.y + spawnAheadDistance)
        {
            SpawnPlatform();
        }

        CheckForPlatformsOutOfView();
        CheckForPlayerOutOfView();

        UpdateScore(); // Update the score based on player height
    }

    void SpawnPlatform()
    {
        float xPosition = GetVisibleXPosition();
        Vector3 spawnPosition = new Vector3(xPosition, currentYPosition, 0f);
        // A hidden pooled platform is reused first; a new instance is created and added to the
        // list only when every pooled platform is active.
        GameObject platform = GetInactivePlatform();

        if (platform == null)
        {
            platform = Instantiate(platformPrefab, spawnPosition, Quaternion.identity);
            platforms.Add(platform);
        }
        else
        {
            platform.transform.position = spawnPosition;
            platform.SetActive(true);
        }

        currentYPosition += verticalSpacing;
    }

    GameObject GetInactivePlatform()
    {
        foreach (GameObject platform in platforms)
        {
            if (!platform.activeSelf)
            {
                return platform;
            }
        }
        return null;
    }

    void CheckForPlatformsOutOfView()
    {
        // The bottom edge of an orthographic view is the camera centre minus orthographicSize,
        // which is the half-height.
        float cameraBottomY = mainCamera.transform.position.y - mainCamera.orthographicSize;

        foreach (GameObject platform in platforms)
        {
            // A platform is hidden only after its position falls more than despawnDistance below
            // the view; hidden platforms are what GetInactivePlatform hands back for reuse.
            if (platform.transform.position.y < cameraBottomY - despawnDistance && platform.activeSelf)
            {
                platform.SetActive(false);
            }
        }
    }

    void CheckForPlayerOutOfView()
    {
        float cameraTopY = mainCamera.transform.position.y + mainCamera.orthographicSize;
        float cameraBottomY = mainCamera.transform.position.y - mainCamera.orthographicSize;
        // The horizontal half-extent is orthographicSize times aspect; for example, size 5 at
        // aspect 1.6 gives 8 units on each side.
        float cameraLeftX = mainCamera.transform.position.x - mainCamera.orthographicSize * mainCamera.aspect;
        float cameraRightX = mainCamera.transform.position.x + mainCamera.orthographicSize * mainCamera.aspect;

        Bounds playerBounds = playerRenderer.bounds;

        // Game over triggers only when the whole bounds lie beyond one edge, so a player who is
        // partly visible still counts as in view.
        if (playerBounds.min.y > cameraTopY || playerBounds.max.y < cameraBottomY ||
            playerBounds.min.x > cameraRightX || playerBounds.max.x < cameraLeftX)
        {
            GameOver();
        }
    }

    // Update the score based on the player's height
    void UpdateScore()
    {
        if (player.position.y > highestYReached)
        {
            highestYReached = player.position.y;
            // The score is the best height floored to a whole number, so a best y of 7.8 shows as
            // 7.
            score = Mathf.Max(0, Mathf.FloorToInt(highestYReached));  // Update score based on height, ensuring it's non-negative
            UpdateScoreText();  // Refresh the score display
        }
    }

    // Function to update the score text on the UI
    void UpdateScoreText()
    {
        if (scoreText != null)
        {
            scoreText.text = score.ToString();
        }
    }

    void GameOver()
    {
        Debug.Log("Game Over!");
        Debug.Log("Final Score: " + score);

        // Reset the score before reloading the scene
        highestYReached = 0f;
        score = 0;
        UpdateScoreText();  // Update the UI with the reset score

        // Reloading the active scene rebuilds its objects, which starts a fresh run with a new
        // pool and score.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    float GetVisibleXPosition()
    {
        float cameraExtent = mainCamera.orthographicSize * mainCamera.aspect;
        float cameraLeftX = mainCamera.transform.position.x - cameraExtent;
        float cameraRightX = mainCamera.transform.position.x + cameraExtent;

        // Half the platform width is trimmed from each side so the whole platform fits in view;
        // with the camera at x=0, half-width 8 and width 2, x is picked from -7 to 7.
        return Random.Range(cameraLeftX + (platformWidth / 2), cameraRightX - (platformWidth / 2));
    }
}
