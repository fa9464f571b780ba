/*
 * Shows the detail panel of one fruit item. Show stores the item and depth, puts the front panel
 * one step above that depth, activates the object and runs SetLayout, which Refresh also reruns.
 * SetLayout fills the name, skill text, increment, level, icon, grade, enchant chance and enchant
 * effect from the stored item. EquipStone only stores a stone whose value adds to the shown chance
 * on the next SetLayout.
 */
using UnityEngine;

public class EAFruitItemInfoUI : MonoBehaviour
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

    public UITexture m_iconTexture;
    public UITexture m_gradeEffectTexture;

    public dhUIWidgetAlign m_grade;

    public EAFruitItemEnchantEffectUI m_enchantEffectUI;
    public UILabel m_nameLabel;
    public UILabel m_descLabel;

    public UILabel m_enchantLabel;
    public UILabel m_enchantProbabilityLabel;
    public UILabel m_enchantIncreLabel;
    public UILabel m_incrementLabel;

    public UIPanel m_frontPanel;

    private EAItemData m_equipItemData;
    private FruitItem m_fruitItem;

    private int m_depth;

    public void Show(FruitItem fruitItem, int depth)
    {
        m_fruitItem = fruitItem;
        m_depth = depth;

        if(m_frontPanel)
        {
            // One above the given depth, so the front panel draws over the enchant effect, which
            // SetLayout shows at m_depth.
            m_frontPanel.depth = m_depth + 1;
            m_frontPanel.sortingOrder = m_frontPanel.depth;
        }

        cacheGameObject.SetActive(true);

        SetLayout();
    }

    public void Refresh()
    {
        SetLayout();
    }

    void SetLayout()
    {
        if (m_fruitItem)
        {
            if (m_nameLabel)
                m_nameLabel.text = m_fruitItem.Data.name;

            if (m_descLabel)
            {
                EASkillData skillData = EASkillTable.GetData(m_fruitItem.Data.skillType);

                // The skill name string is used as a format pattern with Value as a percentage, so
                // Value 0.25 fills {0} with 25.
                if (skillData)
                    m_descLabel.text = string.Format(skillData.name, m_fruitItem.Value * 100.0f);

                if (m_incrementLabel)
                {
                    Vector3 pt = m_incrementLabel.cachedTransform.localPosition;
                    // x is half the description label's width plus 30, so width 200 gives x = 130.
                    pt.x = m_descLabel.width * 0.5f + 30f;
                    m_incrementLabel.cachedTransform.localPosition = pt;

                    // The #0.00 format keeps two decimals, so Increment 0.015 shows +1.50%.
                    m_incrementLabel.text = string.Format("+{0:#0.00}%", m_fruitItem.Increment * 100.0f);
                }
            }

            if (m_enchantLabel)
                m_enchantLabel.text = string.Format("[ffffffff]LV.[-] [fdc910ff]{0}[-]", m_fruitItem.enchant); ;




            if (m_iconTexture)
            {
                Texture2D texture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/FruitItem/{0}_large", m_fruitItem.Data.IconPrefixFileName));

                m_iconTexture.mainTexture = texture;
                // The widget is resized to the texture's pixel size.
                m_iconTexture.width = texture.width;
                m_iconTexture.height = texture.height;

            }

            if (m_grade)
            {
                m_grade.Show(m_fruitItem.Grade);
            }

            if (m_enchantProbabilityLabel)
            {
                float enchantIncre = 0;

                // The stone bonus counts only below max enchant and only while the user owns at
                // least one of the stored stone.
                if (!m_fruitItem.isMaxEnchant)
                {
                    if (m_equipItemData && 0 < EAUser.Instance.GetItemCount(m_equipItemData.id))
                    {
                        enchantIncre = m_equipItemData.value * 100.0f;
                    }

                }

                // Base chance as a percentage plus the stone bonus, capped at 100; 0.5 with a
                // stone value of 0.25 gives 50 + 25 = 75. A positive bonus picks the _on text.
                m_enchantProbabilityLabel.text = string.Format(LangPack.Get(enchantIncre > 0 ? "EnchantProbability_on" : "EnchantProbability"), Mathf.Min(100, m_fruitItem.EnchantProbability * 100.0f + enchantIncre));
            }

            if (m_gradeEffectTexture)
            {
                // Grades 1 and below get no overlay; higher grades load grade_{grade}_large.
                if (1 < m_fruitItem.Grade)
                {
                    m_gradeEffectTexture.mainTexture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/FruitItem/grade/grade_{0}_large", m_fruitItem.Grade));
                    
                }

                m_gradeEffectTexture.cachedGameObject.SetActive(1 < m_fruitItem.Grade);

            }

            if(m_enchantEffectUI)
            {
                m_enchantEffectUI.Show(m_fruitItem.enchant, m_depth);
            }


            if(m_fruitItem.isMaxEnchant)
            {
                if (m_enchantIncreLabel)
                    m_enchantIncreLabel.gameObject.SetActive(false);
            }
            else 
            {
                if (m_enchantIncreLabel)
                    m_enchantIncreLabel.gameObject.SetActive(true);
            }

        }
    }

    /// <summary>
    /// Takes effect only on the next Show or Refresh.
    /// </summary>
    public void EquipStone(EAItemData itemData)
    {
        m_equipItemData = itemData;
    }
}
