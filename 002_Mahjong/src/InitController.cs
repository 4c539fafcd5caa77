/*
 * Sets the screen sleep timeout to 1000 seconds, wakes the shared model, then loads Social when no
 * auth type is set, otherwise Lobby.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Mahjong.Model;

public class InitController : MonoBehaviour
{
    void Awake()
    {
        Screen.sleepTimeout = 1000;
    }

	void Start ()
	{
        Model.SceneAwake();

        if (Mahjong.Settings.Social.AuthType == Mahjong.AuthType.None)
            SceneManager.LoadScene("Social");
        else
            SceneManager.LoadScene("Lobby");
	}
}
