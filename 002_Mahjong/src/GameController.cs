/*
 * Runs one Mahjong board scene as a state machine keyed by strings. GameController holds a
 * dictionary of nested IGameState objects. It forwards Unity's Update, the Escape key, and clicks
 * from the field, buttons, menu and totem panel to whichever state is active. Each state reaches
 * the shared managers and view components through the GameStateBase properties, and moves on by
 * calling ChangeState with a registered name and an optional argument. A single game runs Init,
 * GameStart and GamePlay, then GameOverSingle and GameFinish, with GamePause, GameNoMoves,
 * GameAuto, WaitScramble and GameRestart as detours. When Model.Online is set, InitOnline,
 * GameRival, GameOverOnline and WaitOver are registered as well, and OnlineInterpreter turns local
 * moves into PhotonController messages and applies the rival's replies to MahjongOnlineManager.
 */
using Facebook.Unity;
using Mahjong;
using Mahjong.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The public fields are scene references. They must be assigned before Awake, because the state
/// constructors run there and subscribe to events on several of these components.
/// </summary>
public class GameController : MonoBehaviour
{
    public AssetsLoader assetsLoader;
    public AdMobBanner adBanner;
    public FieldManager fieldManager;
    public MessageNoMove messageNoMoves;
    public MessageNoMove messageWaitInternet;
    public GameOverComponent messageGameOver;
    public GameViewManager viewManager;
    public ButtonsComponent buttons;
    public GameMenuComponent menu;
    public TotemsPanel totems;
    public TableComponent table;
    public GameDashboard dashboard;
    public PlayersSwitchComponent playersSwitch;

    /// <summary>
    /// Init and InitOnline replace this with a new instance each time they are entered, restarts
    /// included. States therefore read it through the SingleManager property on every use instead
    /// of keeping their own copy.
    /// </summary>
    MahjongSingleManager singleManager;
    /// <summary>
    /// Only InitOnline assigns this, so it stays null in single mode, and every path that reads it
    /// is guarded by IsOnline or runs in a state registered only online.
    /// </summary>
    MahjongOnlineManager onlineManager;
    /// <summary>
    /// Keyed by each state's Name constant. GameOverSingle and GameOverOnline both use the key
    /// "GameOver", and only one of them is added per mode, so either constant reaches the state
    /// registered for the current mode.
    /// </summary>
    Dictionary<string, IGameState> states;
    IGameState activeState;
    OnlineInterpreter onlineInterpreter;
    bool isOnline;
    /// <summary>
    /// Every scramble seed is drawn from here through GetRandom. The same seed is sent to the
    /// rival, so the mirrored board can repeat the scramble.
    /// </summary>
    System.Random random;

    /// <summary>
    /// Adds the four input callbacks to the IState lifecycle. AddingEvents routes each UI event to
    /// the matching method on the active state.
    /// </summary>
    private interface IGameState : IState
    {
        void OnFieldClick(Tile tile);
        void OnButtonClick(string message);
        void OnMenuClick(string message);
        void OnTotemClick(int idTotem);
    }

    /// <summary>
    /// Supplies no-op handlers, so a state overrides only the inputs it reacts to and silently
    /// ignores the rest. It also exposes the controller's members as properties. Each subclass
    /// constructor must set controller before touching any property.
    /// </summary>
    private class GameStateBase : IGameState
    {
        protected const float TimeCurtainShow = 0.4f;
        protected GameController controller;
        protected int GetRandom()
        {
            return controller.random.Next();
        }
        protected AssetsLoader AssetsLoader { get { return controller.assetsLoader; } }
        protected FieldManager Field { get { return controller.fieldManager; } }
        protected MahjongSingleManager SingleManager { get { return controller.singleManager; } }
        protected MahjongOnlineManager OnlineManager { get { return controller.onlineManager; } }
        protected GameViewManager ViewManager { get { return controller.viewManager; } }
        protected ButtonsComponent Buttons { get { return controller.buttons; } }
        protected GameMenuComponent Menu { get { return controller.menu; } }
        protected TotemsPanel Totems { get { return controller.totems; } }
        protected GameDashboard Dashboard { get { return controller.dashboard; } }
        protected OnlineInterpreter Interpreter { get { return controller.onlineInterpreter; } }
        protected PlayersSwitchComponent PlayersSwitch { get { return controller.playersSwitch; } }
        protected bool IsOnline { get { return controller.isOnline; } }
        /// <summary>
        /// Convenience overload for moves that carry no argument.
        /// </summary>
        protected void ChangeState(string state)
        {
            ChangeState(state, null);
        }
        /// <summary>
        /// Logs the target and delegates to GameController.ChangeState. That method throws
        /// KeyNotFoundException for a name the current mode did not register.
        /// </summary>
        protected void ChangeState(string state, object args)
        {
            Debug.LogWarning(" --- " + state + " --- ");
            controller.ChangeState(state, args);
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
        public virtual void OnFieldClick(Tile tile)
        {
        }

        public virtual void OnButtonClick(string message)
        {
        }

        public virtual void OnMenuClick(string message)
        {
        }

        public virtual void OnTotemClick(int idTotem)
        {
        }

        /// <summary>
        /// The value returned here becomes oldState for the next state's OnEnter. Each concrete
        /// state overrides it with its Name, which GamePause, GameFinish and GameRival compare
        /// against.
        /// </summary>
        public virtual string GetName { get { return null; } }
    }

    /// <summary>
    /// Plays hint moves automatically while PlayData.AutorunPower lasts. It makes one move on entry
    /// and another each time Settings.View.IntervalAutoplay elapses, then returns to GamePlay or
    /// leaves for game over or no moves.
    /// </summary>
    private class GameAuto : GamePlayBase, IGameState
    {
        public new const string Name = "GameAuto";

        float counterTime;
        bool isActive;
        /// <summary>
        /// init makes the OnGameOver subscription happen once for the life of this object, even
        /// though OnEnter runs on every visit. isActive drops game-over events that arrive while
        /// another state is current.
        /// </summary>
        bool init;
        public GameAuto(GameController gameController) : base()
        {
            controller = gameController;
        }

        public override string GetName { get { return GameAuto.Name; } }

        public override void OnEnter(string oldState, object args)
        {
            isActive = true;
            if (IsOnline)
            {
                OnEnterOnline(oldState, args);
                // A match already over has left for its game over: no move is run.
                if (OnlineManager.IsGameOver)
                {
                    return;
                }
            }
            Dashboard.IsPlaying = true;
            counterTime = 0;
            Autorun();
        }

        private void OnEnterOnline(string oldState, object args)
        {
            if (!init)
            {
                OnlineManager.OnGameOver += OnlineManager_OnGameOver;
                init = true;
            }
            // ChangeState runs nested inside this call, and it has already swapped the active
            // state when control returns here. That is why OnEnter checks IsGameOver again and
            // returns.
            if (OnlineManager.IsGameOver)
            {
                ChangeState(GameOverOnline.Name);
                return;
            }
        }

        private void OnlineManager_OnGameOver(OnlineOverData overData)
        {
            if (isActive)
            {
                ChangeState(GameOverOnline.Name, overData);
            }
        }

        public override void OnButtonClick(string message)
        {
            // Both "escape" and "menu" pause with GameAuto.Name as the callback, so closing the
            // menu resumes autoplay.
            if (message == "escape" || message == "menu")
            {
                ChangeState(GamePause.Name, GameAuto.Name);
            }
        }

        public override void OnEscape()
        {
            ChangeState(GamePause.Name, GameAuto.Name);
        }

