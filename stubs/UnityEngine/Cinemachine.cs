// Stand-in for the Cinemachine package (namespace Cinemachine): own code, written from the game's calls; data only,
// except the dolly cart, which moves its transform along its path (straight segments between the waypoints).
using System;
using UnityEngine;

namespace Cinemachine
{
    public sealed class CinemachineCore
    {
        public enum Stage { Body, Aim, Noise, Finalize }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public abstract CinemachineCore.Stage Stage { get; }
    }

    public class Cinemachine3rdPersonFollow : CinemachineComponentBase
    {
        public float CameraDistance = 2f;
        public override CinemachineCore.Stage Stage => CinemachineCore.Stage.Body;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        /// <summary>The pipeline's components are those on this object or its children.</summary>
        public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage)
        {
            foreach (CinemachineComponentBase c in GetComponentsInChildren<CinemachineComponentBase>(true)) if (c.Stage == stage) return c;
            return null;
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        /// <summary>No blends run here: false unless a test sets it.</summary>
        public bool IsBlending { get; set; }
    }

    public class CinemachinePath : MonoBehaviour
    {
        [Serializable]
        public struct Waypoint
        {
            public Vector3 position;
            public Vector3 tangent;
            public float roll;
        }
        public bool m_Looped;
        public Waypoint[] m_Waypoints = new Waypoint[0];

        int Segments => m_Waypoints.Length < 2 ? 0 : m_Looped ? m_Waypoints.Length : m_Waypoints.Length - 1;
        Vector3 World(int i) => transform.TransformPoint(m_Waypoints[i % m_Waypoints.Length].position);
        /// <summary>World length of the path through its waypoints in order.</summary>
        public float PathLength { get { float l = 0f; for (int i = 0; i < Segments; i++) l += Vector3.Distance(World(i), World(i + 1)); return l; } }

        internal float StandardizeDistance(float d) => m_Looped && PathLength > 0f ? Mathf.Repeat(d, PathLength) : Mathf.Clamp(d, 0f, PathLength);
        void Locate(float d, out int segment, out float t)
        {
            segment = 0; t = 0f;
            for (; segment < Segments; segment++)
            {
                float l = Vector3.Distance(World(segment), World(segment + 1));
                if (d <= l || segment == Segments - 1) { t = l > 0f ? Mathf.Clamp01(d / l) : 0f; return; }
                d -= l;
            }
        }
        internal Vector3 EvaluatePositionAtDistance(float d)
        {
            if (m_Waypoints.Length == 0) return transform.position;
            Locate(StandardizeDistance(d), out int i, out float t);
            return Segments == 0 ? World(0) : Vector3.Lerp(World(i), World(i + 1), t);
        }
        internal Quaternion EvaluateOrientationAtDistance(float d)
        {
            if (Segments == 0) return transform.rotation;
            Locate(StandardizeDistance(d), out int i, out float t);
            Vector3 forward = World(i + 1) - World(i);
            if (forward.sqrMagnitude == 0f) return transform.rotation;
            float roll = Mathf.Lerp(m_Waypoints[i].roll, m_Waypoints[(i + 1) % m_Waypoints.Length].roll, t);
            return Quaternion.AngleAxis(roll, forward) * Quaternion.LookRotation(forward, transform.up);
        }
    }

    /// <summary>Each Update, while enabled, advances m_Position (a distance) by m_Speed and puts the transform there on m_Path.</summary>
    public class CinemachineDollyCart : MonoBehaviour
    {
        public CinemachinePath m_Path;
        public float m_Speed;
        public float m_Position;

        void Update()
        {
            if (m_Path == null) return;
            m_Position = m_Path.StandardizeDistance(m_Position + m_Speed * Time.deltaTime);
            transform.position = m_Path.EvaluatePositionAtDistance(m_Position);
            transform.rotation = m_Path.EvaluateOrientationAtDistance(m_Position);
        }
    }
}
