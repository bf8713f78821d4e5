/*
 * Keeps the game session state in lazily created singletons and fills it from server JSON.
 * GamePlay.data owns the player, the character list and the team array. TeamSlot stores heroes as
 * character-id strings and looks each one up in that character list on every call, so the list
 * must be loaded before team queries mean anything. Static friend and rival JSON describe the
 * other battle participants, and the Prepare methods pass a callback along so callers can chain
 * model loading. UpdateGameSave hands each key of one server response to PlayerData,
 * ActivityResult and other managers, and GameVersion holds the client version used by update
 * checks.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using System.Collections.Generic;

using UnityEngine;

public class GamePlay
{
	internal ObscuredInt m_i = 0;
	internal string m_strBattleLogId = string.Empty;
	/// <summary>
	/// Stays -1 until a response passed to UpdateGameSave carries "en_bonus".
	/// </summary>
	internal int m_nNumEnBonusFromArena = -1;
	public static bool m_bUseCoolDown = true;
	public static float s_staticSpeed = 1.4f;
	public static int AssetVersion = 1;
	public static float s_fEnRegenTime = 300;
	public static float s_fArEnRegenTime = 1800;

	/// <summary>
	/// Last cleared stage per map, indexed by map id.
	/// </summary>
	private int[] m_nLastStage = new int[12];
	
	public int LastStage(int nMap)
	{
		// Map ids above 9 report stage 0 without reading the array.
		if (nMap > 9)
			return 0;
		return m_nLastStage[nMap];
	}
	/// <summary>
	/// There is no range check, so nMap must lie within 0..11.
	/// </summary>
	public void SetLastStageInMap(int nMap, int stage)
	{
		m_nLastStage[nMap] = stage;
	}
	public static bool IsHaveFriendInBattle()
	{
		if (m_jsFriendUse != null)
			return true;
		return false;
	}
	
	/// <summary>
	/// Counts the current team's heroes plus one when a friend helper is chosen, so 3 heroes and a
	/// friend give 4.
	/// </summary>
	public static int numHeroInteam
	{
		get
		{
			int test = 0;
			
			if (m_jsFriendUse != null)
				test = 1;

            return data.m_HeroTeam[data.m_nCurrentTeam].numHero + test;
		}
	}
	public static int numHeroInArena
	{
		get
		{
			// Team index 9 is the arena team, the one LoadTeam names with code "X", so the team
			// array needs at least ten entries.
			return data.m_HeroTeam[9].numHero;
		}
	}
	public static int numRivalInArena
	{
		get
		{
			// Counts rival hero entries whose "cid" is not the JSON string "0", which marks an
			// empty slot. For cids "12", "0" and "7" the result is 2. m_jsRival must be set.
			int c = 0;
			JsonData js = m_jsRival["hero"];
			for (int i = 0; i < js.Count; ++i)
			{
				JsonData jsHero = js[i];
				if (!jsHero["cid"].Equals((JsonData)"0"))
					c++;
			}
			return c;
		}
	}
	
	public int CurrentZoneId
	{
		get
		{
			return m_nCurrentZone;
		}
		set 
		{
			m_nCurrentZone = value;
		}
	}
	public int CurrentMapId
	{
		get
		{
			return m_nCurrentMap;
		}
		set 
		{
			m_nCurrentMap = value;
		}
	}
	public int CurrentStageId
	{
		get
		{
			return m_nCurrentStage;
		}
		set 
		{
			m_nCurrentStage = value;
		}
	}
	public int CurrentTeamId
	{
		get
		{
            return m_nCurrentTeam;
		}
		set 
		{
            m_nCurrentTeam = value;
		}
	}
	public int CurrentWaveId {
		get;
		set;
	}

	float m_fSpeed = 1.0f;
	public float GameSpeed
	{
		get 
		{
			return m_fSpeed;
		}
		set
		{
			m_fSpeed = value;
		}
	}

	public CharacterListManager CharList {
		get {
			return m_CharList;
		}
	}

	public PlayerData Player {
		get {
			return m_Player;
		}
	}
	
	public static TeamSlot[] GetAllTeam()
	{
		return data.m_HeroTeam;
	}
	
	public static TeamSlot GetTeam(int id)
	{
		return data.m_HeroTeam[id];
	}
	
	public static TeamSlot GetCurrentTeam()
	{
		return data.m_HeroTeam[data.m_nCurrentTeam];
	}
	
	/// <summary>
	/// Empty slots resolve to null and are skipped. A match needs exact string equality on the
	/// prefab name.
	/// </summary>
	public static bool IsPrefabUseInCurrentTeam(string strPrefab)
	{
		TeamSlot t = GetCurrentTeam();
		
		for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; ++i)
		{
			if (t.Character(i) == null)
				continue ;
			if (t.Character(i).CharData.Prefab.Equals(strPrefab))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns false as soon as any team has a hero, so an empty team array gives true.
	/// </summary>
	public static bool IsNoCharInteam()
	{
		for (int i = 0; i < data.m_HeroTeam.Length; ++i) 
		{
			if (data.m_HeroTeam[i].numHero != 0)
				return false;
		}
		return true;
	}
	
	public static bool IsNoCharInCurrentTeam()
	{
		if (GetCurrentTeam().numHero != 0)
			return false;
		return true;
	}

	private static GamePlay m_pGamePlay;
	/// <summary>
	/// The first access builds the instance and runs Init. After ResetData the next access builds a
	/// fresh one.
	/// </summary>
	public static GamePlay data {
		get {
			if (m_pGamePlay == null) {
				m_pGamePlay = new GamePlay();
				m_pGamePlay.Init();
			}
			return m_pGamePlay;
		}
	}
	
	/// <summary>
	/// The friend and rival JSON are static and not part of the instance, so they are cleared here
	/// as well.
	/// </summary>
	public static void ResetData()
	{
		m_pGamePlay = null;
		m_jsFriendUse = null;
		m_jsRival = null;
	}
	
	/// <summary>
	/// Replaces the team array with one TeamSlot per JSON entry. Indices 0 to 4 get localized names
	/// and codes A to E, index 9 gets X, and the other indices keep an empty name and code. strTeam
	/// chooses the current team on the singleton by code, and an unknown code leaves the current
	/// team unchanged.
	/// </summary>
	public void LoadTeam(JsonData js, string strTeam)
	{
		m_HeroTeam = new TeamSlot[js.Count];
		for (int i = 0; i < m_HeroTeam.Length; ++i)
		{
			m_HeroTeam[i] = new TeamSlot();
			if (i == 0)
			{
				m_HeroTeam[i].strName = GameUtil.TEXT("team_slot_1");
				m_HeroTeam[i].strCode = "A";
			}
			if (i == 1)
			{
				m_HeroTeam[i].strName = GameUtil.TEXT("team_slot_2");
				m_HeroTeam[i].strCode = "B";
			}
			if (i == 2)
			{
				m_HeroTeam[i].strName = GameUtil.TEXT("team_slot_3");
				m_HeroTeam[i].strCode = "C";
			}
			if (i == 3)
			{
				m_HeroTeam[i].strName = GameUtil.TEXT("team_slot_4");
				m_HeroTeam[i].strCode = "D";
			}
			if (i == 4)
			{
				m_HeroTeam[i].strName = GameUtil.TEXT("team_slot_5");
				m_HeroTeam[i].strCode = "E";
			}
			if (i == 9)
			{
				m_HeroTeam[i].strName = GameUtil.TEXT("team_slot_x");
				m_HeroTeam[i].strCode = "X";
			}
			// Each entry must hold the "m" and "c" keys that TeamSlot.Load reads.
			m_HeroTeam[i].Load(js[i]);
		}
		if (strTeam.Equals("A"))
			data.m_nCurrentTeam = 0;
		if (strTeam.Equals("B"))
			data.m_nCurrentTeam = 1;
		if (strTeam.Equals("C"))
			data.m_nCurrentTeam = 2;
		if (strTeam.Equals("D"))
			data.m_nCurrentTeam = 3;
		if (strTeam.Equals("E"))
			data.m_nCurrentTeam = 4;
	}
	
	/// <summary>
	/// A new manager replaces the old one, so CharacterSlot objects taken from the previous list
	/// are no longer found by TeamSlot lookups.
	/// </summary>
	public void LoadCharacterList(JsonData js)
	{
		m_CharList = new CharacterListManager();
		m_CharList.Load(js);
	}
	
	/// <summary>
	/// The three team entries stay null until LoadTeam replaces the array. GetAllTeamSave skips
	/// null entries.
	/// </summary>
	void Init()
	{
		m_CharList = new CharacterListManager();
		m_Player = new PlayerData();
		m_HeroTeam = new TeamSlot[3];
	}
	
	/// <summary>
	/// nType 1 gives "+" and win_score, so a win_score of 15 gives "+15". Any other value gives "-"
	/// and lost_score. m_jsRival must hold "point".
	/// </summary>
	public static string ArenaResultScore(int nType)
	{
		JsonData jc = m_jsRival["point"];
		if (nType == 1)
			return "+"+jc["win_score"].ToString();
		return "-"+jc["lost_score"].ToString();
	}
	
	public static string ArenaResultPoint()
	{
		JsonData jc = m_jsRival["point"];
		return "+"+jc["win_point"].ToString();
	}
	
	/// <summary>
	/// Returns an empty string when no rival is loaded. RivalFBID does the same.
	/// </summary>
	public static string RivalID()
	{
		if (m_jsRival == null)
			return string.Empty;
		return m_jsRival["pid"].ToString();
	}
	
	public static string RivalFBID()
	{
		if (m_jsRival == null)
			return string.Empty;
		return m_jsRival["fbid"].ToString();
	}
	
	/// <summary>
	/// Returns 0 when there is no rival or no "taunt_def". Otherwise the value goes through
	/// int.Parse, which throws on text that is not a number.
	/// </summary>
	public static int RivalTauntID()
	{
		if (m_jsRival == null)
			return 0;
		if (!GameUtil.JsonDataContainsKey(m_jsRival, "taunt_def"))
			return 0;
		return int.Parse(m_jsRival["taunt_def"].ToString());
	}
	
	/// <summary>
	/// An empty slot (cid "0") calls the callback at once so the caller's loading chain goes on.
	/// Otherwise a new CharacterSlot is built from the JSON and PrepareModel receives the callback.
	/// </summary>
	public static void PrepareCharacterInRivalTeam(MonoBehaviour mb, int nId, System.Action ac)
	{
		JsonData j = m_jsRival["hero"];
		if (j[nId]["cid"].ToString().Equals("0"))
		{
			ac();
			return ;
		}
		CharacterSlot c = new CharacterSlot();
		c.SetJSON(j[nId]);
		c.PrepareModel(mb, ac);
	}
	
	/// <summary>
	/// nId equal to NUMCHARTER_IN_TEAM (4) is one past the last hero slot, and the arena has no
	/// helper there. Every early return still calls ac so the caller is not left waiting.
	/// </summary>
	public static void PrepareCharacterInArenaTeam(MonoBehaviour mb, int nId, System.Action ac)
	{
		if (nId == TeamSlot.NUMCHARTER_IN_TEAM)
		{
			ac();
			return ;
		}
		TeamSlot t = GetTeam(9);
		
		if (t.Character(nId) == null)
		{
			ac();
			return ;
		}
		
		string strCharId = t.Character(nId).m_strCharName;
		if (strCharId == string.Empty)
		{
			ac();
			return ;
		}
		t.Character(nId).PrepareModel(mb, ac);
	}
	
	/// <summary>
	/// Index 4 is the friend helper slot. It is refreshed with UpdateData(true) before its model
	/// loads, and with no friend chosen the callback runs at once.
	/// </summary>
	public static void PrepareCharacterInCurrentTeam(MonoBehaviour mb, int nId, System.Action ac)
	{
		if (nId == TeamSlot.NUMCHARTER_IN_TEAM)
		{
			if (m_jsFriendUse == null)
			{
				ac();
				return ;
			}
			m_jsFriendUse.m_charSlotHff.UpdateData(true);
			m_jsFriendUse.m_charSlotHff.PrepareModel(mb, ac);
			return ;
		}
		
		TeamSlot t = GetCurrentTeam();
		
		if (t.Character(nId) == null)
		{
			ac();
			return ;
		}
		
		string strCharId = t.Character(nId).m_strCharName;
		if (strCharId == string.Empty)
		{
			ac();
			return ;
		}
		t.Character(nId).PrepareModel(mb, ac);
	}
	
	/// <summary>
	/// Each call builds a new CharacterSlot from the rival JSON. An empty slot gives null.
	/// </summary>
	public static CharacterSlot GetCharacterInRivalTeam(int nId)
	{
		JsonData j = m_jsRival["hero"];
		if (j[nId]["cid"].ToString().Equals("0"))
		{
			return null;
		}
		CharacterSlot c = new CharacterSlot();
		c.SetJSON(j[nId]);
		c.UpdateData(false);
		return c;
	}
	
	/// <summary>
	/// Looks up the rival's arcane card by the "ac" id in HeroDataBase.
	/// </summary>
	public static ArcaneCardData GetArcaneInRivalTeam()
	{
		string strArcaneId = m_jsRival["ac"].ToString();
		return HeroDataBase.get().Arcane(strArcaneId);
	}
	
	public static bool HaveGuildBuffInRivalTeam()
	{
		return (m_jsRival["g_buff"].Count > 0);
	}
	
	/// <summary>
	/// Each "g_buff" entry is parsed as an int and stored at its position, so ["3","8"] leads to
	/// SetGuildBuffId(3,0) and SetGuildBuffId(8,1). An empty array gives null.
	/// </summary>
	public static GuildBuffData GetGuildBuffInRivalTeam()
	{
		JsonData jsBuff = m_jsRival["g_buff"];
		
		if (HaveGuildBuffInRivalTeam())
        {
            GuildBuffData guildBuff = new GuildBuffData();
            for (int i = 0; i < jsBuff.Count; ++i)
				guildBuff.SetGuildBuffId(int.Parse(jsBuff[i].ToString()), i);
			return guildBuff;
		}
		
		return null;
	}
	
	/// <summary>
	/// Here the slot is refreshed after the play character is made from it, while
	/// GetCharacterInCurrentTeam refreshes it first.
	/// </summary>
	public static GameCharacter GetCharacterInArenaTeam(int nId)
	{
		TeamSlot t = GetTeam(9);
		if (t.Character(nId) == null)
			return null;
		string strCharId = t.Character(nId).m_strCharName;
		if (strCharId == string.Empty)
		{
			return null;
		}
		GameCharacter gc = t.Character(nId).GetGameCharacterPlay();
		gc.m_CharacterSlotUse = t.Character(nId);
		gc.m_CharacterSlotUse.UpdateData(false);
		return gc;
	}
	
	public static GameCharacter GetCharacterInCurrentTeam(int nId)
    {
		TeamSlot t = GetCurrentTeam();
		
		if (t.Character(nId) == null)
			return null;
		
		string strCharId = t.Character(nId).m_strCharName;
		if (strCharId == string.Empty)
		{
			return null;
		}
        t.Character(nId).UpdateData(false);

        GameCharacter gc = t.Character(nId).GetGameCharacterPlay();
        gc.m_CharacterSlotUse = t.Character(nId);
		return gc;
	}
	
	/// <summary>
	/// The friend slot is refreshed with UpdateData(false) before it is returned.
	/// </summary>
	public static CharacterSlot GetCharacterSlotFromFriend()
	{
		if (m_jsFriendUse == null)
			return null;
		m_jsFriendUse.m_charSlotHff.UpdateData(false);

		return m_jsFriendUse.m_charSlotHff;
	}

	public static GameCharacter GetCharacterFromFriend()
	{
		if (m_jsFriendUse == null)
			return null;
		CharacterSlot friendChar = m_jsFriendUse.m_charSlotHff;
		friendChar.UpdateData(false);
		GameCharacter gc = friendChar.GetGameCharacterPlay();
		gc.m_CharacterSlotUse = friendChar;
		return gc;
	}
	
	public static GameSkill[] GetSkill(string strOwner)
	{
		return null;
	}
		
	/// <summary>
	/// Fetches the map again from HeroDataBase on every call, using the current zone and map ids,
	/// and caches it in m_Map.
	/// </summary>
	public static GameMap GetCurrentMap()
	{
		data.m_Map = HeroDataBase.Map(data.m_nCurrentZone, data.m_nCurrentMap);
		return data.m_Map;
	}
	
	/// <summary>
	/// Reads the cached m_Map, so GetCurrentMap or GetCurrentStage must have run first.
	/// </summary>
	public static GameStage GetStageById (int nId)
	{
		GameStage stage = data.m_Map.GetStage(nId);
		return stage;
	}
	
	public static GameStage GetCurrentStage ()
	{
		data.m_Map = GetCurrentMap();
		if (data.m_Map == null)
			return null;

		GameStage stage = data.m_Map.GetStage(data.m_nCurrentStage);
		return stage;
	}
	
    /// <summary>
    /// Builds a column label of team membership for each owned character. Teams 0 to 4 each add a
    /// letter and a space, or two spaces when absent, so the letters line up. Team 9 adds "X", and
    /// teams 5 to 8 add nothing. A hero only in B and X gets "  B       X".
    /// </summary>
    public void UpdateCharacerInTeam()
    {
        int nNumHero = data.CharList.NumHero;
        for (int i = 0; i < nNumHero; ++i)
        {
            CharacterSlot chuse = data.CharList.CharFromSlot(i);

            // The label is reset for every slot, and slots without a character keep it empty.
            chuse.m_strTeam = string.Empty;
            
            if (chuse.IsHaveChar())
            {
                bool b = false;
                for (int j = 0; j < m_HeroTeam.Length;++j)
                {
                    if (m_HeroTeam[j].GetCharacterInTeamSlotId(chuse) > -1)
                    {
                        b = true;
                        if (j == 0)
                            chuse.m_strTeam += "A ";
                        if (j == 1)
                            chuse.m_strTeam += "B ";
                        if (j == 2)
                            chuse.m_strTeam += "C ";
                        if (j == 3)
                            chuse.m_strTeam += "D ";
                        if (j == 4)
                            chuse.m_strTeam += "E ";
                        if (j == 9)
                            chuse.m_strTeam += "X";
                    }
                    else if (j < 5)
                        chuse.m_strTeam += "  ";
                }
                // A character in no team drops the padding built in the loop.
                if (!b)
                    chuse.m_strTeam = string.Empty;
            }
        }
    }
	
	/// <summary>
	/// Null team entries are skipped, so positions in the output shift past any null entry.
	/// </summary>
	public JsonData GetAllTeamSave()
	{
		JsonData js = new JsonData();
		for (int i = 0; i < m_HeroTeam.Length; ++i)
		{
			TeamSlot team = m_HeroTeam[i];
			if (team != null)
				js.Add(team.Json());
		}
		return js;
	}
	
	/// <summary>
	/// Each key is optional, and only the keys present update state. gameplay_data is loaded before
	/// feed, so CheckFeed reads the new avatar and level.
	/// </summary>
	public void UpdateGameSave(JsonData jsdata, bool bCheckChatMsg = true)
	{
		if (GameUtil.JsonDataContainsKey(jsdata, "token"))
			data.Player.StrToken = jsdata["token"].ToString();
		
		if (GameUtil.JsonDataContainsKey(jsdata, "user_details"))
		{
			// The raw JSON is stored under "UserDetails" in PlayerPrefs before UserDetails is
			// built from it.
			PlayerPrefs.SetString("UserDetails", jsdata["user_details"].ToJson());
			UserDetails.Init(jsdata["user_details"]);
		}

		if (GameUtil.JsonDataContainsKey(jsdata, "gameplay_data"))
            data.Player.Load(jsdata["gameplay_data"]);
		
		if (GameUtil.JsonDataContainsKey(jsdata, "activity_result"))
			ActivityResult.Obj.Load(jsdata["activity_result"]);
		
		if (GameUtil.JsonDataContainsKey(jsdata, "package_offers"))
			PackageOffer.Obj.Load(jsdata["package_offers"]);
		
		if (GameUtil.JsonDataContainsKey(jsdata, "craft_noti"))
			CraftNotiManage.Get().Load(jsdata["craft_noti"]);
		
		if (GameUtil.JsonDataContainsKey(jsdata, "bkt"))
			BlackMarket.Get().Load(jsdata["bkt"]);
		
		if (GameUtil.JsonDataContainsKey(jsdata, "en_bonus"))
		{
			m_nNumEnBonusFromArena = int.Parse(jsdata["en_bonus"].ToString());
		}
		if (GameUtil.JsonDataContainsKey(jsdata, "feed"))
		{
			CheckFeed(jsdata["feed"]);
		}
	}
	
	/// <summary>
	/// Does nothing without a socket manager. A "sclear" stage string is announced only when
	/// splitting on '_' gives at least two parts, so "3_12" is sent and "312" is not. The feed text
	/// gets avatar id, level and -1 added, joined by commas.
	/// </summary>
	void CheckFeed(JsonData js)
	{
		if (socketmanager.Obj == null)
			return ;
		
		if (GameUtil.JsonDataContainsKey(js, "sclear"))
		{
			string strStage = js["sclear"].ToString();
			char[] charSeparators = new char[] {'_'};
			string[] strNode = strStage.Split(charSeparators);
			if (strNode.Length > 1)
			{
				string strPpldy = UserDetails.get().Feed;
				strPpldy += ("," + data.Player.AVATARID.ToString() + "," + data.Player.LEVEL.ToString() + ",-1");
				socketmanager.Obj.say_clear_stage(strStage, strPpldy, string.Empty);
			}
		}
		
		if (GameUtil.JsonDataContainsKey(js, "items"))
		{
			JsonData jsItems = js["items"];
			// "items" and "itget" are read as parallel arrays by index, so "itget" must be present
			// and at least as long.
			JsonData jsItGet = js["itget"];
			
			for (int i = 0; i < jsItems.Count; ++i)
			{
				// Adding to string.Empty turns the JsonData item id into a string key.
				GameItemData dat = HeroDataBase.Item(string.Empty + jsItems[i]);

				// Equipment is announced when it is a god item or has 5 or more stars. Other items
				// are announced only when they are god items.
				if (dat.Type.Contains("Equipment"))
				{
					string strItGet = jsItGet[i].ToString();
					if (dat.GOD)
					{
						socketmanager.Obj.say_goditem(string.Empty+dat.ID, strItGet, string.Empty);
					}
					else
					{
						if (dat.Star() >= 5)
						socketmanager.Obj.say_equipment(string.Empty+dat.ID, strItGet, string.Empty);
					}
				}
				else
				{
					string strItGet = jsItGet[i].ToString();
					if (dat.GOD)
					{
						socketmanager.Obj.say_goditem(string.Empty+dat.ID, strItGet, string.Empty);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Takes a snapshot of the inventory ids in occupied slots, which CheckChatMsg later compares
	/// with the new inventory.
	/// </summary>
	void BeforeCheckChatMsg(out List<string> arrOldInvIdEqup)
	{
		ItemSlot[] itSlot = data.Player.GetAllItemSlot();
		arrOldInvIdEqup = new List<string>();
		if (itSlot != null)
		{
			for (int i = 0; i < itSlot.Length; ++i)
			{
				if (itSlot[i].IsHaveItem())
				{
					arrOldInvIdEqup.Add(itSlot[i].InvId);
				}
			}
		}
	}
	
	void CheckChatMsg(List<string> arrOldInvIdEqup)
	{
		if (arrOldInvIdEqup == null)
			return ;
		
		ItemSlot[] itSlot = data.Player.GetAllItemSlot();
		List<string> arrNewInvIdEqup = new List<string>();
		for (int i = 0; i < itSlot.Length; ++i)
		{
			if (itSlot[i].IsHaveItem())
			{
				arrNewInvIdEqup.Add(itSlot[i].InvId);
			}
		}
		
		// A growth of n items is taken to be the last n ids in slot order. With 10 old and 12 new,
		// entries 10 and 11 are checked for Equipment. No growth announces nothing.
		int iND = arrNewInvIdEqup.Count - arrOldInvIdEqup.Count;
		if (iND > 0)
		{
			for (int i = 0; i < iND; ++i)
			{
				string strInvID = arrNewInvIdEqup[arrNewInvIdEqup.Count-iND+i];
				ItemSlot it = data.Player.GetItemSlotFromInvId(strInvID);
				if (it != null && it.Type.Contains("Equipment"))
					socketmanager.Obj.say_equipment(string.Empty + it.ITEM.ID, string.Empty, string.Empty);
			}
		}
	}

	/// <summary>
	/// When not null, a friend helper joins the current team in slot index NUMCHARTER_IN_TEAM.
	/// </summary>
	public static FriendToBattleData m_jsFriendUse = null;
	
	/// <summary>
	/// Arena opponent JSON with hero, point, pid, fbid, ac and g_buff keys, plus an optional
	/// taunt_def. Only RivalID, RivalFBID and RivalTauntID check it for null, so the other rival
	/// helpers need it set.
	/// </summary>
	public static JsonData m_jsRival = null;
	
	public static bool s_bAutomode = false;
	public static bool s_bVisitFriendMode = false;
	
	public static int m_nCurrentAdventureMode = 0;

	private int m_nCurrentTeam;
	private int m_nCurrentZone;
	private int m_nCurrentStage;
	private int m_nCurrentMap;

    private PlayerData m_Player;
    private GameMap m_Map;
    private CharacterListManager m_CharList;
    private TeamSlot[] m_HeroTeam;
}

/// <summary>
/// Holds four slots of character-id strings, where an empty string or "0" means the slot is vacant.
/// Heroes are found by scanning GamePlay.data.CharList.
/// </summary>
public class TeamSlot
{
	internal string strName = string.Empty;
	public const int NUMCHARTER_IN_TEAM = 4;
	
	/// <summary>
	/// All slots start as empty strings, so the Equals calls below never meet null.
	/// </summary>
	private string[] mCharSlotId = new string[NUMCHARTER_IN_TEAM] { string.Empty, string.Empty, string.Empty, string.Empty };
	
	internal string strCode = string.Empty;
	
	internal string strArcane = string.Empty;
	
	public TeamSlot()
	{
	}
	
	/// <summary>
	/// "m" entries are copied in order. More than four would overrun the slots, and fewer leave the
	/// rest unchanged.
	/// </summary>
	public void Load(JsonData js)
	{
		JsonData jsmem = js["m"];
		strArcane = js["c"].ToString();
		
		for (int i = 0; i < jsmem.Count; ++i)
		{
			mCharSlotId[i] = jsmem[i].ToString();
		}
	}
	
	/// <summary>
	/// Counts slots that are neither empty nor "0", so ["5","0","","9"] gives 2.
	/// </summary>
	public int numHero
	{
		get
		{
			int a = 0;
			for (int i = 0; i < mCharSlotId.Length; ++i)
			{
				if (!mCharSlotId[i].Equals(string.Empty) && !mCharSlotId[i].Equals("0"))
					++a;
			}
			return a;
		}
	}
	
	/// <summary>
	/// AllCharId is an index into CharacterList. The slot is overwritten whatever it held before.
	/// </summary>
	public void SetCharacter (int AllCharId, int idSlot, int[] skillLv = null)
	{
		CharacterSlot chr = (CharacterSlot)GamePlay.data.CharList.CharacterList[AllCharId];
		
		mCharSlotId[idSlot] = chr.CharID;
	}
	
	public void AddCharater(int AllCharId, int idTeam = -1)
	{
		AddCharater((CharacterSlot)GamePlay.data.CharList.CharacterList[AllCharId],idTeam);
	}
	
	/// <summary>
	/// Fills the first vacant slot and refreshes the character only then. A full team is left as it
	/// is.
	/// </summary>
	public void AddCharater(CharacterSlot CharUse, int idTeam = -1)
	{
		for (int i = 0; i < NUMCHARTER_IN_TEAM; ++i)
		{
			if (mCharSlotId[i].Equals(string.Empty) || mCharSlotId[i].Equals("0"))
			{
				CharUse.UpdateData(false);

				mCharSlotId[i] = CharUse.CharID;
				break;
			}
		}
	}
	
	public void AddCharaterInSlot (CharacterSlot CharUse, int nSlotId, int idTeam = -1)
	{
		mCharSlotId[nSlotId] = CharUse.CharID;
	}
	
	public void SetArcaneUse(string strAr)
	{
		strArcane = strAr;
	}
	
	public void SwapCharaterInSlot (CharacterSlot CharUse, int nSlotId, int nOriginSlot, int idTeam = -1)
	{
	}
	
	/// <summary>
	/// Clears the first slot holding this character's id. A character not in the team changes
	/// nothing.
	/// </summary>
	public void RemoveCharInTeam(CharacterSlot CharUse)
	{
		int nSlotId = GetCharacterInTeamSlotId(CharUse);
		
		if (nSlotId > -1)
		{
			mCharSlotId[nSlotId] = string.Empty;
		}
	}
	
	public void RemoveCharInTeam(int nId)
	{
		mCharSlotId[nId] = string.Empty;
	}
	
	/// <summary>
	/// A linear scan that skips characters with an empty id, so a vacant slot never matches. An id
	/// not found in the list gives null.
	/// </summary>
	public CharacterSlot Character(int nId)
	{
		for (int i = 0; i < GamePlay.data.CharList.CharacterList.Count; ++i) 
		{
			CharacterSlot C = (CharacterSlot)GamePlay.data.CharList.CharacterList[i];
			if (C.CharID != string.Empty)
            {
				if (mCharSlotId[nId] == C.CharID)
					return C;
            }
		}
		return null;
	}
	
	/// <summary>
	/// Unlike Character, this does not skip empty ids, so a CharacterSlot whose CharID is empty
	/// matches the first empty slot.
	/// </summary>
	public int GetCharacterInTeamSlotId(CharacterSlot CharUse)
	{
		for (int i = 0; i < mCharSlotId.Length; ++i)
		{
			if (mCharSlotId[i] == CharUse.CharID)
				return i;
		}
		return -1;
	}
	
	/// <summary>
	/// Returns the CharacterList index of the slot's character, or -1.
	/// </summary>
	public int CharIdInAllSlot(int nSlotId)
	{
		for (int i = 0; i < GamePlay.data.CharList.CharacterList.Count; ++i)
		{
			CharacterSlot C = (CharacterSlot)GamePlay.data.CharList.CharacterList[i];
			if (mCharSlotId[nSlotId] == C.CharID)
				return i;
		}
		return -1;
	}
	
	public ArcaneCardData GetArcaneUse()
	{
		if (strArcane.Equals(string.Empty))
			return null;
		
		ArcaneCardData aC = HeroDataBase.get().Arcane(strArcane);
		return aC;
	}

	/// <summary>
	/// Unlike GetArcaneUse, this also needs the card to pass IsTeamCanUse for this team.
	/// </summary>
	public ArcaneCardData GetArcaneEnable()
	{
		if (strArcane.Equals(string.Empty))
			return null;
		
		ArcaneCardData aC = HeroDataBase.get().Arcane(strArcane);
		if (aC == null)
			return null;
		if (aC.IsTeamCanUse(this))
			return aC;
		return null;
	}
	
	/// <summary>
	/// The member array always holds four entries, including vacant ones.
	/// </summary>
	public JsonData Json()
	{
		JsonData js = new JsonData();
		JsonData jsmem = new JsonData();
		
		for (int i = 0; i < mCharSlotId.Length; ++i)
		{
			jsmem.Add(mCharSlotId[i]); 
		}
		
		js["member"] = jsmem;
		js["card"] = (JsonData)strArcane;
		return js;
	}
	
	/// <summary>
	/// Returns the internal array itself, so writes by the caller change the team.
	/// </summary>
	public string[] strCharIdUse()
	{
		return mCharSlotId;
	}
	
	/// <summary>
	/// Sums BattlePower(true) over the occupied slots. Character runs twice per slot, and each run
	/// is a full scan.
	/// </summary>
	public int GetBattlePower()
	{
		int n = 0;
		for (int i = 0; i < NUMCHARTER_IN_TEAM; ++i)
		{
			if (Character(i) == null)
				continue ;
			n += Character(i).BattlePower(true);
		}
		return n;
	}
}


/// <summary>
/// Holds the server's version info next to the client's own version numbers, which are 18 for both
/// platforms.
/// </summary>
public class GameVersion 
{
	public ObscuredInt api_version;
	public ObscuredInt android_asset_version;
	public ObscuredInt ios_asset_version;
	
	ObscuredInt current_android_version = 18;
	ObscuredInt current_ios_version = 18;
	
	public ObscuredInt ios_version;
	public ObscuredBool ios_forceupdate;
	public string ios_link;
	public ObscuredInt android_version;
	public ObscuredBool android_forceupdate;
	public string android_link;
	public string title;
	public string message;

	public string chat_host = "http://chat-host.example:1299";
	
	/// <summary>
	/// Created empty on first access. The setter replaces the shared instance.
	/// </summary>
	public static GameVersion version
	{
		get 
		{
			if (_ver == null)
				_ver = new GameVersion();
			return _ver;
		}
		set
		{
			_ver = value;
		}
	}

	public int current_a_v() {
		return current_android_version;
	}
	public int current_i_v() {
		return current_ios_version;
	}
	
	/// <summary>
	/// Compares only the Android numbers. Built version 18 against a server version of 19 gives
	/// false, and an unset server value of 0 gives true.
	/// </summary>
	public bool IsCurrentVersion()
	{
		return current_android_version >= android_version;
	}
	
	/// <summary>
	/// Opens the Android link whatever the platform.
	/// </summary>
	public void ForceUpdate()
	{
		ForceUpdate(android_link);
	}
	public void ForceUpdate(string strLink)
	{
		Application.OpenURL(strLink);
	}

	private static GameVersion _ver;
}

/// <summary>
/// A singleton that gathers notifications across Load calls. Level-up values stay until reset,
/// GetNotiDlgType picks which dialog comes first, and GetQuestName removes finished quest names one
/// by one.
/// </summary>
public class ActivityResult
{
	private int m_numGift;
	private int m_numFriendRequest;
	private int m_numQuest;
	private int social_point;
	private QuestNoti daily_quest;
	private QuestNoti quest;
	private QuestNoti achievement;
	internal JsonData m_jsDailyBonus;
	internal JsonData m_jsVipDailyReward;
	internal JsonData m_jsVipReward;
	
	private int m_nLevelUp = -1;
	private int m_nVipLevelUp = -1;
	
	private bool m_bFirstLogin = true;
	
	internal List<int> m_arrHeroUseToMaxLevel;
	internal List<int> m_arrHeroGot;
	internal List<int> m_arrJustLevelMax;
	
	private static ActivityResult actvityResut;
	
	public ActivityResult()
	{
		
	}
	
	public static ActivityResult Obj
	{
		get
		{
			if (actvityResut == null)
			{
				actvityResut = new ActivityResult();
			}
			return actvityResut;
		}
	}
	
	/// <summary>
	/// Drops the singleton, so the next Obj access starts fresh with the first-login flag set
	/// again.
	/// </summary>
	public static void ClearActivityResult()
	{
		if (actvityResut != null)
		{
			if (actvityResut.m_arrHeroUseToMaxLevel != null)
				actvityResut.m_arrHeroUseToMaxLevel.Clear();
			if (actvityResut.m_arrHeroGot != null)
				actvityResut.m_arrHeroGot.Clear();
			if (actvityResut.m_arrJustLevelMax != null)
				actvityResut.m_arrJustLevelMax.Clear();
			
			actvityResut.m_arrHeroUseToMaxLevel = null;
			actvityResut.m_arrHeroGot = null;
			actvityResut.m_arrJustLevelMax = null;
		}
		actvityResut = null;
	}
	
	public int NUMGIFT
	{
		get
		{
			return m_numGift;
		}
	}
	
	public int NUMFRIENDREQ
	{
		get
		{
			return m_numFriendRequest;
		}
	}
	
	public int NUMQUEST
	{
		get
		{
			return m_numQuest;
		}
	}
	
	public int LEVELUP
	{
		get
		{
			return m_nLevelUp;
		}
	}
	
	public int VIPLEVELUP
	{
		get
		{
			return m_nVipLevelUp;
		}
	}
	
	/// <summary>
	/// Needs m_arrJustLevelMax to exist and hold at least one entry.
	/// </summary>
	public int HEROLVMAX
	{
		get
		{
			return m_arrJustLevelMax[0];
		}
	}
	
	/// <summary>
	/// Needs the gift, friend_request, social_point, daily_quest, quest, achievement and lib keys,
	/// and lib must hold hero_lvmax.
	/// </summary>
	public void Load(JsonData js)
	{
		m_numGift = (int)js["gift"];
		m_numFriendRequest = (int)js["friend_request"];
		social_point = (int)js["social_point"];
		
		// A pending level-up is replaced only by a value other than -1. With 5 pending, a new -1
		// keeps 5 and a new 6 gives 6. The VIP value below follows the same rule.
		if (js["level_up"] != null)
		{
			if (m_nLevelUp == -1)
				m_nLevelUp = (int)js["level_up"];
			else
			{
				if ((int)js["level_up"] != -1)
					m_nLevelUp = (int)js["level_up"];
			}
		}
		if (js["vip_level_up"] != null)
		{
			if (m_nVipLevelUp == -1)
				m_nVipLevelUp = (int)js["vip_level_up"];
			else
			{
				if ((int)js["vip_level_up"] != -1)
					m_nVipLevelUp = (int)js["vip_level_up"];
			}
		}
		
		if (daily_quest == null)
			daily_quest = new QuestNoti();
		if (quest == null)
			quest = new QuestNoti();
		if (achievement == null)
			achievement = new QuestNoti();
		
		daily_quest.Load(js["daily_quest"]);
		quest.Load(js["quest"]);
		achievement.Load(js["achievement"]);
		
		// The daily bonus and the VIP daily reward reset on each load. VIP level-up rewards build
		// up by appending.
		m_jsDailyBonus = null;
		if (GameUtil.JsonDataContainsKey(js, "daily_bonus"))
		{
			m_jsDailyBonus = js["daily_bonus"];
		}
		
		m_jsVipDailyReward = null;
		if (GameUtil.JsonDataContainsKey(js, "vip_daily_rewarded"))
		{
			m_jsVipDailyReward = js["vip_daily_rewarded"];
		}
		
		if (GameUtil.JsonDataContainsKey(js, "vip_lv_up_rewarded"))
		{
			if (m_jsVipReward == null)
				m_jsVipReward = js["vip_lv_up_rewarded"];
			else
			{
				JsonData jsVipReward = js["vip_lv_up_rewarded"];
				for (int i = 0; i < jsVipReward.Count; ++i)
					m_jsVipReward.Add(jsVipReward[i]);
			}
		}
		
		m_numQuest = daily_quest.num + quest.num + achievement.num;
		
		if (m_arrHeroUseToMaxLevel == null)
			m_arrHeroUseToMaxLevel = new List<int>();
		if (m_arrHeroGot == null)
			m_arrHeroGot = new List<int>();
		
		JsonData jslib = js["lib"];
		
		// Each hero id is added once. On loads after the first, newly seen ids also go into
		// m_arrJustLevelMax, so heroes already at max level on the first load raise no notice.
		if (jslib["hero_lvmax"].Count > 0)
        {
            JsonData jsherobenew = jslib["hero_lvmax"];
            for (int i = 0; i < jslib["hero_lvmax"].Count; ++i)
            {
                int nId = int.Parse(jsherobenew[i].ToString());
                if (!m_arrHeroUseToMaxLevel.Contains(nId))
                {
                    m_arrHeroUseToMaxLevel.Add(nId);
                    if (!m_bFirstLogin)
                    {
                        if (m_arrJustLevelMax == null)
                            m_arrJustLevelMax = new List<int>();
                        m_arrJustLevelMax.Add(nId);
                    }
                }
            }
        }
		if (GameUtil.JsonDataContainsKey(jslib, "hero_got") && jslib["hero_got"].Count > 0)
		{
			JsonData jsherogot = jslib["hero_got"];
			for (int i = 0; i < jslib["hero_got"].Count; ++i)
			{
				int nId = int.Parse(jsherogot[i].ToString());
				if (!m_arrHeroGot.Contains(nId))
				{
					m_arrHeroGot.Add(nId);
				}
			}
		}

		// Cleared after the first load so later loads count as new events.
		m_bFirstLogin = false;
	}
	
	public void ResetLevelUp()
	{
		m_nLevelUp = -1;
	}
	
	public void ResetVipLevelUp()
	{
		m_nVipLevelUp = -1;
	}
	
	/// <summary>
	/// Reads the quest notices without null checks, so Load must have run first.
	/// </summary>
	public bool IsNoQuestNoti()
	{
		if (daily_quest.just_finish != null && daily_quest.just_finish.Count > 0)
			return false;
		if (quest.just_finish != null && quest.just_finish.Count > 0)
			return false;
		if (achievement.just_finish != null && achievement.just_finish.Count > 0)
			return false;
		return true;
	}
	
	/// <summary>
	/// Picks one dialog type in priority order: VIP level-up 3, level-up 2, hero at max level 4, a
	/// finished quest 1, none 0. With both level-ups pending it returns 3, and after
	/// ResetVipLevelUp it returns 2.
	/// </summary>
	public int GetNotiDlgType()
	{
		if (m_nVipLevelUp > -1)
			return 3;
		if (m_nLevelUp > -1)
			return 2;
		if (m_arrJustLevelMax != null && m_arrJustLevelMax.Count > 0)
			return 4;
		if (daily_quest != null && daily_quest.just_finish != null && daily_quest.just_finish.Count > 0)
			return 1;
		if (quest != null && quest.just_finish != null && quest.just_finish.Count > 0)
			return 1;
		if (achievement != null && achievement.just_finish != null && achievement.just_finish.Count > 0)
			return 1;
		
		return 0;
	}
	
	/// <summary>
	/// Removes and returns one finished name, looking at daily quests, then quests, then
	/// achievements. It returns an empty string when none are left.
	/// </summary>
	public string GetQuestName()
	{
		string strONJ = string.Empty;
		if (daily_quest.just_finish != null && daily_quest.just_finish.Count > 0)
		{
			strONJ = daily_quest.just_finish[0];
			daily_quest.just_finish.RemoveAt(0);
			return strONJ;
		}
		if (quest.just_finish != null && quest.just_finish.Count > 0)
		{
			strONJ = quest.just_finish[0];
			quest.just_finish.RemoveAt(0);
			return strONJ;
		}
		if (achievement.just_finish != null && achievement.just_finish.Count > 0)
		{
			strONJ = achievement.just_finish[0];
			achievement.just_finish.RemoveAt(0);
			return strONJ;
		}
		return strONJ;
	}
}
