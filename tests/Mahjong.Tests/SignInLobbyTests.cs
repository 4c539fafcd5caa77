using System;
using System.IO;
using Facebook.Unity;
using Facebook.Unity.Example;
using Mahjong;
using UnityEngine;
using UnityEngine.SceneManagement;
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

    // Frames until the game has switched scenes; the new scene's name.
    static string SceneAsked()
    {
        SceneBuilder.FramesUntil(() => SceneManager.GetActiveScene().name != "", 200);
        return SceneManager.GetActiveScene().name;
    }

    static SocialControllerFB SignInScreen()
    {
        // No backend in these tests: the screen's requests fail.
        return SceneBuilder.SignIn(new GameObject("Web manager", typeof(WebManager)).GetComponent<WebManager>());
    }

    static LobbyController Lobby()
    {
        // The sign-in screen's server init was answered, so the lobby sends none.
        ModelState.Values.SendInit = true;
        new GameObject("Sound", typeof(SoundController));
        SceneBuilder.TileSets();
        var root = new GameObject("Lobby");
        root.SetActive(false);
        var lobby = root.AddComponent<LobbyController>();
        SceneBuilder.Fill(lobby);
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

        // The screenshot share: the photo uploaded, its address asked, the link shared with it.
        string shared = SceneBuilder.ConsoleOf(() => { screen.Feed(); SceneBuilder.Frames(1); });
        string photo = shared.Substring(shared.IndexOf("\" photo ") + 8).Split('\n')[0].Trim();
        Assert.Contains("FB.ShareLink https://fb.me/1807105449532333 \"Victory!\" photo file:", shared);
        Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, File.ReadAllBytes(new Uri(photo).LocalPath));

        Assert.Equal("Lobby", SceneAsked());
        EngineHost.UsePlayerPrefs(TestEngine.Prefs);
        Assert.Equal(AuthType.Facebook, Settings.Social.AuthType);
        Assert.Equal(AccessToken.CurrentAccessToken.UserId, Settings.Social.Id);
        Assert.Equal("Local Player", Settings.Social.FirstName);
    }

    // The SDK's example menus, each button pressed and drawn through the menu's OnGUI.
    [Theory]
    [InlineData("AccessTokenMenu", "Refresh Access Token", "{}")]
    [InlineData("AppEvents", "Log FB App Event", "FB.LogAppEvent fb_mobile_achievement_unlocked  [fb_description, Clicked 'Log AppEvent' button]\nYou may see results showing up at https://www.facebook.com/analytics/0")]
    [InlineData("AppLinks", "Get App Link", "{}")]
    public void ExampleMenuButtonReachesItsCall(string menu, string button, string log)
    {
        var go = new GameObject(menu, typeof(SocialControllerFB).Assembly.GetType("Facebook.Unity.Example." + menu));
        Assert.Equal("", SceneBuilder.ConsoleOf(() => go.SendMessage("OnGUI")));

        MenuBase.ButtonsPressed.Add(button);

        Assert.Equal(log, SceneBuilder.ConsoleOf(() => go.SendMessage("OnGUI")).Trim().Replace("\r", ""));
        Assert.Empty(MenuBase.ButtonsPressed);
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
