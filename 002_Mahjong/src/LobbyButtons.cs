/*
 * Fills the four lobby button captions at Start with localized strings looked up by key through
 * TextManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyButtons : MonoBehaviour
{
	public Text buttonShopText;
	public Text buttonSingleText;
	public Text buttonOnlineText;
	public Text buttonQuitText;


	void Start ()
	{
		buttonShopText.text = TextManager.GetString("Account");
		buttonSingleText.text = TextManager.GetString("SinglePlayer");
		buttonOnlineText.text = TextManager.GetString("OnlineGame");
		buttonQuitText.text = TextManager.GetString("Exit");
    }
}
