/*
 * Shows the selected item's picture, stats, price and action buttons, and carries out belt set and
 * unset, selling, enhancing, chest opening and locking. The selection lives in the static
 * itmSelected; Update compares it with itmOld and redraws through UpdateInfo whenever it changes.
 * Server actions go through CallService with callbacks that apply the returned save data, fetch
 * the slot again by InvId and then tell the owning list through mCBRefreshItem, often after a
 * CheckIsItemEquiped coroutine. Message and sell boxes are stored in InventoryDialog.mDialog,
 * which blocks InventoryDialog input while set.
 */
using UnityEngine;
using System;
using LitJson;

public class InventoryItemDetail : MonoBehaviour {

	/// <summary>
	/// Every use is null-checked; belt changes made here are pushed to it through
	/// UpdateBattleItemBag.
	/// </summary>
	internal		InventoryBeltDialog	beltDlg;
	/// <summary>
	/// Static so other code can set and clear it; null means nothing is selected, and UpdateInfo
	/// then shows an empty panel.
	/// </summary>
	internal static	ItemSlot			itmSelected = null;
	/// <summary>
	/// Last selection drawn; compared by reference in Update, so fetching a slot again that returns
	/// a different object also triggers a redraw.
	/// </summary>
	private			ItemSlot			itmOld;

	private			TypogenicText		m_TextName;
	private			TypogenicText		m_TextDetailHeader;
	private			TypogenicText		m_TextDetailValue;
	private			TypogenicText		m_TextPrice;
	private			TypogenicText		m_textELV;

	private			SpriteRenderer		m_spr;
	private			Sprite				sprEmpty;
	private			GameObject			m_MoneyIcon;

	private			HudInput			m_btSell;
	private			HudInput			m_btSetToBelt;
	private			HudInput			m_btOpenChest;
	private			HudInput			m_btEnhance;
	private			HudInput			m_Lock;

	private			EnhanceDialog		m_EnhanceDLG;

	internal		bool				IsShowEnhance()
	{
		// Uses Unity's object equality, so this turns false once the enhance dialog object is
		// destroyed; the field is assigned only in ShowEnchDlg.
		return (m_EnhanceDLG!=null);
	}

	/// <summary>
	/// First flag asks the list to clear its selection; the second is passed on as bSetStart.
	/// </summary>
	internal		Action<bool, bool>	mCBRefreshItem;

	private			StarShow			m_Star;

	/// <summary>
	/// Grey tint for the sell button whenever selling is disabled.
	/// </summary>
	private			Color				clClose						= new Color(0.6f, 0.6f, 0.6f);

	private			Sprite				sprLocked;
	private			Sprite				sprUnLock;

	private			EquipBy				m_equipBy;

	/// <summary>
	/// While true, the sell button stays hidden and the lock button is disabled and dimmed.
	/// </summary>
	private			bool				m_bMultiSell				= false;

	/// <summary>
	/// Carries the clear-selection flag across the CheckIsItemEquiped coroutine to
	/// CBDoneCheckIsItemEquiped.
	/// </summary>
	private			bool				m_bNeedClearSelect			= false;

	private			int					nBeltMode					= 0; // 0 = SET, 1 = UNSET

	void Start () {

		m_TextName				= transform.Find("text_header").GetComponent<TypogenicText>();
		m_TextDetailHeader		= transform.Find("text_detail_header").GetComponent<TypogenicText>();
		m_TextDetailValue		= transform.Find("text_detail_value").GetComponent<TypogenicText>();
		m_TextPrice				= transform.Find("text_sell_price").GetComponent<TypogenicText>();
		m_equipBy				= transform.Find("equip_by").GetComponent<EquipBy>();
		m_MoneyIcon				= transform.Find("icon_coin").gameObject;
		m_Lock					= transform.Find("bt_lock").GetComponent<HudInput>();

		m_btSell				= transform.Find("bt_sell").GetComponent<HudInput>();
		m_btSetToBelt			= transform.Find("bt_set").GetComponent<HudInput>();
		m_btOpenChest			= transform.Find("bt_open").GetComponent<HudInput>();
		m_btEnhance				= transform.Find("bt_enhance").GetComponent<HudInput>();

		m_btSell.SetMouseUpCallback(OnBtClick);
		m_btSetToBelt.SetMouseUpCallback(OnBtClick);
		m_btOpenChest.SetMouseUpCallback(OnBtClick);
		m_btEnhance.SetMouseUpCallback(OnBtClick);

		m_spr					= transform.Find("img_pic").GetComponent<SpriteRenderer>();
		m_Star					= transform.Find("img_pic/star").GetComponent<StarShow>();
		m_textELV				= transform.Find("img_pic/textELV").GetComponent<TypogenicText>();

		// The prefab's starting picture is kept so it can be restored when nothing is selected.
		sprEmpty				= m_spr.sprite;

		m_textELV.Text			= string.Empty;

		m_Lock.SetMouseUpCallback(OnLockClick);

		// Draws the current selection now; itmOld is still null, so if an item is selected the
		// first Update redraws it once more.
		UpdateInfo();
	}

