// Part of the stand-in for the Unity engine (UnityEngine): sprites, renderers, camera, animator, particles (state only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only the size is kept: this Texture2D holds no pixels, unlike Unity's, which stores pixel
    /// data.
    /// </summary>
    public class Texture2D : Object
    {
        public int width;
        public int height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;

        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((m_Rect.width / 2f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2f - m_Pivot.y) / m_PixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.m_PixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            s.name = texture != null ? texture.name : "";
            return s;
        }

        /// <summary>Host helper: a blank square placeholder sprite of the given size in world units, pivot at its centre.</summary>
        public static Sprite Blank(string name, float sizeInUnits = 1.28f)
        {
            int px = Math.Max(1, (int)Math.Round(sizeInUnits * 100f));
            Texture2D tex = new Texture2D(px, px);
            tex.name = name;
            Sprite s = Create(tex, new Rect(0, 0, px, px), new Vector2(0.5f, 0.5f), px / sizeInUnits);
            s.name = name;
            return s;
        }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = sprite.bounds;
                return Shape2D.FromTransform(transform, b.center, b.size).Aabb(transform.position.z);
            }
        }
    }

    /// <summary>An oriented rectangle in world space (centre, half extents, rotation).</summary>
    internal struct Shape2D
    {
        public Vector2 c, h;
        public float cos, sin;

        public static Shape2D FromTransform(Transform t, Vector2 localCenter, Vector2 localSize)
        {
            Vector3 s = t.lossyScale;
            float a = t.eulerAngles.z * Mathf.Deg2Rad;
            Shape2D r = new Shape2D();
            r.cos = (float)Math.Cos(a); r.sin = (float)Math.Sin(a);
            Vector2 off = new Vector2(localCenter.x * s.x, localCenter.y * s.y);
            Vector3 p = t.position;
            r.c = new Vector2(p.x + off.x * r.cos - off.y * r.sin, p.y + off.x * r.sin + off.y * r.cos);
            r.h = new Vector2(Math.Abs(localSize.x * s.x) / 2f, Math.Abs(localSize.y * s.y) / 2f);
            return r;
        }

        public Vector2 ToLocal(Vector2 p)
        {
            float dx = p.x - c.x, dy = p.y - c.y;
            return new Vector2(dx * cos + dy * sin, -dx * sin + dy * cos);
        }

        public Vector2 AxisX { get { return new Vector2(cos, sin); } }
        public Vector2 AxisY { get { return new Vector2(-sin, cos); } }

        public Bounds Aabb(float z)
        {
            float ex = Math.Abs(cos) * h.x + Math.Abs(sin) * h.y;
            float ey = Math.Abs(sin) * h.x + Math.Abs(cos) * h.y;
            return new Bounds(new Vector3(c.x, c.y, z), new Vector3(ex * 2f, ey * 2f, 0f));
        }

        /// <summary>Inside the box; strict keeps points on (or within eps of) the edge outside.</summary>
        public bool Contains(Vector2 p, bool strict)
        {
            Vector2 l = ToLocal(p);
            const float eps = 1e-5f;
            if (strict) return Math.Abs(l.x) < h.x - eps && Math.Abs(l.y) < h.y - eps;
            return Math.Abs(l.x) <= h.x + eps && Math.Abs(l.y) <= h.y + eps;
        }

        /// <summary>Entry distance of a ray (unit direction) into the box, slab method in the box frame.</summary>
        public bool Ray(Vector2 o, Vector2 d, out float t)
        {
            Vector2 lo = ToLocal(o);
            Vector2 ld = new Vector2(d.x * cos + d.y * sin, -d.x * sin + d.y * cos);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            t = 0f;
            if (!Slab(lo.x, ld.x, h.x, ref tmin, ref tmax)) return false;
            if (!Slab(lo.y, ld.y, h.y, ref tmin, ref tmax)) return false;
            if (tmax < 0f) return false;
            t = Math.Max(0f, tmin);
            return true;
        }

        static bool Slab(float o, float d, float h, ref float tmin, ref float tmax)
        {
            if (Math.Abs(d) < 1e-9f) return o >= -h && o <= h;
            float t1 = (-h - o) / d, t2 = (h - o) / d;
            if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
            tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
            return tmin <= tmax;
        }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged MainCamera on a live object, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in EngineHost.ActiveComponents<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                // Falling back to an untagged camera is this stub's own; Unity's Camera.main gives
                // null when no enabled camera is tagged MainCamera.
                return first;
            }
        }

        float aspect { get { return Screen.width / (float)Screen.height; } }

        /// <summary>
        /// Camera rotation and the orthographic flag are ignored here, so conversions always assume
        /// an unrotated orthographic view; Unity also handles perspective and rotated cameras.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 cam = transform.position;
            float x = cam.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect;
            float y = cam.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize;
            return new Vector3(x, y, cam.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 cam = transform.position;
            float x = ((w.x - cam.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width;
            float y = ((w.y - cam.y) / (2f * orthographicSize) + 0.5f) * Screen.height;
            return new Vector3(x, y, w.z - cam.z);
        }

        /// <summary>
        /// The ray always points along world +z, whereas Unity's ray follows the camera's
        /// orientation.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, 0f));
            return new Ray(o, new Vector3(0f, 0f, 1f));
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, bool> m_Params;
        /// <summary>
        /// Parameters are created on first use, so unknown names read false silently; Unity warns
        /// that such a parameter does not exist.
        /// </summary>
        Dictionary<string, bool> Params { get { return m_Params ?? (m_Params = new Dictionary<string, bool>()); } }

        public void SetBool(string name, bool value) { Params[name] = value; }
        /// <summary>A bool parameter, or whether a trigger has been set (triggers stay set: no states consume them).</summary>
        public bool GetBool(string name) { bool v; return Params.TryGetValue(name, out v) && v; }
        public void SetTrigger(string name) { Params[name] = true; }
    }

    /// <summary>
    /// Empty: none of Unity's ParticleSystem members, such as Play or Stop, exist here.
    /// </summary>
    public class ParticleSystem : Component
    {
    }
}
