/*
 * Horizontal booster strip. Selecting an index highlights that booster and slides the box to an
 * offset of minus the index times the spacing measured in Start. Select, the arrow handlers and
 * BoosterClick change the selection and raise OnClick with the selected booster; SetSelect jumps
 * there without highlight or animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mahjong.Model;

public class WorldBoosterController : MonoBehaviour {

	public Transform boosterBox;
	public float timeMove = 0.2f;
	public WorldBoosterItem[] boosters;

	private int selectBooster = -1;
	private float deltaS;
	private int idCoroutine;
	private bool init = false;

	public event Action<Booster> OnClick;

	//** // ** // Interface

	public int Select
	{
		get { return selectBooster; }
		set
		{
			// The value is compared before clamping: on a 3-item strip with selection 2, setting 3
			// clamps back to 2 and restarts the slide to the same spot.
			if(selectBooster != value)
			{
				selectBooster = Mathf.Clamp(value, 0, boosters.Length-1);
				RefreshBoosters(selectBooster);
			}
		}
	}

	public void Init(BoostersCollection collection){
		// Only the first call copies boosters, up to the shorter of the two lengths; later
		// collections are ignored.
		if(!init){
			for(int i = 0; i < boosters.Length && i < collection.Length;i++){
				boosters[i].Booster = collection[i];
			}
			init = true;
		}
	}

	public void Show(BoostersCollection collection){
		Init(collection);
		foreach(WorldBoosterItem item in boosters){
			item.Show();
		}
	}

	public void SetSelect(int index){
		selectBooster = index;
		boosterBox.localPosition = new Vector3(-index * deltaS, boosterBox.localPosition.y, boosterBox.localPosition.z);
	}

	public void ClickArrowLeft(){
		this.Select ++;
		if(OnClick != null){
			OnClick (boosters[Select].Booster);
		}
	}

	public void ClickArrowRight(){
		this.Select --;
		if(OnClick != null){
			OnClick (boosters[Select].Booster);
		}
	}

	public void BoosterClick(int idBooster){
		this.Select = idBooster;
		if(OnClick != null){
			OnClick (boosters[Select].Booster);
		}
	}

	//* //* // Monobehaviour

	void Start(){
		InitSpacing ();
	}

	private void InitSpacing(){
		if(boosters == null || boosters.Length == 0){
			return;
		}
		float min = boosters[0].transform.localPosition.x;
		float max = min;
		for(int i = 1 ; i < boosters.Length;i++){
			if(max < boosters[i].transform.localPosition.x){
				max = boosters[i].transform.localPosition.x;
			} else if(min > boosters[i].transform.localPosition.x) {
				min = boosters[i].transform.localPosition.x;
			}
		}
		// Even spacing between the outermost items: x positions 0, 150 and 300 give 150, so index
		// 2 moves the box to -300.
		deltaS = (max - min) / (boosters.Length - 1);
	}

	private void RefreshBoosters(int index)
	{
		RefreshSelectionBoosters(index);
		StartCoroutine(BoostersMove(index));
	}

	private IEnumerator BoostersMove(int index)
	{
		Vector3 from = boosterBox.localPosition;
		Vector3 to = new Vector3(-index * deltaS, from.y, from.z);

		float counterTime = 0;
		// Each new slide takes a fresh id, so an older coroutine leaves its loop and skips the
		// final snap.
		int id = ++idCoroutine;
		while (id == idCoroutine && (counterTime += Time.deltaTime) < timeMove) {
			// Sine ease-in-out from 0 to 1; the loop can end before reaching exactly 1, so the
			// target is set after it.
			float delta = (Mathf.Sin (Mathf.PI * ((counterTime / timeMove) - 0.5f)) + 1) * 0.5f;
			boosterBox.localPosition = Vector3.Lerp(from, to, delta);
			yield return null;
		}
		if (id == idCoroutine) {
			boosterBox.localPosition = to;
		}
	}

	private void RefreshSelectionBoosters(int index)
	{
		for(int i = 0; i < boosters.Length; i++){
			boosters[i].IsSelect = (i == index);
		}
	}
}
