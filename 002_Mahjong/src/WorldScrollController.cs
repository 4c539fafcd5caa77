/*
 * Sizes the world scroll area to the screen and saves the scroll position in PlayerPrefs across
 * sessions. A coroutine resizes after one frame, restores the saved position a frame later and
 * refreshes map visibility. It then checks the screen width every half second and resizes the maps
 * when the width changes. OnDestroy saves the position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WorldScrollController : MonoBehaviour
{
    public RectTransform scrollRect;
    public Scrollbar scrollbar;
    public WorldMap[] maps;
    public WorldComponent world;
    public float scrollbarVal;
    private int screenWidth;
	
	protected float ScrollbarValue 
	{
        get { return  PlayerPrefs.GetFloat("map_scrollbar_value", 0); }
        set { PlayerPrefs.SetFloat("map_scrollbar_value", value); }
    }
	
	void Start()
	{
		if (maps == null || maps.Length == 0) 
		{
			// When no maps are assigned, every WorldMap under the scroll rect is used.
			maps = scrollRect.GetComponentsInChildren<WorldMap>();
		}
		
		StartCoroutine(Surveillance());
    }
	
    IEnumerator Surveillance() {
        yield return null;
        ScrollResize(new Vector2(Screen.width, Screen.height));
        yield return null;
		scrollbar.value = ScrollbarValue;
		world.OnScrollMove();
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            // Only the width is compared, so a change in height alone is not picked up.
            if (screenWidth != Screen.width)
            {
                ScrollResize(new Vector2(Screen.width, Screen.height));
            }
        }
    }
	
	public void SetValue( float value ) 
	{
		scrollbar.value = value;
	}
	
	void OnDestroy() 
	{
		ScrollbarValue = scrollbar.value;
	}
	
	private void ScrollResize(Vector2 size)
	{
		screenWidth = (int)size.x;
        scrollRect.sizeDelta = size;
        foreach (WorldMap map in maps)
        {
            map.ScreenResize(size);
        }
	}
}
