/*
 * Parses the "guild_tax" JSON array into per-entry tables held by one lazily created instance. The
 * tables hold guild points, points per member, and paired lists of tax item ids and counts. Load
 * must run before any getter, and index i in every table comes from element i of the array. The
 * obscured tables are decoded into new int arrays by their properties, while the jagged item
 * tables are returned as the stored arrays. Muskcehc feeds the values to GameUtil.AddByte in table
 * order.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

using CodeStage.AntiCheat.ObscuredTypes;

public class GuildTax
{
    private static GuildTax gtax = null;
    private ObscuredInt[] m_nGuildPointTable;
    private ObscuredInt[] m_nGuildPointPerMemberTable;
    private string[][] m_TaxItemId;
    private int[][] m_TaxItemCon;

    /// <summary>
    /// Order is points, then points per member, then each tax item id parsed as int, then each
    /// count. Requires Load first, and any reordering changes the bytes produced.
    /// </summary>
    public static List<byte> Muskcehc()
    {
        List<byte> list = new List<byte>();

        for (int i = 0; i < Get().m_nGuildPointTable.Length; i++)
            GameUtil.AddByte(list, (int)Get().m_nGuildPointTable[i]);
        for (int i = 0; i < Get().m_nGuildPointPerMemberTable.Length; i++)
            GameUtil.AddByte(list, (int)Get().m_nGuildPointPerMemberTable[i]);
        for (int i = 0; i < Get().m_TaxItemId.Length; i++)
            for (int j = 0; j < Get().m_TaxItemId[i].Length; j++)
                GameUtil.AddByte(list, int.Parse(Get().m_TaxItemId[i][j]));
        for (int i = 0; i < Get().m_TaxItemCon.Length; i++)
            for (int j = 0; j < Get().m_TaxItemCon[i].Length; j++)
                GameUtil.AddByte(list, Get().m_TaxItemCon[i][j]);
        return list;
    }

    public static int[] GuildPointTable
    {
        get
        {
            // ObscuredInt elements convert implicitly to int here, giving the caller a plain copy.
            int[] arrIValue = new int[Get().m_nGuildPointTable.Length];
            for (int i = 0; i < Get().m_nGuildPointTable.Length; i++)
                arrIValue[i] = Get().m_nGuildPointTable[i];
            return arrIValue;
        }
    }
    public static int[] GuildPointPerMemberTable
    {
        get
        {
            int[] arrIValue = new int[Get().m_nGuildPointPerMemberTable.Length];
            for (int i = 0; i < Get().m_nGuildPointPerMemberTable.Length; i++)
                arrIValue[i] = Get().m_nGuildPointPerMemberTable[i];
            return arrIValue;
        }
    }
    public static string[][] TaxItemIdTable
    {
        get
        {
            return Get().m_TaxItemId;
        }
    }
    public static int[][] TaxItemConTable
    {
        get
        {
            return Get().m_TaxItemCon;
        }
    }

    private static GuildTax Get()
    {
        if (gtax == null)
            gtax = new GuildTax();
        return gtax;
    }

    /// <summary>
    /// Same layout as GuildLv.Load, but with "per_member", "item" and "con" read directly from each
    /// element. A missing key or a non-numeric value throws.
    /// </summary>
    public static void Load(JsonData jsDat)
    {
        JsonData jsGuildLv = jsDat["guild_tax"];

        Get().m_nGuildPointTable = new ObscuredInt[jsGuildLv.Count];
        Get().m_nGuildPointPerMemberTable = new ObscuredInt[jsGuildLv.Count];
        Get().m_TaxItemId = new string[jsGuildLv.Count][];
        Get().m_TaxItemCon = new int[jsGuildLv.Count][];

        for (int i = 0; i < jsGuildLv.Count; i++)
        {
            JsonData dat = jsGuildLv[i];

            Get().m_nGuildPointTable[i] = int.Parse(dat["guild_point"].ToString());
            Get().m_nGuildPointPerMemberTable[i] = int.Parse(dat["per_member"].ToString());

            JsonData jsItemId = dat["item"];
            JsonData jsCon = dat["con"];

            Get().m_TaxItemId[i] = new string[jsItemId.Count];
            Get().m_TaxItemCon[i] = new int[jsCon.Count];

            // Loop length comes from "item", and "con" is indexed with the same j, which pairs id
            // j with count j.
            for (int j = 0; j < jsItemId.Count; j++)
            {
                Get().m_TaxItemId[i][j] = jsItemId[j].ToString();
                Get().m_TaxItemCon[i][j] = int.Parse(jsCon[j].ToString());
            }
        }
    }

    /// <summary>
    /// nId is a raw index from 0 to MaxLevel() - 1, and other values throw.
    /// </summary>
    public static int GuildPoint(int nId)
    {
        return Get().m_nGuildPointTable[nId];
    }
    public static int GuildPointPerMember(int nId)
    {
        return Get().m_nGuildPointPerMemberTable[nId];
    }
    public static string[] TaxItemId(int nId)
    {
        return Get().m_TaxItemId[nId];
    }
    public static int[] TaxItemCon(int nId)
    {
        return Get().m_TaxItemCon[nId];
    }
    /// <summary>
    /// Returns 0 before Load, otherwise the number of entries read.
    /// </summary>
    public static int MaxLevel()
    {
        if (Get().m_nGuildPointTable == null)
            return 0;
        return Get().m_nGuildPointTable.Length;
    }
}