        public override void OnUpdate(float deltaTime)
        {
            counterTime += deltaTime;
            // Subtracting the interval instead of zeroing the counter keeps the remainder. For
            // example, with an interval of 0.5 and frames of 0.3, the counter reads 0.3, then 0.6,
            // which runs a move and leaves 0.1, then 0.4, then 0.7.
            if (counterTime > Settings.View.IntervalAutoplay)
            {
                counterTime -= Settings.View.IntervalAutoplay;
                Autorun();
            }
            // The single manager's Update still runs every frame, as it does in GamePlay.
            SingleManager.Update(deltaTime);
        }
        public override void OnExit(string newState)
        {
            isActive = false;
            Dashboard.IsPlaying = false;
        }

        private void Autorun()
        {
            GamePlayData data = SingleManager.PlayData;
            // The post-decrement means entering with power 3 runs moves while the counter reads 3,
            // 2 and 1; the third move leaves 0 and returns to GamePlay. Entering with 0 runs
            // nothing and leaves -1.
            if (data.AutorunPower-- > 0)
            {
                TilePair pair = SingleManager.Field.GetHint();
                if (pair != null)
                {
                    // The hint's first tile becomes the selection, so RunMove plays it against
                    // TileB exactly as if the player had clicked both tiles.
                    SingleManager.PlayData.TileSelected = pair.TileA;
                    Field.Select(pair.TileA);
                    PlayResult result = RunMove(pair.TileB);
                    // This test reads PlayData.PlayResult, while the won and no-move branches
                    // below test the value RunMove returned.
                    if ((SingleManager.PlayData.PlayResult & PlayResult.ValidMove) == PlayResult.ValidMove)
                    {
                        SingleManager.Run(pair);
                        Dashboard.Run();
                        if (IsOnline)
                        {
                            // Sends the same pair to the rival, identified by point indexes.
                            Interpreter.Play(pair.TileA, pair.TileB);
                        }
                    }
                    if ((result & PlayResult.Won) > 0)
                    {
                        PlayeResultWon();
                    }
                    else if ((result & PlayResult.TileNotFound) > 0)
                    {
                        ChangeState(GameNoMoves.Name);
                    }
                    // Power running out returns to normal play, once a won or stuck board is ruled out.
                    else if (SingleManager.PlayData.AutorunPower <= 0)
                    {
                        ChangeState(GamePlay.Name);
                    }
                }
                else
                {
                    // With no hint pair the board goes to GameNoMoves. The power for this call has
                    // already been decremented by then.
                    ChangeState(GameNoMoves.Name);
                }
            }
        }

        /// <summary>
        /// Online with the connection Ok, the state returns to GamePlay. GamePlay's entry check
        /// sees the win and stays put until the game-over event arrives. If the connection is not
        /// Ok it waits in WaitOver instead; offline the win goes straight to GameOverSingle.
        /// </summary>
        private void PlayeResultWon()
        {
            if (IsOnline)
            {
                if (controller.onlineInterpreter.StateConnect == PhotonStateConnect.Ok)
                {
                    ChangeState(GamePlay.Name);
                }
                else
                {
                    ChangeState(WaitOver.Name);
                }
            }
            else
            {
                ChangeState(GameOverSingle.Name);
            }
        }
    }

    /// <summary>
    /// The terminal state of the scene. Online it sends a disconnect; offline it may record when an
    /// unfinished game ended. It then shows the banner and fades out to the "Online" or "Maps"
    /// scene.
    /// </summary>
    private class GameFinish : GameStateBase, IGameState
    {
        public new const string Name = "GameFinish";
        public GameFinish(GameController gameController) : base()
        {
            controller = gameController;
        }

        public override string GetName { get { return GameFinish.Name; } }
        public override void OnEnter(string oldState, object args)
        {
            if (IsOnline)
            {
                controller.onlineInterpreter.QuitGame();
            }
            else
            {
                // The time is stored only when leaving without a finished single game, with lives
                // below LivesBase and no time stored yet. An earlier stamp is therefore never
                // overwritten.
                if (oldState != GameOverSingle.Name && Model.Values.Lives < Model.Values.LivesBase && Model.Values.TimeLastGame == 0)
                {
                    Model.Values.TimeLastGame = DateTime.Now.ToBinary();
                }
            }
            if (AdsController.Main != null)
            {
                AdsController.Main.adMob.Show();
            }
            // The foreground fade and the scene switch take the same duration,
            // TimeBlackoutSceneSwitching.
            ViewManager.SetFore(Settings.View.TimeBlackoutSceneSwitching, 1, null);
            ViewManager.SwitchScene(IsOnline ? "Online" : "Maps", Settings.View.TimeBlackoutSceneSwitching);
        }
    }

    /// <summary>
    /// The online result screen. A win awards 45 coins; the board is hidden, and the match result
    /// appears once hiding finishes. "next" or Escape leaves through GameFinish.
    /// </summary>
    private class GameOverOnline : GameStateBase, IGameState
    {
        public new const string Name = "GameOver";
        protected GameOverComponent Message { get { return controller.messageGameOver; } }
        bool isActive;
        RewardData rewardData;

        public GameOverOnline(GameController gameController) : base()
        {
            isActive = false;
            controller = gameController;
            // These subscriptions are made once and last for the scene. isActive stops
            // Field.OnHidden from opening this message when another state, such as GameRestart,
            // hides the field.
            Message.OnClick += MessageClick;
            Field.OnHidden += OnFieldHidden;
        }

        public override string GetName { get { return GameOverOnline.Name; } }

        public override void OnEnter(string oldState, object args)
        {
            isActive = true;
            controller.adBanner.Hide();
            if (OnlineManager.OverData.IsWin)
            {
                Model.Values.Coins += 45;
            }
            // With no tiles left the hide is skipped and the handler is called directly, so the
            // result still appears.
            if (SingleManager.Field.Tiles.Count > 0)
            {
                Field.Hide();
            }
            else
            {
                OnFieldHidden();
            }
        }

        public override void OnExit(string newState)
        {
            isActive = false;
        }

        public override void OnEscape()
        {
            MessageClick("next");
        }

        public void OnFieldHidden()
        {
            if (isActive)
            {
                ViewManager.SetBack(TimeCurtainShow, TimeCurtainShow, null);
                Message.ShowOnline(OnlineManager.OverData);
            }
        }

        private void MessageClick(string message)
        {
            if (message == "next")
            {
                ChangeState(GameFinish.Name);
            }
        }
    }

    /// <summary>
    /// The single-game result screen. It returns a life, computes the reward, hides the board,
    /// shows the score once the hide finishes, and shows the prize once that message reports it has
    /// been shown.
    /// </summary>
    private class GameOverSingle : GameStateBase, IGameState
    {
        public new const string Name = "GameOver";
        protected GameOverComponent Message { get { return controller.messageGameOver; } }
        bool isActive;
        RewardData rewardData;
        public GameOverSingle(GameController gameController) : base()
        {
            isActive = false;
            controller = gameController;
            Message.OnClick += MessageClick;
            Message.OnShowed += MessageShowed;
            Field.OnHidden += OnFieldHidden;
        }

        public override string GetName { get { return GameOverSingle.Name; } }

        public override void OnEnter(string oldState, object args)
        {
            isActive = true;
            // One life comes back after a finished game, capped at LivesBase and skipped in
            // infinite mode. For example, with LivesBase 5, Lives 3 becomes 4, while 5 stays 5.
            if (Model.Values.Lives < Model.Values.LivesBase && !Model.Values.IsInfinity)
            {
                Model.Values.Lives++;
            }
            controller.adBanner.Hide();
            // The reward is computed on entry and kept in rewardData until MessageShowed passes it
            // to ShowPrize.
            rewardData = SingleManager.GameOver();
            // Deactivating the dashboard here comes before the field is hidden.
            Dashboard.IsActive = false;
            if (SingleManager.Field.Tiles.Count > 0)
            {
                Field.Hide();
            }
            else
            {
                OnFieldHidden();
            }
        }

