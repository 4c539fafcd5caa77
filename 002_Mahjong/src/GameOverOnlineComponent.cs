/*
 * Fills a two-player result panel with the winner on one side and the loser on the other, each
 * with name, score and avatar. IsShow maps straight onto the game object's active state.
 */
using UnityEngine;
using UnityEngine.UI;

// Класс отображает данные о игроках для бульшей части онлайн режимов
public class GameOverOnlineComponent : MonoBehaviour
{
	bool isShow;
	public bool IsShow { 
		get { 
			return gameObject.activeSelf;
		} 
		set { 
			gameObject.SetActive(value);
		}
	}

	// Рендер для победителя
	public Image winAvatar;
	public Text winName;
	public Text winScore;

	// Рендер для проигравшего
	public Image loseAvatar;
	public Text loseName;
	public Text loseScore;

	public void Show(OnlinePlayerData winPlayer, OnlinePlayerData losePlayer)
	{
		this.IsShow = true;

		// ==== WIN
		this.winName.text = winPlayer.username;
		this.winScore.text = winPlayer.score.ToString ();
		// An empty avatar string skips the request, so the image keeps whatever sprite it already
		// had. Otherwise the sprite is set in the callback given to AvatarLoader.
		if (winPlayer.avatar.Length > 0) {
			AvatarLoader.GetAvatar (winPlayer.avatar, (Texture2D texture) => {
				this.winAvatar.sprite = AvatarLoader.CreateSprite(texture);
			});
		}

		// === LOSE
		this.loseName.text = losePlayer.username;
		this.loseScore.text = losePlayer.score.ToString ();
		if (losePlayer.avatar.Length > 0) {
			AvatarLoader.GetAvatar (losePlayer.avatar, (Texture2D texture) => {
				this.loseAvatar.sprite = AvatarLoader.CreateSprite(texture);
			});
		}
	}

	/// <summary>
	/// Names, scores and sprites set by Show stay in place after hiding.
	/// </summary>
	public void Hide()
	{
		this.IsShow = false;
	}

}
