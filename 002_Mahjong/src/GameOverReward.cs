using System;
using System.Collections;
using System.Collections.Generic;
using Mahjong.Model;
using UnityEngine;
using UnityEngine.UI;

// Класс который отображает получение награды при заверщении уровня
public class GameOverReward : MonoBehaviour
{
	// Получить состояние
	public bool IsShow { 
		get { 
			return this.gameObject.activeSelf;
		} 
		set { 
			this.gameObject.SetActive(value);
		}
	}

	// Анимация вопросов для сундуков
	bool IsQuestionPlay {
		get { 
			return this.question.gameObject.activeSelf;
		}
		set { 
			this.question.gameObject.SetActive (value);
			// Запускаем анимацию если надо
			if (value) {
				// The coroutine ends by itself once the question object is deactivated.
				StartCoroutine (this.QuestionAnimation ());
			}
		}
	}

	public Sprite[] chestOpenSprites; // Иконки для открытого сундука
	public Sprite[] chestCloseSprites;// Иконки для закрытого сундука
	public Image chestImageClose;     // Изображение закрытого сундука
	public Image chestImageOpen;      // Открытый сундук
	public Image imageGameFail;       // Иконка если была попытка
	public Image imageShinePrototype; // Прототип для свечения
	public Transform question;        // Знак вопроса
	public Transform positionCenter;  // Позиция одна для всех призов в центре
	public Transform[] positionsForPrizes; 

	public GameOverRewardBonus[] rewardItems;

	private List<Image> shines;
	private InternalStateType state;
	private float timeIntervalShowPrize = 0.3f;

	#region Public API: методы

	/// <summary>
	/// IsShow must be set before IsQuestionPlay. The question coroutine runs on this object and
	/// cannot start while it is inactive.
	/// </summary>
	public void Show()
	{
		this.IsShow = true;
		this.IsQuestionPlay = true;
		// Items of a reward shown before are hidden again.
		for (int a = 0; a < this.rewardItems.Length; a++) {
			this.rewardItems [a].IsShow = false;
		}
		imageGameFail.gameObject.SendMessage ("EmergenceReset");
		this.chestImageClose.gameObject.SendMessage ("EmergenceReset");
		this.chestImageOpen.gameObject.SendMessage ("EmergenceReset");
	}

	public void Hide()
	{
		this.IsShow = false;
		this.IsQuestionPlay = false;
	}

	// Воспроизвести
	public void Play(RewardData reward)
	{
		// Если нет данных вылетаем
		if (reward == null)
			throw new NullReferenceException ();

		// Stops the question spin before the chest or the failure icon appears.
		this.IsQuestionPlay = false;
		// Если есть куда-либо звездочки то значит уровень успешно пройден
		// Выводим основной функционал, то есть бонусы
		if (reward.StarCount > 0) {
			StartCoroutine(this.PlayMain (reward));
		}
		// Если звезд нет то выводим сообщение о провале
		else {
			this.imageGameFail.gameObject.SendMessage("EmergenceShow");
		}
	}

	#endregion

	#region Internal virtual API

	// Сброс компонентов
	void Start()
	{
		// All reward items start hidden; each Play*Reward activates only its own item.
		for (int a = 0; a < this.rewardItems.Length; a++) {
			this.rewardItems [a].IsShow = false;
		}
	}

	// Анимирование вопроса
	IEnumerator QuestionAnimation()
	{
		float counterTime = 0.0f;
		Vector3 angle = new Vector3(0,0,0);
		while (IsQuestionPlay) {
			counterTime += Time.deltaTime;
			// Swings between 0 and 180 degrees around Y, one full cycle every 2 seconds.
			angle.y =  90.0f * (Mathf.Sin (counterTime * Mathf.PI) + 1.0f);
			this.question.rotation = Quaternion.Euler (angle);
			yield return null;
		}
	}

	// Главная процедура проигрывания призов
	IEnumerator PlayMain(RewardData reward)
	{
		// Timeline: a 0.4 s pause, 0.95 s of chest, then 0.3 s per shown prize.
		yield return new WaitForSeconds (0.4f);
		// Воспроизводим анимацию открытия сундука, а потом запускаем цикл вывода призов на экран
		yield return StartCoroutine (this.PlayChest (reward.StarCount - 1));
		// ТОТЕМ
		int idPosition = 0;
		if (reward.CountTotem > 0) {
			yield return StartCoroutine (this.PlayRewardTotem(reward, idPosition++));
		}
		// БУСТЕР
		if (reward.CountBooster > 0) {
			yield return StartCoroutine (this.PlayRewardBooster(reward, idPosition++));
		}
		// КОИНЫ
		if (reward.CountCoins > 0) {
			yield return StartCoroutine (this.PlayRewardCoins(reward, idPosition++));
		}
		// ОПЫТ
		if (reward.CountXP > 0) {
			yield return StartCoroutine (this.PlayRewardXP(reward, idPosition++));
		}
		// ПОДАРКИ
		if (reward.ThingPresent.Length > 0) {
			yield return StartCoroutine (this.PlayRewardThing(reward, idPosition++));
		}
		// ПЛИТКИ
		if (reward.TilePresent.Length > 0) {
			yield return StartCoroutine (this.PlayRewardTile(reward, idPosition++));
		}
	}

