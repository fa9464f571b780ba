// Stand-in for NGUI's UIRoot: keeps the manual height src sets; Broadcast sends a message down every root object of the scene (the stand-in does
// not keep the UI under one UIRoot).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight;

	public static void Broadcast(string funcName)
	{
		foreach (GameObject go in EnginePlayer.roots.ToArray())
			if (go != null) go.BroadcastMessage(funcName, null, SendMessageOptions.DontRequireReceiver);
	}
}
