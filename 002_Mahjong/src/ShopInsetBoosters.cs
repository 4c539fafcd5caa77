/*
 * Fills the boosters tab with one view item per booster whose type is not NONE. Existing items are
 * reused, the first one is cloned when more are needed, and the surplus is destroyed. Clicks from
 * scene-placed items are subscribed in Start, and clicks from clones are subscribed when they are
 * created; each is re-raised as OnItemClick with the item's Id. SetBooster refreshes only the item
 * whose Id matches.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Бустеры
/// </summary>
public class ShopInsetBoosters : ShopInsetBase
{
    public List<ShopBoosterViewItem> activeItems;

    public override event Action<int> OnItemClick;

    public void SetAll(Mahjong.Model.BoostersCollection collection)
    {
        // length counts only non-NONE boosters, so items stay packed: a collection [A, NONE, B]
        // fills items 0 and 1, and removal then starts at index 2.
        int length = 0;
        for (int i = 0; i < collection.Length; i++)
        {
            if (collection[i].boosterType == Mahjong.Model.BoosterType.NONE) continue;

            if(length >= activeItems.Count)
            {
                activeItems.Add(CreateItem());
            }

            activeItems[length++].Set(collection[i]);
        }

        RemovalExcess(length);
    }

    private void RemovalExcess(int length)
    {
        bool refreshCanvases = false;
        // Surplus items after the filled ones are detached and destroyed; the removal is then
        // announced once.
        while (activeItems.Count > length)
        {// удаление лишних элементов
            activeItems[length].OnClick -= HandleButtonGetClick;
            DestroyImmediate(activeItems[length].gameObject);
            activeItems.RemoveAt(length);
            refreshCanvases = true;
        }

        if (refreshCanvases)
        {// обновим коллекции элементов в UI
            SendMessage("RefreshCanvases");
        }
    }

    public void SetBooster(Mahjong.Model.Booster booster)
    {
        int index = FindBooster(booster.id);

        if(index > -1)
        {
            activeItems[index].Set(booster);
        }
    }

    private void Start()
    {
        for (int i = 0; i < activeItems.Count; i++)
        {
            activeItems[i].OnClick += HandleButtonGetClick;
        }
    }

    int FindBooster(int id)
    {
        for (int i = 0; i < activeItems.Count; i++)
        {
            if(activeItems[i].Id == id)
            {
                return i;
            }
        }

        return -1;
    }

    private ShopBoosterViewItem CreateItem()
    {
        // With no item to copy, nothing is created and null is returned.
        if (activeItems.Count == 0) return null;

        var itemOriginal = activeItems[0];
        var item = Instantiate(itemOriginal);
        item.transform.SetParent(itemOriginal.transform.parent);
        // SetParent keeps the world transform by default, so local scale is reset to one to match
        // the template's layout.
        item.transform.localScale = Vector3.one;
        item.OnClick += HandleButtonGetClick;
        return item;
    }

    private void HandleButtonGetClick(ShopViewItem item)
    {
        if (OnItemClick != null)
            OnItemClick(item.Id);
    }
}
