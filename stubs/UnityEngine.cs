// A plain stand-in of the Unity engine, not the engine: only what the scripts in src/ call, plus
// the frame loop, physics step and input that the host (example/) drives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

    // A critically damped step towards the target
    public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
    {
        float omega = 2f / smoothTime;
        // A plain Euler step that can pass the target; Unity's SmoothDamp uses another formula and
        // stops at the target instead of overshooting.
        currentVelocity += ((target - current) * omega - currentVelocity * 2f) * (omega * Time.deltaTime);
        return current + currentVelocity * Time.deltaTime;
    }
}

public struct Quaternion
{
    public static Quaternion identity;
}

public struct Bounds
{
    public Vector3 center, size;

    public Bounds(Vector3 center, Vector3 size) => (this.center, this.size) = (center, size);

    public Vector3 min => center - size * 0.5f;
    public Vector3 max => center + size * 0.5f;
}

public static class Mathf
{
    public static float Max(float a, float b) => Math.Max(a, b);
    public static int Max(int a, int b) => Math.Max(a, b);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int FloorToInt(float f) => (int)Math.Floor(f);
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public static class Random
{
    static System.Random generator = new();

    public static void InitState(int seed) => generator = new System.Random(seed);
    public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine(message);
}

public static class Time
{
    /// <summary>
    /// Fixed here, whereas in Unity deltaTime varies from frame to frame.
    /// </summary>
    public static float deltaTime = 0.02f;
    public static int frameCount;
}

public class Object
{
    /// <summary>
    /// Only a null check; in Unity a destroyed object also converts to false.
    /// </summary>
    public static implicit operator bool(Object exists) => (object)exists != null;

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
        copy.SetActive(original.activeSelf);
        copy.transform.position = position;
        foreach (Component component in original.components.Skip(1))
        {
            // A shallow copy, so reference fields still point where the original's did, whereas
            // Unity remaps references into the cloned object.
            Component clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
        }
        return copy;
    }

    public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Component
    {
        return SceneManager.objects.Where(o => includeInactive || o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToArray();
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public string name, tag = "Untagged";
    public int layer;
    public bool activeSelf { get; private set; } = true;

    // A new GameObject is part of the scene that is loaded
    public GameObject(string name = "GameObject")
    {
        this.name = name;
        AddComponent<Transform>();
        SceneManager.objects.Add(this);
    }

    public Transform transform => (Transform)components[0];

    /// <summary>
    /// Only the flag changes; Unity also calls OnEnable or OnDisable on the object's scripts.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public bool CompareTag(string tag) => this.tag == tag;
    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position;
}

public class MonoBehaviour : Component
{
    internal bool started;
}

public class Camera : Component
{
    public float orthographicSize = 5f, aspect = 1f;
}

public class Renderer : Component
{
    public Vector3 size = new Vector3(1f, 1f, 0f);
    /// <summary>
    /// A fixed 1 by 1 box at the position; in Unity the bounds come from the drawn mesh.
    /// </summary>
    public Bounds bounds => new(transform.position, size);
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
}

public class Collider2D : Component
{
    public bool isTrigger;
    public Vector2 size = new Vector2(1f, 1f);
    public Bounds bounds => new(transform.position, size);
}

public class WaitForSeconds
{
    public WaitForSeconds(float seconds)
    {
    }
}

public struct LayerMask
{
    // The project's layers, by index
    static readonly string[] names = { "Default", "OneWayPlatform" };
    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new() { value = value };

    public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(i => i >= 0).Sum(i => 1 << i);
}

public static class Physics2D
{
    static HashSet<(Collider2D, Collider2D)> touching = new();

    // Bodies fall and move; a trigger that starts to overlap a collider tells its own scripts
    internal static void Simulate(float deltaTime)
    {
        foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
        {
            body.velocity.y -= 9.81f * deltaTime;
            body.transform.position += (Vector3)body.velocity * deltaTime;
        }

        Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>();
        HashSet<(Collider2D, Collider2D)> now = colliders.Where(c => c.isTrigger)
            .SelectMany(t => colliders.Where(c => c != t && Overlap(c.bounds, t.bounds)).Select(c => (t, c))).ToHashSet();
        foreach ((Collider2D trigger, Collider2D other) in now.Except(touching))
        {
            foreach (MonoBehaviour script in trigger.gameObject.components.OfType<MonoBehaviour>())
            {
                EngineLoop.Send(script, "OnTriggerEnter2D", other);
            }
        }
        touching = now;
    }

    static bool Overlap(Bounds a, Bounds b) => a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;

    static Collider2D Find(int layerMask, Func<Bounds, bool> overlaps)
    {
        return Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && overlaps(c.bounds));
    }

    /// <summary>
    /// The angle is ignored, unlike Unity, which rotates the box.
    /// </summary>
    public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) => Find(layerMask, b => Overlap(b, new Bounds(point, size)));

    public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
    {
        return Find(layerMask, b =>
        {
            float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x);
            float dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
            return dx * dx + dy * dy <= radius * radius;
        });
    }

    // Contacts are not resolved
    public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
    {
    }
}

public enum KeyCode
{
    Alpha0,
    Keypad0
}

// Set by the host: the axes held and the keys pressed this frame
public static class Input
{
    public static readonly Dictionary<string, float> axes = new();
    public static readonly HashSet<KeyCode> keysDown = new();

    public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
}

public static class PlayerPrefs
{
    static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".climber-prefs");
    static Dictionary<string, float> values;

    // The file that Save writes; setting it reads that file anew, as a new run would
    public static string path
    {
        get => file;
        set
        {
            file = value;
            values = null;
        }
    }

    static Dictionary<string, float> Values => values ??= !File.Exists(file) ? new() :
        File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture));

    public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out float value) ? value : defaultValue;
    /// <summary>
    /// The value stays in memory until Save; Unity also writes the preferences to disk when the
    /// application quits.
    /// </summary>
    public static void SetFloat(string key, float value) => Values[key] = value;

    public static void Save()
    {
        File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
    }
}

public static class Application
{
    internal static bool quitting;

    public static void Quit() => quitting = true;
}

public static class EngineLoop
{
    // The host runs each frame with this; false when the game quit in it
    public static bool Frame()
    {
        SceneManager.LoadPending();
        foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>().Where(s => !s.started))
        {
            script.started = true;
            Send(script, "Start");
        }
        // FixedUpdate runs exactly once per frame, before physics; in Unity it may run zero or
        // several times per frame.
        SendAll("FixedUpdate");
        Physics2D.Simulate(Time.deltaTime);
        SendAll("Update");
        SendAll("LateUpdate");
        Time.frameCount++;
        Input.keysDown.Clear();
        if (!Application.quitting)
        {
            return true;
        }
        Application.quitting = false;
        SendAll("OnApplicationQuit");
        return false;
    }

    static void SendAll(string method)
    {
        foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
        {
            Send(script, method);
        }
    }

    // Calls the method by name, private ones too; what it throws is logged and the frame goes on
    internal static void Send(MonoBehaviour script, string method, params object[] args)
    {
        try
        {
            script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogError(e.InnerException);
        }
    }
}
