/*
 * Shows the player's inventory as a grid of icons split into three tabs (usable, equipment,
 * material), each tab keeping its own selected slot and sort key. UpdateItemSlot reads every item
 * slot from the player data, and SetTypeItem filters and sorts them into m_arrItemShownId;
 * InitItem then lays out pooled icons, and each one is bound through UpdateListItem.
 * m_arrItemShownId maps a list position to an index in m_MainItemSlot, so the two must be rebuilt
 * together. On the equipment tab, multi-sell mode lets clicks collect inventory ids, keeps a price
 * total, sends the ids to the server and refreshes the list when the reply arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public partial class InventoryMainList : GameListView {
	/// <summary>
	/// Each array has one entry per tab, indexed by m_nTypeItm (0 usable, 1 equipment, 2 material);
	/// -1 means nothing is selected, and every tab starts with the sort key "INDEX".
	/// </summary>
	public InventoryMainList() {
		m_nItemIdSeleted = new int[] { -1, -1, -1 };
		m_ItemSortType = new string[] { "INDEX", "INDEX", "INDEX" };
	}

	/// <summary>
	/// Setup runs only if ABLoader is ready; otherwise nothing is wired up until UpdateSortType
	/// runs InitObjectUse and UpdateItemSlot.
	/// </summary>
	protected override void SubStart() {
		if (ABLoader.IsReady()) {
			// UpdateSortType can create this list first, so it is only created here when it is
			// still missing.
			if (m_listMultiSell == null)
				m_listMultiSell = new List<string>();
			InitObjectUse();
			UpdateItemSlot();
		}
	}

	/// <summary>
	/// Caches child components by fixed hierarchy names. Both multi-sell buttons share
	/// OnMultiSellClick, which tells them apart by their GameObject.
	/// </summary>
	private void InitObjectUse() {
		m_btMultiSellMode = transform.Find("bt_multi_sell").GetComponent<HudInput>();
		m_MultiSellDetail = transform.Find("multi_sell_detail").gameObject;
		m_multisellPrice = m_MultiSellDetail.transform.Find("text_price").GetComponent<TypogenicText>();
		m_btMultiSellAct = m_MultiSellDetail.transform.Find("bt_multisell_sell").GetComponent<HudInput>();
		m_invDetail = transform.Find("item_detail").GetComponent<InventoryItemDetail>();
		m_btMultiSellMode.SetMouseUpCallback(OnMultiSellClick);
		m_btMultiSellAct.SetMouseUpCallback(OnMultiSellClick);
	}

	/// <summary>
	/// Binds one pooled icon to the slot at its list position. Positions that are negative or at or
	/// beyond m_nDataCount are hidden, because the pool can hold more items than there are data
	/// entries.
	/// </summary>
	public override void UpdateListItem(GameListItem goList) {
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
			goList.gameObject.SetActive(false);
			return;
		}
		goList.gameObject.SetActive(true);
		// Turns the list position into an index into m_MainItemSlot.
		int nId = m_arrItemShownId[goList.ItemId].id;
		// For usable items, Equiped is set to 1 if the item is in the bag and -1 if not;
		// ItemIcon.Init reads this value to show or hide the equipped label.
		if (m_MainItemSlot[nId] != null && m_MainItemSlot[nId].Type.Contains("Usable")) {
			var itmBag = GamePlay.data.Player.ItemBag;
			if (itmBag.IsItemInBag(m_MainItemSlot[nId].InvId)) {
				m_MainItemSlot[nId].Equiped = 1;
			} else {
				m_MainItemSlot[nId].Equiped = -1;
			}
		}
		ItemIcon icon = goList.GetComponent<ItemIcon>();
		icon.Init(m_MainItemSlot[nId]);
		icon.Btn.SetMouseUpCallback(CBClickItem);
		icon.SetSelectedColor(Color.white);
		// Pooled icons can keep marker and disabled state from an earlier binding, so both are set
		// explicitly on every bind. Locked items are disabled only while multi-sell mode is on.
		if (m_bMultiSell) {
			if (m_listMultiSell.Contains(m_MainItemSlot[nId].InvId)) {
				icon.SetMultiSelect(true);
			} else {
				icon.SetMultiSelect(false);
			}
			if (m_MainItemSlot[nId].IsLock) {
				icon.m_bDisable = true;
			} else {
				icon.m_bDisable = false;
			}
		} else {
			icon.SetMultiSelect(false);
			icon.m_bDisable = false;
		}
		// Selection is stored per tab as a slot index, not a list position, so it stays correct
		// after scrolling and re-binding.
		if (m_nItemIdSeleted[m_nTypeItm] == nId) {
			icon.m_bSelected = true;
		} else {
			icon.m_bSelected = false;
		}
		if (icon.Item.Type.Contains("Equipment")) {
			icon.m_bEquiped = icon.m_bEquiped;
		}
		icon.Btn.m_bEnable = true;
		// If the detail panel's selected item has the same inventory id as this icon, the tab's
		// stored selection moves to this slot. This keeps the selection when a rebuild shifts slot
		// indices.
		if (InventoryItemDetail.itmSelected != null && InventoryItemDetail.itmSelected.InvId.Equals(goList.GetComponent<ItemIcon>().Item.InvId)) {
			m_nItemIdSeleted[m_nTypeItm] = nId;
			icon.m_bSelected = true;
		}
		// Runs last because the tint depends on the equipped, disabled and selected flags set
		// above.
		icon.UpdateIconColorStatus();
	}

	public override GameObject GetListItem() {
		// Creates a new icon from the "Prepare/itemIcon" resource each time the list needs one.
		GameObject goItm = GameObject.Instantiate((GameObject)Resources.Load("Prepare/itemIcon")) as GameObject;
		return goItm;
	}

	#region Multisell Things
	/// <summary>
	/// The mode button flips m_bMultiSell, tells the detail panel and refreshes the icons. The sell
	/// button asks for confirmation with the shown price put in place of "%d", or shows a no-item
	/// message when nothing is selected; DoMultiSell runs only on confirm.
	/// </summary>
	private void OnMultiSellClick(GameObject go) {
		if (go == m_btMultiSellMode.gameObject) {
			if (m_bMultiSell) {
				m_bMultiSell = false;
			} else {
				m_bMultiSell = true;
			}
			m_invDetail.MultiSell(m_bMultiSell);
			UpdateMultiSellBtn(go.GetComponent<HudInput>());
		} else if (go == m_btMultiSellAct.gameObject) {
			if (m_listMultiSell.Count > 0) {
				string content = GameUtil.TEXT("muti_sell_confirm_desc");
				content = content.Replace("%d",m_multisellPrice.Text);
				GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("muti_sell_confirm_header"), content, DoMultiSell, null, "UI_12");
			}
			else {
				GameUtil.ShowMessageBox(GameUtil.TEXT("muti_sell_noitem_header"), GameUtil.TEXT("muti_sell_noitem_desc"), null, "UI_12");
			}
		}
	}

	/// <summary>
	/// Joins the selected inventory ids with commas: "a", "b", "c" becomes "a,b,c". The comma is
	/// left out after the last id. The caller only reaches this when the list is not empty.
	/// </summary>
	private void DoMultiSell() {
		m_strMultiSaleOut = new StringBuilder();
		for(int i =0;i< m_listMultiSell.Count;i++) {
			m_strMultiSaleOut.Append(string.Empty + m_listMultiSell[i]);
			if (i < m_listMultiSell.Count - 1)
				m_strMultiSaleOut.Append(",");
		}
		
		// The server reply is handled by CBMultiSellDone.
		CallService.Use(this).MultiSellEq(CBMultiSellDone, m_strMultiSaleOut.ToString());
	}

	/// <summary>
	/// Turning the mode on tints the button, reloads the slots, disables locked icons and removes
	/// their ids from the selection, marks the selected icons, shows the panel and recomputes the
	/// price. Turning it off resets the tint and clears the markers on bound icons but keeps
	/// m_listMultiSell.
	/// </summary>
	void UpdateMultiSellBtn(HudInput btMulti) {
		if (m_bMultiSell) {
			btMulti.transform.Find("bg").GetComponent<SpriteRenderer>().color = new Color(1f, 0.6f, 1f, 1f);
			m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();
			for (int i = 0; i < m_listItemBuffer.Count; i++) {
				GameListItem goItms = m_listItemBuffer[i];
				// Skips pooled icons that are not bound to any shown entry.
				if (goItms.ItemId < 0 || goItms.ItemId >= m_arrItemShownId.Count)
					continue;
				int nId = m_arrItemShownId[goItms.ItemId].id;
				ItemIcon icon = goItms.GetComponent<ItemIcon>();
				if (m_MainItemSlot[nId].IsLock) {
					icon.m_bDisable = true;
					// Locked items cannot be sold, so they are removed from the selection as soon
					// as the mode turns on.
					m_listMultiSell.Remove(m_MainItemSlot[nId].InvId);
				}
				else {
					icon.m_bDisable = false;
				}
				if (m_listMultiSell.Contains(m_MainItemSlot[nId].InvId)) {
					icon.SetMultiSelect(true);
				}
				icon.UpdateIconColorStatus();
			}
			m_MultiSellDetail.gameObject.SetActive(true);
			UpdateMultisellPrice();
		} else {
			btMulti.transform.Find("bg").GetComponent<SpriteRenderer>().color = Color.white;
			if (m_arrItemShownId.Count >0) {
				for (int i = 0; i < m_listItemBuffer.Count; i++) {
					GameListItem goItms = m_listItemBuffer[i];
					if (goItms.ItemId < 0 || goItms.ItemId >= m_arrItemShownId.Count)
						continue;
					int nId = m_arrItemShownId[goItms.ItemId].id;
					ItemIcon icon = goItms.GetComponent<ItemIcon>();
					icon.m_bDisable = false;
					icon.SetMultiSelect(false);
					icon.UpdateIconColorStatus();
				}
			}
			m_MultiSellDetail.gameObject.SetActive(false);
		}
	}
	#endregion //end of Multisell

	#region Sortif
	/// <summary>
	/// Sets the tab. Only the equipment tab shows the multi-sell button; the other tabs leave
	/// multi-sell mode and clear its selection. Keeps slots whose Type contains the tab's word:
	/// usable needs Count &gt; 0, equipment lists unequipped items (Equiped &lt; 0) first and then
	/// the sorted equipped ones (Equiped &gt; 0), and material keeps all. Equipment with Equiped ==
	/// 0 appears in neither pass.
	/// </summary>
	void SetTypeItem(int nType) {
		m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();
		if (m_arrItemShownId == null) {
			m_arrItemShownId = new List<SortAble>();
		} else {
			m_arrItemShownId.Clear();
		}
		m_nTypeItm = nType;
		string sType = "Equipment";
		if (nType == 0) {
			sType = "Usable";
			m_bMultiSell = false;
			m_btMultiSellMode.gameObject.SetActive(false);
			m_MultiSellDetail.SetActive(false);
			m_listMultiSell.Clear();
			m_invDetail.MultiSell(m_bMultiSell);
		}
		if (nType == 1) {
			sType = "Equipment";
			// The mode is reset only when arriving at the equipment tab while its button is
			// hidden. Calling this again while already on the tab keeps the mode and the current
			// selection.
			if (!m_btMultiSellMode.gameObject.activeSelf) {
				m_bMultiSell = false;
				m_listMultiSell.Clear();
				m_btMultiSellMode.gameObject.SetActive(true);
				UpdateMultiSellBtn(m_btMultiSellMode);
			}
		}
		if (nType == 2) {
			sType = "Material";
			m_bMultiSell = false;
			m_btMultiSellMode.gameObject.SetActive(false);
			m_MultiSellDetail.SetActive(false);
			m_listMultiSell.Clear();
			m_invDetail.MultiSell(m_bMultiSell);
		}
		for (int i = 0; i < m_MainItemSlot.Length; i++) {
			if (m_MainItemSlot[i].Type.Contains(sType)) {
				if (m_nTypeItm == 0) {
					if (m_MainItemSlot[i].Count > 0) {
						SortAble tempObj = new SortAble(i, m_MainItemSlot[i]);
						// Gives SortAble the tab's sort key, which its comparison uses when Sort
						// runs below.
						tempObj.sortByValue = m_ItemSortType[m_nTypeItm];
						m_arrItemShownId.Add(tempObj);
					}
				} else if (m_nTypeItm == 1) {
					if (m_MainItemSlot[i].Equiped < 0) {
						SortAble tempObj = new SortAble(i, m_MainItemSlot[i]);
						tempObj.sortByValue = m_ItemSortType[m_nTypeItm];
						m_arrItemShownId.Add(tempObj);
					}
				} else {
					SortAble tempObj = new SortAble(i, m_MainItemSlot[i]);
					tempObj.sortByValue = m_ItemSortType[m_nTypeItm];
					m_arrItemShownId.Add(tempObj);
				}
			}
		}
		m_arrItemShownId.Sort();

		// Equipped items are sorted on their own and added after the unequipped ones, so they
		// always come last.
		if (m_nTypeItm == 1) {
			//equipted
			List<SortAble> lstTemp = new List<SortAble>();
			for (int i = 0; i < m_MainItemSlot.Length; i++) {
				if (m_MainItemSlot[i].Type.Contains(sType)) {
					if (m_MainItemSlot[i].Equiped > 0) {
						SortAble tempObj = new SortAble(i, m_MainItemSlot[i]);
						tempObj.sortByValue = m_ItemSortType[m_nTypeItm];
						lstTemp.Add(tempObj);
					}
				}
			}
			lstTemp.Sort();
			m_arrItemShownId.AddRange(lstTemp);
			lstTemp.Clear();
		}
	}

	/// <summary>
	/// When bClearSeletion is true, only the current tab's selection is cleared.
	/// </summary>
	public void UpdateItemSlot(bool bClearSeletion = false, bool bSetStartPos = true) {
		if (bClearSeletion)
			m_nItemIdSeleted[m_nTypeItm] = -1;
		UpdateItemSlot(m_nTypeItm, bSetStartPos);
	}

	/// <summary>
	/// The layout is fixed at 5 columns with 0.1 offsets. m_nDataCount must be set before InitItem
	/// so that UpdateListItem hides the unused pooled icons.
	/// </summary>
	public void UpdateItemSlot(int nType, bool bSetStartPos = true) {
		m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();
		SetTypeItem(nType);
		m_nDataCount = m_arrItemShownId.Count;
		m_nNumColInRow = 5;
		m_fOffsetX = 0.1f;
		m_fOffsetY = 0.1f;
		InitItem(bSetStartPos);
	}	
	#endregion // end of sorting
	#region on Click

	/// <summary>
	/// The click comes from the "Icon" child, so ItemIcon and GameListItem are read from its
	/// parent. The method stores the selection, shows the detail panel and clears the belt
	/// selection. In multi-sell mode it toggles the item's inventory id only if the item is
	/// unlocked and Equiped &lt; 0; other items are only selected for the detail panel. The price
	/// and markers are then refreshed.
	/// </summary>
	private void CBClickItem(GameObject go) {
		ClearAllSelected();
		ItemIcon icon = go.transform.parent.GetComponent<ItemIcon>();
		icon.m_bSelected = true;
		int nId = go.transform.parent.GetComponent<GameListItem>().ItemId;
		m_nItemIdSeleted[m_nTypeItm] = m_arrItemShownId[nId].id;

		InventoryItemDetail.itmSelected = icon.Item;
		m_invDetail.gameObject.SetActive(true);
		beltItemDlg.ClearSelection();
		int nIdShownId = m_arrItemShownId[nId].id;
		if (m_MainItemSlot[nIdShownId] != null && m_bMultiSell) {
			if (!m_MainItemSlot[nIdShownId].IsLock && m_MainItemSlot[nIdShownId].Equiped < 0) {
				if (!m_listMultiSell.Contains(m_MainItemSlot[nIdShownId].InvId)) {
					m_listMultiSell.Add(m_MainItemSlot[nIdShownId].InvId);
				} else {
					m_listMultiSell.Remove(m_MainItemSlot[nIdShownId].InvId);
				}
			}
			UpdateMultisellPrice();
		}
		if (m_bMultiSell) {
			UpdateMultiSellIcon();
		}
	}

	/// <summary>
	/// Adds up SellPrice for the selected ids and removes ids whose slot no longer exists. After a
	/// removal, i-- makes sure the element that moves into place is still checked: for [a, b, c]
	/// with b gone, b is removed at i=1 and c is checked next at i=1.
	/// </summary>
	void UpdateMultisellPrice() {
		int prices = 0;
		for (int i = 0; i < m_listMultiSell.Count; i++) {
			ItemSlot _Slot = GamePlay.data.Player.GetItemSlotFromInvId(m_listMultiSell[i]);
			if (_Slot == null) {
				m_listMultiSell.RemoveAt(i);
				i--;
				continue;
			}
			prices += _Slot.SellPrice;
		}
		m_multisellPrice.Text = GameUtil.COMMA_NUM(prices);
	}

	/// <summary>
	/// Refreshes only the selected markers on bound icons; the tint is not changed.
	/// </summary>
	void UpdateMultiSellIcon() {
		m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();
		for (int i = 0; i < m_listItemBuffer.Count; i++) {
			GameListItem goItm = m_listItemBuffer[i];
			if (goItm.ItemId < 0 || goItm.ItemId >= m_arrItemShownId.Count)
				continue;
			int nId = m_arrItemShownId[goItm.ItemId].id;
			ItemIcon icon = goItm.GetComponent<ItemIcon>();
			if (m_listMultiSell.Contains(m_MainItemSlot[nId].InvId)) {
				icon.SetMultiSelect(true);
			} else {
				icon.SetMultiSelect(false);
			}
		}
	}

	/// <summary>
	/// Clears the highlight flag on every pooled icon; m_nItemIdSeleted is left unchanged.
	/// </summary>
	void ClearAllSelected() {
		ItemIcon goSClear = null;
		for (int i = 0; i < m_listItemBuffer.Count; i++) {
			goSClear = m_listItemBuffer[i].GetComponent<ItemIcon>();
			goSClear.m_bSelected = false;
		}
	}

	/// <summary>
	/// Turns off drag processing while GameUtil.gd is set or the detail panel shows enhancement.
	/// </summary>
	void Update() {
		if (!ABLoader.IsReady())
			return;
		if (m_Drag) {
			if (GameUtil.gd != null || m_invDetail.IsShowEnhance()) {
				m_Drag.bProcess = false;
			} else {
				m_Drag.bProcess = true;
			}
		}
	}
	#endregion // end of onclick
	#region for show
	/// <summary>
	/// Linear search that returns the slot index (not the list position) of the first shown slot
	/// with this inventory id, or -1 if none matches.
	/// </summary>
	int GetShowIdFromInvId(string sInvId) {
		for (int i = 0; i < m_arrItemShownId.Count; i++) {
			ItemSlot _itmTemp = GamePlay.data.Player.GetAllItemSlot()[m_arrItemShownId[i].id];
			if (sInvId.Equals(_itmTemp.InvId)) {
				return m_arrItemShownId[i].id;
			}
		}
		return -1;
	}

	/// <summary>
	/// Sends the current tab's stored selection to the detail panel; -1 clears the panel's selected
	/// item.
	/// </summary>
	internal void UpdateItemDetail() {
		int nRealId = m_nItemIdSeleted[m_nTypeItm];
		if (nRealId > -1) {
			ItemSlot _ItemSlot = m_MainItemSlot[nRealId];
			InventoryItemDetail.itmSelected = _ItemSlot;
			m_invDetail.gameObject.SetActive(true);
			beltItemDlg.ClearSelection();
		} else {
			InventoryItemDetail.itmSelected = null;
		}
	}

	/// <summary>
	/// Sets the selected tint to white on all pooled icons and marks the one whose slot matches the
	/// stored selection; other icons' flags are not cleared.
	/// </summary>
	void UpdateIconSelected() {
		ItemIcon goSClear = null;
		int id = 0;
		for (int i = 0; i < m_listItemBuffer.Count; i++) {
			id = m_listItemBuffer[i].GetComponent<GameListItem>().ItemId;
			goSClear = m_listItemBuffer[i].GetComponent<ItemIcon>();
			goSClear.SetSelectedColor(Color.white);
			if (id >= 0 && id < m_arrItemShownId.Count && m_nItemIdSeleted[m_nTypeItm] == m_arrItemShownId[id].id) {
				goSClear.m_bSelected = true;
			}
		}
	}

	/// <summary>
	/// Selecting from the belt clears the list selection for this tab and shows the belt item in
	/// the detail panel; with null, the selection is cleared and the panel is not opened.
	/// </summary>
	internal void UpdateIconSelectFromBelt(ItemSlot itmS) {
		ClearAllSelected();
		m_nItemIdSeleted[m_nTypeItm] = -1;
		InventoryItemDetail.itmSelected = itmS;
		if (itmS != null) {
			m_invDetail.gameObject.SetActive(true);
		}
	}

	#endregion
	#region multisell

	/// <summary>
	/// Sets the sort key for tab nId, then re-wires the UI and rebuilds the current tab. This can
	/// run before SubStart has created the multi-sell list, so it creates the list itself.
	/// </summary>
	internal void UpdateSortType(int nId, string strSortType) {
		if (m_listMultiSell == null)
			m_listMultiSell = new List<string>();
		m_ItemSortType[nId] = strSortType;
		InitObjectUse();
		UpdateItemSlot();
	}

	internal string GetCurrentSortType() {
		return m_ItemSortType[m_nTypeItm];
	}
	#endregion

	/// <summary>
	/// When status is "1", applies the returned save data, clears the multi-sell selection and
	/// starts the equipped-item check coroutine. Any other status does nothing; a failed connection
	/// shows an error box.
	/// </summary>
	public void CBMultiSellDone(bool access, string result) {
		if (access) {
			var reader = new LitJson.JsonReader(result);
			LitJson.JsonData objData = LitJson.JsonMapper.ToObject(reader);
			if (objData["status"].ToString() == "1") {
				LitJson.JsonData charData = objData["data"];
				GamePlay.data.UpdateGameSave(charData, true);
				SendAnalytic.SendMultiSellItem();
				m_listMultiSell.Clear();
				StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
			}
		} else {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () => {}, "UI_12");
		}
	}

	/// <summary>
	/// Clears the tab's selection and rebuilds the list without resetting its start position; the
	/// price becomes 0 because the multi-sell list was emptied.
	/// </summary>
	void CBDoneCheckIsItemEquiped() {
		UpdateItemSlot(true,false);
		UpdateMultisellPrice();
	}
}
