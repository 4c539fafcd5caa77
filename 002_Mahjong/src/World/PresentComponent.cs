/*
 * Runs the prize panel for a map. It shows one PresentItem per slot, fills the slots from the
 * map's levels, and re-raises present, collect and generic button clicks as its own events. Show
 * and Hide only toggle the canvas, disable the buttons and send EmergenceShow or EmergenceHide to
 * the same GameObject. The matching EmergenceShowEnd or EmergenceHideEnd callback, given a true
 * result, finishes the change by setting the visible flag and either re-enabling the buttons or
 * switching the canvas off. Start hides everything and gives each item its slot index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mahjong.Model;

namespace World
{
    public class PresentComponent : MonoBehaviour
    {
        public Canvas canvas;

        public AssetsLoader assetsLoader;

        public Button buttonCollect;

        public Text title;
        public Text textHelpers;

        public PresentItem[] items;
        public Button[] buttons;

        private bool stateVisibility;

        public event Action<string> OnButtonClick;
        public event Action<int> OnPresentClick;
        public event Action OnCollectClick;

        /// <summary>
        /// IsHide and IsShow are two views of one flag, which becomes true only in
        /// EmergenceShowEnd, so IsHide stays true during the fade-in.
        /// </summary>
        public bool IsHide { get { return !stateVisibility; } set { stateVisibility = !value; } }

        public bool IsShow { get { return stateVisibility; } set { stateVisibility = value; } }

        public bool CanvasEnabled { get { return canvas.enabled; } set { canvas.enabled = value; } }

        public PresentItem this[int index] { get { return items[index]; } }

        void Start()
        {
            CanvasEnabled = false;
            Hide();
            HideMessages();

            if (textHelpers)
                textHelpers.text = TextManager.GetString("prizeTextHelper");

            for (int i = 0; i < items.Length; i++)
            {
                // Items need Init before Set runs, because SetImage loads sprites through the
                // loader passed here.
                items[i].Init(this, i);
                items[i].OnClick += PresentComponent_OnClick;
            }
        }

        public void Show()
        {
            if (IsHide)
            {
                ButtonsEnabled(false);
                CanvasEnabled = true;
                SendMessage("EmergenceShow");
                HideMessages();
            }
        }

        public void Hide()
        {
            // The canvas stays on during the hide animation and is switched off only in
            // EmergenceHideEnd. A panel still fading in is hidden too.
            if (IsShow || CanvasEnabled)
            {
                ButtonsEnabled(false);
                SendMessage("EmergenceHide");
            }
        }

        public void Set(GameMap map)
        {
            title.text = map.Name;

            bool enableCollect = true;
            for (int i = 0; i < items.Length; i++)
            {
                // Slot i reads every second level: slot 0 uses level 0, slot 1 uses level 2, and
                // slot 2 uses level 4.
                GameLevel level = map[i * 2];
                string image = null;
               
                if(level.CountPresent > 0)
                {// указываем имя ресурса для активации
                    // The sprite name is the map id followed by the 1-based slot number, so map 3
                    // with slot index 1 gives "32".
                    image = map.Id.ToString() + (i + 1).ToString();
                }
                else
                {// не даем активировать сбор подарка
                    // A single slot with no presents is enough to hide the collect button.
                    enableCollect = false;
                }

                items[i].SetImage(image);
                items[i].SetCount(level.CountPresent);
            }

            // Replaces the helper text set in Start with the collect message, formatted with the
            // map's prize.
            textHelpers.text = string.Format(TextManager.GetString("prizeCollect"), map.PrizeCollect);
            buttonCollect.gameObject.SetActive(enableCollect);
        }

        private void HideMessages()
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].IsShowMessage)
                    items[i].IsShowMessage = false;
            }
        }

        public void CollectClick()
        {
            if (OnCollectClick != null)
                OnCollectClick();
        }

        public void ButtonClick(string message)
        {
            if (OnButtonClick != null)
                OnButtonClick(message);
        }

        private void PresentComponent_OnClick(int id)
        {
            if (OnPresentClick != null)
                OnPresentClick(id);
        }

        private void ButtonsEnabled(bool enable)
        {
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].enabled = enable;
        }

        private void EmergenceShowEnd(bool result)
        {
            if (result)
            {
                ButtonsEnabled(true);
                IsShow = true;
            }
        }

        private void EmergenceHideEnd(bool result)
        {
            if (result)
            {
                CanvasEnabled = false;
                IsShow = false;
            }
        }
    }
}
