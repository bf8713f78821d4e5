/*
 * Shows a three-slot package offer popup. Start fills each slot's price from Purchase, then loads
 * the package_offer asset bundle, and when loading finishes an offer prefab is placed in each
 * slot. While the popup is open, every GameCharacter found at Start is made non-interactable each
 * frame; OnDestroy restores them and unloads the bundle. Closing plays the "end" animation, and
 * Update destroys the popup once that animation has nearly finished.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
public partial class OfferDialog : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Slot i uses the child offerImages_(i+1) and the PackageOffer shop ID at index i, so the
		// array size fixes how many offers are shown.
		m_btBuy = new HudInput[3];
		m_itmRoot = new Transform[3];
		for (int i = 0; i < m_btBuy.Length; i++) {
            m_itmRoot [i] = transform.Find ("popup/popUp_offerDialog/offerImages_" + (i + 1));
            m_btBuy [i] = m_itmRoot [i].Find ("bt_buy").GetComponent<HudInput> ();
			m_btBuy [i].SetMouseUpCallback (OnBuyOffer);
			string strPrice, strCurrency;
			// Price and currency fill separate text objects on the buy button for the same
			// product.
			Purchase.GetPurchasePrice (PackageOffer.Obj.ShopID (i), out strPrice, out strCurrency);
			m_btBuy [i].transform.Find ("text_price").GetComponent<TypogenicText> ().Text = strPrice;
			m_btBuy [i].transform.Find ("text_currency").GetComponent<TypogenicText> ().Text = strCurrency;
		}

        m_btClose = transform.Find("popup/popUp_offerDialog/bt_close/bt_close").GetComponent<HudInput>();
        // The Canvas renders with the camera named UI_Camera_6, which must exist in the scene when
        // Start runs.
        GameObject worldCECamera = UnityEngine.GameObject.Find("UI_Camera_6");
        GetComponent<Canvas> ().worldCamera = worldCECamera.GetComponent<Camera>();
		m_btClose.SetMouseUpCallback((go)=>{
				OnClose ();
									});
		m_anim = GetComponentInChildren<Animator> ();
        base.Invoke("PlayPopUpSound", 0.3f);
        // Offer images cannot be built until this coroutine finishes, so PrepareOfferImage is
        // reached only through OnPrepareDone.
        StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("package_offer", OnPrepareDone, null));
		// Characters present at Start are the only ones blocked and later restored.
		m_gchars = FindObjectsOfType<GameCharacter> ();
	}
	void OnPrepareDone(){
		LoadOfferImage ();
	}
    void PlayPopUpSound() {
        SceneManage.PlaySound("stars1", false);
    }
	// Update is called once per frame
	void Update () {
		if (m_bClose == true) {
			AnimatorStateInfo animStateInfo = m_anim.GetCurrentAnimatorStateInfo (0);
			if (animStateInfo.IsName ("end")) {
				// Destroying at 98% of the "end" state lets the closing animation nearly finish
				// before the popup is removed.
				if (m_anim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.98f) {
					Destroy (this.gameObject);
					return;
				}
			}
		}
		// Interaction is switched off again every frame, so the characters stay blocked for as
		// long as the popup exists.
		if (m_gchars != null) {
			for (int i = 0; i < m_gchars.Length; i++) {
				m_gchars [i].m_bInteracable = false;
			}
		}
	}
	void OnClose(){
		m_anim.Play ("end");
		m_bClose = true;
		// SetTypeOffer(-1) is called as soon as closing starts, before the animation ends.
		PackageOffer.Obj.SetTypeOffer (-1);
	}
	void OnDestroy(){
		if (m_gchars != null) {
			for (int i = 0; i < m_gchars.Length; i++) {
				m_gchars [i].m_bInteracable = true;
			}
		}
		// Passing true unloads the package_offer bundle together with the objects loaded from it,
		// including the slot prefabs.
		ABLoader.Unload ("package_offer", true);
	}


	/// <summary>
	/// The pressed button is matched against m_btBuy to get the offer index; if no button matches,
	/// the index stays -1 and nothing is bought.
	/// </summary>
	void OnBuyOffer(GameObject go)	{
		int nIndexOffer = -1;
		for (int i = 0; i < m_btBuy.Length; i++) {
			if (m_btBuy [i].gameObject == go) {
				nIndexOffer = i;	
				break;
			}
		}
		if (nIndexOffer > -1) {
			string strProductId = PackageOffer.Obj.ShopID(nIndexOffer);
			CallService.Use(null).FakePurchase((b,s)=>{},strProductId,"1");
			// OnClose is passed to the purchase, so the popup closes when Purchase calls it back.
			Purchase.PurchaseItemByProductName (strProductId, OnClose);
		}
	}

	void LoadOfferImage(){
		PrepareOfferImage ();
	}
	void ChangeOfferImage(){
		List<ShopItem> li = BrivaNiaShop.Get ().m_listPackageOffer;
		string str =  li [m_nCurrentOffer].IMG;
		PrepareOfferImage ();
	}
	void PrepareOfferImage(){
		for (int i = 0; i < m_itmRoot.Length; i++) {
			// Each slot instantiates its own prefab from the bundle, named by ShopIMG(i), and
			// m_goOffer is left holding the last one.
			GameObject go = (GameObject)ABLoader.Load ("package_offer", PackageOffer.Obj.ShopIMG (i), typeof(GameObject));
			m_goOffer = (GameObject)Instantiate (go);
			m_goOffer.transform.parent = m_itmRoot [i];
			Vector3 v3 = Vector3.zero;
			// Moving the prefab 0.01 toward the camera on z keeps it in front of the slot
			// background.
			v3.z -= 0.01f;
			m_goOffer.transform.localPosition = v3;
			m_goOffer.transform.localScale = Vector3.one;

			GameObject goBossRush = m_goOffer.transform.Find ("BG/Discount").gameObject;
			TextMesh tmDiscount = goBossRush.transform.Find ("Text_Discount").GetComponent<TextMesh> ();
			TextMesh tmPercent = goBossRush.transform.Find ("Text_Percent").GetComponent<TextMesh> ();
			TextMesh textLimitedTime = m_goOffer.transform.Find ("BG/Limited_Time/Text_Limited_Time").GetComponent<TextMesh> ();
			tmDiscount.text = GameUtil.TEXT ("sp_discount");
			textLimitedTime.text = string.Empty;
			ShopItem shopItem = PackageOffer.Obj.GetShopItem (i);
            // The discount badge is shown only for a positive DISCOUNT; for example 30 shows
            // "30%".
            if (shopItem.DISCOUNT > 0)
            {
                goBossRush.SetActive(true);
                tmPercent.text = string.Empty + shopItem.DISCOUNT + "%";
			} else {
				goBossRush.SetActive (false);
			}
			// A positive PROMOTIME shows the limited-time label with DATE_DISCOUNT as a long date;
			// otherwise the label is hidden.
			if (shopItem.PROMOTIME > 0L) {
				textLimitedTime.gameObject.SetActive (true);
				textLimitedTime.text = GameUtil.TEXT ("promo_discount", shopItem.DATE_DISCOUNT.ToLongDateString ());
			} else {
				textLimitedTime.gameObject.SetActive (false);
			}
        }
	}
}
