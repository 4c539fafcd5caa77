using System;
using System.Collections.Generic;
using System.Reflection;
using Mahjong;
using UnityEngine;

/// <summary>Builds a scene's references as the scene would give them: every empty serialized
/// reference of the game's components (and of the components made for them) gets a child object of
/// its own; a panel that waits for its fade (an EmergenceShowEnd handler) gets the fade component.
/// Arrays and lists get Sizes[field name] items, else 3. The engine, the PlayerPrefs file and the
/// model are made fresh by TestEngine.Fresh().</summary>
public static class SceneBuilder
{
    public static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>
    {
        ["totems"] = 4, ["maps"] = 10, ["levels"] = 12, ["items"] = 6, ["boosters"] = 5,
    };

    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static bool Fillable(Type t)
    {
        return t == typeof(GameObject) || t == typeof(Sprite) || t == typeof(Texture2D)
            || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(MonoBehaviour) && t != typeof(Behaviour);
    }

    public static T Child<T>(GameObject parent) where T : Component { return (T)Make(typeof(T), parent, typeof(T).Name); }

    static object Make(Type t, GameObject parent, string name)
    {
        if (t == typeof(Sprite)) return new Sprite { name = name };
        if (t == typeof(Texture2D)) return new Texture2D(4, 4);
        var go = new GameObject(name, t == typeof(RectTransform) ? new[] { t } : new Type[0]);
        go.transform.SetParent(parent.transform);
        if (t == typeof(GameObject)) return go;
        if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
        var c = go.AddComponent(t);
        if (t.GetMethod("EmergenceShowEnd", All) != null)
            go.AddComponent<EmergenceByAlphaUI>().timeout = 0.1f;
        Fill(c);
        return c;
    }

    /// <summary>Fills the empty serialized references of one of the game's components.</summary>
    public static void Fill(Component c)
    {
        for (var t = c.GetType(); t.Assembly == typeof(GameController).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
            {
                if (f.GetValue(c) != null || !f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.Name == "callbackTarget") continue;
                var ft = f.FieldType;
                var element = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                if (element != null && (Fillable(element) || element == typeof(Color)))
                {
                    var items = Array.CreateInstance(element, Sizes.TryGetValue(f.Name, out var n) ? n : 3);
                    for (int i = 0; element != typeof(Color) && i < items.Length; i++) items.SetValue(Make(element, c.gameObject, f.Name + i), i);
                    f.SetValue(c, ft.IsArray ? items : Activator.CreateInstance(ft, items));
                }
                else if (element == null && Fillable(ft))
                    f.SetValue(c, Make(ft, c.gameObject, f.Name));
            }
    }

    /// <summary>The engine's assets Prefabs/TilesCollections and every tile set it loads, each of
    /// blank sprites named by the tile kinds, "pause" and "selection".</summary>
    public static void TileSets()
    {
        var manager = new GameObject("TilesCollections");
        manager.SetActive(false);
        manager.AddComponent<TileCollectionManager>();
        EngineHost.SetResource("Prefabs/TilesCollections", manager);
        manager.SetActive(true);
        var sprites = new List<Sprite> { new Sprite { name = "pause" }, new Sprite { name = "selection" } };
        foreach (var type in TileType.TilesArray) sprites.Add(new Sprite { name = type.Name });
        var set = new GameObject("Collection");
        set.SetActive(false);
        set.AddComponent<SpriteCollection>().collection = sprites.ToArray();
        EngineHost.SetResource("Prefabs/DefaultCollection", set);
        foreach (var name in (string[])typeof(TileCollectionManager).GetField("nameCollections", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
            EngineHost.SetResource("Prefabs/" + name, set);
        set.SetActive(true);
    }

    /// <summary>The Game scene: GameController and its references, the tile sets and the sound,
    /// awake; its Start runs on the first frame.</summary>
    public static GameController Game()
    {
        new GameObject("Sound", typeof(SoundController));
        TileSets();
        var root = new GameObject("Game");
        root.SetActive(false);
        var game = root.AddComponent<GameController>();
        Fill(game);
        var tile = game.fieldManager.tilePrototype.gameObject;
        tile.AddComponent<tk2dTileButton>();
        tile.AddComponent<TileMovement>();
        tile.AddComponent<BoxCollider>();
        foreach (var star in game.messageGameOver.imageStars) Fill(star.gameObject.AddComponent<BumpingComponent>());
        var prize = game.messageGameOver.messagePrize;
        foreach (var image in new[] { prize.imageGameFail, prize.chestImageClose, prize.chestImageOpen }) image.gameObject.AddComponent<EmergenceByAlphaUI>();
        root.SetActive(true);
        return game;
    }

    /// <summary>The Social scene: the sign-in screen with the given web manager, started.</summary>
    public static SocialControllerFB SignIn(WebManager web)
    {
        var root = new GameObject("Social");
        root.SetActive(false);
        var screen = root.AddComponent<SocialControllerFB>();
        screen.webManager = web;
        Fill(screen);
        root.SetActive(true);
        EngineHost.Frame();
        return screen;
    }

    /// <summary>What the action writes on the console.</summary>
    public static string ConsoleOf(Action action)
    {
        var console = new System.IO.StringWriter();
        var standard = Console.Out;
        Console.SetOut(console);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(standard);
        }
        return console.ToString();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineHost.Frame();
    }

    /// <summary>Runs frames until the condition holds (true) or max frames have run (false).</summary>
    public static bool FramesUntil(Func<bool> condition, int max = 600)
    {
        for (int i = 0; !condition(); i++)
        {
            if (i == max) return false;
            EngineHost.Frame();
        }
        return true;
    }

    /// <summary>The name of a controller's active state (GameController's GamePlay, GameNoMoves,
    /// GameOver...; OnlineController's Ready...).</summary>
    public static string State(object controller)
    {
        var state = controller.GetType().GetField("activeState", All).GetValue(controller);
        return (string)state?.GetType().GetProperty("GetName").GetValue(state);
    }

    public static MahjongSingleManager Single(GameController game)
    {
        return (MahjongSingleManager)typeof(GameController).GetField("singleManager", All).GetValue(game);
    }
}
