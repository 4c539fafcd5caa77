/*
 * Drives the online lobby as a small state machine. Init fetches the leaderboard around the
 * player, Ready waits for play or escape, NoMoney blocks a match when coins are below the bet, and
 * Play connects through Photon, parses pipe-separated server messages into the shared room data
 * and loads the Game scene when the match starts. Awake registers Ready, Play and NoMoney by name,
 * while Init is created in Start and never stored. States reach views, Photon and the web manager
 * through the controller, and ChangeState always runs OnExit before OnEnter.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using PhotonHashTable = ExitGames.Client.Photon.Hashtable;
using Mahjong;
using Mahjong.Model;

public class OnlineController : MonoBehaviour
{
    public AssetsLoader assetsLoader;
    public AvatarLoader avatarLoader;
    public PhotonController photonController;
    public OnlineViewManager viewManager;
    public OnlineLeaderboard leaderboard;
    public OnlineLobbyMessage lobbyMessage;
    public OnlinePlayerInfoComponent playerInfo;

    /// <summary>
    /// Keyed by each state's Name constant; an unregistered name makes the indexer in ChangeState
    /// throw KeyNotFoundException.
    /// </summary>
    private Dictionary<string, IOnlineState> states;
    /// <summary>
    /// Assigned Init in Start; Update dereferences it every frame.
    /// </summary>
    private IOnlineState activeState;
    /// <summary>
    /// Leaderboard response saved by Init and shared with all states through PlayerAround.
    /// </summary>
    private ResponseAround playerAround;

    /// <summary>
    /// The old state exits with the new name before the swap, and the new one enters with the old
    /// name. Because Init is not in the dictionary, no transition through here can lead back to it.
    /// </summary>
    public void ChangeState(string newState, object args)
    {
        string oldState = activeState.GetName;
        activeState.OnExit(newState);
        activeState = states[newState];
        activeState.OnEnter(oldState, args);
    }

    /// <summary>
    /// Plays the button sound, then leaves the meaning of the message, such as "play" or "escape",
    /// to the active state.
    /// </summary>
    public void OnClickButton(string message)
    {
        SoundController.instance.PlayButton();
        activeState.ButtonClick(message);
    }

    void Awake()
    {
        states = new Dictionary<string, IOnlineState>();
        states.Add(Ready.Name,   new Ready(this));
        states.Add(Play.Name,    new Play(this));
        states.Add(NoMoney.Name, new NoMoney(this));

        // Creates a WebManager object only when none exists, next to the assets loader, so the
        // states' Web property has an instance to use.
        if (WebManager.instance == null){
            GameObject webManager = new GameObject("Web manager", typeof(WebManager));
            webManager.transform.SetParent(assetsLoader.transform.parent);
        }
    }

    /// <summary>
    /// Runs after Awake has built the states and the web manager, so Init can call Web at once.
    /// </summary>
    void Start()
    {
        Mahjong.Model.Model.SceneAwake();
        activeState = new Init(this);
        activeState.OnEnter(null, null);
    }

    void Update()
    {
        // Escape is checked after the state's per-frame update.
        activeState.OnUpdate(Time.deltaTime);

        if (Input.GetKeyDown(KeyCode.Escape))
            activeState.OnEscape();
    }

    void OnDestroy()
    {
        // Pairs with SceneAwake in Start.
        Mahjong.Model.Model.SceneDestroy();
    }

    /// <summary>
    /// Waits timeout seconds of scaled time, then invokes callback if one is given; states use it
    /// for delayed retries.
    /// </summary>
    private IEnumerator PauseRoutine(float timeout, Action callback)
    {
        yield return new WaitForSeconds(timeout);

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Gives every state empty default hooks plus shortcut properties into the controller's
    /// components.
    /// </summary>
    private class OnlineStateBase : IOnlineState, IState
    {
        protected OnlineController controller;

        protected ResponseAround PlayerAround
        {
            get { return controller.playerAround; }
            set { controller.playerAround = value; }
        }

        protected OnlineLobbyMessage Message { get { return controller.lobbyMessage; }}

        protected PhotonController Photon { get { return controller.photonController; }}

        protected OnlineViewManager ViewManager { get { return controller.viewManager; }}

        protected WebManager Web { get { return WebManager.instance; }}

        protected OnlinePlayerInfoComponent PlayerInfo { get { return controller.playerInfo; }}

        protected OnlineLeaderboard Leaderboard { get { return controller.leaderboard; }}

        /// <summary>
        /// Null here; each concrete state returns its Name constant, which ChangeState passes on as
        /// oldState.
        /// </summary>
        public virtual string GetName { get { return null; }}

        protected void ChangeState(string state)
        {
            ChangeState(state, null);
        }

        /// <summary>
        /// Logs each transition as a warning before delegating to the controller.
        /// </summary>
        protected void ChangeState(string state, object args)
        {
            Debug.LogWarning(" --- " + state + " --- ");
            controller.ChangeState(state, args);
        }

        /// <summary>
        /// States are plain objects, so their coroutines run on the controller.
        /// </summary>
        protected void Pause(float timeout, Action callback)
        {
            controller.StartCoroutine(controller.PauseRoutine(timeout, callback));
        }

        public virtual void OnEnter(string oldState, object args)
        {
        }

        public virtual void OnUpdate(float deltaTime)
        {
        }

        public virtual void OnEscape()
        {
        }

        public virtual void OnExit(string newState)
        {
        }

        public virtual void ButtonClick(string message)
        {
        }
    }

    private class Init : OnlineStateBase, IOnlineState
    {
        public const string Name = "Init";

        public Init(OnlineController onlineController)
        {
            controller = onlineController;
        }

        public override string GetName { get { return Name; }}

        /// <summary>
        /// Creates fresh shared online values, sets both fades, hides the leaderboard and player
        /// panel, then starts with the around request.
        /// </summary>
        public override void OnEnter(string oldState, object args)
        {
            Mahjong.Model.Model.Online = new OnlineValues();

            ViewManager.SetFore(0.5f, 0f);
            ViewManager.SetBack(0.5f, 0f);

            Leaderboard.Hide();
            PlayerInfo.Hide();

            // Cancel on the message leaves for the Lobby; OnExit removes this handler.
            Message.OnClick += OnEscape;

            SendGetAround();
        }
        
        public override void ButtonClick(string message)
        {
            if (message == "escape")
                OnEscape();
        }
        
        public override void OnEscape()
        {
            ViewManager.SetFore(Settings.View.TimeBlackoutSceneSwitching, 1f);
            ViewManager.SwitchScene("Lobby", Settings.View.TimeBlackoutSceneSwitching);
        }

        public override void OnExit(string newState)
        {
            Message.OnClick -= OnEscape;
        }

        private void SendGetAround()
        {
            Message.Show(TextManager.GetString("waitForGetAround"), TextManager.GetString("Cancel"));
            Web.GetAround(WebResponseGetAround);
        }

        private void SendInit()
        {
            Message.Show(TextManager.GetString("waitForInitialization"), TextManager.GetString("Cancel"));
            Web.Init(WebResponseInit);
        }
        
        /// <summary>
        /// A null response retries Init at once, shows the bad-connection text and sets SendInit.
        /// On success the first name is filled only if none is saved, then the around request is
        /// repeated after 2 seconds.
        /// </summary>
        private void WebResponseInit(ResponseInit response)
        {
            if (response == null){
                Web.Init(WebResponseInit);
                Message.TextMessage = TextManager.GetString("badInternet");
                Message.TextButton = TextManager.GetString("Back");
                Mahjong.Model.Model.Values.SendInit = true;
            }
            else{
                if(Settings.Social.FirstName.Length == 0)
                    Settings.Social.FirstName = response.username;

                Pause(2f, SendGetAround);
            }
        }

        /// <summary>
        /// Null retries after 1 second. OK shows the leaderboard and player info, stores the
        /// response and moves to Ready. "invalid uuid" runs SendInit after 0.4 seconds, which leads
        /// back here on success. Any other reply shows a fixed error text and retries nothing.
        /// </summary>
        private void WebResponseGetAround(ResponseAround response)
        {
            if (response == null){
                Pause(1f, delegate{
                    Web.GetAround(WebResponseGetAround);
                });

                Message.TextMessage = TextManager.GetString("badInternet");
                Message.TextButton = TextManager.GetString("Back");
            }
            else if (response.status == "OK"){
                Message.Hide();
                Leaderboard.Show(response.top, response.scores, response.player);
                PlayerInfo.Show(response.player);
                PlayerAround = response;
                ChangeState(Ready.Name);
            }
            else if (response.error == "invalid uuid"){
                Pause(0.4f, SendInit);
            }
            else{
                Message.TextMessage = "Unknown error!";
            }
        }
    }

    private class Ready : OnlineStateBase, IOnlineState
    {
        public const string Name = "Ready";

        public Ready(OnlineController onlineController)
        {
            controller = onlineController;
        }

        public override string GetName { get { return Name; }}
        
        /// <summary>
        /// Nothing happens on entry; the panels Init showed stay visible.
        /// </summary>
        public override void OnEnter(string oldState, object args)
        {
        }
        
        public override void ButtonClick(string message)
        {
            if (message == "play"){
                // For example, with 20 coins and a bet of 25, play goes to NoMoney; with 25 or
                // more it goes to Play.
                if(Mahjong.Model.Model.Values.Coins < Settings.Values.OnlineBet)
                    ChangeState(NoMoney.Name);
                else
                    ChangeState(Play.Name);
            }
            else if (message == "escape")
                OnEscape();
        }

        public override void OnEscape()
        {
            ViewManager.SetFore(Settings.View.TimeBlackoutSceneSwitching, 1f);
            controller.viewManager.SwitchScene("Lobby", Settings.View.TimeBlackoutSceneSwitching);
        }

        public override void OnExit(string newState)
        {
        }
    }

    private class NoMoney : OnlineStateBase, IOnlineState
    {
        public const string Name = "NoMoney";

        public NoMoney(OnlineController onlineController)
        {
            controller = onlineController;
        }

        public override string GetName { get { return Name; }}
        
        public override void OnEnter(string oldState, object args)
        {
            // The bet is inserted into the localized text with string.Format.
            string text = string.Format(TextManager.GetString("notEnoughMoney"), Settings.Values.OnlineBet);

            Message.Show(text, TextManager.GetString("Back"));
            Message.OnClick += Message_OnClick;
        }

        private void Message_OnClick()
        {
            ChangeState(Ready.Name);
        }

        public override void OnEscape()
        {
            Message_OnClick();
        }

        /// <summary>
        /// Hides the message and removes the handler, so re-entering this state does not add it
        /// twice.
        /// </summary>
        public override void OnExit(string newState)
        {
            Message.Hide();
            Message.OnClick -= Message_OnClick;
        }
    }

    private class Play : OnlineStateBase, IOnlineState
    {
        public const string Name = "Play";
        private bool isActive = false;

        /// <summary>
        /// Photon handlers are attached once here, when Awake builds the state, not in OnEnter, so
        /// they stay attached in other states until the game start removes them.
        /// </summary>
        public Play(OnlineController onlineController)
        {
            controller = onlineController;
            Photon.OnConnectStateChange += Photon_OnConnectStateChange;
            Photon.OnResponse           += OnResponsePhoton;
        }
        
        public override string GetName { get { return Name; }}
        
        public override void OnEnter(string oldState, object args)
        {
            Message.Show(TextManager.GetString("connectMaster"), TextManager.GetString("Back"));
            Message.OnClick += OnMessageClick;
            Photon.Connect();
        }

        /// <summary>
        /// Only the message handler is removed; the Photon handlers stay attached.
        /// </summary>
        public override void OnExit(string newState)
        {
            Message.OnClick -= OnMessageClick;
        }

        /// <summary>
        /// Cancel disconnects from Photon, hides the message and returns to Ready.
        /// </summary>
        private void OnMessageClick()
        {
            Photon.SendDisconnect();
            Message.Hide();
            ChangeState(Ready.Name);
        }

        private void Photon_OnConnectStateChange(PhotonStateConnect stateConnect, PhotonStateWork stateWork)
        {
            // Once the master connection is up, the search request is sent with the bet passed as
            // its argument.
            if (stateWork == PhotonStateWork.Master && stateConnect == PhotonStateConnect.Connected){
                Photon.Send("1|9|5|2|{0}", Settings.Values.OnlineBet);
                Message.TextMessage = TextManager.GetString("waitForSearch");
            }
        }

        private void OnResponsePhoton(string data)
        {
            // Fields are pipe-separated: args[0] is a code and args[1] is "1" on success. The
            // checks are separate ifs, but each code matches at most one of them.
            string[] args = data.Split('|');

            // Code 1 replaces Room with a new RoomData, or null on failure; later codes write into
            // that Room.
            if (args[0] == "1")
                Mahjong.Model.Model.Online.Room = OnSocketCreate(args, new RoomData());

            if (args[0] == "52" && args[1] == "1"){
                OnSocketRoomCreate(args, Mahjong.Model.Model.Online.Room);
                Message.TextMessage = TextManager.GetString("roomCreate");
            }

            if (args[0] == "53" && args[1] == "1"){
                OnSocketRoomFilling(args, Mahjong.Model.Model.Online.Room);
                Message.TextMessage = TextManager.GetString("waitForSearch");
            }

            if (args[0] == "57" && args[1] == "1")
                OnSocketRoomCompleted(args, Mahjong.Model.Model.Online.Room);

            if (args[0] == "60" && args[1] == "1"){
                OnSocketReady(args, Mahjong.Model.Model.Online.Room);
                Message.TextMessage = TextManager.GetString("waitReadyRival");
            }

            if (args[0] == "30" && args[1] == "1"){
                OnSocketGameStart(args, Mahjong.Model.Model.Online.Room);
                
                Message.TextMessage = TextManager.GetString("gameCompleted");
                Message.IsShowButton = false;
            }
        }

        /// <summary>
        /// Reads filled count, size and own index, then comma lists of names and avatars, and makes
        /// one ready flag per seat. For example, "52|1|1|2|0|a,b|x,y" gives size 2, index 0 and
        /// names a and b.
        /// </summary>
        private void OnSocketRoomCreate(string[] args, RoomData room)
        {
            room.RoomFilled = int.Parse(args[2]);
            room.RoomSize   = int.Parse(args[3]);
            room.MyIndex    = int.Parse(args[4]);
            room.Ready      = new bool[room.RoomSize];
            room.UserNames  = args[5].Split(',');
            room.UserAvatars= args[6].Split(',');
        }

        /// <summary>
        /// When more than one player fills every seat, the count drops by one, so 2 of 2 becomes 1.
        /// The seat at args[3] then has its name and avatar cleared in the arrays set up by room
        /// creation.
        /// </summary>
        private void OnSocketRoomFilling(string[] args, RoomData room)
        {
            room.MyIndex    = int.Parse(args[2]);
            var index       = int.Parse(args[3]);
            room.RoomSize   = int.Parse(args[4]);
            room.RoomFilled = int.Parse(args[5]);

            // Логика раннего создания игры, когда выстроилась определённая очередь
            if(room.RoomFilled > 1 && room.RoomSize == room.RoomFilled)
                room.RoomFilled--;

            room.UserAvatars[index] = string.Empty;
            room.UserNames[index]   = string.Empty;
        }

        /// <summary>
        /// Replaces names and avatars, stores the wait value from args[5], then reports ready for
        /// this player's own seat.
        /// </summary>
        private void OnSocketRoomCompleted(string[] args, RoomData room)
        {
            room.MyIndex    = int.Parse(args[2]);
            room.ReadyWait  = int.Parse(args[5]);
            room.UserNames  = args[3].Split(',');
            room.UserAvatars= args[4].Split(',');

            Photon.SendReady(room.MyIndex);
        }

        /// <summary>
        /// args[3] holds one '0' or '1' per seat; with two seats, "10" marks only seat 0 ready. It
        /// must be at least Ready.Length characters long.
        /// </summary>
        private void OnSocketReady(string[] args, RoomData room)
        {
            for (int i = 0; i < room.Ready.Length; i++)
                room.Ready[i] = ( args[3][i] == '1' );
        }

        /// <summary>
        /// On success Created reads the room fields; room type "1" creates the Photon room, any
        /// other type joins it.
        /// </summary>
        private RoomData OnSocketCreate(string[] args, RoomData room)
        {
            if(args[1] == "1"){
                room.Created(args);

                if(room.RoomType == "1")
                    Photon.RoomCreate(room.Id, room.Address, room.NameServer);
                else
                    Photon.RoomJoin(room.Id, room.Address, room.NameServer);
            }
            else
                room = null;

            return room;
        }

        /// <summary>
        /// Registers the Photon controller under "photon", copies the match start fields as
        /// strings, enables queueing and detaches both handlers before loading the Game scene.
        /// </summary>
        private void OnSocketGameStart(string[] args, RoomData room)
        {
            ComponentsDontDestroy.Add("photon", PhotonController.instance);

            room.coords     = args[2];
            room.tiles      = args[3];
            room.seed       = args[4];
            room.index      = args[5];
            room.step       = args[6];

            Photon.QueueEnable = true;
            Photon.OnConnectStateChange -= Photon_OnConnectStateChange;
            Photon.OnResponse           -= OnResponsePhoton;

            ViewManager.SetFore(Settings.View.TimeBlackoutSceneSwitching, 1f);
            ViewManager.SwitchScene("Game", Settings.View.TimeBlackoutSceneSwitching);
        }
    }

    /// <summary>
    /// Adds button-message handling to the shared state interface.
    /// </summary>
    private interface IOnlineState : IState
    {
        void ButtonClick(string message);
    }
}
