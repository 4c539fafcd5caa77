/*
 * Opens the Maps scene with Map(), which wires MapController and its panels, numbers 10 maps of 12
 * levels, sets the scroller, store tabs and life slots, and runs 60 frames before the test acts.
 * Each test sets model values first (stars, open levels, lives, presents, coins), then works the
 * controller's and panels' own handlers and checks both the model and the text shown. Some tests
 * change EngineHost.FrameStep to run time faster or slower and put it back in a finally, since
 * every later test shares it. The constructor resets the engine and wakes the model before each
 * test.
 */
using System;
using System.Linq;
using Mahjong.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;
using ModelState = Mahjong.Model.Model;

// The world map (MapController and World*) and its shop (MapController.Shop and Shop*), each job
// through the controller's own handlers.
[Collection("Engine")]
public class MapShopTests
{
    public MapShopTests()
    {
        TestEngine.Fresh();
        ModelState.SceneAwake();
    }

    // The map scene: the controller with its panels, the world of 10 maps of 12 levels (map 0 in
    // view of the scroll), the sound and the tile sets; no backend (the init request fails).
    static MapController Map()
    {
        new GameObject("Sound", typeof(SoundController));
        TileSets();
        // The root stays inactive while components are added and filled, so Unity runs
        // MapController's Awake only at SetActive(true), after every field is set.
        var root = new GameObject("Maps");
        root.SetActive(false);
        var map = root.AddComponent<MapController>();
        Fill(map);
        var world = map.worldComponent;
        for (int i = 0; i < 10; i++)
        {
            // Maps stand 2 units apart upwards from y 0, and each level carries its map's index
            // and its own.
            world.maps[i].idMap = i;
            world.maps[i].transform.position = new Vector3(0, 2 * i, 0);
            for (int j = 0; j < 12; j++)
            {
                world.maps[i].levels[j].idMap = i;
                world.maps[i].levels[j].idLevel = j;
            }
        }
        // The up and down markers sit at y 1 and -1 around map 0's y of 0.
        world.positionUp.position = new Vector3(0, 1, 0);
        world.positionDown.position = new Vector3(0, -1, 0);
        for (int i = 0; i < 5; i++) map.boostersComponent.boosters[i].transform.localPosition = new Vector3(i, 0, 0);   // the booster carousel, one unit apart
        var scroll = new GameObject("Scroll");
        scroll.transform.SetParent(root.transform);
        var scroller = scroll.AddComponent<WorldScrollController>();
        scroller.world = world;
        scroller.maps = world.maps;
        Fill(scroller);
        var tabs = map.storeComponent.insetButtons;
        // Each tab button gets an Image with the middle-up sprite, so the store can swap its
        // sprite.
        foreach (var tab in tabs.buttons) (tab.image = tab.gameObject.AddComponent<Image>()).sprite = tabs.spriteMiddleUp;
        // Slots 1 and 2 of the life tab are marked AddMax and Infinity;
        // LifeTabWithoutAnInfinitySlotStillShowsEveryOffer changes slot 2 to test the offers
        // without that mark.
        map.storeComponent.insetLifes.activeItems[1].lifeType = LifeType.AddMax;
        map.storeComponent.insetLifes.activeItems[2].lifeType = LifeType.Infinity;
        root.SetActive(true);
        Frames(60);
        return map;
    }

    /// <summary>
    /// Counts star images showing the enabled sprite: 3 for a level saved with 3 stars, 0 for an
    /// unplayed one.
    /// </summary>
    static int LitStars(WorldLevel level)
    {
        return level.imageStars.Count(star => star.sprite == level.spriteStarEnable);
    }

    [Fact]
    public void MapShowsTheSavedStarsAndDoors()
    {
        ModelState.Games[0][0].Stars = 3;
        ModelState.Games.OpenNext();
        ModelState.Games[0][1].Stars = 2;
        ModelState.Games.OpenNext();
        ModelState.Games[1].MapBuy = true;
        // The progress is saved and the engine restarted, so the map reads it back from the saved
        // prefs.
        ModelState.SceneDestroy();
        TestEngine.Restart();

        var map = Map();

        // The dashboard total is 3 + 2 = 5 stars.
        Assert.Equal("5", map.dashboardComponent.textStars.text);
        var levels = map.worldComponent.maps[0].levels;
        Assert.Equal(new[] { 3, 2, 0 }, levels.Take(3).Select(LitStars));
        // Two OpenNext calls open level 2 but not level 3.
        Assert.True(levels[2].button.interactable);
        Assert.False(levels[3].button.interactable);
        var maps = map.worldComponent.maps;
        Assert.True(maps[0].CloseDoor);
        // Map 0 shows 5 of the 26 stars it asks for and map 2 shows 0 of 28; map 1 was bought, so
        // its door is open.
        Assert.Equal("5 / 26", maps[0].messagePass.Text);
        Assert.False(maps[1].CloseDoor);
        Assert.True(maps[2].CloseDoor);
        Assert.Equal("0 / 28", maps[2].messagePass.Text);
    }

