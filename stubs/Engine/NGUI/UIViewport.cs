// Stand-in for NGUI's UIViewport: only the camera src assigns.
using UnityEngine;

public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
}
