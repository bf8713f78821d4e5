/*
 * Keeps an on-screen turn queue of about twelve plates for the characters in m_gPlayer and
 * m_gEnemy, plus occasional item plates. Each plate carries a queue id: a player index, an enemy
 * index offset by the player count, or 100 for an item. UpdateQue simulates turns by counting each
 * living character's turn point down and adding a plate when it reaches zero, then lays the plates
 * out top to bottom. UseCurrentQueue consumes the front plate and inserts extra plates for
 * characters moved ahead by turn effects. Start must run first, since it creates the list and
 * reads the layout anchors, and both character arrays must be set before any queue call.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class QueList : MonoBehaviour
{
	/// <summary>
	/// QueueData plates in turn order after each sort; index 0 is the plate acting now and is drawn
	/// larger at m_vCurrentQuePos.
	/// </summary>
	ArrayList ListQueIcon;
	/// <summary>
	/// 1 sets every player's turn point to 1 and 2 does the same for every enemy, so that side
	/// reaches zero on the next simulated turn; UpdateQue puts it back to 0 after use.
	/// </summary>
	internal int m_FirstStrikeSide = 0;
	private float m_fYSpace = 5f;
	private float m_fYUse = 5f;
	/// <summary>
	/// Both arrays are indexed by queue id, with enemy i appearing as queue id i +
	/// m_gPlayer.Length.
	/// </summary>
	internal GameCharacter[] m_gPlayer;
	internal GameCharacter[] m_gEnemy;
	private int m_nState = 0;
	/// <summary>
	/// When false, UpdateQue adds no item plates.
	/// </summary>
	internal bool m_bCanUseItem = true;
	/// <summary>
	/// World position of the front plate, copied from the QueuePos/Q_1 anchor in Start.
	/// </summary>
	Vector3 m_vCurrentQuePos;
	/// <summary>
	/// Invoked after every plate is added and at the end of UseCurrentQueue.
	/// </summary>
	System.Action m_acOnQueueChange = null;
	/// <summary>
	/// True until the first fill adds the one-time random jitter to every turn point.
	/// </summary>
	private bool m_bInitialCounter = true;


	/// <summary>
	/// GetQueSelect ignores touches to the right of this world x.
	/// </summary>
	float m_fCheckX;

	internal void SetQueueChangeCallBack(System.Action ac)
	{
		m_acOnQueueChange = ac;
	}

	/// <summary>
	/// Simulated turn counter; each pass of the fill loop in UpdateQue advances it by one, and
	/// plates added in that pass record it as their turn.
	/// </summary>
	int m_nTurnRun = 0;
	/// <summary>
	/// Character plates added since the last item plate; IsItemQueue receives it when deciding
	/// whether another item plate may appear.
	/// </summary>
	int m_nInqueue = 0;
	// Use this for initialization
	void Start ()
	{
		ListQueIcon = new ArrayList();
		// The anchor positions are copied out before QueuePos is destroyed, so the layout survives
		// without the marker objects staying in the scene.
		m_vCurrentQuePos = GameObject.Find("QueuePos/Q_1").transform.position;
		m_fCheckX = GameObject.Find("QueuePos/check").transform.position.x;

		Object.Destroy(GameObject.Find ("QueuePos"));
	}

	/// <summary>
	/// Removes plates whose character is no longer alive, and steps i back after each RemoveAt so
	/// the plate shifted into that slot is still checked. An item plate (id 100) is kept whenever
	/// the parties together have fewer than 100 members, because it falls outside both id ranges.
	/// If anything was removed, pending offsets are folded in through ConfirmQueue.
	/// </summary>
	void ClearDeadQueue()
	{
		bool bClear = false;
		int nCharId;
		for (int i = 0; i < ListQueIcon.Count; ++i)
		{
			nCharId = ((QueueData)ListQueIcon[i]).m_nId;
			if (nCharId < m_gPlayer.Length)
			{
				if (!m_gPlayer[nCharId].IsAlive())
				{
					((QueueData)ListQueIcon[i]).Destroy ();
					ListQueIcon.RemoveAt(i);
					--i;
					bClear = true;
				}
			}
			else if (nCharId >= m_gPlayer.Length && nCharId <= m_gPlayer.Length + m_gEnemy.Length)
			{
				nCharId -= m_gPlayer.Length;
				if (!m_gEnemy[nCharId].IsAlive())
				{
					((QueueData)ListQueIcon[i]).Destroy ();
					ListQueIcon.RemoveAt(i);
					--i;
					bClear = true;
				}
			}
		}

		if (bClear)
			ConfirmQueue ();
	}

	/// <summary>
	/// -2 is the value ShowTarget below passes to plates that are not being marked.
	/// </summary>
	internal void HideTarget()
	{
		for (int i = 0; i < ListQueIcon.Count; ++i)
		{
			((QueueData)ListQueIcon[i]).ShowTarget(-2);
		}
	}

	/// <summary>
	/// Passes nType to every plate whose queue id equals nId and -2 to all others, so only that
	/// character's plates are marked.
	/// </summary>
	internal void ShowTarget(int nId, int nType)
	{
		for (int i = 0; i < ListQueIcon.Count; ++i)
		{
			int nQId = ((QueueData)ListQueIcon[i]).m_nId;
			if (nId == nQId)
				((QueueData)ListQueIcon[i]).ShowTarget(nType);
			else
				((QueueData)ListQueIcon[i]).ShowTarget(-2);
		}
	}

	/// <summary>
	/// Previews a delay. Every plate of character nId except the front one gets an offset of
	/// turnUse*3 turns, and the list is re-sorted; ConfirmQueue later makes the offset permanent.
	/// For example, turnUse 2 gives an offset of 6. A turnUse below 1 clears all offsets instead.
	/// </summary>
	public void UpdateQueueByTurnUse(int nId, int turnUse)
	{
		if(turnUse<1)
		{
			restoreQueue ();
			return;
		}
		if(nId<m_gPlayer.Length){
			
			// The loop starts at 1 so the front plate, the one acting now, keeps its place.
			for (int i = 1; i < ListQueIcon.Count; ++i) {
				QueueData q = (QueueData)ListQueIcon [i];
				if ( q.m_nId == nId) {
					q.m_nTurnOffset = turnUse*3;
				}

			}
		}else{
			for (int i = 1; i < ListQueIcon.Count; ++i) {
				QueueData q = (QueueData)ListQueIcon [i];
				// Enemy plates store the offset id, the same form the caller passes.
				if ( q.m_nId == nId) {
					q.m_nTurnOffset = turnUse*3;
				}

			}
		}
		ListQueIcon.Sort (new SortAbleArrayListQueue());
	}

	/// <summary>
	/// Sets every offset back to 0 and re-sorts, undoing any preview that has not been confirmed.
	/// </summary>
	public void restoreQueue(){
		for (int i = 0; i < ListQueIcon.Count; ++i) {
			QueueData q = (QueueData)ListQueIcon [i];
		
		q.m_nTurnOffset= 0 ;

		}
		ListQueIcon.Sort (new SortAbleArrayListQueue());
	}

	/// <summary>
	/// Removes dead characters' plates, tops the list up to twelve when it is short, then steps
	/// every plate toward its place and recomputes the layout.
	/// </summary>
	public void UpdateQue()
	{
		ClearDeadQueue();

		if (ListQueIcon.Count < 12)
		{
			if (m_bInitialCounter)
			{
				m_bInitialCounter = false;
				for (int i = 0; i < m_gPlayer.Length; ++i)
				{
					// Adds up to a third of the turn point as jitter. Integer Random.Range
					// excludes its maximum, so a turn point of 9 gains 0 to 2.
					m_gPlayer[i].chStat.m_nTurnPoint += Random.Range(0, m_gPlayer[i].chStat.m_nTurnPoint/3);
				}
				for (int i = 0; i < m_gEnemy.Length; ++i)
				{
					m_gEnemy[i].chStat.m_nTurnPoint += Random.Range(0, m_gEnemy[i].chStat.m_nTurnPoint/3);
				}
			}

			// First strike: every player's turn point becomes 1, so on the next simulated turn
			// each one reaches 0 and gets a plate at the current turn.
			if (m_FirstStrikeSide == 1)
			{
				for (int i = 0; i < m_gPlayer.Length; ++i)
				{
					m_gPlayer[i].chStat.m_nTurnPoint = 1;
				}
				m_FirstStrikeSide = 0;
			}

			if (m_FirstStrikeSide == 2)
			{
				for (int i = 0; i < m_gEnemy.Length; ++i)
				{
					m_gEnemy[i].chStat.m_nTurnPoint = 1;
				}
				m_FirstStrikeSide = 0;
			}

			int nIdx = 0;
			while (ListQueIcon.Count < 12)
			{
				// An item plate may join when IsItemQueue allows it and the roll lands on 41 to
				// 99, which happens 59 times in 100; m_nInqueue then restarts at 0.
				if (m_bCanUseItem && GamePlay.data.Player.IsItemQueue(m_nInqueue, m_gPlayer.Length+m_gEnemy.Length) && Random.Range(0, 100) > 40)
				{					
					m_nInqueue = 0;
					AddQueuePlate (null, 100, m_nTurnRun); // 100 mean item that don't have to use.
				}

				GameCharacter gTemp;
				for (int i = 0; i < m_gPlayer.Length; ++i)
				{
					if (m_gPlayer[i].IsAlive())
					{
						// One tick per simulated turn. At 0 or below, the character gets a plate
						// stamped with m_nTurnRun and SpeedToTick is added back, so a character
						// with SpeedToTick 4 that lands exactly on 0 acts every 4 turns.
						m_gPlayer[i].chStat.m_nTurnPoint -= 1;
						if (m_gPlayer[i].chStat.m_nTurnPoint <= 0)
						{
							nIdx = i;
							m_gPlayer[i].chStat.m_nTurnPoint += (int)m_gPlayer[i].chStat.SpeedToTick ();
							gTemp = m_gPlayer[i];
							AddQueuePlate (gTemp, nIdx, m_nTurnRun);
							m_nInqueue += 1;
						}
					}
				}
				for (int i = 0; i < m_gEnemy.Length; ++i)
				{
					if (m_gEnemy[i].IsAlive())
					{
						m_gEnemy[i].chStat.m_nTurnPoint -= 1;
						if (m_gEnemy[i].chStat.m_nTurnPoint <= 0)
						{
							// Enemy plates use the offset id and are drawn in rival style.
							nIdx = i + m_gPlayer.Length;
							m_gEnemy[i].chStat.m_nTurnPoint += (int)m_gEnemy[i].chStat.SpeedToTick ();
							gTemp = m_gEnemy[i];
							AddQueuePlate (gTemp, nIdx, m_nTurnRun, true);
							m_nInqueue += 1;
						}
					}
				}

				++m_nTurnRun;
				// A single pass can push the count past twelve when several characters act on the
				// same turn; the list is sorted once the fill is done.
				if (ListQueIcon.Count >= 12) {
					QueueData firstQ = (QueueData)ListQueIcon [0];
					ListQueIcon.Sort (new SortAbleArrayListQueue());
				}
			}
		}
        {
			QueueData qI;
			// Each plate moves one step toward its target on every call.
			for (int i = 0; i < ListQueIcon.Count; ++i)
			{
				qI = (QueueData) ListQueIcon[i];
				qI.Update();
		}
	    }

        ReTargetQueuePos();
	}

	/// <summary>
	/// Bakes preview offsets into the turns: a plate at turn 5 with offset 6 becomes turn 11 with
	/// offset 0.
	/// </summary>
	void ConfirmQueue()
	{
		for (int i = 0; i < ListQueIcon.Count; ++i)
		{
			QueueData q = (QueueData)ListQueIcon [i];
			q.m_nTurnRun += q.m_nTurnOffset;
			q.m_nTurnOffset = 0;
		}
	}


	/// <summary>
	/// Ends the front plate's turn. Offsets are confirmed first, the acting character is charged
	/// turnUse*3 turn points, and the front plate is removed. Turn effects then shift the remaining
	/// plates, and characters whose turn point has gone negative get extra plates. The list is
	/// re-sorted last and the change callback fires.
	/// </summary>
	public void UseCurrentQueue(int nId = 0, int turnUse = 0)
	{
		ConfirmQueue ();

		QueueData q = (QueueData) ListQueIcon[0];
		int nIdx = 0;
		// Ids of 100 and above are item plates, which have no character to charge.
		if (q.m_nId < 100)
		{
			if (q.m_nId < m_gPlayer.Length)
			{
				CharacterStat ch = m_gPlayer[q.m_nId].chStat;
				ch.m_nTurnPoint += turnUse*3;
			}
			else
			{
				CharacterStat ch = m_gEnemy[q.m_nId - m_gPlayer.Length].chStat;
				ch.m_nTurnPoint += turnUse*3;
			}
		}

		QueueData qD;
		// Turns off highlights and copies each plate character's TurnRelateEffect into
		// m_TurnRelateEffectCal, the working value that UpdateTurnRelateEffect consumes on the
		// remaining plates.
		for (int i = 0; i < ListQueIcon.Count; ++i)
		{
			qD = (QueueData) ListQueIcon[i];
			qD.ShowGrow(false);
			if (qD.CHAR != null)
				qD.CHAR.chStat.m_TurnRelateEffectCal = qD.CHAR.chStat.TurnRelateEffect;
		}
		if(ListQueIcon != null){
			((QueueData)ListQueIcon [0]).Destroy ();
			ListQueIcon.RemoveAt(0);
		}
		for (int i = 0; i < ListQueIcon.Count; ++i)
		{
			qD = (QueueData) ListQueIcon[i];
			qD.UpdateTurnRelateEffect();
		}

		// For each living player whose turn point is negative after the effect is added, plates
		// are inserted from m_nTurnRun plus the effect, stepping by SpeedToTick until the turn
		// point is no longer negative. Example: turn point -5 after the effect, effect -2,
		// SpeedToTick 3 and m_nTurnRun 20 give plates at 21 and 24, leaving a turn point of 1.
		int nInsertTurnPoint = m_nTurnRun;
		for (int i = 0; i < m_gPlayer.Length; i++)
		{
			m_gPlayer[i].chStat.m_nTurnPoint += m_gPlayer[i].chStat.m_TurnRelateEffectCal;
			if (m_gPlayer[i].IsAlive())
			{
				
				if (m_gPlayer[i].chStat.m_nTurnPoint < 0)
				{
					nInsertTurnPoint = m_nTurnRun + m_gPlayer[i].chStat.m_TurnRelateEffectCal;
				}
				while (m_gPlayer[i].chStat.m_nTurnPoint < 0)
				{
					nInsertTurnPoint += (int)m_gPlayer[i].chStat.SpeedToTick ();
					m_gPlayer[i].chStat.m_nTurnPoint += (int)m_gPlayer[i].chStat.SpeedToTick ();
					AddQueuePlate(m_gPlayer[i], i, nInsertTurnPoint);
				}
				
			}
			// Effects are cleared for every character, alive or not, so each one applies only
			// once.
			m_gPlayer[i].chStat.TurnRelateEffect = 0;
			m_gPlayer[i].chStat.m_TurnRelateEffectCal = 0;
		}
		
		// Enemies go through the same insertion, using their offset ids.
		nInsertTurnPoint = m_nTurnRun;
		for (int i = 0; i < m_gEnemy.Length; i++)
		{
			m_gEnemy[i].chStat.m_nTurnPoint += m_gEnemy[i].chStat.m_TurnRelateEffectCal;
			if (m_gEnemy[i].IsAlive())
			{
				if (m_gEnemy[i].chStat.m_nTurnPoint < 0)
				{
					nInsertTurnPoint = m_nTurnRun + m_gEnemy[i].chStat.m_TurnRelateEffectCal;
				}
				while (m_gEnemy[i].chStat.m_nTurnPoint < 0)
				{
					nInsertTurnPoint += (int)m_gEnemy[i].chStat.SpeedToTick ();
					m_gEnemy[i].chStat.m_nTurnPoint += (int)m_gEnemy[i].chStat.SpeedToTick ();
					AddQueuePlate(m_gEnemy[i], i + m_gPlayer.Length, nInsertTurnPoint, true);
				}
			}
			m_gEnemy[i].chStat.TurnRelateEffect = 0;
			m_gEnemy[i].chStat.m_TurnRelateEffectCal = 0;
		}
		
		ListQueIcon.Sort(new SortAbleArrayListQueue());

		if (m_acOnQueueChange != null)
			m_acOnQueueChange ();
	}

	public void Show(bool bShow)
	{
		gameObject.SetActive(bShow);
	}



	/// <summary>
	/// True once every plate's truncated y matches its truncated target y; an empty queue counts as
	/// settled.
	/// </summary>
	public bool IsNotMove()
	{
		{
			QueueData qI;
			for (int i = 0; i < ListQueIcon.Count; ++i)
			{
				qI = (QueueData)ListQueIcon[i];
				if (!qI.IsNotMove())
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The front plate sits at the anchor at scale 0.5. Each later plate, at scale 0.35, is
	/// targeted just below the previous plate's current y minus that plate's sprite height, so the
	/// column stacks without gaps. Scale changes at once, while y only becomes a target that
	/// QueueData.Update eases toward.
	/// </summary>
	void ReTargetQueuePos()
	{
		float x = 0;
		float y = 0;
		float nSizeX = 0;
		float nSizeY = 0;
		float fCurrentQueInterval = 0;
		for (int i = 0; i < ListQueIcon.Count; ++i)
		{
			x = m_vCurrentQuePos.x;
			if (i == 0)
			{
				nSizeX = 0.5f;
				nSizeY = 0.5f;
				y = m_vCurrentQuePos.y;
			}
			else
			{
				nSizeX = 0.35f;
				nSizeY = 0.35f;
				y = ((QueueData)ListQueIcon[i - 1]).GetPosY () - ((QueueData)ListQueIcon[i - 1]).fGetHeight ();
			}
			QueueData q = (QueueData)ListQueIcon [i];
			q.SetSize (nSizeX, nSizeY);
			q.SetPosTargetY (y);
		}

	}

	/// <summary>
	/// Removes up to nNum plates with queue id nIdx, searching from the front and stepping i back
	/// after each removal so no plate is skipped.
	/// </summary>
	public void RemoveQueueFromCharId(int nIdx, int nNum)
	{
		for (int i = 0; i < ListQueIcon.Count; ++i)
		{
			int nCharId = ((QueueData)ListQueIcon[i]).m_nId;
			if (nCharId == nIdx)
			{
				((QueueData)ListQueIcon[i]).Destroy();
				ListQueIcon.RemoveAt(i);
				nNum--;
				--i;
			}
			if(nNum<=0) return;
		}
	}
	/// <summary>
	/// Converts the touch to world space and hit-tests each plate's sprite bounds, treating the
	/// plate position as the top-left corner: x up to x + width, y down to y - height. Returns the
	/// first plate hit.
	/// </summary>
	public QueueData GetQueSelect(Camera cam) {

		if (ListQueIcon == null) {
			return null;
		}
		Vector2 touchP = cam.ScreenToWorldPoint (GameUtil.TouchPos);
		if(touchP.x > m_fCheckX) return null;
		{
			Vector2 pos;
			for (int i = 0; i < ListQueIcon.Count; ++i)
			{
				QueueData qD = (QueueData)ListQueIcon[i];

				float fWidth = qD.fGetWidth ();
				float fHeight = qD.fGetHeight ();
				pos = new Vector2 (qD.GetPosX (), qD.GetPosY ());
				
				if (touchP.x > pos.x && touchP.x < pos.x + fWidth && touchP.y < pos.y && touchP.y > pos.y - fHeight) {
					return qD;
				}	 
			}
		}
		return null;
	}

	/// <summary>
	/// Queue id of the plate acting now, or -1 when the queue is empty.
	/// </summary>
	public int GetCurrentQueueId()
	{
		if (ListQueIcon.Count <= 0)
			return -1;
		return ((QueueData)ListQueIcon[0]).m_nId;
	}
	/// <summary>
	/// nId is a list index, not a queue id; only an empty list is guarded.
	/// </summary>
	public int GetQueueId(int nId)
	{
		if (ListQueIcon.Count <= 0)
			return -1;
		return ((QueueData)ListQueIcon[nId]).m_nId;
	}


	/// <summary>
	/// Counts the run of distinct, awake player plates at the front of the queue. The run stops at
	/// the first enemy or item plate, a repeated player or a sleeping player, and its plates are
	/// highlighted when it holds at least two. Example: P0, P1, P0 gives 2.
	/// </summary>
	public int GetNumBurst()
	{
		int nBurst = 0;
		int ExceptChar = -1;
		ArrayList lstDontShow = new ArrayList();
		ArrayList qList = new ArrayList();
		{
			QueueData qI;
			for (int i = 0; i < ListQueIcon.Count; ++i)
			{
				qI = (QueueData)ListQueIcon[i];
				if (qI.m_nId >= m_gPlayer.Length)
				{
					break;
				}
				bool bExcept = false;
				int nTemp;
				for (int j = 0; j < lstDontShow.Count; ++j)
				{
					nTemp = (int)lstDontShow[j];
					if (nTemp == qI.m_nId)
					{
						bExcept = true;
						break;
					}
				}
				CharacterStat ch = m_gPlayer[qI.m_nId].chStat;
				if (!bExcept && !ch.IsSleep())
				{
					lstDontShow.Add(qI.m_nId);
					qList.Add(qI);
				}
				else 
					break;
			}
		}

		if (qList.Count > 1)
		{
			QueueData qI;
			for (int i = 0; i < qList.Count; ++i)
			{
				qI = (QueueData)qList[i];
				qI.ShowGrow(true);
			}
		}
		return lstDontShow.Count;
	}

	/// <summary>
	/// Same count for enemies: the run stops at a player or item plate, a repeated enemy or a
	/// sleeping one.
	/// </summary>
	public int GetNumRivalBurst()
	{
		int nBurst = 0;
		int ExceptChar = -1;
		ArrayList lstDontShow = new ArrayList();
		ArrayList qList = new ArrayList();
		{
			QueueData qI;
			for (int i = 0; i < ListQueIcon.Count; ++i)
			{
				qI = (QueueData)ListQueIcon[i];
				if (qI.m_nId < m_gPlayer.Length || qI.m_nId >= m_gPlayer.Length + m_gEnemy.Length)
				{
					break;
				}
				CharacterStat ch = m_gEnemy[qI.m_nId - m_gPlayer.Length].chStat;
				if (!lstDontShow.Contains(qI.m_nId) && !ch.IsSleep())
				{
					lstDontShow.Add(qI.m_nId);
					qList.Add(qI);
				}
				else 
					break;
			}
		}

		if (qList.Count > 1)
		{
			QueueData qI;
			for (int i = 0; i < qList.Count; ++i)
			{
				qI = (QueueData)qList[i];
				qI.ShowGrow(true);
			}
		}
		return lstDontShow.Count;
	}

	/// <summary>
	/// Returns false without adding when a plate with the same id already sits at nTurnRun,
	/// counting its offset. Otherwise it places the new plate at the anchor at scale 0.5 if the
	/// list is empty, or just below the last plate at scale 0.35. The plate is appended unsorted,
	/// so callers sort afterwards.
	/// </summary>
	public bool AddQueuePlate(GameCharacter gc, int nId, int nTurnRun, bool bRival = false)
	{
		float fPosY = m_fYUse;
		float fPosX = 0;

		QueueData qI;
		for (int i = ListQueIcon.Count-1; i > -1; --i)
		{
			qI = (QueueData) ListQueIcon[i];
			if (qI.m_nTurnRun+qI.m_nTurnOffset == nTurnRun && nId == qI.m_nId)
			{
				return false;
			}
		}


		// A null character always produces an item plate with id 100, whatever nId was passed.
		qI = new QueueData();
		if (gc == null)
		{
			qI.InitPlate(100, null, transform, false);
		}
		else
			qI.InitPlate(nId, gc, transform, bRival);
		float fSizeX = 0;
		float fSizeY = 0;
		int nCount = ListQueIcon.Count;
		fPosX = m_vCurrentQuePos.x;
		if (nCount == 0)
		{
			fSizeX = 0.5f;
			fSizeY = 0.5f;
			fPosY = m_vCurrentQuePos.y;
		}
		else
		{
			fSizeX = 0.35f;
			fSizeY = 0.35f;
			fPosY = ((QueueData)ListQueIcon[nCount - 1]).GetPosY() - ((QueueData)ListQueIcon[nCount - 1]).fGetHeight();
		}
		qI.SetPos(fPosX, fPosY, fSizeX, fSizeY);
		qI.SetPosTargetX(fPosX);
		qI.SetPosTargetY(fPosY);

		qI.Update();

		ListQueIcon.Add(qI);

		qI.m_nTurnRun = nTurnRun;
		if (m_acOnQueueChange != null)
			m_acOnQueueChange ();

		return true;
	}

	/// <summary>
	/// Re-enters a revived character. Its turn point is halved, then it is ticked once for each
	/// turn from the front plate's turn up to the last plate's turn, excluding the last. On turns
	/// where the check passes, it gains SpeedToTick and a plate. Example: turns 10 to 16 simulate
	/// 10 through 15. The list is re-sorted at the end.
	/// </summary>
	public void UpdateReviveQueue(int nId, bool bIsPlayer = true)
	{
		int nRun = ((QueueData)ListQueIcon [0]).m_nTurnRun;
		int nEnd = ((QueueData)ListQueIcon [ListQueIcon.Count-1]).m_nTurnRun;
		if (bIsPlayer)
		{
			m_gPlayer[nId].chStat.m_nTurnPoint = (m_gPlayer[nId].chStat.m_nTurnPoint/2);
			for (; nRun < nEnd; ++nRun)
			{
				m_gPlayer[nId].chStat.m_nTurnPoint -= 1;

				if (m_gPlayer[nId].m_nTurnPoint <= 0)
				{
					m_gPlayer[nId].chStat.m_nTurnPoint += (int)m_gPlayer[nId].chStat.SpeedToTick ();
					AddQueuePlate(m_gPlayer[nId], nId, nRun);
				}
			}
		}
		else
		{
			int nQueNum = nId + m_gPlayer.Length;
			m_gEnemy[nId].chStat.m_nTurnPoint = (m_gEnemy[nId].chStat.m_nTurnPoint/2);
			for (; nRun < nEnd; ++nRun)
			{
				m_gEnemy[nId].chStat.m_nTurnPoint -= 1;

				if (m_gEnemy[nId].m_nTurnPoint <= 0)
				{
					m_gEnemy[nId].chStat.m_nTurnPoint += (int)m_gEnemy[nId].chStat.SpeedToTick ();
					AddQueuePlate(m_gEnemy[nId], nQueNum, nRun, true);
				}
			}
		}

		ListQueIcon.Sort (new SortAbleArrayListQueue());
	}

	/// <summary>
	/// Destroys every plate and empties the list. With bRevieveAll, turns restart at 0 and living
	/// in-turn players get plates, one pass per turn, until a random count runs out. Each living
	/// player then starts from a full SpeedToTick turn point.
	/// </summary>
	public void ResetQueue(bool bRevieveAll = false)
	{
		if(ListQueIcon != null){
			// Remove old queue
			for (int i = 0; i < ListQueIcon.Count; ++i)
			{
				((QueueData)ListQueIcon[i]).Destroy();
			}
			ListQueIcon.Clear();
		}


		if (bRevieveAll)
		{
			// Integer Random.Range excludes its maximum, so 4 players give a count of 1 to 3 and a
			// single player gives 1.
			int nSize = Random.Range(1, m_gPlayer.Length);
			if (nSize <= 0)
				nSize = 1;

			m_nTurnRun = 0;
			while (nSize > 0)
			{
				for (int i = 0; i < m_gPlayer.Length; ++i)
				{
					GameCharacter ch = m_gPlayer[i];
					if (ch.IsAlive() && ch.IsInTurn())
					{
						AddQueuePlate(ch, i, m_nTurnRun);
						--nSize;
					}
				}
				++m_nTurnRun;
			}

			ListQueIcon.Sort (new SortAbleArrayListQueue());

			for (int i = 0; i < m_gPlayer.Length; ++i)
			{
				GameCharacter ch = m_gPlayer[i];
				if (ch.IsAlive())
				{
					ch.chStat.m_nTurnPoint = (int)ch.chStat.SpeedToTick();
				}
			}
		}
	}
}
