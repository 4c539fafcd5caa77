/*
 * Top-bar readouts for stars, lives, coins and user name, where each property writes straight to
 * its Text, plus a countdown for life recovery. LifesTime shows the timer and starts a coroutine.
 * When the countdown runs out, the timer is hidden and OnLifesTime is raised. OnAddClick
 * republishes button messages.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WorldDashboard : MonoBehaviour
{
	public event Action OnLifesTime;
    public event Action<string> OnAddClick;
	
    public Text textStars;
    public Text textLife;
	public Text textLifeTimer;
    public Text textCoins;
    public Text textUserName;
    public Image imageRecovery;
	private int lifesStore;
	private int starsStore;
	private int coinsStore;
	private bool recovertTimer;
	
	public int Lifes
	{
		get { return lifesStore; }
		set 
        {
			lifesStore = value;
			textLife.text = value.ToString();
		}
	}
	
	public int Stars
	{
		get { return starsStore; }
		set 
        {
			starsStore = value;
			textStars.text = value.ToString();
		}
	}
	
	public int Coins
	{
		get { return coinsStore; }
		set 
        {
			coinsStore = value;
			textCoins.text = value.ToString();
		}
	}
	
	public bool RecovertTimer 
	{
		get { return recovertTimer; }
		set
        {
			recovertTimer = value;
			imageRecovery.enabled = value;
			textLifeTimer.enabled = value;
		}
	}

    public string UserName
    {
        get { return textUserName.text; }
        set { textUserName.text = value; }
    }

    void Start()
	{
		RecovertTimer = false;
    }
	
	public void LifesTime(float time)
	{
		RecovertTimer = true;
		StartCoroutine(TimerForLife(time));
	}

    public void OnButtonAddClick(string message) 
	{
        if (OnAddClick != null) 
		{
            OnAddClick(message);
        }
    }
	
	IEnumerator TimerForLife(float totalSeconds)
	{
		// A value of -1 never matches a truncated non-negative time, which forces the first frame
		// to write the label.
		int time = -1;
		
		while (totalSeconds > 0)
		{
			// The label is rewritten only when the whole-second value changes, not on every frame.
			if (time != (int)totalSeconds)
			{
				time = (int)totalSeconds;
				textLifeTimer.text = TimeToString(time);
			}

			yield return null;
			totalSeconds =  totalSeconds - Time.deltaTime;
		}

		// Hiding the timer and raising the event both happen only when a listener is attached.
		if (OnLifesTime != null)
		{
			RecovertTimer = false;
			OnLifesTime();
		}
	}
	
	string TimeToString(int time)
	{
		// Formats minutes and seconds with two digits each, so 125 gives "02:05".
		return (time / 60).ToString("00") + ":" + (time % 60).ToString("00");
	}
}
