/*
 * Shows a fruit item's enchant ring. Awake instantiates a max-enchant particle prefab under this
 * object. Show picks a ring texture by enchant level in steps of ten, turns the particle on only
 * at enchant 30, and applies one depth to the particle renderer and the panel before activating
 * the object.
 */
using UnityEngine;

public class EAFruitItemEnchantEffectUI : MonoBehaviour
{
    private Transform m_cacheTransform;
    private GameObject m_cacheGameObject;

    public new Transform    cacheTransform
    {
        get
        {
            if (!m_cacheTransform)
                m_cacheTransform = transform;

            return m_cacheTransform;
        }
        protected set { m_cacheTransform = value; }
    }

    public new GameObject cacheGameObject
    {
        get
        {
            if (!m_cacheGameObject)
                m_cacheGameObject = gameObject;

            return m_cacheGameObject;
        }
        protected set { m_cacheGameObject = value; }
    }

    public ParticleSystem m_maxParticle;

    public UIPanel m_panel;
    public UITexture m_texture;

	// Use this for initialization
    void Awake()
    {
        GameObject effect = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EAAnimalMaxEnchantParticle");

        if (effect)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(effect);

            // Zero local position and unit scale put the particle at this object's origin at its
            // own size.
            obj.transform.parent = cacheTransform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            // Stays null if the prefab failed to load or has no ParticleSystem; Show then skips
            // the particle.
            m_maxParticle = obj.GetComponent<ParticleSystem>();
        }
    }

    public void Show(int enchant, int depth)
    {
        if(m_texture)
        {
            // Example: enchant 27 gives Floor(2.7) * 10 = 20, loading fruit_circle_20; enchant 9
            // loads fruit_circle_0.
            m_texture.mainTexture = ResourcesManager.LoadAsset<Texture2D>(
                AssetManager.AssetBundleType.Texture,
                string.Format("UITexture/FruitItem/Effect/fruit_circle_{0}", Mathf.Floor(enchant / 10f) * 10f));
        }

        if(m_maxParticle)
        {
            m_maxParticle.gameObject.SetActive(30 == enchant);

            Renderer renderer = m_maxParticle.GetComponent<Renderer>();
            if (renderer)
            {
                renderer.sortingOrder = depth;
            }
        }

        if(m_panel)
        {
            m_panel.sortingOrder = depth;
            m_panel.depth = depth;
        }

        cacheGameObject.SetActive(true);
    }
}
