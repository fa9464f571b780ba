/*
 * Shows one inventory item's name, icon, unit type and count, and handles taps on it. The first
 * Show overload stores the item, clears the selection and shows the user's owned count. The second
 * shows a given value in a lack or normal style without storing the item. onClickButton uses the
 * stored item: enhanced stones go to the owning popup when it is in combination-stone view, and
 * other items toggle an info panel.
 */
using UnityEngine;

public class ItemInventoryCell : MonoBehaviour {
    public UILabel m_nameLabel;
    public UILabel m_valueLabel;
    public UILabel m_unitTypeLabel;
    public UISprite m_iconSprite;
    public UISprite m_unitTypeIconSprite;
    public GameObject m_infoObject;
    public GameObject m_selectObject;

    public EAItemlInventoryPopup m_popup;

    private EAItemData m_itemData;



    public EAItemData ItemData {
        get {
            return m_itemData;
        }
    }

    public void Show (EAItemData itemData) {
        if (!itemData)
            return;

        _show (itemData);

        m_itemData = itemData;
        Unselect ();

        // The owned count is shown against a fixed 999 using NGUI colour markup.
        if (m_valueLabel)
            m_valueLabel.text = string.Format ("[e83a21ff]{0}[-][3d312dff]/999[-]", EAUser.Instance.GetItemCount (itemData.id));
    }

    /// <summary>
    /// This overload does not set m_itemData or change the selection, so taps do nothing unless the
    /// first overload stored an item earlier.
    /// </summary>
    public void Show (EAItemData itemData, int value, bool isLack) {
        if (m_valueLabel)
            m_valueLabel.text = string.Format (isLack ? "[e83a21ff]{0}[-]" : "[3d312dff]{0}[-]", value);

        _show (itemData);
    }

    private void _show (EAItemData itemData) {

        if (!itemData)
            return;

        if (m_nameLabel)
            m_nameLabel.text = itemData.name;

        if (m_iconSprite)
            m_iconSprite.spriteName = itemData.IconFileName;

        if (itemData.unitType != EAAnimalData.UnitType.None) {
            if (m_unitTypeIconSprite)
                m_unitTypeIconSprite.spriteName = string.Format ("buy_unittype_{0}", itemData.unitType.ToString ().ToLower ());

            if (m_unitTypeLabel)
                m_unitTypeLabel.text = LangPack.Get (itemData.unitType.ToString ());
        }
    }

    public void Select () {
        if (m_selectObject)
            m_selectObject.SetActive (true);
    }

    public void Unselect () {
        if (m_selectObject)
            m_selectObject.SetActive (false);
    }


    public void onClickButton () {
        SoundManager.instance.PlaySound (SoundManager.SoundType.effect, "btn_main");

        if (m_itemData) {
            if (m_itemData.itemType == EAItemData.ItemType.EnhancedStone) {
                if (null != m_popup && m_popup.viewMode == EAItemlInventoryPopup.ViewMode.CombinationStoneView) {
                    // Item id 12 is refused with an alert instead of being passed to the popup's
                    // stone selection.
                    if (m_itemData.id == 12) {
                        CommonAlertPopupData commonAlertPopupData = new CommonAlertPopupData(LangPack.Get("Stone_fusion_4"));
                        PopupUI.ShowPopup(PopupType.CommonAlertPopup, commonAlertPopupData);
                    } else {
                        m_popup.onSelectStone(this);
                    }
                }
            } else {
                if (m_infoObject)
                    m_infoObject.SetActive(!m_infoObject.activeSelf);
            }
        }
    }
}
