using System.Linq;
using Mahjong;
using Mahjong.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;
using ModelState = Mahjong.Model.Model;

// The solo level through GameController (play, totems, no moves), then the board's rules.
[Collection("Engine")]
public class GameCoreTests
{
    public GameCoreTests()
    {
        TestEngine.Fresh();
        ModelState.Online = null;
    }

    // The Game scene on the first open level (level 0 of map 0, from Resources), in play, with
    // every tile dealt one kind so that any two free tiles match.
    static GameController Playing()
    {
        var game = Game();
        Assert.True(FramesUntil(() => State(game) == "GamePlay"));
        foreach (var tile in Single(game).Field.Tiles.Values) tile.Type = TileType.TilesDict[10];
        return game;
    }

    static void Click(GameController game, Tile tile)
    {
        game.fieldManager.tilesParent.GetComponentsInChildren<TileUnity>().First(u => u.Tile == tile).SimpleButton.SendPress();
    }

    static void PlayHint(GameController game)
    {
        var pair = Single(game).Field.GetHint();
        Click(game, pair.TileA);
        Click(game, pair.TileB);
        Frames(10);
    }

    static void ClickTotem(GameController game, int id)
    {
        game.totems[id].GetComponentInChildren<Button>().onClick.Invoke();
    }

    [Fact]
    public void SoloLevelIsPlayedToTheGameOver()
    {
        ModelState.SceneAwake();
        ModelState.Boosters["FactorXP"].Add(1);
        Assert.True(ModelState.Boosters.TrySelect(ModelState.Boosters["FactorXP"]));
        var game = Playing();
        var single = Single(game);
        var level = ModelState.Games[0][0];
        Assert.Same(level, ModelState.Games.CurrentLevel);
        Assert.Equal(24, single.Field.Tiles.Count);
        Assert.True(FramesUntil(() => ModelState.Reward[0] != null));
        ModelState.Reward[0].xp[2, 0] = ModelState.Reward[0].xp[2, 1] = 7;

        for (int i = 0; i < 12; i++) PlayHint(game);

        Assert.Equal("GameOver", State(game));
        Assert.Equal(1, level.CountPasses);
        Assert.Equal(12 * 20, level.Score);            // 12 pairs at 2 x 10 (quick) x 1
        Assert.Equal(2, level.Stars);                  // 240 of the 24 x 20 base: 2 stars need 0.4 of it
        Assert.Equal(single.PlayData.CounterTimeInt, level.BestTime);
        Assert.True(level.BestTime > 0);
        Assert.True(ModelState.Games[0][1].IsAvailable);
        Assert.Equal(1, ModelState.Games.LastLevel.Id);
        Assert.Equal(14, ModelState.Values.XP);        // the map's XP row for 2 stars, doubled by FactorXP

        game.messageGameOver.OnClickButton("next");
        Assert.True(FramesUntil(() => SceneManager.GetActiveScene().name == "Maps"));
    }

