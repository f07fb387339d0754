// Stand-in for the Steam client API (Steamworks): on only when STEAM_STANDIN_PERSONA names the signed-in persona; stats, achievements and leaderboards kept in memory for the process.
using System;
using System.Collections.Generic;
using System.Text;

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
        static readonly Dictionary<string, int> s_Stats = new Dictionary<string, int>();
        static readonly HashSet<string> s_Achievements = new HashSet<string>();
        static readonly List<string> s_BoardNames = new List<string>();
        static readonly List<Dictionary<ulong, int>> s_Boards = new List<Dictionary<ulong, int>>();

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

        public static bool StoreStats()
        {
            return SteamAPI.Running;
        }

        // Handle of the named board (created on first use); m_SteamLeaderboard 0 when Steam is off.
        public static SteamLeaderboard_t FindOrCreateLeaderboard(string name)
        {
            SteamLeaderboard_t board = new SteamLeaderboard_t();
            if (!SteamAPI.Running) return board;
            int i = s_BoardNames.IndexOf(name);
            if (i < 0) { s_BoardNames.Add(name); s_Boards.Add(new Dictionary<ulong, int>()); i = s_BoardNames.Count - 1; }
            board.m_SteamLeaderboard = (ulong)i + 1;
            return board;
        }

        static Dictionary<ulong, int> Board(SteamLeaderboard_t board)
        {
            if (!SteamAPI.Running || board.m_SteamLeaderboard == 0 || board.m_SteamLeaderboard > (ulong)s_Boards.Count) return null;
            return s_Boards[(int)board.m_SteamLeaderboard - 1];
        }

        // The signed-in user's score on the board becomes score (replacing the previous one).
        public static bool UploadLeaderboardScore(SteamLeaderboard_t board, int score)
        {
            Dictionary<ulong, int> scores = Board(board);
            if (scores == null) return false;
            scores[SteamUser.GetSteamID().m_SteamID] = score;
            return true;
        }

        // The signed-in user's global rank (1 = best, highest score first) and score; false when it has none.
        public static bool GetUserGlobalRank(SteamLeaderboard_t board, out int rank, out int score)
        {
            rank = 0;
            score = 0;
            Dictionary<ulong, int> scores = Board(board);
            if (scores == null || !scores.TryGetValue(SteamUser.GetSteamID().m_SteamID, out score)) return false;
            rank = 1;
            foreach (int s in scores.Values) if (s > score) rank++;
            return true;
        }
    }
}
