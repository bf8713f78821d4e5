/*
 * Holds the shop catalog in one lazily created shared instance. LoadShop rebuilds fourteen
 * ShopItem lists from one JSON object, one list per category array, and the getters then search or
 * combine those lists. LoadShop must run before any getter, because the lists stay null until then
 * and every getter reads them directly. Lookups by shop ID scan a list and return the first match
 * or null. GetSpecialBundle builds a fresh list that merges several categories, each filtered by
 * the current user's state.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class BrivaNiaShop
{
    /// <summary>
    /// Created on the first call to Get and reused after that; the public constructor still allows
    /// separate, unshared instances.
    /// </summary>
    private static BrivaNiaShop m_funShop = null;

    /// <summary>
    /// Every list is null until LoadShop runs, and each LoadShop call swaps in new list objects.
    /// </summary>
    internal List<ShopItem> m_listMoneyShop;
    internal List<ShopItem> m_listDiamond;
    internal List<ShopItem> m_listEnergy;
    internal List<ShopItem> m_listPvpEnergy;
    internal List<ShopItem> m_listRaidCard;
    internal List<ShopItem> m_listPackageOffer;
    internal List<ShopItem> m_listSpecialBundle;
    /// <summary>
    /// Subscribe items are both looked up by shop ID and folded into the special bundle list.
    /// </summary>
    internal List<ShopItem> m_listSpecialSubscribe;
    internal List<ShopItem> m_listPlayerLV;
    internal List<ShopItem> m_listLuckPack;
    internal List<ShopItem> m_listUnlockPack;
    internal List<ShopItem> m_listGuildPack;
    internal List<ShopItem> m_listGuildUpgarde;
    internal List<ShopItem> m_listGuildUpkeep;

    public BrivaNiaShop() { }

    /// <summary>
    /// Returns the shared instance, creating it with empty (null) lists on the first call.
    /// </summary>
    public static BrivaNiaShop Get()
    {
        if (m_funShop == null)
        {
            m_funShop = new BrivaNiaShop();
        }

        return m_funShop;
    }

    /// <summary>
    /// Allocates fresh lists first, so a repeat call discards earlier items instead of appending to
    /// them. Every key is read without a presence check, so the JSON must carry all twelve
    /// top-level arrays plus a guild object holding upgrade and tax.
    /// </summary>
    public void LoadShop(JsonData js)
    {
        m_listMoneyShop = new List<ShopItem>();
        m_listDiamond = new List<ShopItem>();
        m_listPvpEnergy = new List<ShopItem>();
        m_listEnergy = new List<ShopItem>();
        m_listRaidCard = new List<ShopItem>();
        m_listPackageOffer = new List<ShopItem>();
        m_listSpecialBundle = new List<ShopItem>();
        m_listSpecialSubscribe = new List<ShopItem>();
        m_listPlayerLV = new List<ShopItem>();
        m_listLuckPack = new List<ShopItem>();
        m_listUnlockPack = new List<ShopItem>();
        m_listGuildPack = new List<ShopItem>();
        m_listGuildUpgarde = new List<ShopItem>();
        m_listGuildUpkeep = new List<ShopItem>();

        // Count is the array length, so a money array of 3 objects yields three ShopItems in the
        // same order as the JSON.
        int nLengt = js["money"].Count;
        JsonData jsData;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["money"][i];
            m_listMoneyShop.Add(new ShopItem(jsData));
        }

        nLengt = js["energy"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["energy"][i];
            m_listEnergy.Add(new ShopItem(jsData));
        }

        nLengt = js["pvp_energy"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["pvp_energy"][i];
            m_listPvpEnergy.Add(new ShopItem(jsData));
        }

        nLengt = js["raid_card"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["raid_card"][i];
            m_listRaidCard.Add(new ShopItem(jsData));
        }

        nLengt = js["diamond"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["diamond"][i];
            m_listDiamond.Add(new ShopItem(jsData));
        }

        nLengt = js["pack"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["pack"][i];
            m_listPackageOffer.Add(new ShopItem(jsData));
        }

        nLengt = js["pack_bundle"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["pack_bundle"][i];
            m_listSpecialBundle.Add(new ShopItem(jsData));
        }

        nLengt = js["pack_subscribe"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["pack_subscribe"][i];
            m_listSpecialSubscribe.Add(new ShopItem(jsData));
        }

        nLengt = js["pack_playerlv"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["pack_playerlv"][i];
            m_listPlayerLV.Add(new ShopItem(jsData));
        }

        nLengt = js["pack_unlock"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["pack_unlock"][i];
            m_listUnlockPack.Add(new ShopItem(jsData));
        }

        nLengt = js["pack_g"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["pack_g"][i];
            m_listGuildPack.Add(new ShopItem(jsData));
        }

        nLengt = js["pack_luck_dmd"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = js["pack_luck_dmd"][i];
            m_listLuckPack.Add(new ShopItem(jsData));
        }

        // Guild items sit one level deeper: guild.upgrade fills the upgrade list and guild.tax
        // fills the upkeep list.
        JsonData jsData2 = js["guild"];
        nLengt = jsData2["upgrade"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = jsData2["upgrade"][i];
            m_listGuildUpgarde.Add(new ShopItem(jsData));
        }

        nLengt = jsData2["tax"].Count;
        for (int i = 0; i < nLengt; i++)
        {
            jsData = jsData2["tax"][i];
            m_listGuildUpkeep.Add(new ShopItem(jsData));
        }
    }


    /// <summary>
    /// Scans in list order and uses ordinal string equality, so the first item with a matching
    /// SHOP_ID wins; returns null when nothing matches. The three lookups below work the same way
    /// on their own lists.
    /// </summary>
    internal ShopItem GetGoldShopItemFormShopId(string strShopID)
    {
        for (int i = 0; i < m_listMoneyShop.Count; i++)
        {
            if (m_listMoneyShop[i].SHOP_ID == strShopID)
                return m_listMoneyShop[i];
        }

        return null;
    }

    internal ShopItem GetPackageOfferFormShopId(string strShopID)
    {
        for (int i = 0; i < m_listPackageOffer.Count; i++)
        {
            if (m_listPackageOffer[i].SHOP_ID == strShopID)
                return m_listPackageOffer[i];
        }

        return null;
    }

    internal ShopItem GetSpecialSubscribeFormShopId(string strShopID)
    {
        for (int i = 0; i < m_listSpecialSubscribe.Count; i++)
        {
            if (m_listSpecialSubscribe[i].SHOP_ID == strShopID)
                return m_listSpecialSubscribe[i];
        }

        return null;
    }

    internal ShopItem GetSpecialPlayerLVFormShopId(string strShopID)
    {
        for (int i = 0; i < m_listPlayerLV.Count; i++)
        {
            if (m_listPlayerLV[i].SHOP_ID == strShopID)
                return m_listPlayerLV[i];
        }

        return null;
    }

    /// <summary>
    /// Returns a new list, so callers can change it without touching the stored lists, though the
    /// ShopItem objects are shared. Order is all bundles, then subscribe packs only while ssc is
    /// empty, then player-level packs only while plv is 0, then guild packs only when MyGuildId is
    /// above 0, then all luck packs. Example: 2 bundles, 1 subscribe pack with ssc set, and 1 luck
    /// pack give 3 items.
    /// </summary>
    internal List<ShopItem> GetSpecialBundle()
    {
        List<ShopItem> listSpecialBundle = new List<ShopItem>();

        for (int i = 0; i < m_listSpecialBundle.Count; i++)
        {
            listSpecialBundle.Add(m_listSpecialBundle[i]);
        }

        for (int i = 0; i < m_listSpecialSubscribe.Count; i++)
        {
            // The test does not depend on i, so the whole category is added or none of it.
            if (UserDetails.get().ssc == string.Empty)
            {
                listSpecialBundle.Add(m_listSpecialSubscribe[i]);
            }
        }

        for (int i = 0; i < m_listPlayerLV.Count; i++)
        {
            if (UserDetails.get().plv == 0)
            {
                listSpecialBundle.Add(m_listPlayerLV[i]);
            }
        }

        for (int i = 0; i < m_listGuildPack.Count; i++)
        {
            if (GamePlay.data.Player.MyGuildId > 0)
            {
                listSpecialBundle.Add(m_listGuildPack[i]);
            }
        }

        for(int i = 0; i < m_listLuckPack.Count; i++)
        {
            listSpecialBundle.Add(m_listLuckPack[i]);
        }
        
        return listSpecialBundle;
    }

    /// <summary>
    /// Returns the first unlock pack in JSON order, or null when the array was empty.
    /// </summary>
    internal ShopItem GetFirstUnlockPack()
    {
        if(m_listUnlockPack.Count > 0)
        {
            return m_listUnlockPack[0];
        }

        return null;
    }

    /// <summary>
    /// Matches on CONF_ID rather than SHOP_ID and returns the position in JSON order, or -1 when no
    /// item matches.
    /// </summary>
    internal int GetUnlockPackIndex(string strConfID)
    {
        for(int i=0;i<m_listUnlockPack.Count;i++)
        {
            if(m_listUnlockPack[i].CONF_ID == strConfID)
            {
                return i;
            }
        }

        return -1;
    }
}
