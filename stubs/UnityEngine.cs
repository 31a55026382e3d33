// Plain stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement), not the real one:
// only the members that the plug-in, the example and the tests call. Nothing is drawn. Engine is
// the stand-in's own: the example and the tests run the engine's frames and press keys through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();

        public string name { get; set; }

        // Destroys a GameObject with its children, and calls OnDestroy on its behaviours.
        public static void Destroy(Object obj)
        {
            if (!(obj is GameObject gameObject) || !live.Remove(gameObject))
                return;
            foreach (GameObject child in live.Where(g => g.transform.parent == gameObject.transform).ToList())
                Destroy(child);
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>())
                behaviour.Send("OnDestroy");
        }

        // Loading a scene unloads nothing here, so every object already outlives it.
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindFirstObjectByType<T>() where T : Object => FindAll<T>().FirstOrDefault();

        internal static IEnumerable<T> FindAll<T>() => live.SelectMany(g => g.components).OfType<T>().ToList();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            live.Add(this);
        }

        public Transform transform { get; private set; }
        public int layer { get; set; }

        // Runs the component's Awake, as the engine does.
        public T AddComponent<T>() where T : Component, new()
        {
            // A UI graphic lives on a RectTransform, which takes the place of the plain one.
            if (typeof(UI.Graphic).IsAssignableFrom(typeof(T)) && !(transform is RectTransform))
            {
                components.Remove(transform);
                transform = Attach(new RectTransform { parent = transform.parent, position = transform.position });
            }
            T component = Attach(new T());
            (component as MonoBehaviour)?.Send("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Transform parent { get; internal set; }

        public void SetParent(Transform parent, bool worldPositionStays) => this.parent = parent;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, offsetMin, offsetMax, anchoredPosition, sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(routine);

        // The engine calls Awake, Update and OnDestroy by name, public or not.
        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Canvas : Component
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public bool overrideSorting;
    }

    public class Font : Object { }

    public abstract class Collider2D : Component
    {
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds => new Bounds(transform.position, new Vector3(size.x, size.y, 0));
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; }
        public Vector3 size { get; }
    }

    public static class Physics2D
    {
        // The first live collider on the mask's layers whose box overlaps the given one. Every caller
        // passes an angle of 0, so the boxes are unrotated.
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) =>
            Object.FindAll<Collider2D>().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0
                && Math.Abs(c.bounds.center.x - point.x) * 2 < c.bounds.size.x + size.x
                && Math.Abs(c.bounds.center.y - point.y) * 2 < c.bounds.size.y + size.y);
    }

    public static class LayerMask
    {
        private static readonly string[] layers = { "Default", "Terrain" };

        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindAll<T>().ToArray();

        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
    }

    public static class Time
    {
        internal static double now;

        public static float time => (float)now;
        public static float deltaTime => 1f / 60f;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame { }

    public sealed class Coroutine
    {
        private readonly IEnumerator routine;
        private double resumeAt;
        internal bool done;

        internal Coroutine(IEnumerator routine) => this.routine = routine;

        // null and WaitForSeconds resume after the frame's updates, WaitForEndOfFrame at its end, and
        // a yielded Coroutine once that one has ended.
        internal bool Ready(bool endOfFrame)
        {
            switch (routine.Current)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case Coroutine other: return other.done;
                default: return !endOfFrame && Time.now >= resumeAt;
            }
        }

        internal void Step()
        {
            done = !routine.MoveNext();
            resumeAt = !done && routine.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
        }
    }

    // The stand-in's own frame loop, in place of the engine's; called by the example and the tests.
    public static class Engine
    {
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        // The key reads as pressed down during the next frame.
        public static void PressKey(KeyCode key) => pressed.Add(key);

        // Advances the time by one frame, calls each live behaviour's Update, then steps the coroutines.
        public static void RunFrame()
        {
            Time.now += Time.deltaTime;
            Input.down.Clear();
            Input.down.UnionWith(pressed);
            pressed.Clear();
            foreach (MonoBehaviour behaviour in Object.FindAll<MonoBehaviour>())
                if (Object.live.Contains(behaviour.gameObject))
                    behaviour.Send("Update");
            Resume(false);
            Resume(true);
        }

        // Runs the routine up to its first yield, as the engine does.
        internal static Coroutine Start(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            coroutine.Step();
            coroutines.Add(coroutine);
            return coroutine;
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
                if (!coroutine.done && coroutine.Ready(endOfFrame))
                    coroutine.Step();
            coroutines.RemoveAll(c => c.done);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
    }

    public enum KeyCode { N, F5, JoystickButton1 }

    public enum TextAnchor { MiddleCenter }

    public enum RenderMode { ScreenSpaceOverlay }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static string active = "";

        public static Scene GetActiveScene() => new Scene { name = active };

        // Makes the scene the active one; no objects are loaded or unloaded.
        public static void LoadScene(string sceneName) => active = sceneName;
    }
}
