/*
 * One map panel in the world view. It shows its level buttons, a door with a star-progress
 * message, and a background, and it forwards level and door clicks along with its idMap. Level
 * buttons are filled from the GameMap the first time LevelsEnable makes the map visible, so Init
 * only stores the data unless the map is already visible. ScreenResize scales the panel to the
 * screen width while keeping its designed height ratio.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Mahjong.Model;

[ExecuteInEditMode]
public class WorldMap : MonoBehaviour
{
    public event Action<int, int> OnLevelClick;
    public event Action<int> OnDoorClick;

    public int idMap;
    public bool doorInvertion;
    public LayoutElement layoutElement;
    public Transform doorImage;
    public Transform parentLevels;
    public WorldMessagePass messagePass;
    public RawImage backImage;
    public WorldLevel[] levels;

    [HideInInspector]
    public Transform node;
    
    private float aspectRation;
    private float originalWidth;
    private bool? levelsEnable;
    private GameMap map;
    private bool init=false;
	
	public bool CloseDoor {
		get { 
			// With doorInvertion set, an active door image means the door is open, so the state is
			// flipped both when reading and when writing.
			bool state = doorImage.gameObject.activeSelf;
			return doorInvertion ? !state : state; }
		set { 
			doorImage.gameObject.SetActive(doorInvertion ? !value : value);
			messagePass.IsActive = value;
		}
	}
	
	public void LevelsEnable(bool enable) 
	{
		// levelsEnable starts as null, so the first call always applies, whether it passes true or
		// false.
		if (levelsEnable != enable) 
		{
            if (enable && !init) {
                InitInternal(map);
            }
			parentLevels.gameObject.SetActive( enable );
			backImage.enabled = enable;
			levelsEnable = enable;
		}
	}
	
	public void ScreenResize(Vector2 sizeScreen) 
	{
		// For example, a designed width of 720, a designed height of 1440 and a screen width of
		// 1080 give a scale of 1.5 and a height of 2160.
		parentLevels.localScale = Vector3.one * ( sizeScreen.x / originalWidth );
		
		layoutElement.minWidth = layoutElement.preferredWidth = sizeScreen.x;
		layoutElement.minHeight = layoutElement.preferredHeight = sizeScreen.x * aspectRation;
	}
	
	public void Init(GameMap map)
	{
        this.map = map;
		if ( levelsEnable == true && !init )
		{
			InitInternal( map );
		}
	}
	
	private void InitInternal(GameMap map)
	{
		// An unavailable map disables every level. Otherwise each level is either enabled with its
		// stars and number or disabled on its own.
		if ( map.IsAvailable )
		{
			for (int i = 0; i < levels.Length; i++)
			{
				if ( map[i].IsAvailable ) 
				{
					levels[i].SetEnable( map[i].Stars );
					levels[i].SetNumber( map[i].Number );
				}
				else 
				{
					levels[i].SetDisable( );
				}
			}
		}
		else 
		{
			for (int i = 0; i < levels.Length; i++)
			{
				levels[i].SetDisable( );
			}	
		}
		init = true;
	}

    #region Monobehavior
    void Awake()
    {
        // Each level button pairs with one level of the map data by index, so a count mismatch
        // stops the component.
        if (levels.Length != GameMap.Count)
        {
            throw new Exception("Error initialize data");
        }
        node = transform;
    }
    void Start()
    {
        // The designed size is read here because ScreenResize depends on it.
        originalWidth = layoutElement.minWidth;
        aspectRation = layoutElement.minHeight / originalWidth;
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].OnClickLevel += WorldLevel_OnClickLevel;
        }
        messagePass.OnClick += MessagePass_OnClick;
    }

    void MessagePass_OnClick()
    {
        if (OnDoorClick != null)
        {
            OnDoorClick(idMap);
        }
    }

    void WorldLevel_OnClickLevel(int idLevel, int idMap)
    {
        if (OnLevelClick != null)
        {   
            OnLevelClick(idLevel, idMap);
        }
    }
    #endregion Monobehavior
}
