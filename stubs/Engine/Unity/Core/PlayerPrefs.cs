// Stand-in for UnityEngine.PlayerPrefs: typed key/value pairs kept in <DataDir>/playerprefs.json (System.Text.Json),
// written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static string FilePath { get { return Path.Combine(EnginePlayer.DataDir, "playerprefs.json"); } }

		static Store LoadedStore { get { if (store == null) Load(); return store; } }

		internal static void Load()
		{
			store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
		}

		static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(LoadedStore)); }

		static void Set<T>(Dictionary<string, T> into, string key, T value)
		{
			DeleteOnly(key);
			into[key] = value;
			Save();
		}
		static T Get<T>(Dictionary<string, T> from, string key, T fallback)
		{
			T value;
			return from.TryGetValue(key, out value) ? value : fallback;
		}
		static void DeleteOnly(string key)
		{
			LoadedStore.ints.Remove(key);
			LoadedStore.floats.Remove(key);
			LoadedStore.strings.Remove(key);
		}

		public static void SetInt(string key, int value) { Set(LoadedStore.ints, key, value); }
		public static void SetFloat(string key, float value) { Set(LoadedStore.floats, key, value); }
		public static void SetString(string key, string value) { Set(LoadedStore.strings, key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(LoadedStore.ints, key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(LoadedStore.floats, key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(LoadedStore.strings, key, defaultValue); }
		public static bool HasKey(string key) { return LoadedStore.ints.ContainsKey(key) || LoadedStore.floats.ContainsKey(key) || LoadedStore.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { DeleteOnly(key); Save(); }
		public static void DeleteAll() { store = new Store(); Save(); }
	}
}
