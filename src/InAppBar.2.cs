/*
 * List row for one in-app diamond pack: name, price, description, pack picture and a double-reward
 * badge. SetItem fills the row and wires the buy button. Update re-checks the badge every frame
 * against DoubleDiamondData for this row's ItemId.
 */
using UnityEngine;
using System;

public partial class InAppBar : GameListItem {

	public InAppBar()
	{
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

        // Both this array and this row share ItemId as their index.
        DoubleDiamondInfo ddInfo = DoubleDiamondData.m_arrDoubleDiamondInfo[this.ItemId];
        if(m_BonusItm != null && ddInfo != null)
        {
            // The badge is shown only when double reward is on, this is not a first recharge and
            // the promoted packet is this product.
            if (ddInfo.DOUBLEREWARD && !ddInfo.ISFIRSTRECHARGE && ddInfo.PACKETID == gItem.sID)
                m_BonusItm.SetActive(true);
            else
                m_BonusItm.SetActive(false);
        }

	}

    public override string GetName()
    {
        return "inappbuy_";
    }

    void OnBtBuy(GameObject go)
    {
        // The product id and type are sent through FakePurchase; its reply is ignored. The product
        // is then passed to the registered buy callback.
        CallService.Use(null).FakePurchase((bool b, string s) =>
        {

        }, "" + gItem.sID, "" + (int) gItem.nProducType);

        if (m_BuyCB != null)
            m_BuyCB(gItem);
    }

    internal void SetItem(InAppProduct itm, DoubleDiamondInfo ddInfo)
    {
        gItem = itm;

        // Children are looked up only on the first call. Recycled rows reuse the cached references
        // and keep the button callback.
        if (m_ItmName == null)
        {
            m_ItmName = transform.Find("dialog/money_bar/text_header").GetComponent<TypogenicText>();
            m_Price = transform.Find("dialog/bt_buy/text_buy_price").GetComponent<TypogenicText>();
            m_ItmDesc = transform.Find("dialog/text_desc").GetComponent<TypogenicText>();
            m_sprItm = transform.Find("dialog/img_pic").GetComponent<SpriteRenderer>();
            m_goDiamonsPack = transform.Find("dialog/img_pic").gameObject;
            m_btBuy = transform.Find("dialog/bt_buy").GetComponent<HudInput>();
            m_btBuy.SetMouseUpCallback(OnBtBuy);

            Transform t = transform.Find("dialog/bonus_pic");
            if (t != null)
            {
                m_BonusItm = t.gameObject;
            }
        }

        // The button gets a unique name, which StorySystem messages from HudInput carry.
        m_btBuy.name = this.GetName() + "bt_inappbuy_" + ItemId;
        m_ItmName.Text = gItem.NAME;

        if (gItem.iBonusNum > 0)
            m_ItmDesc.Text = gItem.DESC.ToUpper();
        else
        {
            // A pack without a bonus hides its description.
            m_ItmDesc.transform.gameObject.SetActive(false);
        }

        m_Price.Text = gItem.PRICE;

        for (int i = 0; i < m_goDiamonsPack.transform.childCount; i++)
        {
            m_goDiamonsPack.transform.GetChild(i).gameObject.SetActive(false);

            // Only the child whose index equals the product's nID stays visible, so each pack
            // shows its own picture.
            if (i == gItem.nID)
                m_goDiamonsPack.transform.GetChild(i).gameObject.SetActive(true);
        }



        if (m_BonusItm != null)
        {
            if (ddInfo.DOUBLEREWARD && !ddInfo.ISFIRSTRECHARGE && ddInfo.PACKETID == gItem.sID)
                m_BonusItm.SetActive(true);
            else
                m_BonusItm.SetActive(false);
        }
    }

    internal float Bottom()
    {
        SpriteRenderer spr = transform.Find("dialog/bg").GetComponent<SpriteRenderer>();
        // The result is the height of the background sprite, in world units.
        return spr.bounds.size.y;
    }

    internal void SetClickCallBack(Action<InAppProduct> act)
    {
        m_BuyCB = act;
    }
}
