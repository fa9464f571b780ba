/*
 * Fills one row of a tier list: the icon at native atlas size, the name, the score range, the gold
 * reward and an optional item reward looked up by RewardItemID. isLast hides the separator line
 * under the final row.
 */
using UnityEngine;


public class TierInfoCell : MonoBehaviour {
    public UISprite m_iconSprite;
    public UISprite m_enchantStoneIconSprite;
    public UILabel m_nameLabel;
    public UILabel m_scoreLabel;
    public UILabel m_goldLabel;
    public UILabel m_enchantStoneLabel;
    public GameObject m_goldObject;
    public GameObject m_enchantObject;
    public GameObject m_lineObject;


    public void Show (EATierData data, bool isLast) {
        if (m_iconSprite) {
            m_iconSprite.spriteName = data.IconFileName;
			m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
			m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
        }

        if (m_nameLabel)
            m_nameLabel.text = data.name;

        if (m_scoreLabel) {
            // A tier whose Max is above 5000 is shown open-ended as Min followed by a tilde.
            // Example: Min 3000 with Max 9999 shows 3000~, while Min 2000 with Max 2999 uses the
            // localized range format.
            if (5000 < data.Max) {
                m_scoreLabel.text = string.Format ("{0}~", data.Min);
            } else {
                m_scoreLabel.text = string.Format (LangPack.Get ("TierInfoCell_score"), data.Min, data.Max);
            }
        }

        if (m_goldLabel) {
            m_goldLabel.text = string.Format ("{0}", data.RewardGold);
        }

        EAItemData itemData = EAItemTable.GetData (data.RewardItemID);

        if (itemData) {
            if (m_enchantStoneIconSprite) {
                m_enchantStoneIconSprite.spriteName = itemData.IconFileName;
            }

            if (m_enchantStoneLabel) {
                m_enchantStoneLabel.text = string.Format (LangPack.Get ("TierInfoCell_reward"), itemData.name, data.RewardItemValue);
            }
        }

        // Without a reward item the enchant part is hidden and the gold part is moved to its local
        // origin.
        if (m_enchantObject)
            m_enchantObject.SetActive (null != itemData);

        if (!itemData) {
            m_goldObject.transform.localPosition = Vector3.zero;
        }


        if (m_lineObject) {
            m_lineObject.SetActive (!isLast);
        }
    }
}
