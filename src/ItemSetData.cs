using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One item set from the player level table ("itemsets"): the item ids of its pieces, the bonus a
/// hero wearing every piece gets (skill effects added as permanent buffs, and rates read from the
/// sp_v1..sp_v4 texts the same way as an arcane card's), and its description by language.
/// </summary>
public class ItemSetData
{
	string[] m_strDesc;
	string[] m_arItemId;
	string[] m_spValue;
	SkillEffect[] m_skillEffect;

	ObscuredFloat m_fIncreaseDMGRate = 1f;
	ObscuredFloat m_fIncreaseDEFRate = 1f;
	ObscuredFloat m_fIncreaseACCRate = 1f;
	ObscuredFloat m_fIncreaseEVDRate = 1f;
	ObscuredFloat m_fIncreaseSPRRate = 1f;
	ObscuredFloat m_fIncreaseSPDRate = 1f;
	ObscuredFloat m_fElementAttackRate = 0f;
	ObscuredFloat m_fElementResistRate = 0f;

	public ItemSetData(JsonData js)
	{
		m_strDesc = new string[js["desc"].Count];
		for (int i = 0; i < m_strDesc.Length; i++)
		{
			m_strDesc[i] = js["desc"][i].ToString();
		}

		m_arItemId = new string[js["item"].Count];
		for (int i = 0; i < m_arItemId.Length; i++)
		{
			m_arItemId[i] = js["item"][i].ToString();
		}

		m_spValue = new string[4];
		for (int i = 0; i < 4; i++)
		{
			m_spValue[i] = js["sp_v" + (i + 1)].ToString();
		}

		JsonData jsEffect = js["skilleffects"];
		m_skillEffect = new SkillEffect[jsEffect.Count];
		for (int i = 0; i < m_skillEffect.Length; i++)
		{
			m_skillEffect[i] = new SkillEffect(HeroDataBase.SkillEffectUse(jsEffect[i].ToString()));
		}

		// As on an arcane card: each slot adds its percentage; DEF lowers the damage taken.
		for (int i = 0; i < 4; i++)
		{
			m_fIncreaseDMGRate = m_fIncreaseDMGRate + GetNum("increase_atk_", i) / 100.0f;
			m_fIncreaseDEFRate = m_fIncreaseDEFRate - GetNum("increase_def_", i) / 100.0f;
			m_fIncreaseACCRate = m_fIncreaseACCRate + GetNum("increase_acc_", i) / 100.0f;
			m_fIncreaseEVDRate = m_fIncreaseEVDRate + GetNum("increase_evd_", i) / 100.0f;
			m_fIncreaseSPRRate = m_fIncreaseSPRRate + GetNum("increase_spr_", i) / 100.0f;
			m_fIncreaseSPDRate = m_fIncreaseSPDRate + GetNum("increase_spd_", i) / 100.0f;
			m_fElementAttackRate = m_fElementAttackRate + GetNum("element_attack_", i) / 100.0f;
			m_fElementResistRate = m_fElementResistRate + GetNum("element_resist_", i) / 100.0f;
		}
		if (m_fIncreaseDEFRate < 0)
		{
			m_fIncreaseDEFRate = 0;
		}
	}

	/// <summary>
	/// The number after strPattern in sp_v(nSlot+1), 0 when that slot does not hold it.
	/// </summary>
	int GetNum(string strPattern, int nSlot)
	{
		if (!m_spValue[nSlot].Contains(strPattern))
			return 0;
		return int.Parse(m_spValue[nSlot].Replace(strPattern, string.Empty));
	}

	bool IsSp(string strSp)
	{
		return System.Array.IndexOf(m_spValue, strSp) >= 0;
	}

	public string Desc
	{
		get { return m_strDesc[OptionSetting.GetCurLanguage()]; }
	}

