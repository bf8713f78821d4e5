/*
 * Shows and acts on the one selected ItemSlot in itmSelected. Update compares that reference with
 * itmOld and calls UpdateInfo to redraw whenever it changes, so SetItem and any re-fetch of the
 * slot trigger a redraw on the next frame. UpdateInfo picks the visible buttons and whether
 * selling is enabled from the item type (Usable, Equipment or other). Clicks go through OnBtClick.
 * Belt, sell, lock, chest and enhance actions end in callbacks that re-fetch the slot by InvId and
 * call mCBRefreshItem with m_bNeedClearSelect so the list redraws. Modals are stored in
 * InventoryDialog.mDialog, which pauses the main dialog's input while they exist.
 */
using UnityEngine;
using LitJson;

public partial class InventoryItemDetail : MonoBehaviour {
	
	/// <summary>
	/// True once ShowEnchDlg has created the enhance dialog.
	/// </summary>
	internal bool IsShowEnhance(){ return m_EnhanceDLG != null; }
	
	// Use this for initialization
	void Start () {
		m_TextName 				= transform.Find("text_header").GetComponent < TypogenicText>();
		m_TextDetailHeader 		= transform.Find("text_detail_header").GetComponent < TypogenicText>();
		m_TextDetailValue 		= transform.Find("text_detail_value").GetComponent < TypogenicText>();
		m_TextPrice 			= transform.Find("text_sell_price").GetComponent < TypogenicText>();
		m_equipBy				= transform.Find("equip_by").GetComponent<EquipBy>();
		m_MoneyIcon				= transform.Find("icon_coin").gameObject;
		m_Lock					= transform.Find("bt_lock").GetComponent < HudInput>();
		
		m_btSell 				= transform.Find("bt_sell").GetComponent < HudInput>();
		m_btSetToBelt			= transform.Find("bt_set").GetComponent < HudInput>();
		m_btOpenChest			= transform.Find("bt_open").GetComponent < HudInput>();
		m_btEnhance				= transform.Find("bt_enhance").GetComponent < HudInput>();
		
		m_btSell.SetMouseUpCallback(OnBtClick);
		m_btSetToBelt.SetMouseUpCallback(OnBtClick);
		m_btOpenChest.SetMouseUpCallback(OnBtClick);
		m_btEnhance.SetMouseUpCallback(OnBtClick);
			
		m_spr = transform.Find("img_pic").GetComponent<SpriteRenderer>();
		m_Star = transform.Find("img_pic/star").GetComponent<StarShow>();
		m_textELV = transform.Find("img_pic/textELV").GetComponent<TypogenicText>();
		
		// The image's starting sprite is kept so UpdateInfo can restore it when nothing is
		// selected.
		sprEmpty = m_spr.sprite;
		m_textELV.Text = string.Empty;
		
		m_Lock.SetMouseUpCallback(OnLockClick);
		
		UpdateInfo();
	}
	
	/// <summary>
	/// Only stores the slot; the redraw happens in the next Update because the reference differs
	/// from itmOld.
	/// </summary>
	public void SetItem(ItemSlot itmSet)
	{
		itmSelected = itmSet;
	}	
	
	// ------------------------------------------------
	
