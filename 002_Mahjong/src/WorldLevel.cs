/*
 * A level button on the map. It shows either an enabled look with filled stars up to its count and
 * its number, or a disabled look with the stars hidden. It reports clicks through OnClickLevel
 * with its level and map ids.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class WorldLevel : MonoBehaviour
{
    public event Action<int, int> OnClickLevel;
	
	public Sprite spriteStarEnable;
	public Sprite spriteStarDisable;
	public Sprite spriteLevelEnable;
	public Sprite spriteLevelDisable;
	public Text textNumberPro;
	public Image[] imageStars;
	public Button button;
	public Image imageLevel;
	public int idLevel;
	public int idMap;
	
	private Text textLevelNumber;
	
	public void SetEnable(int countStart)
	{
		for (int i = 0; i < imageStars.Length; i++) {
			imageStars[i].gameObject.SetActive(true);
			// With three star images and countStart 2, the first two get the enabled sprite and
			// the last one gets the disabled sprite.
			imageStars[i].sprite = i < countStart ? spriteStarEnable : spriteStarDisable;
		}
		
		button.interactable = true;
		imageLevel.sprite = spriteLevelEnable;
	}
	
	public void SetNumber( int number )
	{
		// Each call makes a new copy of the template label and parents it here with the template's
		// local position, scale and rotation, so calling again adds another label.
		Text textNumber = Instantiate<Text>( textNumberPro );
		
		textNumber.text = number.ToString();
		textNumber.name = "Num " + number;
		
		Transform node = textNumber.transform;
		Transform nodeOriginal = textNumberPro.transform;
		
		node.transform.SetParent( transform );
		node.transform.localPosition = nodeOriginal.transform.localPosition;
		node.transform.localScale = nodeOriginal.transform.localScale;
		node.transform.localRotation = nodeOriginal.transform.localRotation;
	}
	
	public void SetDisable()
	{
		for (int i = 0; i < imageStars.Length; i++) {
			imageStars[i].gameObject.SetActive(false);
		}
		
		imageLevel.sprite = spriteLevelDisable;
		button.interactable = false;
	}
	
	public void OnClick()
	{
        if (OnClickLevel != null)
        {
            OnClickLevel(idLevel, idMap);
        }
    }
}
