/*
 * Shows the guild's item inventory as a grid of four icons per row, sorted by a chosen key, and
 * lets guild members select an item to sell or buy more slots. CheckUpdateGuildMaterialInfo stores
 * the inventory and an owner callback, then waits for SubStart before rebuilding through
 * UpdateGuildBonusSlot. That rebuild reads the slot list, rebuilds the sorted index list,
 * refreshes the used/max counter and re-inits the grid. m_arrItemShownId maps each grid position
 * to an index into m_MainItemSlot, and the selection is stored as that underlying index. After a
 * sale or slot purchase, RefreshGuildItemSlot caches the server's JSON, hands it to the owner
 * callback and reloads the inventory from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class GuildMaterialBox : GameListView
{
    /// <summary>
    /// Set as the last step of SubStart; both coroutines poll it so the grid is never rebuilt
    /// before the UI references below have been looked up.
    /// </summary>
    private bool m_bSubStartDone = false;
    /// <summary>
    /// Sort key copied into every SortAble. OnSortSelected keeps only the text after the last
    /// underscore, so a choice such as "sort_name" stores "name".
    /// </summary>
    private string m_strSortType = "index";
    private HudInput m_BtSort;
    private SortDialog m_SortDLGITEMMAT;

    private System.Action<JsonData, JsonData> m_CBSendGuildInfoInv;
    private GuildItemInvetoryData m_GuildItemInvetory;
    private TypogenicText m_textNumGuildInventory;
    /// <summary>
    /// Used plus max slot count last drawn; UpdateGuildItemSlot compares against it to skip
    /// redrawing the counter unless forced.
    /// </summary>
    private int m_nSumGuildItemSlot;
    private HudInput m_BtBuyGuildItemSlot;
    private GameObject m_gSellDetail;
    private HudInput m_BtSellDetailClose;
    private HudInput m_BtSellDetailSell;
    private TypogenicText m_textSellPrice;
    /// <summary>
    /// Sorted entries whose id is an index into m_MainItemSlot; a list item's ItemId is a position
    /// in this list.
    /// </summary>
    private List<SortAble> m_arrItemShownId;
    private List<GuildItemSlot> m_MainItemSlot;
    private int m_nGuildId = -1;
    /// <summary>
    /// Index into m_MainItemSlot of the selected item, or -1 when nothing is selected.
    /// </summary>
    private int m_nItemIdSeleted = -1;
    /// <summary>
    /// Latest guild item and guild info JSON from server responses; CheckGetGuildItemListChange
    /// reloads the inventory from them.
    /// </summary>
    private JsonData m_jsGuildItem = null;
    private JsonData m_jsGuildInfo = null;

    protected override void SubStart()
    {
        m_BtSort = transform.Find("bt_sort").GetComponent<HudInput>();
        m_BtSort.SetMouseUpCallback(OnSortBT);

        m_SortDLGITEMMAT = transform.Find("sort_list_usable_material").GetComponent<SortDialog>();
        m_SortDLGITEMMAT.gameObject.SetActive(false);
        m_SortDLGITEMMAT.m_acCBSort = OnSortSelected;
        m_BtBuyGuildItemSlot = transform.Find("text_numitem/bt_buy_itemslot").GetComponent<HudInput>();
        // Members whose guild position is 0 get a dimmed plus icon; OnBuyGuildSlot and CBItemClick
        // also ignore their clicks.
        if(GamePlay.data.Player.MyGuildPos == 0)
        {
            GameObject gIcon = transform.Find("text_numitem/bt_plus").gameObject;
            GameUtil.UpdateBtnSelected(gIcon, new Color(0.6f,0.6f,0.6f,0.6f), false);
        }
        m_BtBuyGuildItemSlot.SetMouseUpCallback(OnBuyGuildSlot);
        m_textNumGuildInventory = transform.Find("text_numitem").GetComponent<TypogenicText>();
        m_BtSellDetailClose = transform.Find("sell_detail/bt_close").GetComponent<HudInput>();
        m_BtSellDetailClose.SetMouseUpCallback(OnSellDetailCloseBT);
        m_BtSellDetailSell = transform.Find("sell_detail/bt_multisell_sell").GetComponent<HudInput>();
        m_BtSellDetailSell.SetMouseUpCallback(OnSellDetailSellBT);
        m_textSellPrice = transform.Find("sell_detail/text_price").GetComponent<TypogenicText>();
        m_textSellPrice.Text = string.Empty;
        m_gSellDetail = transform.Find("sell_detail").gameObject;
        m_gSellDetail.SetActive(false);
        UpdateSortType("index");
        m_bSubStartDone = true;
    }
    public override void UpdateListItem(GameListItem goList)
    {
        // Pooled list items past the data count are hidden rather than destroyed.
        if(goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        goList.gameObject.SetActive(true);
        // Grid position goes through the sorted list to the real slot; if sorting puts slot 3
        // first, ItemId 0 shows m_MainItemSlot[3].
        int nRealIndex = m_arrItemShownId[goList.ItemId].id;
        GuildItemIcon gbII = goList.GetComponent<GuildItemIcon>();
        gbII.Init(m_MainItemSlot[nRealIndex]);
        gbII.Btn.SetMouseUpCallback(CBItemClick);
        gbII.SetSelectedColor(Color.white);
        // Highlight is keyed to the underlying slot index, so it stays on the right item whichever
        // list item ends up showing it.
        if(m_nItemIdSeleted == nRealIndex)
        {
            gbII.m_bSelected = true;
        }
        else
        {
            gbII.m_bSelected = false;
        }
    }
    public override GameObject GetListItem()
    {
        GameObject goIcon = (GameObject) Instantiate(Resources.Load("UI/guild/GuilditemIcon"));
        return goIcon;
    }
    void Update ()
    {
    }
    public void CheckUpdateGuildMaterialInfo(int nGuildId, GuildItemInvetoryData GuildItemInvetory, System.Action<JsonData, JsonData> CBSendGuildInfoInv)
    {
        m_CBSendGuildInfoInv = CBSendGuildInfoInv;
        m_nGuildId = nGuildId;
        m_GuildItemInvetory = GuildItemInvetory;
        // Runs as a coroutine because the caller may get here before SubStart has run.
        StartCoroutine(CheckGetGuildItemList());
    }
    public IEnumerator CheckGetGuildItemList()
    {
        while(!m_bSubStartDone)
        {
            yield return new WaitForEndOfFrame();
        }
        UpdateGuildBonusSlot();
    }
    public IEnumerator CheckGetGuildItemListChange()
    {
        while(!m_bSubStartDone)
        {
            yield return new WaitForEndOfFrame();
        }
        // Rebuilds the inventory from the cached server JSON, using the guild info's "max_inv" as
        // the slot limit, before redrawing.
        m_GuildItemInvetory.Load(m_jsGuildItem, m_jsGuildInfo["max_inv"]);
        UpdateGuildBonusSlot();
    }
    /// <summary>
    /// Order matters: the sorted index list must be rebuilt before InitItem, because UpdateListItem
    /// reads m_arrItemShownId and m_nDataCount for each item.
    /// </summary>
    public void UpdateGuildBonusSlot()
    {
        m_MainItemSlot = m_GuildItemInvetory.GetGuildInventoryList();
        m_nDataCount = m_MainItemSlot.Count;
        m_nNumColInRow = 4;
        UpdateSortGuildItem();
        UpdateGuildItemSlot(true);
        InitItem(true);
    }
    void UpdateSortBTN()
    {
        // Builds the localized label from the key, e.g. "index" looks up "sort_index", inserts it
        // at "%s" in the title and upper-cases the result.
        string strSortType = GameUtil.TEXT("sort_" + m_strSortType.ToLower());
        string strText = GameUtil.TEXT("inventory_sort_title", "%s", strSortType).ToUpper();
        m_BtSort.GetComponentInChildren<TypogenicText>().Text = strText;
    }
    void OnSortBT(GameObject go)
    {
        m_SortDLGITEMMAT.gameObject.SetActive(true);
    }
    void OnSortSelected(string strTypeSort)
    {
        char[] charSeprator = new char[] { '_' };
        string[] arrType = strTypeSort.Split(charSeprator);
        UpdateSortType(arrType[arrType.Length -1]);
        // Selection is cleared after resorting because grid positions have changed.
        ClearSellDetail();
        UpdateSortBTN();
    }
    internal void UpdateSortType(string strSortType)
    {
        m_strSortType = strSortType;
        UpdateGuildBonusSlot();
    }
    void OnSellDetailCloseBT(GameObject go)
    {
        ClearSellDetail();
    }
    void OnSellDetailSellBT(GameObject go)
    {
        Debug.Log("sell guild item price" + m_textSellPrice.Text);
        InventoryDialog.mDialog = GameUtil.ShowGuildSellDialog();
        DialogGuildSell Dialog = InventoryDialog.mDialog.GetComponent<DialogGuildSell>();
        // The dialog gets the selected slot and guild id; its sell callback feeds the server
        // response back into RefreshGuildItemSlot.
        Dialog.InitItem(m_MainItemSlot[m_nItemIdSeleted], m_nGuildId);
        Dialog.SetSellCallback(RefreshGuildItemSlot);
        InventoryDialog.mDialog.ChangeLayers(LayerMask.NameToLayer("UI_12"));
    }
    void OnBuyGuildSlot(GameObject go)
    {
        if(GamePlay.data.Player.MyGuildPos != 0)
        {
            string text = GameUtil.TEXT("fill_guild_item_slot_d", 20000);
            // Confirming the message box calls CBOnBuyGuildItemSlot; cancelling does nothing.
            GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("fill_guild_item_slot_h"), text, CBOnBuyGuildItemSlot, null, "UI_12");
        }
    }
    private void CBOnBuyGuildItemSlot()
    {
        CallService.Use(null).BuyGuildItemSlot(CBGuildItemSlotChange, m_nGuildId, 10);
    }
    /// <summary>
    /// On status "1" the player's guild info is updated when "myinfo" is present or reset when it
    /// is absent, then the grid refreshes; any other status is silently ignored, and only a failed
    /// connection shows an error box.
    /// </summary>
    private void CBGuildItemSlotChange(bool bAccess, string result)
    {
        if(bAccess == true)
        {
            JsonReader reader = new JsonReader(result);
            var data = JsonMapper.ToObject(reader);
            string status = data["status"].ToString();
            if(status == "1")
            {
                JsonData jsData = data["data"];
                if(GameUtil.JsonDataContainsKey(jsData, "myinfo"))
                {
                    JsonData jsMyInfo = jsData["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(jsMyInfo);
                }
                else
                {
                    GamePlay.data.Player.ResetMyGuildInfo();
                }

                RefreshGuildItemSlot(jsData);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
    private void UpdateGuildItemSlot(bool bForce = false)
    {
        int nNumItmSlotMax = m_GuildItemInvetory.getNumItmSlotMax();
        int nNumItmSlotUse = m_GuildItemInvetory.getNumItmSlotUse();
        // Redraws the counter when used+max changes or when forced; 12 used of 12 shows "12/12" in
        // red, 11 of 12 shows "11/12" in white.
        if(nNumItmSlotUse+nNumItmSlotMax != m_nSumGuildItemSlot || bForce)
        {
            if(nNumItmSlotUse >= nNumItmSlotMax)
            {
                m_textNumGuildInventory.ColorBottomLeft = Color.red;
            }
            else
            {
                m_textNumGuildInventory.ColorBottomLeft = Color.white;
            }
            m_nSumGuildItemSlot = nNumItmSlotUse + nNumItmSlotMax;
            m_textNumGuildInventory.Text = nNumItmSlotUse + "/" + nNumItmSlotMax;
        }
    }
    void ClearSellDetail()
    {
        ClearAllSelected();
        // The counter is hidden while the sell panel is open, so it is shown again here.
        m_textNumGuildInventory.gameObject.SetActive(true);
        m_textSellPrice.Text = string.Empty;
        CloseSellDetail();
    }
    void CloseSellDetail()
    {
        m_gSellDetail.SetActive(false);
    }
    void OpenSellDetail()
    {
        m_gSellDetail.SetActive(true);
    }
    void InitSellPrice (int nSellPrice)
    {
        m_textSellPrice.Text = nSellPrice.ToString();
    }
    void CBItemClick (GameObject go)
    {
        if(GamePlay.data.Player.MyGuildPos != 0)
        {
            // The click comes from the icon's button child, so the list item and its ItemId are
            // read from the parent.
            int nIndex = go.transform.parent.GetComponent<GameListItem>().ItemId;
            // Clicking the already selected item deselects it and closes the sell panel.
            if(m_arrItemShownId[nIndex].id == m_nItemIdSeleted)
            {
                ClearSellDetail();
            }
            else
            {
                // Clears every icon's flag first so only one item is highlighted at a time.
                ClearAllSelected();
                GuildItemIcon ItemIcon = go.transform.parent.GetComponent<GuildItemIcon>();
                ItemIcon.m_bSelected = true;
                m_nItemIdSeleted = m_arrItemShownId[nIndex].id;
                InitSellPrice(ItemIcon.Item.SellPrice);
                m_textNumGuildInventory.gameObject.SetActive(false);
                OpenSellDetail();
            }
        }
    }
    private void ClearAllSelected()
    {
        m_nItemIdSeleted = -1;
        GuildItemIcon gII = null;
        // Walks all buffered list items, hidden ones included, so none keeps a stale highlight.
        for(int i = 0; i < m_listItemBuffer.Count; ++i)
        {
            gII = m_listItemBuffer[i].GetComponent<GuildItemIcon>();
            gII.m_bSelected = false;
        }
    }
    private void UpdateSortGuildItem()
    {
        if(m_arrItemShownId == null)
        {
            m_arrItemShownId = new List<SortAble>();
        }
        else
        {
            m_arrItemShownId.Clear();
        }
        SortAble arrSortAble = null;
        for(int i = 0; i < m_MainItemSlot.Count; ++i)
        {
            // Each entry remembers its original index i, so sorting reorders the display without
            // losing the link to m_MainItemSlot.
            arrSortAble = new SortAble(i,m_MainItemSlot[i]);
            arrSortAble.sortByValue = m_strSortType;
            m_arrItemShownId.Add(arrSortAble);
        }
        // Order comes from SortAble's own comparison, driven by sortByValue.
        m_arrItemShownId.Sort();
    }
    private void RefreshGuildItemSlot(JsonData jsdata)
    {
        // Keys missing from the response keep their previously cached JSON.
        if(GameUtil.JsonDataContainsKey(jsdata, "guild_itm"))
        {
            m_jsGuildItem = jsdata["guild_itm"];
        }
        if(GameUtil.JsonDataContainsKey(jsdata, "guild_info"))
        {
            m_jsGuildInfo = jsdata["guild_info"];
        }
        if(m_CBSendGuildInfoInv != null)
        {
            m_CBSendGuildInfoInv(m_jsGuildInfo, m_jsGuildItem);
        }
        ClearSellDetail();
        // Reload goes through the coroutine so it waits for SubStart like the first load.
        StartCoroutine(CheckGetGuildItemListChange());
    }
}
