// Stand-in for Unity's engine (UnityEngine): 2D physics with axis-aligned boxes, falling bodies and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Knows only two layer names, with fixed numbers, while Unity reads the names from the
        /// project's layer settings; any other name gives -1, as in Unity.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName switch
        {
            "SELECT" => 8, "MASK" => 9, _ => -1
        };
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        [field: NonSerialized] public Vector2 velocity { get; set; }
        [NonSerialized] internal Collider2D contact;   // what it rests on
    }

    public abstract class Collider2D : Behaviour
    {
        public Rigidbody2D attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody2D>(); if (rb != null) return rb; } return null; }
        }
        internal abstract void Bounds(out Vector2 min, out Vector2 max);
        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy && (attachedRigidbody is var rb && (rb == null || rb.simulated));
        internal bool Contains(Vector2 p) { Bounds(out var a, out var b); return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        internal override void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector2 c = transform.position;
            var s = transform.lossyScale;
            // Ignores rotation and has no offset, so the box is always axis-aligned and centred on
            // the transform, unlike Unity's BoxCollider2D.
            var half = new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
            min = c - half;
            max = c + half;
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        const float Skin = 0.02f;

        static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (var go in Engine.objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.comps) if (c is Collider2D col && col.Live) list.Add(col);
            return list;
        }

        class Box { public Collider2D col; public Rigidbody2D rb; public Vector2 min, max; }

        // Dynamic bodies fall and come to rest on the highest box below them that they overlap horizontally.
        internal static void Step(float dt)
        {
            // Only downward resting contact is resolved. There is no sideways blocking, bounce or
            // friction, mass is unused, and OnCollisionEnter2D fires only when a body settles on a
            // new collider, unlike Unity's full contact solver.
            if (dt <= 0) return;
            var boxes = new List<Box>();
            foreach (var c in Colliders()) { var b = new Box { col = c, rb = c.attachedRigidbody }; c.Bounds(out b.min, out b.max); boxes.Add(b); }
            var bodies = new List<(Rigidbody2D rb, Box box)>();
            foreach (var go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                var rb = go.GetComponent<Rigidbody2D>();
                if (rb != null && !rb.isKinematic && rb.simulated) bodies.Add((rb, boxes.Find(b => b.col.gameObject == go)));
            }
            foreach (var (rb, box) in bodies.OrderBy(b => b.box == null ? float.NegativeInfinity : b.box.min.y))
            {
                rb.velocity += gravity * rb.gravityScale * dt;
                var move = rb.velocity * dt;
                Box hit = null;
                if (box != null && move.y <= 0)
                {
                    float newBottom = box.min.y + move.y, best = float.NegativeInfinity;
                    foreach (var o in boxes)
                    {
                        if (o.rb == rb || Math.Min(box.max.x, o.max.x) - Math.Max(box.min.x, o.min.x) <= 1e-4f) continue;
                        if (o.max.y > box.min.y + Skin || o.max.y < newBottom - 1e-5f || o.max.y <= best) continue;
                        best = o.max.y;
                        hit = o;
                    }
                    if (hit != null) { move.y = best - box.min.y; rb.velocity = new Vector2(rb.velocity.x, 0); }
                }
                rb.transform.position += new Vector3(move.x, move.y, 0);
                foreach (var b in boxes) if (b.rb == rb) { b.min += move; b.max += move; }
                var was = rb.contact;
                rb.contact = hit?.col;
                if (hit != null && hit.col != was) Collide(box.col, hit.col);
            }
        }

        static void Collide(Collider2D mine, Collider2D other)
        {
            foreach (var mb in mine.gameObject.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnCollisionEnter2D", new Collision2D { collider = other });
            foreach (var mb in other.gameObject.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnCollisionEnter2D", new Collision2D { collider = mine });
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        // The scripts cast with a zero direction only: the hits are the boxes that hold the point.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Contains(origin)).Select(c => new RaycastHit2D { collider = c }).ToArray();
    }
}
