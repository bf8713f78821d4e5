/*
 * Shows a grid of the player's equipment of one category (weapon and shield, armor or accessory)
 * and reports which item the player taps. Show sets the category and calls UpdateItemSlot. That
 * method filters the player's item slots into m_arrItemSortId and rebuilds the list through the
 * GameListView base class. UpdateListItem then maps each list position through that index array to
 * the real slot and binds an ItemIcon to it. The selection is kept in m_selectedItem, and the
 * close button is polled in Update.
 */
using UnityEngine;
using System.Collections;

public class EquipmentInventory : GameListView
{
    private int m_nState = -1;
    private int m_nIconSelected = -1;
    private bool m_bShow;

    /// <summary>
    /// Snapshot of all the player's item slots, refreshed in SortItem and again in each
    /// UpdateListItem call.
    /// </summary>
    private ItemSlot[] m_MainItemSlot;

    private int m_nCurrentCharSlotId = -1;

    // Current active chararcter
    private CharacterSlot m_CurrentChar;
    private System.Collections.ArrayList m_arrItemIcon;
    private System.Collections.ArrayList m_arrEquipedIcon;

    // Arry to store sort order of item
    private System.Collections.ArrayList m_arrItemSortId;

    private Camera m_uiCam;

    private HudInput m_closeBtn;

    private Vector3 iconScale;

    internal ItemSlot m_selectedItem;

    internal System.Action<ItemSlot> m_acItemSelected;
    internal System.Action m_acClose;


    internal int m_EquipSlotIdSelected = -1;


    /// <summary>
    /// Category chosen by Show: 0 is weapon and shield, 1 is armor, 2 is accessory.
    /// </summary>
    int m_nEquipmentType;

    protected override void SubStart()
    {
        m_nState = 0;

        m_closeBtn = transform.Find("closeButton").GetComponent<HudInput>();

        m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();

        UpdateItemSlot();
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // List positions outside the filtered count are hidden instead of bound.
        if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();

        goList.gameObject.SetActive(true);
        ItemIcon icon = goList.GetComponent<ItemIcon>();
        // The list position is translated to the real slot index; for example, if only slots 2 and
        // 7 pass the filter, list item 1 shows slot 7.
        int nRealSlotSorted = (int)m_arrItemSortId[goList.ItemId];

        icon.Init(m_MainItemSlot[nRealSlotSorted]);

        // Resize the icon to fit with the current layout
        icon.transform.localScale = this.transform.Find("list/pos_1").localScale;

        icon.Btn.SetMouseUpCallback(CBClickItem);
        if (m_selectedItem != null)
        {
            // The selection is compared by InvId, so the highlight follows the item to whichever
            // list entry displays it.
            icon.m_bSelected = m_selectedItem.InvId.Equals(icon.Item.InvId);
        }
    }

    public override GameObject GetListItem()
    {
        GameObject goItemIcon = Instantiate(Resources.Load("Prepare/itemIcon") as GameObject);
        return goItemIcon;
    }

    /// <summary>
    /// Callback when click an item icon
    /// </summary>
    /// <param name="go"></param>
    private void CBClickItem(GameObject go)
    {
        // Releases that happen during a drag are ignored, so dragging the list does not select an
        // item.
        if (!m_Drag.IsDrag())
        {
            ClearAllCursor();
            // The callback receives the button object, and its parent carries the ItemIcon.
            ItemIcon icon = go.transform.parent.GetComponent<ItemIcon>();

            icon.m_bSelected = true;
            // Store the currently selected item
            m_selectedItem = icon.Item;

            if (m_acItemSelected != null)
            {
                m_acItemSelected(icon.Item);
            }
        }
    }

    /// <summary>
    /// Unhighlights every icon in the list buffer and forgets the stored selection.
    /// </summary>
    public void ClearAllCursor()
    {
        for (int i = 0; i < m_listItemBuffer.Count; i++)
        {
            m_listItemBuffer[i].GetComponent<ItemIcon>().m_bSelected = false;
        }
        m_selectedItem = null;
    }

    /// <summary>
    /// Reload all slot and update UI of item slot
    /// </summary>
    public void UpdateItemSlot(bool bStartPos = true)
    {
        // Only mode 0 fills the index list; any other value leaves it empty.
        SortItem(0);

        // Reset the data count
        m_nDataCount = m_arrItemSortId.Count;
        // Fixed layout of five icons per row, with a spacing of 0.1 on both axes.
        m_nNumColInRow = 5;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;

        InitItem(bStartPos);
    }

    /// <summary>
    /// Arrange slot
    /// Fill filterd slot to arraylist
    /// </summary>
    /// <param name="nType"></param>
    private void SortItem(int nType)
    {
        if (m_arrItemSortId == null)
        {
            m_arrItemSortId = new System.Collections.ArrayList();
        }

        m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();

        m_arrItemSortId.Clear();
        string strFilterType = string.Empty;

        // Any category value other than 0, 1 or 2 leaves the filter string empty.
        if (m_nEquipmentType == 0)
        {
            strFilterType = "weaponshield";
        }

        if (m_nEquipmentType == 1)
        {
            strFilterType = "armor";
        }

        if (m_nEquipmentType == 2)
        {
            strFilterType = "accessory";
        }
        // nType = 0, do not use "allslot" mode
        if (nType == 0 && m_MainItemSlot != null)
        {
            for (int i = 0; i < m_MainItemSlot.Length; i++)
            {
                // A slot qualifies only if it holds an item, its count is above zero, its type
                // contains "Equipment" and it matches the category filter; the slot's index is
                // stored, so the list keeps slot order.
                if (m_MainItemSlot[i].IsHaveItem() && m_MainItemSlot[i].Count > 0 && m_MainItemSlot[i].Type.Contains("Equipment") &&
                    m_MainItemSlot[i].IsEQType(strFilterType))
                {
                    m_arrItemSortId.Add(i);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // All input, including the close button, is ignored until ABLoader.IsReady returns true.
        if (ABLoader.IsReady() == false)
        {
            return;
        }

        if (m_closeBtn.Up)
        {
            if (m_acClose != null)
            {
                m_acClose();
            }
            Hide();
            m_closeBtn.ClearBtn();
        }
        m_closeBtn.ClearBtn();
    }

    public override bool IsShow()
    {
        return m_bShow;
    }

    public void Hide()
    {
        m_bShow = false;
        gameObject.SetActive(false);
    }

    public void Show(int nType)
    {
        // The category must be set before UpdateItemSlot so that the rebuild filters by it.
        m_nEquipmentType = nType;

        m_bShow = true;
        gameObject.SetActive(true);
        UpdateItemSlot();
    }
}
