/*
 * Presents one gift-box reward as a card. Show stores the reward and callback, activates the card,
 * starts its slide-in tween and sets panel and spine sorting orders from the given depth. When the
 * tween finishes, finishTweenPosition plays the spine effect, reveals the view for the reward's
 * type and calls the stored callback when the animation ends. ShowDoubleReward replays the effect
 * and rolls the shown value up to twice the reward.
 */
using System;
using UnityEngine;
using Spine.Unity;
using Spine;

public class GiftCard : MonoBehaviour
{
    public enum GiftRewardType
    {
        Animal,
        Item,
        Gold,
        FruitItem,
        GodStone,
        None
    }

    Transform m_cacheTransform;
    /// <summary>
    /// Returns the transform, fetched on first use and kept in m_cacheTransform after that.
    /// </summary>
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

    public TweenPosition m_tweenPosition;
    public UIPanel m_panel;
    public SkeletonAnimation m_effectSpine;
    public EABuyAnimalCell m_animalCell;
    public GameObject m_itemObject;
    public GameObject m_godStoneObject;
    public UISprite m_itemIconSprite;
    public UILabel m_itemValueLabel;
    public UILabel m_godStoneValueLabel;
    public dhLabelRolling m_labelRolling;
    public dhLabelRolling m_godStoneLabelRolling;
    public EAFruitItemInventoryCell m_fruitItemCell;


    Action m_finishedCallback;
    EAGiftBoxReward m_giftBoxReward = null;


    public void Show(EAGiftBoxReward giftBoxReward, int depth, Action finishedCallback)
    {
        m_giftBoxReward = giftBoxReward;
        m_finishedCallback = finishedCallback;

        // The card is activated before the tween plays because Unity does not update components on
        // inactive objects.
        cacheGameObject.SetActive(true);

        if (m_tweenPosition)
            m_tweenPosition.PlayForward();

        // The panel draws at depth and the spine renderer at depth plus one, so the effect sorts
        // above the card. Example: depth 10 gives the panel 10 and the effect 11.
        if (m_panel)
            m_panel.sortingOrder = depth;

        if (m_effectSpine)
        {
            MeshRenderer meshRenderer = m_effectSpine.GetComponent<MeshRenderer>();

            if (meshRenderer)
                meshRenderer.sortingOrder = depth + 1;
        }
    }

    public void ShowDoubleReward()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "card_get");

        // Only one of the two rolling labels animates, chosen by whether the reward is GodStone.
        // The target is value times two, so 500 rolls to 1000, but the stored reward value is not
        // changed.
        if (m_labelRolling && m_giftBoxReward && m_giftBoxReward.giftRewardType != GiftRewardType.GodStone)
            m_labelRolling.MoveToTime(0, m_giftBoxReward.value * 2);

        if (m_godStoneLabelRolling && m_giftBoxReward && m_giftBoxReward.giftRewardType == GiftRewardType.GodStone)
            m_godStoneLabelRolling.MoveToTime(0, m_giftBoxReward.value * 2);

        // Re-initializing the skeleton lets the non-looping animation play again from its start.
        if (m_effectSpine)
        {
            m_effectSpine.gameObject.SetActive(true);
            m_effectSpine.Initialize(true);
            m_effectSpine.state.SetAnimation(0, "animation", false);
        }
    }

    /// <summary>
    /// Sets visibility for each reward type and fills its content. It runs only from
    /// finishTweenPosition, and only when an effect spine is assigned.
    /// </summary>
    private void showReward()
    {
        if (m_giftBoxReward)
        {
            if (m_itemValueLabel)
            {
                m_itemValueLabel.text = string.Format("{0:#,###0}", m_giftBoxReward.value);
                // The item value label stays visible for every type except Animal, including
                // GodStone and FruitItem.
                m_itemValueLabel.cachedGameObject.SetActive(m_giftBoxReward.giftRewardType != GiftRewardType.Animal);
            }

            if (m_godStoneValueLabel)
            {
                m_godStoneValueLabel.text = string.Format("{0:#,###0}", m_giftBoxReward.value);
                m_godStoneValueLabel.cachedGameObject.SetActive(m_giftBoxReward.giftRewardType == GiftRewardType.GodStone);
            }

            if (m_animalCell)
                m_animalCell.cacheGameObject.SetActive(m_giftBoxReward.giftRewardType == GiftRewardType.Animal);

            // Gold and Item share this object; for Gold only the icon is swapped to a fixed
            // sprite.
            if (m_itemObject)
                m_itemObject.SetActive(m_giftBoxReward.giftRewardType == GiftRewardType.Gold || m_giftBoxReward.giftRewardType == GiftRewardType.Item);

            if (m_godStoneObject)
                m_godStoneObject.SetActive(m_giftBoxReward.giftRewardType == GiftRewardType.GodStone);


            if (m_giftBoxReward.giftRewardType == GiftRewardType.Animal)
            {
                if (m_animalCell)
                    m_animalCell.Show(null, EAAnimalTable.GetData(m_giftBoxReward.itemID));
            }
            else if (m_giftBoxReward.giftRewardType == GiftRewardType.Item)
            {
                EAItemData itemData = EAItemTable.GetData(m_giftBoxReward.itemID);

                if (itemData && m_itemIconSprite)
                {
                    m_itemIconSprite.spriteName = itemData.IconFileName;
					// Width and height are copied from the atlas sprite so the icon shows at its
					// native size.
					m_itemIconSprite.width = m_itemIconSprite.GetAtlasSprite().width;
					m_itemIconSprite.height = m_itemIconSprite.GetAtlasSprite().height;
                }
            }
            else if (m_giftBoxReward.giftRewardType == GiftRewardType.Gold)
            {
                if (m_itemIconSprite)
                    m_itemIconSprite.spriteName = "icon_gold";
            } else if (m_giftBoxReward.giftRewardType == GiftRewardType.FruitItem)
            {
                if (m_fruitItemCell)
                {
                    m_fruitItemCell.Show(null, m_giftBoxReward.fruitItem);
                }
            }
        }
    }

    public void finishTweenPosition()
    {
        if (m_effectSpine)
        {
            m_effectSpine.gameObject.SetActive(true);
            m_effectSpine.Initialize(true);
            m_effectSpine.state.SetAnimation(0, "animation", false);

            // The handler is attached here, so the finished callback fires when the spine
            // animation ends rather than when the tween ends.
            m_effectSpine.state.End += delegate (Spine.AnimationState state, int trackIndex) {
                if (m_finishedCallback != null)
                    m_finishedCallback();
            };

            // The reward is revealed right after the effect starts, while it plays.
            showReward();
        }
    }

}
