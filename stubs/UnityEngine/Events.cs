// Stand-in for Unity's UnityEngine.Events and UnityEngine.EventSystems: own code, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        /// <summary>
        /// Removes only the first matching copy of the listener; Unity removes every copy.
        /// </summary>
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentValue;
        static EventSystem() { EngineLoop.onReset += () => currentValue = null; }
        [NonSerialized] GameObject selected;

        /// <summary>The enabled EventSystem; when there is none, one is made on a new GameObject, as the scene's would be.</summary>
        public static EventSystem current
        {
            get
            {
                // Unity would return null here instead of making an EventSystem.
                if (currentValue == null || !currentValue.isActiveAndEnabled)
                    currentValue = FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled) ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return currentValue;
            }
        }
        public GameObject currentSelectedGameObject => selected;
        /// <summary>
        /// Only stores the object; Unity also sends deselect and select events.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;
        void OnEnable() { if (currentValue == null || !currentValue.isActiveAndEnabled) currentValue = this; }
        void OnDisable() { if (currentValue == this) currentValue = null; }
    }
}
