/*
 * Drives the shop window. Each Show overload presses the matching tab, activates and fills one
 * inset, and deactivates the other three. If the window is hidden, it also enables the canvas and
 * asks a sibling component to play the appear animation through SendMessage. The visibility flag
 * changes only in EmergenceShowEnd and EmergenceHideEnd, so it stays false while the show
 * animation runs. Item clicks from the insets are passed on through the Get*Click events, tab and
 * message-button clicks through OnClick, and the amount chooser is reached through selectBox.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mahjong.Model;

public class ShopComponent : MonoBehaviour {

	public ShopButtonsInset insetButtons;
	public ShopInsetBoosters insetBoosters;
	public ShopInsetTotems insetTotems;
	public ShopInsetCoins insetCoins;
	public ShopInsetLifes insetLifes;
	public Canvas canvas;
	public ShopSelectBox selectBox;
	public Text textCoins;
	public GameObject messageTarget;
	public Text textMessage;
	public Button buttonMessage;

	public event Action<string> OnClick;
	public event Action<int> OnTotemGetClick;
	public event Action<int> OnBoosterGetClick;
	public event Action<int> OnCoinsGetClick;
	public event Action<int> OnLifesGetClick;

	private bool stateVisibility = false;
	public Text textHeader;

	public bool IsMessageShow{
		get{ return messageTarget.activeSelf; }
		set{ messageTarget.SetActive(value); }
	}

	public string MessageText{
		get{ return textMessage.text; }
		set{ textMessage.text = value; }
	}

	public bool IsHide {
		get { return !stateVisibility; }
		set { stateVisibility = !value; }
	}

	public bool IsShow {
		get { return stateVisibility; }
		set { stateVisibility = value; }
	}

	public string TextCoins{
		get{ return textCoins.text; }
		set{ textCoins.text = value; }
	}

	public void Show(TotemsCollection collection) {
		insetButtons.SetButton("totems");

		insetTotems.IsActive = true;
		insetTotems.SetAll(collection);

		insetLifes.IsActive = false;
		insetCoins.IsActive = false;
		insetBoosters.IsActive = false;

		// The tab buttons stay disabled until EmergenceShowEnd(true) turns them back on. A second
		// Show during the animation still sees IsHide and sends EmergenceShow again.
		if (IsHide) {
			insetButtons.Enabled = false;
			canvas.enabled = true;
			SendMessage("EmergenceShow");
		} 
	}

	public void Show(BoostersCollection collection) {
		insetButtons.SetButton("boosters");

		insetBoosters.IsActive = true;
		insetBoosters.SetAll(collection);

		insetLifes.IsActive = false;
		insetCoins.IsActive = false;
		insetTotems.IsActive = false;

		if (IsHide) {			
			insetButtons.Enabled = false;
			canvas.enabled = true;
			SendMessage("EmergenceShow");
		} 
	}

	public void Show(CoinsCollection collection) {
		insetButtons.SetButton("coins");

		insetCoins.IsActive = true;
		insetCoins.SetAll(collection);

		insetLifes.IsActive = false;
		insetBoosters.IsActive = false;
		insetTotems.IsActive = false;

		if (IsHide) {
			insetButtons.Enabled = false;
			canvas.enabled = true;
			SendMessage("EmergenceShow");
		} 
	}

	public void Show(LifesCollection collection){
		insetButtons.SetButton("lifes");

		insetLifes.IsActive = true;
		insetLifes.SetAll(collection);

		insetCoins.IsActive = false;
		insetBoosters.IsActive = false;
		insetTotems.IsActive = false;


		if (IsHide) {
			insetButtons.Enabled = false;
			canvas.enabled = true;
			SendMessage("EmergenceShow");
		} 
	}

	public void Hide(){
		// Only the totems inset is deactivated here; the canvas stays enabled until
		// EmergenceHideEnd(true).
		insetTotems.IsActive = false;
		if(IsShow){
			insetButtons.Enabled = false;
			SendMessage("EmergenceHide");
		} 
		if(selectBox.IsShow){
			selectBox.Hide();
		}
	}

	public void Refresh(Totem totem){
		insetTotems.SetTotem(totem);
	}


	public void MessageShow(bool interactable){
		buttonMessage.interactable = interactable;
		// The message animation starts only when the message object is inactive; if it is already
		// shown, only the button's interactable state changes.
		if(!IsMessageShow){
			IsMessageShow = true;
			messageTarget.SendMessage("EmergenceShow");
		} 			
	}

	public void MessageHide(){
		// Leaves the message object active; MessageHideEnd deactivates it once the hide animation
		// finishes.
		if(IsMessageShow){
			buttonMessage.interactable = false;
			messageTarget.SendMessage("EmergenceHide");
		} 			
	}

	public void ShowSelectCount(Totem totem){
		selectBox.Show(totem);
	}

	public void ShowSelectCount(Booster booster){
		selectBox.Show(booster);
	}

	public void ButtonClick(string message){
		if(OnClick != null){
			OnClick(message);
		}
	}

	public void OnMessageButton(){
		if(OnClick != null){
			OnClick("message");
		}
	}

	void Start () {
		textHeader.text = TextManager.GetString("Store");
		canvas.enabled = false;
		insetTotems.OnItemClick += HandleOnTotemClick;
		insetBoosters.OnItemClick += HandleOnBoosterClick;
		insetCoins.OnItemClick += HandleOnCoinsClick;
		insetLifes.OnItemClick += HandleOnLifesClick;
		// The flag starts false, so this call only deactivates the totems inset and sends no
		// EmergenceHide.
		Hide();
		IsMessageShow = false;
	}

	//*//* Emergence

	void MessageHideEnd(){
		IsMessageShow = false;
	}
		
	void HandleOnTotemClick (int totemID)
	{
		if(OnTotemGetClick != null){
			OnTotemGetClick (totemID);
		}
	}

	void HandleOnBoosterClick (int boosterID)
	{
		if(OnBoosterGetClick != null){
			OnBoosterGetClick (boosterID);
		}
	}	

	void HandleOnCoinsClick(int coinsID)
	{
		if(OnCoinsGetClick != null){
			OnCoinsGetClick (coinsID);
		}
	}

	void HandleOnLifesClick(int lifesID)
	{
		if(OnLifesGetClick != null){
			OnLifesGetClick (lifesID);
		}
	}		

	/// <summary>
	/// Runs at the end of the show animation; on a false result the window stays flagged hidden and
	/// the tabs stay disabled.
	/// </summary>
	void EmergenceShowEnd(bool result){
		if(result){
			insetButtons.Enabled = true;
			IsShow = true;
		}
	}

	/// <summary>
	/// The canvas is disabled and the flag cleared only on success, so after a failed hide the
	/// window still counts as shown.
	/// </summary>
	void EmergenceHideEnd(bool result){
		if(result){
			canvas.enabled = false;
			IsShow = false;
		}
	}

}
