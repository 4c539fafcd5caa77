/*
 * Keeps the coins tab at exactly one view item per coin and updates each item from the coin at the
 * same position. Missing items are cloned from the first item and extra ones are destroyed. Clicks
 * are re-raised as OnItemClick with the item's Id, from scene-placed items subscribed in Start and
 * from clones subscribed at creation.
 */
using System;
using Mahjong.Model;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Монетки
/// </summary>
public class ShopInsetCoins : ShopInsetBase
{
    public List<ShopCoinViewItem> activeItems;

    /// <summary>
    /// Нажатый элемент по ID
    /// </summary>
    public override event Action<int> OnItemClick;

    public void SetAll(CoinsCollection collection)
    {
        // Alignment runs first so that indexing by i below stays within the list.
        AlignLength(collection);

        for (int i = 0; i < collection.Length; i++)
        {
            activeItems[i].Set(collection[i]);
        }
    }

    private void AlignLength(CoinsCollection collection)
    {
        bool refreshCanvases = false;
        while (activeItems.Count < collection.Length)
        {//  создание недостающих элементов
            activeItems.Add(CreateItem());
        }

        while (activeItems.Count > collection.Length)
        {// удаление лишних элементов
            // Surplus items are removed from the front, not the end: with 5 items and 3 coins,
            // items 0 and 1 go, and the former items 2 to 4 take coins 0 to 2.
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

    public void SetCoin(Coin coin)
    {
        // Matches by the Id each item holds, not by position; an unknown id changes nothing.
        int index = FindCoin(coin.id);

        if(index > -1)
        {
            activeItems[index].Set(coin);
        }
    }

    private void Start()
    {
        for (int i = 0; i < activeItems.Count; i++)
        {
            activeItems[i].OnClick += HandleButtonGetClick;
        }
    }

    int FindCoin(int id)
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

    private ShopCoinViewItem CreateItem()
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