    [Fact]
    public void LevelClickOpensTheInfoWithBoostersAndPlaySpendsALife()
    {
        ModelState.Games.OpenUpTo(1, 3);
        var map = Map();
        // The two boosters are added after the map is built, and the level info still shows 2 when
        // it opens.
        ModelState.Boosters["TileGold"].Add(2);

        map.worldComponent.maps[0].levels[5].OnClick();
        Frames(60);
        Assert.True(map.levelInfoComponent.GetComponentInChildren<Canvas>().enabled);
        Assert.Equal("2", map.boostersComponent.boosters[1].textCount.text);
        map.boostersComponent.BoosterClick(1);
        Assert.Equal(BoosterType.TileGold, ModelState.Boosters.Select.boosterType);

        // Play spends one life (5 to 4) and the selected TileGold (2 to 1), and makes the clicked
        // level current.
        map.levelInfoComponent.OnButtonClick("play");
        Frames(60);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal(4, ModelState.Values.Lives);
        Assert.Equal(1, ModelState.Boosters["TileGold"].Count);
        Assert.Same(ModelState.Games[0][5], ModelState.Games.CurrentLevel);
    }

    [Fact]
    public void BoosterChoiceSlidesTheBoxToTheChosenBooster()
    {
        var map = Map();
        map.worldComponent.maps[0].levels[0].OnClick();
        Frames(60);

        var step = EngineHost.FrameStep;
        // At 0.03 seconds a frame, 30 frames give the slide about 0.9 seconds; the box ends at x
        // -2, the negative of booster 2's local x of 2 set in Map().
        EngineHost.FrameStep = 0.03f;
        try
        {
            map.boostersComponent.BoosterClick(2);
            Frames(30);
        }
        finally { EngineHost.FrameStep = step; }
        Assert.Equal(-2f, map.boostersComponent.boosterBox.localPosition.x, 3);
    }

    [Fact]
    public void HelpOpenedAgainDuringTheCurtainsFadeOutKeepsTheCurtain()
    {
        var map = Map();
        var curtain = map.viewManager.imageBack.gameObject;
        map.OnClickButton("help");
        Frames(60);
        // Escape starts the curtain's fade-out, and help is opened again only 5 frames later,
        // while that fade is still running.
        EngineHost.KeysDown.Add(KeyCode.Escape);
        Frames(5);

        map.OnClickButton("help");
        Frames(60);
        Assert.True(curtain.activeSelf);
    }

    [Fact]
    public void LevelClickWithoutLivesShowsTheNoLivesMessage()
    {
        var map = Map();
        // Lives drop to 0 after the map is built, so the click is what meets the empty lives, and
        // no level becomes current.
        ModelState.Values.Lives = 0;

        map.worldComponent.maps[0].levels[0].OnClick();
        Frames(60);

        Assert.Equal(TextManager.GetString("NotLifes"), map.worldMessage.Message);
        Assert.True(map.worldMessage.canvas.enabled);
        Assert.Null(ModelState.Games.CurrentLevel);
    }

    [Fact]
    public void LevelAndMapOpenedByTheLastGameShowTheirMessages()
    {
        // One OpenNext before the map loads leaves an opened level for it to announce, shown as
        // level 2, after which IsOpenLevel is cleared.
        ModelState.Games.OpenNext();
        var map = Map();
        Assert.Equal(string.Format(TextManager.GetString("UnlockedLevel"), 2), map.worldMessage.Message);
        Assert.False(ModelState.Games.IsOpenLevel);

        // The last map is bought and set to its last level, 11, so the next OpenNext opens map 1;
        // the button closes the level message and 120 frames let the map message come up.
        ModelState.Games.LastMap.MapBuy = true;
        ModelState.Games.LastMap.IndexLastLevel = 11;
        ModelState.Games.OpenNext();
        map.worldMessage.button.onClick.Invoke();
        Frames(120);
        Assert.Equal(string.Format(TextManager.GetString("UnlockedMap"), ModelState.Games[1].Name), map.worldMessage.Message);
        Assert.False(ModelState.Games.IsOpenMap);
    }

