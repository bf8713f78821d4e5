/*
 * Fills one black-market offer row from a JSON entry and handles its buy button. SetItem reads the
 * item id, quantity, price type and price. It then looks the item up in HeroDataBase to show its
 * title, price, attributes and icon. Pressing buy passes the item data to m_acBuyItem when the
 * player has enough diamonds; otherwise it opens the diamond purchase screen.
 */
using UnityEngine;
using LitJson;
using System;

public partial class BlackMarketBar : MonoBehaviour
{

    void Start()
    {
        m_btbuy = transform.Find("bt_buy").GetComponent<HudInput>();

        m_btbuy.SetMouseUpCallback(OnBuy);
    }

    void Update()
    {

    }

    public void SetItem(JsonData js)
    {
        // Each field is read with int.Parse on the JSON value's text, so a missing key or
        // non-numeric value throws here.
        m_nItmId = int.Parse(js["item_id"].ToString());
        m_nNum = int.Parse(js["con"].ToString());
        m_nPriceType = int.Parse(js["price_type"].ToString());
        m_nPrice = int.Parse(js["price"].ToString());

        // The text components are found here, not in Start, because the dialog calls SetItem right
        // after Instantiate, before this row's Start has run.
        m_textitmname = transform.Find("text_itm_name").GetComponent<TypogenicText>();
        m_textinfo = transform.Find("text_info").GetComponent<TypogenicText>();
        m_textprice = transform.Find("text_price").GetComponent<TypogenicText>();

        
        m_itmDat = HeroDataBase.Item(m_nItmId + string.Empty);

        m_textitmname.Text = m_itmDat.Title.ToUpper();
        m_textprice.Text = m_nPrice + string.Empty;

        m_textinfo.Text = m_itmDat.GetAttributeShowValue(false, true);

        m_itmDat.DrawIcon(transform.Find("itemIcon"));
    }

    void OnBuy(GameObject go)
    {
        // The check is made against the Diamond balance and m_nPrice only.
        if (GamePlay.data.Player.Diamond >= m_nPrice)
        {
            if (m_acBuyItem != null)
                m_acBuyItem(m_itmDat);
        } else
        {
            Purchase.ShowPurchaseDiamond();
        }
    }
    
}
