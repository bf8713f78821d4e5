/*
 * Holds one skill effect for a game: a type string (buff, debuff, cast or immediate), a special
 * value naming a status such as poison, ten stat amounts, a turn count and a percent chance. An
 * effect is filled by Load from JSON, by the "KEY:value" string constructor, or by copying another
 * effect. During play the Use methods roll Random.Range(0, 100) against the chance,
 * DecreaseTurnEffect counts turns down, and AddMoreStat stacks another effect's stats with a
 * growing divisor. SkillEffectDetailText and GetBuffText turn the same fields into long localized
 * text and short stat labels. Load and the copy methods set m_nDereaseType, which
 * IsDecreaseEveryTurn and IsDecreaseOwnTurn report.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;

public class SkillEffect {
	string m_strSkillName = string.Empty;

	string m_strEffectype = string.Empty;
	string m_strSkillDesc = string.Empty;

	/// <summary>
	/// The first special value names the status or special behaviour that the text and Use methods
	/// match on; the second and third are read as numbers through SP2I and SP3I, or as a text key
	/// and raw number for "killer".
	/// </summary>
	string m_strSpecialValue1 = string.Empty;
	string m_strSpecialValue2 = string.Empty;
	string m_strSpecialValue3 = string.Empty;
	string m_strSpecialValue4 = string.Empty;

	int m_nTurnEffect;
	/// <summary>
	/// ProcessBuffFactor adds its level bonus only when this unit is something other than "%".
	/// </summary>
	string m_strUnit="%";	//buff's unit
	ObscuredInt m_nHp;
	ObscuredInt m_nAtk;
	ObscuredInt m_nDef;
	ObscuredInt m_nMag;
	ObscuredInt m_nSpd;
	ObscuredInt m_nAcc;
	ObscuredInt m_nEvd;
	ObscuredInt m_nSpr;
	ObscuredInt m_nCri;
	ObscuredInt m_nLuck;

	internal bool m_bPassive;

	string m_strElement = "Inherite";
	/// <summary>
	/// Random.Range(0, 100) returns 0 to 99, so any chance of 100 or more always passes the rolls
	/// below; this default of 200 therefore applies to effects built by the string constructor.
	/// </summary>
	int m_nChace = 200;

	/// <summary>
	/// Leaves every field at its default; DeepCopySkillEffect fills the fields in afterwards.
	/// </summary>
	public SkillEffect(){
	}
	/// <summary>
	/// Takes comma-separated "KEY:value" entries. Each entry needs a colon, and its value goes
	/// through int.Parse, except a TYPE entry's, which names the effect type. Keys are matched by
	/// substring, so one entry can set every field whose key it contains.
	/// </summary>
	public SkillEffect(string strVal){
		
		// Example: "ATK:5,TURNEFFECT:3,TYPE:buff" sets m_nAtk to 5, m_nTurnEffect to 3 and the
		// type to "buff", while the chance stays 200 and m_nDereaseType stays 0.
		string[] skillstrs = strVal.Split (',');

		for (int i = 0; i < skillstrs.Length; i++) {
			string[] split1 = skillstrs[i].Split (':');


		    // A value that isn't a number makes int.Parse throw a FormatException; int.Parse
		    // accepts surrounding spaces, so "ATK: 5" still yields 5.
		    int nVal = skillstrs[i].Contains("TYPE") ? 0 : int.Parse(split1[1] + "");//value
	
			if(skillstrs[i].Contains("ATK")){
				m_nAtk = nVal;
			}
			if(skillstrs[i].Contains("DEF")){
				m_nDef = nVal;
			}
			if(skillstrs[i].Contains("MAG")){
				m_nMag = nVal;
			}
			if(skillstrs[i].Contains("SPIRIT")){
				m_nSpr= nVal;
			}
			if(skillstrs[i].Contains("ACC")){
				m_nAcc = nVal;
			}
			if(skillstrs[i].Contains("EVD")){
				m_nEvd = nVal;
			}
			if(skillstrs[i].Contains("CRIRATE")){
				m_nCri = nVal;
			}
			if(skillstrs[i].Contains("TURNEFFECT")){
				m_nTurnEffect = nVal;
			}
			if(skillstrs[i].Contains("TYPE")){
				m_strEffectype = (split1[1])+"";
			}
		}
	}
	/// <summary>
	/// Copies every field except m_bPassive, which stays false, and starts the copy's stacking
	/// counter at 0, so its first AddMoreStat call adds the full amounts.
	/// </summary>
	public SkillEffect(SkillEffect skill){

		m_strSkillName =skill.m_strSkillName;
		m_strEffectype =skill.m_strEffectype;
		m_strSkillDesc =skill.m_strSkillDesc;

		m_strSpecialValue1 =skill.m_strSpecialValue1;
		m_strSpecialValue2 =skill.m_strSpecialValue2;
		m_strSpecialValue3 =skill.m_strSpecialValue3;
		m_strSpecialValue4 =skill.m_strSpecialValue4;

		m_strUnit =skill.m_strUnit;
		m_strElement =skill.m_strElement;
		m_nChace = skill.m_nChace;

		m_nTurnEffect = skill.m_nTurnEffect;
		m_nHp =skill.m_nHp;
		m_nAtk = skill.m_nAtk;
		m_nDef = skill.m_nDef;
		m_nMag = skill.m_nMag;
		m_nSpd = skill.m_nSpd;
		m_nAcc = skill.m_nAcc;
		m_nEvd = skill.m_nEvd;
		m_nSpr = skill.m_nSpr;
		m_nCri = skill.m_nCri;
		m_nLuck = skill.m_nLuck;
		m_nDereaseType = skill.m_nDereaseType;
		nStatUpdatTimes = 0;
	}


	public ObscuredInt HP {
		set { m_nHp = value;}
		get { return m_nHp;}
	}
	/// <summary>
	/// Reads and writes the same field as HP.
	/// </summary>
	public ObscuredInt HPMAX {
		set { m_nHp = value;}
		get { return m_nHp;}
	}
	public ObscuredInt ATK {
		set { m_nAtk = value;}
		get { return m_nAtk;}
	}
	public ObscuredInt DEF {
		set { m_nDef = value;}
		get { return m_nDef;}
	}
	public ObscuredInt MAG {
		set { m_nMag = value;}
		get { return m_nMag;}
	}
	public ObscuredInt ACC {
		set { m_nAcc = value;}
		get { return m_nAcc;}
	}
	public ObscuredInt EVD {
		set { m_nEvd = value;}
		get { return m_nEvd;}
	}
	public ObscuredInt SPEED {
		set { m_nSpd = value;}
		get { return m_nSpd;}
	}
	public ObscuredInt SPIRIT {
		set { m_nSpr = value;}
		get { return m_nSpr;}
	}
	public ObscuredInt LUCK {
		set { m_nLuck = value;}
		get { return m_nLuck;}
	}
	public ObscuredInt CRIRATE {
		set { m_nCri = value;}
		get { return m_nCri;}
	}
	public ObscuredInt CHANCE {
		set { m_nChace = value;}
		// Chance and turn count are plain ints, so the getters wrap them in a new ObscuredInt and
		// the setters convert back implicitly.
		get { return new ObscuredInt (m_nChace);}
	}
	public ObscuredInt TURNEFFECT {
		set { m_nTurnEffect = value;}
		get { return new ObscuredInt (m_nTurnEffect);}
	}
	public ObscuredString UNIT {
		set { m_strUnit = value;}
		get { return (ObscuredString)m_strUnit;}
	}
	public ObscuredString SKILLTYPE {
		set { m_strEffectype= value;}
		get { return (ObscuredString)m_strEffectype;}
	}
	public ObscuredString SP1
	{
		get { return new ObscuredString(m_strSpecialValue1);}
	}
	public ObscuredString SP2
	{
		get { return new ObscuredString(m_strSpecialValue2);}
	}
	public ObscuredString SP3
	{
		get { return new ObscuredString(m_strSpecialValue3);}
	}
	/// <summary>
	/// TryParse leaves 0 when parsing fails, so "5" gives 5 while an empty or non-numeric value
	/// gives 0.
	/// </summary>
	public ObscuredInt SP2I
	{
		get { 
			int nV = 0;
			int.TryParse(m_strSpecialValue2,out nV);
			return new ObscuredInt(nV);}
	}
	public ObscuredInt SP3I
	{
		get { 
			int nV = 0;
			int.TryParse(m_strSpecialValue3,out nV);
			return new ObscuredInt(nV);}
	}
	public string Name {
		get { return m_strSkillName;}
	}
	//skill decrese ,old = per solder's turb , new is per turn not solder
	int m_nDereaseType;
	/// <summary>
	/// Counts AddMoreStat calls on this object and sets that method's divisor.
	/// </summary>
	int nStatUpdatTimes;	//for multi tyme

	/// <summary>
	/// m_nDereaseType starts at 0 and is changed only by Load, DeepCopySkillEffect and the copy
	/// constructor; 0 selects this method and 1 selects IsDecreaseOwnTurn.
	/// </summary>
	internal bool IsDecreaseEveryTurn(){
		return (m_nDereaseType == 0);
	}
	internal bool IsDecreaseOwnTurn(){
		return (m_nDereaseType == 1);
	}

	//detail in skill's list
	public string SkillEffectDetailText(bool bShowTurn = true){
		// Builds the text in three stages: a stat list for a buff or debuff without a special
		// value, a localized sentence chosen by the special value, and a turn suffix. "%d"
		// placeholders are filled in between the last two stages.
		string strDesc = string.Empty;

		string strStat = string.Empty;
		bool bStat = false;
		if(m_strEffectype.Equals("buff")){
			
			if(m_strSpecialValue1.Equals(string.Empty) ){
				strStat = GameUtil.TEXT("Increase stat");
				strDesc += strStat + " ";
				bStat =true;
			}
		}
		else if (m_strEffectype.Equals("debuff")){
			if(m_strSpecialValue1.Equals(string.Empty) ){
				strStat = GameUtil.TEXT("Decrease stat");
				strDesc += strStat + " ";
				bStat =true;
			}
		}
		// Only positive stats are listed, and only the HP line carries the unit suffix.
		if(bStat){

			if(HP > 0){
				strDesc += GameUtil.TEXT("heroes_detail_status_hpmax")+" : "+HP+ m_strUnit +" ";
			}


			if(ATK > 0){
				strDesc += GameUtil.TEXT("heroes_detail_status_atk")+" : "+ATK+ " ";

			}
			if(DEF > 0){
				strDesc += GameUtil.TEXT("heroes_detail_status_def")+" : "+DEF+ " ";

			}
			if(MAG > 0){
				strDesc += GameUtil.TEXT("heroes_detail_status_mag")+" : "+MAG+ " ";
			}
			if(SPEED > 0){
				strDesc += GameUtil.TEXT("heroes_detail_status_spd")+" : "+SPEED+ " ";
			}
			if(ACC > 0){
				strDesc += GameUtil.TEXT("heroes_detail_status_acc")+" : "+ACC+ " ";
			}
			if(EVD > 0){
				strDesc += GameUtil.TEXT("heroes_detail_status_evd")+" : "+EVD+ " ";
			}
			if(SPIRIT > 0){
				strDesc += GameUtil.TEXT("heroes_detail_status_spr")+" : "+SPIRIT+ " ";                                                                                                                                                       
			}
			if(CRIRATE > 0){
				strDesc += GameUtil.TEXT("heroes_detail_status_cri")+" : "+CRIRATE+ " ";

			}

			if(LUCK > 0){
				strDesc += GameUtil.TEXT("heroes_detail_status_hpmax")+" : "+LUCK+ " ";
			}
			if( !m_strSpecialValue1.Equals(string.Empty)){
				strDesc += "\n";
			}
		}
		if(m_strSpecialValue1.Equals("burn")){
			strDesc +=GameUtil.TEXT("burn_detail");
		}
		if(m_strSpecialValue1.Equals("freeze")){
			strDesc +=GameUtil.TEXT("freeze_detail");

		}if(m_strSpecialValue1.Equals("shock")){
			strDesc +=GameUtil.TEXT("shock_detail");
			
		}
		if(m_strSpecialValue1.Equals("godeyes")){
			strDesc +=GameUtil.TEXT("godeyes_detail");
			
		}
		if(m_strSpecialValue1.Equals("sleep")){
			strDesc +=GameUtil.TEXT("sleep_detail");
			
		}
		if(m_strSpecialValue1.Equals("stun")){
			strDesc +=GameUtil.TEXT("stun_detail");
			
		}if(m_strSpecialValue1.Equals("curse")){
			strDesc +=GameUtil.TEXT("curse_detail");
			
		}
		if(m_strSpecialValue1.Equals("poison")){
			strDesc +=GameUtil.TEXT("poison_detail");
			
		}
		if(m_strSpecialValue1.Equals("silent")){
			strDesc +=GameUtil.TEXT("silent_detail");
		}
		if(m_strSpecialValue1.Equals("drain")){
			strDesc +=GameUtil.TEXT("drain_detail", HP);
		}
		if(m_strSpecialValue1.Equals("all_drain")){
			strDesc +=GameUtil.TEXT("all_drain_detail", HP);
		}
		if(m_strSpecialValue1.Equals("double edge")){
			strDesc +=GameUtil.TEXT("double_edge_detail");
		}
		if(m_strSpecialValue1.Equals("clear")){
			strDesc +=GameUtil.TEXT("clear_detail");
		}
		if(m_strSpecialValue1.Equals("reset_skill_cooldown")){
			strDesc +=GameUtil.TEXT("reset_skill_cooldown_detail");
		}
		if(m_strSpecialValue1.Equals("swap_hp")){
			strDesc +=GameUtil.TEXT("swap_hp_detail");
		}
		if(m_strSpecialValue1.Equals("piercing def")){
			strDesc +=GameUtil.TEXT("piercing_def_detail");
			// "%d2" is replaced here with the second special value, before the general "%d"
			// replacement further down; otherwise that later replacement would turn "%d2" into the
			// chance followed by "2". Example: SP2 "50" and chance 30 give "50", not "302".
			strDesc = strDesc.Replace("%d2", string.Empty+SP2I);
		}
		if(m_strSpecialValue1.Equals("piercing spr")){
			strDesc +=GameUtil.TEXT("piercing_spr_detail");
			strDesc = strDesc.Replace("%d2", string.Empty+SP2I);
		}
		if(m_strSpecialValue1.Equals("piercing all")){
			strDesc +=GameUtil.TEXT("piercing_all_detail");
			strDesc = strDesc.Replace("%d2", string.Empty+SP2I);
		}
		if(m_strSpecialValue1.Equals("reflect")){
			strDesc +=GameUtil.TEXT("reflect_detail");
			strDesc = strDesc.Replace("%d2", string.Empty+SP2I);
		}
		if(m_strSpecialValue1.Equals("auto_reincarnation")){
			strDesc +=GameUtil.TEXT("auto_reincarnation_detail");
			strDesc = strDesc.Replace("%d2", string.Empty+SP2I);
		}
		if(m_strSpecialValue1.Equals("provoke")){
			strDesc +=GameUtil.TEXT("provoke_detail", SP2I);
		}
		if(m_strSpecialValue1.Equals("magic to atk")){
			strDesc +=GameUtil.TEXT("magic_to_atkdetail", SP2I);
		}
		if(m_strSpecialValue1.Equals("atk to magic")){
			strDesc +=GameUtil.TEXT("atk_to_magic_detail", SP2I);
		}
		if(m_strSpecialValue1.Equals("def to atk")){
			strDesc +=GameUtil.TEXT("def_to_atkdetail", SP2I);
		}
		if(m_strSpecialValue1.Equals("def to magic")){
			strDesc +=GameUtil.TEXT("def_to_magic_detail", SP2I);
		}
		if(m_strSpecialValue1.Equals("atk with magic")){
			strDesc +=GameUtil.TEXT("atk_with_magic_detail");
		}
		if(m_strSpecialValue1.Equals("killer")){
			
			// The killer text takes the localized form of the second special value for "%s" and
			// the raw third special value for "%d", so the later chance replacement finds no "%d"
			// left.
			string strKiler=GameUtil.TEXT("killer_detail");

			string strV =GameUtil.TEXT(m_strSpecialValue2);
			strKiler= strKiler.Replace("%s", strV);
			strKiler = strKiler.Replace("%d", m_strSpecialValue3);
			
			strDesc +=strKiler;
		}
		if(m_strSpecialValue1.Equals("counter")){
			strDesc +=GameUtil.TEXT("counter_detail");
		}
		if(m_strSpecialValue1.Equals("hiding")){
			strDesc +=GameUtil.TEXT("hiding_detail");
		}
		if(m_strSpecialValue1.Equals("immunity")){
			
			// Clients at api_version 2 or higher get the variant that shows the second special
			// value as a number.
			if(GameVersion.version.api_version>=2){
				strDesc +=GameUtil.TEXT("immunity_detail_p", SP2I);
			}else{
           		strDesc +=GameUtil.TEXT("immunity_detail");
			}
		}
		if(m_strSpecialValue1.Equals("refute")){
			strDesc +=GameUtil.TEXT("refute_detail");
		}
		if(m_strSpecialValue1.Equals("guard")){
			strDesc +=GameUtil.TEXT("guard_detail");
		}
		if(m_strSpecialValue1.Equals("regeneration")){
			strDesc +=GameUtil.TEXT("regeneration_detail", m_nHp);
		}
		if(m_strSpecialValue1.Equals("resurrect")){
			strDesc +=GameUtil.TEXT("resurrect_detail");
		}
		if(m_strSpecialValue1.Equals("auto resurrect")){
			strDesc +=GameUtil.TEXT("auto_resurrect_detail");
		}
		// Any "%d" still in the text becomes the chance, but only when a special value is set.
		if(!m_strSpecialValue1.Equals(string.Empty)){
			strDesc = strDesc.Replace("%d", string.Empty+m_nChace);
		}

		// A turn count of 999 or more is shown as permanent even when bShowTurn is false; smaller
		// positive counts are shown only when bShowTurn is true.
		if(m_nTurnEffect>=999){
			strDesc += " "+GameUtil.TEXT("effect_turn_alway");
		}else if(m_nTurnEffect>0 && bShowTurn){
			strDesc += " "+GameUtil.TEXT("effect_turn_turns", m_nTurnEffect);
		}

		return strDesc;
	}
	//calulate effect point bonus
	public void ProcessBuffFactor(int nLevel, bool bUlti, bool bGroup){
		// Only ATK, DEF, MAG, SPEED, ACC, EVD and SPIRIT get the bonus, and each only when it is
		// positive; HP, CRIRATE and LUCK are left unchanged.
		if(!m_strUnit.Equals("%"))
		{
		if(ATK>0){
				m_nAtk = (ObscuredInt)FactorCalulate(m_nAtk, nLevel, bUlti, bGroup);
		}
		if(DEF>0){
			m_nDef = (ObscuredInt)FactorCalulate(m_nDef, nLevel, bUlti, bGroup);
		}
		if(MAG>0){
				m_nMag = (ObscuredInt)FactorCalulate(m_nMag, nLevel, bUlti, bGroup);
		}
		if(SPEED>0){
				// Speed gets 10 added before the level bonus. Example: speed 5, level 30, not
				// ultimate, group gives 5 + 10 + 10 = 25.
				m_nSpd = (ObscuredInt)FactorCalulate(m_nSpd+10, nLevel, bUlti, bGroup);
		}
		if(ACC>0){
				m_nAcc = (ObscuredInt)FactorCalulate(m_nAcc, nLevel, bUlti, bGroup);
		}
		if(EVD>0){
				m_nEvd = (ObscuredInt)FactorCalulate(m_nEvd, nLevel, bUlti, bGroup);
		}
		if(SPIRIT>0){
				m_nSpr = (ObscuredInt)FactorCalulate(m_nSpr, nLevel, bUlti, bGroup);
		}
		}

	}

	/// <summary>
	/// Returns nPoint plus nLevel divided by 2 for a non-ultimate and by 1.5 for a group,
	/// truncated. Example: level 30, non-ultimate, group gives 30 / 2 / 1.5 = 10 extra; ultimate
	/// and single gives 30 extra.
	/// </summary>
	private int FactorCalulate(int nPoint, int nLevel, bool bUlti, bool bGroup){
		float fUlti = 1.0f;
		float fGroup = 1.0f;
		if(!bUlti){
			fUlti = 2.0f;
		}
		if(bGroup){
			fGroup = 1.5f;
		}
		return nPoint + (int)(nLevel / fUlti / fGroup);
	}

	//skill point calculation
	public void AddMoreStat(SkillEffect skill){
		// Each call adds less than the one before: the first adds the full amounts, the second
		// half, the third a third, with integer division truncating. Example: ATK 10 stacked three
		// times adds 10, then 5, then 3.
		int nDevide = nStatUpdatTimes + 1;

		m_nHp += (skill.m_nHp/nDevide);
		m_nAtk += (skill.m_nAtk/nDevide);
		m_nDef += (skill.m_nDef/nDevide);
		m_nMag += (skill.m_nMag/nDevide);
		m_nSpd += (skill.m_nSpd/nDevide);
		m_nAcc += (skill.m_nAcc/nDevide);
		m_nEvd += (skill.m_nEvd/nDevide);
		m_nSpr += (skill.m_nSpr/nDevide);
		m_nCri += (skill.m_nCri/nDevide);
		m_nLuck += (skill.m_nLuck/nDevide);

		// The turn count is replaced, not added, so the last effect stacked sets the duration.
		m_nTurnEffect = skill.m_nTurnEffect;
		
		nStatUpdatTimes++;
	}
	public bool IsCast(){
		return m_strEffectype.Equals("cast");
	}
	public bool IsBuff(){
		return m_strEffectype.Equals("buff");
	}
	public bool IsDebuff(){
		return m_strEffectype.Equals("debuff");
	}

	public bool IsImmediate(){
		return m_strEffectype.Equals("immediate");
	}
	public bool UseCastEffect(){
		// The chance works as a percent. A chance of 30 passes on rolls 0 to 29, a chance of 100
		// or more always passes, and a chance of 0 or less never does.
		if(IsCast() && Random.Range(0, 100) < m_nChace){
			return true;
		}
		return false;
	}
	public bool UseDebuffEffect(){
		if(IsDebuff() && Random.Range(0, 100) < m_nChace){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns the turn count on success and 0 on failure, so an effect with zero turns cannot be
	/// told apart from a failed roll.
	/// </summary>
	public int UseCastEffect(string strEffect){
		if(IsCast() && m_strSpecialValue1.Equals(strEffect) && Random.Range(0, 100) < m_nChace){
			return m_nTurnEffect;
		}
		return 0;
	}
	public bool UseImidiateEffect(string strEffect){
		// The type and special value are checked before Random.Range is called, so no roll is made
		// for a non-matching effect.
		if(IsImmediate() && m_strSpecialValue1.Equals(strEffect) && Random.Range(0, 100) < m_nChace){
			return true;
		}
		return false;
	}
	public bool IsSameSP_1Value(SkillEffect skCheck){
		return m_strSpecialValue1.Equals(skCheck.m_strSpecialValue1);
	}
	public bool IsSP_1Value(string sprVal){
		return m_strSpecialValue1.Equals(sprVal);
	}
	public bool IsStatus(string strSt){
		if(m_strSpecialValue1.Equals(strSt)){
			return true;
		}
		return false;
	}
	public bool IsPoison(){
		if(m_strSpecialValue1.Equals("poison")){
			return true;
		}
		return false;
	}
	//bonus_money
	public bool IsBonusMoney(){
		if(m_strSpecialValue1.Equals("bonus_money")){
			return true;
		}
		return false;
	}
	/// <summary>
	/// The HP label is decided before the type branch: regeneration shows "HP REGEN", otherwise any
	/// positive HP adds "HPMAX+" whatever the type. The buff branch therefore has no HP check of
	/// its own.
	/// </summary>
	public string GetBuffText(){
		string strState = string.Empty;
		if(!IsSP_1Value("regeneration")){
			if(HP >0){
				strState += "HPMAX+\n";
			}
		}else{
			strState += "HP REGEN\n";
		}
		if(IsSP_1Value("godeyes")){
			strState += "GODEYES\n";
		}
		// Labels are listed one per line in a fixed order, and each stat appears only when it is
		// positive.
		if(m_strEffectype.Equals("debuff")){
			if(HP >0){
				strState += "HPMAX-\n";
			}
			if(ATK > 0){
				strState += "ATK-\n";
			}
			if(DEF > 0){
				strState += "DEF-\n";
			}
			if(MAG > 0){
				strState += "MAG-\n";
			}
			if(SPEED > 0){
				strState += "SPD-\n";
			}
			if(ACC > 0){
				strState += "ACC-\n";
			}
			if(EVD > 0){
				strState += "EVD-\n";
			}
			if(SPIRIT > 0){
				strState += "SPIRIT-\n";
			}
			if(CRIRATE > 0){
				strState += "CRI-\n";
			}
			if(LUCK > 0){
				strState += "LUCK-\n";
			}

		}
		else if(m_strEffectype.Equals("buff")){
			
			if(ATK > 0){
				strState += "ATK+\n";
			}
			if(DEF > 0){
				strState += "DEF+\n";
			}
			if(MAG > 0){
				strState += "MAG+\n";
			}
			if(SPEED > 0){
				strState += "SPD+\n";
			}
			if(ACC > 0){
				strState += "ACC+\n";
			}
			if(EVD > 0){
				strState += "EVD+\n";
			}
			if(SPIRIT > 0){
				strState += "SPIRIT+\n";
			}
			if(CRIRATE > 0){
				strState += "CRI+\n";
			}
			if(LUCK > 0){
				strState += "LUCK+\n";
			}
		}
		return strState;
	}

	/// <summary>
	/// Every key listed here is read, and each numeric key must parse as an int, or int.Parse
	/// throws.
	/// </summary>
	public void Load(JsonData jsUse)
	{
		m_strSkillName = jsUse["name"].ToString();
		m_strEffectype = jsUse["skilleffect_type"].ToString(); 

		m_strSpecialValue1 = jsUse["sp_v1"].ToString();
		m_strSpecialValue2 = jsUse["sp_v2"].ToString(); //5
		m_strSpecialValue3 = jsUse["sp_v3"].ToString();	
		m_strSpecialValue4 = jsUse["sp_v4"].ToString();	

		m_strUnit = jsUse["unit"].ToString(); //%
		m_strElement = jsUse["element"].ToString(); //light

		m_nTurnEffect = int.Parse(jsUse["turns"].ToString());//6
		m_nChace = int.Parse(jsUse["chance"].ToString());
		m_nHp = int.Parse(jsUse["hp"].ToString());
		m_nAtk = int.Parse(jsUse["atk"].ToString());
		m_nDef = int.Parse(jsUse["def"].ToString());
		m_nMag = int.Parse(jsUse["mag"].ToString());
		m_nSpd = int.Parse(jsUse["spd"].ToString());
		m_nAcc = int.Parse(jsUse["acc"].ToString());
		m_nEvd = int.Parse(jsUse["evd"].ToString());
		m_nSpr = int.Parse(jsUse["spr"].ToString());
		m_nCri = int.Parse(jsUse["cri"].ToString());
		m_nLuck = int.Parse(jsUse["luck"].ToString());

		// Listed types select own-turn countdown. The poison-like statuses checked next override
		// this with every-turn countdown, so a debuff carrying poison ends with 0. Any other type
		// keeps whatever value the field already held.
		if(m_strEffectype.Equals("buff") || m_strEffectype.Equals("debuff") || 
			m_strEffectype.Equals("immediate") || m_strEffectype.Equals("cast") ){
			m_nDereaseType = 1;
		}
		if(m_strSpecialValue1.Equals("poison") || m_strSpecialValue1.Equals("curse") || 
			m_strSpecialValue1.Equals("burn") || m_strSpecialValue1.Equals("freeze") ||
			m_strSpecialValue1.Equals("shock") ){
			m_nDereaseType = 0;
		}

	}

	//decrese turn 
	public bool DecreaseTurnEffect(){
		// Passive effects always report as still active and never lose turns. Otherwise an effect
		// with 1 turn left drops to 0 and returns false. Counts of 999 or more also count down
		// here.
		if(m_bPassive)
			return true;
		m_nTurnEffect--;
		if(m_nTurnEffect <= 0){
			return false;
		}
		return true;
	}


	public void FirstAdd(){
	}
	/// <summary>
	/// Writes the ten stats through GameUtil.AddByte in a fixed order, HP first and LUCK last, then
	/// the ASCII bytes of the type, SP1 and SP2 joined together. Encoding.ASCII turns any non-ASCII
	/// character into '?'. Anything comparing these lists relies on this order.
	/// </summary>
	public List<byte> Muskcehc(){
						List<byte> listByte = new List<byte>();
		string strSkill = (string)SKILLTYPE + (string)SP1+(string)SP2;

		byte[] bySk = System.Text.Encoding.ASCII.GetBytes(strSkill);

		GameUtil.AddByte(listByte, m_nHp);
		GameUtil.AddByte(listByte, m_nAtk);
		GameUtil.AddByte(listByte, m_nDef);
		GameUtil.AddByte(listByte, m_nMag);
		GameUtil.AddByte(listByte, m_nSpd);
		GameUtil.AddByte(listByte, m_nAcc);
		GameUtil.AddByte(listByte, m_nEvd);
		GameUtil.AddByte(listByte, m_nSpr);
		GameUtil.AddByte(listByte, m_nCri);
		GameUtil.AddByte(listByte, m_nLuck);

		listByte.AddRange(bySk);
		return listByte;
	}

	/// <summary>
	/// Unlike the copy constructor, this copy leaves out the description, works out the countdown
	/// type again from the type and special value instead of copying it, and keeps the stacking
	/// counter at its default of 0.
	/// </summary>
	public SkillEffect DeepCopySkillEffect(){
		SkillEffect skEffect = new SkillEffect();

		skEffect.m_strSkillName = m_strSkillName;
		skEffect.m_strEffectype = m_strEffectype;

		skEffect.m_strSpecialValue1 = m_strSpecialValue1;
		skEffect.m_strSpecialValue2 = m_strSpecialValue2;
		skEffect.m_strSpecialValue3 = m_strSpecialValue3;
		skEffect.m_strSpecialValue4 = m_strSpecialValue4;

		skEffect.m_strUnit = m_strUnit;
		skEffect.m_strElement = m_strElement;

		skEffect.m_nTurnEffect = m_nTurnEffect;
		skEffect.m_nChace = m_nChace;
		skEffect.m_nHp = m_nHp;
		skEffect.m_nAtk = m_nAtk;
		skEffect.m_nDef = m_nDef;
		skEffect.m_nMag = m_nMag;
		skEffect.m_nSpd = m_nSpd;
		skEffect.m_nAcc = m_nAcc;
		skEffect.m_nEvd = m_nEvd;
		skEffect.m_nSpr = m_nSpr;
		skEffect.m_nCri = m_nCri;
		skEffect.m_nLuck = m_nLuck;

		if(m_strEffectype.Equals("buff") || m_strEffectype.Equals("debuff") || 
			m_strEffectype.Equals("immediate") || m_strEffectype.Equals("cast") ){
			skEffect.m_nDereaseType = 1;
		}
		if(m_strSpecialValue1.Equals("poison") || m_strSpecialValue1.Equals("curse") || 
			m_strSpecialValue1.Equals("burn") || m_strSpecialValue1.Equals("freeze") ||
			m_strSpecialValue1.Equals("shock") ){
			skEffect.m_nDereaseType = 0;
		}
		return skEffect;
	}

}
