/*
 * Base component that holds active and pause flags and a time scale for subclasses; only
 * SetTimeScale changes the scale, and both scale properties return it.
 */
using UnityEngine;

public class baseObject : MonoBehaviour 
{
	protected bool m_isActive = false;
	public bool isActive {get{return m_isActive;}}

	protected bool m_isPause = false;
	public bool isPause {get{return m_isPause;}}

	float m_timeScale = 1;
	public float timeScale {get{return m_timeScale;}}

	public float currentTimeScale {get{return m_timeScale;}}

	public virtual void SetTimeScale(float time)
	{
		m_timeScale = time;
	}
}
