// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which can't be had here. It is
// not a rebuilt engine: it holds only the members the game's scripts call, and runs their life
// cycle as Unity does. Engine is the host's handle: it loads the scene built in code, steps one
// frame at a time and unloads everything. Nothing is drawn; a Rigidbody only moves by its velocity,
// and physics contacts are handed in by the host as messages. Debug.Log writes to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    #region Host

    /// <summary>
    /// What Unity's player does for a scene: Awake and OnEnable at load, then frames of Start,
    /// Update, due Invokes and coroutines, and LateUpdate.
    /// </summary>
    public static class Engine
    {
        internal class Pending
        {
            internal MonoBehaviour Owner;
            internal float Due;
            internal string Method;
            internal IEnumerator Routine;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Pending> Pendings = new List<Pending>();
        internal static bool Loaded;

        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Loads the objects made so far: Awake then OnEnable on each component of each active one.
        /// </summary>
        public static void Load()
        {
            Loaded = true;
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform.parent == null) Activate(go);
            }
        }

        /// <summary>
        /// Runs one frame of 1/60 s, scaled by Time.timeScale.
        /// </summary>
        public static void Frame()
        {
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> live = Objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.Components.OfType<MonoBehaviour>()).Where(b => b._live).ToList();
            foreach (MonoBehaviour b in live)
            {
                if (b._live && !b._started)
                {
                    b._started = true;
                    Call(b, "Start");
                }
            }
            foreach (GameObject go in Objects.ToArray())
            {
                Rigidbody body = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
                if (body != null) go.transform.position += body.velocity * Time.deltaTime;
            }
            foreach (MonoBehaviour b in live)
            {
                if (b._live) Call(b, "Update");
            }
            foreach (Pending p in Pendings.FindAll(p => p.Due <= Time.time))
            {
                Pendings.Remove(p);
                if (p.Owner.Destroyed) continue;
                if (p.Method != null) Call(p.Owner, p.Method);
                else Step(p.Owner, p.Routine);
            }
            foreach (MonoBehaviour b in live)
            {
                if (b._live && b._started) Call(b, "LateUpdate");
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Destroys every object and resets the engine, so that the next scene starts as at launch.
        /// </summary>
        public static void UnloadAll()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform.parent == null) Object.Destroy(go);
            }
            Objects.Clear();
            Pendings.Clear();
            Loaded = false;
            Time.time = 0;
            Time.timeScale = 1;
            AudioListener.pause = false;
            Input.SetTouch(false, Vector3.zero);
            Input.EndFrame();
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.Components.OfType<MonoBehaviour>().ToArray()) Wake(b);
            foreach (Transform child in go.transform.Children.ToArray()) Activate(child.gameObject);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (!b._awake)
            {
                b._awake = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b._live && b.gameObject.activeInHierarchy)
            {
                b._live = true;
                Call(b, "OnEnable");
            }
        }

        internal static void Sleep(MonoBehaviour b)
        {
            if (!b._live) return;
            b._live = false;
            Call(b, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.Components.OfType<MonoBehaviour>().ToArray())
            {
                Sleep(b);
                // An inactive object's coroutines stop, as in Unity.
                Pendings.RemoveAll(p => p.Owner == b && p.Routine != null);
            }
            foreach (Transform child in go.transform.Children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (!routine.MoveNext()) return;
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            Pendings.Add(new Pending { Owner = owner, Routine = routine, Due = Time.time + (wait == null ? 0f : wait.Seconds) });
        }

        /// <summary>
        /// Calls a method of the script by name, private ones included, as Unity's messages do.
        /// Returns false when the script has no such method.
        /// </summary>
        internal static bool Call(MonoBehaviour b, string name, params object[] args)
        {
            string key = b.GetType().FullName + "." + name + "/" + args.Length;
            MethodInfo method;
            if (!_methods.TryGetValue(key, out method))
            {
                for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                }
                _methods[key] = method;
            }
            if (method == null) return false;
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }
    }

    #endregion

    #region Objects

    public class Object
    {
        public string name;
        internal bool Destroyed;

        /// <summary>
        /// A destroyed object compares equal to null, as in Unity.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Copies the object's whole hierarchy and components. References between objects are not
        /// remapped: each copy keeps the values its original had.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // This stub copies only a GameObject original; Unity also accepts a component and
            // returns the matching component of the copy.
            GameObject copy = Copy(original as GameObject, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (Engine.Loaded) Engine.Activate(copy);
            return copy as T;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            // Every copy keeps its original's name here, whereas Unity gives the copied root a
            // name ending in (Clone).
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy._active = original._active;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component component in original.Components)
            {
                if (component is Transform) continue;
                // This is a shallow copy: every field is copied as it is, private and unserialized
                // ones included, and an array or list is shared with the original. Unity copies
                // only serialized fields and gives the copy its own arrays and lists.
                Component clone = (Component)component.MemberwiseClone();
                clone._gameObject = copy;
                MonoBehaviour b = clone as MonoBehaviour;
                if (b != null) b._awake = b._live = b._started = false;
                copy.Components.Add(clone);
            }
            foreach (Transform child in original.transform.Children) Copy(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>
        /// Runs OnDisable and OnDestroy at once and removes the object with its children.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // This stub destroys only a GameObject and leaves a component that is passed in where
            // it is; Unity removes that component. Unity also holds the removal until after the
            // frame's updates, so the object still compares unequal to null for the rest of that
            // frame.
            GameObject go = obj as GameObject;
            if (go == null) return;
            Engine.Deactivate(go);
            Kill(go);
            go.transform.parent = null;
        }

        static void Kill(GameObject go)
        {
            foreach (MonoBehaviour b in go.Components.OfType<MonoBehaviour>().ToArray())
            {
                if (b._awake) Engine.Call(b, "OnDestroy");
            }
            foreach (Transform child in go.transform.Children.ToArray()) Kill(child.gameObject);
            go.Destroyed = true;
            foreach (Component component in go.Components) component.Destroyed = true;
            Engine.Objects.Remove(go);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component component in go.Components)
                {
                    if (component is T) return (T)(object)component;
                }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool _active = true;
        readonly Transform _transform;

        public string tag = "Untagged";

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            Components.Add(_transform);
            Engine.Objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get { return _active && !Destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool wasActive = activeInHierarchy;
            _active = value;
            if (!Engine.Loaded) return;
            if (wasActive && !value) Engine.Deactivate(this);
            else if (activeInHierarchy) Engine.Activate(this);
        }

        public bool CompareTag(string tag)
        {
            // This stub only compares the strings; Unity reports an error when the tag is not
            // defined in the project.
            return this.tag == tag;
        }

        public T GetComponent<T>() where T : Component
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component._gameObject = this;
            Components.Add(component);
            MonoBehaviour b = component as MonoBehaviour;
            if (b != null && Engine.Loaded) Engine.Wake(b);
            return component;
        }

        /// <summary>
        /// Calls the named method, private ones included, on each script of the object.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in Components.OfType<MonoBehaviour>().ToArray())
            {
                if (b._live) Engine.Call(b, methodName, value);
            }
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Objects.Where(go => go.activeInHierarchy && go.CompareTag(tag)).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }

        public T GetComponent<T>() where T : Component
        {
            return _gameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// Position is the parent's plus the local one; rotation and scale don't enter positions.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        /// <summary>
        /// Setting the parent keeps the world position.
        /// </summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 world = position;
                if (_parent != null) _parent.Children.Remove(this);
                _parent = value;
                if (_parent != null) _parent.Children.Add(this);
                position = world;
            }
        }

        public int childCount { get { return Children.Count; } }

        public Transform GetChild(int index)
        {
            return Children[index];
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                MonoBehaviour b = this as MonoBehaviour;
                if (b == null || !Engine.Loaded || !b._awake) return;
                if (value) Engine.Wake(b);
                else Engine.Sleep(b);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awake, _live, _started;

        public void Invoke(string methodName, float time)
        {
            // This stub ignores a name that matches no method when the call falls due; Unity logs
            // an error that the method couldn't be called.
            Engine.Pendings.Add(new Engine.Pending { Owner = this, Method = methodName, Due = Time.time + time });
        }

        /// <summary>
        /// Runs the routine up to its first yield now, the rest on the frames it waits for.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Any yielded value other than WaitForSeconds, null included, waits zero seconds here.
            // A routine started in Start or Update therefore resumes in the same frame's pending
            // pass, whereas Unity resumes after null on the next frame and waits on other
            // instructions as each one needs.
            Engine.Step(this, routine);
            return new Coroutine();
        }
    }

    public class Coroutine
    {
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    #endregion

    #region Components

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public Color backgroundColor;

        /// <summary>
        /// Returns the first camera on an active object, whatever its tag; Unity's Camera.main is
        /// the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop is called, and PlayOneShot below does nothing. In Unity,
        /// a clip that does not loop sets isPlaying back to false when it ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Sprite : Object
    {
    }

    /// <summary>
    /// material and sharedMaterial are the same here: no per-renderer copy is made.
    /// </summary>
    public class Renderer : Component
    {
        public Material material;
        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return material; }
            set { material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Moves its object by its velocity each frame; no gravity, no collisions.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public class Collider : Component
    {
    }

    public class Collision
    {
        public Collision(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }

        public GameObject gameObject { get; private set; }
    }

    #endregion

    #region Static services

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class RenderSettings
    {
        public static Color fogColor;
    }

    public static class Debug
    {
        /// <summary>
        /// Always true in this stub; in Unity it is true only in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// The host sets the touch for the coming frame with SetTouch.
    /// </summary>
    public static class Input
    {
        static bool _held, _wasHeld;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 can ever be held here, because SetTouch sets a single touch.
            return button == 0 && _held && !_wasHeld;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && _held;
        }

        public static void SetTouch(bool held, Vector3 position)
        {
            _held = held;
            mousePosition = position;
        }

        internal static void EndFrame()
        {
            _wasHeld = _held;
        }
    }

    /// <summary>
    /// Kept in memory for the life of the process.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        static T Get<T>(string key, T defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) ? (T)value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { _values[key] = value; }
        public static void SetFloat(string key, float value) { _values[key] = value; }
        public static void SetString(string key, string value) { _values[key] = value; }
        public static void DeleteAll() { _values.Clear(); }
    }

    public static class Random
    {
        static readonly System.Random _random = new System.Random();

        /// <summary>
        /// The maximum is excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max is never returned here; Unity's float Range
            // includes max.
            return min + (float)_random.NextDouble() * (max - min);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)Math.PI / 180f;

        public static float Clamp01(float value) { return Math.Max(0f, Math.Min(1f, value)); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        /// <summary>
        /// A smooth noise in 0..1; not Perlin's, which nothing here needs exactly.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            return 0.5f + 0.25f * (Sin(x * 1.3f + y * 0.7f) + Sin(x * 0.37f - y * 1.9f));
        }
    }

    #endregion

    #region Values

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        /// <summary>
        /// Exact comparison of the components here; Unity's Vector3 == is true for vectors that are
        /// only approximately equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z);
        }
    }

    /// <summary>
    /// Only carries Euler angles: nothing here turns a vector.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity { get { return new Quaternion(); } }

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", r, g, b, a);
        }
    }

    #endregion

    #region Attributes

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    #endregion
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    /// <summary>
    /// The host calls the handlers: no click is routed here.
    /// </summary>
    public class Button : Behaviour
    {
        public Image image { get { return GetComponent<Image>(); } }
    }
}
