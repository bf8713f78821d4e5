/*
 * Builds and maintains the battle's turn-order strip of plates. Each plate is a QueueData holding
 * a character id and the turn run it acts on: players use their own index, enemies are offset by
 * the player count, and item plates use 100. UpdateQue keeps at least twelve plates by ticking
 * every living character's turn point down once per turn run and adding a plate when the point
 * reaches zero, then lays the plates out top to bottom. UseCurrentQueue consumes the head plate,
 * applies pending turn effects and re-sorts, while the turn-use, revive and reset methods adjust
 * plates between turns. Start must run first, because placement reads the anchor it captures.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public partial class QueList : MonoBehaviour
{
	private void Start()
	{
		ListQueIcon = new ArrayList();
		// The head plate's anchor and the x limit used by GetQueSelect are copied out here, before
		// the marker object is destroyed two lines below.
		m_vCurrentQuePos = GameObject.Find("QueuePos/Q_1").transform.position;
		m_fCheckX = GameObject.Find("QueuePos/check").transform.position.x;
		Destroy(GameObject.Find("QueuePos"));
	}

	internal void SetQueueChangeCallBack(Action ac)
	{
		// Invoked after every added plate and at the end of UseCurrentQueue; a null callback is
		// skipped.
		m_acOnQueueChange = ac;
	}

	void ClearDeadQueue()
	{
		bool flag = false;
		// Removes plates of characters that are no longer alive and, if any were removed, folds
		// pending offsets into turn runs through ConfirmQueue. i is stepped back after each
		// RemoveAt so the plate that slides into slot i is still checked.
		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			int num = ((QueueData)ListQueIcon[i]).m_nId;
			if (num < m_gPlayer.Length && !m_gPlayer[num].IsAlive())
			{
				((QueueData)ListQueIcon[i]).Destroy();
				ListQueIcon.RemoveAt(i);
				i--;
				flag = true;
			}

			if (num >= m_gPlayer.Length && num <= m_gPlayer.Length + m_gEnemy.Length)
			{
				// Enemy ids start at the player count, so subtracting it gives the enemy index;
				// with 3 players, id 4 maps to m_gEnemy[1].
				num -= (int)m_gPlayer.Length;	
				if (!m_gEnemy[num].IsAlive())
				{
					((QueueData)ListQueIcon[i]).Destroy();
					ListQueIcon.RemoveAt(i);
					i--;
					flag = true;
				}
			}
		}
		if (flag)
		{
			ConfirmQueue();
		}
	}

	internal void HideTarget()
	{
		// Type -2 is also what ShowTarget below passes to every plate except those of nId.
		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			((QueueData)ListQueIcon[i]).ShowTarget(-2);
		}
	}

	internal void ShowTarget(int nId, int nType)
	{
		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			int num = ((QueueData)ListQueIcon[i]).m_nId;
			if (nId == num)
			{
				((QueueData)ListQueIcon[i]).ShowTarget(nType);
			}
			else
			{
				((QueueData)ListQueIcon[i]).ShowTarget(-2);
			}
		}
	}

	public void UpdateQueueByTurnUse(int nId, int turnUse)
	{
		// Previews a turn-use by setting an offset on later plates of nId, leaving the head plate
		// at index 0 alone. The offset changes order only through the sort, and it becomes
		// permanent only when ConfirmQueue runs. A turnUse of 0 or less clears every offset
		// instead.
		if (turnUse < 1)
		{
			restoreQueue();
			return;
		}

		if (nId < m_gPlayer.Length)
		{
			for (int i = 1; i < ListQueIcon.Count; i++)
			{
				QueueData queueData = (QueueData)ListQueIcon[i];
				if (queueData.m_nId == nId)
				{
					queueData.m_nTurnOffset = turnUse * 3; //3 turn use move before 2 UNIT
				}
			}
		}
		else
		{
			for (int i = 1; i < ListQueIcon.Count; i++)
			{
				QueueData queueData = (QueueData)ListQueIcon[i];
				if (queueData.m_nId == nId)
				{
					queueData.m_nTurnOffset = turnUse * 3; //3 turn use move before 2 UNIT
				}
			}
		}

		IComparer comparer = new SortAbleArrayListQueue();
		ListQueIcon.Sort(comparer);
	}
	public void restoreQueue()
	{
		// Drops every previewed offset and re-sorts, undoing UpdateQueueByTurnUse.
		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			QueueData queueData = (QueueData)ListQueIcon[i];
			queueData.m_nTurnOffset = 0;
		}
		
		IComparer comparer = new SortAbleArrayListQueue();
		ListQueIcon.Sort(comparer);
	}
	public void UpdateQue()
	{
		ClearDeadQueue();

		// Refilling happens only below twelve plates; existing plates are still updated and laid
		// out at the end either way.
		if (ListQueIcon.Count < 12) 
		{
		   
			// Only on the first refill, each turn point gets a random bonus; the integer
			// Random.Range excludes its upper bound, so a point of 9 gains 0 to 2.
			if (m_bInitialCounter) 
			{
				m_bInitialCounter = false;

				for (int i = 0; i < m_gPlayer.Length; i++) 
				{
					m_gPlayer [i].chStat.m_nTurnPoint += UnityEngine.Random.Range (0, m_gPlayer [i].chStat.m_nTurnPoint / 3);
				}

				for (int i = 0; i < m_gEnemy.Length; i++)
				{
					m_gEnemy [i].chStat.m_nTurnPoint += UnityEngine.Random.Range (0, m_gEnemy [i].chStat.m_nTurnPoint / 3);
				}
			}

			// A first strike side of 1 sets every player's point to 1 so they all reach zero on
			// the first tick below; 2 does the same for enemies. The flag is cleared so this
			// applies once.
			if (m_FirstStrikeSide == 1) 
			{
				for (int i = 0; i < m_gPlayer.Length; i++) 
				{
					m_gPlayer [i].chStat.m_nTurnPoint = 1;
				}
				m_FirstStrikeSide = 0;
			}

			if (m_FirstStrikeSide == 2) 
			{
				for (int i = 0; i < m_gEnemy.Length; i++) 
				{
					m_gEnemy [i].chStat.m_nTurnPoint = 1;
				}
				m_FirstStrikeSide = 0;
			}

			int nId = 0;
			// Each pass is one turn run: every living character's point drops by one, and any that
			// reach zero get a plate at m_nTurnRun and are refilled by their SpeedToTick. A point
			// of 2 with a tick of 4 gives no plate on run 0, a plate on run 1, and the next one
			// four runs later.
			while (ListQueIcon.Count < 12)
			{
				// An item plate may be added first when items are allowed and IsItemQueue accepts
				// the count; Range(0, 100) > 40 passes for 59 of the 100 values. m_nInqueue counts
				// character plates added since the last item plate.
				if (m_bCanUseItem && GamePlay.data.Player.IsItemQueue (m_nInqueue, m_gPlayer.Length + m_gEnemy.Length) && UnityEngine.Random.Range (0, 100) > 40) 
				{
					m_nInqueue = 0;
					AddQueuePlate (null, 100, m_nTurnRun);
				}

				for (int i = 0; i < m_gPlayer.Length; i++)
				{
					if (m_gPlayer[i].IsAlive())
					{
						m_gPlayer[i].chStat.m_nTurnPoint--;
						if( m_gPlayer[i].chStat.m_nTurnPoint <= 0)
						{ 
						nId = i;
						m_gPlayer[i].chStat.m_nTurnPoint += (int)m_gPlayer[i].chStat.SpeedToTick();
							GameCharacter gc = m_gPlayer[i];
						AddQueuePlate(gc, nId, m_nTurnRun );
						m_nInqueue++;
						}
					}
				}

				for (int i = 0; i < m_gEnemy.Length; i++)
				{
					if (m_gEnemy[i].IsAlive())
					{
						m_gEnemy[i].chStat.m_nTurnPoint--;
						if( m_gEnemy[i].chStat.m_nTurnPoint <= 0)
						{ 
						nId = i + m_gPlayer.Length;
						m_gEnemy[i].chStat.m_nTurnPoint += (int)m_gEnemy[i].chStat.SpeedToTick();
							GameCharacter gc = m_gEnemy[i];
							AddQueuePlate(gc, nId, m_nTurnRun,true);
						m_nInqueue++;
						}
					}
				}

				m_nTurnRun++;

				// Sorting waits until the target is met, so plates added across several runs are
				// ordered together.
				if (ListQueIcon.Count >= 12) 
				{
					IComparer sortAbelPlate = new SortAbleArrayListQueue ();
					ListQueIcon.Sort(sortAbelPlate);
				}
			}
		}

		// Each plate animates, then its target position is recomputed from the current order.
		for (int i = 0; i < ListQueIcon.Count; i++)
		{	
			QueueData queuedata = (QueueData)ListQueIcon[i];
			queuedata.Update();
		}

		ReTargetQueuePos();
	}

	void ConfirmQueue()
	{
		// Moves previewed offsets into m_nTurnRun, so a later restoreQueue no longer undoes them.
		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			QueueData queuedata = (QueueData)ListQueIcon[i];
			queuedata.m_nTurnRun += queuedata.m_nTurnOffset;
			queuedata.m_nTurnOffset = 0;
		}
	}

	public void UseCurrentQueue(int nId = 0, int turnUse = 0)
	{
		// Offsets are confirmed before the head plate is read, so a previewed turn-use stays in
		// effect.
		ConfirmQueue();
		QueueData qd = (QueueData)ListQueIcon[0];

		//player 1st
		if (qd.m_nId < 100) 
		{
			// Only character plates are charged; item plates with id 100 skip this. The acting
			// character's turn point grows by three per turn used, delaying its next
			// tick-generated plate.
			if (qd.m_nId < m_gPlayer.Length)
			{
				CharacterStat chStat = m_gPlayer[qd.m_nId].chStat;
				chStat.m_nTurnPoint += turnUse * 3; //3 turn use move before 2 UNIT
			}
			else
			{
				CharacterStat chStat = m_gEnemy[qd.m_nId - m_gPlayer.Length].chStat;
				chStat.m_nTurnPoint += turnUse * 3; //3 turn use move before 2 UNIT
			}
		}

		// Each character's pending TurnRelateEffect is copied into m_TurnRelateEffectCal before
		// the head plate goes; that copy is what is applied to turn points below.
		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			QueueData queuedata = (QueueData)ListQueIcon[i];
			queuedata.ShowGrow(false);
			if(queuedata.CHAR != null) 
			{
				queuedata.CHAR.chStat.m_TurnRelateEffectCal = queuedata.CHAR.chStat.TurnRelateEffect;
			}
		}

		// Remove First Queue List
		if (ListQueIcon != null) {
			((QueueData)ListQueIcon [0]).Destroy ();
			ListQueIcon.RemoveAt (0);
		}

		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			QueueData queuedata = (QueueData)ListQueIcon[i];
			queuedata.UpdateTurnRelateEffect();
		}
		//players
		int interTurn = m_nTurnRun;
		for (int p = 0; p < m_gPlayer.Length; p++)
		{
			// A living player pushed below zero gains plates until the point is back at zero or
			// above. With m_nTurnRun 10, an effect of -5 and a point of 2, the point becomes -3
			// and interTurn starts at 5; one pass with a tick of 4 adds a plate at run 9 and
			// leaves a point of 1.
			m_gPlayer[p].chStat.m_nTurnPoint += m_gPlayer[p].chStat.m_TurnRelateEffectCal;

			if (m_gPlayer[p].IsAlive())
			{
				if(m_gPlayer[p].chStat.m_nTurnPoint < 0)
				{
					interTurn = m_nTurnRun + m_gPlayer[p].chStat.m_TurnRelateEffectCal;
				}
				while(m_gPlayer[p].chStat.m_nTurnPoint < 0)
				{
					interTurn += (int)m_gPlayer[p].chStat.SpeedToTick();
					m_gPlayer[p].chStat.m_nTurnPoint += (int)m_gPlayer[p].chStat.SpeedToTick();
						AddQueuePlate(m_gPlayer[p], p, interTurn );
				}
			}
			// Both effect fields are cleared for every player, alive or not, so an effect is not
			// applied a second time.
			m_gPlayer[p].chStat.TurnRelateEffect = 0;
			m_gPlayer[p].chStat.m_TurnRelateEffectCal = 0;
		}
		
		//emenies
		interTurn = m_nTurnRun;
		for (int p = 0; p < m_gEnemy.Length; p++)
		{
			m_gEnemy[p].chStat.m_nTurnPoint += m_gEnemy[p].chStat.m_TurnRelateEffectCal;
			if (m_gEnemy[p].IsAlive())
			{
				if(m_gEnemy[p].chStat.m_nTurnPoint < 0)
				{
					interTurn = m_nTurnRun + m_gEnemy[p].chStat.m_TurnRelateEffectCal;
				}
				while(m_gEnemy[p].chStat.m_nTurnPoint < 0)
				{
					interTurn += (int)m_gEnemy[p].chStat.SpeedToTick();
					m_gEnemy[p].chStat.m_nTurnPoint += (int)m_gEnemy[p].chStat.SpeedToTick();
						AddQueuePlate(m_gEnemy[p], p + m_gPlayer.Length, interTurn,true);
				}
			}
			m_gEnemy[p].chStat.TurnRelateEffect = 0;
			m_gEnemy[p].chStat.m_TurnRelateEffectCal = 0;
		}

		IComparer comparer = new SortAbleArrayListQueue();
		// Plates added above went to the end of the list, so the sort puts them in place before
		// listeners are notified.
		ListQueIcon.Sort(comparer);

		if(m_acOnQueueChange != null)
		{
			m_acOnQueueChange ();
		}
	}

	public void Show(bool bShow)
	{
		this.gameObject.SetActive(bShow);
	}

	public bool IsNotMove()
	{
		// Returns true only when no plate reports movement; an empty list gives true.
		for(int i = 0; i < ListQueIcon.Count; ++i)
		{
			QueueData queuedata = (QueueData)ListQueIcon[i];	
			if(!queuedata.IsNotMove()) 
			{
				return false;
			}
		}
		return true;
	}

	void ReTargetQueuePos()
	{
		float x = 0.0f, y = 0.0f;
		float fScaleX = 0.0f;
		float fScaleY = 0.0f;
		// Stacks plates downward from the anchor. The head plate sits on the anchor at scale 0.5,
		// and each later plate at scale 0.35 has its top at the previous plate's y minus that
		// plate's height. With an anchor y of 3 and a head plate 0.5 high, the second plate
		// targets y 2.5.
		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			x = m_vCurrentQuePos.x;
			if(i == 0)
			{
				fScaleX = 0.5f;
				fScaleY = 0.5f;
				y = m_vCurrentQuePos.y;
			}
			else
			{
				fScaleX = 0.35f;
				fScaleY = 0.35f;
				y = ((QueueData)ListQueIcon[i-1]).GetPosY() 
					- ((QueueData)ListQueIcon[i-1]).fGetHeight();
			}
			QueueData groundIcon = (QueueData)ListQueIcon[i];
			groundIcon.SetSize(fScaleX, fScaleY);
			groundIcon.SetPosTargetY(y);
		}
	}

	public void RemoveQueueFromCharId(int nIdx, int nNum)
	{
		// Removes up to nNum plates of character nIdx, scanning from the head. With nNum of zero
		// or less, the loop stops after the first plate and removes it only if it matches.
		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			int id = ((QueueData)ListQueIcon[i]).m_nId;
			if (id == nIdx)
			{
				((QueueData)ListQueIcon[i]).Destroy();
				ListQueIcon.RemoveAt(i);
				nNum--;
				i--;
			}
			if (nNum <= 0)
			{
				break;
			}
		}
	}

	public QueueData GetQueSelect(Camera cam)
	{
		if (ListQueIcon == null)
		{
			return null;
		}

		Vector2 pos = (Vector2)cam.ScreenToWorldPoint(GameUtil.TouchPos);

		// Touches right of the captured check x are rejected before any plate is tested.
		if (pos.x > m_fCheckX)
		{
			return null;
		}

		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			QueueData queueData = (QueueData)ListQueIcon[i];
			float fWidth = queueData.fGetWidth();
			float fHeight = queueData.fGetHeight();
			Vector2 barPos = new Vector2(queueData.GetPosX(), queueData.GetPosY());
			// A plate's position is treated as its top-left corner: it covers x to x plus width,
			// and y down to y minus height.
			if (pos.x > barPos.x && 
				pos.x < barPos.x + fWidth &&
				pos.y < barPos.y &&
				pos.y > barPos.y - fHeight)
			{
				return queueData;
			}
		}
		return null;
	}

	public int GetCurrentQueueId()
	{
		if (ListQueIcon.Count <= 0)
		{
			return -1;
		}
		return ((QueueData)ListQueIcon[0]).m_nId;
	}

	public int GetQueueId(int nId)
	{
		if (ListQueIcon.Count <= 0)
		{
			return -1;
		}
		// nId is a list index here, not a character id.
		return ((QueueData)ListQueIcon[nId]).m_nId;
	}
	
	public int GetNumBurst()
	{
		ArrayList arrId = new ArrayList();
		ArrayList arrqueEffect = new ArrayList();

		// Counts the run of player plates at the head of the queue that belong to distinct,
		// non-sleeping players. The run ends at the first enemy or item plate, repeated player or
		// sleeping player. With three players and a queue of ids 0, 2, 4, 1, the result is 2.
		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			QueueData queueData = (QueueData)ListQueIcon[i];
			if (queueData.m_nId >= m_gPlayer.Length)
			{
				break;
			}
			bool bExist = false;
			for (int j = 0; j < arrId.Count; j++)
			{
				int n = (int)arrId[j];
				if (n == queueData.m_nId)
				{
					bExist = true;
					break;
				}
			}
			CharacterStat chStat = m_gPlayer[queueData.m_nId].chStat;
			if (! bExist && !chStat.IsSleep() )
			{
				arrId.Add(queueData.m_nId);
				arrqueEffect.Add(queueData);
			}
			else
			{
				break;
			}
		}

		// Plates glow only when the run holds two or more plates.
		if (arrqueEffect.Count > 1)
		{
			for (int i = 0; i < arrqueEffect.Count; i++)
			{
				QueueData queueData = (QueueData)arrqueEffect[i];
				queueData.ShowGrow(true);
			}
		}
		return arrId.Count;
	}

	
	/// <summary>
	/// The enemy mirror of GetNumBurst. It stops at the first player or item plate.
	/// </summary>
	public int GetNumRivalBurst()
	{
		ArrayList arrId = new ArrayList();
		ArrayList arrqueEffect = new ArrayList();

		for (int i = 0; i < ListQueIcon.Count; i++)
		{
			QueueData queueData = (QueueData)ListQueIcon[i];
			if (queueData.m_nId < m_gPlayer.Length || queueData.m_nId >= m_gPlayer.Length + m_gEnemy.Length)
			{
				break;
			}
			// The id is mapped back to the enemy array by subtracting the player count.
			CharacterStat chStat = m_gEnemy[queueData.m_nId - m_gPlayer.Length].chStat;
			
			if (!arrId.Contains(queueData.m_nId) && !chStat.IsSleep())
			{
				arrId.Add(queueData.m_nId);
				arrqueEffect.Add(queueData);
			}
			else
			{
				break;
			}
		}

		if (arrqueEffect.Count > 1)
		{
			for (int i = 0; i < arrqueEffect.Count; i++)
			{
				QueueData queueData = (QueueData)arrqueEffect[i];
				queueData.ShowGrow(true);
			}
		}
		return arrId.Count;
	}

	public bool AddQueuePlate(GameCharacter gc , int nId, int nTurnRun,bool bRival = false)
	{
		float x = m_fYUse, y = 0.0f;
		// The plate is refused, returning false, when one for the same id already sits on the same
		// effective turn, meaning its run plus any previewed offset. This stops repeated calls for
		// one turn from duplicating plates.
		for (int i = ListQueIcon.Count - 1; i > -1; i--)
		{
			QueueData queueData = (QueueData)ListQueIcon[i];
			if (queueData.m_nTurnRun + queueData.m_nTurnOffset == nTurnRun && 
				nId == queueData.m_nId )
			{
				return false;
			}
		}

		QueueData queue = new QueueData();
		if (gc == null) 
		{
			// A null character builds an item plate with id 100, whatever nId was passed.
			queue.InitPlate (100, null, this.transform, false);
		} 
		else 
		{
			queue.InitPlate (nId, gc ,this.transform , bRival);
		}

		float fScaleX = 0.0f;
		float fScaleY = 0.0f;
		int nCount = ListQueIcon.Count;
		// The new plate is placed directly in the slot below the current last plate, so it appears
		// in place; ReTargetQueuePos moves it after a sort.
		x = m_vCurrentQuePos.x;
		if (nCount == 0)
		{
			fScaleX = 0.5f;
			fScaleY = 0.5f;
			y = m_vCurrentQuePos.y;
		}
		else
		{
			fScaleX = 0.35f;
			fScaleY = 0.35f;
			y = ((QueueData)ListQueIcon[nCount - 1]).GetPosY() 
				- ((QueueData)ListQueIcon[nCount - 1]).fGetHeight();
		}
		queue.SetPos(x , y , fScaleX ,fScaleY);
		queue.SetPosTargetX(x);
		queue.SetPosTargetY(y);
		queue.Update();
		ListQueIcon.Add(queue);
		// The duplicate check above and the sorts read this turn run.
		queue.m_nTurnRun = nTurnRun;

		if(m_acOnQueueChange != null)
		{
			m_acOnQueueChange();
		}

		return true;
	}

	public void UpdateReviveQueue(int nId, bool bIsPlayer = true)
	{
		// Re-seeds plates for a revived character. Its stat turn point is halved, then ticked once
		// per turn run from the head plate's run up to, but not including, the last plate's run.
		// Plates are added at those runs when the check passes, and the list is re-sorted at the
		// end.
		int first   = ((QueueData)ListQueIcon[0]).m_nTurnRun;
		int nCount  = ((QueueData)ListQueIcon[ListQueIcon.Count - 1]).m_nTurnRun;
		if (bIsPlayer)
		{
			m_gPlayer[nId].chStat.m_nTurnPoint /= 2;
			for (; first < nCount; first++)
			{
				m_gPlayer[nId].chStat.m_nTurnPoint--;
				if (m_gPlayer[nId].m_nTurnPoint <= 0)
				{
					m_gPlayer[nId].chStat.m_nTurnPoint += (int)m_gPlayer[nId].chStat.SpeedToTick();
					AddQueuePlate(m_gPlayer[nId], nId, first);
				}
			}
		}
		else
		{
			int nIdx = nId + m_gPlayer.Length;
			m_gEnemy[nId].chStat.m_nTurnPoint /= 2;
			for (; first < nCount; first++)
			{
				m_gEnemy[nId].chStat.m_nTurnPoint--;
				if (m_gEnemy[nId].m_nTurnPoint <= 0)
				{
					m_gEnemy[nId].chStat.m_nTurnPoint += (int)m_gEnemy[nId].chStat.SpeedToTick();
					AddQueuePlate(m_gEnemy[nId], nIdx, first, true);
				}
			}
		}
		IComparer sortAbelPlate = new SortAbleArrayListQueue();
		ListQueIcon.Sort(sortAbelPlate);
	}

	public void ResetQueue(bool bRevieveAll = false)
	{
		if (ListQueIcon != null)
		{
			for (int i = 0; i < ListQueIcon.Count; i++)
			{
				((QueueData)ListQueIcon[i]).Destroy();
			}
			ListQueIcon.Clear();
		}

		if (bRevieveAll)
		{
			// The integer Random.Range excludes its upper bound, so num runs from 1 to the player
			// count minus 1; the guard keeps it at least 1.
			int num = UnityEngine.Random.Range(1, m_gPlayer.Length);
			if (num <= 0)
			{
				num = 1;
			}

			m_nTurnRun = 0;
			// Each pass is one turn run that adds a plate for every living player in turn, so the
			// final run can add more plates than num still asked for.
			while (num > 0)
			{
				for (int i = 0; i < m_gPlayer.Length; i++)
				{
					GameCharacter character = m_gPlayer[i];
					if (character.IsAlive() && character.IsInTurn())
					{
						AddQueuePlate(character, i, m_nTurnRun);
						num--;
					}
				}
				m_nTurnRun++;
			}

			IComparer comparer = new SortAbleArrayListQueue();
			ListQueIcon.Sort(comparer);

			// Afterwards, each living player's turn point is set to one full tick.
			for (int i = 0; i < m_gPlayer.Length; i++)
			{
				GameCharacter character = m_gPlayer[i];
				if (character.IsAlive())
				{
					character.chStat.m_nTurnPoint = (int)character.chStat.SpeedToTick();
				}
			}
		}
	}

} // class QueList
