/*
 * Scrollable shop list of diamond packs, three per row. Setup asks the server for the
 * double-diamond status first. Only when it replies are the row count, layout and promo tag set,
 * the rows built and dragging enabled.
 */
using UnityEngine;

public partial class InAppBox : GameListView
{
    public InAppBox()
    {
    }

    protected override void SubStart()
    {
        // If asset bundles aren't ready, the setup below is skipped.
        if(!ABLoader.IsReady())
            return;

        CallService.Use(null).CheckDoubleDiamond(DoubleDiamondData.getCB(CBAfterCheckDoubleDiamond));

		m_btBack = transform.Find("bt_inapp_back").GetComponent<HudInput>();
        m_goPromoTag = transform.Find("promo_tag").gameObject;

		m_btBack.SetMouseUpCallback( delegate(GameObject g)
	            {
                    GameObject.Destroy(gameObject);
	            }
		);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Recycled rows outside 0 to m_nDataCount - 1 are hidden rather than filled.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        else
        {
            goList.gameObject.SetActive(true);
        }

        // The product list and the double-diamond list are read at the same index.
        goList.GetComponent<InAppBar>().SetItem(Purchase.m_arrProduct[goList.ItemId], DoubleDiamondData.m_arrDoubleDiamondInfo[goList.ItemId]);
        goList.GetComponent<InAppBar>().SetClickCallBack(OnBuyInApp);
    }

    private void OnBuyInApp(InAppProduct iapP)
    {
        Purchase.PurchaseItem(iapP.PRODUCT);
    }

    public override GameObject GetListItem()
    {
        GameObject go = (GameObject)Instantiate(Resources.Load("UI/shop/brivania_bar"));
        return go;
    }

    void CBAfterCheckDoubleDiamond()
    {
		m_nDataCount = Purchase.GetNumDiamondProduct();

		m_nNumColInRow=3;
        m_fOffsetX=0.1f;
        m_fOffsetY=0.1f;
        m_goPromoTag.SetActive(DoubleDiamondData.m_bDoubleDiamondActive);
        InitItem(true);
        // Dragging is enabled only after the rows exist.
        m_Drag.bProcess = true;
    }
}
