/*
 * One totem button in the panel. Assigning CurrentTotem copies its id, availability and count into
 * the view, and a click raises OnClick with that totem's id.
 */
using System;
using Mahjong.Model;
using UnityEngine;
using UnityEngine.UI;

public class TotemPanelItem : MonoBehaviour
{
	[SerializeField]
	private Button button;
	[SerializeField]
	private Text textCount;

	private int id, count;
	private bool available;
	private Totem currentTotem;

    #region properties

    public event Action<int> OnClick;

    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    public Totem CurrentTotem
    {
        get { return currentTotem; }
        set
        {
            currentTotem = value;
            Refresh(value);
        }
    }

    public int Count
    {
        get { return count; }
        set
        {
            count = value;
			// Counts of 100 or more show as "99+".
			if(count < 100)
			{
                textCount.text = count.ToString();
            }
            else
            {
                textCount.text = "99+";
            }
        }
    }

    public bool Available
    {
        get { return available; }
        set
        {
            available = value;
            // Only the Button component is disabled, so the item stays visible but does not
            // respond to clicks.
            button.enabled = value;
        }
    }

    public void Init(int idTotem)
    {
        id = idTotem;
    }

    #endregion

	private void Start()
	{
		button.onClick.AddListener(ButtonClick);
	}

	private void Refresh(Totem totem)
	{
		// Overwrites the index set by Init with the totem's own id.
		id = totem.id;

		Available = totem.Available;
		Count = totem.Count;
	}

	private void ButtonClick()
	{
		if(OnClick != null)
		{
			OnClick.Invoke(currentTotem.id);
		}
	}
}
