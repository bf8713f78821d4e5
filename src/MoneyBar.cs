/*
 * One row of the money shop list. SetItem fills the labels, price and pack picture from a
 * ShopItem, and the buy button passes that item's SHOP_ID to the callback set by SetClickCallBack.
 */
using UnityEngine;
using System;
public class MoneyBar : GameListItem
{
    GameObject m_goMoneyPack;
    ShopItem m_shopItem;
    SpriteRenderer m_sprItm;
    TypogenicText m_ItmName;
    TypogenicText m_ItmDesc;
    TypogenicText m_Price;
    HudInput m_btBuy;
    Action<string> m_BuyCB;
    int m_nType;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override string GetName()
    {
        return "moneybuy_";
    }

    void OnBtBuy(GameObject go)
    {
        if (m_BuyCB != null)
        {
            m_BuyCB(m_shopItem.SHOP_ID);
        }
    }

    internal void SetItem(ShopItem shop, int nId)
    {
        m_shopItem = shop;
        // Child lookups and the button callback are set up only on the first SetItem; later calls
        // only refresh the contents.
        if (m_ItmName == null)
        {
            m_ItmName = transform.Find("dialog/money_bar/text_header").GetComponent<TypogenicText>();
            m_Price = transform.Find("dialog/bt_buy/text_buy_price").GetComponent<TypogenicText>();
            m_ItmDesc = transform.Find("dialog/discount/text_desc/text_dis_num").GetComponent<TypogenicText>();
            m_sprItm = transform.Find("dialog/img_pic").GetComponent<SpriteRenderer>();
            m_goMoneyPack = transform.Find("dialog/img_pic").gameObject;
            m_btBuy = transform.Find("dialog/bt_buy").GetComponent<HudInput>();
            m_btBuy.SetMouseUpCallback(OnBtBuy);
        }
        // The button name joins GetName, a fixed part and the row's ItemId; ItemId 2 gives
        // "moneybuy_bt_inappbuy_2".
        m_btBuy.name = GetName() + "bt_inappbuy_" + ItemId;
        m_ItmName.Text = "" + shop.NUM;
        m_ItmDesc.Text = shop.DESC;
        // The price is cast to int, dropping any fraction.
        m_Price.Text = ("" + (int)shop.PRICE);
        // Only the child at index nId stays active. For example, nId 2 shows child 2 and hides the
        // rest, and an nId beyond the child count hides them all.
        for (int i = 0; i < m_goMoneyPack.transform.childCount; ++i)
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
        // Height of the background sprite's bounds, in world units.
        SpriteRenderer spr = transform.Find("dialog/bg").GetComponent<SpriteRenderer>();
        return spr.bounds.size.y;
    }

    internal void SetClickCallBack(Action<string> act)
    {
        m_BuyCB = act;
    }
}
