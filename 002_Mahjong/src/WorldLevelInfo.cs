/*
 * A popup showing a level's best score, best time and highscore avatars. Show fills the texts and
 * sends EmergenceShow while the buttons are disabled. EmergenceShowEnd re-enables the buttons on
 * success, and EmergenceHideEnd turns the canvas off. Button messages are republished through
 * OnClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mahjong.Model;

public class WorldLevelInfo : MonoBehaviour
{
	public event Action<string> OnClick;

    [SerializeField]
	private Text meshBestTime;
    [SerializeField]
    private Text meshHeader;
    [SerializeField]
	private Canvas canvas;
    [SerializeField]
	private Button[] buttons;
    public Text buttonBackText;
    public Text buttonPlayText;
    public WorldHighscoreAvatar highscoreAvatar;
	
	public void Show(GameLevel level)
	{
        meshHeader.text = TextManager.GetString("bestScore") 
            + ": " + level.Score.ToString();
        // A level that has not been passed yet shows dashes instead of a time.
        meshBestTime.text = TextManager.GetString("bestTime") 
            + ": " + (level.IsPassed ? TimeToString(level.BestTime) : "- - : - -");
        highscoreAvatar.Set(level);

		SetButtonEnabled( false );
		canvas.enabled = true;
		SendMessage("EmergenceShow");
	}
	
	public void Hide()
	{
		SetButtonEnabled( false );
		SendMessage("EmergenceHide");
	}
	
	public void OnButtonClick(string message)
	{
		if (OnClick != null) {
			OnClick(message);
		}
	}
	
	string TimeToString(int time)
	{
		// Formats seconds as mm:ss, so 75 gives "01:15".
		return (time / 60).ToString("00") + ":" + (time % 60).ToString("00");
	}
	
	void SetButtonEnabled(bool enable) 
	{
		foreach (Button button in buttons) 
		{
			button.enabled = enable;
		}
	}
	
	void Start()
	{
		// Starts hidden: the canvas is turned off and a hide request is sent, which also disables
		// the buttons.
		canvas.enabled = false;
		Hide();
        buttonBackText.text = TextManager.GetString("Back");
        buttonPlayText.text = TextManager.GetString("Play");
    }
	
	void EmergenceShowEnd(bool result)
	{
		if (result)
		{
			SetButtonEnabled(true);
		}
	}
	
	void EmergenceHideEnd(bool result)
	{
		if (result)
		{
			canvas.enabled = false;
		}
	}
}