	public ObscuredFloat DMGRate { get { return m_fIncreaseDMGRate; } }
	public ObscuredFloat DEFRate { get { return m_fIncreaseDEFRate; } }
	public ObscuredFloat ACCRate { get { return m_fIncreaseACCRate; } }
	public ObscuredFloat EVDRate { get { return m_fIncreaseEVDRate; } }
	public ObscuredFloat SPRRate { get { return m_fIncreaseSPRRate; } }
	public ObscuredFloat SPDRate { get { return m_fIncreaseSPDRate; } }
	public ObscuredFloat ELMATKRate { get { return m_fElementAttackRate; } }
	public ObscuredFloat ELMResistRate { get { return m_fElementResistRate; } }

	public ObscuredBool SkillUp1
	{
		get { return IsSp("skill_lv_up_1"); }
	}

	public int GetNumItemInSet()
	{
		return m_arItemId.Length;
	}

	public string GetItemInsetByIndex(int nId)
	{
		return m_arItemId[nId];
	}

	public bool IsIteamSet(string strItemId)
	{
		return System.Array.IndexOf(m_arItemId, strItemId) >= 0;
	}

	/// <summary>
	/// The stat bonus of the set's buffs with that unit ("P" points, "%" percent), in the order
	/// atk, def, spd, acc, evd, spr, hp, cri, luck, mag.
	/// </summary>
	public int[] AllStatBuffText(string strUnit)
	{
		int[] nStat = new int[10];
		for (int i = 0; i < m_skillEffect.Length; i++)
		{
			SkillEffect se = m_skillEffect[i];
			if (!se.UNIT.Equals(strUnit))
				continue;
			AddStat(nStat, se);
		}
		return nStat;
	}

	/// <summary>
	/// What the set's buffs add to the hero's own stats, in the same order as AllStatBuffText:
	/// points as they are, a percentage of the hero's stat.
	/// </summary>
	public int[] AllStatBuff(CharacterSlot slot)
	{
		int[] nStat = new int[10];
		CharacterStat cs = slot.ChStat;
		int[] nBase = new int[] { cs.ATK, cs.DEF, cs.SPEED, cs.ACC, cs.EVD, cs.SPIRIT, cs.HPMAX, cs.CRIRATE, cs.LUCK, cs.MAG };
		for (int i = 0; i < m_skillEffect.Length; i++)
		{
			SkillEffect se = m_skillEffect[i];
			if (se.UNIT.Equals("%"))
			{
				int[] nPercent = new int[10];
				AddStat(nPercent, se);
				for (int j = 0; j < 10; j++)
				{
					nStat[j] += nBase[j] * nPercent[j] / 100;
				}
			}
			else
			{
				AddStat(nStat, se);
			}
		}
		return nStat;
	}

	static void AddStat(int[] nStat, SkillEffect se)
	{
		nStat[0] += se.ATK;
		nStat[1] += se.DEF;
		nStat[2] += se.SPEED;
		nStat[3] += se.ACC;
		nStat[4] += se.EVD;
		nStat[5] += se.SPIRIT;
		nStat[6] += se.HPMAX;
		nStat[7] += se.CRIRATE;
		nStat[8] += se.LUCK;
		nStat[9] += se.MAG;
	}

	/// <summary>
	/// Gives the hero the set's skill effects as permanent buffs.
	/// </summary>
	public void AddItemSetSkillToHero(GameCharacter gChar)
	{
		for (int i = 0; i < m_skillEffect.Length; i++)
		{
			gChar.chStat.AddBuffDebuffStat(m_skillEffect[i], gChar.CurrentLevel, false, false, 1, true, false);
		}
	}

	/// <summary>
	/// At the start of a battle a set with "guard_all_N" guards the hero for N turns.
	/// </summary>
	public void UseStartBattleItemSet(GameCharacter gChar)
	{
		for (int i = 0; i < 4; i++)
		{
			int nGuardTurn = GetNum("guard_all_", i);
			if (nGuardTurn > 0)
			{
				gChar.Guard(nGuardTurn);
				return;
			}
		}
	}
}
