/*
 * Opens the purchase screen for this button's m_nType and registers its completion callback; in
 * visit-friend mode the button is disabled and its click is ignored.
 */
using UnityEngine;
using System;


public partial class PurchaseButton : HudInput
{
    void Start()
    {
        GetComponent<HudInput>().SetMouseUpCallback(OnClickPurchase);

        if(GamePlay.s_bVisitFriendMode)
            GetComponent<HudInput>().m_bEnable = false;
        else
            GetComponent<HudInput>().m_bEnable = true;
    }

    void Update()
    {

    }
    
    void OnClickPurchase(GameObject go)
    {
        if (GamePlay.s_bVisitFriendMode)
            return;

        Purchase.s_purchaseType = m_nType;
        Purchase.ShowPurchase();

        // The done callback is set after ShowPurchase returns.
        Purchase.s_cbPurchaseDone = m_acPurchaseDone;
    }

    public void SetPurchaseDoneCB(Action ac)
    {
        m_acPurchaseDone = ac;
    }
}
