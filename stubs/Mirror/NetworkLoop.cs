// Stand-in only (no Mirror counterpart): Mirror's per-frame work in one process. Runs deferred steps (a
// client's part of a scene change), the client's connection timeout and pings, and the [SyncVar(hook = ...)]
// hooks, which with no weaver are found by comparing each hooked field of every spawned behaviour with its last
// value, before each deferred step and at the end of a frame, as a host's setter calls them at each change; and
// clears Mirror's statics on EngineLoop.onReset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    internal static class NetworkLoop
    {
        static bool hooked;
        static readonly List<Action> deferred = new List<Action>();
        static readonly Dictionary<NetworkBehaviour, object[]> lastValues = new Dictionary<NetworkBehaviour, object[]>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<Type, (FieldInfo field, MethodInfo hook)[]> hookCache = new Dictionary<Type, (FieldInfo, MethodInfo)[]>();

        internal static void Ensure()
        {
            if (hooked) return;
            hooked = true;
            EngineLoop.onFrameStart += RunDeferred;
            EngineLoop.onBeforeUpdate += RunDeferred;
            EngineLoop.onAfterUpdate += AfterUpdate;
            EngineLoop.onReset += ResetAll;
        }

        internal static void Defer(Action action) { Ensure(); deferred.Add(action); }

        static void RunDeferred()
        {
            while (deferred.Count > 0)
            {
                CheckHooks();
                Action a = deferred[0];
                deferred.RemoveAt(0);
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void AfterUpdate()
        {
            RunDeferred();
            NetworkClient.Tick();
            CheckHooks();
        }

        // ---------------------------------------------------------------- SyncVar hooks
        static (FieldInfo field, MethodInfo hook)[] Hooks(Type type)
        {
            if (hookCache.TryGetValue(type, out var hooks)) return hooks;
            List<(FieldInfo, MethodInfo)> list = new List<(FieldInfo, MethodInfo)>();
            for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    string hookName = f.GetCustomAttribute<SyncVarAttribute>()?.hook;
                    if (string.IsNullOrEmpty(hookName)) continue;
                    MethodInfo m = null;
                    for (Type h = type; h != null && m == null; h = h.BaseType)
                        m = h.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                             .FirstOrDefault(x => x.Name == hookName && x.GetParameters().Length == 2);
                    if (m == null) Debug.LogError("SyncVar hook " + hookName + " of " + type.Name + "." + f.Name + " not found");
                    else list.Add((f, m));
                }
            return hookCache[type] = list.ToArray();
        }

        /// <summary>Takes the current values as the baseline: no hook for what an object holds when it appears.</summary>
        internal static void Record(NetworkIdentity identity)
        {
            foreach (NetworkBehaviour b in identity.NetworkBehaviours)
            {
                var hooks = Hooks(b.GetType());
                if (hooks.Length > 0) lastValues[b] = hooks.Select(h => h.field.GetValue(b)).ToArray();
            }
        }

        internal static void Forget(NetworkIdentity identity)
        {
            foreach (NetworkBehaviour b in identity.NetworkBehaviours) lastValues.Remove(b);
        }

        static bool Same(object a, object b)
        {
            if (a is UnityEngine.Object || b is UnityEngine.Object) return (a as UnityEngine.Object) == (b as UnityEngine.Object);
            return Equals(a, b);
        }

        static void CheckHooks()
        {
            foreach (NetworkIdentity identity in NetworkServer.spawned.Values.ToArray())
            {
                if (identity == null || !identity.isClient) continue;
                foreach (NetworkBehaviour b in identity.NetworkBehaviours)
                {
                    if (!lastValues.TryGetValue(b, out object[] last)) continue;
                    var hooks = Hooks(b.GetType());
                    for (int i = 0; i < hooks.Length; i++)
                    {
                        object current = hooks[i].field.GetValue(b);
                        if (Same(last[i], current)) continue;
                        object old = last[i];
                        last[i] = current;
                        try { hooks[i].hook.Invoke(b, new[] { old, current }); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    }
                }
            }
        }

        // ---------------------------------------------------------------- reset
        static void ResetAll()
        {
            deferred.Clear();
            lastValues.Clear();
            NetworkManager.singleton = null;
            NetworkManager.networkSceneName = "";
            NetworkServer.ResetStatics();
            NetworkClient.ResetStatics();
            NetworkTime.ResetStatics();
            NetworkWriterExtensions.ResetAssets();
        }
    }
}
