// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject): own code, written from the game's calls. Lifecycle messages run in Unity's order;
// frames are stepped by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. Null checks treat destroyed objects as null. Each game object
    /// keeps its Transform first in its component list, and component lookups walk that list and
    /// the transform tree. Coroutines are enumerators stepped by Advance and later resumed through
    /// Resume with a readiness test such as ReadyInUpdate. Destroy, DontDestroyOnLoad, SetActive,
    /// the enabled setter and AddComponent hand their changes to EngineLoop, and GameObject.Find,
    /// FindGameObjectsWithTag and FindObjectsOfType search the game objects EngineLoop returns.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        [NonSerialized] private string objectName = "";
        static int nextId = 1;
        [NonSerialized] private int instanceId = nextId++;

        public virtual string name { get => objectName; set => objectName = value; }
        /// <summary>
        /// Uses the short type name, so a GameObject named Cube prints as "Cube (GameObject)".
        /// Unity uses the full type name and prints "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => instanceId;
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            EngineLoop.QueueDestroy(obj, Time.time + t);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.SetScene(SceneManagement.SceneManager.dontDestroyScene);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, null, null, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, position, rotation, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, position, rotation, true);

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        /// <summary>
        /// Only components are searched. FindObjectsOfType&lt;GameObject&gt;() therefore gives an
        /// empty array here, unlike Unity, which returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            EngineLoop.AllGameObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] internal SceneManagement.Scene sceneValue;
        /// <summary>
        /// A plain field with no check that the tag is defined. Unity raises an error when an
        /// undefined tag is set, and also when one is passed to CompareTag.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneValue = SceneManagement.SceneManager.GetActiveScene();
            Type tt = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            Component tr = (Component)Activator.CreateInstance(tt, true);
            tr.gameObjectValue = this;
            this.components.Add(tr);
            EngineLoop.Register(this);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool noTransform) { this.name = name; sceneValue = SceneManagement.SceneManager.GetActiveScene(); EngineLoop.Register(this); }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public SceneManagement.Scene scene => transform.root.gameObject.sceneValue;
        internal void SetScene(SceneManagement.Scene s) { sceneValue = s; }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive) EngineLoop.ActivationChanged(this, isActive);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (typeof(Transform).IsAssignableFrom(r.m_Type0)) { if (!r.m_Type0.IsInstanceOfType(transform)) ReplaceTransform(r.m_Type0); }
                else if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectValue = this;
            Cloner.FillSerializedNulls(c);
            components.Add(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        void ReplaceTransform(Type type)
        {
            Transform old = transform, t = (Transform)Activator.CreateInstance(type, true);
            t.gameObjectValue = this;
            t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
            t.parentValue = old.parentValue;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = t;
            foreach (Transform c in old.children) { c.parentValue = t; t.children.Add(c); }
            components[0] = t;
        }

        public T GetComponent<T>() => transform.GetComponent<T>();
        public Component GetComponent(Type t) => transform.GetComponent(t);
        public bool TryGetComponent<T>(out T c) => transform.TryGetComponent(out c);
        public T[] GetComponents<T>() => transform.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => transform.GetComponentInParent<T>(includeInactive);

        /// <summary>
        /// Compares names only, so a name containing '/' matches no hierarchy path here. Unity
        /// treats such a name as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => EngineLoop.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectValue;
        public GameObject gameObject => gameObjectValue;
        public Transform transform => gameObjectValue?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObjectValue != null ? gameObjectValue.name : base.name; set { if (gameObjectValue != null) gameObjectValue.name = value; else base.name = value; } }
        public bool CompareTag(string t) => gameObject.tag == t;

        public T GetComponent<T>() { foreach (Component c in gameObject.components) if (c is T t && !c.destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (Component c in gameObject.components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => gameObject.components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.GetComponents<T>());
            foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, list);
        }
        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.GetComponents<T>());
            return list.ToArray();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                EngineLoop.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(IEnumerator routine) => Coroutine.StopRoutine(this, routine);
        public void StopCoroutine(string methodName) => Coroutine.StopNamed(this, methodName);
        public void StopAllCoroutines() => Coroutine.StopAll(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.FillSerializedNulls(so);
            EngineLoop.Message(so, "Awake");
            EngineLoop.Message(so, "OnEnable");
            return so;
        }
    }

    public class YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    /// <summary>A running coroutine; the scheduler is EngineLoop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal int advancedFrame;
        internal object waitingOn;
        internal float resumeTime;
        internal List<Coroutine> waiters = new List<Coroutine>();
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = NameOf(routine) };
            if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); return c; }
            running.Add(c);
            c.Advance();
            return c;
        }
        static string NameOf(IEnumerator routine)
        {
            string n = routine.GetType().Name; // <Method>d__N
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }

        internal void Advance()
        {
            if (done) return;
            waitingOn = null;
            advancedFrame = Time.frameCount;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (done) return;
            if (!more) { Finish(); return; }
            object y = routine.Current;
            switch (y)
            {
                case WaitForSeconds w: waitingOn = w; resumeTime = Time.time + w.seconds; break;
                case Coroutine child:
                    if (child.done) { waitingOn = null; break; }
                    waitingOn = child; child.waiters.Add(this); break;
                case IEnumerator nested when !(nested is CustomYieldInstruction):
                    Coroutine sub = Start(owner, nested);
                    if (sub != null && !sub.done) { waitingOn = sub; sub.waiters.Add(this); }
                    break;
                default: waitingOn = y; break;
            }
        }

        void Finish()
        {
            done = true;
            running.Remove(this);
            foreach (Coroutine w in waiters.ToArray()) if (!w.done && w.waitingOn == this) w.Advance();
            waiters.Clear();
        }

        internal void Stop() { if (!done) { done = true; running.Remove(this); } }
        internal static void StopAll(MonoBehaviour owner) { foreach (Coroutine c in running.Where(c => c.owner == (object)owner).ToArray()) c.Stop(); }
        internal static void StopRoutine(MonoBehaviour owner, IEnumerator r) { foreach (Coroutine c in running.Where(c => c.owner == (object)owner && c.routine == r).ToArray()) c.Stop(); }
        internal static void StopNamed(MonoBehaviour owner, string n) { foreach (Coroutine c in running.Where(c => c.owner == (object)owner && c.methodName == n).ToArray()) c.Stop(); }
        /// <summary>Resumes the coroutines whose wait is over at this point of the frame.</summary>
        internal static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in running.ToArray())
                if (!c.done && ready(c)) c.Advance();
        }
        internal static bool ReadyInUpdate(Coroutine c)
        {
            switch (c.waitingOn)
            {
                case null: return c.advancedFrame < Time.frameCount;
                case WaitForSeconds _: return c.advancedFrame < Time.frameCount && Time.time >= c.resumeTime - 1e-5f;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case Coroutine _: case WaitForEndOfFrame _: return false;
                default: return c.advancedFrame < Time.frameCount;
            }
        }
    }
}
