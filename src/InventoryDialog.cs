/*
 * Drives the inventory scene: once asset loading is ready it wires the list, detail, belt, craft
 * and sort sub-dialogs together, then each frame turns button releases into tab switches, craft
 * opening or exit. Belt contents are tracked as a JSON snapshot in m_strOldBelt. Tab changes,
 * craft opening and the back button call SaveSetBelt, which uploads the belt only when its JSON
 * differs from that snapshot. A successful reply updates the save and the snapshot, and if exit
 * was requested it unloads the scene and fires s_acBackFromInv. While a shared dialog is open or a
 * service call is loading, button input is discarded.
 */
using UnityEngine;
using System;
using LitJson;

public class InventoryDialog : MonoBehaviour {

	/// <summary>
	/// Set by InventoryItemDetail when it opens a message or sell box; while non-null, Update
	/// ignores and clears every button here.
	/// </summary>
	internal	static	GameDialog	mDialog;
	/// <summary>
	/// JSON text of the belt as last loaded or confirmed by the server; SaveSetBelt compares
	/// against it to skip uploads when nothing changed.
	/// </summary>
	private			string		m_strOldBelt				= string.Empty;

	private			HudInput	m_BtUsable;
	private			HudInput	m_BtEquipment;
	private			HudInput	m_BtMaterial;
	private			HudInput	m_BtCraft;
	private			HudInput	m_BtSort;
	private			HudInput	m_BtBack;

	private InventoryMainList			m_invListDlg;
	private InventoryItemDetail			m_invDetail;
	private InventoryBeltDialog			m_invBeltDlg;
	private InventoryCraftDialog		m_invCraftDialog;
	private SortDialog					m_SortDLGEQ;
	private SortDialog					m_SortDLGITEMMAT;

	/// <summary>
	/// Set by the back button; the actual exit waits until the belt save succeeds, or happens at
	/// once if the belt is unchanged.
	/// </summary>
	private			bool				m_bExit						= false;

	private			int					m_nState					= 0; // 0 = normal, 1 is in process
	/// <summary>
	/// Starts at 0, the usable tab that the list opens on, so a sort picked before any tab press
	/// sorts that tab.
	/// </summary>
	private			int					m_nItemType					= 0;

	/// <summary>
	/// Invoked at the end of Start, after all sub-dialogs are wired, when set.
	/// </summary>
	internal		static	Action		s_acAfterInvLoadDone		= null;

	internal		static	Action		s_acBackFromInv				= null;

	void Start () {

		// Update has the same guard, so nothing here runs until ABLoader reports ready.
		if(!ABLoader.IsReady()) return;

		m_BtUsable						= transform.Find("main_bt/bt_usable").GetComponent<HudInput>();
		m_BtEquipment					= transform.Find("main_bt/bt_equipment").GetComponent<HudInput>();
		m_BtMaterial					= transform.Find("main_bt/bt_material").GetComponent<HudInput>();
		m_BtSort						= transform.Find("main_dlg/bt_sort").GetComponent<HudInput>();
		m_BtCraft						= transform.Find("main_dlg/bt_craft").GetComponent<HudInput>();
		m_invListDlg					= transform.Find("main_dlg").GetComponent<InventoryMainList>();
		m_invDetail						= transform.Find("main_dlg/item_detail").GetComponent<InventoryItemDetail>();
		m_invBeltDlg					= transform.Find("belt_dlg").GetComponent<InventoryBeltDialog>();
		m_invCraftDialog				= transform.Find("craft_dlg").GetComponent<InventoryCraftDialog>();
		m_SortDLGEQ						= transform.Find("main_dlg/sort_list_equip").GetComponent<SortDialog>();
		m_SortDLGEQ.gameObject.SetActive(false);
		// Both sort lists report to one handler; which tab gets sorted is read from m_nItemType
		// when the choice is made.
		m_SortDLGEQ.m_acCBSort			= new Action<string>(OnSortSelected);
		m_SortDLGITEMMAT				= transform.Find("main_dlg/sort_list_usable_material").GetComponent<SortDialog>();
		m_SortDLGITEMMAT.gameObject.SetActive(false);
		m_SortDLGITEMMAT.m_acCBSort		= new Action<string>(OnSortSelected);

		m_BtBack						= transform.Find("back_bt").GetComponent<HudInput>();

		m_invListDlg.m_invDetail		= m_invDetail;
		m_invDetail.beltDlg				= m_invBeltDlg;

		m_invBeltDlg.mainList			= m_invListDlg;
		// When the belt dialog refills, this resets the snapshot to the current belt, so a later
		// SaveSetBelt treats that state as already saved.
		m_invBeltDlg.SetCallBackRefill(delegate {
			m_strOldBelt =	GamePlay.data.Player.ItemBag.JSON().ToJson();
		});

		// Switch checks set initial sort types: GAMESWITCH[53] == 1 gives the equipment tab (1)
		// NEW, and GAMESWITCH[0] == 16 gives the usable tab (0) INDEX.
		if( GamePlay.data.Player.GAMESWITCH[53] == 1) m_invListDlg.UpdateSortType(1, "NEW");
		if( GamePlay.data.Player.GAMESWITCH[0] == 16) m_invListDlg.UpdateSortType(0, "INDEX");

		GameUtil.UpdateBtnSelected(m_BtUsable, Color.white);
		GameUtil.UpdateBtnSelected(m_BtEquipment, GameUtil.colorNotSelected);
		GameUtil.UpdateBtnSelected(m_BtMaterial, GameUtil.colorNotSelected);

		m_invDetail.mCBRefreshItem		= UpdateItemIcon;
		m_invListDlg.beltItemDlg		= m_invBeltDlg;
		m_invCraftDialog.SetOnCloseCallBack(OnCraftClose);
		m_invCraftDialog.Hide();

		// Snapshot taken after wiring, so the first SaveSetBelt uploads only if the player
		// actually changed the belt.
		m_strOldBelt					= GamePlay.data.Player.ItemBag.JSON().ToJson();
		m_BtSort.SetMouseUpCallback(OnSortBT);

		m_BtCraft.Hide();
		UpdateSortBTN();

		if( s_acAfterInvLoadDone != null) s_acAfterInvLoadDone();

		if( GamePlay.s_bVisitFriendMode)
		{
			m_invBeltDlg.Disable();
		}
	}

