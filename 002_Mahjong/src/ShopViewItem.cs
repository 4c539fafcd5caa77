/*
 * Base shop row that binds title, count, description and icon to UI elements, and raises OnClick
 * with itself when ButtonGetClick runs. Subclasses override Id to read it from their model.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopViewItem : MonoBehaviour {

	public string nameItem;
	public Text textTitle;
	public Text textCount;
	public Text textDescription;
	public Image imageIcon;
	public Button button;
	public Sprite[] sprites;

	public event Action<ShopViewItem> OnClick;

	private int count;

	//* //* Interface

	public bool IsActive{
		get{ return gameObject.activeSelf; }
		set{ gameObject.SetActive(value); }
	}

	public string Title{
		get{ return textTitle.text; }
		set{ textTitle.text = value; }
	}

	public string Description{
		get{ return textDescription.text; }
		set{ textDescription.text = value; }
	}

	public virtual int Number{
		get;
		set;
	}

	public virtual int Id{
		get;
		set;
	}

	public int Count{
		// Keeps the number and shows it as plain digits; for example, 3 shows "3".
		set{count = value; textCount.text = count + "";}
		get{return count;}
	}

	//* //* Interface

	public void SetSprite(string nameSprite){
		Sprite spriteFind = FindSprite(nameSprite);
		if(spriteFind != null){
			imageIcon.sprite = spriteFind;
		}
	}

	/// <summary>
	/// Linear search by sprite name; the first match wins, and no match leaves the icon unchanged
	/// in SetSprite.
	/// </summary>
	private Sprite FindSprite(string nameSprite){
		for(int i = 0; i < sprites.Length; i++){
			if(sprites[i].name == nameSprite){
				return sprites[i];
			}
		}
		return null;
	}

	public void ButtonGetClick(){
		if(OnClick != null){
			OnClick(this);
		}
	}

}
