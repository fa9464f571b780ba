/*
 * Shows one raid boss's title and reward icons, and highlights it when its Day text matches
 * today's weekday name. Slots 0 and 1 always show gold and godstone, and fruit rewards fill the
 * slots from index 2 onward.
 */
using UnityEngine;

public class RaidBossRewardCell : MonoBehaviour
{
    public RaidBossRewardObjectCell[] m_cells;
    public GameObject m_selectObject;
    public UILabel m_titleLabel;

    EARaidBossData m_bossData;

    public void Show(EARaidBossData bossData)
    {
        m_bossData = bossData;

        if (m_titleLabel)
            m_titleLabel.text = string.Format("{0} {1} : {2}", LangPack.Get(bossData.Day), LangPack.Get("Help_5"), bossData.name);

        if (m_selectObject)
            m_selectObject.SetActive(bossData.Day.Equals(System.DateTime.Now.ToString("dddd")));

        m_cells[0].Show(null, true, false);
        m_cells[1].Show(null, false, true);

        for (int i = 0; i < bossData.RewardFruitIDs.Length; i++)
            m_cells[i+2].Show(EAFruitItemTable.GetData(bossData.RewardFruitIDs[i]), false, false);
    }

    public void onClick()
    {
    }
}
