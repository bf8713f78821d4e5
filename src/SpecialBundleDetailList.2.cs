/*
 * Detail popup for a single shop bundle. SetSpecialBundleItem stores the callbacks and image name,
 * fills in the buy button's price, and copies in the title sprite and promo icon. It then sets the
 * list to one row and builds it with InitItem. GetListItem and UpdateListItem create and refresh
 * that row as a SpecialBundleDetailBar. The close button destroys the popup, and OnDestroy then
 * runs m_acOnClose.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class SpecialBundleDetailList : GameListView
{
	public SpecialBundleDetailList()
	{
	}
	
	protected override void SubStart()
	{
		m_closeBtn = transform.Find("DLG/bt_close/bt_close").GetComponent<HudInput>();
		m_closeBtn.SetMouseUpCallback(
			(GameObject go)=>{
				GameObject.Destroy(this.gameObject);
			});
	}
	
	void Update ()
	{
		
	}

	void OnDestroy()
	{
		// The close callback runs whenever the popup is destroyed, not only from the close button.
		if( m_acOnClose == null )
			return;
		
		m_acOnClose(); 
	}
	
	
	public override void UpdateListItem(GameListItem goList)
	{
		// Rows outside 0 to m_nDataCount - 1 are hidden, so with m_nDataCount at 1 only row 0
		// shows.
		if(goList.ItemId < 0 || goList.ItemId >= m_nDataCount) 
		{
			goList.gameObject.SetActive(false);
			return;
		}
		
		SpecialBundleDetailBar item = goList.GetComponent<SpecialBundleDetailBar>();
		item.Init(m_strDetailImg);
		
		goList.gameObject.SetActive(true);
	}
	
	public override GameObject GetListItem()
	{
		GameObject goPref = GameObject.Instantiate( (GameObject)Resources.Load( "UI/bundle/bundleDetail_item" ) ) as GameObject;
		SpecialBundleDetailBar content = goPref.GetComponent<SpecialBundleDetailBar>();
		content.Init(m_strDetailImg);
		
		return goPref;
	}
	
	public void SetSpecialBundleItem(int nItemId, List<ShopItem> listShop,
		bool bIsViewStatus, 
		Action<int> acOnBuy,
		string strDetailImg,
		GameObject goTitle,
		GameObject goPromoIcon,
		Action acOnClose)
	{	
		m_nItemId = nItemId;
		m_acOnBuy = acOnBuy;
		m_acOnClose = acOnClose;
		m_strDetailImg = strDetailImg;
		
		m_btBuy = transform.Find("DLG/bt_buy").GetComponent<HudInput>();
		string strPrice = string.Empty;
		string strCurrency = string.Empty;
		
		m_listShop = listShop;
		// nItemId indexes listShop and is also the value passed to m_acOnBuy.
		ShopItem item = m_listShop[nItemId];
		Purchase.GetPurchasePrice(item.SHOP_ID, out strPrice, out strCurrency);
		m_btBuy.transform.Find("text_price").GetComponent<TypogenicText>().Text = strPrice;
		m_btBuy.transform.Find("text_currency").GetComponent<TypogenicText>().Text = strCurrency;
		
		// In view mode the buy button is greyed and gets no click callback, so the bundle can't be
		// bought from here.
		if(bIsViewStatus)
		{
			GameUtil.UpdateBtnSelected(m_btBuy, new Color(0.6f,0.6f,0.6f,0.6f));
		}
		else 
		{
			m_btBuy.SetMouseUpCallback(OnBuy);
		}
		
		// The title is a new sprite built from the texture of goTitle's sprite, placed under
		// DLG/title.
		GameObject goTitleImg = new GameObject();
		goTitleImg.AddComponent<SpriteRenderer>();
		goTitleImg.name = goTitle.name;
		goTitleImg.layer = goTitle.layer;
		
		Sprite sprClickedSprite = goTitle.GetComponent<SpriteRenderer>().sprite;
		Texture2D textureOriginal = sprClickedSprite.texture;
		Vector4 paddingv4 = UnityEngine.Sprites.DataUtility.GetPadding(sprClickedSprite);
		
		// Shifts the rect by the left and bottom padding and shrinks it by the padding on
		// every side.
		Rect textureRect = new Rect(sprClickedSprite.rect.x + paddingv4.x, 
									sprClickedSprite.rect.y + paddingv4.y, 
									sprClickedSprite.rect.width - paddingv4.x - paddingv4.z, 
									sprClickedSprite.rect.height - paddingv4.y - paddingv4.w);
		
		// With rect x 10, width 100 and left and right padding 4 and 6, the new rect starts at 14
		// and is 90 wide. The sprite is centred at 100 pixels per unit.
		goTitleImg.GetComponent<SpriteRenderer>().sprite = Sprite.Create(textureOriginal, textureRect, new Vector2(0.5f,0.5f), 100.0f);
		goTitleImg.transform.parent = transform.Find("DLG/title");
		goTitleImg.transform.localPosition = new Vector3(0, 0, 0);
		goTitleImg.transform.localScale = new Vector3(1f, 1f, 1f);
		
		if(goPromoIcon != null)
		{
			// The promo icon is optional and is cloned under special_promo_icon.
			GameObject goPromoCloneMethod = GameObject.Instantiate(goPromoIcon) as GameObject;
			goPromoCloneMethod.transform.parent = transform.Find("DLG/special_promo_icon");
			goPromoCloneMethod.transform.localPosition = new Vector3(0, 0, 0);
			goPromoCloneMethod.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		
		// 번들 하나를 보여주기 위함
		m_nDataCount = 1;
		InitItem(true);
	}
	
	/// <summary>
	/// Wired only outside view mode; reports the bundle's index.
	/// </summary>
	private void OnBuy(GameObject go)
	{
		m_acOnBuy(m_nItemId);
	}
}
