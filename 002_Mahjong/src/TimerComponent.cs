/*
 * Renders a timer from TimeValue. The value is shown as mm:ss and turned into a ratio of the total
 * time, which drives the fill amount, a four-color gradient and the star level in TimerLevels.
 * Init sets the total time, and AddedTime and AddedTimeEnable control a separate text for extra
 * time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimerComponent : MonoBehaviour
{
	public Text textAddedTime;

    [SerializeField]
    private Image fluidTimer;
    [SerializeField]
    private Text textTimer;

	[SerializeField]
	private Color colorA = Color.green;
	[SerializeField]
	private Color colorB = Color.yellow;
	[SerializeField]
	private Color colorC = Color.yellow;
	[SerializeField]
	private Color colorD = Color.red;

    /// <summary>
    /// totalTime starts at 10 so that UpdateTimer can divide before Init is called.
    /// </summary>
    private float timeValue, totalTime = 10, addedTime;
	public TimerLevels timerLevels;

	public float TimeValue
    {
        get { return timeValue; }
        set
        {
            timeValue = value;
            UpdateTimer();
        }
    }

    public float AddedTime
    {
        set
        {
			textAddedTime.text = TimeToString((int)value);
        }
    }

    public bool AddedTimeEnable
    {
        get { return textAddedTime.enabled; }
        set { textAddedTime.enabled = value; }
    }

    public void Init(float totalTime)
    {
        if(totalTime == 0)
        {
            throw new Exception("Error: The total time can be zero!");
        }
        this.totalTime = totalTime;
    }

    private void Start()
    {
        UpdateTimer();
    }

    private void UpdateTimer()
    {
        textTimer .text= TimeToString((int)timeValue);

        // A totalTime of 120 and a timeValue of 30 give 0.75; the ratio is clamped at 0 once
        // timeValue passes totalTime.
        float ratio = 1 - timeValue / totalTime;
		if(ratio < 0 )
		{
			ratio = 0;
		}

        // Scaled to the range 0 to 3 so that each third picks one color pair: 0.75 gives 2.25, a
        // quarter of the way from colorB to colorA.
        SetTimerColor(ratio * 3);
        SetTimerLevels(ratio);

		fluidTimer.fillAmount = ratio;
    }

	private void SetTimerLevels(float ratio)
	{
		if(ratio > Mahjong.Settings.Values.TimePosiotionStar3)
		{
			timerLevels.SetLevel(3);
		}
		else if (ratio > Mahjong.Settings.Values.TimePosiotionStar2)
		{
			timerLevels.SetLevel(2);
		}
		else if (ratio > Mahjong.Settings.Values.TimePosiotionStar1)
		{
			timerLevels.SetLevel(1);
		}
		else
		{
			timerLevels.SetLevel(0);
		}
	}

    private void SetTimerColor(float colorPosition)
    {
        if(colorPosition > 2)
        {
			fluidTimer.color = Color.Lerp(colorB, colorA, colorPosition - 2);
		}
        else if(colorPosition > 1)
        {
			fluidTimer.color = Color.Lerp(colorC, colorB, colorPosition - 1);
		}
		else
		{
			fluidTimer.color = Color.Lerp(colorD, colorC, colorPosition);
		}
    }

	private string TimeToString(int value)
	{
		// 125 seconds show as "02:05".
		return (value / 60).ToString("00") + ":" + (value % 60).ToString("00");
	}
}
