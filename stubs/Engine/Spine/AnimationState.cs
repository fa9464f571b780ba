// Stand-in for spine-csharp 3.1-3.4's AnimationState, TrackEntry and AnimationStateData: tracks of
// entries advanced by Update (each at its own timeScale), raising Event (keyed events passed),
// Complete (each loop end) and End (entry replaced or cleared, and a one-shot entry that reached its end).
using System;
using System.Collections.Generic;

namespace Spine
{
	public class AnimationStateData
	{
		public SkeletonData skeletonData;
		public SkeletonData SkeletonData { get { return skeletonData; } }

		internal AnimationStateData(SkeletonData skeletonData)
		{
			this.skeletonData = skeletonData;
		}
	}

	public class TrackEntry
	{
		public Animation animation;
		public float time, endTime, mix = 1f, timeScale = 1f;
		public bool loop;
		internal TrackEntry next;
		internal float delay;
		internal bool completed;
	}

	public class AnimationState
	{
		public delegate void EndDelegate(AnimationState state, int trackIndex);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Spine.Event e);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event EndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationStateData Data { get; private set; }
		public float TimeScale { get; set; } = 1f;

		internal AnimationState(AnimationStateData data)
		{
			Data = data;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) {
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			entry.delay = delay <= 0 ? delay + last.endTime : delay;
			last.next = entry;
			return entry;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
		}

		internal void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry entry = tracks[i];
				if (entry == null) continue;
				float from = entry.time, d = entry.endTime;
				entry.time += delta * entry.timeScale;
				FireEvents(i, entry, from, entry.time);
				if (GetCurrent(i) != entry) continue;
				int loops = d > 0 ? (int)(entry.time / d) : 1;
				if (entry.loop ? d > 0 && (int)(from / d) < loops : !entry.completed && entry.time >= d) {
					entry.completed = true;
					if (Complete != null) Complete(this, i, loops);
					if (GetCurrent(i) != entry) continue;
				}
				if (entry.next != null) {
					if (entry.time >= entry.next.delay) SetCurrent(i, entry.next);
				} else if (!entry.loop && entry.time >= d) {
					ClearTrack(i);
				}
			}
		}

		TrackEntry NewEntry(string animationName, bool loop)
		{
			Animation animation = Data.skeletonData.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName);
			return new TrackEntry { animation = animation, loop = loop, endTime = animation.duration };
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			TrackEntry current = tracks[trackIndex];
			tracks[trackIndex] = entry;
			if (current != null && End != null) End(this, trackIndex);
		}

		void ClearTrack(int trackIndex)
		{
			if (tracks[trackIndex] == null) return;
			tracks[trackIndex] = null;
			if (End != null) End(this, trackIndex);
		}

		void FireEvents(int trackIndex, TrackEntry entry, float from, float to)
		{
			float d = entry.endTime;
			if (!entry.loop) {
				foreach (Spine.Event e in entry.animation.events) {
					if (e.time >= from && (e.time < to || to >= d) && Event != null) Event(this, trackIndex, e);
					if (GetCurrent(trackIndex) != entry) return;
				}
				return;
			}
			if (d <= 0) return;
			for (float start = (float)Math.Floor(from / d) * d; start < to; start += d) {
				foreach (Spine.Event e in entry.animation.events) {
					float t = start + e.time;
					if (t >= from && t < to && Event != null) Event(this, trackIndex, e);
					if (GetCurrent(trackIndex) != entry) return;
				}
			}
		}
	}
}
