// Part of the stand-in for the Unity engine (UnityEngine): 2D colliders, raycasts and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only collider, distance and point are kept; Unity's RaycastHit2D also carries normal,
    /// fraction, rigidbody and transform.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Vector2 point;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        [NonSerialized] int m_Id;
        [NonSerialized] static int s_NextId;
        internal int Id { get { if (m_Id == 0) m_Id = ++s_NextId; return m_Id; } }

        public abstract Bounds bounds { get; }

        internal abstract bool Contains(Vector2 p, bool strict);
        internal abstract bool RayEntry(Vector2 o, Vector2 d, out float t);
        internal abstract bool Overlaps(Collider2D other);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal Shape2D Shape { get { return Shape2D.FromTransform(transform, offset, size); } }
        public override Bounds bounds { get { return Shape.Aabb(transform.position.z); } }
        internal override bool Contains(Vector2 p, bool strict) { return Shape.Contains(p, strict); }
        internal override bool RayEntry(Vector2 o, Vector2 d, out float t) { return Shape.Ray(o, d, out t); }

        internal override void OnAddedByEngine()
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr == null || sr.sprite == null) return;
            Bounds b = sr.sprite.bounds;
            size = new Vector2(b.size.x, b.size.y);
            offset = new Vector2(b.center.x, b.center.y);
        }

        internal override bool Overlaps(Collider2D other)
        {
            BoxCollider2D box = other as BoxCollider2D;
            if (box != null) return Physics2D.BoxBox(Shape, box.Shape);
            return other.Overlaps(this);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal Vector2 Center { get { return Shape2D.FromTransform(transform, offset, Vector2.zero).c; } }
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        public override Bounds bounds
        {
            get { Vector2 c = Center; float r = WorldRadius; return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(2 * r, 2 * r, 0f)); }
        }

        internal override bool Contains(Vector2 p, bool strict)
        {
            float r = WorldRadius, d = (p - Center).magnitude;
            return strict ? d < r - 1e-5f : d <= r + 1e-5f;
        }

        internal override bool RayEntry(Vector2 o, Vector2 d, out float t)
        {
            Vector2 m = o - Center;
            float r = WorldRadius, b = m.x * d.x + m.y * d.y, c = m.x * m.x + m.y * m.y - r * r;
            t = 0f;
            float disc = b * b - c;
            if (disc < 0f) return false;
            float sq = (float)Math.Sqrt(disc);
            if (-b + sq < 0f) return false;
            t = Math.Max(0f, -b - sq);
            return true;
        }

        internal override void OnAddedByEngine()
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr == null || sr.sprite == null) return;
            Bounds b = sr.sprite.bounds;
            radius = Math.Max(b.size.x, b.size.y) / 2f;
            offset = new Vector2(b.center.x, b.center.y);
        }

        internal override bool Overlaps(Collider2D other)
        {
            Vector2 c = Center;
            float r = WorldRadius;
            CircleCollider2D circle = other as CircleCollider2D;
            if (circle != null)
            {
                float rr = r + circle.WorldRadius;
                return (c - circle.Center).sqrMagnitude < rr * rr - 1e-4f;
            }
            Shape2D s = ((BoxCollider2D)other).Shape;
            Vector2 l = s.ToLocal(c);
            float dx = Math.Max(Math.Abs(l.x) - s.h.x, 0f), dy = Math.Max(Math.Abs(l.y) - s.h.y, 0f);
            return dx * dx + dy * dy < r * r - 1e-4f;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const int AllLayers = ~0;

        [NonSerialized] static HashSet<long> s_IgnoredLayers = new HashSet<long>();
        [NonSerialized] static Dictionary<long, Collider2D[]> s_Contacts = new Dictionary<long, Collider2D[]>();

        static long LayerKey(int a, int b) { return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a; }

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore) s_IgnoredLayers.Add(LayerKey(layer1, layer2)); else s_IgnoredLayers.Remove(LayerKey(layer1, layer2));
        }

        static List<Collider2D> Live(int layerMask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in EngineHost.ActiveComponents<Collider2D>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }

        /// <summary>Nearest collider along the ray; colliders that contain the origin are skipped.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            float len = direction.magnitude;
            if (len < 1e-9f) return best;
            Vector2 d = direction / len;
            float bestT = float.PositiveInfinity;
            foreach (Collider2D c in Live(layerMask))
            {
                // Skipping colliders around the origin differs from Unity, whose default
                // queriesStartInColliders setting reports such a collider at distance 0.
                if (c.Contains(origin, true)) continue;
                float t;
                if (!c.RayEntry(origin, d, out t) || t > distance || t >= bestT) continue;
                bestT = t;
                best.collider = c;
                best.distance = t;
                best.point = origin + d * t;
            }
            return best;
        }

        public static RaycastHit2D GetRayIntersection(Ray ray) { return GetRayIntersection(ray, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance) { return GetRayIntersection(ray, distance, DefaultRaycastLayers); }

        /// <summary>The collider under a camera ray: nearest along the ray (by z), then the highest sortingOrder, then the first made.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            Vector3 o = ray.origin, dir = ray.direction;
            float bestT = float.PositiveInfinity;
            int bestOrder = int.MinValue;
            foreach (Collider2D c in Live(layerMask))
            {
                float t = 0f;
                if (Math.Abs(dir.z) > 1e-9f) t = (c.transform.position.z - o.z) / dir.z;
                if (t < 0f || t > distance) continue;
                Vector3 p = o + dir * t;
                if (!c.Contains(new Vector2(p.x, p.y), false)) continue;
                // The sortingOrder tie-break is this stub's own; Unity's GetRayIntersection picks
                // by distance along the ray and does not consult renderers.
                int order = SortingOrder(c);
                if (t > bestT + 1e-5f || (Math.Abs(t - bestT) <= 1e-5f && order <= bestOrder)) continue;
                bestT = t; bestOrder = order;
                best.collider = c;
                best.distance = t;
                best.point = new Vector2(p.x, p.y);
            }
            return best;
        }

        static int SortingOrder(Collider2D c)
        {
            SpriteRenderer sr = c.GetComponent<SpriteRenderer>();
            if (sr == null) sr = c.GetComponentInChildren<SpriteRenderer>();
            return sr != null ? sr.sortingOrder : 0;
        }

        internal static bool BoxBox(Shape2D a, Shape2D b)
        {
            return !(Separated(a, b, a.AxisX) || Separated(a, b, a.AxisY) || Separated(a, b, b.AxisX) || Separated(a, b, b.AxisY));
        }

        static bool Separated(Shape2D a, Shape2D b, Vector2 axis)
        {
            float ra = Math.Abs(Vector2.Dot(a.AxisX, axis)) * a.h.x + Math.Abs(Vector2.Dot(a.AxisY, axis)) * a.h.y;
            float rb = Math.Abs(Vector2.Dot(b.AxisX, axis)) * b.h.x + Math.Abs(Vector2.Dot(b.AxisY, axis)) * b.h.y;
            return Math.Abs(Vector2.Dot(b.c - a.c, axis)) >= ra + rb - 1e-4f;
        }

        /// <summary>Frame hook: trigger enter/stay/exit for overlapping pairs where one collider is a trigger.</summary>
        internal static void SimulateTriggers()
        {
            List<Collider2D> all = Live(AllLayers);
            Dictionary<long, Collider2D[]> now = new Dictionary<long, Collider2D[]>();
            for (int i = 0; i < all.Count; i++)
            {
                Collider2D a = all[i];
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D b = all[j];
                    // No Rigidbody2D is required here; Unity sends trigger messages only when at
                    // least one of the two colliders has a Rigidbody2D.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject) continue;
                    if (s_IgnoredLayers.Contains(LayerKey(a.gameObject.layer, b.gameObject.layer))) continue;
                    if (!a.Overlaps(b)) continue;
                    long key = a.Id < b.Id ? ((long)a.Id << 32) | (uint)b.Id : ((long)b.Id << 32) | (uint)a.Id;
                    now[key] = new Collider2D[] { a, b };
                }
            }
            Dictionary<long, Collider2D[]> before = s_Contacts;
            s_Contacts = now;
            foreach (KeyValuePair<long, Collider2D[]> kv in before)
                if (!now.ContainsKey(kv.Key)) Send(kv.Value, "OnTriggerExit2D");
            foreach (KeyValuePair<long, Collider2D[]> kv in now)
                Send(kv.Value, before.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
        }

        static void Send(Collider2D[] pair, string message)
        {
            Collider2D a = pair[0], b = pair[1];
            if (a != null && a.gameObject != null) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (b != null && b.gameObject != null) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }

        internal static void ResetState()
        {
            s_IgnoredLayers.Clear();
            s_Contacts.Clear();
        }
    }
}
