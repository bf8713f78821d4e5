using System.Collections;
using System.Collections.Generic;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The game's static database: heroes and monsters, skills and skill effects, items, zones with
/// their maps and stages, arcane cards and item sets, built from the static data files that the
/// title screen downloads (heroes, skills, items, maps) and from the player level table (arcane
/// cards, item sets). Also keeps the battle tallies that are reported with a battle result and
/// the checksum of the loaded data.
/// </summary>
public class HeroDataBase
{
	static HeroDataBase s_inst = null;

	// Battle tallies, reset by SceneBattle at the start of a battle and sent with its result.
	internal static ObscuredInt s_AtkDamage = 0;
	internal static ObscuredInt s_AtkHits = 0;
	internal static ObscuredInt s_ReceiveDamage = 0;
	internal static ObscuredInt s_ReceiveHits = 0;
	internal static ObscuredInt s_AtkDamageWithFriend = 0;
	internal static ObscuredInt s_AllAtkDamageShow = 0;

	// CRC32 of the loaded static data, sent with every request.
	internal static uint s_uIII = 0;

	// Set by each loader when it has finished; the title screen clears it before each step.
	public bool bLoadDone = false;

	List<GameCharacterData> m_listChar = new List<GameCharacterData>();
	Dictionary<string, GameCharacterData> m_dicChar = new Dictionary<string, GameCharacterData>();

	Dictionary<string, GameSkill> m_dicSkill = new Dictionary<string, GameSkill>();
	Dictionary<string, SkillEffect> m_dicSkillEffect = new Dictionary<string, SkillEffect>();

	List<GameItemData> m_listItem = new List<GameItemData>();
	Dictionary<string, GameItemData> m_dicItem = new Dictionary<string, GameItemData>();

	List<GameZone> m_listZone = new List<GameZone>();
	// Map id of a stage to its zone, map and stage index.
	Dictionary<string, int[]> m_dicStageIndex = new Dictionary<string, int[]>();

	List<ArcaneCardData> m_listArcane = new List<ArcaneCardData>();
	List<ItemSetData> m_listItemSet = new List<ItemSetData>();

	public static HeroDataBase get()
	{
		if (s_inst == null)
		{
			s_inst = new HeroDataBase();
		}
		return s_inst;
	}

	#region loaders

	/// <summary>
	/// Heroes and monsters: an array of characters as GameCharacterData reads them. Each is found
	/// by its name ("he1", "mo1") and by its place in the array.
	/// </summary>
	public IEnumerator InitStaticHeroData(string strData)
	{
		JsonData js = JsonMapper.ToObject(strData);
		m_listChar.Clear();
		m_dicChar.Clear();
		for (int i = 0; i < js.Count; i++)
		{
			GameCharacterData gcd = new GameCharacterData(js[i]);
			m_listChar.Add(gcd);
			m_dicChar[gcd.Name] = gcd;
			yield return null;
		}
		bLoadDone = true;
	}

	/// <summary>
	/// Skills: "skilleffect" (effects by id, as SkillEffect.Load reads them), "skill" (skills by
	/// id, as GameSkill reads them; their effect ids must be in "skilleffect") and "skillname"
	/// (the skill names by language code, indexed by a skill's "name").
	/// </summary>
	public IEnumerator InitStaticSkillData(string strData)
	{
		JsonData js = JsonMapper.ToObject(strData);
		m_dicSkillEffect.Clear();
		m_dicSkill.Clear();

		JsonData jsEffect = js["skilleffect"];
		foreach (string key in jsEffect.Keys)
		{
			SkillEffect se = new SkillEffect();
			se.Load(jsEffect[key]);
			m_dicSkillEffect[key] = se;
		}
		yield return null;

		JsonData jsSkill = js["skill"];
		foreach (string key in jsSkill.Keys)
		{
			m_dicSkill[key] = new GameSkill(jsSkill[key]);
			yield return null;
		}

		GameSkill.s_SkillName = js["skillname"];
		bLoadDone = true;
	}

