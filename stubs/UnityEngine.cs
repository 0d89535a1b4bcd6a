// Stand-in for the Unity engine, which is not rebuilt here: only the members that the game's
// scripts call, and the frame loop (Engine) that the example host in host/ drives. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine {
    public enum KeyCode { Space, UpArrow, DownArrow, RightArrow, LeftArrow }

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
            var to = new Vector3(target.x - current.x, target.y - current.y, target.z - current.z);
            float distance = (float)Math.Sqrt(to.x * to.x + to.y * to.y + to.z * to.z);
            return distance <= maxDistanceDelta ? target : current + to * (maxDistanceDelta / distance);
        }
    }

    public class Sprite {
        public string name;
        public Sprite(string name) { this.name = name; }
    }

    public class GameObject {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        /// <summary>Every object gets a RectTransform, so UI lookups of one find it.</summary>
        public GameObject(string name) {
            this.name = name;
            transform = Attach(new RectTransform());
        }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) { active = value; }
        public T AddComponent<T>() where T : Component, new() => Attach(new T());
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        T Attach<T>(T component) where T : Component {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.behaviours.Add(behaviour);
            return component;
        }
    }

    public class Component {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component {
        internal bool started;
    }

    /// <summary>World and local positions are kept apart: there is no hierarchy math.</summary>
    public class Transform : Component {
        public Vector3 position;
        public Vector3 localPosition;
        public Transform parent { get; private set; }
        readonly List<Transform> children = new List<Transform>();
        public Transform root => parent == null ? this : parent.root;
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);
        public void SetParent(Transform newParent) {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition;
    }

    public class Light : Component { }

    public class Rigidbody : Component {
        public float drag;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    /// <summary>A fixed simulated clock: each frame is 1/60 s.</summary>
    public static class Time {
        public static float deltaTime => 1f / 60;
        public static float realtimeSinceStartup => Engine.frameCount / 60f;
    }

    public static class Input {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
    }

    /// <summary>Writes to standard error, so that standard output stays the screen.</summary>
    public static class Debug {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    /// <summary>Public fields to and from JSON, handed on to Newtonsoft.Json.</summary>
    public static class JsonUtility {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public static class Application {
        /// <summary>Where the save files go; the host or a test sets it.</summary>
        public static string persistentDataPath = ".";
        public static event Action quitting;
        public static void Quit() { quitting?.Invoke(); }
    }

    /// <summary>
    /// The player loop: each frame, Start once for every behaviour newly active in the hierarchy, then
    /// Update, in the order the scene added them; an exception is logged and the frame goes on. A
    /// scene loaded during a frame is built anew after it; static fields keep their values.
    /// </summary>
    public static class Engine {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending;
        internal static int frameCount;

        public static IEnumerable<MonoBehaviour> Behaviours => behaviours;
        public static void AddScene(string name, Action build) { scenes[name] = build; }
        public static void Load(string name) {
            behaviours.Clear();
            pending = null;
            scenes[name]();
        }
        public static void Frame(IEnumerable<KeyCode> keys) {
            frameCount++;
            Input.before = Input.held;
            Input.held = new HashSet<KeyCode>(keys);
            foreach (var behaviour in behaviours.ToArray()) {
                if (!behaviour.started && behaviour.gameObject.activeInHierarchy) {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in behaviours.ToArray()) {
                if (behaviour.started && behaviour.gameObject.activeInHierarchy) Call(behaviour, "Update");
            }
            if (pending != null) Load(pending);
        }
        static void Call(MonoBehaviour behaviour, string method) {
            try {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            } catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        public static void LoadScene(string sceneName) { Engine.pending = sceneName; }
    }
}
