/*
 * Adds a guild-level lock to a shop buy box. InitCheckGuildLvLock looks up its child objects once,
 * shows a lock overlay with the required level while the guild is below the item's start level,
 * and hides the price, buy button and point icon when the price is 999999 or more.
 * SetClickCallBack registers the handler only when the level check passed, so it has to be called
 * after InitCheckGuildLvLock.
 */
using UnityEngine;

public partial class GuildBuyBox : BuyBox
{
	public GuildBuyBox (){

	}
	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	public void InitCheckGuildLvLock(int guildLv , GameItemData itm){
		// The lookups run only the first time. The price and button fields are kept if they are
		// already set.
		if (m_GuildLvBlock == null) {
			m_GuildLvBlock = transform.Find ("dialog/need_unlock").gameObject;
			m_txtRequestGuildLv = transform.Find ("dialog/need_unlock/text_lock").GetComponent<TypogenicText> ();
			if (m_Price == null) {
				m_Price = transform.Find ("dialog/text_buy_price").GetComponent<TypogenicText> ();
			}
			if (m_btBuy == null) {
				m_btBuy= transform.Find ("dialog/bt_buy").GetComponent<HudInput> ();
			}
			if(m_iconGuildPoint == null) {
				m_iconGuildPoint = transform.Find ("dialog/icon_guild_point").gameObject;
			}
		}

		m_nGuildLv = guildLv;
		m_nItemStartLv = itm.GuildShopLvStart ();
		if (m_nGuildLv >= m_nItemStartLv) {
			m_GuildLvBlock.SetActive (false);
		} else {
			m_txtRequestGuildLv.Text = GameUtil.TEXT ("guild_shop_request_lv", m_nItemStartLv);
			m_GuildLvBlock.SetActive (true);
		}
		if (itm.GuildPointPrice() < 999999) {
			m_Price.Text = string.Empty + itm.GuildPointPrice();
			m_Price.gameObject.SetActive (true);
			m_btBuy.gameObject.SetActive (true);
            m_iconGuildPoint.SetActive (true);
		} else {
			m_Price.gameObject.SetActive (false);
			m_btBuy.gameObject.SetActive (false);
            m_iconGuildPoint.SetActive (false);
		}
	}
    internal override void SetClickCallBack(System.Action<GameItemData> act){
        if(m_nGuildLv >= m_nItemStartLv)
            base.SetClickCallBack(act);
    }
}
