// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): assets read from the folder
// Resources/ beside the running assembly: <path>.txt is a TextAsset, <path>.png a blank Texture2D
// of the picture's size (or a Sprite over it); no file gives null. The host may put an object at
// a path (EngineHost.SetResource), as the engine's asset database would hold a prefab; that object
// stays outside every scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] data) { bytes = data; }

		public byte[] bytes { get; }
		public string text
		{
			get
			{
				var b = bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> hostAssets = new Dictionary<string, Object>();

		internal static void SetHostAsset(string path, Object asset)
		{
			var go = asset as GameObject ?? (asset as Component)?.gameObject;
			if (go != null)
			{
				go = go.transform.root.gameObject;
				go.asset = true;
				Core.objects.Remove(go);
				foreach (var g in Core.Tree(go)) Core.objects.Remove(g);
				Core.RefreshTree(go);
			}
			hostAssets[path] = asset;
		}

		internal static void ClearHostAssets() { hostAssets.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (hostAssets.TryGetValue(path, out var asset))
			{
				if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
				var go = asset as GameObject ?? (asset as Component)?.gameObject;
				if (go == null) return null;
				if (systemTypeInstance == typeof(GameObject)) return go;
				return go.GetComponent(systemTypeInstance);
			}
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string name = Path.GetFileName(path);
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".txt"))
				return new TextAsset(File.ReadAllBytes(file + ".txt")) { name = name };
			if (File.Exists(file + ".png"))
			{
				var texture = new Texture2D(1, 1) { name = name };
				texture.LoadImage(File.ReadAllBytes(file + ".png"));
				if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D))) return texture;
				if (systemTypeInstance == typeof(Sprite))
				{
					var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					sprite.name = name;
					return sprite;
				}
			}
			return null;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest { asset = Load(path, typeof(T)), isDone = true, progress = 1f };
		}
	}
}
