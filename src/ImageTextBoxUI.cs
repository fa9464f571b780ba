/*
 * Thin setters for a label's text and colour and a sprite's name; each does nothing when its
 * widget reference is unset.
 */
using UnityEngine;

public class ImageTextBoxUI : MonoBehaviour {
	public UILabel m_label;
	public UISprite m_sprite;
	public GameObject CacheGameObject;
	
	public void setString(string s){
		if(m_label) {
			m_label.text = s;
		}
	}
	public void setTextColor(Color color){
		if(m_label) {
			m_label.color = color;
		}
	}
	public void setSpriteName(string s){
		if(m_sprite) {
			m_sprite.spriteName = s;
		}
	}
}
