// Stand-in for UnityEngine's audio (AudioClip, AudioSource, AudioListener): no sound; a source keeps its clip and
// settings, Play marks it playing and it stops by itself once the clip's length has passed.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		float startedAt = -1f;
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;

		public void Play() { startedAt = Time.time; }
		public void Stop() { startedAt = -1f; }

		public float time { get { return startedAt < 0 ? 0f : Time.time - startedAt; } }

		public bool isPlaying
		{
			get
			{
				if (startedAt < 0) return false;
				if (clip != null && (loop || time < clip.length)) return true;
				startedAt = -1f;
				return false;
			}
		}
	}
}
