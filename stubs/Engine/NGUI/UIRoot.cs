// Stand-in for NGUI's UIRoot: keeps the manual height src sets; Broadcast sends a message down every root object of the scene (the stand-in does
// not keep the UI under one UIRoot).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight;

	public static void Broadcast(string funcName)
	{
		List<GameObject> roots = new List<GameObject>();
		foreach (GameObject go in EnginePlayer.AllObjects())
			if (go.transform.parent == null) roots.Add(go);
		foreach (GameObject go in roots)
			if (go != null) go.BroadcastMessage(funcName, null, SendMessageOptions.DontRequireReceiver);
	}
}
