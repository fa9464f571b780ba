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
		static string File_ { get { return Path.Combine(EnginePlayer.DataDir, "playerprefs.json"); } }

		static Store S { get { if (store == null) Load(); return store; } }

		internal static void Load()
		{
			store = File.Exists(File_) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(File_)) : new Store();
		}

		static void Save() { File.WriteAllText(File_, JsonSerializer.Serialize(S)); }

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
			S.ints.Remove(key);
			S.floats.Remove(key);
			S.strings.Remove(key);
		}

		public static void SetInt(string key, int value) { Set(S.ints, key, value); }
		public static void SetFloat(string key, float value) { Set(S.floats, key, value); }
		public static void SetString(string key, string value) { Set(S.strings, key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(S.ints, key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(S.floats, key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(S.strings, key, defaultValue); }
		public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { DeleteOnly(key); Save(); }
		public static void DeleteAll() { store = new Store(); Save(); }
	}
}
