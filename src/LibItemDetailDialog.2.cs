/*
 * Fills a detail dialog for one game item: its icon, attribute text, the ingredients used to craft
 * it, and the item sets it belongs to, with back and next arrows to page through those sets.
 * SetItemData must run first, because it caches the set list, the arrow objects and the set
 * widgets that RefreshList and the arrow handlers read. m_iCurrentSetShow is the page index that
 * these methods share. The back button destroys the dialog's own GameObject.
 */
using System;
using UnityEngine;

public partial class LibItemDetailDialog : MonoBehaviour {


    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void SetItemData( GameItemData acData )
    {
        transform.Find("item_icon_show").GetComponent<IconGameItemData>().SetGameItemData(acData, 0, true, false);
        transform.Find("backButton").GetComponent<HudInput>().SetMouseUpCallback( OnButtonClick );

        // status shown.
        int numOfCraft = acData.GetNumItemToCraft();
        Transform showCraft = null;
        TypogenicText statusDetail = transform.Find("status_show/text_status_detail").GetComponent<TypogenicText>();
        statusDetail.Text = acData.GetAttributeShowValue(true, true);
        //hide or show
        if (numOfCraft > 0)
        {
            transform.Find("craft_show/text_cannot_craft").gameObject.SetActive(false);
            // More than four ingredients switch to the show_5 layout, and one to four use show_4.
            // When numOfCraft is 0, neither layout nor text_cannot_craft is touched, so whatever
            // state the prefab has is what shows.
            if (numOfCraft > 4)
            {
                showCraft = transform.Find("craft_show/show_5");
            }
            else
            {
                showCraft = transform.Find("craft_show/show_4");
            }
            showCraft.gameObject.SetActive(true);
            for (int i = 0; i < showCraft.childCount; i++)
            {
                // Slots past the ingredient count are hidden. For example, 3 ingredients in show_4
                // fill children 0 to 2 and hide the rest. The second argument passes the quantity
                // of that ingredient used for crafting.
                if (i < numOfCraft)
                {
                    showCraft.GetChild(i).gameObject.SetActive(true);
                    IconGameItemData setCraft = showCraft.GetChild(i).GetComponent<IconGameItemData>();
                    setCraft.SetGameItemData(acData.GetItemCraftByIDX(i), acData.GetNumItemUseToCraft(i), true, true);
                }
                else {
                    showCraft.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        // item set
        m_iCurrentSetShow = 0;
        // The page index was reset to 0 just above, so each item opened here starts at its first
        // set. A null or empty set list hides the whole item_set_show section.
        m_lItemSetDataList = HeroDataBase.get().CheckUseItemSet(acData);
        m_gBackArrow = transform.Find("item_set_show/backArrow").gameObject;
        m_gBackArrow.GetComponent<HudInput>().SetMouseUpCallback(OnButtonBackItemSet);
        m_gNextArrow = transform.Find("item_set_show/nextArrow").gameObject;
        m_gNextArrow.GetComponent<HudInput>().SetMouseUpCallback(OnButtonNextItemSet);
        if ( m_lItemSetDataList != null && m_lItemSetDataList.Count > 0 ){
            transform.Find("item_set_show").gameObject.SetActive(true);

            // These two widgets are looked up only when there is at least one set, which is the
            // only case in which RefreshList runs.
            textItemSetStatusDetail = transform.Find("item_set_show/text_status_detail").GetComponent<TypogenicText>();
            tfItemSetItemIcon = transform.Find("item_set_show/item_set_item_icon");

            RefreshList();
        }
        else {
            transform.Find("item_set_show").gameObject.SetActive(false);
        }

    }

    private void OnButtonClick(GameObject go)
    {
        // After the destroy, LibItemListView's m_libItemDLG compares equal to null under Unity's
        // object equality, which turns list dragging back on there.
        UnityEngine.Object.Destroy(this.gameObject);
    }

    private void OnButtonNextItemSet( GameObject go )
    {
        m_iCurrentSetShow++;
        RefreshList();
    }

    private void OnButtonBackItemSet( GameObject go )
    {
        m_iCurrentSetShow--;
        RefreshList();
    }

    private void RefreshList()
    {
        // With fewer than two sets there is nothing to page, so both arrows hide. Otherwise the
        // index is clamped into 0..Count-1 and the arrow pointing past an end hides. With 3 sets,
        // pressing next at index 2 makes it 3, which is clamped back to 2 with only the back arrow
        // showing.
        if (m_lItemSetDataList.Count < 2)
        {
            m_gBackArrow.SetActive(false);
            m_gNextArrow.SetActive(false);
        }
        else if (m_iCurrentSetShow <= 0)
        {
            m_iCurrentSetShow = 0;
            m_gNextArrow.SetActive(true);
            m_gBackArrow.SetActive(false);
        }
        else if (m_iCurrentSetShow >= m_lItemSetDataList.Count - 1)
        {
            m_iCurrentSetShow = m_lItemSetDataList.Count - 1;
            m_gNextArrow.SetActive(false);
            m_gBackArrow.SetActive(true);
        }
        else
        {
            m_gNextArrow.SetActive(true);
            m_gBackArrow.SetActive(true);
        }

        ItemSetData itemSetData = m_lItemSetDataList[m_iCurrentSetShow];
        int numItemInSet = itemSetData.GetNumItemInSet();

        textItemSetStatusDetail.Text = itemSetData.Desc;

        // Icon slots beyond the set's item count are hidden. Each shown slot resolves its item by
        // ID through HeroDataBase.Item.
        for (int i = 0; i < tfItemSetItemIcon.childCount; i++)
        {
            if (i < numItemInSet) 
            {
                tfItemSetItemIcon.GetChild(i).gameObject.SetActive(true);
                IconGameItemData details = tfItemSetItemIcon.GetChild(i).GetComponent<IconGameItemData>();
                details.SetGameItemData(HeroDataBase.Item(itemSetData.GetItemInsetByIndex(i)), 0, false, false);
            }
            else {
                tfItemSetItemIcon.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
