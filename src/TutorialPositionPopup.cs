/*
 * Shows one tutorial step either as a message or as a marked touch point. The step's TutorialData
 * arrives in TutorialPositionPopupData. A non-empty message key switches to message mode;
 * otherwise four markers surround the stored position. Pressing the popup marks the step complete
 * and moves to the next.
 */
using UnityEngine;

public class TutorialPositionPopupData : PopupData
{
    public TutorialData Data;
    public TutorialPositionPopupData (TutorialData data)
    {
        this.Data = data;
    }
}

public class TutorialPositionPopup : PopupUI
{
    public enum Direction
    {
        Top,
        Right,
        Bottom,
        Left
    };

    public Transform[]         trans;
    public Spine.Unity.SkeletonAnimation m_spine;
    public GameObject          m_touchArea;
    public GameObject          m_directionAreas;
    public GameObject          m_messageLayer;
    public UILabel             m_label;
    private Size2D             m_touchSize = new Size2D(120, 120);

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        var data = popupData as TutorialPositionPopupData;
        if (null != data) {
            // Stored coordinates are shifted into local space, e.g. PositionX 400 and PositionY
            // 600 give (80, 32).
            int posX = data.Data.PositionX - 320;
            int posY = data.Data.PositionY - 568;
            bool isMessage  = (0 < data.Data.MessageKey.Length);
            if (isMessage) {
                if (null != m_label) {
                    m_label.text = LangPack.Get(data.Data.MessageKey);
                }
            } else {
                if (null != trans) {
                    // Markers follow the Direction order Top, Right, Bottom, Left, each 60 units
                    // (half the 120 touch size) from the point; trans needs at least four entries.
                    trans[0].localPosition = new Vector3(posX, posY + (m_touchSize.height * 0.5f), 0);
                    trans[1].localPosition = new Vector3(posX + (m_touchSize.width * 0.5f) , posY, 0);
                    trans[2].localPosition = new Vector3(posX, posY - (m_touchSize.height * 0.5f), 0);
                    trans[3].localPosition = new Vector3(posX - (m_touchSize.width * 0.5f) , posY, 0);
                }
            }
            // The touch area and message layer show only in message mode, the direction markers
            // only otherwise.
            if (null != m_touchArea) {
                m_touchArea.SetActive(isMessage);
            }
            if (null != m_messageLayer) {
                m_messageLayer.SetActive(isMessage);
            }
            if (null != m_directionAreas) {
                m_directionAreas.SetActive(!isMessage);
            }
            if (null != m_spine) {
                m_spine.transform.localPosition = new Vector3(posX, posY, 0);
                MeshRenderer renderer = m_spine.GetComponent<MeshRenderer>();
                if (null != renderer) {
                    // The spine draws at the start of this popup's block of ten in the popup
                    // stack.
                    renderer.sortingOrder = defaultDrawOrder + 10 * PopupUI.popupStack.Count;
                }
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onClick()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");
        EAUser.Instance.completeTutorial();
        EAUser.Instance.nextTutorial();
    }

}