	void Update () {

		if(!ABLoader.IsReady()) return;

		// Buttons are still cleared so a release made under the modal is not acted on after it
		// closes.
		if(mDialog != null || CallService.Use(this).IsLoading())
		{
			ClearAllBtn();
			return;
		}

		if( m_nState == 0)
		{
			// The m_nItemType checks make pressing the already active tab a no-op.
			if( m_BtUsable.Up && m_nItemType != 0)
			{
				m_nItemType		= 0;

				m_BtCraft.Hide();

				m_invListDlg.UpdateItemSlot(m_nItemType);
				m_invListDlg.UpdateItemDetail();
				if( GamePlay.s_bVisitFriendMode)
				{
					m_invBeltDlg.Disable();
				}
				else
				{
					m_invBeltDlg.Enable();
				}
				SaveSetBelt();

				UpdateSortBTN();

				GameUtil.UpdateBtnSelected(m_BtUsable, Color.white);
				GameUtil.UpdateBtnSelected(m_BtEquipment, GameUtil.colorNotSelected);
				GameUtil.UpdateBtnSelected(m_BtMaterial, GameUtil.colorNotSelected);
			}
			if( m_BtEquipment.Up && m_nItemType != 1)
			{
				m_nItemType		= 1;

				m_BtCraft.Hide();

				// The equipment tab waits for the CheckIsItemEquiped coroutine; the list refresh,
				// belt save and button colours happen in CBDoneCheckIsItemEquipedThanGoToEquiped.
				StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquipedThanGoToEquiped));
			}
			if( m_BtMaterial.Up && m_nItemType != 2)
			{
				m_nItemType		= 2;

				m_BtCraft.Hide();

				m_invListDlg.UpdateItemSlot(m_nItemType);
				m_invListDlg.UpdateItemDetail();
				// The belt is disabled on the material tab regardless of visit mode.
				m_invBeltDlg.Disable();
				SaveSetBelt();

				UpdateSortBTN();

				GameUtil.UpdateBtnSelected(m_BtMaterial, Color.white);
				GameUtil.UpdateBtnSelected(m_BtEquipment, GameUtil.colorNotSelected);
				GameUtil.UpdateBtnSelected(m_BtUsable, GameUtil.colorNotSelected);
			}
			if( m_BtCraft.Up)
			{
				SaveSetBelt();
				ShowCraft();
				// State 1 suspends tab, craft and back handling until the craft dialog deactivates
				// itself.
				m_nState			= 1;
			}

