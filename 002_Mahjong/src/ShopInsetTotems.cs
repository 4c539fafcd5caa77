/*
 * Keeps the totems tab at one view item per totem by matching the list length to the collection,
 * then sets each item from the totem at the same index. Extra items are cloned from the first and
 * hooked to the click handler. Surplus items are unsubscribed and destroyed, and a single
 * RefreshCanvases message is then sent. Clicks are forwarded as OnItemClick with the item's Id.
 */
using System;
using System.Collections.Generic;
using Mahjong.Model;
using UnityEngine;

/// <summary>
/// Тотемы
/// </summary>
public class ShopInsetTotems : ShopInsetBase
{
    public List<ShopTotemViewItem> activeItems;

    public override event Action<int> OnItemClick;

    public void SetAll(TotemsCollection collection)
    {
        AligmentLengthItems(collection);

        for (int i = 0; i < collection.Length; i++)
        {
            activeItems[i].Set(collection[i]);
        }
    }

    private void AligmentLengthItems(TotemsCollection collection)
    {
        // Creation runs before removal, and only one of these two loops can do anything in a given
        // call.
        while (activeItems.Count < collection.Length)
        {//  создание недостающих элементов
            activeItems.Add(CreateItem());
        }

        bool refreshCanvases = false;
        while (activeItems.Count > collection.Length)
        {// удаление лишних элементов
            // Removing index 0 drops the oldest items, so the remaining ones shift down and SetAll
            // overwrites them in order.
            activeItems[0].OnClick -= HandleButtonGetClick;
            DestroyImmediate(activeItems[0].gameObject);
            activeItems.RemoveAt(0);
            refreshCanvases = true;
        }

        if (refreshCanvases)
        {// обновим коллекции элементов в UI
            SendMessage("RefreshCanvases");
        }
    }

    public void SetTotem(Totem findTotem)
    {
        // An id with no matching item is ignored.
        int index = FindTotem(findTotem.id);
        
        if(index > -1)
        {
            activeItems[index].Set(findTotem);
        }
    }

    private void Start()
    {
        for(int i = 0; i < activeItems.Count; i++)
        {
            activeItems[i].OnClick += HandleButtonGetClick;
        }
    }

    int FindTotem(int id)
    {
        for(int i = 0; i < activeItems.Count; i++)
        {
            if(activeItems[i].Id == id)
            {
                return i;
            }
        }

        return -1;
    }

    private ShopTotemViewItem CreateItem()
    {
        if (activeItems.Count == 0) return null;

        var itemOriginal = activeItems[0];
        var item = Instantiate(itemOriginal);
        item.transform.SetParent(itemOriginal.transform.parent);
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