        public override void OnExit(string newState)
        {
            isActive = false;
        }

        public override void OnEscape()
        {
            MessageClick("next");
        }

        /// <summary>
        /// isActive keeps this shared Field.OnHidden handler from opening the message when the
        /// field is hidden by another state.
        /// </summary>
        public void OnFieldHidden()
        {
            if (isActive)
            {
                ViewManager.SetBack(TimeCurtainShow, TimeCurtainShow, null);
                Message.ShowSingle(SingleManager.PlayData);
            }
        }

        void MessageClick(string message)
        {
            if (message == "next")
            {
                ChangeState(GameFinish.Name);
            }
        }

        private void MessageShowed()
        {
            Message.ShowPrize(rewardData);
        }
    }

    /// <summary>
    /// The online replacement for Init, registered under Init.Name. It builds a one-level map from
    /// the room data, creates both managers, wires rival events to the players switch, and charges
    /// the bet. It inherits Init.OnUpdate, so the next frame moves to GameStart.
    /// </summary>
    private class InitOnline : Init, IGameState
    {
        public InitOnline(GameController gameController) : base(gameController)
        {
        }

        public override void OnEnter(string oldState, object args)
        {
            // The IsInit checks skip loading tiles and rewards when that has already been done,
            // for instance on a restart.
            if (!Model.Games.IsInit)
            {
                Model.Games.Init(AssetsLoader.GetTiles());
            }
            if (!Model.Reward.IsInit)
            {
                Model.Reward.Init(AssetsLoader.GetRewards());
            }
            GameMap map = new GameMap(0, 0, "online");
            GameLevel level = new GameLevel(0, map);
            LevelInit(map, level);
            // Both managers receive the same level and map objects, so the player's board and the
            // rival's mirror start from the same tile types and points.
            controller.onlineManager = new MahjongOnlineManager(level, map);
            controller.singleManager = new MahjongSingleManager(level, map);
            controller.onlineManager.Initialization();
            PlayersSwitch.LevelRival = 0;
            PlayersSwitch.LevelPlayer = 0;
            // Connection and disconnect events, the rival's completion and the player's own
            // completion are all forwarded to the players switch.
            OnlineManager.OnDisconect += (a, b) => { PlayersSwitch.Disconnect(a, b); };
            OnlineManager.OnStateConnect += state => { PlayersSwitch.ChangeConnectState(state); };
            OnlineManager.OnFieldChange += compl => { PlayersSwitch.LevelRival = compl; };
            SingleManager.OnFieldChange += compl => { PlayersSwitch.LevelPlayer = compl; };
            Menu.OnlineState = true;
            // The bet is charged here and the coin count is floored at zero. For example, with 5
            // coins and a bet of 10, the balance becomes -5 and is then set to 0.
            Model.Values.Coins -= Settings.Values.OnlineBet;
            if (Model.Values.Coins < 0)
            {
                Model.Values.Coins = 0;
            }

            SetPlayersInfo(Model.Online.Room);
            ComponentsDontDestroy.Remove("photon");
        }

        /// <summary>
        /// Copies the room's tile types into a TileTypeCollection and builds one Point from each
        /// run of three consecutive characters of room.coords. A 9-character string gives 3 points,
        /// whose order defines the point indexes used on the wire.
        /// </summary>
        void LevelInit(GameMap map, GameLevel level)
        {
            map.levels = new GameLevel[] { level };
            int[] tileTypes = new int[Model.Online.Room.tiles.Length];
            for (int i = 0; i < tileTypes.Length; i++)
            {
                tileTypes[i] = Model.Online.Room.tiles[i];
            }
            level.Init("2.0, 1", new TileTypeCollection(tileTypes));
            string coords = Model.Online.Room.coords;
            Point[] points = new Point[coords.Length / 3];
            for (int charIndex = 0, index = 0; charIndex < coords.Length; charIndex += 3, index++)
            {
                points[index] = new Point(coords[charIndex], coords[charIndex + 1], coords[charIndex + 2]);
            }
            level.Points = points;
        }

        /// <summary>
        /// Assumes a two-player room. The local player sits at MyIndex and the rival at the other
        /// of 0 and 1, so MyIndex 1 puts names and avatars at index 1 first and index 0 second.
        /// </summary>
        void SetPlayersInfo(RoomData Room)
        {
            int index = Model.Online.Room.MyIndex;
            int other = index == 0 ? 1 : 0;
            PlayersSwitch.SetNames(Room.UserNames[index], Room.UserNames[other]);
            PlayersSwitch.SetAvatars(Room.UserAvatars[index], Room.UserAvatars[other]);
            PlayersSwitch.IsShowPlayer = true;
        }
    }

    /// <summary>
    /// The single-mode entry state. It loads tile and reward data if needed, falls back to the
    /// first map and level when none is chosen, and creates a fresh MahjongSingleManager for the
    /// current level.
    /// </summary>
    private class Init : GameStateBase, IGameState
    {
        public new const string Name = "Init";
        public Init(GameController gameController) : base()
        {
            controller = gameController;
        }

        public override string GetName { get { return Init.Name; } }

        public override void OnEnter(string oldState, object args)
        {
            if (!Model.Games.IsInit)
            {
                Model.Games.Init(AssetsLoader.GetTiles());
            }
            if (!Model.Reward.IsInit)
            {
                Model.Reward.Init(AssetsLoader.GetRewards());
            }
            InitForDevelop();
            controller.singleManager = new MahjongSingleManager(Model.Games.CurrentLevel, Model.Games.CurrentMap);
        }
        /// <summary>
        /// Runs on the first frame after entry rather than in OnEnter. It starts both curtains
        /// fading to 0 over half a second and moves to GameStart.
        /// </summary>
        public override void OnUpdate(float deltaTime)
        {
            ViewManager.SetFore(0.5f, 0, null);
            ViewManager.SetBack(0.5f, 0, null);
            ChangeState(GameStart.Name);
        }

        /// <summary>
        /// Fills in only what is missing, so a map and level chosen earlier in Model.Games are
        /// kept.
        /// </summary>
        private void InitForDevelop()
        {
            if (Model.Games.CurrentMap == null)
            {
                Model.Games.CurrentMap = Model.Games.maps[0];
            }
            if (Model.Games.CurrentLevel == null)
            {
                Model.Games.CurrentLevel = Model.Games.CurrentMap.levels[0];
            }
        }
    }

    /// <summary>
    /// Shown when no pair is playable. It offers a rewarded ad that scrambles for free and accepts
    /// only the Scramble and Undo totems, both of which return to GamePlay. Online it listens for
    /// OnGameOver only while active, removing the handler on exit.
    /// </summary>
    private class GameNoMoves : GameStateBase, IGameState
    {
        public new const string Name = "GameNoMoves";
        private bool isActive;

        protected MessageNoMove Message { get { return controller.messageNoMoves; } }

        public GameNoMoves(GameController gameController) : base()
        {
            controller = gameController;
            Message.OnClick += MessageClick;
        }

        public override string GetName { get { return GameNoMoves.Name; } }

        public override void OnEnter(string oldState, object args)
        {
            isActive = true;
            ViewManager.SetBack(GameNoMoves.TimeCurtainShow, GameNoMoves.TimeCurtainShow, null);
            // The ad option is decided by whether an ad is loaded at the moment of entry.
            Message.Show(TextManager.GetString("NoAvailableMoves"), IsAdsAvailable);
            if (IsOnline)
            {
                OnlineManager.OnGameOver += OnlineManager_OnGameOver;
            }
        }