	/// <summary>
	/// Items: an object of items by id, as GameItemData reads them. Needs the skill effects.
	/// </summary>
	public IEnumerator InitStaticItemData(string strData)
	{
		JsonData js = JsonMapper.ToObject(strData);
		m_listItem.Clear();
		m_dicItem.Clear();
		foreach (string key in js.Keys)
		{
			GameItemData itm = new GameItemData(js[key], int.Parse(key));
			m_listItem.Add(itm);
			m_dicItem[key] = itm;
			yield return null;
		}
		bLoadDone = true;
	}

	/// <summary>
	/// Zones: an array of zones as GameZone reads them. Zone 0 is the adventure that the world map
	/// shows. Every stage is found by its map id.
	/// </summary>
	public IEnumerator InitStaticMapData(string strData)
	{
		JsonData js = JsonMapper.ToObject(strData);
		m_listZone.Clear();
		m_dicStageIndex.Clear();
		for (int z = 0; z < js.Count; z++)
		{
			GameZone zone = new GameZone(js[z]);
			m_listZone.Add(zone);
			for (int m = 0; m < zone.NumMap(); m++)
			{
				GameMap map = zone.Map(m);
				for (int s = 0; s < map.numStage; s++)
				{
					GameStage stage = map.GetStage(s);
					stage.m_nZoneId = z;
					m_dicStageIndex[stage.MapID] = new int[] { z, m, s };
				}
			}
			yield return null;
		}
		bLoadDone = true;
	}

	/// <summary>
	/// Arcane cards: an array of cards as ArcaneCardData reads them. Needs the heroes and skill
	/// effects.
	/// </summary>
	public void InitStaticArcaneData(JsonData js)
	{
		m_listArcane.Clear();
		for (int i = 0; i < js.Count; i++)
		{
			m_listArcane.Add(new ArcaneCardData(js[i]));
		}
	}

	/// <summary>
	/// Item sets: an array of sets as ItemSetData reads them.
	/// </summary>
	public void InitStaticItemSetData(JsonData js)
	{
		m_listItemSet.Clear();
		for (int i = 0; i < js.Count; i++)
		{
			m_listItemSet.Add(new ItemSetData(js[i]));
		}
	}

	#endregion

	#region characters

	public static int NumCharacter()
	{
		return get().m_listChar.Count;
	}

	/// <summary>
	/// Null when no character stands at that place.
	/// </summary>
	public static GameCharacterData CharData(int nId)
	{
		return nId >= 0 && nId < get().m_listChar.Count ? get().m_listChar[nId] : null;
	}

	/// <summary>
	/// Null when no character has that name.
	/// </summary>
	public static GameCharacterData CharData(string strName)
	{
		GameCharacterData gcd = null;
		get().m_dicChar.TryGetValue(strName, out gcd);
		return gcd;
	}

	/// <summary>
	/// The place of the character with that name, -1 when there is none.
	/// </summary>
	public static int CharDataId(string strName)
	{
		return get().m_listChar.FindIndex(c => c.Name.Equals(strName));
	}

	/// <summary>
	/// Heroes are the characters named "he" + hero id; monsters are named "mo" + id.
	/// </summary>
	static List<int> HeroesId(System.Predicate<GameCharacterData> match)
	{
		List<int> list = new List<int>();
		foreach (GameCharacterData gcd in get().m_listChar)
		{
			if (gcd.Name.StartsWith("he") && match(gcd))
				list.Add(gcd.HeroID);
		}
		return list;
	}

	public static List<int> GetAllUsableHeroesId()
	{
		return HeroesId(c => true);
	}

	public static List<int> GetAllHeroesIdByRank(string strRank)
	{
		return HeroesId(c => c.Rank.Equals(strRank));
	}

	public static List<int> GetAllHeroesIdByGender(string strGender)
	{
		return HeroesId(c => c.Gender.Equals(strGender));
	}

	public static List<int> GetAllHeroesIdByAtkType(string strAtkType)
	{
		return HeroesId(c => c.AtkType.Equals(strAtkType));
	}

	public static List<int> GetAllHeroesIdByRace(string strRace)
	{
		return HeroesId(c => c.Race.Equals(strRace));
	}

	public static List<int> GetAllHeroesIdByName(string strName)
	{
		return HeroesId(c => c.Name.Equals(strName));
	}

	/// <summary>
	/// The title of the character with that name, empty when there is none.
	/// </summary>
	public static string GetHeroesTitleByName(string strName)
	{
		GameCharacterData gcd = CharData(strName);
		if (gcd == null)
			return string.Empty;
		return gcd.Title;
	}

