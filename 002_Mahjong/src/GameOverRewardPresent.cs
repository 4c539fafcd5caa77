/*
 * Present reward item whose icon is fetched by name from the assets loader and shown at native
 * size.
 */
using UnityEngine;
using UnityEngine.UI;

// Класс для иконки подарков
public class GameOverRewardPresent : GameOverRewardBonus
{
	public AssetsLoader assetsLoader;

	public override void SetSprite (string spriteName)
	{
		this.imageIcon.sprite = this.assetsLoader.GetPresent (spriteName);
		this.imageIcon.SetNativeSize ();
	}
}
