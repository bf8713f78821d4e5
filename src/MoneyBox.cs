/*
 * Scrollable grid of money packs, three per row, built from the shop's money list once asset
 * bundles are ready. Each row is a MoneyBar, and its buy click is forwarded to m_acBuyGold.
 */
using UnityEngine;
using System;

public class MoneyBox : GameListView
{
    HudInput m_btBack;

    public Action<string> m_acBuyGold;
    public Action m_acCancel;
    // Use this for initialization
    protected override void SubStart()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }
        m_btBack = transform.Find("bt_money_back").GetComponent<HudInput>();
        m_btBack.SetMouseUpCallback((GameObject g) =>
        {
            Close();
        }
        );

        m_nDataCount = BrivaNiaShop.Get ().m_listMoneyShop.Count;
        m_nNumColInRow = 3;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;
        InitItem(true);
        m_Drag.bProcess = true;
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Rows whose ItemId falls outside the shop list are hidden; the others are shown and
        // rebound to that shop entry.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
            goList.GetComponent<MoneyBar>().SetItem(BrivaNiaShop.Get().m_listMoneyShop[goList.ItemId], goList.ItemId);
            goList.GetComponent<MoneyBar>().SetClickCallBack(OnBuyMoney);
        }
    }

    void OnBuyMoney(string strShopId)
    {
        // Buy clicks are dropped while a service call is still loading.
        if (!CallService.Use(null).IsLoading())
        {
            if (m_acBuyGold != null)
                m_acBuyGold(strShopId);
        }
    }

    public override GameObject GetListItem()
    {
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/shop/money_bar"));
        return go;
    }
    public void Close()
    {
        // Destroy takes effect at the end of the frame, so m_acCancel runs before the box
        // disappears.
        GameObject.Destroy(this.gameObject);
        if (m_acCancel != null)
            m_acCancel();
    }
}
