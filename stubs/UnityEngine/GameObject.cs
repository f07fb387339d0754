// Part of the stand-in for the Unity engine (UnityEngine): GameObject (components, activity, tag, layer, messages).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Scene m_Scene;
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal long m_Serial;
        internal bool m_ActiveSelf = true;
        /// <summary>
        /// This is a plain field that accepts any string. Setting a tag that is not defined on a
        /// Unity GameObject throws an exception instead.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted here, while Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), true) { }

        internal GameObject(string name, Type transformType, bool register)
        {
            m_Name = name ?? "";
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (register) EngineHost.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }
        /// <summary>
        /// This only compares strings. Unity's CompareTag also reports an error when the tag is not
        /// defined in the project.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineHost.SyncTree(this);
        }

        internal void SetSceneTree(Scene s)
        {
            m_Scene = s;
            foreach (Transform c in m_Transform.m_Children) c.m_GameObject.SetSceneTree(s);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in rc.m_Types)
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            if (type == typeof(RectTransform)) return m_Transform is RectTransform ? m_Transform : ReplaceTransform();
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            c.OnAddedByEngine();
            EngineHost.SyncComponent(c);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineHost.RegisterComponent(c);
        }

        RectTransform ReplaceTransform()
        {
            RectTransform r = new RectTransform();
            r.m_GameObject = this;
            r.CopyFrom(m_Transform);
            m_Transform.m_Destroyed = true;
            m_Components[0] = r;
            EngineHost.RegisterComponent(r);
            m_Transform = r;
            return r;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components) if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components) if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, includeInactive, list);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in m_Components.ToArray())
                    if (c is MonoBehaviour && !c.m_Destroyed && Messages.Send(c, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                EngineHost.Log("[error] SendMessage " + methodName + " has no receiver!");
        }
    }
}
