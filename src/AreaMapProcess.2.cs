/*
 * Drives the stage spots of an area map, where each child of areaPos is a clickable spot, locked
 * or idle depending on its stage. UpdateStage fills the spot array and refreshes each spot from
 * the current map. It also picks the next stage to mark with the "new" label and records the last
 * played stage. UpdateArrow then puts the arrow cursor under that last stage. Update polls every
 * spot for a release, makes the clicked stage current and last in the game data, moves the arrow
 * and invokes m_CallBackClick.
 */
using UnityEngine;

public partial class AreaMapProcess : MonoBehaviour {
	void Awake(){
		
	}
	
	internal Vector3 LastPos()
	{
		// Prefers the next playable stage, then the last played one, and otherwise returns a point
		// far off to the left.
		if (m_nNextStage != -1)
			return m_inp[m_nNextStage].transform.position;
		if (m_nLastStage > 0)
			return m_inp[m_nLastStage].transform.position;
		
		return new Vector3(-1000, 0, 0);
	}
	
	// Use this for initialization
	void Start () {
		// Nothing is set up while the asset loader is not ready.
		if (false == ABLoader.IsReady())
			return;
		
		m_arrAreaPath = new System.Collections.Generic.List<GameObject>();
		
		UpdateStage();
		m_goArrow = GameObject.Find("ArrowCursorMap");
		m_goNew   = GameObject.Find ("TextNewCursor");
		UpdateArrow();
	}
	
	
	void UpdateArrow()
	{
		m_goArrow.SetActive(false);
		// The arrow is hidden unless a last stage is recorded; then it sits 0.1 below that spot.
		if (m_nLastStage > -1) 
		{
			m_goArrow.SetActive(true);
			Vector3 vLastpos = m_inp[m_nLastStage].transform.position;
			vLastpos.y -= 0.1f;
			m_goArrow.transform.position = vLastpos;
		}
	}
	
	internal void UpdateStage()
	{
		m_Map = GamePlay.GetCurrentMap();
		
		m_goArrow = GameObject.Find("ArrowCursorMap");
		m_goNew   = GameObject.Find ("TextNewCursor");
		
		GameObject goAreaPos = transform.Find("areaPos").gameObject;
		
		int iCntPos = goAreaPos.transform.childCount;
		
		if (null == m_inp)
		{
			// Sized by the number of spot children, which may be more than the map's stages.
			m_inp				= new HudInput[iCntPos];
		}

		for (int i=0; i<m_Map.numStage;++i) {
			
			if (null == m_inp[i])
				m_inp[i] = transform.Find("areaPos/areaSpot_" + (i + 1)).GetComponent<HudInput>();
			AreaSpot goAreaSpot = m_inp[i].GetComponent<AreaSpot>();
			
			goAreaSpot.UpdateStage(m_Map.GetStage(i), m_Map.m_nCurrentDifficult);
		}

		m_nLastStage = GamePlay.data.LastStage(GamePlay.data.CurrentMapId);
		
		bool bCleared = true;
		for (int i=0; i<iCntPos; ++i)
		{
			if (null == m_inp[i]) {
				m_inp[i] = transform.Find("areaPos/areaSpot_" + (i + 1)).GetComponent<HudInput>();
			}
			
			m_inp[i].name = "areaSpot_" + GamePlay.data.CurrentMapId + "_" + (i + 1);
			
			if (false == m_Map.GetStage(i).IsPassed())
			{
				bCleared = false;
			}
			// Spots beyond numStage stay locked; among enabled spots, the loop leaves m_nNextStage
			// on the highest index.
			if (i < m_Map.numStage && true == m_Map.GetStage(i).IsEnable() )
			{
				m_inp[i].GetComponent<Animator>().Play("areaSpotIdle", -1, 0);
				m_inp[i].m_bEnable = true;
				m_nNextStage = i;
			}
			else
			{
				m_inp[i].GetComponent<Animator>().Play ("areaSpotLock");
				m_inp[i].m_bEnable = false;
			}
		}
		if (true == bCleared) // All stage is cleared
			m_nNextStage = -1;
		else if (m_nNextStage != -1) {
			// The "new" label is reparented under the next stage's star and placed just above it.
			m_goNew.transform.parent = m_inp[m_nNextStage].transform.Find("star");
			m_goNew.transform.localPosition = new Vector3(0, 0.25f, -0.1f);
		}
	}
	
	internal void UpdateData()
	{
		for (int i=0; i<m_Map.numStage;++i) {
			
			AreaSpot goAreaSpot = m_inp[i].GetComponent<AreaSpot>();
			
			goAreaSpot.UpdateStage(m_Map.GetStage(i), m_Map.m_nCurrentDifficult);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!ABLoader.IsReady()) { return; }
		if (!SceneManage.IsReady()) { return; }
		
		for (int i=0; i<m_inp.Length; ++i)
		{
			if (m_inp[i] != null)
			{
				if (m_inp[i].Up)
				{
					m_nNextStage = -1;
					
					GamePlay.data.CurrentStageId = i;
					GamePlay.data.SetLastStageInMap(GamePlay.data.CurrentMapId, GamePlay.data.CurrentStageId);	
					
					m_nLastStage = GamePlay.data.LastStage(GamePlay.data.CurrentMapId);
					
					UpdateArrow();
					
					if (m_CallBackClick != null)
						m_CallBackClick();
				}
				// Input is cleared every frame on every spot, so each release is handled once.
				m_inp[i].ClearBtn();
			}
		}
	}
}
