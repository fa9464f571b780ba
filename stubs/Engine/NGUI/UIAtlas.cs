// Stand-in for NGUI's UIAtlas: only the material src assigns.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
}
