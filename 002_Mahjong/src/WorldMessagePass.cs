/*
 * A clickable counter on a locked map door. It shows the same text on several labels and raises
 * OnClick when its button is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldMessagePass : MonoBehaviour
{
    public event Action OnClick;

    [SerializeField]
	private Button button;
	
	[SerializeField]
	private Text[] texts;

	private bool init = false;
	
	private string textMessage = string.Empty;

	public bool IsActive
	{
		get { return gameObject.activeSelf; }
		set 
		{
			// The button listener is attached once, on the first IsActive assignment.
			if (!init) 
			{
                button.onClick.AddListener(ButtonOnClick);
				init	= true;
			}
			gameObject.SetActive( value ); 
		}
	}
	
	public string Text 
	{
		get { return textMessage; }
		set { 
			this.textMessage = value;
			for (int i = 0; i < texts.Length; i++)
			{
				texts[i].text = textMessage;
			}
		}
	}
	
	public void SetMessage(int starsReceived, int starsToPass) 
	{
		// For example, 3 and 10 give "3 / 10".
		Text = string.Format("{0} / {1}", starsReceived, starsToPass);
	}

    private void ButtonOnClick() 
	{
        if (OnClick != null)
        {
            OnClick();
        }
    }
}
