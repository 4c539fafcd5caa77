/*
 * Returns a Sprite from its array by position or by sprite name. The name lookup builds a
 * name-to-sprite dictionary on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SpriteCollection : MonoBehaviour
    {
    public Sprite[] collection;
    Dictionary<string, Sprite> dictionary;

    public Sprite this[string spriteName]
        {
        get
            {
            // The dictionary is built once, so changes to the array after the first name lookup
            // are not seen by it.
            if (dictionary == null)
                {
                CreateDictionary();
                }
            if (!dictionary.ContainsKey(spriteName))
                {
                // An unknown name throws rather than returning null.
                throw new Exception("Sprite '" + spriteName + "' not found in collection.");
                }
            return dictionary[spriteName];
            }
        }
    public Sprite this[int index]
        {
        get
            {
            return collection[index];
            }
        }
    public int Count
        {
        get
            {
            return collection.Length;
            }
        }
    void CreateDictionary()
        {
        dictionary = new Dictionary<string, Sprite>(collection.Length);
        foreach (var sprite in collection)
            {
            // Dictionary.Add throws on a duplicate key, so sprite names must be unique.
            dictionary.Add(sprite.name, sprite);
            }
        }
    void Start()
        {

        }
    }
