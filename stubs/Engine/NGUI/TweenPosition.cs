// Stand-in for NGUI's TweenPosition: local position from -> to.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		cachedTransform.localPosition = Vector3.Lerp(from, to, factor);
	}
}