	public void	SetItem ( ItemSlot itmSet)
	{
		// Only stores the selection; the panel redraws on the next Update.
		itmSelected = itmSet;
	}

	private void OnBtClick(GameObject go)
	{
		// All four action buttons share this handler and are told apart by the released object.
		if( m_btSetToBelt.gameObject == go)
		{
			BattleItemBag bb	= GamePlay.data.Player.ItemBag;

			// nBeltMode comes from the last UpdateInfo, which checks whether the item is already
			// in the belt.
			if( nBeltMode == 0)
			{
				// Returns false when the belt has no free slot, which shows a warning instead.
				bool bSetted		= bb.SetItemToEmptySlot(itmSelected.InvId);
				
				if( !bSetted)
				{
					InventoryDialog.mDialog		= GameUtil.ShowMessageBox("Warning", "Item is full");
					InventoryDialog.mDialog.ChangeLayers(LayerMask.NameToLayer("UI_3"));
					InventoryDialog.mDialog.transform.position = new Vector3(0, 0, -5);
				}
				else
				{
					// Marks the slot as equipped locally only; the belt reaches the server when
					// InventoryDialog.SaveSetBelt runs on a tab change, craft or exit.
					itmSelected.Equiped = 1;
					if( beltDlg != null) beltDlg.UpdateBattleItemBag();
					UpdateInfo();

					m_bNeedClearSelect = false;
					mCBRefreshItem(m_bNeedClearSelect, true);
					SceneManage.PlaySound("itemAdd");
				}
			}
			else if( nBeltMode == 1)
			{
				int iNeedRefill			= bb.RemoveItem(itmSelected.InvId);
				SceneManage.PlaySound("button_back");
				// REMOVED is handled locally; NEED_REFILL sends the belt to the server first, and
				// the same refresh then happens in CBSetBeltFromUnset.
				if(iNeedRefill == (int) BattleItemBag.RemoveReturnCode.REMOVED)
				{
					if( beltDlg != null) beltDlg.UpdateBattleItemBag();
					UpdateInfo();

					m_bNeedClearSelect = false;
					mCBRefreshItem(m_bNeedClearSelect, true);
				}
				else if( iNeedRefill == (int) BattleItemBag.RemoveReturnCode.NEED_REFILL)
				{
					JsonData data		= GamePlay.data.Player.ItemBag.JSON();
					CallService.Use(this).SetBelt(CBSetBeltFromUnset, data);
				}
			}
		}
		else if(m_btSell.gameObject == go)
		{
			// Usable items with Equiped 0 or below sync the belt first, and the sell box opens
			// from CBSetBeltFromeSell once the server accepts; other types open the sell box
			// directly.
			if( itmSelected.Type.Contains("Usable"))
			{
				if( itmSelected.Equiped <= 0) SaveSetBelt();
			}
			else ShowSellDlg();
		}
		else if(m_btEnhance.gameObject == go)
		{
			ShowEnchDlg();
		}
		else if( m_btOpenChest.gameObject == go)
		{
			// RefreshChest is passed as the callback for when opening completes.
			itmSelected.OpenChest(RefreshChest);
		}
	}

	private void Update () {

		if( itmSelected != itmOld)
		{
			itmOld			= itmSelected;

			UpdateInfo();
		}
	}

