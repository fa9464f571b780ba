/*
 * Pause popup that closes itself on click; when destroyed, it sets Time.timeScale back to the
 * value held in EAUser.PreTimeScale.
 */
using UnityEngine;

public class PausePopup : PopupUI
{
    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Time.timeScale = EAUser.PreTimeScale;
    }

    public void onClick()
    {
        _hideUI();
    }

}
