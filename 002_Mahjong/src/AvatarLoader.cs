/*
 * Queues avatar download requests in a static queue, and any active instance drains it. Each
 * instance's Update starts at most one download per frame. Requests wait until an instance exists
 * in the scene.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Загрузчик аватарок
public class AvatarLoader : MonoBehaviour  {
	struct LoadItem {
		public string hash;
		public string url;
		public Action<Texture2D> callback;
	}
	
	static Queue<LoadItem> queueLoader = new Queue<LoadItem>();

	public static void GetAvatar(string avatarURL, Action<Texture2D> callback) {
		queueLoader.Enqueue(new LoadItem(){hash = string.Empty, url = avatarURL, callback = callback});
	}
	
	public static Sprite CreateSprite(Texture2D texture) {
		return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	void Update () {
		if (queueLoader.Count > 0) {
			// Dequeuing before starting the coroutine gives each request to exactly one loader.
			StartCoroutine(LoadAvatar(queueLoader.Dequeue()));
		}
	}
	
	IEnumerator LoadAvatar(LoadItem loadItem) {
		WWW www = new WWW(loadItem.url);
		yield return www;
		
		// The texture reaches the callback only when the request has no error. Failures are
		// dropped without notice, and the request is disposed either way.
		if (loadItem.callback != null && string.IsNullOrEmpty(www.error)) 
			loadItem.callback(www.texture);
		www.Dispose();

	}
}
