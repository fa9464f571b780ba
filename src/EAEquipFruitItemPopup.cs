/*
 * Lets the player put fruit items into an animal's equip slots. SetPopupInfo shows the animal's
 * Spine model, builds one list cell per fruit item, binds each slot cell to the animal's current
 * item and preselects a slot. m_selectEquipCell is the state shared between the two halves:
 * SelectEquipCell sets it and empties that slot, and SelectCell then puts a chosen free fruit into
 * it, both on the cells and on the animal. Slot cells report removals back through a callback that
 * updates the matching list cell.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Spine.Unity;


public class EAEquipFruitItemPopupData : PopupData
{

	public EAAnimal animal;

	public EAEquipFruitItemPopupData(EAAnimal animal)
	{
		this.animal = animal;

	}
}

public class EAEquipFruitItemPopup : PopupUI {

    public Transform m_modelParent;
    public ScrollViewGrid m_scrollViewGrid;
	public AnimalEquipFruitItemCell[] m_animalEquipFruitItemCell;
    /// <summary>
    /// List cells are created once in SetPopupInfo. Refresh refills them in order but never adds
    /// new ones.
    /// </summary>
    private List<EAEquipFruitItemCell> m_cells = new List<EAEquipFruitItemCell>();
    public UIPanel m_equipListPaenl;

	[Header("Spine Scale")]
	public bool UseAutoScale;
	public float AutuoScaleWidth;
	public float AutuoScaleHeight;

    EAAnimal m_animal;
	AnimalEquipFruitItemCell m_selectEquipCell;
    EAEquipFruitItemCell m_selectFruitCell;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
	{					
		EAEquipFruitItemPopupData equipFruitItemPopupData = popupData as EAEquipFruitItemPopupData;
		if ( null != equipFruitItemPopupData )
		{
			m_animal = equipFruitItemPopupData.animal;
            SetAnimalData( equipFruitItemPopupData.animal.Data );
		}

        List<FruitItem> items = EAFruitItemManager.Instance.GetFruitItemList();
        if (null != m_scrollViewGrid && null != m_scrollViewGrid.scrollViewItem)
        {
            for (int j = 0; j < items.Count; j++ )
            {
                GameObject cell = MonoBehaviour.Instantiate(m_scrollViewGrid.scrollViewItem.gameObject);
                cell.transform.parent = m_scrollViewGrid.transform;
                cell.transform.localScale = Vector3.one;

                EAEquipFruitItemCell itemCell = cell.GetComponent<EAEquipFruitItemCell>();
                itemCell.Show( this, items[j] );
                m_cells.Add(itemCell);
            }
            m_scrollViewGrid.reposition();
        }

        if( null != m_equipListPaenl )
        {
            // The list panel sits two orders above the model renderer. With defaultDrawOrder 100,
            // one popup and 3 panels, the model draws at 113 and the list at 115.
            m_equipListPaenl.sortingOrder = defaultDrawOrder + 10 * popupStack.Count + popupPanel.Length + 2;
            m_equipListPaenl.depth = m_equipListPaenl.sortingOrder;
        }

		bool exist_unequipped_cell = false;

		for (int j = 0; j < m_animalEquipFruitItemCell.Length; j++) 
		{
			// Each slot hands a removed item back here, so the matching list cell is marked
			// unequipped.
			m_animalEquipFruitItemCell [j].UnequipFruitItemCallback = (FruitItem fruitItem) => 
			{ _unequipFruitItemCell(fruitItem);	};

            if( null != m_animal )
            {
			    m_animalEquipFruitItemCell [j].Equip( m_animal.GetEquipFruitItem (j) );
            }
            // The first empty slot found is selected, which makes it the target for the next fruit
            // picked.
            if (false == exist_unequipped_cell && false == m_animalEquipFruitItemCell[j].isEquip())
            {
                exist_unequipped_cell = true;
                SelectEquipCell( m_animalEquipFruitItemCell[j] );
            }
		}

        if (false == exist_unequipped_cell)
        {
            // When every slot holds an item, slot 0 is highlighted directly rather than through
            // SelectEquipCell. This keeps its item equipped.
            m_selectEquipCell = m_animalEquipFruitItemCell[0];
            m_selectEquipCell.Select();
        }

		base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}

    public override void Refresh()
    {
        base.Refresh();

        List<FruitItem> items = EAFruitItemManager.Instance.GetFruitItemList();

        // Cells past the end of the current item list are shown with null. If 5 cells exist and 3
        // items remain, cells 3 and 4 get null.
        for (int j = 0; j < m_cells.Count; j++)
        {
            if (j < items.Count)
                m_cells[j].Show( this, items[j] );
            else
                m_cells[j].Show( this, null );
        }

        m_scrollViewGrid.reposition();

        for (int j = 0; j < m_animalEquipFruitItemCell.Length; j++)
        {
            m_animalEquipFruitItemCell[j].Refresh();
        }

    }


	void _unequipFruitItemCell(FruitItem fruitItem)
	{
        if( null != fruitItem )
        {
            for (int j = 0; j < m_cells.Count; j++)
            {
                // Matches by Key and stops at the first match, so only one list cell is updated.
                if ( m_cells[j].fruitItem.Key == fruitItem.Key )
                {
                    
					m_cells [j].Unequip ();
                    return;
                }
            }
        }
	}
    private void SetAnimalData(EAAnimalData data)
    {
        if (null != m_modelParent)
        {
            // The skeleton asset path is built from the model name, and the clip "idle" is played
            // looping.
            SkeletonAnimation spine = SkeletonAnimation.NewSkeletonAnimationGameObject(ResourcesManager.LoadAsset<SkeletonDataAsset>(AssetManager.AssetBundleType.None, string.Format("Animal/{0}/SkeletonData", data.Model)));
            spine.initialSkinName = data.Skin;
            spine.Initialize(true);

            spine.state.ClearTracks();
            spine.state.SetAnimation(0, "idle", true);

            spine.transform.parent = m_modelParent.transform;
            spine.transform.localPosition = new Vector3(-15.7f, 0, 0);
            spine.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f) * data.Scale;

            spine.gameObject.layer = LayerMask.NameToLayer("UI");

            MeshRenderer meshRenderer = spine.GetComponent<MeshRenderer>();
            if ( null != meshRenderer )
            {
                meshRenderer.sortingOrder = defaultDrawOrder + 10 * popupStack.Count + popupPanel.Length;
            }

			var c = spine.gameObject.AddComponent<BoxCollider2D>();

			if (null != c && UseAutoScale)
			{
				// Shrinks the model to fit the box, never enlarges it, and never goes below 0.4. A
				// 400×100 collider in a 200×200 box gives min(1, 0.5, 2) = 0.5; a 1000-wide one
				// gives 0.2, which is raised to 0.4. This replaces the 0.8 × data.Scale set above.
				float ratio = 1;
				ratio = Mathf.Min(ratio, AutuoScaleWidth / c.size.x);
				ratio = Mathf.Min(ratio, AutuoScaleHeight / c.size.y);
				ratio = Mathf.Max(ratio, 0.4f); // 너무 과도하게 줄어들일 방지

				spine.transform.localScale = new Vector3(ratio, ratio, 1f);
			}

        }
    }

    public void SelectEquipCell(AnimalEquipFruitItemCell cell)
    {
        if (null != m_selectEquipCell)
        {
            m_selectEquipCell.Unselect();
        }

        // Selecting a slot empties it on the cell and on the animal, then all list cells refresh
        // to reflect the change.
        if (null != cell)
        {
            cell.Select();
            cell.Unequip();
            if ( null != m_animal )
            {
                m_animal.Unequip(cell.Index);
            }
        }

        for( int k = 0; k < m_cells.Count; k++ )
        {
            m_cells[k].Refresh();
        }

        m_selectEquipCell = cell;
    }

    public void SelectCell(EAEquipFruitItemCell cell)
    {
        //장비창 과일을 받고있는 상태에서 장비창에서 장비를 선택하지 않았다면 예외처리
        if (cell.fruitItem.EquipAnimal == null && null != m_selectEquipCell)
        {
            if (null != m_selectFruitCell)
            {
                m_selectFruitCell.Unselect();
            }

            if (null != cell)
            {
                cell.Equip();
            }

            m_selectFruitCell = cell;
            m_selectEquipCell.Equip(cell.fruitItem);

            if( null != m_animal )
            {
				// The fruit goes into the animal at the selected slot's Index, so the cell and the
				// animal stay in step.
				m_animal.EquipFruitItem( m_selectEquipCell.Index,  cell.fruitItem );
            }
        }
    }
}
