// Stand-in for spine-csharp's SkeletonData, Animation, Event, EventData and Skeleton: only what
// src reads (animation names and durations, keyed events with their payloads, skins by name).
using System;
using System.Collections.Generic;

namespace Spine
{
	public class SkeletonData
	{
		// null: no data file, so any animation name is accepted and lasts 1 s
		internal Dictionary<string, Animation> animations;
		// null: any skin name is accepted
		internal List<string> skins;

		public Animation FindAnimation(string animationName)
		{
			if (animations == null) return new Animation { name = animationName, duration = 1f };
			Animation animation;
			animations.TryGetValue(animationName, out animation);
			return animation;
		}
	}

	public class Animation
	{
		public string name;
		internal float duration;
		internal List<Event> events = new List<Event>();
	}

	public class EventData
	{
		public string Name { get; internal set; }
	}

	public class Event
	{
		public EventData Data { get; internal set; }
		public int Int { get; internal set; }
		public string String { get; internal set; }
		internal float time;

		public override string ToString()
		{
			return Data.Name;
		}
	}

	public class Skeleton
	{
		readonly SkeletonData data;

		internal Skeleton(SkeletonData data)
		{
			this.data = data;
		}

		public void SetSkin(string skinName)
		{
			if (data.skins != null && !data.skins.Contains(skinName)) throw new ArgumentException("Skin not found: " + skinName);
		}
	}
}