    [Fact]
    public void LivesComeBackOneEveryTwentyMinutesAndTheLastFillsTheDashboard()
    {
        // Three lives with the last game 21 minutes ago: one life comes back (4) and the extra
        // minute is kept, so TimeLastGame moves to about 60 seconds ago, checked with 55 to 70
        // seconds of slack.
        ModelState.Values.Lives = 3;
        ModelState.Values.TimeLastGame = DateTime.Now.AddMinutes(-21).ToBinary();
        var map = Map();
        Assert.Equal(4, ModelState.Values.Lives);
        Assert.Equal("4", map.dashboardComponent.textLife.text);
        Assert.InRange((DateTime.Now - DateTime.FromBinary(ModelState.Values.TimeLastGame)).TotalSeconds, 55, 70);

        var step = EngineHost.FrameStep;
        // At 10 seconds a frame, 120 frames cover 20 minutes, enough for the fifth life, after
        // which the timer reads 0.
        EngineHost.FrameStep = 10;
        try { Frames(120); }
        finally { EngineHost.FrameStep = step; }

        Assert.Equal(5, ModelState.Values.Lives);
        Assert.Equal("5", map.dashboardComponent.textLife.text);
        Assert.Equal(0, ModelState.Values.TimeLastGame);
    }

    [Fact]
    public void CollectingAMapsPresentsPaysItsPrize()
    {
        // Presents on levels 0, 2, 4, 6, 8 and 10, six of map 0's twelve.
        for (int i = 0; i < 12; i += 2) ModelState.Games[0][i].CountPresent = 1;
        var map = Map();

        map.OnClickButton("prize_store");
        Frames(60);
        Assert.True(map.presentComponent.buttonCollect.gameObject.activeSelf);
        map.presentComponent.CollectClick();

        // Coins start at 250, and the collect adds the map's PrizeCollect.
        Assert.Equal(250 + ModelState.Games[0].PrizeCollect, ModelState.Values.Coins);
        Assert.Equal((250 + ModelState.Games[0].PrizeCollect).ToString(), map.dashboardComponent.textCoins.text);
        Assert.False(map.presentComponent.buttonCollect.gameObject.activeSelf);
    }

    [Fact]
    public void PresentsAreShownWhenTheirFadesTargetIsGone()
    {
        var map = Map();
        var fade = map.presentComponent.GetComponent<EmergenceByAlphaUI>();
        // Unity destroys objects at the end of the frame, so one frame passes before the panel
        // opens against a target that is already gone.
        fade.callbackTarget = new GameObject("Target");
        UnityEngine.Object.Destroy(fade.callbackTarget);
        Frames(1);

        map.OnClickButton("prize_store");
        Frames(60);
        Assert.True(map.presentComponent.IsShow);
    }

    [Fact]
    public void ChoosingAnOpenTileSetStoresIt()
    {
        // Presents on the odd levels 1 to 11, six in all.
        for (int i = 1; i < 12; i += 2) ModelState.Games[0][i].CountPresent = 1;
        var map = Map();

        map.OnClickButton("tiles");
        Frames(60);
        Assert.True(map.tilesComponent.buttonSelect.gameObject.activeSelf);
        map.tilesComponent.ButtonClick("select");

        Assert.Equal(0, Mahjong.Settings.View.TilesCollection);
    }

    [Fact]
    public void ShopSellsTotemsAndBoostersForCoins()
    {
        var map = Map();
        var store = map.storeComponent;

        map.OnClickButton("totem_store");
        Frames(60);
        // The first totem offer opens the select box, and its item 1 adds 7 Undo totems to the 5
        // there for 14 of the 250 coins.
        store.insetTotems.activeItems[0].ButtonGetClick();
        Frames(60);
        store.selectBox.selectTotem.items[1].ButtonGetClick();
        Assert.Equal(5 + 7, ModelState.Totems["Undo"].Count);
        Assert.Equal(250 - 14, ModelState.Values.Coins);

        store.ButtonClick("boosters");
        Frames(60);
        // Item 1 of the first booster offer adds 5 TileGold to none for 20 coins, leaving 216.
        store.insetBoosters.activeItems[0].ButtonGetClick();
        Frames(60);
        store.selectBox.selectBooster.items[1].ButtonGetClick();
        Assert.Equal(5, ModelState.Boosters["TileGold"].Count);
        Assert.Equal(250 - 14 - 20, ModelState.Values.Coins);
        Assert.Equal(ModelState.Values.Coins.ToString("### ### ##0"), store.TextCoins);
    }

