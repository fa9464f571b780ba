/*
 * While the primary button is held, moves the object to the pointer's world point at the object's
 * own screen depth, plus the offset measured at the start, so the object does not jump to the
 * pointer.
 */
using UnityEngine;
using System.Collections;

public class dhDragScript : MonoBehaviour {

	private IEnumerator OnDrag()
	{
		Vector3 scrSpace = Camera.main.WorldToScreenPoint(transform.position);
		Vector3 offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, scrSpace.z));
		
		while(Input.GetMouseButton(0))
		{
			Vector3 curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, scrSpace.z);
			Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenSpace)+offset;
			transform.position = curPosition;
			
			yield return null;
		}

	}
}
