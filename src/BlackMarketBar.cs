/*
 * Fills and runs one offer row of the black market. SetItem parses item id, amount, price type and
 * price from JSON and draws the item's name, attributes, price and icon; the buy button hands the
 * item to m_acBuyItem when the player's diamonds cover the price and otherwise opens the diamond
 * purchase screen.
 */
using UnityEngine;
using System;
using LitJson;

public class BlackMarketBar :MonoBehaviour
{
    int m_nItmId;
    int m_nNum;
    int m_nPrice;
    int m_nPriceType;
    HudInput m_btbuy;
    TypogenicText m_textitmname;
    TypogenicText m_textinfo;
    TypogenicText m_textprice;
    GameItemData m_itmDat ;

    internal System.Action<GameItemData> m_acBuyItem;

    void Start()
    {
        m_btbuy = transform.Find("bt_buy").GetComponent<HudInput>();
        m_btbuy.SetMouseUpCallback(OnBuy);
    }
    void Update()
    {

    }
    public void SetItem(LitJson.JsonData js)
    {
        m_nItmId = int.Parse(js["item_id"].ToString());
        m_nNum = int.Parse(js["con"].ToString());
        m_nPriceType = int.Parse(js["price_type"].ToString());
        m_nPrice = int.Parse(js["price"].ToString());

        // Text references are fetched here rather than in Start because the dialog calls SetItem
        // right after instantiating the row, before Start has run.
        m_textitmname = transform.Find("text_itm_name").GetComponent<TypogenicText>();
        m_textinfo = transform.Find("text_info").GetComponent<TypogenicText>();
        m_textprice = transform.Find("text_price").GetComponent<TypogenicText>();

        m_itmDat = HeroDataBase.Item("" + m_nItmId);

        m_textitmname.Text = m_itmDat.Title.ToUpper();
        m_textprice.Text = "" + m_nPrice;

        m_textinfo.Text = m_itmDat.GetAttributeShowValue(false, true);

        m_itmDat.DrawIcon(transform.Find("itemIcon"));
    }


    void OnBuy(GameObject go)
    {
        if (GamePlay.data.Player.Diamond >= m_nPrice)
        {
            if(m_acBuyItem != null) m_acBuyItem(m_itmDat);  
        }
        else
        {
            
            Purchase.ShowPurchaseDiamond(); 
        }
    }

     
}
