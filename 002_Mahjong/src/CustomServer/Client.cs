/*
 * Wraps a Photon peer over TCP and turns the game's pipe-separated text commands into Photon
 * operations and back. OpCustom splits a command such as "11|3|7" into an Int16 code and a string
 * array. A few codes are handled here: storing room settings, switching to a room, and pinging.
 * All the rest go out as operation 200. After every socket connect, OnStatusChanged authenticates
 * with the client id. The authentication reply then creates a room, joins one, or marks the client
 * Connected, depending on the isCreate and isJoining flags that OpCustom set earlier. Replies to
 * operation 200 and events with code 200 are rebuilt into "code|arg|..." strings and raised
 * through OnDataReceived, while SetState raises the connection events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

namespace CustomServer {

    public class Client : IPhotonPeerListener {
        /// <summary>
        /// Byte keys for room properties; CreateRoom stores the player limit under MaxPlayer.
        /// </summary>
        public enum GameParameter : byte {
            MaxPlayer = 0xFF,
            IsVisible = 0xFE,
            IsOpen = 0xFD,
            PlayerCount = 0xFC,
            Removed = 0xFB,
            Properties = 0xFA
        }

        /// <summary>
        /// Keys used in the Photon parameter dictionaries: Code and Args carry a text command, the
        /// others fill the authentication, create and join requests.
        /// </summary>
        private static class PhotonParameter {
            public const byte Code = 201;
            public const byte Args = 202;
            public const byte UserId = 225;
            public const byte GameProperties = 248;
            public const byte ActorNr = 254;
            public const byte RoomName = 255;
        }

        private const string HostSocket = "203.0.113.10";
        private const string PortSocket = "4530";

        public event Action<string> OnDataReceived;
        public event Action OnConnecting;
        public event Action OnConnected;
        public event Action OnDisconnect;

        private string address;
        private string nameServer = "Master";

        private string clientId = string.Empty;
        public string Id { get { return clientId; } }

        private string roomId = string.Empty;

        /// <summary>
        /// isJoining and isCreate outlive the disconnect started by OpCustom codes 222 and 2 and
        /// decide what the next authentication reply does; Connect() clears both.
        /// </summary>
        private bool isJoining;
        private bool isCreate;
        /// <summary>
        /// Stays -1 until a room command or the controller sets it; JoinRoom sends it plus one as
        /// the actor number.
        /// </summary>
        private int myIndex = -1;
        /// <summary>
        /// Copy of the parameters from the last code 1 command; CreateRoom reads its Args, so a
        /// code 1 command must come before code 2 for room creation to work.
        /// </summary>
        private Dictionary<byte, object> createParams;

        private PhotonPeer peer;
        private PhotonStateConnect statePhoton;

        public PhotonStateConnect State { get { return statePhoton; } }
        /// <summary>
        /// Read lazily from the "server_game" preference, falling back to HostSocket and PortSocket
        /// joined by ':'; the ?? assignment caches the first result, so later preference changes
        /// are not seen by this instance.
        /// </summary>
        public string Address { get { return address ?? (address = PlayerPrefs.GetString("server_game", HostSocket + ':' + PortSocket)); } }
        public string NameServer { get { return nameServer; } }

        public int MyIndex { get { return myIndex; } set { myIndex = value; } }


        /// <summary>
        /// The peer is created once here; every connect and disconnect below reuses it and reports
        /// back to this object through the listener methods.
        /// </summary>
        public Client(string id) {
            UnityEngine.Debug.Log("Initialazes photon with client id: " + id);
            clientId = id;
            peer = new PhotonPeer(this, ConnectionProtocol.Tcp);
        }

        /// <summary>
        /// Clears the room flags so the authentication reply only marks the client Connected.
        /// </summary>
        public void Connect() {
            isCreate = false;
            isJoining = false;
            SetState(PhotonStateConnect.Connecting);
            peer.Connect(Address, nameServer);
        }
        
        /// <summary>
        /// Unlike Connect(), keeps isCreate and isJoining, so a room switch started by code 2 or
        /// 222 continues once this connection authenticates.
        /// </summary>
        public void Connect(string host, string name) {
            SetState(PhotonStateConnect.Connecting);
            peer.Connect(host, name);
        }

        public void Disconnect() {
            peer.Disconnect();
        }
        
        /// <summary>
        /// Photon sends queued operations and delivers the listener callbacks from inside this
        /// call, so it has to be called regularly.
        /// </summary>
        public void Service() {
            peer.Service();
        }

        /// <summary>
        /// Parses a text command and acts on its code. Example: "2|room7|-1" gives Code 2 and Args
        /// ["room7","-1"], so the peer disconnects, isCreate is set and myIndex becomes -1; the
        /// room is created after the next reconnect authenticates. Any code not returned from
        /// below, code 1 included, is sent to the server as operation 200.
        /// </summary>
        public void OpCustom(string args) {
            List<string> arguments = GetSplitArgs(args);
            Dictionary<byte, object> param = GetCustomParams(arguments);

            if ((short)param[PhotonParameter.Code] == 1)
            {
                // No return follows, so this command is also forwarded to the server as operation
                // 200 at the end.
                createParams = new Dictionary<byte, object>(param);

            }

            // Args[0] is the room id and Args[1] must parse as an int, or Int32.Parse throws
            // before the flags are final.
            if ((short)param[PhotonParameter.Code] == 2) {
                Disconnect();
                isCreate = true;
                roomId = ((string[])param[PhotonParameter.Args])[0];
                myIndex = Int32.Parse(((string[])param[PhotonParameter.Args])[1]);

                return;

            }	
            // Same as code 2, but marks a join, so the next authentication reply calls JoinRoom.
            if ((short)param[PhotonParameter.Code] == 222) {
                Disconnect();
                isJoining = true;
                roomId = ((string[])param[PhotonParameter.Args])[0];
                myIndex = Int32.Parse(((string[])param[PhotonParameter.Args])[1]);

                return;
			}
            // Joins the stored room on the current connection without reconnecting; 22222 still
            // fits the Int16 parse, whose maximum is 32767.
            if ((short)param[PhotonParameter.Code] == 22222) {
                JoinRoom(roomId, myIndex);

                return;
            }
            // Pings use their own operation 249 with no parameters instead of operation 200.
            if ((short)param[PhotonParameter.Code] == 112) { // ping
                peer.OpCustom((byte)249, new Dictionary<byte, object>(), true);

                return;
            }
            peer.OpCustom((byte)200, param, true);
        }

        /// <summary>
        /// Routes successful replies by operation code. Authentication (230) continues a pending
        /// create or join, or completes a plain connect; the join (226) and create (227) replies
        /// clear their flag and report Connected, so Connected fires only after the room step is
        /// done.
        /// </summary>
        public void OnOperationResponse(OperationResponse operationResponse) {
            DebugF.Log("Operation response: {0}\nOperation code: {1};\nReturn code: {2};", operationResponse.DebugMessage, operationResponse.OperationCode, operationResponse.ReturnCode);
            if (operationResponse.ReturnCode == 0) {
                switch (operationResponse.OperationCode) {
                    case 230:
                        if (isCreate) {
                            CreateRoom(roomId, createParams);
                        } else if (isJoining) {
                            JoinRoom(roomId, myIndex);
                        } else {
                            SetState(PhotonStateConnect.Connected);
                        }
                        break;
                    case 226:
                        isJoining = false;
                        SetState(PhotonStateConnect.Connected);
                        break;
                    case 227:
                        isCreate = false;
                        SetState(PhotonStateConnect.Connected);
                        break;
                    case 200:
						OnCustomOperation(operationResponse);
                        break;
                    case 249: //ping
                        OnDataReceived("ping");
                        break;
                }
            } else {
                // Return code 32758 ends a pending join and hands the game the text "4|0"; every
                // other failing return code drops the connection.
                UnityEngine.Debug.Log(operationResponse.ReturnCode);
                switch (operationResponse.ReturnCode) {
                    case 32758:
                        isJoining = false;
                        OnDataReceived("4|0");
                        break;
                    default:
                        Disconnect();
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the reply's Code and Args into one pipe-separated string for the game.
        /// </summary>
        private void OnCustomOperation(OperationResponse operationResponse) {
			string args = GetResponseArgs(operationResponse.Parameters);
            OnDataReceived(args);
            UnityEngine.Debug.Log("OnCustomOperation " + "\n\t" + args);
        }

        /// <summary>
        /// A fresh socket always triggers Authorization; all listed disconnect kinds map to the
        /// Disconnected state. ExceptionOnConnect changes nothing, so the state stays Connecting.
        /// </summary>
        public void OnStatusChanged(StatusCode statusCode) {
            DebugF.Log("Client.OnStatusChanged ({0}); ", statusCode);
            switch (statusCode) {
                case StatusCode.Connect: //CONNECTED
                    Authorization();
                    break;
                case StatusCode.Disconnect:
                case StatusCode.TimeoutDisconnect:
                case StatusCode.DisconnectByServer:
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.DisconnectByServerLogic:
                    SetState(PhotonStateConnect.Disconnected);
                    break;
                case StatusCode.ExceptionOnConnect:
                    break;
            }
        }

        /// <summary>
        /// Photon debug output is discarded.
        /// </summary>
        public void DebugReturn(DebugLevel level, string message) {
        }
        
        /// <summary>
        /// Only events with code 200 are passed on as game text; other event codes are only logged.
        /// </summary>
        public void OnEvent(EventData eventData) {
            DebugF.Log("Client.OnEvent ({0}); ", eventData.Code);
            if (eventData.Code == 200) {
                string value = GetResponseArgs(eventData.Parameters);
                OnDataReceived(value);
            }
            
        }

        /// <summary>
        /// Operation 230 with the client id under UserId; its reply is handled in
        /// OnOperationResponse.
        /// </summary>
        private void Authorization() {
            Dictionary<byte, object> param = new Dictionary<byte, object>();
            param[PhotonParameter.UserId] = clientId;
            peer.OpCustom((byte)230 /*AUTHENTICATE*/, param, true);
        }

        /// <summary>
        /// Builds the create request from the stored code 1 arguments. With Args
        /// ["a","b","4","100"], the room properties get args ["4","100","a"], bet "100", logicId 9
        /// and MaxPlayer byte 4. Args needs at least four entries, and Args[2] must be a number
        /// from 0 to 255 for Convert.ToByte.
        /// </summary>
        private void CreateRoom(string roomId, Dictionary<byte, object> param) {
			Dictionary<byte, object> create_params = new Dictionary<byte, object>();
			create_params[PhotonParameter.RoomName] = roomId;

            System.Collections.Hashtable properties = new System.Collections.Hashtable();
            string[] args = ((string[])param[PhotonParameter.Args]);
            string[] roomArgs = new string[] { args[2], args[3], args[0] };
            properties.Add("args", roomArgs);
            properties.Add("bet", args[3]);
            properties.Add("logicId", 9);
            properties.Add((byte)GameParameter.MaxPlayer, Convert.ToByte(args[2]));

            create_params[PhotonParameter.GameProperties] = properties;

            peer.OpCustom((byte)227 /*CREATE*/, create_params, true);
        }

        /// <summary>
        /// Actor numbers are sent one above myIndex, so the default -1 sends 0.
        /// </summary>
        private void JoinRoom(string roomName, int myIndex) {
			Dictionary<byte, object> joinParams = new Dictionary<byte, object>();
			joinParams[PhotonParameter.RoomName] = roomName;
			joinParams[PhotonParameter.ActorNr] = myIndex + 1;

			peer.OpCustom((byte)226 /*JOIN*/, joinParams, true);
        }

        /// <summary>
        /// Empty pieces are dropped, so "4||5" becomes ["4","5"] and later arguments shift
        /// position.
        /// </summary>
        private List<string> GetSplitArgs(string args) {
			char[] separator = new char[] {'|'};
            return new List<string>(args.Split(separator, System.StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// The first piece becomes an Int16 code and the rest the Args array. Convert.ToInt16
        /// throws for text that is not a number or lies outside -32768..32767, and an empty list
        /// fails at args[0].
        /// </summary>
        private Dictionary<byte, object> GetCustomParams(List<string> args) {
            Dictionary<byte, object> opParam = new Dictionary<byte, object>();

            opParam[PhotonParameter.Code] = Convert.ToInt16(args[0]);
            args.RemoveAt(0);
            opParam[PhotonParameter.Args] = args.ToArray();

            return opParam;
        }

        /// <summary>
        /// Inverse of GetCustomParams: code 10 with Args ["1","5"] builds "10|1|5|", and cutting
        /// the last character gives "10|1|5". With no Args the result is just "10".
        /// </summary>
        private string GetResponseArgs(Dictionary<byte, object> parameters) {
            Int16 code = (short)parameters[PhotonParameter.Code];
            string[] valuesStr = (string[])parameters[PhotonParameter.Args];

            string resultStr = String.Format("{0}|", code.ToString());
            foreach (var item in valuesStr) {
                resultStr += String.Format("{0}|", item);
            }

            resultStr = resultStr.Substring(0, resultStr.Length - 1);

            return resultStr;
        }

        /// <summary>
        /// Events fire only when the state actually changes, so repeated calls with the same state
        /// stay silent.
        /// </summary>
        private void SetState(PhotonStateConnect state) {
            if (statePhoton != state) {
                UnityEngine.Debug.Log("Client state: " + state);

                switch (statePhoton = state) {
                    case PhotonStateConnect.Connected:
                        if (OnConnected != null) {
                            OnConnected();
                        }
                        break;
                    case PhotonStateConnect.Connecting:
                        if (OnConnecting != null) {
                            OnConnecting();
                        }
                        break;
                    case PhotonStateConnect.Disconnected:
                        if (OnDisconnect != null) {
                            OnDisconnect();
                        }
                        break;
                }
            }
        }
    }
}
