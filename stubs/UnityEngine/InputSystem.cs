// Stand-in for Unity's Input System package (UnityEngine.InputSystem): own code, written from the game's calls.
// No devices: the example or a test feeds values through stand-in-only setters (InputAction.Set, KeyControl.Press/Set,
// the public CallbackContext constructor).
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    // An action's value is held until set again; actions of the same map and name share it, as they would share
    // the device bound to them.
    public class InputAction
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static InputAction() { EngineLoop.onReset += values.Clear; }

        readonly string key;
        public string name { get; }

        internal InputAction(string name, InputActionMap map) { this.name = name; key = map.name + "/" + name; }

        public bool enabled { get; private set; }
        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        /// <summary>Stand-in only: sets the value the bound control reports (default or null = released).</summary>
        public void Set(object value) => values[key] = value;

        // Default while the action is disabled.
        public T ReadValue<T>() where T : struct => enabled && values.TryGetValue(key, out object v) ? CallbackContext.Convert<T>(v) : default;
        // Pressed when the value's magnitude reaches 0.5, Unity's default press point.
        public bool IsPressed() => enabled && values.TryGetValue(key, out object v) && CallbackContext.Magnitude(v) >= 0.5f;

        public struct CallbackContext
        {
            readonly object value;
            /// <summary>Stand-in only: the context PlayerInput would pass to an inspector handler.</summary>
            public CallbackContext(InputActionPhase phase, object value = null) { this.phase = phase; this.value = value; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
            public T ReadValue<T>() where T : struct => Convert<T>(value);

            internal static T Convert<T>(object v) where T : struct
            {
                if (v is T t) return t;
                if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T))) return (T)System.Convert.ChangeType(v, typeof(T));
                return default;
            }
            internal static float Magnitude(object v) => v switch
            {
                bool b => b ? 1 : 0,
                Vector2 v2 => v2.magnitude,
                Vector3 v3 => v3.magnitude,
                IConvertible c => Math.Abs(System.Convert.ToSingle(c)),
                _ => 0
            };
        }
    }

    public class InputActionMap
    {
        internal readonly List<InputAction> actions = new List<InputAction>();
        public string name { get; }
        public InputActionMap(string name = null) { this.name = name; }
        public bool enabled => actions.Exists(a => a.enabled);
        public void Enable() { foreach (InputAction a in actions) a.Enable(); }
        public void Disable() { foreach (InputAction a in actions) a.Disable(); }
    }

    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();
        public void Enable() { foreach (InputActionMap m in maps) m.Enable(); }
        public void Disable() { foreach (InputActionMap m in maps) m.Disable(); }
    }

    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            InputActionMap map = new InputActionMap(name);
            asset.maps.Add(map);
            return map;
        }
        public static InputAction AddAction(this InputActionMap map, string name)
        {
            InputAction action = new InputAction(name, map);
            map.actions.Add(action);
            return action;
        }
    }

    public class PlayerInput : MonoBehaviour { }

    public class KeyControl
    {
        int pressFrame = -1, releaseFrame = -1;
        // Input set between frames (or during one) is seen in the next frame.
        static int Next => Time.frameCount + 1;
        bool DownAt(int frame) => frame >= pressFrame && frame < releaseFrame;

        public bool isPressed => DownAt(Time.frameCount);
        public bool wasPressedThisFrame => Time.frameCount == pressFrame;
        public bool wasReleasedThisFrame => Time.frameCount == releaseFrame;

        /// <summary>Stand-in only: holds (true) or releases (false) the key from the next frame.</summary>
        public void Set(bool pressed)
        {
            if (pressed == DownAt(Next)) return;
            if (pressed) { pressFrame = Next; releaseFrame = int.MaxValue; }
            else releaseFrame = Next;
        }
        /// <summary>Stand-in only: the key is down for the next frame and released the frame after.</summary>
        public void Press() { pressFrame = Next; releaseFrame = Next + 1; }
    }

    public class Keyboard
    {
        static Keyboard() { EngineLoop.onReset += () => current = new Keyboard(); }
        public static Keyboard current { get; private set; } = new Keyboard();
        public KeyControl tabKey { get; } = new KeyControl();
    }
}
