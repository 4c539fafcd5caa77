using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageNoMove : MonoBehaviour {

	public Text buttonText;         // Текст для кнопки

	[SerializeField]
	private Text meshTitle;         // Заголовок
	[SerializeField]
	private Text meshMessage;       // Сообщение
	[SerializeField]
	private Canvas canvas;          // Канвас
	[SerializeField]
	private Button[] buttons;       // Массив кнопок

	public event Action<string> OnClick;

	#region Public API: свойства

	// Текущий текст заголовка
	public string Title
	{
		get
		{
			// Both text properties tolerate an unassigned field: reads return empty, writes are
			// ignored.
			return (this.meshTitle == null) ? string.Empty : this.meshTitle.text;
		}
		set
		{
			if (this.meshTitle != null)
				this.meshTitle.text = value;
		}
	}

	// Установливает текст сообщения
	public string Message
	{
		get
		{
			return (this.meshMessage == null) ? string.Empty : this.meshMessage.text;
		}
		set
		{
			if (this.meshMessage != null)
				this.meshMessage.text = value;
		}
	}

	bool CanvasEnabled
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

	public void Show(string message, bool showButton) {
		// Uses the localized "ScrambleADS" title.
		Show (TextManager.GetString ("ScrambleADS"), message, showButton);
	}

	public void Show(string title, string message, bool showButton)
	{
		this.Message = message;
		// Without a button the title is cleared and the buttons keep their current state. Only
		// Hide and Start deactivate them.
		if (showButton)
		{
			this.Title = title;
			this.buttonText.text = TextManager.GetString("Scramble");
			this.SetButtonsEnabled(true);
		}
		else
		{
			this.Title = string.Empty;
		}
		this.CanvasEnabled = true;
		// Запускаем анимацию
		SendMessage("EmergenceShow");
	}

	/// <summary>
	/// Buttons are enabled before the show animation starts.
	/// </summary>
	public void Show(string title, string message, string buttonText)
	{
		this.Title = title;
		this.Message = message;
		this.buttonText.text = buttonText;
		this.CanvasEnabled = true;
		this.SetButtonsEnabled (true);
		// Запускаем анимацию
		SendMessage("EmergenceShow");
	}
	// Скрытие сообщение
	public void Hide()
	{
		this.SetButtonsEnabled(false);
		SendMessage("EmergenceHide");
	}

	// Нажатие на любую кнопку из меню
	public void OnClickButton(string message)
	{
		if (this.OnClick != null)
			this.OnClick(message);
	}

	#region Internal virtual API

	// Вызывает переинициализацию состояния кнопок
	void Start()
	{
		CanvasEnabled = false;
		this.SetButtonsEnabled(false);
		// Вызываем сброс состояния объекта на всех компонентах которые могут обрабатывать это
		// действие 
		this.SendMessage("EmergenceReset");
	}

	// Управляет состоянием кнопок
	void SetButtonsEnabled(bool value)
	{
		foreach(Button button in buttons)
			button.gameObject.SetActive(value);

	}

	// Требуется для отображения сообщения с кнопкой по требованию
	void HandleOnAppearanceCompleted(bool result)
	{
		// A failed appearance hides the canvas instead of showing the buttons.
		if (result) {
			this.SetButtonsEnabled (true);
		} else {
			this.CanvasEnabled = false;
		}

	}
	#endregion
	#region Event Handlers

	// Завершение анимации при показе
	private void EmergenceShowEnd(bool result)
	{
	}

	// Завершение анимации при скрытии
	private void EmergenceHideEnd(bool result)
	{
		// The canvas stays on if the hide animation reports failure.
		if (result)
		{
			CanvasEnabled = false;
		}
	}
	#endregion
}
