/*
 * Shows the item library as a six-column grid with equipment, usable and material tabs. SubStart
 * wires the sort and tab buttons and the sort dialog, fills m_arItems for the first tab through
 * InitItemWithType, and builds the cards with InitItem(true). The base list view binds each card
 * through UpdateListItem by index into m_arItems. Clicking a card opens an item detail dialog, and
 * Update freezes dragging while it exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LibItemListView : GameListView
{
	private SortDialog m_SortDLG;

	private HudInput m_BtSort;
	private HudInput m_BtEquipment;
	private HudInput m_BtUsable;
	private HudInput m_BtMaterial;

	private ItemType m_nCurrentItemType;

	private List<GameItemData> m_arItems;
	private List<HudInput> m_arButton;
	private LibItemDetailDialog m_libItemDLG;

	private enum ItemType
	{
		Equipment,
		Usable,
		Material
	}

	protected override void SubStart()
	{
		m_BtSort = transform.Find("bt_sort").GetComponent<HudInput>();
		m_BtEquipment = transform.Find("bt_equipment").GetComponent<HudInput>();
		m_BtUsable = transform.Find("bt_usable").GetComponent<HudInput>();
		m_BtMaterial = transform.Find("bt_material").GetComponent<HudInput>();

		m_arButton = new List<HudInput>();
		m_arButton.Add(m_BtEquipment);
		m_arButton.Add(m_BtUsable);
		m_arButton.Add(m_BtMaterial);

		m_BtSort.SetMouseUpCallback(OnSortClick);
		m_BtEquipment.SetMouseUpCallback(OnItemTabClick);
		m_BtUsable.SetMouseUpCallback(OnItemTabClick);
		m_BtMaterial.SetMouseUpCallback(OnItemTabClick);

		//Sort DLG
		m_SortDLG = transform.Find("sort_list_hero").GetComponent<SortDialog>();
		m_SortDLG.gameObject.SetActive(false);
		m_SortDLG.m_acCBSort = OnSortSelected;

		m_arItems = new List<GameItemData> ();
		m_nCurrentItemType = ItemType.Equipment;
		InitItemWithType(m_nCurrentItemType);

		UpdateUIButton((int)m_nCurrentItemType);

		m_nNumColInRow = 6;
		m_fOffsetX = 0.1f;
		m_fOffsetY = 0.1f;
		
		//Init
		InitItem(true);
	}

	/// <summary>
	/// Appends the items of the given category whose ID is not in PlayerData.s_LibItmDbl. Callers
	/// must therefore clear m_arItems first, as UpdateItemDisplayWithType does.
	/// </summary>
	private void InitItemWithType(ItemType nType)
	{
        GameItemData[] arItmList = HeroDataBase.AllItems();

		if (nType == ItemType.Equipment)
		{
			for (int i=0; i<arItmList.Length; i++)
			{
                GameItemData itmCrrnt = arItmList[i];
				if (PlayerData.s_LibItmDbl.Contains((int)itmCrrnt.ID)) continue;
				if (itmCrrnt.IsEquipment())
				{
					m_arItems.Add(itmCrrnt);
				}
			}
		}
		else if (nType == ItemType.Usable)
		{
			for (int i=0; i<arItmList.Length; i++)
			{
				GameItemData itmCrrnt = arItmList[i];
				if (PlayerData.s_LibItmDbl.Contains((int)itmCrrnt.ID)) continue;
				if (itmCrrnt.IsUsable())
				{
					m_arItems.Add(itmCrrnt);
				}
			}
		}
		else if (nType == ItemType.Material)
		{
			for (int i=0; i<arItmList.Length; i++)
			{
				GameItemData itmCrrnt = arItmList[i];
				if (PlayerData.s_LibItmDbl.Contains((int)itmCrrnt.ID)) continue;
				if (itmCrrnt.IsMaterial())
				{
					m_arItems.Add(itmCrrnt);
				}
			}
		}

        m_nDataCount = m_arItems.Count;

        // Orders by star count ascending. At equal stars, equipment of the same EQType goes by
        // name, "weaponshield" comes before other types and "accessory" after them, and
        // non-equipment goes by name.
        m_arItems.Sort(delegate (GameItemData o1, GameItemData o2) 
        {
            if (o1.Star() - o2.Star() == 0)
            {
                if (o1.IsEquipment())
                {
                    if (o1.EQType.Equals(o2.EQType))
                    {
						return o1.Name.CompareTo(o2.Name);
                    }
                    else if (o1.EQType.Equals("weaponshield"))
                    {
                        return -1;
                    }
                    else if (o1.EQType.Equals("accessory"))
                    {
                        return 1;
                    }
                    else if (o2.EQType.Equals("weaponshield"))
                    {
                        return 1;
                    }
                    else if (o2.EQType.Equals("accessory"))
                    {
                        return -1;
                    }
                }
                else
                {
					return o1.Name.CompareTo(o2.Name);
                }
            }

            return o1.Star() - o2.Star();
        });
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// ItemIds outside 0 to m_nDataCount - 1 hide their slot instead of indexing past the list.
		if ((goList.ItemId >= m_nDataCount) || (goList.ItemId < 0))
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);

			LibItemItem goli = goList.GetComponent<LibItemItem>();
			HudInput hud = goList.GetComponent<HudInput>();

			goli.UpdateItem(m_arItems[goList.ItemId]);
			hud.m_Drag = m_Drag;
			hud.SetMouseUpCallback(OnItemClick);
		}
	}

	private void OnItemClick(GameObject go)
	{
		int iItemIdx = go.GetComponent<GameListItem>().ItemId;
		// The dialog is built from a prefab and filled at once, and its own back button destroys
		// it.
		GameObject goDetail = (GameObject)GameObject.Instantiate(Resources.Load("UI/library/libItemDetail"));
		
		m_libItemDLG = goDetail.GetComponent<LibItemDetailDialog>();
		m_libItemDLG.SetItemData(m_arItems[iItemIdx]);
	}

	/// <summary>
	/// Dragging is off while the detail dialog exists. After the dialog destroys itself, Unity's
	/// null check on the stale reference turns dragging back on.
	/// </summary>
	void Update()
	{
		if (m_libItemDLG != null)
		{
			m_Drag.bProcess = false;
		}
		else
		{
			m_Drag.bProcess = true;
		}
	}

	public override GameObject GetListItem()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("UI/Library/lib_item_card"));
		return go;
	}

	private void OnSortClick(GameObject go)
	{
		m_SortDLG.gameObject.SetActive(true);
	}

	private void OnItemTabClick(GameObject go)
	{
		if(go == m_BtEquipment.gameObject)
		{
			m_nCurrentItemType = ItemType.Equipment;
		}
		else if( go == m_BtUsable.gameObject )
		{
			m_nCurrentItemType = ItemType.Usable;
		}
		else if( go == m_BtMaterial.gameObject )
		{
			m_nCurrentItemType = ItemType.Material;
		}

		UpdateUIButton((int)m_nCurrentItemType);
		UpdateItemDisplayWithType(m_nCurrentItemType);
	}

	private void OnSortSelected(string strTypeSort)
	{
		char[] sep = { '_' };
		// The suffix after the last underscore only relabels the button, so "sort_name" becomes
		// "Sort : NAME". The item order stays as InitItemWithType sorted it.
		string[] words = strTypeSort.Split(sep);

		UpdateSortBTN(words[words.Length -1]);
	}

	private void UpdateSortBTN(string strTypeSort)
	{
		m_BtSort.GetComponentInChildren<TypogenicText>().Text = "Sort : " + strTypeSort.ToUpper();
	}

	/// <summary>
	/// The tab buttons were added in ItemType order, so the enum value is the button index. The
	/// selected tab gets full alpha and the rest take GameUtil.colorDisable's alpha.
	/// </summary>
	private void UpdateUIButton(int selectedButton)
	{
		TypogenicText btText = null;
		Color color = Color.white;
		for (int i = 0; i < m_arButton.Count; i++)
		{
			btText = m_arButton[i].transform.GetComponentInChildren<TypogenicText>();
			color = btText.ColorTopLeft;
			
			if(selectedButton != i)
			{
				color.a = GameUtil.colorDisable.a;
				btText.ColorTopLeft = color;
			}
			else
			{
				color.a = 1.0f;
				btText.ColorTopLeft = color;
			}
		}
	}

	private void UpdateItemDisplayWithType(ItemType nType)
	{
		m_arItems.Clear();
		InitItemWithType(nType);
		InitItem(true);
	}
}
