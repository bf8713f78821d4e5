/*
 * A shop list entry that displays one GameItemData. SetItem caches child components on first use.
 * It then picks the price currency, names the buy button after the item, and fills the title,
 * stars, up to six attribute rows and the sprite. Clicking buy hands the current item to the
 * callback given through SetClickCallBack.
 */
using UnityEngine;

public class BuyBox : GameListItem {
	GameItemData gItem;
	SpriteRenderer m_sprItm;
	
	TypogenicText m_ItmName;

	TypogenicText[] m_DetailHeaderText;
	TypogenicText[] m_DetailValueText;
	
	System.Action<GameItemData> m_BuyCB;
	StarShow m_star;
	internal HudInput m_btBuy;
	internal GameObject m_iconGold;
	internal GameObject m_iconArena;
	internal GameObject m_iconGuildPoint;
	internal TypogenicText m_Price;

	/// <summary>
	/// Records the chosen currency: 0 gold, 1 arena, 2 guild points.
	/// </summary>
	int m_nType = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Passes the item from the most recent SetItem call.
	/// </summary>
	void OnBtBuy( GameObject go )
	{
		if( m_BuyCB != null )
			m_BuyCB(gItem);
	}

	public override string GetName ()
	{
		return "shopbuy_";
	}

	internal void SetItem( GameItemData itm,string shopMode = "")
	{
		gItem = itm;
		// m_ItmName acts as the marker for the lookups, so they run once. The child paths must
		// therefore exist on the first call, and the buy handler is registered only once even when
		// the box is reused.
		if( m_ItmName == null )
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

			m_DetailHeaderText    = new TypogenicText[6];
			m_DetailValueText    = new TypogenicText[6];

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

		// Order matters. A guild item in "guild" mode uses guild points even if its type contains
		// "arena". The same item in any other mode, including the default empty mode, falls
		// through to the arena or gold checks.
		if (itm.IsGuildShopItem() && shopMode.Equals("guild"))
		{
			m_nType = 2;
			m_Price.Text = string.Empty + itm.GuildPointPrice();
			m_iconGold.SetActive(false);
			m_iconArena.SetActive(false);
			m_iconGuildPoint.SetActive(true);
		}
		else if( itm.Type.Contains("arena") )
		{
			m_nType = 1;
			m_Price.Text = string.Empty + itm.ArenaPrice;
			m_iconGold.SetActive(false);
			m_iconArena.SetActive(true);
			m_iconGuildPoint.SetActive(false);
		}
		else
		{
			m_nType = 0;
			m_Price.Text = string.Empty +itm.BuyPrice;
			m_iconGold.SetActive(true);
			m_iconArena.SetActive(false);
			m_iconGuildPoint.SetActive(false);
		}
		// For example, ItemId 12 gives "shopbuy_bt_buy_12".
		m_btBuy.name = GetName() + "bt_buy_"+ItemId;

		m_ItmName.Text = gItem.Title.ToUpper();

		m_star.ShowStar(gItem.Star());

		var tmpAttrHeaders = gItem.GetAttributeHeaderList();
		var tmpAttrValues = gItem.GetAttributeValueList();

		// All six rows are cleared first so a reused box keeps none of the previous item's rows.
		for( var i=0; i<6; i++)
		{
			m_DetailHeaderText[i].Text = string.Empty;
			m_DetailValueText[i].Text = string.Empty;
		}

		int nItmButCounter = 0;
		


		if( tmpAttrHeaders != null )
		{
			int nSPcounter = 0;

			// Headers beyond six are ignored. Values are read with the same index, so the value
			// list must be at least as long as the headers shown.
			for( var i=0; i<6; i++)
			{

				if(i < tmpAttrHeaders.Length)
				{
					m_DetailHeaderText[i].Text = tmpAttrHeaders[i].ToUpper();
					m_DetailValueText[i].Text = tmpAttrValues[i].ToUpper();
					nItmButCounter ++;
				}

			}

			//special effect
			string s_SE = gItem.GetSpecialEffectName();
			if( !string.IsNullOrEmpty(s_SE) )
				// A special effect name, when present, takes the fourth header row, overwriting any
				// attribute header there while leaving its value text.
				m_DetailHeaderText[3].Text = s_SE;

		}
		else
		{
			// Without a header list, the description goes in the first header row and the others
			// stay blank.
			m_DetailHeaderText[0].Text = itm.Desc;

		}





		m_sprItm.sprite = gItem.GetItemSprite();

	}
	internal float Bottom()
	{
		// The background is looked up on every call, and its rendered height is returned.
		SpriteRenderer sprBg = transform.Find("dialog/bg").GetComponent<SpriteRenderer>();
		return sprBg.bounds.size.y;
	}
	/// <summary>
	/// Replaces any earlier callback.
	/// </summary>
	internal virtual void SetClickCallBack( System.Action<GameItemData> act )
	{
		m_BuyCB = act;
	}
}
