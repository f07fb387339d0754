// Part of the stand-in for the Unity engine (UnityEngine): Instantiate — copies a hierarchy's serialized fields and remaps references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Pose pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).m_GameObject;
            if (src == null)
            {
                // Anything that is neither a GameObject nor a Component is copied shallowly here,
                // with every field including non-serialized ones, so lists and nested class
                // instances are shared with the source. Unity instead copies such an object
                // through its serializer, so only serialized data carries over and nested data is
                // duplicated.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            GameObject root;
            EngineHost.s_Suspend++;
            try
            {
                root = CopyTree(src, map, made);
                root.m_Name = src.m_Name + "(Clone)";
                foreach (KeyValuePair<object, object> kv in map)
                    if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
                Transform rt = root.m_Transform;
                if (parent != null)
                {
                    rt.m_Parent = parent;
                    parent.m_Children.Add(rt);
                    root.SetSceneTree(parent.m_GameObject.m_Scene);
                }
                if (pose != null) { rt.position = pose.position; rt.rotation = pose.rotation; }
                else if (parent != null && worldPositionStays) { rt.position = src.m_Transform.position; rt.rotation = src.m_Transform.rotation; }
            }
            finally { EngineHost.s_Suspend--; }
            if (EngineHost.s_Suspend == 0) EngineHost.Release(made);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<GameObject> made)
        {
            GameObject go = new GameObject(src.m_Name, src.m_Transform.GetType(), true);
            made.Add(go);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject cc = CopyTree(child.m_GameObject, map, made);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                    if (t.Assembly != s_Engine)
                    {
                        bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                        if (!marked || f.IsInitOnly || !Serializable(f.FieldType)) continue;
                    }
                    else if (f.IsInitOnly) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
        }

        /// <summary>Whether Unity's serializer keeps a field of this type.</summary>
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays and lists of lists count as kept here. Unity's serializer drops
            // jagged arrays and nested lists, so such fields are copied into clones here but not
            // in Unity.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (t.Assembly == s_Engine) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null string, array or list stays null in the copy. Unity's serializer turns such
            // serialized fields into empty values on a clone.
            if (v == null || v is string) return v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            Object o = v as Object;
            if (o != null)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : v;
            }
            Array a = v as Array;
            if (a != null)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth));
                return nl;
            }
            if (v is Delegate || depth >= 10 || !Serializable(t)) return v;
            if (t.IsValueType)
            {
                if (t.Assembly == s_Engine) return v;
                object boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, boxed, map, depth + 1);
                return boxed;
            }
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
