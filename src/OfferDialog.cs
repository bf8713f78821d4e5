/*
 * Shows a three-slot package offer popup. Start wires each slot's buy button and price labels and
 * starts loading the "package_offer" asset bundle. The bundle's completion callback then
 * instantiates one offer image per slot with its discount and promotion labels. While the dialog
 * exists, Update sets m_bInteracable to false on every GameCharacter found at Start; OnDestroy
 * sets them back to true and unloads the bundle. Closing plays the "end" animation, and Update
 * destroys the object once that state has nearly finished.
 */
using System.Collections.Generic;
using UnityEngine;

public class OfferDialog : MonoBehaviour
{
    /// <summary>
    /// Buy buttons in slot order; OnBuyOffer maps a clicked button back to its slot index by
    /// searching this array.
    /// </summary>
    HudInput[] m_btBuy;
    /// <summary>
    /// Slot roots; slot i pairs with PackageOffer.Obj's ShopID(i), ShopIMG(i) and GetShopItem(i).
    /// </summary>
    Transform[] m_itmRoot;
    HudInput m_btClose;
    /// <summary>
    /// Set by OnClose so Update starts waiting for the "end" animation before destroying the
    /// dialog.
    /// </summary>
    bool m_bClose = false;
    Animator m_anim = null;
    /// <summary>
    /// Captured once in Start, so characters created later are not locked or unlocked by this
    /// dialog.
    /// </summary>
    GameCharacter[] m_gchars;
    /// <summary>
    /// Each loop pass in PrepareOfferImage overwrites this, so it ends up holding only the last
    /// slot's instance.
    /// </summary>
    GameObject m_goOffer;
    int m_nCurrentOffer = 0;
    
    void Start()
    {
        m_btBuy = new HudInput[3];
        m_itmRoot = new Transform[3];
        for (int i = 0; i < m_btBuy.Length; ++i)
        {
            // Child names are 1-based, so slot i = 0 looks up offerImages_1.
            m_itmRoot[i] = transform.Find("popup/popUp_offerDialog/offerImages_" + (i + 1));

            m_btBuy[i] = m_itmRoot[i].Find("bt_buy").GetComponent<HudInput>();
            m_btBuy[i].SetMouseUpCallback(OnBuyOffer);

            string strPrice = string.Empty;
            string strSymbol = string.Empty;
            Purchase.GetPurchasePrice(PackageOffer.Obj.ShopID(i), out strPrice, out strSymbol);
            m_btBuy[i].transform.Find("text_price").GetComponent<TypogenicText>().Text = strPrice;
            m_btBuy[i].transform.Find("text_currency").GetComponent<TypogenicText>().Text = strSymbol;
        }

        m_btClose = transform.Find("popup/popUp_offerDialog/bt_close/bt_close").GetComponent<HudInput>();

        var uiCameta = GameObject.Find("UI_Camera_6");
        GetComponent<Canvas>().worldCamera = uiCameta.GetComponent<Camera>();

        m_btClose.SetMouseUpCallback((GameObject go) =>
        {
            OnClose();
        });
        m_anim = GetComponentInChildren<Animator>();
        // Invoke looks the method up by name, so renaming PlayPopUpSound also requires changing
        // this string.
        Invoke("PlayPopUpSound", 0.3f);
        // Offer images come from this bundle, so LoadOfferImage must wait for the completion
        // callback rather than run here.
        StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("package_offer",
                       () => { OnPrepareDone(); }, null));

