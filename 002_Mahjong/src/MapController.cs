/*
 * Runs the map scene as a state machine: Awake builds one instance of each map state, keyed by its
 * Name constant, and wires the UI components' events so they reach whichever state is current.
 * Start enters a separate Init state, which loads the map, restores lives and moves to Ready on
 * the first Update. Ready is the hub that opens the dialog states (shop, rewards, tiles, help,
 * message), and each of them goes back to Ready or to its caller. All states share the
 * controller's inspector fields and the static Model values, such as lives, coins and the stored
 * last-game time. activeState is set only in Start, so states and forwarded events rely on Start
 * having run.
 */
using System;
using System.Collections.Generic;
using Mahjong.Model;
using static Mahjong.Settings;
using UnityEngine;
using World;
using UnityEngine.Purchasing;

/// <summary>
/// Lives on the map scene; the public fields are the scene's UI components, and the states reach
/// them through the controller.
/// </summary>
public class MapController : MonoBehaviour
{
    //Компоненты связанные с ассетами и заглушкои фона
    public AssetsLoader assetsLoader;
    public MapViewManager viewManager;

    #region Компоненты которые есть у старого контроллера
    // информационное табло для выбраного уровня
    public WorldLevelInfo levelInfoComponent;
    // компонент содержит кнопки для ослагов
    public WorldBoosterController boostersComponent;
    // панель которая содержит все универсальные показатели
    public WorldDashboard dashboardComponent;
    //Окно сообщений
    public WorldMessage worldMessage;
    // окно которое отображает магазин
    public ShopComponent storeComponent;
    // окно которое отображает меню подарков
    public PresentComponent presentComponent;
    // окно которое отображает плитки
    public TilesComponent tilesComponent;
    //Контролер IAP
    public UnityIAPController IAPController;
    //Контролер провижения
    public WorldComponent worldComponent;
    //Помощб
    public WorldHelpComponent helpComponent;
    #endregion

    /// <summary>
    /// Filled once in Awake with one instance per state and looked up by ChangeState; Init is not
    /// registered here, so ChangeState("Init") would throw KeyNotFoundException.
    /// </summary>
    private Dictionary<string, IMapState> states;
    /// <summary>
    /// Every input, update and escape is forwarded here; it is null until Start assigns Init.
    /// </summary>
    private IMapState activeState;

    /// <summary>
    /// Reads the outgoing name before OnExit so the incoming state receives it as oldState; Message
    /// relies on this to know where to return.
    /// </summary>
    public void ChangeState(string newState, object args)
    {
        string stateName = activeState.GetName;

        activeState.OnExit(newState);
        // activeState is reassigned before OnEnter runs, so a state may call ChangeState again
        // from its own OnEnter. Ready does this when it shows an unlock message: the controller is
        // already on Ready, Ready exits, and Message is entered with oldState "Ready".
        activeState = states[newState];
        activeState.OnEnter(stateName, args);
    }

    /// <summary>
    /// Entry point for generic UI buttons; the sound is played here once and the message string is
    /// passed to the current state.
    /// </summary>
    public void OnClickButton(string message)
    {
        // Поместил вызов звука сюда что бы не копировать куски кода в каждом состоянии
        SoundController.instance.PlayButton();
        activeState.ButtonClick(message);
    }

    /// <summary>
    /// Each state constructor subscribes to its own component's events, and those handlers stay
    /// attached for the controller's lifetime. They fire whichever state is active, unlike the
    /// three lambdas below, which go through activeState.
    /// </summary>
    private void Awake()
    {
        states = new Dictionary<string, IMapState>();

        states.Add(Ready.Name, new Ready(this));
        states.Add(Message.Name, new Message(this));
        states.Add(LevelShow.Name, new LevelShow(this));
        states.Add(Shop.Name, new Shop(this));
        states.Add(Tiles.Name, new Tiles(this));
        states.Add(Present.Name, new Present(this));
        states.Add(Help.Name, new Help(this));

        // The lambdas read activeState when the event fires, so clicks always go to the current
        // state and not to the one that was active at subscription time.
        worldComponent.OnClickLevel += (level, map) => activeState.MapLevelClick(level, map);
        worldComponent.OnClickDoor += (idMap) => activeState.MapDoorClick(idMap);

        levelInfoComponent.OnClick += (result) => activeState.LevelInfoClick(result);
        //При компиляции и тесте в редакторе добавляем компонент для Web, в сборке это будет включено заранее
        if (WebManager.instance == null)
        {
            // Created next to the assets loader, under the same parent, only when no WebManager
            // instance exists yet.
            var go = new GameObject("Web manager", typeof(WebManager));
            go.transform.SetParent(assetsLoader.transform.parent);
        }

        // The return value is discarded; only the call itself matters, and it is made before Start
        // enters Init and Ready, which read localized strings.
        TextManager.GetInstance();
    }

    private void Start()
    {
        // Paired with Model.SceneDestroy in OnDestroy.
        Model.SceneAwake();
        // Init is built directly rather than taken from the dictionary, and it is entered with no
        // previous state and no arguments.
        activeState = new Init(this);
        activeState.OnEnter(null, null);
    }