			if( m_BtBack.Up)
			{
				// Exit is deferred to SaveSetBelt or CBSetBelt so the belt is saved before the
				// scene unloads.
				m_bExit					= true;
				SaveSetBelt();
			}
		}
		else if( m_nState == 1 && !m_invCraftDialog.gameObject.activeSelf)
		{
			// The craft dialog has closed: restore the list and detail that ShowCraft hid, and
			// resume normal input.
			m_invListDlg.gameObject.SetActive(true);
			m_invDetail.gameObject.SetActive(true);
			m_nState				= 0;
		}

		// Button release flags are cleared every frame so each release is handled only once.
		ClearAllBtn();
	}

	private void ClearAllBtn()
	{
		m_BtBack.ClearBtn();
		m_BtUsable.ClearBtn();
		m_BtEquipment.ClearBtn();
		m_BtMaterial.ClearBtn();
		m_BtCraft.ClearBtn();
	}

	/// <summary>
	/// Example: after an item is set on the belt its JSON no longer matches m_strOldBelt, so
	/// SetBelt is called and any exit waits for CBSetBelt; with an unchanged belt and m_bExit set,
	/// the exit happens immediately.
	/// </summary>
	private void SaveSetBelt()
	{
		JsonData arrBelt	= GamePlay.data.Player.ItemBag.JSON();
		if( !arrBelt.ToJson().Equals(m_strOldBelt))
		{
			CallService.Use(this).SetBelt(CBSetBelt, arrBelt);
		}
		else if( m_bExit) ExitInventoryDialog();
	}

	/// <summary>
	/// Only status "1" applies the save, refreshes the snapshot and completes a pending exit; any
	/// other status leaves the snapshot stale, so the next SaveSetBelt sends again. A failed call
	/// shows an error box on layer UI_3.
	/// </summary>
	private void CBSetBelt(bool bAccess, string result)
	{
		print ("Callback CBSetBelt");

		if(bAccess)
		{	
			JsonReader		reader	= new JsonReader(result);
			
			JsonData		jData	= JsonMapper.ToObject(reader);
			if(jData["status"].ToString() == "1")
			{
				
				JsonData		d	= jData["data"];
				GamePlay.data.UpdateGameSave(d);
				
				m_strOldBelt	= GamePlay.data.Player.ItemBag.JSON().ToJson();

				if( m_bExit) ExitInventoryDialog();
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_3");
		}
	}

	private void ExitInventoryDialog()
	{
		// Clears the static selection so the detail panel starts empty next time, then unloads the
		// scene before notifying the caller.
		InventoryItemDetail.itmSelected	= null;
		m_bExit			= false;
		Application.UnloadLevel("SceneInventory");
		if( s_acBackFromInv != null) s_acBackFromInv();
	}

	/// <summary>
	/// Bound to InventoryItemDetail.mCBRefreshItem; forwards its clear-selection and start flags to
	/// the list without a tab index.
	/// </summary>
	private void UpdateItemIcon(bool bClearSelection, bool bSetStart = true)
	{
		m_invListDlg.UpdateItemSlot(bClearSelection, bSetStart);
	}

	private void OnCraftClose()
	{
		// Reloads the current tab's slots and detail once the craft dialog reports it closed.
		m_invListDlg.UpdateItemSlot(m_nItemType, true);
		m_invListDlg.UpdateItemDetail();
	}

	private void ShowCraft()
	{
		m_invCraftDialog.Show(m_nItemType);
		m_invListDlg.gameObject.SetActive(false);
		m_invDetail.gameObject.SetActive(false);
	}

	private void OnSortBT(GameObject go)
	{
		// The equipment tab (1) opens the equipment sort list; usable and material share the other
		// one.
		if(m_nItemType == 1) m_SortDLGEQ.gameObject.SetActive(true);
		else				 m_SortDLGITEMMAT.gameObject.SetActive(true);
	}

	private void OnSortSelected(string strTypeSort)
	{
		// Only the text after the last underscore is kept, e.g. "SORT_NEW" gives "NEW"; a string
		// without an underscore is used whole.
		string[] strToks = strTypeSort.Split('_');
		m_invListDlg.UpdateSortType(m_nItemType, strToks[strToks.Length - 1]);
		UpdateSortBTN();
	}

	private void UpdateSortBTN()
	{
		// The current sort type is lowercased into a text key (e.g. "INDEX" gives "sort_index"),
		// whose text replaces %s in the title, which is then uppercased.
		string		strSortType	= GameUtil.TEXT("sort_" + m_invListDlg.GetCurrentSortType().ToLower());
		string		strTxtTemp	= GameUtil.TEXT("inventory_sort_title", "%s", strSortType).ToUpper();
		TypogenicText	txt		= m_BtSort.GetComponentInChildren<TypogenicText>();
		txt.Text				= strTxtTemp;
	}

	private void CBDoneCheckIsItemEquipedThanGoToEquiped()
	{
		// Runs once CheckIsItemEquiped finishes, completing the switch to the equipment tab
		// started in Update.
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
