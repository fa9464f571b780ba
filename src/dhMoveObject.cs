/*
 * Slides a panel between fixed left, centre and right positions with the tween, placing it at the
 * start point first so every move begins from a known place.
 */
using UnityEngine;

public class dhMoveObject : MonoBehaviour {

	public dhTweenPosition m_dhTweenPosition;

	public Vector3 m_leftPosition = new Vector3(-547, 0, 0);
	public Vector3 m_centerPosition = new Vector3(0, 0, 0);
	public Vector3 m_rightPosition = new Vector3(547, 0, 0);
	public Vector2 m_panelSize = new Vector2(508, 0);

	public float m_duration = 0.25f;
	
	
	private System.Action finishCallback;
	
	public void setMoveFinishCallback(System.Action callback) {
		if(m_dhTweenPosition) {
			m_dhTweenPosition.finishCallback = callback;
		}
	}
	/// <summary>
	/// With isHide, the panel leaves the centre for the left position. Otherwise it jumps to
	/// (547,0,0) and tweens to (0,0,0) over 0.25 s. Right mirrors this.
	/// </summary>
	public void Left(bool isHide)
	{	
	
		if(m_dhTweenPosition){
			m_dhTweenPosition.transform.localPosition = isHide?m_centerPosition:m_rightPosition;
			m_dhTweenPosition.from = isHide?m_centerPosition:m_rightPosition;
			m_dhTweenPosition.to = isHide?m_leftPosition:m_centerPosition;
			m_dhTweenPosition.duration = m_duration;
			m_dhTweenPosition.Play();
		}
	}

	public void Right(bool isHide)
	{
		if(m_dhTweenPosition){
			m_dhTweenPosition.transform.localPosition = isHide?m_centerPosition:m_leftPosition;
			m_dhTweenPosition.from = isHide?m_centerPosition:m_leftPosition;
			m_dhTweenPosition.to = isHide?m_rightPosition:m_centerPosition;
			m_dhTweenPosition.duration = m_duration;
			m_dhTweenPosition.Play();
		}
	}
}
