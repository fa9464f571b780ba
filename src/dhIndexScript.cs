/*
 * Tags an object with an integer index, -1 until one is assigned.
 */
using UnityEngine;

public class dhIndexScript : MonoBehaviour {

	public int Index = -1;
}
