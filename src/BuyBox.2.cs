/*
 * Shows one shop entry and reports a purchase of it. SetItem looks up its child text, sprite and
 * button objects on the first call and reuses them afterwards. It then picks guild-point, arena or
 * gold pricing and fills up to six stat rows from the item's attribute lists. The buy button's
 * mouse-up goes to OnBtBuy, which hands the stored item to the callback set by SetClickCallBack.
 */
using UnityEngine;
using System;
public partial class BuyBox : GameListItem
{
    public BuyBox() { }
    void Start()
    {
    }
    void Update()
    {
    }
    /// <summary>
    /// Passes the item from the last SetItem to the registered callback; with no callback the press
    /// does nothing.
    /// </summary>
    private void OnBtBuy(GameObject go)
    {
        if (m_BuyCB != null)
        {
            m_BuyCB(gItem);
        }
    }

    public override string GetName()
    {
        return "shopbuy_";
    }

    internal void SetItem(GameItemData itm, string shopMode = "")
    {
        gItem = itm;
        // Lookups run only while m_ItmName is still null, so a reused box skips the Find calls and
        // hooks the buy callback once.
        if (m_ItmName == null)
        {
            m_ItmName = transform.Find("dialog/text_header").GetComponent<TypogenicText>();

            m_Price = transform.Find("dialog/text_buy_price").GetComponent<TypogenicText>();

            m_sprItm = transform.Find("dialog/img_pic").GetComponent<SpriteRenderer>();

            m_star = transform.Find("dialog/img_pic/star").GetComponent<StarShow>();

            m_btBuy = transform.Find("dialog/bt_buy").GetComponent<HudInput>();

            m_iconGold = transform.Find("dialog/icon_coin").gameObject;
            m_iconArena = transform.Find("dialog/icon_arena").gameObject;
            m_iconGuildPoint = transform.Find("dialog/icon_guild_point").gameObject;

            m_btBuy.SetMouseUpCallback(OnBtBuy);

            m_DetailHeaderText = new TypogenicText[6];
            m_DetailValueText = new TypogenicText[6];

            m_DetailHeaderText[0] = transform.Find("dialog/infoStat/HeaderGroup/Text_1").GetComponent<TypogenicText>();
            m_DetailHeaderText[1] = transform.Find("dialog/infoStat/HeaderGroup/Text_2").GetComponent<TypogenicText>();
            m_DetailHeaderText[2] = transform.Find("dialog/infoStat/HeaderGroup/Text_3").GetComponent<TypogenicText>();
            m_DetailHeaderText[3] = transform.Find("dialog/infoStat/HeaderGroup/Text_4").GetComponent<TypogenicText>();
            m_DetailHeaderText[4] = transform.Find("dialog/infoStat/HeaderGroup/Text_5").GetComponent<TypogenicText>();
            m_DetailHeaderText[5] = transform.Find("dialog/infoStat/HeaderGroup/Text_6").GetComponent<TypogenicText>();

            m_DetailValueText[0] = transform.Find("dialog/infoStat/ValueGroup/Text_1").GetComponent<TypogenicText>();
            m_DetailValueText[1] = transform.Find("dialog/infoStat/ValueGroup/Text_2").GetComponent<TypogenicText>();
            m_DetailValueText[2] = transform.Find("dialog/infoStat/ValueGroup/Text_3").GetComponent<TypogenicText>();
            m_DetailValueText[3] = transform.Find("dialog/infoStat/ValueGroup/Text_4").GetComponent<TypogenicText>();
            m_DetailValueText[4] = transform.Find("dialog/infoStat/ValueGroup/Text_5").GetComponent<TypogenicText>();
            m_DetailValueText[5] = transform.Find("dialog/infoStat/ValueGroup/Text_6").GetComponent<TypogenicText>();
        }

        // Guild points apply only to a guild shop item when the caller passes "guild"; with the
        // default empty shopMode such an item falls through to the arena check and then gold. Each
        // branch leaves exactly one currency icon active.
        if (itm.IsGuildShopItem() == true && shopMode.Equals("guild") == true)
        {
            m_nType = GAMELOBBY.GUILD;
            m_Price.Text = string.Empty + itm.GuildPointPrice();

            m_iconGold.SetActive(false);
            m_iconArena.SetActive(false);
            m_iconGuildPoint.SetActive(true);
        }
        else if (itm.Type.Contains("arena"))
        {
            m_nType = GAMELOBBY.ARENA;
            m_Price.Text = string.Empty + itm.ArenaPrice;

            m_iconGold.SetActive(false);
            m_iconArena.SetActive(true);
            m_iconGuildPoint.SetActive(false);
        }
        else
        {
            m_nType = GAMELOBBY.NONE;
            m_Price.Text = string.Empty + itm.BuyPrice;

            m_iconGold.SetActive(true);
            m_iconArena.SetActive(false);
            m_iconGuildPoint.SetActive(false);
        }

        // For ItemId 7 the button becomes "shopbuy_bt_buy_7".
        m_btBuy.name = GetName() + "bt_buy_" + this.ItemId;
        m_ItmName.Text = gItem.Title.ToUpper();
        m_star.ShowStar(gItem.Star());

        string[] attNameList = gItem.GetAttributeHeaderList();
        string[] characterList = gItem.GetAttributeValueList();
        int i;
        // Blanking all six rows first keeps a shorter item from showing the previous item's text.
        for (i = 0; i < 6; i++)
        {
            m_DetailHeaderText[i].Text = string.Empty;
            m_DetailValueText[i].Text = string.Empty;
        }

        int numData = 0;
        // 특성이 있을 때
        if (attNameList != null)
        {
            int nHeaderValue = 0;
            for (i = 0; i < 6; i++)
            {
                // Both lists are read with the same index, so the value list must be at least as
                // long as the header list; entries past six are dropped.
                if (i < attNameList.Length)
                {
                    m_DetailHeaderText[i].Text = attNameList[i].ToUpper();
                    m_DetailValueText[i].Text = characterList[i].ToUpper();

                    ++numData;
                }
            }

            string strEffectName = gItem.GetSpecialEffectName();
            // Row 3's header is replaced whatever the count: with two attributes, rows 0-1 are
            // filled, rows 2, 4 and 5 stay blank and row 3 shows only the effect name; with five,
            // row 3 keeps its value but loses its header.
            m_DetailHeaderText[3].Text = strEffectName;
        }
        else
        {
            m_DetailHeaderText[0].Text = gItem.Desc;
        }

        m_sprItm.sprite = gItem.GetItemSprite();
    }

    internal float Bottom()
    {
        // World-space bounds, so parent scaling is included.
        SpriteRenderer bg = transform.Find("dialog/bg").GetComponent<SpriteRenderer>();
        return bg.bounds.size.y;
    }

    internal virtual void SetClickCallBack(Action<GameItemData> act)
    {
        m_BuyCB = act;
    }
}
