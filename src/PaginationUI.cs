/*
 * Row of page dots: Show clones the item prefab once per page under the grid and marks the chosen
 * one, Select moves the mark, and the step helpers move it by one.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaginationUI : MonoBehaviour {
	public UIGrid m_grid;
	public GameObject m_item;
	private int m_total;
	private int m_selectIndex;
	
	private List<PaginationItemUI> m_items = new List<PaginationItemUI>();
	
	public void Show(int total, int selectIdx){
		m_total = total;
		m_selectIndex = selectIdx;
		if(m_item && m_grid){
			for(int i=0; i<total; ++i){
				GameObject o = Instantiate(m_item);
				o.transform.parent = m_grid.transform;
				o.transform.localScale = Vector3.one;
				PaginationItemUI item = o.GetComponent<PaginationItemUI>();
				if(item){
					item.Show(i == m_selectIndex);
					m_items.Add(item);
				}
			}
			m_grid.Reposition();
		}
	}
	
	public void Select(int index){
		// Out-of-range or unchanged indices are ignored: with total 5, NextSelect at index 4 asks
		// for 5 and returns.
		if(m_selectIndex == index || 0 > index || m_total <= index)
			return ;
		m_items[m_selectIndex].Unselect();
		m_items[index].Select();
		m_selectIndex = index;
	}
	
	public void PreviousSelect(){
		Select(m_selectIndex-1);
	}
	
	public void NextSelect(){
		Select(m_selectIndex+1);
	}
}
