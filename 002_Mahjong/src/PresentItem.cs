/*
 * Shows one present slot as either an icon sprite or a text title, with a count badge and a
 * message bubble, and reports clicks by its slot index. Init must run before SetImage, because
 * sprites come from the owner's assets loader and are cached by name in a dictionary created in
 * Start. A button click is forwarded one frame later through a coroutine as OnClick(id).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using World;

[ExecuteInEditMode]
public class PresentItem : MonoBehaviour
{
    public Text title;
    public Image icon;
    public Image imageParent;
    public Button button;

    private Dictionary<string, Sprite> cacheSprite;
    private AssetsLoader loader;
    private int id;
    private bool activeImage;

    public GameObject countTarget;
    public Text textCount;

    public Image messageBack;
    public Image messagePointer;
    public Text messageText;

    private bool isShowMessage = true;

    public event Action<int> OnClick;

    public void SetCount(int count)
    {
        countTarget.SetActive(count > 0);
        // Counts above 99 show as "+99"; zero or less hides the badge, but the text is still
        // written.
        textCount.text = count > 99 ? "+99" : count.ToString();
    }

    public bool ActiveImage
    {
        get { return activeImage; }
        set
        {
            activeImage = value;
            icon.enabled = value;
            title.enabled = !value;
        }
    }

    public void Init(PresentComponent present, int id)
    {
        loader = present.assetsLoader;
        this.id = id;
    }

    public void SetImage(string name)
    {
        // A null name hides the icon and shows the title instead.
        if(name == null)
        {
            ActiveImage = false;
        }
        else
        {
            ActiveImage = true;
            icon.sprite = GetSprite(name);
            // Resizes the image to the sprite's own pixel size, so each present keeps its artwork
            // dimensions.
            icon.SetNativeSize();
        }      
    }

    // Use this for initialization
    void Start()
    {
        cacheSprite = new Dictionary<string, Sprite>();
        button.onClick.AddListener(ButtonClick);
    }

    void ButtonClick()
    {
        StartCoroutine(WaitFrame(() => {
            if (OnClick != null)
                OnClick(id);
        }));
    }

    Sprite GetSprite(string name)
    {

        // Each name goes through the loader once, and later calls return the same cached Sprite.
        if (cacheSprite.ContainsKey(name))
        {
            return cacheSprite[name];
        }

        Sprite sprite = loader.GetPresent(name);
        cacheSprite.Add(name, sprite);

        return sprite;
    }

    public string Message { get {return messageText.text; } set { messageText.text = value; } }

    public bool IsShowMessage
    {
        get { return isShowMessage; }
        set
        {
            isShowMessage = value;
            messageBack.enabled = value;
            messagePointer.enabled = value;
            messageText.enabled = value;
        }
    }

    IEnumerator WaitFrame(Action callback)
    {
        yield return null;
        callback();
    }
}
