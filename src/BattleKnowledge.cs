/// <summary>
/// What a character has learned in the current fight: how it was hurt, whether its foes heal,
/// and how many turns have passed. GameAI reads it through the owner's SkillCondition rules.
/// </summary>
public class BattleKnowledge
{
	internal bool m_bEnemyHeal;
	internal bool m_bHurtByAttack;
	internal bool m_bHurtByMagic;
	internal bool m_bHurtByBurst;

	// Turns this character has taken, and turns of the whole fight.
	internal int m_CurrentOwnTurn;
	internal int m_CurrentBattleTurn;

	public void Reset()
	{
		m_bEnemyHeal = false;
		m_bHurtByAttack = false;
		m_bHurtByMagic = false;
		m_bHurtByBurst = false;
		m_CurrentOwnTurn = 0;
		m_CurrentBattleTurn = 0;
	}
}
