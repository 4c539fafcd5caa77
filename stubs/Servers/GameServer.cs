// Stand-in for the Photon game server that CustomServer.Client, PhotonController, OnlineController and
// GameController.OnlineInterpreter talk to, on 127.0.0.1. Wire format shared with the PhotonPeer stand-in
// (stubs/Plugins/Photon.cs): one JSON object a line; a request {"op":N,"p":P}, an answer {"op":N,"rc":0,"dm":"",
// "p":P}, an event {"ev":N,"p":P}; P maps each byte key to [tag, value], tag s string, h short, i int, y byte,
// a string[], t table. The game's messages are operation/event 200 with 201 = code (short), 202 = args (string[]).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

namespace Servers
{
    public class GameServer
    {
        class Session
        {
            public StreamWriter Out;
            public string Uid = "?";
            public Room Room;
            public int Index;
        }

        class Seat
        {
            public string Uid;
            public Session Session;
            public bool Ready;
            public int Left, Sent, LastRequest = -1;
            public List<string> History = new List<string>();
        }

        class Room
        {
            public string Id;
            public Seat[] Seats = { new Seat(), new Seat() };
            public bool Started, Over;
        }

        readonly StandIn s;
        readonly TcpListener listener;
        readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        readonly Random random = new Random();
        Room waiting;
        int made;
        public int Port { get; }
        public string Address { get { return "127.0.0.1:" + Port; } }

