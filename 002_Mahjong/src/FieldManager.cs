/*
 * Displays a Mahjong.Field as pooled TileUnity objects. SetField and Show bind each field tile to
 * an active object, Play moves a removed pair into the pool and hands it to the remover, and Undo
 * takes pooled objects back. SetField, Show, Undo and SetBacklight recompute the bounds of the
 * playing tiles, which set the backlight depth and feed SetAlignmentPosition, which centres
 * tilesParent and sizes the orthographic camera. Show, Hide and Scramble run staggered coroutines
 * and raise their events after fixed waits. Alignment runs share a counter, so a newer run or Stop
 * cancels older ones, and busy holds them while a smooth move runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Active tiles live in collectionActive and pooled ones in collectionUnactive; tiles move between the
/// lists instead of being destroyed.
/// </summary>
public class FieldManager : MonoBehaviour
{
    /// <summary>
    /// The camera size is never set below this floor, however small the field is.
    /// </summary>
    const float MinOrthographicSize = 3f;

    [Header("References to other components:")]
    public FieldMoves fieldMoves;
    public Camera viewCamera;
    public FieldRemoverPair remover;
    public FieldSelector selector;
    public TileUnity tilePrototype;
    public Transform tilesParent;
    public Transform positionUp, positionDown;

    [Header("Some settings:")]
    public Vector3 tileFactor = new Vector3(0.45f, 0.31f, -0.1f);
    /// <summary>
    /// Extra x and y shift applied per layer, so higher layers sit offset from the ones below.
    /// </summary>
    public Vector3 tileSufle = new Vector3(-0.03f, 0.04f, 0.01f);
    public float timeFieldMove = 3f, timeTilesMove = 0.5f;
    /// <summary>
    /// CollectionSorted stops once a bubble pass makes no more than this fraction of the tile count
    /// in swaps.
    /// </summary>
    public float sortedLevel = 0.9f;

    public event Action OnShowed, OnHidden, OnScrambled;
    public event Action<Mahjong.Tile> OnClick;

    /// <summary>
    /// Each TileUnity is meant to sit in one list, moved by TileEnable and TileDisable; HideTiles
    /// and ScrambleInternal hold tiles in neither list until their hide animation ends.
    /// </summary>
    List<TileUnity> collectionActive, collectionUnactive;
    bool backlight;

    /// <summary>
    /// Token for SetAlignmentPosition: each run takes a new value, and a run whose value is no
    /// longer current gives up.
    /// </summary>
    int idCoroutineAligment;
    /// <summary>
    /// Targets that SetAlignmentPosition stores for SmoothFieldAlign to ease towards.
    /// </summary>
    Vector3 fieldPosition;
    float fieldCameraSize;
    /// <summary>
    /// True while SmoothFieldAlign runs; later alignment runs wait on it.
    /// </summary>
    bool busy;
    /// <summary>
    /// Bounding box, in grid units, of the tiles whose IsPlaying is set, rebuilt by
    /// ComputeSizeCube.
    /// </summary>
    Point minPoint = new Point(), maxPoint = new Point();
    float scrambleTime = 1f;

    /// <summary>
    /// A player field slides the view right and any other field slides it left; the new field is
    /// bound only in the callback, after FieldMoves has pushed the old one to the far side.
    /// </summary>
    public void SwitchField(Mahjong.Field field, bool isPlayerField, bool backlight, Action callback = null)
    {
        selector.Reset();
        if (isPlayerField)
        {
            fieldMoves.MoveRight(() => { SwitchCallback(field, backlight, callback); });
        }
        else
        {
            fieldMoves.MoveLeft(() => { SwitchCallback(field, backlight, callback); });
        }
    }

    void SwitchCallback(Mahjong.Field field, bool backlight, Action callback)
    {
        // Stopping coroutines can cut SmoothFieldAlign short with busy still true, so busy is
        // cleared by hand, or later alignment runs would wait forever.
        StopAllCoroutines();
        busy = false;
        SetField(field, backlight);
        remover.StopAll();
        if (callback != null) callback();
    }

    public bool Backlight
    {
        get
        {
            return backlight;
        }
        set
        {
            // The assignment stores the value and also passes it on to SetBacklight.
            SetBacklight(backlight = value);
        }
    }

    /// <summary>
    /// Reuses active objects first, then pooled ones, then new clones; objects beyond the field's
    /// tile count go to the pool. The layout then snaps in place, with no animation.
    /// </summary>
    public void SetField(Mahjong.Field field, bool backlight)
    {
        int count = field.Tiles.Count;
        while (collectionActive.Count > count)
        {
            // Removing at index count each time pops the surplus from the end until exactly count
            // remain.
            TileDisable(count).IsActive = false;
        }
        int index = 0;
        foreach (var entry in field.Tiles)
        {
            // TileEnable and Add both append, so collectionActive[index] exists afterwards.
            if (index > collectionActive.Count - 1)
            {
                if (collectionUnactive.Count > 0)
                {
                    TileEnable().IsActive = true;
                }
                else
                {
                    collectionActive.Add(CreateTile());
                    collectionActive[index].IsActive = true;
                }
            }
            SetTileUnity(collectionActive[index], entry.Value);
            collectionActive[index].SetPosition();
            index++;
        }
        foreach (var uTile in collectionActive)
        {
            uTile.SimpleButton.Enabled = true;
            uTile.IsPlaying = true;
        }
        ComputeSizeCube();
        foreach (var uTile in collectionActive)
        {
            uTile.Backlight(backlight, maxPoint.Z);
        }
        // false snaps tilesParent and the camera at once, with no smooth move.
        StartCoroutine(SetAlignmentPosition(false));
    }

    public void Show(Mahjong.Field field, bool backlight)
    {
        int count = field.Tiles.Count;
        // Tiles are parked far away until ShowTiles brings them in, so they don't show up at stale
        // positions.
        Vector3 parkedPosition = new Vector3(1000f, 1000, 1000);
        while (collectionActive.Count > count)
        {
            TileDisable(count).IsActive = false;
        }
        int index = 0;
        foreach (var entry in field.Tiles)
        {
            if (index > collectionActive.Count - 1)
            {
                if (collectionUnactive.Count > 0)
                {
                    TileEnable().IsActive = true;
                }
                else
                {
                    collectionActive.Add(CreateTile());
                }
            }
            collectionActive[index].transform.localPosition = parkedPosition;
            SetTileUnity(collectionActive[index++], entry.Value);
        }
        foreach (var uTile in collectionActive)
        {
            uTile.SimpleButton.Enabled = true;
            uTile.IsPlaying = true;
        }
        // Positions were just set by SetTileUnity, so the rough sort by x makes the show cascade
        // sweep left to right.
        CollectionSorted();
        ComputeSizeCube();
        StartCoroutine(SetAlignmentPosition(false));
        StartCoroutine(ShowTiles(backlight));
    }

    public void Hide()
    {
        // Same busy reset as in SwitchCallback.
        StopAllCoroutines();
        busy = false;
        selector.Reset();
        StartCoroutine(HideTiles());
    }

    public void Undo(Mahjong.TilePair pair)
    {
        Undo(pair.TileA, pair.TileB);
    }

    public void Reset()
    {
        foreach (var tileUnity in collectionActive)
        {
            tileUnity.IsActive = false;
        }
        selector.Reset();
        busy = false;
    }

    public void Play(Mahjong.Tile tileA, Mahjong.Tile tileB)
    {
        // Both tiles move to the end of the pool before the remover animates them.
        var objA = TileDisable(tileA);
        var objB = TileDisable(tileB);
        objA.IsPlaying = false;
        objB.IsPlaying = false;
        selector.Play();
        remover.Remove(objA, objB);
    }

    public void Stop()
    {
        // Any pending alignment run sees a changed token and leaves the camera and tilesParent as
        // they are.
        idCoroutineAligment++;
    }

    public void Pause(bool pause)
    {
        foreach (var tileUnity in collectionActive)
        {
            tileUnity.Pause(pause);
        }
    }

    public void Select(Mahjong.Tile tile)
    {
        // A null tile is passed on as a click with no target.
        if (tile == null)
        {
            selector.Click();
        }
        else
        {
            var tileUnity = FindTileInCollection(tile);
            if (tileUnity != null)
            {
                selector.Click(tileUnity);
            }
        }
    }

    public void Hint(Mahjong.TilePair tilePair)
    {
        if (tilePair == null) return;

        foreach (var tileUnity in collectionActive)
        {
            // Every active tile that matches either tile of the pair is hinted.
            if (tileUnity.Tile.Check(tilePair.TileA) || tileUnity.Tile.Check(tilePair.TileB))
            {
                selector.Hint(tileUnity);
            }
        }
    }

    /// <summary>
    /// Takes pooled objects from the front of the pool. Any pooled object will do, because
    /// SetTileUnity rebinds it to the restored tile and it snaps to positionInField with no
    /// animation.
    /// </summary>
    public void Undo(params Mahjong.Tile[] tilesUndo)
    {
        // The pool must hold at least as many objects as the tiles to restore.
        if (tilesUndo.Length > collectionUnactive.Count)
        {
            throw new Exception("Error: Invalid Data");
        }
        for (int a = 0; a < tilesUndo.Length; a++)
        {
            var obj = TileEnable();
            obj.IsActive = true;
            obj.IsPlaying = true;
            obj.SimpleButton.Enabled = true;
            obj.Backlight(backlight, maxPoint.Z);
            SetTileUnity(obj, tilesUndo[a]);
            obj.Node.localPosition = obj.positionInField;
            selector.Undo(obj);
        }
        ComputeSizeCube();
    }

    /// <summary>
    /// The backlight is switched off while tiles move, and ScrambleInternal turns it back on at the
    /// end.
    /// </summary>
    public void Scramble(Mahjong.Field field, bool backlight)
    {
        selector.Reset();
        SetBacklight(false);
        StartCoroutine(ScrambleInternal(field.Tiles, backlight));
    }

    public void ClickDisableTile(Mahjong.Tile tile)
    {
        var item = FindTileInCollection(tile);
        if (item == null)
        {
            throw new Exception("Tile not fount in collection: " + tile.ToString());
        }
        item.Viration();
    }

    TileUnity TileDisable(Mahjong.Tile tile)
    {
        int index = GetTileIndex(tile);
        if (index < 0)
        {
            return null;
        }
        return TileDisable(index);
    }

    /// <summary>
    /// Moves the object at index to the end of the pool and returns it; only an empty active list
    /// returns null.
    /// </summary>
    TileUnity TileDisable(int index)
    {
        TileUnity uTile = null;
        if (collectionActive.Count > 0)
        {
            uTile = collectionActive[index];
            collectionActive.RemoveAt(index);
            collectionUnactive.Add(uTile);
        }
        return uTile;
    }

    /// <summary>
    /// Takes the oldest pooled object and appends it to the active list, so the new object's index
    /// is the old Count.
    /// </summary>
    TileUnity TileEnable()
    {
        TileUnity uTile = null;
        if (collectionUnactive != null && collectionUnactive.Count > 0)
        {
            uTile = collectionUnactive[0];
            collectionUnactive.RemoveAt(0);
            collectionActive.Add(uTile);
        }
        return uTile;
    }

    void Awake()
    {
        collectionUnactive = new List<TileUnity>(100);
        collectionActive = new List<TileUnity>(100);
        // The tile collection loads only once, and the prototype gets it before any clone is made,
        // so every clone from CreateTile shares it.
        if (!TileCollectionManager.IsInit)
        {
            TileCollectionManager.Load();
        }
        tilePrototype.collection = TileCollectionManager.Instance.Get();
        tilePrototype.Initialization();
        if (viewCamera == null)
        {
            viewCamera = Camera.main;
        }
    }

    void SetBacklight(bool enable)
    {
        ComputeSizeCube();
        foreach (var uTile in collectionActive)
        {
            uTile.Backlight(enable, maxPoint.Z);
        }
        // With no active tiles, alignment is skipped and the camera stays where it is.
        if (collectionActive.Count > 0)
        {
            StartCoroutine(SetAlignmentPosition(true));
        }
    }

    /// <summary>
    /// The first playing tile seeds both corners, and the other playing tiles widen the box. With
    /// no playing tile, both corners are zero.
    /// </summary>
    void ComputeSizeCube()
    {
        int index = 0;
        for (; index < collectionActive.Count; index++)
        {
            if (collectionActive[index].IsPlaying) break;
        }
        if (index < collectionActive.Count)
        {
            maxPoint = collectionActive[index].Tile.GetPoint();
            minPoint = maxPoint;
            for (int a = 1; a < collectionActive.Count; ++a)
            {
                if (collectionActive[a].IsPlaying)
                {
                    CheckTileInCube(collectionActive[a].Tile);
                }
            }
        }
        else
        {
            minPoint = Point.Zero;
            maxPoint = Point.Zero;
        }
    }

    void CheckTileInCube(Mahjong.Tile tile)
    {
        if (tile.x > maxPoint.X)
        {
            maxPoint.X = tile.x;
        }
        else if (tile.x < minPoint.X)
        {
            minPoint.X = tile.x;
        }
        if (tile.y > maxPoint.Y)
        {
            maxPoint.Y = tile.y;
        }
        else if (tile.y < minPoint.Y)
        {
            minPoint.Y = tile.y;
        }
        if (tile.z > maxPoint.Z)
        {
            maxPoint.Z = tile.z;
        }
        else if (tile.z < minPoint.Z)
        {
            minPoint.Z = tile.z;
        }
    }

    /// <summary>
    /// Each clone forwards its clicks through HandleTileClick to OnClick. The subscription stays
    /// while the object sits in the pool, so reused objects are never subscribed twice.
    /// </summary>
    TileUnity CreateTile()
    {
        var uTile = Instantiate(tilePrototype);
        uTile.Initialization();
        uTile.IsPlaying = true;
        uTile.transform.parent = tilesParent;
        uTile.name = "Tile";
        uTile.IsActive = false;
        uTile.OnTileClick += HandleTileClick;
        return uTile;
    }

    /// <summary>
    /// A partial bubble sort by positionInField.x. With 144 tiles and sortedLevel 0.9, passes stop
    /// once one makes 129 swaps or fewer, so the order is only roughly ascending.
    /// </summary>
    void CollectionSorted()
    {
        int countSorted;
        do
        {
            countSorted = 0;
            for (int a = 1; a < collectionActive.Count; ++a)
            {
                if (collectionActive[a - 1].positionInField.x > collectionActive[a].positionInField.x)
                {
                    var obj = collectionActive[a];
                    collectionActive[a] = collectionActive[a - 1];
                    collectionActive[a - 1] = obj;
                    countSorted++;
                }
            }
        } while (countSorted > collectionActive.Count * sortedLevel);
    }

    /// <summary>
    /// Negated half of the box's centre in local units, so placing tilesParent here centres the
    /// field. With maxX 30, minX 0 and maxZ 4 under the default factors, x is (30*0.45 +
    /// 4*-0.03)*-0.5 = -6.69.
    /// </summary>
    Vector3 GetCanterPointTimes()
    {
        return new Vector3(((maxPoint.X + minPoint.X) * tileFactor.x + maxPoint.Z * tileSufle.x) * -0.5f,
            ((maxPoint.Y + minPoint.Y) * tileFactor.y + maxPoint.Z * tileSufle.y) * -0.5f);
    }

    /// <summary>
    /// Width-bound fields fit their width, widened by three tiles, into the screen width less a
    /// strip of 0.4 times the height. Otherwise the size grows with the row span. Example at
    /// 1600x900: fieldFactor = 0.775; spans 30x14 give ratio 28/14*(0.45/0.31) ≈ 2.90 &gt; 1.38, so
    /// sizeField = 0.45*33*0.5/0.775 ≈ 9.58 and the size is 9.58*900/1600 ≈ 5.39, whatever the
    /// current size.
    /// </summary>
    float GetOrthographicSize()
    {
        float orthSize = viewCamera.orthographicSize;
        float fieldFactor = (Screen.width - Screen.height * 2f / 5f) / Screen.width;
        float ratioFieldFuzzy = (float)(maxPoint.X - minPoint.X - 2) / (maxPoint.Y - minPoint.Y) * (tileFactor.x / tileFactor.y);
        float ratioScreen = Screen.width * fieldFactor / Screen.height;
        // A zero row span takes the width branch, since the ratio would divide by zero.
        if (maxPoint.Y - minPoint.Y == 0 || ratioFieldFuzzy > ratioScreen)
        {
            float cameraRatio = Screen.width / (Screen.height / viewCamera.orthographicSize);
            float sizeField = tileFactor.x * (maxPoint.X - minPoint.X + 3) * 0.5f / fieldFactor;
            orthSize = viewCamera.orthographicSize / (cameraRatio / sizeField);
        }
        else
        {
            // For a row span of 8 this gives (2 + 1.75)*0.7 = 2.625, which the floor below raises
            // to 3.
            orthSize = ((maxPoint.Y - minPoint.Y) / 4 + 1.75f) * 0.7f;
        }

        return orthSize > MinOrthographicSize ? orthSize : MinOrthographicSize;
    }

    /// <summary>
    /// Under the default factors, tile (2, 3, 1) lands at (0.87, 0.97, -0.1005). The small x and y
    /// terms in z break depth ties between tiles on one layer.
    /// </summary>
    Vector3 CalculateTilePosition(Mahjong.Tile tile)
    {
        return new Vector3(tile.x * tileFactor.x + tile.z * tileSufle.x,
            tile.y * tileFactor.y + tile.z * tileSufle.y,
            tile.z * tileFactor.z - tile.x * 0.001f + tile.y * 0.0005f);
    }

    IEnumerator ShowTiles(bool backlight)
    {
        // Tile a starts a*timeTilesMove/count seconds late; the negative start time passed to
        // MoveShow is that delay.
        float waitSecond = timeTilesMove / collectionActive.Count;
        yield return null;
        for (int a = 0; a < collectionActive.Count; ++a)
        {
            collectionActive[a].IsActive = true;
            StartCoroutine(MoveShow(collectionActive[a], -waitSecond * a));
        }

        yield return new WaitForSeconds(timeTilesMove);
        SetBacklight(backlight);
        if (OnShowed != null) OnShowed();
    }

    IEnumerator HideTiles()
    {
        float waitSecond = timeTilesMove / collectionActive.Count;
        for (int a = 0; a < collectionActive.Count; ++a)
        {
            var item = collectionActive[a];
            StartCoroutine(MoveHide(item, -waitSecond * a, () =>
            {
                collectionUnactive.Add(item);
                item.IsActive = false;
            }));
        }
        // The list is cleared at once, and each tile returns to the pool only when its own hide
        // animation ends.
        collectionActive.Clear();
        yield return new WaitForSeconds(timeTilesMove);
        if (OnHidden != null) OnHidden();
    }

    IEnumerator ScrambleInternal(Dictionary<int, Mahjong.Tile> field, bool backlight)
    {
        // The step is taken from the count before surplus tiles are split off.
        float waitSecond = scrambleTime / collectionActive.Count;
        int removesCount = collectionActive.Count - field.Count;
        List<TileUnity> removes = null;
        if (removesCount > 0)
        {
            // Surplus objects come from the front of the list and are hidden into the pool; the
            // rest are rebound to the new tiles.
            removes = new List<TileUnity>(collectionActive.GetRange(0, removesCount));
            collectionActive.RemoveRange(0, removesCount);
        }
        int index = 0;
        foreach (var tile in field)
        {
            if (index < collectionActive.Count)
                StartCoroutine(MoveScramble(collectionActive[index++], tile.Value, -waitSecond * index));
        }

        if (removes != null)
        {
            for (int a = 0; a < removes.Count; ++a)
            {
                var item = removes[a];
                StartCoroutine(MoveHide(item, -waitSecond * a, () =>
                {
                    collectionUnactive.Add(item);
                    item.IsActive = false;
                }));
            }
        }
        // Covers the hide, the half pause and the show of the last tiles, whose delay of
        // scrambleTime comes before both the hide and the show.
        yield return new WaitForSeconds(timeTilesMove * 2f + scrambleTime * 2.5f);
        SetBacklight(backlight);
        if (OnScrambled != null) OnScrambled();
    }

    IEnumerator MoveShow(TileUnity uTile, float startTime)
    {
        Vector3 to = uTile.positionInField;
        Vector3 from = new Vector3(to.x, positionUp.localPosition.y, to.z);
        float counterTime = startTime;
        // Counts up from the negative start time, so the tile waits for its delay before moving.
        while (counterTime < 0f)
        {
            counterTime += Time.deltaTime;
            yield return null;
        }
        while (counterTime < timeTilesMove)
        {
            counterTime += Time.deltaTime;
            float delta = counterTime / timeTilesMove;
            // Cubic ease-in; Vector3.Lerp clamps t to 1, so overshooting time on the last frame
            // still lands exactly on the target.
            uTile.transform.localPosition = Vector3.Lerp(from, to, delta * delta * delta);
            yield return null;
        }
    }

    IEnumerator MoveHide(TileUnity uTile, float startTime, Action callback = null)
    {
        Vector3 to = uTile.positionInField;
        Vector3 down = new Vector3(to.x, positionDown.localPosition.y, to.z);
        float counterTime = startTime;
        while (counterTime < 0f)
        {
            counterTime += Time.deltaTime;
            yield return null;
        }
        while (counterTime < timeTilesMove)
        {
            counterTime += Time.deltaTime;
            float delta = counterTime / timeTilesMove;
            uTile.transform.localPosition = Vector3.Lerp(to, down, delta * delta * delta);
            yield return null;
        }
        // Runs only after the tile has reached positionDown's height.
        if (callback != null) callback();
    }

    IEnumerator MoveScramble(TileUnity uTile, Mahjong.Tile tile, float timeAdd)
    {
        yield return StartCoroutine(MoveHide(uTile, timeAdd));
        yield return new WaitForSeconds(scrambleTime * 0.5f);
        // Rebinding happens while the tile is out of view, between the hide and the show.
        SetTileUnity(uTile, tile);
        uTile.Backlight(false, maxPoint.Z);
        yield return StartCoroutine(MoveShow(uTile, timeAdd));
    }

    IEnumerator SetAlignmentPosition(bool smoothMoving)
    {
        // These locals shadow the fields of the same names and are copied into them only for a
        // smooth move.
        var fieldPosition = GetCanterPointTimes();
        var fieldCameraSize = GetOrthographicSize();

        int id = ++idCoroutineAligment;
        // Waits out a running SmoothFieldAlign unless a newer run or Stop takes the token first.
        while (busy && id == idCoroutineAligment)
        {
            yield return null;
        }
        if (id != idCoroutineAligment)
        {
            yield break;
        }
        if (fieldCameraSize != viewCamera.orthographicSize || fieldPosition != tilesParent.localPosition)
        {
            if (smoothMoving)
            {
                this.fieldPosition = fieldPosition;
                this.fieldCameraSize = fieldCameraSize;
                yield return StartCoroutine(SmoothFieldAlign());
            }
            // The final snap covers the last frame of the smooth move, which stops just short of
            // delta 1, and is skipped if a newer run has taken over.
            if(id == idCoroutineAligment)
            {
                tilesParent.localPosition = fieldPosition;
                viewCamera.orthographicSize = fieldCameraSize;
            }
        }
    }

    void SetTileUnity(TileUnity tileUnity, Mahjong.Tile tile)
    {
        tileUnity.SetTile(tile);
        tileUnity.positionInField = CalculateTilePosition(tile);
    }

    /// <summary>
    /// Needs fieldPosition and fieldCameraSize set first, as SetAlignmentPosition does.
    /// </summary>
    IEnumerator SmoothFieldAlign()
    {
        busy = true;
        // Position
        Vector3 fromPosition = tilesParent.localPosition;
        float cameraSizeFrom = viewCamera.orthographicSize;

        //SIN Style
        float counterTime = 0f;
        while ((counterTime += Time.deltaTime) < timeFieldMove)
        {
            // Sine ease-in-out: delta is 0 at the start, 0.5 halfway and 1 at timeFieldMove.
            float delta = (Mathf.Sin(Mathf.PI * (counterTime / timeFieldMove - 0.5f)) + 1f) / 2;
            tilesParent.localPosition = Vector3.Lerp(fromPosition, fieldPosition, delta);
            viewCamera.orthographicSize = cameraSizeFrom + (fieldCameraSize - cameraSizeFrom) * delta;
            yield return null;
        }
        busy = false;
    }

    void HandleTileClick(Mahjong.Tile sender)
    {
        if (OnClick != null)
        {
            OnClick(sender);
        }
    }

    TileUnity FindTileInCollection(Mahjong.Tile tile)
    {
        foreach (var item in collectionActive)
        {
            if (item.Tile.Equals(tile))
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Index of the first active object whose tile equals the given one, or -1; TileDisable(Tile)
    /// returns null on -1.
    /// </summary>
    int GetTileIndex(Mahjong.Tile tile)
    {
        for (int a = 0; a < collectionActive.Count; ++a)
        {
            if (collectionActive[a].Tile.Equals(tile))
            {
                return a;
            }
        }
        return -1;
    }
}
