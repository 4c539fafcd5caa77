/*
 * Lists the price tiers of one totem as rows and reports the picked tier through OnSelect with the
 * totem and the row's Id, which Show sets to the tier index. The number of rows is kept equal to
 * the price list by cloning the first row or destroying rows from the front.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mahjong.Model;

public class ShopSelectTotem : MonoBehaviour {

	public List<ShopViewItem> items;

	public event Action<Totem, int> OnSelect;

	private bool isShow = false;
	private Totem totem;

	//* //* Interface

	public bool IsShow { 
		get { return isShow; } 
		set { isShow = value;} 
	}

	public bool IsActive { 
		get { return gameObject.activeSelf; } 
		set { gameObject.SetActive(value); } 
	}

	public void Show(Totem totem){
		isShow = true;
		this.totem = totem;
		IsActive = true;
		AligmentLength(totem.priceList.Count);
		for(int i = 0; i < totem.priceList.Count ; i++){
			ShopViewItem item = items[i];
			item.Id = i;
			item.SetSprite(totem.codeName);
			item.Count = totem.priceList[i].count;
			item.Description = totem.priceList[i].price + " " + TextManager.GetString("X-Coins").ToUpper();
		}
	}

	public void Hide(){
		isShow = false;
	}

	void Start () {
		for(int i = 0; i < items.Count ; i++){
			items[i].OnClick += ItemView_OnClick;				
		}
	}

	private void AligmentLength(int count){
		while(items.Count < count){
			items.Add(CreateItem());
		}
		while(items.Count > count){
			items[0].OnClick -= ItemView_OnClick;
			DestroyImmediate(items[0].gameObject);
			items.RemoveAt(0);
		}
	}

	/// <summary>
	/// Clones keep the template's parent and get unit scale. Start subscribes only the rows present
	/// at that time, so each clone is subscribed here. With an empty list there is no template, and
	/// null is returned.
	/// </summary>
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
		if(OnSelect != null){
			OnSelect(totem, item.Id);
		}
	}

}
