/*
 * Lists the price tiers of one booster as rows and reports which tier was clicked. Show resizes
 * the row list to the booster's price list by cloning the first row or destroying rows, then
 * writes each tier's count and coin price. A row's Id is its tier index, which OnSelect passes
 * together with the booster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mahjong.Model;

public class ShopSelectBooster : MonoBehaviour {

	public List<ShopViewItem> items;

	public event Action<Booster, int> OnSelect;

	private bool isShow = false;
	private Booster booster;

	//* //* Interface

	public bool IsShow { 
		get { return isShow; } 
		set { isShow = value;} 
	}

	public bool IsActive { 
		get { return gameObject.activeSelf; } 
		set { gameObject.SetActive(value); } 
	}

	public void Show(Booster booster){
		isShow = true;
		this.booster = booster;
		IsActive = true;
		AligmentLength(booster.priceList.Count);
		for(int i = 0; i < booster.priceList.Count ; i++){
			ShopViewItem item = items[i];
			item.Id = i;
			item.SetSprite(booster.codeName);
			item.Count = booster.priceList[i].count;
			item.Description = booster.priceList[i].price + " " + TextManager.GetString("X-Coins").ToUpper();
		}
	}

	/// <summary>
	/// Only clears the flag; the object is deactivated in ShopSelectBox.EmergenceHideEnd.
	/// </summary>
	public void Hide(){
		isShow = false;
	}

	void Start () {
		for(int i = 0; i < items.Count ; i++){
			items[i].OnClick += ItemView_OnClick;				
		}
	}

	/// <summary>
	/// Needs at least one row in items to clone. With 2 rows and 4 tiers, two clones are added;
	/// with 4 rows and 2 tiers, the first two rows are removed.
	/// </summary>
	private void AligmentLength(int count){
		while(items.Count < count){
			items.Add(CreateItem());
		}
		// Surplus rows are dropped from the front, unsubscribed and destroyed.
		while(items.Count > count){
			items[0].OnClick -= ItemView_OnClick;
			DestroyImmediate(items[0].gameObject);
			items.RemoveAt(0);
		}
	}

	private ShopViewItem CreateItem(){
		if(items.Count > 0){
			ShopViewItem itemOriginal = items[0];
			ShopViewItem item = Instantiate(itemOriginal);
			item.transform.SetParent(itemOriginal.transform.parent);
			item.transform.localScale = Vector3.one;
			item.OnClick += ItemView_OnClick;
			return item;
		}
		return null;
	}

	private void ItemView_OnClick(ShopViewItem item){
		Debug.LogError("ItemView_OnClick (ShopViewItem item)");
		if(OnSelect != null){
			OnSelect(booster, item.Id);
		}
	}

}
