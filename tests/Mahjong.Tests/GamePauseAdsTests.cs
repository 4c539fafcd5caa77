/*
 * Drives a solo level of the Game scene through its pause menu and its ads, then checks the
 * model's values, the active scene and the console text. Row points the current level at one row
 * of tiles and gives them the asked kinds once the field is up. PlayEnds then clicks the row's
 * first and last tile, so the two end kinds decide whether the row clears, stalls or leaves a
 * pair. Ads is called before Row, so the ads object already exists when the scene starts. The
 * constructor resets the engine and the model before every test.
 */
using System;
using System.IO;
using System.Linq;
using Mahjong;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static SceneBuilder;
using ModelState = Mahjong.Model.Model;

// The pause menu (GameController's GamePause with GameMenuComponent) and the ads (AdsController
// with AdmobComponent and UnityAdsComponent, the scene's AdMobBanner) in a solo level.
[Collection("Engine")]
public class GamePauseAdsTests
{
    public GamePauseAdsTests()
    {
        // Online is set to null before SceneAwake, so every level here is played without a room.
        TestEngine.Fresh();
        ModelState.Online = null;
        ModelState.SceneAwake();
    }

    // The ads object that the scenes keep, with its two networks, as the scene gives it.
    static AdsController Ads()
    {
        // The two networks are added to the same object as the controller, and are assigned to its
        // fields before any scene code can ask for them.
        var go = new GameObject("Ads");
        var ads = go.AddComponent<AdsController>();
        ads.adMob = go.AddComponent<AdmobComponent>();
        ads.unityAds = go.AddComponent<UnityAdsComponent>();
        return ads;
    }

    // The Game scene on level 0 of map 0 laid out as one row of the given kinds (its ends are free).
    static GameController Row(params int[] kinds)
    {
        // The same level object becomes current and gets the new points, so the scene opened by
        // Game() builds from them: kinds 10, 11, 11, 10 give tiles at x 0, 2, 4 and 6 with y and z
        // 0.
        var level = ModelState.Games.CurrentLevel = ModelState.Games[0][0];
        level.Points = kinds.Select((k, i) => new Point(2 * i, 0, 0)).ToArray();
        var game = Game();
        // Kinds are set only after the state reaches GamePlay, when the field's tiles exist to be
        // read.
        Assert.True(FramesUntil(() => State(game) == "GamePlay"));
        // Sorting by x lines each tile up with its point, so tiles[i] takes kinds[i] in place of
        // the kind the scene gave it.
        var tiles = Single(game).Field.Tiles.Values.OrderBy(t => t.x).ToArray();
        for (int i = 0; i < tiles.Length; i++) tiles[i].Type = TileType.TilesDict[kinds[i]];
        return game;
    }

    static void Click(GameController game, Tile tile)
    {
        // Presses the button of the TileUnity that shows this tile, so the click takes the
        // player's path; First throws if no view shows it.
        game.fieldManager.tilesParent.GetComponentsInChildren<TileUnity>().First(u => u.Tile == tile).SimpleButton.SendPress();
    }

    static void PlayEnds(GameController game)
    {
        var tiles = Single(game).Field.Tiles.Values.OrderBy(t => t.x).ToArray();
        Click(game, tiles[0]);
        Click(game, tiles[tiles.Length - 1]);
    }

    static void Pause(GameController game)
    {
        // The menu's buttons must all be enabled before the tests call OnButtonClick on the menu.
        game.buttons.ButtonClick("menu");
        Assert.Equal("GamePause", State(game));
        Assert.True(FramesUntil(() => game.menu.buttons.All(b => b.enabled)));
    }

