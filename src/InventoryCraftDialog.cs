/*
 * Crafting dialog with a one-column list that shows one of two modes. Show picks the mode: the
 * recipe tabs build m_arrCraftItmId at once from HeroDataBase.AllCraftItem, while the MATERIAL tab
 * asks the service for crafting slots and fills m_arrCraftingSlot from the reply. Craft buttons
 * ask for confirmation and then call CraftItem. CBCraftItem either asks again with another mode
 * value when the server returns a game_error, or plays the anvil effect and rebuilds the recipe
 * list. Update freezes list dragging while any popup object exists. CraftingSlot turns one slot's
 * JSON into read-only values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Timers;
using LitJson;
using System;

public class InventoryCraftDialog : GameListView {
	
	#region Private Variable

	private HudInput btClose;
	private List<int> m_arrCraftItmId;
	private List<CraftingSlot> m_arrCraftingSlot;
	private CraftItemDisplay m_CraftedItem	;
	private AnvilAnimate m_anvilAnimate;
	private GameItemData m_ItemCrafted;
	private int m_nItemType;
	private System.Action m_acCBCraftClose;
	private Camera m_uiCam;
	private CraftDialogShortCut m_craftShortCut;
	private bool m_bResetListPos = false;

	#endregion
	protected override void SubStart()
	{	
		btClose = transform.Find("bt_close").GetComponent<HudInput>();
        btClose.SetMouseUpCallback(OnClose);

		m_uiCam = GameObject.FindGameObjectWithTag("ui_cam").GetComponent<Camera>();
	}
	
	public void SetOnCloseCallBack(System.Action ac){
		m_acCBCraftClose = ac;
	}
	
    public override void UpdateListItem(GameListItem goList)
    {
	        if(goList.ItemId>=m_nDataCount || goList.ItemId < 0 ){
	            goList.gameObject.SetActive(false);
	            return;
	        }
			
			// The row kind is chosen from m_nItemType, the same field GetListItem uses to pick the
			// prefab, so rows and prefabs match while the mode is unchanged.
			if(m_nItemType != (int)CraftDialogType.MATERIAL){
		        UpdateCraftAbleItem(goList);
			}else{
				UpdateCraftingItem(goList);
			}
    }

	private void UpdateCraftAbleItem(GameListItem goList)
	{
		InventoryCraftItem craftItem = goList.GetComponent<InventoryCraftItem>();
		// m_arrCraftItmId holds positions in the AllCraftItem array, not item IDs, so the list
		// index is mapped to an array position first.
		int nItmId = m_arrCraftItmId[goList.ItemId];
		craftItem.acCraftClick = OnCraftBtnClick;
		craftItem.acQuickCraftClick = OnQuickCraftBtnClick;
		craftItem.m_acOnMatShow = OnMatShow;
		craftItem.InitItem(HeroDataBase.AllCraftItem()[nItmId]);
		craftItem.m_Drag = m_Drag;
		goList.gameObject.SetActive(true);
	}
	private void UpdateCraftingItem(GameListItem goList)
	{
		InventoryCraftingItem craftItem = goList.GetComponent<InventoryCraftingItem>();
		craftItem.m_acOnClaimClick = OnClaimed;
		craftItem.m_acOnMatShow = OnMatShow;
		craftItem.InitItem(m_arrCraftingSlot[goList.ItemId]);
		craftItem.m_Drag = m_Drag;	
		goList.gameObject.SetActive(true);
	}

	void OnMatShow(GameItemData gItem,Vector3 vPos){
		if(gItem != null ){
			// Only one shortcut popup exists at a time, and taps are ignored while it is open.
			// Unity objects compare equal to null once destroyed, so Update enables close and
			// dragging again after the popup goes away.
			if(m_craftShortCut == null){
				GameObject goShortCut = (GameObject) Resources.Load("Prepare/craft_dlg_shortcut");
				m_craftShortCut = Instantiate(goShortCut).GetComponent<CraftDialogShortCut>();
                m_craftShortCut.UpdateData(gItem);
			}
		}
	}
	
	
    public override GameObject GetListItem()
    {
		GameObject goListItem = null;
		if(m_nItemType == (int)CraftDialogType.MATERIAL){
			goListItem = (GameObject) Instantiate(Resources.Load("UI/inventory/crafting_box"));
		}else{
			goListItem = (GameObject) Instantiate(Resources.Load("UI/inventory/craft_box"));
		}
		return goListItem;
    }

	
	
	private void OnClose(GameObject go) {
		gameObject.SetActive(false);
		if(m_acCBCraftClose != null){
			m_acCBCraftClose();
		}
	}
	
	void OnCraftItemBarClick(GameObject go){
	}

	/// <summary>
	/// The crafting list is refreshed from js even when no item was claimed.
	/// </summary>
	private void OnClaimed (GameItemData itmClaim, JsonData js) {
		if (itmClaim != null) {
	        m_ItemCrafted = itmClaim;	
			GameObject goItmDis = (GameObject) Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"), new Vector3(0,0,-6), Quaternion.identity);
			m_CraftedItem = goItmDis.GetComponent<CraftItemDisplay>();
			m_CraftedItem.SetGameItemData(m_ItemCrafted);
            m_CraftedItem.m_cbOK = ()=>{
                StorySystem.SendGameMessage("craft_done");
            };
			SceneManage.PlaySound("craft");
		}
		UpdateCratingListFromJson(js);
	}
	
	private void OnCraftBtnClick(GameObject go){
        // The item is read from the InventoryCraftItem on the button's parent, so the button must
        // be a direct child of that row.
        m_ItemCrafted = go.transform.parent.GetComponent<InventoryCraftItem>().ITEM;
        InventoryCraftDetail.itmSelected = m_ItemCrafted;
        // The ID is captured before the confirmation box opens. The quick-craft lambda below
        // instead reads m_ItemCrafted when it runs. The third CraftItem argument is 1 here, 3 for
        // quick craft, and 2 or 4 on the retries in CBCraftItem.
        int itmId = (int)m_ItemCrafted.ID;
        GameUtil.ShowMessageBoxCANCEL_Lock(GameUtil.TEXT("craft_confirm_header"),GameUtil.TEXT("craft_confirm_desc"),()=>{
            CallService.Use(this).CraftItem(CBCraftItem,itmId,1);
        },null,"UI_12");
    }

    private void OnQuickCraftBtnClick(GameObject go){
        m_ItemCrafted = go.transform.parent.GetComponent<InventoryCraftItem>().ITEM;
        InventoryCraftDetail.itmSelected = m_ItemCrafted;
        GameUtil.ShowMessageBoxCraftClaim(GameUtil.TEXT("craft_quick_craft_header"),GameUtil.TEXT("craft_quick_craft_desc"),m_ItemCrafted.CraftDiamonds()
                                      ,()=>{
                                        CallService.Use(this).CraftItem(CBCraftItem,(int)m_ItemCrafted.ID,3);
                                      },null,"UI_12");
    }
	
    private void UpdateCraftItem(int nType,bool bSetStartPos = true)
    {
        btClose = transform.Find("bt_close").GetComponent<HudInput>();
		
		GameItemData[] arrCraftItem = HeroDataBase.AllCraftItem();
		// The same list is reused and cleared, so earlier contents never leak into a new build.
		if(m_arrCraftItmId==null){
			m_arrCraftItmId = new List<int>();
		}else{
			m_arrCraftItmId.Clear();
		}

		// Only the EQUIPMENT branch uses strType. The USABLE branch matches literals, and for
		// MATERIAL no branch sets bMatch, so no recipes are listed in that mode.
		string strType = null;
		if(nType == (int)CraftDialogType.USABLE ){
			strType = "Usable";
		}
		if(nType == (int)CraftDialogType.EQUIPMENT ){
			strType = "Equipment";
		}
		if(nType == (int)CraftDialogType.MATERIAL ){
			strType = "Material";
		}

		List<int> ableCraftNotUnique = new List<int>();
		List<int> disCraftNotUnique = new List<int>();
		List<int> ableCraftUnique = new List<int>();
		List<int> disCraftUnique = new List<int>();

		bool bUnique = false;
		bool bMatch = false;
		for (int iAll = 0; iAll < arrCraftItem.Length; iAll++) {
			bMatch = false;
			bUnique = false;
			if(nType == (int)CraftDialogType.EQUIPMENT ){
				if(arrCraftItem[iAll].Type.Contains(strType)){
					bMatch = true;
				}
			}else if(nType == (int)CraftDialogType.USABLE ){
				// The USABLE tab also lists Material-type recipes. The checks use Contains, so any
				// type name holding these words matches.
				if(arrCraftItem[iAll].Type.Contains("Usable") || arrCraftItem[iAll].Type.Contains("Material")){
					bMatch = true;
				}
			}
			
			// Recipes with these six IDs are kept apart from the others and placed after them
			// within the same craftability group.
			if(arrCraftItem[iAll].ID == 395 || arrCraftItem[iAll].ID == 396 || arrCraftItem[iAll].ID == 397
               ||arrCraftItem[iAll].ID == 398 || arrCraftItem[iAll].ID == 399 || arrCraftItem[iAll].ID == 400){
                bUnique = true;
            }
			if( bMatch && !bUnique ){
				bool bCraft = GamePlay.data.Player.IsCanCraftItem(arrCraftItem[iAll]);
				if(bCraft){
					ableCraftNotUnique.Add(iAll);
				}else{
					disCraftNotUnique.Add(iAll);
				}
			}else if( bMatch && bUnique ){
			bool bCraft = GamePlay.data.Player.IsCanCraftItem(arrCraftItem[iAll]);
				if(bCraft){
					ableCraftUnique.Add(iAll);
				}else{
					disCraftUnique.Add(iAll);
				}				
			}
		}
		
		// Final order: craftable ordinary, craftable special, uncraftable ordinary, uncraftable
		// special. For example, craftable A, craftable special B and uncraftable C list as A, B,
		// C.
		for (int iAble = 0; iAble < ableCraftNotUnique.Count; iAble++) {
			m_arrCraftItmId.Add(ableCraftNotUnique[iAble]);
		}
		
		for (int iAbleUnique = 0; iAbleUnique < ableCraftUnique.Count; iAbleUnique++) {
			m_arrCraftItmId.Add(ableCraftUnique[iAbleUnique]);
		}
		
		for (int iCraft = 0; iCraft < disCraftNotUnique.Count; iCraft++) {
			m_arrCraftItmId.Add(disCraftNotUnique[iCraft]);
		}
		
		for (int iCraft = 0; iCraft < disCraftUnique.Count; iCraft++) {
			m_arrCraftItmId.Add(disCraftUnique[iCraft]);
		}
        
        m_nDataCount	= m_arrCraftItmId.Count;
        m_nNumColInRow 	= 1;	
        m_fOffsetY 		= 0.1f;

		InitItem(bSetStartPos);
	}

	void Update(){

		// While any popup object is alive, the list can't be dragged, so the popup is not scrolled
		// underneath.
		if( m_CraftedItem != null || m_craftShortCut != null || m_anvilAnimate != null){
			m_Drag.bProcess = false;
		}else{
			m_Drag.bProcess = true;	
		}
		if(m_craftShortCut == null){
			btClose.m_bEnable = true;
		}else{
			btClose.m_bEnable = false;
		}
	}

	public void Hide(){
		gameObject.SetActive(false);
	}

	public void Show(int nType){
		// Reopening the same tab while it is visible does nothing. A hidden dialog always reloads.
		if(m_nItemType == nType && gameObject.activeSelf) {
			return;
		}
		m_nItemType = nType;
		gameObject.SetActive(true);
		if( nType == (int)CraftDialogType.MATERIAL ){ // Crafting -> material type for temporary
			CallService.Use(this).CheckCraftingSlot(CBCheckCraftingSlot);
			// The reset flag makes the first slot list built after opening go back to the start.
			// UpdateCratingListFromJson clears it, so later refreshes, such as after a claim, keep
			// the scroll position.
			m_bResetListPos = true;
		}else{
			UpdateCraftItem(m_nItemType);
		}
	}
	
	public void CBCheckCraftingSlot(bool access,string result){
		if(access){ 
	        JsonReader jsRead = new JsonReader(result);
	        JsonData jsRoot = JsonMapper.ToObject(jsRead);
	        
	        if(jsRoot["status"].ToString() == "1"){
           		JsonData jsData = jsRoot["data"];
            	GamePlay.data.UpdateGameSave(jsData);
				JsonData jsCraftingList = jsData["crafting"];
				UpdateCratingListFromJson(jsCraftingList);
			}
		}else{
				GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"),()=>{},"UI_12");
		}
	}

	private void UpdateCratingListFromJson(JsonData jsCrafting)
	{
		if(m_arrCraftingSlot==null){
			m_arrCraftingSlot = new List<CraftingSlot>();
		}else{
			m_arrCraftingSlot.Clear();
		}
		// The row count comes straight from the JSON array, so an empty array gives an empty list.
		for (int iSlot = 0; iSlot < jsCrafting.Count; iSlot++) {
			m_arrCraftingSlot.Add(new CraftingSlot(jsCrafting[iSlot]));
		}
		m_nDataCount = jsCrafting.Count;
		m_nNumColInRow = 1;
		m_fOffsetY = 0.1f;
		InitItem(m_bResetListPos);
		m_bResetListPos = false;
	}

	private void CBCraftItem(bool bAcces,string strResult){
		if(bAcces){        
	        JsonReader jsRead = new JsonReader(strResult);
	        JsonData jsRoot = JsonMapper.ToObject(jsRead);
	        
	        if(jsRoot["status"].ToString() == "1"){
	            JsonData jsData = jsRoot["data"];
	            GamePlay.data.UpdateGameSave(jsData);
                // "game_error" must be present in data, since it is read without a check. The
                // diamond cost is shown for the missing-slot case. Each retry calls CraftItem with
                // another mode value and comes back through this same callback.
                if(jsData["game_error"].ToString() == "craft_slot_not_enough"){
                    int nDiamond = int.Parse(jsData["diamond_used"].ToString());
                    GameUtil.ShowMessageBoxCraftClaim(GameUtil.TEXT("craft_craftslot_notenough_header"),GameUtil.TEXT("craft_craftslot_notenough_desc"),nDiamond
                                                  ,()=>{
                                                    CallService.Use(this).CraftItem(CBCraftItem,(int)m_ItemCrafted.ID,3);
                                                  },null,"UI_12");
                }else if(jsData["game_error"].ToString() == "craft_mat_enhanced"){
                    GameUtil.ShowMessageBoxCANCEL_Lock(GameUtil.TEXT("craft_material_enchanted_header"),GameUtil.TEXT("craft_material_enchanted_desc"),()=>{
                        CallService.Use(this).CraftItem(CBCraftItem,(int)m_ItemCrafted.ID,2);
                    },null,"UI_12");
                }else if(jsData["game_error"].ToString() == "craft_mat_enhanced_q"){
                    GameUtil.ShowMessageBoxCANCEL_Lock(GameUtil.TEXT("craft_material_enchanted_header"),GameUtil.TEXT("craft_material_enchanted_desc"),()=>{
                        CallService.Use(this).CraftItem(CBCraftItem,(int)m_ItemCrafted.ID,4);
                    },null,"UI_12");
                }else{
                    GameObject goAnvil = (GameObject) Instantiate(Resources.Load("UI/anvil/anvill_effect"));
                    m_anvilAnimate = goAnvil.GetComponent<AnvilAnimate>();
                    // When "success" is 1, the crafted item display appears after the anvil closes
                    // and the quick-craft analytic is sent; any other value sends the plain craft
                    // analytic.
                    if(int.Parse(jsData["success"].ToString())  == 1){
                        m_anvilAnimate.m_acObClose = ()=>{
                            GameObject goItmDis = (GameObject) Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"), new Vector3(0,0,-6), Quaternion.identity);
                            m_CraftedItem = goItmDis.GetComponent<CraftItemDisplay>();
                            m_CraftedItem.SetGameItemData(m_ItemCrafted);
                            SceneManage.PlaySound("craft");
                        };
                        SendAnalytic.SendPlayerGetQuickCraftItem(string.Empty+m_ItemCrafted.ID);
                    }else{
                        SendAnalytic.SendPlayerCraftItem(string.Empty+m_ItemCrafted.ID);
                    }
    				// The recipe list is rebuilt with false, so the scroll position is kept and
    				// craftability changes show up.
    				UpdateCraftItem(m_nItemType,false);
                }

               
			}
		}else{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"),()=>{},"UI_12");
		}
	}
	
}


/// <summary>
/// All five keys are read with Parse, so a missing key or non-numeric text makes the constructor
/// fail.
/// </summary>
public class CraftingSlot{
	private int		m_slotID;
	private int		m_itemId;
	private double 	 m_finishTime;
	
	private int			m_Lock;
	private int			m_unlockDiamonds;

	private TimeSpan	m_timeSpan;
	
	public CraftingSlot(JsonData js){
		m_slotID 			= int.Parse(js["slot_id"].ToString());
		m_itemId 			= int.Parse(js["item_id"].ToString());
		m_unlockDiamonds	= int.Parse(js["diamonds"].ToString());
		m_finishTime 		= double.Parse(js["finished_on"].ToString());
		m_Lock 				= int.Parse(js["is_locked"].ToString());
		
		// TIME is the current local time as a tick span plus finished_on seconds. For example,
		// finished_on 3600 gives one hour after this slot was built.
		m_timeSpan = new TimeSpan(DateTime.Now.Ticks);
        m_timeSpan+= TimeSpan.FromSeconds(FINISHTIME);
	}
	
	public int   SLOTID		{get{return m_slotID;}}
	public int   ITEMID		{get{return m_itemId;}}
	public int   UNLOCK		{get{return m_unlockDiamonds;}}
	public double FINISHTIME	{get{return m_finishTime;}}
	/// <summary>
	/// Only the value 1 counts as locked.
	/// </summary>
	public bool  ISLOCK		{get{return m_Lock==1;}}
	public TimeSpan TIME	{get{return m_timeSpan;}}
	
}
