/*
 * Fills one money-pack shop entry from a ShopItem and passes buy clicks up to a handler. SetItem
 * must run before the button can fire, because it looks up the child widgets and attaches OnBtBuy;
 * the clicked item's SHOP_ID then goes to the action stored by SetClickCallBack.
 */
using UnityEngine;
using System;

public partial class MoneyBar : GameListItem {
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public override string GetName()
    {
        return "moneybuy_";
    }

    void OnBtBuy( GameObject go ) {
        
        if (m_BuyCB != null)
        {
            m_BuyCB(m_shopItem.SHOP_ID);
        }
    }

    internal void SetItem( ShopItem shop ,int nId )
    {
        m_shopItem = shop;

        // The child lookups and the button hook run only on the first SetItem. Later calls reuse
        // the cached components, so the callback is attached once.
        if (m_ItmName == null)
        {

            m_ItmName = this.transform.Find("dialog/money_bar/text_header").GetComponent<TypogenicText>();
            m_Price = this.transform.Find("dialog/bt_buy/text_buy_price").GetComponent<TypogenicText>();
            m_ItmDesc = this.transform.Find("dialog/discount/text_desc/text_dis_num").GetComponent<TypogenicText>();
            m_sprItm = this.transform.Find("dialog/img_pic").GetComponent<SpriteRenderer>();

            m_goMoneyPack = this.transform.Find("dialog/img_pic").gameObject;

            m_btBuy = this.transform.Find("dialog/bt_buy").GetComponent<HudInput>();
            m_btBuy.SetMouseUpCallback(OnBtBuy);
        }

        // For ItemId 2 this gives "moneybuy_bt_inappbuy_2".
        m_btBuy.name = this.GetName() + "bt_inappbuy_" + this.ItemId;

        m_ItmName.Text = string.Empty + shop.NUM;
        m_ItmDesc.Text = shop.DESC;
        // The int cast drops any fraction, so a price of 4.99 shows as "4".
        m_Price.Text = string.Empty + (int)shop.PRICE;

        // Only the child at index nId stays active. If nId is not below childCount, every pack
        // image is hidden.
        for (int i = 0; i < m_goMoneyPack.transform.childCount; i++)
        {
            m_goMoneyPack.transform.GetChild(i).gameObject.SetActive(false);
            if (i == nId)
            {
                m_goMoneyPack.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

    internal float Bottom()
    {
        // Returns the height of the background sprite's world bounds, looked up again on each
        // call.
        SpriteRenderer bg = this.transform.Find("dialog/bg").GetComponent<SpriteRenderer>();
        return bg.bounds.size.y;
    }

    internal void SetClickCallBack(Action<string> act)
    {
        m_BuyCB = act;
    }
}
