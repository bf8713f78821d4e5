/*
 * Wraps a Unity IAP Product together with the shop catalogue item it sells, so UI code can read a
 * title, bonus text and localized price. The constructor searches the BrivaNiaShop lists in a
 * fixed order. An item matches when the product's store-specific id contains the item's SHOP_ID,
 * and the constructor records that item and whether it came from the diamond list or a
 * package-style list. Display strings are filled only after a match, and the id and bonus
 * properties read straight through to the matched ShopItem.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppProduct
{
	/// <summary>
	/// Category of the matched item: NONE when nothing matched, DIAMONDS for the diamond list, and
	/// PACKAGE for every other list.
	/// </summary>
	public enum IAP_TYPE
	{
		NONE,
		DIAMONDS,
		PACKAGE
	}

	private string strTitle;
	private string strDesc;
	private string strIsoCurrencyCode;
	private string strLocalizedPrice;

	private string strTransactionID;
	private string strReceipt;

	/// <summary>
	/// Assigned only when a shop item matched, so it stays null for unmatched products.
	/// </summary>
	private Product m_product;

	private ShopItem m_shopUse;

	public InAppProduct (Product pr)
	{
		// nNum_Diamond is reused as the count of each list in turn. Each loop stops at its first
		// match within its own list, but later lists are still searched and overwrite earlier
		// results, so the last list that holds a match decides both m_shopUse and the type.
		int nNum_Diamond = BrivaNiaShop.Get().m_listDiamond.Count;

		nProducType =  IAP_TYPE.NONE;
		for (int i = 0; i < nNum_Diamond; i++)
		{
			ShopItem BasicShop = BrivaNiaShop.Get().m_listDiamond[i];
			// This is a substring test rather than equality, so within a list the first entry
			// whose SHOP_ID appears anywhere in the store id wins.
			if(pr.definition.storeSpecificId.Contains(BasicShop.SHOP_ID))
			{
				m_shopUse = BasicShop;
				nProducType = IAP_TYPE.DIAMONDS;
				break;
			}

		}

		nNum_Diamond = BrivaNiaShop.Get().m_listPackageOffer.Count;
		for(int i = 0; i<nNum_Diamond; i++)
		{
			
			ShopItem VegeBasicShop = BrivaNiaShop.Get().m_listPackageOffer[i];
			if(pr.definition.storeSpecificId.Contains(VegeBasicShop.SHOP_ID))
			{
				m_shopUse = VegeBasicShop;
				nProducType = IAP_TYPE.PACKAGE;
				break;
			}
		}	

		nNum_Diamond = BrivaNiaShop.Get().m_listSpecialBundle.Count;
		for(int i = 0; i<nNum_Diamond; i++)
		{
			
			ShopItem VegeBasicShop = BrivaNiaShop.Get().m_listSpecialBundle[i];
			if(pr.definition.storeSpecificId.Contains(VegeBasicShop.SHOP_ID))
			{
				m_shopUse = VegeBasicShop;
				nProducType = IAP_TYPE.PACKAGE;
				break;
			}
		}
			
		nNum_Diamond = BrivaNiaShop.Get().m_listSpecialSubscribe.Count;
		for(int i = 0; i<nNum_Diamond; i++)
		{
			
			ShopItem VegeBasicShop = BrivaNiaShop.Get().m_listSpecialSubscribe[i];
			if(pr.definition.storeSpecificId.Contains(VegeBasicShop.SHOP_ID))
			{
				m_shopUse = VegeBasicShop;
				nProducType = IAP_TYPE.PACKAGE;
				break;
			}
		}

		nNum_Diamond = BrivaNiaShop.Get().m_listPlayerLV.Count;
		for(int i = 0; i<nNum_Diamond; i++)
		{
			
			ShopItem VegeBasicShop = BrivaNiaShop.Get().m_listPlayerLV[i];
			if(pr.definition.storeSpecificId.Contains(VegeBasicShop.SHOP_ID))
			{
				m_shopUse = VegeBasicShop;
				nProducType = IAP_TYPE.PACKAGE;
				break;
			}
		}

		nNum_Diamond = BrivaNiaShop.Get().m_listLuckPack.Count;
		for(int i = 0; i<nNum_Diamond; i++)
		{
			
			ShopItem VegeBasicShop = BrivaNiaShop.Get().m_listLuckPack[i];
			if(pr.definition.storeSpecificId.Contains(VegeBasicShop.SHOP_ID))
			{
				m_shopUse = VegeBasicShop;
				nProducType = IAP_TYPE.PACKAGE;
				break;
			}
		}

		nNum_Diamond = BrivaNiaShop.Get().m_listGuildUpgarde.Count;
		for(int i = 0; i<nNum_Diamond; i++)
		{
			
			ShopItem VegeBasicShop = BrivaNiaShop.Get().m_listGuildUpgarde[i];
			if(pr.definition.storeSpecificId.Contains(VegeBasicShop.SHOP_ID))
			{
				m_shopUse = VegeBasicShop;
				nProducType = IAP_TYPE.PACKAGE;
				break;
			}
		}

		nNum_Diamond = BrivaNiaShop.Get().m_listGuildUpkeep.Count;
		for(int i = 0; i<nNum_Diamond; i++)
		{
			
			ShopItem VegeBasicShop = BrivaNiaShop.Get().m_listGuildUpkeep[i];
			if(pr.definition.storeSpecificId.Contains(VegeBasicShop.SHOP_ID))
			{
				m_shopUse = VegeBasicShop;
				nProducType = IAP_TYPE.PACKAGE;
				break;
			}
		}

		nNum_Diamond = BrivaNiaShop.Get().m_listGuildPack.Count;
		for(int i = 0; i<nNum_Diamond; i++)
		{
			
			ShopItem VegeBasicShop = BrivaNiaShop.Get().m_listGuildPack[i];
			if(pr.definition.storeSpecificId.Contains(VegeBasicShop.SHOP_ID))
			{
				m_shopUse = VegeBasicShop;
				nProducType = IAP_TYPE.PACKAGE;
				break;
			}
		}

		nNum_Diamond = BrivaNiaShop.Get().m_listUnlockPack.Count;
		for(int i = 0; i<nNum_Diamond; i++)
		{
			
			ShopItem VegeBasicShop = BrivaNiaShop.Get().m_listUnlockPack[i];
			if(pr.definition.storeSpecificId.Contains(VegeBasicShop.SHOP_ID))
			{
				m_shopUse = VegeBasicShop;
				nProducType = IAP_TYPE.PACKAGE;
				break;
			}
		}

		if(m_shopUse != null){
			m_product = pr;
			// Concatenating with "" turns the numeric NUM into text, e.g. 500 becomes "500".
			strTitle = m_shopUse.NUM + "";
			strDesc = m_shopUse.BONUSNUM + " " + GameUtil.TEXT ("Bonus");
			// Joins the currency code and the price with a space, e.g. "USD" and 0.99 give "USD
			// 0.99".
			strLocalizedPrice = pr.metadata.isoCurrencyCode + " " + pr.metadata.localizedPrice;
		}
	}

	public string NAME 	
	{ 
		get { return strTitle; } 
    }

	public string DESC 	
	{ 
		get { return strDesc; } 
    }

	public string PRICE 	
	{ 
		get { return strLocalizedPrice; } 
    }

	public Product PRODUCT
	{ 
		get { return m_product; } 
	}

	/// <summary>
	/// This and the next two properties read through m_shopUse, so they throw
	/// NullReferenceException when no item matched.
	/// </summary>
	public int nID {
		get { return  m_shopUse.nID; }
	}

	public string sID {
		get { return  m_shopUse.SHOP_ID; }
	}

	public int iBonusNum
	{
		get { return  m_shopUse.BONUSNUM; }
	}

	/// <summary>
	/// Set by the constructor, and the public setter lets callers change it afterwards.
	/// </summary>
	public IAP_TYPE nProducType
	{
		get; 
		set;
	}
}
