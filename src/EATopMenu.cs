/*
 * Shows the user's gold and god stone in the top bar, and lets other screens raise its panel or
 * return it to the default order.
 */
using UnityEngine;

/*
 * 상단 바의 재화값 표시
 */
public class EATopMenu : MonoBehaviour {
    private const int DEFAULT_DEPTH = 100;

    public UILabel m_goldLabel;
    public UILabel m_godStoneLabel;
    public UIPanel m_panel;

    static EATopMenu _instance = null;
	public static EATopMenu Instance
    {
		get
        {
            // The object is searched for once and cached. While none exists it stays null and is
            // searched for again on the next call.
            if ( null == _instance )
			{
                _instance = FindObjectOfType(typeof(EATopMenu)) as EATopMenu;
            }
            return _instance;
        }
    }

    public void Refresh()
	{
		// Numbers get thousands separators, so 1234567 shows as 1,234,567 and 0 shows as 0.
		if( m_goldLabel )
			m_goldLabel.text = string.Format( "{0:#,###0}", EAUser.Instance.gold );
        
		if ( m_godStoneLabel )
			m_godStoneLabel.text = string.Format("{0:#,###0}", EAUser.Instance.godStone );
    }
    public void SetDepth(int depth)
    {
        if (m_panel)
        {
            // Both the sorting order and the panel depth are set so the bar is ordered
            // consistently.
            m_panel.sortingOrder = depth;
            m_panel.depth = depth;
        }
    }

    public void SetDefaultDepth()
    {
        if(m_panel)
        {
            m_panel.sortingOrder = DEFAULT_DEPTH;
            m_panel.depth = DEFAULT_DEPTH;
        }
    }
}
