// Stand-in for Unity's Animator and the Animation Rigging package (UnityEngine.Animations.Rigging): own code, written
// from the game's calls; data only: parameters, state names, weights and constraint data are kept, nothing animates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController() { }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) => stateName != null && (stateName == name || name.EndsWith("." + stateName));
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] readonly Dictionary<int, string> states = new Dictionary<int, string>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        /// <summary>Stand-in only: whether the trigger is set (no state machine consumes it).</summary>
        public bool IsTriggerSet(string name) => triggers.Contains(name);

        /// <summary>Makes the named state the layer's current one (layer -1: the base layer).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => states[Math.Max(layer, 0)] = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { stateName = states.TryGetValue(layerIndex, out string s) ? s : null };

        /// <summary>Returns parameters, triggers and states to their defaults, as a rebind does.</summary>
        public void Rebind() { floats.Clear(); bools.Clear(); triggers.Clear(); states.Clear(); }
        public void UnbindAllStreamHandles() { }
        public void UnbindAllSceneHandles() { }
    }
}

namespace UnityEngine.Animations.Rigging
{
    public class Rig : MonoBehaviour
    {
        [SerializeField] float m_Weight = 1f;
        public float weight { get => m_Weight; set => m_Weight = Mathf.Clamp01(value); }
    }

    public class RigBuilder : MonoBehaviour
    {
        /// <summary>Stand-in only: how many times Build was called.</summary>
        [NonSerialized] public int buildCount;
        public bool Build() { buildCount++; return true; }
    }

    public class RigConstraint<TData> : MonoBehaviour where TData : struct
    {
        [SerializeField] float m_Weight = 1f;
        [SerializeField] TData m_Data;
        public float weight { get => m_Weight; set => m_Weight = Mathf.Clamp01(value); }
        public ref TData data => ref m_Data;
    }

    [Serializable]
    public struct TwoBoneIKConstraintData
    {
        [SerializeField] Transform m_Target;
        public Transform target { get => m_Target; set => m_Target = value; }
    }
    [Serializable]
    public struct MultiPositionConstraintData
    {
        [SerializeField] Vector3 m_Offset;
        public Vector3 offset { get => m_Offset; set => m_Offset = value; }
    }
    [Serializable]
    public struct MultiParentConstraintData { }

    public class TwoBoneIKConstraint : RigConstraint<TwoBoneIKConstraintData> { }
    public class MultiPositionConstraint : RigConstraint<MultiPositionConstraintData> { }
    public class MultiParentConstraint : RigConstraint<MultiParentConstraintData> { }
}
