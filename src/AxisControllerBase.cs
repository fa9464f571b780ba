/*
 * Turns screen touches into an analog axis, swipe directions, and TouchBegan/TouchEnd messages
 * sent to raycast-hit objects. Each frame, Update first copies Input.touches into one or two
 * CustomTouchInfo slots. Then Update or LateUpdate reads those slots. Drag deltas on slot 0 build
 * up in axisDir, which is clamped, given a dead zone, written to AxisX/AxisY and sent through
 * OnAxisMove. A touch that ends quickly and far enough from its start raises OnSwipe. The slot
 * list is built in Awake and shared by both steps, so capture always runs before computation
 * within a frame.
 */
using UnityEngine;


public class AxisControllerBase : MonoBehaviour
{
	public bool checkMultiTouch = false;
	public Camera TouchCamera = null;
	public bool useLateUpdate;
	public float SwipeCheckTime = 0.2f;
	public float AxisSensitivity = 1f;
	public float MaxinumAxisDistance = 1f;
	public float MinimumSwipeDistance = 0.025f;
	public Vector2 rangeMin = new Vector2(0.2f, 0.2f);
	public Vector2 rangeMax = new Vector2(1f, 1f);
	public float cameraWidth = 680;
	public float cameraHeight = 1136;
	[HideInInspector]
	protected float scaleFactor = 1f;
	public float AxisX { get; protected set; }
	public float AxisY { get; protected set; }

	public delegate void AxisMoveHandler(Vector2 axisMove);
	public event AxisMoveHandler OnAxisMove;
	public delegate void SwipeHandler(Vector2 swipeDir);
	public event SwipeHandler OnSwipe;
	
	protected System.Collections.Generic.List<CustomTouchInfo> touchInfos = new System.Collections.Generic.List<CustomTouchInfo>();
	protected Vector2 axisDir = Vector2.zero;

	private void Awake ()
	{
		_Init();
	}
	public CustomTouchInfo touchInfo
	{
		get
		{
			if (this.touchInfos.Count > 0 )
			{
				return this.touchInfos[0];
			}
			return null;
		}
		set
		{
			if (this.touchInfos.Count > 0 )
			{
				this.touchInfos[0] = value;
			}
		}
	}
	/// <summary>
	/// Builds one slot, plus a second only if checkMultiTouch is true at this point; _CheckInput
	/// indexes slot 1 whenever checkMultiTouch is true.
	/// </summary>
	protected virtual void _Init()
	{
		this.touchInfos.Clear();
		this.touchInfos.Add(new CustomTouchInfo());
		if (this.checkMultiTouch == true )
		{
			this.touchInfos.Add(new CustomTouchInfo());
		}
		
		axisDir = Vector2.zero;		
		
		scaleFactor = Mathf.Min(Mathf.Min(Screen.width / cameraWidth, Screen.height / cameraHeight), 1);
	}
	protected virtual void LateUpdate ()
	{
		if (useLateUpdate) _ComputeInput();
	}
	
	/// <summary>
	/// Capture always runs here; useLateUpdate only moves the interpretation step to LateUpdate.
	/// </summary>
	protected virtual void Update ()
	{
		_CheckInput();
		if (!useLateUpdate) _ComputeInput();
	}

	protected RaycastHit mEmpty = new RaycastHit();

	private void _CheckInput_UnityEditor ()
	{
		var pressed = Input.GetMouseButton(0);
		var touchPos = (Vector2)Input.mousePosition;

		if (!touchInfo.visited)
		{
			if (pressed && _AvailableTouch(touchPos))
				touchInfo.DebugSet(TouchPhase.Began, touchPos);
		}
		else
		{
			touchInfo.DebugSet(pressed ? TouchPhase.Moved : TouchPhase.Ended, touchPos);
		}
	}

