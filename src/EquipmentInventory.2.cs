/*
 * Shows a recycled grid of player equipment filtered by one category. Show(nType) picks the
 * category (0 weaponshield, 1 armor, 2 accessory) and calls UpdateItemSlot. UpdateItemSlot
 * rebuilds m_arrItemSortId as a list of inventory slot indexes and passes its count and a
 * five-column layout to InitItem. UpdateListItem maps each row's ItemId through that list to a
 * slot. Clicks outside a drag mark one icon selected and report its item through m_acItemSelected.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class EquipmentInventory:GameListView
{
	public EquipmentInventory ()
	{
		// −1 marks the not-yet-started state and an empty selection. SubStart sets the state to 0.
		m_nState = -1;
		m_nIconSelected = -1;
		m_nCurrentCharSlotId = -1;
		m_EquipSlotIdSelected = -1;
	}

	protected override void SubStart ()
	{
		m_nState = 0;

		m_closeBtn = transform.Find ("closeButton").GetComponent<HudInput> ();
		
		m_uiCam = GameObject.Find ("UI_Camera").GetComponent<Camera> ();
		
		UpdateItemSlot ();
	}
	
	public override void UpdateListItem (GameListItem goList)
	{
		if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount) {
			goList.gameObject.SetActive (false);
			return;
		}
		// The slot array is fetched again for each row. The indexes from SortItem assume the
		// inventory has not been reordered since.
		m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot ();

		goList.gameObject.SetActive (true);

		ItemIcon icon = goList.GetComponent<ItemIcon> ();

		// ItemId is a position in the filtered list. If only slots 3 and 7 pass the filter, ItemId
		// 1 shows slot 7.
		int nExpId = (int)m_arrItemSortId [goList.ItemId];

		icon.Init (m_MainItemSlot [nExpId]);

		icon.transform.localScale = transform.Find ("list/pos_1").localScale;

		icon.Btn.SetMouseUpCallback (CBClickItem);

		// Recycled icons keep the highlight by comparing InvId with the remembered selection.
		if (m_selectedItem != null) {
			icon.m_bSelected = m_selectedItem.InvId.Equals (icon.Item.InvId);
		}
	}

	public override GameObject GetListItem ()
	{
		GameObject goIcon = GameObject.Instantiate (Resources.Load ("Prepare/itemIcon")) as GameObject;
		return goIcon;
	}

	private void CBClickItem (GameObject go)
	{
		if (!m_Drag.IsDrag ()) {
			ClearAllCursor ();

			// The clicked button is a child of the icon, so the ItemIcon is read from its parent.
			ItemIcon icon = go.transform.parent.GetComponent<ItemIcon> ();
			icon.m_bSelected = true;

			m_selectedItem = icon.Item;

			if (m_acItemSelected != null) {
				m_acItemSelected (icon.Item);
			}
		}
	}

	public void ClearAllCursor ()
	{
		for (int i = 0; i < m_listItemBuffer.Count; i++) {
			((GameListItem)m_listItemBuffer [i]).GetComponent<ItemIcon> ().m_bSelected = false;
		}
		m_selectedItem = null;
	}

	public void UpdateItemSlot (bool bStartPos = true)
	{
		SortItem (0);

		m_nDataCount = m_arrItemSortId.Count;
		m_nNumColInRow = 5;

		m_fOffsetX = 0.1f;
		m_fOffsetY = 0.1f;

		InitItem (bStartPos);
	}

	private void SortItem (int nType)
	{
		if (m_arrItemSortId == null) {
			m_arrItemSortId = new System.Collections.ArrayList ();
		}
		m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot ();
      	
		m_arrItemSortId.Clear ();

		string strCatagory = string.Empty;
		if (m_nEquipmentType == 0) {
			strCatagory = "weaponshield";
		}
		if (m_nEquipmentType == 1) {
			strCatagory = "armor";
		}
		if (m_nEquipmentType == 2) {

			strCatagory = "accessory";
		}

		// Only sort type 0 fills the list. A slot is kept when it holds an item with Count above
		// 0, its type contains "Equipment" and it matches the category.
		if (nType == 0 && m_MainItemSlot != null) {
          
			for (int i = 0; i < m_MainItemSlot.Length; i++) {
				if (m_MainItemSlot [i].IsHaveItem () && m_MainItemSlot [i].Count > 0) {
					if ((m_MainItemSlot [i].Type.Contains ("Equipment")) && (m_MainItemSlot [i].IsEQType (strCatagory))) {
						m_arrItemSortId.Add (i);
					}
				}
			}
		}
	}

	private void Update ()
	{
		// Input is ignored until ABLoader reports ready.
		if (ABLoader.IsReady () == false) {
			return;
		}

		if (m_closeBtn.Up) {
			if (m_acClose != null) {
				m_acClose ();
			}
			Hide ();

			m_closeBtn.ClearBtn ();
		}
		m_closeBtn.ClearBtn ();
	}

	public override bool IsShow ()
	{
		return m_bShow;
	}

	public void Hide ()
	{
		m_bShow = false;
		gameObject.SetActive (false);
	}
	
	public void Show (int nType)
	{
		m_nEquipmentType = nType;
		m_bShow = true;
		gameObject.SetActive (true);
		UpdateItemSlot ();
	}
	
}
