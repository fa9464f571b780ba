/*
 * Shows a single item reward with a looping spine effect, the item's name and its large icon.
 * EAParceOutRewardPopupData carries the item, an amount, and whether the extra menu is shown. With
 * the menu, a background tap does nothing, and the ad button can grant the amount again after a
 * rewarded video. Without it, a background tap closes the popup as OK.
 */
using System;
using UnityEngine;
using Toast.Analytics;

public class EAParceOutRewardPopupData : PopupData
{
    public EAItemData itemData;
    /// <summary>
    /// Amount that onClickShowAD adds on a successful ad; it defaults to 0.
    /// </summary>
    public int Count = 0;
    public bool isShowMenu = false;

    public EAParceOutRewardPopupData(EAItemData data,
    bool isShowMenu = false, int count = 0)
    {
        itemData = data;
        Count = count;
        this.isShowMenu = isShowMenu;
    }
}

public class EAParceOutRewardPopup : PopupUI
{
    public Spine.Unity.SkeletonAnimation m_effectSpine;
    public UILabel m_itemNameLabel;
    public UISprite m_iconSprite;
    [Header("Menu")] public GameObject m_menuObject;
    public GameObject m_adObject;
    public UIGrid m_menuGrid;

    private string m_playSound = string.Empty;
    private string m_bgmSound;

    private EAParceOutRewardPopupData m_popupData;

    public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        // A missing or foreign PopupData becomes null; the sound and base setup still run, but the
        // effect, labels and icon are left untouched.
        EAParceOutRewardPopupData data = popupData is EAParceOutRewardPopupData ? (EAParceOutRewardPopupData)popupData : null;

        m_popupData = data;

        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "get_sound");

        if (null != data)
        {
            if (m_effectSpine)
            {
                m_effectSpine.Initialize(true);
                m_effectSpine.state.SetAnimation(0, "animation", true);

                MeshRenderer mr = m_effectSpine.GetComponent<MeshRenderer>();
                if (mr)
                {
                    // Puts the spine renderer one order above the slot for the current stack
                    // depth. For example, with 2 popups stacked it is defaultDrawOrder + 21, so it
                    // draws over this popup's UI.
                    mr.sortingOrder = defaultDrawOrder + (10 * PopupUI.popupStack.Count) + 1;
                }
            }

            if(m_itemNameLabel)
            {
                m_itemNameLabel.text = string.Format(LangPack.Get("ParceOutRewardStoneTitle"), data.itemData.name);
            }

            if (m_iconSprite)
            {
                m_iconSprite.spriteName = string.Format("{0}_large", data.itemData.IconFileName);
            }
        }

        if(m_menuObject)
        {
            // The menu is hidden whenever no data was passed, even if the object is enabled in the
            // scene.
            m_menuObject.SetActive(null != data && data.isShowMenu);
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onClickEmpty()
    {
        // Closing by background tap is only allowed when there is no menu to act on.
        if (null == m_popupData || (null != m_popupData && !m_popupData.isShowMenu))
        {
            OnClickOK();
        }
    }

    public void onClickShowAD()
    {
        EAAdvertisements.instance.ShowAd(true,
        (bool success) =>
        {
            // Only a successful ad grants the item. The ad button is still hidden and the grid
            // re-laid out either way, so the offer can't be retried from this popup.
            if(success && null != m_popupData)
            {
                EAUser.Instance.AddItem(m_popupData.itemData.id, m_popupData.Count);
            }

            if(m_adObject)
            {
                m_adObject.SetActive(false);
            }

            if(m_menuGrid)
            {
                m_menuGrid.Reposition();
            }

			GameAnalytics.traceEvent("Advertisement", "Advertisement_View", "ParcelOutx2AD", string.Empty, 1);
        }, "rewardedVideo");
    }
}
