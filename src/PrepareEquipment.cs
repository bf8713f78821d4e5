/*
 * Coordinates a character's equipment screen made of an inventory list, an equip detail window for
 * the picked item and a remove window for the item already in the slot. Picking from the inventory
 * opens the equip window. Equipping or removing changes ItemSlot counts and Equiped markers in the
 * player's data, writes the slot's inventory id on the character, then refreshes the manage page
 * and the inventory. Callers must set m_pManagePage, m_CurrentChar and m_nCharEqSlotId before use,
 * and closing the inventory saves the character and fires m_acClose.
 */
using UnityEngine;

public class PrepareEquipment : MonoBehaviour {
	private EquipmentInventory m_EqInventory ;
	private EquipmentDetailWindows m_EqWindows ;
	private EquipmentDetailWindows m_RemoveWindows ;
    internal CharacterManage m_pManagePage;
    internal int m_nCharEqSlotId = -1;
	/// <summary>
	/// Category last passed to Show; -1 means none, so the next Show always counts as a category
	/// change.
	/// </summary>
	private int m_nEquipmentType = -1 ;
	private ItemSlot m_CurrentItemEquip;
	internal CharacterSlot m_CurrentChar;

	public ItemSlot CurrentItemEquip
	{
		get{ return m_CurrentItemEquip ; }
		set{ m_CurrentItemEquip = value ; }
	}
	
	public int EquipType{
		get{return m_nEquipmentType;}
	}
	
