/*
 * A help panel with tabbed pages (insets) and buttons, shown and hidden in two steps. Show or Hide
 * disables the buttons and sends EmergenceShow or EmergenceHide to the components on the same
 * GameObject, and the matching End callback completes the change. The visibility flag and the
 * re-enabled buttons change only when that callback reports success. Start hides the canvas and
 * fills the description labels from TextManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldHelpComponent : MonoBehaviour
{
	public Canvas canvas;
	
	public Button[] buttons;
	
	public Text totemDescript;
    public Text totemUndoText;
    public Text totemHintText;
    public Text totemAutoText;
    public Text totemScrambleText;
    public Text boosterDescript;
    public Text boosterTilesGold;
	public Text boosterFactorScore;
    public Text boosterTileTime;
	public Text boosterFactorXP;
	public Text tilesDescript;
	public Text prizesDescript;
	
	public GameObject[] insets;
	
	public event Action<string> OnButtonClick;
	
	private int index;
    private bool stateVisibility;
	
	/// <summary>
	/// IsHide and IsShow are two views of one flag, so setting either one sets the other to the
	/// opposite value.
	/// </summary>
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
	
	public int Index {
		get { return index; }
		set {
			index = value;
			
			// Index wraps around: with four insets, setting 4 gives 0 and setting -1 gives 3. Only
			// the chosen inset stays active.
			if (index >= insets.Length) {
				index = 0;
			}
			else if (index < 0) {
				index = insets.Length - 1;
			}
			
			for (int i = 0; i < insets.Length; i++) {
				insets[i].SetActive( i == index );
			}
		}
	}
	
	public void Show()
	{
		if (IsHide) 
		{
			// Reapplying the stored index re-activates the right inset before the canvas appears.
			Index = index;
			ButtonsEnabled( false );
			CanvasEnabled = true;
			// SendMessage calls a method of that name on every component of this GameObject.
			SendMessage("EmergenceShow");
		}
	}
	
	public void Hide()
	{
		// The canvas stays on at this point and is turned off only in EmergenceHideEnd.
		if (IsShow) 
		{
			ButtonsEnabled( false );
            SendMessage("EmergenceHide");
        }
	}
	
	public void OnClickButton(string message) {
		if (OnButtonClick != null) {
			OnButtonClick(message);
		}
	}
	
	void Start()
	{
		CanvasEnabled = false;
		
		totemDescript.text = TextManager.GetString("totemDescript");
        totemUndoText.text = TextManager.GetString("UndoDescript");
        totemHintText.text = TextManager.GetString("HintDescript");
        totemAutoText.text = TextManager.GetString("AutoDescript");
        totemScrambleText.text = TextManager.GetString("ScrambleDescript");
        boosterDescript.text = TextManager.GetString("boosterDescript");
        boosterTilesGold.text = TextManager.GetString("TileGoldDescript");
        boosterFactorScore.text = TextManager.GetString("FactorScoreDescript");
        boosterTileTime.text = TextManager.GetString("TileTimeDescript");
        boosterFactorXP.text = TextManager.GetString("FactorXPDescript");
        tilesDescript.text = TextManager.GetString("tilesDescript");
        prizesDescript.text = TextManager.GetString("prizesDescript");
    }
	
	private void ButtonsEnabled(bool enable)
	{
		for (int i = 0; i < buttons.Length; i++) 
		{
            buttons[i].enabled = enable;
		}
	}

    /// <summary>
    /// A false result leaves the buttons disabled and the panel still flagged as hidden.
    /// </summary>
    private void EmergenceShowEnd(bool result)
    {
        if (result) 
		{
            ButtonsEnabled( true );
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
