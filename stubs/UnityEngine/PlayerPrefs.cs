// Unity engine stand-in written for this project: PlayerPrefs kept in the file PlayerPrefs.json
// under Application.persistentDataPath, written on every change so saved values outlive the
// process.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
		}

		static Store store;
		static string loaded_from;

		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store prefs
		{
			get
			{
				if (store == null || loaded_from != file)
				{
					loaded_from = file;
					store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
				}
				return store;
			}
		}

		public static void Save()
		{
			var s = prefs;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(s));
		}

		static void remove(string key)
		{
			prefs.strings.Remove(key);
			prefs.ints.Remove(key);
			prefs.floats.Remove(key);
		}

		/// <summary>
		/// Every setter writes the whole store to the file at once, while Unity keeps changes in
		/// memory until Save is called or the application quits.
		/// </summary>
		public static void SetString(string key, string value) { remove(key); prefs.strings[key] = value; Save(); }
		public static void SetInt(string key, int value) { remove(key); prefs.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { remove(key); prefs.floats[key] = value; Save(); }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return prefs.strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return prefs.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) { float v; return prefs.floats.TryGetValue(key, out v) ? v : defaultValue; }

		public static bool HasKey(string key) { return prefs.strings.ContainsKey(key) || prefs.ints.ContainsKey(key) || prefs.floats.ContainsKey(key); }
	}
}
