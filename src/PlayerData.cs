/*
 * Holds one player's account state (currencies, stamina, keys, guild membership, inventory slots,
 * passed maps, game switches and the burst gauge) and answers queries on it. Load fills most of it
 * from one server JSON object, hands team and hero data to GamePlay.data, starts a coroutine that
 * marks equipped items, and loads the local save. LoadStaticEXPTable separately fills shared
 * static tables that the level and guild helpers read, so it must run before those helpers are
 * used. Level is never stored as such: it is recomputed from experience on each read. Most
 * counters use the anti-cheat Obscured types, which keep values encoded in memory and are read
 * back by casting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public class PlayerData 
{
	#region Variable Declare
	private ObscuredInt m_nLevel  ;
	private ObscuredInt m_nExp  ;
	private ObscuredInt m_nNumArenaPoint  ;
	private ObscuredInt m_nNumDiamond  ;
	private ObscuredInt m_nNumSocial  ;
	private ObscuredInt m_nNumGold  ;		
	private ObscuredInt m_nMaxItemSlot  ;		
	private ObscuredInt m_nStamina  ;
	private ObscuredInt m_nGoldenKey  ;
	private ObscuredInt m_nSilverKey  ;
	private ObscuredInt m_nRaid  ;
	private ObscuredInt m_nVipLV  ;
	private ObscuredInt m_nVipPoint  ;

	//Guild info
	private ObscuredInt m_nMyGuildId  ;
	private ObscuredInt m_nNumMyGuildPoint  ;
	private ObscuredInt m_nNumGuildPoint  ;
	private ObscuredInt m_nMyGuildPos  ;
	private ObscuredInt m_nMyGuildQuestPass  ;
	private ObscuredBool m_nMyGuildInventoryMax  ;
	private ObscuredDouble m_nMyGuildCheckinTime  ;

	/// <summary>
	/// Plain int, not an Obscured type; set only by Load from "ns".
	/// </summary>
	private int m_nSpinNum  = 0;
	private ObscuredInt m_nStaminaMax  ;
	private ObscuredInt m_nArenaStamina  ;
	private ObscuredInt m_nArenaStaminaMax  ;
	private ObscuredInt m_nUserId  ;
	private ObscuredInt m_nMaxHeroSlot  ; 
	private ObscuredInt m_nSummonCount  ; 
	private ObscuredInt m_nSummonMax  ;
	private int m_nReviveByAds;

	/// <summary>
	/// Default cap of 2, replaced by Load only when the server sends "gmk"; the silver cap below
	/// works the same way with "smk".
	/// </summary>
	private int m_nMaxGoldenKey   = 2;
	private int m_nMaxSilverKey   = 2;

	

	private ObscuredBool m_bchick = false;

	/// <summary>
	/// Filled from the "fd" field in Load; it is not read anywhere in this class.
	/// </summary>
	internal float m_fFreeDrawTime   = 0;

	private int      m_nAvatarPicId   = 1;
	private string   m_strIconName    = string.Empty;
	private string   m_newsLink       = string.Empty;
	/// <summary>
	/// Stays -1 until Load, so PLAYERID returns an empty string before the first load.
	/// </summary>
	private ObscuredInt m_playerId    = -1;
	internal string  chat_host        = string.Empty;
	private string   m_MyID           = string.Empty;

	/// <summary>
	/// Static lists shared by every instance, rebuilt on each LoadStaticEXPTable call from the
	/// "h_ebl", "zodiac_h" and "i_dbl" arrays.
	/// </summary>
	public static List<int> s_LibHeroEnable ;
	public static List<int> s_LibZHero ;
	public static List<int> s_LibItmDbl ;

	/// <summary>
	/// Null until Load or InitOffLineItem runs; the lookup methods below index it without a null
	/// check, except NUMITEMSLOT.
	/// </summary>
	private ItemSlot[] m_arrItemSlot  ;
	private PrepareEventView[] m_arrPrepareEventView;
	private PassedMap[] m_passMapArray  ;
	/// <summary>
	/// Keyed by each PassedMap's MAP_ID; IsPassedMap and GetPassedMap both read it.
	/// </summary>
	private Dictionary<string,PassedMap> m_dicPassMap  = null;
	internal GameSave m_gameSave = null;
	private BattleItemBag m_battleBag  ;
		
	private SummonTier[] m_summonTier= null;
	
	private JsonData m_JsEvent ;
	private Taunt m_Taunt;
	private Nationality m_Nationality;

	private string m_heroForFriend = null;

	/// <summary>
	/// Always 100 entries once LoadGameSwitch has run; slots beyond the saved string are zero.
	/// </summary>
	private int[] m_gameSwitch  ;
	public  string m_summonPro = "summon_banner_1";

	private List<int> m_adventureTreasureClaimed;
	private List<string> m_arrArcaneUnlocked ;

	/// <summary>
	/// Set from "mfs" in Load; before that it reads 0.
	/// </summary>
	private int m_nMaxFriendSlot = 0;
	#endregion
	#region fuction
	public PlayerData ()
	{
		
	}
	/// <summary>
	/// Recomputes the level from experience on every read and caches it in m_nLevel, so the value
	/// follows TakeExp without an explicit level-up step.
	/// </summary>
	public int LEVEL{
		get{			
			m_nLevel  = CurrentLevel();
			return (int)m_nLevel;
		}
		
	}
	
	public int EXP {get{ return (int)m_nExp ;}}
	
	/// <summary>
	/// Counts allocated slots, including empty ones, and returns 0 before any inventory exists.
	/// </summary>
	public int NUMITEMSLOT{ get { if(m_arrItemSlot==null) { return 0; } return m_arrItemSlot.Length;} }
	
	public int MAXFRIENDSLOT {get{return m_nMaxFriendSlot;}}
	public int MAXITEMSLOT {get{ return (int)m_nMaxItemSlot;}}
	public int NUMHEROSLOT{ get{return (int)m_nMaxHeroSlot;} }

	public int REVIVEADS
	{
		get{ return m_nReviveByAds;}
	}
	
	public int AVATARID{ 
		get{
			return m_nAvatarPicId;
		}
		set{
			m_nAvatarPicId = value;
		}
	}
	
	public int NUMSPIN{ get{ return m_nSpinNum;}}
	public static float m_fBurstGuage = 0f;

	private bool CheckIsItemEquipedDone = false;

	public bool CHECKISITEMEQUIPEDDONE {
		get{
			return CheckIsItemEquipedDone;
		}
		set{
			CheckIsItemEquipedDone = value;
		}
	}
	
	/// <summary>
	/// Negative ids, including the -1 default, give an empty string; otherwise the id as decimal
	/// text.
	/// </summary>
	public string PLAYERID { 
		get{ 
			if((int)m_playerId < 0 ) return string.Empty; 
			return string.Empty + m_playerId;
		} 
	}
	public int GOLDEN_KEY { get {return (int)m_nGoldenKey ;} }
	public int SILVER_KEY { get {return (int)m_nSilverKey ;} }

	public int GOLDEN_KEY_MAX { get {return m_nMaxGoldenKey ;} }
	public int SILVER_KEY_MAX { get {return m_nMaxSilverKey ;} }
	public int RAID { get {return (int)m_nRaid ;} }
	public int VIPLEVEL { get {return (int)m_nVipLV ;} }
	public int VIPPOINT { get {return (int)m_nVipPoint ; } }
	public bool CHICK_EVENT {get{return (bool)m_bchick;}}
	
	public int SUMMON_COUNT { get {return (int)m_nSummonCount ;} }
	public int SUMMON_COUNT_MAX { get {return (int)m_nSummonMax ; } }
	
	public string MYID { get{ return m_MyID; } }
	
	/// <summary>
	/// Burst cap used by IsBurstMax; both burst methods reset it to 300 before applying any arcane
	/// override.
	/// </summary>
	private float m_fMaxQueuePoInt32 = 37f;
	private float m_fBurstMax = 300f;
	
	public string StrToken { get; set; }
	/// <summary>
	/// Needs Load to have set m_JsEvent with a "news" object holding "Link".
	/// </summary>
	public string News{
		get{
			return m_JsEvent["news"]["Link"].ToString();
		}
	}
	
	
	
	public PassedMap[] PASSEDMAP { get{ return this.m_passMapArray;}  }
	
	public SummonTier[] SUMMONTIER { get{ return m_summonTier;} }
	public int[] GAMESWITCH { get { return m_gameSwitch;}}
	public JsonData JSEVENT { get{ return m_JsEvent; } }
	
	public string HEROFORFRIEND { get {return m_heroForFriend;} }
	
	public PrepareEventView[] EVENTVIEW_LIST { get { return m_arrPrepareEventView; } }

	public string OffenceTaunt { get { return m_Taunt.OffenceTaunt;} }
	
	public string DefenceTaunt { get { return m_Taunt.DefenceTaunt ; } }
	
	
	public void SetTauntUseId( int nOffId, int nDefId ){
		m_Taunt.SetTauntUseId(nOffId, nDefId);
	}
	
	public Taunt TAUNT { get {return m_Taunt ; } }
	
	
	public Nationality NATIONALITY { get { return m_Nationality ;} }
	
	public int NATIONALITYID {
		get{
			return m_Nationality.NationalityID;
		}
		set{
			m_Nationality.NationalityID = value;
		}
	}
	
	public string NationalityText{
		get{
			return m_Nationality.GetCurrentNationalityText;
		}
	}
	
	public void SetNationalityUseId( int nNationalityId  ) {
		m_Nationality.NationalityID = nNationalityId ;
	}
	
	/// <summary>
	/// The indexer requires mapId to be present; use IsPassedMap first when unsure.
	/// </summary>
	public PassedMap GetPassedMap( string mapId ) { return m_dicPassMap[ mapId ] ;  }	

	public bool IsPassedMap( string strCondition ) { return m_dicPassMap.ContainsKey( strCondition ) ;  }	
	
	/// <summary>
	/// Index must be within 0..99 once switches are loaded.
	/// </summary>
	public int GetGameSwitch( int nId = 0 ) { return m_gameSwitch[ nId ] ;  }	
	
	/// <summary>
	/// True while every switch is 0 or 1; any value of 2 or more counts as progress past the first
	/// session.
	/// </summary>
	public bool IsFirstTime() {
		for( int a = 0 ; a < m_gameSwitch.Length ; a++)
		{
			if( m_gameSwitch[a] > 1)
			{
				return false;
			}
		}
		return true;	
	}
	
	/// <summary>
	/// Experience target for the current level. Example with thresholds 100, 300, 600 and 50 exp:
	/// CurrentLevel is 1, nLevel is 0, so the result is Exp(0) = 100. At the level cap it returns
	/// the player's own experience, so a progress bar reads full.
	/// </summary>
	public int NextExp{
		get{
			int nLevel = CurrentLevel() -1;
			if(nLevel == PlayerLevel.MaxLevel () -1  )
			{
				return m_nExp;
			}
			return PlayerLevel.Exp( nLevel );
		}
	}
	
	/// <summary>
	/// CurrentLevel is 0 only when the level table is empty; otherwise this reads the threshold at
	/// index CurrentLevel - 1.
	/// </summary>
	public int PreviousExp{
		get{
			if(CurrentLevel()==0) {return 0;}
			return PlayerLevel.Exp( CurrentLevel() -1 );
		}
	}
	
	public int[] ExpTable { get { return PlayerLevel.ExpTable;}   }
	
	/// <summary>
	/// Level 0 starts at 0 exp; level n starts at table entry n - 1.
	/// </summary>
	public int StartExpInLv(int nLv)
	{
		if(nLv == 0) { return 0; }
		return PlayerLevel.ExpTable[nLv-1];
	}
	
	/// <summary>
	/// Levels past the table end are clamped to the last entry, so any oversized level returns the
	/// final threshold.
	/// </summary>
	public int FinishExpInLv(int nLv)
	{
		if( nLv > (PlayerLevel.ExpTable.Length -1) )
		{
			nLv = (PlayerLevel.ExpTable.Length -1) ;
		}		
		return PlayerLevel.ExpTable[nLv];
	}
	
	//STATIC EXP GRUILD TABLE
	public int[] GuildPointTable { get { return GuildLv.GuildPointTable; } }
	
	/// <summary>
	/// Guild levels are 1-based: a level from 1 to the table length reads entry level - 1, and
	/// anything else returns 0. The Guild helpers below follow this same pattern, giving 0 or null
	/// when out of range.
	/// </summary>
	public int GuildPointToNextLv( int nCurrentLv )
	{
		if( nCurrentLv > GuildLv.GuildPointTable.Length || nCurrentLv <=0 ) { return 0; }
		return GuildLv.GuildPoint( nCurrentLv-1 );
	}
	
	/// <summary>
	/// With a 10-entry table, level 9 gives true and level 10 gives false.
	/// </summary>
	public bool GuildHasNextLv( int nCurrentLv )
	{
		if( nCurrentLv > (GuildLv.GuildPointTable.Length-1) ) { return false; }
		return true;
	}
	
	/// <summary>
	/// Levels left in the table, floored at 0; with 10 entries, level 3 gives 7.
	/// </summary>
	public int GuildRemainLv( int nCurrentLv ){
		int nLeft = GuildLv.GuildPointTable.Length - nCurrentLv ;
		if(nLeft< 0 ) { return 0 ; }
		return nLeft;
	}
	
	public float GuildGoldBonus( int nCurrentLv )
	{
		if( nCurrentLv > GuildLv.BonusGoldTable.Length || nCurrentLv <=0 )
		{
			return 0;
		}
		return GuildLv.BonusGold( nCurrentLv-1 );
	}
	
	public float GuildExpBonus( int nCurrentLv )
	{
		if( nCurrentLv > GuildLv.BonusExpTable.Length || nCurrentLv <=0 )
		{
			return 0;
		}
		return GuildLv.BonusExp( nCurrentLv-1 );
	}
	
	public int GuildMaxCapacity( int nCurrentLv )
	{
		if( nCurrentLv > GuildLv.MaxMemberTable.Length || nCurrentLv <=0 )
		{
			return 0;
		}
		return GuildLv.MaxMember( nCurrentLv-1 );
	}
	
	public int GuildMaxDailyQuest( int nCurrentLv ){
		if( nCurrentLv > GuildLv.MaxDailyQuestTable.Length || nCurrentLv <=0 )
		{
			return 0;
		}
		return GuildLv.MaxDailyQuest( nCurrentLv-1 );
	}
	public int GuildMaxWeeklyQuest( int nCurrentLv ){
		if( nCurrentLv > GuildLv.MaxWeeklyQuestTable.Length || nCurrentLv <=0 )
		{
			return 0;
		}
		return GuildLv.MaxWeeklyQuest( nCurrentLv-1 );
	}
	public string[] GuildUpgradeItemId(int nCurrentLv){
		if(nCurrentLv > GuildLv.UpgradeItemIdTable.Length || nCurrentLv <=0 ) {
			return null; 
		}
		return GuildLv.UpgradeItemId( nCurrentLv-1 );
	}
	public int[] GuildUpgradeItemCon(int nCurrentLv){
		if(nCurrentLv > GuildLv.UpgradeItemConTable.Length  || nCurrentLv <=0 ) { return null; }
		return GuildLv.UpgradeItemCon( nCurrentLv -1 );
	}
	public int GuildPointTaxBase( int nCurrentLv)
	{
		if(nCurrentLv > GuildTax.GuildPointTable.Length  || nCurrentLv <=0 ) { return 0;}
		return GuildTax.GuildPoint( nCurrentLv-1);
	}
	public int GuildPointTaxPerMember(int nCurrentLv)
	{
		if(nCurrentLv > GuildTax.GuildPointPerMemberTable.Length || nCurrentLv <=0 ) { return 0; }
		return GuildTax.GuildPointPerMember( nCurrentLv-1 );
	}
	public string[] GuildTaxItemId(int nCurrentLv){
		if(nCurrentLv > GuildTax.TaxItemIdTable.Length || nCurrentLv <=0 ) { return null; }
		return GuildTax.TaxItemId(nCurrentLv -1);
	}
	public int[] GuildTaxItemCon(int nCurrentLv){
		if(nCurrentLv > GuildTax.TaxItemConTable.Length || nCurrentLv <=0 ) { return null; }
		return GuildTax.TaxItemCon( nCurrentLv-1);
	}
	
	public int MyGuildId{get{return (int)m_nMyGuildId;}}
	public int MyGuildPoint{ get{return (int)m_nNumMyGuildPoint;}  }
	public int GuildPoint{ get{return (int)m_nNumGuildPoint;} }
	public int MyGuildPos{ get{ return (int)m_nMyGuildPos;}  }
	public int MyGuildQuestPass { get{ return (int)m_nMyGuildQuestPass;} }
	public bool MyGuildInventoryMax {get{ return (bool)m_nMyGuildInventoryMax; }}
	public double MyGuildCheckinTime { get { return (double)m_nMyGuildCheckinTime;  } }



	
	
	
	public int Social{get{return (int)m_nNumSocial;}}
	public int Diamond{ get{return (int)m_nNumDiamond;} }
	public int Gold{ get{return (int)m_nNumGold;} }
	public int ArenaPoint{ get{return (int)m_nNumArenaPoint;} }
	public int Stamina{ get{ return (int)m_nStamina ; }  }
	public int ArenaStamina{ get{ return (int)m_nArenaStamina ; } }
	public int MaxStamina { get { return (int)m_nStaminaMax ; } }
	public int MaxArenaStamina { get { return (int)m_nArenaStaminaMax ; } }
	public BattleItemBag ItemBag{ get {return m_battleBag;} }
	
	
	/// <summary>
	/// Looks up the slot for invId, takes its item ID, then gathers every slot holding that same
	/// item, including the starting slot. invId must exist, because the first lookup's result is
	/// dereferenced directly.
	/// </summary>
	public ItemSlot[] GetSameItemSlotsFromInvId(string invId)
	{
		int comparedId = (int)GetItemSlotFromInvId(invId).ITEM.ID;
		
		ArrayList itemSlotList = new ArrayList();
		
		for(int i=0; i<this.m_arrItemSlot.Length; i++)
		{
			ItemSlot itemSlot = m_arrItemSlot[i];
			if((int)itemSlot.ITEM.ID==comparedId)
			{
				itemSlotList.Add(itemSlot);
			}
		}
		
		ItemSlot[] arrSameSlot = (ItemSlot[])itemSlotList.ToArray(typeof(ItemSlot));
		
		return arrSameSlot;
	}
	
	/// <summary>
	/// Linear search by inventory id string; returns null when nothing matches.
	/// </summary>
	public ItemSlot GetItemSlotFromInvId(string invId)
	{
		for(int i=0; i<m_arrItemSlot.Length; i++)
		{
			ItemSlot itm = m_arrItemSlot[i];
			if(itm.InvId.Equals(invId))
			{
				return itm;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Only the first slot with a matching item ID decides the result; later stacks of the same
	/// item are not checked.
	/// </summary>
	public bool IsHaveItem(string itemId)
	{
		int numItemId = int.Parse(itemId);
		
		for(int i=0; i < m_arrItemSlot.Length; i++)
		{
			ItemSlot itm = m_arrItemSlot[i];
			if((int)itm.ITEM.ID==numItemId)
			{
				return (itm.Count>0);
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Sums Count across every slot with the item ID; a null id gives 0, and a non-numeric id makes
	/// int.Parse throw.
	/// </summary>
	public int GetNumItem(string itemId)
	{
		if(itemId == null) { return 0; }
		int nItemNum = 0;
		int numItemId = int.Parse(itemId);
		for(int i=0; i<m_arrItemSlot.Length ; i++)
		{
			ItemSlot itm = m_arrItemSlot[i];
			if( (int)itm.ITEM.ID ==  numItemId )
			{
				nItemNum += itm.Count;
			}
		}
		return nItemNum;
	}
		
	/// <summary>
	/// Same sum as GetNumItem but skips locked slots; IsCanCraftItem relies on it to count only
	/// usable materials.
	/// </summary>
	public int GetItemCountFromGameItemData( GameItemData itm )
	{
		int nCount = 0;
		for(int i=0; i<m_arrItemSlot.Length;i++)
		{
			ItemSlot itmSlot = m_arrItemSlot[i];
			if(((int)itmSlot.ITEM.ID== (int)itm.ID) && !itmSlot.IsLock )
			{
				nCount += itmSlot.Count ;
			}
		}
		return nCount;
	}
	
	/// <summary>
	/// Each slot's InvId is parsed as an int for the comparison; returns the array index, or -1
	/// when there is no match.
	/// </summary>
	public int GetItemSlotIDFromInvId(int invId)
	{
		
		for(int i=0; i<m_arrItemSlot.Length; i++)
		{
			ItemSlot itm = m_arrItemSlot[i];
			if(int.Parse(itm.InvId)==invId)
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Matches by Name rather than by item ID.
	/// </summary>
	public ItemSlot GetItemSlotFromGameItemData(GameItemData itm)
	{
		for(int i=0; i< m_arrItemSlot.Length; i++)
		{
			ItemSlot itmSlot = m_arrItemSlot[i];
			if(itmSlot.Name.Equals(itm.Name))
			{
				return itmSlot;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The result runs parallel to the character's equip slots: entry j is the inventory slot whose
	/// InvId equals equip slot j, or null when none does.
	/// </summary>
	public ItemSlot[] GetItemsSlotFromInvId(CharacterSlot csUser)
	{
		ItemSlot[] arrItmSlot = new ItemSlot[csUser.GetEquipSlots().Length];
		for(int j=0;j< csUser.GetEquipSlots().Length;j++)
		{
			for(int i=0; i<m_arrItemSlot.Length; i++)
			{
				ItemSlot itm = m_arrItemSlot[i];
				if(itm.InvId.Equals(csUser.GetEquipSlot(j)))
				{
					arrItmSlot[j] = itm ;
					break ;
				}
			}
		}
		return arrItmSlot ;
	}
	
	public ItemSlot[] GetAllItemSlot() { return m_arrItemSlot ;}
	
	/// <summary>
	/// Matches on CodeName; returns null when no slot matches.
	/// </summary>
	public ItemSlot GetItemSlot(string strItm)
	{ 
		for( int i = 0 ; i <m_arrItemSlot.Length ; ++i)
		{
			if(m_arrItemSlot[i].CodeName == strItm)
			{
				return m_arrItemSlot[i];
			}
		}
		return null;
	}
	

	/// <summary>
	/// Compares references, so only the exact ItemSlot instance held in the array is found.
	/// </summary>
	public int GetItemSlotID(ItemSlot itmSlot)
	{
		for(int i=0; i< m_arrItemSlot.Length ;i++)
		{
			if(m_arrItemSlot[i] == itmSlot)
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Negative indexes and slots that hold no item both return null; the upper bound is not
	/// checked.
	/// </summary>
	public ItemSlot GetItemSlot( int nId )
	{
		if(nId <0) { return null; }
		if(!m_arrItemSlot[nId].IsHaveItem())
		{
			return null;
		}
		return m_arrItemSlot[nId];
	}
	
	/// <summary>
	/// Offline fallback: 16 empty slots and a fresh battle bag in place of server inventory.
	/// </summary>
	public void InitOffLineItem()
	{
		string strItm = string.Empty;
		
		m_arrItemSlot = new ItemSlot[16];
		for(int a=0;a<m_arrItemSlot.Length;a++)
		{
			m_arrItemSlot[a] = new ItemSlot();
		}
		
		m_battleBag = new BattleItemBag();
		m_battleBag.Init();
	}
	
	/// <summary>
	/// Parses one static-data JSON document and feeds each section to its own loader. The
	/// "taunt_msg", "nation", "guild_buff", "guild_emblem", "shop", "arcane", "itemsets", "h_ebl",
	/// "i_dbl" and "ai" keys are read without a presence check, while "zodiac_h" and "rev_dbl" are
	/// optional.
	/// </summary>
	public void LoadStaticEXPTable( string strData)
	{
		JsonReader js = new JsonReader( strData );
		JsonData jsFileScore = JsonMapper.ToObject(js);
		
		PlayerLevel.Load(jsFileScore);
		
		RankClassMaxLevel.Load(jsFileScore);
		
		GuildLv.Load(jsFileScore);
		
		GuildTax.Load(jsFileScore);
		
		Taunt.LoadTauntText(jsFileScore["taunt_msg"]);
		
		Nationality.LoadNationalityText(jsFileScore["nation"]);
		
		GuildBuffData.Load(jsFileScore["guild_buff"]);
		
		GuildEmblemData.LoadGuildEmblemPrefabName(jsFileScore["guild_emblem"]);
		
		BrivaNiaShop.Get().LoadShop(jsFileScore["shop"]);
		
		HeroDataBase.get().InitStaticArcaneData( jsFileScore["arcane"]);
		HeroDataBase.get().InitStaticItemSetData( jsFileScore["itemsets"]);


		
		//Hero Dowload Data
		JsonData jsHeroList =  jsFileScore["h_ebl"];
		// Array elements are read as text and parsed, so both numeric and quoted-number entries
		// load.
		int nHeroC = jsHeroList.Count;
		s_LibHeroEnable = new List<int>();
		for( int a = 0 ;  a < nHeroC ; a++ )
		{
			s_LibHeroEnable.Add( int.Parse( jsHeroList[a].ToString()) );			
		}

		// Created before the key check, so a document without "zodiac_h" leaves an empty list
		// rather than the previous one.
		s_LibZHero = new List<int>();
		if(GameUtil.JsonDataContainsKey(jsFileScore, "zodiac_h" ))
		{
			JsonData jsZone =  jsFileScore["zodiac_h"];
			int nZone = jsZone.Count;
			for( int a = 0 ;  a < nZone ; a++ )
			{  s_LibZHero.Add( int.Parse( jsZone[a].ToString()) );  }
		}

		//Item that enable to download
		JsonData jsItmList =  jsFileScore["i_dbl"];
		int nItmC = jsItmList.Count;
		s_LibItmDbl = new List<int>();
		for( int a = 0 ;  a < nItmC ; a++ )
		{
			s_LibItmDbl.Add( int.Parse( jsItmList[a].ToString()) );			
		}

		EnhanceMinMax.Load(jsFileScore);
		SkillCondition.LoadALLAI(jsFileScore["ai"]);

		if(GameUtil.JsonDataContainsKey(jsFileScore, "rev_dbl" ))
		{
			GameZone.LoadDisRevive(jsFileScore["rev_dbl"]);
		}

	}

	/// <summary>
	/// Static one-shot override for game switch 0: LoadGameSwitch applies it when above -1, then
	/// resets it to -1.
	/// </summary>
	private static int m_nStartStory = -1;
	
	/// <summary>
	/// Advances both stamina timers while below cap. The checks read stamina through
	/// GamePlay.data.Player while the increments go to this instance's fields, so the two only
	/// agree when this object is that player.
	/// </summary>
	public void ProcessStamina(float fElapsedTime)
	{
		if( GamePlay.data.Player.Stamina < GamePlay.data.Player.MaxStamina )
		{
			m_fStamina +=fElapsedTime;
			// Example with a 300 regen time: a timer of 299 plus 650 elapsed gives 949, floored to
			// 949, so 949 / 300 truncates to 3 points; Mathf.Repeat leaves 49 as progress toward
			// the next point.
			if( m_fStamina > GamePlay.s_fEnRegenTime)
			{
				float nfMinute = Mathf.Floor(m_fStamina);
				int nRegenRound = (int) ((nfMinute)/GamePlay.s_fEnRegenTime);
				m_fStamina =  Mathf.Repeat(m_fStamina ,  GamePlay.s_fEnRegenTime);
				m_nStamina += nRegenRound;
				// The clamp is needed because several rounds at once can overshoot the cap.
				if( GamePlay.data.Player.Stamina > GamePlay.data.Player.MaxStamina )
				{
					m_nStamina = GamePlay.data.Player.MaxStamina;
				}
			}
		}
		
		if( GamePlay.data.Player.ArenaStamina < GamePlay.data.Player.MaxArenaStamina )
		{
			m_fArenaStamina +=fElapsedTime;
			if( m_fArenaStamina > GamePlay.s_fArEnRegenTime)
			{
				float nfMinute = Mathf.Floor(m_fArenaStamina);
				int nRegenRound = (int) ((nfMinute)/GamePlay.s_fArEnRegenTime);
				m_fArenaStamina = Mathf.Repeat(m_fArenaStamina ,  GamePlay.s_fArEnRegenTime);
				m_nArenaStamina += nRegenRound;
				if( GamePlay.data.Player.ArenaStamina > GamePlay.data.Player.MaxArenaStamina )
				{
					m_nArenaStamina = GamePlay.data.Player.MaxArenaStamina;
				}
			}
		}
	}
	
	/// <summary>
	/// Remaining time shown as "MM : SS". Example: regen 300 and timer 120 give 180, which formats
	/// as "03 : 00". The % 60 on minutes drops whole hours.
	/// </summary>
	public string GetStaminaTimeCountDown()
	{
		string strTime = string.Empty;
		if( GamePlay.data.Player.Stamina >= GamePlay.data.Player.MaxStamina )
		{
			strTime = GameUtil.TEXT("energy_full");
		}
		else
		{
			int nCountDown = (int)(GamePlay.s_fEnRegenTime - GamePlay.data.Player.m_fStamina);			
			int nMinute = (nCountDown/60)%60;
			int nSec = nCountDown%60;
			strTime += (nMinute<=9) ? "0" + nMinute + " : " : string.Empty + nMinute + " : ";
			strTime += (nSec<=9) ? "0" + nSec : string.Empty+ nSec ;
		}
		return strTime;
	}
	
	public string GetArenaStaminaTimeCountDown()
	{
		string strTime = string.Empty;
		if( GamePlay.data.Player.ArenaStamina >= GamePlay.data.Player.MaxArenaStamina )
		{
			strTime = GameUtil.TEXT("arenaenergy_full");
		}
		else
		{
			int nCountDown = (int)(GamePlay.s_fArEnRegenTime - GamePlay.data.Player.m_fArenaStamina);			
			int nMinute = (nCountDown/60)%60;
			int nSec = nCountDown%60;
			strTime += (nMinute<=9) ? "0" + nMinute + " : " : string.Empty + nMinute + " : ";
			strTime += (nSec<=9) ? "0" + nSec : string.Empty+ nSec ;
		}
		return strTime;
	}
	
	/// <summary>
	/// Overwrites guild fields from a server object; every key except the two quest counts is read
	/// without a presence check.
	/// </summary>
	public void UpdateMyGuildInfo( JsonData js ){
		m_nMyGuildId = int.Parse( js["guild_id"].ToString() ) ;
		m_nNumMyGuildPoint = int.Parse( js["guild_mypoint"].ToString());
		m_nNumGuildPoint = int.Parse( js["guild_point"].ToString() );
		m_nMyGuildPos = int.Parse( js["position_id"].ToString() );
		
		m_nMyGuildInventoryMax = bool.Parse( js["max_guild_inv"].ToString() );
		
		m_nMyGuildCheckinTime = double.Parse( js["checkin"].ToString() );
		
		// Reset before summing so repeated updates do not accumulate; the result is daily plus
		// weekly passes when present.
		m_nMyGuildQuestPass = 0;
		if(GameUtil.JsonDataContainsKey(js , "daily_quest" ))
		{
			m_nMyGuildQuestPass += int.Parse( js["daily_quest"].ToString() );
		}
		
		if(GameUtil.JsonDataContainsKey(js , "weekly_quest" ))
		{
			m_nMyGuildQuestPass += int.Parse( js["weekly_quest"].ToString() );
		}
	}
	/// <summary>
	/// Returns the guild fields to their no-guild state without touching any other player data.
	/// </summary>
	public void ResetMyGuildInfo()
	{
		m_nMyGuildId = 0;
		m_nNumMyGuildPoint = 0;
		m_nNumGuildPoint = 0;
		m_nMyGuildPos = 0;
		m_nMyGuildQuestPass = 0;		
		m_nMyGuildInventoryMax = false;
		m_nMyGuildCheckinTime = 0f;
	}

	/// <summary>
	/// Rebuilds the player from the server object. Keys read with direct indexing must be present,
	/// while "gmk", "smk", "chick", "blt" and "hff" are optional and keep earlier values when
	/// absent. Order matters: team and hero lists are loaded before the equip check starts, because
	/// that coroutine reads GamePlay.data.CharList.
	/// </summary>
	public void Load( JsonData js )
	{
		m_playerId = int.Parse( js["pid"].ToString() );
		m_nUserId = int.Parse( js["uid"].ToString() );
		m_nReviveByAds = int.Parse( js["rvc"].ToString() );
		m_MyID = js["mid"].ToString();
		m_strIconName = js["ic"].ToString();
		m_nExp = int.Parse( js["exp"].ToString() );
		m_nMaxFriendSlot = int.Parse( js["mfs"].ToString() );
		// "en" carries stamina with a fractional part: the integer part is the count, and the
		// fraction becomes the regen timer below.
		m_nStamina = (int) float.Parse( js["en"].ToString() );
		m_fStamina = float.Parse( js["en"].ToString() );
		m_fFreeDrawTime = float.Parse (js["fd"].ToString());
		m_nAvatarPicId = int.Parse( js["pic_id"].ToString() );



		// Example: "en" = 12.4 with a 300 regen time gives 12 stamina and a timer of 0.4 × 300 =
		// 120, so 180 remain until the next point. Arena stamina below is converted the same way.
		m_fStamina -= Mathf.Floor(m_fStamina);
		m_fStamina *= GamePlay.s_fEnRegenTime;
		m_nStaminaMax = int.Parse( js["men"].ToString() );
		m_nNumDiamond = int.Parse( js["dmd"].ToString() );
		m_nNumArenaPoint = int.Parse( js["ap"].ToString() );
		m_nNumSocial = int.Parse( js["sp"].ToString() );
		m_nNumGold = int.Parse( js["m"].ToString() );
		m_nGoldenKey = int.Parse( js["gk"].ToString() );
		m_nSilverKey = int.Parse( js["sk"].ToString() );
		
		if(GameUtil.JsonDataContainsKey(js, "gmk" )){
			m_nMaxGoldenKey = int.Parse( js["gmk"].ToString());
		}
		if(GameUtil.JsonDataContainsKey(js, "smk" )){
			m_nMaxSilverKey = int.Parse( js["smk"].ToString());
		}
		
		
		if(GameUtil.JsonDataContainsKey(js, "chick" )){
			m_bchick = bool.Parse( js["chick"].ToString());
		}
		
		m_nRaid = int.Parse( js["rc"].ToString() );
		m_nVipLV = int.Parse( js["vip_lv"].ToString() );
		m_nVipPoint = int.Parse( js["vip_p"].ToString() );
		
		m_nArenaStamina = (int) float.Parse( js["aen"].ToString() );
		m_nArenaStaminaMax = int.Parse( js["maen"].ToString() );
		m_fArenaStamina = float.Parse( js["aen"].ToString() );
		m_fArenaStamina -= Mathf.Floor(m_fArenaStamina);
		m_fArenaStamina *= GamePlay.s_fArEnRegenTime;
		
		m_nMaxItemSlot = int.Parse( js["msi"].ToString() );
		m_nMaxHeroSlot = int.Parse( js["msh"].ToString() );	
		m_nSummonCount = int.Parse( js["sc"].ToString() );	
		m_nSummonMax = int.Parse( js["scm"].ToString() );
		
		m_nSpinNum = int.Parse( js["ns"].ToString() );

		m_summonPro = js["smp"].ToString();

		JsonData jsInven = js["iv"];
		JsonData jsPos = js["team"];
		JsonData jsItmm = jsInven["itm"];
		
		// Turns the debug flag on or off from the server value on every load.
		SceneManage.m_bAllowDebug = bool.Parse(js["dbg"].ToString());
		
		LoadEventPopData(js);
		
		// Allocates one slot per server item, replacing any earlier inventory, including the 16
		// offline slots.
		m_arrItemSlot = new ItemSlot[ jsItmm.Count ];
		for(int a = 0 ; a < jsItmm.Count; a++ ) {
			JsonData jsItm = jsItmm[a];			
			m_arrItemSlot[ a ] = new ItemSlot();
			m_arrItemSlot[ a ].SetJSON( jsItm );
		}
		
		//Summon state
		JsonData jsState = js["st"];
		// Each SummonTier is given its index in the server array.
		m_summonTier = new SummonTier[jsState.Count];
		for(int a=0 ; a < jsState.Count ; a++   )
		{
			JsonData jsStUse = jsState[a];
			m_summonTier[a] = new SummonTier( jsStUse,  a   );
		}
		
		//Team Character
		string strSaveTeam = js["ct"].ToString();
		GamePlay.data.LoadTeam( jsPos , strSaveTeam );
		
		//All Character Unit
		GamePlay.data.LoadCharacterList(jsInven["he"]);
		
		//Check Stage info
		JsonData jsPass = js["pass"];
		int nPassMap = jsPass.Count;
		// Duplicate MAP_ID values make Dictionary.Add throw. An empty "pass" list leaves
		// m_passMapArray as it was before.
		if(m_dicPassMap != null) {
			m_dicPassMap.Clear();
		}
		
		m_dicPassMap = new Dictionary<string, PassedMap>();
		if(nPassMap > 0) {
			m_passMapArray = new PassedMap[nPassMap];
			for(int a = 0 ; a < nPassMap ; a++ )
			{
				PassedMap psm = new PassedMap( jsPass[a] );	
				m_dicPassMap.Add( psm.MAP_ID , psm);
			}
			
			m_dicPassMap.Values.CopyTo(m_passMapArray,0);
		}
		
		m_battleBag = new BattleItemBag();
		m_battleBag.Init();
		if(GameUtil.JsonDataContainsKey(js, "blt" )){
			m_battleBag.Load(js["blt"]);
		}
		
		if(GameUtil.JsonDataContainsKey(js, "hff" )){
			m_heroForFriend = js["hff"].ToString();
		}

		// The equip check runs only while the done flag is false, so later loads skip it unless
		// CHECKISITEMEQUIPEDDONE is set back to false. Its work up to the first yield runs right
		// away.
		if (!CheckIsItemEquipedDone)
		{
			GameUtil.CorutineUse().StartCoroutine (CheckIsItemEquiped());
		}
		
		LoadGameSwitch(js["gs"].ToString());
		
		m_JsEvent = js["evn"];
		
		if(m_Taunt==null) { m_Taunt = new Taunt() ; }
		m_Taunt.Load( js["tu"] );
		
		if(m_Nationality==null) { m_Nationality = new Nationality() ; }
		m_Nationality.Load( js["n_id"] );
		
		// Claimed treasure ids are cast straight from JSON integers rather than parsed from text
		// like most fields.
		JsonData jsTreasureClaimed = js["avt_id"];
		m_adventureTreasureClaimed = new List<int>();
		for(int nClaimedTimes=0; nClaimedTimes<jsTreasureClaimed.Count; nClaimedTimes++)
		{
			m_adventureTreasureClaimed.Add((int)jsTreasureClaimed[nClaimedTimes]);
		}
		
		JsonData jsArcane = js["ac"];
		m_arrArcaneUnlocked = new List<string>();
		for(int nArcaneIndex=0; nArcaneIndex<jsArcane.Count; nArcaneIndex++)
		{
			m_arrArcaneUnlocked.Add(jsArcane[nArcaneIndex].ToString());
		}
		
		
		// Runs after both the team and the character list are loaded.
		GamePlay.data.UpdateCharacerInTeam();
		
		
		// The GameSave instance is created once and reused, but it reloads on every Load.
		if(m_gameSave==null){  m_gameSave = new GameSave();  }
		m_gameSave.LoadSave();
	}
	
	/// <summary>
	/// Clears the shared PrepareEventView list first. Without an "esk" key the previous
	/// m_arrPrepareEventView array is kept.
	/// </summary>
	public void LoadEventPopData( JsonData js )
	{
		PrepareEventView.ResetList();
		if( GameUtil.JsonDataContainsKey( js , "esk" ) ){
			JsonData jsEvent = js["esk"];
			m_arrPrepareEventView = new PrepareEventView[jsEvent.Count];			
			for(int a = 0 ; a < jsEvent.Count ; a++ )
			{
				JsonData jsEventView = jsEvent[a];				
				m_arrPrepareEventView[a] = new PrepareEventView();
				m_arrPrepareEventView[a].SetJSON( jsEventView , a );
			}
		}
	}
	
	/// <summary>
	/// False before Load has filled the unlocked list.
	/// </summary>
	public bool IsArcaneUnlocked(ArcaneCardData acCheck)
	{
		if(m_arrArcaneUnlocked==null) { return false; }
		return m_arrArcaneUnlocked.Contains(acCheck.Arcane_ID);
	}

	//SAVE LOAD GAME SWITCH
	public string SaveGameSwitch()
	{
		// Comma-joined switch values, for example [1,0,3] becomes "1,0,3". LoadGameSwitch reads
		// this format back and pads it to 100 entries.
		string strSave = string.Empty;
		for(int a=0 ; a < m_gameSwitch.Length ; a++)
		{
			strSave += string.Empty + m_gameSwitch[a];
			if(a < (m_gameSwitch.Length-1))
			{
				strSave += ",";
			}
		}
		return strSave;
	}

	public void LoadGameSwitch( string strSave )
	{
		// Null, empty or the literal "null" gives 100 zeros; otherwise the first values come from
		// the comma list, and entries past 100 are ignored.
		if((strSave==null) || strSave.Equals(string.Empty) || strSave.Equals("null")) {
			m_gameSwitch = new int[100];
			for(int a=0 ; a < m_gameSwitch.Length ; a++) {
				m_gameSwitch[a] = 0;
			}
		} else {			
			// Each piece goes through int.Parse, so a non-numeric piece throws.
			string[] arrSplit = strSave.Split(new char[]{','});
			m_gameSwitch = new int[ 100 ];
			for( int a = 0 ; a < m_gameSwitch.Length ; a++ )  {
				if(a < arrSplit.Length)  {
					m_gameSwitch[ a ] = int.Parse( arrSplit[ a ] );
				} else  {
					m_gameSwitch[ a ] = 0;
				}			
			}
		}
		// A pending start-story value replaces switch 0 once and is then cleared.
		if(m_nStartStory > -1 )
		{
			m_gameSwitch[0] = m_nStartStory;
		}
		
		m_nStartStory = -1;
		
	}

	//EVENT
	
	public bool IsFirstLoginDay()
	{
		bool fld = bool.Parse(m_JsEvent["fld"].ToString());
		// Writing "false" back makes this a one-shot: only the first call after a Load can return
		// true.
		m_JsEvent["fld"] = "false";
		return fld;
	}


	/// <summary>
	/// Coroutine that sets Equiped = 1 on each equipment slot the character list reports as
	/// equipped; it never clears the flag. Only equipment slots are counted, and after every 31st
	/// it yields a frame to keep the UI responsive. It shows the loading flag while running.
	/// </summary>
	public IEnumerator CheckIsItemEquiped(System.Action CBDone = null)
	{
		int nNum = 0;
		SceneManage.m_bShowLoaing = true;
		for(int i = 0; i <m_arrItemSlot.Length; i++)
		{
			ItemSlot itmUse = m_arrItemSlot[i];
			if(!itmUse.Type.Contains("Equipment")) { continue; }
			
			if(GamePlay.data.CharList.IsItemEquiped(itmUse.InvId))
			{
				itmUse.Equiped =1;
			}
			
			nNum++;
			if( nNum > 30)
			{
				nNum = 0;
				yield return new WaitForEndOfFrame();
			}
		}
		// Hides the loading indicator and forces a garbage collection before reporting completion.
		SceneManage.m_bShowLoaing = false;
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		// Setting this flag stops Load from starting the check again; the callback runs last.
		CheckIsItemEquipedDone = true;
		if(CBDone!=null) { CBDone(); }
	}

	/// <summary>
	/// Counts the thresholds reached without CurrentLevel's + 1 step. Example with 100, 300, 600
	/// and 350 exp: the result is 2.
	/// </summary>
	public int GetLevelFromExp( int nExpUse )
	{
		int nLv = 0;
		for( int a = 0 ; a < PlayerLevel.MaxLevel() ; a ++) {
			int nExp = (PlayerLevel.Exp(a));
			if(nExpUse >= nExp) {
				nLv = a+1;				
			}			
		}
		return nLv;
	}
	
	/// <summary>
	/// Counts thresholds reached, then adds 1 below the cap. Example with 100, 300, 600 (max 3): 50
	/// exp gives 0 + 1 = 1, 350 gives 2 + 1 = 3, and 700 gives 3, clamped to max 3. The loop does
	/// not break, so on an ascending table nLv is the last threshold reached.
	/// </summary>
	public int CurrentLevel()
	{
		if(PlayerLevel.MaxLevel()==0 ) {
			return 0;
		}
		int nLv = 0;
		
		for( int a = 0 ; a < PlayerLevel.MaxLevel() ; a ++) {
			int nExp = (PlayerLevel.Exp(a));
			if(m_nExp >= nExp) {
				nLv = a+1;				
			}			
		}
		if(nLv >= PlayerLevel.MaxLevel()) {
			nLv = PlayerLevel.MaxLevel();
			return nLv;
		}		
		return nLv +1;
	}

	public bool IsClaimedTreasure(int avtid )
	{
		return m_adventureTreasureClaimed.Contains(avtid);
	}


	/// <summary>
	/// Only adds experience; the level follows on the next read of LEVEL or CurrentLevel.
	/// </summary>
	public bool TakeExp(int nExp)
	{	
		m_nExp += nExp;
		return true;
	}
	
	//NEW BATTLE QUEUE
	public bool IsItemQueue(int nInQueue, int numMon) 
	{		
		return false;
	}
	
	public void ResetQueuePoint()
	{
		m_fQueuePoInt32 = 0f;
	}

	public float m_fStamina = 0f;
	public float m_fArenaStamina = 0f;
	private float m_fQueuePoInt32 = 0f;

	
	/// <summary>
	/// m_fBurstGuage is static, so the gauge is shared by every PlayerData instance.
	/// </summary>
	public bool IsBurstMax() { return (m_fBurstGuage >= m_fBurstMax); }

	/// <summary>
	/// The cap falls back to 300 unless the arcane gives a positive BurstMax. A non-positive
	/// BurstStart leaves the gauge at its current value.
	/// </summary>
	public void BurstStartWithArcane(ArcaneCardData arcData)
	{
		m_fBurstMax = 300f;
		if(arcData!=null) {
			if(arcData.BurstMax > 0) { m_fBurstMax = arcData.BurstMax; }
			if(arcData.BurstStart>0 ) { m_fBurstGuage = arcData.BurstStart;  }
		}
	}
	
	/// <summary>
	/// Adds a random 5 to 20 points scaled by the arcane's BurstMultiply (1 without an arcane),
	/// then clamps to the cap.
	/// </summary>
	public void IncreaseBurst( ArcaneCardData arcData)
	{
		m_fBurstMax = 300f;
		float fMul = 1f;
		if(arcData!=null){
			if(arcData.BurstMax > 0) { m_fBurstMax = arcData.BurstMax; }			
			fMul = arcData.BurstMultiply;
			// An arcane whose start value exceeds the cap can hold the gauge above it. Example:
			// cap 300, start 500 and gauge 500 return here unchanged, so IsBurstMax stays true.
			if( (m_fBurstGuage > m_fBurstMax)  && ( arcData.BurstStart > m_fBurstMax ) && (m_fBurstGuage >= arcData.BurstStart))
			{
				return; //Infinity Burst Arcane Effect!
			}
		}
		
		// Example: a roll of 10 with multiplier 2 adds 20; a gauge of 290 then clamps from 310
		// down to 300.
		m_fBurstGuage += Random.Range(5f, 20f) * fMul ;
		if(m_fBurstGuage > m_fBurstMax) {m_fBurstGuage = m_fBurstMax;}
	}

	/// <summary>
	/// Records the unlocked count for each distinct ingredient ID, then checks up to the first five
	/// ingredient entries against their required amounts, failing on the first shortfall.
	/// </summary>
	public bool IsCanCraftItem( GameItemData itmCraft )
	{
		
		Dictionary<int,int> itemKey = new Dictionary<int, int>();
		
		for( int a = 0 ; a < itmCraft.GetNumItemToCraft() ; a++ )
		{
			int nNumHas = GetItemCountFromGameItemData( itmCraft.GetItemCraft(a) ); 
			int key = (int)itmCraft.GetItemCraft(a).ID;
			
			if( !itemKey.ContainsKey(key))
			{
				itemKey.Add(key,nNumHas);
			}				
		}
		
		for(int a = 0 ; a < 5 ;a++)
		{
			if( a < itmCraft.GetNumItemToCraft())
			{
				int nNumHave = itemKey[(int)itmCraft.GetItemCraft(a).ID] ;
				int nNeed = itmCraft.GetNumItemUseToCraft(a);
				if(nNumHave < 0) { nNumHave = 0; }				
				
				if(nNumHave < nNeed) {
					return false;
				}
				// Each entry takes one from the shared count, so an ID listed twice is checked the
				// second time against one fewer. Example: 3 owned and 2 needed per entry passes
				// both checks, 3 then 2.
				itemKey[(int)itmCraft.GetItemCraft(a).ID] -= 1; //Take 1 From List_Item
			}
		}
		
		return true;
	}

	#endregion
}
