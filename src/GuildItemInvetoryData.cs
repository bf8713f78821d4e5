/*
 * Holds a guild's item inventory parsed from server JSON and answers count queries against it. It
 * also has static helpers that read per-level upgrade and tax material requirements from player
 * data. Load fills a list of GuildItemSlot objects, and each slot parses one JSON entry and
 * resolves its item definition. Count queries then sum over that list. The static helpers pick
 * entry nId from the level's arrays and turn a missing index or a placeholder id into an empty
 * result.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildItemInvetoryData
{
	/// <summary>
	/// Rebuilt by Load and null until the first Load, so the query methods need Load to run first.
	/// </summary>
	private List<GuildItemSlot> m_listGuildItem;
	private int m_nNumSlotMax;
	public GuildItemInvetoryData()
	{
	}

	public void Load(JsonData jsDat, JsonData jsMaxSlot)
	{
		// The existing list is reused, so a reference already returned by GetGuildInventoryList
		// sees the refreshed contents.
		if (m_listGuildItem != null)
		{
			m_listGuildItem.Clear();
		}
		else
		{
			m_listGuildItem = new List<GuildItemSlot>();
		}
		int invCount = jsDat.Count;
		if (invCount > 0)
		{
			for (int i = 0; i < invCount; i++)
			{
				JsonData jsData = jsDat[i];
                GuildItemSlot item = new GuildItemSlot();
				item.Load(jsData);
				m_listGuildItem.Add(item);
			}
		}
		// The max slot count arrives as a separate JSON value and is parsed from its text, after
		// the slots are already loaded.
		m_nNumSlotMax = int.Parse(jsMaxSlot.ToString());
	}

	/// <summary>
	/// Sums counts over every slot with a matching item id, since one item can fill several slots.
	/// Slots of 3 and 4 with the same id give 7, and an id that is not present gives 0.
	/// </summary>
	public int getNumItm(string itmId)
	{
		int nNum = 0;
		foreach (GuildItemSlot Itm in m_listGuildItem)
		{
			if (Itm.ItmId.Equals(itmId))
			{
				nNum += Itm.Count;
			}
		}
		return nNum;
	}

    public int getNumItmSlotUse()
    {
        return m_listGuildItem.Count;
    }

    public int getNumItmSlotMax()
    {
        return m_nNumSlotMax;
    }

    public List<GuildItemSlot> GetGuildInventoryList()
	{
		return m_listGuildItem;
	}

    /// <summary>
    /// Returns null when the level has no id array, when nId is past its end, or when the entry is
    /// null or one of the placeholder strings "null" or "0". The dialog treats null as an unused
    /// material slot.
    /// </summary>
    public static Sprite GetUpgradeItmIcon(int nId, int nCurrentLv)
    {
        string[] itmId = GamePlay.data.Player.GuildUpgradeItemId(nCurrentLv);

        if (itmId == null) return null;
        if (itmId.Length <= nId) return null;

        if (itmId[nId] == null) return null;
        if (itmId[nId] .Equals("null"))return null;
        if (itmId[nId] .Equals("0"))return null;

        return HeroDataBase.Item(itmId[nId]).GetItemSprite();
    }

    /// <summary>
    /// An out-of-range nId returns null, while the other empty cases return an empty string. "0" is
    /// passed through here, unlike in GetUpgradeItmIcon.
    /// </summary>
    public static string GetUpgradeItmUse(int nId, int nCurrentLv)
    {
        string[] itmId = GamePlay.data.Player.GuildUpgradeItemId(nCurrentLv);

        if (itmId == null) return string.Empty;
        if (itmId.Length <= nId) return null;

        if (itmId[nId] == null) return string.Empty;
        if (itmId[nId].Equals("null")) return string.Empty;
        
        return itmId[nId];
    }

    /// <summary>
    /// Required amount for material nId at this level, read from the count array that runs parallel
    /// to the id array. Returns 0 when nId is past its end.
    /// </summary>
    public static int GetUpgradeItemIdNumUse(int nId, int nCurrentLv)
    {
        int[] itmCon = GamePlay.data.Player.GuildUpgradeItemCon(nCurrentLv);
        if (itmCon.Length <= nId) return 0;
        return itmCon[nId];
    }


    /// <summary>
    /// Same lookup as GetUpgradeItmIcon, but over the level's tax item table.
    /// </summary>
    public static Sprite GetTaxItmIcon(int nId, int nCurrentLv)
    {
        string[] itmId = GamePlay.data.Player.GuildTaxItemId(nCurrentLv);
        
        if (itmId == null) return null;
        if (itmId.Length <= nId) return null;
        
        if (itmId[nId] == null) return null;
        if (itmId[nId] .Equals("null"))return null;
        if (itmId[nId] .Equals("0"))return null;
        
        return HeroDataBase.Item(itmId[nId]).GetItemSprite();
    }
    
    public static string GetTaxItmUse(int nId, int nCurrentLv)
    {
        string[] itmId = GamePlay.data.Player.GuildTaxItemId(nCurrentLv);
        
        if (itmId == null) return string.Empty;
        if (itmId.Length <= nId) return null;
        
        if (itmId[nId] == null) return string.Empty;
        if (itmId[nId].Equals("null")) return string.Empty;

        return itmId[nId];
    }

    /// <summary>
    /// Tax amount for entry nId, or 0 when nId is beyond the array.
    /// </summary>
    public static int GetTaxItemIdNumUse(int nId, int nCurrentLv)
    {
        int[] itmCon = GamePlay.data.Player.GuildTaxItemCon(nCurrentLv);

        if (itmCon.Length <= nId) 
            return 0;

        return itmCon[nId];
    }
}

/// <summary>
/// One inventory slot: the item id, stack count and inventory id from JSON, plus the resolved item
/// definition that supplies the display data.
/// </summary>
public class GuildItemSlot
{
    /// <summary>
    /// Stored as ObscuredInt from the anti-cheat library and converted implicitly to int when read
    /// through Count.
    /// </summary>
    private ObscuredInt m_nNum;
    private ObscuredInt m_nGuildSellPrice;
    private string m_strItmId;
    private string m_strInventoryId;
    private GameItemData itmUse;

    public string InvId
    {
        get
        {
            return m_strInventoryId;
        }
    }

    public string ItmId
    {
        get
        {
            return m_strItmId;
        }
    }

    public int Count
    {
        get
        {
            return m_nNum;
        }
    }

    public string Name
    {
        get
        {
            if (itmUse == null)
            {
                return string.Empty;
            }

            return itmUse.Name;
        }
    }

    public string Title
    {
        get
        {
            if (itmUse == null)
            {
                return string.Empty;
            }

            return itmUse.Title;
        }
    }

    /// <summary>
    /// Unlike Name and Title, the members Desc, Type, SellPrice, Star and GetItemSprite read itmUse
    /// directly. They need a slot whose Load resolved an item definition.
    /// </summary>
    public string Desc
    {
        get
        {
            return itmUse.Desc;
        }
    }

    public string Type
    {
        get
        {
            return itmUse.Type;
        }
    }

    public int SellPrice
    {
        get
        {
            return itmUse.GuildPointSellPrice();
        }
    }

    internal int Star()
    {
        return itmUse.Star();
    }

    internal Sprite GetItemSprite()
    {
        return itmUse.GetItemSprite();
    }

    /// <summary>
    /// Reads the keys itid, n and ivid, and n must parse as an integer. The item definition is
    /// looked up once here and cached in itmUse.
    /// </summary>
    public void Load(JsonData jsDat)
    {
        m_strItmId = jsDat["itid"].ToString();
        m_nNum = int.Parse(jsDat["n"].ToString());
        m_strInventoryId = jsDat["ivid"].ToString();
        itmUse = HeroDataBase.Item(m_strItmId);
    }
}
