/*
 * Drives a crafting screen whose three tab buttons choose which category the child craft dialog
 * lists. Start wires all three buttons to one shared click handler, highlights the default
 * equipment tab and shows that list. Each click that switches category updates m_nItemType,
 * re-tints the buttons and asks the craft dialog to show the new category.
 */
using UnityEngine;

public class PrepareCraftDialog : MonoBehaviour {
	private InventoryCraftDialog m_invListDlg;
	/// <summary>
	/// Current category, starting at equipment; it is both the highlight state and the argument
	/// passed to the craft dialog's Show.
	/// </summary>
	private int m_nItemType = (int)CraftDialogType.EQUIPMENT;
	private HudInput m_BtUsable;
	private HudInput m_BtEquipment;
	private HudInput m_BtCraftingList;
	//-------------------------------------------------
	private void Start()
	{
		m_invListDlg = transform.Find("craft_dlg").GetComponent<InventoryCraftDialog>();
		m_BtUsable = transform.Find ("main_bt/bt_usable").GetComponent<HudInput> ();
		m_BtEquipment = transform.Find ("main_bt/bt_equipment").GetComponent<HudInput> ();
		m_BtCraftingList = transform.Find ("main_bt/bt_crafting_list").GetComponent<HudInput> ();
		m_BtUsable.SetMouseUpCallback (OnButtonClick);
		m_BtEquipment.SetMouseUpCallback (OnButtonClick);
		m_BtCraftingList.SetMouseUpCallback (OnButtonClick);
		UpdateBtnHiligth ();
        m_invListDlg.Show(m_nItemType);
	}

	/// <summary>
	/// The active category's button is tinted white and the other two mid-gray (0.5, 0.5, 0.5); the
	/// crafting-list button stands for the MATERIAL category.
	/// </summary>
	private void UpdateBtnHiligth()
	{
		if(m_nItemType == (int)CraftDialogType.USABLE)
		{
			GameUtil.UpdateBtnSelected(m_BtUsable, Color.white);
			GameUtil.UpdateBtnSelected(m_BtEquipment, new Color(0.5f,0.5f,0.5f));
			GameUtil.UpdateBtnSelected(m_BtCraftingList, new Color(0.5f,0.5f,0.5f));
		}else if(m_nItemType == (int)CraftDialogType.EQUIPMENT)
		{
			GameUtil.UpdateBtnSelected(m_BtEquipment, Color.white);
			GameUtil.UpdateBtnSelected(m_BtUsable, new Color(0.5f,0.5f,0.5f));
			GameUtil.UpdateBtnSelected(m_BtCraftingList, new Color(0.5f,0.5f,0.5f));
		}else if(m_nItemType == (int)CraftDialogType.MATERIAL)
		{
			GameUtil.UpdateBtnSelected(m_BtCraftingList, Color.white);
			GameUtil.UpdateBtnSelected(m_BtEquipment, new Color(0.5f,0.5f,0.5f));
			GameUtil.UpdateBtnSelected(m_BtUsable, new Color(0.5f,0.5f,0.5f));
		}
	}
	//-------------------------------------------------
	private void OnButtonClick(GameObject go)
	{
		// The sender is identified by its GameObject name, so renaming a button in the scene
		// breaks its tab; clicking the tab that is already active does nothing and the list is not
		// reloaded.
		if(go.name.Equals("bt_usable"))
		{
			if(m_nItemType != (int)CraftDialogType.USABLE)
			{
				m_nItemType = (int)CraftDialogType.USABLE;
				UpdateBtnHiligth();
                m_invListDlg.Show(m_nItemType);
            }
		}
		if(go.name.Equals("bt_equipment"))
		{
			if(m_nItemType != (int)CraftDialogType.EQUIPMENT)
			{
				m_nItemType = (int)CraftDialogType.EQUIPMENT;
				UpdateBtnHiligth();
                m_invListDlg.Show(m_nItemType);
            }
		}
		if(go.name.Equals("bt_crafting_list"))
		{
			if(m_nItemType != (int)CraftDialogType.MATERIAL)
			{
				m_nItemType = (int)CraftDialogType.MATERIAL;
				UpdateBtnHiligth();
                m_invListDlg.Show(m_nItemType);
            }
		}
	}
	//-------------------------------------------------
	private void Update() {
		if (!ABLoader.IsReady ()) {
			return;
		}
	}
	
	private void OnDestroy()
	{
		// Forces a full garbage collection and waits for pending finalizers whenever the dialog is
		// destroyed.
		System.GC.Collect () ;
		System.GC.WaitForPendingFinalizers ();
	}

}
