// Stand-in for Stan's Assets common code (SA.Common.Pattern.Singleton, SA.Common.Models.Result/Error), plus the
// stand-in's own helpers: one keeps the plug-ins' service data (scores, saved games, iCloud keys) in JSON files
// in the data folder; one reads the stores' product catalogue (set up in the stores' consoles with the game's
// products and prices) from the game's EAShops table.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null) s_instance = FindObjectOfType<T>();
				if (s_instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<T>();
				}
				return s_instance;
			}
		}
	}
}

namespace SA.Common.Models
{
	public class Error
	{
		public int Code { get; set; }
		public string Description { get; set; }
	}

	public class Result
	{
		public Error Error { get; protected set; }
		public bool IsSucceeded { get { return Error == null; } }
	}
}

namespace SA.Common
{
	static class DataFile
	{
		static string PathOf(string name) { return Path.Combine(EnginePlayer.DataDir, name); }

		public static Dictionary<string, object> Load(string name)
		{
			string path = PathOf(name);
			Dictionary<string, object> d = File.Exists(path) ? MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
			return d ?? new Dictionary<string, object>();
		}

		public static Dictionary<string, object> Section(Dictionary<string, object> d, string key)
		{
			object v;
			Dictionary<string, object> s = d.TryGetValue(key, out v) ? v as Dictionary<string, object> : null;
			if (s == null) d[key] = s = new Dictionary<string, object>();
			return s;
		}

		public static void Save(string name, Dictionary<string, object> d) { File.WriteAllText(PathOf(name), MiniJSON.Json.Serialize(d)); }
	}

	static class StoreCatalog
	{
		// Product id (from the column idColumn) -> price in US dollars (Price_usd), for the rows that have an id.
		public static Dictionary<string, float> Prices(string idColumn)
		{
			Dictionary<string, float> prices = new Dictionary<string, float>();
			string[] rows = Resources.Load<TextAsset>("EAShops").text.Replace("\r", "").Split('\n');
			List<string> head = new List<string>(rows[0].Split('\t'));
			int id = head.IndexOf(idColumn), price = head.IndexOf("Price_usd");
			for (int i = 1; i < rows.Length; i++)
			{
				string[] cells = rows[i].Split('\t');
				if (cells.Length > price && cells[id].Length > 0) prices[cells[id]] = float.Parse(cells[price], CultureInfo.InvariantCulture);
			}
			return prices;
		}
	}
}
