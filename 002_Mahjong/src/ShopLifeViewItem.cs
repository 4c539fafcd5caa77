/*
 * Shows a life offer in the shop, filling the title and price for each life type, and for Infinity
 * also a second header and the count.
 */
using Mahjong.Model;
using UnityEngine;
using UnityEngine.UI;

public class ShopLifeViewItem : ShopViewItem {

	public Text textHeader2;
	public Text textPrice;
	public LifeType lifeType;

	private Life life;
	private int price;

	//* //* Interface

	public int Price{
		get{ return price; }
		set{
			price = value;
			// The currency follows this component's lifeType field, not the life's. With AddMax a
			// price of 5 shows "5 $"; otherwise it shows the localized coin word.
			textPrice.text = price + " " + (lifeType == LifeType.AddMax ? "$" : TextManager.GetString("X-Coins"));
		}
	}

	public override int Id{
		get{
			return life.id;
		}
	}

	//* //* Interface

	public void Set(Life life){
		// Life types outside these three leave the row unchanged.
		switch(life.lifeType){
			case LifeType.AddMax:		SetAddMax(life);	break;
			case LifeType.Infinity:		SetInfinity(life);	break;
			case LifeType.Recovery:		SetRecovery(life);	break;
		}
	}

	private void SetRecovery(Life life){
		this.life = life;
		Title = TextManager.GetString(life.codeName);
		Price = life.priceValue;
	}

	private void SetAddMax(Life life){
		this.life = life;
		Title = TextManager.GetString(life.codeName);
		Price = life.priceValue;
	}

	private void SetInfinity(Life life){
		this.life = life;
		textHeader2.text = TextManager.GetString("InfinityLifes");
		Title = TextManager.GetString(life.codeName);
		Count = life.priceCount;
		Price = life.priceValue;
	}

}
