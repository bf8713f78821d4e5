/*
 * Controls the stage buttons of an area map. UpdateStage binds each areaSpot child to its stage,
 * locks or enables it and marks the next playable stage, and UpdateArrow points at the last stage
 * played. Update polls every spot each frame, and a released spot becomes the current and last
 * stage before m_CallBackClick runs. Start does no setup unless ABLoader reports ready.
 */
using UnityEngine;
using System.Collections.Generic;

public class AreaMapProcess : MonoBehaviour {
	GameMap		m_Map;
	HudInput[]	m_inp;
	internal int		m_nLastStage = -1;
	internal int 		m_nNextStage;
	
	GameObject	m_goArrow;
	GameObject	m_goNew;
	
	List<GameObject>	m_arrAreaPath;
	
	internal System.Action	m_CallBackClick;

	void Awake () {
		
	}

	/// <summary>
	/// Prefers the next playable stage, then the last stage when its index is above 0, and
	/// otherwise returns a point far to the left at x -1000.
	/// </summary>
	internal Vector3	LastPos() {
		if( m_nNextStage != -1 ) {
			return m_inp[m_nNextStage].transform.position;
		}
		
		if( m_nLastStage > 0 ) {
			return m_inp[m_nLastStage].transform.position;
		}
		
		return new Vector3(-1000f, 0f, 0f);
	}

	void Start () {
		if( !ABLoader.IsReady() ) {
			return;
		}

		m_arrAreaPath = new List<GameObject>();
		
		UpdateStage();

		m_goArrow = GameObject.Find("ArrowCursorMap");
		m_goNew = GameObject.Find("TextNewCursor");

		UpdateArrow();

	}
	
	void	UpdateArrow() {
		m_goArrow.SetActive(false);

		if( m_nLastStage > -1 ) {
			m_goArrow.SetActive(true);
			Vector3	pos = m_inp[m_nLastStage].transform.position;
			pos.y -= 0.1f;
			m_goArrow.transform.position = pos;
		}
	}
	
	/// <summary>
	/// m_inp is sized from the areaPos child count on the first call only; each spot from 0 to
	/// numStage-1 gets its stage and star data.
	/// </summary>
	internal void	UpdateStage() {
		m_Map = GamePlay.GetCurrentMap();

		m_goArrow = GameObject.Find("ArrowCursorMap");
		m_goNew = GameObject.Find("TextNewCursor");

		GameObject goMap		= transform.Find("areaPos").gameObject;
		int mapChildCount = goMap.transform.childCount;
		if( m_inp == null ) { 
			m_inp		= new HudInput[mapChildCount];
		}
		
		for( int i=0; i<m_Map.numStage; i++ ) {
			if( m_inp[i] == null ) {
				m_inp[i]	= transform.Find("areaPos/areaSpot_"+(i+1)).GetComponent<HudInput>();
			}
			AreaSpot	spot	 = m_inp[i].GetComponent<AreaSpot>();
			spot.UpdateStage(m_Map.GetStage(i), m_Map.m_nCurrentDifficult );
		}

		m_nLastStage = GamePlay.data.LastStage(GamePlay.data.CurrentMapId);
		
		bool	bHaveLockStage = true;

		// init basic stage
		for( int i=0; i<mapChildCount; i++ ) {
			if( m_inp[i] == null ) {			
				m_inp[i]	= transform.Find("areaPos/areaSpot_"+(i+1)).GetComponent<HudInput>();
			}
			m_inp[i].name = "areaSpot_"+GamePlay.data.CurrentMapId+"_"+(i+1);
			
			if( !m_Map.GetStage(i).IsPassed() ) {
				bHaveLockStage = false;
			}
			
			// m_nNextStage ends as the highest enabled index; for example, with stages 0 to 2
			// enabled it becomes 2.
			if( i < m_Map.numStage && (m_Map.GetStage(i).IsEnable()) ) {
				m_inp[i].GetComponent<Animator>().Play ("areaSpotIdle",-1,0);
				m_inp[i].m_bEnable = true;
				m_nNextStage = i;
			} else {
				m_inp[i].GetComponent<Animator>().Play ("areaSpotLock");
				m_inp[i].m_bEnable = false;
			}
		}
		
		// bHaveLockStage stays true only when every stage reports passed, and then no stage is
		// marked new; otherwise the new label moves under that stage's star.
		if( bHaveLockStage ) {
			m_nNextStage = -1;
		} else if( m_nNextStage != -1 ) {
			m_goNew.transform.parent = m_inp[m_nNextStage].transform.Find("star");
			m_goNew.transform.localPosition = new Vector3(0, 0.25f, -0.1f);
		}
	}
	
	internal void	UpdateData() {
		for( int i=0; i<m_Map.numStage; i++ ) {
			AreaSpot	spot	 = m_inp[i].GetComponent<AreaSpot>();
			spot.UpdateStage(m_Map.GetStage(i), m_Map.m_nCurrentDifficult );
		}
	}
	
	void Update () {
		if( !ABLoader.IsReady() ) {
			return;
		}

		if( !SceneManage.IsReady() ) {
		 return;
		}

		for( int i=0; i<m_inp.Length; i++ ) {
			if( m_inp[i] != null ) {
				if( m_inp[i].Up ) {
					m_nNextStage = -1;
					GamePlay.data.CurrentStageId = i;
					GamePlay.data.SetLastStageInMap( GamePlay.data.CurrentMapId, GamePlay.data.CurrentStageId );
					m_nLastStage = GamePlay.data.LastStage(GamePlay.data.CurrentMapId);
					UpdateArrow();
					
					if( m_CallBackClick != null ) {
						m_CallBackClick();
					}
				}
				
				// Every spot's button state is cleared each frame after it is read.
				m_inp[i].ClearBtn();
			}
		}
	}
}
