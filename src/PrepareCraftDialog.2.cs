/*
 * Shows the craft inventory with three tabs: usable, equipment and crafting list. m_nItemType
 * holds the active tab and decides both the tab highlight and which list InventoryCraftDialog
 * shows. Start wires the tabs and shows the initial type.
 */
using UnityEngine;

public partial class PrepareCraftDialog : MonoBehaviour
{
	void Start()
	{
		m_invListDlg = transform.Find("craft_dlg").GetComponent<InventoryCraftDialog>();
		m_BtUsable = transform.Find("main_bt/bt_usable").GetComponent<HudInput>();
		m_BtEquipment = transform.Find("main_bt/bt_equipment").GetComponent<HudInput>();
		m_BtCraftingList = transform.Find("main_bt/bt_crafting_list").GetComponent<HudInput>();
		
		m_BtUsable.SetMouseUpCallback(OnButtonClick);
		m_BtEquipment.SetMouseUpCallback(OnButtonClick);
		m_BtCraftingList.SetMouseUpCallback(OnButtonClick);
		
		
		UpdateBtnHiligth();	
		
		m_invListDlg.Show(m_nItemType);
		
		
	}
	
	/// <summary>
	/// The selected tab is white and the other two are half grey. Any other item type leaves the
	/// colours as they are.
	/// </summary>
	void UpdateBtnHiligth()
	{
		if(m_nItemType==(int)ItemType.USABLE)
		{
			GameUtil.UpdateBtnSelected(m_BtUsable, Color.white);
			GameUtil.UpdateBtnSelected(m_BtEquipment, new Color(0.5f, 0.5f, 0.5f));	
			GameUtil.UpdateBtnSelected(m_BtCraftingList, new Color(0.5f, 0.5f, 0.5f));	
		}else if(m_nItemType==(int)ItemType.EQUIPMENT)
		{
			GameUtil.UpdateBtnSelected(m_BtEquipment, Color.white);
			GameUtil.UpdateBtnSelected(m_BtUsable, new Color(0.5f, 0.5f, 0.5f));	
			GameUtil.UpdateBtnSelected(m_BtCraftingList, new Color(0.5f, 0.5f, 0.5f));
		}else if(m_nItemType==(int)ItemType.CRAFT)
		{
			GameUtil.UpdateBtnSelected(m_BtCraftingList, Color.white);
			GameUtil.UpdateBtnSelected(m_BtEquipment, new Color(0.5f, 0.5f, 0.5f));	
			GameUtil.UpdateBtnSelected(m_BtUsable, new Color(0.5f, 0.5f, 0.5f));	
		}
	}
	
	/// <summary>
	/// Tabs are matched by GameObject name. Tapping the tab that is already active does nothing, so
	/// the list is not reloaded.
	/// </summary>
	void OnButtonClick(GameObject go)
	{
		if(go.name.Equals("bt_usable") && m_nItemType!=(int)ItemType.USABLE)
		{
			m_nItemType=(int)ItemType.USABLE;
			UpdateBtnHiligth();
			m_invListDlg.Show(m_nItemType);
		}
		if(go.name.Equals("bt_equipment") && m_nItemType!=(int)ItemType.EQUIPMENT)
		{
			m_nItemType=(int)ItemType.EQUIPMENT;	
			UpdateBtnHiligth();
			m_invListDlg.Show(m_nItemType);
		}
		if(go.name.Equals("bt_crafting_list") && m_nItemType!=(int)ItemType.CRAFT)
		{
			m_nItemType=(int)ItemType.CRAFT;	
			UpdateBtnHiligth();
			m_invListDlg.Show(m_nItemType);
		}
		
	}
	
	void Update () {
		if(!ABLoader.IsReady())
		{
			return;
		}
	}
	
	/// <summary>
	/// Forces a garbage collection and waits for finalizers when the dialog is destroyed.
	/// </summary>
	void OnDestroy()
	{
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
	}
}