	void OnBtClick(GameObject go)
	{
		if(m_btSetToBelt.gameObject == go)
		{
			BattleItemBag itmBag = GamePlay.data.Player.ItemBag;
			
			// nBeltMode comes from UpdateInfo: 0 when the item can be added, 1 when it is already
			// in the bag, locked or has no sell price.
			if(nBeltMode == 0) // set item
			{
				bool bSuccess = itmBag.SetItemToEmptySlot(itmSelected.InvId);
				
				if(!bSuccess)
				{
					// Assigning mDialog stops InventoryDialog from handling buttons while the
					// warning is up.
					InventoryDialog.mDialog = GameUtil.ShowMessageBox("Warning", "Item is full", null, "UI");
					InventoryDialog.mDialog.ChangeLayers(LayerMask.NameToLayer("UI_3"));
					InventoryDialog.mDialog.transform.position = new Vector3(0, 0, -5f);
				}
				else
				{
					// The belt change is only local here; InventoryDialog.SaveSetBelt later sees
					// the changed JSON and sends it.
					itmSelected.Equiped = 1;
					
					if(beltDlg != null)
						beltDlg.UpdateBattleItemBag();
					
					UpdateInfo();
					
					m_bNeedClearSelect = false;
					mCBRefreshItem(m_bNeedClearSelect, true);
					
					SceneManage.PlaySound("itemAdd", false);
				}
			}
			else if(nBeltMode == 1) // unset item
			{
				// A result of 1 means removed locally; 2 means the slot cannot be emptied locally,
				// so the whole belt is sent and the redraw waits for CBSetBeltFromUnset. Other
				// results only play the sound.
				int nRT = itmBag.RemoveItem(itmSelected.InvId);		
				SceneManage.PlaySound("button_back", false);
				
				if(nRT == 1)
				{
					if(beltDlg != null)
						beltDlg.UpdateBattleItemBag();
					
					UpdateInfo();
					m_bNeedClearSelect = false;
					mCBRefreshItem(m_bNeedClearSelect, true);
				}
				else if(nRT == 2) // can not empty slot, must save belt to server.
				{
					JsonData jBelt = GamePlay.data.Player.ItemBag.JSON();
					CallService.Use(this).SetBelt(CBSetBeltFromUnset, jBelt);
				}				
			}
		}
		else if(m_btSell.gameObject == go)
		{
			// A usable item not on the belt (Equiped <= 0) has the belt saved first and the sell
			// dialog opens in CBSetBeltFromeSell; one with Equiped above 0 does nothing. Other
			// types open the sell dialog directly.
			if(itmSelected.Type.Contains("Usable"))
			{
				if(itmSelected.Equiped <= 0)
				{
					SaveSetBelt();
				}
			}
			else
			{
				ShowSellDlg();
			}
		}
		else if(m_btEnhance.gameObject == go)
		{
			ShowEnchDlg();
		}
		else if(m_btOpenChest.gameObject == go)
		{
			itmSelected.OpenChest(RefreshChest);
		}
	}
	
	void Update () 
	{
		// Reference comparison, so a re-fetched slot object for the same InvId still triggers a
		// redraw.
		if(itmSelected != itmOld)
		{
			itmOld = itmSelected;
			UpdateInfo();
		}
	}
	
	// ---------------------------------
	
	void SaveSetBelt()
	{
		JsonData jBelt = GamePlay.data.Player.ItemBag.JSON();
		CallService.Use(this).SetBelt(CBSetBeltFromeSell, jBelt);
	}
	
