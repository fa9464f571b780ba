/*
 * Gives other scripts one place to reach a button's UIButton, its label and its two sprites. It
 * also fetches its own Transform and GameObject on first use and caches them.
 */
using UnityEngine;

public class dhUILabelButton : MonoBehaviour
{
    private Transform m_cacheTransform;
    private GameObject m_cacheGameObject;

    public UIButton Button;
    public UILabel Label;
    public UISprite Sprite;
    public UISprite SelectSprite;

    public Transform cacheTransform
    {
        get
        {
            // Unity's bool test on Object also treats a destroyed reference as missing, so the
            // value is fetched again in that case.
            if (!m_cacheTransform)
            {
                m_cacheTransform = transform;
            }

            return m_cacheTransform;
        }

        protected set
        {
            m_cacheTransform = value;
        }
    }

    public GameObject cacheGameObject
    {
        get
        {
            if (!m_cacheGameObject)
            {
                m_cacheGameObject = gameObject;
            }

            return m_cacheGameObject;
        }

        protected set
        {
            m_cacheGameObject = value;
        }
    }
}
