/*
 * One page dot whose selected flag decides whether the child selection sprite is shown; every
 * setter refreshes that sprite at once.
 */
using UnityEngine;

public class PaginationItemUI : MonoBehaviour {
	public UISprite m_selectSprite;
	private bool m_selected;
	public bool isSelect { 
		get { 
			return m_selected; 
		}
	}
	
	public void Show(bool selected){
		m_selected = selected;
		updateSelectSprite();
	}
	
	public void Select(){
		m_selected = true;
		updateSelectSprite();
	}
	public void Unselect(){
		m_selected = false;
		updateSelectSprite();
	}
	private void updateSelectSprite(){
		if(m_selectSprite)
			m_selectSprite.gameObject.SetActive(m_selected);
	}
}
