/*
 * Runs the rock-paper-scissors panel: it slides the panel in and out, enables the three choices,
 * keeps the single selected choice, and plays the result move. ShowResultObject needs a selection,
 * which the player makes by clicking or RandomSelectObject provides; it moves the chosen object
 * out, calls the first callback, waits, moves it back, then calls the second.
 */
using UnityEngine;

public class RockPaperScissors : MonoBehaviour {

	private const float SHOW_RESULT_WAIT_TIME = 0.3f;
	private Transform m_cacheTransform;
	public Transform cacheTransform { get { if(!m_cacheTransform){ m_cacheTransform = transform; } return m_cacheTransform; } protected set { m_cacheTransform = value; } }
	private GameObject m_cacheGameObject;
	public GameObject cacheGameObject { get { if(!m_cacheGameObject){ m_cacheGameObject = gameObject; } return m_cacheGameObject; } protected set { m_cacheGameObject = value; } }

	public RockPaperScissorObject[] m_objects;

	public dhTweenPosition m_dhTweenPosition;

	public Vector3 m_viewPosition = Vector3.zero;
	public Vector3 m_hidePosition = Vector3.zero;
	public Vector3 m_resultPosition = Vector3.zero;

	private System.Action m_reverseCallback;

	private RockPaperScissorObject m_selectObject;

	public void Show(System.Action finishedCallback = null) {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "warning", false);
		if(m_dhTweenPosition) {
			m_dhTweenPosition.from = cacheTransform.localPosition;
			m_dhTweenPosition.to = m_viewPosition;
			// Buttons are enabled only after the slide-in ends, so the player cannot pick during
			// the motion.
			m_dhTweenPosition.finishCallback = () => {
				SetEnabledObjects(true);
				if(finishedCallback != null) {
					finishedCallback();
				}
			};
			m_dhTweenPosition.Play();
		}
	}

	public void Hide() {
		m_selectObject = null;
		SetEnabledObjects(false);
		if(m_dhTweenPosition) {
			// Stopping first and clearing the callback keeps a Show still in flight from enabling
			// the choices after the panel has started to hide.
			m_dhTweenPosition.Stop();
			m_dhTweenPosition.from = cacheTransform.localPosition;
			m_dhTweenPosition.to = m_hidePosition;
			m_dhTweenPosition.finishCallback = null;
			m_dhTweenPosition.Play();
		}
	}

	public void ShowResultObject(System.Action finishedResultPositionCallback, System.Action finishedCallback) {
		m_reverseCallback = finishedCallback;
		// With no selection, neither callback is ever called.
		if(m_selectObject) {
			for(int i=0;i<m_objects.Length;i++) {
				m_objects[i].SetEnabled(false);
			}
			m_selectObject.Move(false, m_resultPosition, () => {
				if(finishedResultPositionCallback != null) {
					finishedResultPositionCallback();
				}
				// Invoke finds the method by its name, so renaming ShowReverseResultObject breaks
				// this step without any compile error.
				Invoke("ShowReverseResultObject", SHOW_RESULT_WAIT_TIME);
			});
		}
	}

	private void ShowReverseResultObject() {
		if(m_selectObject) {
			m_selectObject.Move(true, m_resultPosition, () => {
				if(m_reverseCallback != null) {
					m_reverseCallback();
				}
			});
		}
	}

	public void SetEnabledObjects(bool b) {
		for(int i=0;i<m_objects.Length;i++) {
			// Enabling only turns the buttons on; disabling also unselects each object through
			// Reset.
			if(b) {
				m_objects[i].SetEnabled(b);
			}
			else {
				m_objects[i].Reset();
			}
		}
	}

	public void RandomSelectObject() {
		// The int overload excludes the upper bound, so with three objects r is 0, 1 or 2; an
		// empty array would fail on indexing.
		int r = UnityEngine.Random.Range(0, m_objects.Length);
		Select(m_objects[r]);
	}

	public RockPaperScissorObject SelectRPSObject { get { return m_selectObject; } }
	public void Select(RockPaperScissorObject obj) {
		// Picking the current object again does nothing; otherwise the previous choice is
		// unselected before the new one is selected.
		if(m_selectObject == obj) {
			return;
		}
		if(null != m_selectObject) {
			m_selectObject.Unselect();
		}
		if(null != obj) {
			obj.Select();
		}
		m_selectObject = obj;
	}

}
