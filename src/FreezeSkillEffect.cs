/*
 * Drives a freeze effect's Spine animations. Show places and activates the object, plays start,
 * and switches to idle when the track ends. Hide plays end, and once it finishes sets status to
 * Wait and deactivates the object.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class FreezeSkillEffect : SkillEffect
{
	#region Methods

	public override void Show(Vector3 pt, System.Action finishedCallback, DuelAnimal duelAnimal)
	{
		if(status != Status.Play)
		{
			status = Status.Play;
			
			m_duelAnimal = duelAnimal;
			m_finishedCallback = finishedCallback;
			
			cacheTransform.localPosition = pt;
			
			cacheGameObject.SetActive(true);
			if(m_spine)
			{
				m_spine.Initialize(true);
				
				// Re-initialising and clearing the tracks leaves start as the only animation on
				// track 0, playing from its beginning.
				m_spine.state.ClearTracks();
				m_spine.state.SetAnimation(0, "start", false);
				m_spine.state.End += (state, trackIndex) =>
				{
					m_spine.Initialize(true);
					m_spine.state.SetAnimation(0, "idle", false);
				};
			}
		}
	}

	public override void Hide()
	{
		if(m_spine)
		{
			m_spine.Initialize(true);
			
			m_spine.state.ClearTracks();
			m_spine.state.SetAnimation(0, "end", false);
			m_spine.state.End += (state, trackIndex) =>
			{
				status = Status.Wait;
				cacheGameObject.SetActive(false);
			};
		}
	}
	
	#endregion
}
