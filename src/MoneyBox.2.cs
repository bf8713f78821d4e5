/*
 * Builds the money shop as a three-column list of MoneyBar items from the shop's money list. It
 * passes a chosen shop id to the buy-gold action unless a service call is still in progress.
 */
using UnityEngine;

public partial class MoneyBox : GameListView {

    protected override void SubStart()
    {
        // Nothing is set up until the asset loader is ready, so the back button and list stay
        // unwired.
        if (!ABLoader.IsReady()) return;

        m_btBack = this.transform.Find("bt_money_back").GetComponent<HudInput>();
        m_btBack.SetMouseUpCallback((GameObject g) =>
        {
            Close();
        });

        m_nDataCount = BrivaNiaShop.Get().m_listMoneyShop.Count;
        m_nNumColInRow = 3;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;
        InitItem(true);
        m_Drag.bProcess = true;
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // List slots whose ItemId falls outside the shop data are hidden rather than filled.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        goList.gameObject.SetActive(true);

        goList.GetComponent<MoneyBar>().SetItem(BrivaNiaShop.Get().m_listMoneyShop[goList.ItemId], goList.ItemId);
        goList.GetComponent<MoneyBar>().SetClickCallBack(OnBuyMoney);
    }

    void OnBuyMoney(string strShopId)
    {
        // Clicks made while a service call is pending are dropped.
        if (CallService.Use(null).IsLoading()) return;
        if (m_acBuyGold != null) m_acBuyGold(strShopId);
    }

    public override GameObject GetListItem()
    {
        GameObject ggo = (GameObject)Instantiate(Resources.Load("UI/shop/money_bar"));
        return ggo;
    }
    public void Close()
    {
        // Destroy takes effect only after the current frame, so the cancel action still runs.
        Destroy(this.gameObject);
        if (m_acCancel != null)
            m_acCancel();
    }
}
