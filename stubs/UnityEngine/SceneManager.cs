// Part of the stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built by the host's builders, loaded at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        public AsyncOperation() { }
        public bool isDone { get { return m_IsDone; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        public string name;
        public bool loaded = true;
        public SceneData(string n) { name = n; }
    }

    public struct Scene
    {
        internal SceneData m_Data;
        internal Scene(SceneData d) { m_Data = d; }

        public string name { get { return m_Data != null ? m_Data.name : null; } }
        public bool isLoaded { get { return m_Data != null && m_Data.loaded; } }
        public bool IsValid() { return isLoaded; }

        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object o) { return o is Scene && this == (Scene)o; }
        public override int GetHashCode() { return m_Data != null ? m_Data.GetHashCode() : 0; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Scenes here are built by calling the delegate registered under the scene name, not read
        /// from a scene file; a name with no builder is reported as missing from the build settings
        /// and gives null.
        /// </summary>
        internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly SceneData s_DontDestroy = new SceneData("DontDestroyOnLoad");
        static SceneData s_Active, s_Building;

        class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; }
        static readonly List<Pending> s_Pending = new List<Pending>();

        internal static Scene DontDestroyScene { get { return new Scene(s_DontDestroy); } }

        internal static Scene SceneForNewObjects()
        {
            if (s_Building != null) return new Scene(s_Building);
            if (s_Active == null) { s_Active = new SceneData("Untitled"); s_Loaded.Add(s_Active); }
            return new Scene(s_Active);
        }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        /// <summary>The scene is loaded at the end of the frame; the operation is done from then on.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !s_Builders.ContainsKey(sceneName))
            {
                EngineHost.Log("[error] Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new Pending { name = sceneName, mode = mode, op = op });
            return op;
        }

        public static Scene GetActiveScene() { return SceneForNewObjects(); }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData d in s_Loaded) if (d.name == name) return new Scene(d);
            return new Scene();
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.m_Data == s_DontDestroy) return false;
            s_Active = scene.m_Data;
            return true;
        }

        /// <summary>Unloads an additively loaded scene at once; the only loaded scene stays (false).</summary>
        public static bool UnloadScene(string sceneName) { return UnloadScene(GetSceneByName(sceneName)); }
        public static bool UnloadScene(Scene scene)
        {
            if (!scene.isLoaded || s_Loaded.Count <= 1 || scene.m_Data == s_DontDestroy) return false;
            foreach (GameObject go in EngineHost.Roots(scene)) EngineHost.DestroyTree(go);
            scene.m_Data.loaded = false;
            s_Loaded.Remove(scene.m_Data);
            if (s_Active == scene.m_Data) s_Active = s_Loaded[0];
            EngineHost.Compact();
            return true;
        }

        internal static void ProcessLoads()
        {
            Pending[] due = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Pending p in due) Load(p);
        }

        static void Load(Pending p)
        {
            if (p.mode == LoadSceneMode.Single)
            {
                foreach (SceneData d in s_Loaded.ToArray())
                    foreach (GameObject go in EngineHost.Roots(new Scene(d))) EngineHost.DestroyTree(go);
                foreach (SceneData d in s_Loaded) d.loaded = false;
                s_Loaded.Clear();
                EngineHost.Compact();
            }
            SceneData data = new SceneData(p.name);
            s_Loaded.Add(data);
            if (p.mode == LoadSceneMode.Single || s_Active == null) s_Active = data;
            EngineHost.Log("[scene] " + p.name);

            List<GameObject> made = new List<GameObject>();
            List<GameObject> outer = EngineHost.s_Created;
            EngineHost.s_Created = made;
            EngineHost.s_Suspend++;
            s_Building = data;
            // An exception from a builder is only logged and loading still finishes, so the scene
            // keeps whatever objects were made before the throw and the operation turns done.
            try { s_Builders[p.name](); }
            catch (Exception e) { EngineHost.LogException(e); }
            finally { s_Building = null; EngineHost.s_Suspend--; EngineHost.s_Created = outer; }
            EngineHost.Release(made);
            p.op.m_IsDone = true;
        }

        internal static void ResetState()
        {
            foreach (SceneData d in s_Loaded) d.loaded = false;
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = s_Building = null;
        }
    }
}
