// Stand-in for NGUI's TweenAlpha: alpha of the widget or panel on the object (or below it) from -> to.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIRect mRect;

	protected override void OnUpdate(float factor)
	{
		if (mRect == null) mRect = GetComponentInChildren<UIRect>();
		if (mRect != null) mRect.alpha = Mathf.Lerp(from, to, factor);
	}
}
