// Stand-in for the Unity engine (UnityEngine): a plain replacement that runs the game's scripts
// without Unity. A World is one running copy of the game (one device); Tick runs one frame of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Not Unity API: one running copy of the game, driven by the host and the tests.
    public class World
    {
        public static World Current;

        public readonly List<GameObject> roots = new List<GameObject>();
        public readonly List<string> guiLines = new List<string>();
        public string sceneName = "";
        public int sceneIndex = -1;
        public double time;
        public int scenesLoaded; // not Unity API: how many scenes this World has loaded, for the host
        internal int frame;
        internal bool ticking;
        internal readonly List<Component> toAwake = new List<Component>();
        internal readonly List<Component> toStart = new List<Component>();
        internal readonly List<Routine> routines = new List<Routine>();
        internal readonly List<GameObject> toDestroy = new List<GameObject>();
        internal readonly List<KeyValuePair<string, object[]>> callbacks = new List<KeyValuePair<string, object[]>>();
        internal int pendingScene = -1;
        internal string pendingSceneName;
        internal int nextSceneViewId;
        internal readonly PhotonClient photon;
        internal readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
        readonly string prefsFile;

        public World(string prefsFile = null, PhotonCloud cloud = null)
        {
            this.prefsFile = prefsFile;
            photon = new PhotonClient(this, cloud ?? new PhotonCloud());
            if (prefsFile != null && File.Exists(prefsFile))
                foreach (string line in File.ReadAllLines(prefsFile))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) prefs[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
        }

        internal void SavePrefs()
        {
            if (prefsFile != null)
                File.WriteAllLines(prefsFile, prefs.Select(p => p.Key + "\t" + p.Value.Replace("\n", " ")));
        }

        // Runs code with this World as the current one.
        public void Enter(Action action)
        {
            World previous = Current;
            Current = this;
            try { action(); }
            finally { Current = previous; }
        }

        // All GameObjects in hierarchy order (roots, then each one's children).
        public IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in root.SelfAndDescendants())
                    yield return go;
        }

        public IEnumerable<Component> ActiveComponents()
        {
            foreach (GameObject go in AllObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        yield return c;
        }

        public void LoadScene(int index, string name = null) { Enter(() => SceneManager.Load(this, index, name)); }

        public void Tick(float deltaTime)
        {
            Enter(() =>
            {
                ticking = true;
                frame++;
                time += deltaTime;
                Time.deltaTime = deltaTime;
                var due = callbacks.ToArray();
                callbacks.Clear();
                foreach (var cb in due)
                    foreach (Component c in ActiveComponents())
                        if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, cb.Key, cb.Value);
                AwakeAndStart();
                foreach (Component c in ActiveComponents())
                    if (c is MonoBehaviour mb && mb.enabled && mb.started && !mb.destroyed) Call(mb, "Update");
                foreach (Routine r in routines.ToArray())
                {
                    // Routines keep stepping while their owner's GameObject is inactive; only
                    // destruction stops them here, whereas Unity stops a deactivated object's
                    // coroutines.
                    if (r.owner.destroyed) { routines.Remove(r); continue; }
                    if (frame >= r.wakeFrame && time + 1e-6 >= r.wakeAt) r.Step(this);
                }
                guiLines.Clear();
                foreach (Component c in ActiveComponents())
                    if (c is MonoBehaviour mb && mb.enabled && mb.started && !mb.destroyed) Call(mb, "OnGUI");
                ticking = false;
                foreach (GameObject go in toDestroy.ToArray()) go.DestroyNow();
                toDestroy.Clear();
                if (pendingScene >= 0)
                {
                    int index = pendingScene;
                    pendingScene = -1;
                    SceneManager.Load(this, index, pendingSceneName);
                }
            });
        }

        internal void AwakeAndStart()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (Component c in toAwake.ToArray())
                {
                    if (c.destroyed || c.gameObject.world != this) { toAwake.Remove(c); continue; }
                    if (!c.gameObject.activeInHierarchy) continue;
                    toAwake.Remove(c);
                    any = true;
                    if (c is MonoBehaviour mb) Call(mb, "Awake");
                    if (c is Behaviour b) toStart.Add(b);
                }
                foreach (Component c in toStart.ToArray())
                {
                    if (c.destroyed) { toStart.Remove(c); continue; }
                    if (!c.gameObject.activeInHierarchy || !((Behaviour)c).enabled) continue;
                    toStart.Remove(c);
                    any = true;
                    ((Behaviour)c).started = true;
                    if (c is MonoBehaviour mb) Call(mb, "Start");
                }
                if (!any) return;
            }
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            return methods[key] = found;
        }

        // Calls a method by name as Unity's messages do, logging what it throws instead of stopping the frame.
        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public class Object
    {
        internal bool destroyed;
        string ownName;
        public virtual string name { get { return ownName; } set { ownName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives only the name, where Unity's Object.ToString adds the type in parentheses after
        /// it.
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object o)
        {
            // Destroying a Component here destroys its whole GameObject, while Unity removes just
            // that component; outside a Tick it also happens at once, where Unity always waits
            // until the end of the frame.
            GameObject go = o is Component c ? c.gameObject : o as GameObject;
            if (go == null) return;
            if (go.world != null && go.world.ticking) go.world.toDestroy.Add(go);
            else go.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o is Component c ? c.gameObject : o as GameObject;
            go.dontDestroy = true;
        }

        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            // Unlike Unity, the copy keeps the original's name without a "(Clone)" suffix, and its
            // components get Awake only at the next Tick, not during Instantiate.
            GameObject copy = original.CloneInto(null, map);
            foreach (Object made in map.Values)
                if (made is Component c) c.RemapFields(map);
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            World world = World.Current;
            if (world == null) return new T[0];
            return world.ActiveComponents().OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal World world;
        internal bool dontDestroy;
        bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            world = World.Current;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            world?.roots.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed || world == null) return false;
                return transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Only sets the flag: no OnEnable or OnDisable is sent, and Awake for components still
        /// waiting runs at the next Tick instead of during this call.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            // Unity calls Awake inside AddComponent on an active object; here Awake and Start wait
            // for the next Tick.
            Attach(c);
            c.OnAdded();
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (world != null) world.toAwake.Add(c);
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that no active object carries gives null here, while Unity throws if the tag
            // is not defined in the project.
            return World.Current?.AllObjects().FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject go in child.gameObject.SelfAndDescendants())
                    yield return go;
        }

        /// <summary>
        /// No OnDestroy message is sent to the destroyed components, unlike Unity.
        /// </summary>
        internal void DestroyNow()
        {
            if (destroyed) return;
            transform.SetParent(null);
            world?.roots.Remove(this);
            foreach (GameObject go in SelfAndDescendants().ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
        }

        internal GameObject CloneInto(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, active = active };
            copy.transform.position = transform.position;
            copy.transform.eulerAngles = transform.eulerAngles;
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component c in components)
                if (!(c is Transform))
                {
                    Component cc = c.Copy();
                    copy.Attach(cc);
                    map[c] = cc;
                }
            if (parent != null) copy.transform.SetParent(parent);
            foreach (Transform child in transform.children)
                child.gameObject.CloneInto(copy.transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject?.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        internal virtual void OnAdded() { }

        internal Component Copy()
        {
            // A shallow copy of every field, private ones too, so a clone shares lists and other
            // reference values with its original; Unity's Instantiate copies serialized fields
            // deeply and leaves unserialized ones at their defaults.
            var c = (Component)MemberwiseClone();
            c.gameObject = null;
            if (c is Behaviour b) b.started = false;
            return c;
        }

        internal void RemapFields(Dictionary<Object, Object> map)
        {
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(this) is Object o && map.TryGetValue(o, out Object mapped))
                        f.SetValue(this, mapped);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { owner = this, steps = routine };
            World world = gameObject.world ?? World.Current;
            world.routines.Add(r);
            r.Step(world);
            return r;
        }

        public void StopCoroutine(Coroutine routine)
        {
            (gameObject.world ?? World.Current).routines.Remove((Routine)routine);
        }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(Delayed(methodName, time));
        }

        IEnumerator Delayed(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            World.Call(this, methodName);
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Coroutine { }

    internal class Routine : Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator steps;
        internal double wakeAt;
        internal int wakeFrame;

        internal void Step(World world)
        {
            bool more;
            try { more = steps.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { world.routines.Remove(this); return; }
            wakeFrame = world.frame + 1;
            wakeAt = steps.Current is WaitForSeconds w ? world.time + w.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// A plain field: moving a parent doesn't move its children, whereas Unity's position is in
        /// world space and follows the parent.
        /// </summary>
        public Vector3 position;
        Vector3 angles;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 eulerAngles
        {
            get { return angles; }
            set { angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        }

        static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }

        public void Rotate(Vector3 eulers) { eulerAngles = angles + eulers; }

        public void SetParent(Transform newParent)
        {
            if (parentTransform == newParent) return;
            World world = gameObject.world;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else world?.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else if (world != null && !gameObject.destroyed) world.roots.Add(gameObject);
        }

        public void SetAsLastSibling()
        {
            List<Transform> siblings = parentTransform?.children;
            if (siblings == null) return;
            siblings.Remove(this);
            siblings.Add(this);
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        /// <summary>
        /// Prints the raw float values, whereas Unity formats each one with a fixed number of
        /// decimals.
        /// </summary>
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Quaternion
    {
        /// <summary>
        /// The default struct is all zeros, not Unity's identity rotation (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) { random = new System.Random(seed); }
        public static int Range(int min, int max) { return min >= max ? min : random.Next(min, max); }
        /// <summary>
        /// Never returns max, as NextDouble is below 1; Unity's float Range can return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> Prefs { get { return World.Current.prefs; } }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Every value is stored as text, so GetInt parses a number saved with SetString, and
            // GetString reads one saved with SetInt; Unity keeps the types apart and gives the
            // default in both cases.
            return Prefs.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs.TryGetValue(key, out string v) ? v : defaultValue;
        }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void DeleteAll() { Prefs.Clear(); World.Current.SavePrefs(); }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            World.Current.SavePrefs();
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioClip playing; // not Unity API: what was played last, for the host's screen

        public void Play() { playing = clip; }
    }

    public class Canvas : Behaviour { }

    public static class GUILayout
    {
        public static void Label(string text) { World.Current.guiLines.Add(text); }
    }

    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class ContextMenuAttribute : Attribute { public ContextMenuAttribute(string itemName) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        // Not Unity API: the build list, filled by the host (names a scene is loaded by, and its builder).
        public static readonly List<KeyValuePair<string[], Action>> buildList = new List<KeyValuePair<string[], Action>>();

        public static void LoadScene(string sceneName)
        {
            int index = buildList.FindIndex(s => s.Key.Contains(sceneName));
            if (index < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded"); return; }
            World.Current.pendingScene = index;
            World.Current.pendingSceneName = sceneName;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildList.Count) { Debug.LogError("Scene " + sceneBuildIndex + " couldn't be loaded"); return; }
            World.Current.pendingScene = sceneBuildIndex;
            World.Current.pendingSceneName = null;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = World.Current.sceneIndex, name = World.Current.sceneName };
        }

        internal static void Load(World world, int index, string name)
        {
            foreach (GameObject go in world.roots.ToArray())
                if (!go.dontDestroy) go.DestroyNow();
            world.scenesLoaded++;
            world.sceneIndex = index;
            world.sceneName = name ?? buildList[index].Key[0];
            world.nextSceneViewId = 1;
            buildList[index].Value();
            world.photon.SceneLoaded();
        }
    }
}
