// Stand-in for spine-unity's SkeletonDataAsset. Resources.Load names the asset after its path P; the
// skeleton data is read lazily from the text asset at the same path (src/Resources/P.json):
// {"animations": {"attack": {"duration": 1.2, "events": [{"name": "hit", "time": 0.5, "string": "", "int": 0}]}},
//  "skins": ["default", "red"]}. Both keys are optional; without the file any animation lasts 1 s.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : UnityEngine.Object
	{
		SkeletonData data;

		internal SkeletonData GetSkeletonData()
		{
			if (data != null) return data;
			data = new SkeletonData();
			TextAsset json = string.IsNullOrEmpty(name) ? null : Resources.Load<TextAsset>(name);
			if (json == null) return data;
			using (JsonDocument doc = JsonDocument.Parse(json.text)) {
				JsonElement root = doc.RootElement, value;
				if (root.TryGetProperty("animations", out value)) {
					data.animations = new Dictionary<string, Animation>();
					foreach (JsonProperty p in value.EnumerateObject())
						data.animations[p.Name] = ReadAnimation(p.Name, p.Value);
				}
				if (root.TryGetProperty("skins", out value)) {
					data.skins = new List<string>();
					foreach (JsonElement skin in value.EnumerateArray()) data.skins.Add(skin.GetString());
				}
			}
			return data;
		}

		static Animation ReadAnimation(string name, JsonElement json)
		{
			JsonElement value;
			Animation animation = new Animation { name = name, duration = json.TryGetProperty("duration", out value) ? value.GetSingle() : 1f };
			if (!json.TryGetProperty("events", out value)) return animation;
			foreach (JsonElement e in value.EnumerateArray()) {
				JsonElement v;
				animation.events.Add(new Event {
					Data = new EventData { Name = e.GetProperty("name").GetString() },
					time = e.TryGetProperty("time", out v) ? v.GetSingle() : 0f,
					String = e.TryGetProperty("string", out v) ? v.GetString() : null,
					Int = e.TryGetProperty("int", out v) ? v.GetInt32() : 0,
				});
			}
			animation.events.Sort((x, y) => x.time.CompareTo(y.time));
			return animation;
		}
	}
}
