/*
 * Keeps a pool of preloaded skill-effect instances for raid battles and plays them at a point on
 * request. Start builds the pool once through _createCacheEffect and _pushEffect, and Show borrows
 * any instance whose status is not Play. The Breathe skill is different: it has no pooled instance
 * and instead switches one shared particle system on for 0.8 seconds. Hide and HideAll stop only
 * the playing instances that belong to a given DuelAnimal.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidEffectManager : MonoBehaviour
{
	public Transform m_parent;
	public ParticleSystem m_breatheParticle;

	private Queue<System.Action>	m_finishedCallbacks = new Queue<System.Action>();
	/// <summary>
	/// Pool keyed by skill type. Any entry whose status is not Play is free to reuse, so an
	/// instance goes back into circulation without being removed or re-added.
	/// </summary>
	private Dictionary<EASkillData.SkillType,
						List<SkillEffect>> m_effects = new Dictionary<EASkillData.SkillType, List<SkillEffect>>();

	private void Start()
	{
		// Five instances each of ClawAttack, InstantDeath and Freeze let that many effects of one
		// type play at the same time. The pool never grows after Start.
		for (var i = 0; i < 5; ++i)
		{
			_createCacheEffect(EASkillData.SkillType.ClawAttack);
		}

		for (var i = 0; i < 5; ++i)
		{
			_createCacheEffect(EASkillData.SkillType.InstantDeath);
		}
		for (var i = 0; i < 5; ++i)
		{
			_createCacheEffect(EASkillData.SkillType.Freeze);
		}
		// Only one EnvoyOfDeath instance exists, so while it plays, a second request for that
		// skill finds no free entry.
		_createCacheEffect(EASkillData.SkillType.EnvoyOfDeath);
	}

	void endBreatheParticle()
	{
		if (m_breatheParticle)
		{
			m_breatheParticle.gameObject.SetActive(false);
		}

		System.Action finishedCallback = m_finishedCallbacks.Dequeue();
		if (finishedCallback != null)
		{
			finishedCallback();
		}
	}

	public void Show(EASkillData.SkillType skillType, int depth, Vector3 pt, System.Action finishedCallback, DuelAnimal duelAnimal = null)
	{
		// Each Breathe queues its callback and endBreatheParticle invokes them in turn. Other
		// skills hand theirs to their own effect.
		if (skillType == EASkillData.SkillType.Breathe)
		{
			m_finishedCallbacks.Enqueue(finishedCallback);

			if (m_breatheParticle)
			{
				m_breatheParticle.gameObject.SetActive(true);
			}

			// Invoke looks the method up by its string name, so renaming endBreatheParticle
			// silently stops the particle from switching off and the callback from running.
			Invoke ("endBreatheParticle", 0.8f);
		}
		else
		{
			// If every pooled instance of this type is playing, or the type was never preloaded,
			// nothing is shown and finishedCallback is not called.
			var effect = _getCacheEffect(skillType);
			if (effect)
			{
				effect.SetDepth(depth);
				effect.Show(pt, () => {
					if (finishedCallback != null) {
						finishedCallback();	
					}
				}, duelAnimal);
			}
		}
	}

	public void Hide(EASkillData.SkillType skillType, DuelAnimal duelAnimal)
	{
		if (m_effects.ContainsKey(skillType))
		{
			for (var i = 0; i < m_effects[skillType].Count; ++i)
			{
				// An instance is hidden only if it is currently playing and was started for this
				// same DuelAnimal, so effects on other combatants keep running.
				if (m_effects[skillType][i].status == SkillEffect.Status.Play && m_effects[skillType][i].duelAnimal == duelAnimal)
				{
					m_effects[skillType][i].Hide();
				}
			}
		}
	}

	public void HideAll(DuelAnimal duelAnimal)
	{
		foreach (var e in m_effects)
		{
			for (var i = 0; i < e.Value.Count; ++i)
			{
				if (e.Value[i].status == SkillEffect.Status.Play && e.Value[i].duelAnimal == duelAnimal)
				{
					e.Value[i].Hide();
				}
			}
		}
	}

	private void _pushEffect(SkillEffect skillEffect)
	{
		if (m_effects.ContainsKey(skillEffect.skillType))
		{
			m_effects[skillEffect.skillType].Add(skillEffect);
		}
		else 
		{
			var list = new List<SkillEffect>();
			list.Add(skillEffect);
			m_effects.Add(skillEffect.skillType, list);
		}
	}

	/// <summary>
	/// Scans the list in order and returns the first instance not in Play, so lower indexes are
	/// reused first.
	/// </summary>
	private SkillEffect _getCacheEffect(EASkillData.SkillType skillType)
	{
		if (m_effects.ContainsKey(skillType))
		{
			for (var i = 0; i < m_effects[skillType].Count; ++i)
			{
				if (m_effects[skillType][i].status != SkillEffect.Status.Play)
				{
					return m_effects[skillType][i];
				}
			}
		}
		return null;
	}

	private void _createCacheEffect(EASkillData.SkillType skillType)
	{
		var assetName = string.Empty;
		switch (skillType)
		{
		case EASkillData.SkillType.ClawAttack:
			assetName = "ClawSkillEffect";
			break;
		case EASkillData.SkillType.InstantDeath:
			assetName = "DeathSkillEffect";
			break;
		case EASkillData.SkillType.EnvoyOfDeath:
			assetName = "ReaperSkillEffect";
			break;
		case EASkillData.SkillType.Freeze:
			assetName = "FreezeSkillEffect";
			break;
		}

		var prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, string.Format("EA/Raid/{0}", assetName));
		if (prefab)
		{
			var go = Instantiate(prefab);
			go.transform.parent = m_parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			var effect = go.GetComponent<SkillEffect>();
			if (effect)
			{
				// 176 is only the starting depth. Show sets the caller's depth again before every
				// play.
				effect.SetDepth(176);
				_pushEffect(effect);
			}
		}
	}
}
