/*
 * Wraps one item definition read from LitJson data and turns it into values and display text for
 * the game's UI. The constructor reads all fields at once and builds a nested Acquirement (buy,
 * craft and drop data), an optional GuildItemInfo, per-level CharacterStat entries and
 * GameItemSkill entries. Most text methods take the level-0 stat, order its seven combat stats by
 * value with GetSortingStat or GetSortingStatWithItemAttr, and emit name and value lists with HP
 * handled separately. Craft, drop and stage lookups go through HeroDataBase, and DrawIcon and
 * DrawFeedItem write the results into named children of a Transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GameItemData {
    /// <summary>
    /// Holds the "acquirement" block of an item: the type string that says whether it can be bought
    /// or crafted, the place ids where it drops, and the craft recipe with its price, diamond cost
    /// and time. It is filled only by LoadData, which the constructor calls.
    /// </summary>
    public class Acquirement {
        public Acquirement(LitJson.JsonData js) {
            LoadData(js);
        }

        internal int CraftPrice { get { return craftPrice; } }

        internal int CraftDiamonds { get { return craftDiamond; } }

        internal double CraftTime { get { return craftTime; } }

        /// <summary>
        /// Matching is by substring, so a type such as "CraftBuy" or "All" makes both isCanCraft
        /// and isCanBuy true.
        /// </summary>
        internal bool isCanCraft { get { return strType.Contains("Craft") || strType.Contains("All"); } }

        internal bool isCanBuy { get { return strType.Contains("Buy") || strType.Contains("All"); } }

        /// <summary>
        /// Counts only recipe materials with a nonzero quantity, not all material slots. For
        /// item1=3, item2=2, item3=0 this is 2 while the slot arrays have length 3.
        /// </summary>
        internal int NumItemToCraft { get { return numItemToCraft; } }

        /// <summary>
        /// nId is a 0-based slot index into the recipe, so slot 0 is the "item1" entry; an index
        /// past the last slot throws IndexOutOfRangeException.
        /// </summary>
        internal int NumItemUse(int nId) { return nNumItemId[nId]; }

        /// <summary>
        /// Returns one entry per place id, in the order given in the data; an entry is null
        /// wherever HeroDataBase.Stage finds no stage. Returns null, not an empty array, when the
        /// item has no places.
        /// </summary>
        internal GameStage[] GetAllStageDrop() {
            if (strPlaceId != null) {
                GameStage[] stages = new GameStage[strPlaceId.Length];
                for (int i = 0; i < strPlaceId.Length; i++) {
                    // int.Parse throws if a place id is not a plain integer.
                    LitJson.JsonData jsMapInfoCarry = HeroDataBase.GetZoneIDMapIDStageIDFromMapID(int.Parse(strPlaceId[i]));
                    GameStage stage = HeroDataBase.Stage(strPlaceId[i]);
                    stages[i] = stage;
                }
                return stages;
            }
            return null;
        }
        /// <summary>
        /// Resolves the material code in the given slot to its item definition through
        /// HeroDataBase.Item; no bounds check is done here.
        /// </summary>
        public GameItemData CraftItem(int nSlot) {
            string itemCode = strCodeName[nSlot];
            return HeroDataBase.Item(itemCode);
        }

        public string CraftId(int nSlot) {
            return strCodeName[nSlot];
        }

        /// <summary>
        /// Builds the multi-line "where to find" text: consecutive places are grouped under a "- "
        /// header. Underworld stages are grouped by full title with no map numbers, other stages by
        /// the title text before the first U+005B character, followed by "(map - stage)" entries
        /// joined with ", ". For places A[1] (1-2), A[2] (1-3), B (2-1) the result is "- A\n   (1 -
        /// 2), (1 - 3)\n- B\n   (2 - 1)". Only consecutive places with the same header are merged.
        /// </summary>
        public string GetPlaceNameShow() {
            string strNameShow = "";
            int nCountNewLine = 0;
            string strLastShow = "";
            if (strPlaceId != null) {
                for (int i = 0; i < strPlaceId.Length; i++) {
                    // The zone name comes from this map lookup, while the map and stage numbers
                    // that are printed come from the GameStage object.
                    LitJson.JsonData jsMapInfoCarry = HeroDataBase.GetZoneIDMapIDStageIDFromMapID(int.Parse(strPlaceId[i]));

                    string strZoneName = jsMapInfoCarry["zone_id"].ToString();
                    int nMapId = (int)jsMapInfoCarry["map_id"];
                    int nStageId = (int)jsMapInfoCarry["stage_id"];
                    GameStage stage = HeroDataBase.Stage(strPlaceId[i]);
                    // A place with no stage is skipped, so its entry and separator are never
                    // written.
                    if (stage == null) {
                        continue;
                    }
                    if (strZoneName.Contains("Underworld")) {
                        if (!strLastShow.Equals(stage.Title)) {
                            if (!strLastShow.Equals(string.Empty)) {
                                // When a new group starts, the last two characters are removed
                                // before the line break. In the other branch these are the ", "
                                // left after the previous entry; the length check stops this from
                                // running on very short text.
                                if (strNameShow.Length > 5) {
                                    strNameShow = strNameShow.Remove(strNameShow.Length - 2, 2);
                                }
                                strNameShow = strNameShow + "\n";
                            }
                            strLastShow = stage.Title;
                            nCountNewLine = 0;
                            strNameShow = strNameShow + "- " + strLastShow + "   ";
                        }
                    } else {
                        // Splitting at U+005B and taking element 0 keeps the title text before
                        // that character, so stages whose titles share that prefix fall under one
                        // header.
                        if (!strLastShow.Equals(stage.Title.Split(new char[]{'\u005b'}).GetValue(0)))
                        {
                            if (!strLastShow.Equals(string.Empty))
                            {
                                if (strNameShow.Length > 5)
                                {
                                    strNameShow = strNameShow.Remove(strNameShow.Length - 2, 2);
                                }
                                strNameShow = strNameShow + "\n";
                            }
                            strLastShow = stage.Title.Split(new char[] { '\u005b' }).GetValue(0) as string;
                            nCountNewLine = 0;
                            strNameShow = strNameShow + "- " + strLastShow + "\n   ";
                        }
                        // The "   " that ends the header line indents the first entry of the
                        // group.
                        strNameShow = strNameShow + "(" + stage.m_nMapId + " - " + stage.m_nStageId + ")";
                        // No separator is added after the last place id, so the text does not end
                        // with ", " in that case.
                        if (i < strPlaceId.Length - 1) {
                            nCountNewLine++;
                            strNameShow += ", ";
                            if (nCountNewLine > 5) {
                                nCountNewLine = 0;
                            }
                        }
                    }
                }
            }
            return strNameShow;
        }

        /// <summary>
        /// Expects the keys "type", "place", "craft_material", "craft_price", "craft_time" and
        /// "craft_q". When "place" is empty, strPlaceId stays null, which is what GetAllStageDrop
        /// and GetPlaceNameShow test for.
        /// </summary>
        public void LoadData(LitJson.JsonData js) {
            strType = js["type"].ToString();

            int nPlaceCount = js["place"].Count;

            if (nPlaceCount > 0) {
                strPlaceId = new string[nPlaceCount];
                LitJson.JsonData jsPlace = js["place"];
                for (int i = 0; i < nPlaceCount; i++) {
                    strPlaceId[i] = jsPlace[i].ToString();
                }
            }

            LitJson.JsonData jsCraftMaterial = js["craft_material"];

            strCodeName = new string[jsCraftMaterial.Count];
            nNumItemId = new int[jsCraftMaterial.Count];

            numItemToCraft = 0;
            for (int i = 0; i < jsCraftMaterial.Count; i++) {
                // Materials are read by the keys "item1", "item2", … up to the entry count, not by
                // position, so a gap in the numbering makes the key lookup fail.
                LitJson.JsonData jsData = jsCraftMaterial["item" + (i + 1)];
                strCodeName[i] = jsData["id"].ToString();
                nNumItemId[i] = int.Parse(jsData["value"].ToString());
                // A material listed with quantity 0 still takes a slot in both arrays but is not
                // counted in numItemToCraft.
                if (nNumItemId[i] != 0) {
                    numItemToCraft += 1;
                }
            }

            // Each number is parsed from its string form, so the values may be stored as JSON
            // strings or numbers; text that is not numeric throws FormatException.
            craftPrice = int.Parse(js["craft_price"].ToString());
            craftTime = double.Parse(js["craft_time"].ToString());
            craftDiamond = int.Parse(js["craft_q"].ToString());
        }

        /// <summary>
        /// Material item codes, indexed by recipe slot and kept in step with nNumItemId.
        /// </summary>
        private string[] strCodeName;
        /// <summary>
        /// Drop place ids as strings; null when the item has no drop places.
        /// </summary>
        private string[] strPlaceId;
        /// <summary>
        /// Quantity needed for each recipe slot, with the same index as strCodeName.
        /// </summary>
        private int[] nNumItemId;

        private int numItemToCraft;

        private int craftPrice;
        private int craftDiamond;

        private double craftTime;

        private string strType = string.Empty;
    }

    /// <summary>
    /// Parses one item record; nId is stored as the item's ID and is not read from the JSON. A
    /// missing key or an unparsable number throws here, so a bad record never yields a partly built
    /// item.
    /// </summary>
    public GameItemData(LitJson.JsonData jsDat, int nId) {
        m_nId = nId;
        m_strItemName = jsDat["name"].ToString();

        // Title and description arrays hold one entry per language. Their size comes from "title",
        // and "desc" is read at the same indices, so it needs at least as many entries.
        int nRows = jsDat["title"].Count;
        m_strTitle = new string[nRows];
        m_strDesc = new string[nRows];

        for (int i = 0; i < nRows; i++) {
            m_strTitle[i] = jsDat["title"][i].ToString();
            m_strDesc[i] = jsDat["desc"][i].ToString();
        }

        m_strSpriteName = jsDat["iconname"].ToString();
        m_nMaxNum = int.Parse(jsDat["max"].ToString());

        m_nMaxInBelt = int.Parse(jsDat["max_carry"].ToString());

        m_strTargetType = jsDat["target"].ToString();

        m_strType = jsDat["type"].ToString();

        m_strEffectName = jsDat["prefab"].ToString();

        m_strRank = jsDat["rank"].ToString();

        m_nEqType = jsDat["equip_type"].ToString();

        // Only the value 1 sets GOD; any other integer clears it.
        int nTempGod = int.Parse(jsDat["is_god"].ToString());
        GOD = (nTempGod == 1) ? true : false;

        // Maps rank to stars: common 1, basic 2, special 3, rare 4, legend 5, mega 6, ultra 7.
        // Matching is exact and case-sensitive, so any other rank string leaves m_nStar unassigned
        // by the constructor.
        if (m_strRank.Equals("common")) {
            m_nStar = 1;
        }
        if (m_strRank.Equals("basic")) {
            m_nStar = 2;
        }
        if (m_strRank.Equals("special")) {
            m_nStar = 3;
        }
        if (m_strRank.Equals("rare")) {
            m_nStar = 4;
        }
        if (m_strRank.Equals("legend")) {
            m_nStar = 5;
        }
        if (m_strRank.Equals("mega")) {
            m_nStar = 6;
        }
        if (m_strRank.Equals("ultra")) {
            m_nStar = 7;
        }

        // The prices and ids are kept as ObscuredInt values and converted back to int when read.
        m_nBuyPrice = int.Parse(jsDat["item_price_buy"].ToString());
        m_nSellPrice = int.Parse(jsDat["item_price_sale"].ToString());
        m_nArenaPrice = int.Parse(jsDat["arena_point_buy"].ToString());
        // Every item gets an Acquirement, so the null checks on m_AcquireDetail in the wrappers
        // below only matter if the field is changed later.
        m_AcquireDetail = new Acquirement(jsDat["acquirement"]);
        // Guild data is optional. When "guild" is absent, m_GuildItemInfo stays null, which makes
        // IsGuildItem false and every Guild* getter return 0 or false.
        if(GameUtil.JsonDataContainsKey(jsDat, "guild")) m_GuildItemInfo = new GuildItemInfo(jsDat["guild"]);

        LitJson.JsonData jsStat = jsDat["stat"];

        // charStat stays null when "stat" is empty, so GetStat returns null and the attribute
        // methods that test for it fall back, for example to Desc.
        if (jsStat.Count > 0) {
            charStat = new CharacterStat[jsStat.Count];
            for (int i = 0; i < charStat.Length; i++) {
                charStat[i] = new CharacterStat();
                charStat[i].LoadStat(jsStat[i]);
            }
        }

        // m_skill is always created here, but it may be empty, so NumSkill is 0 either way for an
        // item without skills.
        LitJson.JsonData jsSkill = jsDat["skill"];

        m_skill = new GameItemSkill[jsSkill.Count];
        for (int i = 0; i < jsSkill.Count; i++) {
            m_skill[i] = new GameItemSkill(jsSkill[i]);
        }
    }

    internal int NumSkill() {
        if (m_skill == null) {
            return 0;
        }
        return m_skill.Length;
    }

    public string Name {
        get {
            return m_strItemName;
        }
    }
    
    /// <summary>
    /// Indexes the per-language array with the current language setting; an index past the number
    /// of title entries throws.
    /// </summary>
    public string Title {
        get {
            return m_strTitle[OptionSetting.GetCurLanguage()];
        }
    }

    public string Desc {
        get {
            return m_strDesc[OptionSetting.GetCurLanguage()];
        }
    }

    public string Effect {
        get {
            return m_strEffectName;
        }
    }

    public string Type {
        get {
            return m_strType;
        }
    }

    public string EQType {
        get {
            return m_nEqType;
        }
    }

    public string Target {
        get {
            return m_strTargetType;
        }
    }

    public string SpriteName {
        get {
            return m_strSpriteName;
        }
    }


    /// <summary>
    /// The numeric getters return the stored ObscuredInt values; callers convert them to int when
    /// needed.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt MaxInBelt {
        get {
            return m_nMaxInBelt;
        }
    }
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt MaxNum {
        get {
            return m_nMaxNum;
        }
    }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ID {
        get {
            return m_nId;
        }
    }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt BuyPrice {
        get {
            return m_nBuyPrice;
        }
    }
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ArenaPrice {
        get {
            return m_nArenaPrice;
        }
    }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt SellPrice {
        get {
            return m_nSellPrice;
        }
    }

    /// <summary>
    /// The only member with a public setter, so it can change after construction, unlike the other
    /// parsed values.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool GOD {
        get;
        set;
    }

    /// <summary>
    /// Appends the seven scalar numbers in a fixed order through GameUtil.AddByte, then the bytes
    /// of each stat level, each skill and the guild info if present. Because the order is fixed,
    /// changing it, or adding a field in the middle, changes the resulting byte sequence.
    /// </summary>
    public List<byte> Muskcehc() {
        List<byte> listBytes = new List<byte>();
        GameUtil.AddByte(listBytes, (int)m_nMaxNum);
        GameUtil.AddByte(listBytes, (int)m_nMaxInBelt);
        GameUtil.AddByte(listBytes, (int)m_nBuyPrice);
        GameUtil.AddByte(listBytes, (int)m_nArenaPrice);
        GameUtil.AddByte(listBytes, (int)m_nSellPrice);
        GameUtil.AddByte(listBytes, (int)m_nId);
        GameUtil.AddByte(listBytes, (int)m_nStar);
        if (charStat != null) {
            for (int i = 0; i < charStat.Length; i++) {
                listBytes.AddRange(charStat[i].Muskcehc());
            }
        }
        if (m_skill != null) {
            for (int i = 0; i < m_skill.Length; i++) {
                listBytes.AddRange(m_skill[i].Muskcehc());
            }
        }
        if (m_GuildItemInfo != null) {
            listBytes.AddRange(m_GuildItemInfo.Muskcehc());
        }
        return listBytes;
    }
    
    /// <summary>
    /// Returns null only when no skill array exists; an out-of-range slot throws instead.
    /// </summary>
    internal GameItemSkill Skill(int nSlot) {
        if (m_skill == null) {
            return null;
        }
        return m_skill[nSlot];
    }

    /// <summary>
    /// nLv is a 0-based index into the parsed "stat" array; every attribute method in this class
    /// reads level 0.
    /// </summary>
    internal CharacterStat GetStat(int nLv) {
        if (charStat == null) {
            return null;
        }
        return charStat[nLv];
    }
    /// <summary>
    /// Loads by sprite name from the "item_icon" asset bundle through ABLoader; the cast with as
    /// yields null if the loaded object is not a Sprite.
    /// </summary>
    internal Sprite GetItemSprite() {
        string strPathItemIcon = "icon/item/" + m_strSpriteName;
        Sprite sprImage = ABLoader.Load("item_icon", m_strSpriteName, typeof(Sprite)) as Sprite;
        return sprImage;
    }

    /// <summary>
    /// A slot is accepted only if it is below the count of nonzero-quantity materials. With
    /// item1=3, item2=0, a NumItemToCraft of 1 allows only slot 0, and slot 1 returns null.
    /// </summary>
    internal Sprite GetItemCraftSprite(int nId) {
        if (nId > m_AcquireDetail.NumItemToCraft - 1) {
            return null;
        }
        return m_AcquireDetail.CraftItem(nId).GetItemSprite();
    }

    internal GameItemData GetItemCraft(int nId) {
        if (nId > m_AcquireDetail.NumItemToCraft - 1) {
            return null;
        }
        return m_AcquireDetail.CraftItem(nId);
    }

    /// <summary>
    /// Unlike GetItemCraft, this does not check the count of nonzero materials, so any slot that
    /// exists in the recipe resolves, including zero-quantity ones.
    /// </summary>
    internal GameItemData GetItemCraftByIDX(int nId)
    {
        return m_AcquireDetail.CraftItem(nId);
    }
    /// <summary>
    /// Type checks match substrings, so one type string can make more than one of these true.
    /// </summary>
    internal bool IsUsable() {
        return Type.Contains("Usable");
    }
    internal bool IsEquipment() {
        return Type.Contains("Equipment");
    }
    internal bool IsMaterial() {
        return Type.Contains("Material");
    }

    internal bool IsGuildItem() {
        return m_GuildItemInfo != null;
    }
    internal bool IsGuildShopItem()
    {
        if(!IsGuildItem()) return false;
        return m_GuildItemInfo.BUYABLE;
    }

    internal int GuildPointPrice() {
        if (!IsGuildItem()) return 0;
        return m_GuildItemInfo.GUILDPOINTNEED;
    }

    internal int GuildShopLvStart() {
        if (!IsGuildItem()) return 0;
        return m_GuildItemInfo.GUILDLVSTART;
    }
    internal int GuildShopLvTo() {
        if (!IsGuildItem()) return 0;
        return m_GuildItemInfo.GUILDLVTO;
    }
    internal int GuildMaxBuy() {
        if (!IsGuildItem()) return 0;
        return m_GuildItemInfo.MAXBUY;
    }
    internal int GuildPointSellPrice() {
        if (!IsGuildItem()) return 0;
        return m_GuildItemInfo.GUILDPOINTSELL;
    }
    /// <summary>
    /// Currency, energy, ticket and stone items show no stars whatever their rank. The first names
    /// must match exactly and case-sensitively, while the entries checked with Contains match
    /// anywhere in the name, such as "Gold x100".
    /// </summary>
    internal int Star() {
        if (m_strItemName.Equals("Blue Stone") ||
            m_strItemName.Equals("Green Stone") ||
            m_strItemName.Equals("Lava Stone") ||
            m_strItemName.Equals("Gem Stone") ||
            m_strItemName.Equals("Soul Stone") ||
            m_strItemName.Equals("Red Stone") ||
            m_strItemName.Equals("Raid Ticket") ||
            m_strItemName.Equals("energy") ||
            m_strItemName.Equals("arena energy") ||
            m_strItemName.Equals("CHICKY") ||
            m_strItemName.Equals("PURPLE CHICKY") ||
            m_strItemName.Equals("Chicky") ||
            m_strItemName.Equals("Purple Chicky") ||
            m_strItemName.Contains("Gold x") ||
            m_strItemName.Contains("Guild Point x") ||
            m_strItemName.Contains("My Guild Point x") ||
            m_strItemName.Contains("Energy x") ||
            m_strItemName.Contains("Arena Energy x") ||
            m_strItemName.Contains("Zodiac Stone")
            ) {
            return 0;
        }
        return m_nStar;
    }

    /// <summary>
    /// The parameter shadows the field of the same name, so the comparison is between EQType and
    /// the argument, not the item's own Type.
    /// </summary>
    public bool IsEqType(string m_strType) {
        if (EQType.Equals(m_strType)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True if any skill slot reports the effect through IsHasSkillEffectSP1; the search stops at
    /// the first match.
    /// </summary>
    internal bool IsHaveSkillEffect(string strEff) {
        if (NumSkill() == 0) {
            return false;
        }
        for (int i = 0; i < m_skill.Length; i++) {
            if (m_skill[i].IsHasSkillEffectSP1(strEff)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns 0 for items whose acquirement type does not allow crafting, even if recipe data was
    /// loaded.
    /// </summary>
    internal int GetNumItemToCraft() {
        if (!IsCanCraft()) {
            return 0;
        }
        return m_AcquireDetail.NumItemToCraft;
    }

    internal int GetNumItemUseToCraft(int nId) {
        if (!IsCanCraft()) {
            return 0;
        }
        return m_AcquireDetail.NumItemUse(nId);
    }

    internal string GetPlaceNameShow() {
        if (m_AcquireDetail != null) {
            return m_AcquireDetail.GetPlaceNameShow();
        }
        return string.Empty;
    }

    /// <summary>
    /// Pairs the seven combat stats with fixed keys and sorts them from highest to lowest value (m2
    /// minus m1). The header and value methods each sort the same stat this way, which keeps their
    /// lines aligned. The keys are lowercased to look up display text, for example "Spirit" becomes
    /// "spirit" and "SPD" becomes "spd".
    /// </summary>
    List<SortStringMapInt> GetSortingStat(CharacterStat statUse) {
        List<SortStringMapInt> lisStat = new List<SortStringMapInt>();
        lisStat.Add(new SortStringMapInt("ATK", statUse.ATK));
        lisStat.Add(new SortStringMapInt("DEF", statUse.DEF));
        lisStat.Add(new SortStringMapInt("MAG", statUse.MAG));
        lisStat.Add(new SortStringMapInt("Spirit", statUse.SPIRIT));
        lisStat.Add(new SortStringMapInt("ACC", statUse.ACC));
        lisStat.Add(new SortStringMapInt("EVD", statUse.EVD));
        lisStat.Add(new SortStringMapInt("SPD", statUse.SPEED));
        lisStat.Sort(delegate(SortStringMapInt x, SortStringMapInt y) {
            SortStringMapInt m1 = x;
            SortStringMapInt m2 = y;
            return m2.m_nVal - m1.m_nVal;
        });
        return lisStat;
    }

    /// <summary>
    /// Same ordering as GetSortingStat, but on the sum of the item's stat and the extra attributes,
    /// so ATK 10 with +5 from itmAttr sorts as 15. A null itmAttr falls back to the plain stat.
    /// </summary>
    List<SortStringMapInt> GetSortingStatWithItemAttr(CharacterStat statUse, ItemAttr itmAttr) {
        if (itmAttr == null) {
            return GetSortingStat(statUse);
        }
        List<SortStringMapInt> lisStat = new List<SortStringMapInt>();
        lisStat.Add(new SortStringMapInt("ATK", statUse.ATK + itmAttr.ATK));
        lisStat.Add(new SortStringMapInt("DEF", statUse.DEF + itmAttr.DEF));
        lisStat.Add(new SortStringMapInt("MAG", statUse.MAG + itmAttr.MAG));
        lisStat.Add(new SortStringMapInt("Spirit", statUse.SPIRIT + itmAttr.SPIRIT));
        lisStat.Add(new SortStringMapInt("ACC", statUse.ACC + itmAttr.ACC));
        lisStat.Add(new SortStringMapInt("EVD", statUse.EVD + itmAttr.EVD));
        lisStat.Add(new SortStringMapInt("SPD", statUse.SPEED + itmAttr.SPEED));
        lisStat.Sort(delegate(SortStringMapInt x, SortStringMapInt y) {
            SortStringMapInt m1 = x;
            SortStringMapInt m2 = y;
            return m2.m_nVal - m1.m_nVal;
        });
        return lisStat;
    }

    /// <summary>
    /// One localized name per nonzero stat, in sorted order, then "hp" if HPMAX is nonzero; this
    /// matches the order of the value lines in GetAttributeValue.
    /// </summary>
    internal string GetAttributeHeader() {
        string strStatusName = string.Empty;
        CharacterStat statItem = GetStat(0);
        List<SortStringMapInt> liStat = GetSortingStat(statItem);

        for (int i = 0; i < liStat.Count; i++) {
            if (liStat[i].m_nVal != 0) {
				strStatusName += GameUtil.TEXT(liStat[i].m_strKey.ToLower()) + "\n";
            }
        }

        if ((int)statItem.HPMAX != 0) {
			strStatusName += GameUtil.TEXT("hp") + "\n";
        }
        return strStatusName;
    }

    /// <summary>
    /// Uses the summed values, so a stat that is 0 on the item but raised by itmAttr still gets a
    /// header line. HP is shown when HPMAX plus itmAttr.HP is nonzero.
    /// </summary>
    internal string GetAttributeHeaderWithItemAttr(ItemAttr itmAttr) {
        if (itmAttr == null) {
            return GetAttributeHeader();
        }
        string strStatusName = string.Empty;
        CharacterStat statItem = GetStat(0);
        if (statItem == null) return strStatusName;
        List<SortStringMapInt> liStat = GetSortingStatWithItemAttr(statItem, itmAttr);

        for (int i = 0; i < liStat.Count; i++) {
            if (liStat[i].m_nVal != 0) {
				strStatusName += GameUtil.TEXT(liStat[i].m_strKey.ToLower()) + "\n";
            }
        }

        if ((int)statItem.HPMAX + itmAttr.HP != 0) {
			strStatusName += GameUtil.TEXT("hp" ) + "\n";
        }
        return strStatusName;
    }

    /// <summary>
    /// strType must equal one of the keys exactly ("ATK", "Spirit", "SPD", …) or "HPMAX"; the
    /// result is the single localized name, or empty if the stat is zero. The HP name has no
    /// trailing newline, unlike the stat names.
    /// </summary>
    internal string GetAttributeHeader(string strType) {
        string strStatusName = string.Empty;
        CharacterStat statItem = GetStat(0);
        List<SortStringMapInt> liStat = GetSortingStat(statItem);

        for (int i = 0; i < liStat.Count; i++) {
            if (strType.Equals(liStat[i].m_strKey) && liStat[i].m_nVal != 0) {
				strStatusName += GameUtil.TEXT(liStat[i].m_strKey.ToLower()) + "\n";
            }
        }

        if (strType.Equals("HPMAX") && (int)statItem.HPMAX != 0) {
			strStatusName += GameUtil.TEXT("hp");
        }
        return strStatusName;
    }
    
    /// <summary>
    /// Array form of GetAttributeHeader; returns null instead of an empty array when the item has
    /// no stats or all stats are zero.
    /// </summary>
    internal string [] GetAttributeHeaderList() {
        ArrayList arrList = new ArrayList();
        CharacterStat statItem = GetStat(0);
        if (statItem == null) return null;
        List<SortStringMapInt> liStat = GetSortingStat(statItem);

        for (int i = 0; i < liStat.Count; i++) {
            if (liStat[i].m_nVal != 0) {
				arrList.Add(GameUtil.TEXT(liStat[i].m_strKey.ToLower()));
            }
        }

        if ((int)statItem.HPMAX != 0) {
			arrList.Add(GameUtil.TEXT("hp" ));
        }
        if (arrList.Count == 0) return null;
        return arrList.ToArray(typeof(string)) as string[];
    }

    /// <summary>
    /// Holds the values that match GetAttributeHeaderList item by item: zero stats are skipped in
    /// both, so index i of the two arrays refers to the same stat.
    /// </summary>
    internal string[] GetAttributeValueList() {
        ArrayList arrList = new ArrayList();
        CharacterStat statItem = GetStat(0);
        if (statItem == null) return null;
        List<SortStringMapInt> liStat = GetSortingStat(statItem);

        for (int i = 0; i < liStat.Count; i++) {
            if (liStat[i].m_nVal > 0) {
                arrList.Add("+" + liStat[i].m_nVal);
            }
            if (liStat[i].m_nVal < 0) {
                arrList.Add("-" + liStat[i].m_nVal);
            }
        }

        if ((int)statItem.HPMAX > 0) {
            arrList.Add("+" + statItem.HPMAX);
        }

        if ((int)statItem.HPMAX < 0) {
            arrList.Add("-" + statItem.HPMAX);
        }

        if (arrList.Count == 0) return null;
        return arrList.ToArray(typeof(string)) as string[];
    }

    /// <summary>
    /// Looks up one stat by the same keys as GetAttributeHeader(string); a zero value or an unknown
    /// key gives an empty string.
    /// </summary>
    internal string GetAttributeValue(string strType) {
        CharacterStat statItem = GetStat(0);
        List<SortStringMapInt> liStat = GetSortingStat(statItem);
        for (int i = 0; i < liStat.Count; i++) {
            if (strType.Equals(liStat[i].m_strKey)) {
                if( liStat[i].m_nVal > 0 ) return "+" + liStat[i].m_nVal;
                else if (liStat[i].m_nVal < 0) return "-" + liStat[i].m_nVal;
            }
        }
        if (strType.Equals("HPMAX") && (int)statItem.HPMAX > 0) {
            return "+" + statItem.HPMAX;
        }
        if (strType.Equals("HPMAX") && (int)statItem.HPMAX < 0) {
            return "-" + statItem.HPMAX;
        }
        return string.Empty;
    }

    /// <summary>
    /// Also accepts "HP" as well as "HPMAX" for the HP line, and adds itmAttr to every value before
    /// testing its sign.
    /// </summary>
    internal string GetAttributeValueWithItemAttr(string strType, ItemAttr itmAttr) {
        CharacterStat statItem = GetStat(0);
        List<SortStringMapInt> liStat = GetSortingStatWithItemAttr(statItem, itmAttr);
        for (int i = 0; i < liStat.Count; i++) {
            if (strType.Equals(liStat[i].m_strKey)) {
                if (liStat[i].m_nVal > 0) return "+" + liStat[i].m_nVal;
                else if (liStat[i].m_nVal < 0) return "-" + liStat[i].m_nVal;
            }
        }
        if (strType.Equals("HPMAX") || strType.Equals("HP")) {
            if ((int)statItem.HPMAX + itmAttr.HP > 0) {
                return "+" + ((int)statItem.HPMAX + itmAttr.HP);
            }
        }
        if (strType.Equals("HPMAX") || strType.Equals("HP")) {
            if ((int)statItem.HPMAX + itmAttr.HP < 0) {
                return "-" + ((int)statItem.HPMAX + itmAttr.HP);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Positive stats are listed first, then negative stats, then HP. This is the same order as
    /// GetAttributeHeader, which lists all nonzero stats by value and then HP.
    /// </summary>
    internal string GetAttributeValue() {
        string strStatusNum = string.Empty;
        CharacterStat statItem = GetStat(0);
        List<SortStringMapInt> liStat = GetSortingStat(statItem);
        for (int i = 0; i < liStat.Count; i++) {
            if (liStat[i].m_nVal > 0) {
                strStatusNum += "+" + liStat[i].m_nVal + "\n";
            }
        }

        for (int i = 0; i < liStat.Count; i++) {
            if (liStat[i].m_nVal < 0) {
                strStatusNum += "-" + liStat[i].m_nVal + "\n";
            }
        }

        if ((int)statItem.HPMAX > 0) {
            strStatusNum += "+" + statItem.HPMAX + "\n";
        }

        if ((int)statItem.HPMAX < 0) {
            strStatusNum += "-" + statItem.HPMAX + "\n";
        }
        return strStatusNum;
    }

    /// <summary>
    /// Same order as GetAttributeValue, on the stat summed with itmAttr, so it lines up with
    /// GetAttributeHeaderWithItemAttr for the same itmAttr.
    /// </summary>
    internal string GetAttributeValueWithItemAttr(ItemAttr itmAttr) {
        if (itmAttr == null) {
            return GetAttributeValue();
        }
        string strStatusNum = string.Empty;
        CharacterStat statItem = GetStat(0);
        if (statItem == null) return strStatusNum;
        List<SortStringMapInt> liStat = GetSortingStatWithItemAttr(statItem, itmAttr);
        for (int i = 0; i < liStat.Count; i++) {
            if (liStat[i].m_nVal > 0) {
                strStatusNum += "+" + liStat[i].m_nVal + "\n";
            }
        }

        for (int i = 0; i < liStat.Count; i++) {
            if (liStat[i].m_nVal < 0) {
                strStatusNum += "-" + liStat[i].m_nVal + "\n";
            }
        }

        if ((int)statItem.HPMAX + itmAttr.HP > 0) {
            strStatusNum += "+" + ((int)statItem.HPMAX + itmAttr.HP) + "\n";
        }

        if ((int)statItem.HPMAX + itmAttr.HP < 0) {
            strStatusNum += "-" + ((int)statItem.HPMAX + itmAttr.HP) + "\n";
        }
        return strStatusNum;
    }

    /// <summary>
    /// Builds "name   +value" lines. The order differs from GetAttributeValue: positive stats come
    /// first, then positive HP, then negative stats, then negative HP. An item with no stat data
    /// shows only its description, whatever the flags say.
    /// </summary>
    internal string GetAttributeShowValue(bool bAllDescAndStat = false, bool bShowSpecial = true) {
        string strStatusNum = string.Empty;
        CharacterStat statItem = GetStat(0);
        if (statItem == null) {
            return Desc;
        }

        // With bAllDescAndStat the description comes first, followed by a blank line before the
        // stats.
        if (bAllDescAndStat) {
            strStatusNum += Desc + "\n\n";
        }

        List<SortStringMapInt> liStat = GetSortingStat(statItem);
        for (int i = 0; i < liStat.Count; i++) {
            if (liStat[i].m_nVal > 0) {
				strStatusNum += GameUtil.TEXT(liStat[i].m_strKey.ToLower()) + "   " + "+" + liStat[i].m_nVal + "\n";
            }
        }

        if ((int)statItem.HPMAX > 0) {
			strStatusNum += GameUtil.TEXT("hp") + "    " + "+" + statItem.HPMAX + "\n";
        }

        for (int i = 0; i < liStat.Count; i++) {
            if (liStat[i].m_nVal < 0) {
				strStatusNum += GameUtil.TEXT(liStat[i].m_strKey.ToLower()) + "   " + "-" + liStat[i].m_nVal + "\n";
            }
        }

        if ((int)statItem.HPMAX < 0) {
			strStatusNum += GameUtil.TEXT("hp") + "    " + "-" + statItem.HPMAX + "\n";
        }

        // Special-effect text is appended as is, with no newline added before it.
        if (bShowSpecial) {
            strStatusNum += GetSpecialEffectName();
        }

        return strStatusNum;
    }

    /// <summary>
    /// Reads effects only from the first skill slot and joins their detail texts with newlines,
    /// with none after the last. Returns an empty string when there is no skill.
    /// </summary>
    public string GetSpecialEffectName() {
        string strName = string.Empty;
        if (m_skill != null && m_skill.Length > 0 && m_skill[0] != null) {
            for (int i = 0; i < Skill(0).NUMSKILL; i++) {
                strName += Skill(0).GetSkillEffect(i).SkillEffectDetailText(true);

                if (i != Skill(0).NUMSKILL - 1) {
                    strName += "\n";
                }
            }
        }
        return strName;
    }

    /// <summary>
    /// The wrappers below return false or 0 when there is no acquirement data, so callers need no
    /// null check of their own.
    /// </summary>
    internal bool IsCanBuy() {
        if (m_AcquireDetail == null) {
            return false;
        }
        return m_AcquireDetail.isCanBuy;
    }

    internal bool IsCanCraft() {
        if (m_AcquireDetail == null) {
            return false;
        }
        return m_AcquireDetail.isCanCraft;
    }

    internal int CraftPrice() {
        if (m_AcquireDetail == null) {
            return 0;
        }
        return m_AcquireDetail.CraftPrice;
    }

    internal int CraftDiamonds() {
        if (m_AcquireDetail == null) {
            return 0;
        }
        return m_AcquireDetail.CraftDiamonds;
    }

    internal double CraftTime() {
        if (m_AcquireDetail == null) {
            return 0;
        }
        return m_AcquireDetail.CraftTime;
    }

    /// <summary>
    /// Passes through Acquirement's result, which is null when the item has no drop places.
    /// </summary>
    internal GameStage[] GetAllStageDrop() {
        if (m_AcquireDetail != null) {
            return m_AcquireDetail.GetAllStageDrop();
        }
        return null;
    }

    /// <summary>
    /// Expects tf to have a child "Icon" with a SpriteRenderer and "Icon/star" with a StarShow; if
    /// a child is missing, Find returns null and the GetComponent call throws.
    /// </summary>
    internal void DrawIcon(Transform tf) {
        SpriteRenderer br = tf.Find("Icon").GetComponent< SpriteRenderer>();
        StarShow star = tf.Find("Icon/star").GetComponent<StarShow>();

        br.sprite = GetItemSprite();
        star.ShowStar(Star());
    }

    /// <summary>
    /// Fills an item dialog laid out under tf's "DLG" child. The header and value texts both come
    /// from itmAttr-aware methods, so their lines match up one to one.
    /// </summary>
    internal void DrawFeedItem(Transform tf, ItemAttr itmAttr) {
        SpriteRenderer br = null;
        StarShow star = null;
        TypogenicText TXT_Name = null;
        TypogenicText TXT_Value = null;
        TypogenicText TXT_Text = null;
        TypogenicText TXT_SP_Eff = null;
        br = tf.Find("DLG/itemIcon/img_icon").GetComponent< SpriteRenderer>();
        star = tf.Find("DLG/itemIcon/star").GetComponent<StarShow>();
        TXT_Name = tf.Find("DLG/text_name").GetComponent<TypogenicText>();
        TXT_Text = tf.Find("DLG/text_header").GetComponent<TypogenicText>();
        TXT_Value = tf.Find("DLG/text_detail").GetComponent<TypogenicText>();
        TXT_SP_Eff = tf.Find("DLG/text_special").GetComponent<TypogenicText>();

        br.sprite = GetItemSprite();

        star.ShowStar(Star());
        TXT_Name.Text = Title;
        // When itmAttr is null, both calls fall back to the plain level-0 stat.
        TXT_Text.Text = GetAttributeHeaderWithItemAttr(itmAttr);
        TXT_Value.Text = GetAttributeValueWithItemAttr(itmAttr);
        TXT_SP_Eff.Text = GetSpecialEffectName();
    }

    // GameItemData member variables
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nMaxNum;
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nMaxInBelt;

    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nBuyPrice;
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nArenaPrice;
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nSellPrice;

    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nId;
    /// <summary>
    /// Set only from the rank string in the constructor; Star() returns it unless the item name is
    /// in its exception list.
    /// </summary>
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nStar;

    /// <summary>
    /// One entry per language, read through Desc with the current language index.
    /// </summary>
    string[] m_strDesc;
    string[] m_strTitle;

    /// <summary>
    /// Created for every item in the constructor; all craft, buy and drop queries go through it.
    /// </summary>
    Acquirement m_AcquireDetail;

    /// <summary>
    /// Stat entries in the order of the "stat" array, read by GetStat; null when the item has none.
    /// </summary>
    CharacterStat[] charStat;

    GameItemSkill[] m_skill;
    /// <summary>
    /// Null for items without a "guild" key; this is the test IsGuildItem uses.
    /// </summary>
    GuildItemInfo m_GuildItemInfo;

    #region
    // GameItemData member variables
    string m_strSpriteName = string.Empty;
    string m_strItemName = string.Empty;
    string m_strTargetType = string.Empty;

    string m_strType = string.Empty;
    string m_strRank = string.Empty;
    string m_strEffectName = string.Empty;
    int m_nType;

    /// <summary>
    /// Holds the raw "equip_type" string that IsEqType compares against.
    /// </summary>
    string m_nEqType;
    #endregion
}
