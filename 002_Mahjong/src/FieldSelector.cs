/*
 * Shows highlight sprites and particle bursts that mark tiles for a click, a hint or an undo. Both
 * kinds are pooled: a sprite is free while its renderer is disabled and a particle system while it
 * is stopped. Element 0 of each list is cloned when nothing is free. spritesClick and spritesHint
 * record the pool sprites used by the current click and hint highlights, so each group can be
 * hidden at once; an undo highlight is left to its fading coroutine. Start must run before any
 * other call here, because it creates both tracking lists and gives the pooled sprites the
 * "selection" sprite.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FieldSelector : MonoBehaviour
    {
    public List<SpriteRenderer> sprites;
    public List<ParticleSystem> particle;
    List<SpriteRenderer> spritesHint;
    List<SpriteRenderer> spritesClick;

    public Color click = Color.blue;
    public Color undo = Color.red;
    public Color hint = Color.green;
    public bool useParticleSystem = true;
    float timeoutHiding = 1f;


    /// <summary>
    /// The tracking lists keep their entries, which now point at hidden sprites until the next
    /// HideSelect clears them.
    /// </summary>
    public void Reset()
        {
        // Ends the undo fades, so a freed sprite taken again is not recoloured or hidden by them.
        StopAllCoroutines();
        for (int i = 0; i < sprites.Count; i++)
            {
            sprites[i].GetComponent<Renderer>().enabled = false;
            }
        }
    public void Clear()
        {
        // sprites[0] is kept as the clone prototype; every clone is destroyed, so no highlight may
        // still hold one.
        Reset();
        spritesClick.Clear();
        spritesHint.Clear();
        SpriteRenderer prototype = sprites[0];
        for (int i = 1; i < sprites.Count; i++)
            {
            DestroyObject(sprites[i].gameObject);
            }
        sprites.Clear();
        sprites.Add(prototype);
        }
    /// <summary>
    /// Removes both the click and the hint highlights.
    /// </summary>
    public void Play()
        {
        HideSelect(spritesClick);
        HideSelect(spritesHint);
        }
    public void Click()
        {
        if (spritesClick.Count > 0)
            {
            HideSelect(spritesClick);
            }
        }
    /// <summary>
    /// The previous click highlight is hidden first, so at most one click sprite is shown.
    /// </summary>
    public void Click(TileUnity tile)
        {
        if (spritesClick.Count > 0)
            {
            HideSelect(spritesClick);
            }
        SpriteRenderer selectSprite = GetSprite();
        spritesClick.Add(selectSprite);
        ShowSelect(selectSprite, tile);
        selectSprite.color = click;
        }
    /// <summary>
    /// The undo highlight joins neither list; Hiding fades it over timeoutHiding and then frees it.
    /// </summary>
    public void Undo(TileUnity tile)
        {
        HideSelect(spritesHint);
        HideSelect(spritesClick);

        SpriteRenderer selectSprite = GetSprite();
        ShowSelect(selectSprite, tile);
        selectSprite.color = undo;

        StartCoroutine(Hiding(timeoutHiding, selectSprite, selectSprite.color));
        }
    public void Hint(TileUnity tile)
        {
        // The hint is cleared only once it holds two sprites, so hints come in pairs: the counts
        // go 0, 1, 2, and the third call hides both and starts again at 1.
        if (spritesHint.Count > 1)
            {
            HideSelect(spritesHint);
            }

        SpriteRenderer selectSprite = GetSprite();
        ShowSelect(selectSprite, tile);
        selectSprite.color = hint;
        spritesHint.Add(selectSprite);
        }
    void Start()
        {
        // Prototype sprite.
        if (sprites == null || sprites.Count < 1)
            {
            throw new Exception("Error initialization: No prototype sprite selection");
            }

        // Select default atlas.
        if (!TileCollectionManager.IsInit)
            {
            TileCollectionManager.Load();
            }

        // Set all sprites.
        Sprite sprite = TileCollectionManager.Instance.Get()["selection"];
        // Disabling every renderer marks the whole pool as free.
        for (int i = 0; i < sprites.Count; i++)
            {
            sprites[i].sprite = sprite;
            sprites[i].GetComponent<Renderer>().enabled = false;
            }
        spritesHint = new List<SpriteRenderer>();
        spritesClick = new List<SpriteRenderer>();
        }
    void ShowSelect(SpriteRenderer sprite, TileUnity tile)
        {
        var posintion = tile.Node.position;
        // The highlight sits 0.1 lower in world z than the tile.
        posintion.z -= 0.1f;

        sprite.transform.position = posintion;
        sprite.GetComponent<Renderer>().enabled = true;
        if (useParticleSystem)
            {
            ParticleSystem partS = GetParticleSystem();
            partS.transform.position = posintion;
            partS.Play();
            }
        }
    void HideSelect(List<SpriteRenderer> spriteList)
        {
        for (int i = 0; i < spriteList.Count; i++)
            {
            spriteList[i].GetComponent<Renderer>().enabled = false;
            }
        // The sprites stay in the pool; with their renderers disabled they count as free.
        spriteList.Clear();
        }
    /// <summary>
    /// Returns the first stopped system, or a clone of particle[0] under the same parent that is
    /// added to the pool.
    /// </summary>
    ParticleSystem GetParticleSystem()
        {
        for (int i = 0; i < particle.Count; i++)
            {
            if (particle[i].isStopped)
                {
                return particle[i];
                }
            }
        ParticleSystem partS = Instantiate(particle[0]);
        partS.transform.parent = particle[0].transform.parent;
        particle.Add(partS);
        return partS;
        }
    /// <summary>
    /// A sprite only counts as taken once ShowSelect enables its renderer, so each caller shows it
    /// before asking for another. A clone keeps the prototype's name and parent.
    /// </summary>
    SpriteRenderer GetSprite()
        {
        for (int i = 0; i < sprites.Count; i++)
            {
            if (!sprites[i].GetComponent<Renderer>().enabled)
                {
                return sprites[i];
                }
            }
        SpriteRenderer selectSprite = Instantiate(sprites[0]);
        selectSprite.transform.parent = sprites[0].transform.parent;
        selectSprite.name = sprites[0].name;
        sprites.Add(selectSprite);
        return selectSprite;
        }
    IEnumerator Hiding(float timeout, SpriteRenderer selectSprite, Color color)
        {
        // Alpha falls from 1 by deltaTime/timeout per frame, keeping the undo colour's RGB; once
        // it would reach 0, the renderer is disabled instead.
        for (float delta = 1; (delta -= Time.deltaTime / timeout) > 0;)
            {
            color.a = delta;
            selectSprite.color = color;

            yield return null;
            }
        selectSprite.GetComponent<Renderer>().enabled = false;
        }
    }
