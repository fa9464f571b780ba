// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIStyleState, Event): nothing is drawn;
// the settings the game makes are kept, and GUILayout.labels holds the label texts of this frame's OnGUI pass.
namespace UnityEngine
{
	public enum EventType { Repaint = 7 }

	// The frame loop calls OnGUI once a frame, so that call is the frame's repaint event.
	public class Event
	{
		public static readonly Event current = new Event();
		public EventType type { get { return EventType.Repaint; } }
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		public static void Label(Rect position, Texture image, GUIStyle style) { }
	}

	public static class GUILayout
	{
		public static readonly System.Collections.Generic.List<string> labels = new System.Collections.Generic.List<string>();
		public static void Label(string text) { labels.Add(text); }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
	}
}
