/*
 * Holds the world's map views and routes their events. Init binds each map to its GameMap data and
 * subscribes to its level and door clicks, which it republishes as OnClickLevel and OnClickDoor.
 * OnScrollMove turns on level display only for maps that lie between two marker transforms.
 * SetDoors closes locked maps and fills in their star counters.
 */
using System;
using UnityEngine;
using Mahjong.Model;

[ExecuteInEditMode]
public class WorldComponent : MonoBehaviour
{
    public event Action<int, int> OnClickLevel;
    public event Action<int> OnClickDoor;

    public Transform positionUp;
    public Transform positionDown;
    public WorldMap[] maps;

    public WorldMap this[int index]
    {
        get
        {
            // Maps are looked up by idMap: the array slot is used when its id matches, otherwise a
            // linear search runs, which returns null if no map has that id.
            WorldMap map = maps[index];

            if (map.idMap != index)
            {
                map = FindMapByID(index);
            }

            return map;
        }
    }

    /// <summary>
    /// Инициализация всех объектов
    /// </summary>
    public void Init(GamesCollection games)
    {
        // Stops at whichever is shorter, the maps array or the model's map count.
        for (int i = 0; i < maps.Length && i < GamesCollection.CountMaps; i++)
        {
            this[i].Init(games[i]);
            this[i].OnLevelClick += WorldComponent_OnLevelClick;
            this[i].OnDoorClick += WorldComponent_OnDoorClick;
        }
    }

    public void OnScrollMove()
    {
        float posUp = positionUp.position.y,
              posDown = positionDown.position.y;

        foreach (WorldMap map in maps)
        {
            // The test is strictly between the markers, so a map lying exactly on either marker
            // counts as off-screen.
            map.LevelsEnable(map.node.position.y < posUp && map.node.position.y > posDown);
        }
    }
	
	public void SetDoors(int openIndex, GameMap lastMap, GameMap[] gameMaps ) 
	{		
		for (int i = 0; i < Model.Games.maps.Length; i++)
		{	
			// For example, with openIndex 2, maps 0 and 1 are open. Map 2, if it is lastMap and
			// not bought, shows its received stars out of StarsToPass, and later closed maps show
			// 0.
			if ( i < openIndex || gameMaps[i].MapBuy ) {
				this[i].CloseDoor = false;
			} else {
				this[i].CloseDoor = true;
				if (i != lastMap.Id) {
					this[i].messagePass.SetMessage(0, gameMaps[i].StarsToPass );
				} else {
					this[i].messagePass.SetMessage(lastMap.StarsReceived, gameMaps[i].StarsToPass);
				}
				
			}
		}
	}

    void WorldComponent_OnDoorClick(int idMap)
    {
        if (OnClickDoor != null)
        {
            OnClickDoor(idMap);
        }
    }

    private void WorldComponent_OnLevelClick(int idLevel, int idMap)
    {
        if (OnClickLevel != null)
        {
            OnClickLevel(idLevel, idMap);
        }
    }

    private WorldMap FindMapByID(int id)
    {
        for (int i = 0; i < maps.Length; i++)
        {
            if (maps[i].idMap == id)
            {
                return maps[i];
            }
        }
        return null;
    }
}
