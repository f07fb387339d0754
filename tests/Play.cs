// Test helper: a fresh game as the example starts it (its scene builders and command runner), with the
// stand-in server in-process and PlayerPrefs in a new folder.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Example;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        public static StandInServer Server;
        public static readonly StringBuilder Log = new StringBuilder();

        /// Resets the engine and starts a new player (or the player of `saveDir`) on a new server;
        /// Steam is on when `persona` is given.
        public static void Fresh(string persona = null, string saveDir = null, bool newServer = true)
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("STEAM_STANDIN_PERSONA", persona);
            if (newServer || Server == null)
            {
                if (Server != null) Server.Stop();
                Server = new StandInServer();
                Server.Start();
                Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", Directory.CreateTempSubdirectory("steam").FullName);
            }
            PlayerPrefs.Folder = saveDir ?? Directory.CreateTempSubdirectory("prefs").FullName;
            Log.Clear();
            EngineHost.Log = line => Log.AppendLine(line);
            Commands.QuitTyped = false;
            EngineHost.QuitRequested = false;
            Scenes.RegisterAll(Server.Url + "?");
        }

        /// Runs the start screen to its end (Tutorial for a new player, UIScene for a returning one).
        public static void Start()
        {
            SceneManager.LoadScene("StartScreen");
            EngineHost.RunSeconds(10f);
        }

        /// Loads the scene (after the start screen, when it has not run) and runs `seconds` of frames.
        public static void Scene(string name, float seconds = 1.5f)
        {
            if (bw_GameManager.instance == null) Start();
            Run("scene " + name, "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// Runs typed commands; fails on a command error; returns what they printed.
        public static string Run(params string[] lines)
        {
            var sb = new StringBuilder();
            foreach (string line in lines)
            {
                string output = Commands.Run(line);
                Assert.False(output.StartsWith("error:") || output.StartsWith("unknown"), line + " -> " + output);
                sb.AppendLine(output);
            }
            return sb.ToString();
        }

        public static T Get<T>(int n = 0) where T : Component
        {
            return EngineHost.ActiveComponents<T>()[n];
        }

        public static string Text(string objectName)
        {
            return Commands.FindObject(objectName).GetComponent<UnityEngine.UI.Text>().text;
        }

        public static bool Active(string objectName)
        {
            return EngineHost.ActiveComponents<Transform>().Any(t => t.gameObject.name == objectName);
        }

        public static bool Logged(string part)
        {
            return Log.ToString().Contains(part);
        }

        public static bool NoExceptions()
        {
            return !Log.ToString().Split('\n').Any(l => l.StartsWith("[exception]"));
        }

        public static bw_GameManager Data { get { return bw_GameManager.instance; } }
    }
}
