/*
 * Shows the diamond products for sale in a three-column list, where clicking a row buys that
 * product. SubStart first asks the service to check the double-diamond promotion, and the list
 * gets its count, layout and rows only when that callback runs. Dragging is switched on at the
 * same point. Each row pairs the product and the promotion entry at the same index.
 */
using UnityEngine;

public class InAppBox : GameListView {

	private HudInput m_btBack;
	private GameObject m_goPromoTag;
	protected override void SubStart ()
	{
		// Until the asset loader is ready, nothing is requested and the back button and promo tag
		// stay unset.
		if(!ABLoader.IsReady()){
			return;
		}
		
		CallService.Use(null).CheckDoubleDiamond(DoubleDiamondData.getCB(CBAfterCheckDoubleDiamond));

		m_btBack = transform.Find("bt_inapp_back").GetComponent<HudInput>();
		m_goPromoTag = transform.Find("promo_tag").gameObject;
		m_btBack.SetMouseUpCallback(delegate(GameObject g) {
			Destroy (this.gameObject);
		});
	}
	
	public override void UpdateListItem (GameListItem goList) {
		if(goList.ItemId >= m_nDataCount || goList.ItemId < 0 ){
			goList.gameObject.SetActive(false);
			return;
		}
		goList.gameObject.SetActive(true);
		// Both arrays are read with the same ItemId, so they must be in matching order and hold at
		// least m_nDataCount entries.
		goList.GetComponent<InAppBar>().SetItem(Purchase.m_arrProduct[goList.ItemId],DoubleDiamondData.m_arrDoubleDiamondInfo[goList.ItemId]);
		goList.GetComponent<InAppBar>().SetClickCallBack(OnBuyInApp);
	}

	void OnBuyInApp (InAppProduct iapP) {
		Purchase.PurchaseItem(iapP.PRODUCT);
	}
	
	public override GameObject GetListItem () {
		GameObject goListItem = (GameObject) Instantiate( Resources.Load("UI/shop/brivania_bar"));
		return goListItem;
	}

	void CBAfterCheckDoubleDiamond(){
		// For example, six products with three columns per row give two rows.
		m_nDataCount	= Purchase.GetNumDiamondProduct();
		m_nNumColInRow 	= 3;	
		m_fOffsetX		= 0.1f;
		m_fOffsetY 		= 0.1f;
		m_goPromoTag.SetActive(DoubleDiamondData.m_bDoubleDiamondActive);
		InitItem(true);
		m_Drag.bProcess  = true;
	}
	
}