    [Fact]
    public void TotemsWorkFromTheTotemPanel()
    {
        var game = Playing();
        var single = Single(game);
        var field = single.Field;
        PlayHint(game);
        Assert.Equal(20, single.PlayData.Score);

        ClickTotem(game, 0);        // undo
        Assert.Equal(24, field.Tiles.Count);
        Assert.Equal(0, single.PlayData.Score);
        Assert.Equal(4, ModelState.Totems[0].Count);

        ClickTotem(game, 1);        // hint: the two tiles of the pair lit
        var lit = game.fieldManager.selector.GetType().GetField("spritesHint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Assert.Equal(2, ((System.Collections.IList)lit.GetValue(game.fieldManager.selector)).Count);
        Assert.Equal(4, ModelState.Totems[1].Count);

        ClickTotem(game, 2);        // scramble: a top pair taken off, the kinds dealt anew
        Assert.Equal("WaitScramble", State(game));
        Assert.Equal(22, field.Tiles.Count);
        Assert.Equal(20, single.PlayData.Score);     // the pair taken off scores as a play
        Assert.True(FramesUntil(() => State(game) == "GamePlay"));

        ClickTotem(game, 3);        // autoplay: the totem's power of 5 pairs, then back to play
        Assert.Equal("GameAuto", State(game));
        Assert.True(FramesUntil(() => State(game) == "GamePlay"));
        Assert.Equal(12, field.Tiles.Count);
        Assert.Equal(4, ModelState.Totems[3].Count);
    }

    [Fact]
    public void HintsAreShownAfterTheSelectorDropsItsClones()
    {
        var game = Playing();
        var selector = game.fieldManager.selector;
        ClickTotem(game, 1);        // hint: two tiles lit, one of them by a sprite that Clear destroys
        selector.Clear();
        Frames(1);

        ClickTotem(game, 1);
        Assert.Equal(2, selector.sprites.Count(s => s != null && s.GetComponent<Renderer>().enabled));
    }

    [Fact]
    public void ABoardSwitchedInDuringTheCameraGlideIsShownWholeAndFitted()
    {
        var game = Playing();
        var column = Single(game).Field.Tiles.Values.Where(t => t.x == 0).ToArray();
        Click(game, column[0]);
        Click(game, column[1]);
        Click(game, column[2]);
        Click(game, column[3]);     // the left column gone: the camera glides to the new centre
        Frames(50);

        // As the online game switches to the rival's board: here a board of 28 tiles, x from -2 to 10.
        var board = Board(Enumerable.Range(0, 28).Select(i => (2 * (i % 7) - 2, 2 * (i / 7), 0, 10)).ToArray());
        game.fieldManager.SwitchField(board, false, true);
        Frames(10);
        Assert.Equal(28, game.fieldManager.tilesParent.GetComponentsInChildren<TileUnity>().Length);
        Assert.Equal(-1.8f, game.fieldManager.tilesParent.localPosition.x, 3);
    }

    [Fact]
    public void AutoplayThatWinsEntersTheGameOverOnce()
    {
        var game = Playing();
        var single = Single(game);
        for (int i = 0; i < 7; i++) PlayHint(game);                  // 5 pairs left: the totem's power
        ModelState.Values.Lives = ModelState.Values.LivesBase - 2;

        ClickTotem(game, 3);
        Assert.True(FramesUntil(() => State(game) == "GameOver"));
        Frames(30);

        Assert.Empty(single.Field.Tiles);
        Assert.Equal(ModelState.Values.LivesBase - 1, ModelState.Values.Lives);   // one life back, not two
        Assert.Equal(1, ModelState.Games[0][0].CountPasses);
    }

    [Fact]
    public void NoMovesIsReachedAndLeftByAScramble()
    {
        ModelState.SceneAwake();
        var level = ModelState.Games.CurrentLevel = ModelState.Games[0][0];
        level.Points = Enumerable.Range(0, 6).Select(i => new Point(2 * i, 0, 0)).ToArray();   // one row: its ends are free
        var game = Game();
        Assert.True(FramesUntil(() => State(game) == "GamePlay"));
        var field = Single(game).Field;
        var tiles = field.Tiles.Values.ToArray();
        int[] kinds = { 10, 11, 12, 11, 12, 10 };
        for (int i = 0; i < tiles.Length; i++) tiles[i].Type = TileType.TilesDict[kinds[i]];

        Click(game, tiles[0]);
        Click(game, tiles[5]);
        Assert.Equal("GameNoMoves", State(game));    // the ends left are 11 and 12

        ClickTotem(game, 2);
        Assert.Equal("GamePlay", State(game));
        Assert.Equal(2, field.Tiles.Count);
        Assert.NotNull(field.GetHint());
        Assert.Equal(4, ModelState.Totems[2].Count);
    }

    [Fact]
    public void AnchorsKeepToTheScreenEdgeWhileOthersComeAndGo()
    {
        new GameObject("Camera", typeof(Camera));
        var hud = new GameObject("Hud");
        System.Func<AnchorPosition> anchor = () =>
        {
            var a = Child<AnchorPosition>(hud);
            a.anchorHorizontal = AnchorPosition.AnchorHorizontal.Right;
            a.anchor = new Vector3(1, 0, 0);
            return a;
        };
        var first = anchor();
        var gone = anchor();
        Frames(2);
        float edge = first.transform.position.x;
        Assert.NotEqual(0f, edge);

        Object.Destroy(gone.gameObject);
        var late = anchor();
        Frames(2);
        first.transform.position = Vector3.zero;     // moved from outside: snapped back to the edge
        Frames(2);
        Assert.Equal(edge, first.transform.position.x, 3);
        Assert.Equal(edge, late.transform.position.x, 3);
    }

    static Field Board(params (int x, int y, int z, int kind)[] tiles)
    {
        return new Field(tiles.Select((t, i) => new Tile(i, new Point(t.x, t.y, t.z), TileType.TilesDict[t.kind])).ToArray());
    }

    [Fact]
    public void AFreeTileHasNothingOnTopAndASideOpen()
    {
        // A under D; B between A and C (C, half a tile higher, still touches B); C open on the right.
        var field = Board((0, 0, 0, 10), (2, 0, 0, 10), (4, 1, 0, 12), (0, 0, 1, 12));
        Tile a = field.Tiles[0], b = field.Tiles[1], c = field.Tiles[2], d = field.Tiles[3];
        Assert.Equal(new[] { false, false, true, true }, field.Tiles.Values.Select(t => t.IsCanMove));
        Assert.Equal((PlayResult)0, field.Play(a, b));

        Assert.Equal(PlayResult.ValidMove, field.Play(c, d));
        Assert.True(a.IsCanMove && b.IsCanMove);
    }

    [Fact]
    public void TheWildTileMatchesAnyKind()
    {
        var field = Board((0, 0, 0, 10), (4, 0, 0, 11), (8, 0, 0, 80), (12, 0, 0, 80));
        Tile ten = field.Tiles[0], eleven = field.Tiles[1], wild = field.Tiles[2];
        Assert.Equal(PlayResult.DifferentTypes, field.Play(ten, eleven));
        Assert.Equal(PlayResult.ValidMove, field.Play(wild, ten));
        Assert.Equal(2, field.Tiles.Count);
    }

    [Fact]
    public void AMoveTellsAClearedOrAStuckBoard()
    {
        var cleared = Board((0, 0, 0, 10), (4, 0, 0, 10));
        Assert.Equal(PlayResult.ValidMove | PlayResult.Won, cleared.Play(cleared.Tiles[0], cleared.Tiles[1]));

        var stuck = Board((0, 0, 0, 10), (4, 0, 0, 10), (0, 4, 0, 11), (0, 4, 1, 11));   // the 11s lie one on the other
        Assert.Equal(PlayResult.ValidMove | PlayResult.TileNotFound, stuck.Play(stuck.Tiles[0], stuck.Tiles[1]));
        Assert.Null(stuck.GetHint());
    }

    [Fact]
    public void UndoPutsThePairBackAndTakesItsScoreBack()
    {
        ModelState.SceneAwake();
        var level = ModelState.Games[0][0];
        level.Init("2.0,1", new TileTypeCollection(new[] { 2 }));          // kinds 10 and 11, dealt in pairs
        level.Points = Enumerable.Range(0, 4).Select(i => new Point(4 * i, 0, 0)).ToArray();
        var single = new MahjongSingleManager(level, level.Map);
        single.Initialization();
        var field = single.Field;
        Tile a = field.Tiles[0], b = field.Tiles[1];

        Assert.Equal(PlayResult.ValidMove, single.Play(a, b));
        single.Run(a, b);
        Assert.Equal(20, single.PlayData.Score);
        Assert.Equal(-1, field.CalcTileIndex(a.GetPoint()));

        var pair = single.Undo();
        Assert.Equal(new[] { b, a }, new[] { pair.TileA, pair.TileB });
        Assert.Equal(0, single.PlayData.Score);
        Assert.Equal(4, field.Tiles.Count);
        Assert.Same(a, field.Tiles[field.CalcTileIndex(a.GetPoint())]);
        Assert.Empty(field.RemovedTiles);
    }

    [Fact]
    public void OneSeedGivesOneLayoutOnBothBoards()
    {
        ModelState.SceneAwake();
        var loader = new GameObject("Loader").AddComponent<AssetsLoader>();
        ModelState.Games.Init(loader.GetTiles());
        var level = ModelState.Games[0][5];
        level.Points = loader.GetLevel(level.Index);
        var mine = new MahjongSingleManager(level, level.Map);
        var rival = new MahjongOnlineManager(level, level.Map);
        mine.Initialization();
        rival.Initialization();
        System.Func<ManagerBase, string> layout = m => string.Join(" ", m.Field.Tiles.Values.Select(t => t.id + ":" + t.Type.Id));

        mine.Field.Scramble(7);
        rival.Field.Scramble(7);
        Assert.Equal(layout(mine), layout(rival));

        // A scramble in play: the pair taken off is sent by its points, the rival's copy does the same.
        mine.Scramble(99, out var pair);
        var on = rival.Field;
        rival.Scramble(99, new TilePair(on.Tiles[on.CalcTileIndex(pair.TileA.GetPoint())], on.Tiles[on.CalcTileIndex(pair.TileB.GetPoint())]));
        Assert.Equal(level.Points.Length - 2, mine.Field.Tiles.Count);
        Assert.Equal(layout(mine), layout(rival));
    }
}
