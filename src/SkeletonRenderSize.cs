/*
 * Measures a Spine model's rendered width and center offset and turns them into a trigger
 * CircleCollider2D plus world-space left, center and right x positions. SetInfo takes the size
 * either from the skeleton's renderer bounds or back from an existing collider. SetScale then
 * scales the stored size and offset and updates the collider to match.
 */
using UnityEngine;

public class SkeletonRenderSize : MonoBehaviour {

	public float modelHalfSize;
	public Vector3 modelScale = Vector3.zero;
	public Vector2 modelOffset = Vector2.zero;
	private bool m_isflip = false;

	private CircleCollider2D m_collider = null;

	protected Transform m_cachedTransform;

	public float leftXPos
	{
		get
		{
			return cachedTransform.position.x + modelOffset.x - modelHalfSize;
		}
	}

	public float rightXPos
	{
		get
		{
			return cachedTransform.position.x + modelOffset.x + modelHalfSize;
		}
	}

	public float centerXPos
	{
		get
		{
			return cachedTransform.position.x + modelOffset.x;
		}
	}

	public Transform cachedTransform
	{
		get
		{
			if (m_cachedTransform == null) m_cachedTransform = transform;
			return m_cachedTransform;
		}
	}

	/// <summary>
	/// The offset is the bounds center minus the object's position, lowered by 0.1. The collider is
	/// created and sized only while m_collider is still unset, so later calls refresh the size
	/// fields but not the collider.
	/// </summary>
	public void SetInfo(Spine.Unity.SkeletonAnimation modelSkeleton)
	{
		modelScale.x = modelSkeleton.GetComponent<Renderer>().bounds.size.x;
		modelScale.y = modelSkeleton.GetComponent<Renderer>().bounds.size.y;
		modelScale.z = 1;
		modelHalfSize = modelScale.x / 2;
		modelOffset = modelSkeleton.GetComponent<Renderer>().bounds.center - modelSkeleton.transform.position;
		modelOffset.y = modelOffset.y - .1f;
		if (m_collider == null)
		{
			m_collider = GetComponent<CircleCollider2D>();
			if (m_collider == null)
			{
				m_collider = gameObject.AddComponent<CircleCollider2D>();
				m_collider.isTrigger = true;
			}
			m_collider.offset = modelOffset;
			// The radius is 80% of the half width: bounds 2 wide give a half size of 1 and a
			// radius of 0.8.
			m_collider.radius = modelSkeleton.GetComponent<Renderer>().bounds.size.x / 2 * .8f;
		}
	}
	public void SetInfo(CircleCollider2D collider)
	{
		// This reverses the 0.8 factor above: a radius of 0.8 gives a width of 2 and a half size
		// of 1.
		modelScale.x = collider.radius * 2 / .8f;
		modelScale.z = 1;
		modelHalfSize = modelScale.x / 2;
		modelOffset = collider.offset;
	}

	/// <summary>
	/// Scaling is cumulative: calling SetScale(2) twice leaves the size at four times the measured
	/// size. The offset's x is mirrored whenever isFlip differs from m_isflip, and the collider
	/// radius is set back to 80% of the new half size.
	/// </summary>
	public void SetScale(float scale, bool isFlip = false)
	{
		if (isFlip != m_isflip)
		{
			modelOffset.x *= -1;
			m_isflip = isFlip;
		}
		modelScale = modelScale * scale;
		modelOffset = modelOffset * scale;
		modelHalfSize = modelScale.x / 2;
		if (m_collider == null)
		{
			m_collider = GetComponent<CircleCollider2D>();
		}
		if (m_collider != null)
		{
			m_collider.offset = modelOffset;
			m_collider.radius = modelHalfSize * .8f;
		}
	}
}