        public GameServer(StandIn standIn, int port)
        {
            s = standIn;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop() { listener.Stop(); }

        void Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); } catch { return; }
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient c)
        {
            var ses = new Session { Out = new StreamWriter(c.GetStream()) { AutoFlush = true } };
            try
            {
                var reader = new StreamReader(c.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                    lock (s.Gate) Handle(ses, JsonDocument.Parse(line).RootElement);
            }
            catch (Exception e) when (!(e is IOException)) { s.Write("game " + ses.Uid + " error: " + e); }
            catch (IOException) { }
            lock (s.Gate)
            {
                s.Write("game " + ses.Uid + " disconnected");
                Leave(ses, false);
            }
            c.Close();
        }

        void Handle(Session ses, JsonElement r)
        {
            byte op = r.GetProperty("op").GetByte();
            var p = r.GetProperty("p");
            string Arg(byte key) { return p.GetProperty(key.ToString())[1].ToString(); }
            if (op == 200)
            {
                string[] args = p.GetProperty("202")[1].EnumerateArray().Select(x => x.GetString()).ToArray();
                string code = Arg(201);
                s.Write("game " + ses.Uid + " <- " + string.Join("|", new[] { code }.Concat(args)));
                Custom(ses, code, args);
                return;
            }
            s.Write("game " + ses.Uid + " <- op " + op + " " + p.GetRawText());
            if (op == 230)
                ses.Uid = Arg(225);
            if (op == 226 || op == 227)
                Attach(ses, op, Arg(255));
            else
                Answer(ses, op, 0, null);
        }

        void Custom(Session ses, string code, string[] args)
        {
            var room = ses.Room;
            switch (code)
            {
                case "1":
                    Search(ses);
                    break;
                case "3":
                    Answer(ses, 200, 0, "3|1");
                    Leave(ses, true);
                    break;
                case "4":
                    if (room == null) break;
                    foreach (var m in room.Seats[ses.Index].History.Where(m => Last(m) > int.Parse(args[0])))
                        Send(ses, "ev", 200, 0, m);
                    Answer(ses, 200, 0, "4|1");
                    break;
                case "9":
                    if (room == null || room.Started) break;
                    room.Seats[ses.Index].Ready = true;
                    string ready = string.Concat(room.Seats.Select(x => x.Ready ? "1" : "0"));
                    foreach (var seat in room.Seats.Where(x => x.Session != null))
                        Send(seat.Session, "ev", 200, 0, "60|1|" + ses.Index + "|" + ready);
                    if (room.Seats.All(x => x.Ready))
                        Begin(room);
                    break;
                case "11": // a play: "11|a,b|request", relayed as 31
                    Relay(ses, code, args, "31|1|" + args[0], -2);
                    break;
                case "12": // a totem: "12|totem|effect|request" (an empty effect is dropped by the client's split), relayed as 32
                    Relay(ses, code, args, "32|1|" + args[0] + "|" + (args.Length > 2 ? args[1] : ""),
                        args[0] == "0" ? 2 : args[0] == "2" ? -2 : 0);
                    break;
            }
        }

        /// <summary>Pairs searching players: the first makes a room (type 1, creates it), the next joins it (type 2).</summary>
        void Search(Session ses)
        {
            var room = waiting;
            if (room == null)
            {
                room = waiting = new Room { Id = "room" + ++made };
                rooms[room.Id] = room;
            }
            string type = room.Seats.Any(x => x.Uid != null && x.Uid != ses.Uid) ? "2" : "1";
            if (!room.Seats.Any(x => x.Uid == ses.Uid))
                room.Seats.First(x => x.Uid == null).Uid = ses.Uid;
            if (room.Seats.All(x => x.Uid != null))
                waiting = null;
            Answer(ses, 200, 0, "1|1|" + room.Id + "|" + Address + "|Game|" + type);
        }

        /// <summary>Create (227) or join (226) on the room's own connection: 52 to the player, 57 to all once the room is full.</summary>
        void Attach(Session ses, byte op, string roomId)
        {
            int i = -1;
            if (!rooms.TryGetValue(roomId, out var room) || (i = Array.FindIndex(room.Seats, x => x.Uid == ses.Uid)) < 0)
            {
                Answer(ses, op, 32758, null); // game does not exist
                return;
            }
            room.Seats[i].Session = ses;
            ses.Room = room;
            ses.Index = i;
            Answer(ses, op, 0, null);
            if (room.Started)
            {
                Tell(room, 1 - i, "58|1|" + i);
                return;
            }
            int filled = room.Seats.Count(x => x.Session != null);
            string names = string.Join(",", room.Seats.Select(x => x.Session != null ? Name(x.Uid) : ""));
            string avatars = string.Join(",", room.Seats.Select(x => x.Session != null ? Avatar(x.Uid) : ""));
            Send(ses, "ev", 200, 0, "52|1|" + filled + "|2|" + i + "|" + names + "|" + avatars);
            if (filled == room.Seats.Length)
                for (int k = 0; k < room.Seats.Length; k++)
                    Tell(room, k, "57|1|" + k + "|" + names + "|" + avatars + "|10");
        }

        /// <summary>Both ready: one layout, one tile list and one seed for both boards (30).</summary>
        void Begin(Room room)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            int count = Directory.GetFiles(Path.Combine(dir, "Levels"), "Level *.txt").Length;
            int level = random.Next(count);
            var points = File.ReadAllLines(Path.Combine(dir, "Levels", "Level " + level + ".txt"))
                .Where(l => l.Length > 0 && !l.StartsWith("#") && !l.StartsWith("D")).Select(l => l.Split(' ')).ToList();
            // The game reads each coordinate and each tile count as one char's value.
            string coords = string.Concat(points.SelectMany(xyz => xyz.Select(v => (char)int.Parse(v))));
            string tiles = string.Concat(File.ReadAllLines(Path.Combine(dir, "Tiles", "LevelTiles.txt"))[level]
                .Split(';')[0].Split(',').Select(v => (char)int.Parse(v)));
            int seed = random.Next();
            room.Started = true;
            s.Write("game " + room.Id + " starts: level " + level + ", " + points.Count + " tiles, seed " + seed);
            for (int k = 0; k < room.Seats.Length; k++)
            {
                room.Seats[k].Left = points.Count;
                Indexed(room, k, "30|1|" + coords + "|" + tiles + "|" + seed + "|" + k + "|0");
            }
        }

        /// <summary>Acks a command (its request index last), relays it to the rival once with sender and receiver
        /// in fields 3 and 4, and counts the tiles the sender has left: none left wins.</summary>
        void Relay(Session ses, string code, string[] args, string text, int change)
        {
            var room = ses.Room;
            if (room == null || !room.Started) return;
            var seat = room.Seats[ses.Index];
            int request = int.Parse(args[args.Length - 1]);
            Answer(ses, 200, 0, code + "|1|" + request);
            if (request <= seat.LastRequest || room.Over) return;
            seat.LastRequest = request;
            Indexed(room, 1 - ses.Index, text + "|" + ses.Index + "|" + (1 - ses.Index));
            if ((seat.Left += change) <= 0)
                Over(room, ses.Index);
        }

        /// <summary>50: room, winner index, winner's and loser's score; the winner takes the loser's bet on the board.</summary>
        void Over(Room room, int winner)
        {
            room.Over = true;
            foreach (var seat in room.Seats)
                if (seat.Uid != null && s.Players.TryGetValue(seat.Uid, out var p))
                {
                    p.Games++;
                    if (seat == room.Seats[winner]) p.Score += 25;
                }
            for (int k = 0; k < room.Seats.Length; k++)
                Indexed(room, k, "50|1|" + room.Id + "|" + winner + "|45|25");
        }

        /// <summary>A logout (3) or a lost connection. Before the start the seat is freed (53 to the other, who waits
        /// for a new rival); in a game a logout loses it and a lost connection is told to the rival (58).</summary>
        void Leave(Session ses, bool logout)
        {
            var room = ses.Room ?? (logout ? rooms.Values.FirstOrDefault(r => !r.Started && r.Seats.Any(x => x.Uid == ses.Uid)) : null);
            if (room == null) return;
            int i = Array.FindIndex(room.Seats, x => x.Uid == ses.Uid);
            if (ses.Room != null && room.Seats[i].Session != ses) return;
            room.Seats[i].Session = null;
            ses.Room = null;
            if (room.Started)
            {
                if (room.Over) return;
                if (logout) Over(room, 1 - i);
                else Tell(room, 1 - i, "58|0|" + i);
                return;
            }
            room.Seats[i] = new Seat();
            int filled = room.Seats.Count(x => x.Session != null);
            for (int k = 0; k < room.Seats.Length; k++)
            {
                room.Seats[k].Ready = false;
                Tell(room, k, "53|1|" + k + "|" + i + "|" + room.Seats.Length + "|" + filled);
            }
            if (room.Seats.All(x => x.Uid == null))
            {
                rooms.Remove(room.Id);
                if (waiting == room) waiting = null;
            }
            else
                waiting = room;
        }

        string Name(string uid) { return s.Players.TryGetValue(uid, out var p) ? p.Name : "Player"; }

        string Avatar(string uid) { return s.Players.TryGetValue(uid, out var p) ? p.Avatar : ""; }

        static int Last(string message) { return int.Parse(message.Substring(message.LastIndexOf('|') + 1)); }

        /// <summary>A message with the seat's next response index last, kept for a resend (4).</summary>
        void Indexed(Room room, int k, string text)
        {
            var seat = room.Seats[k];
            string message = text + "|" + ++seat.Sent;
            seat.History.Add(message);
            Tell(room, k, message);
        }

        void Tell(Room room, int k, string text)
        {
            if (room.Seats[k].Session != null) Send(room.Seats[k].Session, "ev", 200, 0, text);
        }

        void Answer(Session ses, byte op, short rc, string text) { Send(ses, "op", op, rc, text); }

        void Send(Session ses, string kind, byte code, short rc, string text)
        {
            var p = new Dictionary<string, object>();
            if (text != null)
            {
                var parts = text.Split('|');
                p["201"] = new object[] { "h", short.Parse(parts[0]) };
                p["202"] = new object[] { "a", parts.Skip(1).ToArray() };
            }
            var frame = new Dictionary<string, object> { { kind, code }, { "p", p } };
            if (kind == "op") { frame["rc"] = rc; frame["dm"] = ""; }
            s.Write("game " + ses.Uid + " -> " + (text ?? kind + " " + code + " rc " + rc));
            try { ses.Out.WriteLine(JsonSerializer.Serialize(frame)); } catch (IOException) { } catch (ObjectDisposedException) { }
        }
    }
}
