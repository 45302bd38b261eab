// Stand-in of Unity's scene loading: the host registers a builder for each scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public int buildIndex;
}

public static class SceneManager
{
    internal static readonly List<GameObject> objects = new();
    static int active, pending = -1;

    // The scenes by build index, each built by the host
    public static Action[] scenes = new Action[0];

    public static Scene GetActiveScene() => new Scene { buildIndex = active };

    // The scene is loaded before the next frame
    public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

    internal static void LoadPending()
    {
        if (pending < 0)
        {
            return;
        }
        active = pending;
        pending = -1;
        objects.Clear();
        scenes[active]();
    }
}
