/*
 * Fills a shop row from a Booster model: a localized title and description keyed by its codeName,
 * its count and its icon.
 */
using Mahjong.Model;
using UnityEngine;

public class ShopBoosterViewItem : ShopViewItem {

	private Booster booster;
		
	public override int Id {
		get {
			return booster == null ? -1 : booster.id;
		}
	}

	public void Set(Booster booster){
		this.booster = booster;
		Title = TextManager.GetString(booster.codeName);
		Description = TextManager.GetString(booster.codeName + "Descript"); 
		Count = booster.Count;
		SetSprite(booster.codeName);
	}

	void Start () {}

}
