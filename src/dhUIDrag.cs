/*
 * Forwards press and drag events from this object to the target by message; nothing is sent when
 * no target is set.
 */
using UnityEngine;

public class dhUIDrag : MonoBehaviour {

	public GameObject target;
	
	void OnPress(bool isPressed)
	{
		if(target != null)
		{
			target.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	void OnDrag(Vector2 delta)
	{
		if(target != null)
		{
			target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);	
		}
	}
}
