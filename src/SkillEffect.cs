/*
 * A one-shot Spine skill effect that is placed at a point and played once. Its status goes from
 * Play to Wait when the animation ends, and the finish callback runs at that moment. Hide only
 * deactivates the object. The virtual members are meant to be overridden.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class SkillEffect : MonoBehaviour {
	
	private Transform m_cacheTransform;
	public Transform cacheTransform { get { if(!m_cacheTransform){ m_cacheTransform = transform; } return m_cacheTransform; } protected set { m_cacheTransform = value; } }
	private GameObject m_cacheGameObject;
	public GameObject cacheGameObject { get { if(!m_cacheGameObject){ m_cacheGameObject = gameObject; } return m_cacheGameObject; } protected set { m_cacheGameObject = value; } }

	public SkillEffect.Status status = SkillEffect.Status.None;
	public EASkillData.SkillType skillType = EASkillData.SkillType.None;

	public SkeletonAnimation m_spine;

	private int m_depth;
	
	protected System.Action m_finishedCallback;

	protected DuelAnimal m_duelAnimal;
	public DuelAnimal duelAnimal { get { return m_duelAnimal; } }

	public enum Status {
		Play,
		Wait,
		None
	}

	public virtual void SetDepth(int depth) {
		m_depth = depth;
		if(m_spine) {
			MeshRenderer mr = m_spine.GetComponent<MeshRenderer>();
			if(mr) {
				mr.sortingOrder = depth;
			}
		}
	}

	public virtual void Show(Vector3 pt, System.Action finishedCallback, DuelAnimal duelAnimal) {
		// A second Show while playing is ignored, so the first caller's position, animal and
		// callback stay in place.
		if(status == Status.Play) {
			return;
		}
		status = Status.Play;
		m_duelAnimal = duelAnimal;
		m_finishedCallback = finishedCallback;
		// Positioned and activated before the Spine animation restarts.
		cacheTransform.localPosition = pt;
		cacheGameObject.SetActive(true);
		if(m_spine) {
			m_spine.Initialize(true);
			m_spine.state.ClearTracks();
			m_spine.state.SetAnimation(0, "animation", false);
			// Handlers are added on every Show, and the callback is read from the field when the
			// animation ends, so it uses the latest one stored.
			m_spine.state.End += (state, trackIndex) => {
				status = Status.Wait;
				if(m_finishedCallback != null) {
					m_finishedCallback();
				}
			};
		}
	}

	public virtual void Hide() {
		cacheGameObject.SetActive(false);
	}

}
