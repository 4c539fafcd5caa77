/*
 * Keeps one static manager that loads tile sprite collections from Resources when asked for. Load,
 * LoadAsync or the first read of Instance creates it from the "Prefabs/TilesCollections" prefab.
 * Awake makes it the instance and marks it DontDestroyOnLoad. Get(int) maps indices 0 to 9 to the
 * named collections and any other index to the default one. Each collection prefab is instantiated
 * once, parented under the manager and cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TileCollectionManager : MonoBehaviour
    {
    /// <summary>
    /// Instance.
    /// </summary>
    static TileCollectionManager instance;
    /// <summary>
    /// Default collection or in different version.
    /// </summary>
    SpriteCollection collectionDefault;

    SpriteCollection[] collections;
    static string nameDefaultCollection = "DefaultCollection";
    static string[] nameCollections = {
        "0_EastCollection",
        "1_WaterCollection",
        "2_AztecsCollection",
        "3_IndiansCollection",
        "4_CareerCollection",
        "5_DesertCollection",
        "6_VolcanoCollection",
        "7_Middle-AgesCollection",
        "8_SwampCollection",
        "9_IngCollection"
        };
    void Awake()
        {
        instance = this;

        // Every slot stays null until Get loads it.
        collections = new SpriteCollection[nameCollections.Length];

        // DontDestroyOnLoad.
        DontDestroyOnLoad(this);
        }
    public static bool IsInit
        {
        get
            {
            return instance != null;
            }
        }
    public static TileCollectionManager Instance
        {
        get
            {
            if (instance == null)
                {
                Load();
                }
            return instance;
            }
        }
    public SpriteCollection Get()
        {
        // Uses the index stored in Mahjong.Settings.View.TilesCollection.
        return Get(Mahjong.Settings.View.TilesCollection);
        }

    /// <summary>
    /// Get SpriteCollection from index.
    /// </summary>
    /// <param name="i">Index.</param>
    /// <returns>SpriteCollection.</returns>
    public SpriteCollection Get(int i)
        {
        // Example: -1 or 10 both return the default collection, loaded on first use.
        if (i < 0 || i >= collections.Length)
            {
            if (collectionDefault == null)
                {
                collectionDefault = Load(nameDefaultCollection);
                }
            return collectionDefault;
            }

        if (collections[i] == null)
            {
            collections[i] = Load(nameCollections[i]);
            }

        return collections[i];
        }
    public static IEnumerator LoadAsync()
        {
        // Does nothing if an instance already exists.
        if (instance == null)
            {
            // Load prefab.
            ResourceRequest request = Resources.LoadAsync<TileCollectionManager>("Prefabs/TilesCollections");
            yield return request;
            TileCollectionManager manager = Instantiate(request.asset as TileCollectionManager);
            manager.name = "TilesCollections";
            instance = manager;
            }
        }
    public static void Load()
        {
        if (instance == null)
            {
            // Load prefab.
            TileCollectionManager asset = Resources.Load<TileCollectionManager>("Prefabs/TilesCollections");
            TileCollectionManager manager = Instantiate(asset);
            manager.name = "TilesCollections";
            instance = manager;
            }
        }
    SpriteCollection Load(string nameColleciton)
        {
        // The prefab is read from "Prefabs/" plus the name, and each load logs that name.
        SpriteCollection asset = Resources.Load<SpriteCollection>("Prefabs/" + nameColleciton);
        Debug.Log(nameColleciton);
        SpriteCollection collection = Instantiate(asset);
        collection.name = nameColleciton;

        // This object in TileCollectionManager.
        collection.transform.SetParent(instance.transform);
        return collection;
        }
    }