    [Fact]
    public void ShopListsWithMoreSlotsThanOffersShowEachOfferOnceAndDestroyTheRest()
    {
        // The key is removed in the finally so that later Map() calls get the usual layout.
        Sizes["activeItems"] = 6; // a shop laid out with six slots in each tab
        MapController map;
        try { map = Map(); }
        finally { Sizes.Remove("activeItems"); }
        var store = map.storeComponent;
        // The slots are copied before the tabs open, so Unity's equality reports the destroyed
        // ones as null afterwards.
        var slots = new Component[][] { store.insetTotems.activeItems.ToArray(), store.insetBoosters.activeItems.ToArray(),
            store.insetCoins.activeItems.ToArray(), store.insetLifes.activeItems.ToArray(),
            store.selectBox.selectTotem.items.ToArray(), store.selectBox.selectBooster.items.ToArray() };

        map.OnClickButton("totem_store");
        Frames(60);
        store.insetTotems.activeItems[0].ButtonGetClick();
        store.ButtonClick("boosters");
        store.insetBoosters.activeItems[0].ButtonGetClick();
        store.ButtonClick("coins");
        store.ButtonClick("lifes");

        Assert.Equal(new[] { 1, 2, 3, 4 }, store.insetBoosters.activeItems.Select(item => item.Id));
        // Of six slots each, the totem, booster and coin lists keep 4, the life list 5 and the two
        // choice lists 3.
        Assert.Equal(new[] { 2, 2, 2, 1, 3, 3 }, slots.Select(list => list.Count(slot => slot == null)));
    }

    [Fact]
    public void ShopSellsLifeRecoveryAndInfinityForCoinsAndTellsWhenCoinsLack()
    {
        var map = Map();
        var store = map.storeComponent;
        // Two lives with a running timer: item 0 refills to 5 and clears the timer for 5 coins
        // (250 to 245).
        ModelState.Values.Lives = 2;
        ModelState.Values.TimeLastGame = DateTime.Now.ToBinary();

        map.dashboardComponent.OnButtonAddClick("lifes");
        Frames(60);
        var items = store.insetLifes.activeItems;
        items[0].ButtonGetClick();
        Assert.Equal(5, ModelState.Values.Lives);
        Assert.Equal(0, ModelState.Values.TimeLastGame);
        Assert.Equal(245, ModelState.Values.Coins);

        // Infinity costs 100 coins, 245 to 145.
        items[2].ButtonGetClick();
        Assert.True(ModelState.Values.IsInfinity);
        Assert.Equal(145, ModelState.Values.Coins);

        // Item 3 is not bought with the 145 left: coins stay, and the notMoney message shows.
        items[3].ButtonGetClick();
        Assert.Equal(145, ModelState.Values.Coins);
        Assert.True(store.IsMessageShow);
        Assert.Equal(TextManager.GetString("notMoney"), store.MessageText);
    }

    [Fact]
    public void LifeTabWithoutAnInfinitySlotStillShowsEveryOffer()
    {
        var map = Map();
        var lifes = map.storeComponent.insetLifes;
        // With slot 2 switched to AddMax no slot is marked Infinity, yet the offers are still
        // placed 0 to 4 and the infinity offer lands in slot 3.
        lifes.activeItems[2].lifeType = LifeType.AddMax; // a shop laid out with no infinity slot

        map.dashboardComponent.OnButtonAddClick("lifes");

        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, lifes.activeItems.Select(item => item.Id));
        Assert.Equal(LifeType.Infinity, lifes.activeItems[3].lifeType);
    }

    [Fact]
    public void CoinPackThroughBillingFailsUnpaid()
    {
        var map = Map();
        var store = map.storeComponent;

        map.dashboardComponent.OnButtonAddClick("coins");
        Frames(60);
        // Coin packs go through billing, and with no payment the store shows PurchaseFail and the
        // coins stay at 250.
        store.insetCoins.activeItems[0].ButtonGetClick();

        Assert.Equal(TextManager.GetString("PurchaseFail"), store.MessageText);
        Assert.True(store.IsMessageShow);
        Assert.Equal(250, ModelState.Values.Coins);
    }
}
