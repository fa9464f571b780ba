/*
 * Plays a one-shot Spine effect at a touch point with a random rotation between 0 and 360 degrees,
 * and when the animation completes it deactivates itself and sets status back to Hide.
 */
using UnityEngine;
using Spine.Unity;

public class TouchEffect : RHMonoBehaviour
{
	public enum Status
	{
		Show,
		Hide,
	}

	public SkeletonAnimation m_spine;

	public Status status = Status.Hide;
	
	public void Show( Vector3 pt )
	{
		status = Status.Show;

		cacheGameObject.SetActive( true );
		cacheTransform.position = pt;
		cacheTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f ,Random.value * 360.0f );

		if( m_spine)
		{
			m_spine.Initialize( true );
			m_spine.state.SetAnimation( 0, "animation", false );
			m_spine.state.Complete += State_Complete1;
		}
	}

	void State_Complete1 (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		cacheGameObject.SetActive( false );
		status = Status.Hide;
	}
}
