/*
 * Runs the pause menu. Start translates its labels and leaves it hidden, and Show loads the music,
 * sound and backlight switches from a GameValues object. While that object is held, switch changes
 * are written back to it. Fades run through SendMessage calls named EmergenceShow, EmergenceHide
 * and EmergenceReset on this object. The EmergenceShowEnd and EmergenceHideEnd callbacks enable
 * the buttons or hide the canvas and report "showed" or "hidden" through OnResult. Button clicks
 * also pass their string to OnResult, which is called directly, so a subscriber must be attached
 * first.
 */
using Mahjong.Model;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameMenuComponent : MonoBehaviour
    {
    public SwitchBoxUIComponent switcherMusic;
    public SwitchBoxUIComponent switcherSound;
    public SwitchBoxUIComponent switcherBacklight;

    public Button[] buttons;
    public Canvas canvas;

    public Button buttonRepeat;

    public Text textHeader;
    public Text textSound;
    public Text textBacklight;
    public Text textMusic;
    public Text buttonExitText;
    public Text buttonRepeatText;
    public Text buttonContinueText;
    public Text textMenu;

    GameValues settings;
    bool onlineState;

    public bool CanvasEnabled
        {
        get
            {
            return canvas.enabled;
            }
        set
            {
            canvas.enabled = value;
            }
        }
    public bool OnlineState
        {
        get
            {
            return onlineState;
            }
        set
            {
            // Stores the value and makes the repeat button interactable only while the online
            // state is false.
            buttonRepeat.interactable = !(onlineState = value);
            }
        }
    public event Action<string> OnResult;
    /// <summary>
    /// The buttons stay disabled until the show fade reports success.
    /// </summary>
    public void Show(Mahjong.Model.GameValues gameSettings)
        {
        settings = gameSettings;

        // Load State.
        switcherMusic.State = settings.Music;
        switcherSound.State = settings.Sound;
        switcherBacklight.State = settings.Backlight;

        CanvasEnabled = true;

        SendMessage("EmergenceShow");
        }
    public void Hide()
        {
        // Dropping settings first stops switch changes during the fade-out from editing it.
        settings = null;


        SetButtonEnable(false);
        SendMessage("EmergenceHide");
        }
    public void OnButtonClick(string message)
        {
        OnResult(message);
        SoundController.instance.PlayButton();
        }
    /// <summary>
    /// EmergenceReset puts the menu at its minimum alpha straight away.
    /// </summary>
    void Start()
        {
        switcherMusic.OnSwitch += HandleOnSwitchMusic;
        switcherSound.OnSwitch += HandleOnSwitchSound;
        switcherBacklight.OnSwitch += HandleOnSwitchBacklight;

        // Translation.
        textHeader.text = TextManager.GetString("Pause").ToUpper();
        textMenu.text = TextManager.GetString("Menu").ToUpper();
        textSound.text = TextManager.GetString("Sound");
        textBacklight.text = TextManager.GetString("Backlight");
        textMusic.text = TextManager.GetString("Music");
        buttonExitText.text = TextManager.GetString("Exit");
        buttonRepeatText.text = TextManager.GetString("NewGame");
        buttonContinueText.text = TextManager.GetString("Continue");

        // State
        SetButtonEnable(false);
        CanvasEnabled = false;

        SendMessage("EmergenceReset");
        }
    /// <summary>
    /// The setting is only written between Show and Hide, while settings is not null.
    /// </summary>
    void HandleOnSwitchBacklight(bool value)
        {
        if (settings != null)
            {
            settings.Backlight = value;
            }
        SoundController.instance.PlayButton();
        }
    void HandleOnSwitchSound(bool value)
        {
        if (settings != null)
            {
            settings.Sound = value;
            }
        SoundController.instance.PlayButton();
        }
    void HandleOnSwitchMusic(bool value)
        {
        if (settings != null)
            {
            settings.Music = value;
            }
        SoundController.instance.PlayButton();
        // After the setting is written, PlayMusic is called.
        SoundController.instance.PlayMusic();
        }
    void EmergenceShowEnd(bool result)
        {
        // A fade that was superseded reports false, and nothing happens.
        if (result)
            {
            SetButtonEnable(true);
            // Success show
            OnResult("showed");
            }
        }
    void EmergenceHideEnd(bool result)
        {
        if (result)
            {
            CanvasEnabled = false;
            // Success hide
            OnResult("hidden");
            }
        }

    void SetButtonsEnabled(bool value)
        {
        for (int i = 0; i < buttons.Length; i++)
            {
            buttons[i].enabled = value;
            }
        }


    /// <summary>
    /// This toggles the Button components' enabled flag, apart from the interactable flag that
    /// OnlineState sets.
    /// </summary>
    void SetButtonEnable(bool enable)
        {
        for (int i = 0; i < buttons.Length; i++)
            {
            buttons[i].enabled = enable;
            }
        }
    }
