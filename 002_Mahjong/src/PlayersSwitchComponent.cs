/*
 * Drives the player-versus-rival header of an online match: names, avatars, connection loaders and
 * a pair of selectors marking which side is viewed. One flag, isShowPlayer, backs both
 * IsShowPlayer and IsShowRival, so the selectors stay mutually exclusive. A click raises a side's
 * select event only when that side is not the current one; the subscriber then switches by setting
 * the properties.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayersSwitchComponent : MonoBehaviour
{
	// Параметры игрок / оппонент
	public Text rivalName;
	public Text playerName;
	// Аватар для игроков
	public PlayersAvatarComponent playerAvatar;
	public PlayersAvatarComponent rivalAvatar;
	// Индикатор для коннекта
	public Image playerLoader;
	public Image rivalLoader;
	// Уровень игока / оппонента
	float levelRival;
	float levelPlayer;
	// Селекторы
	public GameObject selectorPlayer;
	public GameObject selectorRival;
	/// <summary>
	/// True selects the player's side, false the rival's; there is no state with neither selected.
	/// </summary>
	bool isShowPlayer; // Игрока

	// Событие о клике
	public event Action OnSelectPlayer;
	public event Action OnSelectRival;

	#region Public API: свойства

	// Текущий уровень соперника
	public float LevelRival
	{
		get
		{
			return this.levelRival;
		}
		set
		{
			this.levelRival = value;
			this.rivalLoader.fillAmount = value;
		}
	}

	// Текущий уровень игрока
	public float LevelPlayer
	{
		get
		{
			return this.levelPlayer;
		}
		set
		{
			this.levelPlayer= value;
			this.playerLoader.fillAmount = value;
		}
	}

	// Управление ссостоянием показа
	public bool IsShow
	{
		get
		{
			return gameObject.activeSelf;
		} 
		set
		{
			gameObject.SetActive (value);
		}
			
	}

	public bool IsShowPlayer
	{
		get
		{
			return this.isShowPlayer;
		}
		set
		{
			if (this.isShowPlayer != value) {
				this.isShowPlayer = value;
				this.selectorPlayer.SetActive (value);
				this.selectorRival.SetActive (!value);
			}
		}
	}

	public bool IsShowRival
	{
		get
		{
			return !this.isShowPlayer;
		}
		set
		{
			// The selectors change only on a real change of state. Example: setting IsShowRival to
			// true while isShowPlayer is true clears the flag, hides selectorPlayer and shows
			// selectorRival.
			if (this.isShowPlayer == value) {
				this.isShowPlayer = !value;
				this.selectorPlayer.SetActive (!value);
				this.selectorRival.SetActive (value);
			}
		}
	}
	#endregion


	#region Public API: методы

	public void Disconnect(int state, int disIndex)
	{
		// Only state 0 turns the rival's loader on; disIndex is not read.
		this.rivalAvatar.ShowLoader = (state == 0);
	}

	// Изменение состояния соединения коннекта для локального пользователя
	public void ChangeConnectState(PhotonStateConnect state)
	{
		// Any state other than Connected shows the local player's loader.
		this.playerAvatar.ShowLoader = (state != PhotonStateConnect.Connected);
	}


	// Установить ссылки на картинки
	public void SetAvatars(string player, string rival)
	{
		// Ищем player
		playerAvatar.AvatarURL = player;
		// Ищем rival
		rivalAvatar.AvatarURL = rival;
	}

	// Установить имена
	public void SetNames(string player, string rival)
	{
		playerName.text = player;
		rivalName.text = rival;
	}


	// Нажатие на кнопку игрок
	public void ClickPlayer()
	{
		if (!isShowPlayer && (OnSelectPlayer != null))
		{
			OnSelectPlayer();
		}
	}

	// Нажатие на кпонку соперник
	public void ClickRival()
	{
		if (isShowPlayer && (OnSelectRival != null))
		{
			OnSelectRival();
		}
	}

	#endregion

	#region Internal virtual API

	void Start()
	{
		this.playerAvatar.ShowLoader = false;
		this.rivalAvatar.ShowLoader = false;
	}

	#endregion
}
