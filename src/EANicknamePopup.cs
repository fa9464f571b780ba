/*
 * Nickname entry popup: the confirm button submits the label's text, and after a successful save
 * it grants the starter god stones, closes, and starts the tutorial.
 */
using System;
using UnityEngine;

public class EANicknamePopup : PopupUI
{
    public UILabel m_nameLabel;

    public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onClickConfirmButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        // Names shorter than 2 characters are ignored without any feedback, and the popup stays
        // open.
        if(m_nameLabel && 2 <= m_nameLabel.text.Length)
        {
            EAUser.Instance.SetNickname(m_nameLabel.text, (success) =>
            {
                if (success)
                {
                    // The 10 god stones are added only when the balance is exactly zero, so
                    // submitting again with stones already held grants nothing.
                    if (0 == EAUser.Instance.godStone)
                    {
                        EAUser.Instance.AddGodStone(10);
                    }

                    HideUI();

                    EAUser.Instance.ShowTutorial();
                }
            });
        }
    }
}
