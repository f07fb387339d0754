// Part of the stand-in for the Unity engine (UnityEngine): the host's frame loop, object registry and lifecycle.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Where every log line goes (Debug.Log, print, exceptions, scenes, sounds, requests).</summary>
        public static Action<string> Log = s => Console.Out.WriteLine(s);
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static long s_Serial;
        internal static int s_Suspend;
        internal static List<GameObject> s_Created;

        public static void RegisterScene(string name, Action build) { SceneManager.s_Builders[name] = build; }

        /// <summary>One frame of 1/60 s.</summary>
        public static void Frame()
        {
            Time.Advance();
            Hook(Input.BeginFrame);
            RunStarts();
            // FixedUpdate and the trigger pass run exactly once per frame here whenever timeScale
            // is above zero. Unity instead runs them zero or more times per frame, as many times
            // as fixedDeltaTime steps fit into the elapsed time.
            if (Time.timeScale > 0f)
            {
                Call("FixedUpdate");
                Hook(Physics2D.SimulateTriggers);
            }
            Hook(Input.DispatchMouse);
            RunStarts();
            Call("Update");
            Call("LateUpdate");
            // Waiting coroutines resume here, after LateUpdate. In Unity, coroutines that yield
            // null or WaitForSeconds resume after Update and before LateUpdate.
            Coroutines.RunFrame();
            ProcessDestroys();
            SceneManager.ProcessLoads();
            ProcessDestroys();
            Hook(Input.EndFrame);
        }

        public static void RunSeconds(float s)
        {
            int n = (int)Math.Round(s * 60.0);
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Destroys every object (kept ones too) and clears scenes, loads, coroutines, input, time and physics.</summary>
        public static void Reset()
        {
            s_Suspend = 0;
            s_Created = null;
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyTree(go);
            s_Objects.Clear();
            s_Components.Clear();
            s_Destroys.Clear();
            Coroutines.Clear();
            SceneManager.ResetState();
            Time.ResetState();
            Hook(Input.ResetState);
            Hook(Physics2D.ResetState);
            QuitRequested = false;
        }

        public static void Shutdown() { PlayerPrefs.Save(); }

        /// <summary>Components of type T on live objects active in the hierarchy, in creation order.</summary>
        public static List<T> ActiveComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in s_Components.ToArray())
                if (!c.m_Destroyed && c is T && c.m_GameObject.activeInHierarchy) list.Add((T)(object)c);
            return list;
        }

        internal static void LogException(Exception e)
        {
            while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string at = "";
            if (e.StackTrace != null)
            {
                // Only the first line of the stack trace is kept. The Unity console logs the whole
                // trace of an exception.
                string first = e.StackTrace.Split('\n')[0].Trim();
                at = " (" + first + ")";
            }
            Log("[exception] " + e.GetType().Name + ": " + e.Message + at);
        }

        static void Hook(Action a)
        {
            try { a(); } catch (Exception e) { LogException(e); }
        }

        internal static void Register(GameObject go)
        {
            go.m_Serial = ++s_Serial;
            go.m_Scene = SceneManager.SceneForNewObjects();
            s_Objects.Add(go);
            RegisterComponent(go.m_Transform);
            if (s_Suspend > 0 && s_Created != null) s_Created.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            c.m_Serial = ++s_Serial;
            s_Components.Add(c);
        }

        // Brings one component's Awake/OnEnable/OnDisable in line with its object's activity and its enabled flag.
        internal static void SyncComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || s_Suspend > 0 || mb.m_Destroyed) return;
            if (mb.m_GameObject.activeInHierarchy)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Messages.Send(mb, "Awake", null);
                    if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
                }
                if (mb.m_Enabled && !mb.m_OnEnableSent)
                {
                    mb.m_OnEnableSent = true;
                    Messages.Send(mb, "OnEnable", null);
                }
                else if (!mb.m_Enabled && mb.m_OnEnableSent)
                {
                    mb.m_OnEnableSent = false;
                    Messages.Send(mb, "OnDisable", null);
                }
            }
            else
            {
                Coroutines.Stop(mb, co => true);
                if (mb.m_OnEnableSent)
                {
                    mb.m_OnEnableSent = false;
                    Messages.Send(mb, "OnDisable", null);
                }
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (s_Suspend > 0 || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) SyncComponent(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) SyncTree(child.m_GameObject);
        }

        // Awake/OnEnable for objects made while messages were held back (scene builder), in creation order.
        internal static void Release(List<GameObject> made)
        {
            foreach (GameObject go in made)
                if (!go.m_Destroyed)
                    foreach (Component c in go.m_Components.ToArray()) SyncComponent(c);
        }

        static void RunStarts()
        {
            foreach (Component c in s_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed || mb.m_Started || !mb.m_OnEnableSent) continue;
                mb.m_Started = true;
                Messages.Send(mb, "Start", null);
            }
        }

        static void Call(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed || !mb.m_Started || !mb.m_OnEnableSent) continue;
                if (Messages.Find(mb.GetType(), message) != null) Messages.Send(mb, message, null);
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<KeyValuePair<Object, double>> due = s_Destroys.FindAll(d => Time.s_Time + 1e-6 >= d.Value);
                if (due.Count == 0) break;
                s_Destroys.RemoveAll(d => due.Contains(d));
                foreach (KeyValuePair<Object, double> d in due) DestroyNow(d.Key);
            }
            Compact();
        }

        internal static void Compact()
        {
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null) DestroyTree(go);
            else if (c is Transform) Log("[error] Can't destroy Transform component of '" + c.name + "'.");
            else if (c != null)
            {
                SendDestroyMessages(c);
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        /// <summary>OnDisable and OnDestroy for the object and its children, then all of them marked destroyed.</summary>
        internal static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            SendTreeMessages(go);
            MarkTree(go);
            Transform p = go.m_Transform.m_Parent;
            if (p != null) p.m_Children.Remove(go.m_Transform);
        }

        static void SendTreeMessages(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) SendDestroyMessages(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) SendTreeMessages(child.m_GameObject);
        }

        static void SendDestroyMessages(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed) return;
            if (mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = false;
                Messages.Send(mb, "OnDisable", null);
            }
            if (mb.m_Awoken) Messages.Send(mb, "OnDestroy", null);
            Coroutines.Stop(mb, co => true);
            Coroutines.CancelInvoke(mb, null);
        }

        static void MarkTree(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            foreach (Transform child in go.m_Transform.m_Children) MarkTree(child.m_GameObject);
        }

        /// <summary>Live root objects of a scene, in creation order.</summary>
        internal static List<GameObject> Roots(Scene s)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_Objects)
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_Scene == s) list.Add(go);
            return list;
        }
    }
}
