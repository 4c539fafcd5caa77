/*
 * Unity component that drives a CustomServer.Client: it pumps the peer each frame, sends game
 * commands, and passes server text to OnResponse subscribers. Play and totem commands end with a
 * rising request index and are kept in a CommandStack so failed or unconfirmed ones can be resent.
 * Some server messages end with an index as well, and ones with an index no newer than the last
 * accepted are dropped. The state field decides what happens after the socket drops: Master
 * reconnects to the default server, Game and Reconnect reconnect to the stored room server, and
 * None stays offline. A coroutine pings while in Game and forces a disconnect after three ping
 * cycles with no incoming data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using CustomServer;

public class PhotonController : MonoBehaviour {
    public string addressServer;
    public string nameServer;
    public string roomID;

    /// <summary>
    /// Selects the reconnect target in OnDisconnect and whether pings are sent; None suppresses
    /// reconnection.
    /// </summary>
    private PhotonStateWork state;
    private readonly int MaxPongDrop = 3;
    private float pingInterval = 3f;

    private CustomServer.Client client;
    private bool isSocketConnected;

    private CommandStack commandStack;
    private List<string> responseList;
    private bool queueEnable;

    /// <summary>
    /// indexRequest numbers outgoing commands; indexResponse is the highest index accepted from
    /// indexed server messages.
    /// </summary>
    private int indexRequest;
    private int indexResponse;

    public static PhotonController instance;

    /// <summary>
    /// Sent and answered ping counters; any incoming message sets pingResponse equal to pingReques,
    /// so their difference counts pings sent since the last traffic.
    /// </summary>
    private int pingReques;
    private int pingResponse;

    public PhotonController() {

    }

    public event Action<String> OnResponse;
    public event Action<PhotonStateConnect, PhotonStateWork> OnConnectStateChange;

    private bool IsSendPing {
        get { return state == PhotonStateWork.Game && client.State == PhotonStateConnect.Connected; }
    }

    /// <summary>
    /// When already connected in Master state this only re-reports Connected; otherwise it
    /// reconnects and starts the ping coroutine by name so SendDisconnect can stop it by name.
    /// </summary>
    public void Connect() {
        if (isSocketConnected && state == PhotonStateWork.Master) {
            if (OnConnectStateChange != null) {
                OnConnectStateChange(PhotonStateConnect.Connected, state);
            }
        } else {
            state = PhotonStateWork.Master;
            client.Connect();
            StartCoroutine("PingSender");
            pingReques = pingResponse = 0;
            indexResponse = 0;
        }
    }

    internal void SendTotem(int totemId, string totemEffect) {
        // With indexRequest 5 and totem 7, sends "12|7|<effect>|5", stores it under 5 and moves
        // indexRequest to 6; a reply ending in "|5" later marks it answered.
        string command = String.Format("{0}|{1}|{2}|{3}", 12, totemId, totemEffect, indexRequest);
        commandStack.Add(indexRequest++, command);
        Send(command);
    }

    internal void SendPlay(string indexes) {
        string command = String.Format("{0}|{1}|{2}", 11, indexes, indexRequest);
        commandStack.Add(indexRequest++, command);
        Send(command);
    }

    //Обработка ответа от сервера
    internal void OnDataReceived(string response) {
        // Any message, ping replies included, counts as an answer to all pings sent so far.
        pingResponse = pingReques;
        if (response == "ping") {
            return;
        }
        
		// A "3|" message while state is None closes the socket, and state None keeps OnDisconnect
		// from reconnecting.
		if (response.StartsWith("3|") && state == PhotonStateWork.None) {
			client.Disconnect();
		}

        // These are prefix checks, not exact codes: "4" also matches e.g. "45|...". When such a
        // message arrives while some command is still unconfirmed, every unconfirmed command is
        // resent.
        if (CheckStartsWith(response, "4") && commandStack.LastUnanswered != null) {
            SendUnansweredCommand();
        }

        // Replies to indexed commands: character 3 is the flag after a two-digit code, so "11|0|5"
        // is a failure for request 5 and resends it, while "11|1|5" marks request 5 answered.
        if (CheckStartsWith(response, "10", "11", "12", "13", "18")) {
            int lastParam = GetLastParam(response);
            if (response[3] == '0') { //Ошибка
                if (lastParam != -1) {
                    string command = commandStack.FindCommand(lastParam);
                    if (command != null) {
                        Send(command);
                    }
                }
            } else {
                commandStack.Check(lastParam);
            }
        }

        // Indexed server messages must arrive with a growing index: with indexResponse 7, a
        // message ending in "|7" is dropped, and one ending in "|8" is delivered and raises
        // indexResponse to 8.
        if (CheckStartsWith(response, "30", "31", "32", "33", "34", "50", "54")) {
            int lastParam = GetLastParam(response);
            if (lastParam <= indexResponse) {
                Debug.LogError("index <= indexResponse");
                return;
            } else {
                indexResponse = lastParam;
            }
        }

		// While queueing is on, or older responses are still waiting, new ones go to the back of
		// the list so they never overtake earlier ones.
		if (queueEnable || responseList.Count > 0) {
			responseList.Add(response);
		} else {
            OnResponse(response);
        }
    }

	/// <summary>
	/// Logs each field of a response with its length.
	/// </summary>
	private void DebugResponse(string response) {
		string[] split = response.Split('|');
		StringBuilder builder = new StringBuilder();
		builder.AppendLine("Response");
		for(int i = 0; i < split.Length; ++i) {
			builder.AppendLine(i + " [" + split[i].Length + "]: " + split[i]);
		}
		Debug.LogWarning(builder.ToString());
	}

    /// <summary>
    /// Turning the queue off delivers the waiting responses in order; the loop rechecks
    /// queueEnable, so a handler that turns queueing back on stops the flush and keeps the rest.
    /// </summary>
    public bool QueueEnable {
        set {
            Debug.Log("QueueEnable: " + value);
            queueEnable = value;

            while (!queueEnable && responseList.Count > 0) {
                OnResponse(responseList[0]);
                responseList.RemoveAt(0);
            }
        }
        get {
            return queueEnable;
        }
    }

    /// <summary>
    /// Sets state Reconnect and sends code 2, which makes the client drop the socket; OnDisconnect
    /// then reconnects to the given server, and the authentication reply creates the room.
    /// </summary>
    public void RoomCreate(string roomID, string addressServer, string nameServer) {
        this.roomID = roomID;
        this.addressServer = addressServer;
        this.nameServer = nameServer;

        state = PhotonStateWork.Reconnect;
        Send("2|{0}|-1", roomID);
    }

    /// <summary>
    /// Same path as RoomCreate, but code 222 makes the authentication reply join the room.
    /// </summary>
    public void RoomJoin(string roomID, string addressServer, string nameServer) {
        this.roomID = roomID;
        this.addressServer = addressServer;
        this.nameServer = nameServer;

        state = PhotonStateWork.Reconnect;
        Send("222|{0}|-1", roomID);
    }

    public void Send(string messageFormat, params object[] args) {
        Send(string.Format(messageFormat, args));
    }

    public void Send(string message) {
        Debug.Log("PhotonController.Send \t>>>> \t\t" + message);
        client.OpCustom(message);
    }

    /// <summary>
    /// Game state turns on pinging and makes each later reconnect rejoin the room and resync.
    /// </summary>
    public void SendReady(int index) {
        client.MyIndex = index;
        state = PhotonStateWork.Game;
        Send("9");
    }

    public void SendLogout() {
        Send("3");
    }

    /// <summary>
    /// After two seconds, if the socket is down and the state is still None, a "3|1" response is
    /// fed in locally so the game still receives the logout result.
    /// </summary>
    public void SendDisconnect() {
        Send("3");
        state = PhotonStateWork.None;

        StopCoroutine("PingSender");
        Pause(2f, () => {
            if (state == PhotonStateWork.None && client.State == PhotonStateConnect.Disconnected) {
                OnDataReceived("3|1");
            }
        });
    }

    /// <summary>
    /// State None is set first so the resulting OnDisconnect does not reconnect; the arguments are
    /// ignored.
    /// </summary>
    public void Disconnect(params object[] args) {
        state = PhotonStateWork.None;
        client.Disconnect();
    }

    /// <summary>
    /// Stores the client's default server so that state Master reconnects there after the
    /// disconnect.
    /// </summary>
    private void ReconnectMaster() {
        addressServer = client.Address;
        nameServer = client.NameServer;
        state = PhotonStateWork.Master;
        client.Disconnect();
    }

    /// <summary>
    /// Resends every unconfirmed command two frames apart, with delays 0, 2, 4 and so on; a
    /// zero-frame pause runs its callback at once.
    /// </summary>
    private void SendUnansweredCommand() {
        int delayFrames = 0;
        foreach (var item in commandStack) {
            if (!item.isResponse) {
                Pause(delayFrames, () => { Send(item.command); });
                delayFrames += 2;
            }
        }
    }

    /// <summary>
    /// Sent commands in send order with their answered flag. indexLastUnanswered only moves forward
    /// over answered entries at the front, so scans start after them.
    /// </summary>
    private class CommandStack : IEnumerable<CommandStack.Data> {
        public class Data {
            public int index;
            public string command;
            public bool isResponse;

            public Data(int index, string command) {
                this.index = index;
                this.command = command;
            }
        }

        private List<Data> list;
        private int indexLastUnanswered;

        public bool IsAnswered {
            get { return indexLastUnanswered < list.Count && list[indexLastUnanswered].isResponse; }
        }

        /// <summary>
        /// Advances past answered entries and returns the first unanswered command, or null when
        /// none is left.
        /// </summary>
        public string LastUnanswered {
            get {
                while (IsAnswered) indexLastUnanswered++;
                if (indexLastUnanswered < list.Count && !list[indexLastUnanswered].isResponse) {
                    return list[indexLastUnanswered].command;
                }
                return null;
            }
        }

        public CommandStack() {
            list = new List<Data>(100);
            indexLastUnanswered = 0;
        }

        public void Clear() {
            list.Clear();
        }

        /// <summary>
        /// Above 300 entries the answered front is removed; if more than 300 still remain, the new
        /// command is logged and not stored.
        /// </summary>
        public void Add(int index, string command) {
            if (list.Count > 300) {
                // Answered commands are never sent again, so they make room for new ones.
                while (IsAnswered) indexLastUnanswered++;
                list.RemoveRange(0, indexLastUnanswered);
                indexLastUnanswered = 0;
            }
            if (list.Count > 300) {
                Debug.LogError("Error! Otsosi...");
                return;
            }
            list.Add(new Data(index, command));
        }

        /// <summary>
        /// Marks every unanswered entry with this index; entries before the pointer are already
        /// answered.
        /// </summary>
        public void Check(int index) {
            while (IsAnswered) indexLastUnanswered++;
            for (int i = indexLastUnanswered; i < list.Count; ++i) {
                if (!list[i].isResponse && list[i].index == index) {
                    list[i].isResponse = true;
                }
            }
        }

        /// <summary>
        /// Searches all entries, answered ones too, and returns the first command with this index.
        /// </summary>
        public string FindCommand(int index) {
            for (int i = 0; i < list.Count; i++) {
                if (list[i].index == index) {
                    return list[i].command;
                }
            }
            return null;
        }

        public IEnumerator<Data> GetEnumerator() {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return list.GetEnumerator();
        }
    }

    #region [Engine]

    /// <summary>
    /// Creates the client with the device UID and publishes this component as the static instance.
    /// </summary>
    void Awake() {
        client = new CustomServer.Client(MainSettings.DeviceUID);
        responseList = new List<string>();
        commandStack = new CommandStack();
        instance = this;
    }

    /// <summary>
    /// Subscribing in Start, after Awake, ensures the client already exists.
    /// </summary>
    void Start() {
        client.OnDataReceived += OnDataReceived;
        client.OnConnecting += OnConnecting;
        client.OnConnected += OnConnected;
        client.OnDisconnect += OnDisconnect;
    }

    /// <summary>
    /// The peer sends and delivers callbacks only inside Service, so every client event arrives on
    /// Unity's main thread during Update.
    /// </summary>
    void Update() {
        client.Service();
    }

    void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// One extra Service call pushes the logout command out before the application closes.
    /// </summary>
    void OnApplicationQuit() {
        if (client.State != PhotonStateConnect.Disconnected) {
            SendDisconnect();
            client.Service();
        }
    }
    #endregion

    #region [Events Debug]

    /// <summary>
    /// The integer 1 selects the frame overload of Pause, so reconnection starts one frame later.
    /// </summary>
    private void OnDisconnect() {
        isSocketConnected = false;
        switch (state) {
            case PhotonStateWork.Master:
                Pause(1, () => { client.Connect(); });
                break;
            case PhotonStateWork.Game:
            case PhotonStateWork.Reconnect:
                Pause(1, () => { client.Connect(addressServer, nameServer); });
                break;
        }
        if (OnConnectStateChange != null) {
            OnConnectStateChange(PhotonStateConnect.Disconnected, state);
        }
    }

    private void OnConnected() {
        isSocketConnected = true;
        if (OnConnectStateChange != null) {
            OnConnectStateChange(PhotonStateConnect.Connected, state);
        }
        // After reconnecting mid-game, code 22222 rejoins the stored room and "4|n" reports the
        // last accepted index: with indexResponse 12 it sends "4|12", and -1 is sent as -2.
        if (state == PhotonStateWork.Game) {
            Send("22222");
            Send("4|{0}", indexResponse == -1 ? -2 : indexResponse);
        }
    }

    private void OnConnecting() {
        if (OnConnectStateChange != null) {
            OnConnectStateChange(PhotonStateConnect.Connecting, state);
        }
    }

    public PhotonStateWork StateWork {
        get { return state; }
    }

    public PhotonStateConnect StateConnect {
        get { return client.State; }
    }

    #endregion

    #region [Ping-Pong]
    /// <summary>
    /// Runs every frame; while in Game and connected it sends one ping, waits pingInterval seconds,
    /// and disconnects once three pings are unanswered. Starting from equal counters with no
    /// traffic, the third check, about nine seconds in, sees a difference of 3. Leaving Game during
    /// the wait resets the counters.
    /// </summary>
    private IEnumerator PingSender() {
        while (true) {
            if (IsSendPing) {
                client.OpCustom("112");
                pingReques++;

                yield return new WaitForSeconds(pingInterval);

                if (IsSendPing) {
                    if (pingReques - pingResponse >= MaxPongDrop) {
                        client.Disconnect();
                        pingResponse = pingReques;
                    }
                } else {
                    pingResponse = pingReques;
                }
            }
            yield return null;
        }
    }
    #endregion

    #region [Pause]

    private void Pause(float timeout, Action callback) {
        StartCoroutine(PauseInternal(timeout, callback));
    }

    private IEnumerator PauseInternal(float timeout, Action callback) {
        yield return new WaitForSeconds(timeout);
        if (callback != null) {
            callback();
        }
    }

    private void Pause(int frames, Action callback) {
        StartCoroutine(PauseInternal(frames, callback));
    }

    /// <summary>
    /// frames counts down: 2 yields two frames, while 0 runs the callback inside StartCoroutine
    /// itself.
    /// </summary>
    private IEnumerator PauseInternal(int frames, Action callback) {
        while (frames-- > 0)
            yield return null;
        if (callback != null) {
            callback();
        }
    }
    #endregion

    #region [Split Help]

    private bool CheckStartsWith(string response, params string[] command) {
        for (int i = 0; i < command.Length; ++i) {
            if (response.StartsWith(command[i])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Parses the text after the last '|', so "11|1|5" gives 5. Without '|', LastIndexOf returns -1
    /// and the whole string is parsed; non-numeric text throws FormatException.
    /// </summary>
    private int GetLastParam(string response) {
        return int.Parse(response.Substring(response.LastIndexOf('|') + 1));
    }
    #endregion
}
