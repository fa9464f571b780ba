// Stand-in for NGUI's UIProgressBar: keeps its value in 0..1.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}

	public void Set(float val, bool notify = true)
	{
		value = val;
	}
}
