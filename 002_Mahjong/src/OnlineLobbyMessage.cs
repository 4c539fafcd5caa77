/*
 * Pop-up message with one button. Show and Hide send EmergenceShow and EmergenceHide to components
 * on the same GameObject, which report back through EmergenceShowEnd and EmergenceHideEnd. The
 * button stays disabled until a show completes, and the canvas is disabled only after a hide
 * completes; OnHidden then passes the result on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnlineLobbyMessage : MonoBehaviour
{
	public Text textMessage;
	public Text textButton;
	public Button button;
	public Canvas canvas;


	public string TextMessage
	{
		get { return textMessage.text; }
		set { textMessage.text = value; }
    }

	public string TextButton
    {
        get { return textButton.text; }
        set { textButton.text = value; }
    }

	public bool IsShowButton
	{
		get { return button.gameObject.activeSelf; }
		set { button.gameObject.SetActive(value); }
    }

	public event Action OnClick;
	public event Action<bool> OnHidden;

	public void Show()
	{
		button.enabled = false;
		canvas.enabled = true;
		// SendMessage calls EmergenceShow on the components of this GameObject; the button is
		// enabled again only in EmergenceShowEnd.
		SendMessage("EmergenceShow");
    }

	public void Show(String textMessage)
	{
		Show();
		TextMessage = textMessage;
	}

	public void Show(string textMessage, string textButton)
	{
		Show();
		TextMessage = textMessage;
        TextButton = textButton;
    }


	public void Hide()
	{
		button.enabled = false;
		SendMessage("EmergenceHide");
	}

	public void Reset()
	{
		button.enabled = false;
		SendMessage("EmergenceReset");
	}



	private void OnButtonClick()
	{
		if(OnClick != null)
		{
			OnClick.Invoke();
		}
    }


    void Start ()
	{
		button.onClick.AddListener(OnButtonClick);
	}

	void EmergenceShowEnd(bool result)
    {
        if (result)
        {
            button.enabled = true;
        }
    }

	void EmergenceHideEnd(bool result)
    {
        if (result)
        {
            canvas.enabled = false;
        }
		// OnHidden is raised even when the hide did not finish, with a result of false.
		if(OnHidden != null)
		{
			OnHidden.Invoke(result);
		}
    }
}
