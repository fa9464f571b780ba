/*
 * Shows the combining of one enchant stone into its product. Show stores the item; Refresh draws
 * the material and product icons, the owned/required count and the button sprite.
 * onClickCombination checks the product id and count again, asks EAUser to combine, and on success
 * shows the reward popup and refreshes both the owning popup and this view.
 */
using UnityEngine;

public class EnchantStoneCombinationUI : MonoBehaviour {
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

    public UISprite m_materialSpirte;
    public UISprite m_gainSprite;

    public UISprite m_combinationButtonSprite;
    public UILabel m_materialValueLabel;
    public UILabel m_gainValueLabel;

    public EAItemlInventoryPopup m_popup;

    private EAItemData m_itemData;

    public void Show(EAItemData data)
    {
        m_itemData = data;

        Refresh();
    }

    public void Refresh()
    {
        if(m_itemData)
        {
            
            if(m_materialSpirte)
            {

                m_materialSpirte.spriteName = m_itemData.IconFileName;

            }

            // The product icon changes only for a positive product id; otherwise the previous
            // sprite stays.
            if(0 < m_itemData.CombinationProductID)
            {
                EAItemData newData = EAItemTable.GetData(m_itemData.CombinationProductID);

                if (m_gainSprite)
                    m_gainSprite.spriteName = newData.IconFileName;
            }

            int itemCount = EAUser.Instance.GetItemCount(m_itemData.id);
            int combinationCount = m_itemData.CombinationMaterialValue;
            // Short when fewer are owned than needed: 3 owned of 5 shows 3 in red with the locked
            // button, while 5 of 5 shows blue.
            bool isLackCount = combinationCount > itemCount;

            if (m_materialValueLabel)
                m_materialValueLabel.text = string.Format(isLackCount ? "[e83a21ff]{0}[-][3d312dff]/{1}[-]" : "[1b75bbff]{0}[-][3d312dff]/{1}[-]", itemCount, combinationCount);

            if (m_combinationButtonSprite)
            {
                m_combinationButtonSprite.spriteName = isLackCount ? "btn_lock" : "btn_blue_l";
            }
        }
    }

    public void onClickCombination()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        // The count is checked again here because the locked sprite only changes the look; the
        // product id must also be nonzero.
        if(m_itemData && 0 != m_itemData.CombinationProductID && m_itemData.CombinationMaterialValue <= EAUser.Instance.GetItemCount(m_itemData.id))
        {
            if(EAUser.Instance.CombinationItem(m_itemData.id))
            {
                EAParceOutRewardPopupData data = new EAParceOutRewardPopupData(EAItemTable.GetData(m_itemData.CombinationProductID), false, 0);
                PopupUI.ShowPopup(PopupType.EAParceOutRewardPopup, data, null, null);

                // The owning popup refreshes first, then this view re-reads the count after
                // combining.
                if (m_popup)
                    m_popup.Refresh();

                Refresh();
            }
        }
    }

    public void onClickCancel()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        // Hiding is left to the owning popup.
        if (m_popup)
            m_popup.HideStoneCombinationUI();
    }
}
