/*
 * Fills an animal panel from one of three sources: a live EAAnimal with enchant and fruit slots,
 * plain EAAnimalData, or raid boss data. The EAAnimal path stores the animal and depth, rebuilds
 * the Spine skeleton only when the animal changes, then Refresh lays out labels and fruit slots.
 * _setAnimalSpine creates the BoxCollider2D whose size drives panel placement, auto-scaling and
 * the fruit slot width. m_depth is the sorting order base for every step, and an item set by
 * EquipStone only shows in the next layout pass.
 */
using UnityEngine;

using SkeletonExtensions = Spine.Unity.SkeletonExtensions;

using System;

/// <summary>
/// 동물 정보를 보여주는 UI 클래스
/// </summary>
/// <remarks> 동물 이미지, 성장레벨, 스텟 등을 보여준다. </remarks>
public class EAAnimalInfoUI : MonoBehaviour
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

    public UILabel m_nameLabel;
    public UILabel m_descLabel;
    public UILabel m_hpLabel;
    public UILabel m_attackLabel;
    public UILabel m_defenceLabel;
    public UILabel m_enchantLabel;
    public UILabel m_enchantProbabilityLabel;
    public UILabel m_enchantIncreLabel;
    public UILabel m_hpIncreLabel;
    public UILabel m_attackIncreLabel;
    public UILabel m_defenceIncreLabel;
    public dhUIWidgetAlign m_grade;
    public Spine.Unity.SkeletonAnimation m_animalSpine;
    public Spine.Unity.SkeletonAnimation m_relationSpine;
    public Transform m_gradeInfoPanelTrans;
    public UIPanel m_gradeInfoPanel;

    /// <summary>
    /// Invoked by onClickAnimal; left null, clicks do nothing.
    /// </summary>
    public Action ClickAnimalCallback;

    public UISprite m_unitTypeIconSprite;

    public EAAnimalEnchantEffectUI m_enchantEffectUI;
    /// <summary>
    /// When true, the enchant effect stays visible even below level 10.
    /// </summary>
    public bool isLowEnchantEffectView = false;

    public FruitItemAnimalObject[] m_fruitItemObjects;

    public GameObject m_advancementButtonObject;

    [Header("Spine Scale")]
    public bool UseAutoScale = false;
    /// <summary>
    /// Target box in local units that the skeleton is shrunk to fit when UseAutoScale is on.
    /// </summary>
    public float AutuoScaleWidth;
    public float AutuoScaleHeight;
    public Transform m_fruitItemTrans;

    /// <summary>
    /// Recreated by each skeleton rebuild; its width is passed to the fruit slots, with 200 used
    /// before any skeleton has been built.
    /// </summary>
    private BoxCollider2D m_boxCollider;

    /// <summary>
    /// Sorting order base: the skeleton and relation marker use it, the grade panel and fruit slots
    /// get one above, and fruit slots also get one below.
    /// </summary>
    private int m_depth = 0;
    private EAAnimal m_animal;
    private EAAnimalData m_animalData;
    private EAItemData m_equipItemData; // Because of showing enchant probability.

    // 직접 동물 정보를 표시시켜주는 메소드
    public void Show(EAAnimal animal, int depth = 0, EAAnimal enemyAnimal = null, bool isShowAnimalStatus = true)
    {
        m_depth = depth;

        // Must be stored before Refresh, because the layout reads it to decide whether stats are
        // masked.
        this.isShowAnimalStatus = isShowAnimalStatus;

        // Rebuilding only for a new non-null animal keeps the current skeleton, collider and scale
        // when the same animal is shown again.
        if (m_animal != animal && animal)
        {
            _setAnimalSpine(animal.Data);
        }

        m_animal = animal;

        SetRelationAnimals(animal, enemyAnimal);

        if (m_advancementButtonObject)
        {
            m_advancementButtonObject.SetActive(animal.Data.AdvancementListID > 0);
        }

        Refresh();
    }

    public void Refresh()
    {
        _setAnimalLayout(m_animal);

        if (m_fruitItemObjects != null)
        {
            for (int i = 0; i < m_fruitItemObjects.Length; ++i)
            {
                // Slot i receives the animal's fruit at index i, so the array order defines the
                // slot order.
                m_fruitItemObjects[i].Show(m_animal.GetEquipFruitItem(i), m_depth + 1, m_depth - 1, m_boxCollider != null ? m_boxCollider.size.x : 200f, i);
            }
        }
    }

    public void SetRelationAnimals(EAAnimal myAnimal, EAAnimal enemyAnimal)
    {
        if (m_relationSpine)
        {
            string relationStr = null;
            if (enemyAnimal)
            {
                EAIncompatibleData myData = EAIncompatibleTable.GetData(myAnimal.Data.unitType);
                // Strong is checked first, so if each type beats the other the marker reads
                // strong; with no enemy or no advantage either way, the marker is hidden.
                if (myData.isStrengthUnitType(enemyAnimal.Data.unitType))
                {
                    relationStr = "strong";
                }
                else
                {
                    EAIncompatibleData enemyData = EAIncompatibleTable.GetData(enemyAnimal.Data.unitType);
                    if (enemyData.isStrengthUnitType(myAnimal.Data.unitType))
                    {
                        relationStr = "weak";
                    }
                }
            }

            m_relationSpine.gameObject.SetActive(!string.IsNullOrEmpty(relationStr));

            if (!string.IsNullOrEmpty(relationStr))
            {
                // Reinitializing before setting the looping animation makes it start fresh on each
                // call.
                m_relationSpine.Initialize(true);
                m_relationSpine.state.SetAnimation(0, relationStr, true);

                MeshRenderer meshRenderer = m_relationSpine.GetComponent<MeshRenderer>();
                if (meshRenderer)
                {
                    meshRenderer.sortingOrder = m_depth;
                }
            }
        }
    }

    private bool isShowAnimalStatus = true;
    /// <summary>
    /// True replaces every stat with question marks; false prints values with one decimal and at
    /// least one integer digit, e.g. 12.34 becomes 12.3 and 0.5 stays 0.5.
    /// </summary>
    public void SetAnimalStatus(bool isBlockStatus)
    {
        EAAnimal animal = m_animal;

        if (m_hpLabel)
        {
            m_hpLabel.text = isBlockStatus ? "??????" : string.Format("{0:#0.0}", animal.hp);
        }

        if (m_attackLabel)
        {
            m_attackLabel.text = isBlockStatus ? "??????" : string.Format("{0:#0.0}", animal.attack);
        }

        if (m_defenceLabel)
        {
            m_defenceLabel.text = isBlockStatus ? "??????" : string.Format("{0:#0.0}", animal.defence);
        }

        if (m_enchantLabel)
        {
            // The bracketed hex codes and [-] are colour tags for the label: LV. in white, the
            // level number in yellow.
            m_enchantLabel.text = isBlockStatus ? "[ffffffff]LV. ??[-]" : string.Format("[ffffffff]LV.[-] [fdc910ff]{0}[-]", animal.enchant);
        }
    }

    // 동물 정보를 UI에 설정해 주는 메소드
    private void _setAnimalLayout(EAAnimal animal)
    {
        if (animal == null) return;

        // Stats are masked exactly when the last Show asked not to show them.
        SetAnimalStatus(!isShowAnimalStatus);

        if (m_nameLabel)
        {
            m_nameLabel.text = animal.Data.name;
        }

        if (m_descLabel)
        {
            m_descLabel.text = animal.Data.descript;
        }

        if (m_grade)
        {
            m_grade.Show(animal.Data.Grade);
        }

        if (m_enchantProbabilityLabel)
        {
            float equipItemValue = 0f;
            // The stone bonus only counts when the animal is below max enchant, a stone is set and
            // the user owns at least one of it.
            if (!m_animal.isMaxEnchant && m_equipItemData != null && EAUser.Instance.GetItemCount(m_equipItemData.id) > 0)
            {
                equipItemValue = m_equipItemData.value * 100f;
            }

            // A bonus selects the _on text and is added to the base chance in percent, capped at
            // 100: base 0.35 with stone value 0.2 gives 35 + 20 = 55, while base 0.9 with 0.2
            // gives 110, shown as 100.
            m_enchantProbabilityLabel.text = string.Format(LangPack.Get((equipItemValue > 0f) ? "EnchantProbability_on" : "EnchantProbability"), Mathf.Min(100, m_animal.EnchantProbability * 100f + equipItemValue));
        }

        if (m_unitTypeIconSprite)
        {
            // The unit type enum name in lower case forms the icon sprite name.
            m_unitTypeIconSprite.spriteName = string.Format("buy_unittype_{0}", animal.Data.unitType.ToString().ToLower());
        }

        if (m_enchantEffectUI)
        {
            m_enchantEffectUI.Show(animal.enchant, m_depth);
            // Overrides the active state Show just set, so isLowEnchantEffectView can show the
            // effect below level 10.
            m_enchantEffectUI.cacheGameObject.SetActive(isLowEnchantEffectView || 10 <= animal.enchant);
        }
        
        // At max enchant there is no next level, so all increment labels are hidden; otherwise
        // they show the gain with a plus sign and one decimal.
        if (m_animal.isMaxEnchant)
        {
            if(m_enchantIncreLabel)
            {
                m_enchantIncreLabel.gameObject.SetActive(false);
            }

            if(m_hpIncreLabel)
            {
                m_hpIncreLabel.gameObject.SetActive(false);
            }

            if(m_attackIncreLabel)
            {
                m_attackIncreLabel.gameObject.SetActive(false);
            }

            if(m_defenceIncreLabel)
            {
                m_defenceIncreLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            if(m_enchantIncreLabel)
            {
                m_enchantIncreLabel.gameObject.SetActive(true);
            }

            if(m_hpIncreLabel)
            {
                m_hpIncreLabel.gameObject.SetActive(true);
                m_hpIncreLabel.text = string.Format("+{0:#0.0}", m_animal.HPIncrement);
            }

            if(m_attackIncreLabel)
            {
                m_attackIncreLabel.gameObject.SetActive(true);
                m_attackIncreLabel.text = string.Format("+{0:#0.0}", m_animal.AttackIncrement);
            }

            if(m_defenceIncreLabel)
            {
                m_defenceIncreLabel.gameObject.SetActive(true);
                m_defenceIncreLabel.text = string.Format("+{0:#0.0}", m_animal.DefenceIncrement);
            }
        }
    }

    private void _setAnimalSpine(EAAnimalData animalData)
    {
        if (animalData == null)
        {
            m_animalSpine.gameObject.SetActive(false);
            return;
        }

        if (m_animalSpine)
        {
            m_animalSpine.gameObject.SetActive(true);
            m_animalSpine.skeletonDataAsset = ResourcesManager.LoadAsset<Spine.Unity.SkeletonDataAsset>(AssetManager.AssetBundleType.None, string.Format("Animal/{0}/SkeletonData", animalData.Model));
            m_animalSpine.initialSkinName = animalData.Skin;
            // Initialize(true) rebuilds the skeleton so the newly assigned data asset and skin
            // take effect; tracks are then cleared so only the looping idle plays.
            m_animalSpine.Initialize(true);
            m_animalSpine.state.ClearTracks();
            m_animalSpine.state.SetAnimation(0, "idle", true);

            MeshRenderer meshRenderer = m_animalSpine.GetComponent<MeshRenderer>();
            if (meshRenderer)
            {
                meshRenderer.sortingOrder = m_depth;
            }

            if (m_gradeInfoPanel)
            {
                // One above the skeleton so the grade panel draws on top of it.
                m_gradeInfoPanel.sortingOrder = m_depth + 1;
            }
            if (m_boxCollider)
            {
                // The old collider is removed and a new one is added on the skeleton object; its
                // size and offset are read just below as the extent of the newly loaded skeleton.
                Destroy(m_boxCollider);
                m_boxCollider = null;
            }

            m_boxCollider = m_animalSpine.gameObject.AddComponent<BoxCollider2D>();
            if (m_gradeInfoPanelTrans)
            {
                // Places the grade panel 20 units above the collider top, shifted by -107 and
                // capped at 360: offset 150 with height 300 gives 150 + 150 + 20 - 107 = 213,
                // while offset 300 with height 400 gives 413, clamped to 360.
                m_gradeInfoPanelTrans.localPosition = new Vector3(m_gradeInfoPanelTrans.localPosition.x, Mathf.Min(m_boxCollider.offset.y + m_boxCollider.size.y * 0.5f + 20f + -107f, 360f), m_gradeInfoPanelTrans.localPosition.z);
            }

            if (m_boxCollider && UseAutoScale)
            {
                // Scale never exceeds 1 and never drops below 0.4: a 400 by 300 collider in a 200
                // by 300 box gives min(1, 0.5, 1) = 0.5, while a 1000-wide collider gives 0.2,
                // raised to 0.4.
                float scale = 1.0f;
                scale = Mathf.Min(scale, AutuoScaleWidth / m_boxCollider.size.x);
                scale = Mathf.Min(scale, AutuoScaleHeight / m_boxCollider.size.y);
                scale = Mathf.Max(scale, 0.4f);
                
                m_animalSpine.transform.localScale = new Vector3(scale, scale, 1f);

                if (m_fruitItemTrans)
                {
                    // The fruit item root gets the same scale so its slots stay aligned with the
                    // scaled skeleton.
                    m_fruitItemTrans.localScale = m_animalSpine.transform.localScale;
                }
            }
        }
    }

    public void SetAnimalSpineColor(Color color)
    {
        if(m_animalSpine)
        {
            SkeletonExtensions.SetColor(m_animalSpine.skeleton, color);
        }
    }

    /// <summary>
    /// Shows static data only: m_animal is left untouched, the skeleton is always rebuilt, and the
    /// layout shows base stats with no masking or enchant info.
    /// </summary>
    public void Show(EAAnimalData animalData, int depth = 0)
    {
        m_animalData = animalData;
        m_depth = depth;

        _setAnimalSpine(animalData);

        _setAnimalLayout(animalData);
    }

    private void _setAnimalLayout(EAAnimalData animalData)
    {
        if (animalData == null) return;

        if (m_nameLabel)
        {
            m_nameLabel.text = animalData.name;
        }

        if (m_descLabel)
        {
            m_descLabel.text = animalData.descript;
        }

        if(m_hpLabel)
        {
            m_hpLabel.text = string.Format("{0:#0.0}", animalData.HP);
        }

        if(m_attackLabel)
        {
            m_attackLabel.text = string.Format("{0:#0.0}", animalData.Attack);
        }

        if(m_defenceLabel)
        {
            m_defenceLabel.text = string.Format("{0:#0.0}", animalData.Defence);
        }

        if (m_unitTypeIconSprite)
        {
            m_unitTypeIconSprite.spriteName = string.Format("buy_unittype_{0}", animalData.unitType.ToString().ToLower());
        }

        if (m_grade)
        {
            m_grade.Show(animalData.Grade);
        }
        
        if (m_advancementButtonObject)
        {
            m_advancementButtonObject.SetActive(animalData.AdvancementListID > 0);
        }
    }

    public void EquipStone( EAItemData itemData )
    {
        // Only stored; the probability label picks it up on the next Refresh or Show.
        m_equipItemData = itemData;
    }

    /// <summary>
    /// Fills only the name, base stats and unit type icon; the skeleton, grade and description keep
    /// whatever an earlier Show left.
    /// </summary>
    public void Show(EARaidBossData data)
    {
        if(m_nameLabel)
        {
            m_nameLabel.text = data.name;
        }

        if(m_hpLabel)
        {
            m_hpLabel.text = string.Format("{0:#0.0}", data.HP);
        }

        if(m_attackLabel)
        {
            m_attackLabel.text = string.Format("{0:#0.0}", data.Attack);
        }

        if(m_defenceLabel)
        {
            m_defenceLabel.text = string.Format("{0:#0.0}", data.Defence);
        }

        if (m_unitTypeIconSprite)
        {
            m_unitTypeIconSprite.spriteName = string.Format("buy_unittype_{0}", data.unitType.ToString().ToLower());
        }
    }

    #region UI Events

    public void onClickAnimal()
    {
        if (ClickAnimalCallback != null)
        {
            ClickAnimalCallback();
        }
    }

    public void onClickUpgrade()
    {
        // m_animalData is not cleared by the EAAnimal Show, so once the data overload has been
        // used, its advancement list takes precedence.
        if (m_animal != null || m_animalData != null)
        {
            EAAdvancementPopupData popupData = new EAAdvancementPopupData(m_animalData != null ? m_animalData.AdvancementListID : m_animal.Data.AdvancementListID);  
            PopupUI.ShowPopup(PopupType.EAAdvancementPopup, popupData);
        }
    }

    #endregion
}
