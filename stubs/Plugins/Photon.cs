// Stand-in for the Photon client library (ExitGames.Client.Photon): the peer, its listener and the
// messages it hands over. PhotonPeer speaks to the stand-in game server (stubs/Servers) over TCP, in the
// wire format that stubs/Servers/GameServer.cs describes; callbacks come during Service(), on its caller's thread.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol
    {
        Tcp,
    }

    public enum DebugLevel
    {
        ERROR,
        WARNING,
        INFO,
    }

    /// <summary>
    /// The members are numbered 0 to 6 here, while Photon gives its status codes fixed values of
    /// its own, so only the names match.
    /// </summary>
    public enum StatusCode
    {
        Connect,
        Disconnect,
        ExceptionOnConnect,
        TimeoutDisconnect,
        DisconnectByServer,
        DisconnectByServerUserLimit,
        DisconnectByServerLogic,
    }

    public class Hashtable : Dictionary<object, object>
    {
    }

    /// <summary>The answer to an operation: its code, the return code (0 is success), a message and the parameters.</summary>
    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;
    }

    /// <summary>A message the server sends on its own: its code and the parameters.</summary>
    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;
    }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public class PhotonPeer
    {
        readonly IPhotonPeerListener listener;
        readonly ConnectionProtocol protocol;
        readonly ConcurrentQueue<Action> incoming = new ConcurrentQueue<Action>();
        readonly List<string> outgoing = new List<string>();
        TcpClient tcp;
        StreamWriter writer;

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
        {
            this.listener = listener;
            this.protocol = protocolType;
        }

        /// <summary>Starts connecting to "host:port" for the application name; false when no connection is started.</summary>
        public bool Connect(string serverAddress, string applicationName)
        {
            // The application name is never sent and the protocol is not used, since this always
            // opens TCP.
            int colon = serverAddress.LastIndexOf(':');
            var c = new TcpClient();
            lock (outgoing)
            {
                tcp?.Close();
                tcp = c;
                writer = null;
            }
            new Thread(() => Run(c, serverAddress.Substring(0, colon), int.Parse(serverAddress.Substring(colon + 1)))) { IsBackground = true }.Start();
            return true;
        }

        public void Disconnect()
        {
            lock (outgoing)
            {
                if (tcp == null) return;
                tcp.Close();
                tcp = null;
                writer = null;
                outgoing.Clear();
            }
            Status(StatusCode.Disconnect);
        }

        /// <summary>Sends what is queued and delivers what has arrived to the listener, on the caller's thread.</summary>
        public void Service()
        {
            while (incoming.TryDequeue(out var deliver))
                deliver();
            lock (outgoing)
            {
                try
                {
                    foreach (var line in outgoing)
                        writer?.WriteLine(line);
                    writer?.Flush();
                }
                catch (IOException) { }
                outgoing.Clear();
            }
        }

        /// <summary>Queues an operation with its parameters; false when it cannot be sent.</summary>
        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            // sendReliable is ignored, and every operation goes over the one TCP stream.
            lock (outgoing)
            {
                if (writer == null) return false;
                var p = customOpParameters.ToDictionary(x => x.Key.ToString(), x => Tag(x.Value));
                outgoing.Add(JsonSerializer.Serialize(new Dictionary<string, object> { { "op", customOpCode }, { "p", p } }));
                return true;
            }
        }

        void Status(StatusCode code)
        {
            incoming.Enqueue(() => listener.OnStatusChanged(code));
        }

        /// <summary>The connection's own thread: connects, then queues every frame that arrives until it closes.</summary>
        void Run(TcpClient c, string host, int port)
        {
            try
            {
                c.Connect(host, port);
                lock (outgoing)
                {
                    if (c != tcp) return;
                    writer = new StreamWriter(c.GetStream());
                }
            }
            catch (Exception)
            {
                lock (outgoing) if (c != tcp) return;
                Status(StatusCode.ExceptionOnConnect);
                Disconnect();
                return;
            }
            Status(StatusCode.Connect);
            try
            {
                var reader = new StreamReader(c.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                    incoming.Enqueue(Frame(line));
            }
            catch (Exception) { }
            lock (outgoing)
            {
                if (c != tcp) return;
                tcp = null;
                writer = null;
            }
            // Every end of the read loop, whether the link closed or a read failed, is reported as
            // DisconnectByServer. The timeout and other disconnect codes are never raised.
            Status(StatusCode.DisconnectByServer);
        }

        Action Frame(string line)
        {
            using var doc = JsonDocument.Parse(line);
            var r = doc.RootElement;
            var p = new Dictionary<byte, object>();
            foreach (var x in r.GetProperty("p").EnumerateObject())
                p[byte.Parse(x.Name)] = Untag(x.Value);
            if (r.TryGetProperty("ev", out var ev))
            {
                var e = new EventData { Code = ev.GetByte(), Parameters = p };
                return () => listener.OnEvent(e);
            }
            var o = new OperationResponse { OperationCode = r.GetProperty("op").GetByte(), ReturnCode = r.GetProperty("rc").GetInt16(),
                DebugMessage = r.GetProperty("dm").GetString(), Parameters = p };
            return () => listener.OnOperationResponse(o);
        }

        /// <summary>
        /// Only these types keep their type on the wire. Any other value, such as a bool, long or
        /// float, arrives as a string, where Photon would keep its type.
        /// </summary>
        static object Tag(object v)
        {
            switch (v)
            {
                case string x: return new object[] { "s", x };
                case short x: return new object[] { "h", x };
                case int x: return new object[] { "i", x };
                case byte x: return new object[] { "y", x };
                case string[] x: return new object[] { "a", x };
                case IDictionary x: return new object[] { "t", x.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => Tag(x[k])) };
                default: return new object[] { "s", Convert.ToString(v) };
            }
        }

        /// <summary>
        /// A table (t) comes back as its JSON text, not as a Hashtable.
        /// </summary>
        static object Untag(JsonElement e)
        {
            var v = e[1];
            switch (e[0].GetString())
            {
                case "h": return v.GetInt16();
                case "i": return v.GetInt32();
                case "y": return v.GetByte();
                case "a": return v.EnumerateArray().Select(x => x.GetString()).ToArray();
                default: return v.ToString();
            }
        }
    }
}
