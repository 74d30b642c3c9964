// Stand-in for the Unity engine's physics, plain: axis-aligned box and sphere colliders, rigid
// bodies that move by their velocity, raycasts, and the contact messages after each physics step.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody r)
                        return r;
                return null;
            }
        }

        internal virtual bool Cast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            // A ray that starts inside does not hit.
            Bounds b = bounds;
            float tmin = 0, tmax = float.MaxValue;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = Get(origin, i), d = Get(dir, i), lo = Get(b.min, i), hi = Get(b.max, i);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi)
                        return Miss(out distance, out normal);
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2)
                    (t1, t2) = (t2, t1);
                if (t1 > tmin)
                {
                    tmin = t1;
                    axis = i;
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax)
                    return Miss(out distance, out normal);
            }
            if (axis < 0)
                return Miss(out distance, out normal);
            distance = tmin;
            normal = Vector3.zero;
            if (axis == 0) normal.x = -Math.Sign(dir.x);
            if (axis == 1) normal.y = -Math.Sign(dir.y);
            if (axis == 2) normal.z = -Math.Sign(dir.z);
            return true;
        }

        internal static bool Miss(out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            return false;
        }

        static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                // The box ignores the transform's rotation and stays axis-aligned here; Unity's
                // BoxCollider turns with its transform.
                return new Bounds(transform.position + Vector3.Scale(s, center), Vector3.Scale(s, size));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(transform.position + Vector3.Scale(transform.lossyScale, center), Vector3.one * 2 * WorldRadius);

        internal override bool Cast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Vector3 c = bounds.center, oc = origin - c;
            float r = WorldRadius, b = Vector3.Dot(oc, dir), q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            if (q <= 0 || b > 0 || disc < 0)
                return Miss(out distance, out normal);
            distance = -b - (float)Math.Sqrt(disc);
            normal = (origin + dir * distance - c).normalized;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float drag;
    }

    public class Collision
    {
        public Collider collider;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public static class Physics
    {
        // Every layer but "Ignore Raycast" (2), as in the engine.
        const int DefaultLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray.origin, ray.direction, out hit, maxDistance);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask = DefaultLayers)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            Vector3 dir = direction.normalized;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Cast(origin, dir, out float d, out Vector3 n))
                    continue;
                if (d <= maxDistance && d < hit.distance)
                    hit = new RaycastHit { point = origin + dir * d, normal = n, distance = d, collider = c };
            }
            return hit.collider != null;
        }

        static List<Collider> Colliders() =>
            GameObject.ActiveComponents<Collider>().Where(c => c.enabled).ToList();

        // Moves the bodies, then sends the contact messages of the pairs that begin, last or end.
        internal static void Step(float dt)
        {
            // No gravity is applied here, so a body moves only by its own velocity, while Unity's
            // Rigidbody uses gravity by default.
            foreach (var r in GameObject.ActiveComponents<Rigidbody>())
                if (!r.isKinematic)
                {
                    r.velocity = r.velocity * Math.Max(0, 1 - r.drag * dt);
                    r.transform.position += r.velocity * dt;
                }
            var list = Colliders().Select(c => (c, body: c.attachedRigidbody, box: c.bounds)).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                {
                    var (a, b) = (list[i], list[j]);
                    // Overlap is tested on the bounding boxes, so a sphere touches as its
                    // enclosing cube here, unlike Unity, which tests the real sphere.
                    if ((a.body != null || b.body != null) && a.body != b.body && a.box.Intersects(b.box))
                        now.Add((a.c, b.c));
                }
            foreach (var p in now)
                Send(p, contacts.Contains(p) ? "Stay" : "Enter");
            foreach (var p in contacts.Where(p => !now.Contains(p)).ToList())
                Send(p, "Exit");
            contacts = now;
        }

        static void Send((Collider a, Collider b) p, string phase)
        {
            bool trigger = p.a.isTrigger || p.b.isTrigger;
            // OnTriggerStay is never sent here, while Unity sends it on every physics step in
            // which the pair overlaps.
            if (trigger && phase == "Stay")
                return;
            foreach (var (self, other) in new[] { (p.a, p.b), (p.b, p.a) })
                if (!self.destroyed && self.gameObject.activeInHierarchy)
                    self.gameObject.SendMessage((trigger ? "OnTrigger" : "OnCollision") + phase, trigger ? other : new Collision { collider = other });
        }

        internal static void Reset() => contacts.Clear();
    }
}
