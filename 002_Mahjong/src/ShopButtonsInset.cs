/*
 * Highlights one tab among the shop's inset buttons and localizes the tab labels. SetButton first
 * raises every button and then presses the one whose GameObject name ends with the given text.
 * Raising and pressing swap a button's sprite between its up and down variant, edge or middle, by
 * comparing sprite names.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButtonsInset : MonoBehaviour {

	public Button[] buttons;

	public Sprite spriteMiddleUp;
	public Sprite spriteMiddleDown;

	public Sprite spriteEdgeUp;
	public Sprite spriteEdgeDown;

	public Text textInsetTotem;
	public Text textInsetBooster;
	public Text textInsetCoint;
	public Text textInsetLifes;

	public void SetButton(string buttonName){
		for(int i = 0 ; i < buttons.Length ;i++){
			SetButtonStateUp(buttons[i]);
		}
		Button buttonFind = GetButtonByName(buttonName);
		if(buttonFind != null){
			SetButtonStateDown(buttonFind);
		}
	}

	public Button GetButtonByName(string buttonName){
		for(int i = 0 ; i < buttons.Length ;i++){
			// The suffix match is case-sensitive and the first match wins; when nothing matches,
			// SetButton leaves every button raised.
			if(buttons[i].name.EndsWith(buttonName)){
				return buttons[i];
			}
		}
		return null;
	}

	void Start () {
		textInsetTotem.text = TextManager.GetString("InsetTotems");
		textInsetBooster.text = TextManager.GetString("InsetBoosters");
		textInsetCoint.text = TextManager.GetString("InsetCoins");
		textInsetLifes.text = TextManager.GetString("InsetLifes");
	}

	//* // private

	private void SetButtonStateUp(Button button){
		
		// A sprite that matches neither down variant is left as it is, so buttons with other art
		// keep their look.
		if(button.image.sprite.name == spriteEdgeDown.name){
			button.image.sprite = spriteEdgeUp;
			return;
		}
		if(button.image.sprite.name == spriteMiddleDown.name){
			button.image.sprite = spriteMiddleUp;
		}
	}


	private void SetButtonStateDown(Button button){
		if(button.image.sprite.name == spriteEdgeUp.name){
			button.image.sprite = spriteEdgeDown;
			return;
		}
		if(button.image.sprite.name == spriteMiddleUp.name){
			button.image.sprite = spriteMiddleDown;
		}
	}

	//* // Public

	public bool Enabled{
		get{
			return false;
		}
		set{
			for(int i=0;i<buttons.Length;i++){
				buttons[i].enabled = value;
			}
		}
	}

}
