using Facebook.Unity;
using Mahjong;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ModelState = Mahjong.Model.Model;

// The sign-in screen (SocialControllerFB) and the lobby (LobbyController), each built as its scene
// would build it, after the boot has loaded the model.
[Collection("Engine")]
public class SignInLobbyTests
{
    public SignInLobbyTests()
    {
        TestEngine.Fresh();
        ModelState.SceneAwake();
        WebManager.instance = null;
    }

    static T Child<T>(GameObject parent) where T : Component
    {
        var go = new GameObject(typeof(T).Name, typeof(T));
        go.transform.SetParent(parent.transform);
        return go.GetComponent<T>();
    }

    // Frames until the game has switched scenes; the new scene's name.
    static string SceneAsked()
    {
        for (int i = 0; i < 200 && SceneManager.GetActiveScene().name == ""; i++)
            EngineHost.Frame();
        return SceneManager.GetActiveScene().name;
    }

    SocialControllerFB SignInScreen()
    {
        // No backend in these tests: the screen's requests go to a closed local port and fail.
        PlayerPrefs.SetString("server_web", "http://127.0.0.1:9");
        var web = new GameObject("Web manager", typeof(WebManager)).GetComponent<WebManager>();

        var root = new GameObject("Social");
        root.SetActive(false);
        var screen = root.AddComponent<SocialControllerFB>();
        screen.imageFore = Child<Image>(root);
        screen.imageBack = Child<Image>(root);
        screen.textButtonVk = Child<Text>(root);
        screen.textButtonGuest = Child<Text>(root);
        screen.buttonVk = Child<Button>(root);
        screen.buttonGuest = Child<Button>(root);
        screen.webManager = web;
        var message = Child<WorldMessage>(root);
        message.gameObject.AddComponent<EmergenceByAlphaUI>();
        message.textMessage = Child<Text>(message.gameObject);
        message.textButton = Child<Text>(message.gameObject);
        message.button = Child<Button>(message.gameObject);
        message.canvas = Child<Canvas>(message.gameObject);
        screen.message = message;
        root.SetActive(true);
        EngineHost.Frame();
        return screen;
    }

    LobbyController Lobby()
    {
        // The sign-in screen's server init was answered, so the lobby sends none.
        ModelState.Values.SendInit = true;
        new GameObject("Sound", typeof(SoundController));
        var tiles = new GameObject("TilesCollections");
        tiles.SetActive(false);
        EngineHost.SetResource("Prefabs/TilesCollections", tiles.AddComponent<TileCollectionManager>());
        tiles.SetActive(true);

        var root = new GameObject("Lobby");
        root.SetActive(false);
        var view = root.AddComponent<LobbyViewManager>();
        view.imageFore = Child<Image>(root);
        view.imageBack = Child<Image>(root);
        var lobby = root.AddComponent<LobbyController>();
        lobby.parent = root;
        lobby.viewManager = view;
        root.SetActive(true);
        EngineHost.Frame();
        return lobby;
    }

    [Fact]
    public void GuestStoresSelfAndOpensLobby()
    {
        var screen = SignInScreen();
        Assert.Equal("Play as guest", screen.textButtonGuest.text);
        Assert.Equal("Log in with Facebook", screen.textButtonVk.text);
        Assert.True(screen.buttonGuest.gameObject.activeSelf);

        screen.OnButtonGuest("guest");

        Assert.Equal("Lobby", SceneAsked());
        EngineHost.UsePlayerPrefs(TestEngine.Prefs);
        Assert.Equal(AuthType.Self, Settings.Social.AuthType);
    }

    [Fact]
    public void FacebookLoginStoresTheAccount()
    {
        var screen = SignInScreen();

        screen.OnButtonVK("vk");

        Assert.False(screen.buttonGuest.gameObject.activeSelf);
        Assert.Equal("Log out of Facebook", screen.textButtonVk.text);
        Assert.Equal("Lobby", SceneAsked());
        EngineHost.UsePlayerPrefs(TestEngine.Prefs);
        Assert.Equal(AuthType.Facebook, Settings.Social.AuthType);
        Assert.Equal(AccessToken.CurrentAccessToken.UserId, Settings.Social.Id);
        Assert.Equal("Local Player", Settings.Social.FirstName);
    }

    [Fact]
    public void LogoutClearsTheAccount()
    {
        Settings.Social.Id = "42";
        Settings.Social.FirstName = "Ann";
        Settings.Social.LastName = "Lee";
        Settings.Social.Avatar = "http://127.0.0.1/ann.png";
        Settings.Social.AuthType = AuthType.Facebook;
        var screen = SignInScreen();
        Assert.Equal("Log out of Facebook", screen.textButtonVk.text);

        screen.OnButtonVK("vk");

        // The unbind answer (the account's own name and avatar) needs the stand-in backend.
        Assert.Equal(AuthType.None, Settings.Social.AuthType);
        Assert.Equal("", Settings.Social.Id + Settings.Social.FirstName + Settings.Social.LastName + Settings.Social.Avatar);
        Assert.True(screen.buttonGuest.gameObject.activeSelf);
        Assert.Equal("Log in with Facebook", screen.textButtonVk.text);
    }

    [Theory]
    [InlineData("shop", "Social")]
    [InlineData("single", "Maps")]
    [InlineData("online", "Online")]
    public void LobbyButtonOpensItsScene(string button, string scene)
    {
        Lobby().OnButtonClick(button);

        Assert.Equal(scene, SceneAsked());
    }

    [Fact]
    public void LobbyQuitEndsTheGame()
    {
        Lobby().OnButtonClick("quit");

        Assert.True(EngineHost.QuitRequested);
    }
}
