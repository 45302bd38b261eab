// The jobs, from the example's scene. The engine's state is static: one class runs one at a time.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    readonly StringWriter log = new();

    public GameTests()
    {
        Console.SetOut(log);
        PlayerPrefs.path = Path.GetTempFileName();
        UnityEngine.Random.InitState(1);
        Input.axes.Clear();
        Game.Load();
        Frames(1);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Frame();
        }
    }

    static Vector3 CameraPosition => Game.camera.transform.position;
    static float PlayerY => Game.player.transform.position.y;

    // Puts the player at rest, and the camera, at that height and runs a frame
    static void Teleport(float y, bool withCamera = true)
    {
        Game.player.transform.position = new Vector3(0f, y, 0f);
        Game.player.GetComponent<Rigidbody2D>().velocity = new Vector2();
        if (withCamera)
        {
            Game.camera.transform.position = new Vector3(0f, y, -10f);
        }
        Frames(1);
    }

    static float[] PlatformHeights(bool includeInactive = false)
    {
        return Object.FindObjectsOfType<Collider2D>(includeInactive).Where(c => c.gameObject.name == "Platform(Clone)").Select(c => c.transform.position.y).ToArray();
    }

    int Count(string line) => log.ToString().Split('\n').Count(l => l.Trim() == line);

    [Fact]
    public void PlayerBouncesOnItsOwnAndClimbsWithTheCameraSmoothlyBehind()
    {
        bool lagged = false;
        for (int i = 0; i < 200; i++)
        {
            float y = CameraPosition.y;
            Frames(1);
            Assert.True(CameraPosition.y >= y);
            lagged |= CameraPosition.y < PlayerY - 0.5f;
        }
        Assert.True(lagged);
        // A bounce off the floor alone reaches about 5.8
        Assert.True(int.Parse(Game.scoreText.text) > 10);
    }

    [Fact]
    public void HorizontalAxisSetsTheSpeedAndKeepsTheFall()
    {
        Input.axes["Horizontal"] = -1f;
        Frames(2);
        Vector2 velocity = Game.player.GetComponent<Rigidbody2D>().velocity;
        Assert.Equal(-5f, velocity.x);
        Assert.Equal(-9.81f * 0.02f * 3, velocity.y, 4);
    }

    [Fact]
    public void CameraStaysWithinItsBoundaries()
    {
        CameraFollow follow = Game.camera.GetComponent<CameraFollow>();
        follow.useBoundaries = true;
        follow.maxBoundary = new Vector2(0.5f, 1.5f);
        Input.axes["Horizontal"] = 1f;
        Frames(30);
        Assert.Equal(new Vector3(0.5f, 1.5f, -10f), CameraPosition);
    }

    [Fact]
    public void PlatformsFillTheViewAheadAndHiddenOnesAreReused()
    {
        Assert.Equal(Enumerable.Range(2, 10).Select(i => 2f * i), PlatformHeights());
        // Centres half a platform width inside the view, 5 * 9 / 16 each side
        Assert.All(Object.FindObjectsOfType<Collider2D>(), c => Assert.InRange(c.transform.position.x, -1.8125f, 1.8125f));

        // Rows up to spawnAheadDistance above the player; those despawnDistance under the view hidden
        Teleport(21f);
        Assert.Equal(new[] { 4f, 6f, 8f, 10f, 12f }, PlatformHeights(true).Except(PlatformHeights()));

        Teleport(25f, false);
        Assert.Equal(34f, PlatformHeights().Max());
        Assert.Equal(14, PlatformHeights(true).Length);
    }

    [Fact]
    public void ScoreIsTheBestHeightFlooredUntilLeavingTheViewReloadsTheScene()
    {
        Teleport(7.9f);
        Teleport(3f, false);
        Assert.Equal("7", Game.scoreText.text);

        Teleport(-20f, false);
        Assert.Equal(1, Count("Game Over!") * Count("Final Score: 7"));
        Assert.Equal("0", Game.scoreText.text);
        Frames(1);
        Assert.InRange(PlayerY, 0.9f, 1f);
    }

    [Fact]
    public void HighScoreIsKeptBetweenRunsAndGameOvers()
    {
        Teleport(50.4f);
        Assert.Equal("High Score: 50", Game.highScoreText.text);

        // A new run reads the saved file, and its scene, after a game over, the high score
        PlayerPrefs.path = PlayerPrefs.path;
        Teleport(-50f, false);
        Frames(1);
        Assert.Equal("High Score: 50", Game.highScoreText.text);
        Game.player.GetComponent<PlayerController>().GameOver();
        Assert.Equal(1, Count("Game Over! High Score: 50"));
    }

    [Fact]
    public void TopRowZeroSavesAndQuitsAndKeypadZeroDoesNothing()
    {
        Teleport(9f);
        PlayerPrefs.SetFloat("HighScore", 0f);
        Input.keysDown.Add(KeyCode.Keypad0);
        Assert.True(EngineLoop.Frame());

        Input.keysDown.Add(KeyCode.Alpha0);
        Assert.False(EngineLoop.Frame());
        Assert.Equal(1, Count("Exiting game and saving..."));
        // The player's quit handler saved the high score
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(9f, PlayerPrefs.GetFloat("HighScore", 0f), 1);
    }

    [Fact]
    public void ObstacleReportsOnlyThePlayerOnce()
    {
        Frames(40);
        // The floor, not the player, then enters the trigger
        Object.FindObjectsOfType<Collider2D>()[1].transform.position = new Vector3(0f, 3f, 0f);
        Frames(2);
        Assert.Equal(1, Count("Player Hit Obstacle!"));
    }

    [Fact]
    public void PlayerWithoutRendererGetsNoPlatformsAndTheGameGoesOn()
    {
        Action build = SceneManager.scenes[0];
        SceneManager.scenes[0] = () =>
        {
            build();
            Object.FindObjectsOfType<PlatformSpawner>()[0].player = new GameObject().transform;
        };
        SceneManager.LoadScene(0);
        Frames(5);
        Assert.Equal(1, Count("Player GameObject must have a Renderer."));
        // Only Update's rows, from 3 to spawnAheadDistance, none from the pool at Start
        Assert.Equal(4, PlatformHeights().Length);
        Assert.True(PlayerY < 1f);
    }
}
