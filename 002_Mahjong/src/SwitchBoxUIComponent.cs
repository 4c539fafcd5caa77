/*
 * Lets a UI click event toggle the switch through the inherited click path.
 */
using UnityEngine;

public class SwitchBoxUIComponent : SwitchBoxComponent
{
	public void OnClickButton()
	{
		this.HandleOnClickUp(null);
	}
}
