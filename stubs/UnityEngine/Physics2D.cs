// Stand-in for Unity's 2D physics, enough for the game's calls: box, circle and edge
// colliders as world-space shapes; Collider2D.Cast (a swept test), OverlapPoint,
// Physics2D.OverlapCircleNonAlloc, IsTouchingLayers and the OnCollision*2D messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public bool useFullKinematicContacts, simulated = true, freezeRotation;
        public Vector2 velocity;
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        /// <summary>
        /// This tests overlap by geometry at the moment of the call, while Unity reports contacts
        /// found during its last physics step, so results can differ between steps.
        /// </summary>
        public bool IsTouchingLayers(int layerMask = -1)
        {
            foreach (var c in GetComponentsInChildren<Collider2D>())
                if (c.attachedRigidbody == this && c.isActiveAndEnabled && Physics2D.Touching(c, layerMask)) return true;
            return false;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers, useLayerMask;
        public LayerMask layerMask;
        internal bool Passes(Collider2D c) { return (!useLayerMask || (layerMask.value & (1 << c.gameObject.layer)) != 0) && (useTriggers || !c.isTrigger); }
    }

    public abstract class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> all = new List<Collider2D>();
        public Vector2 offset;
        public bool isTrigger;
        protected Collider2D() { all.Add(this); }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        public Bounds bounds
        {
            get
            {
                var pts = Shape();
                var b = new Bounds(pts[0], Vector3.zero);
                foreach (var p in pts) b.Encapsulate(p);
                return b;
            }
        }
        internal abstract Vector2[] Shape();
        internal virtual bool Closed { get { return true; } }
        internal Vector2 Center { get { return transform.TransformPoint(offset); } }

        public bool OverlapPoint(Vector2 p) { return Closed && Geometry.Contains(Shape(), p); }
        public int Cast(Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity) { return Cast(direction, new ContactFilter2D { useTriggers = true }, results, distance); }
        public int Cast(Vector2 direction, ContactFilter2D filter, RaycastHit2D[] results, float distance = float.PositiveInfinity) { return Physics2D.Cast(this, direction, filter, results, distance); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2[] Shape()
        {
            var h = size * 0.5f;
            return new[] { new Vector2(-h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y), new Vector2(h.x, -h.y) }
                .Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray();
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2[] Shape()
        {
            // The circle is a 16-sided polygon, so hits near its rim can differ slightly from
            // Unity, which tests an exact circle.
            var s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return Geometry.Circle(Center, r);
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        internal override bool Closed { get { return false; } }
        internal override Vector2[] Shape() { return points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray(); }
    }

    static class Geometry
    {
        internal static Vector2[] Circle(Vector2 c, float r)
        {
            var pts = new Vector2[16];
            for (int i = 0; i < 16; i++) { float a = i * Mathf.PI / 8f; pts[i] = c + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * r; }
            return pts;
        }
        internal static bool Contains(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }
        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
        static bool Segments(Vector2 p, Vector2 p2, Vector2 q, Vector2 q2)
        {
            var r = p2 - p; var s = q2 - q; float d = Cross(r, s);
            if (Math.Abs(d) < 1e-9f) return false;
            float t = Cross(q - p, s) / d, u = Cross(q - p, r) / d;
            return t >= 0 && t <= 1 && u >= 0 && u <= 1;
        }
        internal static bool Overlap(Vector2[] a, bool aClosed, Vector2[] b, bool bClosed)
        {
            int ea = aClosed ? a.Length : a.Length - 1, eb = bClosed ? b.Length : b.Length - 1;
            for (int i = 0; i < ea; i++)
                for (int j = 0; j < eb; j++)
                    if (Segments(a[i], a[(i + 1) % a.Length], b[j], b[(j + 1) % b.Length])) return true;
            return aClosed && b.Length > 0 && Contains(a, b[0]) || bClosed && a.Length > 0 && Contains(b, a[0]);
        }
        internal static Vector2 Closest(Vector2[] poly, bool closed, Vector2 p)
        {
            Vector2 best = poly[0]; float bd = float.MaxValue;
            int e = closed ? poly.Length : poly.Length - 1;
            for (int i = 0; i < e; i++)
            {
                var a = poly[i]; var b = poly[(i + 1) % poly.Length]; var ab = b - a;
                float t = ab.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
                var c = a + ab * t; float d = (c - p).sqrMagnitude;
                if (d < bd) { bd = d; best = c; }
            }
            return best;
        }
        internal static Rect Box(Vector2[] pts)
        {
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (var p in pts) { x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y); }
            return new Rect(x0, y0, x1 - x0, y1 - y0);
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        /// <summary>
        /// Colliders on a layer with this name are dropped from every query and contact. Unity has
        /// no rule keyed to a layer name; it filters pairs through its layer collision matrix
        /// instead.
        /// </summary>
        static readonly int ignoreLayer = LayerMask.NameToLayer("IgnoreCollision");

        static IEnumerable<Collider2D> Live()
        {
            Collider2D.all.RemoveAll(c => c.destroyed);
            return Collider2D.all.Where(c => c.isActiveAndEnabled && !c.gameObject.IsAsset && c.gameObject.layer != ignoreLayer).ToArray();
        }
        static bool Near(Rect a, Rect b, float margin) { return a.xMax + margin >= b.xMin && b.xMax + margin >= a.xMin && a.yMax + margin >= b.yMin && b.yMax + margin >= a.yMin; }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            var sa = a.Shape(); var sb = b.Shape();
            return Near(Geometry.Box(sa), Geometry.Box(sb), 0.01f) && Geometry.Overlap(sa, a.Closed, sb, b.Closed);
        }
        internal static bool Touching(Collider2D c, int mask)
        {
            var body = c.attachedRigidbody;
            foreach (var o in Live())
                if (o != c && (body == null || o.attachedRigidbody != body) && (mask & (1 << o.gameObject.layer)) != 0 && Overlap(c, o)) return true;
            return false;
        }

        /// <summary>Sweeps a collider along a direction and reports what it meets, nearest first.</summary>
        internal static int Cast(Collider2D self, Vector2 direction, ContactFilter2D filter, RaycastHit2D[] results, float distance)
        {
            // An unlimited cast stops at 1000 units here, while Unity sweeps without a length
            // limit.
            if (float.IsInfinity(distance)) distance = 1000f;
            var dir = direction.normalized;
            var shape = self.Shape();
            var box = Geometry.Box(shape);
            var swept = Geometry.Box(shape.Concat(shape.Select(p => p + dir * distance)).ToArray());
            float extent = Math.Max(0.01f, Math.Min(box.width, box.height) * 0.5f);
            // The sweep is sampled at no more than 65 positions. A thin collider between samples
            // can be missed, and the reported distance is the first overlapping sample, not the
            // exact point of impact that Unity computes.
            int steps = Math.Min(64, (int)Math.Ceiling(distance / extent) + 1);
            var body = self.attachedRigidbody;
            var found = new List<RaycastHit2D>();
            foreach (var o in Live())
            {
                if (o == self || body != null && o.attachedRigidbody == body || !filter.Passes(o)) continue;
                var so = o.Shape();
                if (!Near(swept, Geometry.Box(so), 0.01f)) continue;
                for (int i = 0; i <= steps; i++)
                {
                    float d = distance * i / steps;
                    var moved = shape.Select(p => p + dir * d).ToArray();
                    if (!Geometry.Overlap(moved, self.Closed, so, o.Closed)) continue;
                    var c = self.Center + dir * d;
                    var pt = Geometry.Closest(so, o.Closed, c);
                    found.Add(new RaycastHit2D { collider = o, point = pt, normal = (c - pt).normalized, distance = d, fraction = distance > 0 ? d / distance : 0, centroid = c });
                    break;
                }
            }
            found.Sort((a, b) => a.distance.CompareTo(b.distance));
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = -5)
        {
            var circle = Geometry.Circle(point, radius);
            int n = 0;
            foreach (var o in Live())
            {
                if (n >= results.Length) break;
                if ((layerMask & (1 << o.gameObject.layer)) == 0) continue;
                var so = o.Shape();
                if (Near(Geometry.Box(circle), Geometry.Box(so), 0) && Geometry.Overlap(circle, true, so, o.Closed)) results[n++] = o;
            }
            return n;
        }

        // ---- collision messages, once per fixed step ----
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static bool Listens(Collider2D c)
        {
            var go = c.attachedRigidbody != null ? c.attachedRigidbody.gameObject : c.gameObject;
            return go.GetComponents<MonoBehaviour>().Any(m => Engine.FindMethod(m.GetType(), "OnCollisionEnter2D") != null || Engine.FindMethod(m.GetType(), "OnCollisionStay2D") != null || Engine.FindMethod(m.GetType(), "OnCollisionExit2D") != null);
        }

        /// <summary>
        /// Dynamic bodies only move by their velocity. Gravity is not added, though the gravity
        /// field exists, and overlaps are not pushed apart, unlike Unity's solver.
        /// </summary>
        internal static void Simulate()
        {
            var live = Live();
            foreach (var b in live.Select(c => c.attachedRigidbody).Where(b => b != null && b.bodyType == RigidbodyType2D.Dynamic && b.simulated).Distinct())
                b.position += b.velocity * Time.fixedDeltaTime;
            var now = new HashSet<(Collider2D, Collider2D)>();
            // Body type and useFullKinematicContacts are not read, so a kinematic body is paired
            // with static colliders here. Unity sends collision messages for such pairs only when
            // full kinematic contacts are on.
            foreach (var a in live.Where(c => c.attachedRigidbody != null && Listens(c)))
                foreach (var b in live)
                    if (b != a && b.attachedRigidbody != a.attachedRigidbody && !a.isTrigger && !b.isTrigger && Overlap(a, b)) now.Add((a, b));
            foreach (var pair in now) Message(pair.Item1, pair.Item2, touching.Contains(pair) ? "OnCollisionStay2D" : "OnCollisionEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToArray()) if (pair.Item1 && pair.Item2) Message(pair.Item1, pair.Item2, "OnCollisionExit2D");
            touching.Clear(); touching.UnionWith(now);
        }

        static void Message(Collider2D self, Collider2D other, string method)
        {
            var c = self.Center;
            var pt = Geometry.Closest(other.Shape(), other.Closed, c);
            var n = (c - pt).sqrMagnitude > 1e-8f ? (c - pt).normalized : (c - other.Center).normalized;
            var col = new Collision2D { collider = other, otherCollider = self, contacts = new[] { new ContactPoint2D { point = pt, normal = n, collider = other, otherCollider = self } } };
            var go = self.attachedRigidbody != null ? self.attachedRigidbody.gameObject : self.gameObject;
            foreach (var m in go.GetComponents<MonoBehaviour>())
                if (m.isActiveAndEnabled) Engine.Send(m, method, col);
        }
    }
}
