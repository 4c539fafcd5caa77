/*
 * Runs the game's online code against local servers from StandIn.Start, with two PlayerPrefs
 * settings pointing the game at them and the log writer collecting their traffic. Rival, built on
 * the game's own client, takes the second seat: it searches, joins the room it is given and
 * answers some messages by itself. Frame and Until sleep between engine frames and service the
 * rival's client, so both sides move forward on the test thread. Tests go from the lobby through
 * matchmaking into the Game scene, or call WebManager directly for sync, purchase and sign-in;
 * Dispose stops the servers and deletes the prefs file after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Mahjong;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ModelState = Mahjong.Model.Model;

// Online play through the game's own code against the stand-in servers, started here on 127.0.0.1
// and named to the game by the two PlayerPrefs settings.
[Collection("Engine")]
public class OnlineTests : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly StandIn servers;

    public OnlineTests()
    {
        servers = StandIn.Start(0, 0, log);
        TestEngine.Fresh();
        PlayerPrefs.SetString("server_game", servers.Game.Address);
        PlayerPrefs.SetString("server_web", servers.Web.Url);
        // The static instance is cleared, so the WebManager made in this test can take it.
        WebManager.instance = null;
    }

    public void Dispose()
    {
        servers.Stop();
        ModelState.Online = null;
        File.Delete(TestEngine.Prefs);
    }

    // A second player: the game's own client, searching, then creating or joining the room it is given.
    class Rival
    {
        public readonly CustomServer.Client Client = new CustomServer.Client("rival-device");
        public readonly List<string> Got = new List<string>();
        string room, address;

        public Rival()
        {
            // The search goes out only while no room is known; after a disconnect with a room
            // known, the client reconnects to that room's address.
            Client.OnConnected += () => { if (room == null) Client.OpCustom("1|9|5|2|25"); };
            Client.OnDisconnect += () => { if (room != null) Client.Connect(address, "Game"); };
            Client.OnDataReceived += data =>
            {
                Got.Add(data);
                var a = data.Split('|');
                // An answer with code 1 stores the room and address from fields 2 and 3, then
                // sends 2 when field 5 is 1 and 222 otherwise, with the room.
                if (a[0] == "1")
                {
                    room = a[2];
                    address = a[3];
                    Client.OpCustom((a[5] == "1" ? "2|" : "222|") + room + "|-1");
                }
                // Code 57 is answered with 9.
                if (a[0] == "57")
                    Client.OpCustom("9");
            };
            Client.Connect();
        }
    }

    Rival rival;

    // Frames at four times real time, so that the network answers within the game's time-outs.
    void Frame()
    {
        // The sleep lets the server threads answer, and Service then handles the rival's incoming
        // data.
        Thread.Sleep(5);
        EngineHost.Frame();
        rival?.Client.Service();
    }

    void Until(Func<bool> done)
    {
        // At most 3000 frames, about 15 seconds of sleep, then the condition is asserted, so a
        // stalled wait fails and does not hang.
        for (int i = 0; i < 3000 && !done(); i++)
            Frame();
        Assert.True(done());
    }

    OnlineController Lobby()
    {
        new GameObject("Sound", typeof(SoundController));
        var root = new GameObject("Online");
        // The root stays inactive while Fill wires the lobby, so its startup runs with every field
        // set.
        root.SetActive(false);
        var lobby = root.AddComponent<OnlineController>();
        SceneBuilder.Fill(lobby);
        root.SetActive(true);
        Until(() => SceneBuilder.State(lobby) == "Ready");
        return lobby;
    }

    // The lobby's play with a rival already searching: matchmaking until the Game scene is asked for.
    OnlineController ReachRoom()
    {
        var lobby = Lobby();
        // The rival waits for its first message, so it is already searching when the own play
        // starts, and 100 coins cover the 25 bet.
        rival = new Rival();
        Until(() => rival.Got.Count > 0);
        ModelState.Values.Coins = 100;
        lobby.OnClickButton("play");
        Until(() => SceneManager.GetActiveScene().name == "Game");
        return lobby;
    }

    [Fact]
    public void LobbyRegistersTheNewDeviceShowsTheLeaderboardAndWantsTheBet()
    {
        var lobby = Lobby();

        // In order: the first web answer refuses the unknown device with invalid uuid, an init
        // request follows, and the third line is an OK with a player.
        string[] web = log.ToString().Split('\n').Where(l => l.StartsWith("web -> ")).ToArray();
        Assert.Contains("invalid uuid", web[0]);
        Assert.Contains("\"cmd\":\"init\"", web[1]);
        Assert.Contains("\"status\":\"OK\",\"player\"", web[2]);
        Assert.Equal("Guest 1", Mahjong.Settings.Social.FirstName);
        Assert.Equal("Guest 1", lobby.playerInfo.textName.text);
        Assert.Equal("Guest 1", lobby.leaderboard.listItems.Last().textName.text);

        // Shown again after a hide, the board has only the new show's separators.
        var board = lobby.leaderboard;
        // playerAround is private; showing its data again after a hide must give the same count of
        // active separators.
        var around = (ResponseAround)typeof(OnlineController).GetField("playerAround", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lobby);
        int separators = board.listSelectors.Count(s => s.activeSelf);
        board.Hide();
        board.Show(around.top, around.scores, around.player);
        Assert.Equal(separators, board.listSelectors.Count(s => s.activeSelf));

        // 24 coins is one short of the 25 bet.
        ModelState.Values.Coins = 24;
        lobby.OnClickButton("play");
        Assert.Equal("NoMoney", SceneBuilder.State(lobby));
        Assert.Equal(string.Format(TextManager.GetString("notEnoughMoney"), 25), lobby.lobbyMessage.TextMessage);
    }

    [Fact]
    public void PlayWithARivalSearchingOpensTheGameWithTheRoom()
    {
        ReachRoom();

        // The rival's start message, code 30, carries coords, tiles and seed in fields 2 to 4,
        // which the own room must match.
        var start = rival.Got.Single(m => m.StartsWith("30|")).Split('|');
        var room = ModelState.Online.Room;
        Assert.Equal(1, room.MyIndex);
        Assert.Equal(start[2], room.coords);
        Assert.Equal(start[3], room.tiles);
        Assert.Equal(start[4], room.seed);
        Assert.Equal(new[] { "Player", "Guest 1" }, room.UserNames);
    }

    [Fact]
    public void OnlineMatchIsPlayedOnBothBoardsUntilOneIsCleared()
    {
        ReachRoom();
        var game = SceneBuilder.Game();
        Until(() => SceneBuilder.State(game) == "GamePlay");
        var own = SceneBuilder.Single(game).Field;
        // The online manager is private; its field is the rival's board, which starts with the
        // same kinds in the same order as the own.
        var online = (MahjongOnlineManager)typeof(GameController).GetField("onlineManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        var rivals = online.Field;
        Assert.Equal(own.Tiles.Values.Select(x => x.Type.Id), rivals.Tiles.Values.Select(x => x.Type.Id));
        // 75 is the 100 coins less the 25 bet.
        Assert.Equal(75, ModelState.Values.Coins);

        var points = online.GameLevel.Points;
        // Moves go over the wire as indexes into the level's points, found by matching x, y and z.
        Func<Tile, int> index = x => Array.FindIndex(points, p => p.X == x.x && p.Y == x.y && p.Z == x.z);
        var pair = rivals.GetHint();
        int count = rivals.Tiles.Count;
        rival.Client.OpCustom("11|" + index(pair.TileA) + "," + index(pair.TileB) + "|0");
        Until(() => rivals.Tiles.Count == count - 2);
        // After the rival's move, LevelRival is the 2 removed tiles over the starting count.
        Assert.Equal(2f / count, game.playersSwitch.LevelRival, 3);

        // One kind for every own tile, so that any two free tiles match; a board left stuck by its
        // stacks is scrambled from the no-moves screen (a pair is taken off).
        foreach (var x in own.Tiles.Values) x.Type = TileType.TilesDict[10];
        string first = null;
        // At most 60 rounds, each either scrambling through totem 2 on the no-moves screen or
        // clicking the hint's pair; first keeps the message the rival should get for the first own
        // move.
        for (int n = 0; n < 60 && own.Tiles.Count > 0; n++)
        {
            if (SceneBuilder.State(game) == "GameNoMoves")
                game.totems[2].GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
            else
            {
                pair = own.GetHint();
                first = first ?? "31|1|" + index(pair.TileA) + "," + index(pair.TileB) + "|1|0|";
                foreach (var x in new[] { pair.TileA, pair.TileB })
                    game.fieldManager.tilesParent.GetComponentsInChildren<TileUnity>().First(u => u.Tile == x).SimpleButton.SendPress();
            }
            Until(() => own.Tiles.Count == 0 || SceneBuilder.State(game) == "GamePlay" || SceneBuilder.State(game) == "GameNoMoves");
        }
        Until(() => SceneBuilder.State(game) == "GameOver");

        Assert.Contains(rival.Got, m => m.StartsWith(first));
        // The last thing the rival gets is the game-over message, code 50, for room1.
        Assert.StartsWith("50|1|room1|1|", rival.Got.Last());
        // The win adds 45 to the 75 left after the bet.
        Assert.Equal(75 + 45, ModelState.Values.Coins);
    }

    // The rival leaves while the own game is paused in play or in autoplay: going back shows the
    // won game over, runs no move, and the switch to the rival's board no longer leaves it.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MatchEndedDuringAPauseShowsItsGameOverOnce(bool autoplay)
    {
        ReachRoom();
        var game = SceneBuilder.Game();
        Until(() => SceneBuilder.State(game) == "GamePlay");
        var own = SceneBuilder.Single(game).Field;
        foreach (var x in own.Tiles.Values) x.Type = TileType.TilesDict[10];
        if (autoplay)
            game.totems[3].GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal(autoplay ? "GameAuto" : "GamePlay", SceneBuilder.State(game));
        game.buttons.ButtonClick("menu");
        Until(() => game.menu.buttons.All(b => b.enabled));
        var online = (MahjongOnlineManager)typeof(GameController).GetField("onlineManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        // Command 3 from the rival ends the match while the menu is open; count is kept to show
        // that no move runs afterwards.
        rival.Client.OpCustom("3");
        Until(() => online.IsGameOver);
        int count = own.Tiles.Count;

        game.menu.OnButtonClick("continue");
        Until(() => SceneBuilder.State(game) == "GameOver");
        game.playersSwitch.ClickRival();

        // Switching to the rival's board leaves the game over in place, and the prize is paid
        // once, 75 + 45.
        Assert.Equal("GameOver", SceneBuilder.State(game));
        Assert.Equal(count, own.Tiles.Count);
        Assert.Equal(75 + 45, ModelState.Values.Coins);
    }

    [Fact]
    public void APlayMadeAfterThreeHundredCommandsIsSentAgainWhenTheConnectionIsBack()
    {
        ReachRoom();
        var game = SceneBuilder.Game();
        Until(() => SceneBuilder.State(game) == "GamePlay");
        // 301 hints, each a command that the server answers.
        ModelState.Totems[1].Count = 301;
        for (int i = 0; i < 301; i++)
            game.totems[1].GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
        Until(() => rival.Got.Count(m => m.StartsWith("32|")) == 301);

        // The connection drops; the play made before it is back reaches the rival after it.
        var client = (CustomServer.Client)typeof(PhotonController).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PhotonController.instance);
        client.Disconnect();
        var pair = SceneBuilder.Single(game).Field.GetHint();
        foreach (var x in new[] { pair.TileA, pair.TileB })
            game.fieldManager.tilesParent.GetComponentsInChildren<TileUnity>().First(u => u.Tile == x).SimpleButton.SendPress();
        Until(() => rival.Got.Any(m => m.StartsWith("31|")));
    }

    WebManager Web()
    {
        ModelState.SceneAwake();
        var web = new GameObject("Web manager", typeof(WebManager)).GetComponent<WebManager>();
        bool done = false;
        // Init's callback sets done, and Until waits for it.
        web.Init(r => done = true);
        Until(() => done);
        return web;
    }

    [Fact]
    public void SyncIsStoredAndAPurchaseIsRefused()
    {
        var web = Web();
        ResponseSync sync = null;
        ResponseReceipt receipt = null;
        web.Sync("coins=250", r => sync = r);
        web.Purchase("{\"Store\":\"GooglePlay\",\"TransactionID\":\"t1\",\"Payload\":\"p\"}", r => receipt = r);
        Until(() => sync != null && receipt != null);

        // The sync string is stored as this device's data on the server, and the purchase answer
        // is ERROR.
        Assert.Equal("coins=250", servers.Players[MainSettings.DeviceUID].Data);
        Assert.Equal("ERROR", receipt.status);
    }

    [Fact]
    public void LogoutTakesTheNameAndAvatarOfTheUnbindAnswer()
    {
        // The social fields are set before Web(), so the server registers the player under the
        // Facebook name.
        Mahjong.Settings.Social.AuthType = Mahjong.AuthType.Facebook;
        Mahjong.Settings.Social.Id = "42";
        Mahjong.Settings.Social.FirstName = "Fb Player";
        Mahjong.Settings.Social.LastName = "Lee";
        var web = Web();
        Assert.Equal("Fb Player", servers.Players[MainSettings.DeviceUID].Name);
        var screen = SceneBuilder.SignIn(web);
        // The vk button on a Facebook login gives an unbind; the answer's guest name and avatar
        // replace the social data, and the id and last name are emptied.
        screen.OnButtonVK("vk");
        Until(() => Mahjong.Settings.Social.FirstName.Length > 0);

        Assert.Equal(Mahjong.AuthType.None, Mahjong.Settings.Social.AuthType);
        Assert.Equal("", Mahjong.Settings.Social.Id + Mahjong.Settings.Social.LastName);
        Assert.True(screen.buttonGuest.gameObject.activeSelf);
        Assert.Equal("Guest 1", Mahjong.Settings.Social.FirstName);
        Assert.Equal(servers.Web.Url + "/avatar/guest.png", Mahjong.Settings.Social.Avatar);
    }
}
