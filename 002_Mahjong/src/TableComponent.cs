using UnityEngine;

// Компонент который изменяет спрайт для подложки доски на основании выбранного типа деревянной доски
// Доступна только в редактировании сцены
[ExecuteInEditMode]
public class TableComponent : MonoBehaviour
{
	[SerializeField]
	private Camera viewCamera;             // Камера для рендер заднего плана

	[SerializeField]
	private SpriteRenderer tableSprite;    // Спрайт для доски

	public Texture2D[] textures;           // Массив структур данных для подложки доски
	public Color[] colors;                 // Массив цветов для задника заднего плана

	int selectTableIndex;

	#region Public API: свойства

	// Возвразает или устанавливает текущую выбраную доску
	public int Current
	{
		get 
		{
			return this.selectTableIndex;
		}
		set
		{
			// E.g. with three textures, 5 becomes 2 and -1 becomes 0.
			selectTableIndex = Mathf.Clamp(value, 0, this.textures.Length - 1);
			Texture2D texture = this.textures [selectTableIndex];
			// создаем спрайт на основании текстуры
			this.tableSprite.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			// изменяем фон для камеры
			this.viewCamera.backgroundColor = this.colors[this.selectTableIndex];
		}
	}
	#endregion
	#region Internal virtual API
	void Start()
	{

	}
	#endregion
}