	/// <summary>
	/// Same refresh as a local unset, done only after the server accepts the belt.
	/// </summary>
	void CBSetBeltFromUnset(bool bAccess, string result)
	{
		print("Callback CBSetBeltFromUnset");
		
		if(bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			
			if(jsonData["status"].ToString() == "1")
			{
				JsonData jsonDataData = jsonData["data"];
				GamePlay.data.UpdateGameSave(jsonDataData, true);				
				
				if(beltDlg != null)
					beltDlg.UpdateBattleItemBag();
				
				UpdateInfo();
				
				m_bNeedClearSelect = false;
				mCBRefreshItem(m_bNeedClearSelect, true);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
	
	void CBSetBeltFromeSell(bool bAccess, string result)
	{
		print("Callback CBSetBelt");
		
		if(bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			
			if(jsonData["status"].ToString() == "1")
			{
				JsonData jsonDataData = jsonData["data"];
				GamePlay.data.UpdateGameSave(jsonDataData, true);		
				
				ShowSellDlg();
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
	
	// ---------------------------------
	
	void ShowEnchDlg()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prepare/inventory_enhance"));
		
		m_EnhanceDLG = go.GetComponent<EnhanceDialog>();
		m_EnhanceDLG.SetItemSlot(itmSelected);
		
		// On a successful close the slot is re-fetched, since enhancing replaces its data, and the
		// list refresh waits for the equip check.
		m_EnhanceDLG.SetOnClose( delegate(bool bSuccess)
		{
			if(bSuccess && mCBRefreshItem != null)
			{
				itmSelected = GamePlay.data.Player.GetItemSlotFromInvId(itmSelected.InvId);
				m_bNeedClearSelect = false;	
				StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
			}
		});
	}
	
	void ShowSellDlg()
	{
		InventoryDialog.mDialog = GameUtil.ShowSellDialog();
		DialogSell dlgSell = InventoryDialog.mDialog.GetComponent<DialogSell>();
		dlgSell.InitItem(itmSelected);
		dlgSell.SetSellCallback(RefreshSell);
		InventoryDialog.mDialog.ChangeLayers(LayerMask.NameToLayer("UI_2"));
		InventoryDialog.mDialog.transform.position = new Vector3(0, 0, -7f);
	}
	
	void RefreshSell()
	{
		// A null re-fetch means every unit was sold, so the list is asked to clear its selection;
		// otherwise it keeps it. Both paths refresh only after the equip-check coroutine.
		itmSelected = GamePlay.data.Player.GetItemSlotFromInvId(itmSelected.InvId);
		
		if(itmSelected == null)
		{
			UpdateInfo();
			m_bNeedClearSelect = true;
			StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
		}				
		else
		{
			m_bNeedClearSelect = false;
			StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
		}
	}
		
	void RefreshChest()
	{
		// Same re-fetch rule as RefreshSell, but the list refreshes immediately and with bSetStart
		// false.
		itmSelected = GamePlay.data.Player.GetItemSlotFromInvId(itmSelected.InvId);
		
		if(itmSelected == null)
		{
			UpdateInfo();
			m_bNeedClearSelect = true;
			mCBRefreshItem(m_bNeedClearSelect, false);
		}				
		else
		{
			m_bNeedClearSelect = false;
			mCBRefreshItem(m_bNeedClearSelect, false);			
		}		
	}
	
	void CBDoneCheckIsItemEquiped(){
		mCBRefreshItem(m_bNeedClearSelect, false);
	}
	
	// ------------------------------------
	// Lock
	void OnLockClick(GameObject go)
	{
		// Ignored with no selection or with a request in flight, so one lock request runs at a
		// time.
		if(itmSelected == null || CallService.Use(this).IsLoading()) return;
		
		CallService.Use(this).LockItem(CBLockItemDone, itmSelected.InvId);
	}
	
	internal void MultiSell(bool bTrue)
	{
		m_bMultiSell = bTrue;
		
		// if true hide sell button and disable lock button
		if(m_bMultiSell)
		{
			m_btSell.Hide();
			
			m_Lock.m_bEnable = false;
			GameUtil.UpdateBtnSelected(m_Lock.gameObject, 0.3f);
		}
		else
		{
			// These lookups cover a call made before Start has assigned the fields.
			if(m_Lock == null) m_Lock = transform.Find("bt_lock").GetComponent < HudInput>();
			if(m_btSell == null) m_btSell = transform.Find("bt_sell").GetComponent < HudInput>();
			
			if(itmSelected != null)
				m_btSell.Show();
			
			m_Lock.m_bEnable = true;
			GameUtil.UpdateBtnSelected(m_Lock.gameObject, 1f);
		}
	}	
	
	public void CBLockItemDone(bool access, string result)
	{
		if(access)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			
			if(jsonData["status"].ToString() == "1")
			{
				JsonData jsonDataData = jsonData["data"];
				GamePlay.data.UpdateGameSave(jsonDataData, true);		
				
				// update Item Bag
				itmSelected = GamePlay.data.Player.GetItemSlotFromInvId(itmSelected.InvId);
				
				// If the slot no longer exists after the save update, nothing is redrawn here.
				if(itmSelected != null)
				{
					m_bNeedClearSelect = false;
					StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));				
					UpdateInfo();
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox("Error", "Access Server Fail", ()=>{}, "UI_12");
		}
	}
	
	private void UpdateInfo()
	{		
		// With no selection, the else branch hides every control and restores the empty sprite.
		if(itmSelected != null)
		{
			m_Lock.gameObject.SetActive(true);
			m_spr.gameObject.SetActive(true);
			
			m_Lock.transform.Find("lock").gameObject.SetActive(false);
			m_Lock.transform.Find("unlock").gameObject.SetActive(false);
			
			if(itmSelected.IsLock)
			{
				m_Lock.transform.Find("lock").gameObject.SetActive(true);
			}
			else
			{
				m_Lock.transform.Find("unlock").gameObject.SetActive(true);
			}
			
			m_spr.sprite = itmSelected.GetItemSprite();
			m_Star.ShowStar(itmSelected.Star());
			m_TextName.Text = itmSelected.Title.ToUpper();
			
			// An ELV of 0 shows nothing; e.g. ELV 3 shows "+3".
			if(itmSelected.ELV == 0){
				m_textELV.Text = string.Empty;
			}else{
				m_textELV.Text = "+" + itmSelected.ELV ;
			}
			
			if(itmSelected.Type.Contains("Equipment"))
			{
				m_TextDetailHeader.Text = itmSelected.GetAttributeHeader() ;
				m_TextDetailHeader.Text += itmSelected.GetSpecialEffectName();
				m_TextDetailValue.Text = itmSelected.GetAttributeValue();
			}
			else
			{
				m_TextDetailHeader.Text = itmSelected.Desc;
				m_TextDetailValue.Text = string.Empty;
			}
			
			m_TextPrice.Text = GameUtil.COMMA_NUM(itmSelected.SellPrice);
			
			if(GamePlay.s_bVisitFriendMode || m_bMultiSell)
				m_btSell.Hide();
			else
				m_btSell.Show();
			
			m_MoneyIcon.SetActive(true);
			m_TextPrice.gameObject.SetActive(true);
			
			if(itmSelected.Type.Contains ("Usable") == true)
			{
				m_equipBy.gameObject.SetActive(false);
				m_Lock.gameObject.SetActive(false);
				m_btEnhance.Hide();
				
				if(itmSelected.IsChest())
				{
					m_btSetToBelt.Hide();
					m_btOpenChest.Show();
				}
				else
				{
					m_btOpenChest.Hide();
					m_btSetToBelt.Show();
					
					BattleItemBag itmBag = GamePlay.data.Player.ItemBag;
					TypogenicText txtButton = m_btSetToBelt.GetComponentInChildren<TypogenicText>();
					
					if( itmBag.IsItemInBag(itmSelected.InvId) || itmSelected.IsLock || itmSelected.SellPrice <= 0)
					{
						// The sell button is greyed and disabled while the item is on the belt,
						// locked or priceless.
						nBeltMode = 1;
						txtButton.Text = GameUtil.TEXT("inventory_bt_setbelt_unset").ToUpper();
						GameUtil.UpdateBtnSelected(m_btSell, clClose);
						m_btSell.m_bEnable = false;
					}
					else
					{
						// Outside the bag the slot's Equiped is reset to -1, which lets the sell
						// click pass its Equiped <= 0 check.
						itmSelected.Equiped = -1;
						nBeltMode = 0;
						txtButton.Text = GameUtil.TEXT("inventory_bt_setbelt_set").ToUpper();
						GameUtil.UpdateBtnSelected(m_btSell, new Color(1, 1, 1));
						m_btSell.m_bEnable = true;
					}
				}		
			}
			else
			{
				if(itmSelected.Type.Contains ("Equipment")== true) 
				{
					m_equipBy.gameObject.SetActive(true);
					m_Lock.gameObject.SetActive(true);
					
					if(itmSelected.ELV == 20)
						m_btEnhance.Hide();
					else
						m_btEnhance.Show();
					
					// Equipment is sellable only with Equiped at -1 or below, unlocked and priced
					// above 0; e.g. Equiped 0 disables selling.
					if( itmSelected.Equiped > -1 || itmSelected.IsLock || itmSelected.SellPrice <= 0)
					{
						GameUtil.UpdateBtnSelected(m_btSell, clClose);
						m_btSell.m_bEnable = false;
					}
					else
					{
						GameUtil.UpdateBtnSelected(m_btSell, new Color(1, 1, 1));
						m_btSell.m_bEnable = true;
					}
					
					// Only the first character slot using this item is shown.
					CharacterSlot []charSlot = GamePlay.data.CharList.GetCharSlotsEquipedItem(itmSelected.InvId);
					
					if(charSlot.Length > 0)
					{
						m_equipBy.SetData(charSlot[0]);						
					}						
					else
					{
						m_equipBy.gameObject.SetActive(false);
					}
					
					// Repeats MultiSell's lock dimming so a redraw keeps multi-sell state.
					if(m_bMultiSell)
					{
						m_Lock.m_bEnable = false;
						GameUtil.UpdateBtnSelected(m_Lock.gameObject, 0.3f);
					}	
					else
					{					
						m_Lock.m_bEnable = true;
						GameUtil.UpdateBtnSelected(m_Lock.gameObject, 1f);
					}
				}
				else
				{
					m_equipBy.gameObject.SetActive(false);
				
					m_Lock.gameObject.SetActive(false);					
					m_btEnhance.Hide();

					if(itmSelected.IsLock || itmSelected.SellPrice<=0)
					{
						GameUtil.UpdateBtnSelected(m_btSell, clClose);
						m_btSell.m_bEnable = false;
					}
					else
					{
						GameUtil.UpdateBtnSelected(m_btSell, new Color(1, 1, 1));
						m_btSell.m_bEnable = true;
					}
				}
					
				// Belt and chest buttons are only for usable items.
				m_btOpenChest.Hide();
				m_btSetToBelt.Hide();
			}
		}
		else
		{
			m_Lock.gameObject.SetActive(false);
			
			m_spr.gameObject.SetActive(false);
			m_spr.sprite = sprEmpty;
			
			m_TextName.Text = string.Empty;
			m_TextDetailHeader.Text = string.Empty;
			m_TextDetailValue.Text = string.Empty;
			
			m_btSell.Hide();
			m_btSetToBelt.Hide();
			m_btOpenChest.Hide();
			m_btEnhance.Hide();

			m_MoneyIcon.SetActive(false);
			
			m_equipBy.gameObject.SetActive(false);
			m_TextPrice.gameObject.SetActive(false);
		}
	}
}
