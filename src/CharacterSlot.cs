/*
 * Holds one owned character's saved state: instance id, hero key, experience, lock flag, equip
 * ids, skill levels, class, level cap and per-slot enhancement attributes. SetJSON fills these
 * fields and JSON writes most of them back. SetJSON ends with a forced UpdateData, which looks up
 * the hero's GameCharacterData and derives rank, star count, level, stats and skills from it. Most
 * level, stat and model methods read gDat directly, so that lookup must have run first. Play setup
 * copies the derived stats, skills and level onto a GameCharacter, and the equip helpers total
 * equipment bonuses over the five slots for BattlePower.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using UnityEngine;
using System;

public class CharacterSlot
    {
    public ObscuredString m_strCharId = string.Empty;
    /// <summary>
    /// Hero key, built in SetJSON as "he" followed by the "hid" value. It is the key passed to
    /// HeroDataBase.CharData, and IsHaveChar treats an empty key as no character.
    /// </summary>
    public string m_strCharName = string.Empty;
    /// <summary>
    /// Total experience, not experience within the level. It stays -1 until SetJSON parses "exp",
    /// and UpdateData maps it to a level through gDat.GetLevel.
    /// </summary>
    public ObscuredInt m_nExp = -1;
    public ObscuredInt m_nHp = 0;
    /// <summary>
    /// One-based level set by UpdateData and capped at m_nLevelMax. Stat entries for it are read at
    /// index m_nLevel - 1.
    /// </summary>
    public ObscuredInt m_nLevel = 0;
    /// <summary>
    /// Level cap, parsed from "ml" in SetJSON.
    /// </summary>
    public ObscuredInt m_nLevelMax = 0;
    public string m_strTeam = string.Empty;
    /// <summary>
    /// Star count derived from rank in UpdateData: common 1, basic 2, special 3, rare 4, legend 5,
    /// and both mega and ultra 6. Any other rank leaves the previous value, which starts at 0.
    /// </summary>
    private int nStar = 0;
    private int nClass = 0;
    private int m_nImmortal = 0;
    /// <summary>
    /// Cached hero data shared by most methods below. CharData, UpdateData and GetModelGameObject
    /// load it.
    /// </summary>
    private GameCharacterData gDat = null;
    private CharacterStat m_ChStat = null;
    private GameSkill[] m_Skill = null;
    private bool m_bLock;
    internal bool m_bNew;

    /// <summary>
    /// Five equip slots holding inventory ids as strings. "0" marks an empty slot, and every equip
    /// helper skips such slots.
    /// </summary>
    private ObscuredString[] m_IdEquipSlot = new ObscuredString[] { "0", "0", "0", "0", "0"  };
    /// <summary>
    /// Five skill levels. UpdateData passes all five to GetSkill. SetDataPlayToGameCharacter boosts
    /// only indexes 1 to 4, and SkillLVFeed leaves out index 0.
    /// </summary>
    private ObscuredInt[] m_nSkillLevel = new ObscuredInt[] { 1, 1, 1, 1, 1 };
    /// <summary>
    /// Enhancement attributes per equip slot, filled from the optional "enh" array. Entries stay
    /// null where no data was given.
    /// </summary>
    private ItemAttr[] m_attrItem = new ItemAttr[5];
    private string m_strUnitName = string.Empty;
    private string m_strRank = string.Empty;
    private string m_strType = string.Empty;
    private string m_strElement = string.Empty;
    private string m_strPrefeabsName = string.Empty;

    /// <summary>
    /// Single pending callback for GetModelGameObject.
    /// </summary>
    private Action<GameObject, int> m_CBModelLoadone = null;

    /// <summary>
    /// Loads and caches hero data on first access. Unlike UpdateData, it derives no rank, level,
    /// stats or skills.
    /// </summary>
    public GameCharacterData CharData {
        get {
            if (gDat == null) {
                gDat = HeroDataBase.CharData(m_strCharName);
            }
            return gDat;
        }
    }

    public CharacterStat ChStat { get { return m_ChStat; } }

    public GameSkill[] Skill { get { return m_Skill; } }
    public string CharID { get { return m_strCharId; } }
    public string UnitName { get { return m_strUnitName; } }
    public string Rank { get { return m_strRank; } }
    public string Type { get { return m_strType; } }
    public string Element { get { return m_strElement; } }
    public int IMMORTAL { get { return m_nImmortal; } }
    public int CLASS { get { return nClass; } }
    public bool IsLock { get { return m_bLock; } }

    /// <summary>
    /// Maps each known rank to its localized text key. An unknown or empty rank gives an empty
    /// string.
    /// </summary>
    public string RankName {
        get {
            if (m_strRank.Equals("common")) {
                return GameUtil.TEXT("rank_common");
            }
            if (m_strRank.Equals("basic")) {
                return GameUtil.TEXT("rank_basic");
            }
            if (m_strRank.Equals("special")) {
                return GameUtil.TEXT("rank_special");
            }
            if (m_strRank.Equals("rare")) {
                return GameUtil.TEXT("rank_rare");
            }
            if (m_strRank.Equals("legend")) {
                return GameUtil.TEXT("rank_legend");
            }
            if (m_strRank.Equals("mega")) {
                return GameUtil.TEXT("rank_mega");
            }
            if (m_strRank.Equals("ultra")) {
                return GameUtil.TEXT("rank_ultra");
            }
            return string.Empty;
        }
    }

    public int Star { get { return nStar; } }

    /// <summary>
    /// nSlot must be 0 to 4.
    /// </summary>
    public int SkillLV(int nSlot) {
        return m_nSkillLevel[nSlot];
    }

    //-------------------------------------------------------------------
    public string SkillLVFeed() {
        // Joins skill levels 1 to 4 and then CLASS with commas. For example, levels {1,2,0,1,1}
        // with class 3 give "2,0,1,1,3".
        string sRes = string.Empty;
        for (int i = 1; i < m_nSkillLevel.Length; i++) {
            sRes += m_nSkillLevel[i] + ",";
        }
        return sRes + CLASS;
    }

    //-------------------------------------------------------------------
    public string[] GetEquipSlots() {
        // Copies into a new plain string array, so writing to the result never changes the slots.
        string[] strRes = new string[m_IdEquipSlot.Length];
        for (int i = 0; i < m_IdEquipSlot.Length; i++) {
            strRes[i] = m_IdEquipSlot[i];
        }
        return strRes;
    }

    //-------------------------------------------------------------------
    public string GetEquipSlot(int nId) {
        return m_IdEquipSlot[nId];
    }

    //-------------------------------------------------------------------
    public ItemAttr[] GetItemAttrs() {
        // Returns the live array, so changes made by the caller affect this slot directly.
        return m_attrItem;
    }

    //-------------------------------------------------------------------
    public ItemAttr GetItemAttr(int nId) {
        // A slot without enhancement data also yields null, through its null array entry.
        if (m_attrItem == null) {
            return null;
        }
        return m_attrItem[nId];
    }

    //-------------------------------------------------------------------
    public string SetEquipSlot(int nId, string nVal) {
        // Returns the value just assigned. nId must be 0 to 4.
        return m_IdEquipSlot[nId] = nVal;
    }

    //-------------------------------------------------------------------
    public float ExpScale() {
        // Divides total experience by the EXP stored at the current level's stat entry, as read by
        // NextExp. For example, 150 against 300 gives 0.5.
        return (float)m_nExp / (float)NextExp();
    }

    //-------------------------------------------------------------------
    public int StartExpInLV(int nLV) {
        // Reads the EXP of stat entry nLV - 1, so nLV 3 reads entry 2. Zero or below returns 0
        // without touching gDat.
        if( nLV <= 0) {
            return 0;
        }
        return (int)gDat.GetChStat(nLV - 1).EXP;
    }

    //-------------------------------------------------------------------
    public int FinishExpInLV(int nLv) {
        // Clamps to the last entry below the cap before reading entry nLv. With a cap of 50, nLv
        // 60 reads entry 49.
        if( nLv > m_nLevelMax - 1) {
            nLv = m_nLevelMax - 1;
        }

        return (int)gDat.GetChStat(nLv).EXP;
    }
    //-------------------------------------------------------------------
    public int StartLVExp() {
        // Level 1 starts at 0. Otherwise it reads entry m_nLevel - 2, one below the entry NextExp
        // reads, so level 5 reads entry 3.
        if (m_nLevel == 1) {
            return 0;
        }
        return (int)gDat.GetChStat(m_nLevel - 2).EXP;
    }

    //-------------------------------------------------------------------
    public int NextExp() {
        // Reads the same entry UpdateData stores as m_ChStat.
        int nCurrenLevelArray = (m_nLevel - 1);
        return (int)gDat.GetChStat(nCurrenLevelArray).EXP;
    }

    //-------------------------------------------------------------------
    public int GetLevelFromExp( int nExp) {
        // Gives gDat's raw result; UpdateData adds 1 to it to get the stored level.
        return gDat.GetLevel( nExp);
    }

    //-------------------------------------------------------------------
    public void UpdateData(bool bForce = false) {
        // Reloads only when nothing is cached or bForce is set. Without force, a cached gDat
        // leaves level, stats and skills as they were, even if experience has changed since.
        if (gDat == null || bForce) {
            gDat = HeroDataBase.CharData(m_strCharName);

            // A saved element of "Inherit" or empty takes the hero data's element; any other saved
            // element is kept.
            if (m_strElement.Equals("Inherit") || m_strElement.Equals( string.Empty)) {
                m_strElement = gDat.Element;
            }

            m_strUnitName = gDat.Title;
            m_strRank = gDat.Rank;
            if (m_strRank.Equals("common")) {
                nStar = 1;
            }
            if (m_strRank.Equals("basic")) {
                nStar = 2;
            }
            if (m_strRank.Equals("special")) {
                nStar = 3;
            }
            if (m_strRank.Equals("rare")) {
                nStar = 4;
            }
            if (m_strRank.Equals("legend")) {
                nStar = 5;
            }

            if (m_strRank.Equals("mega")) {
                nStar = 6;
            }
            if (m_strRank.Equals("ultra")) {
                nStar = 6;
            }

            // For example, a GetLevel result of 54 gives 55, and IsMaxLevel then pulls it down to
            // a cap of 50.
            m_nLevel = gDat.GetLevel( m_nExp) + 1;
            if (IsMaxLevel()) {
                m_nLevel = m_nLevelMax;
            }
            // Keeps a level of 0 reading the first stat entry instead of a negative index.
            var nStatIndex = m_nLevel - 1;
            if (nStatIndex < 0) {
                nStatIndex = 0;
            }
            m_ChStat = gDat.GetChStat(nStatIndex);
            m_Skill  = gDat.GetSkill( m_nSkillLevel[0], m_nSkillLevel[1], m_nSkillLevel[2], m_nSkillLevel[3], m_nSkillLevel[4]);
        }
    }

    //-------------------------------------------------------------------
    public void SetImmortal(int nNum) {
        m_nImmortal = nNum;
    }

    //-------------------------------------------------------------------
    public void SetRandomSkill() {
        // Integer Range excludes its upper bound, so each of skills 1 to 3 becomes 0 or 1 with
        // equal chance. Index 0 is left unchanged.
        m_nSkillLevel[1] = UnityEngine.Random.Range(0, 2);
        m_nSkillLevel[2] = UnityEngine.Random.Range(0, 2);
        m_nSkillLevel[3] = UnityEngine.Random.Range(0, 2);
        // Range(0, 300) gives 0 to 299; above 270 means 29 of 300 values, about 9.7%, unlock the
        // last skill, otherwise it is set to 0.
        int nOdss = UnityEngine.Random.Range(0, 300);
        if (nOdss > (270)) {
            m_nSkillLevel[4] = 1;
        } else {
            m_nSkillLevel[4] = 0;
        }
    }

    //-------------------------------------------------------------------
    public void SetStartSkill() {
        // Sets all five levels to 1, matching the field's initial values.
        for( int i = 0; i < m_nSkillLevel.Length; i++) {
            m_nSkillLevel[i] = 1;
        }
    }

    //-------------------------------------------------------------------
    public void GetModelGameObject( MonoBehaviour mb, Action<GameObject, int> acReturn, int nTag = 0) {
        // A second call before the first load ends replaces the stored callback, so both loads
        // report to the newer one.
        m_CBModelLoadone = acReturn;
        // Reloads gDat without UpdateData, so level, stats and skills are not refreshed here.
        gDat = HeroDataBase.CharData(m_strCharName);

        // The prefab name is used as both bundle and asset name. The coroutine runs on mb, and
        // nTag is forwarded to the callback by OnGetModelGameObjectDone.
        mb.StartCoroutine(ABLoader.InstFromAssetBundleAsync(gDat.Prefab, gDat.Prefab, OnGetModelGameObjectDone, nTag));
    }

    //-------------------------------------------------------------------
    void OnGetModelGameObjectDone(GameObject go, int nTag) {
        // Links the spawned character back to this slot before the caller sees it. The loaded
        // object needs a GameCharacter component.
        go.GetComponent<GameCharacter>().m_CharacterSlotUse = this;
        if( m_CBModelLoadone != null) {
            m_CBModelLoadone(go, nTag);
        }
    }

    //-------------------------------------------------------------------
    public GameCharacter GetModel() {
        // Non-forced, so data is loaded only when nothing is cached yet.
        UpdateData(false);
        return gDat.GetGameCharacter(true);
    }

    //-------------------------------------------------------------------
    public void PrepareModel( MonoBehaviour mb, Action Ac) {
        UpdateData(false);
        // Ac goes to the loader coroutine, which runs on mb and stops if mb's object is
        // deactivated or destroyed.
        mb.StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress(gDat.Prefab, Ac));
    }

    //-------------------------------------------------------------------
    public void UnloadModel(bool bForceDeleteObj = true) {
        // Unloads only when the loader holds the prefab's bundle. gDat must already be set.
        if (ABLoader.IsHaveAsset(gDat.Prefab)) {
            ABLoader.Unload(gDat.Prefab, bForceDeleteObj);
        }
    }

    //-------------------------------------------------------------------
    public void SetDataPlayToGameCharacter( GameCharacter gc, ArcaneCardData arcane) {
        // Non-forced, so the level and stats come from the last reload.
        UpdateData();
        gc.SetCharacterData(gDat);

        CharacterStat statUse = m_ChStat;
        gc.SetStat( statUse);
        
        // The arcane card, and each set item with SkillUp1, adds 1 to skills 1 to 4. Stored levels
        // of 3 with the arcane card and two such sets give 6 each, and any level above 10 is cut
        // to 10.
        bool bUseSkillUp = false;
        int nSkillNormalPlus = m_nSkillLevel[1];
        int nSkillPassivePlus = m_nSkillLevel[2];
        int nSkillPitch1Plus = m_nSkillLevel[3];
        int nSkillPitch2Plus = m_nSkillLevel[4];
        if (arcane != null  && arcane.SkillUp1) {
            nSkillNormalPlus += 1;
            nSkillPassivePlus += 1;
            nSkillPitch1Plus += 1;
            nSkillPitch2Plus += 1;
            bUseSkillUp = true;
        }

        if( gc.m_itemSetUse != null) {
            for( int i =0; i< gc.m_itemSetUse.Count; i++) {
                if( gc.m_itemSetUse[i].SkillUp1) {
                    nSkillNormalPlus += 1;
                    nSkillPassivePlus += 1;
                    nSkillPitch1Plus += 1;
                    nSkillPitch2Plus += 1;
                    bUseSkillUp = true;
                }
            }
        }

        // Skills are rebuilt only when some bonus applied, and then the first GetSkill argument is
        // fixed at 1. Otherwise the skills cached by UpdateData are used.
        if (bUseSkillUp) {
            if (nSkillNormalPlus > 10) {
                nSkillNormalPlus = 10;
            }
            if (nSkillPassivePlus > 10) {
                nSkillPassivePlus = 10;
            }
            if (nSkillPitch1Plus > 10) {
                nSkillPitch1Plus = 10;
            }
            if (nSkillPitch2Plus > 10) {
                nSkillPitch2Plus = 10;
            }

            var nStarSkill = 1;
            GameSkill[] skills = gDat.GetSkill(nStarSkill, nSkillNormalPlus, nSkillPassivePlus, nSkillPitch1Plus, nSkillPitch2Plus);
            gc.SetSkill(skills);
        } else {
            gc.SetSkill(m_Skill);
        }
        // Sets the level and the back link to this slot on the character.
        gc.CurrentLevel = m_nLevel;
        gc.m_CharacterSlotUse = this;
    }

    //-------------------------------------------------------------------
    public GameCharacter GetGameCharacterPlay() {
        UpdateData();

        // Same as the play setup but with no skill bonuses: cached stats, skills and level go onto
        // the character from GetGameCharacter(false).
        var gc = gDat.GetGameCharacter(false);
        gc.SetStat( m_ChStat);
        gc.SetSkill( m_Skill);
        gc.CurrentLevel = m_nLevel;
        return gc;
    }

    //-------------------------------------------------------------------
    CharacterStat LoadStat (JsonData jsDat ) {
        // Builds a fresh CharacterStat from the JSON node.
        CharacterStat chStat = new CharacterStat();
        chStat.LoadStat(jsDat);
        return chStat;
    }

    //-------------------------------------------------------------------
    GameSkill[] LoadSkill( JsonData jSDat, bool bEnemy = false) {
        int nSkillNum = jSDat.Count;
        GameSkill[] skills = new GameSkill[nSkillNum];
        
        return skills;
    }

    //-------------------------------------------------------------------
    internal Sprite GetCharSprite() {
        // Returns null until hero data has been loaded.
        if( gDat == null) {
            return null;
        }

        return gDat.GetCharIcon();
    }

    //-------------------------------------------------------------------
    internal Sprite GetTypeSprite() {
        string sPath = "icon/type/type" + m_strType;
        // Resources.Load returns null when no sprite exists at that path.
        Sprite spr = Resources.Load<Sprite>(sPath);
        return spr;
    }

    /// <summary>
    /// Shared by all slots: the element sheet is loaded once on first use and reused afterwards.
    /// </summary>
    static Sprite[] sprElmUse = null;
    //-------------------------------------------------------------------
    internal Sprite GetElementSprite() {
        string sPathMain = "icon/element/elementLayoutA";

        if( sprElmUse == null) {
            sprElmUse = Resources.LoadAll<Sprite>(sPathMain);
        }

        // Element names map to sprite indexes 0 to 5. Any other element, including empty, falls
        // back to index 0, the same sprite as Dark.
        int nArray = 0;
        if ( m_strElement.Equals("Dark")) {
            nArray = 0;
        }
        if (m_strElement.Equals("Earth")) {
            nArray = 1;
        }
        if (m_strElement.Equals("Fire")) {
            nArray = 2;
        }
        if (m_strElement.Equals("Light")) {
            nArray = 3;
        }
        if (m_strElement.Equals("Thunder")) {
            nArray = 4;
        }
        if (m_strElement.Equals("Water")) {
            nArray = 5;
        }
        return sprElmUse[nArray];
    }

    //-------------------------------------------------------------------
    internal bool IsCanEvo() {
        // Needs the level cap reached and a real item id in each of the five evolution entries for
        // the current class. A "null" or empty id in any entry means false.
        if( m_nLevel < m_nLevelMax) {
            return false;
        }

        for( int i = 0; i < 5; i++) {
            var itemId = gDat.EvoItemId( i, CLASS);
            if (itemId.Equals( "null") || itemId.Equals( string.Empty)) {
                return false;
            }
        }

        return true;
    }

    //-------------------------------------------------------------------
    internal bool IsHaveChar() {
        // An empty hero key means the slot holds no character.
        return m_strCharName != string.Empty;
    }

    //-------------------------------------------------------------------
    internal bool IsEqipedItem(string sInvId) {
        // Compares the given inventory id with each slot, so "0" matches whenever a slot is empty.
        for( int i = 0; i < m_IdEquipSlot.Length; i++) {
            if( m_IdEquipSlot[i] == sInvId) {
                return true;
            }
        }

        return false;
    }

    //-------------------------------------------------------------------
    internal int BattlePower(bool FromInvId = true) {
        // Types 1 and 3 are ATK and MAG in both equip helpers. Only those two equipment bonuses
        // enter the formula; every other stat comes from ChStat alone.
        int nValPow = 0;
        int nValMag = 0;
        if (FromInvId) {
            nValPow = GetEquipedValFromInvId(1, null, null);
            nValMag = GetEquipedValFromInvId(3, null, null);
        } else {
            nValPow = GetEquipedValFromItemId(1);
            nValMag = GetEquipedValFromItemId(3);
        }
        int nAtk = ChStat.ATK + nValPow + ChStat.MAG + nValMag;
        // Integer maths, so each division truncates. For example, ATK 120 and MAG 60 with
        // equipment give nAtk 180. Adding DEF 60, SPEED 90/3, ACC 30/3 and EVD 20/2 gives 290.
        // With HPMAX 1000, (84100 + 4000) / 3000 = 29.
        int nPower = nAtk + ChStat.DEF + ChStat.SPEED / 3 + ChStat.ACC / 3 + ChStat.EVD / 2;
        nPower = (nPower * nPower + ChStat.HPMAX * 4) / 3000;
        return nPower;
    }

    //-------------------------------------------------------------------
    internal int GetEquipedValFromItemId(int nType) {
        // Builds a temporary ItemSlot for each filled slot from its item id and enhancement
        // attributes. It then sums the stat chosen by nType: 0 HPMAX, 1 ATK, 2 DEF, 3 MAG, 4
        // SPIRIT, 5 ACC, 6 EVD, 7 SPEED, 8 CRIRATE. Any other type gives 0.
        int nRes = 0;

        for (int i = 0; i < m_IdEquipSlot.Length; i++) {
            if (!GetEquipSlot(i).Equals("0")) {
                var inv = new ItemSlot();
                ItemAttr itemAr = GetItemAttr(i);
                inv.AddItem("999999999", string.Empty + GetEquipSlot(i), 1, itemAr);

                if (inv != null) {
                    if (nType == 0) {
                        nRes += inv.HPMAX;
                    }

                    if (nType == 1) {
                        nRes += inv.ATK;
                    }

                    if (nType == 2) {
                        nRes += inv.DEF;
                    }

                    if (nType == 3) {
                        nRes += inv.MAG;
                    }

                    if (nType == 4) {
                        nRes += inv.SPIRIT;
                    }

                    if (nType == 5) {
                        nRes += inv.ACC;
                    }

                    if (nType == 6) {
                        nRes += inv.EVD;
                    }

                    if (nType == 7) {
                        nRes += inv.SPEED;
                    }

                    if (nType == 8) {
                        nRes += inv.CRIRATE;
                    }

                }

            } else {
                continue;
            }
        }

        return nRes;
    }

    //-------------------------------------------------------------------
    internal int GetEquipedValFromInvId(int nType, ItemSlot currentItem = null, ItemSlot itmException = null) {
        // Uses the same type codes but reads the player's ItemSlot list for this character,
        // indexed by equip slot. A slot is skipped when empty or when its item equals currentItem
        // or itmException, which lets callers total the bonuses without a given item.
        int nRes = 0;
        var items = GamePlay.data.Player.GetItemsSlotFromInvId(this);
        if (nType == 0) {
            for (int i = 0; i < m_IdEquipSlot.Length; i++) {
                if (!m_IdEquipSlot[i].Equals("0")) {
                    if (itmException == items[i]) {
                        continue;
                    }
                    if (currentItem == items[i]) {
                        continue;
                    }
                    nRes += items[i].HPMAX;
                }
            }
        }

        if (nType == 1) {
            for (int i = 0; i < m_IdEquipSlot.Length; i++) {
                if (!m_IdEquipSlot[i].Equals("0")) {
                    if (itmException == items[i]) {
                        continue;
                    }
                    if (currentItem == items[i]) {
                        continue;
                    }
                    nRes += items[i].ATK;
                }
            }
        }

        if (nType == 2) {
            for (int i = 0; i < m_IdEquipSlot.Length; i++) {
                if (!m_IdEquipSlot[i].Equals("0")) {
                    if (itmException == items[i]) {
                        continue;
                    }
                    if (currentItem == items[i]) {
                        continue;
                    }
                    nRes += items[i].DEF;
                }
            }
        }

        if (nType == 3) {
            for (int i = 0; i < m_IdEquipSlot.Length; i++) {
                if (!m_IdEquipSlot[i].Equals("0")) {
                    if (itmException == items[i]) {
                        continue;
                    }
                    if (currentItem == items[i]) {
                        continue;
                    }
                    nRes += items[i].MAG;
                }
            }
        }

        if (nType == 4) {
            for (int i = 0; i < m_IdEquipSlot.Length; i++) {
                if (!m_IdEquipSlot[i].Equals("0")) {
                    if (itmException == items[i]) {
                        continue;
                    }
                    if (currentItem == items[i]) {
                        continue;
                    }
                    nRes += items[i].SPIRIT;
                }
            }
        }

        if (nType == 5) {
            for (int i = 0; i < m_IdEquipSlot.Length; i++) {
                if (!m_IdEquipSlot[i].Equals("0")) {
                    if (itmException == items[i]) {
                        continue;
                    }
                    if (currentItem == items[i]) {
                        continue;
                    }

                    nRes += items[i].ACC;
                }
            }
        }

        if (nType == 6) {
            for (int i = 0; i < m_IdEquipSlot.Length; i++) {
                if (!m_IdEquipSlot[i].Equals("0")) {
                    if (itmException == items[i]) {
                        continue;
                    }

                    if (currentItem == items[i]) {
                        continue;
                    }

                    nRes += items[i].EVD;
                }
            }
        }

        if (nType == 7) {
            for (int i = 0; i < m_IdEquipSlot.Length; i++) {
                if (!m_IdEquipSlot[i].Equals("0")) {
                    if (itmException == items[i]) {
                        continue;
                    }

                    if (currentItem == items[i]) {
                        continue;
                    }

                    nRes += items[i].SPEED;
                }
            }
        }

        if (nType == 8) {
            for (int i = 0; i < m_IdEquipSlot.Length; i++) {
                if (!m_IdEquipSlot[i].Equals("0")) {
                    if (itmException == items[i]) {
                        continue;
                    }

                    if (currentItem == items[i]) {
                        continue;
                    }

                    nRes += items[i].CRIRATE;
                }
            }
        }

        return nRes;
    }

    //-------------------------------------------------------------------
    public bool IsMaxLevel(bool bNewCal = false) {
        // With bNewCal the level is recomputed from current experience, so it reflects experience
        // gained since the last UpdateData. Either way, reaching or passing the cap counts as max.
        if ( bNewCal) {
            var nLVNew = gDat.GetLevel(m_nExp) + 1;
            if (nLVNew < m_nLevelMax) {
                return false;
            }
        } else {
            if (m_nLevel < m_nLevelMax) {
                return false;
            }
        }

        return true;
    }

    //-------------------------------------------------------------------
    public void SetJSON(JsonData js) {
        // Expects keys cid, hid, exp, elm, l, eq, sk, cl and ml; a missing one throws. The key enh
        // is optional.
        m_strCharId = js["cid"].ToString();
        m_strCharName = "he" + js["hid"].ToString();
        m_nExp = int.Parse(js["exp"].ToString());
        m_strElement = js["elm"].ToString();
        m_bLock    = bool.Parse(js["l"].ToString());

        JsonData jsEquip = js["eq"];
        int i;
        // More than five equip or skill entries runs past the arrays and throws. Fewer leaves the
        // remaining slots unchanged.
        for (i = 0; i < jsEquip.Count; i++) {
            SetEquipSlot(i, jsEquip[i].ToString());
        }

        JsonData jsSkill = js["sk"];
        for (int j = 0; j < jsSkill.Count; j++) {
            m_nSkillLevel[j] = int.Parse(jsSkill[j].ToString());
        }

        nClass    = int.Parse(js["cl"].ToString());
        m_nLevelMax = int.Parse(js["ml"].ToString());

        if (GameUtil.JsonDataContainsKey(js, "enh")) {
            JsonData jsEnh = js["enh"];
            for (int j = 0; j < jsEnh.Count; j++) {
                // A null enhancement entry leaves that slot's attributes as they were.
                if (jsEnh[j] != null) {
                    m_attrItem[j] = new ItemAttr(jsEnh[j]);
                }
            }
        }

        // Called with force, so a slot already filled refreshes its level, stats and rank data
        // after a reload.
        UpdateData(true);
    }

    //-------------------------------------------------------------------
    public JsonData JSON() {
        // Uses longer key names than SetJSON reads and writes skill levels as strings. Class,
        // level cap, element and enhancements are not written.
        var jsData = new JsonData();
        jsData["char_id"] = m_strCharId.ToString();
        jsData["hero_id"] = m_strCharName.ToString();
        jsData["exp"]     = ((int)m_nExp);
        jsData["is_locked"] = m_bLock;

        var jsEquip = new JsonData();
        int i;
        for (i = 0; i < GetEquipSlots().Length; i++) {
            jsEquip.Add(GetEquipSlot(i).ToString());
        }

        jsData["equipment"] = jsEquip;

        var jsSkill = new JsonData();
        for (int j = 0; j < m_nSkillLevel.Length; j++) {
            jsSkill.Add(m_nSkillLevel[j].ToString());
        }

        jsData["skill"] = jsSkill;

        return jsData;
    }

    //-------------------------------------------------------------------
    public void ShowDataToUI( Transform tf) {
        // A class above 0 shows as "+N", so class 2 shows "+2"; otherwise the label is cleared.
        // Children named text_limit and star and a SpriteRenderer on tf itself are required.
        if ( CLASS > 0 ) {
            tf.Find("text_limit").GetComponent<TypogenicText>().Text = "+" + CLASS;
        } else {
            tf.Find("text_limit").GetComponent<TypogenicText>().Text = string.Empty;
        }
        tf.Find("star").GetComponent<StarShow>().ShowStar( Star);
        tf.GetComponent<SpriteRenderer>().sprite = gDat.GetCharIcon();
    }
}
