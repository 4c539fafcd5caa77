/*
 * Panel that fills its totem items from a TotemsCollection and forwards each item's click as its
 * own OnClick event, carrying the totem id.
 */
using System;
using Mahjong.Model;
using UnityEngine;
using UnityEngine.UI;

public class TotemsPanel : MonoBehaviour
{
    public TotemPanelItem[] totems;
    public event Action<int> OnClick;


    public TotemPanelItem this[int index]
    {
        get { return totems[index]; }
    }

    public void Init(TotemsCollection collection)
    {
        // Stops at the shorter of the two, so extra items keep their previous totem and extra
        // totems are not shown.
        for(int i = 0; i < totems.Length && i < collection.Length; ++i)
        {
            totems[i].CurrentTotem = collection[i];
        }
    }

	private void Start()
	{
		for(int i = 0; i < totems.Length; ++i)
		{
            totems[i].Init(i);
			totems[i].OnClick += HandleOnClick;
		}
	}

	private void HandleOnClick(int idTotem)
	{
        if(OnClick != null)
        {
            OnClick.Invoke(idTotem);
        }
	}
}
