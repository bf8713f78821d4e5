/*
 * Holds one battle character's base stats, HP and the lists of active and attack-carried skill
 * effects, and turns them into combat results. Base stats are set by Init, LoadStat or the copy
 * constructor. Totals are then built on demand as base plus equipment plus buffs (GetAll*).
 * Damage, the damage-over-time methods and the heals read those totals and the owner's arcane card
 * and item sets, then change HP through HpDamage or direct clamping. ProcessTurn and SpeedToTick
 * drive the turn countdown, and DecreaseSkillEffect ages the effects; ResetSkillEffectForAttack
 * must run before anything adds to the attack-effect list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using UnityEngine;

public class CharacterStat
{
	/// <summary>
	/// Owner whose arcane card, item sets, race, name and hiding flag feed the calculations. Only
	/// SpeedToTick and printBuff check it for null; the other methods that read it expect it to be
	/// set.
	/// </summary>
	internal GameCharacter m_owner;

	private ObscuredInt m_nHpMax;

	private ObscuredInt m_nSpMax;

	private ObscuredInt m_nAtk;

	private ObscuredInt m_nDef;

	private ObscuredInt m_nMag;

	private ObscuredInt m_nSpirit;

	private ObscuredInt m_nAcc;

	private ObscuredInt m_nEvade;

	private ObscuredInt m_nSpeed;

	private ObscuredInt m_nExp;

	private ObscuredInt m_nExpDrop;

	private ObscuredInt m_nLuck;

	private ObscuredInt m_nCriticalRate;

	/// <summary>
	/// Countdown of ticks until this character acts; ProcessTurn lowers it by one per call and
	/// reloads it from SpeedToTick when it reaches 0.
	/// </summary>
	public int m_nTurnPoint;

	private int m_TurnRelateEffect;

	internal int m_TurnRelateEffectCal;

	/// <summary>
	/// When set, CanGuard skips its flat 10% guard roll, and Damage instead scales damage by 0.4 to
	/// 0.7 unless a guard already happened.
	/// </summary>
	internal bool m_bCommandGuard;

	/// <summary>
	/// Percentage of total max HP that HpDamage will not let HP fall below; 0 or less means no
	/// floor. CursedHurt also skips its kill when this is above 0.
	/// </summary>
	public ObscuredInt m_Immortal = 0;

	private ObscuredInt m_nHp;

	/// <summary>
	/// Kept equal to m_nHp by the constructors, Init, LoadStat, HpDamage and CursedHurt rather than
	/// tracked on its own.
	/// </summary>
	private int m_nSp;

	/// <summary>
	/// Effects currently on this character (buffs, debuffs, statuses, passives). Stays null after
	/// the parameterless constructor until Init or LoadStat runs, and several methods index it
	/// without a null check.
	/// </summary>
	private ArrayList m_arrSkillEffect;

	/// <summary>
	/// Effects carried by this character's attacks and applied to targets in
	/// ProcessAttackerSkillEffect. Created only by ResetSkillEffectForAttack.
	/// </summary>
	private ArrayList m_arrSkillEffectForAttack;

	/// <summary>
	/// Equipped item slots summed by AllEquipStat; cleared by Revive.
	/// </summary>
	private ArrayList m_arrEquipment;

	private int m_nTotalStartATK;

	private int m_nTotalStartMag;

	private int m_nDebuffPerAttack = 1;

	internal int m_nHeroLV;

	private bool m_bGuard;

	/// <summary>
	/// Set by ProcessAttackerSkillEffect when immunity blocked a cast effect, and cleared at the
	/// start of each Damage call.
	/// </summary>
	internal bool m_bImmuteActive;

	/// <summary>
	/// Factor GetAllHPMAX applies to the summed max HP before truncating, so 1 leaves it unchanged.
	/// </summary>
	internal float m_fHpMaxMultiply = 1f;

	/// <summary>
	/// Scratch list that ProcessAttackerSkillEffect clears and refills on every call, so the method
	/// is not reentrant.
	/// </summary>
	private ArrayList arrListSkillAttacker = new ArrayList();

	/// <summary>
	/// Multiplier on outgoing damage in Damage. Init and LoadStat set it to 1, the copy constructor
	/// copies it, and the parameterless constructor leaves it at 0.
	/// </summary>
	public float m_fBurst { get; set; }

	public ObscuredInt HP
	{
		get
		{
			return m_nHp;
		}
	}

	public ObscuredInt HPMAX
	{
		get
		{
			return m_nHpMax;
		}
	}

	public ObscuredInt ATK
	{
		get
		{
			return m_nAtk;
		}
	}

	public ObscuredInt DEF
	{
		get
		{
			return m_nDef;
		}
	}

	public ObscuredInt MAG
	{
		get
		{
			return m_nMag;
		}
	}

	public ObscuredInt SPIRIT
	{
		get
		{
			return m_nSpirit;
		}
	}

	public ObscuredInt ACC
	{
		get
		{
			return m_nAcc;
		}
	}

	public ObscuredInt EVD
	{
		get
		{
			return m_nEvade;
		}
	}

	public ObscuredInt SPEED
	{
		get
		{
			return m_nSpeed;
		}
	}

	public ObscuredInt LUCK
	{
		get
		{
			return m_nLuck;
		}
	}

	public ObscuredInt EXP
	{
		get
		{
			return m_nExp;
		}
	}

	public ObscuredInt EXPDROP
	{
		get
		{
			return m_nExpDrop;
		}
	}

	public ObscuredInt CRIRATE
	{
		get
		{
			return m_nCriticalRate;
		}
	}

	public int TurnRelateEffect
	{
		get
		{
			return m_TurnRelateEffect;
		}
		set
		{
			m_TurnRelateEffect = value;
		}
	}

	/// <summary>
	/// Leaves every list null; Init or LoadStat must run before methods that read m_arrSkillEffect
	/// without a null check.
	/// </summary>
	public CharacterStat()
	{
	}

	/// <summary>
	/// Copies only the base stats and burst. Skill effects, equipment, owner and the attack list
	/// are not copied, so the new object starts with empty effect and equipment lists and a null
	/// attack list.
	/// </summary>
	public CharacterStat(CharacterStat ch)
	{
		m_arrSkillEffect = new ArrayList();
		m_arrEquipment = new ArrayList();
		m_fBurst = ch.m_fBurst;
		m_nHpMax = ch.m_nHpMax;
		m_nSpMax = ch.m_nSpMax;
		m_nAtk = ch.m_nAtk;
		m_nDef = ch.m_nDef;
		m_nAcc = ch.m_nAcc;
		m_nEvade = ch.m_nEvade;
		m_nSpeed = ch.m_nSpeed;
		m_nMag = ch.m_nMag;
		m_nSpirit = ch.m_nSpirit;
		m_nLuck = ch.m_nLuck;
		m_nExp = ch.m_nExp;
		m_nExpDrop = ch.m_nExpDrop;
		m_nCriticalRate = ch.m_nCriticalRate;
		// Starts at full base HP; equipment and buffs are not counted because the lists are still
		// empty.
		m_nHp = m_nHpMax;
		m_nSp = m_nHp;
		// m_owner is still null here, so SpeedToTick returns the tick count without arcane-card or
		// item-set speed rates.
		m_nTurnPoint = SpeedToTick();
	}

	public CharacterStat(JsonData js)
	{
		LoadStat(js);
	}

	/// <summary>
	/// Returns a new array, so changing its order does not touch the lists, though the SkillEffect
	/// objects are shared. With bIncludeAtk the attack list must already exist.
	/// </summary>
	public SkillEffect[] GetSkillEffect(bool bIncludeAtk = false)
	{
		SkillEffect[] result;
		if (bIncludeAtk)
		{
			ArrayList arrayList = new ArrayList(m_arrSkillEffect);
			arrayList.AddRange(m_arrSkillEffectForAttack);
			result = arrayList.ToArray(typeof(SkillEffect)) as SkillEffect[];
		}
		else
		{
			result = m_arrSkillEffect.ToArray(typeof(SkillEffect)) as SkillEffect[];
		}
		return result;
	}

	public int NumSkillEffect()
	{
		if (m_arrSkillEffect == null)
		{
			return 0;
		}
		return m_arrSkillEffect.Count;
	}

	/// <summary>
	/// Counts removable positive effects: buffs or "hiding" that are not passive and have under 999
	/// turns. This is the same test RemoveGoodBuffSkill uses to delete them.
	/// </summary>
	public int NumGoodSkillEffect()
	{
		int nCount = 0;
		int i = m_arrSkillEffect.Count - 1;
		while (i >= 0)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if ((skillEffect.IsBuff() || skillEffect.IsStatus("hiding")) && skillEffect.TURNEFFECT < 999 && !skillEffect.m_bPassive)
			{
				nCount++;
			}
			i--;
		}
		return nCount;
	}

	/// <summary>
	/// Freeze or sleep blocks a counter outright. Each "counter" effect then gets its own roll, and
	/// the first success returns true.
	/// </summary>
	public bool IsCanCounter()
	{
		if (m_arrSkillEffect != null)
		{
			int nChancePenalty = 1;
			if (IsStatus("freeze") || IsSleep())
			{
				return false;
			}
			if (IsStatus("shock"))
			{
				nChancePenalty = 30;
			}
			for (int i = 0; i < m_arrSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
				// Range(0, 100) yields 0 to 99. With CHANCE 50 and penalty 1 the test is roll <=
				// 49, which is 50 of 100 outcomes; under shock it is roll <= 20, 21 outcomes.
				if (skillEffect.IsSP_1Value("counter") && UnityEngine.Random.Range(0, 100) <= skillEffect.CHANCE - nChancePenalty)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Unlike ReflectHurt, this uses &lt;= with nChancePenalty fixed at 0, so CHANCE 0 still
	/// succeeds when the roll is 0.
	/// </summary>
	public bool IsCanReflect()
	{
		int nChancePenalty = 0;
		if (m_arrSkillEffect != null)
		{
			for (int i = 0; i < m_arrSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
				if (skillEffect.IsSP_1Value("reflect") && UnityEngine.Random.Range(0, 100) <= skillEffect.CHANCE - nChancePenalty)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Drops every effect and all equipment and reloads the turn counter, but leaves HP unchanged;
	/// callers must set HP and re-add equipment themselves.
	/// </summary>
	public void Revive()
	{
		if (m_arrSkillEffect != null)
		{
			m_arrSkillEffect.Clear();
		}
		if (m_arrEquipment != null)
		{
			m_arrEquipment.Clear();
		}
		m_arrSkillEffect = new ArrayList();
		m_arrEquipment = new ArrayList();
		m_nTurnPoint = SpeedToTick();
	}

	/// <summary>
	/// Uses the largest SP2I among "auto_reincarnation" effects as a percent of total max HP; for
	/// example 2000 max HP and 30 give 600. Returns 0 when there is no such effect.
	/// </summary>
	public int GetReviveSkillHP()
	{
		float fBestPercent = 0f;
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value("auto_reincarnation"))
			{
				float fPercent = skillEffect.SP2I;
				if (fPercent > fBestPercent)
				{
					fBestPercent = fPercent;
				}
			}
		}
		return (int)((float)((int)GetAllHPMAX() * fBestPercent) / 100f);
	}

	/// <summary>
	/// Rolls random base stats; int Range excludes its upper bound, so HP is 400 to 699. MAG and
	/// SPIRIT stay 0, and the equipment and attack lists are not created here.
	/// </summary>
	public void Init()
	{
		m_arrSkillEffect = new ArrayList();
		m_fBurst = 1f;
		this.m_nHpMax = UnityEngine.Random.Range(400, 700);
		m_nSpMax = UnityEngine.Random.Range(60, 150);
		m_nAtk = UnityEngine.Random.Range(30, 60);
		m_nDef = UnityEngine.Random.Range(40, 160);
		m_nSpeed = UnityEngine.Random.Range(15, 30);
		m_nAcc = UnityEngine.Random.Range(25, 60);
		m_nLuck = UnityEngine.Random.Range(5, 10);
		m_nEvade = UnityEngine.Random.Range(5, 10);
		m_nCriticalRate = 10;
		m_nHp = m_nHpMax;
		m_nSp = m_nHp;
		m_nTurnPoint = SpeedToTick();
	}

	/// <summary>
	/// The nine core keys are read without a presence check, while exp, drop_exp and skilleffect
	/// are optional. int.Parse throws if a value's text is not an integer.
	/// </summary>
	public void LoadStat(JsonData js)
	{
		m_arrSkillEffect = new ArrayList();
		m_arrEquipment = new ArrayList();
		m_fBurst = 1f;
		this.m_nHpMax = int.Parse(js["hp"].ToString());
		// SP max is rolled rather than read from the data.
		m_nSpMax = UnityEngine.Random.Range(60, 150);
		m_nAtk = int.Parse(js["atk"].ToString());
		m_nDef = int.Parse(js["def"].ToString());
		m_nMag = int.Parse(js["mag"].ToString());
		m_nSpirit = int.Parse(js["spr"].ToString());
		m_nAcc = int.Parse(js["acc"].ToString());
		m_nEvade = int.Parse(js["evd"].ToString());
		m_nSpeed = int.Parse(js["spd"].ToString());
		m_nLuck = int.Parse(js["luck"].ToString());
		if (GameUtil.JsonDataContainsKey(js, "exp"))
		{
			m_nExp = int.Parse(js["exp"].ToString());
		}
		if (GameUtil.JsonDataContainsKey(js, "drop_exp"))
		{
			m_nExpDrop = int.Parse(js["drop_exp"].ToString());
		}
		// Each entry becomes a fresh SkillEffect in list order; this bypasses AddBuffDebuffStat,
		// so duplicate names are kept.
		if (GameUtil.JsonDataContainsKey(js, "skilleffect"))
		{
			JsonData jsSkillEffect = js["skilleffect"];
			for (int i = 0; i < jsSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = new SkillEffect();
				skillEffect.Load(jsSkillEffect[i]);
				m_arrSkillEffect.Add(skillEffect);
			}
		}
		m_nCriticalRate = 10;
		m_nHp = m_nHpMax;
		m_nSp = m_nHp;
		m_nTurnPoint = SpeedToTick();
	}

	/// <summary>
	/// Snapshots the current total ATK and MAG, including equipment and buffs, into fields.
	/// </summary>
	internal void PrepareBaseATKMAG()
	{
		m_nTotalStartATK = GetAllAtk();
		m_nTotalStartMag = GetAllMAG();
	}

	/// <summary>
	/// Creates the list on first use and empties it afterwards. It must run before AddEquipment,
	/// AddSkillForAttack, RemoveGoodBuffSkill or GetSkillEffect(true), which use the list without a
	/// null check.
	/// </summary>
	public void ResetSkillEffectForAttack()
	{
		if (m_arrSkillEffectForAttack == null)
		{
			m_arrSkillEffectForAttack = new ArrayList();
		}
		m_arrSkillEffectForAttack.Clear();
	}

	/// <summary>
	/// Records the slot and sorts each item-skill effect. Cast and immediate effects go to the
	/// attack list as the same objects, not copies. Buffs and debuffs become passive entries at
	/// level 0 on this character. Other effects are ignored. The result is always true.
	/// </summary>
	public bool AddEquipment(ItemSlot ItmUse)
	{
		m_arrEquipment.Add(ItmUse);
		if (ItmUse.ITEM.NumSkill() > 0)
		{
			for (int i = 0; i < ItmUse.ITEM.NumSkill(); i++)
			{
				GameItemSkill gameItemSkill = ItmUse.ITEM.Skill(i);
				for (int j = 0; j < gameItemSkill.NUMSKILL; j++)
				{
					SkillEffect skillEffect = gameItemSkill.GetSkillEffect(j);
					if (skillEffect != null)
					{
						if (skillEffect.IsCast() || skillEffect.IsImmediate())
						{
							m_arrSkillEffectForAttack.Add(skillEffect);
						}
						else if (skillEffect.IsBuff() || skillEffect.IsDebuff())
						{
							AddBuffDebuffStat(skillEffect, 0, false, false, 1, true, false);
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Stores a copy so the turn multiplication does not change the caller's effect; for example 3
	/// turns with multiplier 2 stores 6.
	/// </summary>
	public void AddSkillForAttack(SkillEffect additionBuff, int nMultipleTurnEff = 1)
	{
		SkillEffect skillEffect = new SkillEffect(additionBuff);
		skillEffect.TURNEFFECT *= nMultipleTurnEff;
		m_arrSkillEffectForAttack.Add(skillEffect);
	}

	/// <summary>
	/// Rejects an effect whose Name is already present and returns false. Otherwise it stores a
	/// copy whose turns are multiplied, plus one when bCaster is set: 3 turns, multiplier 2 and
	/// caster gives 7. ProcessBuffFactor then adjusts the copy for level, ultimate and group use.
	/// </summary>
	public bool AddBuffDebuffStat(SkillEffect additionBuff, int userLevel, bool bUlti = false, bool bGroup = false, int nMultipleTurnEff = 1, bool bPassive = false, bool bCaster = false)
	{
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.Name == additionBuff.Name)
			{
				return false;
			}
		}
		SkillEffect skillEffect2 = new SkillEffect(additionBuff);
		skillEffect2.TURNEFFECT *= nMultipleTurnEff;
		if (bCaster)
		{
			skillEffect2.TURNEFFECT++;
		}
		skillEffect2.m_bPassive = bPassive;
		skillEffect2.ProcessBuffFactor(userLevel, bUlti, bGroup);
		m_arrSkillEffect.Add(skillEffect2);
		return true;
	}

	public bool IsHasBuffDebuffAlready(SkillEffect additionBuff)
	{
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.Name == additionBuff.Name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Passes a null skill, so the two-argument overload uses the attacker's ACC alone and the
	/// physical factor.
	/// </summary>
	public int GetHitRate(CharacterStat cs)
	{
		return GetHitRate(cs, null);
	}

	/// <summary>
	/// Builds a hit chance from the attacker's ACC (plus skill ACC) against this character's EVD.
	/// Magic skills (AtkTpe 1) use a 0.6 ACC factor instead of 0.45. The result can exceed 100.
	/// </summary>
	public int GetHitRate(CharacterStat cs, GameSkill gs)
	{
		float fAcc = (gs != null) ? (float)(cs.GetAllACC() + gs.ACC) : (float)cs.GetAllACC();
		float fEvd = GetAllEVD();
		float fAccFactor = 0.45f;
		if (gs != null && gs.AtkTpe == 1)
		{
			fAccFactor = 0.6f;
		}
		// The margin is taken as a percent of EVD. Example: ACC 200 and EVD 60 give 90 - 60 = 30,
		// which is 50%, so the rate is 150. ACC 100 and EVD 60 give -15, which is -25%, a
		// shortfall of 25, so the rate lands in the under-30 band at 82.
		float fMargin = fAcc * fAccFactor - fEvd;
		float fMarginPercent = fMargin / fEvd * 100f;
		float fShortfall = (0f - fMarginPercent);
		float fHitRate = 55f;
		if (fMarginPercent > 10f)
		{
			fHitRate = 100f + fMarginPercent;
		}
		else if (fMarginPercent >= 5f)
		{
			fHitRate = 100f;
		}
		else if (fMargin >= 0f)
		{
			fHitRate = 95f;
		}
		else if (fShortfall < 5f)
		{
			fHitRate = 92f;
		}
		else if (fShortfall < 10f)
		{
			fHitRate = 90f;
		}
		else if (fShortfall < 15f)
		{
			fHitRate = 88f;
		}
		else if (fShortfall < 20f)
		{
			fHitRate = 86f;
		}
		else if (fShortfall < 25f)
		{
			fHitRate = 84f;
		}
		else if (fShortfall < 30f)
		{
			fHitRate = 82f;
		}
		else if (fShortfall < 40f)
		{
			fHitRate = 80f;
		}
		else if (fShortfall < 50f)
		{
			fHitRate = 78f;
		}
		else if (fShortfall < 60f)
		{
			fHitRate = 76f;
		}
		else if (fShortfall < 70f)
		{
			fHitRate = 74f;
		}
		else
		{
			fHitRate = 65f;
		}
		// The evade rate starts at 1 and adds (rate - 1) from the arcane card and each item set;
		// the hit rate then shrinks by the excess. With a rate of 1.1, 82 becomes 73.8, truncated
		// to 73.
		ObscuredFloat fEvdRate = 1f;
		if (m_owner.m_arcaneCardUse != null)
		{
			fEvdRate = fEvdRate + (m_owner.m_arcaneCardUse.EVDRate - 1f);
		}
		if (m_owner.m_itemSetUse != null)
		{
			for (int i = 0; i < m_owner.m_itemSetUse.Count; i++)
			{
				fEvdRate = fEvdRate + (m_owner.m_itemSetUse[i].EVDRate - 1f);
			}
		}
		fHitRate += fHitRate * (1f - fEvdRate);
		return (int)fHitRate;
	}

	/// <summary>
	/// Turns a hit rate into a small bonus added to Damage's 0.77–0.88 roll: 150 gives 150 / (1000
	/// + 540) ≈ 0.097. Zero or negative input is treated as 1. Each call writes a debug log line.
	/// </summary>
	public float GetAccAtkRate(float fHitRate)
	{
		float fAccAtkRate = 0f;
		if (fHitRate <= 0f)
		{
			fHitRate = 1f;
		}
		if (fHitRate > 0f)
		{
			fAccAtkRate = fHitRate / (1000f + fHitRate * 0.4f * 9f);
		}
		Debug.Log("fAccAtkRate : " + fAccAtkRate);
		return fAccAtkRate;
	}

	/// <summary>
	/// Starts from the attacker's crit rate and adds up to 15 by tier, using a margin of half ACC
	/// (with skill ACC) over EVD. For example ACC 200 and EVD 50 give 50, which is 100%, so +15. gs
	/// must not be null.
	/// </summary>
	public int GetCrirateCal(CharacterStat cs, GameSkill gs)
	{
		float fAcc = cs.GetAllACC() + gs.ACC;
		float fEvd = GetAllEVD();
		float fMargin = fAcc * 0.5f - fEvd;
		float fMarginPercent = fMargin / fEvd * 100f;
		int nCriRate = cs.GetAllCriRate();
		if (fMarginPercent >= 100f)
		{
			nCriRate += 15;
		}
		else if (fMarginPercent >= 90f)
		{
			nCriRate += 12;
		}
		else if (fMarginPercent >= 80f)
		{
			nCriRate += 10;
		}
		else if (fMarginPercent >= 70f)
		{
			nCriRate += 7;
		}
		else if (fMarginPercent >= 60f)
		{
			nCriRate += 6;
		}
		else if (fMarginPercent >= 50f)
		{
			nCriRate += 5;
		}
		else if (fMarginPercent >= 40f)
		{
			nCriRate += 4;
		}
		else if (fMarginPercent >= 30f)
		{
			nCriRate += 3;
		}
		else if (fMarginPercent >= 20f)
		{
			nCriRate += 2;
		}
		else if (fMarginPercent >= 10f)
		{
			nCriRate++;
		}
		return nCriRate;
	}

	/// <summary>
	/// Alternative hit-rate scale with base tiers from 30 to 100. For magic skills EVD is zeroed,
	/// so the margin depends on ACC alone.
	/// </summary>
	public int GetHitRateO(CharacterStat cs, GameSkill gs)
	{
		float fAcc = cs.GetAllACC() + gs.ACC;
		float fEvd = GetAllEVD();
		if (gs.AtkTpe == 1)
		{
			fEvd = 0f;
		}
		// ACC 50 against EVD 40 gives (int)(34 - 40) + 9 = 3. Positive margins are then scaled by
		// 1.3 and truncated, so 3 stays 3 (base 50) while 4 becomes 5 (base 60).
		int nMargin = (int)(fAcc * 0.68f - fEvd) + 9;
		if (nMargin > 0)
		{
			nMargin = (int)(nMargin * 1.3f);
		}
		int nBaseRate = 0;
		int nHitRate = 0;
		if (nMargin <= 0)
		{
			nBaseRate = 30;
		}
		else if (nMargin == 1 || nMargin == 2)
		{
			nBaseRate = 40;
		}
		else if (nMargin == 3 || nMargin == 4)
		{
			nBaseRate = 50;
		}
		else if (nMargin == 5)
		{
			nBaseRate = 60;
		}
		else if (nMargin == 6)
		{
			nBaseRate = 70;
		}
		else if (nMargin == 7)
		{
			nBaseRate = 80;
		}
		else if (nMargin > 7)
		{
			nBaseRate = 100;
		}
		nHitRate = nBaseRate;
		ObscuredFloat fEvdRate = 1f;
		if (m_owner.m_arcaneCardUse != null)
		{
			fEvdRate = fEvdRate + (m_owner.m_arcaneCardUse.EVDRate - 1f);
		}
		if (m_owner.m_itemSetUse != null)
		{
			for (int i = 0; i < m_owner.m_itemSetUse.Count; i++)
			{
				fEvdRate = fEvdRate + (m_owner.m_itemSetUse[i].EVDRate - 1f);
			}
		}
		nHitRate += (int)(nHitRate * (1f - fEvdRate));
		return nHitRate;
	}

	/// <summary>
	/// Returns the longest TURNEFFECT among effects whose SP_1 matches. Each matching passive
	/// effect adds 9999, and so does each matching attack effect with 999 or more turns, so any
	/// such effect pushes the result far above real turn counts.
	/// </summary>
	public int GetTurnEffect(string strChk, bool bIncludeAtk = false)
	{
		int nMaxTurn = 0;
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value(strChk))
			{
				if (skillEffect.TURNEFFECT > nMaxTurn)
				{
					nMaxTurn = skillEffect.TURNEFFECT;
				}
				if (skillEffect.m_bPassive)
				{
					nMaxTurn += 9999;
				}
			}
		}
		if (bIncludeAtk)
		{
			for (int j = 0; j < m_arrSkillEffectForAttack.Count; j++)
			{
				SkillEffect skillEffect2 = (SkillEffect)m_arrSkillEffectForAttack[j];
				if (skillEffect2.IsSP_1Value(strChk))
				{
					if (skillEffect2.TURNEFFECT > nMaxTurn)
					{
						nMaxTurn = skillEffect2.TURNEFFECT;
					}
					if (skillEffect2.m_bPassive || skillEffect2.TURNEFFECT >= 999)
					{
						nMaxTurn += 9999;
					}
				}
			}
		}
		return nMaxTurn;
	}

	/// <summary>
	/// Slots match AllBuff: ATK, DEF, SPEED, ACC, EVD, SPIRIT, HPMAX, CRIRATE, LUCK, MAG. A
	/// positive nArrBuffUse entry looks for buffs raising that stat, a negative one for debuffs,
	/// and 0 skips the slot. The input needs at least 10 entries. Each slot keeps the longest turn
	/// count, plus 9999 per passive match.
	/// </summary>
	public int[] AllBuffTurnCount(int[] nArrBuffUse)
	{
		int[] nArrTurnCount = new int[10];
		if (m_arrSkillEffect != null)
		{
			int nSlot = 0;
			for (int i = 0; i < m_arrSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
				nSlot = 0;
				if (nArrBuffUse[nSlot] > 0)
				{
					if (skillEffect.SKILLTYPE.Equals("buff") && skillEffect.ATK > 0)
					{
						if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
						{
							nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
						}
						if (skillEffect.m_bPassive)
						{
							nArrTurnCount[nSlot] += 9999;
						}
					}
				}
				else if (nArrBuffUse[nSlot] < 0 && skillEffect.SKILLTYPE.Equals("debuff") && skillEffect.ATK > 0)
				{
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
				nSlot = 1;
				if (nArrBuffUse[nSlot] > 0)
				{
					if (skillEffect.SKILLTYPE.Equals("buff") && skillEffect.DEF > 0)
					{
						if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
						{
							nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
						}
						if (skillEffect.m_bPassive)
						{
							nArrTurnCount[nSlot] += 9999;
						}
					}
				}
				else if (nArrBuffUse[nSlot] < 0 && skillEffect.SKILLTYPE.Equals("debuff") && skillEffect.DEF > 0)
				{
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
				nSlot = 2;
				if (nArrBuffUse[nSlot] > 0)
				{
					if (skillEffect.SKILLTYPE.Equals("buff") && skillEffect.SPEED > 0)
					{
						if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
						{
							nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
						}
						if (skillEffect.m_bPassive)
						{
							nArrTurnCount[nSlot] += 9999;
						}
					}
				}
				else if (nArrBuffUse[nSlot] < 0 && skillEffect.SKILLTYPE.Equals("debuff") && skillEffect.SPEED > 0)
				{
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
				nSlot = 3;
				if (nArrBuffUse[nSlot] > 0)
				{
					if (skillEffect.SKILLTYPE.Equals("buff") && skillEffect.ACC > 0)
					{
						if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
						{
							nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
						}
						if (skillEffect.m_bPassive)
						{
							nArrTurnCount[nSlot] += 9999;
						}
					}
				}
				else if (nArrBuffUse[nSlot] < 0 && skillEffect.SKILLTYPE.Equals("debuff") && skillEffect.ACC > 0)
				{
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
				nSlot = 4;
				if (nArrBuffUse[nSlot] > 0)
				{
					if (skillEffect.SKILLTYPE.Equals("buff") && skillEffect.EVD > 0)
					{
						if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
						{
							nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
						}
						if (skillEffect.m_bPassive)
						{
							nArrTurnCount[nSlot] += 9999;
						}
					}
				}
				else if (nArrBuffUse[nSlot] < 0 && skillEffect.SKILLTYPE.Equals("debuff") && skillEffect.EVD > 0)
				{
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
				nSlot = 5;
				if (nArrBuffUse[nSlot] > 0)
				{
					if (skillEffect.SKILLTYPE.Equals("buff") && skillEffect.SPIRIT > 0)
					{
						if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
						{
							nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
						}
						if (skillEffect.m_bPassive)
						{
							nArrTurnCount[nSlot] += 9999;
						}
					}
				}
				else if (nArrBuffUse[nSlot] < 0 && skillEffect.SKILLTYPE.Equals("debuff") && skillEffect.SPIRIT > 0)
				{
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
				nSlot = 6;
				if (nArrBuffUse[nSlot] > 0)
				{
					if (skillEffect.SKILLTYPE.Equals("buff") && skillEffect.HPMAX > 0)
					{
						if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
						{
							nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
						}
						if (skillEffect.m_bPassive)
						{
							nArrTurnCount[nSlot] += 9999;
						}
					}
				}
				else if (nArrBuffUse[nSlot] < 0 && skillEffect.SKILLTYPE.Equals("debuff") && skillEffect.HPMAX > 0)
				{
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
				nSlot = 7;
				if (nArrBuffUse[nSlot] > 0)
				{
					if (skillEffect.SKILLTYPE.Equals("buff") && skillEffect.CRIRATE > 0)
					{
						if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
						{
							nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
						}
						if (skillEffect.m_bPassive)
						{
							nArrTurnCount[nSlot] += 9999;
						}
					}
				}
				else if (nArrBuffUse[nSlot] < 0 && skillEffect.SKILLTYPE.Equals("debuff") && skillEffect.CRIRATE > 0)
				{
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
				nSlot = 8;
				if (nArrBuffUse[nSlot] > 0)
				{
					if (skillEffect.SKILLTYPE.Equals("buff") && skillEffect.LUCK > 0)
					{
						if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
						{
							nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
						}
						if (skillEffect.m_bPassive)
						{
							nArrTurnCount[nSlot] += 9999;
						}
					}
				}
				else if (nArrBuffUse[nSlot] < 0 && skillEffect.SKILLTYPE.Equals("debuff") && skillEffect.LUCK > 0)
				{
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
				nSlot = 9;
				if (nArrBuffUse[nSlot] > 0)
				{
					// The MAG slot is the last check of the iteration, so continue only ends this
					// effect's pass early.
					if (!skillEffect.SKILLTYPE.Equals("buff") || skillEffect.MAG <= 0)
					{
						continue;
					}
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
				else if (nArrBuffUse[nSlot] < 0 && skillEffect.SKILLTYPE.Equals("debuff") && skillEffect.MAG > 0)
				{
					if (skillEffect.TURNEFFECT > nArrTurnCount[nSlot])
					{
						nArrTurnCount[nSlot] = skillEffect.TURNEFFECT;
					}
					if (skillEffect.m_bPassive)
					{
						nArrTurnCount[nSlot] += 9999;
					}
				}
			}
		}
		return nArrTurnCount;
	}

	/// <summary>
	/// Returns a 10-slot net buff per stat in the order ATK, DEF, SPEED, ACC, EVD, SPIRIT, HPMAX,
	/// CRIRATE, LUCK, MAG. Debuffs subtract. Percent effects are applied to the base stat only, and
	/// flat effects are added afterwards.
	/// </summary>
	public int[] AllBuff()
	{
		int nStatCount = 10;
		int[] nArrBuff = new int[nStatCount];
		if (m_arrSkillEffect != null)
		{
			int[] nArrPercent = new int[nStatCount];
			int[] nArrFlat = new int[nStatCount];
			for (int i = 0; i < m_arrSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
				// These status effects are skipped, so any stat numbers they carry never count as
				// buffs.
				if (skillEffect.IsStatus("regeneration") || skillEffect.IsStatus("poison") || skillEffect.IsStatus("burn") || skillEffect.IsStatus("freeze") || skillEffect.IsStatus("shock"))
				{
					continue;
				}
				if (skillEffect.SKILLTYPE.Equals("buff"))
				{
					if (skillEffect.UNIT.Equals("%"))
					{
						nArrPercent[0] += skillEffect.ATK;
						nArrPercent[1] += skillEffect.DEF;
						nArrPercent[2] += skillEffect.SPEED;
						nArrPercent[3] += skillEffect.ACC;
						nArrPercent[4] += skillEffect.EVD;
						nArrPercent[5] += skillEffect.SPIRIT;
						nArrPercent[6] += skillEffect.HPMAX;
						nArrPercent[7] += skillEffect.CRIRATE;
						nArrPercent[8] += skillEffect.LUCK;
						nArrPercent[9] += skillEffect.MAG;
					}
					else
					{
						nArrFlat[0] += skillEffect.ATK;
						nArrFlat[1] += skillEffect.DEF;
						nArrFlat[2] += skillEffect.SPEED;
						nArrFlat[3] += skillEffect.ACC;
						nArrFlat[4] += skillEffect.EVD;
						nArrFlat[5] += skillEffect.SPIRIT;
						nArrFlat[6] += skillEffect.HPMAX;
						nArrFlat[7] += skillEffect.CRIRATE;
						nArrFlat[8] += skillEffect.LUCK;
						nArrFlat[9] += skillEffect.MAG;
					}
				}
				else if (skillEffect.SKILLTYPE.Equals("debuff"))
				{
					if (skillEffect.UNIT.Equals("%"))
					{
						nArrPercent[0] -= skillEffect.ATK;
						nArrPercent[1] -= skillEffect.DEF;
						nArrPercent[2] -= skillEffect.SPEED;
						nArrPercent[3] -= skillEffect.ACC;
						nArrPercent[4] -= skillEffect.EVD;
						nArrPercent[5] -= skillEffect.SPIRIT;
						nArrPercent[6] -= skillEffect.HPMAX;
						nArrPercent[7] -= skillEffect.CRIRATE;
						nArrPercent[8] -= skillEffect.LUCK;
						nArrPercent[9] -= skillEffect.MAG;
					}
					else
					{
						nArrFlat[0] -= skillEffect.ATK;
						nArrFlat[1] -= skillEffect.DEF;
						nArrFlat[2] -= skillEffect.SPEED;
						nArrFlat[3] -= skillEffect.ACC;
						nArrFlat[4] -= skillEffect.EVD;
						nArrFlat[5] -= skillEffect.SPIRIT;
						nArrFlat[6] -= skillEffect.HPMAX;
						nArrFlat[7] -= skillEffect.CRIRATE;
						nArrFlat[8] -= skillEffect.LUCK;
						nArrFlat[9] -= skillEffect.MAG;
					}
				}
			}
			// The net percent uses the base stat and is rounded up. ATK 55 with +10% gives
			// ceil(5.5) = 6, while AllBuff("ATK") truncates the same case to 5.
			nArrBuff[0] += Mathf.CeilToInt((int)ATK * (nArrPercent[0] / 100f));
			nArrBuff[1] += Mathf.CeilToInt((int)DEF * (nArrPercent[1] / 100f));
			nArrBuff[2] += Mathf.CeilToInt((int)SPEED * (nArrPercent[2] / 100f));
			nArrBuff[3] += Mathf.CeilToInt((int)ACC * (nArrPercent[3] / 100f));
			nArrBuff[4] += Mathf.CeilToInt((int)EVD * (nArrPercent[4] / 100f));
			nArrBuff[5] += Mathf.CeilToInt((int)SPIRIT * (nArrPercent[5] / 100f));
			nArrBuff[6] += Mathf.CeilToInt((int)HPMAX * (nArrPercent[6] / 100f));
			nArrBuff[7] += Mathf.CeilToInt((int)CRIRATE * (nArrPercent[7] / 100f));
			nArrBuff[8] += Mathf.CeilToInt((int)LUCK * (nArrPercent[8] / 100f));
			nArrBuff[9] += Mathf.CeilToInt((int)MAG * (nArrPercent[9] / 100f));
			for (int j = 0; j < nArrBuff.Length; j++)
			{
				nArrBuff[j] += nArrFlat[j];
			}
		}
		return nArrBuff;
	}

	/// <summary>
	/// Single-stat version of AllBuff used by the GetAll* totals. It recognises nine names (no
	/// LUCK), and any other name gives 0. Its percent part is truncated toward zero rather than
	/// rounded up.
	/// </summary>
	public int AllBuff(string strType)
	{
		int nBuff = 0;
		if (m_arrSkillEffect != null)
		{
			int nPercent = 0;
			int nFlat = 0;
			for (int i = 0; i < m_arrSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
				if (skillEffect.IsStatus("regeneration") || skillEffect.IsStatus("poison") || skillEffect.IsStatus("burn") || skillEffect.IsStatus("freeze") || skillEffect.IsStatus("shock"))
				{
					continue;
				}
				if (skillEffect.SKILLTYPE.Equals("buff"))
				{
					if (skillEffect.UNIT.Equals("%"))
					{
						if (strType.Equals("ATK"))
						{
							nPercent += skillEffect.ATK;
						}
						if (strType.Equals("DEF"))
						{
							nPercent += skillEffect.DEF;
						}
						if (strType.Equals("SPEED"))
						{
							nPercent += skillEffect.SPEED;
						}
						if (strType.Equals("ACC"))
						{
							nPercent += skillEffect.ACC;
						}
						if (strType.Equals("EVD"))
						{
							nPercent += skillEffect.EVD;
						}
						if (strType.Equals("SPIRIT"))
						{
							nPercent += skillEffect.SPIRIT;
						}
						if (strType.Equals("HPMAX"))
						{
							nPercent += skillEffect.HPMAX;
						}
						if (strType.Equals("CRIRATE"))
						{
							nPercent += skillEffect.CRIRATE;
						}
						if (strType.Equals("MAG"))
						{
							nPercent += skillEffect.MAG;
						}
					}
					else
					{
						if (strType.Equals("ATK"))
						{
							nFlat += skillEffect.ATK;
						}
						if (strType.Equals("DEF"))
						{
							nFlat += skillEffect.DEF;
						}
						if (strType.Equals("SPEED"))
						{
							nFlat += skillEffect.SPEED;
						}
						if (strType.Equals("ACC"))
						{
							nFlat += skillEffect.ACC;
						}
						if (strType.Equals("EVD"))
						{
							nFlat += skillEffect.EVD;
						}
						if (strType.Equals("SPIRIT"))
						{
							nFlat += skillEffect.SPIRIT;
						}
						if (strType.Equals("HPMAX"))
						{
							nFlat += skillEffect.HPMAX;
						}
						if (strType.Equals("CRIRATE"))
						{
							nFlat += skillEffect.CRIRATE;
						}
						if (strType.Equals("MAG"))
						{
							nFlat += skillEffect.MAG;
						}
					}
				}
				else if (skillEffect.SKILLTYPE.Equals("debuff"))
				{
					if (skillEffect.UNIT.Equals("%"))
					{
						if (strType.Equals("ATK"))
						{
							nPercent -= skillEffect.ATK;
						}
						if (strType.Equals("DEF"))
						{
							nPercent -= skillEffect.DEF;
						}
						if (strType.Equals("SPEED"))
						{
							nPercent -= skillEffect.SPEED;
						}
						if (strType.Equals("ACC"))
						{
							nPercent -= skillEffect.ACC;
						}
						if (strType.Equals("EVD"))
						{
							nPercent -= skillEffect.EVD;
						}
						if (strType.Equals("SPIRIT"))
						{
							nPercent -= skillEffect.SPIRIT;
						}
						if (strType.Equals("HPMAX"))
						{
							nPercent -= skillEffect.HPMAX;
						}
						if (strType.Equals("CRIRATE"))
						{
							nPercent -= skillEffect.CRIRATE;
						}
						if (strType.Equals("MAG"))
						{
							nPercent -= skillEffect.MAG;
						}
					}
					else
					{
						if (strType.Equals("ATK"))
						{
							nFlat -= skillEffect.ATK;
						}
						if (strType.Equals("DEF"))
						{
							nFlat -= skillEffect.DEF;
						}
						if (strType.Equals("SPEED"))
						{
							nFlat -= skillEffect.SPEED;
						}
						if (strType.Equals("ACC"))
						{
							nFlat -= skillEffect.ACC;
						}
						if (strType.Equals("EVD"))
						{
							nFlat -= skillEffect.EVD;
						}
						if (strType.Equals("SPIRIT"))
						{
							nFlat -= skillEffect.SPIRIT;
						}
						if (strType.Equals("HPMAX"))
						{
							nFlat -= skillEffect.HPMAX;
						}
						if (strType.Equals("CRIRATE"))
						{
							nFlat -= skillEffect.CRIRATE;
						}
						if (strType.Equals("MAG"))
						{
							nFlat -= skillEffect.MAG;
						}
					}
				}
			}
			// Example: base DEF 200, one 20% buff and one 5% debuff give 15%, so 30; a flat +10
			// makes 40.
			if (strType.Equals("ATK"))
			{
				nBuff += (int)((int)ATK * (nPercent / 100f));
			}
			if (strType.Equals("DEF"))
			{
				nBuff += (int)((int)DEF * (nPercent / 100f));
			}
			if (strType.Equals("SPEED"))
			{
				nBuff += (int)((int)SPEED * (nPercent / 100f));
			}
			if (strType.Equals("ACC"))
			{
				nBuff += (int)((int)ACC * (nPercent / 100f));
			}
			if (strType.Equals("EVD"))
			{
				nBuff += (int)((int)EVD * (nPercent / 100f));
			}
			if (strType.Equals("SPIRIT"))
			{
				nBuff += (int)((int)SPIRIT * (nPercent / 100f));
			}
			if (strType.Equals("HPMAX"))
			{
				nBuff += (int)((int)HPMAX * (nPercent / 100f));
			}
			if (strType.Equals("CRIRATE"))
			{
				nBuff += (int)((int)CRIRATE * (nPercent / 100f));
			}
			if (strType.Equals("MAG"))
			{
				nBuff += (int)((int)MAG * (nPercent / 100f));
			}
			nBuff += nFlat;
		}
		return nBuff;
	}

	/// <summary>
	/// Sums one named stat over every equipped slot. Only the eight names tested below add
	/// anything, and any other name totals 0.
	/// </summary>
	private ObscuredInt AllEquipStat(string strStat)
	{
		ObscuredInt nTotal = 0;
		if (m_arrEquipment != null)
		{
			for (int i = 0; i < m_arrEquipment.Count; i++)
			{
				ItemSlot itemSlot = (ItemSlot)m_arrEquipment[i];
				if (strStat.Equals("CRIRATE"))
				{
					nTotal += itemSlot.CRIRATE;
				}
				if (strStat.Equals("HPMAX"))
				{
					nTotal += itemSlot.HPMAX;
				}
				if (strStat.Equals("SPIRIT"))
				{
					nTotal += itemSlot.SPIRIT;
				}
				if (strStat.Equals("ATK"))
				{
					nTotal += itemSlot.ATK;
				}
				if (strStat.Equals("DEF"))
				{
					nTotal += itemSlot.DEF;
				}
				if (strStat.Equals("ACC"))
				{
					nTotal += itemSlot.ACC;
				}
				if (strStat.Equals("SPEED"))
				{
					nTotal += itemSlot.SPEED;
				}
				if (strStat.Equals("MAG"))
				{
					nTotal += itemSlot.MAG;
				}
			}
		}
		return nTotal;
	}

	/// <summary>
	/// Logs each single-stat buff and each total under the owner's name; it does nothing when the
	/// owner is null.
	/// </summary>
	public void printBuff()
	{
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " ATK : " + AllBuff("ATK"));
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " ACC : " + AllBuff("ACC"));
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " EVD : " + AllBuff("EVD"));
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " DEF : " + AllBuff("DEF"));
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " SPEED : " + AllBuff("SPEED"));
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " SPIRIT : " + AllBuff("SPIRIT"));
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " MAG : " + AllBuff("MAG"));
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " HPMAX : " + AllBuff("HPMAX"));
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " CRIRATE : " + AllBuff("CRIRATE"));
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " All ATK : " + GetAllAtk());
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " All ACC : " + GetAllACC());
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " All EVD : " + GetAllEVD());
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " All DEF : " + GetAllDef());
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " All SPEED : " + GetAllSpeed());
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " All SPIRIT : " + GetAllSpirit());
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " All MAG : " + GetAllMAG());
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " All HPMAX : " + GetAllHPMAX());
		}
		if (m_owner != null)
		{
			Debug.Log(m_owner.NAME + " All CRIRATE : " + GetAllCriRate());
		}
	}

	/// <summary>
	/// The GetAll* methods share one pattern: base stat plus equipment plus buffs, so an equipment
	/// or buff change shows up on the next call with nothing cached.
	/// </summary>
	private ObscuredInt GetAllAtk()
	{
		ObscuredInt nTotal = ATK;
		nTotal += AllEquipStat("ATK");
		return nTotal + AllBuff("ATK");
	}

	private ObscuredInt GetAllACC()
	{
		ObscuredInt nTotal = ACC;
		nTotal += AllEquipStat("ACC");
		return nTotal + AllBuff("ACC");
	}

	private ObscuredInt GetAllEVD()
	{
		ObscuredInt nTotal = EVD;
		nTotal += AllEquipStat("EVD");
		return nTotal + AllBuff("EVD");
	}

	private ObscuredInt GetAllDef()
	{
		ObscuredInt nTotal = DEF;
		nTotal += AllEquipStat("DEF");
		return nTotal + AllBuff("DEF");
	}

	internal ObscuredInt GetAllSpeed()
	{
		ObscuredInt nTotal = SPEED;
		nTotal += AllEquipStat("SPEED");
		return nTotal + AllBuff("SPEED");
	}

	private ObscuredInt GetAllSpirit()
	{
		ObscuredInt nTotal = SPIRIT;
		nTotal += AllEquipStat("SPIRIT");
		return nTotal + AllBuff("SPIRIT");
	}

	private ObscuredInt GetAllMAG()
	{
		ObscuredInt nTotal = MAG;
		nTotal += AllEquipStat("MAG");
		return nTotal + AllBuff("MAG");
	}

	/// <summary>
	/// Adds equipment and buffs, then applies m_fHpMaxMultiply and truncates: (1000 + 200 + 100) ×
	/// 1.5 gives 1950. Every HP clamp and percentage in this class goes through it.
	/// </summary>
	public ObscuredInt GetAllHPMAX()
	{
		ObscuredInt nTotal = m_nHpMax;
		nTotal += AllEquipStat("HPMAX");
		nTotal += AllBuff("HPMAX");
		return (int)((int)nTotal * m_fHpMaxMultiply);
	}

	/// <summary>
	/// Base rate plus buffs only; equipment CRIRATE is not added here.
	/// </summary>
	private ObscuredInt GetAllCriRate()
	{
		return m_nCriticalRate + AllBuff("CRIRATE");
	}

	/// <summary>
	/// Converts total speed into the tick count ProcessTurn counts down, so faster characters act
	/// sooner. Speed 65 gives a shortfall of 585, 585 / 650 × 30 = 27, plus 10 is 37 ticks. Speed
	/// 650 or more gives the minimum of 10.
	/// </summary>
	public ObscuredInt SpeedToTick()
	{
		ObscuredInt nTick = 0;
		ObscuredInt nSpeed = GetAllSpeed();
		ObscuredInt nMaxSpeed = 650;
		ObscuredFloat fSpeedShortfall = (float)((int)nMaxSpeed - (int)nSpeed);
		if ((float)fSpeedShortfall < 0f)
		{
			fSpeedShortfall = 0f;
		}
		nTick = (int)((float)fSpeedShortfall / 650f * 30f);
		nTick = nTick + 10;
		if (m_owner != null)
		{
			ObscuredFloat fSpdRate = 1f;
			if (m_owner.m_arcaneCardUse != null)
			{
				fSpdRate = fSpdRate + (m_owner.m_arcaneCardUse.SPDRate - 1f);
			}
			if (m_owner.m_itemSetUse != null)
			{
				for (int i = 0; i < m_owner.m_itemSetUse.Count; i++)
				{
					fSpdRate = fSpdRate + (m_owner.m_itemSetUse[i].SPDRate - 1f);
				}
			}
			// Speed rates above 1 remove that fraction of the ticks: at 1.2, 37 loses (int)(7.4) =
			// 7 and becomes 30. Rates below 1 add ticks.
			nTick -= (int)(ObscuredInt)(int)((int)nTick * ((float)fSpdRate - 1f));
		}
		return nTick;
	}

	/// <summary>
	/// Physical base: the attacker's total ATK plus the skill's ATK. Damage adds stat conversions
	/// to this value.
	/// </summary>
	public ObscuredInt GetBaseDamage(CharacterStat csAttacker, GameSkill AttackerSkill)
	{
		return csAttacker.GetAllAtk() + AttackerSkill.ATK;
	}

	/// <summary>
	/// Heals from the first "regeneration" effect only. Poison, shock or freeze block it, and -1 is
	/// returned when nothing heals.
	/// </summary>
	public ObscuredInt Regen()
	{
		ObscuredInt nHeal = -1;
		if (IsStatus("poison") || IsStatus("shock") || IsStatus("freeze"))
		{
			return nHeal;
		}
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value("regeneration"))
			{
				if (skillEffect.UNIT.Equals("%"))
				{
					// A percent effect scales with the target's spirit: HP 10, spirit 200 and max
					// HP 1000 give 0.1 × 1.2 × 1000 = 120. Flat effects heal their HP value
					// directly. Either way HP is capped at the total maximum.
					float fHealRate = (int)skillEffect.HP / 100f;
					fHealRate *= 1f + (int)GetAllSpirit() / 1000f;
					nHeal = (int)(fHealRate * (int)GetAllHPMAX());
				}
				else
				{
					nHeal = skillEffect.HP;
				}
				m_nHp += nHeal;
				if (m_nHp > GetAllHPMAX())
				{
					m_nHp = GetAllHPMAX();
				}
				break;
			}
		}
		return nHeal;
	}

	/// <summary>
	/// Applies the first poison effect once and returns -1 when there is none. Sleep adds 0.25 to
	/// the damage factor and wakes the target through HpDamage.
	/// </summary>
	public ObscuredInt PoisonHurt()
	{
		ObscuredInt nDamage = -1;
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsPoison())
			{
				ObscuredFloat fDmgFactor = (100f - IsDmgOverTimeResistant("poison")) / 100f;
				bool bRemoveSleep = false;
				if (IsSleep())
				{
					fDmgFactor += 0.25f;
					bRemoveSleep = true;
				}
				// 4–6% of total max HP times (100 - resistance) / 100: 1000 × 0.05 × 0.8 = 40 with
				// 20% resistance.
				nDamage = (int)((int)GetAllHPMAX() * UnityEngine.Random.Range(0.04f, 0.06f) * (float)fDmgFactor);
				HpDamage(nDamage, bRemoveSleep);
				break;
			}
		}
		return nDamage;
	}

	/// <summary>
	/// Curse kills once HP is at or below a percent of max HP. 1000 max HP and HP 20 give a
	/// threshold of 200, lowered by resistance. It returns true on reaching the threshold even when
	/// m_Immortal stops the kill.
	/// </summary>
	public bool CursedHurt()
	{
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value("curse"))
			{
				ObscuredFloat fDmgFactor = (100f - IsDmgOverTimeResistant("curse")) / 100f;
				ObscuredInt nThreshold = (int)((int)GetAllHPMAX() * (float)(int)skillEffect.HP / 100f * (float)fDmgFactor);
				if (m_nHp <= nThreshold)
				{
					if (m_Immortal <= 0)
					{
						m_nHp = 0;
						m_nSp = m_nHp;
					}
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Applies only the first burn, freeze or shock found in list order and reports which one
	/// through nType (0, 1, 2, or -1 for none). Burn takes 4–8% of max HP, freeze and shock 2–4%.
	/// The resistance and sleep rules match PoisonHurt.
	/// </summary>
	public ObscuredInt BurningFreezeShockHurt(string strElm, out int nType)
	{
		ObscuredInt nDamage = -1;
		nType = -1;
		ObscuredFloat fDmgFactor = 1f;
		bool bRemoveSleep = false;
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value("burn"))
			{
				nType = 0;
				fDmgFactor = (100f - IsDmgOverTimeResistant("burn")) / 100f;
				if (IsSleep())
				{
					fDmgFactor += 0.25f;
					bRemoveSleep = true;
				}
				nDamage = (int)((int)GetAllHPMAX() * UnityEngine.Random.Range(0.04f, 0.08f) * (float)fDmgFactor);
				// The strElm multipliers rotate per status. Burn uses Thunder 1.4, Water 0.5, Fire
				// 0.7; freeze uses 0.5, 0.7, 1.4; shock uses 0.7, 1.4, 0.5. Any other element
				// leaves the damage unchanged. Example: 1000 max HP, roll 0.06, Thunder gives 60 ×
				// 1.4 = 84.
				if (strElm.Equals("Thunder"))
				{
					nDamage = (int)((int)nDamage * 1.4f);
				}
				else if (strElm.Equals("Water"))
				{
					nDamage = (int)((int)nDamage * 0.5f);
				}
				else if (strElm.Equals("Fire"))
				{
					nDamage = (int)((int)nDamage * 0.7f);
				}
				HpDamage(nDamage, bRemoveSleep);
				break;
			}
			if (skillEffect.IsSP_1Value("freeze"))
			{
				nType = 1;
				fDmgFactor = (100f - IsDmgOverTimeResistant("freeze")) / 100f;
				if (IsSleep())
				{
					fDmgFactor += 0.25f;
					bRemoveSleep = true;
				}
				nDamage = (int)((int)GetAllHPMAX() * UnityEngine.Random.Range(0.02f, 0.04f) * (float)fDmgFactor);
				if (strElm.Equals("Thunder"))
				{
					nDamage = (int)((int)nDamage * 0.5f);
				}
				else if (strElm.Equals("Water"))
				{
					nDamage = (int)((int)nDamage * 0.7f);
				}
				else if (strElm.Equals("Fire"))
				{
					nDamage = (int)((int)nDamage * 1.4f);
				}
				HpDamage(nDamage, bRemoveSleep);
				break;
			}
			if (skillEffect.IsSP_1Value("shock"))
			{
				nType = 2;
				fDmgFactor = (100f - IsDmgOverTimeResistant("shock")) / 100f;
				if (IsSleep())
				{
					fDmgFactor += 0.25f;
					bRemoveSleep = true;
				}
				nDamage = (int)((int)GetAllHPMAX() * UnityEngine.Random.Range(0.02f, 0.04f) * (float)fDmgFactor);
				if (strElm.Equals("Thunder"))
				{
					nDamage = (int)((int)nDamage * 0.7f);
				}
				else if (strElm.Equals("Water"))
				{
					nDamage = (int)((int)nDamage * 1.4f);
				}
				else if (strElm.Equals("Fire"))
				{
					nDamage = (int)((int)nDamage * 0.5f);
				}
				HpDamage(nDamage, bRemoveSleep);
				break;
			}
		}
		return nDamage;
	}

	/// <summary>
	/// Damages this character, the attacker, with part of nDmg, using the reflect effects of
	/// chStatReflectUser. Each "reflect" effect rolls against CHANCE on its own and adds its SP2I
	/// clamped to 0–100, and the sum is clamped again. Two successes at 30 and 40 against 500
	/// damage give 350.
	/// </summary>
	public ObscuredInt ReflectHurt(ObscuredInt nDmg, CharacterStat chStatReflectUser)
	{
		ObscuredInt nReflectDmg = 0;
		ObscuredFloat fReflectPercent = 0f;
		for (int i = 0; i < chStatReflectUser.m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)chStatReflectUser.m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value("reflect") && skillEffect.SP2 != string.Empty && UnityEngine.Random.Range(0, 100) < skillEffect.CHANCE)
			{
				ObscuredFloat fPercent = (int)skillEffect.SP2I;
				if ((float)fPercent >= 100f)
				{
					fPercent = 100f;
					fReflectPercent += fPercent;
				}
				else if ((float)fPercent < 0f)
				{
					fPercent = 0f;
					fReflectPercent += fPercent;
				}
				else
				{
					fReflectPercent += fPercent;
				}
			}
		}
		if ((float)fReflectPercent >= 100f)
		{
			fReflectPercent = 100f;
		}
		else if ((float)fReflectPercent < 0f)
		{
			fReflectPercent = 0f;
		}
		nReflectDmg = (int)((int)nDmg * ((float)fReflectPercent / 100f));
		// Reflection leaves at least 1 HP: with 200 HP the 350 above becomes 199.
		if (nReflectDmg >= m_nHp)
		{
			nReflectDmg = m_nHp - 1;
		}
		HpDamage(nReflectDmg);
		return nReflectDmg;
	}

	/// <summary>
	/// The single path for damage that respects m_Immortal, and the only place in this class that
	/// wakes a sleeping character.
	/// </summary>
	private void HpDamage(ObscuredInt nDamage, bool bRemoveSleep = false)
	{
		m_nHp -= nDamage;
		if (m_Immortal > 0)
		{
			// m_Immortal 10 and 1000 max HP give a floor of 100 HP.
			ObscuredFloat fHpFloor = (ObscuredFloat)(float)GetAllHPMAX() * ((int)m_Immortal / 100f);
			if (m_nHp < (int)(float)fHpFloor)
			{
				m_nHp = (int)(float)fHpFloor;
			}
		}
		m_nSp = m_nHp;
		if (!bRemoveSleep)
		{
			return;
		}
		// Walks backwards so RemoveAt does not shift unvisited entries; every sleep effect is
		// removed, not just the first.
		for (int i = m_arrSkillEffect.Count - 1; i > -1; i--)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value("sleep"))
			{
				m_arrSkillEffect.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// "ownturn" ages effects that tick on the owner's turn; every other string, including
	/// "everyturn", ages the every-turn effects. An effect whose DecreaseTurnEffect returns false
	/// is removed, and i is stepped back so the shifted next entry is still checked.
	/// </summary>
	public void DecreaseSkillEffect(string strType)
	{
		int nTurnType = 0;
		if (strType.Equals("everyturn"))
		{
			nTurnType = 0;
		}
		if (strType.Equals("ownturn"))
		{
			nTurnType = 1;
		}
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (nTurnType == 0)
			{
				if (skillEffect.IsDecreaseEveryTurn() && !skillEffect.DecreaseTurnEffect())
				{
					m_arrSkillEffect.RemoveAt(i);
					i--;
				}
			}
			else if (nTurnType == 1 && skillEffect.IsDecreaseOwnTurn() && !skillEffect.DecreaseTurnEffect())
			{
				m_arrSkillEffect.RemoveAt(i);
				i--;
			}
		}
	}

	public bool IsSilent()
	{
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value("silent"))
			{
				return true;
			}
		}
		return false;
	}

	public bool IsSleep()
	{
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value("sleep"))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Ages only "silent" effects and removes those that report expiry.
	/// </summary>
	public void RecoverSpecialStat()
	{
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value("silent") && !skillEffect.DecreaseTurnEffect())
			{
				m_arrSkillEffect.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// A guard-skill roll runs first, with CHANCE cut by 50 under freeze or 30 under shock; shock
	/// overrides freeze when both apply. If no skill roll succeeds, command guard returns false
	/// here (Damage applies its own reduction), and otherwise there is a flat 10% chance.
	/// </summary>
	private bool CanGuard()
	{
		int nChancePenalty = 0;
		if (IsStatus("freeze", false))
		{
			nChancePenalty = 50;
		}
		if (IsStatus("shock", false))
		{
			nChancePenalty = 30;
		}
		for (int i = 0; i < m_arrSkillEffect.Count; i++)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if (skillEffect.IsSP_1Value("guard") && UnityEngine.Random.Range(0, 100) < skillEffect.CHANCE - nChancePenalty)
			{
				return true;
			}
		}
		if (m_bCommandGuard)
		{
			return false;
		}
		if (UnityEngine.Random.Range(0, 100) < 10)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// When api_version is 2 or more, each "immunity" effect with an SP2 value rolls against SP2I.
	/// Earlier versions are immune whenever the status exists. Each call rolls again.
	/// </summary>
	public bool IsImmune()
	{
		if (m_arrSkillEffect != null)
		{
			for (int i = 0; i < m_arrSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
				if (skillEffect.IsStatus("immunity"))
				{
					if (GameVersion.version.api_version >= 2)
					{
						if (skillEffect.SP2 != string.Empty && UnityEngine.Random.Range(0, 100) < skillEffect.SP2I)
						{
							return true;
						}
					}
					else
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns a resistance percent from 0 to 100 that callers turn into a factor of (100 - r) /
	/// 100. Effects named "&lt;type&gt;_resistant" and "dot_resistant" both count, each clamped to
	/// 0–100 and, inside that range, scaled by 0.999–1. For example 30 plus 20 gives about 50, so
	/// half damage.
	/// </summary>
	public float IsDmgOverTimeResistant(string strDmgType)
	{
		ObscuredFloat fResist = 0f;
		if (m_arrSkillEffect != null)
		{
			for (int i = 0; i < m_arrSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
				if (skillEffect.IsStatus(strDmgType + "_resistant"))
				{
					if (skillEffect.SP2 != string.Empty)
					{
						ObscuredFloat fTypeResist = (int)skillEffect.SP2I;
						if ((float)fTypeResist >= 100f)
						{
							fTypeResist = 100f;
							fResist += fTypeResist;
						}
						else if ((float)fTypeResist < 0f)
						{
							fTypeResist = 0f;
							fResist += fTypeResist;
						}
						else
						{
							fResist += fTypeResist * UnityEngine.Random.Range(0.999f, 1f);
						}
					}
				}
				else if (skillEffect.IsStatus("dot_resistant") && skillEffect.SP2 != string.Empty)
				{
					ObscuredFloat fDotResist = (int)skillEffect.SP2I;
					if ((float)fDotResist >= 100f)
					{
						fDotResist = 100f;
						fResist += fDotResist;
					}
					else if ((float)fDotResist < 0f)
					{
						fDotResist = 0f;
						fResist += fDotResist;
					}
					else
					{
						fResist += fDotResist * UnityEngine.Random.Range(0.999f, 1f);
					}
				}
			}
		}
		if ((float)fResist >= 100f)
		{
			fResist = 100f;
		}
		else if ((float)fResist < 0f)
		{
			fResist = 0f;
		}
		return fResist;
	}

	/// <summary>
	/// With bIncludeAtk, the attack list is searched as well after the active effects.
	/// </summary>
	public bool IsStatus(string strST, bool bIncludeAtk = false)
	{
		if (m_arrSkillEffect != null)
		{
			for (int i = 0; i < m_arrSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
				if (skillEffect.IsStatus(strST))
				{
					return true;
				}
			}
		}
		if (bIncludeAtk && m_arrSkillEffectForAttack != null)
		{
			for (int j = 0; j < m_arrSkillEffectForAttack.Count; j++)
			{
				SkillEffect skillEffect2 = (SkillEffect)m_arrSkillEffectForAttack[j];
				if (skillEffect2.IsStatus(strST))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Each "provoke" effect rolls against SP2I; the first success returns true.
	/// </summary>
	public bool IsProvoke()
	{
		if (m_arrSkillEffect != null)
		{
			for (int i = 0; i < m_arrSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
				if (skillEffect.IsSP_1Value("provoke") && UnityEngine.Random.Range(0, 100) < skillEffect.SP2I)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Called on the defender with the attacker as csTarget. It takes the largest SP3I / 100 among
	/// the attacker's "killer" effects whose SP2 equals this owner's race; immediate effects in the
	/// attack list count too. SP3I 50 gives 0.5, which Damage uses as a 1.5× factor. Returns 0 when
	/// none match.
	/// </summary>
	public ObscuredFloat GetKillerAdditionPercentage(CharacterStat csTarget)
	{
		ObscuredFloat fBestAddition = 0f;
		if (csTarget.m_arrSkillEffect != null)
		{
			for (int i = 0; i < csTarget.m_arrSkillEffect.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)csTarget.m_arrSkillEffect[i];
				if (skillEffect.IsSP_1Value("killer") && skillEffect.SP2.Equals(m_owner.GetStaticCharData().Race))
				{
					ObscuredFloat fAddition = (int)skillEffect.SP3I / 100f;
					if ((float)fAddition > (float)fBestAddition)
					{
						fBestAddition = fAddition;
					}
				}
			}
		}
		if (csTarget.m_arrSkillEffectForAttack != null)
		{
			for (int j = 0; j < csTarget.m_arrSkillEffectForAttack.Count; j++)
			{
				SkillEffect skillEffect2 = (SkillEffect)csTarget.m_arrSkillEffectForAttack[j];
				if (skillEffect2.IsImmediate() && skillEffect2.IsSP_1Value("killer") && skillEffect2.SP2.Equals(m_owner.GetStaticCharData().Race))
				{
					ObscuredFloat fAtkAddition = (int)skillEffect2.SP3I / 100f;
					if ((float)fAtkAddition > (float)fBestAddition)
					{
						fBestAddition = fAtkAddition;
					}
				}
			}
		}
		return fBestAddition;
	}

	/// <summary>
	/// Returns the first matching attack effect in list order and compares nothing; returns null
	/// when none match or the list is null.
	/// </summary>
	public SkillEffect GetBestSkillEffectFromType(string strST)
	{
		if (m_arrSkillEffectForAttack != null)
		{
			for (int i = 0; i < m_arrSkillEffectForAttack.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffectForAttack[i];
				if (skillEffect.IsStatus(strST))
				{
					return skillEffect;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps the attack effect with the highest HP, the first one on ties. Effects with HP 0 or
	/// less are never chosen; null when none qualify.
	/// </summary>
	public SkillEffect GetBestDrainSkillEffect()
	{
		int nBestHP = 0;
		int nBestIndex = -1;
		if (m_arrSkillEffectForAttack != null)
		{
			for (int i = 0; i < m_arrSkillEffectForAttack.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffectForAttack[i];
				if (skillEffect.IsStatus("drain") && skillEffect.HP > nBestHP)
				{
					nBestIndex = i;
					nBestHP = skillEffect.HP;
				}
			}
		}
		if (nBestIndex > -1)
		{
			return (SkillEffect)m_arrSkillEffectForAttack[nBestIndex];
		}
		return null;
	}

	public SkillEffect GetBestAllDrainSkillEffect()
	{
		int nBestHP = 0;
		int nBestIndex = -1;
		if (m_arrSkillEffectForAttack != null)
		{
			for (int i = 0; i < m_arrSkillEffectForAttack.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffectForAttack[i];
				if (skillEffect.IsStatus("all_drain") && skillEffect.HP > nBestHP)
				{
					nBestIndex = i;
					nBestHP = skillEffect.HP;
				}
			}
		}
		if (nBestIndex > -1)
		{
			return (SkillEffect)m_arrSkillEffectForAttack[nBestIndex];
		}
		return null;
	}

	/// <summary>
	/// This and the next three methods each return the highest SP2I percent for one stat-conversion
	/// status among the attack effects, or 0. Damage adds the result to the skill's own conversion
	/// percent.
	/// </summary>
	public int GetBestMagToAtkSkillPercent()
	{
		int nBestPercent = 0;
		if (m_arrSkillEffectForAttack != null)
		{
			for (int i = 0; i < m_arrSkillEffectForAttack.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffectForAttack[i];
				if (skillEffect.IsStatus("magic to atk") && skillEffect.SP2I > nBestPercent)
				{
					nBestPercent = skillEffect.SP2I;
				}
			}
		}
		return nBestPercent;
	}

	public int GetBestDefToAtkSkillPercent()
	{
		int nBestPercent = 0;
		if (m_arrSkillEffectForAttack != null)
		{
			for (int i = 0; i < m_arrSkillEffectForAttack.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffectForAttack[i];
				if (skillEffect.IsStatus("def to atk") && skillEffect.SP2I > nBestPercent)
				{
					nBestPercent = skillEffect.SP2I;
				}
			}
		}
		return nBestPercent;
	}

	public int GetBestAtkToMagSkillPercent()
	{
		int nBestPercent = 0;
		if (m_arrSkillEffectForAttack != null)
		{
			for (int i = 0; i < m_arrSkillEffectForAttack.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffectForAttack[i];
				if (skillEffect.IsStatus("atk to magic") && skillEffect.SP2I > nBestPercent)
				{
					nBestPercent = skillEffect.SP2I;
				}
			}
		}
		return nBestPercent;
	}

	public int GetBestDefToMagSkillPercent()
	{
		int nBestPercent = 0;
		if (m_arrSkillEffectForAttack != null)
		{
			for (int i = 0; i < m_arrSkillEffectForAttack.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffectForAttack[i];
				if (skillEffect.IsStatus("def to magic") && skillEffect.SP2I > nBestPercent)
				{
					nBestPercent = skillEffect.SP2I;
				}
			}
		}
		return nBestPercent;
	}

	/// <summary>
	/// Picks the attack effect with the highest CHANCE for the named status, the first one on ties;
	/// a CHANCE of 0 or less never qualifies.
	/// </summary>
	public SkillEffect GetBestSkillChanceEffect(string effectName)
	{
		int nBestChance = 0;
		int nBestIndex = -1;
		if (m_arrSkillEffectForAttack != null)
		{
			for (int i = 0; i < m_arrSkillEffectForAttack.Count; i++)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffectForAttack[i];
				if (skillEffect.IsStatus(effectName) && skillEffect.CHANCE > nBestChance)
				{
					nBestIndex = i;
					nBestChance = skillEffect.CHANCE;
				}
			}
		}
		if (nBestIndex > -1)
		{
			return (SkillEffect)m_arrSkillEffectForAttack[nBestIndex];
		}
		return null;
	}

	/// <summary>
	/// Heal from the average of healer spirit, the current skill's HEAL and target spirit: that
	/// average squared, divided by 3. The healer's owner must have a current skill. The return
	/// value is the heal before HP is capped at the maximum.
	/// </summary>
	public int Heal(CharacterStat csHealer, float fRankHeal, float fGroupFactor, float fUltiFactor, float fSkillLV)
	{
		float fHealerSpirit = csHealer.GetAllSpirit();
		float fTargetSpirit = GetAllSpirit();
		float fSkillHeal = (int)csHealer.m_owner.getCurrentSkill().HEAL;
		float fSpiritSum = fHealerSpirit + fSkillHeal + fTargetSpirit;
		// Healer spirit 150, skill HEAL 60 and target spirit 90 sum to 300, average 100, so 100 ×
		// 100 / 3 ≈ 3333 before the spirit rate and the 0.95–1.1 roll.
		float fHeal = fSpiritSum / 3f * (fSpiritSum / 3f) / 3f;
		ObscuredFloat fSprRate = 1f;
		if (csHealer.m_owner.m_arcaneCardUse != null)
		{
			fSprRate = fSprRate + (csHealer.m_owner.m_arcaneCardUse.SPRRate - 1f);
		}
		if (csHealer.m_owner.m_itemSetUse != null)
		{
			for (int i = 0; i < csHealer.m_owner.m_itemSetUse.Count; i++)
			{
				fSprRate = fSprRate + (csHealer.m_owner.m_itemSetUse[i].SPRRate - 1f);
			}
		}
		fHeal = (int)(fHeal * (float)fSprRate);
		fHeal *= UnityEngine.Random.Range(0.95f, 1.1f);
		m_nHp += (int)fHeal;
		if (m_nHp > GetAllHPMAX())
		{
			m_nHp = GetAllHPMAX();
		}
		SceneManage.PlaySound("healEffect", true);
		return (int)fHeal;
	}

	/// <summary>
	/// Heal driven by the healer's spirit, rank, group, ultimate and skill level. Target spirit
	/// scales the HP added (capped at 2×) but not the returned amount. Spirit 100, rank 6, group 1,
	/// ulti 1 and level 10 give 2500 × 100 / 50 = 5000; target spirit 200 adds 6000 HP while 5000
	/// is returned.
	/// </summary>
	public int Heal_A(CharacterStat csHealer, float fRankHeal, float fGroupFactor, float fUltiFactor, float fSkillLV)
	{
		float fHealerSpirit = csHealer.GetAllSpirit();
		float fHeal = fHealerSpirit * fHealerSpirit / 4f * (fRankHeal / 6f) / fGroupFactor * fUltiFactor;
		fHeal *= 50f + fSkillLV * 5f;
		fHeal /= 50f;
		ObscuredFloat fSprRate = 1f;
		if (csHealer.m_owner.m_arcaneCardUse != null)
		{
			fSprRate = fSprRate + (csHealer.m_owner.m_arcaneCardUse.SPRRate - 1f);
		}
		if (csHealer.m_owner.m_itemSetUse != null)
		{
			for (int i = 0; i < csHealer.m_owner.m_itemSetUse.Count; i++)
			{
				fSprRate = fSprRate + (csHealer.m_owner.m_itemSetUse[i].SPRRate - 1f);
			}
		}
		fHeal = (int)(fHeal * (float)fSprRate);
		float fSpiritFactor = 1f + (int)GetAllSpirit() / 1000f;
		if (fSpiritFactor > 2f)
		{
			fSpiritFactor = 2f;
		}
		m_nHp += (int)(fHeal * fSpiritFactor);
		if (m_nHp > GetAllHPMAX())
		{
			m_nHp = GetAllHPMAX();
		}
		SceneManage.PlaySound("healEffect", true);
		return (int)fHeal;
	}

	/// <summary>
	/// Walks backwards and removes the listed statuses plus every effect typed "debuff". The
	/// returned text does not depend on what was removed.
	/// </summary>
	public string HealStatus()
	{
		if (m_arrSkillEffect != null)
		{
			for (int i = m_arrSkillEffect.Count - 1; i > -1; i--)
			{
				SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
				if (skillEffect.IsSP_1Value("poison") || skillEffect.IsSP_1Value("burn") || skillEffect.IsSP_1Value("freeze") || skillEffect.IsSP_1Value("shock") || skillEffect.IsSP_1Value("silent"))
				{
					m_arrSkillEffect.RemoveAt(i);
				}
				else if (skillEffect.SKILLTYPE.Equals("debuff"))
				{
					m_arrSkillEffect.RemoveAt(i);
				}
			}
		}
		return "Recovery";
	}

	/// <summary>
	/// Computes one hit from csAttacker on this character, applies it through HpDamage and returns
	/// the HP lost, at least 1. The raw damage is margin squared over a divisor. The result then
	/// passes through defence and damage rates, sleep, hit split, group halving, burst, roll,
	/// hiding, killer bonus, crit, guard, element and command guard. nElmMode may come back as 0
	/// when rates cancel the element.
	/// </summary>
	public int Damage(CharacterStat csAttacker, GameSkill skAttacker, ref int nElmMode, out bool bCritical, int nHit, float fHitRate, Action<string> acSkillEffectAdd)
	{
		ObscuredFloat fAtkMargin = 0f;
		ObscuredInt nDamage = 0;
		ObscuredInt nDamageMirror = 0;
		ObscuredFloat fRawDamage = 0f;
		ObscuredFloat fHitRateObscured = fHitRate;
		bCritical = false;
		if (skAttacker.AtkTpe == 0)
		{
			// Physical attack power is total ATK plus skill ATK, plus the chosen percents of the
			// attacker's MAG and DEF.
			ObscuredInt nAtk = GetBaseDamage(csAttacker, skAttacker);
			ObscuredFloat fMagToAtk = (float)(ObscuredFloat)(float)(skAttacker.GetMagToAtkPercentage() + csAttacker.GetBestMagToAtkSkillPercent()) / 100f;
			nAtk += (int)(ObscuredInt)(int)((float)csAttacker.GetAllMAG() * (float)fMagToAtk);
			ObscuredFloat fDefToAtk = (float)(ObscuredFloat)(float)(skAttacker.GetDefToAtkPercentage() + csAttacker.GetBestDefToAtkSkillPercent()) / 100f;
			nAtk += (int)(ObscuredInt)(int)((float)csAttacker.GetAllDef() * (float)fDefToAtk);
			ObscuredInt nDef = GetAllDef();
			ObscuredFloat fPierce = (float)(ObscuredFloat)skAttacker.GetPiercingValue(0) / 100f;
			ObscuredFloat fPierceBoth = (float)(ObscuredFloat)skAttacker.GetPiercingValue(2) / 100f;
			if ((float)fPierceBoth > (float)fPierce)
			{
				fPierce = fPierceBoth;
			}
			// Piercing uses the larger of the physical and the shared value; 25% pierce leaves 200
			// DEF at 150.
			nDef = (int)((int)nDef * (1f - (float)fPierce));
			ObscuredBool bAllDefApplied = false;
			// At most one ALLDef_Percent applies, the attacker's arcane card first and otherwise
			// the defender's; 80 scales DEF to 80%.
			if (csAttacker.m_owner.m_arcaneCardUse != null && !bAllDefApplied && csAttacker.m_owner.m_arcaneCardUse.ALLDef_Percent > 0)
			{
				ObscuredFloat fAllDefRate = (int)csAttacker.m_owner.m_arcaneCardUse.ALLDef_Percent / 100f;
				nDef = (int)((int)nDef * (float)fAllDefRate);
				bAllDefApplied = true;
			}
			if (m_owner.m_arcaneCardUse != null && !bAllDefApplied && m_owner.m_arcaneCardUse.ALLDef_Percent > 0)
			{
				ObscuredFloat fAllDefRate = (int)m_owner.m_arcaneCardUse.ALLDef_Percent / 100f;
				nDef = (int)((int)nDef * (float)fAllDefRate);
				bAllDefApplied = true;
			}
			// Example: attack 300 against DEF 200 gives a margin of 200. If the attacker's base
			// ATK minus skill ATK is 200, the extra divisor is 150 / 130 ≈ 1.15, so raw damage is
			// 40000 / 4.15 ≈ 9630.
			fAtkMargin = (float)((int)nAtk - (int)nDef / 2);
			ObscuredFloat fRawAtk = (float)((int)csAttacker.ATK - (int)skAttacker.ATK);
			if ((float)fAtkMargin < 1f)
			{
				fAtkMargin = 1f;
			}
			// The extra divisor is clamped at 0 for low ATK. Above 6 it becomes 6 plus ATK/1000,
			// so high ATK still grows the divisor slowly.
			ObscuredFloat fDivisorExtra = ((float)fRawAtk - 50f) / 130f;
			if ((float)fDivisorExtra < 0f)
			{
				fDivisorExtra = 0f;
			}
			if ((float)fDivisorExtra > 6f)
			{
				fDivisorExtra = 6f + (float)fRawAtk / 1000f;
			}
			fRawDamage = (float)fAtkMargin * (float)fAtkMargin / (3f + (float)fDivisorExtra);
		}
		else if (skAttacker.AtkTpe == 1)
		{
			// Magic uses total MAG plus skill ATK and conversions against the target's spirit.
			// Spirit is cut by piercing, scaled by the target's spirit rate and divided by 1.5.
			// The constants here are 150, 5.5 and 2.7. Any AtkTpe other than 0 or 1 leaves raw
			// damage at 0, which ends on the minimum-damage path.
			ObscuredInt nMag = csAttacker.GetAllMAG() + skAttacker.ATK;
			ObscuredFloat fAtkToMag = (float)(ObscuredFloat)(float)(skAttacker.GetAtkToMagPercentage() + csAttacker.GetBestAtkToMagSkillPercent()) / 100f;
			nMag += (int)(ObscuredInt)(int)((float)csAttacker.GetAllAtk() * (float)fAtkToMag);
			ObscuredFloat fDefToMag = (float)(ObscuredFloat)(float)(skAttacker.GetDefToMagPercentage() + csAttacker.GetBestDefToMagSkillPercent()) / 100f;
			nMag += (int)(ObscuredInt)(int)((float)csAttacker.GetAllDef() * (float)fDefToMag);
			ObscuredFloat fSpirit = (int)GetAllSpirit();
			ObscuredFloat fPierce = (float)(ObscuredFloat)skAttacker.GetPiercingValue(1) / 100f;
			ObscuredFloat fPierceBoth = (float)(ObscuredFloat)skAttacker.GetPiercingValue(2) / 100f;
			if ((float)fPierceBoth > (float)fPierce)
			{
				fPierce = fPierceBoth;
			}
			fSpirit = (float)(ObscuredFloat)(int)((float)fSpirit * (1f - (float)fPierce));
			ObscuredFloat fSprRate = 1f;
			if (m_owner.m_arcaneCardUse != null)
			{
				fSprRate = fSprRate + (m_owner.m_arcaneCardUse.SPRRate - 1f);
			}
			if (m_owner.m_itemSetUse != null)
			{
				for (int i = 0; i < m_owner.m_itemSetUse.Count; i++)
				{
					fSprRate = fSprRate + (m_owner.m_itemSetUse[i].SPRRate - 1f);
				}
			}
			fSpirit = (float)fSpirit * (float)fSprRate;
			fAtkMargin = (int)nMag - (float)fSpirit / 1.5f;
			ObscuredFloat fRawMag = (float)((int)csAttacker.MAG - (int)skAttacker.ATK);
			if ((float)fAtkMargin < 1f)
			{
				fAtkMargin = 1f;
			}
			ObscuredFloat fDivisorExtra = ((float)fRawMag - 50f) / 150f;
			if ((float)fDivisorExtra < 0f)
			{
				fDivisorExtra = 0f;
			}
			if ((float)fDivisorExtra > 5.5f)
			{
				fDivisorExtra = 5.5f + (float)fRawMag / 1000f;
			}
			fRawDamage = (float)fAtkMargin * (float)fAtkMargin / (2.7f + (float)fDivisorExtra);
		}
		// Each defender rate below 1 removes its shortfall: one card at 0.9 leaves 90% damage. The
		// total cannot go under 0.
		ObscuredFloat fDefRate = 1f;
		if (m_owner.m_arcaneCardUse != null)
		{
			fDefRate = (float)fDefRate - (1f - m_owner.m_arcaneCardUse.DEFRate);
		}
		if (m_owner.m_itemSetUse != null)
		{
			for (int j = 0; j < m_owner.m_itemSetUse.Count; j++)
			{
				fDefRate = (float)fDefRate - (1f - m_owner.m_itemSetUse[j].DEFRate);
			}
		}
		if ((float)fDefRate < 0f)
		{
			fDefRate = 0f;
		}
		fRawDamage = (float)fRawDamage * (float)fDefRate;
		// Attacker rates add their excess over 1, so two sets at 1.1 give 1.2×.
		ObscuredFloat fDmgRate = 1f;
		if (csAttacker.m_owner.m_arcaneCardUse != null)
		{
			fDmgRate = fDmgRate + (csAttacker.m_owner.m_arcaneCardUse.DMGRate - 1f);
		}
		if (csAttacker.m_owner.m_itemSetUse != null)
		{
			for (int k = 0; k < csAttacker.m_owner.m_itemSetUse.Count; k++)
			{
				fDmgRate = fDmgRate + (csAttacker.m_owner.m_itemSetUse[k].DMGRate - 1f);
			}
		}
		fRawDamage = (float)fRawDamage * (float)fDmgRate;
		bool bRemoveSleep = false;
		// Sleeping targets take 1.25–1.5× damage. They wake after the hit unless the skill, or the
		// attacker's attack effects when COMMANDUSEID is 0, applies sleep itself.
		if (IsSleep())
		{
			fRawDamage = (float)fRawDamage * UnityEngine.Random.Range(1.25f, 1.5f);
			bool bSleepAttack = false;
			if (skAttacker.SKILLEFFECT != null)
			{
				for (int l = 0; l < skAttacker.SKILLEFFECT.Length; l++)
				{
					if (skAttacker.SKILLEFFECT[l].IsSP_1Value("sleep"))
					{
						bSleepAttack = true;
						break;
					}
				}
			}
			if (!bSleepAttack && csAttacker.m_owner.COMMANDUSEID == 0 && csAttacker.m_arrSkillEffectForAttack != null)
			{
				for (int m = 0; m < csAttacker.m_arrSkillEffectForAttack.Count; m++)
				{
					if (((SkillEffect)csAttacker.m_arrSkillEffectForAttack[m]).IsSP_1Value("sleep"))
					{
						bSleepAttack = true;
						break;
					}
				}
			}
			bRemoveSleep = !bSleepAttack;
		}
		// Tiny raw damage skips the multipliers and deals 1, or 2 on a crit.
		if ((float)fRawDamage <= 1f)
		{
			nDamage = 1;
			nDamageMirror = -1;
			if (UnityEngine.Random.Range(0, 100) < GetCrirateCal(csAttacker, skAttacker))
			{
				bCritical = true;
				nDamage = 2;
				nDamageMirror = -2;
			}
		}
		else
		{
			// Raw damage is split across nHit hits and halved against a whole foe group. For
			// example 9630 over 2 hits with burst 1 gives 4815, and a roll of 0.8 gives 3852
			// before the hiding, killer and crit factors.
			int nGroupDivisor = 1;
			if (skAttacker.IsTargetType(GameSkill.TARGET._GROUP_FOE))
			{
				nGroupDivisor = 2;
			}
			ObscuredFloat fDamageRoll = UnityEngine.Random.Range(0.77f, 0.88f) + GetAccAtkRate((float)fHitRateObscured);
			ObscuredFloat fCritFactor = UnityEngine.Random.Range(1.2f, 1.5f);
			ObscuredFloat fKillerFactor = 1f + (float)GetKillerAdditionPercentage(csAttacker);
			nDamage = (int)((float)fRawDamage / (float)(ObscuredFloat)(float)nHit * csAttacker.m_fBurst) / nGroupDivisor;
			nDamage = (int)((int)nDamage * (float)fDamageRoll);
			if (m_owner.HIDING)
			{
				nDamage = (int)((int)nDamage * 1.2f);
			}
			nDamage = (int)((int)nDamage * (float)fKillerFactor);
			// A negated copy of the same calculation is run alongside the real value and compared
			// with it further down.
			nDamageMirror = 0 - (int)((float)fRawDamage / (float)(ObscuredFloat)(float)nHit * csAttacker.m_fBurst) / nGroupDivisor;
			nDamageMirror = (int)((int)nDamageMirror * (float)fDamageRoll);
			if (m_owner.HIDING)
			{
				nDamageMirror = (int)((int)nDamageMirror * 1.2f);
			}
			nDamageMirror = (int)((int)nDamageMirror * (float)fKillerFactor);
			if (UnityEngine.Random.Range(0, 100) < GetCrirateCal(csAttacker, skAttacker))
			{
				bCritical = true;
				nDamage = (int)((int)nDamage * (float)fCritFactor);
				nDamageMirror = (int)((int)nDamageMirror * (float)fCritFactor);
			}
		}
		// Attacker effects are applied before the guard check, so a freeze or shock landed by this
		// hit already changes CanGuard's penalty.
		m_bImmuteActive = false;
		ProcessAttackerSkillEffect(csAttacker, skAttacker, acSkillEffectAdd);
		// A successful guard halves the hit and sets m_bGuard, which IsGuard reports once and
		// which stops the command-guard reduction below.
		if (CanGuard())
		{
			nDamage = (int)((int)nDamage * 0.5f);
			nDamageMirror = (int)((int)nDamageMirror * 0.5f);
			m_bGuard = true;
		}
		ObscuredFloat fElmFactor = 1f;
		ObscuredFloat fElmBonus = 0f;
		// Element mode 1 adds 40%, mode 2 takes 40% off, and other values leave 1×.
		if (nElmMode == 1)
		{
			fElmBonus = 0.4f;
		}
		if (nElmMode == 2)
		{
			fElmBonus = -0.4f;
		}
		ObscuredFloat fElmAtkRate = 0f;
		if (csAttacker.m_owner.m_arcaneCardUse != null)
		{
			fElmAtkRate += csAttacker.m_owner.m_arcaneCardUse.ELMATKRate;
		}
		if (csAttacker.m_owner.m_itemSetUse != null)
		{
			for (int n = 0; n < csAttacker.m_owner.m_itemSetUse.Count; n++)
			{
				fElmAtkRate += csAttacker.m_owner.m_itemSetUse[n].ELMATKRate;
			}
		}
		// A negative attacker element rate cancels the element entirely. A positive rate in mode 1
		// replaces the bonus with (1 + 0.4) × (1 + rate): at 0.1 that is 1.54, making the factor
		// 2.54.
		if ((float)fElmAtkRate < 0f)
		{
			fElmBonus = 0f;
			nElmMode = 0;
		}
		else if ((float)fElmAtkRate > 0f && nElmMode == 1)
		{
			fElmBonus = ((float)fElmFactor + (float)fElmBonus) * (1f + (float)fElmAtkRate);
		}
		ObscuredFloat fElmResistRate = 0f;
		if (m_owner.m_arcaneCardUse != null)
		{
			fElmResistRate += m_owner.m_arcaneCardUse.ELMResistRate;
		}
		if (m_owner.m_itemSetUse != null)
		{
			for (int i = 0; i < m_owner.m_itemSetUse.Count; i++)
			{
				fElmResistRate += m_owner.m_itemSetUse[i].ELMResistRate;
			}
		}
		// A negative defender resist also cancels the element. A positive resist shrinks a mode 1
		// bonus (0.4 at 0.5 becomes 0.2) and drops the mode to 0 if the bonus is used up. It
		// deepens a mode 2 penalty (-0.4 becomes -0.6).
		if ((float)fElmResistRate < 0f)
		{
			fElmBonus = 0f;
			nElmMode = 0;
		}
		else if ((float)fElmResistRate > 0f)
		{
			if (nElmMode == 1)
			{
				fElmBonus = (float)fElmBonus - (float)fElmBonus * (float)fElmResistRate;
				if ((float)fElmBonus <= 0f)
				{
					nElmMode = 0;
				}
			}
			if (nElmMode == 2)
			{
				fElmBonus = (float)fElmBonus * (1f + (float)fElmResistRate);
			}
		}
		fElmFactor = (float)fElmFactor + (float)fElmBonus;
		// The element factor only touches hits that used the full damage path, not the 1–2
		// minimum.
		if ((float)fRawDamage > 1f)
		{
			nDamage = (int)((int)nDamage * (float)fElmFactor);
			nDamageMirror = (int)((int)nDamageMirror * (float)fElmFactor);
		}
		// Command guard reduces by a random 40–60% only when no guard triggered on this hit.
		if (!m_bGuard && m_bCommandGuard)
		{
			float fCmdGuardFactor = UnityEngine.Random.Range(0.4f, 0.7f);
			nDamage = (int)((int)nDamage * fCmdGuardFactor);
			nDamageMirror = (int)((int)nDamageMirror * fCmdGuardFactor);
		}
		// Re-encodes the stored ObscuredInt under a new key; the value is unchanged.
		nDamage.RandomizeCryptoKey();
		// Sets GamePlay.data.m_i to 1 when the damage and its negated copy fail to cancel to
		// within 100.
		if (Mathf.Abs(nDamage + nDamageMirror) > 100)
		{
			GamePlay.data.m_i = 1;
		}
		// Both random overwrites here and after HpDamage come after the last use of the variable,
		// so they do not change the result.
		fRawDamage = UnityEngine.Random.Range(0f, 999999f);
		if (nDamage <= 1)
		{
			nDamage = 1;
		}
		// Hits above 99999 are capped unless it is a single hit that is a crit or has a hit rate
		// of 300 or more; those keep full damage and flash the scene.
		if (nDamage > 99999)
		{
			if (((float)fHitRateObscured >= 300f || bCritical) && nHit <= 1)
			{
				SceneManage.curScene.Flash(0.3f);
			}
			else
			{
				nDamage = 99999;
			}
		}
		HpDamage(nDamage, bRemoveSleep);
		int result = nDamage;
		nDamage = UnityEngine.Random.Range(0, 999999);
		return result;
	}

	/// <summary>
	/// Collects the skill's effects plus, when the attacker's COMMANDUSEID is 0, its attack
	/// effects, and applies them to this character. The arcane turn multiplier, attacker level,
	/// ultimate (COMMANDUSEID 4) and group targeting are passed into AddBuffDebuffStat.
	/// acSkillEffectAdd is told about each addition.
	/// </summary>
	public void ProcessAttackerSkillEffect(CharacterStat csAttacker, GameSkill skAttacker, Action<string> acSkillEffectAdd)
	{
		arrListSkillAttacker.Clear();
		if (skAttacker.SKILLEFFECT != null)
		{
			for (int i = 0; i < skAttacker.SKILLEFFECT.Length; i++)
			{
				arrListSkillAttacker.Add(skAttacker.SKILLEFFECT[i]);
			}
		}
		if (csAttacker.m_owner.COMMANDUSEID == 0 && csAttacker.m_arrSkillEffectForAttack != null)
		{
			for (int j = 0; j < csAttacker.m_arrSkillEffectForAttack.Count; j++)
			{
				arrListSkillAttacker.Add((SkillEffect)csAttacker.m_arrSkillEffectForAttack[j]);
			}
		}
		int multipleBuffTurnEffFormArcane = csAttacker.m_owner.GetMultipleBuffTurnEffFormArcane();
		int currentLevel = csAttacker.m_owner.CurrentLevel;
		bool bUlti = csAttacker.m_owner.COMMANDUSEID == 4;
		bool bGroup = skAttacker.target == GameSkill.TARGET._GROUP_FOE;
		for (int k = 0; k < arrListSkillAttacker.Count; k++)
		{
			SkillEffect skillEffect = (SkillEffect)arrListSkillAttacker[k];
			if (skillEffect.UseCastEffect())
			{
				if (!IsImmune())
				{
					if (m_arrSkillEffect.Count == 0)
					{
						AddBuffDebuffStat(skillEffect, currentLevel, bUlti, bGroup, multipleBuffTurnEffFormArcane);
						if (acSkillEffectAdd != null)
						{
							acSkillEffectAdd(skillEffect.SP1);
						}
					}
					else
					{
						// An effect with the same SP_1 already present has its turns reset to the
						// new effect's turns times the arcane multiplier instead of being added
						// again; every matching entry is refreshed.
						bool bAddNew = true;
						for (int l = 0; l < m_arrSkillEffect.Count; l++)
						{
							SkillEffect skillEffect2 = (SkillEffect)m_arrSkillEffect[l];
							if (skillEffect2.IsSameSP_1Value(skillEffect))
							{
								bAddNew = false;
								skillEffect2.TURNEFFECT = skillEffect.TURNEFFECT * multipleBuffTurnEffFormArcane;
							}
						}
						if (bAddNew)
						{
							AddBuffDebuffStat(skillEffect, currentLevel, bUlti, bGroup, multipleBuffTurnEffFormArcane);
							if (acSkillEffectAdd != null)
							{
								acSkillEffectAdd(skillEffect.SP1);
							}
						}
					}
				}
				else
				{
					m_bImmuteActive = true;
				}
			}
			// Debuff effects are added without the immunity check. The callback is told even when
			// AddBuffDebuffStat refused a duplicate name.
			if (skillEffect.UseDebuffEffect())
			{
				AddBuffDebuffStat(skillEffect, currentLevel, bUlti, bGroup, multipleBuffTurnEffFormArcane);
				if (acSkillEffectAdd != null)
				{
					acSkillEffectAdd(skillEffect.GetBuffText());
				}
			}
		}
	}

	/// <summary>
	/// Reports a guard from the last Damage call once and clears the flag, so a second call returns
	/// false.
	/// </summary>
	public bool IsGuard()
	{
		if (m_bGuard)
		{
			m_bGuard = false;
			return true;
		}
		return false;
	}

	public bool IsAlive()
	{
		if (m_nHp <= 0)
		{
			return false;
		}
		return true;
	}

	public int GetTurnPoint()
	{
		return m_nTurnPoint;
	}

	/// <summary>
	/// Dead characters never act. Otherwise each call uses one tick, and the call that reaches 0
	/// reloads the counter and returns true: a counter of 37 acts on the 37th call.
	/// </summary>
	public bool ProcessTurn()
	{
		if (!IsAlive())
		{
			return false;
		}
		m_nTurnPoint--;
		if (m_nTurnPoint <= 0)
		{
			m_nTurnPoint = SpeedToTick();
			return true;
		}
		return false;
	}

	/// <summary>
	/// HP as a fraction of total max HP, floored at 0. Values above 1 are possible if HP was raised
	/// past the current maximum without a clamp.
	/// </summary>
	public float HpScale()
	{
		float fScale = (int)m_nHp / (float)(int)GetAllHPMAX();
		if (fScale < 0f)
		{
			fScale = 0f;
		}
		return fScale;
	}

	/// <summary>
	/// Caps at the total maximum but sets no lower bound.
	/// </summary>
	public void SetHP(int nHp)
	{
		m_nHp = nHp;
		if (m_nHp > GetAllHPMAX())
		{
			m_nHp = GetAllHPMAX();
		}
	}

	public void RecoverHp(int nPoint)
	{
		m_nHp += nPoint;
		if (m_nHp > GetAllHPMAX())
		{
			m_nHp = GetAllHPMAX();
		}
	}

	/// <summary>
	/// Subtracts directly, with no floor and no m_Immortal check, unlike HpDamage.
	/// </summary>
	public void LoseHp(int nPoint)
	{
		m_nHp -= nPoint;
	}

	/// <summary>
	/// Uses the same removable-buff test as NumGoodSkillEffect on both lists, walking backwards so
	/// removals do not skip entries. The attack list must exist.
	/// </summary>
	public void RemoveGoodBuffSkill()
	{
		for (int i = m_arrSkillEffect.Count - 1; i >= 0; i--)
		{
			SkillEffect skillEffect = (SkillEffect)m_arrSkillEffect[i];
			if ((skillEffect.IsBuff() || skillEffect.IsStatus("hiding")) && skillEffect.TURNEFFECT < 999 && !skillEffect.m_bPassive)
			{
				m_arrSkillEffect.RemoveAt(i);
			}
		}
		for (int j = m_arrSkillEffectForAttack.Count - 1; j >= 0; j--)
		{
			SkillEffect skillEffect2 = (SkillEffect)m_arrSkillEffectForAttack[j];
			if ((skillEffect2.IsBuff() || skillEffect2.IsStatus("hiding")) && skillEffect2.TURNEFFECT < 999 && !skillEffect2.m_bPassive)
			{
				m_arrSkillEffectForAttack.RemoveAt(j);
			}
		}
	}

	/// <summary>
	/// Appends thirteen stat values to a byte list through GameUtil.AddByte in the fixed order
	/// below; changing that order changes the resulting byte sequence.
	/// </summary>
	public List<byte> Muskcehc()
	{
		List<byte> list = new List<byte>();
		GameUtil.AddByte(list, m_nHp);
		GameUtil.AddByte(list, m_nHpMax);
		GameUtil.AddByte(list, m_nAtk);
		GameUtil.AddByte(list, m_nDef);
		GameUtil.AddByte(list, m_nMag);
		GameUtil.AddByte(list, m_nSpirit);
		GameUtil.AddByte(list, m_nAcc);
		GameUtil.AddByte(list, m_nEvade);
		GameUtil.AddByte(list, m_nSpeed);
		GameUtil.AddByte(list, m_nLuck);
		GameUtil.AddByte(list, m_nExp);
		GameUtil.AddByte(list, m_nExpDrop);
		GameUtil.AddByte(list, m_nCriticalRate);
		return list;
	}
}
