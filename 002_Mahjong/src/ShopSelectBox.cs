/*
 * Amount chooser that hosts either a totem or a booster tier list, plays its appear and disappear
 * animation through SendMessage, and passes a tier pick on as OnTotemClick or OnBoosterClick. Show
 * fills the matching list first and then activates itself. Hide starts the disappear animation and
 * clears the flags at once, while the object and both lists are deactivated only in
 * EmergenceHideEnd.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mahjong.Model;

public class ShopSelectBox : MonoBehaviour {

	public ShopSelectTotem selectTotem;
	public ShopSelectBooster selectBooster;
	public Button[] buttons;

	public event Action<Booster, int> OnBoosterClick;
	public event Action<Totem, int> OnTotemClick;

	private bool isShow = false;
	public Text textHeader;
	public Text textHelpers;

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
		selectTotem.Show(totem);
		Show();
	}

	public void Show(Booster booster){
		selectBooster.Show(booster);
		Show();
	}

	public void Show(){
		isShow = true;
		IsActive = true;
		SendMessage("EmergenceShow");
	}

	public void Hide(){
		SendMessage("EmergenceHide");
		SetButton(false);
		isShow = false;

		if(selectTotem.IsShow){
			selectTotem.Hide();
		}
		if(selectBooster.IsShow){
			selectBooster.Hide();
		}

	}

	public void EscapeButtonClick(){
		Hide ();
	}

	//* // MonoBehaviour

	void Start () {
		// Resets the animation and starts inactive with both lists inactive, so only the list that
		// Show fills becomes visible.
		SendMessage("EmergenceReset");
		SetButton(false);
		isShow = false;
		IsActive = false;
			
		textHeader.text = TextManager.GetString("ChooseAmount");
		textHelpers.text = TextManager.GetString("shopTextHelper");

		selectBooster.OnSelect += SelectBooster_OnSelect;
		selectBooster.IsActive = false;

		selectTotem.OnSelect += SelectTotem_OnSelect;
		selectTotem.IsActive = false;
	}

	void SelectTotem_OnSelect (Totem totem, int id)
	{
		if(OnTotemClick != null){
			OnTotemClick(totem, id);
		}
	}

	void SelectBooster_OnSelect (Booster booster, int id)
	{
		if(OnBoosterClick != null){
			OnBoosterClick(booster, id);
		}
	}

	private void SetButton(bool enable){
		// An unassigned buttons array is tolerated.
		if(buttons == null){
			return;
		}
			
		for(int i =0; i < buttons.Length;i++){
			buttons[i].enabled = enable;
		}
	}
		
	//* // From emergence

	private void EmergenceShowEnd(){
	}

	/// <summary>
	/// Deactivates both lists, not only the one that was shown, so the next Show starts clean.
	/// </summary>
	private void EmergenceHideEnd(){
		selectBooster.IsActive = false;
		selectTotem.IsActive = false;
		IsActive = false;
	}
}
