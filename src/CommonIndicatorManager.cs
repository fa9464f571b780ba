/*
 * Reference-counted busy indicator: each Show adds one claim and opens the shared indicator popup
 * only if none is open, and each Hide drops one, closing the popup when the count reaches zero.
 */
using UnityEngine;

public class CommonIndicatorManager : Nullable {
	private PopupUI m_popup;
	private int m_retainCount;
	
	private static CommonIndicatorManager _instance = null;
	public static CommonIndicatorManager instance {
		get {
			if(_instance == null) {
				_instance = new CommonIndicatorManager();
			}
			return _instance;
		}
	}
	
	public void Show(){
		m_retainCount++;
		if(null == m_popup){
			m_popup = PopupUI.ShowPopup(PopupType.CommonIndicatorPopup);	
		}
	}
	public void Hide(){
		m_retainCount = Mathf.Max(0, m_retainCount-1);
		if(m_popup && 0 == m_retainCount) {
			m_popup.HideUI();
			m_popup = null;
		}
	}
}
