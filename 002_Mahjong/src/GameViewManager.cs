/*
 * Game scene view manager; activates both curtain images when it wakes.
 */
using UnityEngine;

public class GameViewManager : Mahjong.ViewManager
{
	private void Awake()
	{
        imageFore.gameObject.SetActive(true);
        imageBack.gameObject.SetActive(true);
	}

	void Start ()
	{

	}
}
