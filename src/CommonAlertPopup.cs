/*
 * Shows one message: the description from CommonAlertPopupData goes into the label before the
 * shared popup setup runs.
 */
using System;

public class CommonAlertPopupData : PopupData
{
    public string desc;
    public CommonAlertPopupData(string s)
    {
        desc = s;
    }
}

public class CommonAlertPopup : PopupUI
{
    public UILabel m_descLabel;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        CommonAlertPopupData d = popupData as CommonAlertPopupData;
        // Any other data type, or a missing label, leaves the label text as it was.
        if (d != null && m_descLabel != null)
            m_descLabel.text = d.desc;

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
