/*
 * Tints its level button with the enabled or disabled color and switches the button on or off to
 * match, fetching the Button from the same object in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemLevelController : MonoBehaviour
{
    public int Id { get; set; }
    public Color colorEnable;
    public Color colorDisable;

    public Button button;

    public void SetEnabled(bool enable)
    {
        button.image.color = enable ? colorEnable : colorDisable;
        button.enabled = enable;
    }

    public void ButtonClick()
    {
    }

    // Use this for initialization
    void Start()
    {
        button = GetComponent<Button>();
    }
}