	public System.Action m_acClose;
	// Use this for initialization
	void Start () {
		m_EqInventory = transform.Find ("EquipmentBox_Inventory").GetComponent<EquipmentInventory>();
		m_EqWindows = transform.Find ("EquipmentBox_Equip").GetComponent<EquipmentDetailWindows>();
		m_RemoveWindows = transform.Find ("EquipmentBox_Remove").GetComponent<EquipmentDetailWindows>();
		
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
	
	private void ItemSelectedFromInv( ItemSlot itmSlot )
	{
		m_EqWindows.m_Item = itmSlot;
		m_EqWindows.Show();
	}

	void InventoryClose ()
	{
		m_nEquipmentType =-1;

		HideEquipAndRemove ();
        m_pManagePage.SaveCharacter();
        m_pManagePage.UpdateInfo();
        if (m_acClose != null)
			m_acClose();
		Hide();
	}

	private void OnEquip()
	{
		SceneManage.PlaySound("itemAdd", false);

      	// An equip slot holding "0" is empty. Otherwise the previously equipped item is released
      	// first, with its inventory id read from the slot before SetEquipSlot overwrites it, and
      	// one unit goes back to its stack.
      	if(!m_CurrentChar.GetEquipSlot(m_nCharEqSlotId).Equals("0"))
		{
			ItemSlot oldItemSlot = GamePlay.data.Player.GetItemSlotFromInvId(m_CurrentChar.GetEquipSlot(m_nCharEqSlotId));
			oldItemSlot.Equiped = -1;
			oldItemSlot.Increase(1);
			
		}
		
		
		// Looks up the chosen item again in the player's inventory by InvId and works on that
		// result; its Equiped value then holds the manage page's real character slot id.
		m_EqWindows.m_Item = GamePlay.data.Player.GetItemSlotFromInvId(m_EqWindows.m_Item.InvId);
        m_CurrentChar.SetEquipSlot(m_nCharEqSlotId, m_EqWindows.GetItemShowInvId());
		m_EqWindows.m_Item.Equiped = m_pManagePage.GetRealCharslotId();
		m_EqWindows.m_Item.Decrease(1);

		m_EqWindows.Hide();
		// If the remove window is open it switches to the item just equipped, since that is now
		// what the slot holds.
		if( m_RemoveWindows.IsShow() )
		{
			m_RemoveWindows.m_Item = m_EqWindows.m_Item;
			m_RemoveWindows.Show();
		}
		m_nEquipmentType =-1;
        m_pManagePage.UpdateEquipment();
		m_EqInventory.UpdateItemSlot(false);
	}
	
	private void OnRemove()
	{
		SceneManage.PlaySound("button_back", false);
		if(!m_CurrentChar.GetEquipSlot(m_nCharEqSlotId).Equals("0"))
		{
			ItemSlot oldItemSlot = GamePlay.data.Player.GetItemSlotFromInvId(m_CurrentChar.GetEquipSlot(m_nCharEqSlotId));
			oldItemSlot.Equiped = -1;
			oldItemSlot.Increase(1);
				
                // The slot is cleared back to "0" only when something was equipped; an empty slot
                // leaves the character unchanged.
                m_CurrentChar.SetEquipSlot(m_nCharEqSlotId, "0");
		}

		m_RemoveWindows.Hide();	
        m_pManagePage.UpdateEquipment();
		m_EqInventory.UpdateItemSlot(false);
	}
	
	private void OnUpdateEnhace ()
	{
        m_pManagePage.UpdateEquipment();
		m_EqInventory.UpdateItemSlot(false);
	}
	
	private void OnSelectEnhance()
	{
        m_pManagePage.SaveCharacter();
	}

	internal void UpdateEqInventory () {
		if (m_EqInventory != null){
			m_EqInventory.UpdateItemSlot(false);
		}
	}
	
	void Update () {
	}
	
	private void OnDetailBtClose(EquipmentDetailWindows window)
	{
		if(window.name.Equals(m_EqWindows.name)){
			m_EqInventory.ClearAllCursor();
		}

		if(window.name.Equals(m_RemoveWindows.name)){
		}
	}

	public void Hide()
	{
        gameObject.SetActive(false);
	}

	public bool IsShow()
	{
		return gameObject.activeSelf;
	}

	public void HideEquipAndRemove()
	{
		if (m_EqWindows!= null) {
			m_EqWindows.Hide();
		}
		
		if (m_RemoveWindows != null) {
			m_RemoveWindows.Hide();
		}
	}
	
	public void Show(int nType){
        // force initialize.
        this.m_EqInventory = transform.Find("EquipmentBox_Inventory").GetComponent<EquipmentInventory>();
        this.m_EqWindows = transform.Find("EquipmentBox_Equip").GetComponent<EquipmentDetailWindows>();
        this.m_RemoveWindows = transform.Find("EquipmentBox_Remove").GetComponent<EquipmentDetailWindows>();

        gameObject.SetActive(true);
		
		// Only a change of category clears the inventory's selection and closes the equip window;
		// reopening the same category keeps them. In both cases the remove window shows
		// m_CurrentItemEquip, or is hidden when that is null.
		if(m_nEquipmentType != nType){
			m_EqInventory.m_selectedItem = null;
			m_EqInventory.m_EquipSlotIdSelected = -1;

			if (m_EqWindows != null) {
				m_EqWindows.Hide();
			}
			
			if (m_EqInventory != null) {
				m_EqInventory.Show (nType);
			}
			
			if(m_CurrentItemEquip == null){
				if (m_RemoveWindows != null) {
					m_RemoveWindows.Hide();
				}
			}else{
				m_RemoveWindows.m_Item = m_CurrentItemEquip;
				if (m_RemoveWindows != null) {
					m_RemoveWindows.Show();
				}
			}
			
		}else{
			
			
			if (m_EqInventory != null) {
				m_EqInventory.Show (nType);
			}
			
			if(m_CurrentItemEquip == null){
				if (m_RemoveWindows != null) {
					m_RemoveWindows.Hide();
				}
			}else{
				m_RemoveWindows.m_Item = m_CurrentItemEquip;
				if (m_RemoveWindows != null) {
					m_RemoveWindows.Show();
				}
			}
		}
		
		m_nEquipmentType = nType;
	}
}
