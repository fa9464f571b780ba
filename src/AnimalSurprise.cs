/*
 * Plays a one-shot surprise reaction on a Spine skeleton. Show sets status to Show, plays the
 * surprise sound, applies the sorting order, starts the non-looping animation and moves the object
 * to the given local position.
 */
using UnityEngine;
using Spine.Unity;

public class AnimalSurprise : MonoBehaviour
{
	public enum Status
	{
		Cached,
		Show,
		None
	}

	#region Properties

	Transform m_cacheTransform;
	public Transform cacheTransform
	{
		get
		{
            // Unity's overloaded ! also treats a destroyed object as missing, so the cache refills
            // from transform on the next get.
            if(!m_cacheTransform)
                m_cacheTransform = transform;
			
			return m_cacheTransform;
		}
		protected set
		{
			m_cacheTransform = value;
		}
	}
	
	GameObject m_cacheGameObject;
	public GameObject cacheGameObject
	{
		get
		{
			if(!m_cacheGameObject)
				m_cacheGameObject = gameObject;
			
			return m_cacheGameObject;
		}
		protected set
		{
			m_cacheGameObject = value;
		}
	}

	#endregion

	#region Public Values

	public SkeletonAnimation m_spine;

	#endregion

	public Status status = Status.Cached;

	#region Methods

	public void Show(int depth, Vector3 pt)
	{
		// A call while status is already Show changes nothing, not even the position.
		if(status != Status.Show)
		{
			status = Status.Show;

			// sound
			SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "surprise");

			if(m_spine)
			{
				var meshRenderer = m_spine.GetComponent<MeshRenderer>();
				if(meshRenderer)
					meshRenderer.sortingOrder = depth;
				m_spine.state.SetAnimation(0, "animation", false);	
			}
			
			cacheTransform.localPosition = pt;
		}
	}

	#endregion
}
