// Stand-in for Unity's scene management, legacy Input, Debug, Application, Cursor, Screen, PlayerPrefs, layers
// and the inspector attributes: own code, written from the game's calls. Input is fed through stand-in-only
// setters (SetKey, PressKey, SetAxis, SetMouseButton, mousePosition).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MinAttribute : Attribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Field)] public class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha) { } public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public readonly Type m_Type0; public RequireComponent(Type type) { m_Type0 = type; } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { }
        /// <summary>
        /// The load type is ignored, since EnsureInitialized runs every such method at once. Unity
        /// runs BeforeSceneLoad methods before the first scene loads, and AfterSceneLoad ones, the
        /// default, after its objects are awake.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    public static class Debug
    {
        /// <summary>Stand-in only: what was logged, for the example and tests.</summary>
        public static readonly List<string> logs = new List<string>();
        /// <summary>
        /// Log and LogWarning only append to logs and print nothing, unlike Unity, which writes
        /// them to the console and the player log.
        /// </summary>
        public static void Log(object message) => logs.Add(message?.ToString());
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => logs.Add("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) { logs.Add("Error: " + message); Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) { logs.Add("Exception: " + e); Console.Error.WriteLine(e); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
    }

    public static class Application
    {
        /// <summary>Stand-in only: set once Quit has been called.</summary>
        public static bool quitRequested;
        /// <summary>
        /// Only sets a flag here, whereas Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() => quitRequested = true;
        public static bool isPlaying => true;
        /// <summary>
        /// Unity gives a per-platform folder under the user's data directory; here it is the
        /// GAME_DATA_DIR environment variable, else the working directory.
        /// </summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Directory.GetCurrentDirectory();
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed defaults with setters here, whereas Unity's width and height are read-only and
        /// report the real window size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    /// <summary>Key-value store written to GAME_DATA_DIR (else the working directory)/PlayerPrefs.txt on Save(), read on first use.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('\t');
                        if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return values;
            }
        }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetString(string key, string value) => Values[key] = value;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetFloat(string key, float value) => Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float r) ? r : defaultValue;
        /// <summary>
        /// Unity also saves PlayerPrefs on a normal quit; here values reach the file only through
        /// Save.
        /// </summary>
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        /// <summary>Stand-in only: forgets the values in memory, so the next read loads the file as a new run would.</summary>
        public static void Unload() => values = null;
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        [SerializeField] int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int v) => new LayerMask { mask = v };
        /// <summary>The project's layers are not known here: each new name gets the next free layer.</summary>
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name not set up in the project; here an unknown name is given
            // layer 8 or the next one after it.
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            if (names.Count < 8) while (names.Count < 8) names.Add("");
            names.Add(layerName);
            return names.Count - 1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Count ? names[layer] : "";
        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, AltGr = 313,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), releaseAtEnd = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        /// <summary>
        /// Unity throws an ArgumentException for an axis not set up in the Input Manager; here any
        /// unknown axis reads 0.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        /// <summary>Stand-in only: holds or releases a key; a press is seen as down for the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed) held.Remove(key);
        }
        /// <summary>Stand-in only: a press that lasts one frame.</summary>
        public static void PressKey(KeyCode key) { SetKey(key, true); releaseAtEnd.Add(key); }
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void EndFrame()
        {
            down.Clear();
            foreach (KeyCode k in releaseAtEnd) held.Remove(k);
            releaseAtEnd.Clear();
            mouseScrollDelta = Vector2.zero;
        }
        internal static void Reset() { held.Clear(); down.Clear(); releaseAtEnd.Clear(); axes.Clear(); mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public GameObject[] GetRootGameObjects()
        {
            Scene self = this;
            return EngineLoop.AllGameObjects().Where(g => g.transform.parent == null && g.sceneValue.handle == self.handle).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static int nextHandle = 2;
        static Scene active = new Scene { handle = 1, name = "SampleScene" };
        internal static readonly Scene dontDestroyScene = new Scene { handle = -1, name = "DontDestroyOnLoad" };
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>Destroys what is not DontDestroyOnLoad, makes the scene active and raises sceneLoaded; the
        /// subscriber (the example or a test) builds the scene's objects.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Unity's LoadScene finishes loading on the next frame; here the old scene's roots are
            // destroyed and sceneLoaded is raised before the call returns.
            Scene old = active;
            if (mode == LoadSceneMode.Single)
                foreach (GameObject go in old.GetRootGameObjects()) EngineLoop.DestroyNow(go);
            Scene scene = new Scene { handle = nextHandle++, name = sceneName };
            active = scene;
            Time.timeSinceLevelLoad = 0;
            sceneLoaded?.Invoke(scene, mode);
        }
        internal static void Reset() { active = new Scene { handle = 1, name = "SampleScene" }; nextHandle = 2; sceneLoaded = null; }
    }
}
