using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows remaining time as mm:ss, a fill bar and colour, and the bonus tier for how much of
/// totalTime is left.
/// </summary>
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
        // A zero total would divide by zero in UpdateTimer.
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

        // The remaining fraction, so 30 s on a 120 s total gives 0.75. Overruns are clamped to 0
        // and never go negative.
        float attitude = 1 - timeValue / totalTime;
		if(attitude < 0 )
		{
			attitude = 0;
		}

        // Scaled to 0..3 so each third of the bar blends between one pair of colours: D to C, C to
        // B, then B to A.
        SetTimerColor(attitude * 3);
        SetTimerLevels(attitude);

		fluidTimer.fillAmount = attitude;
    }

	private void SetTimerLevels(float attitude)
	{
		// With 0.75 left the tier is 3; 0.05 or less left gives tier 0.
		if(attitude > 0.7f)
		{
			timerLevels.SetLevel(3);
		}
		else if (attitude > 0.35f)
		{
			timerLevels.SetLevel(2);
		}
		else if (attitude > 0.05f)
		{
			timerLevels.SetLevel(1);
		}
		else
		{
			timerLevels.SetLevel(0);
		}
	}

    private void SetTimerColor(float attitude)
    {
        if(attitude > 2)
        {
			fluidTimer.color = Color.Lerp(colorB, colorA, attitude - 2);
		}
        else if(attitude > 1)
        {
			fluidTimer.color = Color.Lerp(colorC, colorB, attitude - 1);
		}
		else
		{
			fluidTimer.color = Color.Lerp(colorD, colorC, attitude);
		}
    }

	private string TimeToString(int value)
	{
		// 125 seconds gives "02:05". Minutes are not capped at 59.
		return (value / 60).ToString("00") + ":" + (value % 60).ToString("00");
	}
}
