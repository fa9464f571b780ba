/*
 * Confirmation popup for a sale. EAAnimalSellPopupData carries a title and an amount, and
 * SetPopupInfo writes the title and shows the amount on a rolling label. The ok and cancel actions
 * go straight to the base popup.
 */
using System;
using UnityEngine;

public class EAAnimalSellPopupData : PopupData
{
    public int value;
    public string title;

    public EAAnimalSellPopupData(string title, int v)
    {
        this.title = title;
        value = v;
    }
}

public class EAAnimalSellPopup : PopupUI
{
    public dhLabelRolling m_labelRolling;
    public UILabel m_titleLabel;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        EAAnimalSellPopupData data = popupData as EAAnimalSellPopupData;

        if(data != null)
        {
            if(m_titleLabel)
            {
                m_titleLabel.text = data.title;
            }

            if(m_labelRolling)
            {
                // The rolling label is reset to zero before moving to the amount, so it doesn't
                // start from a value it held before.
                m_labelRolling.InitValue(0, 0);
                m_labelRolling.MoveToTime(0, data.value);
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