        private void OnlineManager_OnGameOver(OnlineOverData obj)
        {
            ChangeState(GameOverOnline.Name);
        }

        public override void OnEscape()
        {
            CallMenu();
        }

        public override void OnExit(string newState)
        {
            isActive = false;
            ViewManager.SetBack(GameNoMoves.TimeCurtainShow, 0, null);
            Message.Hide();
            if (IsOnline)
            {
                OnlineManager.OnGameOver -= OnlineManager_OnGameOver;
            }
        }

        public override void OnButtonClick(string message)
        {
            if (message == "menu")
            {
                CallMenu();
            }
        }

        public override void OnTotemClick(int idTotem)
        {
            // The same id indexes Model.Totems and the totem panel. A totem that is disabled or
            // unavailable changes nothing, not even the panel.
            Totem totem = Model.Totems[idTotem];
            if (totem.Enable && totem.Available)
            {
                switch (totem.totemType)
                {
                    // Time and hint totems do nothing on a blocked board, though the panel refresh
                    // below still runs for them.
                    case TotemType.TimeSlow:
                    case TotemType.TimeStop:
                    case TotemType.TimeAdd:
                    case TotemType.Hint:
                        break;
                    case TotemType.Scramble:
                        Scramble(totem);
                        break;
                    case TotemType.Undo:
                        Undo(totem);
                        break;
                }
                Totems[idTotem].CurrentTotem = totem;
            }
        }

        private void Undo(Totem totem)
        {
            // Undo needs more than one removed tile. When that doesn't hold, the totem
            // is neither spent nor changes state.
            if (SingleManager.Field.RemovedTiles.Count > 1)
            {
                totem.Get();
                TilePair pair = SingleManager.Undo();
                Field.Undo(pair);
                // Marking the result ValidMove matters because GamePlay.OnEnter re-checks
                // PlayData.PlayResult. A stale no-move result would send the board straight back
                // here.
                SingleManager.PlayData.PlayResult = PlayResult.ValidMove;
                Dashboard.Undo();
                if (IsOnline)
                {
                    Interpreter.Undo(pair);
                }
                Field.Backlight = Model.Values.Backlight;
                ChangeState(GamePlay.Name);
            }
        }

        /// <summary>
        /// Unlike Undo, this spends the totem unconditionally. It reshuffles with a new seed,
        /// mirrors the scramble to the rival when online, and returns to GamePlay.
        /// </summary>
        void Scramble(Totem totem)
        {
            totem.Get();
            int seed = GetRandom();
            SingleManager.Scramble(seed, out TilePair pair);
            Field.Scramble(SingleManager.Field, Model.Values.Backlight);
            if (IsOnline)
            {
                Interpreter.Scramble(seed, pair);
            }
            ChangeState(GamePlay.Name);
        }

        /// <summary>
        /// Any message from the dialog counts as a request to watch an ad. Nothing happens when no
        /// ad is loaded.
        /// </summary>
        void MessageClick(string message)
        {
            if (IsAdsAvailable)
            {
                AdsController.Main.unityAds.Show(() =>
                {
                    // The ad completes later. If the player has left this state in the meantime,
                    // the free scramble is dropped.
                    if (isActive)
                    {
                        int seed = GetRandom();
                        SingleManager.Scramble(seed, out TilePair pair);
                        Field.Scramble(SingleManager.Field, Model.Values.Backlight);
                        if (IsOnline)
                        {
                            Interpreter.Scramble(seed, pair);
                        }
                        ChangeState(GamePlay.Name);
                    }
                });
            }
        }
        /// <summary>
        /// True only when the ads controller exists and its ad is loaded.
        /// </summary>
        bool IsAdsAvailable
        {
            get { return AdsController.Main != null && AdsController.Main.unityAds.IsLoaded; }
        }

        void CallMenu()
        {
            ChangeState(GamePause.Name, GameNoMoves.Name);
        }
    }

    /// <summary>
    /// Shows the menu over a paused field and returns to the state that opened it. "continue" only
    /// hides the menu; the actual return happens when the menu later reports "hidden".
    /// </summary>
    private class GamePause : GameStateBase, IGameState
    {
        public new const string Name = "GamePause";
        private string callback;

        public GamePause(GameController gameController) : base()
        {
            controller = gameController;
        }

        public override string GetName { get { return GamePause.Name; } }
        public override void OnEnter(string oldState, object args)
        {
            // The caller passes its own name as args. A missing or non-string args leaves callback
            // null, which resumes GamePlay.
            callback = args as string;
            Field.Pause(true);
            Menu.Show(Model.Values);
        }

        public override void OnEscape()
        {
            Continue();
        }

        public override void OnExit(string newState)
        {
            // Every exit unpauses the field, whichever state comes next.
            Field.Pause(false);
        }

        public override void OnMenuClick(string message)
        {
            switch (message)
            {
                case "showed":
                    MenuShowed();
                    break;
                case "hidden":
                    MenuHidden();
                    break;
                case "repeat":
                    Restart();
                    break;
                case "continue":
                    Continue();
                    break;
                case "game_quit":
                    Quit();
                    break;
            }
        }

        private void MenuHidden()
        {
            if (callback == null)
            {
                ChangeState(GamePlay.Name);
            }
            else
            {
                ChangeState(callback);
            }
        }

        private void MenuShowed()
        {
        }

        private void Continue()
        {
            // Reapplies the backlight setting before the menu closes.
            Field.Backlight = Model.Values.Backlight;
            Menu.Hide();
        }

        /// <summary>
        /// The state changes before Menu.Hide, so the later "hidden" message reaches GameRestart,
        /// which ignores menu clicks, instead of resuming play.
        /// </summary>
        private void Restart()
        {
            ChangeState(GameRestart.Name);
            Menu.Hide();
        }

        private void Quit()
        {
            // Quitting skips hiding the menu and goes straight to GameFinish's fade and scene
            // switch.
            ChangeState(GameFinish.Name);
        }
    }

    /// <summary>
    /// Move logic shared by GamePlay, GameAuto and GameRival. A move pairs PlayData.TileSelected
    /// with the clicked tile.
    /// </summary>
    private class GamePlayBase : GameStateBase, IGameState
    {

        protected PlayResult RunMove(Tile clicked)
        {
            Field.Select(clicked);
            // PlayResult is tested as a flag set, so one result can carry ValidMove and Won at
            // once.
            PlayResult result = SingleManager.Play(SingleManager.PlayData.TileSelected, clicked);
            if ((result & PlayResult.ValidMove) > 0)
            {
                RunValidMove(clicked);
                if ((result & PlayResult.Won) > 0)
                {
                    // A winning move zeroes the autorun power so GameAuto issues no further moves.
                    SingleManager.PlayData.AutorunPower = 0;
                }
            }
            else if ((result & PlayResult.DifferentTypes) > 0)
            {
                // Choosing a tile of another type does not fail the move. The clicked tile becomes
                // the new selection.
                DifferentTypes(clicked);
            }
            return result;
        }

        protected void RunValidMove(Tile clicked)
        {
            Field.Play(SingleManager.PlayData.TileSelected, clicked);
            Field.Backlight = Model.Values.Backlight;
            // The selection is cleared here, so any caller that needs it after RunMove must read
            // it beforehand.
            SingleManager.PlayData.TileSelected = null;
        }

        protected void DifferentTypes(Tile clicked)
        {
            SingleManager.Field.TimeList.Clear();
            SingleManager.PlayData.TileSelected = clicked;
            Field.Select(clicked);
        }
    }