	private void SaveSetBelt()
	{
		JsonData arrBelt		= GamePlay.data.Player.ItemBag.JSON();
		// Uploads every time, with no snapshot comparison; the reply is what opens the sell box.
		CallService.Use(this).SetBelt(CBSetBeltFromeSell, arrBelt);
	}

	/// <summary>
	/// On status "1" applies the save and does the same redraw and list refresh as the local
	/// REMOVED path; other statuses do nothing.
	/// </summary>
	private void CBSetBeltFromUnset(bool bAccess, string result)
	{
		print ("Callback CBSetBeltFromUnset");

		if(bAccess)
		{	
			JsonReader		reader	= new JsonReader(result);
			
			JsonData		jData	= JsonMapper.ToObject(reader);
			if(jData["status"].ToString() == "1")
			{
				
				JsonData		d	= jData["data"];
				GamePlay.data.UpdateGameSave(d);
				
				if( beltDlg != null) beltDlg.UpdateBattleItemBag();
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

	/// <summary>
	/// Opens the sell box only after the belt save is accepted with status "1".
	/// </summary>
	private void CBSetBeltFromeSell(bool bAccess, string result)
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
				
				ShowSellDlg();
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	private void ShowEnchDlg()
	{
		// The prefab is loaded and instantiated on each press; when its close callback reports
		// true, the slot is fetched again by InvId and the list refreshed after the equipped
		// check, keeping the selection.
		GameObject goEnch	= (GameObject) Instantiate(Resources.Load("Prepare/inventory_enhance"));
		m_EnhanceDLG		= goEnch.GetComponent<EnhanceDialog>();
		m_EnhanceDLG.SetItemSlot(itmSelected);
		m_EnhanceDLG.SetOnClose(delegate(bool b) {
			if( b && mCBRefreshItem != null)
			{
				itmSelected		= GamePlay.data.Player.GetItemSlotFromInvId( itmSelected.InvId );
				
				m_bNeedClearSelect = false;
				StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
			}
		});
	}

	private void ShowSellDlg()
	{
		// RefreshSell is registered to run after a sale; the box goes on layer UI_2 at z -7.
		InventoryDialog.mDialog		= GameUtil.ShowSellDialog();
		DialogSell ds				= InventoryDialog.mDialog.GetComponent<DialogSell>();
		ds.InitItem(itmSelected);
		ds.SetSellCallback(RefreshSell);
		InventoryDialog.mDialog.ChangeLayers(LayerMask.NameToLayer("UI_2"));
		InventoryDialog.mDialog.transform.position = new Vector3(0, 0, -7);
	}

	private void RefreshSell()
	{
		// A null result means the item is no longer in the inventory: the panel is emptied and the
		// list told to clear its selection. Otherwise the selection is kept; both paths refresh
		// only after the equipped check.
		itmSelected		= GamePlay.data.Player.GetItemSlotFromInvId( itmSelected.InvId );
		if( itmSelected == null)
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

	private void RefreshChest()
	{
		// Same null handling as RefreshSell, but the list is refreshed directly, without the
		// equipped check and with bSetStart false.
		itmSelected		= GamePlay.data.Player.GetItemSlotFromInvId( itmSelected.InvId );
		if( itmSelected == null)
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

	private void CBDoneCheckIsItemEquiped()
	{
		// Shared continuation of the equipped-check coroutine; bSetStart is always false here.
		mCBRefreshItem(m_bNeedClearSelect, false);
	}

	private void OnLockClick(GameObject go)
	{
		// Taps with no selection or while CallService is loading are dropped; the new lock state
		// comes back in the save data handled by CBLockItemDone.
		if( itmSelected != null && !CallService.Use(this).IsLoading())
		{
			CallService.Use(this).LockItem(CBLockItemDone, itmSelected.InvId);
		}
	}

	internal void MultiSell( bool bTrue)
	{
		// The off branch fetches the lock and sell buttons if they are still null, which is the
		// case when this runs before Start; the sell button returns only when something is
		// selected.
		m_bMultiSell		= bTrue;
		if( m_bMultiSell)
		{
			m_btSell.Hide();
			m_Lock.m_bEnable		= false;
			GameUtil.UpdateBtnSelected(m_Lock.gameObject, 0.3f);
		}
		else
		{
			if( m_Lock == null) m_Lock = transform.Find("bt_lock").GetComponent<HudInput>();
			if( m_btSell == null) m_btSell = transform.Find("bt_sell").GetComponent<HudInput>();
			if( itmSelected != null) m_btSell.Show();
			m_Lock.m_bEnable		= true;
			GameUtil.UpdateBtnSelected(m_Lock.gameObject);
		}
	}

	public	void	CBLockItemDone(bool access, string result) 
	{
		// On status "1" applies the save, fetches the slot again and, if it still exists, redraws
		// and refreshes the list after the equipped check; a failed call shows an error box with
		// an empty callback.
		if(access)
		{	
			JsonReader		reader	= new JsonReader(result);
			
			JsonData		jData	= JsonMapper.ToObject(reader);
			if(jData["status"].ToString() == "1")
			{
				
				JsonData		d	= jData["data"];
				GamePlay.data.UpdateGameSave(d);
				
				itmSelected		= GamePlay.data.Player.GetItemSlotFromInvId( itmSelected.InvId );
				if( itmSelected != null)
				{
					m_bNeedClearSelect = false;
					StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));

					UpdateInfo();
				}
			}
		}
		else
		{
			string		strTitle	= "Error";
			string		strMessage	= "Access Server Fail";
			Action 		aos 		= delegate () { };
			
			GameUtil.ShowMessageBox(strTitle, strMessage, aos, "UI_12");
		}
	}

	private	void	UpdateInfo()
	{
		// With a selection, fills picture, stars, name, stats and price, then picks buttons by
		// type: Usable, Equipment, or any other.
		if( itmSelected != null)
		{
			m_Lock.gameObject.SetActive(true);
			transform.Find("img_pic").gameObject.SetActive(true);
			// Both icons are hidden first so exactly one of lock or unlock ends up shown.
			m_Lock.transform.Find("lock").gameObject.SetActive(false);
			m_Lock.transform.Find("unlock").gameObject.SetActive(false);
			if( itmSelected.IsLock)
			{
				m_Lock.transform.Find("lock").gameObject.SetActive(true);
			}
			else
			{
				m_Lock.transform.Find("unlock").gameObject.SetActive(true);
			}

			m_spr.sprite			= itmSelected.GetItemSprite();
			m_Star.ShowStar(itmSelected.Star());
			
			m_TextName.Text			= itmSelected.Title.ToUpper();
			// ELV 0 shows no badge; ELV 7, for example, shows "+7".
			if( itmSelected.ELV == 0)
			{
				m_textELV.Text			= string.Empty;
			}
			else
			{
				m_textELV.Text			= "+"+itmSelected.ELV;
			}
			// Equipment shows attribute headers with the special-effect name, plus values; other
			// types show their description.
			if( itmSelected.Type.Contains("Equipment"))
			{
				m_TextDetailHeader.Text = itmSelected.GetAttributeHeader();
				m_TextDetailHeader.Text += itmSelected.GetSpecialEffectName();
				m_TextDetailValue.Text	= itmSelected.GetAttributeValue();
			}
			else
			{
				m_TextDetailHeader.Text = itmSelected.Desc;
				m_TextDetailValue.Text	= string.Empty;
			}
			
			m_TextPrice.Text		= GameUtil.COMMA_NUM(itmSelected.SellPrice);

			// Sell visibility is decided only here; the type branches below set just its tint and
			// whether it is enabled.
			if( GamePlay.s_bVisitFriendMode || m_bMultiSell) m_btSell.Hide();
			else											 m_btSell.Show();

			m_MoneyIcon.SetActive(true);
			m_TextPrice.gameObject.SetActive(true);

			if( itmSelected.Type.Contains("Usable"))
			{
				m_equipBy.gameObject.SetActive(false);
				m_Lock.gameObject.SetActive(false);
				m_btEnhance.Hide();
				// Chests get an open button in place of the belt button.
				if( itmSelected.IsChest())
				{
					m_btSetToBelt.Hide();
					m_btOpenChest.Show();
				}
				else
				{
					m_btOpenChest.Hide();
					m_btSetToBelt.Show();

					BattleItemBag bb				= GamePlay.data.Player.ItemBag;
					TypogenicText txtSetBT			= m_btSetToBelt.GetComponentInChildren<TypogenicText>();
					// Items on the belt switch the button to unset. Items on the belt, locked, or
					// priced at 0 or less cannot be sold.
					if( bb.IsItemInBag(itmSelected.InvId))
					{
						nBeltMode					= 1;
						txtSetBT.Text				= GameUtil.TEXT("inventory_bt_setbelt_unset").ToUpper();
					}
					else
					{
						// An item not in the belt is marked Equiped -1, which passes the Equiped
						// <= 0 check in the sell path of OnBtClick.
						itmSelected.Equiped			= -1;
						nBeltMode					= 0;
						txtSetBT.Text				= GameUtil.TEXT("inventory_bt_setbelt_set").ToUpper();
					}
					if( bb.IsItemInBag(itmSelected.InvId) || itmSelected.IsLock || itmSelected.SellPrice <= 0)
					{
						GameUtil.UpdateBtnSelected(m_btSell, clClose);
						m_btSell.m_bEnable			= false;
					}
					else
					{
						GameUtil.UpdateBtnSelected(m_btSell, new Color(1, 1, 1));
						m_btSell.m_bEnable			= true;
					}
				}
			}
			else
			{
				if( itmSelected.Type.Contains("Equipment"))
				{
					m_equipBy.gameObject.SetActive(true);
					m_Lock.gameObject.SetActive(true);

					if(itmSelected.ELV == 20) m_btEnhance.Hide();
					else					  m_btEnhance.Show();

					// Example: Equiped 0 already blocks selling, as do a lock or a price of 0 or
					// less; only Equiped -1 with a positive price and no lock enables it.
					if( itmSelected.Equiped > -1 || itmSelected.IsLock || itmSelected.SellPrice <= 0)
					{
						GameUtil.UpdateBtnSelected(m_btSell, clClose);
						m_btSell.m_bEnable				= false;
					}
					else
					{
						GameUtil.UpdateBtnSelected(m_btSell, new Color(1, 1, 1));
						m_btSell.m_bEnable				= true;
					}

					// Only the first character wearing the item is shown; with none, the equip-by
					// panel is hidden.
					CharacterSlot[] chars	= GamePlay.data.CharList.GetCharSlotsEquipedItem( itmSelected.InvId );
					if( chars.Length > 0)
					{
						m_equipBy.SetData(chars[0]);
					}
					else
					{
						m_equipBy.gameObject.SetActive(false);
					}

					// Lock input is set again on each redraw so it follows the multi-sell mode.
					if( m_bMultiSell)
					{
						m_Lock.m_bEnable			= false;
						GameUtil.UpdateBtnSelected(m_Lock.gameObject, 0.3f);
					}
					else
					{
						m_Lock.m_bEnable			= true;
						GameUtil.UpdateBtnSelected(m_Lock.gameObject);
					}
				}
				else
				{
					m_equipBy.gameObject.SetActive(false);
					m_Lock.gameObject.SetActive(false);
					m_btEnhance.Hide();

					// Items that are neither usable nor equipment check only the lock and the
					// price before allowing a sale.
					if( itmSelected.IsLock || itmSelected.SellPrice <= 0)
					{
						GameUtil.UpdateBtnSelected(m_btSell, clClose);
						m_btSell.m_bEnable				= false;
					}
					else
					{
						GameUtil.UpdateBtnSelected(m_btSell, new Color(1, 1, 1));
						m_btSell.m_bEnable				= true;
					}
				}
				
				// Non-usable items never show the belt or open-chest buttons.
				m_btOpenChest.Hide();
				m_btSetToBelt.Hide();
			}
		}
		else
		{
			m_Lock.gameObject.SetActive(false);
			transform.Find("img_pic").gameObject.SetActive(false);

			// Restores the sprite saved in Start so the empty panel looks as it did before any
			// selection.
			m_spr.sprite				= sprEmpty;
			
			m_TextName.Text			= string.Empty;
			m_TextDetailHeader.Text = string.Empty;
			m_TextDetailValue.Text	= string.Empty;
			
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
