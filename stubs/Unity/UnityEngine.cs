// Stand-in for the Unity engine (UnityEngine): objects, components, the player loop, coroutines,
// scenes, PlayerPrefs, Resources and the small value types that the kiosk's scripts call. It is not
// Unity; it runs Awake, Start, Update, OnGUI and coroutines as the engine does, for a host program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destroys at once: the object and its components are marked and dropped from the object
        /// list. Unity instead defers destruction to the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.persistent = true;
        }
        /// <summary>
        /// Only a GameObject is accepted. The copy gets fresh components of the same types, with
        /// default field values and no children. Unity copies field values and the whole hierarchy,
        /// and can clone any Object.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (!(original is GameObject source)) throw new NotSupportedException("Instantiate of " + original);
            var copy = new GameObject(source.name + "(Clone)");
            foreach (var c in source.components.Where(c => !(c is Transform))) copy.AddComponent(c.GetType());
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        internal bool template;
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            transform = new RectTransform { go = this };
            components.Add(transform);
            if (!template) Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag. Unity also sends OnEnable or OnDisable to the object's behaviours,
        /// and Awake when an object first becomes active.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            // Awake is sent here even when the object is inactive, whereas Unity waits until the
            // object first becomes active.
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (!template) Engine.Awaken(c);
            return c;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        /// <summary>Active objects only, those of the loaded scene and the persistent ones.</summary>
        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        internal bool Persistent => persistent || (!(transform.parent is null) && transform.parent.gameObject.Persistent);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        internal virtual void EngineTick() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        /// <summary>
        /// Starts even on an inactive object, whereas Unity refuses to start a coroutine there and
        /// logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object { }
    public class Collider : Component { }
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Func<bool> waitUntil;
        internal bool done;
    }

    /// <summary>Something a coroutine waits on until it is done (WWW, web requests).</summary>
    internal interface IPendingOperation { bool isDone { get; } }

    public class AsyncOperation : YieldInstruction, IPendingOperation
    {
        internal Func<bool> doneCheck = () => true;
        public bool isDone => doneCheck();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    /// <summary>The player loop of the stand-in: objects, coroutines, frames and scene loads.</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Component> pendingAwake = new List<Component>();
        internal static bool layingOut;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Awaken(Component c)
        {
            if (layingOut) pendingAwake.Add(c);
            else if (c is MonoBehaviour mb && !mb.awoken) { mb.awoken = true; Send(c, "Awake"); }
        }

        internal static void EndLayout()
        {
            layingOut = false;
            var list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (var c in list) if (!c.destroyed) Awaken(c);
        }

        internal static void Send(Component c, string message)
        {
            MethodInfo m;
            lock (messages)
            {
                if (!messages.TryGetValue((c.GetType(), message), out m))
                {
                    for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                        m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    messages[(c.GetType(), message)] = m;
                }
            }
            if (m == null) return;
            // The returned value is dropped, so a Start declared as IEnumerator runs only to its
            // first yield. Unity runs such a Start as a coroutine.
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                foreach (var c in go.components) c.destroyed = true;
                objects.Remove(go);
                foreach (var child in objects.Where(o => ReferenceEquals(o.transform.parent, go.transform)).ToList()) Destroy(child);
            }
            else if (obj is Component c) c.go.components.Remove(c);
            coroutines.RemoveAll(co => co.owner.destroyed);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            if (co.done || (co.waitUntil != null && !co.waitUntil())) return;
            co.waitUntil = null;
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        float until = Time.time + w.seconds;
                        co.waitUntil = () => Time.time >= until;
                        return;
                    case Coroutine other:
                        co.waitUntil = () => other.done;
                        return;
                    case IPendingOperation op:
                        co.waitUntil = () => op.isDone;
                        return;
                    default:
                        int frame = Time.frameCount;
                        co.waitUntil = () => Time.frameCount > frame;
                        return;
                }
            }
        }

        /// <summary>The enabled behaviours of active objects.</summary>
        static List<T> Running<T>() where T : Behaviour =>
            objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.components.ToList())
                .OfType<T>().Where(b => !b.destroyed && b.enabled).ToList();

        /// <summary>
        /// Only Start, Update, coroutines, component ticks and OnGUI are run here, with OnGUI sent
        /// once per frame. Unity also sends FixedUpdate, LateUpdate, OnEnable, OnDisable and
        /// OnDestroy, and calls OnGUI several times per frame, once for each GUI event.
        /// </summary>
        internal static void Frame()
        {
            Time.Advance();
            foreach (var b in Running<MonoBehaviour>().Where(b => !b.started))
            {
                if (b.destroyed) continue;
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in Running<MonoBehaviour>().Where(b => b.started))
                if (!b.destroyed) Send(b, "Update");
            foreach (var co in coroutines.ToList())
                if (!co.owner.destroyed && co.owner.gameObject.activeInHierarchy) Step(co);
            coroutines.RemoveAll(co => co.done);
            foreach (var b in Running<Behaviour>())
            {
                try { b.EngineTick(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var b in Running<MonoBehaviour>().Where(b => b.started))
                if (!b.destroyed) Send(b, "OnGUI");
            if (SceneManager.pending >= 0)
            {
                int index = SceneManager.pending;
                SceneManager.pending = -1;
                SceneManager.Load(index);
            }
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double origin, last;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime => deltaTime;
        public static int frameCount { get; private set; }

        internal static void Reset() { origin = last = clock.Elapsed.TotalSeconds; time = 0; deltaTime = 0; frameCount = 0; }
        internal static void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            deltaTime = (float)(now - last);
            last = now;
            time = (float)(now - origin);
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public enum RuntimePlatform { WindowsPlayer, Android, LinuxPlayer }

    public static class Application
    {
        static string data = Folder("Data"), persistent = Folder("Persistent");
        static string Folder(string name) => Path.Combine(Path.GetTempPath(), "kiosk", name);
        /// <summary>Set by the host; created when read.</summary>
        public static string dataPath { get => Directory.CreateDirectory(data).FullName; set => data = value; }
        public static string persistentDataPath { get => Directory.CreateDirectory(persistent).FullName; set => persistent = value; }
        /// <summary>
        /// Always WindowsPlayer, whatever the host runs on. Unity reports the real platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static string version { get; set; } = "1.0";
        public static bool quitRequested { get; internal set; }
        public static void Quit() => quitRequested = true;
    }

    /// <summary>PlayerPrefs in persistentDataPath/PlayerPrefs.txt, one key=value a line.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
            : new Dictionary<string, string>();

        /// <summary>
        /// Each set rewrites the whole file at once, so Save has nothing to do, whereas Unity keeps
        /// changes in memory until Save or quit. Values are stored untyped, so GetInt also reads a
        /// key written by SetString when its text parses as an integer, where Unity keeps the types
        /// apart.
        /// </summary>
        static void Write(string key, string value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out var v) ? v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetString(string key, string value) => Write(key, value);
        public static void SetInt(string key, int value) => Write(key, value.ToString());
        public static void Save() { }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public override string ToString() => text;
    }

    /// <summary>Reads src/Resources, copied beside the build: .txt, .png and .prefab.</summary>
    public static class Resources
    {
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(folder, path);
            if ((type == typeof(Object) || type == typeof(TextAsset)) && File.Exists(file + ".txt"))
                return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".txt") };
            if (type.IsAssignableFrom(typeof(Texture2D)) && File.Exists(file + ".png"))
                return Texture2D.FromPng(File.ReadAllBytes(file + ".png"));
            if ((type == typeof(Object) || type == typeof(GameObject)) && File.Exists(file + ".prefab"))
            {
                string line = File.ReadLines(file + ".prefab").FirstOrDefault(l => l.Trim().StartsWith("m_Name:"));
                // The prefab becomes an empty template GameObject that holds only its transform
                // and is named from the first m_Name line. Unity loads the prefab with all its
                // components and children.
                return new GameObject(line?.Split(':')[1].Trim() ?? Path.GetFileName(path), true);
            }
            return null;
        }
    }

    public static class JsonUtility
    {
        static readonly System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
        static readonly System.Text.Json.JsonSerializerOptions pretty = new System.Text.Json.JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        /// <summary>
        /// With IncludeFields, both public fields and public properties are written and read.
        /// Unity's JsonUtility handles only serializable fields and ignores properties.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) => System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
        public static T FromJson<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>Rotation by z, then x, then y degrees, as Unity applies them.</summary>
        public static Quaternion Euler(float ex, float ey, float ez)
        {
            Quaternion Axis(float deg, float ax, float ay, float az)
            {
                double half = deg * Math.PI / 360;
                float s = (float)Math.Sin(half);
                return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
            }
            return Axis(ey, 0, 1, 0) * Axis(ex, 1, 0, 0) * Axis(ez, 0, 0, 1);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
            double wa = 1 - t, wb = t;
            if (dot < 0.9995)
            {
                double theta = Math.Acos(dot), sin = Math.Sin(theta);
                wa = Math.Sin((1 - t) * theta) / sin;
                wb = Math.Sin(t * theta) / sin;
            }
            return new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Transform : Component
    {
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; private set; }
        public void SetParent(Transform p) => parent = p;
        /// <summary>
        /// The worldPositionStays flag is ignored and nothing is kept or adjusted, where Unity
        /// recomputes the local position, rotation and scale.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays) => parent = p;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition, anchorMin, anchorMax, sizeDelta;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
    }

    /// <summary>Keeps its pixels; SetPixel out of range is ignored, as in Unity.</summary>
    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void Apply() { }

        /// <summary>The size from the PNG header; the pixels stay blank.</summary>
        internal static Texture2D FromPng(byte[] png)
        {
            int Read(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            return png.Length >= 24 ? new Texture2D(Read(16), Read(20)) : null;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, whereas Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Shader shader { get; }
        public Material(Shader shader) { this.shader = shader; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string property, Texture texture) => textures[property] = texture;
        public Texture GetTexture(string property) => textures.TryGetValue(property, out var t) ? t : null;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
    }

    public class SpriteRenderer : Renderer { }

    public class SplatPrototype { }

    public class TerrainData
    {
        /// <summary>
        /// Fixed at 513 and read-only, whereas in Unity the resolution can be set.
        /// </summary>
        public int heightmapResolution { get; } = 513;
        float[,] heights = new float[513, 513];
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            var copy = new float[height, width];
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) copy[y, x] = heights[yBase + y, xBase + x];
            return copy;
        }
        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            for (int y = 0; y < values.GetLength(0); y++) for (int x = 0; x < values.GetLength(1); x++) heights[yBase + y, xBase + x] = values[y, x];
        }
    }

    public class Terrain : Behaviour
    {
        static Terrain last;
        public Terrain() { last = this; }
        /// <summary>
        /// Gives the terrain constructed last, even if it is destroyed or inactive. Unity gives the
        /// active terrain.
        /// </summary>
        public static Terrain activeTerrain => last;
        public TerrainData terrainData { get; set; } = new TerrainData();
        public Material materialTemplate { get; set; } = new Material(Shader.Find("Terrain"));
        public int heightmapMaximumLOD { get; set; }
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Keeps its triggers and bools; a trigger plays the states that the host gave it, in turn, each
    /// for its length, calling its behaviours' OnStateEnter and OnStateExit.
    /// </summary>
    public class Animator : Behaviour
    {
        public class State { public string name; public float length; public StateMachineBehaviour[] behaviours; }
        readonly Dictionary<string, List<State>> byTrigger = new Dictionary<string, List<State>>();
        readonly Queue<State> queue = new Queue<State>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        State current;
        float enteredAt;
        public readonly List<string> triggers = new List<string>();
        public bool applyRootMotion { get; set; }

        public void AddState(string trigger, string name, float length, params StateMachineBehaviour[] behaviours)
        {
            if (!byTrigger.TryGetValue(trigger, out var list)) byTrigger[trigger] = list = new List<State>();
            list.Add(new State { name = name, length = length, behaviours = behaviours });
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (!byTrigger.TryGetValue(name, out var states)) return;
            queue.Clear();
            current = null;
            foreach (var s in states) queue.Enqueue(s);
        }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool b) && b;

        internal override void EngineTick()
        {
            if (current != null && Time.time - enteredAt >= current.length)
            {
                var leaving = current;
                current = null;
                foreach (var b in leaving.behaviours) b.OnStateExit(this, new AnimatorStateInfo(), 0);
            }
            if (current == null && enabled && queue.Count > 0)
            {
                current = queue.Dequeue();
                enteredAt = Time.time;
                foreach (var b in current.behaviours) b.OnStateEnter(this, new AnimatorStateInfo(), 0);
            }
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, MiddleCenter }
    public enum FontStyle { Normal, Bold, Italic }

    public class GUIStyleState { public Color textColor; }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The last label drawn.</summary>
        public static string lastLabel { get; private set; }
        /// <summary>
        /// Nothing is drawn; only the text is kept in lastLabel.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => lastLabel = text;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; }
    }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        public bool active { get; set; } = true;
        /// <summary>
        /// All arguments are ignored, and the keyboard stays active until set otherwise. Unity
        /// opens an on-screen keyboard showing the given text.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure) =>
            new TouchScreenKeyboard();
    }

    /// <summary>Java classes exist only on Android; this platform answers WindowsPlayer.</summary>
    public class AndroidJavaObject
    {
        public T Call<T>(string method, params object[] args) => throw new NotSupportedException("Android only");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
        public T CallStatic<T>(string method, params object[] args) => throw new NotSupportedException("Android only");
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<int, Action> layouts = new Dictionary<int, Action>();
        internal static int pending = -1;
        public static int loadedScene { get; private set; } = -1;

        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        internal static void Load(int index)
        {
            foreach (var o in Engine.objects.Where(o => !o.Persistent).ToList()) Engine.Destroy(o);
            loadedScene = index;
            Engine.layingOut = true;
            try { layouts[index](); }
            finally { Engine.EndLayout(); }
        }
    }
}