    /// <summary>
    /// The interactive state. It handles tile clicks and totems, and online it also reacts to game
    /// over, connection changes and the rival button.
    /// </summary>
    private class GamePlay : GamePlayBase, IGameState
    {
        public new const string Name = "GamePlay";
        private bool isActive;
        private bool init;

        public GamePlay(GameController gameController) : base()
        {
            controller = gameController;
            isActive = false;
            PlayersSwitch.OnSelectRival += PlayersSwitch_OnSelectRival;
        }

        public override string GetName { get { return GamePlay.Name; } }

        public override void OnEnter(string oldState, object args)
        {
            if (IsOnline)
            {
                OnEnterOnline(oldState, args);
                // A match already over has left for its game over: play does not start.
                if (OnlineManager.IsGameOver)
                {
                    return;
                }
            }
            // Showing the player side and starting the dashboard happen only after the online
            // game-over check has passed.
            PlayersSwitch.IsShowPlayer = true;
            Dashboard.IsPlaying = true;
            isActive = true;
            // The stored result is re-checked on every entry. Returning from pause, autoplay,
            // scramble or undo onto a won or blocked board therefore moves on at once.
            CheckPlayResult(SingleManager.PlayData.PlayResult);
        }

        private void OnEnterOnline(string oldState, object args)
        {
            if (!init)
            {
                OnlineManager.OnGameOver += OnlineManager_OnGameOver;
                OnlineManager.OnStateConnect += OnlineManager_OnStateConnect;
                init = true;
            }
            if (OnlineManager.IsGameOver)
            {
                ChangeState(GameOverOnline.Name);
                return;
            }
        }

        public override void OnUpdate(float deltaTime)
        {
            SingleManager.Update(deltaTime);
        }

        public override void OnEscape()
        {
            CallMenu();
        }

        public override void OnExit(string newState)
        {
            isActive = false;
            // The dashboard keeps running while the player is only looking at the rival's board.
            if (newState != GameRival.Name)
            {
                Dashboard.IsPlaying = false;
            }
        }

        public override void OnButtonClick(string message)
        {
            if (message == "menu")
            {
                CallMenu();
            }
            SoundController.instance.PlayButton();
        }

        public override void OnFieldClick(Tile tile)
        {
            if (tile == null)
            {
                return;
            }
            // Clicks are resolved in order: a blocked tile gets the disabled-tile feedback, a
            // first pick selects, the same tile again deselects, and any other playable tile
            // attempts the pair.
            if (!SingleManager.Field.CanMove(tile))
            {
                Field.ClickDisableTile(tile);
            }
            else if (SingleManager.PlayData.TileSelected == null)
            {
                SingleManager.PlayData.TileSelected = tile;
                Field.Select(tile);
            }
            else if (SingleManager.PlayData.TileSelected.Equals(tile))
            {
                SingleManager.PlayData.TileSelected = null;
                Field.Select(null);
            }
            else
            {
                Run(tile);
            }
            SoundController.instance.PlayButton();
        }

        public override void OnTotemClick(int idTotem)
        {
            Totem totem = Model.Totems[idTotem];
            if (totem.Enable && totem.Available)
            {
                switch (totem.totemType)
                {
                    case TotemType.TimeSlow:
                    case TotemType.TimeStop:
                    case TotemType.TimeAdd:
                        break;
                    case TotemType.Autorun:
                        Auto(totem);
                        break;
                    case TotemType.Undo:
                        Undo(totem);
                        break;
                    case TotemType.Hint:
                        Hint(totem);
                        break;
                    case TotemType.Scramble:
                        Scramble(totem);
                        break;
                }
                Totems[idTotem].CurrentTotem = totem;
            }
            // The abilities sound plays even when the totem was unavailable.
            SoundController.instance.PlayAbilities();
        }

        private void OnlineManager_OnGameOver(OnlineOverData overData)
        {
            if (isActive)
            {
                ChangeState(GameOverOnline.Name);
            }
        }

        private void OnlineManager_OnStateConnect(PhotonStateConnect state)
        {
            // Fires only after a local win. If the connection leaves Ok before the game-over event
            // arrives, the player waits in WaitOver.
            if (isActive && (PhotonStateConnect.Ok != state) && (SingleManager.PlayData.PlayResult & PlayResult.Won) == PlayResult.Won)
            {
                ChangeState(WaitOver.Name);
            }
        }

        private void PlayersSwitch_OnSelectRival()
        {
            if (isActive)
            {
                ChangeState(GameRival.Name);
                SoundController.instance.PlayButton();
            }
        }

        private void CheckPlayResult(PlayResult result)
        {
            // Online with the connection Ok, a win keeps this state until OnlineManager.OnGameOver
            // moves it to GameOverOnline.
            if ((result & PlayResult.Won) > 0)
            {
                if ((!IsOnline))
                {
                    ChangeState(GameOverSingle.Name);
                }
                else if (controller.onlineInterpreter.StateConnect != PhotonStateConnect.Ok)
                {
                    ChangeState(WaitOver.Name);
                }
            }
            else if ((result & PlayResult.TileNotFound) > 0)
            {
                ChangeState(GameNoMoves.Name);
            }
        }

        private void Run(Tile tileClick)
        {
            // Read before RunMove, because RunValidMove clears TileSelected.
            Tile tileSelected = SingleManager.PlayData.TileSelected;
            PlayResult result = RunMove(tileClick);
            if ((SingleManager.PlayData.PlayResult & PlayResult.ValidMove) == PlayResult.ValidMove)
            {
                SingleManager.Run(tileSelected, tileClick);
                Dashboard.Run();
                if (IsOnline)
                {
                    controller.onlineInterpreter.Play(tileSelected, tileClick);
                }
                // A pair whose clicked tile is a TimeTile also calls AddStopTime on the single
                // manager.
                if (tileClick.Type.Compare(TileType.TimeTile))
                {
                    SingleManager.AddStopTime();
                }
            }
            CheckPlayResult(result);
        }
        void Auto(Totem totem)
        {
            totem.Get();
            // The totem's power is cast to int and becomes the number of automatic moves, as
            // traced in GameAuto.Autorun.
            SingleManager.PlayData.AutorunPower = (int)totem.power;
            if (IsOnline)
            {
                Interpreter.Auto();
            }
            ChangeState(GameAuto.Name);
        }

        /// <summary>
        /// The same check on removed tiles decides whether the totem is spent. Unlike
        /// GameNoMoves.Undo, this one stays in GamePlay.
        /// </summary>
        private void Undo(Totem totem)
        {
            if (SingleManager.Field.RemovedTiles.Count > 1)
            {
                totem.Get();
                TilePair pair = SingleManager.Undo();
                Field.Undo(pair);
                Dashboard.Undo();
                if (IsOnline)
                {
                    Interpreter.Undo(pair);
                }
                Field.Backlight = Model.Values.Backlight;
            }
        }

        private void Hint(Totem totem)
        {
            // The pair is looked up before spending, so a board with no hint keeps the totem.
            TilePair pair = SingleManager.Field.GetHint();
            if (pair == null)
            {
                return;
            }
            totem.Get();
            SingleManager.Hint();
            if (IsOnline)
            {
                Interpreter.Hint(pair);
            }
            Field.Hint(pair);
        }

        private void Scramble(Totem totem)
        {
            // The totem travels as args to WaitScramble, which spends it and waits for the
            // scramble animation to finish.
            ChangeState(WaitScramble.Name, totem);
        }

        void CallMenu()
        {
            ChangeState(GamePause.Name, GamePlay.Name);
        }
    }

    /// <summary>
    /// Hides the field and fades the foreground in. Only when the fade callback reports true does
    /// it reset the dashboard and field and return to Init, which builds a new single manager;
    /// online, that name resolves to InitOnline.
    /// </summary>
    private class GameRestart : GameStateBase, IGameState
    {
        public new const string Name = "GameRestart";

