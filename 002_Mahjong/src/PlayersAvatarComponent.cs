using UnityEngine;
using UnityEngine.UI;

// Аватар игрока с индикатором загрузки
public class PlayersAvatarComponent : MonoBehaviour
{
	public Image avatar;            // Изображение аватара
	public Image border;            // Рамка
	public Transform loader;        // Индикатор загрузки
	public Color colorNormal;       // Цвет аватара в обычном состоянии
	public Color colorAnimation;    // Цвет аватара при показе индикатора

	float counterTime;
	/// <summary>
	/// Nullable so Start can tell whether ShowLoader was already set. A value set before Start is
	/// kept.
	/// </summary>
	bool? showLoader;
	string avatarURL;

	public float timeTick = 0.2f;   // Интервал поворота индикатора

	#region Public API: свойства

	// Ссылка на картинку аватара
	public string AvatarURL
	{
		get
		{
			return this.avatarURL;
		}
		set
		{
			// An empty URL skips loading and keeps the current sprite.
			if ((this.avatarURL = value).Length > 0) {
				AvatarLoader.GetAvatar (this.avatarURL, (Texture2D texture) => {
					this.avatar.sprite = AvatarLoader.CreateSprite(texture);
				});
			}
		}
	}

	// Управление показом индикатора загрузки
	public bool ShowLoader
	{
		get
		{
			return this.showLoader.Value;
		}
		set
		{
			this.showLoader = value;
			this.avatar.color = value ? this.colorAnimation : this.colorNormal;
			this.loader.gameObject.SetActive (value);
		}
	}
	#endregion

	#region Internal virtual API

	void Start()
	{
		if (!this.showLoader.HasValue) {
			this.ShowLoader = false;
		}
	}

	// Вращение индикатора
	void Update()
	{
		if (this.showLoader == true) {
			if ((this.counterTime += Time.deltaTime) > this.timeTick) {
				// Subtracting keeps the leftover time. With timeTick 0.2 the indicator turns 45
				// degrees every 0.2 s, a full turn in 1.6 s.
				this.counterTime -= this.timeTick;
				this.loader.Rotate (new Vector3 (0f, 0f, 45f));
			}
		}
	}
	#endregion
}
