// Stand-in for NGUI's UITweener: moves a factor 0..1 over duration (after delay; unscaled time) while enabled,
// samples it into the target each Update, and at the end disables itself and runs onFinished (play once).
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;
	float mDelayLeft;
	bool mStarted;

	public Transform cachedTransform { get { return transform; } }

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor);
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		onFinished.Clear();
		EventDelegate.Add(onFinished, del);
	}

	protected virtual void Update()
	{
		float dt = RealTime.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			return;
		}
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + mDirection * dt / duration) : (mDirection > 0f ? 1f : 0f);
		OnUpdate(mFactor);
		if ((mDirection > 0f && mFactor >= 1f) || (mDirection < 0f && mFactor <= 0f))
		{
			mStarted = false;
			enabled = false;
			// Callbacks added while finishing wait for the next end, as in NGUI; Execute has dropped the one-shot ones.
			List<EventDelegate> finished = onFinished;
			onFinished = new List<EventDelegate>();
			EventDelegate.Execute(finished);
			foreach (EventDelegate d in finished)
				if (!onFinished.Contains(d)) onFinished.Add(d);
		}
	}

	protected abstract void OnUpdate(float factor);
}