	#endregion

	#region skills

	/// <summary>
	/// A copy of the skill with that id, so its level and turns are the caller's own; null when
	/// there is none.
	/// </summary>
	public static GameSkill CharSkill(string strId)
	{
		GameSkill gs = null;
		if (!get().m_dicSkill.TryGetValue(strId, out gs))
			return null;
		return new GameSkill(gs);
	}

	/// <summary>
	/// The shared effect with that id (callers copy it before changing it); null when there is
	/// none.
	/// </summary>
	public static SkillEffect SkillEffectUse(string strId)
	{
		SkillEffect se = null;
		get().m_dicSkillEffect.TryGetValue(strId, out se);
		return se;
	}

	public static SkillEffect SkillEffectUse(int nId)
	{
		return SkillEffectUse(string.Empty + nId);
	}

	#endregion

	#region items

	/// <summary>
	/// Null when no item has that id.
	/// </summary>
	public static GameItemData Item(string strId)
	{
		GameItemData itm = null;
		get().m_dicItem.TryGetValue(strId, out itm);
		return itm;
	}

	public static GameItemData[] AllItems()
	{
		return get().m_listItem.ToArray();
	}

	public static GameItemData[] AllCraftItem()
	{
		return get().m_listItem.FindAll(i => i.IsCanCraft()).ToArray();
	}

	/// <summary>
	/// The items the shop sells whose type contains strType ("Usable", "Equipment", "Material",
	/// "Diamonds&amp;Coin", "Extra").
	/// </summary>
	public static GameItemData[] AllBuyItem(string strType)
	{
		return get().m_listItem.FindAll(i => i.IsCanBuy() && i.Type.Contains(strType)).ToArray();
	}

	/// <summary>
	/// The items with an arena point price.
	/// </summary>
	public static GameItemData[] AllArenaItem()
	{
		return get().m_listItem.FindAll(i => i.ArenaPrice > 0).ToArray();
	}

	/// <summary>
	/// The guild shop items for a guild of level nGuildLv, leaving out the ids in listDisable
	/// (bought up to their limit) and the items the guild has outgrown. With bIncludeLocked, items
	/// that need a higher guild level are listed too (the shop shows them locked).
	/// </summary>
	public static List<GameItemData> AllGuildItemRequestLv(int nGuildLv, List<int> listDisable, bool bIncludeLocked)
	{
		return get().m_listItem.FindAll(i => i.IsGuildShopItem()
			&& (listDisable == null || !listDisable.Contains((int)i.ID))
			&& (bIncludeLocked || i.GuildShopLvStart() <= nGuildLv)
			&& nGuildLv <= i.GuildShopLvTo());
	}

	#endregion

	#region zones, maps and stages

	public static GameMap Map(int nZone, int nMap)
	{
		List<GameZone> zones = get().m_listZone;
		if (nZone < 0 || nZone >= zones.Count || nMap < 0 || nMap >= zones[nZone].NumMap())
			return null;
		return zones[nZone].Map(nMap);
	}

	/// <summary>
	/// The stage with that map id, null when there is none.
	/// </summary>
	public static GameStage Stage(string strMapId)
	{
		int[] idx = null;
		if (!get().m_dicStageIndex.TryGetValue(strMapId, out idx))
			return null;
		return Map(idx[0], idx[1]).GetStage(idx[2]);
	}

	public static GameStage GetGameStageFromMapID(int nMapId)
	{
		return Stage(string.Empty + nMapId);
	}

	/// <summary>
	/// Makes the stage with that map id the current one (zone, map and stage index) and returns
	/// its zone index; with an unknown map id nothing changes and -1 is returned.
	/// </summary>
	public static int CalZoneIDMapIDStageIDFromMapID(int nMapId)
	{
		int[] idx = null;
		if (!get().m_dicStageIndex.TryGetValue(string.Empty + nMapId, out idx))
			return -1;
		GamePlay.data.CurrentZoneId = idx[0];
		GamePlay.data.CurrentMapId = idx[1];
		GamePlay.data.CurrentStageId = idx[2];
		return idx[0];
	}

