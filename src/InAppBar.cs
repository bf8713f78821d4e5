/*
 * Builds a shop list row for one in-app product. SetItem looks up the child widgets on first use,
 * fills in the name, description and price, and activates the matching pack picture. It also shows
 * a bonus marker when the double-diamond entry applies to this product. Update re-checks that
 * marker every frame from DoubleDiamondData, indexed by ItemId. The buy button passes the product
 * to the callback set by SetClickCallBack.
 */
using UnityEngine;


public class InAppBar : GameListItem
{
	InAppProduct gItem;
	
	private SpriteRenderer m_sprItm;
	private GameObject m_BonusItm;
	private TypogenicText m_ItmName;
	private TypogenicText m_ItmDesc;
	private TypogenicText m_Price;
	private HudInput m_btBuy;
	private System.Action<InAppProduct> m_BuyCB;
	private int m_nType;
	private GameObject m_goDiamonsPack;
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// The entry is read by ItemId every frame, and both it and the bonus object are
		// null-checked before use.
		DoubleDiamondInfo ddinfo = DoubleDiamondData.m_arrDoubleDiamondInfo[ItemId];
		if(m_BonusItm!=null && ddinfo != null)
		{
			// The bonus shows only when double reward is on, it is not a first recharge, and the
			// packet id equals this product's sID.
			if(ddinfo.DOUBLEREWARD && !ddinfo.ISFIRSTRECHARGE && ddinfo.PACKETID == gItem.sID)
			{
				m_BonusItm.SetActive(true);
			}
			else
			{
				m_BonusItm.SetActive(false);
			}
		}
	}
	
	public override string GetName()
	{
		return "inappbuy_";
	}

	void OnBtBuy(GameObject go)
	{
		// Sends the product id and numeric product type to CallService with an empty reply
		// handler, then hands the product to the click callback.
		CallService.Use(null).FakePurchase(
		(bool b, string s) =>
			{
			}, "" + gItem.sID, "" + (int)gItem.nProducType);
		
		
		
		if(m_BuyCB != null)
		{
			m_BuyCB(gItem);
		}
	}
	
	internal void SetItem(InAppProduct itm, DoubleDiamondInfo ddInfo)
	{
		gItem = itm;
		if(m_ItmName == null)
		{
			m_ItmName = transform.Find("dialog/money_bar/text_header").GetComponent<TypogenicText>();
			m_Price = transform.Find("dialog/bt_buy/text_buy_price").GetComponent<TypogenicText>();
			m_ItmDesc = transform.Find("dialog/text_desc").GetComponent<TypogenicText>();
			m_sprItm = transform.Find("dialog/img_pic").GetComponent<SpriteRenderer>();
			m_goDiamonsPack = transform.Find("dialog/img_pic").gameObject;
			
			m_btBuy = transform.Find("dialog/bt_buy").GetComponent<HudInput>();
			m_btBuy.SetMouseUpCallback(OnBtBuy);
			Transform trBonusItm = transform.Find("dialog/bonus_pic");
			if(trBonusItm != null)
			{
				m_BonusItm = trBonusItm.gameObject;
			}
		}
		
		m_btBuy.name = "" + GetName() + "bt_inappbuy_" + ItemId; 
		m_ItmName.Text = gItem.NAME;
		// The description is shown only when the product has a positive bonus number; otherwise
		// its object is deactivated.
		if(gItem.iBonusNum > 0)
		{
			m_ItmDesc.Text = gItem.DESC.ToUpper();
		}
		else
		{
			m_ItmDesc.transform.gameObject.SetActive(false);
		}
		m_Price.Text = gItem.PRICE;

		// Only the child whose index equals nID stays active; for example, nID 2 shows the third
		// child, and an out-of-range id hides them all.
		for (int i = 0; i < m_goDiamonsPack.transform.childCount; ++i)
		{
			m_goDiamonsPack.transform.GetChild(i).gameObject.SetActive(false);
			if (i == gItem.nID)
			{
				m_goDiamonsPack.transform.GetChild(i).gameObject.SetActive(true);
			}
			
		}
		if(m_BonusItm != null)
		{
			if(ddInfo.DOUBLEREWARD && !ddInfo.ISFIRSTRECHARGE && ddInfo.PACKETID == gItem.sID)
			{
				m_BonusItm.SetActive(true);
			}
			else
			{
				m_BonusItm.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Returns the background's height in world units.
	/// </summary>
	internal float Bottom()
	{
		SpriteRenderer bot = transform.Find("dialog/bg").GetComponent<SpriteRenderer>();
		return bot.bounds.size.y;
	}

	internal void SetClickCallBack(System.Action<InAppProduct> act)
	{
		m_BuyCB = act;
	}
}
