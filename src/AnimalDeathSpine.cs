/*
 * The death effect shown over a fallen animal or raid boss (prefab EA/AnimalDeathSpine). Show plays
 * its Spine animation once and calls back when the animation ends; Hide switches it off.
 */
using System;
using UnityEngine;
using Spine.Unity;

public class AnimalDeathSpine : MonoBehaviour
{
	Transform m_cacheTransform;
	public Transform cacheTransform
	{
		get
		{
			if(!m_cacheTransform)
				m_cacheTransform = transform;
			return m_cacheTransform;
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
	}

	public SkeletonAnimation m_spine;

	Action m_finishedCallback;

	public void SetDepth(int depth)
	{
		if(m_spine)
		{
			var meshRenderer = m_spine.GetComponent<MeshRenderer>();
			if(meshRenderer)
				meshRenderer.sortingOrder = depth;
		}
	}

	public void Show(Action finishedCallback)
	{
		cacheGameObject.SetActive(true);
		if(m_spine)
		{
			m_finishedCallback = null;
			m_spine.state.End -= OnEnd;
			m_spine.state.End += OnEnd;
			m_spine.state.SetAnimation(0, "animation", false);
			m_finishedCallback = finishedCallback;
		}
		else if(finishedCallback != null)
		{
			finishedCallback();
		}
	}

	void OnEnd(Spine.AnimationState state, int trackIndex)
	{
		Action callback = m_finishedCallback;
		m_finishedCallback = null;
		if(callback != null)
			callback();
	}

	public void Hide()
	{
		m_finishedCallback = null;
		cacheGameObject.SetActive(false);
	}
}
