// Stand-in for the Steam client API (Steamworks): on only when STEAM_STANDIN_PERSONA names the signed-in persona;
// each persona's stats and the leaderboards' scores kept in steam-standin.json in the folder STEAM_STANDIN_DIR
// names (by default the working folder), shared by every run on the machine; achievements kept for the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static string s_Persona;

        internal static bool Running { get { return s_Persona != null; } }

        // True only when a signed-in persona is given, as if the Steam client were running.
        public static bool Init()
        {
            string persona = Environment.GetEnvironmentVariable("STEAM_STANDIN_PERSONA");
            s_Persona = string.IsNullOrEmpty(persona) ? null : persona;
            if (Running) SteamUserStats.Load();
            return Running;
        }

        public static void Shutdown()
        {
            s_Persona = null;
        }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id) { m_SteamID = id; }

        public override string ToString() { return m_SteamID.ToString(); }
    }

    public static class SteamUser
    {
        // 64-bit individual account id whose account number is an FNV-1a hash of the persona name.
        public static CSteamID GetSteamID()
        {
            if (!SteamAPI.Running) return new CSteamID(0);
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(SteamAPI.s_Persona)) { h ^= b; h *= 16777619; }
            return new CSteamID(76561197960265728UL + h);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return SteamAPI.Running ? SteamAPI.s_Persona : "";
        }

        public static void ActivateGameOverlayToWebPage(string url)
        {
            if (SteamAPI.Running) UnityEngine.EngineHost.Log("[steam overlay] " + url);
        }
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;
    }

    public static class SteamUserStats
    {
        // What the file keeps: persona → stat → value, and board name → Steam id → score.
        class Kept
        {
            public Dictionary<string, Dictionary<string, int>> Stats { get; set; } = new Dictionary<string, Dictionary<string, int>>();
            public Dictionary<string, Dictionary<string, int>> Boards { get; set; } = new Dictionary<string, Dictionary<string, int>>();
        }

        static Dictionary<string, int> s_Stats = new Dictionary<string, int>();
        static Dictionary<string, Dictionary<string, int>> s_Boards = new Dictionary<string, Dictionary<string, int>>();
        static readonly HashSet<string> s_Achievements = new HashSet<string>();
        static readonly List<string> s_BoardNames = new List<string>();

        static string FilePath()
        {
            string dir = Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR");
            return Path.Combine(string.IsNullOrEmpty(dir) ? Environment.CurrentDirectory : dir, "steam-standin.json");
        }

        static Kept Read()
        {
            string path = FilePath();
            return File.Exists(path) ? JsonSerializer.Deserialize<Kept>(File.ReadAllText(path)) : new Kept();
        }

        // Reads the file again, lets change add to it, writes it, and keeps its boards.
        static void Update(Action<Kept> change)
        {
            Kept kept = Read();
            change(kept);
            File.WriteAllText(FilePath(), JsonSerializer.Serialize(kept));
            s_Boards = kept.Boards;
        }

        // The signed-in persona's stats and every board's scores, as the file holds them when Steam starts.
        internal static void Load()
        {
            Kept kept = Read();
            Dictionary<string, int> stats;
            s_Stats = kept.Stats.TryGetValue(SteamAPI.s_Persona, out stats) ? stats : new Dictionary<string, int>();
            s_Boards = kept.Boards;
        }

        public static bool GetStat(string name, out int value)
        {
            value = 0;
            if (!SteamAPI.Running) return false;
            s_Stats.TryGetValue(name, out value);
            return true;
        }

        public static bool SetStat(string name, int value)
        {
            if (!SteamAPI.Running) return false;
            s_Stats[name] = value;
            return true;
        }

        public static bool SetAchievement(string name)
        {
            if (!SteamAPI.Running) return false;
            if (s_Achievements.Add(name)) UnityEngine.EngineHost.Log("[steam achievement] " + name);
            return true;
        }

        // Keeps the signed-in persona's stats in the file.
        public static bool StoreStats()
        {
            if (!SteamAPI.Running) return false;
            Update(kept => kept.Stats[SteamAPI.s_Persona] = new Dictionary<string, int>(s_Stats));
            return true;
        }

        // Handle of the named board (created on first use); m_SteamLeaderboard 0 when Steam is off.
        public static SteamLeaderboard_t FindOrCreateLeaderboard(string name)
        {
            SteamLeaderboard_t board = new SteamLeaderboard_t();
            if (!SteamAPI.Running) return board;
            if (!s_BoardNames.Contains(name)) s_BoardNames.Add(name);
            board.m_SteamLeaderboard = (ulong)s_BoardNames.IndexOf(name) + 1;
            return board;
        }

        static string BoardName(SteamLeaderboard_t board)
        {
            if (!SteamAPI.Running || board.m_SteamLeaderboard == 0 || board.m_SteamLeaderboard > (ulong)s_BoardNames.Count) return null;
            return s_BoardNames[(int)board.m_SteamLeaderboard - 1];
        }

        // The signed-in user's score on the board becomes score (replacing the previous one), kept in the file.
        public static bool UploadLeaderboardScore(SteamLeaderboard_t board, int score)
        {
            string name = BoardName(board);
            if (name == null) return false;
            Update(kept =>
            {
                if (!kept.Boards.ContainsKey(name)) kept.Boards[name] = new Dictionary<string, int>();
                kept.Boards[name][SteamUser.GetSteamID().ToString()] = score;
            });
            return true;
        }

        // The signed-in user's global rank (1 = best, highest score first) and score; false when it has none.
        public static bool GetUserGlobalRank(SteamLeaderboard_t board, out int rank, out int score)
        {
            rank = 0;
            score = 0;
            string name = BoardName(board);
            Dictionary<string, int> scores;
            if (name == null || !s_Boards.TryGetValue(name, out scores) || !scores.TryGetValue(SteamUser.GetSteamID().ToString(), out score)) return false;
            rank = 1;
            foreach (int s in scores.Values) if (s > score) rank++;
            return true;
        }
    }
}
