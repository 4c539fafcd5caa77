/*
 * One leaderboard row, showing a player's rank, name, score and game count, plus a sprite loaded
 * through AvatarLoader when an avatar is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineLeaderboardItem : MonoBehaviour
{
	public Image avatarImage;

	public Text textRank;
	public Text textName;
	public Text textScore;
	public Text textCount;

	private bool isPlayer;

	public bool IsShow
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public bool IsPlayer
	{
		get { return isPlayer; }
		set
		{
			isPlayer = value;
			// The player's own row is drawn in yellow and every other row in white.
			Color textColor = (value) ? Color.yellow : Color.white;
			textRank.color = textColor;
			textName.color = textColor;
			textScore.color = textColor;
			textCount.color = textColor;
		}
	}

	public void Hide()
	{
        IsShow = false;
    }

	public void Show(OnlinePlayerData playerInfo)
	{
		IsShow = true;
		textRank.text = playerInfo.rank.ToString();
		textName.text = playerInfo.username;
		// Groups digits with spaces, so 1234567 becomes "1 234 567".
		textScore.text = playerInfo.score.ToString("### ### ##0");
		textCount.text = playerInfo.games.ToString();
		if(playerInfo.avatar.Length > 0)
		{
			// The sprite is replaced when the loader calls back; an empty avatar leaves the
			// current sprite as it is.
			AvatarLoader.GetAvatar(playerInfo.avatar, (Texture2D texture) => {
				avatarImage.sprite = AvatarLoader.CreateSprite(texture);
			});
		}
    }
}
