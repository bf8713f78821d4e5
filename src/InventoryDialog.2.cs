/*
 * Runs the inventory scene's top-level control. Start finds the child panels by path, links them
 * to each other and records a JSON snapshot of the battle item bag in m_strOldBelt. Update then
 * polls the tab, craft and back buttons, switching m_nItemType (0, 1 or 2) and m_nState (0 list, 1
 * craft). Belt changes reach the server only when the bag's serialized JSON differs from that
 * snapshot. Leaving through the back button goes through SaveSetBelt and, when a save is needed,
 * waits for CBSetBelt before unloading.
 */
using UnityEngine;
using LitJson;

public partial class InventoryDialog : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Nothing is wired when the loader is not ready; Update makes the same check before
		// touching any field.
		if (!ABLoader.IsReady())
		{
			return;
		}

		m_BtUsable = transform.Find("main_bt/bt_usable").GetComponent<HudInput>();
		m_BtEquipment = transform.Find("main_bt/bt_equipment").GetComponent<HudInput>();
		m_BtMaterial = transform.Find("main_bt/bt_material").GetComponent<HudInput>();
		
		m_BtSort = transform.Find("main_dlg/bt_sort").GetComponent<HudInput>();
		m_BtCraft = transform.Find("main_dlg/bt_craft").GetComponent<HudInput>();
		m_invListDlg = transform.Find("main_dlg").GetComponent<InventoryMainList>();
		m_invDetail = transform.Find("main_dlg/item_detail").GetComponent<InventoryItemDetail>();
		m_invBeltDlg = transform.Find("belt_dlg").GetComponent<InventoryBeltDialog>();
		m_invCraftDialog = transform.Find("craft_dlg").GetComponent<InventoryCraftDialog>();
		
		// Both sort lists start hidden and share OnSortSelected; OnSortBT decides which one to
		// show from the current item type.
		m_SortDLGEQ = transform.Find("main_dlg/sort_list_equip").GetComponent<SortDialog>();
		m_SortDLGEQ.gameObject.SetActive(false);
		m_SortDLGEQ.m_acCBSort = OnSortSelected;
		
		m_SortDLGITEMMAT = transform.Find("main_dlg/sort_list_usable_material").GetComponent<SortDialog>();
		m_SortDLGITEMMAT.gameObject.SetActive(false);
		m_SortDLGITEMMAT.m_acCBSort = OnSortSelected;
		
		m_BtBack = transform.Find("back_bt").GetComponent<HudInput>();
		
		// Cross-links let the list, detail panel and belt panel call each other directly.
		m_invListDlg.m_invDetail = m_invDetail;
		m_invDetail.beltDlg = m_invBeltDlg;
		m_invBeltDlg.mainList = m_invListDlg;
		
		// Re-snapshotting after a refill keeps SaveSetBelt from treating the refilled belt as an
		// unsaved change.
		m_invBeltDlg.SetCallBackRefill(delegate() {
			m_strOldBelt = GamePlay.data.Player.ItemBag.JSON().ToJson();
		});
		
		// Saved game switches can override the starting sort of type 1 and type 0.
		if(GamePlay.data.Player.GAMESWITCH[53] == 1)
			m_invListDlg.UpdateSortType(1, "NEW"); 
		if(GamePlay.data.Player.GAMESWITCH[0] == 16)
			m_invListDlg.UpdateSortType(0, "INDEX"); 
		
		GameUtil.UpdateBtnSelected(m_BtUsable, Color.white);
		GameUtil.UpdateBtnSelected(m_BtEquipment, GameUtil.colorNotSelected);
		GameUtil.UpdateBtnSelected(m_BtMaterial, GameUtil.colorNotSelected);
		
		m_invDetail.mCBRefreshItem = UpdateItemIcon;
		m_invListDlg.beltItemDlg = m_invBeltDlg;
		
		m_invCraftDialog.SetOnCloseCallBack(OnCraftClose);
		m_invCraftDialog.Hide();
		
		// Baseline that SaveSetBelt compares the current bag JSON against.
		m_strOldBelt = GamePlay.data.Player.ItemBag.JSON().ToJson();
		m_BtSort.SetMouseUpCallback (OnSortBT);
		m_BtCraft.Hide();
		
		UpdateSortBTN();
		
		// Static hook, run once setup is finished.
		if(s_acAfterInvLoadDone != null)
			s_acAfterInvLoadDone();
		
		if(GamePlay.s_bVisitFriendMode)
			m_invBeltDlg.Disable();
	}
	
	// Update is called once per frame
	void Update () {
		if (!ABLoader.IsReady())
		{
			return;
		}

		// While a modal or a service request is open, presses are cleared rather than handled, so
		// they do not fire once it closes.
		if(mDialog != null || CallService.Use(this).IsLoading())
		{
			ClearAllBtn();
			return;
		}
		
		if(m_nState == 0)
		{
			// The m_nItemType guard keeps a press on the current tab from redoing the switch.
			if(m_BtUsable.Up && m_nItemType != 0)
			{
				m_nItemType = 0;
				m_BtCraft.Hide();
				
				// for new type, sort
				m_invListDlg.UpdateItemSlot(m_nItemType, true);
				
				m_invListDlg.UpdateItemDetail();
				if(GamePlay.s_bVisitFriendMode)
					m_invBeltDlg.Disable();
				else 
					m_invBeltDlg.Enable();
				
				SaveSetBelt();
				UpdateSortBTN();
				
				GameUtil.UpdateBtnSelected(m_BtUsable, Color.white);
				GameUtil.UpdateBtnSelected(m_BtEquipment, GameUtil.colorNotSelected);
				GameUtil.UpdateBtnSelected(m_BtMaterial, GameUtil.colorNotSelected);
			}
			
			// m_nItemType is set now so repeated presses are ignored; the rest of the switch runs
			// in CBDoneCheckIsItemEquipedThanGoToEquiped once the equip-check coroutine finishes.
			if(m_BtEquipment.Up && m_nItemType != 1)
			{
				m_nItemType = 1;
				m_BtCraft.Hide();
				StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquipedThanGoToEquiped));
			}
			
			if(m_BtMaterial.Up && m_nItemType != 2)
			{
				m_nItemType = 2;
				m_BtCraft.Hide();
				
				// for new type, sort
				m_invListDlg.UpdateItemSlot(m_nItemType, true);
				
				m_invListDlg.UpdateItemDetail();
				m_invBeltDlg.Disable();
				
				SaveSetBelt();
				UpdateSortBTN();
				
				GameUtil.UpdateBtnSelected(m_BtMaterial, Color.white);
				GameUtil.UpdateBtnSelected(m_BtEquipment, GameUtil.colorNotSelected);
				GameUtil.UpdateBtnSelected(m_BtUsable, GameUtil.colorNotSelected);
			}			
			
			if(m_BtCraft.Up)
			{
				SaveSetBelt();
				ShowCraft();
				m_nState = 1;
			}
			
			// m_bExit must be set before SaveSetBelt, which then unloads at once when nothing
			// changed, or leaves it to CBSetBelt after a successful save.
			if(m_BtBack.Up)
			{
				m_bExit = true;
				SaveSetBelt();
			}
		}
		else if(m_nState == 1)
		{
			// State 1 lasts until the craft dialog deactivates itself; then the list and detail
			// panels hidden by ShowCraft come back.
			if(!m_invCraftDialog.gameObject.activeSelf)
			{
				m_invListDlg.gameObject.SetActive(true);
				m_invDetail.gameObject.SetActive(true);
				m_nState = 0;
			}
		}
		
		ClearAllBtn();
	}	
	
	void ClearAllBtn()
	{
		m_BtBack.ClearBtn();
		m_BtUsable.ClearBtn();
		m_BtEquipment.ClearBtn();
		m_BtMaterial.ClearBtn();
		m_BtCraft.ClearBtn();
	}
		
	void SaveSetBelt()
	{
		JsonData jBelt = GamePlay.data.Player.ItemBag.JSON();
		string strJBelt = jBelt.ToJson();
		
		// Plain string comparison: an identical bag sends no request.
		if(!strJBelt.Equals(m_strOldBelt))
		{
			CallService.Use(this).SetBelt(CBSetBelt, jBelt);
		}
		else
		{
			if(m_bExit == true)
			{
				ExitInventoryDialog();
			}
		}
	}
		
	void CBSetBelt(bool bAccess, string result)
	{
		print("Callback CBSetBelt");
				
		if(bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			
			// Only status "1" applies the returned save and moves the snapshot forward; any other
			// status leaves m_bExit set without unloading.
			if(jsonData["status"].ToString() == "1")
			{
				JsonData jsonDataData = jsonData["data"];
				GamePlay.data.UpdateGameSave(jsonDataData, true);
				
				m_strOldBelt = GamePlay.data.Player.ItemBag.JSON().ToJson();
				if(m_bExit == true)
					ExitInventoryDialog();
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_3");
		}		
	}
	
	/// <summary>
	/// The shared selection and exit flag are reset before unloading so the next opening starts
	/// clean.
	/// </summary>
	void ExitInventoryDialog()
	{
		InventoryItemDetail.itmSelected = null;
		m_bExit = false;
		Application.UnloadLevel("SceneInventory");
		
		if(s_acBackFromInv != null)
			s_acBackFromInv();
	}
	
	/// <summary>
	/// Used as the detail panel's refresh callback; it passes straight through to the list.
	/// </summary>
	void UpdateItemIcon(bool bClearSelection, bool bSetStart = true)
	{
		m_invListDlg.UpdateItemSlot(bClearSelection, bSetStart);
	}
	
	void OnCraftClose()
	{		
		m_invListDlg.UpdateItemSlot(m_nItemType, true);
		m_invListDlg.UpdateItemDetail();
	}
		
	void ShowCraft()
	{
		m_invCraftDialog.Show(m_nItemType);
		m_invListDlg.gameObject.SetActive(false);
		m_invDetail.gameObject.SetActive(false);
	}
	
	// ---------------------------
	// Sort Dialog
	// ---------------------------
	
	void OnSortBT(GameObject go)
	{
		if(m_nItemType == 1)
		{
			m_SortDLGEQ.gameObject.SetActive(true);
		}
		else 
		{
			m_SortDLGITEMMAT.gameObject.SetActive(true);
		}
	}
	
	void OnSortSelected(string strTypeSort)
	{
		// The sort id is the last '_' chunk, e.g. "sort_NEW" gives "NEW"; a string without '_' is
		// used whole.
		char[] charsToTrim = {'_'};
		string[] chunks = strTypeSort.Split(charsToTrim); 
		m_invListDlg.UpdateSortType(m_nItemType, chunks[chunks.Length - 1]);
		
		UpdateSortBTN();
	}
	
	void UpdateSortBTN()
	{
		// The text key comes from the current sort type, e.g. "INDEX" gives "sort_index", which is
		// then passed with the "%s" token into the "inventory_sort_title" text and uppercased.
		string strTitle = GameUtil.TEXT("sort_"+ m_invListDlg.GetCurrentSortType().ToLower());
		string strSortTitle = GameUtil.TEXT("inventory_sort_title", "%s", strTitle).ToUpper();
		m_BtSort.GetComponentInChildren<TypogenicText>().Text = strSortTitle;
	}	
	
	/// <summary>
	/// Second half of the equipment tab switch; unlike the usable tab, the belt panel is always
	/// disabled here.
	/// </summary>
	void CBDoneCheckIsItemEquipedThanGoToEquiped()
	{
		m_invListDlg.UpdateItemSlot(m_nItemType, true);
		
		m_invListDlg.UpdateItemDetail();
		m_invBeltDlg.Disable();
		
		SaveSetBelt();
		UpdateSortBTN();
		
		GameUtil.UpdateBtnSelected(m_BtEquipment, Color.white);
		GameUtil.UpdateBtnSelected(m_BtUsable, GameUtil.colorNotSelected);
		GameUtil.UpdateBtnSelected(m_BtMaterial, GameUtil.colorNotSelected);
	}
}
