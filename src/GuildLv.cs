/*
 * Keeps per-guild-level tables parsed from the "guild_lv" JSON array in one lazily created
 * instance and exposes them through static properties and per-level lookups. Load must run first.
 * It sizes every table to the array's count and fills index i from element i, so a level's values
 * share one index across all tables. The ObscuredInt and ObscuredFloat tables are decoded into new
 * plain arrays by their properties, while the int and jagged tables are returned as the stored
 * arrays, so writes through them change the loaded data. Muskcehc walks the tables in a fixed
 * order and feeds each value to GameUtil.AddByte.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

using CodeStage.AntiCheat.ObscuredTypes;

public class GuildLv
{
    /// <summary>
    /// Single instance created by Get on first use; every static member reads and writes it.
    /// </summary>
    private static GuildLv glv = null;
    /// <summary>
    /// Points per level, held as ObscuredInt. Its length doubles as the level count in MaxLevel.
    /// </summary>
    private ObscuredInt[] m_nGuildPointTable;

    private int[] m_MaxRequest;
    private int[] m_MaxMember;
    private int[] m_MaxDailyQuest;
    private int[] m_MaxWeeklyQuest;
    private int[] m_MaxInv;

    private ObscuredFloat[] m_nBonusDiamondTable;
    private ObscuredFloat[] m_nBonusExpTable;
    private ObscuredFloat[] m_nBonusGoldTable;
    private ObscuredFloat[] m_nBonusPointTable;

    /// <summary>
    /// Jagged tables indexed by level: row i lists that level's upgrade item ids, and the matching
    /// row of m_UpgradeItemCon holds their counts.
    /// </summary>
    private string[][] m_UpgradeItemId;
    private int[][] m_UpgradeItemCon;

    /// <summary>
    /// Appends values in this fixed sequence: guild points, max request, max member, daily quest,
    /// max inventory, the four bonus tables, every upgrade item id parsed as int, then every
    /// upgrade count. Reordering or adding tables changes the resulting bytes. Load must have run,
    /// since the arrays are dereferenced directly, and an item id that is not an integer string
    /// makes int.Parse throw.
    /// </summary>
    public static List<byte> Muskcehc()
    {
        List<byte> list = new List<byte>();

        for (int i = 0; i < Get().m_nGuildPointTable.Length; i++)
            GameUtil.AddByte(list, (int)Get().m_nGuildPointTable[i]);
        for (int i = 0; i < Get().m_MaxRequest.Length; i++)
            GameUtil.AddByte(list, Get().m_MaxRequest[i]);
        for (int i = 0; i < Get().m_MaxMember.Length; i++)
            GameUtil.AddByte(list, Get().m_MaxMember[i]);
        for (int i = 0; i < Get().m_MaxDailyQuest.Length; i++)
            GameUtil.AddByte(list, Get().m_MaxDailyQuest[i]);
        for (int i = 0; i < Get().m_MaxInv.Length; i++)
            GameUtil.AddByte(list, Get().m_MaxInv[i]);
        for (int i = 0; i < Get().m_nBonusDiamondTable.Length; i++)
            GameUtil.AddByte(list, (float)Get().m_nBonusDiamondTable[i]);
        for (int i = 0; i < Get().m_nBonusExpTable.Length; i++)
            GameUtil.AddByte(list, (float)Get().m_nBonusExpTable[i]);
        for (int i = 0; i < Get().m_nBonusGoldTable.Length; i++)
            GameUtil.AddByte(list, (float)Get().m_nBonusGoldTable[i]);
        for (int i = 0; i < Get().m_nBonusPointTable.Length; i++)
            GameUtil.AddByte(list, (float)Get().m_nBonusPointTable[i]);
        for (int i = 0; i < Get().m_UpgradeItemId.Length; i++)
            for (int j = 0; j < Get().m_UpgradeItemId[i].Length; j++)
                GameUtil.AddByte(list, int.Parse(Get().m_UpgradeItemId[i][j]));
        for (int i = 0; i < Get().m_UpgradeItemCon.Length; i++)
            for (int j = 0; j < Get().m_UpgradeItemCon[i].Length; j++)
                GameUtil.AddByte(list, Get().m_UpgradeItemCon[i][j]);
        return list;
    }

    /// <summary>
    /// Decodes each ObscuredInt into a new int array on every call, so the caller gets a copy.
    /// </summary>
    public static int[] GuildPointTable
    {
        get
        {
            int[] arrIValue = new int[Get().m_nGuildPointTable.Length];
            for (int i = 0; i < Get().m_nGuildPointTable.Length; i++)
                arrIValue[i] = (int)Get().m_nGuildPointTable[i];
            return arrIValue;
        }
    }
    /// <summary>
    /// Returns the stored array itself, so changes made by the caller affect later lookups.
    /// </summary>
    public static int[] MaxRequestTable
    {
        get
        {
            return Get().m_MaxRequest;
        }
    }
    public static int[] MaxMemberTable
    {
        get
        {
            return Get().m_MaxMember;
        }
    }
    public static int[] MaxDailyQuestTable
    {
        get
        {
            return Get().m_MaxDailyQuest;
        }
    }
    public static int[] MaxWeeklyQuestTable
    {
        get
        {
            return Get().m_MaxWeeklyQuest;
        }
    }
    /// <summary>
    /// Returns the stored m_MaxInv array, which Load parses from "max_inv".
    /// </summary>
    public static int[] CurrentSlotFriendTable
    {
        get
        {
            return Get().m_MaxInv;
        }
    }
    /// <summary>
    /// Builds a new float array from the obscured values on each call, and the other bonus
    /// properties below do the same.
    /// </summary>
    public static float[] BonusDiamondTable
    {
        get
        {
            float[] arrFValue = new float[Get().m_nBonusDiamondTable.Length];
            for (int i = 0; i < Get().m_nBonusDiamondTable.Length; i++)
                arrFValue[i] = (float)Get().m_nBonusDiamondTable[i];
            return arrFValue;
        }
    }
    public static float[] BonusExpTable
    {
        get
        {
            float[] arrFValue = new float[Get().m_nBonusExpTable.Length];
            for (int i = 0; i < Get().m_nBonusExpTable.Length; i++)
                arrFValue[i] = (float)Get().m_nBonusExpTable[i];
            return arrFValue;
        }
    }
    public static float[] BonusGoldTable
    {
        get
        {
            float[] arrFValue = new float[Get().m_nBonusGoldTable.Length];
            for (int i = 0; i < Get().m_nBonusGoldTable.Length; i++)
                arrFValue[i] = (float)Get().m_nBonusGoldTable[i];
            return arrFValue;
        }
    }
    public static float[] BonusPointTable
    {
        get
        {
            float[] arrFValue = new float[Get().m_nBonusPointTable.Length];
            for (int i = 0; i < Get().m_nBonusPointTable.Length; i++)
                arrFValue[i] = (float)Get().m_nBonusPointTable[i];
            return arrFValue;
        }
    }
    public static string[][] UpgradeItemIdTable
    {
        get
        {
            return Get().m_UpgradeItemId;
        }
    }
    public static int[][] UpgradeItemConTable
    {
        get
        {
            return Get().m_UpgradeItemCon;
        }
    }

    /// <summary>
    /// Creates the instance on the first call, so Load and the getters never dereference a null
    /// instance.
    /// </summary>
    private static GuildLv Get()
    {
        if (glv == null)
            glv = new GuildLv();
        return glv;
    }

    /// <summary>
    /// Throws if "guild_lv" or any per-level key is missing or unparsable. Tables reassigned before
    /// the throw keep their new size, with later entries unfilled.
    /// </summary>
    public static void Load(JsonData jsDat)
    {
        JsonData jsGuildLv = jsDat["guild_lv"];

        Get().m_nGuildPointTable = new ObscuredInt[jsGuildLv.Count];
        Get().m_MaxRequest = new int[jsGuildLv.Count];
        Get().m_MaxMember = new int[jsGuildLv.Count];
        Get().m_MaxDailyQuest = new int[jsGuildLv.Count];
        Get().m_MaxWeeklyQuest = new int[jsGuildLv.Count];
        Get().m_MaxInv = new int[jsGuildLv.Count];

        Get().m_nBonusDiamondTable = new ObscuredFloat[jsGuildLv.Count];
        Get().m_nBonusExpTable = new ObscuredFloat[jsGuildLv.Count];
        Get().m_nBonusGoldTable = new ObscuredFloat[jsGuildLv.Count];
        Get().m_nBonusPointTable = new ObscuredFloat[jsGuildLv.Count];

        Get().m_UpgradeItemId = new string[jsGuildLv.Count][];
        Get().m_UpgradeItemCon = new int[jsGuildLv.Count][];

        for (int i = 0; i < jsGuildLv.Count; i++)
        {
            JsonData dat = jsGuildLv[i];

            Get().m_nGuildPointTable[i] = int.Parse(dat["guild_point"].ToString());
            Get().m_MaxRequest[i] = int.Parse(dat["max_request"].ToString());
            Get().m_MaxMember[i] = int.Parse(dat["max_member"].ToString());
            Get().m_MaxDailyQuest[i] = int.Parse(dat["daily_quest"].ToString());
            Get().m_MaxWeeklyQuest[i] = int.Parse(dat["weekly_quest"].ToString());
            Get().m_MaxInv[i] = int.Parse(dat["max_inv"].ToString());

            // float.Parse uses the current culture, so the running locale's decimal separator
            // applies to these values.
            Get().m_nBonusDiamondTable[i] = float.Parse(dat["bonus_diamond"].ToString());
            Get().m_nBonusExpTable[i] = float.Parse(dat["bonus_exp"].ToString());
            Get().m_nBonusGoldTable[i] = float.Parse(dat["bonus_gold"].ToString());
            Get().m_nBonusPointTable[i] = float.Parse(dat["bonus_point"].ToString());

            // Each level carries an "upgrade" object whose "item_id" and "con" arrays are read
            // pairwise.
            JsonData datUpgrade = dat["upgrade"];
            JsonData jsItemId = datUpgrade["item_id"];
            JsonData jsCon = datUpgrade["con"];

            Get().m_UpgradeItemId[i] = new string[jsItemId.Count];
            Get().m_UpgradeItemCon[i] = new int[jsCon.Count];

            // The loop runs over the item_id count and indexes con with the same j, so con needs
            // at least that many entries. For example, item_id ["101","102"] with con [3,5] gives
            // row i = {"101","102"} and {3,5}.
            for (int j = 0; j < jsItemId.Count; j++)
            {
                Get().m_UpgradeItemId[i][j] = jsItemId[j].ToString();
                Get().m_UpgradeItemCon[i][j] = int.Parse(jsCon[j].ToString());
            }
        }
    }

    /// <summary>
    /// nId is a raw array index from 0 to MaxLevel() - 1, and values outside that range throw. The
    /// same holds for every per-level lookup below.
    /// </summary>
    public static int GuildPoint(int nId)
    {
        return (int)Get().m_nGuildPointTable[nId];
    }
    public static float BonusGold(int nId)
    {
        return (float)Get().m_nBonusGoldTable[nId];
    }
    public static float BonusExp(int nId)
    {
        return (float)Get().m_nBonusExpTable[nId];
    }
    public static int MaxMember(int nId)
    {
        return Get().m_MaxMember[nId];
    }
    public static int MaxDailyQuest(int nId)
    {
        return Get().m_MaxDailyQuest[nId];
    }
    public static int MaxWeeklyQuest(int nId)
    {
        return Get().m_MaxWeeklyQuest[nId];
    }

    /// <summary>
    /// Returns the stored row, so edits made by the caller change the loaded table.
    /// </summary>
    public static string[] UpgradeItemId(int nId)
    {
        return Get().m_UpgradeItemId[nId];
    }
    public static int[] UpgradeItemCon(int nId)
    {
        return Get().m_UpgradeItemCon[nId];
    }
    /// <summary>
    /// Returns 0 before Load, because the table is still null then; afterwards it returns the
    /// number of levels read.
    /// </summary>
    public static int MaxLevel()
    {
        if (Get().m_nGuildPointTable == null)
            return 0;
        return Get().m_nGuildPointTable.Length;
    }
}
