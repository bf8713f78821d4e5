/*
 * Shows one special bundle entry in a scrolling list. SetSpecialBundleItem, which the list view
 * calls for each visible slot, loads the bundle's prefab from the "special_bundle" asset bundle.
 * It then sets the slot up either with a buy button and store price or with a status button for
 * progress bundles. Clicks go back through delegates the list view assigns: m_acOnBuy receives
 * this slot's ItemId, and the detail and status popups call m_acLockDrag when they open and
 * m_acUnlockDrag through their close callbacks, so the list stays still while a popup is up.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialBundleItem : GameListItem
{
    GameObject m_goBundle;
    HudInput m_btBuy = null;
    HudInput m_btViewStatus = null;
    HudInput m_btDetail = null;
    /// <summary>
    /// Set by the list view after each SetSpecialBundleItem call; it receives the slot's list index
    /// (ItemId), not a shop id.
    /// </summary>
    internal System.Action<int> m_acOnBuy = null;
    internal System.Action m_acLockDrag = null;
    internal System.Action m_acUnlockDrag = null;
    string m_strDetailImg;
    string m_strStatusImg;
    /// <summary>
    /// Progress values passed on to the status popup; they only matter when m_bIsViewStatus is
    /// true.
    /// </summary>
    int m_nStatusCurrent;
    int m_nStatusMax;
    bool m_bIsViewStatus;
    List<ShopItem> m_listShop;

    GameObject m_goPromoIcon = null;
    GameObject m_goSpecialTag = null;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Slots are reused as the list scrolls, so this runs many times on the same object and must
    /// undo what the previous item set up. The "special_bundle" asset bundle has to be prepared
    /// before this is called, because the prefab is loaded from it by shopItem.IMG.
    /// </summary>
    public void SetSpecialBundleItem(ShopItem shopItem, List<ShopItem> listShop, bool bIsViewStatus = false, int nStatusCurrent = 0, int nStatusMax = 0)
    {
        m_btBuy = transform.Find("bt_buy").GetComponent<HudInput>();
        m_btViewStatus = transform.Find("bt_status").GetComponent<HudInput>();

        // Destroys the prefab of the item this slot showed before, so reused slots don't stack
        // bundles.
        if (m_goBundle != null)
        {
            GameObject.Destroy(m_goBundle);
        }
        GameObject goResource = (GameObject)ABLoader.Load("special_bundle", shopItem.IMG, typeof(GameObject));
        m_goBundle = Instantiate(goResource);


        m_nStatusCurrent = nStatusCurrent;
        m_nStatusMax = nStatusMax;
        m_bIsViewStatus = bIsViewStatus;
        // Normal bundles get a buy button with the store's localized price and currency; status
        // bundles hide it and show the progress button instead.
        if (m_bIsViewStatus == false)
        {
            m_btViewStatus.gameObject.SetActive(false);
            m_btBuy.gameObject.SetActive(true);

            string strPrice = string.Empty;
            string strCurrency = string.Empty;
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

        m_goBundle.transform.parent = transform;

        // Promotion
        GameObject goDiscount = m_goBundle.transform.Find("BG/Discount").gameObject;
        TextMesh tmDiscount = goDiscount.transform.Find("Text_Discount").GetComponent<TextMesh>();
        TextMesh tmPercent = goDiscount.transform.Find("Text_Percent").GetComponent<TextMesh>();

        // Promotion Time
        TextMesh tmLimitedTime = m_goBundle.transform.Find("BG/Limited_Time/Text_Limited_Time").GetComponent<TextMesh>();

        m_btDetail = m_goBundle.transform.Find("BG/bt_detail").GetComponent<HudInput>();

        tmDiscount.text = GameUtil.TEXT("sp_discount");
        tmLimitedTime.text = string.Empty;
        // For example DISCOUNT 20 shows the discount badge with "20%"; 0 or less hides the badge.
        if (shopItem.DISCOUNT > 0)
        {
            goDiscount.SetActive(true);
            tmPercent.text = string.Empty + shopItem.DISCOUNT + "%";
        }
        else
        {
            goDiscount.SetActive(false);
        }

        // The end date is shown only on purchasable bundles, never in status mode.
        if (shopItem.PROMOTIME > 0 && m_bIsViewStatus == false)
        {
            tmLimitedTime.gameObject.SetActive(true);
            tmLimitedTime.text = GameUtil.TEXT("promo_time_limited", shopItem.DATE_DISCOUNT.ToLongDateString());
        }
        else
        {
            tmLimitedTime.gameObject.SetActive(false);
        }


        Vector3 vLocalPos = Vector3.zero;
        // Offsets the bundle a little along z from the slot's origin and resets its scale to one.
        vLocalPos.z += -0.01f;
        m_goBundle.transform.localPosition = vLocalPos;
        m_goBundle.transform.localScale = Vector3.one;

        // Moves the instantiated prefab onto the slot's layer so the same camera draws it as the
        // rest of the list.
        GameUtil.ChangeLayers(gameObject.layer, m_goBundle);

        // Popup art is found by suffix, e.g. IMG "pack_a" gives "pack_a_details" and
        // "pack_a_status".
        m_strDetailImg = shopItem.IMG + "_details";
        m_strStatusImg = shopItem.IMG + "_status";

        m_btDetail.SetMouseUpCallback(OnViewDetail);

        m_goPromoIcon = m_goBundle.transform.Find("BG/Discount").gameObject;

        // A non-empty TAG names a child under BG to switch on; with no tag, the tag kept from the
        // slot's previous item is switched off and forgotten.
        if (shopItem.TAG != null && false == shopItem.TAG.Equals(string.Empty))
        {
            Transform tfSpecialTag = m_goBundle.transform.Find("BG/" + shopItem.TAG);
            if (tfSpecialTag != null )
            {
                m_goSpecialTag = tfSpecialTag.gameObject;
                m_goSpecialTag.SetActive(true);
            }
        }
        else
        {
            if (m_goSpecialTag != null )
            {
                m_goSpecialTag.SetActive(false);
            }
            m_goSpecialTag = null;
        }

        m_listShop = listShop;
    }

    /// <summary>
    /// ItemId is the slot's index in the list view's shop list, which the handler uses to find the
    /// product.
    /// </summary>
    void OnBuy(GameObject go)
    {
        m_acOnBuy(ItemId);
    }

    public void SetLockUnlockDrag(System.Action acLockDrag, System.Action acUnlockDrag)
    {
        m_acLockDrag = acLockDrag;
        m_acUnlockDrag = acUnlockDrag;
    }

    /// <summary>
    /// The popup is parented two levels up, outside the scrolling content. It gets the header
    /// object, the tag and this slot's buy delegate, and CBDetailClose as its close hook, which
    /// releases the drag lock taken here.
    /// </summary>
    void OnViewDetail(GameObject go)
    {
        GameObject goBundleDetail = (GameObject)GameObject.Instantiate(Resources.Load("UI/bundle/bundlePopupDetail"));
        goBundleDetail.transform.parent = transform.parent.parent;

        GameObject goForeground = m_goBundle.transform.Find("BG/header_text").gameObject;

        SpecialBundleDetailList sbdl = goBundleDetail.GetComponent<SpecialBundleDetailList>();
        sbdl.SetSpecialBundleItem(ItemId, m_listShop, m_bIsViewStatus, m_acOnBuy, m_strDetailImg, goForeground, m_goSpecialTag, CBDetailClose);

        if (m_acLockDrag != null)
        {
            m_acLockDrag();
        }
    }

    void OnViewStatus(GameObject go)
    {
        // Only status-mode slots open the progress popup.
        if (m_bIsViewStatus)
        {
            GameObject goBundleStatus = (GameObject)GameObject.Instantiate(Resources.Load("UI/bundle/bundlePopupStatus"));
            goBundleStatus.transform.parent = transform.parent.parent;

            GameObject goForeground = m_goBundle.transform.Find("BG/header_text").gameObject;
            SpecialBundleStatusList sbsl = goBundleStatus.GetComponent<SpecialBundleStatusList>();
            sbsl.SetSpecialBundleItem(m_strStatusImg, goForeground, CBStatusClose, m_nStatusCurrent, m_nStatusMax);

            if (m_acLockDrag != null)
            {
                m_acLockDrag();
            }
        }
    }

    /// <summary>
    /// Both close hooks release the drag lock that the matching open took.
    /// </summary>
    void CBDetailClose()
    {
        if (m_acUnlockDrag != null)
        {
            m_acUnlockDrag();
        }
    }

    void CBStatusClose()
    {
        if (m_acUnlockDrag != null)
        {
            m_acUnlockDrag();
        }
    }
}
