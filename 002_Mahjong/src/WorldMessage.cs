/*
 * A message popup with one button. Show and Hide keep the button disabled until the matching End
 * callback reports success. OnClick reports button presses, and OnHidden reports every hide
 * outcome, while the canvas is turned off only on success.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldMessage : MonoBehaviour
{
	public event Action OnClick;
    public event Action<bool> OnHidden;

    public Text textMessage;
	public Text textButton;
	public Button button;
	public Canvas canvas;
	
	public string Message
	{
		get { return textMessage.text; }
		set { textMessage.text = value; } 
	}
	
	public void Show()
	{
		button.enabled = false;
		canvas.enabled = true;
		SendMessage("EmergenceShow");
	}
	
	public void Hide()
	{
		button.enabled = false;
		SendMessage("EmergenceHide");
	}
	
	/// <summary>
	/// Sends EmergenceReset and also leaves the button disabled.
	/// </summary>
	public void Reset()
	{
		button.enabled = false;
		SendMessage("EmergenceReset");
	}
	
	private void OnButtonClick()
	{
		if (OnClick != null) {
			OnClick();
		}
	}
	
	void Start()
	{
		button.onClick.AddListener(OnButtonClick);
	}
	
    private void EmergenceShowEnd(bool result)
    {
        if (result)
        {
            button.enabled = true;
        }
    }
	
	private void EmergenceHideEnd(bool result)
	{
		if (result)
		{
			canvas.enabled = false;
		}

        if (OnHidden != null)
        {
            OnHidden(result);
        }
	}
}
