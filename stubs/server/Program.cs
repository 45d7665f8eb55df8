// Stands in for TalraRio's game server (login, updates, chat and player relay) and its cloud-save
// service, on 127.0.0.1. Usage: TalraRio.Server <port> [folder for cloud saves; else in memory]
// [newest version of the game: older clients are sent to Store to update]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace TalraRio.Server
{
    public sealed class StandIn
    {
        class Player { public string Key, Name, Game, Cc, Loc, Status, Party; public int Zone = -1; public DateTime Seen; }
        class Line { public int Id; public string To, From = "", Handle = "", Game = "", Cdata = "-1,-1,-1,-1,-1", Time, Text, Color = "255_255_255"; public int Type; }

        public const string Store = "https://store.example/talrario";
        public readonly string BaseUrl;
        readonly HttpListener listener = new HttpListener();
        readonly string folder, newest;
        readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        readonly List<Line> lines = new List<Line>();
        readonly Dictionary<string, string> saves = new Dictionary<string, string>();
        readonly DateTime started = DateTime.UtcNow;
        int nextLine = 1;

        public static void Main(string[] args)
        {
            var server = new StandIn(int.Parse(args[0]), args.Length > 1 ? args[1] : null, args.Length > 2 ? args[2] : null);
            server.Start();
            Console.WriteLine("TalraRio stand-in server on " + server.BaseUrl + " (set TALRARIO_SERVER=" + server.BaseUrl + ")");
            Thread.Sleep(Timeout.Infinite);
        }

        public StandIn(int port, string folder = null, string newest = null)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            this.folder = folder;
            this.newest = newest;
            listener.Prefixes.Add(BaseUrl + "/");
        }

        public void Start()
        {
            if (folder != null) Directory.CreateDirectory(folder);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (true)
            {
                var ctx = listener.GetContext();
                string body, reply;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                try
                {
                    lock (players) reply = Answer(ctx.Request.Url.AbsolutePath, Query(ctx.Request.Url.Query), body);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    ctx.Response.StatusCode = 500;
                    reply = "";
                }
                var bytes = Encoding.UTF8.GetBytes(reply);
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        // The query as sent: values percent-decoded, '+' kept (the cloud's d= is raw base64).
        static Dictionary<string, string> Query(string query)
        {
            var q = new Dictionary<string, string>();
            foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = pair.IndexOf('=');
                q[Uri.UnescapeDataString(i < 0 ? pair : pair.Substring(0, i))] = i < 0 ? "" : Uri.UnescapeDataString(pair.Substring(i + 1));
            }
            return q;
        }

        string Answer(string path, Dictionary<string, string> q, string body)
        {
            string V(string k) => q.TryGetValue(k, out var v) ? v : "";
            if (path.EndsWith("/talrario/api.php"))
                return V("do") == "save_cloud" ? SaveCloud(V("code").ToUpperInvariant(), body) : LoadCloud(body.Trim().ToUpperInvariant());
            if (path.StartsWith("/conn.php/")) return Login(V("_k"), V("_n"), V("_g"));
            if (q.ContainsKey("_backup"))   // the older import request: the save stored under _rk
            {
                var save = Stored(V("_rk").ToUpperInvariant());
                return save == null ? "BACKUP_NA" : "IMPORTED;" + save + ";IMPORT_END";
            }
            return Update(q, V);
        }

        string Login(string key, string name, string game)
        {
            if (key.Length != 32 || !key.All(Uri.IsHexDigit)) return "LOGINFAIL|This game's key is not valid, so it cannot go online.|";
            players[key] = new Player { Key = key, Name = FreeName(name, key), Game = game, Seen = DateTime.UtcNow };
            return "LOGIN||0|" + BaseUrl + "|";
        }

        // Names go into '|', ';' and '_' separated fields: letters and digits only, one per player.
        string FreeName(string name, string key)
        {
            name = new string(name.Where(char.IsLetterOrDigit).ToArray());
            if (name.Length == 0) name = "Player";
            string free = name;
            for (int n = 2; players.Values.Any(p => p.Key != key && p.Name.Equals(free, StringComparison.OrdinalIgnoreCase)); n++) free = name + n;
            return free;
        }

        string Update(Dictionary<string, string> q, Func<string, string> V)
        {
            var now = DateTime.UtcNow;
            string key = V("_k");
            if (q.ContainsKey("_logoff")) { players.Remove(key); return ""; }
            foreach (var gone in players.Values.Where(p => now - p.Seen > TimeSpan.FromSeconds(60)).ToList()) players.Remove(gone.Key);
            if (!players.TryGetValue(key, out var me)) players[key] = me = new Player { Key = key, Name = FreeName(V("_n"), key), Game = V("_g") };
            me.Seen = now;
            me.Zone = int.TryParse(V("_z"), out var z) ? z : -1;
            // A request sent again under the same code (its reply was lost or refused) is not applied twice.
            bool fresh = me.Cc != V("_cc");
            me.Cc = V("_cc");

            var records = new List<string>();
            var answers = new List<string>();
            foreach (var req in V("_r").Split('~', StringSplitOptions.RemoveEmptyEntries))
            {
                var f = req.Split('|');
                if (f.Length > 6 && f[0] == "S" && f[1] == "CHAT" && fresh) Chat(me, f[2], Unpack(f[6]), now);
                if (f[0] != "GS" || f.Length < 3) continue;
                if (f[1] == "loc" && f[2].Split(';').Length == 8) me.Loc = f[2];
                else if (f[1] == "status" && f[2].Split(';').Length == 13) me.Status = f[2];
                else if (f[1] == "party" && f[2].Split(';').Length == 46) me.Party = f[2];
                else if (f[1] == "pcv" && players.TryGetValue(f[2], out var other) && other.Loc != null && other.Status != null && other.Party != null)
                    answers.Add("GS|" + string.Join(";", "pcd", other.Key, "", "", "", other.Loc.Split(';')[5], other.Status, other.Party, "", "", other.Name));
                else if (f[1] == "list") answers.Add("GS|" + List(me, f[2]));
            }

            if (V("_n") != me.Name) records.Add("NAME|" + me.Name);
            var seen = players.Values.Where(p => p != me && p.Loc != null && me.Zone >= 0 && p.Loc.Split(';')[5] == me.Zone.ToString()).ToList();
            if (seen.Count == 0) records.Add("PC0");
            foreach (var p in seen)
            {
                var l = p.Loc.Split(';');   // x;y;face;moving;leader;zone;vehicle;status
                var s = p.Status?.Split(';');   // 4 x (class;hp%;mp%);level
                records.Add(string.Join("|", "PC", p.Key, p.Name, "", l[5], s == null ? "1" : s[12], l[0], l[1], l[2], l[7],
                    s == null ? "" : string.Join(";", s.Take(12)), "", "", "1", l[3], l[4], l[6], ""));
            }
            if (int.TryParse(V("_lc"), out var lc))
            {
                var mine = lines.Where(l => l.Id > lc && (l.To == null || l.To == me.Key)).ToList();
                if (lc < 0) mine = mine.Skip(Math.Max(0, mine.Count - 20)).ToList();
                if (mine.Count > 0)
                    records.Add("CHAT|" + mine.Count + "|" + mine[mine.Count - 1].Id + "|" + string.Join(";", mine.Select(l => string.Join("_",
                        l.Color, "0", l.Type, l.Game, l.Handle, l.From, l.Cdata, Pack(l.Time), Pack(l.Text), "", "0", "", "", ""))));
            }
            records.AddRange(answers);
            // Last: the game counts no record after an OLD one.
            if (newest != null && Version.TryParse(V("_v"), out var v) && v < Version.Parse(newest)) records.Add("OLD|" + Store + "|" + newest);
            return (int)(now - started).TotalSeconds + 1 + "|-|_SERVER_talrario|-|CC_" + V("_cc") + "|-|" + string.Join("|-|", records) + "|-|";
        }

        // A line to everyone; ".t NAME text" only to NAME (and a copy to the sender).
        void Chat(Player me, string cdata, string text, DateTime now)
        {
            if (text.Trim().Length == 0) return;
            if (cdata.Split(',').Length != 5 || !cdata.Split(',').All(c => int.TryParse(c, out _))) cdata = "-1,-1,-1,-1,-1";
            Line Add(string to, string text2, int type, string handle, string color)
            {
                var line = new Line { Id = nextLine++, To = to, Text = text2, Type = type, Handle = handle, Time = now.ToString("HH:mm"), Color = color };
                if (handle.Length > 0) { line.From = me.Key; line.Game = me.Game; line.Cdata = cdata; }
                lines.Add(line);
                if (lines.Count > 500) lines.RemoveAt(0);
                return line;
            }
            if (!text.StartsWith(".t ") && !text.StartsWith(".g "))
            {
                Add(null, me.Name + ": " + text, 0, me.Name, "255_255_255");
                return;
            }
            var words = text.Substring(3).Split(' ', 2);
            var target = players.Values.FirstOrDefault(p => p.Name.Equals(words[0], StringComparison.OrdinalIgnoreCase));
            if (text.StartsWith(".g ")) Add(me.Key, "You are not in a guild.", 0, "", "255_200_100");
            else if (target == null) Add(me.Key, words[0] + " is not online.", 0, "", "255_200_100");
            else if (words.Length > 1 && words[1].Trim().Length > 0)
            {
                Add(target.Key, me.Name + " whispers: " + words[1], 1, me.Name, "255_128_255");
                Add(me.Key, "To " + target.Name + ": " + words[1], 0, "", "255_128_255");
            }
        }

        // The players online, other than the one asking, as a list of name (opens the player's
        // window) and level; request "id;page;v2", pages 0-based.
        string List(Player me, string request)
        {
            var a = request.Split(';');
            var others = players.Values.Where(p => p != me).OrderBy(p => p.Name).ToList();
            int pages = Math.Max(1, (others.Count + 7) / 8);
            int page = a.Length > 1 && int.TryParse(a[1], out var n) ? Math.Clamp(n, 0, pages - 1) : 0;
            var rows = others.Skip(page * 8).Take(8).ToList();
            var s = new List<string> { "list", a[0], "Players Online", (page + 1).ToString(), pages.ToString(), "Players", "2", rows.Count.ToString(),
                others.Count + " other players online", "40", "400", "200" };
            foreach (var p in rows)
            {
                s.AddRange(new[] { p.Name, "1", "0", "12", "50", "0", "0", "32", "0", p.Key });
                s.AddRange(new[] { "Level " + (p.Status == null ? "?" : p.Status.Split(';')[12]), "1", "0", "12", "50", "0", "0", "0", "0", "" });
            }
            return string.Join(";", s);
        }

        string SaveCloud(string code, string body)
        {
            if (!ValidCode(code) || body.Trim().Length == 0) return "Nothing was saved: the request held no backup code or no save.";
            if (folder != null) File.WriteAllText(Path.Combine(folder, code + ".save"), body);
            else saves[code] = body;
            return "Your game was saved to the cloud.\n\nYour backup code is: " + code + "\n\nEnter it from Load Game > Cloud Save to import this save on another device.";
        }

        string LoadCloud(string code) => Stored(code) ?? "No cloud save was found for the code " + (ValidCode(code) ? code : "given") + ".";

        string Stored(string code)
        {
            if (!ValidCode(code)) return null;
            if (folder == null) return saves.TryGetValue(code, out var s) ? s : null;
            var file = Path.Combine(folder, code + ".save");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        static bool ValidCode(string code) => code.Length > 0 && code.Length <= 32 && code.All(char.IsLetterOrDigit);

        // The client's pack_text / unpack_text: these characters travel as ":" and a two-letter code.
        const string Plain = ":,&[]()?><\"'%=+`/\\{}|_; #@.";
        static readonly string[] Codes = "co cm am lb rb lp rp qm gt lt q1 q2 pc eq pl hy fs bs ls rs pi us sc sp po as pe".Split(' ');

        static string Pack(string t)
        {
            for (int i = 0; i < Codes.Length; i++) t = t.Replace(Plain[i].ToString(), ":" + Codes[i]);
            return t;
        }

        static string Unpack(string t)
        {
            for (int i = Codes.Length - 1; i >= 0; i--) t = t.Replace(":" + Codes[i], Plain[i].ToString());
            return t;
        }
    }
}
