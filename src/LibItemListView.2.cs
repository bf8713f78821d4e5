/*
 * Drives the item tab of the library as a grid list. It gathers items of the current type
 * (equipment, usable or material) from HeroDataBase, drops IDs listed in PlayerData.s_LibItmDbl,
 * sorts them, and binds them to cards through the GameListView overrides SubStart, UpdateListItem
 * and GetListItem. m_arItems and m_nDataCount are the shared state, indexed by each card's ItemId.
 * Clicking a card opens LibItemDetailDialog, and while that dialog exists Update stops the list
 * from dragging. Tab buttons rebuild the list, and a sort choice only relabels the sort button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class LibItemListView : GameListView
{
    public LibItemListView()
    {
    }

    protected override void SubStart()
    {
        m_BtSort = transform.Find("bt_sort").GetComponent<HudInput>();
        m_BtEquipment = transform.Find("bt_equipment").GetComponent<HudInput>();
        m_BtUsable = transform.Find("bt_usable").GetComponent<HudInput>();
        m_BtMaterial = transform.Find("bt_material").GetComponent<HudInput>();

        // The order here (equipment, usable, material) must match ItemType's integer values,
        // because UpdateUIButton receives (int)m_nCurrentItemType as the index of the button to
        // highlight.
        m_arButton = new List<HudInput>();
        m_arButton.Add(m_BtEquipment);
        m_arButton.Add(m_BtUsable);
        m_arButton.Add(m_BtMaterial);

        // Handler
        m_BtSort.SetMouseUpCallback(OnSortClick);
        m_BtEquipment.SetMouseUpCallback(OnItemTabClick);
        m_BtUsable.SetMouseUpCallback(OnItemTabClick);
        m_BtMaterial.SetMouseUpCallback(OnItemTabClick);

        m_SortDLG = transform.Find("sort_list_hero").GetComponent<SortDialog>();
        m_SortDLG.gameObject.SetActive(false);
        // The sort dialog starts hidden and reports the chosen sort tag through OnSortSelected.
        m_SortDLG.m_acCBSort = OnSortSelected;

        m_arItems = new List<GameItemData>();

        // Current Page is equipment.
        m_nCurrentItemType = ItemType.Equipment;
        InitItemWithType(m_nCurrentItemType);
        UpdateUIButton((int) m_nCurrentItemType);

        // The layout values are set before InitItem(true), which builds the grid with them: six
        // columns with 0.1 offsets on both axes.
        m_nNumColInRow = 6;
        m_fOffsetX = .1f;
        m_fOffsetY = .1f;

        InitItem(true);
    }

    private void InitItemWithType( ItemType nType )
    {

        // Items are appended to m_arItems, never replaced, so a caller must clear the list first,
        // as UpdateItemDisplayWithType does.
        GameItemData[] allItems = HeroDataBase.AllItems();

        if (nType == ItemType.Equipment)
        {
            for (int i = 0; i < allItems.Length; i++)
            {
                GameItemData gameItemData = allItems[i];
                // item with ID $ID should not appear db.
                if (PlayerData.s_LibItmDbl.Contains((int)gameItemData.ID))
                {
                    continue;
                }

                if (gameItemData.IsEquipment())
                {
                    m_arItems.Add(gameItemData);
                }
            }
        }
        else if (nType == ItemType.Usable)
        {
            for (int i = 0; i < allItems.Length; i++)
            {
                GameItemData gameItemData = allItems[i];
                // item with ID $ID should not appear db.
                if (PlayerData.s_LibItmDbl.Contains((int) gameItemData.ID))
                {
                    continue;
                }

                if ( gameItemData.IsUsable() )
                {
                    m_arItems.Add(gameItemData);
                }
            }
        }
        else if (nType == ItemType.Material)
        {
            for (int i = 0; i < allItems.Length; i++)
            {
                GameItemData gameItemData = allItems[i];
                // item with ID $ID should not appear db.
                if (PlayerData.s_LibItmDbl.Contains((int)gameItemData.ID))
                {
                    continue;
                }

                if ( gameItemData.IsMaterial())
                {
                    m_arItems.Add(gameItemData);
                }
            }
        }

        // m_nDataCount bounds the ItemId range that UpdateListItem will bind.
        m_nDataCount = m_arItems.Count;

        // Sort items.
        m_arItems.Sort(SortByRank);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Cards whose ItemId falls outside 0..m_nDataCount-1 are hidden, so the view can hold more
        // cards than there are items.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
            LibItemItem goLibItem = goList.GetComponent<LibItemItem>();
            HudInput btn = goList.GetComponent<HudInput>();

            goLibItem.UpdateItem(m_arItems[goList.ItemId]);
            // The card's button shares the list's drag state, which Update switches off while a
            // detail dialog is open.
            btn.m_Drag = this.m_Drag;
            btn.SetMouseUpCallback(OnItemClick);
        }
    }

    private void OnItemClick( GameObject go )
    {
        int itemid = go.GetComponent<GameListItem>().ItemId;

        // The detail prefab is loaded from Resources on every click, and its dialog is kept in
        // m_libItemDLG for the drag check in Update.
        GameObject libItemDetail = (GameObject) GameObject.Instantiate(Resources.Load("UI/library/libItemDetail"));
        m_libItemDLG = libItemDetail.GetComponent<LibItemDetailDialog>();

        m_libItemDLG.SetItemData( m_arItems[itemid] );
    }

    void Update()
    {
        // Dragging stays off while the detail dialog exists. Once the dialog destroys itself,
        // Unity's overloaded null check treats it as null and dragging resumes.
        if ( m_libItemDLG != null )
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
        GameObject go;
        go = GameObject.Instantiate((GameObject)Resources.Load("UI/Library/lib_item_card")) as GameObject;
        
        return go;
    }
    
    private void OnSortClick(GameObject go)
    {
        m_SortDLG.gameObject.SetActive(true);
    }

    private void OnItemTabClick(GameObject go)
    {
        if (go == m_BtEquipment.gameObject)
        {
            m_nCurrentItemType = ItemType.Equipment;
        }
        else if (go == m_BtUsable.gameObject)
        {
            m_nCurrentItemType = ItemType.Usable;
        }
        else if (go == m_BtMaterial.gameObject)
        {
            m_nCurrentItemType = ItemType.Material;
        }

        UpdateUIButton((int) m_nCurrentItemType);
        UpdateItemDisplayWithType(m_nCurrentItemType);
    }

    private void OnSortSelected(string strTypeSort)
    {
        // The last underscore-separated part becomes the label. For example, a tag such as
        // sort_star shows as "Sort : STAR", and a tag with no underscore is used whole.
        char[] delimiterChars = { '_' };
        // Only the last part of the sort tag is shown
        string[] words = strTypeSort.Split(delimiterChars);
        UpdateSortBTN(words[words.Length - 1]);
    }

    private void UpdateSortBTN(string strTypeSort)
    {
        m_BtSort.GetComponentInChildren<TypogenicText>().Text = "Sort : " + strTypeSort.ToUpper();
    }

    private void UpdateUIButton(int selectedButton)
    {
        TypogenicText btText = null;
        Color textColor = Color.white;

        for (int i = 0; i < m_arButton.Count; i++)
        {
            btText = m_arButton[i].transform.GetComponentInChildren<TypogenicText>();
            // Only the text's bottom-left colour changes. Its RGB is kept and only the alpha
            // follows the selection: colorNotSelected's alpha for other tabs and 1 for the chosen
            // tab.
            textColor = btText.ColorBottomLeft;

            if (selectedButton != i)
            {
                GameUtil.UpdateBtnSelected(m_arButton[i], GameUtil.colorNotSelected);

                textColor.a = GameUtil.colorNotSelected.a;
                btText.ColorBottomLeft = textColor;
            }
            else 
            {
                GameUtil.UpdateBtnSelected(m_arButton[selectedButton], Color.white);

                textColor.a = 1;
                btText.ColorBottomLeft = textColor;
            }
        }
    }

    private void UpdateItemDisplayWithType( ItemType itemType )
    {
        // Clearing is needed because InitItemWithType appends. Without it, the new tab's items
        // would be added after the old tab's items.
        m_arItems.Clear();
        InitItemWithType(itemType);
        
        // Don't calculate the item count .it is already caculated, if not need, use (GameListView.InitItem)
        InitItem(true);
    }

    private static int SortByRank(GameItemData o1, GameItemData o2)
    {
        // Lower star counts sort first; for example, 2 stars against 5 returns -3. At equal stars,
        // non-equipment items and equipment of the same type sort by name. For differing equipment
        // types, weaponshield goes first and accessory last, and any other pair of types falls
        // through to the star difference, 0, leaving them tied. Only o1's category is checked,
        // which relies on each list holding a single item type.
        if ((o1.Star() - o2.Star()) == 0)
        {
            if (o1.IsEquipment())
            {
                if (o1.EQType.Equals(o2.EQType))
                {
                    // order of names.
                    return o1.Name.CompareTo(o2.Name);
                }
                else
                {    // order of Type
                    if (o1.EQType.Equals("weaponshield"))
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
            }
            else
            {
                return o1.Name.CompareTo(o2.Name);
            }
        }

        return o1.Star() - o2.Star();
    
    }

}
