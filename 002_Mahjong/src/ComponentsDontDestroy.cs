/*
 * Holds GameObjects under one lazily created holder object, indexed by string key, and marks that
 * holder to survive scene loads in Start. The Instance getter creates the holder and calls Init
 * before any dictionary use. Add reparents the object under the holder and throws on a duplicate
 * key. Get and Remove throw on an unknown key, and Remove detaches the object to the scene root.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComponentsDontDestroy : MonoBehaviour
{
	static ComponentsDontDestroy instance;

	Dictionary<string, GameObject> dictionary;

	public static ComponentsDontDestroy Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("ComponentsDontDestroy").AddComponent<ComponentsDontDestroy>();
				instance.Init();
			}
			return instance;
		}
	}

	public static void Add(string key, MonoBehaviour obj)
	{
		Instance.dictionary.Add(key, obj.gameObject);
		obj.transform.SetParent(instance.transform);
	}

	public static bool ContainsKey (string key)
	{
		return Instance.dictionary.ContainsKey(key);
	}

	public static GameObject Get(string key)
	{
		return Instance.dictionary[key];
	}

	public static GameObject Remove(string key)
	{
		var result = Instance.dictionary[key];
		instance.dictionary.Remove(key);
		result.transform.SetParent(null);
		return result;
	}

	void Init()
	{
		dictionary = new Dictionary<string, GameObject>();
	}

	void Start()
	{
		DontDestroyOnLoad(this);
	}
}
