/*
 * Holds the guild buff tables and applies a guild's chosen buffs to a hero. Static Load fills the
 * effect-key and unlock-level tables from JSON. Static CheckGuildBonus reads a player's bonus exp,
 * bonus gold and active buff ids from a server reply into SceneBattle and the static player
 * fields. Each instance keeps four per-slot effect ids set by SetGuildBuffId.
 * GetGuildBuffWithMultiplier looks a slot's id up through HeroDataBase, copies the effect and
 * scales its positive stats by the slot's multiplier, and AddBuffToHero pushes the scaled copy for
 * each slot that has an effect into a character's stats. Stat type indexes 0 to 8 match between
 * GetGuildBuffType and the text and icon tables.
 */
using UnityEngine;
using LitJson;
using System;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public class GuildBuffData
{
    // Use multiplier for the four slots
    private static ObscuredInt[] m_arrBuffSlotMultiplier = new ObscuredInt[] { 1, 2, 5, 10 };

    /// <summary>
    /// Text keys in stat-type order, matching the indexes GetGuildBuffType returns (0 attack
    /// through 8 critical rate); the icon table below uses the same order.
    /// </summary>
    private static string[] m_arrBuffSlotTextType = new string[] 
    { 
        "guild_buff_status_atk",
        "guild_buff_status_mag",
        "guild_buff_status_def",
        "guild_buff_status_spr",
        "guild_buff_status_acc",
        "guild_buff_status_hp",
        "guild_buff_status_spd",
        "guild_buff_status_evd",
        "guild_buff_status_cri"
    };

    private static string[] m_arrBuffSlotIconType = new string[] 
    { 
        "icon/status/st0001",
        "icon/status/st0036",
        "icon/status/st0002",
        "icon/status/st0007",
        "icon/status/st0005",
        "icon/status/st0003",
        "icon/status/st0004",
        "icon/status/st0006",
        "icon/status/st0008"
    };

    /// <summary>
    /// Effect id per slot for this instance, all 0 until SetGuildBuffId fills them; separate from
    /// the static player ids that CheckGuildBonus writes.
    /// </summary>
    private ObscuredInt[] m_nCurrentUseGuildBuffId = new ObscuredInt[4];

    public GuildBuffData()
    {
    }

    public static ObscuredInt[] BuffMultiplier { get { return m_arrBuffSlotMultiplier; } }
    public static string[] BuffSlotText { get { return m_arrBuffSlotTextType; } }
    public static string[] BuffSlotIcon { get { return m_arrBuffSlotIconType; } }

    private static ObscuredString[] m_arrBuffEffect;
    public static ObscuredString[] BuffEffectKey { get { return m_arrBuffEffect; } }

    private static ObscuredString[] m_arrBuffUnlockLv;
    public static ObscuredString[] BuffUnlockLv { get { return m_arrBuffUnlockLv; } }

    public static ObscuredInt[] m_nPlayerUseGuildBuffId = new ObscuredInt[4];
    public static bool m_bPlayerHaveGuildBuff = false;

    public static int GetBuffEffetIdFromType(int nType)
    {
        // Needs Load to have run first, since the table stays null until then. For "effect_7" the
        // prefix is removed and 7 is returned; a key whose remainder is not an integer gives 0.
        string sBuff = m_arrBuffEffect[nType].ToString();
        int nBuff;
        if (Int32.TryParse(sBuff.Replace("effect_", string.Empty), out nBuff))
        {
            return nBuff;
        }

        return 0;
    }

    /// <summary>
    /// Matches the whole id after "effect_", so id 1 does not match "effect_12" or "effect_21".
    /// </summary>
    public static bool HaveBuffEffetId(int nId)
    {
        return Array.Exists(BuffEffectKey, element => element.ToString().Replace("effect_", string.Empty) == nId.ToString());
    }

    public static int GetNumberSlot()
    {
        return m_arrBuffSlotMultiplier.Length;
    }

    public static void CheckGuildBonus(JsonData jsdata)
    {
        // When the reply has no "g_bonus" key nothing is touched, so bonus values, the buff flag
        // and ids from an earlier reply stay in place.
        if (GameUtil.JsonDataContainsKey(jsdata, "g_bonus"))
        {
            JsonData jsGuildBonus = jsdata["g_bonus"];

            // ------------------ Guild bonus Exp ----------------
            if (GameUtil.JsonDataContainsKey(jsGuildBonus, "bonus_exp"))
            {
                SceneBattle.m_fBonusExp = float.Parse(jsGuildBonus["bonus_exp"].ToString());
            }
            else
            { SceneBattle.m_fBonusExp = 0f; }

            // ------------------ Guild bonus Money ---------------
            if (GameUtil.JsonDataContainsKey(jsGuildBonus, "bonus_gold"))
            {
                SceneBattle.m_fBonusMoney = float.Parse(jsGuildBonus["bonus_gold"].ToString());
            }
            else
            { SceneBattle.m_fBonusMoney = 0f; }

            // ------------------ Guild Buff ----------------------------
            JsonData jsGuildBuff = jsdata["g_buff"];

            // An empty buff list only clears the flag; ids written by an earlier reply are left in
            // the array.
            if (jsGuildBuff.Count <= 0)
            {
                m_bPlayerHaveGuildBuff = false;
                return;
            }

            m_bPlayerHaveGuildBuff = true;
            for (int i = 0; i < jsGuildBuff.Count; ++i)
            {
                m_nPlayerUseGuildBuffId[i] = (ObscuredInt)Int32.Parse(jsGuildBuff[i].ToString());
            }
        }
    }

    public static int GetGuildBuffType(SkillEffect seEffect)
    {
        // Checks run in a fixed order and return the first stat above zero, so an effect raising
        // both ATK and DEF reports 0; -1 means no listed stat is positive.
        if (seEffect.ATK > 0)
            return 0;
        if (seEffect.MAG > 0)
            return 1;
        if (seEffect.DEF > 0)
            return 2;
        if (seEffect.SPIRIT > 0)
            return 3;
        if (seEffect.ACC > 0)
            return 4;
        if (seEffect.HPMAX > 0)
            return 5;
        if (seEffect.SPEED > 0)
            return 6;
        if (seEffect.EVD > 0)
            return 7;
        if (seEffect.CRIRATE > 0)
            return 8;

        return -1;
    }

    public static void Load(JsonData jsData)
    {
        JsonData jsArrBuffEffect = jsData["effect"];
        // Rebuilds both tables from scratch on each call, sized by the JSON arrays, so a later
        // Load replaces earlier content.
        m_arrBuffEffect = new ObscuredString[jsArrBuffEffect.Count];
        for (int i = 0; i < jsArrBuffEffect.Count; ++i)
        {
            m_arrBuffEffect[i] = jsArrBuffEffect[i].ToString();
        }

        JsonData jsArrUnlockLv = jsData["unlock_lv"];
        m_arrBuffUnlockLv = new ObscuredString[jsArrUnlockLv.Count];
        for (int i = 0; i < jsArrUnlockLv.Count; ++i)
        {
            m_arrBuffUnlockLv[i] = jsArrUnlockLv[i].ToString();
        }
    }

    public void SetGuildBuffId(int nId, int nSlot)
    {
        m_nCurrentUseGuildBuffId[nSlot] = nId;
    }

    public SkillEffect GetGuildBuffAtSlot(int nSlot)
    {
        // The lookup uses the stored id as is; an unset slot passes 0.
        return HeroDataBase.SkillEffectUse(m_nCurrentUseGuildBuffId[nSlot]);
    }

    public bool IsGuildBuffTypeATK(int nSlot)
    {
        return GetGuildBuffAtSlot(nSlot).ATK > 0;
    }

    public bool IsGuildBuffTypeMAG(int nSlot)
    {
        return GetGuildBuffAtSlot(nSlot).MAG > 0;
    }

    public bool IsGuildBuffTypeDEF(int nSlot)
    {
        return GetGuildBuffAtSlot(nSlot).DEF > 0;
    }

    public bool IsGuildBuffTypeSPIRIT(int nSlot)
    {
        return GetGuildBuffAtSlot(nSlot).SPIRIT > 0;
    }

    public bool IsGuildBuffTypeACC(int nSlot)
    {
        return GetGuildBuffAtSlot(nSlot).ACC > 0;
    }

    public bool IsGuildBuffTypeHPMAX(int nSlot)
    {
        return GetGuildBuffAtSlot(nSlot).HPMAX > 0;
    }

    public bool IsGuildBuffTypeSPEED(int nSlot)
    {
        return GetGuildBuffAtSlot(nSlot).SPEED > 0;
    }

    public bool IsGuildBuffTypeEVD(int nSlot)
    {
        return GetGuildBuffAtSlot(nSlot).EVD > 0;
    }

    public bool IsGuildBuffTypeCRIRATE(int nSlot)
    {
        return GetGuildBuffAtSlot(nSlot).CRIRATE > 0;
    }

    public SkillEffect GetGuildBuffWithMultiplier(int nSlot)
    {
        // Returns null when the lookup gives null; otherwise it works on a deep copy so the shared
        // effect from HeroDataBase is not scaled. Example: an effect with ATK 3 in slot 2 yields a
        // copy with ATK 15 (3 × 5).
        SkillEffect seEffect = GetGuildBuffAtSlot(nSlot);

        SkillEffect seNew = null;

        if (seEffect != null)
        {
            seNew = seEffect.DeepCopySkillEffect();

            // Each type test fetches the effect again and reads the uncopied, unscaled value, so
            // every positive stat on the effect is scaled exactly once.
            if (IsGuildBuffTypeATK(nSlot))
            {
                seNew.ATK = (ObscuredInt)((int)seNew.ATK * BuffMultiplier[nSlot]);
            }

            if (IsGuildBuffTypeMAG(nSlot))
            {
                seNew.MAG = (ObscuredInt)((int)seNew.MAG * BuffMultiplier[nSlot]);
            }

            if (IsGuildBuffTypeDEF(nSlot))
            {
                seNew.DEF = (ObscuredInt)((int)seNew.DEF * BuffMultiplier[nSlot]);
            }

            if (IsGuildBuffTypeSPIRIT(nSlot))
            {
                seNew.SPIRIT = (ObscuredInt)((int)seNew.SPIRIT * BuffMultiplier[nSlot]);
            }

            if (IsGuildBuffTypeACC(nSlot))
            {
                seNew.ACC = (ObscuredInt)((int)seNew.ACC * BuffMultiplier[nSlot]);
            }

            if (IsGuildBuffTypeHPMAX(nSlot))
            {
                seNew.HPMAX = (ObscuredInt)((int)seNew.HPMAX * BuffMultiplier[nSlot]);
            }

            if (IsGuildBuffTypeSPEED(nSlot))
            {
                seNew.SPEED = (ObscuredInt)((int)seNew.SPEED * BuffMultiplier[nSlot]);
            }

            if (IsGuildBuffTypeEVD(nSlot))
            {
                seNew.EVD = (ObscuredInt)((int)seNew.EVD * BuffMultiplier[nSlot]);
            }

            if (IsGuildBuffTypeCRIRATE(nSlot))
            {
                seNew.CRIRATE = (ObscuredInt)((int)seNew.CRIRATE * BuffMultiplier[nSlot]);
            }
        }

        return seNew;
    }

    public void AddBuffToHero(GameCharacter gChar)
    {
        // Walks every slot, skipping those whose effect is null.
        for (int i = 0; i < GetNumberSlot(); ++i)
        {
            SkillEffect seEffect = GetGuildBuffWithMultiplier(i);
            if (seEffect != null)
            {
                // The flag passed on is true when TURNEFFECT is 999 or more.
                bool bDebuff = seEffect.TURNEFFECT >= 999;
                gChar.chStat.AddBuffDebuffStat(seEffect, gChar.CurrentLevel, false, false, 1, bDebuff, false);
            }
        }
    }
}
