/*
 * Rates a battle from one to three stars. The constructor derives a turn limit and no-mercy and
 * life-break targets from the monster count and boss flag, and zeroes static counters; GetStar
 * compares those counters and the party's remaining HP against the targets. GetStarsConditionText
 * repeats the same arithmetic to fill a text template, so both must change together.
 */
using UnityEngine;

public class StarCalculate {
	private int nNumMaxTurn;
	private bool bFinishInturn;
	private bool bDoNomercyOrLifeBreak;
	private bool bMultipleKill;

	internal static int m_nPlayerTurnUse;
	internal static int m_nNumLifeBreak;
	internal static int m_nNumNomercy;
	internal static int m_nNumMultipleKill;
	private int nMaxNomercy;
	private int nMaxLifeBreak;

	private GameCharacter[] m_player;

	private SceneBattle sceneUse;

	public StarCalculate(int nMaxMonster , bool bHaveBoss, SceneBattle scene){
		sceneUse = scene;

		// Three monsters give 6 turns, one monster gives 5, and a boss multiplies either by 4, so
		// a lone boss allows 20.
		nNumMaxTurn = nMaxMonster * 2;

		if (nMaxMonster == 1) {
			nNumMaxTurn = 5; // One monster
		}

		if (bHaveBoss) { 
			nNumMaxTurn *= 4; //boss
		}

		nMaxNomercy = nMaxMonster * 2;
		nMaxLifeBreak = nMaxMonster;

		// The counters are static, so constructing any instance resets them for all.
		m_nPlayerTurnUse = 0;

		m_nNumLifeBreak  = 0;
		m_nNumNomercy    = 0;
		m_nNumMultipleKill = 0;
	}	

	public static string GetStarsConditionText(GameStage gStage) {
		string s = GameUtil.TEXT ( "stars_condition" );

		int nMaxMonster = gStage.GetNumMonsterInStage ();

		int nNumMaxTurn = nMaxMonster * 2;
		if (nMaxMonster == 1) {
			nNumMaxTurn = 5;
		}
		if (gStage.IsHaveBoss ()) {
			nNumMaxTurn *= 4;
		}


		int nMaxNomercy = nMaxMonster * 2;
		int nMaxLifeBreak = nMaxMonster;

		s = s.Replace ("%d1", "" + nNumMaxTurn);
		s = s.Replace ("%d2", "" +nMaxNomercy);
		s = s.Replace ("%d3", "" +nMaxLifeBreak);

		return s;
	}
		
	internal string ShowDebug(){

		string s = "Nomercy %d / %m or Life Break %ld / %lm";

		s = s.Replace ("%d",  "" + m_nNumNomercy);
		s = s.Replace ("%m",  "" + nMaxNomercy);
		s = s.Replace ("%ld", "" + m_nNumLifeBreak);
		s = s.Replace ("%lm", "" + nMaxLifeBreak);


		s +=	 "\nTurn " + m_nPlayerTurnUse + " / " + nNumMaxTurn;
		s +=	 "\nMultiple Kill :" + (m_nNumMultipleKill < 1?"False":"True" );
		return s;
	}

	internal int GetStar(bool bAllPlayerAlive){
		m_player = sceneUse.AllPlayer;

		int nstar = 1;
		// Fewer than two turns returns three stars at once, skipping every other check.
		if (m_nPlayerTurnUse < 2) {
			nstar = 3;
			return nstar;
		}
		if (m_nPlayerTurnUse <= nNumMaxTurn) {
			bFinishInturn = true;
		} else {
			bFinishInturn = false;
		}

		if (m_nNumLifeBreak >= nMaxLifeBreak || m_nNumNomercy >= nMaxNomercy) {
			bDoNomercyOrLifeBreak = true;
		}

		if (m_nNumMultipleKill >= 1) {
			bMultipleKill = true;
		}
		int nNumCondition = 0;
		float TotalHP = 0;
		float TotalHPMax = 0;
		int i;
		for ( i = 0; i < m_player.Length; i ++){
			// HP values are truncated to int before summing; with zero total max HP the division
			// gives NaN or infinity instead of throwing.
			TotalHP    += (int)m_player[i].chStat.HP;
			TotalHPMax += (int)m_player[i].chStat.HPMAX;
		}
		float fPointStar = TotalHP/TotalHPMax;

		if( fPointStar >= 0.85f ){
			nNumCondition ++;
		}
		if (bFinishInturn) {
			if (bAllPlayerAlive) {
				nNumCondition ++;
			}
		}
		if (bDoNomercyOrLifeBreak) {
			nNumCondition ++;
		}
		if (bMultipleKill) {
			nNumCondition ++;
		}

		// Two or more met conditions give three stars, one gives two, none keeps one.
		if (nNumCondition > 1) {
			nstar = 3;
		}else 
		if (nNumCondition > 0) {
			nstar = 2;
		} 


		return nstar;

	}

}
