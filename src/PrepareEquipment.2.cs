/*
 * Drives an equipment-selection panel made of three child objects: an inventory list, an equip
 * detail window and a remove detail window, whose callbacks are wired back to this class in Start.
 * Picking an inventory item opens the equip window. Equipping or removing rewrites the character's
 * equip slot, updates the old and new item slots, and refreshes the manage page and the inventory.
 * The last shown equipment type is remembered so Show resets the selection only when the type
 * changes; it is set back to -1 after an equip or a close.
 */
using UnityEngine;
using LitJson;
using System;

public partial class PrepareEquipment : MonoBehaviour
{	
	public ItemSlot CurrentItemEquip
	{
		get { return m_CurrentItemEquip;}
		set{ m_CurrentItemEquip = value; }
	}
	
	public int EquipType
	{
		get { return m_nEquipmentType; }
	}
	
	void Start () 
	{
		// The children are looked up by object name, so these names must match the hierarchy or
		// GetComponent is called on a null result.
		m_EqInventory = transform.Find("EquipmentBox_Inventory").GetComponent<EquipmentInventory>();
		m_EqWindows = transform.Find("EquipmentBox_Equip").GetComponent<EquipmentDetailWindows>();
		m_RemoveWindows = transform.Find("EquipmentBox_Remove").GetComponent<EquipmentDetailWindows>();	
		
		m_EqWindows.OnBtCloseWindows = OnDetailBtClose;
		m_EqWindows.OnBtEquip = OnEquip;
		m_RemoveWindows.OnBtRemove = OnRemove;
		
		m_EqWindows.OnUpdateEnhace = OnUpdateEnhace;
		m_RemoveWindows.OnUpdateEnhace = OnUpdateEnhace;
	
		m_EqWindows.OnSelectEnhance = OnSelectEnhance;
		m_RemoveWindows.OnSelectEnhance = OnSelectEnhance;
	
		m_EqInventory.m_acItemSelected = ItemSelectedFromInv;
		m_EqInventory.m_acClose = InventoryClose;
	}
	
	void ItemSelectedFromInv(ItemSlot itmSlot)
	{
		m_EqWindows.m_Item = itmSlot;
		m_EqWindows.Show();		
	}
	
	void InventoryClose()
	{
		// Clearing the remembered type makes the next Show take the reset path even when it is for
		// the same type.
		m_nEquipmentType = -1;
		HideEquipAndRemove();
		
		m_pManagePage.SaveCharacter();
		m_pManagePage.UpdateInfo();
		
		if(m_acClose!=null)
		{
			m_acClose();
		}
		
		Hide();		
	}
	
	void OnEquip()
	{	
		SceneManage.PlaySound("itemAdd");
		// An equip slot holding "0" is empty; otherwise the item now in it is marked unequipped
		// (-1) and Increase is called on it, pairing with the Decrease on the new item below.
		if(!m_CurrentChar.GetEquipSlot(m_nCharEqSlotId).Equals("0"))
		{
			ItemSlot oldItmSlot = GamePlay.data.Player.GetItemSlotFromInvId(m_CurrentChar.GetEquipSlot(m_nCharEqSlotId));
			oldItmSlot.Equiped = -1;
			oldItmSlot.Increase();			
		}
		
		// Re-fetches the selected item by its inventory id, so the changes below are applied to
		// the slot the player data returns for that id.
		m_EqWindows.m_Item = GamePlay.data.Player.GetItemSlotFromInvId(m_EqWindows.m_Item.InvId);
		
		m_CurrentChar.SetEquipSlot(m_nCharEqSlotId,m_EqWindows.GetItemShowInvId());
		// Equiped holds the wearer's real character slot id, and -1 means not equipped.
		m_EqWindows.m_Item.Equiped = m_pManagePage.GetRealCharslotId();
		m_EqWindows.m_Item.Decrease();
		
		m_EqWindows.Hide();
		
		// An open remove window is switched to the newly equipped item, since that is now what the
		// slot holds.
		if(m_RemoveWindows.IsShow())
		{	
			m_RemoveWindows.m_Item = m_EqWindows.m_Item;
			m_RemoveWindows.Show();
		}
		
		m_nEquipmentType = -1;
		
		m_pManagePage.UpdateEquipment();		
		m_EqInventory.UpdateItemSlot();
	}
	