namespace UnityEngine.iOS { public static class Device { } }
namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On } }
namespace UnityEngine.Android { public static class Permission { } }

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToList()) l(arg0); }
    }
}

namespace UnityStandIn
{
    using UnityEngine;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// The host's side of the stand-in: it registers each scene's layout under its build index,
    /// loads a scene and runs frames, about 30 a second, on the real clock.
    /// </summary>
    public static class EngineHost
    {
        public static void RegisterScene(int buildIndex, Action layout) => SceneManager.layouts[buildIndex] = layout;

        /// <summary>Destroys every object, persistent ones too, and restarts the clock.</summary>
        public static void Reset()
        {
            foreach (var o in Engine.objects.ToList()) Engine.Destroy(o);
            Engine.coroutines.Clear();
            SceneManager.pending = -1;
            Application.quitRequested = false;
            Time.Reset();
        }

        public static void LoadScene(int buildIndex) => SceneManager.Load(buildIndex);
        public static int LoadedScene => SceneManager.loadedScene;
        public static void Frame() => Engine.Frame();

        /// <summary>Runs frames for the seconds given, or until the condition holds or Quit is called.</summary>
        public static bool Run(double seconds, Func<bool> until = null)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds && !Application.quitRequested)
            {
                long start = watch.ElapsedMilliseconds;
                Engine.Frame();
                if (until != null && until()) return true;
                int rest = 33 - (int)(watch.ElapsedMilliseconds - start);
                if (rest > 0) System.Threading.Thread.Sleep(rest);
            }
            return until == null;
        }

        public static IEnumerable<GameObject> Objects => Engine.objects.ToList();
    }
}