        public GameRestart(GameController gameController) : base()
        {
            controller = gameController;
        }

        public override string GetName { get { return GameRestart.Name; } }

        public override void OnEnter(string oldState, object args)
        {
            Field.Hide();
            ViewManager.SetFore(1, 1, ShowedForeground);
        }
        public void ShowedForeground(bool state)
        {
            if (state)
            {
                Dashboard.Reset();
                Field.Reset();
                ChangeState(Init.Name);
            }
        }
    }

    /// <summary>
    /// An online-only view of the rival's board. It swaps the displayed field to
    /// OnlineManager.Field and, while shown, replays the rival's plays, undos and scrambles on it.
    /// Escape or the player button swaps back to the local board and GamePlay.
    /// </summary>
    private class GameRival : GamePlayBase, IGameState
    {
        public new const string Name = "GameRival";
        float counterTime;
        bool isRival;
        bool init;
        bool isActive;
        int index = -1;

        public GameRival(GameController gameController) : base()
        {
            this.controller = gameController;
            PlayersSwitch.OnSelectPlayer += PlayersSwitch_OnSelectPlayer;
            isActive = false;
            isRival = false;
            init = false;
        }

        public override string GetName { get { return GameRival.Name; } }

        public override void OnEnter(string oldState, object args)
        {
            if (OnlineManager.IsGameOver)
            {
                ChangeState(GameOverOnline.Name);
                return;
            }
            isActive = true;
            PlayersSwitch.IsShowRival = true;
            counterTime = 0;
            // Entering from GamePause does not swap the rival field in again.
            if (oldState != GamePause.Name)
            {
                // isRival becomes true only when the swap completes, so rival events that arrive
                // during the animation are not drawn.
                Field.SwitchField(OnlineManager.Field, false, Model.Values.Backlight, () => { isRival = true; });
            }
            // init makes the OnlineManager subscriptions happen once, however many times the rival
            // view is opened.
            if (!init && IsOnline)
            {
                OnlineManager.OnGameOver += OnlineManager_OnGameOver;
                OnlineManager.OnPlay += Play;
                OnlineManager.OnUndo += Undo;
                OnlineManager.OnScramble += Scramble;
                init = true;
            }
        }

        public override void OnEscape()
        {
            SwitchToPlayer();
        }

        public override void OnButtonClick(string message)
        {
            if (message == "menu")
            {
                CallMenu();
            }
            SoundController.instance.PlayButton();
        }
        /// <summary>
        /// The menu opens over the player's own board. The field swaps back, is paused when the
        /// swap ends, and the pause resumes GamePlay rather than this state.
        /// </summary>
        void CallMenu()
        {
            PlayersSwitch.IsShowPlayer = true;
            Field.SwitchField(SingleManager.Field, true, Model.Values.Backlight, () =>
            {
                Field.Pause(true);
                isRival = false;
            }
                );
            ChangeState(GamePause.Name, GamePlay.Name);
        }

        public override void OnExit(string newState)
        {
            // Leaving this state always stops the dashboard. Going back to GamePlay restarts it in
            // that state's OnEnter.
            Dashboard.IsPlaying = false;
            isActive = false;
        }

        private void OnlineManager_OnGameOver(OnlineOverData overData)
        {
            if (isActive)
            {
                ChangeState(GameOverOnline.Name);
            }
        }

        private void PlayersSwitch_OnSelectPlayer()
        {
            if (isActive)
            {
                SwitchToPlayer();
            }
        }

        private void SwitchToPlayer()
        {
            Field.SwitchField(SingleManager.Field, true, Model.Values.Backlight, () =>
            {
                isRival = false;
            }
                );
            ChangeState(GamePlay.Name);
        }
        /// <summary>
        /// These three rival handlers draw only while isRival is true. OnlineInterpreter keeps
        /// updating OnlineManager whether or not this view is on screen.
        /// </summary>
        private void Undo(TilePair pair)
        {
            if (isRival)
            {
                Field.Undo(pair);
                Field.Backlight = Model.Values.Backlight;
            }
        }

        private void Scramble(Field field)
        {
            if (isRival)
            {
                Field.Scramble(field, Model.Values.Backlight);
                Dashboard.Run();
            }
        }

        private void Play(TilePair pair)
        {
            if (isRival)
            {
                Field.Play(pair.TileA, pair.TileB);
                Field.Backlight = Model.Values.Backlight;
            }
        }
    }
    /// <summary>
    /// Prepares the board: it starts the play data, loads and scrambles the level, shows the field,
    /// and initialises the totems, dashboard and table. Play begins only when the field raises
    /// OnShowed.
    /// </summary>
    private class GameStart : GameStateBase, IGameState
    {
        public new const string Name = "GameStart";
        public GameStart(GameController gameController) : base()
        {
            controller = gameController;
            Field.OnShowed += OnFieldShowed;
        }

        public override string GetName { get { return GameStart.Name; } }

        public override void OnEnter(string oldState, object args)
        {
            SingleManager.PlayData.GameStart();
            SoundController.instance.PlayMusic();
            LoadingLevel(SingleManager.PlayData.IdLevel);
            Totems.Init(Model.Totems);
            PlayersSwitch.IsShow = IsOnline;
            Dashboard.IsActive = true;
            Dashboard.Init(SingleManager.PlayData);
            controller.table.Current = SingleManager.PlayData.IdMap;
        }

        /// <summary>
        /// Online, the PhotonController queue is switched off before play starts.
        /// </summary>
        public void OnFieldShowed()
        {
            if (IsOnline)
            {
                PhotonController.instance.QueueEnable = false;
            }
            ChangeState(GamePlay.Name);
        }

        void LoadingLevel(int levelNumver)
        {
            // Points are loaded from assets by level id only when they are not already set;
            // InitOnline's LevelInit sets them for online games.
            if (SingleManager.PlayData.levelData.Points == null)
            {
                SingleManager.PlayData.levelData.Points = AssetsLoader.GetLevel(levelNumver);
            }
            if (IsOnline)
            {
                OnlineManager.Initialization();
                SingleManager.Initialization();
                // Both boards are scrambled with the seed parsed from the room.
                OnlineManager.Field.Scramble(Interpreter.Seed);
                SingleManager.Field.Scramble(Interpreter.Seed);
            }
            else
            {
                SingleManager.Initialization();
                // Offline, the scramble uses no explicit seed.
                SingleManager.Field.Scramble();
            }
            Field.Show(SingleManager.Field, Model.Values.Backlight);
        }
    }

    /// <summary>
    /// An online wait after a local win while the connection is not Ok. It shows the wait message
    /// until OnGameOver moves to GameOverOnline; clicking the message quits through GameFinish.
    /// </summary>
    private class WaitOver : GameStateBase, IGameState
    {
        public new const string Name = "WaitOver";
        bool isActive;

        public WaitOver(GameController gameController) : base()
        {
            controller = gameController;
            Message.OnClick += Message_OnClick;
        }
        public override string GetName { get { return WaitOver.Name; } }

        public MessageNoMove Message { get { return controller.messageWaitInternet; } }

        public override void OnEnter(string oldState, object args)
        {
            isActive = true;
            OnlineManager.OnGameOver += OnlineManager_OnGameOver;
            Debug.LogError("ViewManager.SetBack (" + TimeCurtainShow + ", 0.5f);");
            ViewManager.SetBack(TimeCurtainShow, 0.5f, null);
            // The message is shown with an empty first argument, the localized "gameOverWait" text
            // and the localized "Exit" label.
            Message.Show(string.Empty, TextManager.GetString("gameOverWait"), TextManager.GetString("Exit"));
        }

