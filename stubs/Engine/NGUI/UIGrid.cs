// Stand-in for NGUI's UIGrid: Reposition lays out the active children in cells, all on one line.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public void Reposition()
	{
		List<Transform> items = new List<Transform>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf) items.Add(child);
		for (int i = 0; i < items.Count; i++)
		{
			float z = items[i].localPosition.z;
			items[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * i, 0f, z)
				: new Vector3(0f, -cellHeight * i, z);
		}
	}
}
