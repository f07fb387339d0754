// Part of the stand-in for the Unity engine (UnityEngine): Rect, Bounds, Ray and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        /// <summary>
        /// These edge properties are read-only here. In Unity, xMin, yMin, xMax and yMax can also
        /// be set, which moves that edge while the opposite edge stays put.
        /// </summary>
        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }
        public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }

        public override string ToString()
        {
            return "(x:" + Values.F(x) + ", y:" + Values.F(y) + ", width:" + Values.F(width) + ", height:" + Values.F(height) + ")";
        }
    }

    [Serializable]
    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }
        public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
    }

    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    [Serializable]
    public struct LayerMask
    {
        public int m_Mask;

        /// <summary>
        /// Layer names come from this fixed table. Unity reads them from the project's Tags and
        /// Layers settings, so any other name gives -1 here.
        /// </summary>
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string> {
            { 0, "Default" }, { 5, "UI" }, { 8, "Platform" }, { 9, "Water" }, { 10, "Trap" }, { 11, "Background" },
            { 12, "Foreground" }, { 13, "Light" }, { 14, "Door" }, { 15, "Player" } };

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask m) { return m.m_Mask; }
        public static implicit operator LayerMask(int i) { LayerMask m; m.m_Mask = i; return m; }

        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> kv in s_Names) if (kv.Value == layerName) return kv.Key;
            return -1;
        }
        public static string LayerToName(int layer)
        {
            string n;
            return s_Names.TryGetValue(layer, out n) ? n : "";
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
