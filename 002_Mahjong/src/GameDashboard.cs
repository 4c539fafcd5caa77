/*
 * Shows the in-game HUD (score, completion percentage and a timer), all read from the GamePlayData
 * passed to Init. Init must run first, because Run, Undo and Update read that data. Run and Undo
 * refresh the score text and start a short color flash, and while IsPlaying is true Update copies
 * either the stop time or the running counter into the TimerComponent every frame.
 */
using System;
using System.Collections;
using Mahjong.Model;
using UnityEngine;
using UnityEngine.UI;

public class GameDashboard : MonoBehaviour
{
	public TimerComponent timer;
	public Text textScore;
	public Text textCompletion;
	public Canvas canvas;

    /// <summary>
    /// Seconds a score flash takes to fade back to the default color; Flash divides by it.
    /// </summary>
    [Range(0.01f, 5f)]
    public float timeFlash = 1f;
	private Color colorDefaultScore;
	private GamePlayData gameInfo;
    private float completionLevel;
    /// <summary>
    /// Counter shared by Flash runs: each new flash bumps it, and an older run stops once its id no
    /// longer matches.
    /// </summary>
    private int idCoroutine;
    private bool isPlaying, isStopTime;

    public float Completion
    {
        get
        {
            return completionLevel;
        }
        set
        {
            completionLevel = value;
            // A value of 0.456 shows as "45.6 %".
            textCompletion.text = (completionLevel * 100f).ToString("0.0") + " %";
        }
    }

    public bool IsActive
    {
        get { return canvas.enabled; }
        set { canvas.enabled = value; }
    }

    public bool IsPlaying
    {
        get { return isPlaying; }
        set { isPlaying = value; }
    }


	public void Init(GamePlayData gameInfo)
	{
		this.gameInfo = gameInfo;
    	timer.Init(gameInfo.levelData.TravelTime);
        Completion = 0f;
        textScore.text = "0";
        StartCoroutine(Flash(Color.clear));
	}

	public void Run()
	{
		textScore.text = gameInfo.Score.ToString();
        Completion = gameInfo.CompletionLevel;
        StartCoroutine(Flash(Color.green));
	}

	public void Undo()
	{
		textScore.text = gameInfo.Score.ToString();
        StartCoroutine(Flash(Color.red));
	}

    public void Reset()
    {
        timer.TimeValue = 0;
    }

    private void Start()
    {
		colorDefaultScore = textScore.color;
    }

    private void Update()
    {
        if (isPlaying)
        {
            if (gameInfo.IsStopTime)
            {
                // isStopTime keeps the previous frame's state, so the added-time text is switched
                // only when the state changes, not every frame.
                if(!isStopTime)
                {
                    timer.AddedTimeEnable = true;
                    isStopTime = true;
                }
                timer.AddedTime = gameInfo.StopTime;
            }
            else
            {
                if (isStopTime)
                {
                    timer.AddedTimeEnable = false;
                    isStopTime = false;
                }
                timer.TimeValue = gameInfo.CounterTime;
            }
        }
    }

    private IEnumerator Flash(Color colorFrom)
    {
        int id = ++idCoroutine;
		float counterTime = 0;
		while (id == idCoroutine && counterTime < timeFlash)
        {
			float progress = (counterTime += Time.deltaTime) / timeFlash;
			textScore.color = Color.Lerp(colorFrom, colorDefaultScore, progress);
			yield return null;
        }
        yield break;
    }
}
