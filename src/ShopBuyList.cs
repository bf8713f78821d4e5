/*
 * Scrolling shop buy list for five item categories. UpdateItemSlot picks the category, reloads the
 * item slots from the database and configures the grid: categories 3 and 4 use the three-column
 * "list2" container filled with in-app product bars or money bars, all others the single-column
 * "list" filled with item boxes. GetListItem and UpdateListItem are the base list view's hooks for
 * creating and filling rows, and both branch on m_nTypeItm, so it must be set before InitItem
 * runs. Clicking an item box opens the shared buy dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopBuyList : GameListView {
	GameItemData[]          m_BuyItemSlot;
	/// <summary>
	/// Maps a visible row to an index in m_BuyItemSlot; SetTypeItem fills it with 0..Length-1, so
	/// row i shows slot i.
	/// </summary>
	List<int>               m_arrItemShownId;
	int                     m_nSate;
	bool                    bUpdateItemType;
	GameObject              m_goPromoTag;
	/// <summary>
	/// Category used by SubStart and the parameterless UpdateItemSlot; starts at 1, the "Equipment"
	/// category.
	/// </summary>
	int                     m_nTypeItm = 1;

	protected override void SubStart()
	{
		if (!ABLoader.IsReady()) return;

		m_goPromoTag = transform.Find("promo_tag").gameObject;

		UpdateItemSlot();
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// The view can hold more row objects than there is data; rows past the data count are
		// hidden.
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
			return;
		}
		if (m_nTypeItm == 3)
		{
			// The promo tag is shown only in the in-app category, and only while the
			// double-diamond promotion is active.
			m_goPromoTag.SetActive(DoubleDiamondData.m_bDoubleDiamondActive);
			UpdateListItemInApp(goList);
		}
		else if(m_nTypeItm == 4)
		{
            m_goPromoTag.SetActive(false);
            UpdateListItemMoney(goList);
		}
		else
		{
			m_goPromoTag.SetActive(false);
			goList.gameObject.SetActive(true);
			BuyBox box = goList.GetComponent<BuyBox>();
			int nId = m_arrItemShownId[goList.ItemId];
			box.SetItem(m_BuyItemSlot[nId], string.Empty);
			box.SetClickCallBack(OnBuyClick);
			box.name = box.GetName() + goList.ItemId;
		}

		// Hands the list's drag handler to every input inside the row, so dragging on a row
		// scrolls the list.
		HudInput[] hiChilds = goList.GetComponentsInChildren<HudInput>();
		if (hiChilds != null)
		{
			foreach (HudInput hi in hiChilds)
				hi.m_Drag = m_Drag;
		}
	}

	void UpdateListItemInApp(GameListItem goList)
	{
		goList.gameObject.SetActive(true);
		// The row index picks both the product and its double-diamond info, so both arrays are
		// read at the same position.
		goList.GetComponent<InAppBar>().SetItem(Purchase.m_arrProduct[goList.ItemId], DoubleDiamondData.m_arrDoubleDiamondInfo[goList.ItemId]);
		goList.GetComponent<InAppBar>().SetClickCallBack(OnBuyInApp);
	}

    void UpdateListItemMoney(GameListItem goList)
    {
        goList.gameObject.SetActive(true);
        goList.GetComponent<MoneyBar>().SetItem(BrivaNiaShop.Get().m_listMoneyShop[goList.ItemId] ,goList.ItemId);
        goList.GetComponent<MoneyBar>().SetClickCallBack(OnBuyGold);
    }

    void OnBuyInApp(InAppProduct iapP)
	{
		Purchase.PurchaseItem(iapP.PRODUCT);
	}

    void OnBuyGold(string strShopId)
    {
		Purchase.OnBuyGold(strShopId);
    }

	public override GameObject GetListItem()
	{
		GameObject go = null;
		if(m_nTypeItm == 3)
		{
			go = (GameObject) Instantiate(Resources.Load("UI/shop/brivania_bar"));
		}
		else if(m_nTypeItm == 4)
        {
            go = (GameObject)Instantiate(Resources.Load("UI/shop/money_bar")) ;
        }
		else
		{
			go = (GameObject)Instantiate(Resources.Load("UI/shop/item_box")) ;
		}

		return go;
	}

	/// <summary>
	/// Maps a category number to the database type string; any unmatched number falls back to
	/// "Equipment". The shown-id list is reused and cleared rather than reallocated.
	/// </summary>
	private void SetTypeItem(int nType)
	{
		int nItemType = 0;
		string strItemType = "Equipment";
		if (nType == 0)
		{
			strItemType = "Usable";
		}
		if (nType == 1)
		{
			strItemType = "Equipment";
		}
		if (nType == 2)
		{
			strItemType = "Material";
		}
		if(nType == 3)
		{
			strItemType = "Diamonds&Coin";
		}
        if (nType == 4)
        {
            strItemType = "Extra";
        }
        

        m_BuyItemSlot = HeroDataBase.AllBuyItem(strItemType);
		if(m_arrItemShownId == null)
		{
			m_arrItemShownId = new List<int>();
		}
		else
		{
			m_arrItemShownId.Clear();
		}

		m_nTypeItm = nType;
		for (int i = 0; i < m_BuyItemSlot.Length; ++i)
        {
			m_arrItemShownId.Add(i);
        }
	}

	public void UpdateItemSlot()
	{
		UpdateItemSlot(m_nTypeItm);
	}

	public void UpdateItemSlot(int nType, bool bForceStart = false)
	{
		// bForceStart resets the drag position to the start before the list is rebuilt.
		if(bForceStart)
		{
			m_Drag.SetStart();
		}
		SetTypeItem(nType);

		// The row count comes from the category's own source, e.g. 7 money shop entries give 7
		// items laid out three per row.
		if(m_nTypeItm == 3)
		{
			m_nDataCount = Purchase.GetNumDiamondProduct();
			m_nNumColInRow = 3;
			m_fOffsetX = 0.1f;
			m_fOffsetY = 0.1f;
            
			transform.Find("list2").gameObject.SetActive(true);
			transform.Find("list").gameObject.SetActive(false);
            ChangeList(transform.Find("list2"));
		}
        else if (m_nTypeItm == 4)
        {
            m_nDataCount = BrivaNiaShop.Get().m_listMoneyShop.Count;
            m_nNumColInRow = 3;
            m_fOffsetX = 0.1f;
            m_fOffsetY = 0.1f;

            transform.Find("list2").gameObject.SetActive(true);
            transform.Find("list").gameObject.SetActive(false);
            ChangeList(transform.Find("list2"));
        }
        else
		{
			m_nDataCount = m_arrItemShownId.Count;
			m_nNumColInRow = 1;
			m_fOffsetX = 0.1f;
			m_fOffsetY = 0.1f;
			transform.Find("list2").gameObject.SetActive(false);
			transform.Find("list").gameObject.SetActive(true);
			ChangeList(transform.Find("list"));
		}
		// Rows are rebuilt after the container swap, since GetListItem now returns a different
		// prefab.
		InitItem(true);
	}

	void Update ()
	{
		if (!ABLoader.IsReady()) return;

        // Scrolling is turned off while a dialog is open in GameUtil.gd.
        if (GameUtil.gd != null)
        {
            m_Drag.bProcess = false;
        }
        else
        {
			m_Drag.bProcess = true;
		}
	}

    void OnBuyClick(GameItemData itmUse)
    {
		// ShowBuyDialog sets GameUtil.gd, which the next lines read; the dialog is moved to the
		// "UI_2" layer and placed at z -5.
		GameUtil.ShowBuyDialog();
		DialogBuy gd = GameUtil.gd.GetComponent<DialogBuy>();
		gd.InitItem(itmUse);
		gd.SetBuyCallback(CBBuy);
		GameUtil.gd.ChangeLayers(LayerMask.NameToLayer("UI_2"));
		GameUtil.gd.transform.position = new Vector3(0, 0, -5);
	}

	void CBBuy()
    {
	}
}
