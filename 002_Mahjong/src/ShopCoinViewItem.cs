/*
 * Shows a coin pack in the shop: its amount as the count and in the title, its price as text
 * ending in " $", and its icon at native size.
 */
using Mahjong.Model;
using UnityEngine;
using UnityEngine.UI;

public class ShopCoinViewItem : ShopViewItem {

	public Text textPrice;
	private Coin coin;
	private int price;

	//* //* Interface

	public int Price{
		get{ return price; }
		set{
			price = value;
			textPrice.text = price + " $";
		}
	}

	public override int Id{
		get{
			return coin.id;
		}
	}

	//* //* Interface

	public void Set(Coin coin){
		this.coin = coin;
		Count = coin.priceCount;
		Price = coin.priceValue;
		Title = coin.priceCount + " " + TextManager.GetString("X-Coins");
		SetSprite(coin.codeName);
		imageIcon.SetNativeSize();
	}

}
