/*
 * Shows one fruit item with enchant, sell, advancement and fusion actions, plus a slide-out panel
 * of enhanced stones that can be applied when enchanting. SetPopupInfo fixes a draw depth for the
 * panels, renderers and top menu and fills the stone cells from the item table. Refresh then sets
 * button states and prices from the current item and the player's gold. Enchanting charges gold
 * and plays a success or fail Spine animation; in auto mode each animation end starts the next
 * attempt. Advancement and fusion swap m_fruitItem for the manager's result and refresh after an
 * effect, with a touch-blocking panel shown while effects run.
 */
using UnityEngine;
using System;

public class EAFruitItemEnchantPopupData : PopupData
{
    public FruitItem fruitItem;
    public EAFruitItemInventoryPopup fruitItemInventoryPopup;

    public EAFruitItemEnchantPopupData(FruitItem fruitItem, EAFruitItemInventoryPopup fruitItemInventoryPopup = null)
    {
        this.fruitItem = fruitItem;
        this.fruitItemInventoryPopup = fruitItemInventoryPopup;
    }
}

public class EAFruitItemEnchantPopup : PopupUI
{
    /// <summary>
    /// Seconds of slide per local unit of horizontal travel. The full 530-unit slide takes 530 ×
    /// 0.00037 ≈ 0.196 s.
    /// </summary>
    const float DEFAULT_STONE_DURATION_RATE = 0.00037f;

    // ------------------------------------------------------------------------------------------
    public EAFruitItemInfoUI m_fruitItemInfoUI;
    public StoneCell[] m_stoneCells;
    public UIPanel m_stoneButtonPanel;
    public UIPanel m_stoneContentPanel;
    public UIPanel m_touchEnabledPanel;
    public UIPanel m_stopAutoEnchantPanel;
    public MeshRenderer[] m_meshRenderers;
    public Spine.Unity.SkeletonAnimation m_enchantSpine;
    public Spine.Unity.SkeletonAnimation m_fusionSpine;
    public ParticleSystem m_fusionParticle;
    public dhUILabelButton m_enchantButton;
    public dhUILabelButton m_sellButton;
    public dhUILabelButton m_advancementButton;
    public dhUILabelButton m_fusionButton;
    public dhUILabelButton m_parceOutButton;
    public dhTweenPosition m_stoneContentDhTweenPosition;
    public GameObject m_stopAutoEnchantObject;
    public GameObject m_enchantInfoObject;
    public TweenAlpha m_enchantInfoTweenAlpha;
    // ------------------------------------------------------------------------------------------
    int m_depth;
    EAFruitItemEnchantPopupData m_popupData;
    FruitItem m_fruitItem;
    /// <summary>
    /// Read in the enchant animation's End handler to chain the next attempt. It is cleared by the
    /// stop button, by reaching max enchant and by a failed gold payment.
    /// </summary>
    bool isAutoEnchant = false;
    /// <summary>
    /// Null means no stone is applied, and onEnchant then passes -1.
    /// </summary>
    StoneCell m_selectStoneCell;
    /// <summary>
    /// True while the stone panel sits at zero (shown); it flips on each stone button press.
    /// </summary>
    bool isStoneView = false;
    Vector3 HIDE_STONE_POSITION = new Vector3(530, 0, 0);

    /// <summary>
    /// Last advancement or fusion popup opened from here, hidden in OnDestroy so it does not
    /// outlive this one.
    /// </summary>
    public PopupUI ShowSubPopupUI;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        EAFruitItemEnchantPopupData enchantPopupData = popupData as EAFruitItemEnchantPopupData;
        m_popupData = enchantPopupData;
        // popupData must be an EAFruitItemEnchantPopupData, since it is used here without a null
        // check.
        m_fruitItem = enchantPopupData.fruitItem;
        // With defaultDrawOrder 100 and two popups open, m_depth is 121.
        m_depth = defaultDrawOrder + 10 * popupStack.Count + 1;

