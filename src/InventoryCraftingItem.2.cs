/*
 * Drives one crafting-slot entry, which can be locked, empty, in progress or finished. InitItem
 * picks the visible state from a CraftingSlot, and each frame CraftingUpdateTime counts down to
 * the slot's finish moment and switches to the finished view at zero. Tapping claim either claims
 * a finished item straight away or asks the server for a diamond price and confirms it before
 * ImediateClaim. Server replies go through the CB callbacks, which update the save data and pass
 * the slot's "crafting" data to m_acOnClaimClick.
 */
using UnityEngine;
using System;

public partial class InventoryCraftingItem : GameListItem {
	/////VAR/////
	Guage					m_TimeGuage					= null;
	
	/// <summary>
	/// Shown while crafting, hidden when done or when the slot has no item.
	/// </summary>
	public 	GameObject		m_anvil;
	protected float	 		m_fTime						= 0;	
	
	bool					m_bCanClaim					= false;
	
	/// <summary>
	/// Set by InitItem. The claim handlers read its SLOTID and TIME, so they need InitItem to have
	/// run first.
	/// </summary>
	CraftingSlot			m_craftingSLot				= null;
	/// <summary>
	/// Looked up from the slot's ITEMID. It is null for empty or locked slots, and then the
	/// per-frame update does nothing.
	/// </summary>
	GameItemData			itmCraft					= null;

	/////PROPERTIES/////
	public GameItemData ITEM { get { return itmCraft; } }
	
	/////UNITY/////
	void Start() {
		m_fTime = 0;	
	}
	
	void Update() {
		CraftingUpdateTime();
	}
	
	//////FUNCTION/////
	void CraftingUpdateTime(){
		// Runs only once InitItem has set the gauge, the item and the slot.
		if( m_TimeGuage != null && 
			itmCraft != null &&
			m_craftingSLot != null ){
		
			//update Time
			TimeSpan tsNow;
			
			DateTime dtNow = System.DateTime.Now;
			// Both values count ticks from the DateTime epoch, so TIME is treated as an absolute
			// finish moment in local time.
			tsNow = new TimeSpan( dtNow.Ticks );
			
			// Remaining seconds, clamped at 0. For example, a finish 90 seconds from now shows
			// 00:01:30.
			float dSubTime = (float)(m_craftingSLot.TIME.TotalSeconds - tsNow.TotalSeconds);
			if(dSubTime < 0)
				dSubTime = 0;
			TimeSpan tsUse = TimeSpan.FromSeconds(dSubTime);
			GameUtil.CountTime(strCraftTimeUse, tsUse, "00:00:00");
			
			// Fills the gauge with elapsed time over the total craft time. With a craft time of
			// 300 and 90 seconds left, it shows 210/300.
			m_TimeGuage.SetValue( ((float)itmCraft.CraftTime() - dSubTime), (float)itmCraft.CraftTime(), 1);
			
			// At zero the entry switches to done and swaps the quick-claim button for the normal
			// claim button.
			if(dSubTime > 0){
				m_crafting.SetActive( true );
				m_done.SetActive( false );
				m_anvil.SetActive(true);
			}else{
				m_crafting.SetActive( false );
				m_done.SetActive( true );
				m_btClaimQuick.gameObject.SetActive( false );
				m_btClaim.gameObject.SetActive( true );
				m_anvil.SetActive(false);
			}
		}
	}
	
	public override string GetName() {
		return "crafting_";
	}
	
	/// <summary>
	/// Both claim buttons share this handler, and the remaining time, not which button was pressed,
	/// picks the request. A finished slot is claimed directly, while an unfinished one first asks
	/// for the diamond cost.
	/// </summary>
	void OnClaim( GameObject go ){
		TimeSpan tsNow;
			
		DateTime dtNow = System.DateTime.Now;
		tsNow = new TimeSpan( dtNow.Ticks );
		
		float dSubTime = (float)(m_craftingSLot.TIME.TotalSeconds - tsNow.TotalSeconds);
		if( dSubTime <= 0 )
		{
			CallService.Use(this).ClaimWhenDone(
				new Action<bool, string >(CBClaim),
				m_craftingSLot.SLOTID);
		}
		else
		{
			CallService.Use(this).CheckCraftingSlotUseCurrentDiamonds(
				new Action<bool, string >(CBCheckCraftingSlotUseCurrentDiamonds),
				m_craftingSLot.SLOTID);
		}
	}
	
