// Stand-in for Unity's physics module (Physics queries, colliders, Rigidbody, Collision): own code, written from
// the game's calls. Queries test rays and swept spheres against the world shapes of box, sphere and capsule
// colliders; a Rigidbody integrates forces, gravity and drag at each fixed step. No collision simulation:
// trigger and collision messages are sent by the example or the tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Queries collect each enabled, layer-matched collider on an active object and test it against
    /// its own world shape; Raycast and SphereCast keep the nearest hit, and SphereCastAll sorts
    /// them all. Every Rigidbody registers itself in a list, which each fixed step walks to
    /// integrate. Engine resets clear these lists and restore gravity.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => hitCollider;
        // As in Unity: the transform of the rigidbody the collider belongs to, else the collider's.
        public Transform transform => hitCollider == null ? null : hitCollider.GetComponentInParent<Rigidbody>() is Rigidbody rb ? rb.transform : hitCollider.transform;
    }

    public struct ContactPoint
    {
        /// <summary>Stand-in only: a contact for a Collision handed to OnCollisionEnter by the example or a test.</summary>
        public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public class Collision
    {
        /// <summary>Stand-in only: what the example or a test hands to OnCollisionEnter.</summary>
        public Collision(Collider collider, params ContactPoint[] contacts) { this.collider = collider; this.contacts = contacts ?? new ContactPoint[0]; }
        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2), AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static Physics() { EngineLoop.onReset += () => gravity = new Vector3(0, -9.81f, 0); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Nearest(Cast(origin, direction, 0, maxDistance, layerMask, false), out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        // Colliders overlapping the sphere at its start are not reported, as in Unity.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Nearest(Cast(origin, direction, radius, maxDistance, layerMask, false), out hitInfo);
        // Sorted nearest first; colliders overlapping the sphere at its start come first, with distance 0, point zero and normal -direction.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, radius, maxDistance, layerMask, true).OrderBy(h => h.distance).ToArray();
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) =>
            Collider.Active(layerMask).Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();

        static bool Nearest(IEnumerable<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool any = false;
            foreach (RaycastHit h in hits) if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
            return any;
        }

        static IEnumerable<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool reportOverlaps)
        {
            if (direction.sqrMagnitude < 1e-12f) yield break;
            Vector3 d = direction.normalized;
            foreach (Collider c in Collider.Active(layerMask))
                if (c.Hit(origin, d, radius, maxDistance, reportOverlaps, out RaycastHit h)) yield return h;
        }
    }

    // A collider's world shape: its transform's position and rotation, scaled by lossyScale.
    public class Collider : Component
    {
        static readonly List<Collider> all = new List<Collider>();
        static Collider() { EngineLoop.onReset += all.Clear; }
        protected Collider() { all.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal static IEnumerable<Collider> Active(int layerMask)
        {
            all.RemoveAll(c => c.destroyed);
            return all.Where(c => c.gameObject != null && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0).ToArray();
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return enabled && ray.direction.sqrMagnitude > 0 && Hit(ray.origin, ray.direction.normalized, 0, maxDistance, false, out hitInfo);
        }
        // The point on the collider nearest to position; position itself when inside.
        public Vector3 ClosestPoint(Vector3 position) => Closest(position);

        internal bool Hit(Vector3 o, Vector3 d, float radius, float maxDistance, bool reportOverlap, out RaycastHit hit)
        {
            hit = new RaycastHit { hitCollider = this };
            if (SignedDistance(o) < radius - 1e-5f)
            {
                if (!reportOverlap) return false;
                hit.normal = -d;
                return true;
            }
            float t = Sweep(o, d, radius);
            if (float.IsInfinity(t) || t > maxDistance) return false;
            Vector3 center = o + d * t;
            Vector3 p = Closest(center);
            Vector3 n = center - p;
            hit.point = p;
            hit.normal = radius > 0 && n.sqrMagnitude > 1e-10f ? n.normalized : Normal(p);
            hit.distance = t;
            return true;
        }

        // The shape, in world space. The base class has none.
        internal virtual float SignedDistance(Vector3 p) => float.PositiveInfinity;
        internal virtual Vector3 Closest(Vector3 p) => transform.position;
        internal virtual Vector3 Normal(Vector3 surfacePoint) => Vector3.up;
        // First distance along d at which a sphere of radius r starting at o touches the shape; infinity if never.
        internal virtual float Sweep(Vector3 o, Vector3 d, float r) => float.PositiveInfinity;

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - cc;
            if (disc < 0) return float.PositiveInfinity;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= -1e-5f ? Math.Max(t, 0) : float.PositiveInfinity;
        }
        internal static float RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r)
        {
            float best = Math.Min(RaySphere(o, d, a, r), RaySphere(o, d, b, r));
            Vector3 ab = b - a, ao = o - a;
            float l2 = Vector3.Dot(ab, ab), abd = Vector3.Dot(ab, d), abao = Vector3.Dot(ab, ao);
            float qa = l2 - abd * abd;
            if (l2 < 1e-12f || qa < 1e-9f) return best;
            float qb = l2 * Vector3.Dot(ao, d) - abao * abd;
            float qc = l2 * Vector3.Dot(ao, ao) - abao * abao - r * r * l2;
            float disc = qb * qb - qa * qc;
            if (disc < 0) return best;
            float t = (-qb - (float)Math.Sqrt(disc)) / qa;
            float y = abao + t * abd;
            if (t >= -1e-5f && y >= 0 && y <= l2) best = Math.Min(best, Math.Max(t, 0));
            return best;
        }
        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l2 = Vector3.Dot(ab, ab);
            return l2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
        }
        // Entry distance of a ray into an axis-aligned box centred at the origin; infinity if missed.
        internal static float RayBox(Vector3 o, Vector3 d, Vector3 h)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (Math.Abs(o[i]) > h[i]) return float.PositiveInfinity; continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return float.PositiveInfinity;
            }
            return tmax < 1e-6f ? float.PositiveInfinity : tmin;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        Vector3 Half => Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;
        Vector3 Center => transform.TransformPoint(center);
        Vector3 ToLocal(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - Center);

        internal override float SignedDistance(Vector3 p)
        {
            Vector3 q = Abs(ToLocal(p)) - Half;
            return Vector3.Max(q, Vector3.zero).magnitude + Math.Min(Math.Max(q.x, Math.Max(q.y, q.z)), 0);
        }
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 l = ToLocal(p), h = Half;
            Vector3 c = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return Center + transform.rotation * c;
        }
        internal override Vector3 Normal(Vector3 surfacePoint)
        {
            Vector3 l = ToLocal(surfacePoint), q = Abs(l) - Half;
            int axis = q.x >= q.y && q.x >= q.z ? 0 : q.y >= q.z ? 1 : 2;
            Vector3 n = Vector3.zero;
            n[axis] = l[axis] >= 0 ? 1 : -1;
            return transform.rotation * n;
        }
        // The box grown by r is the union of the box grown along each axis and a capsule on each edge.
        internal override float Sweep(Vector3 o, Vector3 d, float r)
        {
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 lo = inv * (o - Center), ld = inv * d, h = Half;
            float best = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                Vector3 g = h;
                g[i] += r;
                best = Math.Min(best, RayBox(lo, ld, g));
            }
            if (r <= 0) return best;
            for (int axis = 0; axis < 3; axis++)
                for (int s1 = -1; s1 <= 1; s1 += 2)
                    for (int s2 = -1; s2 <= 1; s2 += 2)
                    {
                        Vector3 a = Vector3.zero;
                        a[(axis + 1) % 3] = s1 * h[(axis + 1) % 3];
                        a[(axis + 2) % 3] = s2 * h[(axis + 2) % 3];
                        Vector3 b = a;
                        a[axis] = -h[axis]; b[axis] = h[axis];
                        best = Math.Min(best, RayCapsule(lo, ld, a, b, r));
                    }
            return best;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        Vector3 Center => transform.TransformPoint(center);
        float Radius { get { Vector3 s = Abs(transform.lossyScale); return radius * Math.Max(s.x, Math.Max(s.y, s.z)); } }

        internal override float SignedDistance(Vector3 p) => (p - Center).magnitude - Radius;
        internal override Vector3 Closest(Vector3 p) => SignedDistance(p) <= 0 ? p : Center + (p - Center).normalized * Radius;
        internal override Vector3 Normal(Vector3 surfacePoint) => (surfacePoint - Center).normalized;
        internal override float Sweep(Vector3 o, Vector3 d, float r) => RaySphere(o, d, Center, Radius + r);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        // The axis of the capsule: 0 = X, 1 = Y, 2 = Z.
        public int direction = 1;

        // World segment and radius: the radius scales with the larger of the two other axes' scale.
        void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = Abs(transform.lossyScale), axis = Vector3.zero;
            axis[direction] = 1;
            r = radius * Math.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Math.Max(height * s[direction] * 0.5f - r, 0);
            Vector3 c = transform.TransformPoint(center), w = transform.rotation * axis;
            a = c - w * half; b = c + w * half;
        }
        internal override float SignedDistance(Vector3 p) { Shape(out Vector3 a, out Vector3 b, out float r); return (p - ClosestOnSegment(p, a, b)).magnitude - r; }
        internal override Vector3 Closest(Vector3 p)
        {
            Shape(out Vector3 a, out Vector3 b, out float r);
            Vector3 q = ClosestOnSegment(p, a, b);
            return (p - q).magnitude <= r ? p : q + (p - q).normalized * r;
        }
        internal override Vector3 Normal(Vector3 surfacePoint) { Shape(out Vector3 a, out Vector3 b, out _); return (surfacePoint - ClosestOnSegment(surfacePoint, a, b)).normalized; }
        internal override float Sweep(Vector3 o, Vector3 d, float r) { Shape(out Vector3 a, out Vector3 b, out float cr); return RayCapsule(o, d, a, b, cr + r); }
    }

    // Integrates forces, gravity and drag into velocity, and velocity into its transform, at each fixed step.
    public class Rigidbody : Component
    {
        /// <summary>
        /// This is fixed at 7 radians per second here, with no way to change it, unlike Unity,
        /// where 7 is only the default of the settable maxAngularVelocity.
        /// </summary>
        const float MaxAngularVelocity = 7f;
        static readonly List<Rigidbody> all = new List<Rigidbody>();
        static Rigidbody()
        {
            EngineLoop.onFixedStep += Step;
            EngineLoop.onReset += all.Clear;
        }
        Rigidbody() { all.Add(this); }

        public float mass = 1f;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] public Vector3 angularVelocity;
        [NonSerialized] Vector3 force, acceleration, torque, angularAcceleration;
        [NonSerialized] Quaternion? pendingRotation;

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: acceleration += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }
        // There is no inertia tensor here: Force and Impulse torques are divided by the mass.
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: torque += t; break;
                case ForceMode.Acceleration: angularAcceleration += t; break;
                case ForceMode.Impulse: angularVelocity += t / mass; break;
                case ForceMode.VelocityChange: angularVelocity += t; break;
            }
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        // Takes effect at the next fixed step.
        public void MoveRotation(Quaternion rot) => pendingRotation = rot;

        static void Step()
        {
            all.RemoveAll(r => r.destroyed);
            foreach (Rigidbody rb in all.ToArray())
                if (rb.gameObject != null && rb.gameObject.activeInHierarchy) rb.Integrate(Time.fixedDeltaTime);
        }

        void Integrate(float dt)
        {
            Transform t = transform;
            if (pendingRotation.HasValue) { t.rotation = pendingRotation.Value; pendingRotation = null; }
            if (!isKinematic)
            {
                velocity += (force / mass + acceleration) * dt;
                if (useGravity) velocity += Physics.gravity * dt;
                velocity *= 1f / (1f + drag * dt);
                angularVelocity += (torque / mass + angularAcceleration) * dt;
                angularVelocity *= 1f / (1f + angularDrag * dt);
                if (angularVelocity.magnitude > MaxAngularVelocity) angularVelocity = angularVelocity.normalized * MaxAngularVelocity;
                t.position += velocity * dt;
                float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                if (angle > 0) t.rotation = Quaternion.AngleAxis(angle, angularVelocity) * t.rotation;
            }
            force = acceleration = torque = angularAcceleration = Vector3.zero;
        }
    }
}
