/*
 * Shows exactly one of the on and off sprites to match the status; unset sprites are skipped.
 */
using UnityEngine;

public class ToggleSwitch : MonoBehaviour {
	public UISprite m_onSprite;
	public UISprite m_offSprite;
	
	public void setStatus(bool b){
		if(m_onSprite) {
			m_onSprite.gameObject.SetActive(b);
		}
		if(m_offSprite) {
			m_offSprite.gameObject.SetActive(!b);
		}
	}
}
