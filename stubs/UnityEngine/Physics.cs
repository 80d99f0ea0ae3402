// A plain stand-in for the Unity engine, written for the scripts in src/: physics in its plainest form.
// Colliders are boxes, axis-aligned in the world (rotation and scale are ignored); there is no push-back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        static int count;
        internal readonly int id = ++count;
        public bool enabled = true;
        public bool isTrigger;

        internal virtual (Vector3 min, Vector3 max) Bounds => (transform.position, transform.position);
        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.asset;

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.gameObject.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = new Vector3(1, 1, 1);
        internal override (Vector3 min, Vector3 max) Bounds
        {
            get { Vector3 c = transform.position + center; return (c - size / 2, c + size / 2); }
        }
    }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        public float mass = 1f;
        public bool useGravity = true;
        Vector3 change = Vector3.zero, force = Vector3.zero;

        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (mode == ForceMode.Impulse) change += f / mass;
            else force += f;
        }

        internal void Integrate(float dt)
        {
            velocity += change + force / mass * dt + (useGravity ? new Vector3(0, -9.81f, 0) * dt : Vector3.zero);
            change = force = Vector3.zero;
            transform.position += velocity * dt;
        }
    }

    public struct ContactPoint { public Vector3 normal; }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static float C(Vector3 v, int k) => k == 0 ? v.x : k == 1 ? v.y : v.z;
        static Vector3 V(float[] a) => new Vector3(a[0], a[1], a[2]);
        internal static List<Collider> Live() => Engine.All<Collider>().Where(c => c.Live).ToList();

        static Vector3 Closest(Collider c, Vector3 p)
        {
            var (min, max) = c.Bounds;
            return new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Live().Where(c => Vector3.Distance(Closest(c, position), position) <= radius).ToArray();

        // Where a sphere moving from origin along direction first meets the box: t < 0 when it
        // overlaps the box at the start. strict leaves out a path that only grazes a face.
        internal static bool Sweep(Collider c, Vector3 origin, Vector3 direction, float radius, bool strict, out float t, out RaycastHit hit)
        {
            var (min, max) = c.Bounds;
            float lo = float.NegativeInfinity, hi = float.PositiveInfinity;
            int axis = 0;
            hit = default;
            t = 0;
            for (int k = 0; k < 3; k++)
            {
                float o = C(origin, k), d = C(direction, k), a = C(min, k) - radius, b = C(max, k) + radius;
                if (MathF.Abs(d) < 1e-7f)
                {
                    if (strict ? o <= a || o >= b : o < a || o > b) return false;
                    continue;
                }
                float t1 = (a - o) / d, t2 = (b - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > lo) { lo = t1; axis = k; }
                hi = Math.Min(hi, t2);
            }
            if (strict ? lo >= hi : lo > hi) return false;
            // The slabs reach past the sphere toward edges and corners: unless both ends of [lo, hi] are
            // already within radius of the box, narrow it to where the path truly is (that gap is convex
            // along the path, so it is within radius on one range).
            float Gap(float s) { Vector3 p = origin + direction * s; return Vector3.Distance(Closest(c, p), p) - radius; }
            if (radius > 0 && (Gap(lo) > 0 || Gap(hi) > 0))
            {
                float a = lo, b = hi;
                for (int i = 0; i < 60; i++)
                {
                    float m1 = a + (b - a) / 3, m2 = b - (b - a) / 3;
                    if (Gap(m1) < Gap(m2)) b = m2; else a = m1;
                }
                float mid = (a + b) / 2;
                if (strict ? Gap(mid) >= 0 : Gap(mid) > 0) return false;
                float Edge(float outside, float inside)
                {
                    if (Gap(outside) <= 0) return outside;
                    for (int i = 0; i < 40; i++)
                    {
                        float m = (outside + inside) / 2;
                        if (Gap(m) > 0) outside = m; else inside = m;
                    }
                    return inside;
                }
                lo = Edge(lo, mid);
                hi = Edge(hi, mid);
            }
            if (hi < 0) return false;
            t = lo;
            var n = new float[3];
            n[axis] = C(direction, axis) > 0 ? -1 : 1;
            hit = new RaycastHit { collider = c, normal = V(n), point = Closest(c, origin + direction * Math.Max(lo, 0)) };
            return true;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (Collider c in Live())
                if (Sweep(c, origin, direction.normalized, radius, false, out float t, out var h) && t >= 0 && t < best)
                { best = t; hitInfo = h; }
            return hitInfo.collider != null;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction) =>
            Live().Select(c => Sweep(c, origin, direction.normalized, radius, false, out _, out var h) ? h : default)
                  .Where(h => h.collider != null).ToArray();

        // One physics step: forces, agents and particles, then the messages of pairs that began to overlap.
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody rb in Engine.All<Rigidbody>()) rb.Integrate(dt);
            foreach (AI.NavMeshAgent a in Engine.All<AI.NavMeshAgent>()) a.Move(dt);
            foreach (ParticleSystem p in Engine.All<ParticleSystem>()) p.Emit();

            List<Collider> live = Live().OrderBy(c => c.id).ToList();
            bool[] moves = live.Select(c => c.attachedRigidbody != null).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            var begun = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!moves[i] && !moves[j]) continue;
                    var (amin, amax) = a.Bounds;
                    var (bmin, bmax) = b.Bounds;
                    bool overlap = true;
                    for (int k = 0; k < 3; k++) overlap &= C(amin, k) < C(bmax, k) && C(bmin, k) < C(amax, k);
                    if (!overlap) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) begun.Add((a, b));
                }
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b) in begun)
            {
                Enter(a, b);
                Enter(b, a);
            }
        }

        // Sends the collider's object, and its rigidbody's if that is another, the message for meeting other.
        static void Enter(Collider self, Collider other)
        {
            object arg = other;
            string message = "OnTriggerEnter";
            if (!self.isTrigger && !other.isTrigger)
            {
                var (amin, amax) = self.Bounds;
                var (bmin, bmax) = other.Bounds;
                int axis = 0;
                float least = float.PositiveInfinity;
                for (int k = 0; k < 3; k++)
                {
                    float o = Math.Min(C(amax, k), C(bmax, k)) - Math.Max(C(amin, k), C(bmin, k));
                    if (o < least) { least = o; axis = k; }
                }
                var n = new float[3];
                n[axis] = C(amin, axis) + C(amax, axis) >= C(bmin, axis) + C(bmax, axis) ? 1 : -1;
                arg = new Collision { gameObject = other.gameObject, contacts = new[] { new ContactPoint { normal = V(n) } } };
                message = "OnCollisionEnter";
            }
            Engine.Send(self.gameObject, message, arg);
            GameObject body = self.attachedRigidbody?.gameObject;
            if (body != null && body != self.gameObject) Engine.Send(body, message, arg);
        }
    }
}
