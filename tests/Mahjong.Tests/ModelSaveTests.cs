/*
 * Checks that the model's saved state comes back as written: values are set, Reload saves with
 * SceneDestroy and starts again from the PlayerPrefs file, then the new model is read. Other tests
 * spoil saved keys to reach the _reseve copy and then the defaults, round-trip the model's private
 * sync string by reflection, and check prizes against the reward table read from AssetsLoader.
 * HeldReader pauses that read near its end so a test can see the table reported as not ready while
 * rows are still coming in. The constructor resets the engine and wakes the model before each
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Mahjong;
using Mahjong.Model;
using UnityEngine;
using Xunit;
using ModelState = Mahjong.Model.Model;

[Collection("Engine")]
public class ModelSaveTests
{
    public ModelSaveTests()
    {
        TestEngine.Fresh();
        ModelState.SceneAwake();
    }

    // A new start of the program: the PlayerPrefs file read again and the model loaded anew.
    void Start()
    {
        TestEngine.Restart();
        ModelState.SceneAwake();
    }

    void Reload()
    {
        // SceneDestroy saves before the restart, so Start reads this test's latest values.
        ModelState.SceneDestroy();
        Start();
    }

    [Fact]
    public void ProgressSurvivesSaveAndLoad()
    {
        ModelState.Values.Coins = 180;
        ModelState.Values.Lives = 3;
        var level = ModelState.Games[0][0];
        level.GameStart();
        // Level 0 ends with time 95, score 1234 and 2 stars; then map index 1 is opened and its
        // next level with it.
        level.GameOver(95f, 1234, 2);
        level.SetPassedStar(2);
        ModelState.Games.IndexLastMap = 1;
        ModelState.Games.LastMap.Open();
        ModelState.Games.OpenNext();
        ModelState.Totems["Hint"].Add(3);
        ModelState.Boosters["TileTime"].Add(4);

        Reload();

        Assert.Equal(180, ModelState.Values.Coins);
        Assert.Equal(3, ModelState.Values.Lives);
        level = ModelState.Games[0][0];
        Assert.Equal(2, level.Stars);
        Assert.Equal(1234, level.Score);
        Assert.Equal(95, level.BestTime);
        Assert.Equal(1, level.CountPasses);
        // SetPassedStar gives false for a star already stored, which shows the star survived the
        // reload.
        Assert.False(level.SetPassedStar(2));
        Assert.Equal(1, ModelState.Games.LastMap.Id);
        Assert.Equal(1, ModelState.Games.LastLevel.Id);
        Assert.True(ModelState.Games.LastLevel.IsAvailable);
        // Eight is the default 5 hints plus the 3 added.
        Assert.Equal(8, ModelState.Totems["Hint"].Count);
        Assert.Equal(4, ModelState.Boosters["TileTime"].Count);
    }

    [Fact]
    public void ImprovedBestTimeSurvivesSaveAndLoad()
    {
        var level = ModelState.Games[0][0];
        level.GameStart();
        level.GameOver(100f, 500, 1);
        Reload();
        level = ModelState.Games[0][0];
        level.GameStart();
        // The second game's 90 beats the first's 100, so the lower time is kept as the best and
        // saved.
        level.GameOver(90f, 400, 1);
        Reload();
        Assert.Equal(90, ModelState.Games[0][0].BestTime);
    }

    [Fact]
    public void TimeTilesJoinKindsGivenAsCounts()
    {
        var level = ModelState.Games[0][0];
        level.Init("2.0,1", new TileTypeCollection(new[] { 2 }));          // kinds 10 and 11, as a room gives them
        // Six points 4 units apart along x.
        level.Points = Enumerable.Range(0, 6).Select(i => new Point(4 * i, 0, 0)).ToArray();
        // One TileTime is added before TrySelect, so there is a booster to select.
        ModelState.Boosters["TileTime"].Add(1);
        Assert.True(ModelState.Boosters.TrySelect(ModelState.Boosters["TileTime"]));
        var single = new MahjongSingleManager(level, level.Map);
        single.Initialization();
        // The selected booster turns exactly two of the six tiles into TimeTile.
        Assert.Equal(2, single.Field.Tiles.Values.Count(t => t.Type == TileType.TimeTile));
    }

    [Fact]
    public void SpoiltSaveFallsBackToReserveThenDefaults()
    {
        // The first save holds 100 coins and Undo 7 (5 + 2), the second 300 coins and Undo 9.
        ModelState.Values.Coins = 100;
        ModelState.Totems["Undo"].Add(2);
        ModelState.SceneDestroy();
        ModelState.Values.Coins = 300;
        ModelState.Totems["Undo"].Add(2);
        ModelState.SceneDestroy();   // the first save is now the _reseve copy
        PlayerPrefs.SetString(TotemsCollection.KeyForSave, "spoilt");
        // With only the main totem key spoilt, the whole load comes from the first save: 100 coins
        // and Undo 7.
        Start();

        Assert.Equal(100, ModelState.Values.Coins);
        Assert.Equal(7, ModelState.Totems["Undo"].Count);

        PlayerPrefs.SetString(TotemsCollection.KeyForSave, "spoilt");
        PlayerPrefs.SetString(TotemsCollection.KeyForSave + "_reseve", "spoilt");
        Start();

        // With the key and its _reseve copy both spoilt, the model starts from the defaults, 250
        // coins and 5 Undo.
        Assert.Equal(250, ModelState.Values.Coins);
        Assert.Equal(5, ModelState.Totems["Undo"].Count);
    }

    [Fact]
    public void SyncStringGivesBackItsValues()
    {
        ModelState.Values.Coins = 250;
        ModelState.Values.Lives = 5;
        ModelState.Values.XP = 40;
        ModelState.Values.Score = 900;
        ModelState.Totems["Auto"].Add(1);
        ModelState.Boosters["FactorXP"].Add(2);
        // Both methods are private statics, so they are reached by reflection.
        var get = typeof(ModelState).GetMethod("GetSyncstring", BindingFlags.NonPublic | BindingFlags.Static);
        var set = typeof(ModelState).GetMethod("SetSyncstring", BindingFlags.NonPublic | BindingFlags.Static);
        var packed = (string)get.Invoke(null, null);

        ModelState.Values.Coins = 1;
        ModelState.Values.Lives = 1;
        ModelState.Totems["Auto"].Count = 0;
        ModelState.Boosters["FactorXP"].Count = 0;
        set.Invoke(null, new object[] { packed });

        Assert.Equal(250, ModelState.Values.Coins);
        Assert.Equal(5, ModelState.Values.Lives);
        Assert.Equal(40, ModelState.Values.XP);
        Assert.Equal(900, ModelState.Values.Score);
        // Auto is 6, the default 5 plus 1, and packing again gives the same string, so the round
        // trip loses nothing.
        Assert.Equal(0, ModelState.Values.SyncId);
        Assert.Equal(6, ModelState.Totems["Auto"].Count);
        Assert.Equal(2, ModelState.Boosters["FactorXP"].Count);
        Assert.Equal(packed, (string)get.Invoke(null, null));
    }

    [Fact]
    public void PrizeIsDrawnFromTheShippedTableWithinItsRanges()
    {
        ModelState.Reward.Init(new GameObject("loader").AddComponent<AssetsLoader>().GetRewards());
        // Init returns before the table is read, so the loop polls up to 500 times 10 ms, about 5
        // seconds, for IsInit and the last row.
        for (int i = 0; i < 500 && !(ModelState.Reward.IsInit && ModelState.Reward[RewardItem.Count - 1] != null); i++)
            System.Threading.Thread.Sleep(10);

        for (int map = 0; map < 10; map++)
        {
            var item = ModelState.Reward[map];
            var columns = new Dictionary<string, int[,]> {
                { "Undo", item.undo }, { "Hint", item.hint }, { "Scramble", item.scramble }, { "Auto", item.auto },
                { "TileGold", item.goldTiles }, { "TileTime", item.timeTiles }, { "FactorScore", item.factorScore }, { "FactorXP", item.factorXP } };
            for (int stars = 0; stars <= 3; stars++)
            {
                // A prize for level 1 of each map at 0 to 3 stars; its totem and booster names
                // choose which column of ranges to check.
                var prize = new RewardData(ModelState.Games[map][1], stars, false);
                AssertIn(item.coins, stars, prize.CountCoins);
                Assert.NotNull(ModelState.Totems[prize.TotemName]);
                AssertIn(columns[prize.TotemName], stars, prize.CountTotem);
                Assert.NotNull(ModelState.Boosters[prize.BoosterName]);
                AssertIn(columns[prize.BoosterName], stars, prize.CountBooster);
            }
        }
    }

    // The reading is held before the last line of the table until the test has looked.
    class HeldReader : StringReader
    {
        public readonly ManualResetEventSlim Held = new ManualResetEventSlim(), Go = new ManualResetEventSlim();
        int lines;

        public HeldReader(string text) : base(text) { }

        public override string ReadLine()
        {
            // Held is set when the line count reaches RewardItem.Count squared, and the reading
            // then waits up to 5 seconds for Go.
            if (++lines == RewardItem.Count * RewardItem.Count)
            {
                Held.Set();
                Go.Wait(5000);
            }
            return base.ReadLine();
        }
    }

    [Fact]
    public void PrizeTableIsReadyOnlyOnceFilled()
    {
        var reader = new HeldReader(new GameObject("loader").AddComponent<AssetsLoader>().GetRewards().ReadToEnd());
        ModelState.Reward.Init(reader);
        // Held shows the read has reached that line on another thread, while IsInit is still
        // false.
        Assert.True(reader.Held.Wait(5000));
        Assert.False(ModelState.Reward.IsInit);

        reader.Go.Set();
        // Go lets the read go on, and IsInit turns true within 5 seconds, with the last row
        // filled.
        Assert.True(SpinWait.SpinUntil(() => ModelState.Reward.IsInit, 5000));
        Assert.NotNull(ModelState.Reward[RewardItem.Count - 1]);
    }

    static void AssertIn(int[,] range, int stars, int value)
    {
        // Each row holds a low and a high bound; the low must be 0 to high, and the value low to
        // high - 1, or low itself when they are equal: low 2 and high 5 allow 2 to 4, low 3 and
        // high 3 only 3.
        Assert.InRange(range[stars, 0], 0, range[stars, 1]);
        Assert.InRange(value, range[stars, 0], Math.Max(range[stars, 0], range[stars, 1] - 1));
    }
}
