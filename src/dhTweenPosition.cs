/*
 * Linear position tween: Play computes a constant velocity, Update adds it each frame, and once
 * elapsed time passes duration the object snaps to to and finishCallback runs.
 */
using UnityEngine;

public class dhTweenPosition : MonoBehaviour {
	
	public Vector3 from;
	public Vector3 to;
	public float duration;
	
	public System.Action finishCallback;
	
	private UIRect mRect;
	private Transform mTrans;
	
	private bool isPlay;
	private Vector3 mMove;
	private float mElapsedTime;
	
	void Awake()
	{
		mRect = GetComponent<UIRect>();
	}
	
	void Update()
	{
		if(isPlay)
		{
			transform.localPosition += mMove * Time.deltaTime;
			mElapsedTime += Time.deltaTime;
			if(mElapsedTime > duration)
			{
				isPlay = false;
				transform.localPosition = to;
				if(finishCallback != null){
					finishCallback();
				}
			}
		}
	}
	
	public void Play()
	{
		// Velocity in units per second: from 0 to 547 over 0.25 s gives 2188. The object is not
		// moved to from here.
		mMove = (to - from) / duration;
		isPlay = true;
		mElapsedTime = 0;
	}
	
	public void Play(Vector3 from, Vector3 to, float duration)
	{
		this.from = from;
		this.to = to;
		this.duration = duration;
		Play();
	}
	
	public void Reverse()
	{
		Play(to, from, duration);
	}
	
	public void Stop()
	{
		isPlay = false;
	}
	
	public void Resume()
	{
		isPlay = true;
	}
}
