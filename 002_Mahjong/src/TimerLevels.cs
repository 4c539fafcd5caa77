/*
 * Highlights star level markers: SetLevel(n) colors the first n images and texts with colorEnable
 * and the rest with colorDisable.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerLevels : MonoBehaviour
{
	public Image[] images;
	public Text[] texts;
	public Color colorEnable = Color.white;
	public Color colorDisable = Color.white;

	/// <summary>
	/// Starts at -1 so the first SetLevel always repaints.
	/// </summary>
	private int currentLevel = -1;

	public void SetLevel(int level)
	{
		if(currentLevel == level)
		{
			return;
		}

		for(int i = 0; i < images.Length; ++i)
		{
			bool enable = (i < level);
			texts[i].color = (enable) ? colorEnable : colorDisable;
			images[i].color = (enable) ? colorEnable : colorDisable;
		}
		currentLevel = level;
	}

	private void Start()
	{
		texts[0].text = "x " + 3;
		texts[1].text = "x " + 5;
		texts[2].text = "x " + 10;
		SetLevel(2);
	}
}
