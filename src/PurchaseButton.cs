/*
 * Opens the purchase screen for m_nType when clicked and hands Purchase the done callback set
 * through SetPurchaseDoneCB. The button is disabled, and clicks are ignored, in friend-visit mode.
 */
using UnityEngine;
using System;

public class PurchaseButton : HudInput
{
    public int m_nType;
    private Action m_acPurchaseDone;

	void Start ()
    {
        GetComponent<HudInput>().SetMouseUpCallback(OnClickPurchase);

        if (GamePlay.s_bVisitFriendMode)
        {
            GetComponent<HudInput>().m_bEnable = false;
        }
        else
        {
            GetComponent<HudInput>().m_bEnable = true;
        }
    }

    void Update ()
    {

    }

    void OnClickPurchase(GameObject go)
    {
        if(GamePlay.s_bVisitFriendMode)
        {
            return;
        }

        Purchase.s_purchaseType = m_nType;
        Purchase.ShowPurchase();
        Purchase.s_cbPurchaseDone = m_acPurchaseDone;
    }

    public void SetPurchaseDoneCB(Action ac)
    {
        m_acPurchaseDone = ac;
    }
}
