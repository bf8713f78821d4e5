/*
 * Each frame advances a tick counter and collects the living player and enemy characters whose
 * IsInTurnTick accepts that tick. Each one becomes a SortAble entry holding its queue id, offset
 * by the player count for enemies, and its total speed, and the list is sorted when more than one
 * qualifies. m_gPlayer and m_gEnemy must be assigned before the first Update.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class QueueSystem : MonoBehaviour {

	List<GameCharacter> m_listQue;
	internal GameCharacter[] m_gPlayer;
	internal GameCharacter[] m_gEnemy;
	private int m_nTick;
	private List<SortAble> nArrInturn;
	// Use this for initialization
	void Start () {
		m_listQue = new List<GameCharacter>();
	}
	
	// Update is called once per frame
	void Update () {
		m_nTick++;
		if (nArrInturn == null)
		{
			// The list is created once with capacity 20 and cleared on every later frame.
			nArrInturn = new List<SortAble>(20);
		}
		else
		{
			nArrInturn.Clear();
		}
		for (int i = 0; i < m_gPlayer.Length; i++)
		{
			GameCharacter ch = m_gPlayer[i];
			if (ch.IsAlive() && ch.IsInTurnTick(m_nTick))
				nArrInturn.Add(new SortAble(i, (int)ch.chStat.GetAllSpeed()));
		}
		for (int i = 0 ; i < m_gEnemy.Length; i++)
		{
			GameCharacter ch = m_gEnemy[i];
			if (ch.IsAlive() && ch.IsInTurnTick(m_nTick))
				nArrInturn.Add(new SortAble(i + m_gPlayer.Length, (int)ch.chStat.GetAllSpeed()));
		}
		
		int nCount = nArrInturn.Count;
		
		if (nCount > 1)
			nArrInturn.Sort();
		
		GameCharacter gCh;
		for (int i = 0; i < nCount; i++)
		{
			int nIndx = nArrInturn[i].id;
			if(nIndx < m_gPlayer.Length)
				gCh = m_gPlayer[nIndx];
			else
				gCh = m_gEnemy[nIndx - m_gPlayer.Length];

		}
		GameCharacter ch1 = m_gPlayer[0];
		bool bT = ch1.IsInTurnTick(m_nTick);
	}
}
