// Shared test helpers: a fresh run of the engine and the game's statics, and builders for scene objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected World()
    {
        EngineLoop.Reset();
        ResetStatics(typeof(MenuManager).Assembly);
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        PlayerPrefs.Unload();
        Debug.logs.Clear();
        UnityEngine.Random.InitState(7);
        Application.quitRequested = false;
    }

    public void Dispose() { EngineLoop.Reset(); Directory.Delete(dir, true); }

    static Dictionary<FieldInfo, object> initialStatics;

    /// <summary>Static fields of the game's classes back to a new run's values (taken once, after their initialisers ran).</summary>
    static void ResetStatics(Assembly game)
    {
        if (initialStatics == null)
        {
            initialStatics = new Dictionary<FieldInfo, object>();
            foreach (Type t in game.GetTypes().Where(t => !t.Name.Contains('<') && !t.IsGenericTypeDefinition))
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = Copy(f.GetValue(null));
            }
        }
        foreach (var (f, value) in initialStatics) f.SetValue(null, Copy(value));
    }
    static object Copy(object v) => v is Array a ? a.Clone() : v is ICollection && v.GetType().IsGenericType ? Activator.CreateInstance(v.GetType(), v) : v;

    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>Adds a component to a new object, its serialized fields set first, as a scene loads it.</summary>
    public static T Add<T>(string name, GameObject parent = null, params (string field, object value)[] fields) where T : Component
    {
        GameObject go = Obj(name, parent, false);
        T c = go.AddComponent<T>();
        foreach (var (field, value) in fields) Set(c, field, value);
        go.SetActive(true);
        return c;
    }

    /// <summary>A part of an object: a child with a component, its serialized fields set.</summary>
    public static T Part<T>(GameObject parent, string name, params (string, object)[] fields) where T : Component => Add<T>(name, parent, fields);

    public static FieldInfo Field(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(name);
    }
    public static void Set(object o, string field, object value) => Field(o.GetType(), field).SetValue(o, value);
    public static T Get<T>(object o, string field) => (T)Field(o.GetType(), field).GetValue(o);

    /// <summary>Wires an inspector UnityEvent to a handler, as the scene does.</summary>
    public static void On(object o, string eventField, UnityAction action) => Get<UnityEvent>(o, eventField).AddListener(action);

    /// <summary>Nothing logged an error or an exception.</summary>
    public static void NoErrors()
    {
        string[] errors = Debug.logs.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).ToArray();
        Assert.True(errors.Length == 0, string.Join("\n", errors));
    }

    public static void Frames(int n = 1) { for (int i = 0; i < n; i++) EngineLoop.Step(); }
    public static void Seconds(float s) => EngineLoop.Run(s);
    public static void Press(KeyCode key) { Input.PressKey(key); EngineLoop.Step(); }
}
