/*
 * Seven buttons, each opening the raid popup for one raid boss table entry, 1 through 7. Every
 * handler plays a Boss-type scene transition. When it finishes, the handler shows the raid popup
 * and then hides this one. If the lobby has no scene transform, a press does nothing.
 */
using UnityEngine;

public class RaidTestPopup : PopupUI
{
    /// <summary>
    /// Buttons 2 to 7 repeat this with only the table id changed.
    /// </summary>
    public void onClickButton1()
    {
        if (null != EALobbyUI.Instance.m_sceneTransform) {
            EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.Boss, () => {
                // The boss data is looked up only when the transition completes, not at the press.
                var popupData = new EARaidPopupData(EARaidBossTable.GetData(1));
                PopupUI.ShowPopup(PopupType.EARaidPopup, popupData);
                this.HideUI();
            });
        }
    }

    public void onClickButton2()
    {
        if (null != EALobbyUI.Instance.m_sceneTransform) {
            EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.Boss, () => {
                var popupData = new EARaidPopupData(EARaidBossTable.GetData(2));
                PopupUI.ShowPopup(PopupType.EARaidPopup, popupData);
                this.HideUI();
            });
        }
    }

    public void onClickButton3()
    {
        if (null != EALobbyUI.Instance.m_sceneTransform) {
            EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.Boss, () => {
                var popupData = new EARaidPopupData(EARaidBossTable.GetData(3));
                PopupUI.ShowPopup(PopupType.EARaidPopup, popupData);
                this.HideUI();
            });
        }
    }

    public void onClickButton4()
    {
        if (null != EALobbyUI.Instance.m_sceneTransform) {
            EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.Boss, () => {
                var popupData = new EARaidPopupData(EARaidBossTable.GetData(4));
                PopupUI.ShowPopup(PopupType.EARaidPopup, popupData);
                this.HideUI();
            });
        }
    }

    public void onClickButton5()
    {
        if (null != EALobbyUI.Instance.m_sceneTransform) {
            EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.Boss, () => {
                var popupData = new EARaidPopupData(EARaidBossTable.GetData(5));
                PopupUI.ShowPopup(PopupType.EARaidPopup, popupData);
                this.HideUI();
            });
        }
    }

    public void onClickButton6()
    {
        if (null != EALobbyUI.Instance.m_sceneTransform) {
            EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.Boss, () => {
                var popupData = new EARaidPopupData(EARaidBossTable.GetData(6));
                PopupUI.ShowPopup(PopupType.EARaidPopup, popupData);
                this.HideUI();
            });
        }
    }

    public void onClickButton7()
    {
        if (null != EALobbyUI.Instance.m_sceneTransform) {
            EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.Boss, () => {
                var popupData = new EARaidPopupData(EARaidBossTable.GetData(7));
                PopupUI.ShowPopup(PopupType.EARaidPopup, popupData);
                this.HideUI();
            });
        }
    }

}
