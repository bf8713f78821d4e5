/*
 * Connects the game to Unity IAP and to the game server's purchase endpoints. InitializePurchase
 * registers every shop list's items as consumables and hands one shared Purchase instance to
 * UnityPurchasing; OnInitialized then fills the static product list that the lookups, price
 * queries and dialogs read. A store purchase starts in PurchaseItem or PurchaseItemByProductName,
 * which set bIsPurchasing, and ProcessPurchase forwards the receipt to the server, keeping the
 * transaction pending until CBPurcaseInApp confirms it. Energy, gold and slot purchases go through
 * ShowPurchase, which picks a dialog from s_purchaseType, and through server callbacks that write
 * the returned data into the save.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class Purchase : IStoreListener
{
    /// <summary>
    /// Selects the dialog that ShowPurchase opens: 0 diamonds, 1 energy refill, 2 gold, 3 hero
    /// slot, 4 item slot, 5 friend slot. It is -1 until a Show method sets it, and ShowPurchase
    /// does nothing for a value outside 0 to 5.
    /// </summary>
    public static int s_purchaseType = -1;
    /// <summary>
    /// Invoked by the hero and item slot callbacks after a status 1 response; nothing here clears
    /// it, so it stays set for later purchases.
    /// </summary>
    public static Action s_cbPurchaseDone;

    /// <summary>
    /// Created by InitializePurchase and registered as the store listener; the static methods reach
    /// the controller, the dialogs and the pending state through it, so InitializePurchase has to
    /// run before any of them.
    /// </summary>
    private static Purchase m_purChase;
    private IStoreController m_Controller;
    private IAppleExtensions m_AppleExtensions;
    private CrossPlatformValidator m_Validator; // validator object

    /// <summary>
    /// Set when a store purchase is initiated and cleared by OnPurchaseFailed, by the editor branch
    /// of ProcessPurchase and at the end of CBPurcaseInApp.
    /// </summary>
    internal static bool bIsPurchasing = false;
    /// <summary>
    /// Null until the store reports initialization success or failure; GetNumDiamondProduct,
    /// PurchaseItemByProductName, GetPurchasePrice and the diamond branch of ShowPurchase index it
    /// without a null check.
    /// </summary>
    internal static List<InAppProduct> m_arrProduct = null;
    internal static Action s_acPurchaseContinue;
    internal InAppBox m_goPurchaseWindows = null;
    internal MoneyBox m_goMoneyBox = null;

    /// <summary>
    /// Store product whose receipt has gone to the server; CBPurcaseInApp confirms it with the
    /// controller once the server answers with status 1.
    /// </summary>
    Product m_productPending = null;
    /// <summary>
    /// One-shot completion action from PurchaseItemByProductName, run and cleared after a
    /// successful verification.
    /// </summary>
    Action m_acPurchaseDone =null;

    /***
     * Get Number of Diamonds product
     ***/
    internal static int GetNumDiamondProduct()
    {
        // Requires m_arrProduct to be set by OnInitialized or OnInitializeFailed; after a failed
        // initialization the list is empty and the count is 0.
        int nReturn = 0;
        for (int i = 0; i < m_arrProduct.Count; ++i)
        {
            if (m_arrProduct[i].nProducType == InAppProduct.IAP_TYPE.DIAMONDS)
                nReturn++;
        }
        return nReturn;
    }

    /***
     * Is purchase window shows work
     ***/
    internal static bool IsPurchaseWorking()
    {
        // A purchase counts as in progress while either dialog reference is held, even when no
        // store transaction is running.
        if (m_purChase != null)
        {
            if (m_purChase.m_goPurchaseWindows != null) return true;
            if (m_purChase.m_goMoneyBox != null) return true;
        }
        return bIsPurchasing;
    }


    /**
     * IStore Interface
     */
    #region IStore override
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // The controller is kept for the InitiatePurchase and ConfirmPendingPurchase calls made
        // later.
        m_Controller = controller;
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

        // Apple reports deferred purchases, such as those awaiting approval, through OnDeferred
        // instead of ProcessPurchase.
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        string strLog = string.Empty;

        // The list is rebuilt on every initialization, and products the store marks unavailable
        // are left out, so the name lookups cannot find them.
        m_arrProduct = new List<InAppProduct>();
        foreach (Product item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
                m_arrProduct.Add(new InAppProduct(item));
                strLog += item.metadata.localizedTitle + " : " + item.metadata.localizedPriceString + "\n";
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has failed 
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:// The product catalog is invalid.
                break;
            case InitializationFailureReason.PurchasingUnavailable:// Purchases are disabled.
                break;
            case InitializationFailureReason.NoProductsAvailable:// No products are available for purchase.
                break;
        }
        // An empty list lets the lookups run with no matches, and makes the diamond branch of
        // ShowPurchase fall back to its test dialog.
        m_arrProduct = new List<InAppProduct>();
    }

    void ValidateProduct(PurchaseEventArgs e)
    {
        // The Unity IAP receipt is JSON whose Payload field is itself a JSON string; on Google
        // Play that payload carries the signed purchase json and its signature.
        var javaObj = new JsonReader("" + e.purchasedProduct.receipt);
        var receipt = JsonMapper.ToObject(javaObj);

        var javaObj2 = new JsonReader(receipt["Payload"].ToString());
        var receiptPayload = JsonMapper.ToObject(javaObj2);

        // Only a payload that has a json key is sent on; otherwise no server call is made,
        // m_productPending is not set and the store transaction stays pending.
        if (GameUtil.JsonDataContainsKey(receiptPayload, "json"))
        {
            string strJson = receiptPayload["json"].ToString();
            string strSignature = receiptPayload["signature"].ToString();

            //store product pending
            m_purChase.m_productPending = e.purchasedProduct;

            //call service server to purchase
            CallService.Use().VerifyInAppAndroid(CBPurcaseInApp, strJson, strSignature);
        }
    }

    void ValidateProductIOS(PurchaseEventArgs e)
    {
        // Currency and localized price come from the store metadata and are sent to analytics
        // before the server has answered.
        string currency_code = e.purchasedProduct.metadata.isoCurrencyCode;
        string productId = e.purchasedProduct.definition.storeSpecificId;
        double price = (double)e.purchasedProduct.metadata.localizedPrice;

        String mystr = e.purchasedProduct.receipt;
        var javaObj = new JsonReader(mystr);
        var receipt = JsonMapper.ToObject(javaObj);
        // Unlike the Android path, the whole Payload string goes to the server as the receipt,
        // together with the fixed category diamond.
        SendAnalytic.SendBusinessEvent(currency_code, price, "IAP", productId, "", receipt["Payload"].ToString(), "");
       
        //store product pending
        m_purChase.m_productPending = e.purchasedProduct;

        //call service server to purchase
        CallService.Use().VerifyInAppIOS(CBPurcaseInApp, receipt["Payload"].ToString(), "diamond");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // In the editor the transaction is completed at once without granting anything, so no test
        // purchase is left pending.
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("CAN NOT PURCHASE IN EDITOR"), GameUtil.TEXT("CAN NOT PURCHASE IN EDITOR"), null, "UI_12");
            bIsPurchasing = false;
            return PurchaseProcessingResult.Complete;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            ValidateProductIOS(e);
        }
        else
        {
            ValidateProduct(e);
        }
        // Pending keeps the transaction open in Unity IAP until ConfirmPendingPurchase is called
        // from CBPurcaseInApp; the store delivers unconfirmed transactions to ProcessPurchase
        // again on a later initialization.
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        // Clearing the flag lets IsPurchaseWorking report idle; no message is shown for any
        // failure reason.
        bIsPurchasing = false;
    }
    #endregion

    void OnDeferred(Product item)
    {
    }

    /**Start Initialze Purchase Module**/
    public static void InitializePurchase()
    {
        // Cleared so that nothing reads a product list from a previous initialization while the
        // new one is in progress.
        m_arrProduct = null;

        // Store IDs are the app identifier, a dot, the shop ID and a store suffix: for app.id and
        // shop ID d1 the Google ID is app.id.d1_google and the Apple ID is app.id.d1_apple.
        string appID = Application.identifier;
        appID += ".";

        // A new instance replaces any earlier one, together with its controller, pending product
        // and dialog references.
        m_purChase = new Purchase();
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Every list is registered the same way under its SHOP_ID; nID is reset to the index
        // within its own list, so items in different lists can share an nID.
        int nCount = BrivaNiaShop.Get().m_listDiamond.Count;
        for (int i = 0; i < nCount; ++i)
        {
            ShopItem shopItem = BrivaNiaShop.Get().m_listDiamond[i];
            shopItem.nID = i;
            builder.AddProduct(shopItem.SHOP_ID, ProductType.Consumable, new IDs
            {
                {appID + shopItem.SHOP_ID+"_google", GooglePlay.Name },
                {appID + shopItem.SHOP_ID+"_apple", AppleAppStore.Name }
            });
        }

        nCount = BrivaNiaShop.Get().m_listPackageOffer.Count;
        for (int i = 0; i < nCount; ++i)
        {
            ShopItem shopItem = BrivaNiaShop.Get().m_listPackageOffer[i];
            shopItem.nID = i;
            builder.AddProduct(shopItem.SHOP_ID, ProductType.Consumable, new IDs
            {
                {appID + shopItem.SHOP_ID+"_google", GooglePlay.Name },
                {appID + shopItem.SHOP_ID+"_apple", AppleAppStore.Name }
            });
        }

        nCount = BrivaNiaShop.Get().GetSpecialBundle().Count;
        for (int i = 0; i < nCount; ++i)
        {
            ShopItem shopItem = BrivaNiaShop.Get().GetSpecialBundle()[i];
            shopItem.nID = i;
            builder.AddProduct(shopItem.SHOP_ID, ProductType.Consumable, new IDs
            {
                {appID + shopItem.SHOP_ID+"_google", GooglePlay.Name },
                {appID + shopItem.SHOP_ID+"_apple", AppleAppStore.Name }
            });
        }

        nCount = BrivaNiaShop.Get().m_listGuildUpkeep.Count;
        for (int i = 0; i < nCount; ++i)
        {
            ShopItem shopItem = BrivaNiaShop.Get().m_listGuildUpkeep[i];
            shopItem.nID = i;
            builder.AddProduct(shopItem.SHOP_ID, ProductType.Consumable, new IDs
            {
                {appID + shopItem.SHOP_ID+"_google", GooglePlay.Name },
                {appID + shopItem.SHOP_ID+"_apple", AppleAppStore.Name }
            });
        }

        nCount = BrivaNiaShop.Get().m_listGuildUpgarde.Count;
        for (int i = 0; i < nCount; ++i)
        {
            ShopItem shopItem = BrivaNiaShop.Get().m_listGuildUpgarde[i];
            shopItem.nID = i;
            builder.AddProduct(shopItem.SHOP_ID, ProductType.Consumable, new IDs
            {
                {appID + shopItem.SHOP_ID+"_google", GooglePlay.Name },
                {appID + shopItem.SHOP_ID+"_apple", AppleAppStore.Name }
            });
        }

        nCount = BrivaNiaShop.Get().m_listUnlockPack.Count;
        for (int i = 0; i < nCount; ++i)
        {
            ShopItem shopItem = BrivaNiaShop.Get().m_listUnlockPack[i];
            shopItem.nID = i;
            builder.AddProduct(shopItem.SHOP_ID, ProductType.Consumable, new IDs
            {
                {appID + shopItem.SHOP_ID+"_google", GooglePlay.Name },
                {appID + shopItem.SHOP_ID+"_apple", AppleAppStore.Name }
            });
        }

        nCount = BrivaNiaShop.Get().m_listGuildPack.Count;
        for (int i = 0; i < nCount; ++i)
        {
            ShopItem shopItem = BrivaNiaShop.Get().m_listGuildPack[i];
            shopItem.nID = i;
            builder.AddProduct(shopItem.SHOP_ID, ProductType.Consumable, new IDs
            {
                {appID + shopItem.SHOP_ID+"_google", GooglePlay.Name },
                {appID + shopItem.SHOP_ID+"_apple", AppleAppStore.Name }
            });
        }

        m_purChase.m_Validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        // Initialization is asynchronous: the store later calls OnInitialized or
        // OnInitializeFailed on m_purChase.
        UnityPurchasing.Initialize(m_purChase, builder);
    }

    public static void PurchaseItem(Product pr)
    {
        // When UserDetails' p is 0, a warning is shown instead and bIsPurchasing is left
        // unchanged.
        if (UserDetails.get().p == 0)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("purchase_locked_warning_header"), GameUtil.TEXT("purchase_locked_warning_detail"), null, "UI_12");
            return;
        }

        bIsPurchasing = true;
        // Uses the controller stored by OnInitialized; the outcome arrives in ProcessPurchase or
        // OnPurchaseFailed.
        m_purChase.m_Controller.InitiatePurchase(pr);
    }

    public static void PurchaseItemByProductName(string strName, Action acDone)
    {
        if (UserDetails.get().p == 0)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("purchase_locked_warning_header"), GameUtil.TEXT("purchase_locked_warning_detail"), null, "UI_12");
            return;
        }

        // The first product in list order whose store ID contains strName is chosen; d1 matches
        // both app.id.d1_google and app.id.d10_google, whichever comes first. Without a match
        // nothing happens and acDone is not stored.
        for (int i = 0; i < m_arrProduct.Count; ++i)
        {
            if (m_arrProduct[i].PRODUCT.definition.storeSpecificId.Contains(strName))
            {
                bIsPurchasing = true;
                m_purChase.m_Controller.InitiatePurchase(m_arrProduct[i].PRODUCT);
                // Stored after InitiatePurchase; CBPurcaseInApp runs and clears it once the server
                // accepts the receipt.
                m_purChase.m_acPurchaseDone = acDone;
                break;
            }
        }
    }

    public static void GetPurchasePrice(string strName, out string strPrice, out string strCurrency)
    {
        // Both outputs stay empty when no product matches; matching uses the same substring rule
        // as PurchaseItemByProductName.
        strPrice = string.Empty;
        strCurrency = string.Empty;
        for (int i = 0; i < m_arrProduct.Count; ++i)
        {
            if (m_arrProduct[i].PRODUCT.definition.storeSpecificId.Contains(strName))
            {
                // The price is the decimal localizedPrice turned into text, not the formatted
                // localizedPriceString, so it has no currency symbol and the currency goes out
                // separately as its ISO code.
                strPrice = string.Empty + m_arrProduct[i].PRODUCT.metadata.localizedPrice;
                strCurrency = string.Empty + m_arrProduct[i].PRODUCT.metadata.isoCurrencyCode;
                return;
            }
        }
    }

    /**
     * SHOW Purchase GUI. Receive gold/diamond/fill/slot
     */
    public static void ShowPurchaseDiamond()
    {
        s_purchaseType = 0; //diamond
        ShowPurchase();
    }
    public static void ShowRefillEnergy()
    {
        s_purchaseType = 1; //fill_energy
        ShowPurchase();
    }
    public static void ShowPurchaseGold()
    {
        s_purchaseType = 2; //gold
        ShowPurchase();
    }
    public static void ShowPurchaseHeroSlot()
    {
        s_purchaseType = 3; //hero slot
        ShowPurchase();
    }
    public static void ShowPurchaseItemSlot()
    {
        s_purchaseType = 4; //item slot
        ShowPurchase();
    }
    public static void ShowPurchaseFriendSlot()
    {
        s_purchaseType = 5; //friend slot
        ShowPurchase();
    }

    public static void ShowPurchase()
    {
        // Fixed text used only by the test dialog that appears when no store products are loaded.
        string strPrice = "9.99 USD";

        string strMessage = string.Empty;
        if (s_purchaseType == 0)//Purchase Diamond
        {
            // With store products loaded, the in-app dialog prefab is instantiated and moved -2 on
            // z; without any, the test dialog grants diamonds through the server with no store
            // transaction.
            if (m_arrProduct.Count > 0)
            {
                m_purChase.m_goPurchaseWindows = GameObject.Instantiate(Resources.Load<InAppBox>("UI/shop/dlg_inapp"));
                m_purChase.m_goPurchaseWindows.transform.Translate(0, 0, -2);
            }
            else
            {
                strMessage = "Purchase 10 Diamonds for";
                string strTitle = "[Environment Test]";
                string strContent = strMessage + "\n " + strPrice;

                GameUtil.ShowMessageBoxCANCEL(strTitle, strContent, () => OnBuyDiamond(), null, "UI_12");
            }
        }
        else if (s_purchaseType == 1)//Refill Energy
        {
            strMessage = GameUtil.TEXT("refill_en_desc");
            string strTitle = GameUtil.TEXT("refill_en_header");
            string strContent = strMessage;

            GameUtil.ShowMessageBoxCANCEL(strTitle, strContent, () => OnRefill(), () => OnCancelRefillEn(), "UI_12");
        }
        else if (s_purchaseType == 2)//gold
        {
            // The gold dialog reports its choice through OnBuyGold and its cancellation through
            // OnCancelPurshase.
            m_purChase.m_goMoneyBox = GameObject.Instantiate(Resources.Load<MoneyBox>("UI/shop/dlg_money"));
            m_purChase.m_goMoneyBox.m_acBuyGold = OnBuyGold;
            m_purChase.m_goMoneyBox.m_acCancel = OnCancelPurshase;
        }
        else if (s_purchaseType == 3)//hero slot
        {
            strMessage = GameUtil.TEXT("fill_hero_slot_d");
            string strTitle = GameUtil.TEXT("fill_hero_slot_h");
            string strContent = strMessage;

            GameUtil.ShowMessageBoxCANCEL(strTitle, strContent, () => OnBuyHeroSlot(), () => OnCancelPurshase(), "UI_12");
        }
        else if (s_purchaseType == 4)//item slot
        {
            strMessage = GameUtil.TEXT("fill_item_slot_d");
            string strTitle = GameUtil.TEXT("fill_item_slot_h");
            string strContent = strMessage;

            GameUtil.ShowMessageBoxCANCEL(strTitle, strContent, () => OnBuyItemSlot(), () => OnCancelPurshase(), "UI_12");
        }
        else if (s_purchaseType == 5)
        {
            strMessage = GameUtil.TEXT("fill_friend_slot_d");
            string strTitle = GameUtil.TEXT("fill_friend_slot_h");
            string strContent = strMessage;

            GameUtil.ShowMessageBoxCANCEL(strTitle, strContent, () => OnBuyFriendSlot(), () => OnCancelPurshase(), "UI_12");
        }
    }

    /// <summary>
    /// Cancelling drops any continuation waiting in s_acPurchaseContinue; OnCancelPurshase does the
    /// same for the other dialogs.
    /// </summary>
    static void OnCancelRefillEn()
    {
        Purchase.s_acPurchaseContinue = null;
    }

    static void OnCancelPurshase()
    {
        Purchase.s_acPurchaseContinue = null;
    }

    static void OnRefill()
    {
        CallService.Use().RefillEnergy(CBRefillEnergy);
    }

    //Buy Money
    public static void OnBuyGold(string strShopId)
    {
        // Kept for CBBuyGold, which reports this shop ID to analytics after the server answers.
        strGoldShopId = strShopId;
        
        CallService.Use().BuyMoneyWithDiamonds(CBBuyGold, strShopId);
    }

    static void OnBuyDiamond()
    {
        CallService.Use().PurchaseDiamond(CBPurcaseDiamondTest);
    }

    static void OnBuy()
    {
        CallService.Use().PurchaseDiamond(CBPurcaseInApp);
    }

    static void OnBuyHeroSlot()
    {
        // Slot purchases pass 100 and a slot key to BuyCharSlot; each key gets its own callback
        // except the friend slot.
        CallService.Use().BuyCharSlot(CBBuyHeroSlot, 100, "hero_slot");
    }

    static void OnBuyItemSlot()
    {
        CallService.Use().BuyCharSlot(CBBuyItemSlot, 100, "item_slot");
    }

    static void OnBuyFriendSlot()
    {
        // The friend slot answer is handled by CBBuyItemSlot, so it also runs the item equip
        // check.
        CallService.Use().BuyCharSlot(CBBuyItemSlot, 100, "friend_slot");
    }

    /// <summary>
    /// On status 1 the returned data goes into the save and a fixed test business event is sent;
    /// other statuses show the server's friendly_msg_en text, and a failed call shows nothing.
    /// </summary>
    static void CBPurcaseDiamondTest(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            var javaObj = new JsonReader(strResult);
            var jsonData = JsonMapper.ToObject(javaObj);

            if (jsonData["status"].ToString() == "1")
            {
                JsonData dtDiamond = jsonData["data"];
                SceneManage.PlaySound("levelup");
                GamePlay.data.UpdateGameSave(dtDiamond);

                SendAnalytic.SendBusinessEvent("USD", 999, "DiamondPack_Test", "DiamondPack1", "Shop", "");
            }
            else
            {
                string strMsg = jsonData["friendly_msg_en"].ToString();
                GameUtil.ShowMessageBox("WARNING", strMsg, null, "UI_12");
            }
        }
    }

    /// <summary>
    /// Status 1 updates the save, marks the first recharge, confirms the pending store transaction
    /// and runs the completion action once. Any other status shows the server's message and leaves
    /// the transaction pending, so the store offers it again on a later initialization.
    /// </summary>
    static void CBPurcaseInApp(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            var javaObj = new JsonReader(strResult);
            var jsonData = JsonMapper.ToObject(javaObj);

            if (jsonData["status"].ToString() == "1")
            {
                JsonData dtDiamond = jsonData["data"];
                SceneManage.PlaySound("levelup");
                GamePlay.data.UpdateGameSave(dtDiamond);


                //confirm purchase on iap
                if (m_purChase.m_productPending != null)
                {
                    // The transaction is confirmed only after the server has granted the purchase,
                    // so an interrupted session does not lose a paid product.
                    DoubleDiamondData.SetFirstRechargeAll();

                    m_purChase.m_Controller.ConfirmPendingPurchase(m_purChase.m_productPending);
                }

                if (m_purChase.m_acPurchaseDone != null)
                {
                    m_purChase.m_acPurchaseDone();
                    m_purChase.m_acPurchaseDone = null;
                }
            }
            else
            {
                string strMsg = jsonData["friendly_msg_en"].ToString();
                GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), strMsg, null, "UI_12");
            }
        }

        // Cleared whether the server call succeeded or not.
        bIsPurchasing = false;
    }

    /// <summary>
    /// A failed server call shows an error whose close action fades to SceneTitle; a status other
    /// than 1 gives no feedback. The continuation is dropped in every case.
    /// </summary>
    static void CBRefillEnergy(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            var javaObj = new JsonReader(strResult);
            var jsonData = JsonMapper.ToObject(javaObj);

            if (jsonData["status"].ToString() == "1")
            {
                JsonData dtDiamond = jsonData["data"];
                SceneManage.PlaySound("stars1");
                GamePlay.data.UpdateGameSave(dtDiamond);

                SendAnalytic.SendRefill();
            }
        }
        else
        {
            string strTitle = GameUtil.TEXT("ERROR");
            string strContent = GameUtil.TEXT("alert_access_server_fail");
            GameUtil.ShowMessageBox(strTitle, strContent, () => { SceneManage.SetNextSceneNameFade("SceneTitle"); }, "UI_12");
        }
        Purchase.s_acPurchaseContinue = null;
    }

    /// <summary>
    /// Set by OnBuyGold before the server call so this callback can report which gold pack was
    /// bought.
    /// </summary>
    static string strGoldShopId = string.Empty;
    static void CBBuyGold(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            var javaObj = new JsonReader(strResult);
            var jsonData = JsonMapper.ToObject(javaObj);

            if (jsonData["status"].ToString() == "1")
            {
                JsonData dtGold = jsonData["data"];
                SceneManage.PlaySound("stars2");
                GamePlay.data.UpdateGameSave(dtGold);

                // The money dialog is closed only on status 1; on any other status it stays open
                // for another try.
                if (m_purChase.m_goMoneyBox != null)
                {
                    m_purChase.m_goMoneyBox.Close();
                }

                SendAnalytic.SendDiamondToGold(strGoldShopId);
            }
        }
        else
        {
            string strTitle = GameUtil.TEXT("ERROR");
            string strContent = GameUtil.TEXT("alert_access_server_fail");
            GameUtil.ShowMessageBox(strTitle, strContent, () => { SceneManage.SetNextSceneNameFade("SceneTitle"); }, "UI_12");
        }
    }

    /// <summary>
    /// Status 1 writes the returned data to the save, then runs s_cbPurchaseDone and sends
    /// analytics; a failed server call shows an error and fades to SceneTitle.
    /// </summary>
    static void CBBuyHeroSlot(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            var javaObj = new JsonReader(strResult);
            var jsonData = JsonMapper.ToObject(javaObj);

            if (jsonData["status"].ToString() == "1")
            {
                JsonData dtGold = jsonData["data"];
                SceneManage.PlaySound("stars1");
                GamePlay.data.UpdateGameSave(dtGold);

                if (s_cbPurchaseDone != null)
                    s_cbPurchaseDone();

                SendAnalytic.SendBuyHeroSlot();
            }
        }
        else
        {
            string strTitle = GameUtil.TEXT("ERROR");
            string strContent = GameUtil.TEXT("alert_access_server_fail");
            GameUtil.ShowMessageBox(strTitle, strContent, () => { SceneManage.SetNextSceneNameFade("SceneTitle"); }, "UI_12");
        }
    }

    static void CBBuyItemSlot(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            var javaObj = new JsonReader(strResult);
            var jsonData = JsonMapper.ToObject(javaObj);

            if (jsonData["status"].ToString() == "1")
            {
                JsonData dtGold = jsonData["data"];
                SceneManage.PlaySound("stars1");
                GamePlay.data.UpdateGameSave(dtGold);
                // The coroutine is started on GameUtil's runner and may still be running when
                // s_cbPurchaseDone is called just after.
                GameUtil.CorutineUse().StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(null));

                if (s_cbPurchaseDone != null)
                    s_cbPurchaseDone();

                SendAnalytic.SendBuyItemSlot();
            }
        }
        else
        {
            string strTitle = GameUtil.TEXT("ERROR");
            string strContent = GameUtil.TEXT("alert_access_server_fail");
            GameUtil.ShowMessageBox(strTitle, strContent, () => { SceneManage.SetNextSceneNameFade("SceneTitle"); }, "UI_12");
        }
    }

}
