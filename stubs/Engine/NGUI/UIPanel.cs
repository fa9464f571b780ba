// Stand-in for NGUI's UIPanel and UIDrawCall.Clipping: keeps depth, sorting order, alpha and the clip region.
using UnityEngine;

public class UIPanel : UIRect
{
	public int depth;
	public int sortingOrder;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 1136f, 640f);
	public Vector2 clipOffset;
	public Vector2 clipSoftness;
	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public Vector4 finalClipRegion
	{
		get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
	}
}

public class UIDrawCall
{
	public enum Clipping { None, SoftClip }
}
