// Part of the stand-in for the Unity engine (UnityEngine): Time, Debug, Application and Screen.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;
        internal static double s_Time;
        static float s_TimeScale = 1f;

        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
        /// <summary>
        /// Fixed at 1/60 s times timeScale; Unity measures the real frame time.
        /// </summary>
        public static float deltaTime { get { return Step * s_TimeScale; } }
        public static float time { get { return (float)s_Time; } }
        public static int frameCount { get; internal set; }

        internal static void Advance()
        {
            frameCount++;
            s_Time += Step * (double)s_TimeScale;
        }

        internal static void ResetState()
        {
            s_Time = 0;
            s_TimeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Log(Str(message)); }
        static string Str(object o) { return o == null ? "Null" : o.ToString(); }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get { return PlayerPrefs.FolderPath; } }
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1280 by 720; Unity reports the real screen size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }
}
