/*
 * Runs the special bundle dialog. On start it asks the server which promotional packs apply and
 * builds the ordered shop list from the reply and the local shop catalogue. It then prepares the
 * "special_bundle" asset bundle and fills the list through the GameListView base. UpdateListItem
 * sets up each reused SpecialBundleItem and picks status mode for the subscription and
 * player-level packs the server reported. A purchase goes through OnBuy, and when it finishes the
 * server check runs again so the list shows the new state. While the dialog exists, the characters
 * found at start are kept non-interactive, and they are restored when it is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SpecialBundleListView : GameListView
{
    GameCharacter[] m_gchars;
    HudInput m_closeBtn;
    List<ShopItem> m_listShop;
    internal System.Action OnClose;
    /// <summary>
    /// Passed to InitItem; true on the first load, false when the list is rebuilt after a purchase.
    /// </summary>
    bool bSetStartPosConfig = true;

    /// <summary>
    /// Progress of the subscription pack named by m_strSscShopId, read from the server reply and
    /// reset to zero when the reply has no such pack.
    /// </summary>
    int m_nSccCountDay = 0;
    int m_nSccMaxDay = 0;

    int m_nPlvCount = 0;
    int m_nPlvMax = 0;

    /// <summary>
    /// Shop ids of the two status-mode packs; they are set to empty when the server reports none.
    /// </summary>
    string m_strSscShopId = string.Empty;
    string m_strPlvShopId = string.Empty;



    protected override void SubStart()
    {
        bSetStartPosConfig = true;
        // The reply handler, not this method, starts the list build, so the list stays empty until
        // the server answers.
        CallService.Use(this).CheckBundlePro(CBCheckBundleProDone);

        m_closeBtn = transform.Find("DLG/bt_close/bt_close").GetComponent<HudInput>();
        m_closeBtn.SetMouseUpCallback((GameObject go) =>
        {
            GameObject.Destroy(gameObject);
        });

        // Only characters present when the dialog opens are collected.
        m_gchars = GameObject.FindObjectsOfType<GameCharacter>();

    }

    void Update()
    {
        if (m_gchars != null)
        {
            for (int i = 0; i < m_gchars.Length; i++)
            {
                // Reapplied every frame, so the characters stay non-interactive even if other code
                // sets the flag back.
                m_gchars[i].m_bInteracable = false;
            }
        }
    }

    void OnDestroy()
    {
        if (m_gchars != null)
        {
            for (int i = 0; i < m_gchars.Length; i++)
            {
                m_gchars[i].m_bInteracable = true;
            }
        }

        if (OnClose != null)
        {
            OnClose();
        }

        // Unloads the bundle that CBCheckBundleProDone prepared and from which the items loaded
        // their prefabs.
        ABLoader.Unload("special_bundle", true);
    }

    void OnPrepareDone()
    {
        // If the server check fails or is rejected on first open, m_listShop is still null and the
        // list gets zero items.
        m_nDataCount = m_listShop != null ? m_listShop.Count : 0;

        InitItem(bSetStartPosConfig);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // The base class can ask for slots past the data range; those are hidden instead of
        // filled.
        if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        SpecialBundleItem sbi = goList.GetComponent<SpecialBundleItem>();
        goList.gameObject.SetActive(true);
        ShopItem si = m_listShop[goList.ItemId];
        // The subscription and player-level packs open in status mode with their progress counts;
        // every other item is a plain buy slot.
        if (si.SHOP_ID.Equals(m_strSscShopId))
        {
            sbi.SetSpecialBundleItem(si, m_listShop, true, m_nSccCountDay, m_nSccMaxDay);
        }
        else if (si.SHOP_ID.Equals(m_strPlvShopId))
        {
            sbi.SetSpecialBundleItem(si, m_listShop, true, m_nPlvCount, m_nPlvMax);
        }
        else
        {
            sbi.SetSpecialBundleItem(si, m_listShop);
        }

        // Delegates are set again on every refresh because slots are reused.
        sbi.SetLockUnlockDrag(LockDrag, UnlockDrag);
        sbi.m_acOnBuy = OnBuy;
    }

    public override GameObject GetListItem()
    {
        GameObject goResource = (GameObject)Resources.Load("UI/bundle/bundle_item");
        GameObject goBundle = Instantiate(goResource);
        return goBundle;
    }

    /// <summary>
    /// nItmId is a slot's ItemId, an index into m_listShop as it was when the slot was filled.
    /// </summary>
    void OnBuy(int nItmId)
    {
        Debug.Log("special bundle m_listShop[nItmId].SHOP_ID " + m_listShop[nItmId].SHOP_ID);
        Purchase.PurchaseItemByProductName(m_listShop[nItmId].SHOP_ID, OnFinish);
    }

    void OnFinish()
    {
        // Rebuilds the list after a purchase: skips the start position config and asks the server
        // again.
        bSetStartPosConfig = false;
        CallService.Use(this).CheckBundlePro(CBCheckBundleProDone);
    }

    /// <summary>
    /// Turns the server reply into the ordered list: the next unlock pack first, then the
    /// catalogue's special bundles, then the subscription and player-level packs, minus lucky items
    /// that can no longer be bought. The list is replaced only when access is true and status is
    /// "1". The asset bundle is prepared in every case, and preparing it then calls OnPrepareDone.
    /// </summary>
    void CBCheckBundleProDone(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jd = JsonMapper.ToObject(reader);

            if (jd["status"].ToString() == "1")
            {
                List<ShopItem> listPromotion = new List<ShopItem>();

                JsonData jdata = jd["data"];
                // The pack after the one named by unlock_pack in m_listUnlockPack is offered. E.g.
                // with 3 packs, index 0 adds pack 1 and index 2 adds nothing. An id not in the
                // list (index -1) or a missing key adds the first pack.
                if (GameUtil.JsonDataContainsKey(jdata , "unlock_pack"))
                {
                    string strBundleProId = jdata["unlock_pack"].ToString();
                    int nBundleIdx = BrivaNiaShop.Get().GetUnlockPackIndex(strBundleProId);
                    if (nBundleIdx < 0)
                    {
                        ShopItem item = BrivaNiaShop.Get().GetFirstUnlockPack();
                        if (item != null)
                            listPromotion.Add(item);
                    }
                    else
                    {
                        if (nBundleIdx + 1 < BrivaNiaShop.Get().m_listUnlockPack.Count)
                        {
                            listPromotion.Add(BrivaNiaShop.Get().m_listUnlockPack[nBundleIdx + 1]);
                        }
                    }
                }
                else
                {
                    ShopItem item = BrivaNiaShop.Get().GetFirstUnlockPack();
                    if (item != null)
                        listPromotion.Add(item);
                }

                listPromotion.AddRange(BrivaNiaShop.Get().GetSpecialBundle());

                // Each sub-entry that is present records its shop id and progress and appends the
                // matching catalogue item. An absent one resets its fields, so ids from a previous
                // check don't put items in status mode.
                if (GameUtil.JsonDataContainsKey(jdata , "p_bundle"))
                {
                    JsonData jdata_p_bundle = jdata["p_bundle"];
                    if (GameUtil.JsonDataContainsKey(jdata_p_bundle, "ssc_pack"))
                    {
                        JsonData jdata_ssc = jdata_p_bundle["ssc_pack"];
                        m_strSscShopId = jdata_ssc["shop_id"].ToString();
                        // count_days and days, e.g. 3 and 30, become the status popup's current
                        // and max values.
                        m_nSccCountDay = int.Parse(jdata_ssc["count_days"].ToString());
                        m_nSccMaxDay = int.Parse(jdata_ssc["days"].ToString());
                        listPromotion.Add(BrivaNiaShop.Get().GetSpecialSubscribeFormShopId(m_strSscShopId));
                    }
                    else
                    {
                        m_strSscShopId = string.Empty;
                        m_nSccCountDay = 0;
                        m_nSccMaxDay = 0;
                    }
                    if (GameUtil.JsonDataContainsKey(jdata_p_bundle, "plv_pack"))
                    {
                        JsonData jdata_plv = jdata_p_bundle["plv_pack"];
                        m_strPlvShopId = jdata_plv["shop_id"].ToString();
                        m_nPlvCount = int.Parse(jdata_plv["count"].ToString());
                        m_nPlvMax = int.Parse(jdata_plv["max_count"].ToString());
                        listPromotion.Add(BrivaNiaShop.Get().GetSpecialPlayerLVFormShopId(m_strPlvShopId));
                    }
                    else
                    {
                        m_strPlvShopId = string.Empty;
                        m_nPlvCount = 0;
                        m_nPlvMax = 0;
                    }
                }
                else
                {
                    m_strSscShopId = string.Empty;
                    m_nSccCountDay = 0;
                    m_nSccMaxDay = 0;

                    m_strPlvShopId = string.Empty;
                    m_nPlvCount = 0;
                    m_nPlvMax = 0;
                }

                // Each lucky entry with can_purchase false removes the first list item whose
                // SHOP_ID matches it, ignoring case.
                JsonData jdataLucky = jd["data"]["lucky"];
                for (int i = 0; i < jdataLucky.Count; i++)
                {
                    JsonData jdataLuckyOne = jdataLucky[i];
                    bool bCanPurchase = bool.Parse(jdataLuckyOne["can_purchase"].ToString());
                    Debug.Log("bCanPurchase =" + bCanPurchase);
                    if (bCanPurchase == false)
                    {
                        string strShopId = jdataLuckyOne["shop_id"].ToString();
                        for (int j = 0; j < listPromotion.Count; j++)
                        {
                            if (listPromotion[j].SHOP_ID.Equals(strShopId, System.StringComparison.OrdinalIgnoreCase) == true)
                            {
                                listPromotion.RemoveAt(j);
                                break;
                            }
                        }
                    }
                }

                m_listShop = listPromotion;
            } // success
        }

        // Runs after success and failure alike; OnPrepareDone then sizes and fills the list.
        StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("special_bundle", OnPrepareDone, null));
    }
}
