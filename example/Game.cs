// The host's part, not the game: builds the one scene as the scripts expect it and runs the frames,
// a line of standard input a step (left N, right N, wait N, 0), printing a status line after each.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Static fields that the status line and the tests read; Build sets them anew each time scene 0
/// loads, so after a reload they point at the new objects.
/// </summary>
public static class Game
{
    public static GameObject player;
    public static Camera camera;
    public static TextMeshProUGUI scoreText, highScoreText;
    /// <summary>
    /// Set once in Load, so it outlives scene reloads; Build only reads its layer and hands it to
    /// the spawner.
    /// </summary>
    static GameObject platformPrefab;

    public static void Load()
    {
        // The platform prefab is an asset: made before the scene loads, so not part of it
        platformPrefab = new GameObject("Platform") { layer = LayerMask.NameToLayer("OneWayPlatform") };
        platformPrefab.AddComponent<Collider2D>().size = new Vector2(2f, 0.5f);
        SceneManager.scenes = new Action[] { Build };
        // LoadScene only marks the scene as pending, so Build runs and the static fields are
        // filled at the start of the first EngineLoop.Frame.
        SceneManager.LoadScene(0);
    }

    static void Build()
    {
        player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(0f, 1f, 0f);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Collider2D>();
        player.AddComponent<Renderer>();
        PlayerController controller = player.AddComponent<PlayerController>();
        controller.groundCheck = player.transform;
        // OneWayPlatform is index 1 in the stub's layer list, so the mask is 2; the floor shares
        // that layer and counts as ground too.
        controller.groundLayer = 1 << platformPrefab.layer;
        // The controller's scoreText is the text that Game calls highScoreText; the spawner gets a
        // separate text below.
        controller.scoreText = highScoreText = new GameObject("HighScoreText").AddComponent<TextMeshProUGUI>();

        camera = new GameObject("Main Camera").AddComponent<Camera>();
        // Portrait view: with the stub's orthographicSize of 5, the view reaches 5 * 9 / 16 =
        // 2.8125 to each side.
        camera.aspect = 9f / 16f;
        camera.transform.position = new Vector3(0f, 1f, -10f);
        CameraFollow follow = camera.gameObject.AddComponent<CameraFollow>();
        follow.player = player.transform;
        follow.offset = new Vector3(0f, 0f, -10f);

        PlatformSpawner spawner = new GameObject("PlatformSpawner").AddComponent<PlatformSpawner>();
        spawner.platformPrefab = platformPrefab;
        spawner.player = player.transform;
        spawner.mainCamera = camera;
        spawner.scoreText = scoreText = new GameObject("ScoreText").AddComponent<TextMeshProUGUI>();

        GameObject floor = new GameObject("Floor") { layer = platformPrefab.layer };
        floor.AddComponent<Collider2D>().size = new Vector2(6f, 1f);
        new GameObject("Exit").AddComponent<ExitGameOnPress>();
        GameObject obstacle = new GameObject("Obstacle");
        obstacle.transform.position = new Vector3(0f, 3f, 0f);
        obstacle.AddComponent<Collider2D>().isTrigger = true;
        obstacle.AddComponent<Obstacle>();
    }

    static void Main()
    {
        Load();
        bool running = true;
        string line;
        while (running && (line = Console.ReadLine()) != null)
        {
            // A missing count is 1
            string[] words = (line.Trim() + " 1").Split(' ');
            // The axis stays held for every frame of the step, and any word but left or right
            // releases it.
            Input.axes["Horizontal"] = words[0] == "left" ? -1f : words[0] == "right" ? 1f : 0f;
            if (words[0] == "0")
            {
                // Frame clears keysDown at its end, so the press counts only for the first frame
                // of the step.
                Input.keysDown.Add(KeyCode.Alpha0);
            }
            int frames = int.Parse(words[1]);
            for (int i = 0; i < frames && running; i++)
            {
                running = EngineLoop.Frame();
            }
            Vector3 p = player.transform.position;
            // FindObjectsOfType skips inactive objects, so hidden pooled platforms are not
            // counted.
            int platforms = UnityEngine.Object.FindObjectsOfType<Collider2D>().Count(c => c.gameObject.name == "Platform(Clone)");
            Console.WriteLine($"frame {Time.frameCount}: player {p.x:F2} {p.y:F2}, camera {camera.transform.position.y:F2}, score {scoreText.text}, {highScoreText.text}, platforms {platforms}");
        }
    }
}
