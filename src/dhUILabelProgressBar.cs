/*
 * Shows current and max as text, with current truncated, and fills the bar by current / max: 37.8
 * of 50 shows "37/50" and a fill of 0.756.
 */
using UnityEngine;

public class dhUILabelProgressBar : MonoBehaviour
{
    public UILabel m_valueLabel;
    public UIProgressBar m_progressBar;

    public void ShowUI(float current, int max)
    {
        if (m_valueLabel)
        {
            m_valueLabel.text = string.Format("{0}/{1}", (int)current, max);
        }

        if (m_progressBar)
        {
            m_progressBar.Set(current / max, true);
        }
    }
}
