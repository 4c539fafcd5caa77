/*
 * Drives the lobby menu through a small state machine. Awake enters a temporary Init state,
 * registers Ready, makes sure a WebManager exists under parent and sends the server init when
 * needed. Update passes frame time and Escape presses to the active state, and OnButtonClick
 * passes UI messages to it. Init fades the views in and hands over to Ready on its first Update.
 * Ready turns button messages into scene switches or quitting. Start waits half a second, then
 * loads the tile collections if they are not loaded yet.
 */
using UnityEngine;
using System.Collections.Generic;


public class LobbyController : MonoBehaviour
{
    public GameObject parent;
    public LobbyViewManager viewManager;

    /// <summary>
    /// Holds only Ready. Init is built directly in Awake and is never looked up here.
    /// </summary>
    Dictionary<string, ILobbyState> states;
    ILobbyState activeState;
    

    /// <summary>
    /// OnExit runs before the swap and OnEnter after it, so the new state gets the old state's
    /// name. A name missing from states makes the lookup throw after OnExit has already run.
    /// </summary>
    public void ChangeState(string newState, object args)
    {
        string oldState = activeState.GetName;

        activeState.OnExit(newState);
        activeState = states[newState];
        activeState.OnEnter(oldState, args);
    }

    public void OnButtonClick(string message)
    {
        activeState.ButtonClick(message);
    }
    
    private void Awake()
    {
        states = new Dictionary<string, ILobbyState>();
        states.Add(LobbyReady.Name, new LobbyReady(this));
        // Entered directly rather than through ChangeState, because there is no previous state to
        // exit. oldState is therefore null.
        activeState = new Init(this);
        activeState.OnEnter(null, null);

        if (WebManager.instance == null)
        {
            GameObject webManager = new GameObject("Web manager", typeof(WebManager));
            webManager.transform.SetParent(parent.transform);
        }

        // The server registration goes out once per run; InitResponse sets the flag only after a
        // reply, so a failed request is retried on the next menu load.
        if (!Mahjong.Model.Model.Values.SendInit)
        {
            WebManager.instance.Init(InitResponse);
        }

        TextManager.GetInstance();
    }

    private void InitResponse(ResponseInit response)
    {
        // Takes the server username only when no first name is stored, so a name that is already
        // set is kept.
        if (Mahjong.Settings.Social.FirstName.Length == 0)
        {
            Mahjong.Settings.Social.FirstName = response.username;
        }

        Mahjong.Model.Model.Values.SendInit = true;
    }

    System.Collections.IEnumerator Start()
    {
        // Waits half a second before loading. The IsInit check stops the load from starting again
        // on later lobby visits.
        yield return new WaitForSeconds(0.5f);
        if (!TileCollectionManager.IsInit)
            StartCoroutine(TileCollectionManager.LoadAsync());
    }
    
    void Update()
    {
        activeState.OnUpdate(Time.deltaTime);
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            activeState.OnEscape();
        }
    }

    class LobbyStateBase : ILobbyState
    {
        protected LobbyController controller;

        protected LobbyViewManager ViewManager { get { return controller.viewManager; } }

        /// <summary>
        /// Returns null unless a subclass overrides it. This is the value ChangeState passes on as
        /// oldState.
        /// </summary>
        public virtual string GetName { get { return null; } }

        protected void ChangeState(string state)
        {
            ChangeState(state, null);
        }

        protected void ChangeState(string state, object args)
        {
            // Logs every transition as a warning so state changes show up in the console.
            Debug.LogWarning(" --- " + state + " --- ");
            controller.ChangeState(state, args);
        }

        public virtual void OnEnter(string oldState, object args) { }

        public virtual void OnUpdate(float deltaTime) { }

        public virtual void OnEscape() { }

        public virtual void OnExit(string newState) { }

        public virtual void ButtonClick(string message) { }
    }

    class Init : LobbyStateBase
    {
        public const string Name = "Init";

        public Init(LobbyController lobbyController)
        {
            this.controller = lobbyController;
        }

        public override string GetName { get { return Name; } }

        public override void OnEnter(string oldState, object args)
        {
            ViewManager.SetFore(0.5f, 0, null);
            ViewManager.SetBack(0.5f, 0, null);
        }

        /// <summary>
        /// Init lasts for one frame, because its first update switches to Ready.
        /// </summary>
        public override void OnUpdate(float deltaTime)
        {
            ChangeState(LobbyReady.Name);
        }
    }
    
    class LobbyReady : LobbyStateBase
    {
        public const string Name = "Ready";

        public LobbyReady(LobbyController lobbyController)
        {
            this.controller = lobbyController;
        }
        
        public override string GetName { get { return Name; } }

        public override void OnEscape()
        {
            Application.Quit();
        }

        public override void OnEnter(string oldState, object args)
        {
        }

        /// <summary>
        /// Messages that match no case do nothing, but the button sound still plays. "quit" goes
        /// through the same path as Escape.
        /// </summary>
        public override void ButtonClick(string message)
        {
            switch (message)
            {
                case "shop":
                    GotoScene("Social");
                    break;
                case "single":
                    GotoScene("Maps");
                    break;
                case "online":
                    GotoScene("Online");
                    break;
                case "quit":
                    OnEscape();
                    break;
            }
            SoundController.instance.PlayButton();
        }

        private void GotoScene(string nameScene)
        {
            // The foreground fade and the scene switch use the same blackout duration from
            // settings.
            ViewManager.SetFore(Mahjong.Settings.View.TimeBlackoutSceneSwitching, 1, null);
            ViewManager.SwitchScene(nameScene, Mahjong.Settings.View.TimeBlackoutSceneSwitching);
        }
    }

    /// <summary>
    /// Adds button handling to the shared IState lifecycle.
    /// </summary>
    interface ILobbyState: IState
    {
        void ButtonClick(string message);
    }


}
