/*
 * Lists the rewards of one shop entry. Each reward id is looked up in EAItemTable, and its icon,
 * name and amount are written into the cell at the same index.
 */
using System;
using UnityEngine;

public class EAProductInfoPopupData : PopupData
{
    public EAShopData ShopData;

    public EAProductInfoPopupData(EAShopData shopData)
    {
        ShopData = shopData;
    }
}

public class EAProductInfoPopup : PopupUI
{
    public UILabel m_title;
    public dhUILabelButton[] m_cells;

    public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        EAProductInfoPopupData data = popupData is EAProductInfoPopupData ? (EAProductInfoPopupData)popupData : null;

        if (null != data)
        {
            if (m_title)
            {
                m_title.text = data.ShopData.name;
            }

            // Needs at least as many cells as reward ids. Cells whose item id is not in the table,
            // or that lie past the reward count, keep their scene state.
            for (int i = 0; i < data.ShopData.RewardIds.Length; ++i)
            {
                EAItemData itemData = EAItemTable.GetData(data.ShopData.RewardIds[i]);
                if (null != itemData)
                {
                    m_cells[i].Sprite.spriteName = itemData.IconFileName;
                    // LangPack's ProductInfo format gets the item name as {0} and the reward
                    // amount as {1}.
                    m_cells[i].Label.text = string.Format(LangPack.Get("ProductInfo"), itemData.name, data.ShopData.RewardValues[i]);
                    m_cells[i].cacheGameObject.SetActive(true);
                }
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
