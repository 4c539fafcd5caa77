using System;
using System.Collections.Generic;
using Mahjong.Model;
using UnityEngine;

/// <summary>
/// Жизни
/// </summary>
public class ShopInsetLifes : ShopInsetBase
{
    public List<ShopLifeViewItem> activeItems;

    public override event Action<int> OnItemClick;

    /// <summary>
    /// Removes surplus items before filling, then creates missing ones per life type.
    /// </summary>
    public void SetAll(LifesCollection collection)
    {
        bool refreshCanvases = false;
        while (activeItems.Count > collection.Length)
        {// удаление лишних элементов
            activeItems[collection.Length].OnClick -= HandleButtonGetClick;
            DestroyImmediate(activeItems[collection.Length].gameObject);
            activeItems.RemoveAt(collection.Length);
            refreshCanvases = true;
        }

        if (refreshCanvases)
        {// обновим коллекции элементов в UI
            SendMessage("RefreshCanvases");
        }

        for (int i = 0; i < collection.Length; i++)
        {
            if (activeItems.Count <= i)
            {
                // The clone template is chosen by life type, else the first item is cloned.
                activeItems.Add(CreateItem(collection[i].lifeType));
            }
            activeItems[i].Set(collection[i]);
        }
    }

    public void SetLife(Life life)
    {
        int index = FindLife(life.id);

        if (index > -1)
        {
            activeItems[index].Set(life);
        }
    }

    private void Start()
    {
        for (int i = 0; i < activeItems.Count; i++)
        {
            activeItems[i].OnClick += HandleButtonGetClick;
        }
    }

    int FindLife(int id)
    {
        for (int i = 0; i < activeItems.Count; i++)
        {
            if (activeItems[i].Id == id)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Clones an existing item of the same life type, or the first item given that type.
    /// </summary>
    private ShopLifeViewItem CreateItem(LifeType lifeType)
    {
        if (activeItems.Count == 0) return null;

        ShopLifeViewItem itemOriginal = activeItems[0];

        foreach (var item in activeItems)
        {
            if (item.lifeType == lifeType)
            {
                itemOriginal = item;
                break;
            }
        }

        // When no item of the type exists the first item is cloned and given the type.
        var newItem = Instantiate(itemOriginal);
        newItem.lifeType = lifeType;
        newItem.transform.SetParent(itemOriginal.transform.parent);
        newItem.transform.localScale = Vector3.one;
        newItem.OnClick += HandleButtonGetClick;
        return newItem;
    }

    private void HandleButtonGetClick(ShopViewItem item)
    {
        if (OnItemClick != null)
            OnItemClick(item.Id);
    }
}
