/*
 * A component that holds an EAAnimal reference along with a lazily cached Transform and
 * GameObject. Each cache refills from the component if Unity reports the cached object as
 * destroyed.
 */
using UnityEngine;

public class RaidAnimal : MonoBehaviour {

	#region Properties

	Transform m_cacheTransform;
	public Transform cacheTransform
	{
		get
		{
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

	public EAAnimal m_animal;

	#endregion
}
