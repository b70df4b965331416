// Stand-in for Unity's rendering types (Camera, Light, renderers, materials, textures, sprites, particles, curves),
// URP's Volume/LiftGammaGain/camera stack and the VFX Graph's VisualEffect: own code, written from the game's calls;
// data only, the camera projects through a plain pinhole.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// These types hold values and do no drawing. Cameras keep a registry that resets clear.
    /// Materials keep float and colour tables by property name. Particle systems and visual effects
    /// only record that they were played, and curves evaluate from their keys, which are kept
    /// sorted by time.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        static readonly List<Camera> all = new List<Camera>();
        static Camera() { EngineLoop.onReset += all.Clear; }
        Camera() { all.Add(this); }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get { all.RemoveAll(c => c.destroyed); return all.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")); }
        }

        // Pinhole: vertical field of view, screen of Screen.width x Screen.height pixels, z = distance along forward.
        float Focal => Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = Focal;
            return new Vector3(Screen.width * 0.5f + l.x * f / l.z, Screen.height * 0.5f + l.y * f / l.z, l.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
        Vector3 ScreenDirection(Vector3 p) => new Vector3((p.x - Screen.width * 0.5f) / Focal, (p.y - Screen.height * 0.5f) / Focal, 1f);
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * (ScreenDirection(position) * position.z);
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, transform.rotation * ScreenDirection(pos));
    }

    /// <summary>Editor drawing: nothing is drawn here; the colour is kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        static Gizmos() { EngineLoop.onReset += () => color = Color.white; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] Material instance;
        /// <summary>This renderer's own material: the first read copies the shared one (as Unity does).</summary>
        public Material material
        {
            get
            {
                if (instance == null || !ReferenceEquals(instance, sharedMaterial))
                    sharedMaterial = instance = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material { name = "Default-Material (Instance)" };
                return instance;
            }
            set => sharedMaterial = instance = value;
        }
    }
    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color v) ? v : Color.white;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// Here this allocates no pixel storage, and the format and mipChain arguments are ignored,
        /// unlike Unity, which creates a texture of that format with or without mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height;
        }
        /// <summary>There is no screen to read here: the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// This does nothing in this stub, unlike Unity, which uploads the texture's pixel changes
        /// to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Sprite() { }
        /// <summary>
        /// The pivot is stored exactly as passed, unlike Unity, which takes it relative to the rect
        /// and reports Sprite.pivot in pixels.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;
        [SerializeField] float duration = 5f;
        [SerializeField] bool loop = true;

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) { ps.playing = true; ps.startTime = Time.time; }
        }
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) ps.playing = false;
        }
        /// <summary>True from Play until Stop, or until duration has passed when loop is off.</summary>
        public bool isPlaying => playing && (loop || Time.time - startTime < duration);
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        public int length => keys.Length;
        public Keyframe this[int index] => keys[index];
        /// <summary>Hermite interpolation between keys by their tangents, clamped outside the first and last key.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 0;
            while (time > keys[i + 1].time) i++;
            Keyframe a = keys[i], b = keys[i + 1];
            float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        [SerializeField] VolumeProfile profileValue;
        /// <summary>
        /// The stored profile is handed out as is, and is created when missing, unlike URP, whose
        /// profile getter gives this volume its own instantiated copy.
        /// </summary>
        public VolumeProfile profile { get => profileValue ??= ScriptableObject.CreateInstance<VolumeProfile>(); set => profileValue = value; }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
        /// <summary>
        /// A second component of the same type is simply appended here, and TryGet then finds only
        /// the first, unlike URP, which throws when the profile already has one.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            T c = CreateInstance<T>();
            foreach (var f in typeof(T).GetFields())
                if (f.GetValue(c) is VolumeParameter p) p.overrideState = overrides;
            components.Add(c);
            return c;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public abstract class VolumeParameter
    {
        public bool overrideState;
    }
    [Serializable]
    public class VolumeParameter<T> : VolumeParameter
    {
        public T value;
        public VolumeParameter(T value, bool overrideState = false) { this.value = value; this.overrideState = overrideState; }
        public void Override(T x) { overrideState = true; value = x; }
        public static implicit operator T(VolumeParameter<T> p) => p.value;
    }
    [Serializable]
    public class Vector4Parameter : VolumeParameter<Vector4>
    {
        public Vector4Parameter(Vector4 value, bool overrideState = false) : base(value, overrideState) { }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class LiftGammaGain : VolumeComponent
    {
        public Vector4Parameter lift = new Vector4Parameter(new Vector4(1f, 1f, 1f, 0f));
        public Vector4Parameter gamma = new Vector4Parameter(new Vector4(1f, 1f, 1f, 0f));
        public Vector4Parameter gain = new Vector4Parameter(new Vector4(1f, 1f, 1f, 0f));
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        [SerializeField] List<Camera> m_Cameras = new List<Camera>();
        public List<Camera> cameraStack => m_Cameras;
    }

    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera) =>
            camera.GetComponent<UniversalAdditionalCameraData>() ?? camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        /// <summary>Stand-in only: how many times Play was called.</summary>
        [NonSerialized] public int playCount;
        /// <summary>
        /// This only counts the call and spawns nothing, unlike the VFX Graph, which sends the
        /// effect its play event.
        /// </summary>
        public void Play() => playCount++;
    }
}
