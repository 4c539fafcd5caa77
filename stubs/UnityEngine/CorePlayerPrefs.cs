// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): a plain text file, one key=value line
// each ('\', '=' in keys, new lines escaped), written on every change. Its path is the environment
// variable UNITY_PLAYERPREFS, else PlayerPrefs.txt in the working folder; EngineHost.UsePlayerPrefs
// switches to another file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Keeps every key as a string in one dictionary, read from the file on first use and rewritten
	/// after every set or delete, whereas Unity writes to disk only on Save or quit.
	/// </summary>
	public static class PlayerPrefs
	{
		const string DeviceKey = "UnitySystemInfo.deviceUniqueIdentifier";
		static string path;
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null) Use(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") is string p && p.Length > 0 ? p : "PlayerPrefs.txt");
				return values;
			}
		}

		internal static void Use(string file)
		{
			path = file;
			values = new Dictionary<string, string>();
			if (!File.Exists(path)) return;
			foreach (var line in File.ReadAllLines(path))
			{
				int i = 0;
				string key = Unescape(line, ref i, true);
				if (i >= line.Length) continue;
				i++;
				values[key] = Unescape(line, ref i, false);
			}
		}

		static string Escape(string s, bool key)
		{
			var sb = new StringBuilder();
			foreach (char ch in s)
				switch (ch)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '=' when key: sb.Append("\\="); break;
					default: sb.Append(ch); break;
				}
			return sb.ToString();
		}

		static string Unescape(string s, ref int i, bool key)
		{
			var sb = new StringBuilder();
			for (; i < s.Length; i++)
			{
				char ch = s[i];
				if (key && ch == '=') break;
				if (ch == '\\' && i + 1 < s.Length)
				{
					ch = s[++i];
					sb.Append(ch == 'n' ? '\n' : ch == 'r' ? '\r' : ch);
				}
				else sb.Append(ch);
			}
			return sb.ToString();
		}

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var pair in Values)
				sb.Append(Escape(pair.Key, true)).Append('=').Append(Escape(pair.Value, false)).Append('\n');
			File.WriteAllText(path, sb.ToString());
		}

		static void Set(string key, string value) { Values[key] = value; Save(); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

		/// <summary>Clears every key but the device's identifier (that is not a preference).</summary>
		public static void DeleteAll()
		{
			Values.TryGetValue(DeviceKey, out var device);
			Values.Clear();
			if (device != null) Values[DeviceKey] = device;
			Save();
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			// Values are untyped strings, so a key set with SetString("k", "5") reads back 5 here,
			// while Unity returns the default for a key stored as another type.
			return Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			return Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
		}
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

		internal static string DeviceId()
		{
			if (!Values.TryGetValue(DeviceKey, out var id))
				Set(DeviceKey, id = Guid.NewGuid().ToString("N"));
			return id;
		}
	}
}
