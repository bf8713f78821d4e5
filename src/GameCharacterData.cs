/*
 * Builds one character's static definition from a LitJson record and serves it to the game:
 * localized text, rank-derived stars, per-level stats, skill ids per slot, and evolution material
 * lists for six classes. The constructor does all parsing once; the other methods read those
 * arrays, turning ids into skills, items or sprites through HeroDataBase, ABLoader and Resources.
 * Some sprites are loaded on first request and kept in fields for later calls. The role sprite
 * sheet is held in a static field, so every instance shares it. GetSkill, GetLevel and GetChStat
 * feed character creation and the hero feed panel at the end.
 */
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameCharacterData
{
	string strPrefabsName;
	string strName;
	/// <summary>
	/// Title, description and alias arrays all have the title array's length and are indexed by the
	/// current language number, so the three JSON arrays must line up entry for entry.
	/// </summary>
	string[] strTitle;
	string[] strDesc;
	string[] strAlias;
	string strEvoTo;
	string strIconName;
	string strRank;
	string strType;
	string strElement;
	string strAtkType;
	string strGender;
	string strRace;
	string strSize;
	int HeroId;
	int UpgradeTo;
	int m_rType;
	int mEndLevel;
	/// <summary>
	/// Stays 0 when the record has no "shd" key.
	/// </summary>
	int mShadow;
	/// <summary>
	/// One entry per level, in level order; left null when the "stat" array is empty, so every stat
	/// or level lookup needs at least one entry.
	/// </summary>
	CharacterStat[] chStat;

	/// <summary>
	/// Skill ids for slot 0, one per skill level; a slot whose JSON list is empty keeps its field
	/// null.
	/// </summary>
	int[] skillSlot_0;
	int[] skillSlot_1;
	int[] skillSlot_2;
	int[] skillSlot_3;
	int[] skillSlot_4;

	/// <summary>
	/// Evolution material ids and counts for class 0; the _c1 to _c5 pairs hold classes 1 to 5 and
	/// are read through GetEvoItemIdFromClass and GetEvoItemNumFromClass.
	/// </summary>
	string[] evoItmId;
	int[] evoItmNum;
	string[] evoItmId_c1;
	string[] evoItmId_c2;
	string[] evoItmId_c3;
	string[] evoItmId_c4;
	string[] evoItmId_c5;

	int[] evoItmNum_c1;
	int[] evoItmNum_c2;
	int[] evoItmNum_c3;
	int[] evoItmNum_c4;
	int[] evoItmNum_c5;
	
	string strRoleType;

	int m_nNumSkill;
	
	/// <summary>
	/// Star count derived from Rank in the constructor; 0 if the rank is not one of the seven names
	/// checked.
	/// </summary>
	int m_Star;
	
	//ICONS
	
	Sprite m_sprQueIconUse;
	/// <summary>
	/// Static, so the role sprite sheet is loaded once and shared by all character instances.
	/// </summary>
	static Sprite[] m_sprRoleUse;
	Sprite m_sprCharUse;
	Sprite m_sprCharEnemyUse;
	Sprite m_sprEvoCharUse;
	

	public GameCharacterData(JsonData js)
	{
		HeroId = int.Parse(js["hero_id"].ToString());
		UpgradeTo = int.Parse(js["upgrade_id"].ToString());
		strName = js["name"].ToString();
		
		int nTitleCount = js["title"].Count;
		strTitle = new string[nTitleCount];
		strDesc = new string[nTitleCount];
		strAlias = new string[nTitleCount];
		
		for(int i=0; i<nTitleCount; i++)
		{
			strTitle[i] = js["title"][i].ToString();
			strDesc[i] = js["desc"][i].ToString();
			strAlias[i] = js["alias"][i].ToString();
		}
		
		strPrefabsName = js["prefab"].ToString();
		
		strRank = js["rank"].ToString();
		strType = js["type"].ToString();
		strSize = js["size"].ToString();
		strElement = js["element"].ToString();
		strIconName = js["iconname"].ToString();
		m_rType = int.Parse(js["r_type"].ToString());
		strAtkType = js["attacktype"].ToString();
		strGender = js["gender"].ToString();
		strRace = js["race"].ToString();
		strRoleType = js["type1"].ToString();
		
		// The shadow value is optional, so its key is checked before reading.
		if(GameUtil.JsonDataContainsKey(js, "shd"))
			mShadow = (int)js["shd"];
		mEndLevel = int.Parse(js["g_end_level"].ToString());
		
		JsonData stat = js["stat"];
		JsonData jskill = js["skill"];
		
		// Two material layouts are accepted: "evo_cl" with a separate list per class, or the flat
		// "evo_material" list shared by all classes.
		if(GameUtil.JsonDataContainsKey(js, "evo_cl"))
		{
			JsonData evo_cl = js["evo_cl"];
			if(js["evo_cl"].ToString() == string.Empty)
			{
			}
			else
			{
				// Reads cl_0 through cl_5; each class's "con" list must have at least as many
				// entries as its "item_id" list, because counts are read by the item index.
				for(int i=0; i<6; i++)
				{
					JsonData aclass = evo_cl["cl_" + i];
					
					JsonData item_id = aclass["item_id"];
					JsonData con = aclass["con"];
					
					string[] itmId = new string[item_id.Count];
					int[] itmCon = new int[con.Count];
					
					// The arrays are stored in their class fields before they are filled; the loop
					// below writes into the same array objects.
					if(i == 0) {evoItmId = itmId; evoItmNum = itmCon;}
					if(i == 1) {evoItmId_c1 = itmId; evoItmNum_c1 = itmCon;}
					if(i == 2) {evoItmId_c2 = itmId; evoItmNum_c2 = itmCon;}
					if(i == 3) {evoItmId_c3 = itmId; evoItmNum_c3 = itmCon;}
					if(i == 4) {evoItmId_c4 = itmId; evoItmNum_c4 = itmCon;}
					if(i == 5) {evoItmId_c5 = itmId; evoItmNum_c5 = itmCon;}
					
					for(int j=0; j<item_id.Count; j++)
					{
						itmId[j] = item_id[j].ToString();
						itmCon[j] = int.Parse(con[j].ToString());
					}
				}
			}
		}
		else
		{
			JsonData evo_mat = js["evo_material"];
			if(evo_mat.Count > 0)
			{
				// The last evo_material entry is not treated as a material, so 6 entries give 5
				// material slots.
				evoItmId = new string[evo_mat.Count - 1];
				evoItmNum = new int[evo_mat.Count - 1];
				
				for(int i=0; i<evo_mat.Count-1; i++)
				{
					JsonData aMat = evo_mat[i];
					evoItmId[i] = aMat["item_id"].ToString();
					
					// In this layout all five class fields point at the class-0 arrays, so every
					// class reports the same materials.
					evoItmId_c1 = evoItmId_c2 = evoItmId_c3 = evoItmId_c4 = evoItmId_c5 = evoItmId;
					
					
					// A null "con" gives a count of 0 for that material.
					string aCon = aMat["con"] == null ? null : aMat["con"].ToString();
					if(aCon == null)
					{
						evoItmNum[i]	= 0;
						evoItmNum_c1 = evoItmNum_c2 = evoItmNum_c3 = evoItmNum_c4 = evoItmNum_c5 = evoItmNum;
						
					}
					else
					{
						evoItmNum[i]	= int.Parse(aCon);
						evoItmNum_c1 = evoItmNum_c2 = evoItmNum_c3 = evoItmNum_c4 = evoItmNum_c5 = evoItmNum;
						
					}
				}
				
				JsonData evo_gold = evo_mat.Count > 5 ? evo_mat[5] : null;
			}
		}
		
		if(stat.Count > 0)
		{
			chStat = new CharacterStat[stat.Count];
			
			for(int i=0; i<chStat.Length; i++)
			{
				chStat[i] = new CharacterStat(stat[i]);
			}
		}
		
		// The number of entries in the skill object sets how many "slot_i" keys are read, starting
		// at slot_0.
		m_nNumSkill = jskill.Count;
		
		for(int i=0; i<m_nNumSkill; i++)
		{
			string key = "slot_" + i;
			
			int nKLength = jskill[key].Count;
			
			if(nKLength > 0)
			{
				int[] nSkillList = null;
				nSkillList = new int[nKLength];
				
				// Only slots 0 to 4 have fields; any later slot is parsed and then dropped.
				if(i == 0) skillSlot_0 = nSkillList;
				if(i == 1) skillSlot_1 = nSkillList;
				if(i == 2) skillSlot_2 = nSkillList;
				if(i == 3) skillSlot_3 = nSkillList;
				if(i == 4) skillSlot_4 = nSkillList;
				
				JsonData jLVList = jskill[key];
				
				for(int j=0; j<nSkillList.Length; j++)
				{
					// A null level entry keeps the default 0 for that skill id.
					if(jLVList[j] == null)
						continue;
					nSkillList[j] = int.Parse(jLVList[j].ToString());
				}
			}
		}
		
		// Matching is case-sensitive, from "common" (1 star) up to "ultra" (7 stars).
		if(Rank.Equals("common"))
		{
			m_Star = 1;
		}
		else if(Rank.Equals("basic"))
		{
			m_Star = 2;
		}
		else if(Rank.Equals("special"))
		{
			m_Star = 3;
		}
		else if(Rank.Equals("rare"))
		{
			m_Star = 4;
		}
		else if(Rank.Equals("legend"))
		{
			m_Star = 5;
		}
		else if(Rank.Equals("mega"))
		{
			m_Star = 6;
		}
		else if(Rank.Equals("ultra"))
		{
			m_Star = 7;
		}
	}
	
	public string Name
	{
		get { return strName;}
	}
	public string Size
	{
		get { return strSize;}
	}
	
	public string Title
	{
		get { return strTitle[OptionSetting.GetCurLanguage()];}
	}
	
	public string Alias
	{
		get { return strAlias[OptionSetting.GetCurLanguage()];}
	}
	
	public string Desc
	{
		get { return strDesc[OptionSetting.GetCurLanguage()];}
	}
	
	public string Element
	{
		get { return strElement;}
	}
	
	public string AtkType
	{
		get { return strAtkType;}
	}
	
	public string Gender
	{
		get { return strGender;}
	}
	
	public string Race
	{
		get { return strRace;}
	}
	
	
	public string Rank
	{
		get {return strRank;}
	}
	
	public string Prefab
	{
		get {return strPrefabsName.ToLower();}
	}
	
	public int MaxLevel
	{
		get {return mEndLevel;}
	}
	
	public int Stars
	{
		get {return m_Star;}
	}
	/// <summary>
	/// Builds the lookup key of the evolved form, e.g. UpgradeTo 1023 gives "he1023";
	/// GetEvoCharIcon passes it to HeroDataBase.CharData.
	/// </summary>
	public string UpgradeID
	{
		get {return "he" + UpgradeTo;}
	}
	
	public int HeroID
	{
		get {return HeroId;}
	}

	public int Shadow
	{
		get {return mShadow;}
	}
	
	public int RTYPE
	{
		get {return m_rType;}
	}
	
	
	
	#region SPRITES
	
	//TYPE SPRITE
	internal Sprite GetTypeSprite()
	{
		// Loaded from Resources on every call, with no caching.
		string strQueIcon = "icon/type/type" + strType;
		Sprite spr = Resources.Load<Sprite>(strQueIcon);
		return spr;
	}
	
	//QUEUE ICON
	public Sprite GetQueIcon()
	{
		if(m_sprQueIconUse == null)
		{
			// Fetched from the "queue_icon" bundle once and reused on later calls.
			m_sprQueIconUse = (Sprite)ABLoader.Load("queue_icon", strIconName, typeof(UnityEngine.Sprite));
			
		}
		return m_sprQueIconUse;
	}
	
	//ROLE ICON
	public Sprite GetRoleSprite()
	{
		string strPath = "icon/role/roleIcon_layoutA";
		
		// The whole role sheet loads once; the sprite picked from it follows the order agility,
		// damage, hp, support, defense.
		if(m_sprRoleUse == null)
		{
			m_sprRoleUse = Resources.LoadAll<Sprite>(strPath);
		}
		string strRoleText = GetRoleTypeText();
		
		int nIndex = 0;
		if(strRoleText.Equals("agility"))
			nIndex = 0;
		else if(strRoleText.Equals("damage"))
			nIndex = 1;
		else if(strRoleText.Equals("hp"))
			nIndex = 2;
		else if(strRoleText.Equals("support"))
			nIndex = 3;
		else if(strRoleText.Equals("defense"))
			nIndex = 4;
		else
			return null;
		
		return m_sprRoleUse[nIndex];
	}
	
	//CHARACTER ICON
	public Sprite GetCharIcon()
	{
		if(m_sprCharUse == null)
		{
			// The icon name must have at least six characters; its first six plus "_face" name the
			// face sprite in the "characterlist" bundle.
			string strCharIcon = strIconName.Substring(0, 6);

			m_sprCharUse =(Sprite)ABLoader.Load("characterlist", strCharIcon + "_face", typeof(UnityEngine.Sprite));
			
		}
		return m_sprCharUse;
	}
	
	public Sprite GetCharEnemyIcon()
	{
		if(m_sprCharEnemyUse == null)
		{
			// Same face lookup as GetCharIcon, but keyed on the prefab name.
			string strCharIcon = strPrefabsName.Substring(0, 6);
			m_sprCharEnemyUse = (Sprite)ABLoader.Load("characterlist", strCharIcon + "_face", typeof(UnityEngine.Sprite));
			
		}
		return m_sprCharEnemyUse;
	}
	
	public Sprite GetEvoCharIcon()
	{
		
		// Looked up on every call, so a missing upgrade target returns null even before any sprite
		// is cached.
		GameCharacterData gcd = HeroDataBase.CharData(UpgradeID);
		if(gcd == null)
			return null;
		if(m_sprEvoCharUse == null)
		{
			string strCharIcon = gcd.strIconName.Substring(0, 6);
			m_sprEvoCharUse = (Sprite)ABLoader.Load("characterlist", strCharIcon + "_face", typeof(UnityEngine.Sprite));
		}
		return m_sprEvoCharUse;
	}
	
	//MAT ITEMS
	public Sprite GetEvoItmIcon(int nId, int nClass)
	{
		string[] evoItmId = GetEvoItemIdFromClass(nClass);
		
		if(evoItmId == null)
			return null;
		// The strings "null" and "0" mark an empty material slot and give no icon; nId must be a
		// valid index into the class's list.
		if(evoItmId[nId] == null)
			return null;
		if(evoItmId[nId].Equals("null"))
			return null;
		if(evoItmId[nId].Equals("0"))
			return null;
		// Returns the sprite of the item that HeroDataBase.Item finds for this id.
		return HeroDataBase.Item(evoItmId[nId]).GetItemSprite();
	}
	
	public GameItemData GetEvoItm(int nId, int nClass)
	{
		string[] evoItmId = GetEvoItemIdFromClass(nClass);
		
		if(evoItmId == null)
			return null;
		if(evoItmId[nId] == null)
			return null;
		if(evoItmId[nId].Equals("null"))
			return null;
		if(evoItmId[nId].Equals("0"))
			return null;
		return HeroDataBase.Item(evoItmId[nId]);
	}
	
	/// <summary>
	/// Returns distinct material ids in order of first appearance; e.g. ids {"a","b","a"} give
	/// ["a","b"]; the "null" and "0" markers are kept like any other id.
	/// </summary>
	public System.Collections.Generic.List<string> EvoItemsType(int nClass)
	{
		string[] ids = GetEvoItemIdFromClass(nClass);
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		for(int i = 0; i < ids.Length; ++i)
		{
			if(!list.Contains(ids[i]))
				list.Add(ids[i]);
		}
		return list;
	}
	
	/// <summary>
	/// Unlike GetEvoItm, an id of "0" is returned as is; only null and "null" map to an empty
	/// string.
	/// </summary>
	public string EvoItemId(int nId, int nClass)
	{
		string[] evoItmId = GetEvoItemIdFromClass(nClass);
		
		if(evoItmId == null)
			return string.Empty;
		if(evoItmId[nId] == null)
			return string.Empty;
		if(evoItmId[nId].Equals("null"))
			return string.Empty;
		return evoItmId[nId];
	}
	
	/// <summary>
	/// Returns the raw count with no marker checks; nId must index the counts array for that class.
	/// </summary>
	public int EvoItemIdNumUse(int nId, int nClass)
	{
		int[] evoItmNum = GetEvoItemNumFromClass(nClass);
		return evoItmNum[nId];
	}
	
	/// <summary>
	/// Classes outside 0 to 5 give null.
	/// </summary>
	string[] GetEvoItemIdFromClass(int nClass)
	{
		string[] aSet = null;
		if(nClass == 0) aSet = evoItmId;
		if(nClass == 1) aSet = evoItmId_c1;
		if(nClass == 2) aSet = evoItmId_c2;
		if(nClass == 3) aSet = evoItmId_c3;
		if(nClass == 4) aSet = evoItmId_c4;
		if(nClass == 5) aSet = evoItmId_c5;
		return aSet;
	}
	
	int[] GetEvoItemNumFromClass(int nClass)
	{
		int[] aSet = null;
		if(nClass == 0) aSet = evoItmNum;
		if(nClass == 1) aSet = evoItmNum_c1;
		if(nClass == 2) aSet = evoItmNum_c2;
		if(nClass == 3) aSet = evoItmNum_c3;
		if(nClass == 4) aSet = evoItmNum_c4;
		if(nClass == 5) aSet = evoItmNum_c5;
		return aSet;
	}
	
	//ELEMENT ICON
	public Sprite GetElementIcon()
	{
		string strPath = "icon/element/elementLayoutA";
		
		// The sheet order is Dark, Earth, Fire, Light, Thunder, Water; any other element name
		// keeps index 0.
		Sprite[] sprEle = Resources.LoadAll<Sprite>(strPath);
		
		int nSprEleIndex  =0;
		if(strElement.Equals("Dark"))
			nSprEleIndex = 0;
		if(strElement.Equals("Earth"))
			nSprEleIndex = 1;
		if(strElement.Equals("Fire"))
			nSprEleIndex = 2;
		if(strElement.Equals("Light"))
			nSprEleIndex = 3;
		if(strElement.Equals("Thunder"))
			nSprEleIndex = 4;
		if(strElement.Equals("Water"))
			nSprEleIndex = 5;
		
		return sprEle[nSprEleIndex];
	}
	
	#endregion
	
	/// <summary>
	/// Scans from the top level down and keeps the lowest level whose EXP value is above nExp. With
	/// EXP values [100, 250, 500], nExp 120 gives 1 and nExp 600 gives 2, the last level, because
	/// no value is higher.
	/// </summary>
	public int GetLevel(int nExp)
	{
		int nLevel = chStat.Length - 1;
		for(int i=chStat.Length-1; i>-1; i--)
		{
			if(nExp < (int)chStat[i].EXP)
			{
				nLevel = i;
			}
		}
		
		return nLevel;
	}
	
	public int GetNumSkill()
	{
		return m_nNumSkill;
	}
	
	public string GetRoleTypeText()
	{
		string strRole = string.Empty;
		// Maps the raw "type1" value to one of five display categories; unknown values give an
		// empty string.
		if(strRoleType.Equals("speed") || strRoleType.Equals("evader"))
			strRole = "agility";
		else if(strRoleType.Equals("attacker") || strRoleType.Equals("magic"))
			strRole = "damage";
		else if(strRoleType.Equals("hp"))
			strRole = "hp";
		else if(strRoleType.Equals("supporter"))
			strRole = "support";
		else if(strRoleType.Equals("defender") || strRoleType.Equals("slime"))
			strRole = "defense";
		return strRole;
	}
	
	/// <summary>
	/// Levels past the table return the last entry; negative levels are not handled.
	/// </summary>
	public CharacterStat GetChStat(int nLevel)
	{
		if(nLevel >= chStat.Length)
			return chStat[chStat.Length - 1];
		
		return chStat[nLevel];
	}
	
	public CharacterStat GetChStatFromExp(int nExp)
	{
		int nLevel = GetLevel(nExp);
		return chStat[nLevel];
	}
	
	/// <summary>
	/// Skill level 1 reads index 0, and level 0 or below also reads index 0, so level 3 gives the
	/// third id. The int id becomes the string key for HeroDataBase.CharSkill. Slot numbers outside
	/// 0 to 4, or empty slots, give null.
	/// </summary>
	public GameSkill GetSkill(int nSkillId, int nLV)
	{
		int[] skillSlot = null;
		if(nSkillId == 0)
			skillSlot = skillSlot_0;
		if(nSkillId == 1)
			skillSlot = skillSlot_1;
		if(nSkillId == 2)
			skillSlot = skillSlot_2;
		if(nSkillId == 3)
			skillSlot = skillSlot_3;
		if(nSkillId == 4)
			skillSlot = skillSlot_4;
		
		if(skillSlot != null)
		{
			int index = 0;
			if(nLV > 0)
				index = nLV - 1;
			
			return HeroDataBase.CharSkill(string.Empty + skillSlot[index]);
		}
		
		return null;
	}
	
	/// <summary>
	/// Resolves all five slots at once with the same level-to-index rule, and stamps each found
	/// skill with its requested level, including 0.
	/// </summary>
	public GameSkill[] GetSkill(int nSlot1LV, int nSlot2LV, int nSlot3LV, int nSlot4LV, int nSlot5LV)
	{
		GameSkill[] gSkills = new GameSkill[5];
		gSkills[0] = gSkills[1] = gSkills[2] = gSkills[3] = gSkills[4] = null;
		
		int[] nLVs = new int[]{nSlot1LV, nSlot2LV, nSlot3LV, nSlot4LV, nSlot5LV};
		
		for(int i=0; i<5; i++)
		{
			int[] skillSlot = null;
			if(i == 0)
				skillSlot = skillSlot_0;
			if(i == 1)
				skillSlot = skillSlot_1;
			if(i == 2)
				skillSlot = skillSlot_2;
			if(i == 3)
				skillSlot = skillSlot_3;
			if(i == 4)
				skillSlot = skillSlot_4;
			
			if(skillSlot != null)
			{
				int index = 0;
				if(nLVs[i] > 0)
					index = nLVs[i] - 1;
				
				gSkills[i] = HeroDataBase.CharSkill(string.Empty + skillSlot[index]);
			}

			if(gSkills[i] != null)
			{
				gSkills[i].m_nCurrentLV = nLVs[i];
			}
		}
		
		return gSkills;
	}
	
	public GameCharacter GetGameCharacter(bool modelOnly)
	{
		return GetGameCharacter(modelOnly, 0);
	}
	
	public CharacterStat GetStatFromLV(int nLevel)
	{
		int index = nLevel;
		if(nLevel > chStat.Length - 1)
			index = chStat.Length - 1;
		return chStat[index];
	}
	
	/// <summary>
	/// The prefab is loaded from a bundle named by the lowercase prefab name, at "Character/" plus
	/// the name, and placed at the origin. The prefab must carry a GameCharacter component.
	/// </summary>
	public GameCharacter GetGameCharacter(bool modelOnly, int nLevel)
	{
		string strPath = "Character/" + strPrefabsName;
		GameObject goChar = (GameObject)ABLoader.Load(strPrefabsName.ToLower(), strPath, typeof(UnityEngine.GameObject));
		
		if(goChar == null)
		{
			return null;
		}
		
		GameObject goTemp = Object.Instantiate(goChar, Vector3.zero, Quaternion.identity);
		GameCharacter gamechar = goTemp.GetComponent<GameCharacter>();
		
		gamechar.m_bModelOnly = modelOnly;
		gamechar.SetCharacterData(this);
		// Model-only characters get the data but no stats; otherwise nLevel indexes the stat table
		// directly, with no clamping.
		if(!modelOnly)
		{
			gamechar.SetStat(chStat[nLevel]);
		}
		
		return gamechar;
	}
	
	/// <summary>
	/// strSkillList is comma separated and needs at least five integers. The first four are the
	/// levels shown for skill slots 1 to 4, and the fifth is the limit value. E.g. "3,0,1,2,5" dims
	/// the second skill image and shows "+5".
	/// </summary>
	public void DrawFeedHero(Transform tf, string strSkillList)
	{
		SpriteRenderer sprFrame = null;
		TypogenicText lblLimit = null;
		StarShow stCharShow = null;
		
		TypogenicText lblName = null;
		TypogenicText lblRole = null;
		TypogenicText lblSex = null;
		TypogenicText lblAttacktype = null;
		TypogenicText lblRace = null;
		
		
		SpriteRenderer[] imgSkills = new SpriteRenderer[4];
		TypogenicText[] lblSkillLV = new TypogenicText[4];
		
		
		// These child paths must exist under tf.
		sprFrame = tf.Find("DLG/img_icon").GetComponent<SpriteRenderer>();
		lblLimit = tf.Find("DLG/img_icon/text_limit").GetComponent<TypogenicText>();
		stCharShow = tf.Find("DLG/img_icon/star").GetComponent<StarShow>();
		
		lblName = tf.Find("DLG/text_heroname").GetComponent<TypogenicText>();
		lblRole = tf.Find("DLG/text_role").GetComponent<TypogenicText>();
		lblSex = tf.Find("DLG/text_sex").GetComponent<TypogenicText>();
		lblAttacktype = tf.Find("DLG/text_attacktype").GetComponent<TypogenicText>();
		lblRace = tf.Find("DLG/text_race").GetComponent<TypogenicText>();
		
		
		imgSkills[0] = tf.Find("DLG/skill/img_skill_1").GetComponent<SpriteRenderer>();
		imgSkills[1] = tf.Find("DLG/skill/img_skill_2").GetComponent<SpriteRenderer>();
		imgSkills[2] = tf.Find("DLG/skill/img_skill_3").GetComponent<SpriteRenderer>();
		imgSkills[3] = tf.Find("DLG/skill/img_skill_4").GetComponent<SpriteRenderer>();
		
		lblSkillLV[0] = tf.Find("DLG/skill/img_skill_1/text_lv").GetComponent<TypogenicText>();
		lblSkillLV[1] = tf.Find("DLG/skill/img_skill_2/text_lv").GetComponent<TypogenicText>();
		lblSkillLV[2] = tf.Find("DLG/skill/img_skill_3/text_lv").GetComponent<TypogenicText>();
		lblSkillLV[3] = tf.Find("DLG/skill/img_skill_4/text_lv").GetComponent<TypogenicText>();
		
		
		sprFrame.sprite = GetCharIcon();
		stCharShow.ShowStar(Stars);
		
		
		lblName.Text = Title + " : " + Alias;
		
		lblRole.Text = GameUtil.TEXT("hero_rank") + " : " + GameUtil.TEXT("rank_" + Rank.ToLower());
		lblSex.Text = GameUtil.TEXT("hero_sex") + " : " + GameUtil.TEXT(Gender);
		lblAttacktype.Text = GameUtil.TEXT("hero_attacktype") + " : " + GameUtil.TEXT(AtkType);
		lblRace.Text = GameUtil.TEXT("hero_race") + " : " + GameUtil.TEXT(Race);
		
		lblLimit.Text = string.Empty;
		
		imgSkills[0].color = GameUtil.colorEnable;
		imgSkills[1].color = GameUtil.colorEnable;
		imgSkills[2].color = GameUtil.colorEnable;
		imgSkills[3].color = GameUtil.colorEnable;
		
		// Slot 0 is not shown. Each image uses the level-1 skill of slots 1 to 4, so those slots
		// must have skills.
		imgSkills[0].sprite = GetSkill(1, 1).GetSprite(0);
		imgSkills[1].sprite = GetSkill(2, 1).GetSprite(1);
		imgSkills[2].sprite = GetSkill(3, 1).GetSprite(2);
		imgSkills[3].sprite = GetSkill(4, 1).GetSprite(3);
		
		char[] filter = new char[] {','};
		string[] strSkillLV = strSkillList.Split(filter);
		
		for(int i=0; i<4; i++)
		{
			// A level below 1 dims the skill image and clears its level label.
			if(int.Parse(strSkillLV[i]) < 1)
			{
				imgSkills[i].color = GameUtil.colorDisable;
				lblSkillLV[i].Text = string.Empty;
			}
			else
			{
				lblSkillLV[i].Text = GameUtil.TEXT("LV.") + " " + strSkillLV[i];
			}
		}
		
		if(int.Parse(strSkillLV[4]) > 0)
		{
			lblLimit.Text = "+" + int.Parse(strSkillLV[4]);
		}
	}
	
	/// <summary>
	/// Concatenates each level's Muskcehc bytes in level order.
	/// </summary>
	public System.Collections.Generic.List<byte> Muskcehc()
	{
		System.Collections.Generic.List<byte> dt = new System.Collections.Generic.List<byte>();
		for(int i = 0; i < chStat.Length; ++i)
		{
			if(chStat != null)
				dt.AddRange(chStat[i].Muskcehc());
		}
		
		return dt;
	}
}
