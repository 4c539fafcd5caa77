// Stand-in for the Unity engine (UnityEngine.UI): Graphic, MaskableGraphic, Text, Image, RawImage,
// Selectable, Button, Scrollbar, LayoutElement with the members the game's scripts call. Plain
// state, nothing is drawn; enabled comes from Behaviour.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform => transform as RectTransform;

		/// <summary>A graphic is drawn through a CanvasRenderer on its object: one is added when
		/// there is none, as the engine's RequireComponent does.</summary>
		protected override void Awake()
		{
			if (GetComponent<CanvasRenderer>() == null)
				gameObject.AddComponent<CanvasRenderer>();
		}

		/// <summary>Sets the size of the RectTransform to the graphic's own size.</summary>
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;

		public override void SetNativeSize()
		{
			if (sprite != null && rectTransform != null)
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		/// <summary>Without a target graphic the graphic on the same object is taken.</summary>
		protected override void Awake()
		{
			if (targetGraphic == null)
				targetGraphic = GetComponent<Graphic>();
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Scrollbar : Selectable
	{
		float _value;

		/// <summary>The handle's position, kept inside 0..1.</summary>
		public float value
		{
			get { return _value; }
			set { _value = Mathf.Clamp01(value); }
		}
	}

	public class LayoutElement : UIBehaviour
	{
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1;
	}
}