	// ============================= НАГРАДЫ В ИГРЕ ===================
	// Процедура выдачи тотемов
	IEnumerator PlayRewardTotem(RewardData data, int idPosition)
	{
		GameOverRewardBonus item = this.GetItem ("totem");
		if (item != null) {
			item.IsShow = true;
			item.SetSprite(data.TotemName);
			item.Count = data.CountTotem;
			item.Show(this.positionCenter, this.positionsForPrizes[idPosition]);
			yield return new WaitForSeconds (this.timeIntervalShowPrize);
		}
	}

	IEnumerator PlayRewardBooster(RewardData data, int idPosition)
	{
		GameOverRewardBonus item = this.GetItem ("booster");
		if (item != null) {
			item.IsShow = true;
			item.SetSprite(data.BoosterName);
			item.Count = data.CountBooster;
			item.Show(this.positionCenter, this.positionsForPrizes[idPosition]);
			yield return new WaitForSeconds (this.timeIntervalShowPrize);
		}
	}

	IEnumerator PlayRewardCoins(RewardData data, int idPosition)
	{
		GameOverRewardBonus item = this.GetItem ("coins");
		if (item != null) {
			item.IsShow = true;
			item.Count = data.CountCoins;
			item.Show(this.positionCenter, this.positionsForPrizes[idPosition]);
			yield return new WaitForSeconds (this.timeIntervalShowPrize);
		}
	}

	IEnumerator PlayRewardXP(RewardData data, int idPosition)
	{
		GameOverRewardBonus item = this.GetItem ("xp");
		if (item != null) {
			item.IsShow = true;
			item.Count = data.CountXP;
			item.Show(this.positionCenter, this.positionsForPrizes[idPosition]); 
			yield return new WaitForSeconds (this.timeIntervalShowPrize);
		}
	}

	IEnumerator PlayRewardThing(RewardData data, int idPosition)
	{
		// The cast gives null if the "present" item is not a GameOverRewardPresent, and that prize
		// is skipped.
		GameOverRewardPresent item = this.GetItem ("present") as GameOverRewardPresent;
		if (item != null) {
			item.IsShow = true;
			item.SetSprite(data.ThingPresent);
			item.Show(this.positionCenter, this.positionsForPrizes[idPosition]); 
			yield return new WaitForSeconds (this.timeIntervalShowPrize);
		}
	}

	IEnumerator PlayRewardTile(RewardData data, int idPosition)
	{
		GameOverRewardTiles item = this.GetItem ("tiles") as GameOverRewardTiles;
		if (item != null) {
			item.IsShow = true;
			item.SetSprite(data.TilePresent);
			item.Show(this.positionCenter, this.positionsForPrizes[idPosition]); 
			yield return new WaitForSeconds (this.timeIntervalShowPrize);
		}
	}
	// ============================= КОНЕЦ НАГРАДЫ В ИГРЕ ===================

	// Запускам анимацию сундуков
	IEnumerator PlayChest(int index)
	{
		// Не трогать - последовательность очень важна.
		this.chestImageClose.sprite = this.chestCloseSprites [index];
		this.chestImageClose.gameObject.SendMessage ("EmergenceShow");
		yield return new WaitForSeconds (0.7f);
		this.chestImageOpen.sprite = this.chestOpenSprites [index];
		this.chestImageOpen.gameObject.SendMessage ("EmergenceShow");
		yield return new WaitForSeconds (0.25f);
		this.chestImageClose.gameObject.SendMessage ("EmergenceHide");
	}

	/// <summary>
	/// Returns the first item whose nameItem matches exactly, or null.
	/// </summary>
	GameOverRewardBonus GetItem(string nameItem)
	{
		for (int a = 0; a < this.rewardItems.Length; a++) {
			if (this.rewardItems[a].nameItem == nameItem)
				return this.rewardItems[a];
		}
		return null;
	}
	#endregion

	#region Internal types

	// Состояние сообщения о призах
	enum InternalStateType
	{
		Hidden,
		Ready,
		Showing,
		Showed
	}


	#endregion
}
