// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode: no device; the console host presses keys
// with Input.PressKey and feeds touches with Input.SetTouches, and the frame loop clears both with Input.EndFrame at
// the end of each frame; Input.HoldMouse holds the primary mouse button until released.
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
		static Touch[] current = new Touch[0];
		static bool mouseHeld;

		public static void PressKey(KeyCode key) { pressed.Add(key); }
		public static void SetTouches(params Touch[] list) { current = list; }
		public static void HoldMouse(bool held) { mouseHeld = held; }
		public static void EndFrame()
		{
			pressed.Clear();
			current = new Touch[0];
		}

		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
	}
}