        m_gchars = FindObjectsOfType<GameCharacter>();
    }

    void OnPrepareDone()
    {
        LoadOfferImage();
    }

    void PlayPopUpSound()
    {
        SceneManage.PlaySound("stars1");
    }
    void Update()
    {
        if(m_bClose)
        {
            AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
            
            if(stateInfo.IsName("end"))
            {
                // With a one-second "end" clip, destruction happens about 0.98 s after OnClose.
                if ( m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.98f)
                {
                    Destroy(gameObject);
                    return;
                }
            }
        }

        // Reapplied every frame, so characters stay non-interactive for as long as the dialog is
        // open, even if other code re-enables them.
        if(m_gchars != null)
        {
            for(int i = 0; i < m_gchars.Length; ++i)
            {
                m_gchars[i].m_bInteracable = false;
            }
        }
    }

    void OnClose()
    {
        m_anim.Play("end");
        m_bClose = true;

        // -1 is passed to PackageOffer when the dialog closes.
        PackageOffer.Obj.SetTypeOffer(-1);
    }

    void OnDestroy()
    {
        if (m_gchars != null)
        {
            for (int i = 0; i < m_gchars.Length; ++i)
            {
                m_gchars[i].m_bInteracable = true;
            }
        }

        ABLoader.Unload("package_offer");
    }

    void OnBuyOffer(GameObject go)
    {
        // Stays -1 if the sender matches no buy button, in which case no purchase is started.
        int nIndex = -1;
        for (var i = 0; i < m_btBuy.Length; i++)
        {
            if (m_btBuy[i].gameObject == go)
            {
                nIndex = i;
                break;
            }
        }

        if (nIndex > -1)
        {
            string strId = PackageOffer.Obj.ShopID(nIndex);
            CallService.Use().FakePurchase((bool bObj, string strObj) =>
            {

            }, strId, "1");
            // OnClose is passed as the purchase callback, so the dialog starts its close animation
            // once the purchase call reports back.
            Purchase.PurchaseItemByProductName(strId, OnClose);
        }
    }

    void LoadOfferImage()
    {
        PrepareOfferImage();
    }

    void ChangeOfferImage()
    {
        List<ShopItem> items = BrivaNiaShop.Get().m_listPackageOffer;
        string strIMG = items[m_nCurrentOffer].IMG;

        PrepareOfferImage();
    }

    void PrepareOfferImage()
    {
        for (int i = 0; i < m_itmRoot.Length; ++i)
        {
            GameObject resImage = ABLoader.Load("package_offer", PackageOffer.Obj.ShopIMG(i), typeof(GameObject)) as GameObject;
            m_goOffer = Instantiate(resImage);
            m_goOffer.transform.parent = m_itmRoot[i];
            Vector3 vTemp = Vector3.zero;
            // Shifts the image 0.01 toward negative z relative to its slot root.
            vTemp.z -= 0.01f;
            m_goOffer.transform.localPosition = vTemp;
            m_goOffer.transform.localScale = Vector3.one;

            GameObject goDiscount = m_goOffer.transform.Find("BG/Discount").gameObject;
            TextMesh txtDiscount = goDiscount.transform.Find("Text_Discount").GetComponent<TextMesh>();
            TextMesh txtPercent = goDiscount.transform.Find("Text_Percent").GetComponent<TextMesh>();
            TextMesh txtTime = m_goOffer.transform.Find("BG/Limited_Time/Text_Limited_Time").GetComponent<TextMesh>();
            txtDiscount.text = GameUtil.TEXT("sp_discount");
            txtTime.text = string.Empty;

            ShopItem item = PackageOffer.Obj.GetShopItem(i);
            // The discount badge shows only for a positive DISCOUNT; for example, 20 displays
            // "20%".
            if (item.DISCOUNT > 0)
            {
                goDiscount.SetActive(true);
                txtPercent.text = string.Empty + item.DISCOUNT + "%";
            }
            else
            {
                goDiscount.SetActive(false);
            }

            // The limited-time label shows only when PROMOTIME is positive, with DATE_DISCOUNT
            // formatted as a long date.
            if (item.PROMOTIME > 0)
            {
                txtTime.gameObject.SetActive(true);
                txtTime.text = GameUtil.TEXT("promo_discount", item.DATE_DISCOUNT.ToLongDateString());
            }
            else
            {
                txtTime.gameObject.SetActive(false);
            }
        }
    }
}