	/// <summary>
	/// Shows the unlock cost and sends the unlock request only after the player confirms. The
	/// request carries no slot ID.
	/// </summary>
	void OnUnlockCraftingSlot( GameObject go ){
		GameUtil.ShowMessageBoxCraftClaim(
			GameUtil.TEXT("craft_crafting_unlock_header"), 
			GameUtil.TEXT("craft_crafting_unlock_desc"), 
			m_craftingSLot.UNLOCK, 
			()=>{
				CallService.Use(this).UnlockCraftingSlot( new Action<bool, string >(CBUnlockCraftingSlot) );
			}, 
			null,
			"UI_12");
	}
	
	/// <summary>
	/// Claims the slot for diamonds. It is run from the confirmation dialogs and answered by
	/// CBClaim.
	/// </summary>
	void ImediateClaim()
	{
		CallService.Use(this).ClaimWithDiamonds(
		new Action<bool, string >(CBClaim),
		m_craftingSLot.SLOTID);
	}
	
	///// CALLBACK /////
	public void CBUnlockCraftingSlot(bool access, string result) {
		// A reply whose status is not "1" is ignored silently, and only a failed server access
		// shows an error box.
		if( access ) {
			LitJson.JsonReader jsonReader = new LitJson.JsonReader(result);
			LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(jsonReader);

			if( jsonData["status"].ToString() == "1" ) {
				LitJson.JsonData jsonDataResult = jsonData["data"];
				
				GamePlay.data.UpdateGameSave( jsonDataResult, true );
				// Passes a null item, since unlocking produces no crafted item.
				m_acOnClaimClick( null, jsonDataResult["crafting"] );
			}
		}
		else {
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), ()=>{}, "UI_12" );
		}
	}
	
	/// <summary>
	/// Handles both direct and diamond claims. The save data is updated before anything else.
	/// </summary>
	public void CBClaim(bool access, string result)
	{
		if( access ) {
			LitJson.JsonReader jsonReader = new LitJson.JsonReader(result);
			LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(jsonReader);

			if( jsonData["status"].ToString() == "1" ) {
				LitJson.JsonData jsonDataResult = jsonData["data"];
				
				//update save
				GamePlay.data.UpdateGameSave( jsonDataResult, true );
				
				// A "diamond_used" key means a diamond payment is still needed, so the dialog is
				// shown again and the claim callback is not called.
				if(GameUtil.JsonDataContainsKey(jsonDataResult, "diamond_used"))
				{
					int diaUsed = int.Parse(jsonDataResult["diamond_used"].ToString());
					
					//show messagebox confirmation for diamond
					GameUtil.ShowMessageBoxCraftClaim(
						GameUtil.TEXT("craft_claim_confirm_header"), 
						GameUtil.TEXT("craft_claim_confirm_desc"), 
						diaUsed, 
						ImediateClaim, 
						null,
						"UI_12");
				}
				else
				{
					// Reports a "reduce" claim as a quick craft and a "claim" claim as a normal
					// craft. A missing or other value sends no analytics.
					if(GameUtil.JsonDataContainsKey(jsonDataResult, "claim_by"))
					{
						string strClaimBy = jsonDataResult["claim_by"].ToString();
						
						if(strClaimBy.Equals("reduce"))
						{
							SendAnalytic.SendPlayerGetQuickCraftItem(string.Empty + itmCraft.ID);
						}
						else if (strClaimBy.Equals("claim"))
						{
							SendAnalytic.SendPlayerGetCraftItem(string.Empty + itmCraft.ID);
						}
					}
					// Passes the claimed item and the server's "crafting" data to the owner.
					m_acOnClaimClick( itmCraft, jsonDataResult["crafting"] );
				}
			}
		}
		else {
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), ()=>{}, "UI_12" );
		}
	}
	
	/// <summary>
	/// Expects "diamond_used" in a successful reply and shows that cost. Confirming it runs
	/// ImediateClaim.
	/// </summary>
	public void CBCheckCraftingSlotUseCurrentDiamonds(bool access, string result)
	{
		if( access ) {
			LitJson.JsonReader jsonReader = new LitJson.JsonReader(result);
			LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(jsonReader);

			if( jsonData["status"].ToString() == "1" ) {
				LitJson.JsonData jsonDataResult = jsonData["data"];
					
				int diaUsed = int.Parse(jsonDataResult["diamond_used"].ToString());
					
				//show messagebox confirmation for diamond
				GameUtil.ShowMessageBoxCraftClaim(
					GameUtil.TEXT("craft_claim_confirm_header"), 
					GameUtil.TEXT("craft_claim_confirm_desc"), 
					diaUsed, 
					ImediateClaim, 
					null,
					"UI_12");
			}
		}
		else {
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), ()=>{}, "UI_12" );
		}
	}
	
	/// <summary>
	/// The entry can be reused for another slot: child lookups happen once, and every state object
	/// is reset below.
	/// </summary>
	public void InitItem(CraftingSlot crtSlot)
	{
		m_craftingSLot = crtSlot;
		name = "crafting_" + ItemId;
		itmCraft = HeroDataBase.Item(string.Empty + crtSlot.ITEMID);
		
		if(this.sprImgItm == null) {

			sprImgItm 			= transform.Find("item_pic").GetComponent<SpriteRenderer>();
			
			m_btClaim 			= transform.Find("bt_claim").GetComponent<HudInput>();
			m_btClaimQuick		= transform.Find("bt_claimquick").GetComponent<HudInput>();
			m_star				= transform.Find("item_pic/star").GetComponent<StarShow>();
			
			strName 			= transform.Find("item_name_text").GetComponent<TypogenicText>();
			strAttrItem			= transform.Find("text_attr").GetComponent<TypogenicText>();
			strSP				= transform.Find("text_sp").GetComponent<TypogenicText>();
			strCraftTimeUse		= transform.Find("text_time_use").GetComponent<TypogenicText>();
				
			m_bgLock			= transform.Find("bg_lock").gameObject;
			m_bgEmpty			= transform.Find("bg_empty").gameObject;
			m_crafting			= transform.Find("text_crafting").gameObject;
			m_done				= transform.Find("text_done").gameObject;
			
			m_fStartFontSize 	= strName.Size;
			
			m_TimeGuage			= transform.Find("time_bar").GetComponent<Guage>();
			m_anvil				= transform.Find("crafting_sprite").gameObject;
		}
		m_crafting.SetActive( false );
		m_done.SetActive( false );
		
		m_bgEmpty.SetActive(false);
		
		m_btClaim.SetMouseUpCallback( OnClaim );
		m_btClaimQuick.SetMouseUpCallback( OnClaim );
		
		if(itmCraft != null) {
			strAttrItem.Text 	= itmCraft.GetAttributeShowValue(false, true);
			strSP.Text		 	= string.Empty;
			
			// FINISHTIME is shown here as seconds left. Its sign also picks the crafting view over
			// the done view below.
			TimeSpan tsUse = TimeSpan.FromSeconds(crtSlot.FINISHTIME);
			GameUtil.CountTime(strCraftTimeUse, tsUse, "00:00:00");
			
			strName.Text 		= itmCraft.Title.ToUpper();
			
			if(strName.Text.Length > 18){
				strName.Size 		= m_fStartFontSize * 0.8f;
			}else{
				strName.Size 		= m_fStartFontSize;
			}
			
			sprImgItm.sprite	= itmCraft.GetItemSprite();
			m_star.ShowStar( itmCraft.Star() );
			
			m_btClaim.m_bEnable = true;
			m_btClaimQuick.m_bEnable = true;
		
			if(crtSlot.FINISHTIME > 0){
				m_crafting.SetActive( true );
				m_done.SetActive( false );
				m_btClaim.gameObject.SetActive( false );
				m_btClaimQuick.gameObject.SetActive( true );
				m_anvil.SetActive(true);
			}
			else{
				m_crafting.SetActive( false );
				m_done.SetActive( true );
				m_btClaim.gameObject.SetActive( true );
				m_btClaimQuick.gameObject.SetActive( false );
				m_anvil.SetActive(false);
			}
			
			
			TimeSpan tsNow;
			
			DateTime dtNow = System.DateTime.Now;
			tsNow = new TimeSpan( dtNow.Ticks );
			
			// Sets the gauge once from the seconds until TIME. CraftingUpdateTime overwrites it on
			// the next frame.
			m_TimeGuage.SetValue( ((float)(crtSlot.TIME.TotalSeconds - tsNow.TotalSeconds)), (float)itmCraft.CraftTime(), 1);
		}
		else {
			// With no item, the slot is either empty or locked. A locked slot shows "X" followed
			// by its unlock cost and wires the unlock button.
			if( !crtSlot.ISLOCK ) {
				//empty
				m_bgEmpty.SetActive( true );
			}
			else {
				HudInput hudClicked = m_bgLock.transform.Find("bt_unlock").GetComponent<HudInput>();
				TypogenicText txtNum = m_bgLock.transform.Find("text_num").GetComponent<TypogenicText>();
				
				txtNum.Text = ("X" + crtSlot.UNLOCK);
				
				hudClicked.SetMouseUpCallback( OnUnlockCraftingSlot );
			}
			
			m_anvil.SetActive(false);
		}
		
		// Runs for every slot, so the lock background always matches ISLOCK, even on slots that
		// hold an item.
		m_bgLock.SetActive( crtSlot.ISLOCK );
	}
}
