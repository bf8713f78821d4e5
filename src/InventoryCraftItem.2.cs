/*
 * Fills one craft-list entry from a GameItemData recipe. InitItem shows the item's name, stats,
 * price and craft time, and up to five material slots with the player's stock over the amount
 * needed. It enables the craft and quick-craft buttons only when every material is covered, and
 * greys them otherwise. While a material is short, Update keeps both buttons disabled. Tapping a
 * material slot passes that material and the slot's world position to the owner through
 * m_acOnMatShow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class InventoryCraftItem : GameListItem
{
	/// <summary>
	/// Returns the recipe last passed to InitItem, so it is null before the first call.
	/// </summary>
	public GameItemData ITEM
	{
		get
		{
			return itmCraft;
		}
	}
	
	private Camera m_cam;
	
	/// <summary>
	/// A material index of -1 means no slot is selected. The count dictionary is created once here
	/// and cleared on every InitItem call.
	/// </summary>
	public InventoryCraftItem()
	{
		m_nMaterialShowId = -1;
		
		listItmCraft = new Dictionary<int, int>();
	}
	
	/// <summary>
	/// Caches the camera on the object tagged "ui_cam" when the component starts.
	/// </summary>
	void Start()
	{
		m_cam = GameObject.FindGameObjectWithTag("ui_cam").GetComponent<Camera>();
	}

	public override string GetName()
	{
		return "craft_";
	}

	/// <summary>
	/// Maps slot names materials_pos_1 to materials_pos_5 onto indexes 0 to 4. Any other name
	/// leaves the previous index in place, which starts at -1 from the constructor.
	/// </summary>
	void OnTouchMaterialPos( GameObject go )
	{
		if(go.name.Equals("materials_pos_1"))
		{
			m_nMaterialShowId = 0;
		}
		else if(go.name.Equals("materials_pos_2"))
		{
			m_nMaterialShowId = 1;
		}
		else if(go.name.Equals("materials_pos_3"))
		{
			m_nMaterialShowId = 2;
		}
		else if(go.name.Equals("materials_pos_4"))
		{
			m_nMaterialShowId = 3;
		}
		else if(go.name.Equals("materials_pos_5"))
		{
			m_nMaterialShowId = 4;
		}
		
		// A valid index sends the recipe's material at that index plus the slot's position, for
		// example index 2 uses "materials_pos_3". An index of -1 sends null and Vector3.zero.
		if( m_acOnMatShow != null) {
			
			if( m_nMaterialShowId > -1 )
			{
				Vector3 vPos = transform.Find("materials_pos_" + (m_nMaterialShowId+1) ).position;
				m_acOnMatShow( itmCraft.GetItemCraftByIDX(m_nMaterialShowId), vPos);
			}
			else
			{
				m_acOnMatShow( null, Vector3.zero);
			}
		}
	}

	/// <summary>
	/// This only ever disables the buttons. They are enabled again only by the next InitItem call.
	/// </summary>
	void Update()
	{
		if(!m_bCanCraft)
		{
			if(buttonCraft != null)
			{
				buttonCraft.m_bEnable = false;
			}
			if(buttonQuickCraft != null)
			{
				buttonQuickCraft.m_bEnable = false;
			}
		}
	}
	/// <summary>
	/// Must run before the entry is tapped or updated, since it sets up the child references,
	/// button callbacks and m_bCanCraft that the other methods read.
	/// </summary>
	public void InitItem(GameItemData itmUse)
	{
		name = "craft_" + ItemId;
		itmCraft = itmUse;
		
		// Child lookups run only on the first call, so a reused entry keeps its references and its
		// original font size.
		if(this.sprItmMat == null) {

			sprItmMat = new SpriteRenderer[5];
			strItemNum = new TypogenicText[5];
			
			sprImgItm 			= transform.Find("item_pic").GetComponent<SpriteRenderer>();
			
			sprItmMat[0]		= transform.Find("materials_pos_1").GetComponent<SpriteRenderer>();
			sprItmMat[1]		= transform.Find("materials_pos_2").GetComponent<SpriteRenderer>();
			sprItmMat[2]		= transform.Find("materials_pos_3").GetComponent<SpriteRenderer>();
			sprItmMat[3]		= transform.Find("materials_pos_4").GetComponent<SpriteRenderer>();
			sprItmMat[4]		= transform.Find("materials_pos_5").GetComponent<SpriteRenderer>();
			
			strItemNum[0]		= transform.Find("materials_pos_1/text").GetComponent<TypogenicText>();
			strItemNum[1]		= transform.Find("materials_pos_2/text").GetComponent<TypogenicText>();
			strItemNum[2]		= transform.Find("materials_pos_3/text").GetComponent<TypogenicText>();
			strItemNum[3]		= transform.Find("materials_pos_4/text").GetComponent<TypogenicText>();
			strItemNum[4]		= transform.Find("materials_pos_5/text").GetComponent<TypogenicText>();
			
			buttonCraft 		= transform.Find("bt_craft").GetComponent<HudInput>();
			buttonQuickCraft 	= transform.Find("bt_quick_craft").GetComponent<HudInput>();
			m_star				= transform.Find("item_pic/star").GetComponent<StarShow>();
				
			strName 			= transform.Find("item_name_text").GetComponent<TypogenicText>();
			strAttrItem			= transform.Find("text_attr").GetComponent<TypogenicText>();
			strSp				= transform.Find("text_sp").GetComponent<TypogenicText>();
			strCraftPrice		= transform.Find("text_price").GetComponent<TypogenicText>();
			strCraftTimeUse		= transform.Find("text_time_use").GetComponent<TypogenicText>();
			
			m_fStartFontSize 	= strName.Size;
		}
		
		strAttrItem.Text 	= itmCraft.GetAttributeShowValue(false, true);
		strSp.Text		 	= string.Empty;
		strCraftPrice.Text	= string.Empty + itmCraft.CraftPrice();
		
		TimeSpan tsUse = TimeSpan.FromSeconds(itmUse.CraftTime());
		GameUtil.CountTime(strCraftTimeUse, tsUse, "00:00:00");
		
		buttonCraft.SetMouseUpCallback(acCraftClick);
		buttonQuickCraft.SetMouseUpCallback(acQuickCraftClick);
		
		strName.Text 		= itmCraft.Title.ToUpper();
		
		// Names longer than 18 characters are drawn at 80% size, for example a base size of 10
		// becomes 8. Shorter names reset to the stored base, so reuse does not shrink them
		// further.
		if(strName.Text.Length > 18){
			strName.Size 		= m_fStartFontSize * 0.8f;
		}else{
			strName.Size 		= m_fStartFontSize;
		}
		sprImgItm.sprite	= itmCraft.GetItemSprite();
		m_star.ShowStar( itmCraft.Star() );
		
		buttonCraft.m_bEnable = true;
		buttonQuickCraft.m_bEnable = true;
		
		m_bCanCraft = true;	
		
		// Holds the player's stock per material ID. When two slots use the same material, the
		// first one's count is kept.
		listItmCraft.Clear();
		
		for (int i = 0; i < itmCraft.GetNumItemToCraft(); i++)
		{
			int nNumItm = GamePlay.data.Player.GetItemCountFromGameItemData(itmCraft.GetItemCraft(i));
			int nItmID = (int)itmCraft.GetItemCraft(i).ID;
			
			if(!listItmCraft.ContainsKey(nItmID))
			{
				listItmCraft.Add(nItmID, nNumItm);
			}
		}
		
		// Five slots are always walked. Slots past the recipe's material count are hidden and
		// their tap callbacks removed.
		for (int i = 0; i < 5; i++)
		{
			if( i < itmCraft.GetNumItemToCraft() )
			{
				int nNumInPlayer = listItmCraft[ (int)itmCraft.GetItemCraft(i).ID ];
				int nNumCraftUse = itmCraft.GetNumItemUseToCraft(i);
				
				// A negative stock is shown and compared as 0.
				if(nNumInPlayer < 0)
				{
					nNumInPlayer = 0;
				}
				
				sprItmMat[i].gameObject.SetActive(true);
				sprItmMat[i].sprite = itmCraft.GetItemCraftSprite(i);
				strItemNum[i].gameObject.SetActive(true);
				strItemNum[i].Text = "" + nNumInPlayer + "/" + itmCraft.GetNumItemUseToCraft(i);
				
				Color colorTop = strItemNum[i].ColorTopLeft;
				Color colorBot = strItemNum[i].ColorBottomLeft;
				
				// One short material is enough to disable both buttons and clear m_bCanCraft.
				// Later slots that have enough do not turn the buttons back on.
				if(nNumInPlayer < nNumCraftUse)
				{
					buttonCraft.m_bEnable = false;
					buttonQuickCraft.m_bEnable = false;
					m_bCanCraft = false;
					
					colorBot = Color.red;
				}
				else
				{
					GameUtil.UpdateBtnSelected(buttonCraft, Color.white);
					GameUtil.UpdateBtnSelected(buttonQuickCraft.gameObject, Color.white, true);
					sprItmMat[i].color = Color.white;
					
					colorBot = Color.white;
				}
				
				strItemNum[i].ColorTopLeft = colorTop;
				strItemNum[i].ColorBottomLeft = colorBot;
				
				// Lowers the shared count by one after the slot uses it. If the player holds 3 of
				// a material used in two slots, the second slot shows 2.
				listItmCraft[(int)itmCraft.GetItemCraft(i).ID] = nNumInPlayer - 1;
				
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
		
		// Greys a disabled button to 60% grey at 0.3 alpha, and draws an enabled one in white.
		if(buttonCraft.m_bEnable == false)
		{
			GameUtil.UpdateBtnSelected(buttonCraft, new Color(0.6f, 0.6f, 0.6f, 0.3f));
		}
		else
		{
			GameUtil.UpdateBtnSelected(buttonCraft, Color.white);
		}
		
		if(buttonQuickCraft.m_bEnable == false)
		{
			GameUtil.UpdateBtnSelected(buttonQuickCraft.gameObject, new Color(0.6f, 0.6f, 0.6f, 0.3f), true);
		}
		else
		{
			GameUtil.UpdateBtnSelected(buttonQuickCraft.gameObject, Color.white, true);
		}
	}
}
