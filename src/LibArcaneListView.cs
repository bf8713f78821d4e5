/*
 * Lists every arcane card in a scrolling grid and opens a detail popup when a card is tapped.
 * SubStart copies all cards from the hero database into a list, then waits for the "arcane" asset
 * bundle before building the grid. The base GameListView calls UpdateListItem with an ItemId that
 * indexes the cached list. While a detail popup exists, Update turns list dragging off, and
 * OnDestroy unloads the bundle. The sort dialog only relabels the sort button here.
 */
using System.Collections.Generic;
using UnityEngine;

public class LibArcaneListView : GameListView
{
    enum ItemType
    {
        Equipment,
        Usable,
        Material
    }



    private SortDialog m_SortDLG;

    private HudInput m_BtSort;

    private ItemType m_nCurrentItemType;

    private List<ArcaneCardData> m_listCanUseArcane;
    private List<HudInput> m_arButton;

    private LibArcaneDetailDialog m_libArcaneDLG;


    protected override void SubStart()
    {
        m_BtSort = transform.Find("bt_sort").GetComponent<HudInput>();
        m_arButton = new List<HudInput>();
        m_BtSort.SetMouseUpCallback(OnSortClick);

        m_SortDLG = transform.Find("sort_list_hero").GetComponent<SortDialog>();
        m_SortDLG.gameObject.SetActive(false);
        // The sort dialog reports its chosen key through this callback, which is handled by
        // OnSortSelected.
        m_SortDLG.m_acCBSort = OnSortSelected;

        m_listCanUseArcane = new List<ArcaneCardData>();
        // m_nDataCount also sets how many item IDs are valid, which UpdateListItem checks.
        m_nDataCount = HeroDataBase.get().NumArcane();
        for (int i = 0; i < m_nDataCount; i++)
        {
            ArcaneCardData ace = HeroDataBase.get().Arcane(i);
            m_listCanUseArcane.Add(ace);
        }
        m_nCurrentItemType = ItemType.Equipment;
        StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("arcane", OnPrepareArcaneAssetFinish));
        
    }

    void OnPrepareArcaneAssetFinish()
    {
        // Sets the grid to 7 columns with 0.1 spacing; InitItem runs only after the bundle is
        // ready.
        m_nNumColInRow = 7;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;
        InitItem(true);

    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Slots whose ID is negative or past the last card are hidden instead of filled; with 20
        // cards, an item with ItemId 20 is hidden.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
            ArcaneListItem iv = goList.GetComponent<ArcaneListItem>();

            
            HudInput hi = goList.GetComponent<HudInput>();
            iv.SetData(m_listCanUseArcane[goList.ItemId],true,true);
            hi.m_Drag = m_Drag;
            hi.SetMouseUpCallback(OnArcaneClick);
        }
    }


    private void OnArcaneClick(GameObject go)
    {
        int nCID = go.GetComponent<GameListItem>().ItemId;

        GameObject goLibArcaneDetail = (GameObject)Instantiate(Resources.Load("UI/library/libArcaneDetail"));
        m_libArcaneDLG = goLibArcaneDetail.GetComponent<LibArcaneDetailDialog>();
        m_libArcaneDLG.SetArcaneCardData(m_listCanUseArcane[nCID]);

    }

    void Update()
    {

        // Nothing is toggled until the asset bundle loader reports that it is ready.
        if (!ABLoader.IsReady())
        {
            return;
        }

        // This relies on Unity's overloaded null test: after the popup is destroyed the reference
        // reads as null even though it was never cleared, so dragging resumes.
        if (m_libArcaneDLG != null)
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
        GameObject goShopList = Instantiate(Resources.Load("UI/arcane/arcane_card") as GameObject);
        return goShopList;
    }


    void OnSortClick(GameObject go)
    {
        m_SortDLG.gameObject.SetActive(true);

    }



    void OnItemTabClick(GameObject go)
    {
        UpdateUIButton((int)m_nCurrentItemType);
        
    }

    

    void OnSortSelected(string strTypeSort)
    {
        // Keeps only the text after the last underscore, so "sort_by_rank" becomes "rank" and is
        // shown as "Sort : RANK"; a key with no underscore is used whole.
        string[] strs = strTypeSort.Split('_');
        UpdateSortBTN(strs[strs.Length - 1]);

    }

    void UpdateSortBTN(string strTypeSort)
    {
        m_BtSort.GetComponentInChildren<TypogenicText>().Text = "Sort : " + strTypeSort.ToUpper();
    }


    void UpdateUIButton(int selectedButton)
    {
        // The selected button is tinted white and every other one gets the not-selected color.
        GameUtil.UpdateBtnSelected(m_arButton[selectedButton], Color.white);
        for (int i = 0; i < m_arButton.Count; i++)
        {
            if (selectedButton != i)
            {
                GameUtil.UpdateBtnSelected(m_arButton[i], GameUtil.colorNotSelected);
            }
        }
    }

    void UpdateItemDisplayWithType(ItemType nType)
    {
        InitItem(true);
    }

    private static int SortByRank(GameItemData o1, GameItemData o2)
    {
        // Orders by star count, ascending. With equal stars and an equipment first item, items of
        // the same EQType sort by name, "weaponshield" sorts before other types and "accessory"
        // after them, and two different other types return 0. With equal stars and a non-equipment
        // first item, sorting is by name.
        if(o1.Star() - o2.Star() == 0)  //rank 같을때
        {
            if (o1.IsEquipment())   //각각 eq 인지
            {
                if (o1.EQType.Equals(o2.EQType))
                {
                    return o1.Name.CompareTo(o2.Name);
                }
                else
                {
                    if (o1.EQType.Equals("weaponshield"))
                    {
                        return -1;
                    }
                    else if (o1.EQType.Equals("accessory"))
                    {
                        return 1;
                    }

                    if (o2.EQType.Equals("weaponshield"))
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


    void OnDestroy()
    {
        // Releases the bundle that SubStart prepared when the list is destroyed.
        ABLoader.Unload("arcane");
    }
}
