/*
 * Rebuilds the scrolling craft list with one entry per craft item from
 * HeroDataBase.AllCraftItem(). The spacing comes from two marker children, and the list sets the
 * drag limit to fit the entries. Every entry reports material taps back to OnMatShow.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public partial class InventoryCraftList : MonoBehaviour 
{	
	void Start() 
	{
		
	}

	void Update ()
	{
		if( CallService.Use(this).IsLoading() ) {
				return;
		}
	}

	/// <summary>
	/// Entries from an earlier call are destroyed first, so calling this again replaces the list
	/// rather than adding to it.
	/// </summary>
	public void UpdateCraftItem(int nMode)
	{
		int i;
		if(arrItmCraft != null)
		{
			InventoryCraftItem icraft;
			for (i = 0; i < arrItmCraft.Count; i++)
			{
				icraft = (InventoryCraftItem)arrItmCraft[i];
				Destroy(icraft.gameObject);
			}
		}
		
		GameObject objPos1 = transform.Find("list_pos_1").gameObject;
		GameObject objPos2 = transform.Find("list_pos_2").gameObject;
		vPosList1  = transform.Find("list_pos_1").position;
		vPosList2  = transform.Find("list_pos_2").position;
		
        // The gap between the two markers sets the vertical step. For example, marker y values of
        // 0 and -2 give a step of 2.
        fItmSpace = vPosList1.y-vPosList2.y;
		
		// The markers only supply positions and are hidden after they are read.
		objPos1.SetActive(false);
		objPos2.SetActive(false);
		
		GameItemData[] arrCraftItem = HeroDataBase.AllCraftItem();
		
		int nItmBossNum = 0;
		
		arrItmCraft 				= new ArrayList();
		arrItmBT					= new ArrayList();
		
	
		float Y_MAX = 0;
		
		Vector3 vInstancePos = vPosList1;
		
		for (i = 0; i < arrCraftItem.Length; i++)
		{
			GameObject obItm = (GameObject)Instantiate(Resources.Load("UI/inventory/craft_box"));
			
			InventoryCraftItem itCraft = obItm.GetComponent<InventoryCraftItem>();
			arrItmBT.Add(obItm.GetComponent<HudInput>());
			
			itCraft.InitItem(arrCraftItem[i]);
			itCraft.m_acOnMatShow = OnMatShow;
			arrItmCraft.Add(itCraft);
			
			obItm.transform.parent 	= transform;
			obItm.transform.position 	= vInstancePos;
			vInstancePos.y -= fItmSpace;
			
			// Ends up computed from the last entry only. With a step of 2, three entries and a
			// height of 1.5, vInstancePos.y is -6 and Y_MAX is -6 + 0.5 = -5.5. An empty list
			// leaves Y_MAX at 0.
			Y_MAX = vInstancePos.y + (fItmSpace-itCraft.GetHeight());
			nItmBossNum ++;
		}
		
		mDrag = GetComponent<Drag>();
		mDrag.vMaxPos.y = Y_MAX;
	}
	
	/// <summary>
	/// Returns false when no crafted-item view is set, and otherwise returns whether it is active.
	/// </summary>
	public bool IsCraftedItemShown()
	{
		if(mCraftedItem == null) 
		{
			return false;
		}
		
		return mCraftedItem.gameObject.activeSelf;
	}
	
	/// <summary>
	/// Opens the shortcut dialog prefab only when a material was tapped. A null item, sent when no
	/// slot is selected, does nothing.
	/// </summary>
	private void OnMatShow(GameItemData gItem, Vector3 vPos)
	{
		if(gItem != null)
		{
			GameObject go = (GameObject)Resources.Load("Prepare/craft_dlg_shortcut");			
			Instantiate(go);
		}
	}
}
