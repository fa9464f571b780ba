/*
 * Shows one stone item's name and the user's current count, with a different frame when the count
 * is zero or less. Show stores the item and the owning popup, then calls Refresh, which re-reads
 * the count. A tap passes the cell to the popup's SelectStoneCell, trying the animal enchant popup
 * first and then the fruit item enchant popup.
 */
using UnityEngine;

public class StoneCell : MonoBehaviour {
    public UILabel m_nameLabel;
    public UILabel m_countLabel;
    public UISprite m_countBgSprite;
    public GameObject m_selectObj;

    EAItemData m_data;

    PopupUI m_popup;

    public EAItemData ItemData {
        get {
            return m_data;
        }
    }

    public void Show (EAItemData data, PopupUI popup) {
        m_data = data;
        m_popup = popup;

        Refresh ();
    }

    /// <summary>
    /// Can be called again after the inventory changes to update the count without calling Show.
    /// </summary>
    public void Refresh () {

        if (m_data) {
            if (m_nameLabel)
                m_nameLabel.text = m_data.name;

            int count = EAUser.Instance.GetItemCount (m_data.id);

            if (m_countLabel) {
                m_countLabel.text = string.Format ("{0}", count);
            }

            if (m_countBgSprite) {
                // Example: a count of 0 picks number_frame_red, and a count of 3 picks
                // number_frame_yellow.
                m_countBgSprite.spriteName = count <= 0 ? "number_frame_red" : "number_frame_yellow";
            }
        }
    }

    public void Select () {
        if (m_selectObj)
            m_selectObj.SetActive (true);
    }

    public void UnSelect () {
        if (m_selectObj)
            m_selectObj.SetActive (false);
    }


    public void onClickButton () {
        SoundManager.instance.PlaySound (SoundManager.SoundType.effect, "btn_powerstone");

        if (m_popup) {
            // The popup is held as the base PopupUI, and these casts pick the enchant type. Any
            // other popup type ignores the tap.
            EAAnimalEnchantPopup enchantPopup = m_popup as EAAnimalEnchantPopup;
            if (enchantPopup) {
                enchantPopup.SelectStoneCell (this);
            } else {
                EAFruitItemEnchantPopup itemEnchantPopup = m_popup as EAFruitItemEnchantPopup;
                if (itemEnchantPopup)
                    itemEnchantPopup.SelectStoneCell(this);
            }
        }
    }

}
