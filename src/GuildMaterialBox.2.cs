/*
 * Shows the guild's material inventory as a four-column grid of pooled rows; players whose
 * MyGuildPos is not 0 can select an item to sell or buy more slots. The owner passes the guild id,
 * inventory and a callback to CheckUpdateGuildMaterialInfo, whose coroutine waits for SubStart
 * before building the list. UpdateGuildBonusSlot reads the inventory, rebuilds the sorted index
 * list m_arrItemShownId, refreshes the slot counter and redraws rows through UpdateListItem. Sell
 * and slot-purchase replies are cached as JSON, passed to the owner callback and reloaded into the
 * inventory before the next redraw.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;


//===============================================
//用途：公會界面公會材料箱
//===============================================

public partial class GuildMaterialBox : GameListView
{
	public GuildMaterialBox()
	{
		m_strSortType = "index";
		m_nGuildId = -1;
		m_nItemIdSeleted = -1;
	}

	protected override void SubStart()
	{
		m_BtSort = transform.Find("bt_sort").GetComponent<HudInput>();
		m_BtSort.SetMouseUpCallback(OnSortBT);

		m_SortDLGITEMMAT = transform.Find("sort_list_usable_material").GetComponent<SortDialog>();
		m_SortDLGITEMMAT.gameObject.SetActive(false);
		m_SortDLGITEMMAT.m_acCBSort = OnSortSelected;

		m_BtBuyGuildItemSlot = transform.Find("text_numitem/bt_buy_itemslot").GetComponent<HudInput>();
		// With MyGuildPos 0 the plus button is greyed out; OnBuyGuildSlot and CBItemClick also do
		// nothing for that position.
		if (GamePlay.data.Player.MyGuildPos == 0)
		{
			GameObject btFillSlot = transform.Find("text_numitem/bt_plus").gameObject;
			GameUtil.UpdateBtnSelected(btFillSlot, new Color(0.6f, 0.6f, 0.6f, 0.6f), false);
		}
		m_BtBuyGuildItemSlot.SetMouseUpCallback(OnBuyGuildSlot);

		m_textNumGuildInventory = transform.Find("text_numitem").GetComponent<TypogenicText>();

		m_BtSellDetailClose = transform.Find("sell_detail/bt_close").GetComponent<HudInput>();
		m_BtSellDetailClose.SetMouseUpCallback(OnSellDetailCloseBT);
		m_BtSellDetailSell = transform.Find("sell_detail/bt_multisell_sell").GetComponent<HudInput>();
		m_BtSellDetailSell.SetMouseUpCallback(OnSellDetailSellBT);
		m_textSellPrice = transform.Find("sell_detail/text_price").GetComponent<TypogenicText>();
		m_textSellPrice.Text = string.Empty;
		m_gSellDetail = transform.Find("sell_detail").gameObject;
		m_gSellDetail.SetActive(false);

		// default type
		UpdateSortType("index");

		// The coroutines started from CheckUpdateGuildMaterialInfo and RefreshGuildItemSlot poll
		// this flag every frame and build the list only after it is set.
		m_bSubStartDone = true;
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// ItemId is the row's position in the grid; positions past the data count belong to spare
		// pooled rows and are hidden.
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);
			
			// The row position is mapped through the sorted list to an inventory index; if sorting
			// puts item 2 first, row 0 shows m_MainItemSlot[2].
			int nShowyIndex = m_arrItemShownId[goList.ItemId].id;
			
			GuildItemIcon gbItemIcon = goList.GetComponent<GuildItemIcon>();
			gbItemIcon.Init(m_MainItemSlot[nShowyIndex]);
			gbItemIcon.Btn.SetMouseUpCallback(CBItemClick);
			gbItemIcon.SetSelectedColor(Color.white);
			// m_nItemIdSeleted holds the inventory index, not the row position, so the highlight
			// follows the item when rows are recycled.
			if (m_nItemIdSeleted == nShowyIndex)
			{
				gbItemIcon.m_bSelected = true;
			}
			else
			{
				gbItemIcon.m_bSelected = false;
			}
		}
	}

	public override GameObject GetListItem()
	{
		GameObject goList = (GameObject)Instantiate(Resources.Load("UI/guild/GuilditemIcon"));
		return goList;
	}

	void Update()
	{

	}

	//=======================================
	//	 Public Method
	//=======================================
	public void CheckUpdateGuildMaterialInfo(int nGuildId, GuildItemInvetoryData GuildItemInvetory, System.Action <JsonData, JsonData> CBSendGuildInfoInv)
	{
		m_CBSendGuildInfoInv = CBSendGuildInfoInv;
		m_nGuildId = nGuildId;
		m_GuildItemInvetory = GuildItemInvetory;
		StartCoroutine(CheckGetGuildItemList());
	}
	
	public IEnumerator CheckGetGuildItemList()
	{
		while (!m_bSubStartDone)
		{
			yield return new WaitForEndOfFrame();
		}
		UpdateGuildBonusSlot();
	}

	public IEnumerator CheckGetGuildItemListChange()
	{
		while (!m_bSubStartDone)
		{
			yield return new WaitForEndOfFrame();
		}
		// Reloads the inventory from the JSON cached by RefreshGuildItemSlot, with max_inv taken
		// from the cached guild info, before the view is rebuilt.
		m_GuildItemInvetory.Load(m_jsGuildItem, m_jsGuildInfo["max_inv"]);
		UpdateGuildBonusSlot();
	}

	//=======================================
	//	 Private & Protect Method
	//=======================================
	public void UpdateGuildBonusSlot()
	{
		m_MainItemSlot = m_GuildItemInvetory.GetGuildInventoryList();
		m_nDataCount = m_MainItemSlot.Count;
		m_nNumColInRow = 4;

		// The sorted index list is rebuilt before InitItem redraws rows, because UpdateListItem
		// reads it for every position below m_nDataCount.
		UpdateSortGuildItem();
		UpdateGuildItemSlot(true);
		InitItem(true);
	}

	private void UpdateSortBTN()
	{
		// The sort type picks a localized label key, e.g. "index" gives "sort_index", which is put
		// into the title text at "%s" and uppercased.
		string strSortType = GameUtil.TEXT("sort_" + m_strSortType.ToLower());
		string strTitle = GameUtil.TEXT("inventory_sort_title", "%s", strSortType).ToUpper();
		m_BtSort.GetComponentInChildren<TypogenicText>().Text = strTitle;
	}

	private void OnSortBT(GameObject go)
	{
		m_SortDLGITEMMAT.gameObject.SetActive(true);
	}

	private void OnSortSelected(string strTypeSort)
	{
		// Only the part after the last underscore is kept, so "sort_index" becomes "index"; a
		// value without an underscore is used whole.
		string[] strType = strTypeSort.Split(new char[]{'_'});
		UpdateSortType(strType[strType.Length - 1]);
		ClearSellDetail();
		UpdateSortBTN();
	}

	internal void UpdateSortType(string strSortType)
	{
		m_strSortType = strSortType;
		UpdateGuildBonusSlot();
	}

	private void OnSellDetailCloseBT(GameObject go)
	{
		ClearSellDetail();
	}

	private void OnSellDetailSellBT(GameObject go)
	{
		Debug.Log("sell guild item price" + m_textSellPrice.Text);
		
		// The dialog receives the selected inventory entry, so this relies on m_nItemIdSeleted
		// being set, which holds while the sell panel is open.
		InventoryDialog.mDialog = GameUtil.ShowGuildSellDialog();
		
		DialogGuildSell mDialog = InventoryDialog.mDialog.GetComponent<DialogGuildSell>();
		mDialog.InitItem(m_MainItemSlot[m_nItemIdSeleted], m_nGuildId);
		mDialog.SetSellCallback(RefreshGuildItemSlot);
		InventoryDialog.mDialog.ChangeLayers(LayerMask.NameToLayer("UI_12"));
	}

	private void OnBuyGuildSlot(GameObject go)
	{
		if (GamePlay.data.Player.MyGuildPos != 0)
		{
			string strCostNum = GameUtil.TEXT("fill_guild_item_slot_d", 20000);
			GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("fill_guild_item_slot_h"), strCostNum, CBOnBuyGuildItemSlot, null, "UI_12");
		}
	}

	private void CBOnBuyGuildItemSlot()
	{
	    CallService.Use(null).BuyGuildItemSlot(CBGuildItemSlotChange, m_nGuildId, 10);
	}

	private void UpdateGuildItemSlot(bool bForce = false)
	{
		int ItemSlotMax = m_GuildItemInvetory.getNumItmSlotMax();
		int ItemSlotUse = m_GuildItemInvetory.getNumItmSlotUse();

		// The sum of used and max slots serves as a change check: 12 used of 20 stores 32 and
		// shows "12/20" in white, while 20 of 20 shows red; bForce redraws regardless.
		if (ItemSlotUse + ItemSlotMax != m_nSumGuildItemSlot || bForce == true)
		{
			if (ItemSlotUse >= ItemSlotMax)
			{
				m_textNumGuildInventory.ColorBottomLeft = Color.red;
			}
			else
			{
				m_textNumGuildInventory.ColorBottomLeft = Color.white;
			}
			m_nSumGuildItemSlot = ItemSlotUse + ItemSlotMax;

			m_textNumGuildInventory.Text = ItemSlotUse + "/" + ItemSlotMax;
		}
	}

	private void ClearSellDetail()
	{
		ClearAllSelected();
		m_textNumGuildInventory.gameObject.SetActive(true);
		m_textSellPrice.Text = string.Empty;
		CloseSellDetail();
	}

	private void CloseSellDetail()
	{
		m_gSellDetail.SetActive(false);
	}

	private void OpenSellDetail()
	{
		m_gSellDetail.SetActive(true);
	}

	private void InitSellPrice(int nSellPrice)
	{
		m_textSellPrice.Text = nSellPrice.ToString();
	}

	private void CBItemClick(GameObject go)
	{
		if (GamePlay.data.Player.MyGuildPos != 0)
		{
			int nBarIndex = go.transform.parent.GetComponent<GameListItem>().ItemId;
			int nShowyIndex = m_arrItemShownId[nBarIndex].id;

			if (nShowyIndex == m_nItemIdSeleted)
			{
			    ClearSellDetail();
			}
			else
			{
			    // Every pooled row is cleared first so only the newly clicked icon stays
			    // highlighted.
			    ClearAllSelected();
			    
			    GuildItemIcon gbItemIcon = go.transform.parent.GetComponent<GuildItemIcon>(); 
			    gbItemIcon.m_bSelected = true;
			    m_nItemIdSeleted = nShowyIndex;
				
			    // The price comes from the item's SellPrice, and the slot counter stays hidden
			    // while the sell panel is up.
			    InitSellPrice(gbItemIcon.Item.SellPrice);
			    m_textNumGuildInventory.gameObject.SetActive(false);
			    OpenSellDetail();
			}			
		}
	}
	
	
	private void ClearAllSelected()
	{
		m_nItemIdSeleted = -1;
		GuildItemIcon gbItemIcon = null;
		
		for (int i = 0; i < m_listItemBuffer.Count; i++)
		{
			gbItemIcon = m_listItemBuffer[i].GetComponent<GuildItemIcon>();
			gbItemIcon.m_bSelected = false;
		}
	}
	
	private void UpdateSortGuildItem()
	{
		if (m_arrItemShownId == null)
		{
			m_arrItemShownId = new List<SortAble>();
		}
		else
		{
			m_arrItemShownId.Clear();			
		}

		for (int i = 0; i < m_MainItemSlot.Count; i++)
		{
			// Each entry keeps its original inventory index i and the current sort type, and Sort
			// orders the entries with SortAble's default comparer.
			SortAble sort = new SortAble(i, m_MainItemSlot[i]);
			sort.sortByValue = m_strSortType;
			m_arrItemShownId.Add(sort);
		}	
			
		m_arrItemShownId.Sort();
	}

	private void RefreshGuildItemSlot(JsonData jsdata)
	{
		// A missing key keeps the previously cached JSON, so a reply with only guild_info still
		// reloads the last cached item list.
		if (GameUtil.JsonDataContainsKey(jsdata, "guild_itm"))
		{
			m_jsGuildItem = jsdata["guild_itm"];
		}
		if (GameUtil.JsonDataContainsKey(jsdata, "guild_info"))
		{
			m_jsGuildInfo = jsdata["guild_info"];
		}

		if (m_CBSendGuildInfoInv != null)
		{
			m_CBSendGuildInfoInv(m_jsGuildInfo, m_jsGuildItem);
		}

		ClearSellDetail();

		StartCoroutine(CheckGetGuildItemListChange());
	}

	private void CBGuildItemSlotChange(bool bAccess, string result)
	{
		if (bAccess)
		{
			JsonReader jr = new JsonReader(result);
			
			JsonData jd = JsonMapper.ToObject(jr);
			// Only status "1" counts as success; any other status changes nothing and shows no
			// message.
			if (jd["status"].ToString() == "1")
			{
				JsonData data = jd["data"];							
				// Without myinfo the player's guild info is reset rather than left as it was.
				if (GameUtil.JsonDataContainsKey(data, "myinfo"))
				{
					JsonData jsMyInfo = data["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(jsMyInfo);
				}	
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				RefreshGuildItemSlot(data);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
