// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode: no device; the console host presses keys
// with Input.PressKey, and the frame loop clears them with Input.EndFrame at the end of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		public static void PressKey(KeyCode key) { pressed.Add(key); }
		public static void EndFrame() { pressed.Clear(); }

		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetMouseButton(int button) { return false; }
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
	}
}
