/*
 * Draws queued full-screen colour fades through a GameObject that is created on demand and
 * destroys itself when done. Static Fade calls add entries to a queue. On each OnGUI call the
 * object either advances the current entry (its timer and delay only on the once-a-frame repaint
 * event), drawing a 1x1 texture in that entry's colour over the whole screen, or takes the next
 * entry and recolours the texture. Once nothing is left it destroys itself, and the next Fade
 * call creates a fresh instance.
 */
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic;

public class CameraFade : MonoBehaviour
{
	public enum FadeType {
		In=0,
		Out=1
	}

	private static CameraFade m_instance;
			
	/// <summary>
	/// Creates the host object on first use or after it was destroyed, and creates the shared
	/// texture and style background once.
	/// </summary>
	private static CameraFade instance
	{	
		get {					
			if (!m_instance) {
				m_instance = new GameObject("CameraFade").AddComponent<CameraFade>();
			}
			if (!fadeOutTexture) {
				fadeOutTexture = new Texture2D(1, 1);
				backgroundStyle.normal.background = fadeOutTexture;
			}
			return m_instance;
		}
	}

	private static Texture2D	fadeOutTexture;

	public  Queue				currentQueue;
	public Queue<Queue>			m_queue			= new Queue<Queue>();
	private Rect				m_rect 			= new Rect(0, 0,Screen.width,Screen.height);

	private static GUIStyle backgroundStyle	= new GUIStyle();			// Style for background texture
	
	public static void Fade(FadeType fadeType, Color color, float duration, float delay, System.Action callback, bool force = false) {
		var inst = instance;

		// force drops only the pending entries; a fade that is already running plays on to its
		// callback.
		if (force) {
			inst.m_queue.Clear();
		}

		var que = new Queue(fadeType, color, duration, delay, callback, force);
		inst.m_queue.Enqueue(que);
	}

	public static void StartAlphaFade( Color color, bool fadeIn, float duration, float delay, System.Action callback) {
		Fade(fadeIn ? FadeType.In : FadeType.Out, color, duration, delay, callback);
	}

	public static void StartAlphaFade(Color color, bool fadeIn, float duration) {
		Fade(fadeIn ? FadeType.In : FadeType.Out, color, duration, 0f, null);
	}
	
	public class Queue {
		public FadeType fadeType;
		public Color color;
		public float duration;
		public float delay;
		public System.Action callback;
		public bool force;
		public float timer;
		public Queue(FadeType fadeType, Color color, float duration, float delay, System.Action callback, bool force = false)
		{
			this.fadeType = fadeType;
			this.color = color;
			this.duration = duration;
			this.delay = delay;
			this.callback = callback;
			this.force = force;
			timer = 0f;
		}
	}

	private void OnGUI()
	{
		if (this.currentQueue != null) {
			// Set color.
			if (Event.current.type == EventType.Repaint)
				currentQueue.timer += Time.deltaTime;
			
			bool finished = false;
			
			// With duration 1 and timer 0.5, alpha is 0.25 for In and 0.75 for Out. A zero
			// duration makes t infinite, and the clamp turns that into 1.
			float t = currentQueue.timer / currentQueue.duration;
			finished = (t >= 1);
			
			// The delay counts down only after t reaches 1, so it holds the final colour instead
			// of putting off the start.
			if (finished) {
				if (Event.current.type == EventType.Repaint)
					currentQueue.delay -= Time.deltaTime;
				if (currentQueue.delay > 0) {
					finished = false;
				} else {
					finished = true;
					currentQueue.delay = 0;
				}
			}
			
			t = t > 1 ? 1 : t;
			
			if (currentQueue.fadeType == CameraFade.FadeType.Out)
				t = 1.0f - t * t;
			else
				t = t * t;
			
			Color temp 		= currentQueue.color;
			temp.a 			= t;
			GUI.color 		= temp;
			
			// Make sure texture render on top of everything.
			GUI.depth 		= -1000;
			
			// Fill the set with texture.
			GUI.Label(m_rect, fadeOutTexture, backgroundStyle);
			
			if (finished) {
				if (this.currentQueue != null && this.currentQueue.callback != null) {
					this.currentQueue.callback();
				}
				
				this.currentQueue = null;
			}
		} else {
			if (this.m_queue.Count > 0) {
				this.currentQueue = this.m_queue.Dequeue();
				
				fadeOutTexture.SetPixel (0, 0, this.currentQueue.color);
				fadeOutTexture.Apply();
				
			} else {
				Destroy(gameObject);
			}
		}
	}
}
