/*
 * Shows the ring graphic and max-level particle around an animal whose enchant level is 10 or
 * more. Awake spawns the particle from a prefab under this object, and Show picks the ring sprite,
 * toggles the particle and pushes the given depth into the particle and panel sorting orders.
 */
using UnityEngine;


public class EAAnimalEnchantEffectUI : MonoBehaviour
{
    #region cache game object

    private Transform m_cacheTransform;
    public new Transform cacheTransform
    {
        get
        {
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

    private GameObject m_cacheGameObject;
    public new GameObject cacheGameObject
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

    #endregion

    public ParticleSystem m_maxParticle;
    public UIPanel m_panel;
    public UISprite m_sprite;

    // Use this for initialization
    void Awake()
    {
        // If the prefab fails to load, m_maxParticle keeps whatever was assigned in the inspector.
        GameObject particlePrefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EAAnimalMaxEnchantParticle");
        if (particlePrefab)
        {
            GameObject particleClone = GameObject.Instantiate(particlePrefab);
            particleClone.transform.parent = cacheTransform;
            particleClone.transform.localPosition = Vector3.zero;
            particleClone.transform.localScale = Vector3.one;

            m_maxParticle = particleClone.GetComponent<ParticleSystem>();
        }
    }

    public void Show(int enchant, int depth)
    {
        if(10 <= enchant)
        {
            // Rounds down to a multiple of ten: enchant 27 gives 2.7, floored to 2, times 10, so
            // the sprite becomes circle_20.
            m_sprite.spriteName = string.Format("circle_{0}", Mathf.Floor(enchant / 10f) * 10);
        }
        if (m_maxParticle)
        {
            // The particle is active only at exactly the maximum enchant level.
            m_maxParticle.gameObject.SetActive(EAAnimalData.MAX_ANIMAL_ENCHANT == enchant);

            Renderer r = m_maxParticle.GetComponent<Renderer>();
            if (r)
            {
                r.sortingOrder = depth;
            }
        }

        if (m_panel)
        {
            m_panel.sortingOrder = depth;
            m_panel.depth = depth;
        }

        // Hidden below level 10; callers may override this active state afterwards.
        cacheGameObject.SetActive(10 <= enchant);
    }
}