	/// <summary>
	/// Matches live touches to slots by fingerId; a free slot (visited false) only takes a touch in
	/// its Began phase that _AvailableTouch accepts.
	/// </summary>
	private void _CheckInput ()
	{
		if (this.checkMultiTouch == true )
		{
			//multiTouchMode
			if (Input.touchCount < 1 )
			{
				touchInfos[1].Reset();
			}
			// An entry stays true while its slot has not been updated this frame; a slot that is
			// still tracking a finger but is left true after the scan has lost its touch, and is
			// reset.
			bool []checkArray = new bool[2]{true,true};
			
			foreach (var touch in Input.touches)
			{
				if( touchInfos[0].fingerId == touch.fingerId )
				{
					touchInfos[0].Set(touch);
					checkArray[0] = false;
				}
				else if (touchInfos[1].fingerId == touch.fingerId )
				{
					touchInfos[1].Set(touch);
					checkArray[1] = false;
				}
				else if (touchInfos[0].visited == false )
				{
					if (touch.phase == TouchPhase.Began && _AvailableTouch(touch.position))
					{
						touchInfos[0].Set(touch);
						checkArray[0] = false;
					}
				}
				else if (touchInfos[1].visited == false )
				{
					if (touch.phase == TouchPhase.Began && _AvailableTouch(touch.position))
					{
						touchInfos[1].Set(touch);
						checkArray[1] = false;
					}
				}
				else
				{
					if ((checkArray[0] == false) && (checkArray[1] == false) )
					{
						break;
					}
				}
			}
			
			if ((touchInfos[0].visited == true) && (checkArray[0] == true) )
			{
				touchInfos[0].Reset();
				Debug.LogError ("LostTouchInfo_0");
			}
			if ((touchInfos[1].visited == true ) && (checkArray[1] == true ))
			{
				touchInfos[1].Reset();
				Debug.LogError ("LostTouchInfo_1");
			}
		}
		else
		{
			if (Input.touchCount > 0 )
			{
				var lostInfo = true;
				
				foreach (var touch in Input.touches)
				{
					if( touchInfo.fingerId == touch.fingerId )
					{
						touchInfo.Set(touch);
						lostInfo = false;
						break;
					}
					
					if (!touchInfo.visited)
					{
						if (touch.phase == TouchPhase.Began && _AvailableTouch(touch.position))
						{
							touchInfo.Set(touch);
							lostInfo = false;
						}
					}
					else
					{
						if (lostInfo == false)
						{
							break;
						}
					}
				}
				
				if (touchInfo.visited && lostInfo)
				{
					touchInfo.Reset();
					Debug.LogError ("LostTouchInfo");
				}
			}
		}
	}

	/// <summary>
	/// Without a TouchCamera it reports no hit and returns the shared empty RaycastHit.
	/// </summary>
	protected virtual bool _Raycast(Vector2 touchPosition, out RaycastHit hit)
	{
		if (TouchCamera != null)
		{
			var ray = TouchCamera.ScreenPointToRay(touchPosition);
			
			return Physics.Raycast(ray, out hit, float.MaxValue);
		}
		else
		{
			hit = mEmpty;
			return false;
		}
	}
	
