using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How a character that the game plays picks its skill and its foe: a monster on its turn, a hero
/// in auto mode. The target is an index into the foes, the command a skill slot. Skills for allies
/// reach the caster or every ally by themselves, so the allies need no index.
/// </summary>
public class GameAI
{
	private GameCharacter m_gOwner;
	private GameCharacter[] m_gTarget;

	public GameAI(GameCharacter gOwner, GameCharacter[] gAlly, GameCharacter[] gTarget)
	{
		SetData(gOwner, gAlly, gTarget);
	}

	public void SetData(GameCharacter gOwner, GameCharacter[] gAlly, GameCharacter[] gTarget)
	{
		m_gOwner = gOwner;
		m_gTarget = gTarget;
	}

	/// <summary>
	/// A living foe at random; -1 when none is left.
	/// </summary>
	public int GetRandomID()
	{
		List<int> lstAlive = new List<int>();
		for (int i = 0; i < m_gTarget.Length; i++)
		{
			if (m_gTarget[i] != null && m_gTarget[i].IsAlive())
				lstAlive.Add(i);
		}
		if (lstAlive.Count == 0)
			return -1;
		return lstAlive[Random.Range(0, lstAlive.Count)];
	}

	/// <summary>
	/// The first of the owner's SkillCondition rules that holds and whose skill can be used now
	/// gives the command and how the foe is chosen; without one, the command is GetCmdIDFromAI's
	/// and the foe any living one. A provoking foe is always the target.
	/// </summary>
	public void Decision(out int nTarget, out int nCommand)
	{
		nCommand = -1;
		string strTargetType = string.Empty;
		List<SkillCondition> lstRule = SkillCondition.GetAI(m_gOwner.GetStaticCharData().Prefab);
		if (lstRule != null)
		{
			for (int i = 0; i < lstRule.Count; i++)
			{
				if (lstRule[i].IsTrue(m_gOwner))
				{
					nCommand = lstRule[i].GetCommand(m_gOwner);
					if (nCommand > -1)
					{
						strTargetType = lstRule[i].Target;
						break;
					}
				}
			}
		}
		if (nCommand == -1)
			nCommand = m_gOwner.GetCmdIDFromAI();

		nTarget = m_gOwner.GetProvokeEnemyId(m_gTarget);
		if (nTarget == -1)
			nTarget = GetTargetByType(strTargetType);
	}

	private int GetTargetByType(string strType)
	{
		if (strType != "hp lowest" && strType != "hp highest")
			return GetRandomID();

		ArrayList arrTarget = new ArrayList();
		for (int i = 0; i < m_gTarget.Length; i++)
		{
			if (m_gTarget[i] != null && m_gTarget[i].IsAlive())
				arrTarget.Add(m_gTarget[i]);
		}
		if (arrTarget.Count == 0)
			return -1;
		SortAbleArrayListGameCharacter sortGCharacter = new SortAbleArrayListGameCharacter();
		sortGCharacter.strType = strType;
		arrTarget.Sort(sortGCharacter);
		return System.Array.IndexOf(m_gTarget, arrTarget[0]);
	}
}
