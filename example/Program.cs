// The host's start: builds the scenes, runs frames and reads typed commands from standard input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Options come in pairs. A trailing option with no value is ignored, because the loop
        /// requires i + 1 to be in range.
        /// </summary>
        public static int Main(string[] args)
        {
            string server = null;
            string save = "save";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--server") server = args[++i];
                else if (args[i] == "--save") save = args[++i];
            }
            GameServer.StandInServer local = null;
            // Without --server, a local server is started and its Url is used; it is stopped again
            // on exit.
            if (server == null)
            {
                local = new GameServer.StandInServer();
                local.Start();
                server = local.Url;
            }
            Directory.CreateDirectory(save);
            // PlayerPrefs data is kept under the save folder, given as an absolute path.
            PlayerPrefs.Folder = Path.GetFullPath(save);
            Console.WriteLine("[example] server " + server + ", save " + PlayerPrefs.Folder);

            Scenes.RegisterAll(server.EndsWith("?") ? server : server + "?");
            SceneManager.LoadScene("StartScreen");
            EngineHost.Frame();

            string line;
            // The loop ends on an EngineHost quit request, on the quit command, or at the end of
            // input.
            while (!EngineHost.QuitRequested && !Commands.QuitTyped && (line = Console.ReadLine()) != null)
            {
                // Echoes non-empty commands when input is piped, so a script's output shows which
                // command produced which lines.
                if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
                string output = Commands.Run(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
            EngineHost.Shutdown();
            if (local != null) local.Stop();
            return 0;
        }
    }
}
