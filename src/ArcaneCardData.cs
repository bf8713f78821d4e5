/*
 * Builds one arcane card from a JSON record and turns its four special-value strings into combat
 * modifiers, flags and flat bonuses, stored in ObscuredTypes fields. The constructor reads the
 * plain fields, builds the nested Unlock, ConditionSlot and BuffEffectTarget objects, and then
 * derives the numbers through CalIncreaseRate and GetNumFromStringPattern, so those values depend
 * on the special strings being read first. Team checks (IsTeamCanUse for a TeamSlot, IsRivalCanUse
 * for a character array) share one pair of matching routines, which are selected by the condition
 * type. AddBuffToHero, AddDebuffToHero and UseStartBattleArcane apply the card to a GameCharacter
 * in battle. Muskcehc flattens the derived state into a byte list for the compare section.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public class ArcaneCardData
{
    public ObscuredString Arcane_ID
    {
        get { return m_strID; }
    }

    public string Name
    {
        get { return m_strName; }
    }


    public string Title
    {
        // Indexes the title array by the current language. That array's length comes from the JSON
        // "title" count, so a language index past it throws.
        get { return m_strTitle[OptionSetting.GetCurLanguage()]; }
    }
    public string Desc
    {
        // The desc array is sized by OptionSetting.numLang(), but the constructor fills only
        // indices 0 and 1. Any other slot is null.
        get { return m_strDesc[OptionSetting.GetCurLanguage()]; }
    }

    public string Target
    {
        get { return m_strTarget; }
    }

    public ObscuredFloat DMGRate
    {
        get { return m_fIncreaseDMGRate; }
    }
    public ObscuredFloat DEFRate
    {
        get { return m_fIncreaseDEFRate; }
    }
    public ObscuredFloat ACCRate
    {
        get { return m_fIncreaseACCRate; }
    }
    public ObscuredFloat EVDRate
    {
        get { return m_fIncreaseEVDRate; }
    }
    public ObscuredFloat SPDRate
    {
        get { return m_fIncreaseSPDRate; }
    }
    public ObscuredFloat SPRRate
    {
        get { return m_fIncreaseSPRRate; }
    }
    public ObscuredFloat ELMATKRate
    {
        get { return m_fElementAttackRate; }
    }
    public ObscuredFloat ELMResistRate
    {
        get { return m_fElementResistRate; }
    }
    public ObscuredFloat BurstStart
    {
        get { return m_fBurstStart; }
    }
    public ObscuredFloat BurstMax
    {
        get { return m_fBurstMax; }
    }
    public ObscuredFloat BurstMultiply
    {
        get { return m_fBurstMultiply; }
    }
    /// <summary>
    /// The constructor sets this from an exact match on "first_strike" in any special slot. The
    /// public setter lets other code change it later.
    /// </summary>
    public ObscuredBool FirstStrike { set; get; }

    public ObscuredBool SkillUp1 { set; get; }

    public ObscuredInt ALLDef_Percent
    {
        get { return m_iALLDef_Percent; }
    }

    public ObscuredInt ReduceHp
    {
        get { return m_iReduceHp; }
    }
    public ObscuredInt ItemUseAdditionX
    {
        get { return m_iItemUseAdditionX; }
    }

    /// <summary>
    /// m_spValue1 to m_spValue4 are the four special-value strings. IsSp compares them for exact
    /// equality, while GetNumFromStringPattern scans them by substring and parses the rest as an
    /// integer.
    /// </summary>
    string m_strID;
    string m_strName;
    string[] m_strTitle;
    string[] m_strDesc;
    string m_prefab;
    string m_strRank;
    string m_spValue1;
    string m_spValue2;
    string m_spValue3;
    string m_spValue4;
    string m_strTarget;

    /// <summary>
    /// Held obscured and appended after the ID in Muskcehc, so a change to it alters the compare
    /// bytes.
    /// </summary>
    ObscuredString m_strEffectType;

    /// <summary>
    /// Accepted values are "0" to "3". It stays empty when the "ctype" key is absent, and then both
    /// IsTeamCanUse and IsRivalCanUse return false.
    /// </summary>
    string m_strConditionType;

    Unlock m_Unlock;

    ConditionSlot[] m_conditionSlot;
    /// <summary>
    /// Stays null when the JSON "buffeffect_target" array is empty. Every loop over it checks for
    /// null first.
    /// </summary>
    BuffEffectTarget[] m_buffEffectTarget;

    /// <summary>
    /// The constructor replaces these initial values through CalIncreaseRate. The element rates
    /// restart from 0 there, and burst max and start become 0 when no "burst_max_" or
    /// "burst_start_" special value exists.
    /// </summary>
    ObscuredFloat m_fIncreaseDMGRate = 1f;
    ObscuredFloat m_fIncreaseDEFRate = 1f;
    ObscuredFloat m_fIncreaseACCRate = 1f;
    ObscuredFloat m_fIncreaseEVDRate = 1f;
    ObscuredFloat m_fIncreaseSPRRate = 1f;
    ObscuredFloat m_fElementAttackRate = 1f;
    ObscuredFloat m_fElementResistRate = 1f;
    ObscuredFloat m_fIncreaseSPDRate = 1f;
    ObscuredFloat m_fBurstMax = 300f;
    ObscuredFloat m_fBurstStart = 300f;
    ObscuredFloat m_fBurstMultiply = 1f;
    /// <summary>
    /// These three start at 0 and are summed over special slots 1 to 4 at the end of the
    /// constructor.
    /// </summary>
    ObscuredInt m_iALLDef_Percent = 0;
    ObscuredInt m_iReduceHp = 0;
    ObscuredInt m_iItemUseAdditionX = 0;

    public ArcaneCardData(JsonData jsDat)
    {
        m_strID = jsDat["arcanecard_id"].ToString();
        m_strName = jsDat["name"].ToString();

        // "ctype" is the only key whose presence is checked before reading. Every other key is
        // read directly.
        m_strConditionType = string.Empty;
        if (GameUtil.JsonDataContainsKey(jsDat, "ctype"))
        {
            m_strConditionType = jsDat["ctype"].ToString();
        }

        m_strTitle = new string[jsDat["title"].Count];
        for (int i = 0; i < m_strTitle.Length; i++)
        {
            m_strTitle[i] = jsDat["title"][i].ToString();
        }

        // Only the English and Thai fields are read into the first two positions.
        m_strDesc = new string[OptionSetting.numLang()];
        m_strDesc[0] = jsDat["desc_en"].ToString();
        m_strDesc[1] = jsDat["desc_th"].ToString();

        m_prefab = jsDat["prefab"].ToString();
        m_strRank = jsDat["rank"].ToString();
        // The four special strings must be set before CalIncreaseRate and the summing loop below,
        // because both read them.
        m_spValue1 = jsDat["sp_v1"].ToString();
        m_spValue2 = jsDat["sp_v2"].ToString();
        m_spValue3 = jsDat["sp_v3"].ToString();
        m_spValue4 = jsDat["sp_v4"].ToString();
        m_strTarget = jsDat["target"].ToString();
        m_strEffectType = jsDat["effect_type"].ToString();

        JsonData jeCon = jsDat["condition"];

        // Each JSON condition entry becomes one slot, in order. That order matters for the
        // first-fit matching in the team checks.
        m_conditionSlot = new ConditionSlot[jeCon.Count];
        int conditionCount = jeCon.Count;
        for (int i = 0; i < conditionCount; i++)
        {
            m_conditionSlot[i] = new ConditionSlot(jeCon[i]);
        }

        JsonData jeBuffEffectTarget = jsDat["buffeffect_target"];
        int buffEffectTargetCount = jeBuffEffectTarget.Count;
        // The array is only allocated when entries exist, which is why m_buffEffectTarget can be
        // null.
        if (buffEffectTargetCount > 0)
        {
            m_buffEffectTarget = new BuffEffectTarget[buffEffectTargetCount];
            for (int i = 0; i < buffEffectTargetCount; i++)
            {
                m_buffEffectTarget[i] = new BuffEffectTarget(jeBuffEffectTarget[i]);
            }
        }

        m_Unlock = new Unlock(jsDat["unlock"]);

        // Derives all rate fields from the special strings already loaded above.
        CalIncreaseRate();

        FirstStrike = IsSp("first_strike");
        SkillUp1 = IsSp("skill_lv_up_1");

        // Passing i restricts each call to special slot i, so matches in different slots add up.
        // For example, sp_v1 "all_def_10" plus sp_v3 "all_def_5" gives m_iALLDef_Percent 15. The
        // "item_use_x" pattern has no trailing underscore, so "item_use_x2" contributes 2.
        for (int i = 1; i < 5; i++)
        {
            m_iALLDef_Percent += GetNumFromStringPattern("all_def_", i);
            m_iReduceHp += GetNumFromStringPattern("damage_all_", i);
            m_iItemUseAdditionX += GetNumFromStringPattern("item_use_x", i);
        }
    }

    //============ compare ==============

    public List<byte> Muskcehc()
    {
        // Appends fixed-width encodings of every derived rate, sum and flag, then the unlock
        // bytes, each condition's bytes and each buff target's bytes, then the ASCII of ID plus
        // effect type. Two lists compare equal only if every part matches in this same order.
        List<byte> l = new List<byte>();
        string str = string.Empty;
        GameUtil.AddByte(l, (float)m_fIncreaseDMGRate);
        GameUtil.AddByte(l, (float)m_fIncreaseDEFRate);
        GameUtil.AddByte(l, (float)m_fIncreaseACCRate);
        GameUtil.AddByte(l, (float)m_fIncreaseEVDRate);
        GameUtil.AddByte(l, (float)m_fIncreaseSPRRate);
        GameUtil.AddByte(l, (float)m_fElementAttackRate);
        GameUtil.AddByte(l, (float)m_fElementResistRate);
        GameUtil.AddByte(l, (float)m_fIncreaseSPDRate);
        GameUtil.AddByte(l, (float)m_fBurstMax);
        GameUtil.AddByte(l, (float)m_fBurstStart);
        GameUtil.AddByte(l, (float)m_fBurstMultiply);
        GameUtil.AddByte(l, (int)m_iALLDef_Percent);
        GameUtil.AddByte(l, (int)m_iReduceHp);
        GameUtil.AddByte(l, (int)m_iItemUseAdditionX);
        GameUtil.AddByte(l, (bool)FirstStrike);
        GameUtil.AddByte(l, (bool)SkillUp1);
        // m_Unlock is always built in the constructor, so it is never null here.
        l.AddRange(m_Unlock.Muskcehc());
        for (int i = 0; i < m_conditionSlot.Length; i++)
        {
            l.AddRange(m_conditionSlot[i].Muskcehc());
        }
        // The null guard is needed because buff targets are only allocated when the JSON array is
        // non-empty.
        if (m_buffEffectTarget != null)
        {
            for (int i = 0; i < m_buffEffectTarget.Length; i++)
            {
                l.AddRange(m_buffEffectTarget[i].Muskcehc());
            }
        }
        // Explicit casts unwrap the ObscuredString values into plain strings before concatenation.
        str = (string)Arcane_ID + (string)m_strEffectType;
        byte[] m = Encoding.ASCII.GetBytes(str);
        l.AddRange(m);
        return l;
    }

    public bool IsSp(string strSp)
    {
        // Exact, case-sensitive equality against any of the four slots. A slot holding
        // "first_strike_1" does not match "first_strike".
        return m_spValue1.Equals(strSp) ||
               m_spValue2.Equals(strSp) ||
               m_spValue3.Equals(strSp) ||
               m_spValue4.Equals(strSp);
    }

    public void CalIncreaseRate()
    {
        // Everything is reset first so the method can be called again without stacking onto
        // earlier results. m_fBurstMultiply is not reset, however.
        m_fIncreaseDMGRate = 1;
        m_fIncreaseDEFRate = 1;
        m_fIncreaseACCRate = 1;
        m_fIncreaseEVDRate = 1;
        m_fIncreaseSPRRate = 1;
        m_fIncreaseSPDRate = 1;
        // The element rates start from 0, not 1, so they express pure additive amounts. For
        // example, "element_attack_15" gives 0.15.
        m_fElementAttackRate = 0;
        m_fElementResistRate = 0;
        // Each iteration reads only slot i, so the same pattern in several slots sums. For
        // example, "increase_atk_20" in sp_v1 and "increase_atk_10" in sp_v4 give 1 + 0.2 + 0.1 =
        // 1.3.
        for (int i = 1; i < 5; i++)
        {
            // The int result is divided by the float 100.0f, so 25 becomes 0.25 rather than
            // truncating to 0.
            m_fIncreaseDMGRate = m_fIncreaseDMGRate + GetNumFromStringPattern("increase_atk_", i) / 100.0f;
            // Defense is subtracted, so "increase_def_30" gives 1 - 0.30 = 0.7. The clamp below
            // keeps totals over 100 from going negative.
            m_fIncreaseDEFRate = m_fIncreaseDEFRate - GetNumFromStringPattern("increase_def_", i) / 100.0f;
            m_fIncreaseACCRate = m_fIncreaseACCRate + GetNumFromStringPattern("increase_acc_", i) / 100.0f;
            m_fIncreaseEVDRate = m_fIncreaseEVDRate + GetNumFromStringPattern("increase_evd_", i) / 100.0f;
            m_fIncreaseSPRRate = m_fIncreaseSPRRate + GetNumFromStringPattern("increase_spr_", i) / 100.0f;
            m_fIncreaseSPDRate = m_fIncreaseSPDRate + GetNumFromStringPattern("increase_spd_", i) / 100.0f;
            m_fElementAttackRate = m_fElementAttackRate + GetNumFromStringPattern("element_attack_", i) / 100.0f;
            m_fElementResistRate = m_fElementResistRate + GetNumFromStringPattern("element_resist_", i) / 100.0f;
        }

        // When this flag is present, it overrides any element amounts summed above with -10000 on
        // both rates.
        if (IsSp("non_element_effect"))
        {
            m_fElementResistRate = -10000;
            m_fElementAttackRate = -10000;
        }

        // For example, "increase_def_80" plus "increase_def_40" gives 1 - 1.2 = -0.2, which this
        // clamp raises to 0.
        if (m_fIncreaseDEFRate < 0)
        {
            m_fIncreaseDEFRate = 0;
        }

        // With no slot argument, the first slot containing the pattern wins and later slots are
        // ignored, so burst values do not sum. With no match, the field becomes 0.
        m_fBurstMax = GetNumFromStringPattern("burst_max_");
        m_fBurstStart = GetNumFromStringPattern("burst_start_");

        // The multiplier only changes when a positive "burst_x" value exists. Otherwise it keeps
        // its current value, which is 1 on the first call.
        int iNumTmp = GetNumFromStringPattern("burst_x");
        if (iNumTmp > 0)
        {
            m_fBurstMultiply = iNumTmp;
        }
    }

    /// <summary>
    /// A chcekSp of 0 searches slots 1 to 4 in order and returns the first hit. A value of 1 to 4
    /// checks only that slot, and any other value always returns 0. Matching is by substring, and
    /// every occurrence of the pattern is removed before int.Parse. So "increase_atk_20" yields 20,
    /// but text left around the number makes the parse throw.
    /// </summary>
    int GetNumFromStringPattern(string strPattern, int chcekSp = 0)
    {
        if (chcekSp == 0 || chcekSp == 1)
        {
            if (m_spValue1.Contains(strPattern))
            {
                return int.Parse(m_spValue1.Replace(strPattern, string.Empty));
            }
        }
        if (chcekSp == 0 || chcekSp == 2)
        {
            if (m_spValue2.Contains(strPattern))
            {
                return int.Parse(m_spValue2.Replace(strPattern, string.Empty));
            }
        }
        if (chcekSp == 0 || chcekSp == 3)
        {
            if (m_spValue3.Contains(strPattern))
            {
                return int.Parse(m_spValue3.Replace(strPattern, string.Empty));
            }
        }
        if (chcekSp == 0 || chcekSp == 4)
        {
            if (m_spValue4.Contains(strPattern))
            {
                return int.Parse(m_spValue4.Replace(strPattern, string.Empty));
            }
        }
        return 0;
    }

    public string GetConditionTypeText()
    {
        // The condition type code is appended to a fixed prefix to form the localization key.
        return GameUtil.TEXT("condition_type" + m_strConditionType);
    }

    public string GetConditionText()
    {
        // The first pass builds one line per slot and counts how many slots render to the same
        // text.
        string strTmp = string.Empty;

        //count use same condition
        Dictionary<string, int> dicConInOneArc = new Dictionary<string, int>();
        for (int i = 0; i < m_conditionSlot.Length; i++)
        {
            string strCon = m_conditionSlot[i].TextCondition();

            if (!dicConInOneArc.ContainsKey(strCon))
                dicConInOneArc.Add(strCon, 1);
            else
                dicConInOneArc[strCon] = dicConInOneArc[strCon] + 1;

            strTmp += strCon + "\n";
        }

        // With 4 or fewer distinct texts, the per-slot list is discarded and rebuilt with one
        // grouped line per distinct text. With more, the per-slot list is returned. An empty
        // condition array gives 0 entries and an empty string.
        if (dicConInOneArc.Count <= 4)
        {
            strTmp = string.Empty;
            foreach (KeyValuePair<string, int> item in dicConInOneArc)
            {
                string strKey = item.Key;
                // The first slot whose text equals the key renders the grouped line. The break
                // stops duplicates of that text from adding more lines.
                for (int i = 0; i < m_conditionSlot.Length; i++)
                {
                    if (m_conditionSlot[i].TextCondition().Equals(strKey))
                    {
                        int iValue = dicConInOneArc[strKey];
                        // A count of exactly 4 uses the "same" template with no trailing newline.
                        // Any other count uses the numbered template. For example, slots A, A, B
                        // give an A line with count 2 and a B line with count 1.
                        if (iValue == 4)
                        {
                            strTmp += m_conditionSlot[i].TextConditionSameAll();
                        }
                        else
                            strTmp += m_conditionSlot[i].TextConditionSameNum(item.Value) + "\n";
                        break;
                    }
                }
            }
        }
        return strTmp;
    }

    public bool IsTeamCanUse(TeamSlot tSlot)
    {
        // "0" requires every condition slot to be filled by a distinct character. "1" to "3"
        // require at least that many filled slots. Any other value, including empty, returns
        // false.
        if (m_strConditionType.Equals("0"))
        {
            return IsTeamCanUseAllcondition(TeamSlotToListChar(tSlot));
        }
        else if (m_strConditionType.Equals("1"))
        {
            return IsTeamCanUseAtLeastCondition(TeamSlotToListChar(tSlot), 1);
        }
        else if (m_strConditionType.Equals("2"))
        {
            return IsTeamCanUseAtLeastCondition(TeamSlotToListChar(tSlot), 2);
        }
        else if (m_strConditionType.Equals("3"))
        {
            return IsTeamCanUseAtLeastCondition(TeamSlotToListChar(tSlot), 3);
        }
        return false;
    }

    public List<CharacterSlot> TeamSlotToListChar(TeamSlot tSlot)
    {
        // Collects the non-null characters from positions 0 to NUMCHARTER_IN_TEAM - 1, in position
        // order, so empty positions cannot satisfy conditions.
        List<CharacterSlot> listCharCheck = new List<CharacterSlot>();
        for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; i++)
        {
            if (tSlot.Character(i) != null)
            {
                listCharCheck.Add(tSlot.Character(i));
            }
        }
        return listCharCheck;
    }

    public bool IsTeamCanUseAllcondition(List<CharacterSlot> listCharCheck)
    {
        // Each slot takes the first remaining character that matches it. That character is then
        // removed from the caller's list, so one character never fills two slots. Assignment is
        // first-fit with no backtracking, so the outcome can depend on the order of slots and
        // characters. With zero condition slots, the result is true.
        bool[] arrMatch = new bool[m_conditionSlot.Length];
        for (int i = 0; i < m_conditionSlot.Length; i++)
        {
            arrMatch[i] = false;
            for (int j = 0; j < listCharCheck.Count; j++)
            {
                if (m_conditionSlot[i].IsCharMatchCondition(listCharCheck[j]))
                {
                    // RemoveAt mutates the list passed in. The lists built by TeamSlotToListChar
                    // and arrCharToListChar are fresh for each call.
                    listCharCheck.RemoveAt(j);

                    arrMatch[i] = true;
                    break;
                }
            }
        }

        for (int i = 0; i < arrMatch.Length; i++)
        {
            if (!arrMatch[i])
            {
                return false;
            }
        }

        return true;
    }

    public bool IsTeamCanUseAtLeastCondition(List<CharacterSlot> listCharCheck, int minRequest)
    {
        int i, j;

        // Uses the same first-fit assignment as IsTeamCanUseAllcondition but counts filled slots.
        // For example, 3 slots with 2 filled pass when minRequest is 1 or 2 and fail at 3. A
        // minRequest above the slot count always fails.
        bool[] arrMatch = new bool[m_conditionSlot.Length];
        for (i = 0; i < m_conditionSlot.Length; i++)
        {
            arrMatch[i] = false;
            for (j = 0; j < listCharCheck.Count; j++)
            {
                if (m_conditionSlot[i].IsCharMatchCondition(listCharCheck[j]))
                {
                    listCharCheck.RemoveAt(j);

                    arrMatch[i] = true;
                    break;
                }
            }
        }

        int iCountMatch = 0;
        for (i = 0; i < arrMatch.Length; i++)
        {
            if (arrMatch[i])
            {
                iCountMatch++;
            }
        }

        return iCountMatch >= minRequest;
    }

    class Unlock
    {
        /// <summary>
        /// The ID and count arrays are parallel and share one length, taken from the JSON "item"
        /// array.
        /// </summary>
        internal string[] m_arItemUnlockId;
        internal int[] m_arItemUnlockNum;
        internal int m_nDimond;

        public Unlock(JsonData js)
        {
            // Each entry needs an "id" and an integer "value". The cost in diamonds is read
            // separately from "diamond".
            JsonData jsHeroes = js["item"];
            int jsHeroesCount = jsHeroes.Count;
            m_arItemUnlockId = new string[jsHeroesCount];
            m_arItemUnlockNum = new int[jsHeroesCount];
            for (int i = 0; i < jsHeroesCount; i++)
            {
                m_arItemUnlockId[i] = jsHeroes[i]["id"].ToString();
                m_arItemUnlockNum[i] = int.Parse(jsHeroes[i]["value"].ToString());
            }

            m_nDimond = int.Parse(js["diamond"].ToString());
        }

        public List<byte> Muskcehc()
        {
            // Writes the diamond amount, then every item count, then the concatenated item IDs as
            // ASCII. The IDs come last even though they pair with the counts.
            List<byte> bytes = new List<byte>();
            string str = string.Empty;
            GameUtil.AddByte(bytes, m_nDimond);
            int i;
            for (i = 0; i < m_arItemUnlockId.Length; i++)
            {
                str += m_arItemUnlockId[i];
            }

            for (i = 0; i < m_arItemUnlockNum.Length; i++)
            {
                GameUtil.AddByte(bytes, m_arItemUnlockNum[i]);
            }
            byte[] _byte = Encoding.ASCII.GetBytes(str);
            bytes.AddRange(_byte);

            return bytes;
        }

        public bool IsCanUnlock()
        {
            // Passes only if the player holds at least the required number of every listed item.
            // With no items, it returns true. Diamonds are not checked here.
            for (int i = 0; i < m_arItemUnlockId.Length; i++)
            {
                int itemValue = GamePlay.data.Player.GetNumItem(m_arItemUnlockId[i]);
                if (itemValue < m_arItemUnlockNum[i])
                {
                    return false;
                }
            }

            return true;
        }
    }

    class ConditionSlot
    {
        /// <summary>
        /// m_strType is matched by substring keywords, and m_strCondition is the value compared
        /// against a character or resolved through HeroDataBase.
        /// </summary>
        string m_strType;
        string m_strCondition;

        public ConditionSlot(JsonData js)
        {
            m_strType = js["type"].ToString();
            m_strCondition = js["target"].ToString();
        }

        public List<byte> Muskcehc()
        {
            List<byte> l = new List<byte>();
            string str = m_strType + m_strCondition;
            byte[] _byte = Encoding.ASCII.GetBytes(str);
            l.AddRange(_byte);
            return l;
        }

        public List<int> GetHeroIDFromCondition()
        {
            // A "hero_id" condition must hold an integer. A type with none of these keywords,
            // including an element type, yields an empty list.
            List<int> listID = new List<int>();

            if (m_strType.Contains("hero_id"))
            {
                listID.Add(int.Parse(m_strCondition));
            }
            else if (m_strType.Contains("rank"))
            {
                listID.AddRange(HeroDataBase.GetAllHeroesIdByRank(m_strCondition));
            }
            else if (m_strType.Contains("gender"))
            {
                listID.AddRange(HeroDataBase.GetAllHeroesIdByGender(m_strCondition));
            }
            else if (m_strType.Contains("attacktype"))
            {
                listID.AddRange(HeroDataBase.GetAllHeroesIdByAtkType(m_strCondition));
            }
            else if (m_strType.Contains("race"))
            {
                listID.AddRange(HeroDataBase.GetAllHeroesIdByRace(m_strCondition));
            }
            else if (m_strType.Contains("hero_name"))
            {
                // The literal "ALL HERO" target expands to every usable hero ID.
                if (m_strCondition.Equals("ALL HERO"))
                {
                    listID.AddRange(HeroDataBase.GetAllUsableHeroesId());
                }
                else
                    listID.AddRange(HeroDataBase.GetAllHeroesIdByName(m_strCondition));
            }

            return listID;
        }

        public bool IsCharMatchCondition(CharacterSlot cSlot)
        {
            // This is an else-if chain, so if a type contains several keywords, the first one
            // checked decides. A type with none returns false.
            if (m_strType.Contains("hero_id"))
            {
                if (cSlot.CharData.HeroID == int.Parse(m_strCondition))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("element"))
            {
                if (cSlot.Element.Equals(m_strCondition))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("rank"))
            {
                if (cSlot.Rank.Equals(m_strCondition))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("gender"))
            {
                if (cSlot.CharData.Gender.Equals(m_strCondition))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("attacktype"))
            {
                if (cSlot.CharData.AtkType.Equals(m_strCondition))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("race"))
            {
                if (cSlot.CharData.Race.Equals(m_strCondition))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("hero_name"))
            {
                // "ALL HERO" matches any character regardless of name.
                if (m_strCondition.Equals("ALL HERO"))
                {
                    return true;
                }

                if (cSlot.CharData.Name.Equals(m_strCondition))
                {
                    return true;
                }
            }

            return false;
        }

        public string TextCondition()
        {
            // Unlike IsCharMatchCondition, these are independent ifs, so the last matching keyword
            // picks the template. The default "- %d" applies when none match.
            string strTmp = "- %d";
            if (m_strType.Contains("all"))
            {
                strTmp = GameUtil.TEXT("ALL");
            }
            if (m_strType.Contains("hero_id"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_id");
            }
            if (m_strType.Contains("element"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_element");
            }
            if (m_strType.Contains("rank"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_rank");
            }
            if (m_strType.Contains("gender"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_gender");
            }
            if (m_strType.Contains("attacktype"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_atktype");
            }
            if (m_strType.Contains("race"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_race");
            }
            if (m_strType.Contains("hero_name"))
            {
                // An "ALL HERO" condition returns its template directly, skipping placeholder
                // replacement.
                if (m_strCondition.Equals("ALL HERO"))
                {
                    return strTmp = GameUtil.TEXT("arcane_condition_any_hero");
                }

                strTmp = GameUtil.TEXT("arcane_condition_hero_name");

                // Hero-name conditions replace %d with the hero title from HeroDataBase rather
                // than a localized key.
                string strHeroName = HeroDataBase.GetHeroesTitleByName(m_strCondition);
                return strTmp.Replace("%d", strHeroName);

            }
            // Other types replace %d with the localized text of the condition value.
            return strTmp.Replace("%d", GameUtil.TEXT(m_strCondition));
        }

        public string TextConditionSameAll()
        {
            // Mirrors TextCondition using the "_same" templates. GetConditionText uses it when all
            // four counted slots share one text.
            string strTmp = "- %d";
            if (m_strType.Contains("all"))
            {
                strTmp = GameUtil.TEXT("ALL");
            }
            if (m_strType.Contains("hero_id"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_id_same");
            }
            if (m_strType.Contains("element"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_element_same");
            }
            if (m_strType.Contains("rank"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_rank_same");
            }
            if (m_strType.Contains("gender"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_gender_same");
            }
            if (m_strType.Contains("attacktype"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_atktype_same");
            }
            if (m_strType.Contains("race"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_race_same");
            }
            if (m_strType.Contains("hero_name"))
            {
                if (m_strCondition.Equals("ALL HERO"))
                {
                    return strTmp = GameUtil.TEXT("arcane_condition_any_hero");
                }

                strTmp = GameUtil.TEXT("arcane_condition_hero_name_same");

                string strHeroName = HeroDataBase.GetHeroesTitleByName(m_strCondition);
                return strTmp.Replace("%d", strHeroName);
            }

            return strTmp.Replace("%d", GameUtil.TEXT(m_strCondition));
        }

        public string TextConditionSameNum(int nNum)
        {
            // Mirrors TextCondition using the "_num" templates. %n is replaced with nNum before
            // %d, so a count such as 2 appears in the line.
            string strTmp = "- %d";
            if (m_strType.Contains("all"))
            {
                strTmp = GameUtil.TEXT("ALL");
            }
            if (m_strType.Contains("hero_id"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_id_num");
            }
            if (m_strType.Contains("element"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_element_num");
            }
            if (m_strType.Contains("rank"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_rank_num");
            }
            if (m_strType.Contains("gender"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_gender_num");
            }
            if (m_strType.Contains("attacktype"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_atktype_num");
            }
            if (m_strType.Contains("race"))
            {
                strTmp = GameUtil.TEXT("arcane_condition_hero_race_num");
            }
            if (m_strType.Contains("hero_name"))
            {
                if (m_strCondition.Equals("ALL HERO"))
                {
                    return strTmp = GameUtil.TEXT("arcane_condition_any_hero");
                }

                strTmp = GameUtil.TEXT("arcane_condition_hero_name_num");

                strTmp = strTmp.Replace("%n", string.Empty + nNum);
                string strHeroName = HeroDataBase.GetHeroesTitleByName(m_strCondition);
                return strTmp.Replace("%d", strHeroName);
            }
            else
                strTmp = strTmp.Replace("%n", string.Empty + nNum);
            return strTmp.Replace("%d", GameUtil.TEXT(m_strCondition));
        }
    }

    class BuffEffectTarget
    {
        /// <summary>
        /// Pairs a match rule (type and target) with the skill effects applied to characters that
        /// pass it.
        /// </summary>
        string m_strType;
        string m_strTarget;
        SkillEffect[] m_skillEffect;

        public BuffEffectTarget(JsonData js)
        {
            m_strType = js["type"].ToString();
            m_strTarget = js["target"].ToString();

            JsonData tgt = js["skilleffects"];
            // Each "skilleffects" entry is a string resolved through HeroDataBase.SkillEffectUse
            // and wrapped in a new SkillEffect, so each card holds its own instances.
            m_skillEffect = new SkillEffect[js["skilleffects"].Count];
            for (int i = 0; i < m_skillEffect.Length; i++)
            {
                m_skillEffect[i] = new SkillEffect(HeroDataBase.SkillEffectUse(tgt[i].ToString()));
            }
        }

        public string TYPE
        {
            get { return m_strType; }
        }
        public string TARGET
        {
            get { return m_strTarget; }
        }
        public SkillEffect[] SKILLEFFECT
        {
            get { return m_skillEffect; }
        }

        public List<byte> Muskcehc()
        {
            List<byte> l = new List<byte>();
            // Only type and target feed the compare bytes. The skill effects are not included.
            string str = m_strType + m_strTarget;
            byte[] _byte = Encoding.ASCII.GetBytes(str);
            l.AddRange(_byte);
            return l;
        }

        public bool IsCharMatchEffectCondition(CharacterSlot cSlot)
        {
            // The "all" keyword is checked first and accepts every character before any specific
            // rule. Hero-name targets have no "ALL HERO" shortcut here.
            if (m_strType.Contains("all"))
            {
                return true;
            }

            if (m_strType.Contains("hero_id"))
            {
                if (cSlot.CharData.HeroID == int.Parse(m_strTarget))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("element"))
            {
                if (cSlot.Element.Equals(m_strTarget))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("rank"))
            {
                if (cSlot.Rank.Equals(m_strTarget))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("gender"))
            {
                if (cSlot.CharData.Gender.Equals(m_strTarget))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("attacktype"))
            {
                if (cSlot.CharData.AtkType.Equals(m_strTarget))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("race"))
            {
                if (cSlot.CharData.Race.Equals(m_strTarget))
                {
                    return true;
                }
            }
            else if (m_strType.Contains("hero_name"))
            {
                if (cSlot.CharData.Name.Equals(m_strTarget))
                {
                    return true;
                }
            }

            return false;
        }
    }

    //============== player method =============

    public bool IsPlayerUnlocked()
    {
        // Unlock state comes from the player data, not from this card.
        return GamePlay.data.Player.IsArcaneUnlocked(this);
    }

    public string DiamondsUnlock()
    {
        // Returns the diamond cost as a decimal string.
        return string.Empty + m_Unlock.m_nDimond;
    }

    public GameItemData ItemUnlock(int nId)
    {
        // nId indexes the unlock arrays, so it must be between 0 and the item count minus 1, or an
        // exception is thrown.
        return HeroDataBase.Item(m_Unlock.m_arItemUnlockId[nId]);
    }

    public int ItemUnlockNumUse(int nId)
    {
        return m_Unlock.m_arItemUnlockNum[nId];
    }

    public bool IsCanUnlockWithMat()
    {
        return m_Unlock.IsCanUnlock();
    }

    //=========== load asset ============
    public Sprite SpriteUse()
    {
        // Returns null when the "arcane" asset bundle is not available. Otherwise it loads the
        // sprite named by the "prefab" field.
        if (ABLoader.IsHaveAsset("arcane"))
        {
            return (Sprite)ABLoader.Load("arcane", m_prefab, typeof(Sprite));
        }
        return null;
    }

    //================= combat effect ===================
    public int[] GetHeroIDFromCondition()
    {
        // Merges the hero IDs from every condition without duplicates. It keeps only IDs in
        // PlayerData.s_LibHeroEnable, in first-seen order.
        List<int> listHeroID = new List<int>();
        for (int i = 0; i < m_conditionSlot.Length; i++)
        {
            List<int> listID = m_conditionSlot[i].GetHeroIDFromCondition();
            for (int j = 0; j < listID.Count; j++)
            {
                if (!listHeroID.Contains(listID[j]) && PlayerData.s_LibHeroEnable.Contains(listID[j]))
                    listHeroID.Add(listID[j]);
            }
        }

        return listHeroID.ToArray();
    }

    public List<CharacterSlot> arrCharToListChar(CharacterSlot[] arrCharCheck)
    {
        // Array entries whose CharID is "0" are skipped as empty. Every entry must be non-null,
        // since CharID is read on each.
        List<CharacterSlot> listCharCheck = new List<CharacterSlot>();
        for (int i = 0; i < arrCharCheck.Length; i++)
        {
            if (!arrCharCheck[i].CharID.Equals("0"))
            {
                listCharCheck.Add(arrCharCheck[i]);
            }
        }
        return listCharCheck;
    }

    public bool IsRivalCanUse(CharacterSlot[] arrCharCheck)
    {
        // Uses the same condition-type dispatch as IsTeamCanUse, but over a character array.
        if (m_strConditionType.Equals("0"))
        {
            return IsTeamCanUseAllcondition(arrCharToListChar(arrCharCheck));
        }
        else if (m_strConditionType.Equals("1"))
        {
            return IsTeamCanUseAtLeastCondition(arrCharToListChar(arrCharCheck), 1);
        }
        else if (m_strConditionType.Equals("2"))
        {
            return IsTeamCanUseAtLeastCondition(arrCharToListChar(arrCharCheck), 2);
        }
        else if (m_strConditionType.Equals("3"))
        {
            return IsTeamCanUseAtLeastCondition(arrCharToListChar(arrCharCheck), 3);
        }
        return false;
    }

    public void AddBuffToHero(GameCharacter gChar)
    {
        // Returns at once when the card has no buff targets.
        if (m_buffEffectTarget == null)
        {
            return;
        }

        bool charMacth;
        for (int i = 0; i < m_buffEffectTarget.Length; i++)
        {
            // Each buff target is tested separately, so a hero matching several targets receives
            // the effects of each.
            charMacth = m_buffEffectTarget[i].IsCharMatchEffectCondition(gChar.m_CharacterSlotUse);
            if (charMacth)
            {
                SkillEffect[] use = m_buffEffectTarget[i].SKILLEFFECT;
                for (int j = 0; j < use.Length; j++)
                {
                    // A TURNEFFECT of 999 or more marks the effect as permanent. For example, 999
                    // is permanent and 3 is not.
                    bool isPermanent = (use[j].TURNEFFECT >= 999) ? true : false;
                    gChar.chStat.AddBuffDebuffStat(use[j], gChar.CurrentLevel, false, false, 1, isPermanent, false);
                }
            }
        }
    }

    public void AddDebuffToHero(GameCharacter gChar)
    {
        if (m_buffEffectTarget == null)
        {
            return;
        }
        bool charMacth;
        for (int i = 0; i < m_buffEffectTarget.Length; i++)
        {
            charMacth = m_buffEffectTarget[i].IsCharMatchEffectCondition(gChar.m_CharacterSlotUse);
            // The same as AddBuffToHero except that immune heroes are skipped. Immunity is
            // re-checked for each target, so it can change between targets.
            if (charMacth && !gChar.chStat.IsImmune())
            {
                SkillEffect[] use = m_buffEffectTarget[i].SKILLEFFECT;
                for (int j = 0; j < use.Length; j++)
                {
                    bool isPermanent = (use[j].TURNEFFECT >= 999) ? true : false;
                    gChar.chStat.AddBuffDebuffStat(use[j], gChar.CurrentLevel, false, false, 1, isPermanent, false);
                }
            }
        }

    }

    public void UseStartBattleArcane(GameCharacter gChar)
    {
        // Takes the first special slot containing "guard_all_". For example, "guard_all_2" calls
        // Guard(2), while no match gives 0 and no guard.
        int iGuardTurn = GetNumFromStringPattern("guard_all_");
        Debug.Log("iGuardTurn = " + iGuardTurn);
        if (iGuardTurn > 0)
        {
            gChar.Guard(iGuardTurn);
        }
    }
}
