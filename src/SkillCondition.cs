using System.Collections.Generic;
using LitJson;

/// <summary>
/// One rule of a character's battle AI. LoadALLAI reads them from the "ai" table of the static
/// player data, a list of rules for each character prefab, tried in order:
///   "ai": { "mo0001": [ { "if": "hp_below", "value": 50, "skill": "heal", "target": "hp lowest" } ] }
/// "if" is always, hp_below (percent of the full HP), own_turn (every value-th turn of its own),
/// battle_turn (from that turn of the fight on), enemy_heal, hurt_by_attack, hurt_by_magic or
/// hurt_by_burst, as the character's BattleKnowledge tells. "skill" is a skill slot, or heal, buff,
/// best or random for its first usable heal or buff, its strongest or a random attack. "target" is
/// hp lowest or hp highest among the living foes, or any of them when left out.
/// </summary>
public class SkillCondition
{
	private static Dictionary<string, List<SkillCondition>> s_dicAI = new Dictionary<string, List<SkillCondition>>();

	private string m_strIf;
	private int m_nValue;
	private string m_strSkill;
	private string m_strTarget = string.Empty;

	public SkillCondition(JsonData js)
	{
		m_strIf = js["if"].ToString();
		m_strSkill = js["skill"].ToString();
		if (GameUtil.JsonDataContainsKey(js, "value"))
			m_nValue = int.Parse(js["value"].ToString());
		if (GameUtil.JsonDataContainsKey(js, "target"))
			m_strTarget = js["target"].ToString();
	}

	public static void LoadALLAI(JsonData jsAI)
	{
		s_dicAI.Clear();
		foreach (string strPrefab in jsAI.Keys)
		{
			List<SkillCondition> lstRule = new List<SkillCondition>();
			for (int i = 0; i < jsAI[strPrefab].Count; i++)
			{
				lstRule.Add(new SkillCondition(jsAI[strPrefab][i]));
			}
			s_dicAI[strPrefab] = lstRule;
		}
	}

	/// <summary>
	/// Null for a prefab that has no rules.
	/// </summary>
	internal static List<SkillCondition> GetAI(string strPrefab)
	{
		List<SkillCondition> lstRule;
		s_dicAI.TryGetValue(strPrefab, out lstRule);
		return lstRule;
	}

	internal string Target { get { return m_strTarget; } }

	internal bool IsTrue(GameCharacter gc)
	{
		BattleKnowledge bk = gc.m_BattleKnowledge;
		switch (m_strIf)
		{
			case "always":			return true;
			case "hp_below":		return gc.chStat.HP < gc.chStat.GetAllHPMAX() * m_nValue / 100f;
			case "own_turn":		return m_nValue > 0 && bk.m_CurrentOwnTurn % m_nValue == 0;
			case "battle_turn":		return bk.m_CurrentBattleTurn >= m_nValue;
			case "enemy_heal":		return bk.m_bEnemyHeal;
			case "hurt_by_attack":	return bk.m_bHurtByAttack;
			case "hurt_by_magic":	return bk.m_bHurtByMagic;
			case "hurt_by_burst":	return bk.m_bHurtByBurst;
		}
		return false;
	}

	/// <summary>
	/// The skill slot the rule picks, or -1 when that skill can't be used now.
	/// </summary>
	internal int GetCommand(GameCharacter gc)
	{
		switch (m_strSkill)
		{
			case "heal":	return gc.GetHealSkillId();
			case "buff":	return gc.GetBuffSkillId();
			case "best":	return gc.GetBestATKCmdId();
			case "random":	return gc.GetRandomATKCmdId();
		}
		int nSlot = int.Parse(m_strSkill);
		if (nSlot < 0 || nSlot >= gc.gSkill.Length || gc.gSkill[nSlot] == null)
			return -1;
		if (gc.gSkill[nSlot].skillType != GameSkill.TYPE_ACTIVE || !gc.CheckSkillCanUse(nSlot))
			return -1;
		// A silenced character has only its basic attack in slot 0.
		if (nSlot != 0 && gc.chStat.IsSilent())
			return -1;
		return nSlot;
	}
}
