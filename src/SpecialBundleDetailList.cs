/*
 * A single-row list dialog for one special bundle. SetSpecialBundleItem fills in the price, buy
 * button, cloned title and promo icon, then builds one detail row. The close button destroys the
 * dialog, and OnDestroy then reports the close to the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Sprites;

public class SpecialBundleDetailList : GameListView
{
    HudInput m_closeBtn;

    HudInput m_btBuy;
    List<ShopItem> m_listShop;

    internal Action m_acOnClose;
    Action<int> m_acOnBuy;

    string m_strDetailImg;

    int m_nItemId;

    protected override void SubStart()
    {
        m_closeBtn = transform.Find("DLG/bt_close/bt_close").GetComponent<HudInput>();
        m_closeBtn.SetMouseUpCallback((GameObject go) =>
        {
            Destroy(gameObject);
        });
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Any destruction of the dialog, not only the close button, invokes the close callback.
    /// </summary>
    void OnDestroy()
    {
        m_acOnClose?.Invoke();
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Rows outside the data range are hidden. With m_nDataCount set to 1, only row 0 is shown.
        if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        SpecialBundleDetailBar goDetailBar = goList.GetComponent<SpecialBundleDetailBar>();
        goDetailBar.Init(m_strDetailImg);
        goList.gameObject.SetActive(true);
    }

    public override GameObject GetListItem()
    {
        GameObject goGameObject = Instantiate((GameObject)Resources.Load("UI/bundle/bundleDetail_item"));
        SpecialBundleDetailBar goDetailBar = goGameObject.GetComponent<SpecialBundleDetailBar>();
        goDetailBar.Init(m_strDetailImg);
        return goGameObject;
    }

    /// <summary>
    /// nItemId indexes listShop and is passed back to acOnBuy. In view mode the buy button is
    /// greyed and gets no click handler.
    /// </summary>
    public void SetSpecialBundleItem(int nItemId, List<ShopItem> listShop, bool bIsViewStatus, Action<int> acOnBuy, string strDetailImg,
        GameObject goTitle, GameObject goPromoIcon, Action acOnClose)
    {
        m_nItemId = nItemId;
        m_acOnBuy = acOnBuy;
        m_acOnClose = acOnClose;

        m_strDetailImg = strDetailImg;
        m_btBuy = transform.Find("DLG/bt_buy").GetComponent<HudInput>();
        string strPrice = string.Empty;
        string strCurrency = string.Empty;

        m_listShop = listShop;
        ShopItem shopItem = m_listShop[nItemId];
        Purchase.GetPurchasePrice(shopItem.SHOP_ID, out strPrice, out strCurrency);
        m_btBuy.transform.Find("text_price").GetComponent<TypogenicText>().Text = strPrice;
        m_btBuy.transform.Find("text_currency").GetComponent<TypogenicText>().Text = strCurrency;

        if (bIsViewStatus)
        {
            GameUtil.UpdateBtnSelected(m_btBuy, new Color(0.6f, 0.6f, 0.6f, 0.6f));
        }
        else
        {
            m_btBuy.SetMouseUpCallback(OnBuy);
        }

        GameObject cloneTitle = new GameObject();
        cloneTitle.AddComponent<SpriteRenderer>();
        cloneTitle.name = goTitle.name;
        cloneTitle.layer = goTitle.layer;
        Sprite originSprite = goTitle.GetComponent<SpriteRenderer>().sprite;

        // Builds a new sprite from the same texture, with the transparent padding cut off (padding
        // x/y trim left/bottom, z/w trim right/top). A 200-pixel-wide rect with x 10 and z 6
        // becomes 184 wide, with a centre pivot at 100 pixels per unit.
        var tex = originSprite.texture;
        var padding = DataUtility.GetPadding(originSprite);
        var r = new Rect(originSprite.rect.x + padding.x, originSprite.rect.y + padding.y,
                         originSprite.rect.width - padding.x - padding.z, originSprite.rect.height - padding.y - padding.w);

        cloneTitle.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, r, new Vector2(0.5f, 0.5f), 100);
        cloneTitle.transform.parent = transform.Find("DLG/title");
        cloneTitle.transform.localPosition = new Vector3(0f, 0f, 0f);
        cloneTitle.transform.localScale = new Vector3(1f, 1f, 1f);

        if (goPromoIcon != null)
        {
            GameObject promoIconClone = Instantiate(goPromoIcon);
            promoIconClone.transform.parent = transform.Find("DLG/special_promo_icon");
            promoIconClone.transform.localPosition = new Vector3(0f, 0f, 0f);
            promoIconClone.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        // Set before InitItem so the list builds exactly one row using m_strDetailImg.
        m_nDataCount = 1;
        InitItem(true);
    }

    private void OnBuy(GameObject go)
    {
        m_acOnBuy(m_nItemId);
    }
}