        if( null != m_stoneContentPanel )
        {
            // Stone content sits at +2 and its buttons at +3, so the buttons draw over the
            // content; mesh renderers share +2 and the top menu takes +1.
            m_stoneContentPanel.depth = m_depth + 2;
            m_stoneContentPanel.sortingOrder = m_depth + 2;
        }
        if( null != m_stoneButtonPanel )
        {
            m_stoneButtonPanel.depth = m_depth + 3;
            m_stoneButtonPanel.sortingOrder = m_depth + 3;
        }

        for( int k = 0; k < m_meshRenderers.Length; k++ )
        {
            m_meshRenderers[k].sortingOrder = m_depth + 2;
        }
        EATopMenu.Instance.SetDepth( m_depth + 1 );
        if( null != m_touchEnabledPanel )
        {
            // Rounds down to the start of this popup's band of 10 and takes slot 8. With m_depth
            // 121 this gives 128, and the stop-auto panel gets 129, so both cover everything else
            // in the band.
            m_touchEnabledPanel.sortingOrder = m_depth - m_depth % 10 + 8;
            m_touchEnabledPanel.depth = m_touchEnabledPanel.sortingOrder;
        }
        if( null != m_stopAutoEnchantPanel )
        {
            m_stopAutoEnchantPanel.sortingOrder = m_depth - m_depth % 10 + 9;
            m_stopAutoEnchantPanel.depth = m_stopAutoEnchantPanel.sortingOrder;
        }
            
        // Each EnhancedStone row takes the next stone cell in table order, so there must be at
        // least as many cells as such rows.
        int index = 0;
        for( int j = 0; j < EAItemTable.Datas.Count; j++ )
        {
            EAItemData itemData =  EAItemTable.Datas[j];

            if( itemData.itemType == EAItemData.ItemType.EnhancedStone )
            {
                StoneCell cell = m_stoneCells[index];
                if( null != cell )
                {
                    cell.Show( itemData, this );
                    ++index;
                }
            }
        }
        // Refresh runs before the base setup so buttons and labels are correct when the popup
        // opens.
        Refresh();
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if( null != ShowSubPopupUI )
        {
            ShowSubPopupUI.HideUI();
        }

