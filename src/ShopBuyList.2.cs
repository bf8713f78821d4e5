/*
 * Shop list that switches layouts by item type. Types 3 and 4 show a three-column grid under
 * "list2", filled with in-app diamond products or money-shop entries. Every other type shows a
 * one-column list under "list", filled with HeroDataBase buy items. UpdateItemSlot loads the item
 * table, sets the row count, grid shape and active container, then calls InitItem. The GetListItem
 * and UpdateListItem overrides build and fill an item prefab for whichever type is current.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopBuyList : GameListView {
	private int m_nTypeItm;
	private BuyItem[] m_BuyItemSlot;
	private List<int> m_arrItemShownId;
	private GameObject m_goPromoTag;
	/// <summary>
	/// Type 1 loads the "Equipment" table and is what SubStart's first UpdateItemSlot uses.
	/// </summary>
	public ShopBuyList(){
		m_nTypeItm = 1;
	}


	protected override void SubStart(){
		if(!ABLoader.IsReady())return;

		m_goPromoTag = transform.Find ("promo_tag").gameObject;

		UpdateItemSlot();
	}

	public override void UpdateListItem(GameListItem goList){
		// Items whose ItemId falls outside 0 to m_nDataCount-1 are hidden. For example, with 7
		// rows, ItemId 7 is hidden.
		if(goList.ItemId >= m_nDataCount || goList.ItemId < 0){
			goList.gameObject.SetActive(false);
			return;
		}
		// The promo tag is visible only on the type 3 page and only while the double-diamond
		// promotion is active.
		if (m_nTypeItm == 3) {
			m_goPromoTag.SetActive (DoubleDiamondData.m_bDoubleDiamondActive);
			UpdateListItemInApp (goList);
		} else if (m_nTypeItm == 4) {
			m_goPromoTag.SetActive (false);
			UpdateListItemMoney (goList);
		} else {
			m_goPromoTag.SetActive (false);
			goList.gameObject.SetActive(true);
			BuyBox gcBox = goList.GetComponent<BuyBox>();
			// m_arrItemShownId maps a row to a buy-item index. SetTypeItem fills it as 0 to n-1,
			// so row k shows item k.
			int nId = m_arrItemShownId[goList.ItemId];
			gcBox.SetItem(m_BuyItemSlot[nId],string.Empty);
			gcBox.SetClickCallBack(OnBuyClick);
			gcBox.name = gcBox.GetName() +  goList.ItemId;
		}

		// Gives every input in the item the list's drag handler, so a drag that starts on an item
		// scrolls the list.
		HudInput[] hi = goList.GetComponentsInChildren<HudInput>();
		if(hi != null){
			foreach(HudInput kk in hi){
				kk.m_Drag = m_Drag;
			}
		}
	}

	private void UpdateListItemInApp(GameListItem goList){
		goList.gameObject.SetActive(true);
		// Product and double-diamond info are read at the same ItemId, so both arrays must line up
		// by index.
		goList.GetComponent<InAppBar> ().SetItem (Purchase.m_arrProduct [goList.ItemId], DoubleDiamondData.m_arrDoubleDiamondInfo [goList.ItemId]);
		goList.GetComponent<InAppBar> ().SetClickCallBack (OnBuyInApp);
	}

	private void UpdateListItemMoney(GameListItem goList){
		goList.gameObject.SetActive(true);
		goList.GetComponent<MoneyBar> ().SetItem (BrivaNiaShop.Get().m_listMoneyShop[goList.ItemId], goList.ItemId);
		goList.GetComponent<MoneyBar> ().SetClickCallBack (OnBuyGold);
	}

	private void OnBuyInApp(InAppProduct iapP){
		Purchase.PurchaseItem (iapP.PRODUCT);
	}

	private void OnBuyGold(string strShopId){
		Purchase.OnBuyGold (strShopId);
	}

	public override GameObject GetListItem ()
	{
		GameObject goItem = null;
		if (m_nTypeItm == 3) {
			goItem = Instantiate (Resources.Load ("UI/shop/brivania_bar") as GameObject);
		} else if (m_nTypeItm == 4) {
			goItem = Instantiate (Resources.Load ("UI/shop/money_bar") as GameObject);
		}else{
			goItem = Instantiate (Resources.Load ("UI/shop/item_box") as GameObject);
		}
		return goItem;
	}

	/// <summary>
	/// Maps the type number to a category name, and unknown numbers fall back to "Equipment". Types
	/// 3 and 4 still load a buy-item table, although their rows come from Purchase and the money
	/// shop.
	/// </summary>
	private void SetTypeItem(int nType){
		string strT = "Equipment";

		if(nType == 0)
			strT = "Usable";
		if(nType == 1)
			strT = "Equipment";
		if(nType == 2)
			strT = "Material";
		if(nType == 3)
			strT = "Diamonds&Coin";
		if (nType == 4)
			strT = "Extra";
		
		m_BuyItemSlot = HeroDataBase.AllBuyItem (strT);

		if (m_arrItemShownId == null) {
			m_arrItemShownId = new List<int> ();
		} else {
			m_arrItemShownId.Clear ();
		}

		m_nTypeItm = nType;
		for (int i = 0; i < m_BuyItemSlot.Length; i++) {
			m_arrItemShownId.Add (i);
		}
	}
	public void UpdateItemSlot(){
		UpdateItemSlot(m_nTypeItm,false);
	}
	/// <summary>
	/// bForceStart resets the drag before anything else. InitItem runs last, after the container
	/// and row count are set.
	/// </summary>
	public void UpdateItemSlot(int nType, bool bForceStart = false){
		if(bForceStart)m_Drag.SetStart();
		SetTypeItem (nType);
		if (m_nTypeItm == 3) {
			m_nDataCount = Purchase.GetNumDiamondProduct();
			m_nNumColInRow = 3;
			m_fOffsetX = 0.1f;
			m_fOffsetY = 0.1f;
			transform.Find ("list2").gameObject.SetActive (true);
			transform.Find ("list").gameObject.SetActive (false);
			ChangeList (transform.Find ("list2"));
		} else if (m_nTypeItm == 4) {
			m_nDataCount = BrivaNiaShop.Get ().m_listMoneyShop.Count;
			m_nNumColInRow = 3;
			m_fOffsetX = 0.1f;
			m_fOffsetY = 0.1f;
			transform.Find ("list2").gameObject.SetActive (true);
			transform.Find ("list").gameObject.SetActive (false);
			ChangeList (transform.Find ("list2"));
		} else {
			m_nDataCount = m_arrItemShownId.Count;
			m_nNumColInRow = 1;
			m_fOffsetX = 0.1f;
			m_fOffsetY = 0.1f;
			transform.Find ("list2").gameObject.SetActive (false);
			transform.Find ("list").gameObject.SetActive (true);
			ChangeList (transform.Find ("list"));
		}
		InitItem(true);
	}

	/// <summary>
	/// Stops list dragging while a global dialog is open.
	/// </summary>
	void Update(){
		if(!ABLoader.IsReady())return;
		if(GameUtil.gd != null){
			m_Drag.bProcess = false;
		}else{
			m_Drag.bProcess = true;
		}
	}

	/// <summary>
	/// Moves the buy dialog to the UI_2 layer and to z = -5.
	/// </summary>
	private void OnBuyClick(GameItemData itmUse){
		GameUtil.ShowBuyDialog ();
		DialogBuy gcDialogBuy = GameUtil.gd.GetComponent<DialogBuy> ();
		gcDialogBuy.InitItem (itmUse, string.Empty);
		gcDialogBuy.SetBuyCallback (CBBuy);

		GameUtil.gd.ChangeLayers (LayerMask.NameToLayer ("UI_2"));
		GameUtil.gd.transform.position = new Vector3 (0, 0, -5);
}

	private void CBBuy(){
	}
}
