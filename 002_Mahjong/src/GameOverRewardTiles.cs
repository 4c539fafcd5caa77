/*
 * Tile reward item whose SetSprite override leaves the icon unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverRewardTiles : GameOverRewardBonus
{
	public AssetsLoader assetsLoader;
	public override void SetSprite (string spriteName)
	{
	}
}