    [Fact]
    public void PauseMenuSwitchesContinuesRestartsAndQuits()
    {
        // Only the two 10s are free, so PlayEnds takes them and leaves the two 11s.
        var game = Row(10, 11, 11, 10);
        Pause(game);
        Assert.True(game.menu.CanvasEnabled);
        // The backlight starts on here and the other two start off, so one click on each switcher
        // flips all three.
        Assert.False(ModelState.Values.Music || ModelState.Values.Sound);
        game.menu.switcherMusic.OnClickButton();
        game.menu.switcherSound.OnClickButton();
        game.menu.switcherBacklight.OnClickButton();
        Assert.True(ModelState.Values.Music && ModelState.Values.Sound);
        Assert.False(ModelState.Values.Backlight);

        game.menu.OnButtonClick("continue");
        Assert.True(FramesUntil(() => State(game) == "GamePlay"));
        Assert.False(game.menu.CanvasEnabled);

        // The manager is kept so that after repeat the test can see a new one with all four tiles
        // back.
        var single = Single(game);
        PlayEnds(game);
        Assert.Equal(2, single.Field.Tiles.Count);
        Pause(game);
        game.menu.OnButtonClick("repeat");
        Assert.True(FramesUntil(() => State(game) == "GamePlay"));
        Assert.NotSame(single, Single(game));
        Assert.Equal(4, Single(game).Field.Tiles.Count);

        ModelState.Values.Lives = 4;
        Pause(game);
        game.menu.OnButtonClick("game_quit");
        Assert.True(FramesUntil(() => SceneManager.GetActiveScene().name == "Maps"));
        Assert.NotEqual(0, ModelState.Values.TimeLastGame);     // the lost life's timer runs
    }

    [Fact]
    public void BannerIsHiddenAtTheGameOverAndTheInterstitialShownWhenTheGameIsLeft()
    {
        var ads = Ads();
        var game = Row(10, 10);
        Assert.Same(ads, AdsController.Main);

        // The networks report their steps on the console; the finally puts the real writer back
        // even when an assertion throws.
        var console = new StringWriter();
        var standard = Console.Out;
        Console.SetOut(console);
        try
        {
            // Row(10, 10) is a single pair, so the two clicks clear the board and end the game at
            // once.
            PlayEnds(game);
            Assert.Equal("GameOver", State(game));
            Assert.Contains("AdMob banner hidden", console.ToString());
            Assert.True(FramesUntil(() => game.messageGameOver.CanvasEnabled));
            Assert.DoesNotContain("interstitial", console.ToString());

            game.messageGameOver.OnClickButton("next");
            Assert.True(FramesUntil(() => SceneManager.GetActiveScene().name == "Maps"));
            Assert.Contains("AdMediator interstitial shown and closed", console.ToString());
            Assert.Contains("AdMob banner destroyed", console.ToString());
        }
        finally
        {
            Console.SetOut(standard);
        }
    }

    [Fact]
    public void NoMovesOffersARewardedScrambleThroughUnityAds()
    {
        var ads = Ads();
        // Once the 10s go, the free ends are 11 and 12, which do not match, so the game stops with
        // no moves.
        var game = Row(10, 11, 12, 11, 12, 10);
        // The rewarded ad must be loaded before the board stalls, because the no-moves title
        // checked next is the ad's scramble text.
        Assert.True(FramesUntil(() => ads.unityAds.IsLoaded));

        PlayEnds(game);
        Assert.Equal("GameNoMoves", State(game));
        Assert.Equal(TextManager.GetString("ScrambleADS"), game.messageNoMoves.Title);

        game.messageNoMoves.OnClickButton("scramble");
        Assert.Equal("GamePlay", State(game));
        // The scramble takes a pair off the four left tiles, leaving 2, and a hint exists for
        // them.
        Assert.Equal(2, Single(game).Field.Tiles.Count);
        Assert.NotNull(Single(game).Field.GetHint());
        Assert.Equal(5, ModelState.Totems[2].Count);    // no totem spent
        Assert.False(ads.unityAds.IsLoaded);            // the ad is used; the next one comes later
        Assert.True(FramesUntil(() => ads.unityAds.IsLoaded));
    }
}
