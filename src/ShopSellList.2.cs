/*
 * Builds the sell grid: SetTypeItem filters the player's item slots into m_arrItemShownId, a list
 * of slot indexes for one category, and UpdateItemSlot sizes the grid from it and redraws.
 * UpdateListItem fills each icon and marks which slot is selected; m_nItemIdSeleted remembers one
 * selected slot index per category, with -1 for none. Clicking an icon stores its slot index,
 * passes the item to ShopItemDetail and hooks up OnRefresh, which after a sale clears the
 * selection if needed and rebuilds both the detail and the grid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class ShopSellList : GameListView
{
	public ShopSellList()
	{
		// One entry per category; the values are slot indexes into m_MainItemSlot, not grid
		// positions.
		m_nItemIdSeleted = new int[]{-1,-1,-1};//usable, equipment, material.
		// The list starts on the equipment category.
		m_nTypeItm = 1;
	}
	
	protected override void SubStart()
	{
		if(!ABLoader.IsReady())
			return;
		
		UpdateItemSlot();
	}
	
	public override void UpdateListItem(GameListItem goList)
	{
		// Grid cells past the shown count are hidden; with 7 items and 10 cells, cells 7 to 9 are
		// hidden.
		if(goList.ItemId>= m_nDataCount || goList.ItemId<0)
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);
			int id = m_arrItemShownId[goList.ItemId];	//find itm id in arryShoItemId

			if(m_MainItemSlot[id]!=null)
			{
				var itemBag	= GamePlay.data.Player.ItemBag;
				// Equiped becomes 1 for items found in the item bag and -1 otherwise, and
				// SetTypeItem lists only equipment with Equiped below 0.
				if(itemBag.IsItemInBag(m_MainItemSlot[id].InvId))
				{
					m_MainItemSlot[id].Equiped = 1;
				}
				else
				{
					m_MainItemSlot[id].Equiped = -1;
				}
			}

			goList.GetComponent<ItemIcon>().Init(m_MainItemSlot[id]);		
			goList.GetComponent<ItemIcon>().Btn.SetMouseUpCallback(CBClickItem);
			if(m_nItemIdSeleted[m_nTypeItm] == id)
			{
				goList.GetComponent<ItemIcon>().m_bSelected = true;
			}
			else
			{
				goList.GetComponent<ItemIcon>().m_bSelected = false;
			}
					
			// A selection held by InventoryItemDetail also marks the matching icon and becomes
			// this category's selection.
			if(InventoryItemDetail.itmSelected != null
			&& InventoryItemDetail.itmSelected.InvId.Equals(goList.GetComponent<ItemIcon>().Item.InvId))
			{
				m_nItemIdSeleted[m_nTypeItm] = id;
				goList.GetComponent<ItemIcon>().m_bSelected = true;
			}
		}
	}
	
	public override GameObject GetListItem()
	{
		GameObject ret = (GameObject)GameObject.Instantiate(Resources.Load("Prepare/itemIcon"));		
		return ret;
	} 
	
	//Type : usable, equipment, material
	private void SetTypeItem(int nType)
	{
		m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();
		if(m_arrItemShownId == null)
		{
			m_arrItemShownId = new List<int>();
		}
		else
		{
			m_arrItemShownId.Clear();
		}
		
		m_nTypeItm = nType;
		// Any nType other than 0, 1 or 2 filters as Equipment; matching uses Contains, so a type
		// string that includes the word also matches.
		string strType = "Equipment";
		if(nType == 0)
		{
			strType = "Usable";
		}
		
		if(nType == 1)
		{
			strType = "Equipment";
		}
		
		if(nType == 2)
		{
			strType = "Material";
		}
		
		// Every category needs the item unlocked with a sell price above 0; usable items also need
		// a count above 0, and equipment must not be equipped (Equiped below 0).
		for(int i = 0; i < m_MainItemSlot.Length ; ++i)
		{
			if(m_MainItemSlot[i].Type.Contains(strType))
			{
				if(m_nTypeItm == 0)
				{
					if(m_MainItemSlot[i].Count > 0 
					&& m_MainItemSlot[i].IsLock == false
					&& m_MainItemSlot[i].SellPrice > 0)
						m_arrItemShownId.Add(i);
				}
				else if(m_nTypeItm == 1)
				{
					if(m_MainItemSlot[i].Equiped < 0 
					&& m_MainItemSlot[i].IsLock == false
					&& m_MainItemSlot[i].SellPrice > 0)
						m_arrItemShownId.Add(i);
				}
				else
				{
					if(m_MainItemSlot[i].IsLock == false
					&& m_MainItemSlot[i].SellPrice > 0)
						m_arrItemShownId.Add(i);
				}
			}
		}
	}
	
	public void UpdateItemSlot()
	{
		UpdateItemSlot(m_nTypeItm, false);
	}
	
    public void UpdateItemSlot(int nType, bool bForceStart = false)
    {		
		// Forcing a start resets the drag position to the beginning.
		if(bForceStart)
			m_Drag.SetStart();	
		
		m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot(); 
		
		SetTypeItem(nType);		
		m_nDataCount = m_arrItemShownId.Count;		
		// Five icons per row.
		m_nNumColInRow = 5;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;
		
		InitItem(true);
	}
	
	void CBClickItem(GameObject go)
	{
		ClearAllSelected();
		// The clicked object is the icon's button; its parent carries the ItemIcon and the grid
		// position.
		ItemIcon Itm = go.transform.parent.GetComponent<ItemIcon>();
		Itm.m_bSelected = true;
		int id = go.transform.parent.GetComponent<GameListItem>().ItemId;
		// The grid position is mapped to a slot index; for example, position 2 with shown ids [4,
		// 9, 12] stores 12.
		m_nItemIdSeleted[m_nTypeItm] = m_arrItemShownId[id];

		//update detail.
		ShopItemDetail ShopItem = GetComponentInChildren<ShopItemDetail>();
		ShopItemDetail.itmSelected = Itm.Item;

		ShopItem.mCBRefreshItem = new Action<bool>(OnRefresh);
	}
	
	void ClearAllSelected()
	{
		ItemIcon Itm = null;
		for(int i=0;i<m_listItemBuffer.Count;++i)
		{
			Itm = m_listItemBuffer[i].GetComponent<ItemIcon>();
			Itm.m_bSelected = false;
		}
	}
	
	void Update()
	{
		if(!ABLoader.IsReady())
			return;
		
		// Dragging is turned off while GameUtil.gd is set.
		m_Drag.bProcess = (GameUtil.gd==null)? true : false;
	}
	
	/// <summary>
	/// Returns the slot index of the shown item with this inventory id, or -1 if no shown item has
	/// it.
	/// </summary>
	int GetShowIdFromInvId(string sInvId)
	{		
		for(int i=0;i<m_arrItemShownId.Count;++i)
		{
			ItemSlot itm = GamePlay.data.Player.GetAllItemSlot()[m_arrItemShownId[i]];
			if(sInvId.Equals(itm.InvId))
			{
				return m_arrItemShownId[i];
			}
		}
		return -1;
	}
	
	internal void UpdateItemDetail()
	{
		//update detail.
		int id = m_nItemIdSeleted[m_nTypeItm];		
		// The bounds check covers -1 and indexes left over from a longer slot array.
		if(id>-1 && id<m_MainItemSlot.Length)
		{
			ItemSlot Itm = m_MainItemSlot[id];
			ShopItemDetail.itmSelected = Itm;
		}
		else
		{
			ShopItemDetail.itmSelected = null;
		}
	}

	public void OnRefresh(bool bClearSeletion)
	{
		if (bClearSeletion)
		{
			// Clearing comes before UpdateItemDetail so the detail panel empties when the sold
			// item is gone.
			m_nItemIdSeleted[m_nTypeItm] = -1;
		}
		UpdateItemDetail();
		UpdateItemSlot();
	}
}
