/*
 * Drives the on-screen figure of one EAAnimal in a duel. Show binds the animal, loads its Spine
 * skeleton, stacks its panels and popups at sorting depths taken from one base depth, and hooks
 * the animal's HP-change callback. From then on, HP changes come back through that callback to
 * refresh the HP bar, play damage popups from a reusable pool, and start the red flash that Update
 * plays. Moves, attack lunges and loops all share the one root position tween, so each call
 * replaces the previous finish callback. Turn advances the debuff list and reports each debuff
 * that ends through FinishedDebufferCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class DuelAnimal : MonoBehaviour
{
    private const float COLOR_HALF_TIME = 0.1f;

	private Transform m_cacheTransform;
	public Transform cacheTransform {
		get {
			if (!m_cacheTransform) {
				m_cacheTransform = transform;
			}
			return m_cacheTransform;
		}
		protected set {
			m_cacheTransform = value;
		}
	}

	private GameObject m_cacheGameObject;
	public GameObject cacheGameObject {
		get {
			if (!m_cacheGameObject) {
				m_cacheGameObject = gameObject;
			}
			return m_cacheGameObject;
		}
		protected set {
			m_cacheGameObject = value;
		}
	}

	public enum Status
	{
		Show,
		Hide,
		None
	}
	/// <summary>
	/// Stays None until the first ShowAnimal or HideAnimal call.
	/// </summary>
	public Status status = Status.None;

	public SkeletonAnimation m_spine;
	public UIProgressBar m_hpProgresBar;
	public UILabel m_nameLabel;
	public UILabel m_hpLabel;
	public UIPanel m_infoPanel;
	public UIPanel m_frontPanel;
	public dhTweenPosition m_rootDhTweenPosition;
	public GameObject m_damageUIItem;
	/// <summary>
	/// A popup is reused whenever it is not in the Play state; the code only adds entries and never
	/// removes them.
	/// </summary>
	List<EADamageUI> m_damageUIs = new List<EADamageUI >();
	public EAAnimal Animal;
	public GameObject m_animalLayer;
	public EAAnimalEnchantEffectUI m_enchantEffectUI;

	public FruitItemAnimalObject[] m_fruitItemObjects;

	[Header("Speech")]
	public UILabel m_speechLabel;
	public dhTweenPosition m_speechTweenPosition;
	public TweenAlpha m_speechTweenAlpha;
	public GameObject m_speechObject;

	BoxCollider2D m_boxCollider;

	bool isFlip;

	AnimalSurprise m_animalSurprise;

	int m_depth;
	public int Depth {
		get {
			return m_depth;
		}
	}

	#region public method 
	/// <summary>
	/// Animal must be assigned before Refresh and the HP callback run. The collider must exist
	/// before the info panel, the popups and the fruit items are placed. When isResetInstant is
	/// false, the animal keeps its current state.
	/// </summary>
	public void Show( EAAnimal animal, bool isFlip, int depth, bool isResetInstant = true )
	{
		Animal = animal;
		this.isFlip = isFlip;
		this.m_depth = depth;
		if (isResetInstant) {
			Animal.ResetInstant ();
		}
		cacheGameObject.SetActive (true);
		ShowAnimal ();


		if (m_nameLabel) {
			if (animal.unitType == EAAnimal.UnitType.My || animal.unitType == EAAnimal.UnitType.VsEnemy) {
				// For example, enchant 3 on a unit named Fox gives "+3 Fox".
				m_nameLabel.text = string.Format ("+{0} {1}", animal.enchant, Animal.Data.name);
			} else {
				m_nameLabel.text = Animal.Data.name;
			}
		}

		Refresh ();

		if (m_spine) {
			m_spine.skeletonDataAsset = ResourcesManager.LoadAsset<SkeletonDataAsset> (AssetManager.AssetBundleType.None, string.Format ("Animal/{0}/SkeletonData", animal.Data.Model));
			m_spine.initialSkinName = animal.Data.Skin;
			m_spine.Initialize (true);

			m_spine.state.ClearTracks ();
			// Falls back to the looping idle animation when the skeleton has no walk animation.
			if (m_spine.state.Data.SkeletonData.FindAnimation ("walk") == null) {
				m_spine.state.SetAnimation (0, "idle", true);
			} else {
				m_spine.state.SetAnimation (0, "walk", true);
			}

			m_spine.transform.localRotation = new Quaternion (m_spine.transform.localRotation.x, isFlip ? 180 : 0, m_spine.transform.localRotation.z, m_spine.transform.localRotation.w);
			setZOrder (depth);
			// Destroying the collider from an earlier Show keeps repeated Show calls from stacking
			// colliders. The new collider's offset and size then position the other UI.
			if (m_boxCollider) {
				Destroy (m_boxCollider);
				m_boxCollider = null;
			}
			m_boxCollider = m_spine.gameObject.AddComponent<BoxCollider2D> ();
		}

		// Layering above the base depth: skeleton +1, fruit items +2, front panel +3, damage
		// popups +4, info panel +5.
		if (m_infoPanel) {
			m_infoPanel.sortingOrder = depth + 5;
			m_infoPanel.depth = depth + 5;
			if (m_boxCollider) {

				bool isBirdAnimal = animal.Data.Model.Equals ("crane") || animal.Data.Model.Equals ("eagle") || animal.Data.Model.Equals ("owl");
				// Example with collider offset.y 50 and size.y 200: crane, eagle and owl give 50 +
				// 50 = 100, and others give 50 + 100 + 10 = 160. Both results are then capped at
				// 420.
				float posY = isBirdAnimal ? m_boxCollider.offset.y + m_boxCollider.size.y * 0.25f : m_boxCollider.offset.y + m_boxCollider.size.y * 0.5f + 10f;
				m_infoPanel.transform.localPosition = new Vector3( m_infoPanel.transform.localPosition.x, Mathf.Min( posY, 420f ), m_infoPanel.transform.localPosition.z );
			}
		}
			
		if (m_frontPanel) {
			m_frontPanel.sortingOrder = depth + 3;
			m_frontPanel.depth = depth + 3;
		}

		//damageui生成
		if (m_damageUIItem) {
			// Each Show call adds five more popups, so calling Show again grows the pool.
			for (int i = 0; i < 5; i++) {
				createDamageUI ();
			}
		}
		for (int i = 0; i < m_damageUIs.Count; i++) {
			m_damageUIs [i].gameObject.SetActive (false);
		}
		// Plain assignment, so only the most recent DuelAnimal bound to this animal gets its HP
		// changes.
		Animal.ChangeHpCallback = delegate (AttackData attackData) {
			Refresh ();


			if (0f < attackData.Damage) {
                Debug.Log(string.Format("HpAbsorption: {0}", attackData.Damage));
            }
			if (attackData.isAnimation) {
				StartCoroutine (_showDamageUI(attackData));
			}
            // The red flash plays only while the animal still has HP left.
            if (0f < Animal.CurrentHP) {
                PlayAnimalRedColorAnimation();
            }
		};

		if (m_enchantEffectUI) {
			m_enchantEffectUI.Show (animal.enchant, depth);
		}

		for (int i = 0; i < m_fruitItemObjects.Length; i++) {
			// Slot i uses width 200 when there is no collider, which happens when m_spine is
			// unset.
			m_fruitItemObjects [i].Show (animal.GetEquipFruitItem (i), m_depth +2, m_depth, null != m_boxCollider ? m_boxCollider.size.x : 200f, i);
		}

		if (m_speechLabel) {
			m_speechLabel.text = animal.Data.descript;
		}
	}

    /// <summary>
    /// Spaces the hits 0.5 − 0.04 × HitCount seconds apart. For example, 3 hits show three popups
    /// 0.38 s apart.
    /// </summary>
    private IEnumerator _showDamageUI(AttackData attackData)
    {
        for (int i = 0; i < attackData.HitCount; i++) {
			showDamageUI (attackData);
			yield return new WaitForSeconds (0.5f - attackData.HitCount * 0.04f);
		}
    }

    /// <summary>
    /// The flash lasts 0.2 s. Green and blue fall from 1 to 0 over the first 0.1 s and rise back
    /// over the next 0.1 s, while red stays at 1. At 0.05 s the color is (1, 0.5, 0.5). Clamping
    /// makes the last frame white.
    /// </summary>
    private void Update()
    {
        if (m_spine && m_isRedColor)
        {
            m_elapsedTime += Time.deltaTime;
            float value = 0f;
            if (COLOR_HALF_TIME > m_elapsedTime)
            {
                value = 1f - (m_elapsedTime * 1f / COLOR_HALF_TIME);
            }
            else
            {
                value = (m_elapsedTime - COLOR_HALF_TIME) * 1f / COLOR_HALF_TIME;
            }
            m_spine.skeleton.SetColor(new Color(1f, Mathf.Min(1f, Mathf.Max(0f, value)), Mathf.Min(1f, Mathf.Max(0f, value))));

            if (0.2f < m_elapsedTime)
            {
                m_isRedColor = false;
            }
        }
    }

    private bool m_isRedColor;
    private float m_elapsedTime;

    /// <summary>
    /// Resetting the elapsed time restarts a flash that is already running from the white start of
    /// its cycle.
    /// </summary>
    public void PlayAnimalRedColorAnimation()
    {
        m_elapsedTime = 0f;
        if (false == m_isRedColor)
        {
            m_isRedColor = true;
        }
    }

	public void Refresh()
	{
		if (m_hpLabel) {
			// For example, 12.345 HP of 40 shows "12.3/40.0".
			m_hpLabel.text = string.Format ("{0:#0.0}/{1:#0.0}", Animal.CurrentHP, Animal.hp);
		}
		if (m_hpProgresBar) {
			m_hpProgresBar.Set (Animal.CurrentHP / Animal.hp, true);
		}
	}

	public void setZOrder( int order )
	{
		if( m_spine ){
			MeshRenderer meshRenderer = m_spine.GetComponent<MeshRenderer> ();
			if (meshRenderer) {
				meshRenderer.sortingOrder = order + 1;
			}
		}
	}

	public void ShowAnimal()
	{
		if (m_animalLayer) {
			m_animalLayer.SetActive (true);
		}
		status = Status.Show;
	}
		
	public void HideAnimal()
	{
		if (m_animalLayer) {
			m_animalLayer.SetActive (false);
		}
		status = Status.Hide;
	}

	/// <summary>
	/// Needs the collider from Show. A popup sits 20% of the collider height above its offset, so
	/// offset 50 and size 200 give y 90. When every popup is busy, the code builds one more and
	/// retries.
	/// </summary>
	void showDamageUI( AttackData attackData )
	{
		//フリーを探す
		for (int i = 0; i < m_damageUIs.Count; i++) {
			if (m_damageUIs [i].status != EADamageUI.Status.Play) {
				m_damageUIs [i].Show(attackData, new Vector3( 0f, m_boxCollider.offset.y + m_boxCollider.size.y * 0.2f, 0f ));
				return;
			}
		}
		//なければ作る
		createDamageUI();
		showDamageUI (attackData);
	}

	/// <summary>
	/// Setting Transform.parent keeps the world scale, so localScale is reset afterwards. An
	/// instance without EADamageUI is created but never tracked.
	/// </summary>
	void createDamageUI()
	{
		var damageUIObject = Instantiate (m_damageUIItem);
		damageUIObject.transform.parent = m_frontPanel.cachedTransform;
		damageUIObject.transform.localScale = Vector3.one;
		EADamageUI damageUI = damageUIObject.GetComponent<EADamageUI> ();
		if (damageUI) {
			damageUI.SetDepth (m_depth + 4);
			m_damageUIs.Add (damageUI);
		}
	}

	/// <summary>
	/// Replaces any earlier finish callback on the shared tween. A null callback still plays the
	/// move.
	/// </summary>
	public void Move( Vector3 pt, float duration, Action callback )
	{
		if (m_rootDhTweenPosition) {
			m_rootDhTweenPosition.duration = duration;
			m_rootDhTweenPosition.from = cacheTransform.localPosition;
			m_rootDhTweenPosition.to = pt;
			m_rootDhTweenPosition.Play();
			m_rootDhTweenPosition.finishCallback = delegate() {
				if (callback != null) {
					callback ();
				}
			};
		}
	}

	public void Attack() 
	{
		if (Animal) {
			Animal.Attack ();
		}
		AttackAnimation ();
	}

	/// <summary>
	/// Lunges 100 units toward the facing side (−100 when flipped) over 0.1 s, then reverses back.
	/// The finish callback is cleared first, so finishing the reverse does not start another
	/// reverse.
	/// </summary>
	public void AttackAnimation()
	{
		if (m_rootDhTweenPosition) {
			m_rootDhTweenPosition.duration = COLOR_HALF_TIME;
			m_rootDhTweenPosition.from = cacheTransform.localPosition;

			Vector3 pt = cacheTransform.localPosition;
			pt.x += isFlip ? -100 : 100;
			m_rootDhTweenPosition.to = pt;
			m_rootDhTweenPosition.Play();
			m_rootDhTweenPosition.finishCallback = delegate () {
				m_rootDhTweenPosition.finishCallback = null;
				m_rootDhTweenPosition.Reverse();
			};
		}
	}

	/// <summary>
	/// Moves by intervalPt over duration and then goes back once. Clearing the callback stops it
	/// from repeating.
	/// </summary>
	public void LoopAnimation( float duration, Vector3 intervalPt )
	{
		if (m_rootDhTweenPosition) {
			m_rootDhTweenPosition.duration = duration;
			m_rootDhTweenPosition.from = cacheTransform.localPosition;
			Vector3 pt = cacheTransform.localPosition + intervalPt;
			m_rootDhTweenPosition.to = pt;
			m_rootDhTweenPosition.Play();
			m_rootDhTweenPosition.finishCallback = delegate () {
				m_rootDhTweenPosition.finishCallback = null;
				m_rootDhTweenPosition.Reverse();
			};
		}		
	}

	/// <summary>
	/// Restores the skeleton's normal speed and resumes the fruit items that StopAnimation paused.
	/// </summary>
	public void IdleAnimation()
	{
		if (m_spine) {
			m_spine.timeScale = 1f;
		}
		for (int i = 0; i < m_fruitItemObjects.Length; i++) {
			m_fruitItemObjects [i].Resume ();
		}
	}

	/// <summary>
	/// A time scale of zero freezes the skeleton in its current pose.
	/// </summary>
	public void StopAnimation()
	{
		if (m_spine) {
			m_spine.timeScale = 0f;
		}
		for (int i = 0; i < m_fruitItemObjects.Length; i++) {
			m_fruitItemObjects [i].Pause ();
		}		
	}

	List<DebufferData> m_debuffers = new List<DebufferData>();
	/// <summary>
	/// Walks the list backward so that a Remove inside the completion delegate does not skip
	/// entries. The callback runs before removal, so isDebuffer still sees that debuff during the
	/// callback.
	/// </summary>
	public void Turn()
	{
		for (int i = m_debuffers.Count - 1; i >= 0; i--) {
			DebufferData debuffer = m_debuffers [i];
			debuffer.Turn (delegate() {
				if( null != FinishedDebufferCallback ){
					FinishedDebufferCallback( debuffer ,this);
				}
				m_debuffers.Remove (debuffer);
			});
		}
	}

	/// <summary>
	/// Duplicates are allowed, so the same skill added twice is tracked twice.
	/// </summary>
	public void Debuffer( EASkillData skillData )
	{
		m_debuffers.Add (new DebufferData (skillData));
	}

	public bool isDebuffer( EASkillData.SkillType skillType )
	{
		for (int i = 0; i < m_debuffers.Count; i++) {
			if (m_debuffers [i].skillData.skillType == skillType) {
				return true;
			}
		}

		return false;
	}

	public Action<DebufferData, DuelAnimal> FinishedDebufferCallback;

	/// <summary>
	/// The bubble rises from y 15 to y 65 in 0.2 s. Invoke finds HideSpeech by its name string, so
	/// renaming that method stops the auto hide after 0.8 s.
	/// </summary>
	public void ShowSpeech(bool isAutoHide = true)
	{
		if (m_speechObject) {
			m_speechObject.SetActive (true);
		}
		if (m_speechTweenAlpha) {
			m_speechTweenAlpha.PlayForward ();
		}
		if (m_speechTweenPosition) {
			m_speechTweenPosition.transform.localPosition = (new Vector3 (-22f, 15f, 0f));
			m_speechTweenPosition.from = new Vector3 (-22f, 15f, 0f);
			m_speechTweenPosition.to = new Vector3 (-22f, 65f, 0f);
			m_speechTweenPosition.duration = .2f;
			m_speechTweenPosition.Play ();
		}
		if (isAutoHide) {
			this.Invoke ("HideSpeech", 0.8f);
		}
	}

	/// <summary>
	/// Cancelling the pending Invoke keeps a manual hide from running twice. The bubble fades while
	/// rising from 65 to 90.6, and m_speechObject stays active.
	/// </summary>
	public void HideSpeech()
	{
		if (IsInvoking ("HideSpeech")) {
			CancelInvoke ("HideSpeech");
		}
		if (m_speechTweenAlpha) {
			m_speechTweenAlpha.PlayReverse ();
		}
		if (m_speechTweenPosition) {
			m_speechTweenPosition.from = new Vector3 (-22f, 65f, 0f);
			m_speechTweenPosition.to = new Vector3 (-22f, 90.6f, 0f);
			m_speechTweenPosition.duration = .2f;
			m_speechTweenPosition.Play ();
		}
	}
	#endregion
}
