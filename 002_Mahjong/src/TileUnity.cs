using Mahjong;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tile unity.
/// </summary>
public class TileUnity : MonoBehaviour
    {
    /// <summary>
    /// Const for changing the brightness of the tiles.
    /// </summary>
    const float backlightDelta = 0.1f;
    /// <summary>
    /// Max value of backlight.
    /// </summary>
    const float backlightInterval = 0.5f;
    /// <summary>
    /// Const for changing the brightness of the tiles.
    /// </summary>
    const int backlightCanMoveDelta = 2;

    /// <summary>
    /// A sprite renderer. When using you can change the color.
    /// </summary>
    public SpriteRenderer SpriteTile;
    /// <summary>
    /// Position tile in field.
    /// </summary>
    [HideInInspector]
    public Vector3 positionInField;

    /// <summary>
    /// Must hold a sprite for every tile type name and one named "pause", since lookups throw on
    /// missing names.
    /// </summary>
    public SpriteCollection collection;

    /// <summary>
    /// Play the tile or not.
    /// </summary>
    bool isPlayingTile;
    /// <summary>
    /// Initialized game tile.
    /// </summary>
    bool init;

    /// <summary>
    /// Backlight.
    /// </summary>
    bool backlightValue;
    /// <summary>
    /// Run vibration of tile.
    /// </summary>
    bool isVibration;
    /// <summary>
    /// Box collider for tile.
    /// </summary>
    BoxCollider currentCollider;
    /// <summary>
    /// Game tile.
    /// </summary>
    Tile tile;
    /// <summary>
    /// Parent vibration.
    /// </summary>
    Transform node;
    /// <summary>
    /// Color safe.
    /// </summary>
    Color colorSafe;

    /// <summary>
    /// Event when the user clicks the tile.
    /// </summary>
    public event Action<Tile> OnTileClick;

    /// <summary>
    /// The simple button us tile. Tk2dButton.
    /// </summary>
    public tk2dTileButton SimpleButton
        {
        get;
        private set;
        }
    /// <summary>
    /// The tile movement.
    /// </summary>
    public TileMovement Movement
        {
        get;
        private set;
        }
    /// <summary>
    /// Game Tile Script.
    /// </summary>
    public Tile Tile
        {
        get { return tile; }
        }
    /// <summary>
    /// A link to the parent vibration.
    /// </summary>
    public Transform Node
        {
        get
            {
            return node;
            }
        set
            {
            node = value;
            }
        }
    /// <summary>
    /// It is a field that returns the box collider current tile.
    /// </summary>
    public BoxCollider CurrentCollider
        {
        get
            {
            // The collider is fetched once and cached.
            return currentCollider ??
                (currentCollider = GetComponent<BoxCollider>());
            }
        }
    /// <summary>
    /// Set active or desactive game object tile.
    /// </summary>
    public bool IsActive
        {
        get
            {
            return gameObject.activeSelf;
            }
        set
            {
            gameObject.SetActive(value);
            }
        }
    /// <summary>
    /// It is determined that the current tile is to be played.
    /// </summary>
    public bool IsPlaying
        {
        get { return isPlayingTile; }
        set
            {
            isPlayingTile = value;
            // The collider is switched on and off together with IsPlaying.
            CurrentCollider.enabled = value;
            }
        }
    /// <summary>
    /// Property returning color on the tile. 
    /// </summary>
    public Color TileColor
        {
        get { return SpriteTile.color; }
        set { SpriteTile.color = value; }
        }
    /// <summary>
    /// The initialization of the tile. Initialization of the primary field.
    /// </summary>
    public void Initialization()
        {
        // Safe to call more than once; the click handler is subscribed only on the first call.
        if (!init)
            {
            SimpleButton = GetComponent<tk2dTileButton>();
            Movement = GetComponent<TileMovement>();

            // Node defaults to this transform; FieldRemoverPair moves and hides Node when removing
            // the tile.
            Node = transform;

            // Subscriptions sent Click.
            SimpleButton.OnClickUp += HandleOnClickUp;
            init = true;
            }
        }
    /// <summary>
    /// ViRation the tile.
    /// </summary>
    public void Viration()
        {
        // Make sure we are not already dealing with vibration.
        if (!isVibration)
            {
            // The guard stops a second run from saving the tinted color as colorSafe.
            isVibration = true;
            StartCoroutine("VibrationTile");
            }
        }
    /// <summary>
    /// Vibration the 3d tile.
    /// </summary>
    IEnumerator VibrationTile()
        {
        colorSafe = SpriteTile.color;
        // The tint cuts green and blue by 10% and forces alpha to 1.
        Color colorChange = new Color(colorSafe.r, colorSafe.g * 0.9f, colorSafe.b * 0.9f, 1);
        Vector3 angles = Vector3.zero;

        // x goes 0..PI at 1.5 per second, about 2.1 s; the tint peaks at x = PI/2 and the swing of
        // 10 * e^-x degrees shrinks to about 0.43 by the end.
        for (float x = 0; (x += Time.deltaTime * 1.5f) < Mathf.PI;)
            {
            SpriteTile.color = Color.Lerp(colorSafe, colorChange, Mathf.Sin(x));
            // Attenuation.
            angles.z = 10 * Mathf.Exp(-x) *
                Mathf.Sin(10 * x);
            node.localRotation = Quaternion.Euler(angles);
            yield return null;
            }
        // colorSafe may have been replaced by Backlight during the run, so the latest shade is
        // applied here.
        node.localRotation = Quaternion.Euler(Vector3.zero);
        SpriteTile.color = colorSafe;
        isVibration = false;
        }

    public void SetPosition()
        {
        transform.localPosition = positionInField;
        }

    /// <summary>
    /// Shades a tile by layer. Movable tiles are white; other top-layer tiles get 1 - 2 * delta, so
    /// movable ones stand out.
    /// </summary>
    public void Backlight(bool enable, int maxLevel)
        {
        Color color;
        if (enable)
            {
            if (tile.IsCanMove)
                {
                // In direct contact. Highlight highlight tiles
                color = Color.white;
                }
            else
                {
                float delta = backlightDelta;

                // Option to calculate when there are a lot of levels
                if ((maxLevel + backlightCanMoveDelta) * backlightDelta > backlightInterval)
                    {
                    delta = backlightInterval / (maxLevel + backlightCanMoveDelta);
                    }

                // Highlight tiles over the top one level
                float value = 1 - backlightCanMoveDelta * delta - (maxLevel - tile.z) * delta;
                color = new Color(value, value, value, 1);
                }
            }
        else
            {
            // The simulation steps back.
            float delta = backlightDelta;

            // Option to calculate when there are a lot of levels.
            if (maxLevel * backlightDelta > backlightInterval)
                {
                delta = backlightInterval / maxLevel;
                }

            // Restore the original color to the tile.
            float value = 1 - (maxLevel - tile.z) * delta;
            color = new Color(value, value, value, 1);
            }

        // Tile is vibrating.
        if (isVibration)
            {
            // If vibrating he just memorizes his color, which we need to apply after.
            colorSafe = color;
            }
        else
            {
            TileColor = color;
            }
        }
    /// <summary>
    /// Set Tile.
    /// </summary>
    /// <param name="tile">Tile.</param>
    public void SetTile(Tile tile)
        {
        // Save link tile.
        this.tile = tile;
        // Set sprite collection.
        SpriteTile.sprite = collection[tile.Type.Name];
        }
    public void Pause(bool pause)
        {
        // Needs SetTile first; unpausing reads tile.Type.
        SpriteTile.sprite = collection[pause ? "pause" : tile.Type.Name];
        }
    void Start()
        {
        // This means that if tile is immediately set without initialization, no need to delay.
        Initialization();
        }
    void HandleOnClickUp(object sender)
        {
        if (OnTileClick != null)
            {
            OnTileClick(tile);
            }
        }
    }
