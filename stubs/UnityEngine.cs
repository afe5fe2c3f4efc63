// Stand-in for the Unity engine: a plain scene of objects and components that runs frames in
// fixed steps (Start, Update, Invoke, coroutines, 2D trigger overlaps) with no renderer, input or
// physics beyond that. Only the members the game, the example and the tests call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object; a destroyed object reads as null, as in Unity.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return a ? ReferenceEquals(a, b) : !b;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return base.Equals(o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Copies the object with its components and children; the copy wakes at once.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = Copy(original, null);
            Engine.Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Skip(1))
            {
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform)
                Copy(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>
        /// Takes the object out of its parent at once; it and its children get no further calls.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject go = (GameObject)obj;
            Engine.objects.Remove(go);
            go.components.ForEach(k => k.destroyed = true);
            foreach (Transform child in go.transform)
                Destroy(child.gameObject);
            go.transform.SetParent(null);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.objects.Where(Engine.Live).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>
    /// A scene object holding components; its first component is always its Transform.
    /// </summary>
    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        /// <summary>
        /// Marks a prefab root: it and its children stay outside the running scene.
        /// </summary>
        public bool isPrefab;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            if (Engine.Live(this))
                Engine.Call(c, "Awake");
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// Place in the hierarchy; position is the parent's position plus localPosition.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Vector3 position => (parent is null ? Vector3.zero : parent.position) + localPosition;

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Walks a copy, so children may be destroyed during the loop.
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    /// <summary>
    /// A component that can be switched off.
    /// </summary>
    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// Script base: timed calls by name and coroutines, run by the frame loop.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Engine.timers.Add(new Engine.Timer { owner = this, left = time, fire = () => Engine.Call(this, methodName) });
        }

        public void CancelInvoke()
        {
            Engine.timers.RemoveAll(t => t.owner == this && !t.routine);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                Engine.timers.Add(new Engine.Timer { owner = this, left = (routine.Current as WaitForSeconds)?.seconds ?? 0, routine = true, fire = () => StartCoroutine(routine) });
        }

        public void StopAllCoroutines()
        {
            Engine.timers.RemoveAll(t => t.owner == this && t.routine);
        }
    }

    /// <summary>
    /// Yielded by a coroutine to wait on scaled time.
    /// </summary>
    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The frame loop that Unity itself runs; the example and the tests call Run and Clear.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// A pending Invoke or a coroutine waiting to resume.
        /// </summary>
        internal class Timer
        {
            public MonoBehaviour owner;
            public float left;
            public bool routine;
            public Action fire;
        }

        public const float step = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Timer> timers = new List<Timer>();
        static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        /// <summary>
        /// Runs the game on for the given seconds of real time, in fixed steps.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / step); i > 0; i--)
                Frame();
        }

        /// <summary>
        /// Destroys every object and pending call, for a new scene.
        /// </summary>
        public static void Clear()
        {
            objects.ToList().ForEach(Object.Destroy);
            timers.Clear();
            started.Clear();
            touching.Clear();
            Time.timeScale = 1;
        }

        internal static bool Live(GameObject g)
        {
            Transform root = g.transform;
            while (root.parent != null)
                root = root.parent;
            return !g.destroyed && g.activeInHierarchy && !root.gameObject.isPrefab;
        }

        internal static void Wake(GameObject g)
        {
            if (Live(g))
                g.components.ToList().ForEach(c => Call(c, "Awake"));
            foreach (Transform child in g.transform)
                Wake(child.gameObject);
        }

        internal static void Call(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(target, m.GetParameters().Length == 0 ? null : args);
        }

        /// <summary>
        /// Calls the method on every live script of the object that has it.
        /// </summary>
        internal static void Send(GameObject g, string method, params object[] args)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed && !g.destroyed)
                    Call(b, method, args);
        }

        static void Frame()
        {
            Time.deltaTime = step * Time.timeScale;
            foreach (MonoBehaviour b in objects.Where(Live).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            {
                if (b.destroyed || !b.enabled || !Live(b.gameObject))
                    continue;
                if (started.Add(b))
                    Call(b, "Start");
                if (!b.destroyed)
                    Call(b, "Update");
            }
            foreach (Timer t in timers.ToList())
                if ((t.left -= Time.deltaTime) <= 0 && timers.Remove(t) && !t.owner.destroyed)
                    t.fire();
            List<BoxCollider2D> boxes = objects.Where(Live).Select(g => g.GetComponent<BoxCollider2D>()).Where(c => c && c.enabled).ToList();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    Touch(boxes[i], boxes[j]);
        }

        // Both objects hear OnTriggerEnter2D when two boxes begin to overlap.
        static void Touch(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position;
            bool overlap = Math.Abs(pa.x - pb.x) < (a.size.x + b.size.x) / 2 && Math.Abs(pa.y - pb.y) < (a.size.y + b.size.y) / 2;
            if (!overlap)
                touching.Remove((a, b));
            else if (touching.Add((a, b)) && a && b)
            {
                Send(a.gameObject, "OnTriggerEnter2D", b);
                if (a && b)
                    Send(b.gameObject, "OnTriggerEnter2D", a);
            }
        }
    }

    /// <summary>
    /// A point or offset in space.
    /// </summary>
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
        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    /// <summary>
    /// A 2D size.
    /// </summary>
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// An RGBA colour with channels from 0 to 1.
    /// </summary>
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color cyan => new Color(0, 1, 1);
        public static Color blue => new Color(0, 0, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
    }

    /// <summary>
    /// Reads colours written as #RRGGBB, #RRGGBBAA or one of a few names.
    /// </summary>
    public static class ColorUtility
    {
        static readonly Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["red"] = "#FF0000", ["white"] = "#FFFFFF", ["black"] = "#000000", ["yellow"] = "#FFFF00",
            ["green"] = "#00FF00", ["blue"] = "#0000FF", ["cyan"] = "#00FFFF", ["magenta"] = "#FF00FF",
        };

        public static bool TryParseHtmlString(string html, out Color color)
        {
            color = default;
            if (names.TryGetValue(html, out string hex))
                html = hex;
            if (!html.StartsWith("#") || (html.Length != 7 && html.Length != 9) || !uint.TryParse(html.Substring(1), NumberStyles.HexNumber, null, out uint v))
                return false;
            if (html.Length == 7)
                v = v << 8 | 0xFF;
            color = new Color((v >> 24) / 255f, (v >> 16 & 255) / 255f, (v >> 8 & 255) / 255f, (v & 255) / 255f);
            return true;
        }
    }

    /// <summary>
    /// Frame time; deltaTime is the step scaled by timeScale.
    /// </summary>
    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
    }

    /// <summary>
    /// Random numbers; InitState makes a run repeatable.
    /// </summary>
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return rng.Next(min, max);
        }
    }

    /// <summary>
    /// Saved settings, kept as key=value lines in the file at path.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = "playerprefs.txt";

        static Dictionary<string, int> Load()
        {
            return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
        }

        public static int GetInt(string key)
        {
            return Load().TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>
    /// The console log.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// A blank image.
    /// </summary>
    public class Sprite : Object
    {
    }

    /// <summary>
    /// A sound, known here by name only.
    /// </summary>
    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Plays sounds; with no sound device it prints the clip's name.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volume)
        {
            Console.WriteLine("Sound: " + clip.name);
        }
    }

    /// <summary>
    /// A 2D collider.
    /// </summary>
    public class Collider2D : Behaviour
    {
    }

    /// <summary>
    /// A box collider of the given size around its object's position.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
    }

    /// <summary>
    /// The platform's leaderboard service: prints the report and answers success.
    /// </summary>
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("Leaderboard " + board + ": " + score);
            callback(true);
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// A UI picture with a colour, a sprite and a fill amount.
    /// </summary>
    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1);
        public Sprite sprite;
        public float fillAmount = 1;
    }

    /// <summary>
    /// A UI label.
    /// </summary>
    public class Text : Behaviour
    {
        public string text = "";
    }

    /// <summary>
    /// A UI button; image is the Image on its own object.
    /// </summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
        public Image image => GetComponent<Image>();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>
    /// A list of calls run together.
    /// </summary>
    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call)
        {
            calls += call;
        }

        public void Invoke()
        {
            calls?.Invoke();
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Told when the pointer enters the object.
    /// </summary>
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    /// <summary>
    /// What lies under the pointer.
    /// </summary>
    public class PointerEventData
    {
        public RaycastResult pointerCurrentRaycast;
    }

    /// <summary>
    /// The object a pointer ray hit.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene loading; the game names the namespace and calls nothing in it.
    /// </summary>
    static class SceneManager
    {
    }
}
