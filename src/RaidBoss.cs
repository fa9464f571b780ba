/*
 * Runs one raid boss on screen. Show stores the boss data, loads the Spine skeleton for its model
 * and skin, pre-builds five pooled damage labels and raises the front panel. Reset then sets
 * currentHP from the data. The attack and hit methods swap Spine animations and then return to
 * looping idle. GetDamage computes a hit value for the caller, and AddHp applies it, shows a
 * damage label and starts a short red flash that Update plays out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Spine.Unity;
using Spine;

public class RaidBoss : MonoBehaviour
{
	/// <summary>
	/// Half the flash length: the colour fades toward red over 0.1 s and back over the next 0.1 s.
	/// </summary>
	const float COLOR_HALF_TIME = 0.1f;

	#region Properties

	Transform m_cacheTransform;
	public Transform cacheTransform
	{
		get
		{
			if (!m_cacheTransform)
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
			if (!m_cacheGameObject)
				m_cacheGameObject = gameObject;
			
			return m_cacheGameObject;
		}
		protected set
		{
			m_cacheGameObject = value;
		}
	}

	public float currentHP	{ get; protected set; }

	#endregion

	#region Public Values

	public SkeletonAnimation m_spine;
	public GameObject m_damageUIItem;
	public UIPanel m_frontPanel;

	#endregion

	#region Value

	EARaidBossData m_bossData;
	public EARaidBossData Data
	{
		get
		{
			return m_bossData;
		}
	}

	/// <summary>
	/// Flash state shared by PlayAnimalRedColorAnimation, which restarts it, and Update, which
	/// advances it each frame.
	/// </summary>
	bool m_isRedColor			= false;
	float m_elapsedTime			= 0.0f;

	/// <summary>
	/// Pool of damage labels. Labels not in Play status are reused, and the pool grows when every
	/// label is busy.
	/// </summary>
	List<EADamageUI> m_damageUIs	= new List<EADamageUI>();

	#endregion

	 #region Methods

	public void Show(EARaidBossData bossData)
	{
		m_bossData = bossData;

		if(m_spine)
		{
			// The asset path is built from the model, as in RaidBoss/<Model>/SkeletonData. The
			// skin name is set before Initialize so that Initialize applies it.
			m_spine.skeletonDataAsset = ResourcesManager.LoadAsset<SkeletonDataAsset>(AssetManager.AssetBundleType.None, string.Format("RaidBoss/{0}/SkeletonData", bossData.Model));
			m_spine.initialSkinName = bossData.Skin;
			m_spine.Initialize(true);
			m_spine.state.ClearTracks();
			m_spine.state.SetAnimation(0, "idle", true);
		}

		// create DamageUI
		if(m_damageUIItem)
		{
			// Five labels are created up front, and showDamageUI adds more on demand.
			for(int i = 0; i < 5; i++)
				createDamageUI();
		}

		if(m_frontPanel)
		{
			// Set one above RaidManager.DEFAULT_BOSS_DEPTH, the same depth createDamageUI gives
			// each label under this panel.
			m_frontPanel.sortingOrder = RaidManager.DEFAULT_BOSS_DEPTH + 1;
			m_frontPanel.depth = m_frontPanel.sortingOrder;
		}
	}

	public void Hide()
	{
		if(m_spine)
		{
			m_spine.gameObject.SetActive(false);
		}
	}

	public void AttackNormal(Action finishedCallback)
	{
		if(m_spine)
		{
			m_spine.Initialize(true);
			m_spine.state.ClearTracks();
			m_spine.state.SetAnimation(0, "attack", false);
			// When attack ends the boss returns to looping idle. The caller's callback fires on
			// the animation's hit event, not at the end of the animation.
			m_spine.state.End += (state, trackIndex) =>
			{
				m_spine.Initialize(true);
				m_spine.state.ClearTracks();
				m_spine.state.SetAnimation(0, "idle", true);
			};
			m_spine.state.Event += (state, trackIndex, e) =>
			{
				if(e.ToString().Equals("hit"))
				{
					if(null != finishedCallback)
						finishedCallback();
				}
			};
		}

		// Data must already be set by Show. Bosses with id 5 or below share the dragon sound, and
		// others use a name built from model and skin, as in boss_attack_<Model>_<Skin>.
		if(5 >= Data.id)
			SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "boss_attack_dragon");
		else
			SoundManager.instance.PlaySound(SoundManager.SoundType.effect, string.Format("boss_attack_{0}_{1}", Data.Model, Data.Skin));
	}

	public void AttackSkill(Action finishedCallback)
	{
		if(m_spine)
		{
			m_spine.Initialize(true);
			m_spine.state.ClearTracks();
			m_spine.state.SetAnimation(0, "skill", false);
			m_spine.state.End += (state, trackIndex) =>
			{
				m_spine.Initialize(true);
				m_spine.state.ClearTracks();
				m_spine.state.SetAnimation(0, "idle", true);
			};
			m_spine.state.Event += (state, trackIndex, e) =>
			{
				if(e.ToString().Equals("hit"))
				{
					if(null != finishedCallback)
						finishedCallback();
				}
			};
		}

		// Uses the same id rule as AttackNormal, but picks the voice sounds.
		if(5 >= Data.id)
			SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "boss_voice_dragon");
		else
			SoundManager.instance.PlaySound(SoundManager.SoundType.effect, string.Format("boss_voice_{0}_{1}", Data.Model, Data.Skin));
	}

	public void HitAnimation()
	{		
		if(m_spine)
		{
			m_spine.Initialize(true);
			m_spine.state.ClearTracks();
			// Plays hit once and then returns to idle. Unlike the attack methods, it takes no
			// callback.
			m_spine.state.SetAnimation(0, "hit", false);
			m_spine.state.End += (state, trackIndex) =>
			{
				m_spine.Initialize(true);
				m_spine.state.ClearTracks();
				m_spine.state.SetAnimation(0, "idle", true);
			};
		}
	}

	public void Reset()
	{
		// Until Show has supplied data there is nothing to reset.
		if(null == m_bossData)
			return;

		// Restores full HP and shows again the skeleton that Hide turned off.
		currentHP = m_bossData.HP;
		if(m_spine)
		{
			m_spine.gameObject.SetActive(true);

			m_spine.state.SetAnimation(0, "idle", true);
		}
	}

	public void GetDamage(float damage, EAAnimalData.UnitType unitType, float defence, bool setCritical, Action<bool, float> callback)
	{
		// The steps run in order: a random 80–100% roll, the defence reduction by
		// EAUser.CalculationDamage, a critical ×1.5, a type advantage ×1.1, then a floor of 1. For
		// example, a post-defence 40 that crits and has the advantage becomes 40 × 1.5 × 1.1 = 66.
		// The result only goes to callback, and HP is not touched here.
		damage *= UnityEngine.Random.Range(0.8f, 1.0f);
		damage = EAUser.CalculationDamage(damage, defence);

		bool isCri = false;

		float rnd = UnityEngine.Random.Range(0f, 1.0f);
		isCri = rnd < Data.Critical;
		// A failed roll still counts as a critical when setCritical is true. A successful roll
		// ignores setCritical.
		isCri = isCri ? true : setCritical;
		if(isCri)
			damage *= 1.5f;

		EAIncompatibleData incom = null;
		incom = EAIncompatibleTable.GetData(this.Data.unitType);

		// incom is tested through its implicit bool conversion, and when that is false the 1.1
		// bonus is skipped.
		if(incom && incom.isStrengthUnitType(unitType))
			damage *= 1.1f;
		
		damage = Mathf.Max(1f, damage);

		if(null != callback)
			callback(isCri, damage);
	}

	public void AddHp(float v, bool isCritical, Action deathCallback)
	{
		// Hits on a boss at 0 HP are ignored, so deathCallback fires once per Reset, and AddHp
		// does nothing before the first Reset.
		if(0f < currentHP)
		{
			currentHP = Mathf.Max(0, currentHP - v);
			
			// The label shows the damage negated and truncated to an int, so v = 12.7 shows -12.
			StartCoroutine(_showDamageUI((int)(-v), isCritical, 1));
			
			PlayAnimalRedColorAnimation();

			if(0 >= currentHP)
			{
				if(null != deathCallback)
					deathCallback();
			}
		}
	}

	void Update()
	{
		// spot
		if(m_spine && m_isRedColor)
		{
			m_elapsedTime += Time.deltaTime;
			float tmpColorValue = 0.0f;
			if(COLOR_HALF_TIME > m_elapsedTime)
			{
				// For example, at 0.05 s the value is 0.5, giving colour (1, 0.5, 0.5). At 0.1 s
				// it reaches 0, which is pure red, and it climbs back toward 1 by 0.2 s.
				tmpColorValue = 1.0f - (m_elapsedTime * 1.0f) / COLOR_HALF_TIME;
			}
			else
			{
				tmpColorValue = (m_elapsedTime - COLOR_HALF_TIME) * 1.0f / COLOR_HALF_TIME;
			}
			
			m_spine.skeleton.SetColor (new Color(1.0f, Mathf.Min(1.0f, Mathf.Max(0.0f, tmpColorValue)), Mathf.Min(1.0f, Mathf.Max(0.0f, tmpColorValue))));
			
			// On the frame that passes 0.2 s the value exceeds 1 and is clamped to 1, so the
			// skeleton is back to white when the flash stops.
			if (0.2f < m_elapsedTime)
				m_isRedColor = false;
		}
		
	}
	
	public void PlayAnimalRedColorAnimation()
	{
		// A call during a flash resets the timer, so the fade starts again from white rather than
		// stacking.
		m_elapsedTime			= 0.0f;
		if(false == m_isRedColor)
			m_isRedColor		= true;
	}

	IEnumerator _showDamageUI(int damage, bool isCritical, int hitCount)
	{
		int count = 0;
		while(count < hitCount)
		{
			showDamageUI(damage, isCritical);
			// The delay shrinks as hitCount grows: one hit waits 0.46 s. AddHp always passes 1, so
			// it shows a single label.
			yield return new WaitForSeconds(0.5f - (hitCount * 0.04f));
			count ++;
		}
	}

	void showDamageUI(int damage, bool isCritical)
	{
		for(int i = 0; i < m_damageUIs.Count; i++)
		{
			// Reuses the first label that is not playing. If every label is playing, a new one is
			// created and the search runs again.
			if(EADamageUI.Status.Play == m_damageUIs[i].status)
				continue;
			
			AttackData attackData = new AttackData(damage, 
			                                       isCritical, 
			                                       1, 
			                                       EAAnimalData.UnitType.None, 
			                                       false, 
			                                       false, 
			                                       true, 
			                                       true, 
			                                       false, 
			                                       true);
			                                       
			
			m_damageUIs[i].Show(attackData, Vector3.zero);
			
			return;
		}

		createDamageUI();
		showDamageUI(damage, isCritical);
	}

	void createDamageUI()
	{
		// The label is parented under the front panel at unit scale and left inactive. Only
		// objects that have an EADamageUI join the pool.
		GameObject damageUIObj = Instantiate<GameObject>(m_damageUIItem);
		damageUIObj.transform.parent = m_frontPanel.cachedTransform;
		damageUIObj.transform.localScale = Vector3.one;

		EADamageUI tmpDamageUI = damageUIObj.GetComponent<EADamageUI>();
		if(tmpDamageUI)
		{
			tmpDamageUI.SetDepth(RaidManager.DEFAULT_BOSS_DEPTH + 1);
			m_damageUIs.Add(tmpDamageUI);
		}
		damageUIObj.SetActive(false);
	}

	#endregion
}
