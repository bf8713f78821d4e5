/*
 * Shows the arena shop as a one-column scrolling list of every arena item; each row is a BuyBox
 * that opens a buy dialog when clicked. dlgReady resets the scroll position and builds the list.
 * The base view then gets row objects from GetListItem and binds them in UpdateListItem through
 * the index list m_arrItemShownId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class ArenaShopBox : GameListView
{
    private System.Action m_acClose;
    
    GameItemData[] m_BuyItemSlot;

    /// <summary>
    /// Maps list positions to indices in m_BuyItemSlot; SetTypeItem fills it with 0..n-1 in order.
    /// </summary>
    List<Int32> m_arrItemShownId;

    int m_nSate = 0;

    bool bUpdateItemType = false;

    protected override void SubStart()
    {
        if (!ABLoader.IsReady()) return;

        HudInput hiClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        hiClose.SetMouseUpCallback(OnClose);
        
    }

    // method of the DataGridList
    public override void UpdateListItem(GameListItem goList)
    {
        // Rows whose ItemId falls outside the shown list are hidden; the others are bound to the
        // item their position maps to.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);

            BuyBox info = goList.GetComponent<BuyBox>();
            int nItemId = m_arrItemShownId[goList.ItemId];

            info.SetItem(m_BuyItemSlot[nItemId], string.Empty);
            info.SetClickCallBack(OnBuyClick);
        }
    }

    // method of the DataGridList
    public override GameObject GetListItem()
    {
        GameObject go = GameObject.Instantiate((GameObject)Resources.Load("UI/shop/item_box"));
        return go;
    }

    void OnClose(GameObject go)
    {
        GetComponent<Animator>().Play("dialogOut");
    }

    void SetTypeItem()
    {
        // After the first call the index list is reused, cleared rather than reallocated.
        m_BuyItemSlot = HeroDataBase.AllArenaItem();

        if (m_arrItemShownId == null)
        {
            m_arrItemShownId = new List<Int32>();
        }
        else
        {
            m_arrItemShownId.Clear();
        }

        for (int i = 0; i < m_BuyItemSlot.Length; ++i)
        {
            m_arrItemShownId.Add(i);
        }
    }

    public void UpdateItemSlot(bool bForceStart = false)
    {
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

    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady()) return;

        // Dragging the list is turned off while GameUtil.gd holds a dialog, such as the buy dialog
        // opened by OnBuyClick, and turned back on when it is null.
        if (GameUtil.gd != null)
        {
            m_Drag.bProcess = false;
        }
        else
        {
            m_Drag.bProcess = true;
        }
    }

    void OnBuyClick(GameItemData itmUse)
    {
        GameUtil.ShowBuyDialog();
        DialogBuy db = GameUtil.gd.GetComponent<DialogBuy>();
        db.InitItem(itmUse, string.Empty);
        db.SetBuyCallback(CBBuy);

        // GameUtil.gd is taken to be the dialog ShowBuyDialog just created; its layer and position
        // are set after it has been initialized.
        GameUtil.gd.ChangeLayers(LayerMask.NameToLayer("UI_2"));
        GameUtil.gd.transform.position = new Vector3(0f, 0f, -5f);
    }

    void CBBuy()
    {

    }

    internal void SetCloseCB(Action ac)
    {
        m_acClose = ac;
    }

    public void EndDialog()
    {
        GameObject.Destroy(this.gameObject);
        if (m_acClose != null)
        {
            m_acClose();
        }
    }

    public void dlgReady()
    {
        UpdateItemSlot(true);
    }
}
