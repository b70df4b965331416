// Stand-in only (no Unity counterpart): the player loop. The example and the tests step frames here; it calls
// the lifecycle messages in Unity's order, runs coroutines, fixed steps, end-of-frame destruction, and
// Reset() returns the engine to a new run's state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> enabledCalled = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static float fixedAccumulator;
        static bool initialized;

        /// <summary>Raised at a frame's start (before Start, as Unity's early update), at each fixed step after FixedUpdate (physics), before Update, and after LateUpdate.</summary>
        public static event Action onFrameStart, onFixedStep, onBeforeUpdate, onAfterUpdate, onReset;

        internal static IEnumerable<GameObject> AllGameObjects() => gameObjects.Where(g => !g.destroyed).ToArray();
        internal static void Register(GameObject go) { EnsureInitialized(); gameObjects.Add(go); }

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods once, before the first scene's objects.</summary>
        public static void EnsureInitialized()
        {
            if (initialized) return;
            initialized = true;
            string engine = typeof(Object).Assembly.GetName().Name;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == engine)).ToArray())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null) m.Invoke(null, null);
            }
        }

        // ---------------------------------------------------------------- messages
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methodCache[(type, name)] = m;
        }
        internal static void Message(object target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        /// <summary>SendMessage: calls the method on every component of the object that has it.</summary>
        public static void Send(GameObject go, string name, object arg = null)
        {
            // Nothing happens when no component has the method, while Unity's SendMessage logs an
            // error by default (SendMessageOptions.RequireReceiver).
            foreach (Component c in go.components.ToArray()) if (!c.destroyed && (!(c is Behaviour b) || b.enabled)) Message(c, name, arg);
        }

        // ---------------------------------------------------------------- lifecycle
        internal static void ComponentAdded(Component c)
        {
            Track(c);
            if (c is Behaviour b && c.gameObject.activeInHierarchy) Activate(b);
        }
        internal static void Track(Component c) { if (c is Behaviour b) behaviours.Add(b); }
        static void Activate(Behaviour b)
        {
            if (b.destroyed) return;
            if (awoken.Add(b)) Message(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy && enabledCalled.Add(b)) Message(b, "OnEnable");
        }
        static void Deactivate(Behaviour b)
        {
            if (enabledCalled.Remove(b)) Message(b, "OnDisable");
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy || !behaviours.Contains(b)) return;
            if (b.enabled) Activate(b); else Deactivate(b);
        }
        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                if (t.gameObject != go && !t.gameObject.activeSelf) continue;
                if (active && !t.gameObject.activeInHierarchy) continue;
                foreach (Behaviour b in t.gameObject.components.OfType<Behaviour>().ToArray())
                {
                    if (active) Activate(b);
                    else { Deactivate(b); if (b is MonoBehaviour mb) Coroutine.StopAll(mb); }
                }
            }
        }

        internal static void QueueDestroy(Object obj, float time)
        {
            if (obj.destroyQueued) return;
            if (time <= Time.time) obj.destroyQueued = true;
            destroyQueue.Add((obj, time));
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                // As Unity does, the object's own components go first (their OnDestroy still sees the children), then its children.
                foreach (Component c in go.components.ToArray().Reverse()) if (!(c is Transform)) DestroyComponent(c);
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                go.transform.parentValue?.children.Remove(go.transform);
                go.destroyed = true;
                go.transform.destroyed = true;
                gameObjects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else { Message(obj, "OnDestroy"); obj.destroyed = true; }
        }
        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.gameObject.activeInHierarchy) Deactivate(b);
                if (b is MonoBehaviour mb) Coroutine.StopAll(mb);
                if (awoken.Contains(b)) Message(b, "OnDestroy");
                behaviours.Remove(b); awoken.Remove(b); started.Remove(b); enabledCalled.Remove(b);
            }
            c.destroyed = true;
        }

        // ---------------------------------------------------------------- frames
        static bool Runs(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && awoken.Contains(b);

        static void Call(string message)
        {
            foreach (Behaviour b in behaviours.ToArray()) if (Runs(b) && started.Contains(b)) Message(b, message);
        }

        /// <summary>Runs one frame of dt seconds (scaled by Time.timeScale).</summary>
        public static void Step(float dt = 1f / 60f)
        {
            EnsureInitialized();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            // Advances by the stepped dt here, whereas Unity's realtimeSinceStartup follows the
            // real clock.
            Time.realtimeSinceStartup += dt;
            float scaled = dt * Time.timeScale;

            onFrameStart?.Invoke();
            RunStarts();
            fixedAccumulator += scaled;
            // There is no cap here, so a long frame runs every fixed step it owes. Unity limits
            // the fixed steps per frame through Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Call("FixedUpdate");
                onFixedStep?.Invoke();
            }
            Time.deltaTime = scaled;
            // Set to the raw scaled delta, whereas Unity's smoothDeltaTime is smoothed over recent
            // frames.
            Time.smoothDeltaTime = scaled;
            Time.time += scaled;
            Time.timeSinceLevelLoad += scaled;
            onBeforeUpdate?.Invoke();
            Call("Update");
            Coroutine.Resume(Coroutine.ReadyInUpdate);
            Call("LateUpdate");
            onAfterUpdate?.Invoke();
            Coroutine.Resume(c => c.waitingOn is WaitForEndOfFrame);
            FlushDestroy();
            Input.EndFrame();
        }
        /// <summary>Steps frames of dt seconds until the given time has passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-4));
            for (int i = 0; i < frames; i++) Step(dt);
        }

        static void RunStarts()
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (Runs(b) && started.Add(b)) Message(b, "Start");
        }
        internal static void FlushDestroy()
        {
            foreach (var entry in destroyQueue.ToArray())
                if (entry.time <= Time.time + 1e-5f)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.obj);
                }
        }

        /// <summary>Destroys every object and returns time, input, scenes and statics of the stand-ins to a new run's state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray()) if (go.transform.parentValue == null) DestroyNow(go);
            gameObjects.Clear(); behaviours.Clear(); awoken.Clear(); enabledCalled.Clear(); started.Clear(); destroyQueue.Clear();
            Coroutine.running.Clear();
            fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
            onReset?.Invoke();
            initialized = false;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = smoothDeltaTime = time = unscaledTime = fixedTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
            fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0;
        }
    }
}