        // Refreshes the inventory that opened this popup so it reflects enchants, fusions or
        // advancements done here.
        if( null != m_popupData  && null != m_popupData.fruitItemInventoryPopup )
        {
            m_popupData.fruitItemInventoryPopup.Refresh();
        }
    }

    public override void Refresh()
    {
        base.Refresh();

        if( null != m_fruitItem )
        {
            if ( null != m_fruitItemInfoUI )
            {
                m_fruitItemInfoUI.Show( m_fruitItem, m_depth );
            }

            // Costs are looked up for the next level, enchant + 1.
            EAEnchantProbabilityData enchantProbabilityData = EAEnchantProbabilityTable.GetData( m_fruitItem.enchant + 1 );
            if( null != m_enchantButton )
            {
                // Cost is the table Price times the item's price for its grade, with Grade counted
                // from 1. Price 3 and EnchantPrices[1] = 200 at grade 2 gives 600 gold, so the
                // button is enabled only when not maxed and gold is at least 600.
                bool enchantable = !m_fruitItem.isMaxEnchant && enchantProbabilityData.Price * m_fruitItem.Data.EnchantPrices[m_fruitItem.Grade - 1] <= EAUser.Instance.gold;
                if( null != m_enchantButton.Sprite )
                {
                    m_enchantButton.Sprite.spriteName = ( enchantable ? "btn_blue_l" : "btn_lock" );
                }
                if( null != m_enchantButton.Label  && null != enchantProbabilityData )
                {
                    // "{0:#,###0}" groups thousands, so 12345 shows as 12,345 and 0 still shows as
                    // 0.
                    m_enchantButton.Label.text = string.Format( "{0:#,###0}", enchantProbabilityData.Price * m_fruitItem.Data.EnchantPrices[m_fruitItem.Grade - 1] );
                }
                if( null != m_enchantButton.Button )
                {
                    m_enchantButton.Button.enabled = enchantable;
                }
                // At max enchant the enchant button is hidden and the parcel-out button is shown
                // instead.
                m_enchantButton.cacheGameObject.SetActive( !m_fruitItem.isMaxEnchant );
            }
            if( null != m_parceOutButton )
            {
                m_parceOutButton.cacheGameObject.SetActive( m_fruitItem.isMaxEnchant );
            }
            if( null != m_advancementButton )
            {
                // Advancement is locked only when the item is both fully enchanted and at grade 5.
                bool enabled = !( m_fruitItem.isMaxEnchant && m_fruitItem.Grade == 5 );
                if( null != m_advancementButton.Button )
                {
                    m_advancementButton.Button.enabled = enabled;
                }
                if( null != m_advancementButton.Sprite )
                {
                    m_advancementButton.Sprite.spriteName = ( !enabled ? "btn_lock" : "btn_blue_l" );
                }
            }
            if( null != m_sellButton && null != m_sellButton.Label )
            {
                m_sellButton.Label.text = string.Format( "{0:#,###0}", m_fruitItem.Price );
            }
        }

        for (int k = 0; k < m_stoneCells.Length; k++)
        {
            m_stoneCells[k].Refresh();
        }
    }

    public void SelectStoneCell(StoneCell cell)
    {
        if( null != m_selectStoneCell )
        {
            m_selectStoneCell.UnSelect();
        }
        // Tapping the already selected stone deselects it and removes the stone from the info
        // preview.
        if( m_selectStoneCell == cell )
        {
            m_selectStoneCell = null;
            if( null != m_fruitItemInfoUI )
            {
                m_fruitItemInfoUI.EquipStone( null );
                m_fruitItemInfoUI.Refresh();
            }
            return;
        }
        if( null != cell )
        {
            cell.Select();
        }
        m_selectStoneCell = cell;

        if( null != m_fruitItemInfoUI )
        {
            m_fruitItemInfoUI.EquipStone( cell.ItemData );
            m_fruitItemInfoUI.Refresh();
        }
    }

    public void onAdvancement()
    {
        if( null != m_fruitItem )
        {
            // m_fruitItem is replaced only when the manager returns an item; the refresh waits for
            // the effect to finish.
            FruitItem fruititem = EAFruitItemManager.Instance.AdvancementFruitItem( m_fruitItem );
            if( null != fruititem )
            {
                showBoomEffect();
                m_fruitItem = fruititem;
            }
        }
    }

    public void onFusion( FruitItem fruitItem )
    {
        if( null != m_fruitItem )
        {
            //이펙트
            FruitItem fruititem = EAFruitItemManager.Instance.ComposeFruitItem( m_fruitItem, fruitItem );
            if( null != fruititem )
            {
                showBoomEffect();
                m_fruitItem = fruititem;
            }
        }
    }

    void showBoomEffect()
    {
        SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "fusion_voice", false );
        if (null != m_touchEnabledPanel)
        {
            m_touchEnabledPanel.cachedGameObject.SetActive(true);
        }
        if ( null != m_fusionSpine )
        {
            m_fusionSpine.gameObject.SetActive( true );
            m_fusionSpine.Initialize(true);
            m_fusionSpine.state.SetAnimation( 0, "animation", false );
            // When the fusion clip ends, the handler plays the boom sound and particles, schedules
            // Refresh and the cheer 0.1 s later by method name, and unblocks touch.
            m_fusionSpine.state.End += delegate(Spine.AnimationState state, int trackIndex )
            {
                SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "boom", false );

                if( null != m_fusionParticle )
                {
                    m_fusionParticle.gameObject.SetActive( true );
                    m_fusionParticle.Play();
                }

                Invoke("Refresh", 0.1f );
                Invoke("playVoiceCheer", 0.1f );

                if( null != m_touchEnabledPanel )
                {
                    m_touchEnabledPanel.cachedGameObject.SetActive( false );
                }
            };
        }
    }

    void playVoiceCheer()
    {
        SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "voice_cheer", false );
    }

    void showEnchantInfo()
    {
        // Cancelling first restarts the 2-second timer, so repeated calls keep the panel up for
        // two seconds after the latest one.
        CancelInvoke("hideEnchantInfo");
        Invoke("hideEnchantInfo", 2f );
        if( null != m_enchantInfoTweenAlpha )
        {
            m_enchantInfoTweenAlpha.PlayForward();
        }
    }

    void hideEnchantInfo()
    {
        CancelInvoke("hideEnchantInfo");
        if( null != m_enchantInfoTweenAlpha )
        {
            m_enchantInfoTweenAlpha.PlayReverse();
        }
    }

    void onEnchant()
    {
        // Touch is blocked for the whole attempt and unblocked on the early-exit paths or when the
        // enchant animation ends.
        if( null != m_touchEnabledPanel )
        {
            m_touchEnabledPanel.cachedGameObject.SetActive(true);
        }

        if( null != m_fruitItem )
        {
            if( m_fruitItem.isMaxEnchant )
            {
                // Reaching max enchant ends auto mode, so the chain stops here.
                isAutoEnchant = false;
                if (null != m_touchEnabledPanel)
                {
                    m_touchEnabledPanel.cachedGameObject.SetActive(false);
                }
                if ( null != m_stopAutoEnchantObject )
                {
                    m_stopAutoEnchantObject.SetActive(false);
                }
            }
            else
            {
                EAEnchantProbabilityData enchantProbabilityData = EAEnchantProbabilityTable.GetData( m_fruitItem.enchant + 1 );
                // UseGold decides payment; when it fails, the else branch stops auto mode and
                // unblocks touch.
                if( EAUser.Instance.UseGold( (int)(enchantProbabilityData.Price * m_fruitItem.Data.EnchantPrices[m_fruitItem.Grade - 1]) ) )
                {
                    bool isSuccess = false;

                    // The selected stone's id is passed, or -1 when no stone is selected.
                    if( m_fruitItem.onEnchant( null != m_selectStoneCell? m_selectStoneCell.ItemData.id : -1 ) )
                    {
						isSuccess = true;
						EAUser.Instance.addAchievementValue( EAAchievementData.AchievementType.EnchantSuccess, 1 );
                    }
					else
					{
						EAUser.Instance.addAchievementValue( EAAchievementData.AchievementType.EnchantFail, 1 );

						if (m_fruitItem.enchant == 10 || m_fruitItem.enchant == 20)
						{
							showEnchantInfo();
						}
					}

                    if( null != m_enchantSpine )
                    {
                        m_enchantSpine.gameObject.SetActive( true );
                        m_enchantSpine.Initialize(true);
                        m_enchantSpine.state.SetAnimation( 0, isSuccess ? "success" : "fail", false );
                        // Auto attempts play 1.5× faster.
                        m_enchantSpine.state.TimeScale = isAutoEnchant ? 1.5f : 1.0f;
                        m_enchantSpine.state.End += delegate(Spine.AnimationState state, int trackIndex )
                        {
                            m_enchantSpine.gameObject.SetActive( false );
                            if( null != m_touchEnabledPanel )
                            {
                                m_touchEnabledPanel.cachedGameObject.SetActive(false);
                            }
                            // This is the auto loop: each finished animation calls
                            // onClickEnchantButton again until isAutoEnchant is cleared.
                            if( isAutoEnchant )
                            {
                                onClickEnchantButton();
                            }
                        };
                    }
                    SoundManager.instance.PlaySound( SoundManager.SoundType.effect, isSuccess ? "power_up_voice" : "power_up_fail_voice", false );
                    SoundManager.instance.PlaySound( SoundManager.SoundType.effect, isSuccess? "upgrade" : "btn_fail", false );
                    // Refreshing right after payment updates the price and gold-based button state
                    // before the animation ends.
                    Refresh();
                }
                else
                {
                    if( null != m_stopAutoEnchantObject )
                    {
                        m_stopAutoEnchantObject.SetActive( false );
                    }

                    isAutoEnchant = false;
                    if (null != m_touchEnabledPanel)
                    {
                        m_touchEnabledPanel.cachedGameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void onClickEnchantButton()
    {
        onEnchant();
    }

    public void onClickAutoEnchant()
    {
        SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "btn_main", false );
        // Sets the flag before the first attempt so that attempt's animation end chains the next
        // one.
        isAutoEnchant = true;
        if( null != m_stopAutoEnchantObject )
        {
            m_stopAutoEnchantObject.SetActive( isAutoEnchant );
        }
        onEnchant();
    }

    public void onClickStopAutoEnchant()
    {
        SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "btn_main", false );
        // Only clears the flag. The running animation still finishes, but its End handler no
        // longer starts another attempt.
        isAutoEnchant = false;
        if( null != m_stopAutoEnchantObject )
        {
            m_stopAutoEnchantObject.SetActive( false );
        }
    }

    public void onClickSellButton()
    {
        SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "btn_main", false );
        if( null != m_fruitItem )
        {
            EAAnimalSellPopupData popupData = new EAAnimalSellPopupData( LangPack.Get( "SellFruitTitle" ), m_fruitItem.Price );

            // The sale runs only after confirmation. Once the manager completes it, this popup
            // closes and the inventory is told which item was sold.
            PopupUI.ShowPopup(PopupType.EAAnimalSellPopup, popupData, () => 
            {
                SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "btn_buy", false );
                EAFruitItemManager.Instance.SellFruitItem( m_fruitItem, () => 
                {
                    HideUI();
                    if( null != m_popupData && null != m_popupData.fruitItemInventoryPopup )
                    {
                        m_popupData.fruitItemInventoryPopup.DidSelectSellFruitItem();
                    }
                }, true );
            }, null );
        }
    }

    public void onClickAdvancementButton()
    {
        SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "btn_main", false );
        if( null != m_fruitItem )
        {
            EAAnimalAdvancementPopupData popupData = new EAAnimalAdvancementPopupData( m_fruitItem.AdvancementID, m_fruitItem.AdvancementValue, !m_fruitItem.isMaxEnchant, LangPack.Get("FruitItemAdvancementDesc"), this );

            // Confirming the sub popup runs onAdvancement, which swaps in the advanced item.
            ShowSubPopupUI = PopupUI.ShowPopup(PopupType.EAAnimalAdvancementPopup, popupData, () => 
            {
                onAdvancement();
            }, null );
        }
    }

    public void onClickFusionButton()
    {
        SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "btn_main", false );
        if( null != m_fruitItem )
        {
            // The fusion popup receives this popup along with the current item.
            EAFruitItemFusionPopupData popupData = new EAFruitItemFusionPopupData( m_fruitItem, this );

            ShowSubPopupUI = PopupUI.ShowPopup(PopupType.EAFruitItemFusionPopup, popupData, null, null );
        }
    }

    public void onClickStoneButton()
    {
        SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "btn_main", false );
        if ( null != m_stoneContentDhTweenPosition )
        {
            // Stopping and restarting from the current position lets a mid-slide press reverse
            // from where the panel is.
            m_stoneContentDhTweenPosition.Stop();
            m_stoneContentDhTweenPosition.from = m_stoneContentDhTweenPosition.transform.localPosition;
            m_stoneContentDhTweenPosition.to = isStoneView ? HIDE_STONE_POSITION : Vector3.zero;
            // Duration scales with the remaining distance: a full 530-unit slide takes about 0.196
            // s, and from 265 it takes about 0.098 s.
            m_stoneContentDhTweenPosition.duration = Mathf.Abs( (m_stoneContentDhTweenPosition.from - m_stoneContentDhTweenPosition.to).x ) * DEFAULT_STONE_DURATION_RATE;
            m_stoneContentDhTweenPosition.Play();

            isStoneView = !isStoneView;
        }
    }

    public void onClickAttributeButton()
    {
        SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "btn_main", false );
        PopupUI.ShowPopup( PopupType.AttributePopup, null, null, null );
    }

    public void onClickLevelInfoButton()
    {
        SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "btn_main", false );
        showEnchantInfo();
    }
}
