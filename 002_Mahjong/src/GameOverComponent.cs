using System;
using System.Collections;
using Mahjong;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result screen for both modes. Show and hide are run by "Emergence*" messages sent to components
/// on this object. Their completion returns through EmergenceShowEnd and EmergenceHideEnd.
/// </summary>
public class GameOverComponent : MonoBehaviour {

	public Text meshHeader;          // Заголовоко с текущим результатом,
	public Text meshMessage;         // Заголовок с описанием результата

	public Image[] imageStars;       // Массив всех звезд для игрока.
	public Button[] buttons;         // Массив доступных кнопок
	public Canvas canvas;            // Родительский холст

	public Sprite spriteDisableStar; // Спрайт звезды для закрытого состояния
	public Sprite spriteEnableStar;  // Спрайт звезды для открытого состояния

	public GameOverReward messagePrize; // Сообщение для награды
	bool isShow;

	public GameObject starsParent;
	public GameObject prizeParent;

	float totalTime = 1f;

	public GameOverOnlineComponent onlineComponent; // Отображает данные для онлайн игры

	public event Action<string> OnClick; // Событие о нажатии любой кнопки
	public event Action OnShowed;        //Событие о том что сообщение отображено

	#region Public API: свойства

	// Текущее состояние отображения холста
	public bool CanvasEnabled
	{
		get
		{
			return this.canvas.enabled;
		}
		set
		{
			this.canvas.enabled = value;
		}
	}
	#endregion

	#region Public API: методы

	public void ShowSingle(Mahjong.Model.GamePlayData data)
	{
		this.ShowInternal ();
		// An online result shown before hides the stars and the prize.
		this.starsParent.SetActive (true);
		this.prizeParent.SetActive (true);
		// The coroutine yields until the show animation reports success, so the header and star
		// reset below are done before any counting starts.
		StartCoroutine (this.Showing (data));
		this.messagePrize.Show ();

		this.meshHeader.text = "0";
		this.SetStarsState (0);

		this.onlineComponent.Hide ();

	}

	public void ShowOnline(OnlineOverData data)
	{
		this.ShowInternal ();
		this.messagePrize.Hide ();
		this.starsParent.SetActive (false);
		this.prizeParent.SetActive (false);

		if (data.IsWin)
		{
			this.meshHeader.text = TextManager.GetString ("youWin");
		}
		else
		{
			this.meshHeader.text = TextManager.GetString ("youLose");
		}
		this.onlineComponent.Show (data.PlayerData, data.RivalData);
	}


	// Скрытие сообщение
	public void Hide()
	{
		this.SetButtonsEnabled (false);
		isShow = false;
		// The canvas is turned off only in EmergenceHideEnd, once the animation ends.
		this.SendMessage ("EmergenceHide");
	}

	// Нажатие на любую кнопку из меню
	public void OnClickButton(string message)
	{
		if (this.OnClick != null) {
			this.OnClick(message);
		}
	}

	// Проиграть сообщение о призе
	internal void ShowPrize(Mahjong.Model.RewardData prizeData)
	{
		messagePrize.Play(prizeData);
	}
	#endregion

	#region Internal virtual API

	// Сброс состояния
	void Start()
	{
		// Сбрасывает анимацию
		this.SetButtonsEnabled (false);
		// The canvas starts hidden and is enabled only by ShowInternal.
		this.CanvasEnabled = false;
		this.SendMessage ("EmergenceReset");

		for (int a = 0; a < this.imageStars.Length; a++) {
			this.imageStars[a].sprite = this.spriteDisableStar;
		}
	}

	void ShowInternal()
	{
		CanvasEnabled = true;
		this.SendMessage ("EmergenceShow");
	}

	// Общая процедура отображения 
	private IEnumerator Showing(Mahjong.Model.GamePlayData data)
	{
		// isShow is set only by a successful EmergenceShowEnd and cleared by Hide. A failed show
		// animation leaves the count waiting here.
		while (!isShow) {
			yield return null;
		}
		// Включаем звезды и окно очков с вычислениями 
		StartCoroutine (this.ShowingStar (data.CountStar));
		StartCoroutine (this.ShowingScore (data.Score, data.CountStar));
	}

	// Процедура подсчета для полученных очков
	IEnumerator ShowingScore(float score, int star)
	{
		float scoreCounter = 0f;
		while (scoreCounter < score)
		{
			// The step is proportional to the score, so any score reaches its end in about
			// totalTime seconds. The clamp stops the last frame overshooting. A score of zero
			// skips the loop and fires OnShowed at once.
			scoreCounter += score * (Time.deltaTime / totalTime);
			if (scoreCounter > score)
				scoreCounter = score;
			// E.g. 1234567 shows as "1 234 567".
			this.meshHeader.text = ((int)scoreCounter).ToString("### ### ##0");

			yield return null;
		}
		if (this.OnShowed != null) {
			this.OnShowed();
		}
	}

	// Показывает звездочки в зависимости от пройденного уровня
	IEnumerator ShowingStar(int star)
	{
		if (star > 0)
		{
			this.PlayStarAnimation(this.imageStars[0]);
			if (star > 1)
			{
				// With totalTime 1 the stars light at 0, 0.33 and 0.66 s. A count above three
				// still lights only three.
				yield return new WaitForSeconds(this.totalTime * 0.33f);
				this.PlayStarAnimation(this.imageStars[1]);
				if (star > 2)
				{
					yield return new WaitForSeconds(this.totalTime * 0.33f);
					this.PlayStarAnimation(this.imageStars[2]);
				}
			}
		}
	}

	private void PlayStarAnimation(Image image)
	{
		if (image != null) {
			image.sprite = this.spriteEnableStar;
			image.GetComponent<BumpingComponent> ().Play ();
		}
	}

	private void SetButtonsEnabled(bool value)
	{
		for(int a = 0; a < this.buttons.Length; a++)
			this.buttons [a].enabled = value;
	}

	// Устанавливает количество открытых звезд
	private void SetStarsState(int showStar)
	{
		for (int a = 0; a < this.imageStars.Length; a++) {
			this.imageStars[a].sprite = (a < showStar) ? this.spriteEnableStar : this.spriteDisableStar;
		}
	}

	#endregion

	#region Event Handlers

	// Завершение анимации при показе
	private void EmergenceShowEnd(bool result)
	{
		if (result)
		{
			SetButtonsEnabled(true);
			isShow = true;
		}
	}

	// Завершение анимации при скрытии
	private void EmergenceHideEnd(bool result)
	{
		// A hide cut short by a new show leaves the canvas on.
		if (result)
		{
			this.CanvasEnabled = false;
		}
	}
	#endregion

}
