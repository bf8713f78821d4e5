/*
 * Shows the player's item slots as a grid of icons filtered to one of three categories (0 Usable,
 * 1 Equipment, 2 Material), with a separate selection and sort key kept per category and a
 * multi-sell mode offered only for equipment. SetTypeItem builds m_arrItemShownId, a sorted list
 * whose SortAble.id indexes into m_MainItemSlot. UpdateItemSlot hands that list's count to the
 * base list view, and UpdateListItem binds each pooled GameListItem's ItemIcon to the slot at its
 * list position. Clicking an icon stores the item in the static InventoryItemDetail.itmSelected
 * and, in multi-sell mode, toggles its InvId in m_listMultiSell. Selling sends those InvIds as a
 * comma list to the server, then rebuilds the grid once the equip check finishes. InitObjectUse
 * must run before SetTypeItem, which reads the multi-sell controls.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class InventoryMainList : GameListView {
	/// <summary>
	/// Full slot array from the player, re-read before each rebuild; SortAble.id values index into
	/// it.
	/// </summary>
	private ItemSlot[] m_MainItemSlot;
	/// <summary>
	/// Maps a list position (GameListItem.ItemId) to a slot index; null until the first
	/// SetTypeItem.
	/// </summary>
	private List<SortAble> m_arrItemShownId = null;
	/// <summary>
	/// Selected slot index per category, indexed by m_nTypeItm, with -1 meaning none, so each tab
	/// keeps its own selection.
	/// </summary>
	private int[] m_nItemIdSeleted = new int[] { -1, -1, -1 };
	private int m_nTypeItm = 0;
	/// <summary>
	/// Sort key per category, copied into each SortAble's sortByValue before sorting.
	/// </summary>
	private string[] m_ItemSortType = new string[] { "INDEX", "INDEX", "INDEX" };
	internal InventoryBeltDialog beltItemDlg;
	internal InventoryItemDetail m_invDetail;

	// multi sell
	private bool m_bMultiSell;
	/// <summary>
	/// InvIds picked for selling; created in SubStart or UpdateSortType before anything else uses
	/// it.
	/// </summary>
	private List<string> m_listMultiSell;
	private HudInput m_btMultiSellMode;
	private HudInput m_btMultiSellAct;
	private GameObject m_MultiSellDetail;
	private TypogenicText m_multisellPrice;
	private System.Text.StringBuilder m_strMultiSaleOut;

	/// <summary>
	/// Nothing is set up until ABLoader is ready; in that case UpdateSortType performs the same
	/// setup later.
	/// </summary>
	protected override void SubStart() {
		if (ABLoader.IsReady()) {

			if (m_listMultiSell == null) {
				m_listMultiSell = new List<string>();
			}
			InitObjectUse();
			UpdateItemSlot();
		}
	}

	void InitObjectUse() {
		m_btMultiSellMode = transform.Find("bt_multi_sell").GetComponent<HudInput>();
		m_MultiSellDetail = transform.Find("multi_sell_detail").gameObject;
		m_multisellPrice = m_MultiSellDetail.transform.Find("text_price").GetComponent<TypogenicText>();
		m_btMultiSellAct = m_MultiSellDetail.transform.Find("bt_multisell_sell").GetComponent<HudInput>();

		m_invDetail = transform.Find("item_detail").GetComponent<InventoryItemDetail>();

		m_btMultiSellMode.SetMouseUpCallback(OnMultiSellClick);
		m_btMultiSellAct.SetMouseUpCallback(OnMultiSellClick);
	}

	public override void UpdateListItem(GameListItem goList) {
		// Pooled entries past the end of the data are hidden, for example with 12 items shown any
		// entry whose ItemId is 12 or more.
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
			goList.gameObject.SetActive(false);
		} else {
			goList.gameObject.SetActive(true);
			int nShowId = m_arrItemShownId[goList.ItemId].id;

			if (m_MainItemSlot[nShowId] != null) {
				// For usable items Equiped is rewritten from battle bag membership, 1 when in the
				// bag and -1 otherwise, so Init then shows the equipped label for those items.
				if (m_MainItemSlot[nShowId].Type.Contains("Usable")) {
					BattleItemBag bag = GamePlay.data.Player.ItemBag;
					if (bag.IsItemInBag(m_MainItemSlot[nShowId].InvId)) {
						m_MainItemSlot[nShowId].Equiped = 1;
					} else {
						m_MainItemSlot[nShowId].Equiped = -1;
					}
				}
			}
			ItemIcon item = goList.GetComponent<ItemIcon>();
			item.Init(m_MainItemSlot[nShowId]);
			item.Btn.SetMouseUpCallback(CBClickItem);
			item.SetSelectedColor(Color.white);
			// In multi-sell mode locked items are drawn disabled; CBClickItem also refuses to add
			// them to the sell list.
			if (m_bMultiSell) {
				if (m_listMultiSell.Contains(m_MainItemSlot[nShowId].InvId)) {
					item.SetMultiSelect(true);
				} else {
					item.SetMultiSelect(false);
				}

				if (m_MainItemSlot[nShowId].IsLock) {
					item.m_bDisable = true;
				} else {
					item.m_bDisable = false;
				}
			} else {
				item.SetMultiSelect(false);
				item.m_bDisable = false;
			}

			// Selection is compared by slot index, not list position, so it follows the item after
			// a resort.
			if (m_nItemIdSeleted[m_nTypeItm] == nShowId) {
				item.m_bSelected = true;
			} else {
				item.m_bSelected = false;
			}

			if (item.Item.Type.Contains("Equipment")) {
				item.m_bEquiped = item.m_bEquiped;
			}
			item.Btn.m_bEnable = true;

			// The detail panel's item wins: if its InvId matches this icon, the stored index moves
			// to this slot, which keeps the highlight right after a rebuild shifts slot indexes.
			if (InventoryItemDetail.itmSelected != null && InventoryItemDetail.itmSelected.InvId.Equals(goList.GetComponent<ItemIcon>().Item.InvId)) {
				m_nItemIdSeleted[m_nTypeItm] = nShowId;
				item.m_bSelected = true;
			}
			// Runs last because the tint depends on the m_bEquiped, m_bDisable and m_bSelected
			// flags set above.
			item.UpdateIconColorStatus();
		}
	}

	public override GameObject GetListItem() {
		// Loads and instantiates a new icon from the Resources prefab on each call.
		GameObject eff = (GameObject)GameObject.Instantiate(Resources.Load("Prepare/itemIcon"));
		return eff;
	}

	/// <summary>
	/// One callback serves both the mode toggle and the sell button, told apart by the clicked
	/// GameObject.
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
			// The confirmation text gets the shown total in place of "%d"; DoMultiSell runs only
			// if the player confirms.
			if (m_listMultiSell.Count > 0) {
				string strMsgConfirm = GameUtil.TEXT("muti_sell_confirm_desc");
				strMsgConfirm = strMsgConfirm.Replace("%d", m_multisellPrice.Text);

				GameUtil.ShowMessageBoxCANCEL(
					GameUtil.TEXT("muti_sell_confirm_header"),
					strMsgConfirm,
					DoMultiSell, null, "UI_12");
			} else {
				GameUtil.ShowMessageBox(GameUtil.TEXT("muti_sell_noitem_header"),
										GameUtil.TEXT("muti_sell_noitem_desc"), null, "UI_12");
			}
		}
	}

	/// <summary>
	/// Joins the InvIds with commas and no trailing comma, for example ids a, b and c become
	/// "a,b,c"; CBMultiSellDone handles the reply.
	/// </summary>
	private void DoMultiSell() {
		m_strMultiSaleOut = new StringBuilder();
		for (int i = 0; i < m_listMultiSell.Count; i++) {
			m_strMultiSaleOut.Append("" + m_listMultiSell[i]);

			if (i < m_listMultiSell.Count - 1) {
				m_strMultiSaleOut.Append(",");
			}
		}
		CallService.Use(this).MultiSellEq(CBMultiSellDone, m_strMultiSaleOut.ToString());
	}

	/// <summary>
	/// Entering the mode tints the button, refreshes the visible icons and shows the price panel;
	/// leaving it clears every visible icon's disabled state and label and hides the panel.
	/// </summary>
	private void UpdateMultiSellBtn(HudInput btMulti) {
		if (m_bMultiSell) {
			btMulti.transform.Find("bg").GetComponent<SpriteRenderer>().color = new Color(1, .6f, 1, 1);
			m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();
			for (int i = 0; i < m_listItemBuffer.Count; i++) {
				GameListItem goItm = m_listItemBuffer[i];
				// Pooled entries can sit beyond the shown list, so they are skipped rather than
				// indexed.
				if (goItm.ItemId < 0 || goItm.ItemId >= m_arrItemShownId.Count) {
					continue;
				}
				int nShowId = m_arrItemShownId[goItm.ItemId].id;
				ItemIcon iTem = goItm.GetComponent<ItemIcon>();
				if (m_MainItemSlot[nShowId].IsLock) {
					iTem.m_bDisable = true;
					// Dropping locked items here keeps them out of the price and the sell request
					// even if they were picked earlier.
					m_listMultiSell.Remove(m_MainItemSlot[nShowId].InvId);
				} else {
					iTem.m_bDisable = false;
				}
				if (m_listMultiSell.Contains(m_MainItemSlot[nShowId].InvId)) {
					iTem.SetMultiSelect(true);
				}

				iTem.UpdateIconColorStatus();
			}

			m_MultiSellDetail.gameObject.SetActive(true);
			UpdateMultisellPrice();
		} else {
			btMulti.transform.Find("bg").GetComponent<SpriteRenderer>().color = Color.white;

			if (m_arrItemShownId.Count > 0) {
				for (int i = 0; i < m_listItemBuffer.Count; i++) {
					GameListItem goItm = m_listItemBuffer[i];
					if (goItm.ItemId < 0 || goItm.ItemId >= m_arrItemShownId.Count) {
						continue;
					}
					int nShowId = m_arrItemShownId[goItm.ItemId].id;
					ItemIcon iTem = goItm.GetComponent<ItemIcon>();
					iTem.m_bDisable = false;
					iTem.SetMultiSelect(false);
					iTem.UpdateIconColorStatus();
				}
			}

			m_MultiSellDetail.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds m_arrItemShownId for a category. Usable and Material turn multi-sell off and hide
	/// its controls. Equipment shows the mode button again only when it was hidden, resetting to
	/// the off state with an empty sell list. A slot matches when its Type contains the category
	/// word; usable needs Count &gt; 0. Equipment lists Equiped &lt; 0 items first, then appends
	/// Equiped &gt; 0 items sorted on their own, so an Equiped of exactly 0 is in neither pass.
	/// </summary>
	private void SetTypeItem(int nType) {
		m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();
		if (m_arrItemShownId == null) {
			m_arrItemShownId = new List<SortAble>();
		} else {
			m_arrItemShownId.Clear();
		}
		m_nTypeItm = nType;

		string strType = "Equipment";

		if (nType == 0) {
			strType = "Usable";

			// disable multisell on battle itm
			m_bMultiSell = false;
			m_btMultiSellMode.gameObject.SetActive(false);
			m_MultiSellDetail.SetActive(false);
			m_listMultiSell.Clear();
			m_invDetail.MultiSell(m_bMultiSell);
		}
		if (nType == 1) {
			strType = "Equipment";
			if (!m_btMultiSellMode.gameObject.activeSelf) {
				m_bMultiSell = false;
				m_listMultiSell.Clear();
				m_btMultiSellMode.gameObject.SetActive(true);
				UpdateMultiSellBtn(m_btMultiSellMode);
			}
		}
		if (nType == 2) {
			strType = "Material";
			// disable multisell on material itm
			m_bMultiSell = false;
			m_btMultiSellMode.gameObject.SetActive(false);
			m_MultiSellDetail.SetActive(false);
			m_listMultiSell.Clear();
			m_invDetail.MultiSell(m_bMultiSell);
		}

		SortAble itmSlot;

		for (int j = 0; j < m_MainItemSlot.Length; j++) {
			// Substring test, so any Type containing the word matches.
			if (m_MainItemSlot[j].Type.Contains(strType)) {
				if (m_nTypeItm == 0) {
					if (m_MainItemSlot[j].Count > 0) {
						itmSlot = new SortAble(j, m_MainItemSlot[j]);
						itmSlot.sortByValue = m_ItemSortType[m_nTypeItm];
						m_arrItemShownId.Add(itmSlot);
					}
				} else if (m_nTypeItm == 1) {
					if (m_MainItemSlot[j].Equiped < 0) {
						itmSlot = new SortAble(j, m_MainItemSlot[j]);
						itmSlot.sortByValue = m_ItemSortType[m_nTypeItm];
						m_arrItemShownId.Add(itmSlot);
					}
				} else {
					itmSlot = new SortAble(j, m_MainItemSlot[j]);
					itmSlot.sortByValue = m_ItemSortType[m_nTypeItm];
					m_arrItemShownId.Add(itmSlot);
				}
			}
		}

		// Ordered by SortAble's own comparison under the sortByValue set on each entry.
		m_arrItemShownId.Sort();
		if (m_nTypeItm == 1) { // set equiped at the end of list
			List<SortAble> lstEquiped = new List<SortAble>();
			for (int j = 0; j < m_MainItemSlot.Length; j++) {
				if (m_MainItemSlot[j].Type.Contains(strType) && m_MainItemSlot[j].Equiped > 0) {
					itmSlot = new SortAble(j, m_MainItemSlot[j]);
					itmSlot.sortByValue = m_ItemSortType[m_nTypeItm];
					lstEquiped.Add(itmSlot);
				}
			}
			lstEquiped.Sort();
			m_arrItemShownId.AddRange(lstEquiped);
			lstEquiped.Clear();
		}
	}

	/// <summary>
	/// Clearing affects only the current category's selection before rebuilding that same category.
	/// </summary>
	public void UpdateItemSlot(bool bClearSeletion = false, bool bSetStartPos = true) {
		if (bClearSeletion) {
			m_nItemIdSeleted[m_nTypeItm] = -1;
		}
		this.UpdateItemSlot(m_nTypeItm, bSetStartPos);
	}

	/// <summary>
	/// Refreshes the slots, rebuilds the filtered list, and sets a 5-column layout with 0.1 offsets
	/// before InitItem lays out the entries; CBDoneCheckIsItemEquiped passes false for
	/// bSetStartPos.
	/// </summary>
	public void UpdateItemSlot(int nType, bool bSetStartPos = true) {
		// for detail
		m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();

		SetTypeItem(nType);
		this.m_nDataCount = m_arrItemShownId.Count;
		this.m_nNumColInRow = 5;

		m_fOffsetX = 0.1f;
		m_fOffsetY = 0.1f;
		InitItem(bSetStartPos);

	}
	
	/// <summary>
	/// go is the Icon child, so its parent holds the ItemIcon and GameListItem. Every highlight is
	/// cleared, the clicked slot becomes the selection and detail item, and in multi-sell mode an
	/// unlocked item with Equiped &lt; 0 is toggled in the sell list. Locked or equipped items are
	/// still selected for detail but leave the list unchanged.
	/// </summary>
	private void CBClickItem(GameObject go) {
		ClearAllSelected();
		ItemIcon item = go.transform.parent.GetComponent<ItemIcon>();
		item.m_bSelected = true;
		int nShowItmPos = go.transform.parent.GetComponent<GameListItem>().ItemId;
		m_nItemIdSeleted[m_nTypeItm] = m_arrItemShownId[nShowItmPos].id;
		InventoryItemDetail.itmSelected = item.Item;
		m_invDetail.gameObject.SetActive(true);
		beltItemDlg.ClearSelection();

		int nItmId = m_arrItemShownId[nShowItmPos].id;

		if (m_MainItemSlot[nItmId] != null) {
			if (m_bMultiSell) {
				if (!m_MainItemSlot[nItmId].IsLock) {
					if (m_MainItemSlot[nItmId].Equiped < 0) {
						if (!m_listMultiSell.Contains(m_MainItemSlot[nItmId].InvId)) {
							m_listMultiSell.Add(m_MainItemSlot[nItmId].InvId);
						} else {
							m_listMultiSell.Remove(m_MainItemSlot[nItmId].InvId);
						}
					}
				}
				UpdateMultisellPrice();
			}
		}

		if (m_bMultiSell) {
			UpdateMultiSellIcon();
		}
	}
	
	/// <summary>
	/// Sums SellPrice over the sell list, removing InvIds the player no longer owns in place; the
	/// i-- stops the next id being skipped, for example with A, B, C and B gone, removal at i = 1
	/// moves C to 1, which is checked next.
	/// </summary>
	private void UpdateMultisellPrice() {
		int multisellTotalPrice = 0;
		for (int i = 0; i < m_listMultiSell.Count; i++) {
			ItemSlot islot = GamePlay.data.Player.GetItemSlotFromInvId(m_listMultiSell[i]);

			if (islot == null) {
				m_listMultiSell.RemoveAt(i);
				i--;
			} else {
				multisellTotalPrice += islot.SellPrice;
			}
		}
		m_multisellPrice.Text = GameUtil.COMMA_NUM(multisellTotalPrice);
	}

	/// <summary>
	/// Refreshes only the selected labels of the visible entries.
	/// </summary>
	private void UpdateMultiSellIcon() {
		m_MainItemSlot = GamePlay.data.Player.GetAllItemSlot();
		for (int i = 0; i < m_listItemBuffer.Count; i++) {
			GameListItem goItm = m_listItemBuffer[i];
			if (goItm.ItemId < 0 || goItm.ItemId >= m_arrItemShownId.Count) {
				continue;
			}
			int nShowId = m_arrItemShownId[goItm.ItemId].id;
			ItemIcon iTem = goItm.GetComponent<ItemIcon>();
			if (m_listMultiSell.Contains(m_MainItemSlot[nShowId].InvId)) {
				iTem.SetMultiSelect(true);
			} else {
				iTem.SetMultiSelect(false);
			}
		}
	}

	/// <summary>
	/// Clears the flag only; ItemIcon.Update hides each highlight on its next frame.
	/// </summary>
	void ClearAllSelected() {
		ItemIcon item = null;
		for (int j = 0; j < m_listItemBuffer.Count; j++) {
			item = m_listItemBuffer[j].GetComponent<ItemIcon>();
			item.m_bSelected = false;
		}
	}

	/// <summary>
	/// Drag handling is paused while GameUtil.gd is set or the enhance view is shown, and resumes
	/// otherwise.
	/// </summary>
	void Update() {
		if (!ABLoader.IsReady()) {
			return;
		}
		if (m_Drag != null) {
			if (GameUtil.gd != null || m_invDetail.IsShowEnhance()) {
				m_Drag.bProcess = false;
			} else {
				m_Drag.bProcess = true;
			}
		}
	}

	/// <summary>
	/// Linear search for the slot index of a shown item by InvId; returns -1 when it is not in the
	/// current list.
	/// </summary>
	int GetShowIdFromInvId(string sInvId) {
		for (int i = 0; i < m_arrItemShownId.Count; i++) {
			ItemSlot itmSlot = GamePlay.data.Player.GetAllItemSlot()[m_arrItemShownId[i].id];
			if (sInvId.Equals(itmSlot.InvId)) {
				return m_arrItemShownId[i].id;
			}
		}
		return -1;
	}

	/// <summary>
	/// Pushes the stored selection for the current category to the detail panel, or clears the
	/// static selection when it is -1.
	/// </summary>
	internal void UpdateItemDetail() {
		int nIndexPos = m_nItemIdSeleted[m_nTypeItm];
		if (nIndexPos > -1) {
			ItemSlot itmSlot = m_MainItemSlot[nIndexPos];
			InventoryItemDetail.itmSelected = itmSlot;
			m_invDetail.gameObject.SetActive(true);
			beltItemDlg.ClearSelection();
		} else {
			InventoryItemDetail.itmSelected = null;
		}
	}

	/// <summary>
	/// Resets every visible icon's tint to white and sets the flag on the one matching the stored
	/// selection; flags on other icons are left as they are.
	/// </summary>
	void UpdateIconSelected() {
		ItemIcon item = null;
		int nItemId = 0;
		for (int i = 0; i < m_listItemBuffer.Count; i++) {
			nItemId = m_listItemBuffer[i].GetComponent<GameListItem>().ItemId;
			item = m_listItemBuffer[i].GetComponent<ItemIcon>();
			item.SetSelectedColor(Color.white);
			if (nItemId >= 0 && nItemId < m_arrItemShownId.Count && m_nItemIdSeleted[m_nTypeItm] == m_arrItemShownId[nItemId].id) {
				item.m_bSelected = true;
			}
		}
	}

	/// <summary>
	/// A belt selection replaces the list selection for the current category; the detail panel
	/// opens only for a non-null slot.
	/// </summary>
	internal void UpdateIconSelectFromBelt(ItemSlot itmS) {
		ClearAllSelected();
		m_nItemIdSeleted[m_nTypeItm] = -1;
		InventoryItemDetail.itmSelected = itmS;
		if (itmS != null) {
			m_invDetail.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Stores the key for category nId, repeats the SubStart setup, then rebuilds the current
	/// category, which may differ from nId.
	/// </summary>
	internal void UpdateSortType(int nId, string strSortType) {
		if (m_listMultiSell == null) {
			m_listMultiSell = new List<string>();
		}
		m_ItemSortType[nId] = strSortType;
		InitObjectUse();
		UpdateItemSlot();
	}

	internal string GetCurrentSortType() {
		return m_ItemSortType[m_nTypeItm];
	}

	#region Process

	/// <summary>
	/// Only a reply whose status is "1" updates the save and clears the sell list; any other status
	/// changes nothing, and a failed connection shows an error box.
	/// </summary>
	public void CBMultiSellDone(bool access, string result) {
		if (access) {
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData jsData = LitJson.JsonMapper.ToObject(reader);
			if (jsData["status"].ToString() == "1") {

				LitJson.JsonData items = jsData["data"];
				GamePlay.data.UpdateGameSave(items, true);

				SendAnalytic.SendMultiSellItem();
				m_listMultiSell.Clear();

				// After the coroutine the callback rebuilds with the selection cleared and
				// recomputes the price, which is 0 because the sell list is now empty.
				StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
			}
		} else {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"),
				delegate() {
				}, "UI_12");
		}
	}

	private void CBDoneCheckIsItemEquiped(){
		UpdateItemSlot(true, false);
		UpdateMultisellPrice();
	}
	#endregion
}