	/// <summary>
	/// The zone name ("zone_id") and the map and stage index ("map_id", "stage_id") of the stage
	/// with that map id; an unknown map id gives an empty name and -1.
	/// </summary>
	public static JsonData GetZoneIDMapIDStageIDFromMapID(int nMapId)
	{
		JsonData js = new JsonData();
		int[] idx = null;
		if (get().m_dicStageIndex.TryGetValue(string.Empty + nMapId, out idx))
		{
			js["zone_id"] = get().m_listZone[idx[0]].NAME;
			js["map_id"] = idx[1];
			js["stage_id"] = idx[2];
		}
		else
		{
			js["zone_id"] = string.Empty;
			js["map_id"] = -1;
			js["stage_id"] = -1;
		}
		return js;
	}

	/// <summary>
	/// The chosen difficulty of every map, kept per player and zone.
	/// </summary>
	public void SaveDifficultly()
	{
		for (int i = 0; i < m_listZone.Count; i++)
		{
			m_listZone[i].SaveDifficultly();
		}
	}

	public void LoadDifficultly()
	{
		for (int i = 0; i < m_listZone.Count; i++)
		{
			m_listZone[i].LoadDifficultly();
		}
	}

	#endregion

	#region arcane cards and item sets

	public int NumArcane()
	{
		return m_listArcane.Count;
	}

	public ArcaneCardData Arcane(int nId)
	{
		return m_listArcane[nId];
	}

	/// <summary>
	/// Null when no card has that id (an empty id included).
	/// </summary>
	public ArcaneCardData Arcane(string strId)
	{
		return m_listArcane.Find(a => ((string)a.Arcane_ID).Equals(strId));
	}

	/// <summary>
	/// The item sets whose every piece the character wears. The equipment slots hold inventory
	/// ids when bFromInvId (the player's own heroes), else item ids (friends, rivals); "0" is an
	/// empty slot.
	/// </summary>
	public List<ItemSetData> CheckUseItemSet(CharacterSlot slot, bool bFromInvId = true)
	{
		List<string> listItemId = new List<string>();
		for (int i = 0; i < slot.GetEquipSlots().Length; i++)
		{
			string strId = slot.GetEquipSlot(i);
			if (strId.Equals("0"))
				continue;
			if (bFromInvId)
			{
				ItemSlot itm = GamePlay.data.Player.GetItemSlotFromInvId(strId);
				if (itm == null)
					continue;
				strId = itm.CodeName;
			}
			listItemId.Add(strId);
		}

		return m_listItemSet.FindAll(set =>
		{
			for (int i = 0; i < set.GetNumItemInSet(); i++)
			{
				if (!listItemId.Contains(set.GetItemInsetByIndex(i)))
					return false;
			}
			return true;
		});
	}

	/// <summary>
	/// The item sets that the item is a piece of.
	/// </summary>
	public List<ItemSetData> CheckUseItemSet(GameItemData itm)
	{
		string strId = string.Empty + (int)itm.ID;
		return m_listItemSet.FindAll(set => set.IsIteamSet(strId));
	}

	#endregion

	/// <summary>
	/// Puts the CRC32 of all the loaded static data (characters, skills, skill effects, items,
	/// zones, arcane cards, and the player, guild level and guild tax tables) into s_uIII, so the
	/// server can tell changed data from its own.
	/// </summary>
	public static void MuskcehcChar()
	{
		HeroDataBase db = get();
		List<byte> data = new List<byte>();
		foreach (GameCharacterData gcd in db.m_listChar)
			data.AddRange(gcd.Muskcehc());
		foreach (GameSkill gs in db.m_dicSkill.Values)
			data.AddRange(gs.Muskcehc());
		foreach (SkillEffect se in db.m_dicSkillEffect.Values)
			data.AddRange(se.Muskcehc());
		foreach (GameItemData itm in db.m_listItem)
			data.AddRange(itm.Muskcehc());
		foreach (GameZone zone in db.m_listZone)
			data.AddRange(zone.Muskcehc());
		foreach (ArcaneCardData acd in db.m_listArcane)
			data.AddRange(acd.Muskcehc());
		data.AddRange(PlayerLevel.Muskcehc());
		data.AddRange(GuildLv.Muskcehc());
		data.AddRange(GuildTax.Muskcehc());
		s_uIII = CRC32.CountCrc(data.ToArray());
	}
}