	void OnRemove()
	{
		SceneManage.PlaySound("button_back");
		if(!m_CurrentChar.GetEquipSlot(m_nCharEqSlotId).Equals("0"))
		{
			ItemSlot oldItmSlot = GamePlay.data.Player.GetItemSlotFromInvId(m_CurrentChar.GetEquipSlot(m_nCharEqSlotId));
			oldItmSlot.Equiped = -1;
			oldItmSlot.Increase();
			
			// Only a filled slot is cleared; removing from an empty slot just closes the window
			// and refreshes.
			m_CurrentChar.SetEquipSlot(m_nCharEqSlotId,"0");
		}
		
		m_RemoveWindows.Hide();
		m_pManagePage.UpdateEquipment();
		m_EqInventory.UpdateItemSlot();
	}
	
	void OnUpdateEnhace()
	{
		m_pManagePage.UpdateEquipment();
		m_EqInventory.UpdateItemSlot();
	}
	
	void OnSelectEnhance()
	{
		m_pManagePage.SaveCharacter();	
	}
	
	internal void UpdateEqInventory()
	{
		if(m_EqInventory != null)
			m_EqInventory.UpdateItemSlot();
	}
	
	void Update () 
	{
		
	}
	void OnDetailBtClose( EquipmentDetailWindows window )
	{
		// Windows are compared by object name, so only closing the equip window clears the
		// inventory cursors.
		if(window.name.Equals(m_EqWindows.name))
		{
			m_EqInventory.ClearAllCursor();
		}
	}
	
	public bool IsShow()
	{
		return gameObject.activeSelf;
	}
	
	public void HideEquipAndRemove()
	{		
		if(m_EqWindows != null)
			m_EqWindows.Hide();
		
		if(m_RemoveWindows != null)
			m_RemoveWindows.Hide();
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	public void Show(int nType)
	{
		// The lookups are repeated because Show activates the object and can run before Start has
		// assigned these fields.
		m_EqInventory = transform.Find("EquipmentBox_Inventory").GetComponent<EquipmentInventory>();
		m_EqWindows = transform.Find("EquipmentBox_Equip").GetComponent<EquipmentDetailWindows>();
		m_RemoveWindows = transform.Find("EquipmentBox_Remove").GetComponent<EquipmentDetailWindows>();
		
		gameObject.SetActive(true);
		
		// A new type clears the inventory selection and hides the equip window, while the same
		// type keeps them. Both paths show the inventory for the type and show the remove window
		// only when CurrentItemEquip is set.
		if(m_nEquipmentType != nType)
		{
			m_EqInventory.m_selectedItem = null;
			m_EqInventory.m_EquipSlotIdSelected = -1;
			if(m_EqWindows != null)
				m_EqWindows.Hide();
		
			if(m_EqInventory != null)
				m_EqInventory.Show(nType);
					
			if(m_CurrentItemEquip == null){
				
				if(m_RemoveWindows != null)
					m_RemoveWindows.Hide();
			}
			else
			{
				m_RemoveWindows.m_Item = m_CurrentItemEquip;
				if(m_RemoveWindows != null)
					m_RemoveWindows.Show();
			}
			
		}else
		{
			if(m_EqInventory != null)
				m_EqInventory.Show(nType);
			
			if(m_CurrentItemEquip == null){
				
				if(m_RemoveWindows != null)
					m_RemoveWindows.Hide();
			}
			else
			{
				m_RemoveWindows.m_Item = m_CurrentItemEquip;					
				if(m_RemoveWindows != null)
					m_RemoveWindows.Show();
			}
		}
		m_nEquipmentType = nType;
	}
}
