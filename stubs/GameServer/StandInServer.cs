// Stands in for the game's web server: players, published dungeons and battle logs kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace GameServer
{
    public class Player
    {
        public int Id;
        public string Name;
        public int Gold;
        public string SteamId = "";
        public string DungeonData = "";
        public int Level = 1;
        public int KeySlotLvl = 1;
        public int KeyDigitLvl = 1;
        public Player Copy() { return (Player)MemberwiseClone(); }
    }

    public class BattleLog
    {
        public int BlId;
        public int AttackerId;
        public int DefenderId;
        public int KeyPickSpent;
        public int Star;
        public int MoneyStolen;
        public int Die;
        public string Tanggal;
        public string Jam;
        public int MoneyReduced;
        public int Revenged;
        public BattleLog Copy() { return (BattleLog)MemberwiseClone(); }
    }

    public class StandInServer
    {
        class Failure : Exception
        {
            public int Status;
            public Failure(int status, string message) : base(message) { Status = status; }
        }

        readonly object m_Lock = new object();
        readonly List<Player> m_Players = new List<Player>();
        readonly List<BattleLog> m_Logs = new List<BattleLog>();
        readonly Random m_Random = new Random();
        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        HttpListener m_Listener;
        Thread m_Thread;

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
        public Action<string> Log;

        public List<Player> Players { get { lock (m_Lock) return m_Players.Select(p => p.Copy()).ToList(); } }
        public List<BattleLog> BattleLogs { get { lock (m_Lock) return m_Logs.Select(l => l.Copy()).ToList(); } }

        public StandInServer(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
        }

        public void Start()
        {
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add(Url);
            m_Listener.Start();
            m_Thread = new Thread(Serve) { IsBackground = true, Name = "StandInServer" };
            m_Thread.Start();
        }

        public void Stop()
        {
            if (m_Listener == null) return;
            m_Listener.Close();
            m_Thread.Join(2000);
            m_Listener = null;
        }

        void Serve()
        {
            HttpListener listener = m_Listener;
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e) { if (Log != null) Log("[server] " + e.Message); }
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            NameValueCollection fields = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HasEntityBody)
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                fields.Add(HttpUtility.ParseQueryString(body));
            }
            string action = fields["action"];
            int status = 200;
            string reply, type = "text/plain";
            try
            {
                lock (m_Lock) reply = Answer(action, fields, ref type);
            }
            catch (Failure f) { status = f.Status; reply = f.Message; type = "text/plain"; }
            if (Log != null) Log("[server] " + request.HttpMethod + " action=" + action + " -> " + status);
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = type + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static string Field(NameValueCollection fields, string name)
        {
            string[] values = fields.GetValues(name);
            if (values == null || values.Length == 0) throw new Failure(400, "missing field " + name);
            return values[values.Length - 1];
        }

        static int IntField(NameValueCollection fields, string name)
        {
            int value;
            if (!int.TryParse(Field(fields, name), out value)) throw new Failure(400, "bad number in " + name);
            return value;
        }

        Player FindPlayer(NameValueCollection fields, string name)
        {
            int id;
            int.TryParse(Field(fields, name), out id);
            Player player = m_Players.Find(p => p.Id == id);
            if (player == null) throw new Failure(404, "unknown player " + fields[name]);
            return player;
        }

        BattleLog FindLog(NameValueCollection fields)
        {
            int id;
            int.TryParse(Field(fields, "blId"), out id);
            BattleLog log = m_Logs.Find(l => l.BlId == id);
            if (log == null) throw new Failure(404, "unknown battle log " + fields["blId"]);
            return log;
        }

        static string DungeonJson(Player p)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["id"] = p.Id.ToString();
            d["name"] = p.Name;
            d["dungeonData"] = p.DungeonData;
            d["keySlotLvl"] = p.KeySlotLvl;
            d["keyDigitLvl"] = p.KeyDigitLvl;
            d["gold"] = p.Gold;
            d["level"] = p.Level;
            return JsonSerializer.Serialize(d, s_Json);
        }

        string Answer(string action, NameValueCollection fields, ref string type)
        {
            Player player;
            BattleLog log;
            switch (action)
            {
                case "registerMe":
                    // A new player starts with the game's starting gold; the game sends gold only when it changes.
                    player = new Player { Id = m_Players.Count == 0 ? 1 : m_Players.Max(p => p.Id) + 1, Gold = 1000 };
                    string name = fields["name"];
                    player.Name = string.IsNullOrEmpty(name) ? "USER" + player.Id : name;
                    m_Players.Add(player);
                    return player.Id.ToString();
                case "updateSteamUserID":
                    player = FindPlayer(fields, "id");
                    player.SteamId = Field(fields, "SteamID");
                    return "ok";
                case "updateName":
                case "updateUserName":
                    player = FindPlayer(fields, "id");
                    player.Name = Field(fields, "name");
                    return "ok";
                case "updateUserGold":
                    player = FindPlayer(fields, "id");
                    player.Gold = IntField(fields, "gold");
                    return "ok";
                case "addPublishedDungeon":
                    player = FindPlayer(fields, "id");
                    player.DungeonData = Field(fields, "dungeondata");
                    return "ok";
                case "overwritePublishedDungeon":
                    player = FindPlayer(fields, "id");
                    player.DungeonData = Field(fields, "dungeonData");
                    return "ok";
                case "selectRandomPublishedDungeon":
                    player = FindPlayer(fields, "id");
                    List<Player> targets = m_Players.FindAll(p => p != player && p.DungeonData != "");
                    if (targets.Count == 0) throw new Failure(404, "no published dungeon");
                    type = "application/json";
                    return DungeonJson(targets[m_Random.Next(targets.Count)]);
                case "getDungeonDataByUserID":
                    player = FindPlayer(fields, "id");
                    if (player.DungeonData == "") throw new Failure(404, "no published dungeon");
                    type = "application/json";
                    return DungeonJson(player);
                case "addBattleLog":
                    log = new BattleLog();
                    log.AttackerId = FindPlayer(fields, "attackerId").Id;
                    log.DefenderId = FindPlayer(fields, "defenderId").Id;
                    log.KeyPickSpent = IntField(fields, "keyPickSpent");
                    log.Star = IntField(fields, "star");
                    log.MoneyStolen = IntField(fields, "moneyStolen");
                    log.Die = IntField(fields, "die");
                    DateTime now = DateTime.Now;
                    log.Tanggal = now.ToString("yyyy-MM-dd");
                    log.Jam = now.ToString("HH:mm:ss");
                    log.BlId = m_Logs.Count == 0 ? 1 : m_Logs.Max(l => l.BlId) + 1;
                    m_Logs.Add(log);
                    return log.BlId.ToString();
                case "getBattleLog":
                    player = FindPlayer(fields, "id");
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    for (int i = m_Logs.Count - 1; i >= 0; i--)
                    {
                        log = m_Logs[i];
                        if (log.DefenderId != player.Id) continue;
                        Player attacker = m_Players.Find(p => p.Id == log.AttackerId);
                        Dictionary<string, object> d = new Dictionary<string, object>();
                        d["blId"] = log.BlId.ToString();
                        d["attackerId"] = log.AttackerId.ToString();
                        d["attackerName"] = attacker.Name;
                        d["attackerLevel"] = attacker.Level;
                        d["star"] = log.Star;
                        d["moneyStolen"] = log.MoneyStolen;
                        d["die"] = log.Die;
                        d["keypickSpent"] = log.KeyPickSpent;
                        d["tanggal"] = log.Tanggal;
                        d["jam"] = log.Jam;
                        d["moneyReduced"] = log.MoneyReduced;
                        rows.Add(d);
                    }
                    if (rows.Count == 0) return "null";
                    type = "application/json";
                    return JsonSerializer.Serialize(rows, s_Json);
                case "updateMoneyReducedStatus":
                    FindLog(fields).MoneyReduced = 1;
                    return "ok";
                case "updateRevengedStatus":
                    FindLog(fields).Revenged = 1;
                    return "ok";
                default:
                    throw new Failure(400, "unknown action " + action);
            }
        }
    }
}
