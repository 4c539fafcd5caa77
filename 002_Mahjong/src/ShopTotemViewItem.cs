/*
 * Fills a shop row from a Totem model: a localized title and description keyed by its codeName,
 * its count and its icon. Id is -1 before Set.
 */
using Mahjong.Model;
using UnityEngine;

public class ShopTotemViewItem : ShopViewItem {

	private Totem totem;
		
	public override int Id {
		get {
			return totem == null ? -1 : totem.id;
		}
	}

	public void Set(Totem totem){
		this.totem = totem;
		Title = TextManager.GetString(totem.codeName);
		Description = TextManager.GetString(totem.codeName + "Descript"); 
		Count = totem.Count;
		SetSprite(totem.codeName);
	}

	void Start () {}

}
