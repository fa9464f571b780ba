/*
 * Sets a confirm popup's title and button text from CommonConfirmPopupData, then hands off to the
 * shared popup setup.
 */
using System;
public class CommonConfirmPopupData : PopupData
{
    public string title;
    public string buttonText;
    public CommonConfirmPopupData(string title, string buttonText)
    {
        this.title = title;
        this.buttonText = buttonText;
    }
}

public class CommonConfirmPopup : PopupUI
{
    public UILabel m_titleLabel;
    public UILabel m_buttonLabel;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        CommonConfirmPopupData d = popupData as CommonConfirmPopupData;
        // Each label is written only if assigned; with any other data type both labels keep their
        // previous text.
        if (d != null)
        {
            if (m_titleLabel != null)
                m_titleLabel.text = d.title;

            if (m_buttonLabel != null)
                m_buttonLabel.text = d.buttonText;
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
