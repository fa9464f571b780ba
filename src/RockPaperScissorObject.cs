/*
 * One rock, paper or scissors button inside the game panel. It tracks its own selected state,
 * swaps sprites and plays a scale tween when that state changes, tweens between its start position
 * and a target, and forwards clicks to the parent game.
 */
using UnityEngine;

public class RockPaperScissorObject : MonoBehaviour {

	private Transform m_cacheTransform;
	public Transform cacheTransform { get { if(!m_cacheTransform){ m_cacheTransform = transform; } return m_cacheTransform; } protected set { m_cacheTransform = value; } }
	private GameObject m_cacheGameObject;
	public GameObject cacheGameObject { get { if(!m_cacheGameObject){ m_cacheGameObject = gameObject; } return m_cacheGameObject; } protected set { m_cacheGameObject = value; } }

	public RockPaperScissors m_rockPaperScissors;

	public UISprite m_bgSprite;
	
	public RockPaperScissorObject.Type type = RockPaperScissorObject.Type.None;
	
	public Status status = Status.None;

	public UIButton m_button;

	public dhTweenPosition m_dhTweenPosition;
	public TweenScale m_tweenScale;

	public enum Status {
		Select,
		Normal,
		None
	}

	public Vector3 m_defaultPt = Vector3.zero;

	public enum Type {
		Rock,
		Paper,
		Scissor,
		None
	}

	// Use this for initialization
	void Start () {
		// Status starts as None, so this first Unselect really runs and sets the off sprites. The
		// start position is recorded here for Move to return to.
		Reset();
		m_defaultPt = cacheTransform.localPosition;
	}

	public void SetEnabled(bool b) {
		if(m_button) {
			m_button.enabled = b;
		}
	}

	public void Reset() {
		SetEnabled(false);
		Unselect();
	}

	/// <summary>
	/// Tweens from wherever the object is now over 0.2 seconds: to pt, or back to the start
	/// position when isReverse is set, in which case pt is ignored.
	/// </summary>
	public void Move(bool isReverse, Vector3 pt, System.Action finishedCallback = null) {
		if(m_dhTweenPosition) {
			m_dhTweenPosition.from = cacheTransform.localPosition;
			m_dhTweenPosition.to = isReverse ? m_defaultPt : pt;
			m_dhTweenPosition.finishCallback = finishedCallback;
			m_dhTweenPosition.duration = 0.2f;
			m_dhTweenPosition.Play();
		}
	}

	public void Select() {
		// The early return keeps a repeated call from replaying the scale tween.
		if(status == Status.Select) {
			return;
		}
		status = Status.Select;
		if(m_bgSprite) {
			m_bgSprite.spriteName = "btn_game_on";
		}
		if(m_button) {
			m_button.normalSprite = "btn_game_on";
		}
		if(m_tweenScale) {
			m_tweenScale.PlayForward();
		}
	}

	public void Unselect() {
		// Same guard as Select, so unselecting an object that is already normal leaves its tween
		// alone.
		if(status == Status.Normal) {
			return;
		}
		status = Status.Normal;
		if(m_bgSprite) {
			m_bgSprite.spriteName = "btn_game_off";
		}
		if(m_button) {
			m_button.normalSprite = "btn_game_off";
		}
		if(m_tweenScale) {
			m_tweenScale.PlayReverse();
		}
	}

	public void onClickButton() {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
		if(m_rockPaperScissors) {
			m_rockPaperScissors.Select(this);
		}
	}

}
