/*
 * Each frame advances a tick counter and gathers every living character whose IsInTurnTick accepts
 * that tick. Each is recorded as a SortAble holding its index, with enemies offset by the player
 * count, and its total speed. The list is reused between frames and sorted when it has more than
 * one entry, with the order coming from SortAble's comparison.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class QueueSystem : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		m_listQue = new List<GameCharacter>();
	}
	
	// Update is called once per frame
	void Update()
	{
		m_nTick++;

		if (nArrInturn == null)
		{
			// 20 is only the initial capacity; the list grows if more characters are in turn.
			nArrInturn = new List<SortAble>(20);
		}
		else
		{
			nArrInturn.Clear();
		}

		// collect speed and idx
		for (int i = 0; i < m_gPlayer.Length; i++)
		{
			GameCharacter character = m_gPlayer[i];
			if (character.IsAlive() && character.IsInTurnTick(m_nTick))
			{
				nArrInturn.Add(new SortAble(i, (int)character.chStat.GetAllSpeed()));
			}
		}

		for (int i = 0; i < m_gEnemy.Length; i++)
		{
			GameCharacter character = m_gEnemy[i];
			if (character.IsAlive() && character.IsInTurnTick(m_nTick))
			{
				nArrInturn.Add(new SortAble(i + m_gPlayer.Length, (int)character.chStat.GetAllSpeed()));
			}
		}

		// sort speed and idx
		if (nArrInturn.Count > 1)
		{
			nArrInturn.Sort();
		}

		for (int i = 0; i < nArrInturn.Count; i++)
		{
			int nId = nArrInturn[i].id;
			if (nId < m_gPlayer.Length)
			{
				GameCharacter gc1 = m_gPlayer[nId];
			}
			else 
			{
				GameCharacter gc2 = m_gEnemy[nId - m_gPlayer.Length];
			}
		}

		m_gPlayer[0].IsInTurnTick(m_nTick);
	}

} // class QueueSystem
