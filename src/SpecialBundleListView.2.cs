/*
 * Lists the special bundles. On start it asks a service (CheckBundlePro) which bundles apply.
 * CBCheckBundleProDone turns the JSON reply into m_listShop, prepares the "special_bundle" asset
 * bundle, and OnPrepareDone then builds rows from the list count. UpdateListItem binds each reused
 * SpecialBundleItem to its row, using status mode for the subscription pack and the player-level
 * pack. A purchase goes through Purchase and, once it finishes, queries the service again to
 * rebuild the list. While the view exists, every GameCharacter found at start is kept
 * non-interactable; OnDestroy releases them, raises OnClose and unloads the asset bundle.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public partial class SpecialBundleListView : GameListView 
{
    /// <summary>
    /// Both ids start empty so that status mode depends on ids taken from a server reply.
    /// </summary>
    public SpecialBundleListView()
    {
        m_strSscShopId = string.Empty;
        m_strPlvShopId = string.Empty;
    }

    protected override void SubStart ()
	{
        // InitItem receives this flag. OnFinish sets it to false before the rebuild that follows a
        // purchase.
        bSetStartPosConfig = true;
        // The list stays unbuilt until the reply arrives; the callback then prepares assets and
        // builds the rows.
        CallService.Use(this).CheckBundlePro(CBCheckBundleProDone);
        m_closeBtn = this.transform.Find("DLG/bt_close/bt_close").GetComponent<HudInput>();
        m_closeBtn.SetMouseUpCallback((GameObject go) => { Destroy(this.gameObject); });

        // This is a snapshot of the characters present when the view opens; characters created
        // later are not affected.
        m_gchars =  GameObject.FindObjectsOfType<GameCharacter>();
    }

    /// <summary>
    /// The flag is set again every frame, so these characters stay non-interactable for as long as
    /// the view exists.
    /// </summary>
    void Update()
    {
        if (m_gchars != null)
        {
            for (int i = 0; i < m_gchars.Length; i++)
            {
                m_gchars[i].m_bInteracable = false;
            }
        }
    }

    /// <summary>
    /// Restores interaction for the same snapshot taken in SubStart, raises OnClose, and unloads
    /// the asset bundle that the item prefabs came from.
    /// </summary>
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
            OnClose.Invoke();
        }

        ABLoader.Unload("special_bundle", true);
    }

    void OnPrepareDone()
    {
        // m_nDataCount limits which rows UpdateListItem fills, so it must be set before InitItem
        // builds the items.
        m_nDataCount = m_listShop.Count;
        InitItem(bSetStartPosConfig);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // With 3 bundles, only ItemIds 0 to 2 are shown; an item with ItemId 3 or higher is
        // deactivated.
        if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        SpecialBundleItem specialItem = goList.GetComponent<SpecialBundleItem>();

        goList.gameObject.SetActive(true);

        ShopItem shopItem = m_listShop[goList.ItemId];

        // A row is shown in status mode when its shop id matches the subscription id (day counts)
        // or the player-level id (level counts).
        if (shopItem.SHOP_ID.Equals(m_strSscShopId))
        {
            specialItem.SetSpecialBundleItem(shopItem, m_listShop, true, m_nSccCountDay, m_nSccMaxDay);
        }
        else if (shopItem.SHOP_ID.Equals(m_strPlvShopId))
        {
            specialItem.SetSpecialBundleItem(shopItem, m_listShop, true, m_nPlvCount, m_nPlvMax);
        }
        else
        {
            specialItem.SetSpecialBundleItem(shopItem, m_listShop);
        }
        
        // The drag callbacks and the buy action are set again on every rebind; OnBuy receives the
        // row's ItemId.
        specialItem.SetLockUnlockDrag(LockDrag, UnlockDrag);
        specialItem.m_acOnBuy = OnBuy;
    }

    public override GameObject GetListItem()
    {
        GameObject goTarget = Instantiate(Resources.Load("UI/bundle/bundle_item") as GameObject);
        
        return goTarget;
    }
    /// <summary>
    /// nItmId indexes m_listShop. OnFinish is passed as the purchase completion callback.
    /// </summary>
    void OnBuy( int nItmId )
    {
        Debug.Log("special bundle m_listShop[nItmId].SHOP_ID " + m_listShop[nItmId].SHOP_ID);
        Purchase.PurchaseItemByProductName(m_listShop[nItmId].SHOP_ID, OnFinish);
    }
    /// <summary>
    /// After a purchase the server is asked again, and the list is rebuilt from the new reply.
    /// </summary>
    void OnFinish()
    {
        bSetStartPosConfig = false;
        CallService.Use(this).CheckBundlePro(CBCheckBundleProDone);
       
    }

    /// <summary>
    /// Builds the list in this order: one unlock pack, every special bundle, the subscription pack,
    /// the player-level pack. It then removes "lucky" entries that cannot be purchased. If access
    /// is false or status is not "1", m_listShop is left as it was.
    /// </summary>
    void CBCheckBundleProDone( bool access, string result )
    {
       if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsonObj = JsonMapper.ToObject(reader);

            if (jsonObj["status"].ToString() == "1")
            {
                m_listShop = new List<ShopItem>();

                JsonData datajson = jsonObj["data"];

                if (GameUtil.JsonDataContainsKey(datajson, "unlock_pack")) // unlock pack
                {
                    // The pack the server names is looked up and the next one is offered. With
                    // index 2 of 5 packs, entry 3 is added; with the last index, none is added; an
                    // unknown name (index below 0) adds the first pack.
                    int nUnlockPackIndex = BrivaNiaShop.Get().GetUnlockPackIndex(datajson["unlock_pack"].ToString());
                    if ( nUnlockPackIndex < 0)
                    {
                        ShopItem shopItem = BrivaNiaShop.Get().GetFirstUnlockPack();
                        if (shopItem != null)
                            m_listShop.Add(shopItem);
                    }
                    else
                    {
                        if (nUnlockPackIndex + 1 < BrivaNiaShop.Get().m_listUnlockPack.Count)
                            m_listShop.Add(BrivaNiaShop.Get().m_listUnlockPack[nUnlockPackIndex + 1]);
                    }
                }
                else // show first pack
                {
                    ShopItem shopItem = BrivaNiaShop.Get().GetFirstUnlockPack();
                    if (shopItem != null)
                        m_listShop.Add(shopItem);
                }
                m_listShop.AddRange(BrivaNiaShop.Get().GetSpecialBundle()); // add special bundle


                if (GameUtil.JsonDataContainsKey(datajson, "p_bundle"))  // P bundle
                {
                    JsonData p_bundle = datajson["p_bundle"];
                    // The subscription id and its day counts are stored, so UpdateListItem can
                    // show that row as count_days out of days.
                    if ( GameUtil.JsonDataContainsKey (p_bundle,"ssc_pack") )  // ssc
                    {
                            // subscribe
                            JsonData data = p_bundle["ssc_pack"];
                            m_strSscShopId = data["shop_id"].ToString();
                            m_nSccCountDay = int.Parse(data["count_days"].ToString());
                            m_nSccMaxDay = int.Parse(data["days"].ToString());
                            m_listShop.Add(BrivaNiaShop.Get().GetSpecialSubscribeFormShopId(m_strSscShopId));
                    }
                    else
                    {
                        // Reset so that a reply without this pack clears the id and counts left by
                        // an earlier reply.
                        m_strSscShopId = string.Empty;
                        m_nSccCountDay = 0;
                        m_nSccMaxDay = 0;
                    }

                    if ( GameUtil.JsonDataContainsKey (p_bundle,"plv_pack") )  // plv
                    {
                        JsonData data = p_bundle["plv_pack"];
                        m_strPlvShopId = data["shop_id"].ToString();
                        m_nPlvCount = int.Parse(data["count"].ToString());
                        m_nPlvMax = int.Parse(data["max_count"].ToString());
                        m_listShop.Add(BrivaNiaShop.Get().GetSpecialPlayerLVFormShopId(m_strPlvShopId));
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



                // For each lucky entry with can_purchase false, only the first list entry whose
                // shop id matches, ignoring case, is removed.
                JsonData specials = jsonObj["data"]["lucky"];
                for (int i = 0; i < specials.Count; i++)
                {
                    JsonData special = specials[i];
                    bool bCanPurchase = bool.Parse(special["can_purchase"].ToString());
                    Debug.Log("bCanPurchase =" + bCanPurchase);
                    if (!bCanPurchase)
                    {
                        string shop_id = special["shop_id"].ToString();
                        for (int idx = 0; idx < m_listShop.Count; idx++)
                        {
                            if (m_listShop[idx].SHOP_ID.Equals(shop_id, System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                m_listShop.RemoveAt(idx);
                                break;
                            }
                        }
                    }
                }
            }
        }


       // Runs whatever the reply was, so OnPrepareDone still builds the list from whatever
       // m_listShop then holds.
       StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("special_bundle", OnPrepareDone));

    }
    void bck(GameObject go)
    {
        Destroy(this.gameObject);
    }
}
