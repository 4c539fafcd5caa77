// Stand-in for the game's web backend (WebManager's host): init, unbind, sync, receipt (billing: refused) and
// get_around, JSON over HTTP POST, on 127.0.0.1. A small HTTP/1.1 server over TcpListener, one request a connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Servers
{
    /// <summary>
    /// Accepts loopback TCP connections and serves each one on its own task: it reads header lines
    /// up to a blank line, then Content-Length bytes of body, and closes the connection after one
    /// answer. Paths under /avatar/ get the fixed PNG. Any other request body is parsed as JSON and
    /// answered under StandIn.Gate by its cmd. init creates or updates the player of the uid. Every
    /// other request needs a known uid, or it gets "invalid uuid". Any /sync/ path stores data
    /// whatever its cmd. get_around ranks all players by score, highest first.
    /// </summary>
    public class WebBackend
    {
        // A 1x1 PNG: the avatar of a guest.
        static readonly byte[] AvatarPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        readonly StandIn s;
        readonly TcpListener listener;
        public int Port { get; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        public WebBackend(StandIn standIn, int port)
        {
            s = standIn;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        public void Stop() { listener.Stop(); }

        async Task Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = await listener.AcceptTcpClientAsync(); } catch { return; }
                _ = Task.Run(() => Serve(c));
            }
        }

        void Serve(TcpClient c)
        {
            using (c)
            using (var stream = c.GetStream())
            {
                // Head: lines up to an empty one; then Content-Length bytes of body.
                var head = new List<string>();
                var line = new StringBuilder();
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    if (b == '\n') { if (line.Length == 0) break; head.Add(line.ToString()); line.Clear(); }
                    else if (b != '\r') line.Append((char)b);
                }
                if (head.Count == 0) return;
                int length = head.Where(h => h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    .Select(h => int.Parse(h.Substring(15).Trim())).FirstOrDefault();
                var body = new byte[length];
                for (int read = 0, n; read < length && (n = stream.Read(body, read, length - read)) > 0; read += n) { }
                string path = head[0].Split(' ')[1];
                string request = Encoding.UTF8.GetString(body);
                s.Write("web <- " + head[0] + " " + request);
                byte[] answer;
                string type = "application/json";
                if (path.StartsWith("/avatar/"))
                {
                    answer = AvatarPng;
                    type = "image/png";
                    s.Write("web -> png");
                }
                else
                {
                    string json;
                    lock (s.Gate) json = JsonSerializer.Serialize(Answer(path, request));
                    s.Write("web -> " + json);
                    answer = Encoding.UTF8.GetBytes(json);
                }
                var header = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: " + type + "\r\nContent-Length: "
                    + answer.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(header, 0, header.Length);
                stream.Write(answer, 0, answer.Length);
            }
        }

        Dictionary<string, object> Answer(string path, string request)
        {
            var r = JsonDocument.Parse(request).RootElement;
            string Str(string key) { return r.TryGetProperty(key, out var v) ? v.ToString() : ""; }
            string cmd = Str("cmd"), uid = Str("uid");
            var a = new Dictionary<string, object> { { "cmd", cmd } };
            if (r.TryGetProperty("id", out var id)) a["id"] = id.GetInt64();
            s.Players.TryGetValue(uid, out var p);
            if (cmd == "init")
            {
                p = s.GetPlayer(uid);
                if (Str("username").Length > 0) p.Name = Str("username");
                if (Str("ava_url").Length > 0) p.Avatar = Str("ava_url");
                if (p.Avatar.Length == 0) p.Avatar = Url + "/avatar/guest.png";
                p.Coins = r.GetProperty("coins").GetInt32();
                p.Lives = r.GetProperty("lives").GetInt32();
                a["status"] = "OK";
                a["username"] = p.Name;
                a["balance"] = p.Coins;
            }
            else if (p == null)
            {
                a["status"] = "ERROR";
                a["error"] = "invalid uuid";
            }
            else if (path.StartsWith("/sync/"))
            {
                p.Data = Str("data");
                a["status"] = "OK";
            }
            else if (cmd == "unbind")
            {
                // The device's account goes back to the guest it was made as.
                p.Name = p.Guest;
                p.Avatar = Url + "/avatar/guest.png";
                a["status"] = "OK";
                a["username"] = p.Name;
                a["avatar"] = p.Avatar;
            }
            else if (cmd == "receipt")
            {
                a["status"] = "ERROR";
                a["msg"] = "billing refused";
            }
            else if (cmd == "get_around")
            {
                var ranked = s.Players.Values.OrderByDescending(x => x.Score).ToList();
                int count = r.GetProperty("count").GetInt32(), at = ranked.IndexOf(p);
                Func<Player, object> row = x => new Dictionary<string, object> {
                    { "username", x.Name }, { "avatar", x.Avatar }, { "score", x.Score },
                    { "rank", ranked.IndexOf(x) + 1 }, { "games", x.Games } };
                a["status"] = "OK";
                a["player"] = row(p);
                a["top"] = ranked.Take(3).Select(row).ToList();
                a["scores"] = ranked.Skip(Math.Max(0, at - count / 2)).Take(count).Select(row).ToList();
            }
            else
            {
                a["status"] = "ERROR";
                a["error"] = "unknown command";
            }
            return a;
        }
    }
}
