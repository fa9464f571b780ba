/*
 * Tracks one finger or mouse pointer across updates: its start, current, previous and end
 * positions, the change since the last update, and start and end times read from RealTime.time.
 * Set copies a Unity Touch on each update, while DebugSet does the same from a mouse position and
 * sets fingerId to 99999. Until a Began phase sets visited, later phases update only currentPos,
 * fingerId and phase, so a touch first seen mid-gesture gets no delta, previous or end data. Reset
 * clears the record so it can be reused.
 */
using System;
using UnityEngine;

public class CustomTouchInfo : Nullable
{
	public int fingerId;
	public TouchPhase phase;
	public Vector2 startPos;	// 실제 터치 위치, 스크린 픽셀단위
	public Vector2 currentPos;
	public Vector2 endPos;		// end가 되는 순간에도 touch의 position을 박아줌
	public Vector2 deltaPos;
	public Vector2 prevPos;
	public float startTime;
	public float endTime;

	public bool visited;

	public GameObject pickObject;

	#region getter

	// 이동거리
	public float moveDistance
	{
		// Straight-line distance from start to current position, not the length of the path
		// travelled.
		get{
			return Vector3.Distance(startPos, currentPos);
		}
	}

	// 이동방향
	public Vector2 moveDir
	{
		// When currentPos equals startPos this gives the zero vector, not a unit direction.
		get {
			return Vector3.Normalize(currentPos - startPos);
		}
	}

	#endregion

	public CustomTouchInfo()
	{
		fingerId = -1;
		phase = TouchPhase.Canceled;
		startPos = new Vector2();
		currentPos = new Vector2();
		deltaPos = new Vector2();
		prevPos = new Vector2();
		endPos = new Vector2();
		startTime = 0f;
		endTime = 0f;
		visited = false;
		pickObject = null;
	}

	/// <summary>
	/// Builds a touch that has already begun at position with fingerId 0; startTime stays 0 rather
	/// than the current time.
	/// </summary>
	public CustomTouchInfo(Vector2 position)
	{
		fingerId = 0;
		phase = TouchPhase.Began;
		startPos = position;
		currentPos = position;
		deltaPos = new Vector2();
		prevPos = new Vector2();
		endPos = position;
		startTime = 0f;
		endTime = 0f;
		visited = false;
	}

	public CustomTouchInfo(Touch touch)
	{
		Set(touch);
	}

	public void Set(Touch touch)
	{
		phase = touch.phase;

		// 첫 touch position 저장
		if(phase == TouchPhase.Began)
		{
			startPos = touch.position;
			prevPos = touch.position;
			startTime = RealTime.time;
			deltaPos.Set(0, 0);

			visited = true;
		}
		// 첫 touch가 아닌 다른 state(moved, stationary, canceled, ended)인 경우
		else if(visited == true)
		{
			// The delta is the old position minus the new one, so it points against the movement:
			// moving from (100,100) to (110,100) gives (-10,0). It must run before currentPos is
			// overwritten below.
			deltaPos.Set(currentPos.x - touch.position.x, currentPos.y - touch.position.y);
			prevPos = currentPos;

			if(phase == TouchPhase.Canceled || phase == TouchPhase.Ended)
			{
				endTime = RealTime.time;
				endPos = touch.position;
			}
		}

		currentPos = touch.position;
		fingerId = touch.fingerId;
	}

	public void DebugSet(TouchPhase touchPhase, Vector2 mousePosition)
	{
		phase = touchPhase;

		// 첫 touch position 저장
		if(phase == TouchPhase.Began)
		{
			startPos = mousePosition;
			startTime = RealTime.time;
			deltaPos.Set(0, 0);

			visited = true;
		}
		// 첫 touch가 아닌 다른 state(moved, stationary, canceled, ended)인 경우
		else if(visited == true)
		{
			deltaPos.Set(currentPos.x-mousePosition.x, currentPos.y-mousePosition.y);
			prevPos = currentPos;

			if(phase == TouchPhase.Canceled || phase == TouchPhase.Ended)
			{
				endTime = RealTime.time;
				endPos = mousePosition;
			}
		}

		currentPos = mousePosition;
		// This runs on every call, so for mouse input endTime holds the time of the latest update,
		// not only of the end.
		endTime = RealTime.time;
		fingerId = 99999;
	}

	/// <summary>
	/// Setting phase to Ended makes Active false; prevPos, endPos and endTime keep their old
	/// values.
	/// </summary>
	public void Reset()
	{
		fingerId = -1;
		phase = TouchPhase.Ended;
		startPos.Set(0, 0);
		currentPos.Set(0, 0);
		deltaPos.Set(0, 0);
		startTime = 0.0f;
		pickObject = null;
		visited = false;
	}

	public bool Active
	{
		get{
			return (phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary);
		}
	}
}
