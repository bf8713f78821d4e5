/*
 * Runs the arena shop dialog as a scrolling list of buy boxes. When the dialog is ready,
 * UpdateItemSlot loads every arena item, builds a list of indices into it and lays out one column
 * of rows. Each row is filled through that index list, and clicking one opens a buy dialog. While
 * that buy dialog exists, Update turns off list dragging.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class ArenaShopBox : GameListView
{
    public ArenaShopBox()
    {

    }

    protected override void SubStart()
    {
        if (!ABLoader.IsReady()) return;

        HudInput btn = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        btn.SetMouseUpCallback(OnClose);
    }

    /// <summary>
    /// m_arrItemShownId maps a row's ItemId to its position in m_BuyItemSlot. SetTypeItem currently
    /// fills it with 0 to n-1 in order.
    /// </summary>
    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
            BuyBox tmpBuyBox = goList.GetComponent<BuyBox>();
            int nItemIndex = m_arrItemShownId[goList.ItemId];
            tmpBuyBox.SetItem(m_BuyItemSlot[nItemIndex], string.Empty);

            // The click callback is set again each time a row is filled, because rows are reused
            // for different items.
            tmpBuyBox.SetClickCallBack(OnBuyClick);
        }
    }

    public override GameObject GetListItem()
    {
        GameObject go = Instantiate((GameObject)Resources.Load("UI/shop/item_box"));
        return go;
    }

    private void OnClose(GameObject go)
    {
        GetComponent<Animator>().Play("dialogOut");

    }
    private void SetTypeItem()
    {
        m_BuyItemSlot = HeroDataBase.AllArenaItem();
        // The index list is reused and cleared rather than replaced, so it is rebuilt from scratch
        // on each update.
        if (m_arrItemShownId == null)
        {
            m_arrItemShownId = new List<int>();
        }
        else
        {
            m_arrItemShownId.Clear();
        }

        for (int a = 0; a < m_BuyItemSlot.Length; a++)
        {
            m_arrItemShownId.Add(a);
        }
    }

    public void UpdateItemSlot(bool bForceStart = false)
    {
        

        // A forced start resets the drag position before the rows are rebuilt.
        if (bForceStart)
        {
            m_Drag.SetStart();
        }


        SetTypeItem();

        m_nDataCount = m_arrItemShownId.Count;
        m_nNumColInRow = 1;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;
        InitItem(true);
    }

    private void Update()
    {
        if (!ABLoader.IsReady()) return;

        // Dragging stops while GameUtil.gd is set, so the list doesn't scroll under an open buy
        // dialog.
        if (GameUtil.gd != null)
        {
            m_Drag.bProcess = false;
        }
        else
        {
            m_Drag.bProcess = true;
        }
    }

    private void OnBuyClick(GameItemData itmUse)
    {
        GameUtil.ShowBuyDialog();
        DialogBuy dx = GameUtil.gd.GetComponent<DialogBuy>();
        dx.InitItem(itmUse, string.Empty);

        dx.SetBuyCallback(CBBuy);
        // The buy dialog is moved to the UI_2 layer and to z = -5.
        GameUtil.gd.ChangeLayers(LayerMask.NameToLayer("UI_2"));
        GameUtil.gd.transform.position = new Vector3(0, 0, -5f);
    }

    private void CBBuy()
    {
    }

    internal void SetCloseCB(Action ac)
    {
        m_acClose = ac;
    }

    public void EndDialog()
    {
        Destroy(this.gameObject);

        if (m_acClose != null)
            m_acClose();
    }

    public void dlgReady()
    {
        UpdateItemSlot(true);
    }
}
