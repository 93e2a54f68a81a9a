// A plain stand-in for the Unity engine, which no registry serves and which is not rebuilt here:
// only the members that src/ and the example call, enough for the game's scripts to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Not a Unity API: the stand-in's own host side, which Unity keeps inside the engine. The host
    /// gives a builder for each scene name and runs frames.
    /// </summary>
    public static class Host
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static string scene = "", next;
        internal static double clock;
        static readonly List<Routine> routines = new List<Routine>();

        internal class Routine { public MonoBehaviour owner; public IEnumerator it; public double due; public Coroutine handle = new Coroutine(); }

        internal static void Load(string name)
        {
            if (!Scenes.ContainsKey(name)) throw new ArgumentException("no scene named " + name);
            foreach (var o in Objects) o.ended = true;
            Objects.Clear();
            routines.Clear();
            next = name;
        }

        /// <summary>Runs one frame of the given real seconds.</summary>
        public static void Frame(float seconds)
        {
            if (next != null)
            {
                scene = next;
                next = null;
                Scenes[scene]();
            }
            Time.deltaTime = seconds * Time.timeScale;
            clock += Time.deltaTime;
            for (bool again = true; again;)
            {
                again = false;
                var all = Behaviours();
                foreach (var b in all.Where(b => !b.awoken)) { b.awoken = again = true; Send(b, "Awake"); }
                if (!again) foreach (var b in all.Where(b => !b.started)) { b.started = again = true; Send(b, "Start"); }
            }
            foreach (var b in Behaviours()) Send(b, "Update");
            // A coroutine goes on while its object is inactive, since only an ended object stops
            // it here, unlike Unity, which stops coroutines when the object is deactivated.
            foreach (var r in routines.ToList()) if (r.due <= clock && !r.owner.gameObject.ended && !(r.it.Current is Coroutine c && !c.done)) Step(r);
            foreach (var b in Behaviours()) Send(b, "LateUpdate");
        }

        static List<MonoBehaviour> Behaviours() => Objects.Where(o => o.activeSelf).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();

        internal static void Send(object target, string method)
        {
            if (target is Component c && c.gameObject.ended) return;
            target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)?.Invoke(target, null);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator it)
        {
            var r = new Routine { owner = owner, it = it };
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        static void Step(Routine r)
        {
            if (!r.it.MoveNext())
            {
                routines.Remove(r);
                r.handle.done = true;
                foreach (var w in routines.Where(w => w.it.Current == r.handle).ToList()) Step(w);
            }
            else r.due = clock + (r.it.Current is WaitForSeconds w ? w.seconds : 0);
        }
    }

    public class GameObject
    {
        public string name;
        /// <summary>
        /// Any string can be set as a tag here, unlike Unity, which throws for a tag not defined in
        /// the project.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform;
        internal bool ended;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.Objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        /// <summary>
        /// With no parent objects here this just mirrors activeSelf, unlike Unity, where an
        /// inactive parent also makes a child inactive in the hierarchy.
        /// </summary>
        public bool activeInHierarchy => activeSelf;
        /// <summary>
        /// Only sets the flag, so Awake and Start wait for the next Host.Frame, unlike Unity, which
        /// runs Awake at once when an object is first activated.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Awake does not run here until the next frame, unlike Unity, which calls it during
        /// AddComponent on an active object.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield at once, then on in the frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Host.Start(this, routine);
        public void Invoke(string methodName, float time) => StartCoroutine(Later(methodName, time));
        public static void print(object message) => Console.WriteLine(message);

        IEnumerator Later(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Host.Send(this, methodName);
        }
    }

    public class Camera : Component
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5;
        /// <summary>Plain: a world point's x and y are its screen pixels.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        /// <summary>
        /// Inactive objects count too, unlike Unity, which returns only an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Host.Objects.Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class AudioSource : Component { public float volume = 1; }
    public static class AudioListener { public static float volume = 1; }
    public class Collider : Component { }
    public class Collision { public GameObject gameObject; }

    /// <summary>Plain: no animation plays here, so a parameter set on it goes nowhere.</summary>
    public class Animator : Component
    {
        public void SetBool(string name, bool value) { }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>A normalized lerp along the shorter arc, which is near enough for a stand-in.</summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
            var q = new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t, a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t);
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }
    }

    public record struct Rect(float x, float y, float width, float height)
    {
        public override string ToString() => $"(x:{x:0.00}, y:{y:0.00}, width:{width:0.00}, height:{height:0.00})";
    }

    public static class Screen
    {
        /// <summary>
        /// Zero until SetResolution is called, unlike Unity, which reports the real screen size.
        /// </summary>
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    /// <summary>A started routine; a routine that yields it goes on once it ends.</summary>
    public class Coroutine { internal bool done; }

    /// <summary>Waits scaled time.</summary>
    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Kept in memory for the session.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key) => ints.TryGetValue(key, out var v) ? v : 0;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static bool HasKey(string key) => ints.ContainsKey(key);
        public static void DeleteAll() => ints.Clear();
    }

    public static class QualitySettings
    {
        static int level;
        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    /// <summary>Each call writes a console line, as that is all a user can see of it here.</summary>
    public static class Application
    {
        public static void Quit() => Console.WriteLine("Application.Quit: the game closes");
        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);
    }

    /// <summary>
    /// The argument is ignored, unlike Unity, which adds the required component along with the
    /// script.
    /// </summary>
    public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
    public class ExecuteInEditMode : Attribute { }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text = ""; }
    public class Button : Component { public bool interactable = true; }
    public class Slider : Component { public float value; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        /// <summary>Ends every object of the scene now; the named scene is built at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) => Host.Load(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Host.scene };
    }
}
