/*
 * Shows one craft recipe as a list row: the result item's picture, name, stars, attribute text,
 * price and duration, plus up to five material slots, each labelled with the player's held count
 * over the needed count. InitItem must be called before the row is usable. On its first call it
 * looks up and caches the child renderers, texts and buttons; on every call it refills them and
 * decides whether crafting is possible. That decision is kept in m_bCanCraft, which Update reads
 * each frame to hold both craft buttons disabled. Tapping a material slot reports that material
 * and its world position through m_acOnMatShow.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryCraftItem : GameListItem
{	
	GameItemData itmCraft;
	
	TypogenicText	strName;
	TypogenicText[]	strItemNum;
	TypogenicText	strAttrItem;
	TypogenicText	strSp;
	TypogenicText	strCraftPrice;
	TypogenicText	strCraftTimeUse;
	
	HudInput		buttonCraft;
	HudInput		buttonQuickCraft;
	
	SpriteRenderer	sprImgItm;
	SpriteRenderer[] sprItmMat;
	
	StarShow m_star;
	
	/// <summary>
	/// Read only when InitItem runs and handed to the buttons then; assigning these afterwards does
	/// not reach the buttons until InitItem is called again.
	/// </summary>
	public System.Action<GameObject> acCraftClick;
	public System.Action<GameObject> acQuickCraftClick;
	
	Camera m_cam;
	
	internal System.Action<GameItemData, Vector3> m_acOnMatShow;
	/// <summary>
	/// Index 0 to 4 of the last tapped material slot. It is -1 until a slot is tapped, and it keeps
	/// its old value when a tapped object's name matches no slot.
	/// </summary>
	int m_nMaterialShowId = -1;
	
	float	m_fStartFontSize;
	
	public GameItemData ITEM
	{
		get
		{
			return itmCraft;
		}
	}
	
	bool m_bCanCraft;
	/// <summary>
	/// Maps each material ID to the player's remaining count. InitItem rebuilds it so that slots
	/// repeating a material draw from one shared count.
	/// </summary>
	Dictionary<int,int> listItmCraft = new Dictionary<int, int>();
	
	// Use this for initialization
	void Start ()
	{
		m_cam = GameObject.FindGameObjectWithTag("ui_cam").GetComponent<Camera>();
	}
	
	public override string GetName ()
	{
		return "craft_";
	}
	
	/// <summary>
	/// Slot names materials_pos_1 to materials_pos_5 map to indices 0 to 4. The name is rebuilt
	/// from the index to find the slot's position, and if no slot was ever chosen the listener gets
	/// null and Vector3.zero.
	/// </summary>
	void OnTouchMaterialPos(GameObject go)
	{
		if (go.name.Equals("materials_pos_1"))
		{
			m_nMaterialShowId = 0;
		}
		else if (go.name.Equals ("materials_pos_2"))
		{
			m_nMaterialShowId = 1;
		}
		else if (go.name.Equals ("materials_pos_3"))
		{
			m_nMaterialShowId = 2;
		}
		else if (go.name.Equals ("materials_pos_4"))
		{
			m_nMaterialShowId = 3;
		}
		else if (go.name.Equals ("materials_pos_5"))
		{
			m_nMaterialShowId = 4;
		}
		
		
		if (m_acOnMatShow != null)
		{
			if (m_nMaterialShowId> -1)
			{
				Vector3 vPos = transform.Find ("materials_pos_" + (m_nMaterialShowId+1)).position;
	
				m_acOnMatShow (itmCraft.GetItemCraftByIDX(m_nMaterialShowId), vPos);
			}
			else
			{
				m_acOnMatShow (null, Vector3.zero);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// This is re-applied every frame rather than only in InitItem, so any later change to
		// m_bEnable is undone while m_bCanCraft is false.
		if (m_bCanCraft == false)
		{
			if (buttonCraft != null)
				buttonCraft.m_bEnable = false;
			
			if (buttonQuickCraft != null)
				buttonQuickCraft.m_bEnable = false;
		}
	}
	
	public void InitItem(GameItemData itmUse)
	{
		name = "craft_" + ItemId;
		itmCraft = itmUse;
		
		// Child lookups happen once per instance. A null sprItmMat marks the first call, so later
		// calls only refill the cached components.
		if (sprItmMat == null)
		{
			sprItmMat = new SpriteRenderer[5];
			strItemNum = new TypogenicText[5];
			
			
			sprImgItm = transform.Find("item_pic").GetComponent<SpriteRenderer>();
			
			sprItmMat[0] = transform.Find("materials_pos_1").GetComponent<SpriteRenderer>();
			sprItmMat[1] = transform.Find("materials_pos_2").GetComponent<SpriteRenderer>();
			sprItmMat[2] = transform.Find("materials_pos_3").GetComponent<SpriteRenderer>();
			sprItmMat[3] = transform.Find("materials_pos_4").GetComponent<SpriteRenderer>();
			sprItmMat[4] = transform.Find("materials_pos_5").GetComponent<SpriteRenderer>();
			
			
			strItemNum[0] = transform.Find("materials_pos_1/text").GetComponent<TypogenicText>();
			strItemNum[1] = transform.Find("materials_pos_2/text").GetComponent<TypogenicText>();
			strItemNum[2] = transform.Find("materials_pos_3/text").GetComponent<TypogenicText>();
			strItemNum[3] = transform.Find("materials_pos_4/text").GetComponent<TypogenicText>();
			strItemNum[4] = transform.Find("materials_pos_5/text").GetComponent<TypogenicText>();
			
			buttonCraft = transform.Find("bt_craft").GetComponent<HudInput>();
			
			buttonQuickCraft = transform.Find("bt_quick_craft").GetComponent<HudInput>();
			
			m_star = transform.Find("item_pic/star").GetComponent<StarShow>();
			strName = transform.Find("item_name_text").GetComponent<TypogenicText>();
			strAttrItem = transform.Find("text_attr").GetComponent<TypogenicText>();
			strSp = transform.Find("text_sp").GetComponent<TypogenicText>();
			strCraftPrice = transform.Find("text_price").GetComponent<TypogenicText>();
			strCraftTimeUse = transform.Find("text_time_use").GetComponent<TypogenicText>();
			
			m_fStartFontSize = strName.Size;
		}
		
		strAttrItem.Text = itmCraft.GetAttributeShowValue(false, true);
		strSp.Text = string.Empty;
		
		strCraftPrice.Text = string.Empty + itmCraft.CraftPrice();
		
		System.TimeSpan itmCraftTime = System.TimeSpan.FromSeconds (itmUse.CraftTime());
		GameUtil.CountTime(strCraftTimeUse, itmCraftTime, "00:00:00");
		
		buttonCraft.SetMouseUpCallback (acCraftClick);
		buttonQuickCraft.SetMouseUpCallback (acQuickCraftClick);
		
		strName.Text = itmCraft.Title.ToUpper();
		// Titles longer than 18 characters drop to 80% of the font size captured on the first
		// call, so a size of 10 becomes 8. Shorter titles get the original size back, which
		// matters when a row is reused.
		if (strName.Text.Length > 18)
		{
			strName.Size = m_fStartFontSize * 0.8f;
		}else	{
			strName.Size = m_fStartFontSize;
		}
		
		
		sprImgItm.sprite = itmCraft.GetItemSprite();
		
		m_star.ShowStar(itmCraft.Star());
		
		// Start from craftable. Any short material in the slot loop below turns both buttons and
		// m_bCanCraft off.
		buttonCraft.m_bEnable = true;
		buttonQuickCraft.m_bEnable = true;
		m_bCanCraft = true;
		listItmCraft.Clear();
		// First pass: record the player's count for each distinct material ID. A repeated ID keeps
		// its first entry.
		for (int x=0;x<itmCraft.GetNumItemToCraft();x++)
		{
			int nCurItem = GamePlay.data.Player.GetItemCountFromGameItemData(itmCraft.GetItemCraft(x));
			
			if (listItmCraft.ContainsKey((int)itmCraft.GetItemCraft(x).ID) == false)
			{
				listItmCraft.Add((int)itmCraft.GetItemCraft(x).ID, nCurItem);
			}
		}
		
		// Second pass over all five slots. Slots beyond the recipe's material count are hidden and
		// lose their tap callback.
		for (int i=0;i<5;i++)
		{
			if (i < itmCraft.GetNumItemToCraft())
			{
				int nCurItem = listItmCraft[(int)itmCraft.GetItemCraft(i).ID];
				
				int nNeedItem = itmCraft.GetNumItemUseToCraft(i);
				
				if (nCurItem < 0)
					nCurItem = 0;
				
				sprItmMat[i].gameObject.SetActive(true);
				sprItmMat[i].sprite = itmCraft.GetItemCraftSprite(i);
				
				strItemNum[i].gameObject.SetActive(true);
				
				strItemNum[i].Text = nCurItem + "/" + itmCraft.GetNumItemUseToCraft(i);
				
				Color cItemNumColorTopLeft = strItemNum[i].ColorTopLeft;
				Color cItemNumColorBottomLeft = strItemNum[i].ColorBottomLeft;
				// One short material is enough to disable both buttons. The white styling in the
				// else branch can still run for later slots, so the final tint after the loop
				// decides how the buttons look.
				if (nCurItem < nNeedItem)
				{
					cItemNumColorBottomLeft = Color.red;
					buttonCraft.m_bEnable = false;
					buttonQuickCraft.m_bEnable = false;
					m_bCanCraft = false;
				}else{
					GameUtil.UpdateBtnSelected(buttonCraft,Color.white);
					GameUtil.UpdateBtnSelected(buttonQuickCraft.gameObject,Color.white,true);
					
					sprItmMat[i].color = Color.white;
					cItemNumColorBottomLeft = Color.white;
				}
				
				strItemNum[i].ColorTopLeft = cItemNumColorTopLeft;
				strItemNum[i].ColorBottomLeft = cItemNumColorBottomLeft;
				
				// Stores one less than the shown count, so a later slot with the same material ID
				// sees a reduced count. Holding 3 of an item listed in two slots shows 3, then 2.
				listItmCraft[(int)itmCraft.GetItemCraft(i).ID] = nCurItem - 1;
				
				sprItmMat[i].gameObject.GetComponent<HudInput>().SetMouseUpCallback(OnTouchMaterialPos);
				
				sprItmMat[i].gameObject.GetComponent<HudInput>().m_Drag = m_Drag;
			}
			else
			{
				sprItmMat[i].gameObject.SetActive(false);
				
				strItemNum[i].gameObject.SetActive(false);
				strItemNum[i].Text = string.Empty;
				
				sprItmMat[i].gameObject.GetComponent<HudInput>().SetMouseUpCallback(null);
				sprItmMat[i].gameObject.GetComponent<HudInput>().m_Drag = m_Drag;
			}
		}
		
		// Disabled buttons get a translucent grey tint (0.6 grey, 0.3 alpha), and enabled ones are
		// set back to white.
		if (buttonCraft.m_bEnable == false)
		{
			GameUtil.UpdateBtnSelected(buttonCraft,new Color(0.60f,0.60f,0.60f,0.30f));
		}else{
			GameUtil.UpdateBtnSelected(buttonCraft,Color.white);
		}
		
		if (buttonQuickCraft.m_bEnable == false)
		{
			GameUtil.UpdateBtnSelected(buttonQuickCraft.gameObject,new Color(0.60f,0.60f,0.60f,0.30f),true);
		}else{
			GameUtil.UpdateBtnSelected(buttonQuickCraft.gameObject,Color.white,true);
		}
	}
	
}
