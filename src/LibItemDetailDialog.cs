/*
 * Fills a detail popup for one item with its icon, its attribute text, the materials needed to
 * craft it and the item sets it belongs to. SetItemData must run first, because it finds the child
 * objects and wires the buttons that RefreshList and the paging callbacks use. The back button
 * destroys the popup. The arrows page through the sets by moving m_iCurrentSetShow and calling
 * RefreshList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LibItemDetailDialog : MonoBehaviour
{
    int m_iCurrentSetShow = 0;

    GameObject m_gBackArrow;
    GameObject m_gNextArrow;

    List<ItemSetData> m_lItemSetDataList;
    Transform tfItemSetItemIcon;
    TypogenicText textItemSetStatusDetail;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetItemData(GameItemData acData)
	{
		transform.Find ("item_icon_show").GetComponent<IconGameItemData>().SetGameItemData(acData, 0, true, false);
		transform.Find ("backButton").GetComponent<HudInput>().SetMouseUpCallback(OnButtonClick);
		int iNumMaterial = acData.GetNumItemToCraft();
		Transform tfObj = null;
		TypogenicText ttStatus = transform.Find ("status_show/text_status_detail").GetComponent<TypogenicText>();

		ttStatus.Text = acData.GetAttributeShowValue(true, true);

		if (iNumMaterial > 0)
		{
			transform.Find("craft_show/text_cannot_craft").gameObject.SetActive(false);

			// More than four materials picks the five-slot layout, otherwise the four-slot one,
			// and slots past the material count are hidden. With no materials, neither layout is
			// switched on here.
			if (iNumMaterial > 4)
			{
				tfObj = transform.Find("craft_show/show_5");
			}
			else
			{
				tfObj = transform.Find("craft_show/show_4");
			}

			tfObj.gameObject.SetActive(true);

			for(int i=0; i<tfObj.childCount; i++)
			{
				if (i < iNumMaterial)
				{
					tfObj.GetChild(i).gameObject.SetActive(true);
					IconGameItemData igid = tfObj.GetChild(i).GetComponent<IconGameItemData>();
					igid.SetGameItemData(acData.GetItemCraftByIDX(i), acData.GetNumItemUseToCraft(i), true, true);
				}
				else
				{
					tfObj.GetChild(i).gameObject.SetActive(false);
				}
			}
		}

		m_iCurrentSetShow = 0;
		m_lItemSetDataList = HeroDataBase.get().CheckUseItemSet(acData);
		
		m_gBackArrow = transform.Find ("item_set_show/backArrow").gameObject;
		m_gBackArrow.GetComponent<HudInput>().SetMouseUpCallback(OnButtonBackItemSet);
		m_gNextArrow = transform.Find ("item_set_show/nextArrow").gameObject;
		m_gNextArrow.GetComponent<HudInput>().SetMouseUpCallback(OnButtonNextItemSet);
		
		// A null or empty set list hides the whole set section, and RefreshList is never called.
		if (m_lItemSetDataList != null && m_lItemSetDataList.Count > 0)
		{
			transform.Find("item_set_show").gameObject.SetActive(true);
			
			textItemSetStatusDetail = transform.Find ("item_set_show/text_status_detail").GetComponent<TypogenicText>();
			tfItemSetItemIcon = transform.Find ("item_set_show/item_set_item_icon");
			
			RefreshList();
		}
		else
		{
			transform.Find("item_set_show").gameObject.SetActive(false);
		}
	}

	void OnButtonClick(GameObject go)
	{
		Destroy (gameObject);
	}

	void OnButtonNextItemSet(GameObject go) {
		m_iCurrentSetShow++;
		RefreshList();
	}
	
	void OnButtonBackItemSet(GameObject go) {
		m_iCurrentSetShow--;
		RefreshList();
	}

	/// <summary>
	/// Clamps m_iCurrentSetShow into range and shows only the arrows that can move. With three
	/// sets, index 2 shows just the back arrow and index 0 just the next arrow, and fewer than two
	/// sets hides both. It then shows the chosen set's description and one icon per item, hiding
	/// spare icon slots.
	/// </summary>
	void RefreshList() {
		if (m_lItemSetDataList.Count < 2) {
			m_gBackArrow.SetActive(false);
			m_gNextArrow.SetActive(false);
		} else if (m_iCurrentSetShow <= 0) {
			m_iCurrentSetShow = 0;
			m_gNextArrow.SetActive(true);
			m_gBackArrow.SetActive(false);			
		} else if (m_iCurrentSetShow >= m_lItemSetDataList.Count - 1) {
			m_iCurrentSetShow = m_lItemSetDataList.Count - 1;
			m_gNextArrow.SetActive(false);
			m_gBackArrow.SetActive(true);			
		} else {
			m_gNextArrow.SetActive(true);
			m_gBackArrow.SetActive(true);						
		}
		
		ItemSetData itemSetData = m_lItemSetDataList[m_iCurrentSetShow];
		
		int iNumItemInSet = itemSetData.GetNumItemInSet();

		textItemSetStatusDetail.Text = itemSetData.Desc;
		
		for(int i=0; i<tfItemSetItemIcon.childCount; i++) {
			if (i < iNumItemInSet) {
				tfItemSetItemIcon.GetChild(i).gameObject.SetActive(true);
				IconGameItemData igid = tfItemSetItemIcon.GetChild(i).GetComponent<IconGameItemData>();
				igid.SetGameItemData(HeroDataBase.Item(itemSetData.GetItemInsetByIndex(i)), 0, false, false);
			}
			else {
				tfItemSetItemIcon.GetChild(i).gameObject.SetActive(false);
			}
		}
	}
}