        public override void OnExit(string newState)
        {
            ViewManager.SetBack(TimeCurtainShow, 0, null);
            isActive = false;
        }

        private void OnlineManager_OnGameOver(OnlineOverData overData)
        {
            if (isActive)
            {
                ChangeState(GameOverOnline.Name);
                Message.Hide();
            }
        }

        private void Message_OnClick(string obj)
        {
            ChangeState(GameFinish.Name);
        }
    }

    /// <summary>
    /// Runs a totem scramble and holds input until the field reports the scramble finished, then
    /// returns to GamePlay.
    /// </summary>
    private class WaitScramble : GameStateBase, IGameState
    {
        public new const string Name = "WaitScramble";
        bool isActive;

        public WaitScramble(GameController gameController) : base()
        {
            controller = gameController;
            Field.OnScrambled += OnFieldScrambled;
        }
        public override string GetName { get { return WaitScramble.Name; } }

        public MessageNoMove Message { get { return controller.messageWaitInternet; } }

        public override void OnEnter(string oldState, object args)
        {
            isActive = true;
            // args must be the Totem sent by GamePlay.Scramble. It is spent on entry, before the
            // seed is drawn.
            Totem totem = args as Totem;
            totem.Get();
            int seed = GetRandom();
            PlayResult result = SingleManager.Scramble(seed, out TilePair pair);
            Field.Scramble(SingleManager.Field, Model.Values.Backlight);
            if (IsOnline)
            {
                Interpreter.Scramble(seed, pair);
            }
            // A scramble can itself produce a win or a blocked board, and CheckPlayResult may
            // leave before the animation ends. isActive then stops OnFieldScrambled from
            // overriding that move.
            CheckPlayResult(result);
            Dashboard.Run();
        }

        public override void OnExit(string newState)
        {
            isActive = false;
        }
        private void CheckPlayResult(PlayResult result)
        {
            if ((result & PlayResult.Won) > 0)
            {
                if ((!IsOnline))
                {
                    ChangeState(GameOverSingle.Name);
                }
                else if (controller.onlineInterpreter.StateConnect != PhotonStateConnect.Ok)
                {
                    ChangeState(WaitOver.Name);
                }
            }
            else if ((result & PlayResult.TileNotFound) > 0)
            {
                ChangeState(GameNoMoves.Name);
            }
        }
        private void OnFieldScrambled()
        {
            if (isActive)
            {
                ChangeState(GamePlay.Name);
            }
        }
    }

    /// <summary>
    /// Translates between local moves and the PhotonController message channel. Outgoing moves name
    /// tiles by their index in OnlineManager.GameLevel.Points. Incoming responses separated by '|'
    /// are parsed and applied to OnlineManager, whose events drive GameRival and the game-over
    /// handlers.
    /// </summary>
    private class OnlineInterpreter
    {
        GameController controller;
        PhotonController photon;
        int seed;
        RoomData room;
        PhotonStateConnect stateConnect;
        PhotonStateWork stateWork;
        public MahjongSingleManager SingleManager { get { return controller.singleManager; } }
        public MahjongOnlineManager OnlineManager { get { return controller.onlineManager; } }

        public RoomData Room { get { return room; } }
        public int Seed { get { return seed; } }
        public PhotonStateConnect StateConnect { get { return stateConnect; } }
        public PhotonStateWork StateWork { get { return stateWork; } }

        public OnlineInterpreter(GameController gameController)
        {
            this.controller = gameController;
            room = Model.Online.Room;
            // The seed is parsed once, when the interpreter is built in Awake; int.Parse throws if
            // it is not an integer. GameStart later scrambles both boards with it.
            seed = int.Parse(room.seed);
            photon = PhotonController.instance;
            photon.OnConnectStateChange += OnConnectStateChangeHandler;
            photon.OnResponse += OnResponseHandler;
        }

        /// <summary>
        /// Each value is compared, as a decimal string, against the first field of a response.
        /// </summary>
        private enum CommandID
        {
            TilePlayed = 31,
            SelectTile = 32,
            GameOver = 50,
            GameFinish = 53,
            Disconneced = 58,
        }
        /// <summary>
        /// Sent as the first argument of SendTotem and matched against fields[2] of a SelectTile
        /// response.
        /// </summary>
        private enum TypeTotem
        {
            Undo = 0,
            Hint = 1,
            Scramble = 2,
            Auto = 3
        }

        private void OnResponseHandler(string response)
        {
            // Messages with fewer than two fields are ignored. For example, "31|1|4,9|x|y" plays
            // the rival pair at point indexes 4 and 9, while "31|1|4,9|x|x", or a sender other
            // than "1", changes nothing.
            string[] fields = response.Split('|');
            if (fields.Length < 2)
            {
                return;
            }
            string command = fields[0];
            string sender = fields[1];
            if (command == ((int)CommandID.TilePlayed).ToString() && sender == "1")  // Play
            {
                if (fields.Length > 4 && fields[3] != fields[4])
                {
                    TilePair pair = GetTilePair(OnlineManager.Field, fields[2]);
                    if (pair != null)
                    {
                        OnlineManager.Play(pair);
                    }
                }
            }
            if (command == ((int)CommandID.SelectTile).ToString() && sender == "1")  // Totem play
            {
                if (fields.Length > 5 && fields[4] != fields[5])
                {
                    // Only undo and scramble change the mirrored board. Hint and auto are
                    // recognised and ignored.
                    switch (fields[2])
                    {
                        case "0":   // Undo
                            OnlineManager.Undo();
                            break;
                        case "1":   // Hint
                            break;
                        case "2":   // Scramble
                            ResponseScramble(fields[3]);
                            break;
                        case "3":   // Auto
                            break;
                        default:
                            break;
                    }
                }
            }
            else if (command == ((int)CommandID.GameOver).ToString())
            {
                var myIndex = Room.MyIndex;
                int other = myIndex == 0 ? 1 : 0;
                int winnerIndex;
                int winnerScore;
                int looserScore;
                // Fields 3, 4 and 5 hold the winner index and the two scores. A message that is
                // short or not numeric is dropped.
                if (fields.Length < 6
                    || !int.TryParse(fields[3], out winnerIndex)
                    || !int.TryParse(fields[4], out winnerScore)
                    || !int.TryParse(fields[5], out looserScore))
                {
                    return;
                }
                bool IsWin = myIndex == winnerIndex;
                // With myIndex 0, winner 1, winnerScore 30 and looserScore 20, IsWin is false, so
                // the player is shown minus OnlineBet and the rival 20.
                OnlinePlayerData player = new OnlinePlayerData(Room.UserNames[myIndex], Room.UserAvatars[myIndex], IsWin ? looserScore : -Settings.Values.OnlineBet);
                OnlinePlayerData rival = new OnlinePlayerData(Room.UserNames[other], Room.UserAvatars[other], !IsWin ? looserScore : -Settings.Values.OnlineBet);
                OnlineManager.GameOver(new OnlineOverData(player, rival, winnerScore, looserScore, IsWin));
            }
            else if (command == ((int)CommandID.GameFinish).ToString())
            {
            }
            else if (command == ((int)CommandID.Disconneced).ToString())
            {
                int first;
                int second;
                // The two numbers come from fields 1 and 2; field 1 is the position read as sender
                // above.
                if (fields.Length > 2 && int.TryParse(fields[1], out first) && int.TryParse(fields[2], out second))
                {
                    OnlineManager.Disconnect(first, second);
                }
            }
        }