    private void Update()
    {
        // Called every frame with the frame time; Init uses its first call to switch to Ready.
        activeState.OnUpdate(Time.deltaTime);

        // Escape is routed to the state's OnEscape, so each dialog decides how it closes.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            activeState.OnEscape();
        }
    }

    private void OnDestroy()
    {
        Model.SceneDestroy();
    }

    /// <summary>
    /// Adds the four input hooks the controller forwards to the lifecycle methods of IState.
    /// </summary>
    private interface IMapState : IState
    {
        void ButtonClick(string message);

        void MapLevelClick(int level, int map);

        void LevelInfoClick(string result);

        void MapDoorClick(int idMap);
    }

    /// <summary>
    /// Gives every hook an empty default, so a state overrides only what it handles. Subclasses
    /// must assign controller in their constructor, because every accessor below reads the
    /// controller's fields at call time.
    /// </summary>
    private class MapStateBase : IMapState
    {
        protected MapController controller;

        protected AssetsLoader AssetsLoader
        {
            get { return controller.assetsLoader; }
        }

        protected MapViewManager ViewManager
        {
            get { return controller.viewManager; }
        }

        protected WorldComponent Map
        {
            get { return controller.worldComponent; }
        }

        protected WorldLevelInfo LevelInfo
        {
            get { return controller.levelInfoComponent; }
        }

        protected WorldDashboard Dashboard
        {
            get { return controller.dashboardComponent; }
        }

        public WebManager Web
        {
            get { return WebManager.instance; }
        }

        /// <summary>
        /// The base returns null; every concrete state overrides it with its Name constant, which
        /// ChangeState passes on as oldState.
        /// </summary>
        public virtual string GetName
        {
            get { return null; }
        }

        protected void ChangeState(string state)
        {
            ChangeState(state, null);
        }

        /// <summary>
        /// Logs each transition as a warning and then delegates to the controller.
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

        public virtual void ButtonClick(string message)
        {
        }

        public virtual void MapLevelClick(int level, int map)
        {
        }

        public virtual void LevelInfoClick(string result)
        {
        }

        public virtual void MapDoorClick(int idMap)
        {
        }

        /// <summary>
        /// TimeLastGame holds a DateTime packed with ToBinary, and 0 means no recovery timer is
        /// stored. With 0, or with a stored time later than now, the method stores now and returns
        /// it. For example, LevelShow.Play stores now plus TravelTime, so a check made before that
        /// moment treats the timer as starting now. Otherwise the stored time is returned
        /// unchanged.
        /// </summary>
        protected DateTime CheckLastDateTime()
        {
            var timeL = Model.Values.TimeLastGame;
            var now = DateTime.Now;

            if (timeL == 0)
            {
                Model.Values.TimeLastGame = now.ToBinary();
                return now;
            }

            var timeLast = DateTime.FromBinary(timeL);

            if (timeLast > now)
            {
                Model.Values.TimeLastGame = now.ToBinary();
                return now;
            }

            return timeLast;
        }
    }

        #region Состояния карты

        #region Help

        /// <summary>
        /// Help dialog: left and right change the component's page index, and this code does not
        /// clamp it.
        /// </summary>
        private class Help : MapStateBase
        {
            public const string Name = "Help";

            public Help(MapController mapsController)
            {
                controller = mapsController;
                // Subscribed once at construction, so help buttons are handled even when Help is
                // not the active state.
                HelpC.OnButtonClick += HelpComponent_OnButtonClick;
            }

            public override string GetName
            {
                get { return Name; }
            }

            private WorldHelpComponent HelpC
            {
                get { return controller.helpComponent; }
            }

            private void HelpComponent_OnButtonClick(string message)
            {
                if (message == "escape")
                {
                    OnEscape();
                }
                else if (message == "left")
                {
                    HelpC.Index--;
                }
                else if (message == "right")
                {
                    HelpC.Index++;
                }
            }

            public override void OnEnter(string oldState, object args)
            {
                // The second argument, 0.7 here, darkens the background and is put back to 0 in
                // OnExit.
                ViewManager.SetBack(0.5f, 0.7f);
                HelpC.Show();
            }

            public override void OnEscape()
            {
                ChangeState(Ready.Name);
            }

            public override void OnExit(string newState)
            {
                ViewManager.SetBack(0.5f, 0f);
                HelpC.Hide();
            }
        }

        #endregion

        #region Init

        private class Init : MapStateBase
        {
            public const string Name = "Init";

            public Init(MapController mapsController)
            {
                controller = mapsController;
            }

            public override string GetName
            {
                get { return Name; }
            }

            /// <summary>
            /// Resets the online state and both overlays, builds the map from Model.Games, sets the
            /// doors, shows stars and restores lives that were earned while away.
            /// </summary>
            public override void OnEnter(string oldState, object args)
            {
                Model.Online = null;
                ViewManager.SetBack(0.5f, 0f);
                ViewManager.SetFore(0.5f, 0f);

                Map.Init(Model.Games);
                SetDoors(Model.Games.LastMap);

                Dashboard.Stars = Model.Games.StarsReceived;
                CheckLifes();

                // SendInit becomes true only after a non-null InitResponse, so a failed init is
                // sent again the next time the scene starts.
                if (!Model.Values.SendInit)
                {
                    Web.Init(InitResponse);
                }
            }

            public override void OnUpdate(float deltaTime)
            {
                // Init lasts until the first frame update, then hands control to Ready.
                ChangeState(Ready.Name);
            }

            private void SyncResponse(ResponseSync data)
            {
                                  Debug.Log("SyncResponse");
            }

            /// <summary>
            /// A null response is ignored and leaves SendInit false; otherwise the user name and
            /// balance go to the settings and the dashboard.
            /// </summary>
            private void InitResponse(ResponseInit data)
            {
                if (data != null)
                {
                    Mahjong.Settings.Social.FirstName = data.username;
                    Dashboard.UserName = data.username;
                    Dashboard.Coins = data.balance;
                    Model.Values.SendInit = true;
                }
            }

            /// <summary>
            /// Adds one life for each full recovery period since TimeLastGame and carries the rest
            /// over. Example with a period of 1200 s, lives 2 of 5 and 3000 s elapsed: add = 2, the
            /// remainder is 600 s, and lives become 4. TimeLastGame is set to now minus 600 s, and
            /// the dashboard counts down the remaining 600 s.
            /// </summary>
            protected void CheckLifes()
            {
                if (Model.Values.Lives < Model.Values.LivesBase)
                {
                    var now = DateTime.Now;
                    var timeLast = CheckLastDateTime();
                    var seconds = (float) (now - timeLast).TotalSeconds;

                    var add = (int) (seconds/Values.TimeForRecoveryLifes); // 20 минут на одну жизнь
                    seconds -= add*Values.TimeForRecoveryLifes;

                    if (add > 0)
                    {
                        // The compound assignment adds the lives first, and the result is then
                        // capped at LivesBase.
                        if ((Model.Values.Lives += add) > Model.Values.LivesBase)
                        {
                            Model.Values.Lives = Model.Values.LivesBase;
                        }
                    }

                    if (Model.Values.Lives < Model.Values.LivesBase)
                    {
                        // Seconds times 1e7 gives TimeSpan ticks, which are 100 ns units.
                        // Backdating TimeLastGame by the remainder keeps the part of a period
                        // already earned.
                        var ts = new TimeSpan((long) (seconds*1e7f));
                        Model.Values.TimeLastGame = DateTime.Now.Subtract(ts).ToBinary();
                        Dashboard.LifesTime(Values.TimeForRecoveryLifes - seconds);
                    }
                    else
                    {
                        // At full lives the timer is cleared with 0, which CheckLastDateTime and
                        // LevelShow.Play treat as no timer.
                        Model.Values.TimeLastGame = 0;
                    }
                }
            }

            private void SetDoors(GameMap lastMap)
            {
                // The door after the last map opens only when that map is passed;
                // Ready.OpenAllLevel repeats this same rule.
                var nextId = lastMap.IsPassedByStarOrBuy ? lastMap.Id + 1 : lastMap.Id;
                Map.SetDoors(nextId, lastMap, Model.Games.maps);
            }
        }

        #endregion

        #region LevelShow

        private class LevelShow : MapStateBase
        {
            public const string Name = "LevelShow";

            public LevelShow(MapController mapsController)
            {
                controller = mapsController;

                // Two handlers on the same event, attached once: booster selection, then the click
                // sound.
                Boosters.OnClick += booster => BoosterSelect(booster);
                Boosters.OnClick += a => SoundController.instance.PlayButton();
            }

            protected WorldBoosterController Boosters
            {
                get { return controller.boostersComponent; }
            }

            public override string GetName
            {
                get { return Name; }
            }

            public override void OnEnter(string oldState, object args)
            {
                // Tiles and level points are loaded from the assets loader on first use and then
                // kept in the model.
                if (!Model.Games.IsInit)
                {
                    Model.Games.Init(AssetsLoader.GetTiles());
                }

                if (Model.Games.CurrentLevel.Points == null)
                {
                    Model.Games.CurrentLevel.Points = AssetsLoader.GetLevel(Model.Games.CurrentLevel.Index);
                }

                Boosters.Show(Model.Boosters);
                Boosters.SetSelect(Model.Boosters.SelectIndex);
                ViewManager.SetBack(View.TimeBlackoutShowDialog, 0.6f);
                LevelInfo.Show(Model.Games.CurrentLevel);
            }

            public override void OnEscape()
            {
                BackToReady();
            }

            /// <summary>
            /// If the chosen booster cannot be selected, the selection falls back to the Empty
            /// booster, so a selection always exists.
            /// </summary>
            public void BoosterSelect(Booster booster)
            {
                if (!Model.Boosters.TrySelect(booster))
                {
                    Model.Boosters.TrySelect(Model.Boosters.GetBooster(BoosterType.Empty));
                }
            }

            /// <summary>
            /// Any result other than "play" closes the panel and returns to Ready.
            /// </summary>
            public override void LevelInfoClick(string result)
            {
                if (result == "play")
                {
                    Play();
                }
                else
                {
                    BackToReady();
                }
            }

            /// <summary>
            /// Launches the chosen level. A life is spent unless lives are already 0 or infinity is
            /// on, and CountLose goes up on every launch, whatever the later outcome.
            /// </summary>
            private void Play()
            {
                if (Model.Values.Lives > 0 && Model.Values.IsInfinity == false)
                {
                    Model.Values.Lives--;
                }

                Model.Values.CountLose++;

                // A booster that has a count gets Get() called on it; otherwise the selection is
                // reset to Empty.
                if (Model.Boosters.Select.Count > 0)
                {
                    Model.Boosters.Select.Get();
                }
                else
                {
                    Model.Boosters.TrySelect(Model.Boosters.GetBooster(BoosterType.Empty));
                }

                // Only when no recovery timer runs. TimeLastGame is stamped at now plus the
                // level's TravelTime seconds (hours and minutes are 0), so the timer starts from a
                // future point.
                if (Model.Values.TimeLastGame == 0)
                {
                    var timeLastGame = DateTime.Now + new TimeSpan(0, 0, Model.Games.CurrentLevel.TravelTime);
                    Model.Values.TimeLastGame = timeLastGame.ToBinary();
                }

                // The foreground fades in and the Game scene loads; no state change is made,
                // because leaving the scene runs OnDestroy.
                ViewManager.SetFore(View.TimeBlackoutSceneSwitching, 1f);
                ViewManager.SwitchScene("Game", View.TimeBlackoutSceneSwitching);
                SoundController.instance.PlayButton();
            }

            /// <summary>
            /// LevelShow has no OnExit override, so the background and the info panel are reset
            /// here after the state change.
            /// </summary>
            private void BackToReady()
            {
                ChangeState(Ready.Name);
                ViewManager.SetBack(View.TimeBlackoutShowDialog, 0f);
                LevelInfo.Hide();
                SoundController.instance.PlayButton();
            }
        }

        #endregion

        #region Message

        /// <summary>
        /// Modal message shown by other states; returnState records which state opened it.
        /// </summary>
        private class Message : MapStateBase
        {
            public const string Name = "Message";
            private string returnState;

            public Message(MapController mapsController)
            {
                controller = mapsController;
                MessageBox.OnClick += MessageOnClick;
                MessageBox.OnHidden += MessageOnHidden;
            }

            private WorldMessage MessageBox
            {
                get { return controller.worldMessage; }
            }

            public override string GetName
            {
                get { return Name; }
            }

            /// <summary>
            /// Runs when the message box reports it is hidden. It returns to the caller and passes
            /// "Message" as args, and it throws if no caller name was recorded.
            /// </summary>
            private void MessageOnHidden(bool obj)
            {
                if (returnState == null || returnState.Length == 0)
                {
                    throw new NullReferenceException();
                }

                ChangeState(returnState, Name);
            }

            /// <summary>
            /// oldState is the caller's name from the controller; args are ignored here even though
            /// Ready.ShowMessage passes its own name in them.
            /// </summary>
            public override void OnEnter(string oldState, object args)
            {
                returnState = oldState;
                ViewManager.SetBack(View.TimeBlackoutShowDialog, 0.5f);
                MessageBox.Show();
            }

            /// <summary>
            /// Escape and click only hide the box and the dim; the return to the caller happens in
            /// MessageOnHidden.
            /// </summary>
            public override void OnEscape()
            {
                MessageBox.Hide();
                ViewManager.SetBack(View.TimeBlackoutShowDialog, 0f);
            }

            private void MessageOnClick()
            {
                MessageBox.Hide();
                ViewManager.SetBack(View.TimeBlackoutShowDialog, 0f);
            }
        }

        #endregion

        #region Present

        /// <summary>
        /// Reward screen that pages through maps; its key is "Reward", which Ready reaches through
        /// Present.Name.
        /// </summary>
        private class Present : MapStateBase
        {
            public const string Name = "Reward";

            /// <summary>
            /// indexMap is the map page shown, and itemMessage is the present whose tooltip is
            /// open, or null.
            /// </summary>
            private int indexMap;
            private PresentItem itemMessage;

            public Present(MapController mapsController)
            {
                controller = mapsController;

                PresentView.OnButtonClick += PresentView_OnButtonClick;
                PresentView.OnPresentClick += PresentView_OnPresentClick;
                PresentView.OnCollectClick += PresentView_OnCollectClick;
            }

            public PresentComponent PresentView
            {
                get { return controller.presentComponent; }
            }

            public override string GetName
            {
                get { return Name; }
            }

            public override void OnEnter(string oldState, object args)
            {
                indexMap = 0;
                ViewManager.SetBack(View.TimeBlackoutShowDialog, 0.6f);
                PresentView.Show();
                SetMap();
            }

            public override void OnUpdate(float deltaTime)
            {
                // Any left or right mouse press closes an open tooltip.
                if (itemMessage != null &&
                    (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)))
                {
                    itemMessage.IsShowMessage = false;
                    itemMessage = null;
                }
            }

            public override void OnEscape()
            {
                ChangeState(Ready.Name);
            }

            public override void OnExit(string newState)
            {
                ViewManager.SetBack(View.TimeBlackoutShowDialog, 0f);
                PresentView.Hide();
            }

            private void PresentView_OnButtonClick(string obj)
            {
                if (obj == "escape")
                {
                    OnEscape();
                }
                else if (obj == "left")
                {
                    ClickLeft();
                }
                else if (obj == "right")
                {
                    ClickRight();
                }
            }

            /// <summary>
            /// Present id k stands for level 2k of the map, shown 1-based as 2k+1 in a global
            /// count. With GameMap.Count 30, indexMap 1 and id 2, the number is 30 + 4 + 1 = 35.
            /// </summary>
            private void PresentView_OnPresentClick(int id)
            {
                itemMessage = PresentView[id];
                itemMessage.IsShowMessage = true;
                var index = indexMap*GameMap.Count + id*2 + 1; // Каждый второй начиная с 1
                itemMessage.Message = string.Format(TextManager.GetString("prizeDescript"), index);
            }

            /// <summary>
            /// Collecting needs a present on every even-indexed level (0, 2, 4 and so on) of the
            /// current map. If any of them has none, nothing happens. Otherwise each loses one, the
            /// view is refreshed and PrizeCollect coins are credited.
            /// </summary>
            private void PresentView_OnCollectClick()
            {
                var map = Model.Games[indexMap];
                var anyMissing = false;

                for (int i = 0; i < GameMap.Count; i += 2) // Нечёт
                {
                    if (map[i].CountPresent == 0)
                    {
                        anyMissing = true;
                        break;
                    }
                }

                if (!anyMissing)
                {
                    for (int i = 0; i < GameMap.Count; i += 2)
                        map[i].CountPresent--;
                    SetMap();
                    Model.Values.Coins += map.PrizeCollect;
                    Dashboard.Coins = Model.Values.Coins;
                }
            }

            /// <summary>
            /// Wraps past IndexLastMap back to 0, so paging stays within the maps opened so far.
            /// </summary>
            private void ClickRight()
            {
                if ((++indexMap) > Model.Games.IndexLastMap)
                {
                    indexMap = 0;
                }

                SetMap();
            }

            /// <summary>
            /// Wraps below 0 to IndexLastMap.
            /// </summary>
            private void ClickLeft()
            {
                if ((--indexMap) < 0)
                {
                    indexMap = Model.Games.IndexLastMap;
                }

                SetMap();
            }

            /// <summary>
            /// Any index outside 0 to CountMaps-1 falls back to 0 before the map is shown.
            /// </summary>
            private void SetMap()
            {
                if (indexMap < 0 || indexMap >= GamesCollection.CountMaps)
                {
                    indexMap = 0;
                }

                PresentView.Set(Model.Games[indexMap]);
            }
        }

        #endregion

        #region Tiles

        /// <summary>
        /// Tile-set chooser; index -1 stands for the default collection and 0 to IndexLastMap for
        /// the maps' sets.
        /// </summary>
        private class Tiles : MapStateBase
        {
            public const string Name = "Tiles";
            private int indexMap;

            public Tiles(MapController mapsController)
            {
                controller = mapsController;
                TilesView.OnButtonClick += TilesView_OnButtonClick;
            }

            public override string GetName
            {
                get { return Name; }
            }

            public TilesComponent TilesView
            {
                get { return controller.tilesComponent; }
            }

            /// <summary>
            /// Starts at map 0, not at the default entry.
            /// </summary>
            public override void OnEnter(string oldState, object args)
            {
                ViewManager.SetBack(View.TimeBlackoutShowDialog, 0.6f);
                TilesView.Show();
                indexMap = 0;
                SetMap();
            }

            public override void OnEscape()
            {
                ChangeState(Ready.Name);
            }

            public override void OnExit(string newState)
            {
                ViewManager.SetBack(View.TimeBlackoutShowDialog, 0f);
                TilesView.Hide();
            }

            private void TilesView_OnButtonClick(string message)
            {
                if (message == "escape")
                {
                    OnEscape();
                }
                else if (message == "left")
                {
                    PressLeft();
                }
                else if (message == "right")
                {
                    PressRight();
                }
                else if (message == "select")
                {
                    PressSelect();
                }
            }

            /// <summary>
            /// Cycles through IndexLastMap, down to 0, then -1 for default, then back to
            /// IndexLastMap. Stepping from -1 gives -2, which wraps.
            /// </summary>
            private void PressLeft()
            {
                if ((--indexMap) < -1)
                {
                    indexMap = Model.Games.IndexLastMap;
                }

                SetMap();
            }

            /// <summary>
            /// The reverse cycle: after IndexLastMap comes -1, the default, and then 0.
            /// </summary>
            private void PressRight()
            {
                if ((++indexMap) > Model.Games.IndexLastMap)
                {
                    indexMap = -1; // -1 инициализация по умаолчанию
                }

                SetMap();
            }

            /// <summary>
            /// Stores the shown index, -1 included, as the chosen collection, and SetMap passes it
            /// back to the view as the current choice.
            /// </summary>
            private void PressSelect()
            {
                TilesView.Select();
                View.TilesCollection = indexMap;
            }

            private void SetMap()
            {
                if (indexMap == -1)
                {
                    TilesView.SetDefault(View.TilesCollection);
                }
                else
                {
                    if (indexMap < 0 || indexMap >= GamesCollection.CountMaps)
                    {
                        indexMap = 0;
                    }

                    TilesView.Set(Model.Games[indexMap], View.TilesCollection);
                }
            }
        }

        #endregion

        #region Ready

        /// <summary>
        /// Idle map state: dispatches menu buttons and level clicks, keeps the dashboard current
        /// and announces unlocks.
        /// </summary>
        private class Ready : MapStateBase
        {
            public const string Name = "Ready";

            public Ready(MapController mapsController)
            {
                controller = mapsController;
                // The dashboard handlers are attached once, so the life timer keeps adding lives
                // while other states are active.
                Dashboard.OnLifesTime += Dashboard_OnLifesTime;
                Dashboard.OnAddClick += Dashboard_OnAddClick;
            }

            public override string GetName
            {
                get { return Name; }
            }

            public override void OnEnter(string oldState, object args)
            {
                Dashboard.Lifes = Model.Values.Lives;
                Dashboard.Coins = Model.Values.Coins;
                Dashboard.UserName = Mahjong.Settings.Social.FirstName;

                // An unlocked map takes priority and also clears the level flag, so only one
                // message is shown per entry.
                if (Model.Games.IsOpenMap)
                {
                    ShowMessage(TextManager.GetString("UnlockedMap"), Model.Games.LastMap.Name);
                    Model.Games.IsOpenMap = false;
                    Model.Games.IsOpenLevel = false;
                }
                else if (Model.Games.IsOpenLevel)
                {
                    // A 1-based global level number. With GameMap.Count 30, map Id 2 and level Id
                    // 4, it gives 2*30 + 4 + 1 = 65.
                    var index = Model.Games.LastMap.Id*GameMap.Count + Model.Games.LastLevel.Id + 1;
                    ShowMessage(TextManager.GetString("UnlockedLevel"), index);
                    Model.Games.IsOpenLevel = false;
                }
            }

            public override void OnEscape()
            {
                ViewManager.SetFore(View.TimeBlackoutSceneSwitching, 1f);
                ViewManager.SwitchScene("Lobby", View.TimeBlackoutSceneSwitching);
            }

            /// <summary>
            /// The sound plays for every message, unknown ones included; "settings" runs
            /// OpenAllLevel.
            /// </summary>
            public override void ButtonClick(string message)
            {
                switch (message)
                {
                    case "menu":
                        OnEscape();
                        break;
                    case "totem_store":
                        // The string "totems" is not one of the collection types Shop.OnEnter
                        // checks for, so it ends in the Totems branch.
                        ChangeState(Shop.Name, "totems");
                        break;
                    case "prize_store":
                        ChangeState(Present.Name);
                        break;
                    case "tiles":
                        ChangeState(Tiles.Name);
                        break;
                    case "help":
                        ChangeState(Help.Name);
                        break;
                    case "settings":
                        OpenAllLevel();
                        break;
                }
                SoundController.instance.PlayButton();
            }

            public override void MapLevelClick(int level, int map)
            {
                // A level opens only with lives left or with infinity on; otherwise a message
                // tells the player there are no lives.
                if (Model.Values.Lives > 0 || Model.Values.IsInfinity)
                {
                    Model.Games.Select(level, map);
                    ChangeState(LevelShow.Name);
                }
                else
                {
                    ShowMessage(TextManager.GetString("NotLifes"));
                }
                SoundController.instance.PlayButton();
            }

            public override void MapDoorClick(int idMap)
            {
            }

            /// <summary>
            /// Passes the collection object as args, and Shop.OnEnter picks the tab by its runtime
            /// type.
            /// </summary>
            private void Dashboard_OnAddClick(string message)
            {
                if (message == "coins")
                {
                    ChangeState(Shop.Name, Model.Coins);
                }
                else if (message == "lifes")
                {
                    ChangeState(Shop.Name, Model.Lifes);
                }
            }

            /// <summary>
            /// Runs when the dashboard's countdown ends. It adds one life, then starts a full new
            /// period if lives are still below base, or clears the timer with 0 if they are full.
            /// </summary>
            private void Dashboard_OnLifesTime()
            {
                if (Model.Values.Lives < Model.Values.LivesBase)
                {
                    Model.Values.Lives++;
                    Dashboard.Lifes = Model.Values.Lives;

                    if (Model.Values.Lives < Model.Values.LivesBase)
                    {
                        Model.Values.TimeLastGame = DateTime.Now.ToBinary();
                        Dashboard.LifesTime(Values.TimeForRecoveryLifes);
                    }
                    else
                    {
                        Model.Values.TimeLastGame = 0;
                    }
                }
            }

            /// <summary>
            /// Opens levels through Model.Games.OpenUpTo(10, 10), rebuilds the map and doors the
            /// same way Init does, and gives every level of every map a CountPresent of 3.
            /// </summary>
            private void OpenAllLevel()
            {
                Model.Games.OpenUpTo(10, 10);
                Map.Init(Model.Games);

                var lastMap = Model.Games.LastMap;
                var nextId = lastMap.IsPassedByStarOrBuy ? lastMap.Id + 1 : lastMap.Id;
                Map.SetDoors(nextId, lastMap, Model.Games.maps);

                foreach (var map in Model.Games.maps)
                    foreach (var level in map.levels)
                        level.CountPresent = 3;
            }

            /// <summary>
            /// The text is formatted and stored in the message box before the state change, so
            /// Message.OnEnter shows the new text.
            /// </summary>
            protected void ShowMessage(string message, params object[] args)
            {
                message = string.Format(message, args);
                controller.worldMessage.Message = message;
                ChangeState(Message.Name, Name);
            }
        }

        #endregion

        #region Shop

        /// <summary>
        /// Store window with two overlays, a message and a quantity selector. Escape closes the
        /// message first, then the selector, and only then returns to Ready.
        /// </summary>
        private class Shop : MapStateBase
        {
            public const string Name = "Shop";

            /// <summary>
            ///  Состояние находится в активном состоянии
            /// </summary>
            private bool isActiveState;

            /// <summary>
            /// isShowMessage is set by ShowMessage and cleared when Escape hides the message.
            /// </summary>
            private bool isShowMessage;
            private bool isShowSelect;
            /// <summary>
            /// Product code of the purchase in flight; it is cleared after a response with status
            /// "OK" and on failure.
            /// </summary>
            private string productKey;

            public Shop(MapController mapsController)
            {
                controller = mapsController;
                StoreBox.OnClick += StoreBox_OnClick;
                StoreBox.OnTotemGetClick += OnInfoTotemClick;
                StoreBox.OnBoosterGetClick += OnInfoBoosterClick;
                StoreBox.OnCoinsGetClick += OnInfoCoinsClick;
                StoreBox.OnLifesGetClick += OnInfoLifesClick;

                StoreBox.selectBox.OnBoosterClick += OnSelectBoosterClick;
                StoreBox.selectBox.OnTotemClick += OnSelectTotemClick;

                AddSoundEvents();

                // IAP events are attached once, so they reach this state even when the store is
                // closed.
                UnityIAP.OnFailed += OnPurchaseFailed;
                UnityIAP.OnPurchase += ProcessPurchase;
            }


            public override string GetName
            {
                get { return Name; }
            }


            protected ShopComponent StoreBox
            {
                get { return controller.storeComponent; }
            }

            protected string CoinsToString
            {
                // Groups digits with literal spaces, so 1234567 is shown as "1 234 567".
                get { return Model.Values.Coins.ToString("### ### ##0"); }
            }

            protected UnityIAPController UnityIAP
            {
                get { return controller.IAPController; }
            }
            #region SoundEvents

            private void AddSoundEvents()
            {
                StoreBox.OnClick += (s) => { SoundController.instance.PlayButton(); };
                StoreBox.OnTotemGetClick += (s) => { SoundController.instance.PlayButton(); };
                StoreBox.OnBoosterGetClick += (s) => { SoundController.instance.PlayButton(); };
                StoreBox.OnCoinsGetClick += (s) => { SoundController.instance.PlayButton(); };
                StoreBox.OnLifesGetClick += (s) => { SoundController.instance.PlayButton(); };

                StoreBox.selectBox.OnBoosterClick += (a, b) => { SoundController.instance.PlayButton(); };
                StoreBox.selectBox.OnTotemClick += (a, b) => { SoundController.instance.PlayButton(); };
            }
            #endregion


            /// <summary>
            /// Coins are not granted here: the receipt goes to the server, and the credit comes
            /// from PurchaseResponse.
            /// </summary>
            public void ProcessPurchase(PurchaseEventArgs args)
            {
                var receipt = args.purchasedProduct.receipt;
                Web.Purchase(receipt, PurchaseResponse);
            }

            /// <summary>
            /// Only a response with status "OK" changes the model. The add-life product raises
            /// LivesBase by one without a message; any other product shows success and adds the
            /// coins the server returned. A null result is reported as a connection problem.
            /// </summary>
            private void PurchaseResponse(ResponseReceipt result)
            {
                //Проверка активности состония, чтоб не показывать MessageBox, если выходит из состояния
                if (isActiveState)
                {
                    if (result != null && result.status == "OK")
                    {
                        if (productKey == "ru.evrevex.mahjong.addlife")
                        {
                            Model.Values.LivesBase += 1;
                        }
                        else
                        {
                            ShowMessage(true, TextManager.GetString("PurchaseSucces"));
                            Model.Values.Coins += result.coins;
                            Dashboard.Coins = Model.Values.Coins;
                            StoreBox.TextCoins = Model.Values.Coins.ToString();
                        }

                        productKey = string.Empty;
                    }
                    else
                    {
                        ShowMessage(true, "ERROR. " + (result == null ? " Bad internet " : result.msg));
                    }
                }
            }

            /// <summary>
            /// Clears the pending product and shows the failure text.
            /// </summary>
            public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
            {
                productKey = string.Empty;
                ShowMessage(true, TextManager.GetString("PurchaseFail"));
            }

            #region FSM

            #region Start_Stop

            /// <summary>
            /// With null args, or args of a type not listed, the store opens on totems. Coins,
            /// lives and boosters are chosen by the exact runtime type of args.
            /// </summary>
            public override void OnEnter(string oldState, object args)
            {
                isActiveState = true;
                isShowSelect = false;
                StoreBox.TextCoins = CoinsToString;

                if (args != null)
                {
                    if (args.GetType() == typeof (CoinsCollection))
                    {
                        StoreBox.Show(Model.Coins);
                    }
                    else if (args.GetType() == typeof (LifesCollection))
                    {
                        StoreBox.Show(Model.Lifes);
                    }
                    else if (args.GetType() == typeof (BoostersCollection))
                    {
                        StoreBox.Show(Model.Boosters);
                    }
                    else
                    {
                        StoreBox.Show(Model.Totems);
                    }
                }
                else
                {
                    StoreBox.Show(Model.Totems); // start show totems
                }
            }

            public override void OnEscape()
            {
                if (isShowMessage)
                {
                    StoreBox.MessageHide();
                    isShowMessage = false;
                }
                else if (isShowSelect)
                {
                    StoreBox.selectBox.Hide();
                    isShowSelect = false;
                }
                else
                {
                    BackToReady();
                }
            }

            /// <summary>
            /// After this, purchase responses that arrive late no longer show messages.
            /// </summary>
            public override void OnExit(string newState)
            {
                isActiveState = false;
                StoreBox.Hide();
            }

            #endregion

            #region MessageShow

            /// <summary>
            /// Sets the flag so Escape closes this message before anything else.
            /// </summary>
            private void ShowMessage(bool interactable, string msg)
            {
                isShowMessage = true;
                StoreBox.MessageText = msg;
                StoreBox.MessageShow(interactable);
            }

            #endregion

            #region Back_To

            private void BackToReady()
            {
                ChangeState(Ready.Name);
            }

            #endregion

            #endregion

            #region PullusActions

            #region GlobalMenu

            /// <summary>
            /// Top-menu buttons: each tab is shown again from the model, so the view reflects the
            /// current counts.
            /// </summary>
            private void StoreBox_OnClick(string message)
            {
                switch (message)
                {
                    case "escape":
                        OnEscape();
                        break;
                    case "totems":
                        StoreBox.Show(Model.Totems);
                        break;
                    case "boosters":
                        StoreBox.Show(Model.Boosters);
                        break;
                    case "lifes":
                        StoreBox.Show(Model.Lifes);
                        break;
                    case "coins":
                        StoreBox.Show(Model.Coins);
                        break;
                    case "message":
                        StoreBox.MessageHide();
                        break;
                }
            }

            #endregion

            #region Menu_Actions

            #region BuyBooster

            /// <summary>
            /// Opens the quantity selector for the booster; an id with no booster is ignored.
            /// </summary>
            private void OnInfoBoosterClick(int boosterID)
            {
                var currBooster = Model.Boosters.GetBooster(boosterID);

                if (currBooster != null)
                {
                    StoreBox.ShowSelectCount(currBooster);
                }
            }

            #endregion

            #region BuyTotem

            private void OnInfoTotemClick(int totemID)
            {
                var currTotem = Model.Totems.GetTotem(totemID);

                if (currTotem != null)
                {
                    StoreBox.ShowSelectCount(currTotem);
                }
            }

            #endregion

            #region Buy Item

            /// <summary>
            /// Remembers the product code, then starts the store purchase; coins are credited later
            /// by PurchaseResponse.
            /// </summary>
            private void OnInfoCoinsClick(int index)
            {
                var currCoins = Model.Coins[index];

                productKey = currCoins.codeName; //Покупка монет для проверки на сервере
                UnityIAP.BuyProductID(currCoins.codeName);

                StoreBox.TextCoins = CoinsToString;
            }

            /// <summary>
            /// AddMax is bought with real money through IAP. Recovery costs coins and works only
            /// below LivesBase: it refills lives, clears the timer and stops the countdown.
            /// Infinity costs coins and sets TimeInfinity.
            /// </summary>
            private void OnInfoLifesClick(int index)
            {
                var currLifes = Model.Lifes[index];

                switch (currLifes.lifeType)
                {
                    case LifeType.AddMax:
                        productKey = currLifes.key;
                        UnityIAP.BuyProductID(currLifes.key);
                        break;
                    case LifeType.Recovery:
                        if (Model.Values.Lives < Model.Values.LivesBase)
                        {
                            if (currLifes.priceValue > Model.Values.Coins)
                            {
                                StoreBox.MessageShow(true);
                                StoreBox.MessageText = TextManager.GetString("notMoney");
                            }
                            else
                            {
                                Model.Values.Coins -= currLifes.priceValue;
                                Model.Values.Lives = Model.Values.LivesBase;
                                Model.Values.TimeLastGame = 0;
                                StoreBox.TextCoins = CoinsToString;
                                Dashboard.LifesTime(0);
                            }
                        }
                        break;
                    case LifeType.Infinity:
                        if (currLifes.priceValue > Model.Values.Coins)
                        {
                            StoreBox.MessageShow(true);
                            StoreBox.MessageText = TextManager.GetString("notMoney");
                        }
                        else
                        {
                            Model.Values.Coins -= currLifes.priceValue;
                            // priceCount is read as a number of days, so 7 gives an end time seven
                            // days from now.
                            Model.Values.TimeInfinity = DateTime.Now.AddDays(currLifes.priceCount).ToBinary();
                            StoreBox.TextCoins = CoinsToString;                            
                        }
                        break;
                }
            }

            #endregion

            #region Events

            /// <summary>
            /// Buys with coins the count listed at priceList[index]. Example: price 300 for 5 with
            /// 1000 coins leaves 700 coins and adds 5. With too few coins nothing happens.
            /// </summary>
            private void OnSelectBoosterClick(Booster booster, int index)
            {
                var price = booster.priceList[index];

                if (Model.Values.Coins >= price.price)
                {
                    booster.Add(price.count); // добавить
                    Model.Values.Coins -= price.price;
                    StoreBox.TextCoins = CoinsToString;
                    StoreBox.Show(Model.Boosters); // обновить
                }
            }

            /// <summary>
            /// Same flow as the booster purchase, applied to totems, after which the totem tab is
            /// shown again.
            /// </summary>
            private void OnSelectTotemClick(Totem totem, int index)
            {
                var price = totem.priceList[index];

                if (Model.Values.Coins >= price.price)
                {
                    totem.Add(price.count);
                    Model.Values.Coins -= price.price;
                    StoreBox.TextCoins = CoinsToString;
                    StoreBox.Show(Model.Totems);
                }
            }
            #endregion

            #endregion

            #endregion
        }

        #endregion

        #endregion
    }
