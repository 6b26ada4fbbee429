// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and a small physics step
// (gravity, velocity moves stopped per axis by solid colliders, trigger and collision messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; (object)t != null; t = t.parent) { var rb = t.gameObject.GetComponent<Rigidbody>(); if (rb) return rb; } return null; }
        }
        public Bounds bounds { get { var s = Shape(); var b = new Bounds(); b.SetMinMax(s.min, s.max); return b; } }
        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;
        internal virtual Physics.Shape Shape() { var p = transform.position; return new Physics.Shape { min = p, max = p, c = p }; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Physics.Shape Shape()
        {
            // Collisions use the axis-aligned box around the eight transformed corners, so a
            // rotated box collides as a larger box. Unity's physics uses the oriented box.
            Vector3 h = size * 0.5f, min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                var p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                min = Vector3.Min(min, p); max = Vector3.Max(max, p);
            }
            return new Physics.Shape { min = min, max = max, c = (min + max) * 0.5f };
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Physics.Shape Shape()
        {
            Vector3 c = transform.TransformPoint(center), s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            var e = new Vector3(r, r, r);
            return new Physics.Shape { sphere = true, c = c, r = r, min = c - e, max = c + e };
        }
    }

    public class Rigidbody : Component
    {
        internal Vector3? moveTo;
        internal Vector3 force;
        public Vector3 velocity { get; set; }
        /// <summary>
        /// Angular velocity is only stored. The step in this file never rotates a body, while
        /// Unity's physics turns it.
        /// </summary>
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 position) => moveTo = position;
        public void AddForce(Vector3 force) => this.force += force;
    }

    /// <summary>
    /// Rigidbody2D has no members here and takes no part in the step, while Unity simulates it with
    /// its 2D physics.
    /// </summary>
    public class Rigidbody2D : Component { }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    internal static class Physics
    {
        internal struct Shape
        {
            public bool sphere; public Vector3 min, max, c; public float r;
            public Shape Moved(Vector3 d) => new Shape { sphere = sphere, min = min + d, max = max + d, c = c + d, r = r };
        }

        const float Skin = 0.001f;
        static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        internal static readonly HashSet<(Collider, Collider, bool)> contacts = new HashSet<(Collider, Collider, bool)>();

        /// <summary>Overlap deeper than margin (a negative margin counts touching within it).</summary>
        static bool Overlap(Shape a, Shape b, float margin)
        {
            if (a.sphere && b.sphere) return (a.c - b.c).magnitude < a.r + b.r - margin;
            if (a.sphere || b.sphere)
            {
                Shape s = a.sphere ? a : b, box = a.sphere ? b : a;
                var q = Vector3.Max(box.min, Vector3.Min(box.max, s.c));
                return (q - s.c).magnitude < s.r - margin;
            }
            return a.max.x - b.min.x > margin && b.max.x - a.min.x > margin && a.max.y - b.min.y > margin
                && b.max.y - a.min.y > margin && a.max.z - b.min.z > margin && b.max.z - a.min.z > margin;
        }

        internal static void Step(float dt)
        {
            var colliders = Engine.components.OfType<Collider>().Where(c => c.Live).ToList();
            var bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var shapes = colliders.ToDictionary(c => c, c => c.Shape());
            foreach (var rb in Engine.components.OfType<Rigidbody>().ToArray())
            {
                if (rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
                var mine = colliders.Where(c => bodyOf[c] == rb).ToList();
                if (rb.isKinematic)
                {
                    if (rb.moveTo.HasValue) rb.transform.position = rb.moveTo.Value;
                    rb.moveTo = null; rb.force = Vector3.zero;
                    foreach (var c in mine) shapes[c] = c.Shape();
                    continue;
                }
                Vector3 v = rb.velocity + rb.force * dt + (rb.useGravity ? gravity * dt : Vector3.zero);
                if (rb.drag > 0) v *= 1f / (1f + rb.drag * dt);
                rb.force = Vector3.zero;
                Vector3 delta = rb.moveTo.HasValue ? rb.moveTo.Value - rb.transform.position : v * dt;
                rb.moveTo = null;
                var own = mine.Where(c => !c.isTrigger).Select(c => shapes[c]).ToList();
                // Solid colliders that already overlap the body are skipped, so a body that starts
                // inside one passes through it. Unity's physics pushes overlapping bodies apart.
                var walls = colliders.Where(c => !c.isTrigger && bodyOf[c] != rb).Select(c => shapes[c])
                    .Where(w => !own.Any(o => Overlap(o, w, Skin))).ToList();
                Vector3 moved = Vector3.zero;
                for (int axis = 0; axis < 3; axis++)
                {
                    float d = delta[axis];
                    if (d == 0) continue;
                    var step = Vector3.zero; step[axis] = d;
                    foreach (var o in own)
                        foreach (var w in walls)
                        {
                            var m = o.Moved(moved + step);
                            if (!Overlap(m, w, Skin)) continue;
                            float pen = d > 0 ? m.max[axis] - w.min[axis] : w.max[axis] - m.min[axis];
                            d = d > 0 ? Math.Max(0, d - pen) : Math.Min(0, d + pen);
                            step[axis] = d;
                        }
                    // A blocked axis has its velocity set to zero, with none of the bounce or
                    // friction that Unity's physics materials give.
                    if (d != delta[axis]) v[axis] = 0;
                    moved += step;
                }
                rb.velocity = v;
                if (moved != Vector3.zero)
                {
                    rb.transform.position += moved;
                    foreach (var c in mine) shapes[c] = c.Shape();
                }
            }
            Contacts(colliders, bodyOf, shapes);
        }

        static void Contacts(List<Collider> colliders, Dictionary<Collider, Rigidbody> bodyOf, Dictionary<Collider, Shape> shapes)
        {
            var now = new HashSet<(Collider, Collider, bool)>();
            foreach (var a in colliders)
            {
                var ra = bodyOf[a];
                if (!ra) continue;
                foreach (var b in colliders)
                {
                    var rb = bodyOf[b];
                    if (a == b || ra == rb || (rb && a.instanceId > b.instanceId)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && ra.isKinematic && (!rb || rb.isKinematic)) continue;
                    if (Overlap(shapes[a], shapes[b], trigger ? 0f : -Skin)) now.Add(a.instanceId < b.instanceId ? (a, b, trigger) : (b, a, trigger));
                }
            }
            foreach (var p in contacts) if (!now.Contains(p) && p.Item1.Live && p.Item2.Live) Send(p, "Exit");
            foreach (var p in now) Send(p, contacts.Contains(p) ? "Stay" : "Enter");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Send((Collider a, Collider b, bool trigger) p, string phase)
        {
            Notify(p.a, p.b, p.trigger, phase);
            if (p.a.Live && p.b.Live) Notify(p.b, p.a, p.trigger, phase);
        }

        static void Notify(Collider self, Collider other, bool trigger, string phase)
        {
            object arg = trigger ? (object)other : new Collision { collider = other };
            string method = (trigger ? "OnTrigger" : "OnCollision") + phase;
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Engine.Call(mb, method, arg);
        }
    }
}
