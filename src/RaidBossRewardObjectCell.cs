/*
 * Shows one raid reward slot as a fruit item icon, gold or godstone by switching child objects
 * from its arguments. It activates itself on every call.
 */
using UnityEngine;

public class RaidBossRewardObjectCell : MonoBehaviour
{
    public UISprite m_sprite;
    public GameObject m_fruitItemObjcet;
    public GameObject m_goldObject;
    public GameObject m_godstoneObject;

    Transform m_cacheTransform;
    public new Transform cacheTransform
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

    GameObject m_cacheGameObject = null;
    public new GameObject cacheGameObject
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

    public void Show(EAFruitItemData fruitItemData, bool isGold, bool isGodStone)
    {
        cacheGameObject.SetActive(true);

        if (m_sprite && fruitItemData)
        {
            // Uses the small variant of the fruit icon by appending _small to the item's icon
            // prefix, then sizes it to the atlas sprite.
            m_sprite.spriteName = string.Format("{0}_small", fruitItemData.IconPrefixFileName);
            m_sprite.width = m_sprite.GetAtlasSprite().width;
            m_sprite.height = m_sprite.GetAtlasSprite().height;
        }
            
        if (m_fruitItemObjcet)
            m_fruitItemObjcet.SetActive(fruitItemData);

        if (m_goldObject)
            m_goldObject.SetActive(isGold);

        if (m_godstoneObject)
            m_godstoneObject.SetActive(isGodStone);
    }
}
