/*
 * Player panel for the online lobby: Show fills rank, name, score, game count and the coin balance
 * from the model, sets the localized header, button and column titles, and starts an avatar load
 * when the player has one, while Hide and IsShow toggle the whole GameObject.
 */
using Mahjong.Model;
using UnityEngine;
using UnityEngine.UI;

public class OnlinePlayerInfoComponent : MonoBehaviour
{
	public Image avatarImage;

	public Text textHeader;
	public Text textButton;
	public Text textBalance;
	public Text textRank;
	public Text textName;
	public Text textScore;
	public Text textCount;

	public Text titleScore;
	public Text titleRank;
	public Text titleCount;

	public void Show(OnlinePlayerData playerInfo)
	{
		IsShow = true;
        textBalance.text = Model.Values.Coins.ToString();
        textRank.text = playerInfo.rank.ToString();
        textName.text = playerInfo.username;
        // Groups digits with spaces, so 1234567 shows as "1 234 567".
        textScore.text = playerInfo.score.ToString("### ### ##0");
        textCount.text = playerInfo.games.ToString();
        textHeader.text = TextManager.GetString("Multiplayer");
        textButton.text = TextManager.GetString("Play");
        titleCount.text = TextManager.GetString("countGames");
        titleRank.text = TextManager.GetString("rankPlayer");
        titleScore.text = TextManager.GetString("onlineScore");
        if(playerInfo.avatar.Length > 0)
		{
			AvatarLoader.GetAvatar(playerInfo.avatar, (Texture2D texture) => {
				avatarImage.sprite = AvatarLoader.CreateSprite(texture);
			});
		}
	}

	public void Hide()
	{
		IsShow = false;
	}

	public bool IsShow
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}
}
