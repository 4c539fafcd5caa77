/*
 * Shows one reward item: an icon picked by sprite name, a count label that caps large values, and
 * an entrance animation that moves the item between two transforms through the EmergenceByPosition
 * component on the same object.
 */
using Mahjong.Model;
using UnityEngine;
using UnityEngine.UI;

// Класс отображает одну из награду
public class GameOverRewardBonus : MonoBehaviour
{
	public string nameItem;                    // Название награды
	public Image imageIcon;                    // Иконка для награды
	public Text textCount;                     // Количество
	public Sprite[] sprites;                   // Спрайты для награды

	private int count;                         // Количество
	private EmergenceByPosition emergencePosition;

	public int maxValueCount = 99;
	public string prefixCount = string.Empty;

	#region Public API: свойства

	public int Count
	{
		get
		{
			return this.count;
		}
		set
		{
			this.count = value;
			// Zero or less in maxValueCount turns the cap off. Example: cap 99, empty prefix and a
			// count of 150 show "99+" while Count still returns 150.
			if (maxValueCount > 0 && this.count > maxValueCount) {
				this.textCount.text = this.prefixCount + maxValueCount.ToString () + "+";
			} else {
				this.textCount.text = this.prefixCount + this.count.ToString ();
			}
		}
	}

	// Управляет видимостью награды
	public bool IsShow
	{
		get
		{
			return this.gameObject.activeSelf;
		}
		set
		{
			this.gameObject.SetActive(value);
		}
	}
	#endregion

	#region Public API: методы

	public virtual void SetSprite(string spriteName)
	{
		int index = this.GetSpriteIndex (spriteName);
		if (index > -1) {
			this.imageIcon.sprite = this.sprites [index];
		}
	}


	// Запускает анимацию воспроизведения
	public virtual void Show(Transform from, Transform to)
	{
		// The component lookup is cached on first use. Both positions are set before the show
		// message so the animation reads the new ones.
		if (this.emergencePosition == null)
		{
			this.emergencePosition = this.GetComponent<EmergenceByPosition>();
		}
		this.emergencePosition.positionHide = from;
		this.emergencePosition.positionShow = to;
		SendMessage("EmergenceShow");
	}
	#endregion

	#region Internal API

	/// <summary>
	/// Linear search by sprite asset name. Null, empty or unmatched names return -1, which
	/// SetSprite treats as leaving the icon unchanged.
	/// </summary>
	int GetSpriteIndex(string spriteName)
	{
		if (spriteName == null || spriteName.Length == 0)
			return -1;

		for (int a = 0; a < this.sprites.Length; a++) {
			if (this.sprites [a].name == spriteName)
				return a;
		}
		return -1;
	}
	#endregion
}
