/*
 * Shows one shop bundle as a list row. SetSpecialBundleItem loads the bundle's prefab from the
 * "special_bundle" asset bundle and places it under the item. It then fills in the discount,
 * limited-time and tag visuals, and shows either a buy button or a status button. Buy passes
 * ItemId to m_acOnBuy, which the list view assigns after binding. The detail and status buttons
 * open popups, lock dragging through the action given to SetLockUnlockDrag, and unlock it when the
 * popup reports that it closed. SetSpecialBundleItem must run before any button is pressed,
 * because the popups read m_goBundle and the image names it stores.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class SpecialBundleItem : GameListItem 
{
    public SpecialBundleItem() { }
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Runs every time the list view binds this item to a row, so the same item can show different
    /// bundles over its life. bIsViewStatus picks the status button instead of the buy button. The
    /// two counts are only stored for the status popup.
    /// </summary>
    public void SetSpecialBundleItem(ShopItem shopItem, List<ShopItem> listShop, bool bIsViewStatus = false, int nStatusCurrent = 0, int nStatusMax = 0)
    { 
        m_btBuy = transform.Find("bt_buy").GetComponent<HudInput>();
        m_btViewStatus = transform.Find("bt_status").GetComponent<HudInput>();
        // The previous row's bundle visual is destroyed first; otherwise the old prefab would stay
        // as a child next to the new one.
        if (m_goBundle != null)
            Destroy(m_goBundle);


        GameObject goTarget = (GameObject)ABLoader.Load("special_bundle", shopItem.IMG, typeof(GameObject) );
        m_goBundle = (GameObject)Instantiate(goTarget);

        m_nStatusCurrent = nStatusCurrent;
        m_nStatusMax = nStatusMax;

        m_bIsViewStatus = bIsViewStatus;
        if (!m_bIsViewStatus)
        {
            m_btViewStatus.gameObject.SetActive(false);
            m_btBuy.gameObject.SetActive(true);

            string strPrice = string.Empty;
            string strCurrency = string.Empty;
            // Price and currency are looked up by SHOP_ID as ready strings and written unchanged
            // into the two labels on the buy button.
            Purchase.GetPurchasePrice(shopItem.SHOP_ID, out strPrice, out strCurrency);
            m_btBuy.transform.Find("text_price").GetComponent<TypogenicText>().Text = strPrice;
            m_btBuy.transform.Find("text_currency").GetComponent<TypogenicText>().Text = strCurrency;

            m_btBuy.SetMouseUpCallback(OnBuy);
        }
        else
        {
            m_btViewStatus.gameObject.SetActive(true);
            m_btBuy.gameObject.SetActive(false);
            m_btViewStatus.SetMouseUpCallback(OnViewStatus);
        }
       
        m_goBundle.transform.parent = this.transform;

        GameObject DiscountObj = m_goBundle.transform.Find("BG/Discount").gameObject;
        TextMesh txtDiscountTitle = DiscountObj.transform.Find("Text_Discount").GetComponent<TextMesh>();
        TextMesh txtDiscount = DiscountObj.transform.Find("Text_Percent").GetComponent<TextMesh>();
        TextMesh txtTitle = m_goBundle.transform.Find("BG/Limited_Time/Text_Limited_Time").GetComponent<TextMesh>();

        m_btDetail = m_goBundle.transform.Find("BG/bt_detail").GetComponent<HudInput>();


        txtDiscountTitle.text = GameUtil.TEXT("sp_discount");


        txtTitle.text = string.Empty;
        // discount
        if (shopItem.DISCOUNT > 0)
        {
            DiscountObj.SetActive(true);
            // For example, DISCOUNT 30 shows "30%". Prefixing string.Empty makes the expression a
            // string concatenation.
            txtDiscount.text = string.Empty + shopItem.DISCOUNT + "%";
        }
        else
        {
            DiscountObj.SetActive(false);
        }

        // limit data
        if (shopItem.PROMOTIME > 0 && !bIsViewStatus)
        {
            txtTitle.gameObject.SetActive(true);
            txtTitle.text = GameUtil.TEXT("promo_time_limited", shopItem.DATE_DISCOUNT.ToLongDateString());
        }
        else
        {
            txtTitle.gameObject.SetActive(false);
        }


        Vector3 targetpos = Vector3.zero;
        // The bundle sits at the item's origin, offset by 0.01 toward negative z.
        targetpos.z -= 0.01f;
        m_goBundle.transform.localPosition = targetpos;
        m_goBundle.transform.localScale = Vector3.one;

        // Puts the instantiated bundle on this item's layer.
        GameUtil.ChangeLayers(gameObject.layer, m_goBundle);


        // The popups get image names derived from IMG: "pack" gives "pack_details" and
        // "pack_status". The status bars then append "_1", "_2" and so on to the status name.
        m_strDetailImg = shopItem.IMG + "_details";
        m_strStatusImg = shopItem.IMG + "_status";

        
        m_btDetail.SetMouseUpCallback(OnViewDetail);

        // change promo icon 
        m_goPromoIcon = m_goBundle.transform.Find("BG/Discount").gameObject;
        // A non-empty TAG activates the child of that name under BG and remembers it, so the
        // detail popup can show it too. A null or empty TAG hides and forgets the remembered tag.
        if (shopItem.TAG != null && !shopItem.TAG.Equals(string.Empty))
        {
            Transform targettag = m_goBundle.transform.Find("BG/" + shopItem.TAG);
            if (targettag != null)
            {
                m_goSpecialTag = targettag.gameObject;
                m_goSpecialTag.SetActive(true);
            }
        }
        else
        {
            if (m_goSpecialTag != null)
                m_goSpecialTag.SetActive(false);
            m_goSpecialTag = null;
        }

        // The whole list is kept because the detail popup receives it together with this item's
        // ItemId.
        m_listShop = listShop;

    }

    /// <summary>
    /// ItemId is this row's index into the list view's m_listShop.
    /// </summary>
    void OnBuy( GameObject go )
    {
        m_acOnBuy(ItemId);
    }

    /// <summary>
    /// These actions let an open popup stop the surrounding list from being dragged. Both are
    /// null-checked before use.
    /// </summary>
    public void SetLockUnlockDrag(System.Action acLockDrag, System.Action acUnlockDrag)
    {
        m_acLockDrag = acLockDrag;
        m_acUnlockDrag = acUnlockDrag;
    }


    void OnViewDetail(GameObject go)
    {
        GameObject CharacterDetail = Instantiate(Resources.Load("UI/bundle/bundlePopupDetail") as GameObject);
        // The popup is attached to this item's grandparent, not under the item or the list
        // content.
        CharacterDetail.transform.parent = transform.parent.parent;

        GameObject goTitle = m_goBundle.transform.Find("BG/header_text").gameObject;
        SpecialBundleDetailList CharacterDetailDlg = CharacterDetail.GetComponent<SpecialBundleDetailList>();
        // The detail popup gets the buy action and CBDetailClose, so it can start a purchase
        // itself and report when it closes.
        CharacterDetailDlg.SetSpecialBundleItem(ItemId, m_listShop, m_bIsViewStatus, m_acOnBuy, m_strDetailImg, goTitle, m_goSpecialTag, CBDetailClose);

        if (m_acLockDrag != null)
            m_acLockDrag.Invoke();
    }

    void OnViewStatus(GameObject go)
    {
        // The status popup opens only in status mode, the same mode in which the status button is
        // made visible.
        if (m_bIsViewStatus)
        {
            GameObject StatusDetail = Instantiate(Resources.Load("UI/bundle/bundlePopupStatus") as GameObject);
            StatusDetail.transform.parent = transform.parent.parent;

            GameObject goTitle = m_goBundle.transform.Find("BG/header_text").gameObject;
            SpecialBundleStatusList statusDlg = StatusDetail.GetComponent<SpecialBundleStatusList>();
            // The status popup builds nStatusMax bars and marks the first nStatusCurrent of them
            // as clear.
            statusDlg.SetSpecialBundleItem(m_strStatusImg, goTitle, CBStatusClose, m_nStatusCurrent, m_nStatusMax);

            if (m_acLockDrag != null)
                m_acLockDrag.Invoke();
        }     
    }

    /// <summary>
    /// Each close callback undoes only the drag lock taken when its popup opened.
    /// </summary>
    void CBDetailClose()
    {
        if (m_acUnlockDrag != null)
            m_acUnlockDrag.Invoke();
    }

    void CBStatusClose()
    {
        if (m_acUnlockDrag != null)
            m_acUnlockDrag.Invoke();
    }
}
