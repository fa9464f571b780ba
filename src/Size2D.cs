/*
 * Holds a width and height pair, both set by the constructor.
 */
using UnityEngine;
using System;

public class Size2D : Nullable
{
	public float width;
	public float height;
	public Size2D (float width, float height)
	{
		this.width = width;
		this.height = height;
	}
}