        /// <summary>
        /// The payload has the form "seed,indexA,indexB", as built by Scramble below. "123,4,9"
        /// passes seed 123 and the tiles at points 4 and 9 to OnlineManager.Scramble; malformed or
        /// unresolvable payloads are ignored.
        /// </summary>
        void ResponseScramble(string payload)
        {
            string[] arr = payload.Split(',');
            int seed;
            int indexA;
            int indexB;
            if (arr.Length < 3
                || !int.TryParse(arr[0], out seed)
                || !int.TryParse(arr[1], out indexA)
                || !int.TryParse(arr[2], out indexB))
            {
                return;
            }
            TilePair pair = GetTilePair(OnlineManager.Field, indexA, indexB);
            if (pair == null)
            {
                return;
            }
            OnlineManager.Scramble(seed, pair);
        }

        /// <summary>
        /// Maps a point index to the tile at that point on the given field via CalcTileIndex. It
        /// returns null for an index outside Points or a tile index outside the field.
        /// </summary>
        private Tile GetTile(Field field, int index)
        {
            Point[] points = OnlineManager.GameLevel.Points;
            if (points == null || index < 0 || index >= points.Length)
            {
                return null;
            }
            int tileIndex = field.CalcTileIndex(points[index]);
            if (tileIndex < 0 || tileIndex >= field.Tiles.Count)
            {
                return null;
            }
            return field.Tiles[tileIndex];
        }

        private TilePair GetTilePair(Field field, int indexA, int indexB)
        {
            Tile tileA = GetTile(field, indexA);
            Tile tileB = GetTile(field, indexB);
            if (tileA == null || tileB == null)
            {
                return null;
            }
            return new TilePair(tileA, tileB);
        }

        private TilePair GetTilePair(Field field, string str)
        {
            string[] arr = str.Split(',');
            if (arr.Length == 2)
            {
                int indexA;
                int indexB;
                if (int.TryParse(arr[0], out indexA) && int.TryParse(arr[1], out indexB))
                {
                    return GetTilePair(field, indexA, indexB);
                }
            }
            return null;
        }

        private void OnConnectStateChangeHandler(PhotonStateConnect stateConnect, PhotonStateWork stateWork)
        {
            // The state is always recorded, so StateConnect is current for the win checks, but
            // OnlineManager is told only while the work state is Game.
            this.stateConnect = stateConnect;
            this.stateWork = stateWork;
            if (stateWork == PhotonStateWork.Game)
            {
                OnlineManager.ConnectStateChange(stateConnect);
            }
        }

        internal void Scramble(int seed, TilePair pair)
        {
            // Produces the payload that ResponseScramble parses on the other side.
            photon.SendTotem((int)TypeTotem.Scramble, seed + "," + IndexToString(pair.TileA, pair.TileB));
        }

        internal void Play(Tile tileA, Tile tileB)
        {
            photon.SendPlay(IndexToString(tileA, tileB));
        }

        internal void Undo(TilePair pair)
        {
            photon.SendTotem((int)TypeTotem.Undo, IndexToString(pair.TileA, pair.TileB));
        }

        internal void Hint(TilePair pair)
        {
            photon.SendTotem((int)TypeTotem.Hint, IndexToString(pair.TileA, pair.TileB));
        }

        internal void Auto()
        {
            photon.SendTotem((int)TypeTotem.Auto, string.Empty);
        }

        private string IndexToString(Tile tileA, Tile tileB)
        {
            // An index is the position of the tile's point in Points. With Points (0,0,0),
            // (2,0,0), (4,0,0), tiles at (2,0,0) and (4,0,0) give "1,2". A point not found yields
            // -1, which the receiving GetTile rejects.
            int indexA = FindIndexPoint(OnlineManager.GameLevel.Points, tileA.GetPoint());
            int indexB = FindIndexPoint(OnlineManager.GameLevel.Points, tileB.GetPoint());
            return indexA.ToString() + "," + indexB.ToString();
        }

        private int FindIndexPoint(Point[] array, Point point)
        {
            // A linear search comparing X, Y and Z, returning the first match or -1.
            for (int i = 0; i < array.Length; i++)
            {
                Point p = array[i];
                if (p.X == point.X && p.Y == point.Y && p.Z == point.Z)
                    return i;
            }
            return -1;
        }

        public void QuitGame()
        {
            photon.SendDisconnect();
        }
    }

    /// <summary>
    /// Runs callback after timeout seconds through a coroutine on this component; a null callback
    /// is skipped.
    /// </summary>
    private void Pause(float timeout, System.Action callback)
    {
        StartCoroutine(InternelPause(timeout, callback));
    }
    private IEnumerator InternelPause(float timeout, System.Action callback)
    {
        yield return new WaitForSeconds(timeout);
        callback?.Invoke();
    }
    /// <summary>
    /// Exits the old state, swaps the active state, then enters the new one with the old name.
    /// Because the swap happens before OnEnter, an OnEnter that changes state again works, and its
    /// caller must return afterwards.
    /// </summary>
    public void ChangeState(string newState, object args)
    {
        string oldState = activeState.GetName;
        activeState.OnExit(newState);
        activeState = states[newState];
        activeState.OnEnter(oldState, args);
    }
    void Awake()
    {
        // Online mode is decided once per scene, by whether Model.Online exists.
        isOnline = Model.Online != null;
        random = Utils.RandomValue;
        states = new Dictionary<string, IGameState>();
        // States are built before the interpreter. Their constructors subscribe to view events
        // here, so the inspector fields must already be set.
        AddingStates();
        if (isOnline)
        {
            onlineInterpreter = new OnlineInterpreter(this);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Model.SceneAwake runs before Init is entered, and events are wired before any state
        // receives input.
        Model.SceneAwake();
        AddingEvents();
        activeState = states[Init.Name];
        // Init is entered with no previous state name and no arguments.
        activeState.OnEnter(null, null);
    }

    // Update is called once per frame
    void Update()
    {
        // OnUpdate runs before the Escape check each frame.
        activeState.OnUpdate(Time.deltaTime);
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            activeState.OnEscape();
        }
    }
    void OnDestroy()
    {
        Model.SceneDestroy();
    }
    /// <summary>
    /// Online, InitOnline is registered under Init.Name, alongside GameRival, GameOverOnline and
    /// WaitOver. Offline, Init and GameOverSingle are registered. Eight states are shared by both
    /// modes.
    /// </summary>
    private void AddingStates()
    {
        if (isOnline)
        {
            states.Add(Init.Name, new InitOnline(this));
            states.Add(GameRival.Name, new GameRival(this));
            states.Add(GameOverOnline.Name, new GameOverOnline(this));
            states.Add(WaitOver.Name, new WaitOver(this));
        }
        else
        {
            states.Add(Init.Name, new Init(this));
            states.Add(GameOverSingle.Name, new GameOverSingle(this));
        }
        states.Add(GameStart.Name, new GameStart(this));
        states.Add(GamePlay.Name, new GamePlay(this));
        states.Add(GamePause.Name, new GamePause(this));
        states.Add(GameNoMoves.Name, new GameNoMoves(this));
        states.Add(GameAuto.Name, new GameAuto(this));
        states.Add(GameFinish.Name, new GameFinish(this));
        states.Add(GameRestart.Name, new GameRestart(this));
        states.Add(WaitScramble.Name, new WaitScramble(this));
    }
    private void AddingEvents()
    {
        // Each handler reads activeState when the event fires, so input always reaches the current
        // state even though it was wired once at start.
        fieldManager.OnClick += tile => { activeState.OnFieldClick(tile); };
        buttons.OnClick += message => { activeState.OnButtonClick(message); };
        menu.OnResult += message => { activeState.OnMenuClick(message); };
        totems.OnClick += (int idTotem) => { activeState.OnTotemClick(idTotem); };
    }
}