	protected virtual void _ComputeInput ()
	{
		var numInputing = 0;
		
		// Each active slot i adds i + 1, so numInputing is 1 for slot 0 alone, 2 for slot 1 alone
		// and 3 for both; only cases 1 and 2 do any work below.
		for(var i = 0 ; i < touchInfos.Count ; i++)
		{
			if (touchInfos[i].visited == false )
			{
				continue;
			}
			
			if (touchInfos[i].phase == TouchPhase.Ended || touchInfos[i].phase == TouchPhase.Canceled)
			{
				RaycastHit hit;
				// TouchEnd goes only to the object picked at TouchBegan, and only if the ray at
				// the lift position still hits that object, so dragging off the object drops the
				// message.
				if ((touchInfos[i].pickObject != null) && 
					(touchInfos[i].pickObject != null) && 
					(_Raycast(touchInfos[i].currentPos, out hit)) == true)
				{
					
					if (touchInfos[i].pickObject == hit.collider.gameObject)
					{
						touchInfos[i].pickObject.SendMessage("TouchEnd", SendMessageOptions.DontRequireReceiver);
					}
				}
				
				
				// Only the primary slot drives the axis, so lifting the second finger leaves AxisX
				// and AxisY as they are.
				if( i == 0 )
				{
					axisDir.Set(0,0);
					
					AxisX = 0;
					AxisY = 0;
				}
				// Runs before Reset so the swipe check still sees this touch's times and
				// positions.
				CheckSwipe(touchInfos[i]);
				touchInfos[i].Reset();
			}
			else
			{
				{
					numInputing+= (i+1);
				}
			}
		}
		
		
		switch(numInputing)
		{
		case 1:
			if( touchInfos[0].phase == TouchPhase.Began)
			{
				RaycastHit hit;
				if (_Raycast(touchInfos[0].startPos, out hit))
				{
					
					touchInfos[0].pickObject = hit.collider.gameObject;
					touchInfos[0].pickObject.SendMessage("TouchBegan", SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				{
					// The axis builds up from the drag rather than following the finger's
					// position. Each frame adds deltaPos scaled by frame time, sensitivity and
					// scaleFactor, then clamps the length to MaxinumAxisDistance, so dividing by
					// that distance below gives components in -1..1.
					axisDir = Vector2.ClampMagnitude(axisDir + (touchInfo.deltaPos * Time.deltaTime * AxisSensitivity * scaleFactor), MaxinumAxisDistance);
					AxisX = RangeAdjust(axisDir.x / MaxinumAxisDistance, rangeMin.x, rangeMax.x);
					AxisY = RangeAdjust(axisDir.y / MaxinumAxisDistance, rangeMin.y, rangeMax.y);
					CheckMove();
				}
			}
			break;
		case 2:
			//multiTouchMode
			if( touchInfos[1].phase == TouchPhase.Began)
			{
				RaycastHit hit;
				if (_Raycast(touchInfos[1].startPos, out hit))
				{
					
					touchInfos[1].pickObject = hit.collider.gameObject;
					touchInfos[1].pickObject.SendMessage("TouchBegan", SendMessageOptions.DontRequireReceiver);
				}
			}
			break;
		case 3:
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Accepts every touch; an override can limit which positions may start a touch.
	/// </summary>
	protected virtual bool _AvailableTouch (Vector2 touchPosition)
	{
		return true;
	}
	
	/// <summary>
	/// Counts as a swipe only if the duration is positive and shorter than SwipeCheckTime.
	/// </summary>
	protected void CheckSwipe (CustomTouchInfo touchInfo)
	{
		var swipeTime = touchInfo.endTime - touchInfo.startTime;
		if (swipeTime > 0 && swipeTime < SwipeCheckTime)
		{
			var swipeDir = AnalyzeSwipe(touchInfo);
			if (swipeDir != Vector2.zero)
			{
				if( OnSwipe != null )
				{
					OnSwipe(swipeDir);
				}
			}
		}
	}
	
	protected void CheckMove()
	{
		if( OnAxisMove != null )
		{
			OnAxisMove(axisDir);
		}
	}

	/// <summary>
	/// Maps |val| from [min, max] onto [0, 1] and keeps the sign, with a dead zone below min; with
	/// min 0.2 and max 1, an input of 0.6 gives 0.5, -0.1 gives 0 and -1.2 gives -1.
	/// </summary>
	protected float RangeAdjust(float val, float min, float max)
	{
		float range = max - min;
		float absVal = Mathf.Abs(val);
		if (absVal < min) return 0;
		else if (absVal > max) return 1f * GetSign(val);
		else return ((absVal - min) / range) * GetSign(val);
	}
	
	protected float GetSign (float val)
	{
		if (val < 0) return -1f;
		else return 1f;
	}
	
	/// <summary>
	/// Rejects moves shorter than MinimumSwipeDistance, measured in world units at depth 2 from
	/// TouchCamera. It then snaps the screen move to whichever of up, down, left or right has the
	/// largest positive dot product. For a move of (30, -50) the dots are -50, 50, -30 and 30, so
	/// it returns (0, -1); on a tie, the strict comparison keeps the earlier direction. Without a
	/// TouchCamera there is no world distance, so it reports no swipe.
	/// </summary>
	protected Vector2 AnalyzeSwipe(CustomTouchInfo touchInfo)
	{
		if (TouchCamera == null) return Vector2.zero;
		var beginWorld = TouchCamera.ScreenToWorldPoint (new Vector3(touchInfo.startPos.x, touchInfo.startPos.y, 2));
		var endWorld = TouchCamera.ScreenToWorldPoint (new Vector3(touchInfo.currentPos.x, touchInfo.currentPos.y, 2));	
		if (Vector3.Distance(endWorld, beginWorld) < MinimumSwipeDistance) return Vector2.zero;
		
		var dir = (Vector3)(touchInfo.currentPos - touchInfo.startPos);
		var swipeDir = Vector2.zero;
		var maxDot = 0f;
		var currDot = Vector3.Dot(dir, Vector3.up);
		if (currDot > maxDot) 
		{
			maxDot = currDot;
			swipeDir.Set(0,1);
		}
		
		currDot = Vector3.Dot(dir, Vector3.down);
		if (currDot > maxDot)
		{
			maxDot = currDot;
			swipeDir.Set(0,-1);
		}

		currDot = Vector3.Dot(dir, Vector3.left);
		if (currDot > maxDot)
		{
			maxDot = currDot;
			swipeDir.Set(-1,0);
		}

		currDot = Vector3.Dot(dir, Vector3.right);
		if (currDot > maxDot)
		{
			maxDot = currDot;
			swipeDir.Set(1,0);	
		}
		return swipeDir;
	} 
}
