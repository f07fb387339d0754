// Generic inspector filling: what a scene file would hold for fields that only need something there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Example
{
    /// <summary>
    /// Creates scene objects and, by reflection, fills the null inspector fields of components with
    /// placeholder objects, so scene builders only set the values that matter.
    /// </summary>
    public static class Fill
    {
        /// <summary>
        /// Set by BeginScene and handed out by Make for every Camera or EventSystem field. They
        /// refer to the current scene's objects only after BeginScene has run for that scene.
        /// </summary>
        public static Camera Cam;
        public static EventSystem Events;
        /// <summary>
        /// An inactive root object. Prefab objects go under it, so they stay out of the running
        /// scene.
        /// </summary>
        public static Transform Prefabs;

        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            // Passing false keeps local values, so a new child sits at its parent's origin.
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public static GameObject Go(string name, Transform parent, Vector3 pos)
        {
            GameObject go = Go(name, parent);
            go.transform.position = pos;
            return go;
        }

        /// <summary>
        /// Must run first in every scene builder, since Make hands out Cam, Events and Prefabs,
        /// which would otherwise still refer to the previous scene's objects.
        /// </summary>
        public static void BeginScene()
        {
            GameObject cam = Go("Main Camera");
            cam.tag = "MainCamera";
            // The camera sits at z -10, facing the 2D objects at z 0. Orthographic size 5 shows 10
            // world units from top to bottom.
            cam.transform.position = new Vector3(0, 0, -10);
            Cam = cam.AddComponent<Camera>();
            Cam.orthographic = true;
            Cam.orthographicSize = 5;
            Events = Go("EventSystem").AddComponent<EventSystem>();
            Prefabs = Go("Prefabs", null, false).transform;
        }

        public static GameObject Prefab(string name) { return Go(name, Prefabs); }

        public static T PrefabWith<T>(string name, params string[] inactive) where T : Component
        {
            return Fill.Of(Prefab(name).AddComponent<T>(), inactive);
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text t = Go(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Img(string name, Transform parent, string sprite = null)
        {
            Image i = Go(name, parent).AddComponent<Image>();
            // The blank sprite carries the given name, so show prints image=name.
            if (sprite != null) i.sprite = Sprite.Blank(sprite);
            return i;
        }

        public static SpriteRenderer Sprite2D(string name, Vector3 pos, Vector2 size, string sprite = null, int layer = 0)
        {
            GameObject go = Go(name, null, pos);
            go.layer = layer;
            SpriteRenderer r = go.AddComponent<SpriteRenderer>();
            // The sprite is named after the object unless a name is given. The box collider gives
            // the object a shape that clicks can hit.
            r.sprite = Sprite.Blank(sprite ?? name);
            BoxCollider2D c = go.AddComponent<BoxCollider2D>();
            c.size = size;
            return r;
        }

        /// Fills every null inspector field of c with a placeholder named after the field; names in
        /// inactive start hidden.
        public static T Of<T>(T c, params string[] inactive) where T : Component
        {
            // Starts at depth 0, with placeholders created under the component's own object.
            Walk(c, c.GetType(), c.transform, new HashSet<string>(inactive), 0);
            return c;
        }

        /// The same for a [Serializable] group of fields, its placeholders put under parent.
        public static void Group(object group, Transform parent, params string[] inactive)
        {
            Walk(group, group.GetType(), parent, new HashSet<string>(inactive), 0);
        }

        /// Puts the objects held by the named fields of o under the object held by its field panel.
        public static void Nest(object o, string panel, params string[] fields)
        {
            // Fields may hold a GameObject or a component. Each one is reparented under the panel,
            // keeping its local values.
            Transform p = ObjOf(o, panel).transform;
            foreach (string f in fields) ObjOf(o, f).transform.SetParent(p, false);
        }

        static GameObject ObjOf(object o, string field)
        {
            object v = o.GetType().GetField(field).GetValue(o);
            // A field of any other type makes the cast throw InvalidCastException.
            return v is Component ? ((Component)v).gameObject : (GameObject)v;
        }

        static bool IsNull(object v)
        {
            UnityEngine.Object u = v as UnityEngine.Object;
            // A destroyed engine object is not a C# null but equals null through the overload. "is
            // not null" checks the reference and "== null" checks the engine state, so both
            // missing and destroyed values count as empty.
            return v == null || (u is not null && u == null);
        }

        static bool Inspected(FieldInfo f)
        {
            // Matches the fields an inspector would show: public or [SerializeField], and not
            // static, const, readonly, NonSerialized or HideInInspector.
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute), true) || f.IsDefined(typeof(HideInInspector), true)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static void Walk(object o, Type t, Transform parent, HashSet<string> inactive, int depth)
        {
            // Climbs the base types, stopping at the engine's own types so their fields are never
            // touched.
            for (Type k = t; k != null && k.Assembly != typeof(GameObject).Assembly; k = k.BaseType)
            {
                // DeclaredOnly, applied at each level of the base-type loop, reaches the private
                // serialized fields of base classes, which GetFields on the derived type alone
                // would miss.
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Inspected(f)) continue;
                    object v = f.GetValue(o);
                    // A field that is already set is kept. If it holds a serializable group, that
                    // group's own null fields are still filled.
                    if (!IsNull(v))
                    {
                        if (IsGroup(f.FieldType)) Walk(v, f.FieldType, parent, inactive, depth);
                        continue;
                    }
                    object made = Make(f.FieldType, f.Name, parent, inactive, depth);
                    if (made != null) f.SetValue(o, made);
                }
            }
        }

        /// <summary>
        /// True for a [Serializable] plain class that is not a string, engine object, collection or
        /// delegate.
        /// </summary>
        static bool IsGroup(Type ft)
        {
            return ft.IsClass && ft != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(ft)
                && !typeof(IEnumerable).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                && ft.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Make(Type ft, string name, Transform parent, HashSet<string> inactive, int depth)
        {
            // Names containing Prefab, in any case, get objects under the inactive Prefabs root
            // instead of in the scene.
            bool isPrefab = name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (ft == typeof(Sprite)) return Sprite.Blank(name);
            if (ft == typeof(Camera)) return Cam;
            if (ft == typeof(EventSystem)) return Events;
            if (ft == typeof(GameObject))
            {
                GameObject g = isPrefab ? Prefab(name) : Go(name, parent);
                // Names listed as inactive start hidden.
                if (inactive.Contains(name)) g.SetActive(false);
                return g;
            }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                // An abstract component type cannot be added, so the field stays null.
                if (ft.IsAbstract) return null;
                GameObject g = isPrefab ? Prefab(name) : Go(name, parent);
                if (inactive.Contains(name)) g.SetActive(false);
                Component c = g.GetComponent(ft);
                if (c == null) c = g.AddComponent(ft);
                // Text fields whose names contain Coin (case-sensitive) start at "0"; all others
                // start empty.
                if (c is Text) ((Text)c).text = name.IndexOf("Coin", StringComparison.Ordinal) >= 0 ? "0" : "";
                // Components of non-engine types get their own fields filled under their new
                // object, up to depth 3, which stops endless recursion through types that refer to
                // each other.
                if (ft.Assembly != typeof(GameObject).Assembly && depth < 3) Walk(c, ft, g.transform, inactive, depth + 1);
                return c;
            }
            if (ft == typeof(AudioClip)) return AudioClip.Create(name);
            if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
            {
                UnityEngine.Object a = (UnityEngine.Object)Activator.CreateInstance(ft, true);
                a.name = name;
                return a;
            }
            // Arrays start empty and lists start new, so code looping over them runs zero times.
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (IsGroup(ft))
            {
                object g = Activator.CreateInstance(ft);
                // A group created here gets its own empty parent object named after the field. The
                // depth is passed on unchanged, since no component was added.
                Walk(g, ft, Go(name, parent).transform, inactive, depth);
                return g;
            }
            // Any other type, such as an int or an enum, keeps its default value.
            return null;
        }
    }
}
