/*
 * Shows a tier badge, score and win/loss record. The score-only overload looks up the tier for the
 * score in EATierTable and forwards to the full overload with no consecutive count.
 */
using UnityEngine;


public class TierUI : MonoBehaviour {
    public UILabel m_scoreLabel;
    public UILabel m_recordLabel;
    public UILabel m_consecutiveLabel;
    public UISprite m_iconSprite;


    public void Show (int score, int win = 0, int lose = 0) {
        EATierData data = EATierTable.GetDataWithScore (score);
        Show (data, score, win, lose);
    }

    public void Show (EATierData data, int score, int win, int lose, int consecutive = -1) {
        if (m_iconSprite) {
            m_iconSprite.spriteName = data.IconFileName;
            // The icon is sized to its atlas sprite so it shows at native size.
            m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
            m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
        }

        if (m_scoreLabel) {
            m_scoreLabel.text = string.Format ("{0}", score);
        }

        if (m_recordLabel) {
            m_recordLabel.text = string.Format ("RECORD  W [00ff06]{0}[-] L [ff0000]{1}[-]", win, lose);
        }

        // A value of -1, the default, means there is no consecutive count, and the label's text is
        // left unchanged.
        if (m_consecutiveLabel && consecutive != -1) {
            m_consecutiveLabel.text = string.Format (LangPack.Get ("ConsecutiveCount"), consecutive);
        }
    }
}
