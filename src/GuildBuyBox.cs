/*
 * A shop purchase box for guild items that locks items above the guild's level and hides prices at
 * or above 999999. InitCheckGuildLvLock stores the guild level and the item's start level, which
 * SetClickCallBack then uses to decide whether to register the click.
 */
using UnityEngine;
using System;

public class GuildBuyBox : BuyBox
{
    private TypogenicText m_txtRequestGuildLv;
    private GameObject m_GuildLvBlock;
    private int m_nGuildLv;
    private int m_nItemStartLv;

    void Start()
    {
       
    }

    void Update()
    {
        
    }

    public void InitCheckGuildLvLock(int guildLv, GameItemData itm)
    {
        // Child lookups run only on the first call, keyed on the lock block; base-class fields
        // already set are kept.
        if (m_GuildLvBlock == null)
        {
            m_GuildLvBlock = transform.Find("dialog/need_unlock").gameObject;
            m_txtRequestGuildLv = transform.Find("dialog/need_unlock/text_lock").GetComponent<TypogenicText>();
            if(m_Price == null)
            {
                m_Price = transform.Find("dialog/text_buy_price").GetComponent<TypogenicText>();
            }

            if (m_btBuy == null)
            {
                m_btBuy = transform.Find("dialog/bt_buy").GetComponent<HudInput>();
            }

            if(m_iconGuildPoint == null)
            {
                m_iconGuildPoint = transform.Find("dialog/icon_guild_point").gameObject;
            }
        }

        m_nGuildLv = guildLv;
        m_nItemStartLv = itm.GuildShopLvStart();

        // Example: guild level 3 and item start level 5 shows the lock with 5 in its text and
        // hides the buy button.
        if (m_nGuildLv >= m_nItemStartLv)
        {
            m_GuildLvBlock.SetActive(false);
        }
        else
        {
            m_txtRequestGuildLv.Text = GameUtil.TEXT("guild_shop_request_lv", m_nItemStartLv);
            m_GuildLvBlock.SetActive(true);
        }

        if (itm.GuildPointPrice() < 999999)
        {
            m_Price.Text = string.Empty + itm.GuildPointPrice();
            m_Price.gameObject.SetActive(true);
            m_iconGuildPoint.SetActive(true);
        }
        else
        {
            m_Price.gameObject.SetActive(false);
            m_iconGuildPoint.SetActive(false);
        }

        if( m_nGuildLv >= m_nItemStartLv && itm.GuildPointPrice() < 999999)
        {
            m_btBuy.gameObject.SetActive(true);
        }
        else
        {
            m_btBuy.gameObject.SetActive(false);

        }
    }

    internal override void SetClickCallBack(System.Action<GameItemData> act)
    {
        // Before InitCheckGuildLvLock runs both levels are 0, so the callback is registered; when
        // the item is locked, nothing is passed to the base.
        if(m_nGuildLv >= m_nItemStartLv)
        {
            base.SetClickCallBack(act);
        }
    }
}
