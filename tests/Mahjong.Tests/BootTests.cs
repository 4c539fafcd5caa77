/*
 * Boots the game from an InitController object and runs up to ten frames, until a scene is active.
 * It checks that a fresh launch opens Social, and that after Settings.Social.AuthType is set to
 * Self and the engine is restarted, the launch opens Lobby.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class BootTests
{
    static string Boot()
    {
        new GameObject("InitController", typeof(InitController));
        for (int frame = 0; frame < 10 && SceneManager.GetActiveScene().name == ""; frame++)
            EngineHost.Frame();
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void FirstLaunchOpensSocialAndAStoredSignInOpensLobby()
    {
        TestEngine.Fresh();
        Assert.Equal("Social", Boot());

        Mahjong.Settings.Social.AuthType = Mahjong.AuthType.Self;
        TestEngine.Restart();
        Assert.Equal("Lobby", Boot());
    }
}
