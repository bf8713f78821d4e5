/*
 * A scrolling list dialog with two modes chosen by m_nItemType: craftable recipes for types 0 and
 * 1, and in-progress crafting slots for type 2. Show sets the mode, then either builds the recipe
 * index list locally or asks the service for crafting slots. Both paths end in InitItem, and rows
 * are built through the GetListItem and UpdateListItem overrides. The craft buttons confirm, then
 * call CraftItem with a mode number. CBCraftItem reloads the save, may retry in another mode when
 * the server reports a condition, plays the anvil and item-display effects, and rebuilds the list.
 * While any of these overlays exists, Update blocks dragging, and while the shortcut panel exists
 * it also blocks closing.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using LitJson;

public partial class InventoryCraftDialog : GameListView
{
	CraftItemDisplay m_CraftedItem;
	AnvilAnimate m_anvilAnimate;
	/// <summary>
	/// The item from the last craft click; CBCraftItem's retries and effects read it later.
	/// </summary>
	GameItemData m_ItemCrafted;
	
	
	CraftDialogShortCut m_craftShortCut;


	protected override void SubStart ()
	{
		btClose = transform.Find("bt_close").GetComponent<HudInput>();

		btClose.SetMouseUpCallback(OnClose);

		m_uiCam = GameObject.FindGameObjectWithTag("ui_cam").GetComponent<Camera>();


	}

	public void SetOnCloseCallBack(Action ac)
	{
		m_acCBCraftClose = ac;
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// Ids outside 0 to m_nDataCount-1 hide the row; with 5 entries, row id 5 is hidden.
		if(goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
			
			return;
		}

		if(m_nItemType != 2)
		{
			UpdateCraftAbleItem(goList);
		}else{
			UpdateCraftingItem(goList);
		}
	}

	void UpdateCraftAbleItem(GameListItem goList)
	{
		InventoryCraftItem invItem= goList.GetComponent<InventoryCraftItem>();
		
		// The list stores indexes into HeroDataBase.AllCraftItem(), not item IDs.
		int nItmID = m_arrCraftItmId[(int)goList.ItemId];
		
		invItem.acCraftClick =OnCraftBtnClick;

		invItem.acQuickCraftClick = OnQuickCraftBtnClick;

		invItem.m_acOnMatShow = OnMatShow;

		invItem.InitItem(HeroDataBase.AllCraftItem()[nItmID]);

		invItem.m_Drag = m_Drag;
		
		goList.gameObject.SetActive(true);
	}

	void UpdateCraftingItem(GameListItem goList)
	{
		InventoryCraftingItem invItem= goList.GetComponent<InventoryCraftingItem>();

		invItem.m_acOnClaimClick = OnClaimed;

		invItem.m_acOnMatShow = OnMatShow;

		invItem.InitItem(m_arrCraftingSlot[(int)goList.ItemId]);

		invItem.m_Drag = m_Drag;

		goList.gameObject.SetActive(true);
	}

	
	void OnMatShow(GameItemData gItem,Vector3 vPos)
	{		
		if(gItem != null)
		{
			// Only one shortcut panel can exist; while it does, later taps are ignored and its
			// data is not updated.
			if(m_craftShortCut == null)
			{
				GameObject goShortcut = (GameObject)Resources.Load("Prepare/craft_dlg_shortcut");
				
				m_craftShortCut = ((GameObject)Instantiate(goShortcut)).GetComponent<CraftDialogShortCut>();
				
				m_craftShortCut.UpdateData(gItem);
			}

		}
	}

	public override GameObject GetListItem ()
	{
		GameObject goItem = null;

		if(m_nItemType == 2)
		{
			goItem =(GameObject) Instantiate(Resources.Load("UI/inventory/crafting_box"));
		}else{
			goItem = (GameObject)Instantiate(Resources.Load("UI/inventory/craft_box"));
		}

		return goItem;
	}




	
	void OnClose(GameObject go)
	{
		gameObject.SetActive(false);

		if(m_acCBCraftClose != null)
		 m_acCBCraftClose();
	}

	void OnCraftItemBarClick(GameObject go)
	{
	}
	void OnClaimed(GameItemData itmClaim,JsonData js)
	{
		if(itmClaim != null)
		{		
			m_ItemCrafted = itmClaim;
			
			// z of -6 puts the display in front of the list.
			GameObject goDisplay= (GameObject)Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"),new Vector3(0,0,-6),Quaternion.identity);
			
			m_CraftedItem = goDisplay.GetComponent<CraftItemDisplay>();
			
			m_CraftedItem.SetGameItemData(m_ItemCrafted);
			
			m_CraftedItem.m_cbOK = ()=>{ StorySystem.SendGameMessage("craft_done");};
			
			SceneManage.PlaySound("craft");
		}

		// The crafting list is rebuilt from js even when nothing was claimed.
		UpdateCratingListFromJson(js);
	}
	
	void OnCraftBtnClick(GameObject go)
	{
		m_ItemCrafted = go.transform.parent.GetComponent<InventoryCraftItem>().ITEM;

		InventoryCraftDetail.itmSelected = m_ItemCrafted;
		
		// The ID is read before the confirm box opens; a normal craft sends mode 1.
		int itmId = (int)m_ItemCrafted.ID;
		
		GameUtil.ShowMessageBoxCANCEL_Lock(GameUtil.TEXT("craft_confirm_header"),GameUtil.TEXT("craft_confirm_desc"),()=>{
			
			CallService.Use(this).CraftItem(CBCraftItem,itmId,1);
			
		},null,"UI_12");
	}
	
	//Quick Craft
	void OnQuickCraftBtnClick(GameObject go)
	{
		m_ItemCrafted = go.transform.parent.GetComponent<InventoryCraftItem>().ITEM;

		InventoryCraftDetail.itmSelected = m_ItemCrafted;
		
		int itmId = (int)m_ItemCrafted.ID;
		
		// The quick craft confirm shows the CraftDiamonds cost and sends mode 3, reading
		// m_ItemCrafted when the player confirms.
		GameUtil.ShowMessageBoxCraftClaim(GameUtil.TEXT("craft_quick_craft_header"),GameUtil.TEXT("craft_quick_craft_desc"),m_ItemCrafted.CraftDiamonds(),()=>{
			
			CallService.Use(this).CraftItem(CBCraftItem,(int)m_ItemCrafted.ID,3);
			
		},null,"UI_12");
	}

	void UpdateCraftItem(int nType,bool bSetStartPos = true)
	{
		#region SETUP ITEM
		
		btClose = transform.Find("bt_close").GetComponent<HudInput>();


		GameItemData[] arrItmData =  HeroDataBase.AllCraftItem();
		
		if(m_arrCraftItmId == null)
		{
			m_arrCraftItmId = new List<int>();
		}else{
			m_arrCraftItmId.Clear();
		}
		
		string strFilterType = null;
		
		// Type 1 matches Types that contain "Equipment", and type 0 matches Types that contain
		// "Usable" or "Material". The string set for type 2 is never checked in the loop, so type
		// 2 accepts no items here.
		if(nType == 0)
		{
			strFilterType = "Usable";
		}
		if(nType == 1)
		{
			strFilterType = "Equipment";
		}
		if(nType == 2)//crafting
		{
			strFilterType = "Material";
		}
		
		List<int> canCraftMatList = new List<int>();
		List<int> cannotCraftMatList = new List<int>();
		List<int> canCraftEnhanceList = new List<int>();
		List<int> cannotCraftEnhanceList = new List<int>();
		
		
		bool bIsEnhanced = false;
		
		bool bTypeAccept= false;
		
		for (int i = 0;i<arrItmData.Length;i++)
		{
			bTypeAccept = false;
			
			bIsEnhanced = false;
			
			if(nType == 1)
			{
				if(arrItmData[i].Type.Contains(strFilterType))
				{
					bTypeAccept = true;
				}
			}
			else if(nType ==0)
			{
				if(arrItmData[i].Type.Contains("Usable") || arrItmData[i].Type.Contains("Material"))
				{
					bTypeAccept = true;
				}
			}
			
			// Items with ID 395 to 400 are sorted into their own enhance lists.
			if((int)arrItmData[i].ID == 395 ||(int)arrItmData[i].ID == 396 ||(int)arrItmData[i].ID == 397 ||
			   (int)arrItmData[i].ID == 398 ||(int)arrItmData[i].ID == 399 ||(int)arrItmData[i].ID == 400 )
			{
				bIsEnhanced = true;
			}
			
			
			if(bTypeAccept & !bIsEnhanced)
			{
				
				
				bool bCanCraft = GamePlay.data.Player.IsCanCraftItem(arrItmData[i]);
				
				if(bCanCraft)
				{
					canCraftMatList.Add(i);
				}else{
					
					cannotCraftMatList.Add(i);
				}
			}
			else if(bTypeAccept & bIsEnhanced)
			{
				
				
				bool bCanCraft = GamePlay.data.Player.IsCanCraftItem(arrItmData[i]);
				
				if(bCanCraft)
				{
					canCraftEnhanceList.Add(i);
				}else{
					
					cannotCraftEnhanceList.Add(i);
				}
			}
		}
		
		// Final order: craftable normal, craftable enhance, uncraftable normal, uncraftable
		// enhance, each in database order. For example, if indexes 4 and 9 are craftable and 2 is
		// not, the order is 4, 9, 2.
		for(int i =0;i<canCraftMatList.Count;i++)
		{
			m_arrCraftItmId.Add(canCraftMatList[i]);
		}
		
		for(int i =0;i<canCraftEnhanceList.Count;i++)
		{
			m_arrCraftItmId.Add(canCraftEnhanceList[i]);
		}
		
		for(int i =0;i<cannotCraftMatList.Count;i++)
		{
			m_arrCraftItmId.Add(cannotCraftMatList[i]);
		}
		
		for(int i =0;i<cannotCraftEnhanceList.Count;i++)
		{
			m_arrCraftItmId.Add(cannotCraftEnhanceList[i]);
		}


		m_nDataCount = m_arrCraftItmId.Count;
		m_nNumColInRow = 1;
		m_fOffsetY = 0.1f;
		InitItem(bSetStartPos);
		#endregion
		
	}

	void Update()
	{
		// Dragging stops while the crafted-item display, the shortcut or the anvil exists; Unity
		// reports destroyed objects as null here.
		if(m_CraftedItem != null ||
		   m_craftShortCut != null||
		   m_anvilAnimate != null)
		{
			m_Drag.bProcess = false;
		}else{
			m_Drag.bProcess = true;

		}


		if(m_craftShortCut == null)
		{
			btClose.m_bEnable = true;

		}else{
			btClose.m_bEnable = false;

		}



	}

	
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show(int nType)
	{
		// Showing the type that is already visible does nothing, so the list and scroll position
		// stay as they are.
		if(m_nItemType == nType && gameObject.activeSelf)
			{ return; }

		m_nItemType = nType;


		gameObject.SetActive(true);

		if(nType == 2)
		{
			// Type 2 data arrives asynchronously; m_bResetListPos makes that first rebuild reset
			// the scroll position.
			CallService.Use(this).CheckCraftingSlot(CBCheckCraftingSlot);
			
			m_bResetListPos =true;
		}else{
			UpdateCraftItem(m_nItemType);
			
		}
	}

	public void CBCheckCraftingSlot(bool access,string result)
	{
		if(access)
		{
			JsonReader reader  = new JsonReader(result);

			JsonData jsData = JsonMapper.ToObject(reader);
			
			if(jsData["status"].ToString() == "1")
			{
				JsonData jsPlayer  = jsData["data"];

				GamePlay.data.UpdateGameSave(jsPlayer);

				// Only the "crafting" array of the returned player data feeds the list.
				JsonData jsCrafting = jsPlayer["crafting"];
				
				UpdateCratingListFromJson(jsCrafting);
			}
		}else{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"),()=>{return;},"UI_12");
		}
	}

	void UpdateCratingListFromJson(JsonData jsCrafting)
	{
		if(m_arrCraftingSlot == null)
		{
			m_arrCraftingSlot = new List<CraftingSlot>();
		}else{
			m_arrCraftingSlot.Clear();
		}
		
		for (int i = 0;i<jsCrafting.Count;i++)
		{
			m_arrCraftingSlot.Add(new CraftingSlot(jsCrafting[i]));
		}

		m_nDataCount = jsCrafting.Count;
		m_nNumColInRow = 1;
		m_fOffsetY = 0.1f;
		InitItem(m_bResetListPos);
		
		// The reset is used once, so later refreshes, such as after a claim, keep the scroll
		// position.
		m_bResetListPos = false; 
	}
	void CBCraftItem(bool bAcces,string strResult)
	{
		if(bAcces)
		{
			JsonReader reader  = new JsonReader(strResult);
			
			JsonData jsData = JsonMapper.ToObject(reader);
			
			if(jsData["status"].ToString() == "1")
			{
				JsonData jsPlayer  = jsData["data"];

				GamePlay.data.UpdateGameSave(jsPlayer);

				// The save is applied before the game_error checks. Each of the three codes asks
				// for confirmation and resends with mode 3, 2 or 4, and the return skips the
				// effects and the list rebuild.
				if(jsPlayer["game_error"].ToString() == "craft_slot_not_enough" )
				{
					int nDimondUsed = int.Parse(jsPlayer["diamond_used"].ToString());
					
					//show message
					//ask confirm to open
					GameUtil.ShowMessageBoxCraftClaim(GameUtil.TEXT("craft_craftslot_notenough_header"),
					                                  GameUtil.TEXT("craft_craftslot_notenough_desc"),
					                                  nDimondUsed,
					                                  ()=>{
						CallService.Use(this).CraftItem(CBCraftItem,(int)m_ItemCrafted.ID,3);
						
					},null,"UI_12");

					return;
				}
				else if(jsPlayer["game_error"].ToString() == "craft_mat_enhanced" )
				{
					GameUtil.ShowMessageBoxCANCEL_Lock(GameUtil.TEXT("craft_material_enchanted_header"),GameUtil.TEXT("craft_material_enchanted_desc"),()=>{
						
						CallService.Use(this).CraftItem(CBCraftItem,(int)m_ItemCrafted.ID,2);
						
					},null,"UI_12");
					
					return;
				}
				else if(jsPlayer["game_error"].ToString() == "craft_mat_enhanced_q" )
				{
					GameUtil.ShowMessageBoxCANCEL_Lock(GameUtil.TEXT("craft_material_enchanted_header"),GameUtil.TEXT("craft_material_enchanted_desc"),()=>{
						
						CallService.Use(this).CraftItem(CBCraftItem,(int)m_ItemCrafted.ID,4);
						
					},null,"UI_12");
					
					return;
				}
				
				
				// The anvil plays on every other status-1 result. The item display appears only
				// when success is 1, once the anvil closes.
				GameObject goAnvil = (GameObject)Instantiate(Resources.Load("UI/anvil/anvill_effect"));
				
				m_anvilAnimate = goAnvil.GetComponent<AnvilAnimate>();
				
				if(int.Parse(jsPlayer["success"].ToString()) == 1)
				{

					m_anvilAnimate.m_acObClose = () =>{
						GameObject goDisplay= (GameObject)Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"),new Vector3(0,0,-6),Quaternion.identity);
						m_CraftedItem = goDisplay.GetComponent<CraftItemDisplay>();
						
						m_CraftedItem.SetGameItemData(m_ItemCrafted);

						SceneManage.PlaySound("craft");
					};
					
					SendAnalytic.SendPlayerGetQuickCraftItem(string.Empty + m_ItemCrafted.ID);


				}else{
					SendAnalytic.SendPlayerCraftItem(string.Empty + m_ItemCrafted.ID);
				}
				// The list is rebuilt without resetting the scroll, so the craftable ordering
				// reflects the updated save.
				UpdateCraftItem(m_nItemType,false);
			}
		}else{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"),()=>{return;},"UI_12");
		}
	}
}
