// Stand-in for the game's servers: the web backend (http://game-backend.example:10490 in WebManager) and the
// Photon game server (203.0.113.10:4530 in CustomServer/Client.cs), both on 127.0.0.1, players and rooms in memory.
// Run: dotnet run --project stubs/Servers [webPort] [gamePort]; stops on Ctrl-C or end of input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Servers
{
    public class Player
    {
        public string Uid, Guest, Name, Avatar, Data;
        public int Coins, Lives, Score, Games;
    }

    /// <summary>Both servers in one: Start them, read the ports they listen on, Stop them.</summary>
    public class StandIn
    {
        public readonly object Gate = new object();
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public readonly TextWriter Log;
        public WebBackend Web { get; private set; }
        public GameServer Game { get; private set; }

        StandIn(TextWriter log) { Log = log; }

        /// <summary>Port 0 takes a free port (see Web.Port, Game.Port).</summary>
        public static StandIn Start(int webPort = 10490, int gamePort = 4530, TextWriter log = null)
        {
            var s = new StandIn(log ?? Console.Out);
            s.Web = new WebBackend(s, webPort);
            s.Game = new GameServer(s, gamePort);
            return s;
        }

        public void Stop()
        {
            Web.Stop();
            Game.Stop();
        }

        public void Write(string line)
        {
            // The game's layouts travel as chars of small values: shown as \xNN.
            line = string.Concat(line.Select(c => c < ' ' ? "\\x" + ((int)c).ToString("x2") : c.ToString()));
            lock (Log) Log.WriteLine(line);
        }

        /// <summary>The player of a device, made on first sight as a guest.</summary>
        public Player GetPlayer(string uid)
        {
            if (!Players.TryGetValue(uid, out var p))
                {
                string guest = "Guest " + (Players.Count + 1);
                Players[uid] = p = new Player { Uid = uid, Guest = guest, Name = guest, Avatar = "" };
            }
            return p;
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            var s = StandIn.Start(args.Length > 0 ? int.Parse(args[0]) : 10490, args.Length > 1 ? int.Parse(args[1]) : 4530);
            Console.WriteLine("web backend on http://127.0.0.1:" + s.Web.Port + ", game server on 127.0.0.1:" + s.Game.Port);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (o, e) => { e.Cancel = true; stop.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
            stop.Wait();
            s.Stop();
        }
    }
}
