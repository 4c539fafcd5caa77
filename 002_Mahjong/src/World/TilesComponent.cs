/*
 * One card of a tile-set chooser. It shows a set's title, its unlock progress in six parts, a
 * selection animation, a sample of tiles and the set's picture, and reports button clicks through
 * OnButtonClick. Show and Hide enable the canvas and start an appear or disappear animation
 * through SendMessage; the visibility flag and the button state change only in EmergenceShowEnd
 * and EmergenceHideEnd. Set describes a game map and SetDefault the default set; both need Start
 * to have created the sprite cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mahjong.Model;

namespace World{
	public class TilesComponent : MonoBehaviour{

		public Canvas canvas;
		public Color colorDisable;
		public Color colorEnable;
		public AssetsLoader assetsLoader;
		public BumpingComponent selectAnimation;
		public Button[] buttons;
		public Button buttonSelect;
		public Text buttonSelectText;
		public Text textCounterPart;
		public Text textHelpers;

		public Text textTitle;

		public Image imageTile;
		public Image[] imageParts;

		public Image[] previewTiles;

		public event Action<string> OnButtonClick;

		private Dictionary<string, Sprite> spriteCache;

		//* //* Private & visibility
		private bool isSelection = false;
		private bool stateVisibility = false;

		/// <summary>
		/// Positions in the tile collection used for the preview images; previewTiles can hold at
		/// most these seven images.
		/// </summary>
		private int[] indexShowTiles = new int[]{ 1, 10, 19, 29, 33, 36, 40 };
	//*** // Public

		public bool IsHide {
			get { return !stateVisibility; }
			set { stateVisibility = !value; }
		}

		public bool IsShow {
			get { return stateVisibility; }
			set { stateVisibility = value; }
		}

		public bool CanvasEnabled {
			get { return canvas.enabled; }
			set { canvas.enabled = value; }
		}

		public bool IsSelection
		{
			get { return isSelection; }
			set
			{
				isSelection = value;
				if(isSelection){
					selectAnimation.Show();
				} else {
					selectAnimation.Hide();
				}
			}
		}

		public void Show()
		{
			if (IsHide)
			{
				ButtonsEnabled (false);
				CanvasEnabled = true;
				SendMessage ("EmergenceShow");
			}
		}

		public void Hide()
		{			
			if(IsShow)
			{
				ButtonsEnabled ( false);	
				SendMessage ("EmergenceHide");
			}
		}

		public void Set(GameMap map, int selectIndex)
		{
			// Each counted level fills two part images. With 4 counted levels, part is 8, the
			// counter reads "4/6", imageParts 0 to 7 are disabled, the rest stay enabled, and the
			// set is unavailable. Only exactly 6 counted levels make it available.
			int part = CalculatePresent(map) * 2;
			bool isAvailable = part == 12;

			IsSelection = (selectIndex == map.Id);
			SetAvailage(isAvailable);
			
			textCounterPart.text = isAvailable ? string.Empty : (part / 2) + "/" + 6;
			textTitle.text = map.Name;
			
			for(int i = 0; i < imageParts.Length; i++){
				imageParts[i].enabled = i >= part;
			}
			ShowPreview(map.Id);
			imageTile.sprite = GetSpriteAsset("Map " + map.Id);
			imageTile.SetNativeSize();
		}

		public void SetDefault(int selectIndex)
		{
			// The default set counts as selected when selectIndex is -1, and ShowPreview gets -1
			// as its map id.
			IsSelection = (selectIndex == -1);
			SetAvailage(true);
			
			textCounterPart.text = string.Empty;
			textTitle.text = TextManager.GetString("tilesDefault");
			
			for(int i = 0; i < imageParts.Length; i++){
				imageParts[i].enabled = false;
			}
			ShowPreview(-1);
			imageTile.sprite = GetSpriteAsset("Map D");
			imageTile.SetNativeSize();
		}

		private void ShowPreview(int mapId)
		{
			SpriteCollection collection = TileCollectionManager.Instance.Get(mapId);
			for(int i = 0; i < previewTiles.Length; i++){
				previewTiles[i].sprite = collection[indexShowTiles[i]];
			}
		}
			
		public void Select()
		{
			selectAnimation.Play();
		}

		public void ButtonClick(string message){
			if(OnButtonClick != null){
				OnButtonClick(message);
			}
		}

	//*// Private

		void Start()
		{
			CanvasEnabled = false;
			Hide ();
			spriteCache = new Dictionary<string, Sprite> ();
			textHelpers.text = TextManager.GetString("tilesTextHelper");
			buttonSelectText.text = TextManager.GetString("Select");
		}

		private void SetAvailage(bool available)
		{
			buttonSelect.gameObject.SetActive (available);
			imageTile.color = available ? colorEnable : colorDisable;
		}

		/// <summary>
		/// Whatever the loader returns is cached, so each key is loaded once.
		/// </summary>
		private Sprite GetSpriteAsset(string key)
		{
			if (spriteCache.ContainsKey (key)) {
				return spriteCache[key];
			}
			Sprite sprite = assetsLoader.GetTileIcon (key);
			spriteCache.Add (key, sprite);
			return sprite;
		}

		/// <summary>
		/// Counts the levels at odd indexes 1, 3, 5 and so on whose CountPresent is positive.
		/// </summary>
		private int CalculatePresent(GameMap map)
		{
			int countPresent = 0;
			for(int i = 1; i < map.levels.Length; i+=2){
				if(map.levels[i].CountPresent > 0){
					countPresent++;
				}
			}
			return countPresent;
		}

		private void ButtonsEnabled(bool enable){
			for (int i = 0; i < buttons.Length; i++) {
				buttons [i].enabled = enable;
			}
		}

	//*//* Emergence

		void EmergenceShowEnd(bool result)
		{
			// On a false result the card stays flagged hidden and its buttons stay disabled.
			if (result) {
				ButtonsEnabled (true);
				IsShow = true;
			}
		}

		void EmergenceHideEnd(bool result)
		{
			if (result) {
				CanvasEnabled = false;
				IsShow = false;
			}
		}
	}
}
