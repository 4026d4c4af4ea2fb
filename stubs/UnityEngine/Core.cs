// Plain stand-in for the Unity engine: objects, components, behaviours, their life cycle and
// coroutines. Unity itself cannot be had here; this runs the game's scripts as Unity would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        [NonSerialized] readonly int _id = ++_nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return o is null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return _id; }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) Engine.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// Does nothing, as no scene is ever loaded here; only Engine.Reset clears the objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine.Objects.ToList())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is T t && !c.destroyed) return t;
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, true, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, true, position, rotation);
        }

        static T Clone<T>(T original, Transform parent, bool hasParent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Serialization.CloneHierarchy(source, map);
            var t = copy.transform;
            if (hasParent)
                t.SetParent(parent, false);
            else
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            copy.name = source.name + "(Clone)";
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            _activeSelf = active;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.Objects.Add(this);
            Engine.Changed();
        }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was == activeInHierarchy) return;
            if (value) Engine.Wake(this);
            else Engine.Sleep(this, true);
        }

        public bool CompareTag(string value) { return tag == value; }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Objects.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            var c = Serialization.Create(type, this);
            if (activeInHierarchy && c is MonoBehaviour mb) Engine.WakeBehaviour(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        /// <summary>
        /// A message that no behaviour has is dropped silently; Unity's default logs an error when
        /// nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
                Engine.Send(mb, methodName, value);
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public bool CompareTag(string value) { return _gameObject.CompareTag(value); }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                {
                    if (value) Engine.Enable(mb);
                    else Engine.Disable(mb);
                }
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the game object '{0}' is inactive!", name));
                return null;
            }
            var co = new Coroutine(this);
            co.stack.Push(routine);
            Engine.Coroutines.Add(co);
            co.Advance();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = Engine.FindMethod(GetType(), methodName, null);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Engine.Coroutines)
                if (co.owner == this) co.done = true;
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int readyFrame;
        internal double readyTime;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner) { this.owner = owner; }

        internal bool IsReady
        {
            get { return Engine.FrameCount >= readyFrame && Engine.Now >= readyTime - 1e-6 && (waitFor == null || waitFor.done); }
        }

        // Runs the routine up to its next yield; nested enumerators run inside their caller.
        internal void Advance()
        {
            waitFor = null;
            while (!done)
            {
                if (stack.Count == 0) { done = true; return; }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { done = true; Debug.LogException(e); return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                var current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                readyFrame = Engine.FrameCount + 1;
                // Any other yielded value, null and other yield instructions alike, resumes on the
                // next frame.
                readyTime = current is WaitForSeconds w ? Engine.Now + w.seconds : 0;
                waitFor = current as Coroutine;
                return;
            }
        }
    }

    // The host's part: the frame loop Unity runs, and the calls a host needs to run a scene.
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> _destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> _methods = new Dictionary<(Type, string, Type), MethodInfo>();
        static int _version, _cachedVersion = -1;
        static List<MonoBehaviour> _behaviours;
        static List<Collider2D> _colliders;

        public static float DeltaTime = 0.02f;
        public static int FrameCount { get; private set; }
        internal static double Now;
        internal static bool quit;

        public static bool IsQuit { get { return quit; } }

        // Destroys every object and starts time again: a new, empty world.
        public static void Reset()
        {
            // As when the player quits: everything goes, and no script hears of it.
            foreach (var go in Objects)
            {
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            Objects.Clear();
            Changed();
            Coroutines.Clear();
            _destroyQueue.Clear();
            Physics2D.pairs.Clear();
            EventSystems.EventSystem.Release();
            GUI.drawn.Clear();
            Now = 0;
            FrameCount = 0;
            quit = false;
        }

        // The editor's part: OnValidate on every behaviour under root, as when the scene was saved.
        public static void Validate(GameObject root)
        {
            foreach (var mb in root.components.OfType<MonoBehaviour>().ToList()) Send(mb, "OnValidate", null);
            foreach (Transform child in root.transform) Validate(child.gameObject);
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !quit; i++) Frame();
        }

        public static void Run(float seconds)
        {
            double end = Now + seconds - 1e-6;
            while (Now < end && !quit) Frame();
        }

        // Runs frames until the condition holds or the time is up; tells which.
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Now + maxSeconds;
            while (!condition())
            {
                if (Now >= end || quit) return false;
                Frame();
            }
            return true;
        }

        static void Frame()
        {
            FrameCount++;
            // Each frame advances a fixed DeltaTime, 0.02 s unless the host changes it, not real
            // time; a WaitForSeconds(0.1f) yielded in one frame resumes five frames later.
            Now += DeltaTime;
            Time.deltaTime = DeltaTime;
            RunStarts();
            // Physics runs once a frame and no FixedUpdate or LateUpdate is sent; in Unity,
            // physics and FixedUpdate keep their own fixed timestep.
            Physics2D.Simulate();
            foreach (var mb in Behaviours())
                if (mb.started && FindMethod(mb.GetType(), "Update", null) != null && mb.isActiveAndEnabled) Send(mb, "Update", null);
            foreach (var co in Coroutines.ToList())
                if (!co.done && co.IsReady) co.Advance();
            Coroutines.RemoveAll(co => co.done);
            // OnGUI runs once a frame, after drawn is cleared, so DrawnThisFrame holds only this
            // frame's calls; Unity calls OnGUI for each GUI event, several times a frame.
            GUI.drawn.Clear();
            foreach (var mb in Behaviours())
                if (FindMethod(mb.GetType(), "OnGUI", null) != null && mb.isActiveAndEnabled) Send(mb, "OnGUI", null);
            // Destroy takes effect here, at the end of the frame once its delay has passed; until
            // then the object still compares unequal to null.
            foreach (var item in _destroyQueue.Where(x => x.Value <= Now + 1e-6).ToList())
            {
                _destroyQueue.Remove(item);
                DestroyNow(item.Key);
            }
        }

        // Start runs once before a behaviour's first Update, or before input reaches it.
        internal static void RunStarts()
        {
            foreach (var mb in Behaviours())
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start", null);
                }
        }

        // Objects or components came or went: the cached lists are made again when next asked for.
        internal static void Changed() { _version++; }

        static void Cache()
        {
            if (_cachedVersion == _version) return;
            var all = Objects.SelectMany(go => go.components).ToList();
            _behaviours = all.OfType<MonoBehaviour>().ToList();
            _colliders = all.OfType<Collider2D>().ToList();
            _cachedVersion = _version;
        }

        static List<MonoBehaviour> Behaviours()
        {
            Cache();
            return _behaviours;
        }

        internal static List<Collider2D> Colliders()
        {
            Cache();
            return _colliders;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            _destroyQueue.Add(new KeyValuePair<Object, double>(obj, Now + t));
        }

        /// <summary>
        /// No OnDestroy message is ever sent, unlike Unity; a destroyed behaviour only gets
        /// OnDisable if its OnEnable had run.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Sleep(go, false);
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                go.transform.SetParent(null, false);
                foreach (var c in go.components) Kill(c);
                go.destroyed = true;
                Objects.Remove(go);
                Changed();
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.onEnableCalled) Disable(mb);
                c.gameObject.components.Remove(c);
                Kill(c);
                Changed();
            }
            else obj.destroyed = true;
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            foreach (var co in Coroutines)
                if (co.owner == c) co.done = true;
        }

        internal static void Wake(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) WakeBehaviour(mb);
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeInHierarchy) Wake(child.gameObject);
        }

        internal static void WakeBehaviour(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake", null);
            }
            if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy && !mb.destroyed) Enable(mb);
        }

        // Called on deactivation: OnDisable, and the coroutines of the object's behaviours stop.
        internal static void Sleep(GameObject go, bool root)
        {
            if (!root && !go.activeSelf) return;
            foreach (var c in go.components.ToList())
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (mb.onEnableCalled) Disable(mb);
                mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transform) Sleep(child.gameObject, false);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            mb.onEnableCalled = true;
            Send(mb, "OnEnable", null);
        }

        internal static void Disable(MonoBehaviour mb)
        {
            mb.onEnableCalled = false;
            Send(mb, "OnDisable", null);
        }

        // The instance method of that name taking no argument, or one that accepts argType.
        internal static MethodInfo FindMethod(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            if (_methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (argType == null ? m.GetParameters().Length == 0
                        : m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(argType)));
            _methods[key] = found;
            return found;
        }

        // Calls a message method by name, as Unity does; an exception is logged, not thrown.
        internal static void Send(MonoBehaviour mb, string name, object arg)
        {
            var method = FindMethod(mb.GetType(), name, arg?.GetType());
            if (method == null || mb.destroyed) return;
            try
            {
                var result = method.Invoke(mb, arg == null ? null : new[] { arg });
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Rethrow(TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}
