/*
 * Displays one booster slot: an icon chosen from the sprites array by the booster's code name, a
 * count label, and a background that shows whether the booster can be used. Assigning Booster sets
 * the icon and refreshes the values. Show refreshes the values again after the booster's count
 * changes.
 */
using Mahjong.Model;
using UnityEngine;
using UnityEngine.UI;

public class WorldBoosterItem : MonoBehaviour
{
    public Image imageIcon;
    public Image imageBack;
    public Text  textCount;
    public Sprite[] sprites = null;
    public Sprite backEnable = null;
    public Sprite backDisable = null;
    public GameObject panelCount;
	
    private Booster booster;
    private bool available;
    private bool isSelect = false;
    private bool isPanelCountShow = false;

    public Booster Booster
    {
        get { return booster; }
        set
        {
            booster = value;
			// SetSprite runs before RefreshValues, and a name with no matching sprite hides the
			// icon instead of leaving the old one in place.
			SetSprite(booster.codeName);
            RefreshValues();
        }
    }
    public bool ShowPanelCount
    {
        get { return isPanelCountShow; }
        set
        {
            // SetActive is skipped when the value has not changed.
            if (isPanelCountShow != value )
            {
                panelCount.SetActive(value);
                isPanelCountShow = value;
            }
        }
    }

    public bool IsSelect
    {
        get { return isSelect; }
        set {  isSelect = value; }
    }

    public bool Available
    {
        get { return available; }
        set { imageBack.sprite = (available = value) ? backEnable : backDisable; }
    }

    private void RefreshValues()
    {
        // Counts above 99 are capped in the label: 150 displays "+99", while 42 displays "42".
        textCount.text = booster.Count > 99 ? "+99" : booster.Count.ToString();
		// An empty booster hides the count panel but still counts as available, while a non-empty
		// booster with a count of zero gets the disabled background.
		ShowPanelCount = !booster.isEmpty  && booster.Count > 0;
        Available = booster.isEmpty || booster.Count > 0;
    }
	
	public void Show() 
	{
		RefreshValues();
	}
	
	public void SetSprite(string nameSprite) 
	{
		Sprite sprite = FindSprite(nameSprite);
		bool isSprite = sprite != null;
		imageIcon.enabled = isSprite;
		if (isSprite) 
		{
			imageIcon.sprite = sprite;
		}
	}

    void Start()
	{
        ShowPanelCount = true;
    }
	
	private Sprite FindSprite(string nameSprite) 
	{
		for (int i = 0; i < sprites.Length; i++) {
			if (sprites[i].name == nameSprite) {
				return sprites[i];
			}
		}
		return null;
	}
}
