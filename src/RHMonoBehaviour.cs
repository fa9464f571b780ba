/*
 * Base MonoBehaviour that stores its own Transform and GameObject on first access, so later reads
 * return the stored reference; subclasses may replace either through the protected setters.
 */
using UnityEngine;

public class RHMonoBehaviour: MonoBehaviour
{
    protected Transform m_cacheTransform;
    public Transform cacheTransform
    {
        get
        {
            if(null == m_cacheTransform)
                m_cacheTransform = this.transform;
            return m_cacheTransform;
        }
        protected set
        {
            m_cacheTransform = value;
        }
    }

    protected GameObject m_cacheGameObject;
    public GameObject cacheGameObject
    {
        get
        {
            if (null == m_cacheGameObject) {
                m_cacheGameObject = this.gameObject;
            }
            return m_cacheGameObject;
        }
        protected set
        {
            m_cacheGameObject = value;
        }
    }
}
