/*
 * Builds the scrolling list of craft recipe rows from HeroDataBase.AllCraftItem, one craft_box
 * prefab per recipe, and sets the Drag component's scroll limit from the list length. Row
 * placement comes from the two marker children list_pos_1 and list_pos_2, which are hidden once
 * read. Material taps on any row come back to OnMatShow.
 */
using UnityEngine;
using System.Collections;

public class InventoryCraftList : MonoBehaviour
{
	Vector3 vPosList1;
	Vector3 vPosList2;
	float fItmSpace;
	
	ArrayList arrItmCraft;
	ArrayList arrItmBT;
	
	private Drag mDrag = null;
	
	
	private CraftItemDisplay mCraftedItem = null;
	private int m_nState;
	
	private InventoryCraftItem ivCraftItm;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (CallService.Use(this).IsLoading())
			return;
	}
	
	public void UpdateCraftItem(int nMode)
	{
		// Rows from an earlier call are destroyed first, so calling this again replaces the whole
		// list.
		if (arrItmCraft != null)
		{
			for(int i=0;i<arrItmCraft.Count;i++)
			{
				InventoryCraftItem itmUpdate = (InventoryCraftItem)arrItmCraft[i];
				Destroy(itmUpdate.gameObject);
			}
		}
		
		GameObject objListPos1 = transform.Find("list_pos_1").gameObject;
		GameObject objListPos2 = transform.Find("list_pos_2").gameObject;
		
		vPosList1 = transform.Find("list_pos_1").position;
		vPosList2 = transform.Find("list_pos_2").position;
		
		// The row pitch is the vertical gap between the two markers. Markers at y 0 and -1.5 place
		// rows at 0, -1.5, -3 and so on.
		fItmSpace = vPosList1.y - vPosList2.y;
		
		objListPos1.SetActive(false);
		objListPos2.SetActive(false);
		
		GameItemData[] arrAllCraftItem = HeroDataBase.AllCraftItem();
		int nMaxItem = 0;
		
		arrItmCraft = new ArrayList();
		arrItmBT = new ArrayList();
		
		float fMaxScrollViewLenght = 0;
		
		Vector3 vPosRefer = vPosList1;
		
		for (int i=0;i<arrAllCraftItem.Length;i++)
		{
			GameObject goCraftList = (GameObject)Instantiate(Resources.Load("UI/inventory/craft_box"));
			InventoryCraftItem itmList = goCraftList.GetComponent<InventoryCraftItem>();
			arrItmBT.Add (goCraftList.GetComponent<HudInput>());
			itmList.InitItem(arrAllCraftItem[i]);
			
			itmList.m_acOnMatShow = OnMatShow;
			
			arrItmCraft.Add(itmList);
			
			goCraftList.transform.parent = transform;
			goCraftList.transform.position = vPosRefer;
			
			vPosRefer.y -= fItmSpace;
			
			// Only the last row's value survives the loop: the next free y plus the pitch minus
			// the row height. With no recipes the limit stays 0.
			fMaxScrollViewLenght = vPosRefer.y + (fItmSpace - itmList.GetHeight());
			
			nMaxItem++;
		}
		
		
		mDrag = GetComponent<Drag>();
		mDrag.vMaxPos.y = fMaxScrollViewLenght;
	}
	
	public bool IsCraftedItemShown()
	{
		if(mCraftedItem==null)
			return false;
		return mCraftedItem.gameObject.activeSelf;
	}
	
	void OnMatShow(GameItemData gItem, Vector3 vPos)
	{
		if (gItem != null)
		{
			GameObject prefabItm = Resources.Load("Prepare/craft_dlg_shortcut") as GameObject;
			Instantiate(prefabItm);
		}
	}
}
