/*
 * Builds the library grid of arcane cards. SubStart copies every arcane entry from HeroDataBase
 * into m_listCanUseArcane and starts loading the "arcane" asset bundle. Only when that finishes
 * does OnPrepareArcaneAssetFinish lay out a seven-column grid through the base list view, which
 * then fills cells via GetListItem and UpdateListItem. Clicking a card opens the detail dialog,
 * and Update pauses list dragging while that dialog exists.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class LibArcaneListView : GameListView
{
    public LibArcaneListView()
    {
    }

    protected override void SubStart()
    {
        m_BtSort = transform.Find("bt_sort").GetComponent<HudInput>();
        m_arButton = new List<HudInput>();
        m_BtSort.SetMouseUpCallback(OnSortClick);
        m_SortDLG = transform.Find("sort_list_hero").GetComponent<SortDialog>();
        m_SortDLG.gameObject.SetActive(false);
        m_SortDLG.m_acCBSort = OnSortSelected;

        m_listCanUseArcane = new List<ArcaneCardData>();

        // set data display
        m_nDataCount = HeroDataBase.get().NumArcane();
        for (int i = 0; i < m_nDataCount; i++)
        {
            ArcaneCardData acData = HeroDataBase.get().Arcane(i);
            m_listCanUseArcane.Add(acData);
        }

        m_nCurrentItemType = ItemType.Equipment; // we starts from equipment type
        // Grid setup is deferred to the completion callback so no card is built before the bundle
        // is ready.
        StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("arcane",
          OnPrepareArcaneAssetFinish, null));
    }

    private void OnPrepareArcaneAssetFinish()
    {
        m_nNumColInRow = 7;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;

        base.InitItem(true);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // The grid can hold more cells than entries, so cells whose ItemId falls outside 0 to
        // m_nDataCount-1 are hidden rather than filled.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        goList.gameObject.SetActive(true);

        ArcaneListItem acItem = goList.GetComponent<ArcaneListItem>();
        HudInput buttonInput = goList.GetComponent<HudInput>();

        acItem.SetData(m_listCanUseArcane[goList.ItemId], true, true);
        buttonInput.m_Drag = m_Drag;
        buttonInput.SetMouseUpCallback(OnArcaneClick);
    }

    private void OnArcaneClick(GameObject go)
    {
        // ItemId is used directly as an index into m_listCanUseArcane, the same order used when
        // the cell was filled.
        int nCount = go.GetComponent<GameListItem>().ItemId;
        // load detail dialog
        GameObject go_dlgArcaneDetail = (GameObject)Instantiate(
          Resources.Load("UI/library/libArcaneDetail"));
        m_libArcaneDLG = go_dlgArcaneDetail.GetComponent<LibArcaneDetailDialog>();
        m_libArcaneDLG.SetArcaneCardData(m_listCanUseArcane[nCount]);
    }

    private void Update()
    {
        if (!ABLoader.IsReady()) { return; }

        // check drag
        if (m_libArcaneDLG != null)
        {
            // Dragging is switched off while a detail dialog exists. Once the dialog destroys
            // itself, Unity's overloaded null check makes m_libArcaneDLG compare equal to null,
            // and dragging resumes.
            m_Drag.bProcess = false;
        }
        else
        {
            m_Drag.bProcess = true;
        }
    }

    public override GameObject GetListItem()
    {
        GameObject go_item =
          GameObject.Instantiate((GameObject)Resources.Load("UI/arcane/arcane_card"));
        return go_item;
    }

    private void OnSortClick(GameObject go)
    {
        m_SortDLG.gameObject.SetActive(true);
    }

    private void OnItemTabClick(GameObject go)
    {
        UpdateUIButton((int)m_nCurrentItemType);
    }

    private void OnSortSelected(string strTypeSort)
    {
        // Only the text after the last underscore is shown; for example "sort_rarity" becomes
        // "Sort : RARITY". The list itself is not reordered here.
        string[] _arrayType = strTypeSort.Split(new char[] { '_' });
        UpdateSortBTN(_arrayType[_arrayType.Length - 1]);
    }

    private void UpdateSortBTN(string strTypeSort)
    {
        m_BtSort.GetComponentInChildren<TypogenicText>().Text = "Sort : "
          + strTypeSort.ToUpper();
    }

    private void UpdateUIButton(int selectedButton)
    {
        // selectedButton must be a valid index into m_arButton; that button turns white and every
        // other one gets colorNotSelected.
        GameUtil.UpdateBtnSelected(m_arButton[selectedButton], Color.white);
        for (int i = 0; i < m_arButton.Count; i++)
        {
            if (selectedButton != i)
            {
                GameUtil.UpdateBtnSelected(m_arButton[i], GameUtil.colorNotSelected);
            }
        }
    }

    //update equipment display 
    private void UpdateItemDisplayWithType(ItemType nType)
    {
        base.InitItem(true);
    }

    // call back function to sort by rarity
    private static int SortByRank(GameItemData o1, GameItemData o2)
    {
        // Orders by ascending star count. On a tie, non-equipment compares by name. Equipment of
        // the same EQType compares by name, "weaponshield" sorts before other types and
        // "accessory" after them, so equal stars with o1 weaponshield and o2 accessory returns -1.
        // Two other differing types fall through to the star difference, 0.
        if (o1.Star() - o2.Star() == 0)
        {
            if (o1.IsEquipment())
            {
                if (o1.EQType.Equals(o2.EQType))
                {
                    return o1.Name.CompareTo(o2.Name);
                }
                if (o1.EQType.Equals("weaponshield"))
                {
                    return -1;
                }
                if (o1.EQType.Equals("accessory"))
                {
                    return 1;
                }
                if (o2.EQType.Equals("weaponshield"))
                {
                    return 1;
                }
                if (o2.EQType.Equals("accessory"))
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
    }

    private void OnDestroy()
    {
        // Releases the "arcane" bundle loaded in SubStart when the list is destroyed.
        ABLoader.Unload("arcane", true);
    }
}
