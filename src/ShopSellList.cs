/*
 * Builds the shop's sell grid from the player's item slots. UpdateItemSlot reloads every slot, and
 * SetTypeItem filters them by tab into m_arrItemShownId. The base GameListView then calls
 * UpdateListItem for each pooled icon, whose ItemId indexes that filtered list. Clicking an icon
 * records the chosen slot index for the current tab and hands the item to ShopItemDetail, whose
 * refresh callback OnRefresh rebuilds the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopSellList : GameListView
{
	/// <summary>
	/// Full slot array from the player; grid positions map into it through m_arrItemShownId.
	/// </summary>
	private ItemSlot[] m_MainItemSlot;
	/// <summary>
	/// Maps each grid position to an index in m_MainItemSlot; SetTypeItem clears and refills it on
	/// every rebuild.
	/// </summary>
	private List<int> m_arrItemShownId;

	private int m_nSate;

	/// <summary>
	/// Selected slot index for each of tabs 0, 1 and 2, where -1 means none, so each tab keeps its
	/// own selection when the tab changes.
	/// </summary>
	private int[] m_nItemIdSeleted = new int[3] { -1, -1, -1 };
	/// <summary>
	/// Current tab: 0 usable, 1 equipment, 2 material; the grid starts on equipment.
	/// </summary>
	private int m_nTypeItm = 1;

    public ShopSellList()
        : base()
    {
	}
	
	protected override void SubStart () 
	{
        // The grid is only built here once asset bundles are ready; otherwise Start leaves it
        // unbuilt.
        if (ABLoader.IsReady())
        {
            UpdateItemSlot();
        }
	}

    public override void UpdateListItem(GameListItem goList)
    {
        // Positions past the filtered count belong to spare pooled icons, e.g. ItemId 7 when only
        // 5 items pass, and are hidden.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        goList.gameObject.SetActive(true);

        int nID = m_arrItemShownId[goList.ItemId];
        // Equiped is overwritten from the battle bag before drawing: 1 when the item is in the
        // bag, -1 otherwise. The equipment filter in SetTypeItem reads this value on the next
        // rebuild.
        if (m_MainItemSlot[nID] != null)
        {
            BattleItemBag bag = GamePlay.data.Player.ItemBag;
            if (bag.IsItemInBag(m_MainItemSlot[nID].InvId))
            {
                m_MainItemSlot[nID].Equiped = 1;
            }
            else
            {
                m_MainItemSlot[nID].Equiped = -1;
            }
        }

        goList.GetComponent<ItemIcon>().Init(m_MainItemSlot[nID]);
        goList.GetComponent<ItemIcon>().Btn.SetMouseUpCallback(CBClickItem);

        if (m_nItemIdSeleted[m_nTypeItm] == nID)
        {
            goList.GetComponent<ItemIcon>().m_bSelected = true;
        }
        else
        {
            goList.GetComponent<ItemIcon>().m_bSelected = false;
        }

        // An item already selected in the inventory detail view, matched by InvId, becomes this
        // tab's selection and is highlighted.
        if (InventoryItemDetail.itmSelected != null
            && InventoryItemDetail.itmSelected.InvId.Equals(goList.GetComponent<ItemIcon>().Item.InvId))
        {
            m_nItemIdSeleted[m_nTypeItm] = nID;
            goList.GetComponent<ItemIcon>().m_bSelected = true;
        }
    }

    public override GameObject GetListItem()
    {
        GameObject go = GameObject.Instantiate((GameObject)Resources.Load("Prepare/itemIcon"));
        return go;
    }

    private void SetTypeItem(int nType)
    {
        m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();
        if (m_arrItemShownId == null)
        {
            m_arrItemShownId = new List<int>();
        }
        else
        {
            m_arrItemShownId.Clear();
        }
        m_nTypeItm = nType;
        string strType = "Equipment";
        if (nType == 0)
        {
            strType = "Usable";
        }
        if (nType == 1)
        {
            strType = "Equipment";
        }
        if (nType == 2)
        {
            strType = "Material";
        }

        // Type is matched with Contains, so any type string that contains the tab name passes.
        // Every tab also requires an unlocked item with a sell price above zero. On top of that,
        // usable items need Count above zero and equipment needs Equiped below zero.
        for (int i = 0; i < m_MainItemSlot.Length; i++)
        {
            if (!m_MainItemSlot[i].Type.Contains(strType))
            {
                continue;
            }

            if (m_nTypeItm == 0)
            {
                if (m_MainItemSlot[i].Count > 0 && m_MainItemSlot[i].IsLock == false && m_MainItemSlot[i].SellPrice > 0)
                {
                    m_arrItemShownId.Add(i);
                }
            }
            else if (m_nTypeItm == 1)
            {

                if (m_MainItemSlot[i].Equiped < 0 && m_MainItemSlot[i].IsLock == false && m_MainItemSlot[i].SellPrice > 0)
                {
                    m_arrItemShownId.Add(i);
                }
            }
            else
            {
                if (m_MainItemSlot[i].IsLock == false && m_MainItemSlot[i].SellPrice > 0)
                {
                    m_arrItemShownId.Add(i);
                }
            }
        }
    }

    public void UpdateItemSlot()
    {
        UpdateItemSlot(m_nTypeItm);
    }

    /// <summary>
    /// bForceStart resets the drag position before the rebuild. The grid is then laid out 5 columns
    /// wide for the filtered count, and InitItem redraws it.
    /// </summary>
    public void UpdateItemSlot(int nType, bool bForceStart = false)
    {
        if (bForceStart)
        {
            m_Drag.SetStart();
        }
        m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();
        SetTypeItem(nType);

        m_nDataCount = m_arrItemShownId.Count;
        m_nNumColInRow = 5;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;
        InitItem(true);
    }

    void CBClickItem(GameObject go)
    {
        ClearAllSelected();
        // go is the button object; its parent carries both the ItemIcon and the GameListItem.
        ItemIcon itemIcon = go.transform.parent.GetComponent<ItemIcon>();
        itemIcon.m_bSelected = true;

        int nItemIdx = go.transform.parent.GetComponent<GameListItem>().ItemId;
        // Converts the grid position into a slot index, which is the value UpdateListItem compares
        // against nID.
        m_nItemIdSeleted[m_nTypeItm] = m_arrItemShownId[nItemIdx];

        ShopItemDetail itmInfo = GetComponentInChildren<ShopItemDetail>();
        ShopItemDetail.itmSelected = itemIcon.Item;
        // Registers OnRefresh so the detail panel can rebuild this list when it calls back.
        itmInfo.mCBRefreshItem = OnRefresh;
    }

    void ClearAllSelected()
    {
        ItemIcon itemIcon = null;
        for (int i = 0; i < m_listItemBuffer.Count; i++)
        {
            itemIcon = m_listItemBuffer[i].GetComponent<ItemIcon>();
            itemIcon.m_bSelected = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }
        m_Drag.bProcess = GameUtil.gd == null; // make sure whenever scene raid/battle loaded

	}

    int GetShowIdFromInvId(string sInvId)
    {
        for (int i = 0; i < m_arrItemShownId.Count; i++)
        {
            // Returns the slot index, not the grid position, or -1 when no shown item has that
            // InvId.
            ItemSlot itm = GamePlay.data.Player.GetAllItemSlot()[m_arrItemShownId[i]];
            if (sInvId.Equals(itm.InvId))
            {
                return m_arrItemShownId[i];
            }
        }

        return -1;
    }

    internal void UpdateItemDetail()
    {
        int nId = m_nItemIdSeleted[m_nTypeItm];
        // The range check keeps -1, or an index beyond a shrunk slot array, from reaching the
        // array; both cases clear the detail selection.
        if (nId > -1 && nId < m_MainItemSlot.Length)
        {
            ItemSlot itm = m_MainItemSlot[nId];
            ShopItemDetail.itmSelected = itm;
        }
        else
        {
            ShopItemDetail.itmSelected = null;
        }
    }

    public void OnRefresh(bool bClearSeletion)
    {
        // Clearing happens before UpdateItemDetail so the detail panel receives null. The list is
        // rebuilt last, so icons redraw with the new selection.
        if (bClearSeletion == true)
        {
            m_nItemIdSeleted[m_nTypeItm] = -1;
        }
        UpdateItemDetail();
        UpdateItemSlot();
    }
}
