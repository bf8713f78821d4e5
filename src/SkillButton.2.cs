/*
 * Drives the battle skill bar. Start finds five skill buttons plus the item, guard and burst
 * buttons in the scene, and routes every mouse-up to OnBtClick. UpdateBtn then fills the five
 * skill slots, one LoadIcon coroutine per slot. Show and Hide toggle the bar, and Update retints
 * the buttons every frame and tracks touch highlighting. A click is stored in m_nButtonClick and
 * reported through m_acOnClickSkill. Callers read it with GetButtonClicked or take it with
 * UseButtonClicked, and it expires 0.2 seconds later. Button ids are read from the names 'skill
 * N', 'item' and 'guard'.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class SkillButton : MonoBehaviour
{
	Animator m_anim;
	
	SpriteRenderer[] 	m_sprIcon;
	/// <summary>
	/// Touch candidates in a fixed order: indices 0 to 4 are the skill buttons, 5 is item, 6 guard
	/// and 7 burst. ProcessMouseOver picks the glow by this index, not by the name-based id.
	/// </summary>
	List<HudInput> 		m_arrSkButton;
	
	public HudInput[] 		m_SkillBtn;
	
	HudInput m_SkillBurst;
	HudInput m_SkillItem;
	HudInput m_SkillGuard;
	
	
	GameObject[] m_objCoolDown;
	
	GameObject 	m_burstGrow;		//	光圏
	TypogenicText		m_burstText; 		//	burst text
	
	GameObject m_SkillGrow1;
	GameObject m_SkillGrow2;
	
	ColorEffect	m_colorEffect;
	
	int	m_nBtnDone;
	
	/// <summary>
	/// Last clicked id, or -1 when there is none: 0 to 4 for skills, 6 burst, 7 item, 8 guard.
	/// </summary>
	int m_nButtonClick = -1;
	int m_nButtonHilight = -1;
	
	int m_nNumSkill = 0;
	/// <summary>
	/// 0 while idle and tracking touch, 1 for the 0.2 seconds after a click; ChangeState also
	/// zeroes m_fDelayTime.
	/// </summary>
	int	m_nState = 0;
	float m_fDelayTime = 0;
	
	/// <summary>
	/// White times 0.6 gives (0.6, 0.6, 0.6, 0.6), and adding 0.4 alpha makes an opaque grey (0.6,
	/// 0.6, 0.6, 1).
	/// </summary>
	Color	m_clSkillEnable			= Color.white * 0.6f + new Color(0,0,0,0.4f);
	Color	m_clTarget				= Color.white * 0.6f + new Color(0,0,0,0.4f);
	/// <summary>
	/// Last tint applied to each of the five skill buttons, so Update only calls UpdateBtnSelected
	/// when the chosen tint changes.
	/// </summary>
	Color[] m_clStatusUse			= new Color[5];
	/// <summary>
	/// Red is 0.2 + 0.4 = 0.6, giving opaque dark red (0.6, 0, 0, 1).
	/// </summary>
	Color	m_clDead				= new Color(1f*0.2f+0.5f*0.8f,0,0,1);
	
	Color	m_fColorCurrent			= new Color(0,0,0,0);
	float	m_fHilightTime			= 0;
	bool	m_bTouchDown			= false;
	
	public Action<int>	m_acOnClickSkill = null;
	public Action<int>	m_acOnHilightSkill = null;
	public Action<int>	m_acOnUnHilightSkill = null;
	
	void Start ()
	{
		// Nothing is looked up until assets are ready, and m_SkillBtn then stays null, which
		// Update also checks.
		if (ABLoader.IsReady() == false) return;
		
		m_anim = gameObject.GetComponent<Animator>();
	
		m_sprIcon = new SpriteRenderer[5];
		m_SkillBtn = new HudInput[5];
		m_objCoolDown = new GameObject[5];
		
		m_arrSkButton = new List<HudInput>();
		
		GameObject go;
		
		for (int i = 0; i < 5; i++)
		{
			// Scene buttons skill3D_1 to skill3D_5 fill slots 0 to 4, so each path must exist.
			go = GameObject.Find("Skill_Interface/skill3D_" + (i+1));
			
			m_SkillBtn[i] = go.GetComponent<HudInput>();
			m_arrSkButton.Add(m_SkillBtn[i]);
		}
		
		go = GameObject.Find("Skill_Interface/skill3D_item");
		
		m_SkillItem = go.GetComponent<HudInput>();
		m_arrSkButton.Add(m_SkillItem);
		
		
		go = GameObject.Find("Skill_Interface/skill3D_guard");
		
		
		m_SkillGuard = go.GetComponent<HudInput>();
		m_arrSkButton.Add(m_SkillGuard);
		

		
		m_SkillGrow1 = GameObject.Find("Skill_Interface/skill_grow1");
		m_SkillGrow2 = GameObject.Find("Skill_Interface/skill_grow2");
		
		m_SkillBurst = GameObject.Find("Skill_Interface/skill_burst").GetComponent<HudInput>();
		m_burstGrow = GameObject.Find("Skill_Interface/skill_burst/effburst").gameObject;
		// Renamed so that name parsing in GetBtnHilight and OnBtClick yields id 6, and
		// StoryRuntime locks can address it as 'skill 6'.
		m_SkillBurst.name = "skill 6";
		
		GameObject textGo = m_SkillBurst.transform.Find("skill_text").gameObject;
		m_burstText = textGo.GetComponent<TypogenicText>();
		
		m_arrSkButton.Add(m_SkillBurst);
		
			// Each skill slot gets its own cooldown icon; the icon and its button stay hidden
			// until LoadIcon runs.
			for (int i = 0; i < m_SkillBtn.Length; i++)
			{
				m_objCoolDown[i] = (GameObject)GameObject.Instantiate(Resources.Load ("Battle_UI/coolDownIcon"));
				m_sprIcon[i] = m_SkillBtn[i].GetComponent<SpriteRenderer>();
				m_SkillBtn[i].gameObject.SetActive(false);
				
				m_SkillBtn[i].SetMouseUpCallback		(OnBtClick);
				
				m_objCoolDown[i].SetActive(false);
			}
			
			m_SkillBurst.SetMouseUpCallback(OnBtClick);
			m_SkillItem.SetMouseUpCallback(OnBtClick);
			m_SkillGuard.SetMouseUpCallback(OnBtClick);
		
			uiCam = GameObject.FindWithTag("ui_cam").GetComponent<Camera>();
			
			// Starts hidden: Hide plays 'out' and clears m_bShow and bInit.
			Hide();
	}
	
	bool bInit = false;
	GameSkill[] m_gSkill;
	bool m_bSilence = false;
	
	/// <summary>
	/// Runs once per Show/Hide cycle, because only Hide clears bInit. LoadIcon indexes gSkill from
	/// 0 to 4, so it needs at least five entries.
	/// </summary>
	public void UpdateBtn(GameSkill[] gSkill, bool bIsSilence = false)
	{
		if (bInit) return;
		
		m_bSilence = bIsSilence;
	
		m_nBtnDone = 0;
		
		m_nNumSkill = gSkill.Length;
		m_nNumActiveSkill = m_nNumSkill;
		
		m_gSkill = gSkill;
		
		for (int i = 0; i < m_SkillBtn.Length; i++)
		{
			// Each coroutine fills one slot, and the fifth to finish plays 'in'.
			StartCoroutine(LoadIcon(i, bIsSilence));
		}
		
		bInit = true;
	}
	
	public IEnumerator LoadIcon(int id, bool bIsSilence)
	{
		yield return new WaitForEndOfFrame();
		
		m_SkillBtn[id].gameObject.SetActive(true);
		m_objCoolDown[id].SetActive(true);
		
		int nIdUse = id;
		
		
		m_SkillBtn[id].m_bEnable = true;
		m_SkillBtn[id].m_bUseAnimate = true;
		
		
		// Buttons for skill type 1, or for a skill below level 1, don't animate on press. A skill
		// below level 1 also loses its cooldown icon.
		if (m_gSkill[id].skillType == 1 || m_gSkill[id].m_nCurrentLV < 1)
		{
			m_SkillBtn[id].m_bUseAnimate = false;
		}
		
		if (m_gSkill[id].m_nCurrentLV < 1)
		{
			m_objCoolDown[id].SetActive(false);
		}
		
		if (id == 0)
		{
		}
		else
		{
			// Silence disables slots 1 to 4 only; slot 0 stays enabled and keeps its existing
			// sprite.
			if (bIsSilence) m_SkillBtn[id].m_bEnable = false;
				
			
			// Icons are fetched with id - 1, so slot 1 asks its GameSkill for sprite 0.
			m_sprIcon[id].sprite = m_gSkill[id].GetSprite(id-1);
		}
		
		m_SkillBtn[id].ClearBtn();
		
		// The name 'skill N' is where GetBtnHilight, OnBtClick and the StoryRuntime lock checks
		// read the id from.
		m_SkillBtn[id].name = "skill " + id;
		
		m_nBtnDone++;
		
		//updare cooldown
		m_objCoolDown[id].transform.parent = m_SkillBtn[id].transform;
		m_objCoolDown[id].transform.localPosition = Vector3.zero;
		m_objCoolDown[id].GetComponent<coolDownIcon>().SetSkill(m_gSkill[id]);
		
		if (m_nBtnDone >= 5)
		{
			m_anim.Play("in");
		}
	}
	
	Vector3 GetPosFromPixel(float fX, float fY)
	{
		Vector3 vPos;
		// Screen Y is flipped with Screen.height - fY, for pixel coordinates measured from the
		// top; z is then flattened to the UI plane.
		vPos = uiCam.ScreenToWorldPoint(new Vector3(fX, Screen.height - fY, 0));
		
		vPos.z = 0;
		
		return vPos;
	}
	
	public void Show(int numBurst = 1)
	{
		gameObject.SetActive(true);
		m_anim.Play("in");
		m_bShow = true;
		
		ClearGrow();
		
		if (m_SkillBurst != null)
		{
			SpriteRenderer temp = m_SkillBurst.GetComponent<SpriteRenderer>();
				
			m_burstGrow.gameObject.SetActive(false);
			if (numBurst < 2)
			{
				m_SkillBurst.gameObject.SetActive(false);
				m_burstText.Text = string.Empty;
				m_burstText.gameObject.SetActive(false);
			}
			else
			{
				m_SkillBurst.gameObject.SetActive(true);
				// The label is 100 plus the gauge, so a gauge of 25 shows '125%'.
				m_burstText.Text = (100+PlayerData.m_fBurstGuage)+"%";
				m_burstText.gameObject.SetActive(true);
				
				// The burst glow shows only while the player's burst is at maximum.
				m_burstGrow.gameObject.SetActive(GamePlay.data.Player.IsBurstMax());
			}
			
			burstStatusColor = temp.color;
			
			if (StoryRuntime.Get().IsLock("burst") == true)
			{
				GameUtil.UpdateBtnSelected(m_SkillBurst, clDim);
			}
		}
		
		
		if (m_SkillItem != null)
		{
			// The item button appears only when the bag holds an item and the fight is not an
			// arena fight.
			if (GamePlay.data.Player.ItemBag.IsHasItem() == true && m_bArenaFight == false)
			{
				m_SkillItem.gameObject.SetActive(true);
			}
			else
			{
				m_SkillItem.gameObject.SetActive(false);
			}
		}
	}
	
	public void Hide()
	{
		bInit = false;
		m_bShow = false;
		m_anim.Play("out");
	}

	void Update ()
	{
		// m_fDelayTime keeps counting while the bar is hidden, so a click pending in state 1 still
		// expires.
		if (ABLoader.IsReady() == false || m_SkillBtn == null || m_bProcess == false) return;
		
		m_fDelayTime += Time.deltaTime;
		
		if (m_bShow == false) return;
		
		if (m_nState == 0)
			{
			if (m_SkillBtn == null) return;
			
			// Tint priority per button: story lock, then level below 1, then silence (not slot 0),
			// else white. Each tint is applied only when it differs from the cached m_clStatusUse
			// entry.
			for (int i = 0; i < m_SkillBtn.Length; i++)
			{
				if (m_SkillBtn[i] != null)
				{
					if (StoryRuntime.Get().IsLock(m_SkillBtn[i].name) == true)
					{
						if (m_clStatusUse[i] != clSkillLock)
						{
							m_clStatusUse[i] = clSkillLock;
							GameUtil.UpdateBtnSelected(m_SkillBtn[i], m_clStatusUse[i]);
						}
					}
					else if (m_gSkill != null && m_gSkill[i] != null && m_gSkill[i].m_nCurrentLV < 1)
					{
						if (m_clStatusUse[i] != clSkillLevel_0)
						{
							m_clStatusUse[i] = clSkillLevel_0;
							GameUtil.UpdateBtnSelected(m_SkillBtn[i], m_clStatusUse[i]);
						}
					}
					else if (m_bSilence == true && i != 0)
				{
						if (m_clStatusUse[i] != clSkillSilent)
						{
							m_clStatusUse[i] = clSkillSilent;
							GameUtil.UpdateBtnSelected(m_SkillBtn[i], m_clStatusUse[i]);
						}
					}
					else
					{
						if (m_clStatusUse[i] != Color.white)
						{
							m_clStatusUse[i] = Color.white;
							GameUtil.UpdateBtnSelected(m_SkillBtn[i], Color.white);
						}
					}
				}
			}
			
			if (sprBurst == null)
			{
				sprBurst = m_SkillBurst.GetComponent<SpriteRenderer>();
			}
			
			// A story lock on 'skill 6' both dims and disables the burst button; otherwise the
			// button is enabled and white.
			if (StoryRuntime.Get().IsLock("skill 6") == true)
			{
				if (sprBurst.color != clDim)
				{
					GameUtil.UpdateBtnSelected(m_SkillBurst, clDim);
				}
				
				m_SkillBurst.m_bEnable = false;
			}
			else
			{
				m_SkillBurst.m_bEnable = true;
				
				if (sprBurst.color != Color.white)
				{
					GameUtil.UpdateBtnSelected(m_SkillBurst, Color.white);
				}
			}
			ProcessMouseOver();
		}
		else if (m_nState == 1 && m_fDelayTime > 0.2f)
		{
			m_nButtonClick = -1;
			ChangeState	(0);
		}
		
		// ClearBtn runs on every skill button every frame, in either state.
		for (int i = 0; i < m_SkillBtn.Length; i++)
		{
			if (m_SkillBtn[i] != null)
			{
				m_SkillBtn[i].ClearBtn();
			}
		}
	}
	
	/// <summary>
	/// While a touch is held, highlights the nearest usable button. On release it sends -2 to
	/// m_acOnUnHilightSkill once.
	/// </summary>
	void ProcessMouseOver()
	{
		if (GameUtil.IsTouchDown())
		{
			m_bTouchDown = true;
			
			Vector3 vClick = GameUtil.TouchPos;
			
			Vector3 vPos = uiCam.ScreenToWorldPoint(vClick);
			
			float fDisNearest = 1000;
			int nIdNearest = -1;
			
			
			// Locked, hidden and disabled buttons are skipped, and so is every button during a
			// story conversation. With nothing left, nIdNearest stays -1 and fDisNearest stays
			// 1000.
			for (int i = 0; i < m_arrSkButton.Count; i++)
			{
				if (m_arrSkButton[i] != null)
				{
					if (StoryRuntime.Get().IsLock(m_arrSkButton[i].name) == true) continue;
					if (StoryRuntime.Get().IsTalking() == true) continue;
					
					if (m_arrSkButton[i].gameObject.activeSelf == false) 
					{
						continue;
					}
					
					if (m_arrSkButton[i].m_bEnable == false)
					{
						continue;
					}
					
					
					// Assigning to Vector2 drops z, so the distance is measured in the screen
					// plane only.
					Vector2 disPos = vPos - m_arrSkButton[i].transform.position;
					float fDis = disPos.magnitude;
					
					if (fDis < fDisNearest)
					{
						fDisNearest = fDis;
						nIdNearest = i;
					}
				}
			}
			
			
			// Only a touch within 0.4 world units of a button highlights it; the leftover 1000
			// fails this test.
			if (fDisNearest < 0.4f)
			{
				// Converts the list index to the name-based id: index 7 (burst) gives 6, 5 (item)
				// gives 7 and 6 (guard) gives 8.
				int hightIcon = GetBtnHilight(nIdNearest);
				
				if (m_nButtonHilight != hightIcon)
				{
					ClearGrow();
					
					// Slot 0 and the item, guard and burst buttons use the first glow; slots 1 to
					// 4 use the second.
					if (nIdNearest == 0)
					{
						m_SkillGrow1.GetComponent<SpriteRenderer>().color = Color.white;
						m_SkillGrow1.transform.position = m_arrSkButton[nIdNearest].transform.position;
					}
					else if (nIdNearest < 5)
					{
						m_SkillGrow2.GetComponent<SpriteRenderer>().color = Color.white;
						m_SkillGrow2.transform.position = m_arrSkButton[nIdNearest].transform.position;
					}
					else if (nIdNearest == 5 || nIdNearest == 6 || nIdNearest == 7)
					{
						m_SkillGrow1.GetComponent<SpriteRenderer>().color = Color.white;
						m_SkillGrow1.transform.position = m_arrSkButton[nIdNearest].transform.position;
					}
					
					m_nButtonHilight = hightIcon;
				}
				
				// The highlight callback fires on every frame the touch stays in range, not only
				// when the highlight changes.
				if (m_acOnHilightSkill != null)
				{
					m_acOnHilightSkill(m_nButtonHilight);
				}
			}
		}
		else
		{
			if (m_bTouchDown == true && m_acOnUnHilightSkill != null)
			{
				m_acOnUnHilightSkill(-2);
			}
			
			m_bTouchDown = false;
		}
	}
	
	
	/// <summary>
	/// Uses the same id scheme as OnBtClick: 'item' gives 7, 'guard' gives 8, and any other name
	/// gives the number after its last space, so 'skill 3' gives 3.
	/// </summary>
	int GetBtnHilight(int nIdNearest)
	{
		int nReturn = 0;
		
		if (m_arrSkButton[nIdNearest].name.Contains("item"))
		{
			nReturn = 7;
		}
		else if (m_arrSkButton[nIdNearest].name.Contains("guard"))
		{
			nReturn = 8;
		}
		else
		{
			string[] strSplit = m_arrSkButton[nIdNearest].name.Split(" "[0]);
			nReturn = int.Parse(strSplit[strSplit.Length-1]);
		}
		
		return nReturn;
	}
	
	void OnBtClick(GameObject go)
	{	
		int skID = 0;
		HudInput gob = go.GetComponent<HudInput>();
		
		if (gob.name.Contains("item"))
		{
			skID = 7;	
		}
		else if (gob.name.Contains("guard"))
		{
			skID = 8;
		}
		else
		{
			string[] strSplit = gob.name.Split(" "[0]);
			skID = int.Parse(strSplit[strSplit.Length-1]);
		}
		
		// Story locks are checked by button name, and any tap during a story conversation is
		// ignored.
		if (StoryRuntime.Get().IsLock(gob.name) == true) return;
		if (StoryRuntime.Get().IsTalking() == true) return;
		
		// Skill slots reject type 1 skills and skills below level 1; burst, item and guard are
		// always accepted.
		if (skID < 6) 
		{
			if (m_gSkill[skID].skillType == 1)
			{
				return;
			}
			
			if (m_gSkill[skID].m_nCurrentLV < 1)
			{
				return;
			}
			
			m_nButtonClick = skID;
			
			if (m_acOnClickSkill != null)
			{
				m_acOnClickSkill(m_nButtonClick);
			}
			
			// State 1 makes Update drop the click after 0.2 seconds unless UseButtonClicked takes
			// it first.
			ChangeState	(1);
		}
		else if (skID == 6 || skID == 7 || skID == 8)
		{
			m_nButtonClick = skID;
			
			if (m_acOnClickSkill != null)
			{
				m_acOnClickSkill(m_nButtonClick);
			}
			
			ChangeState	(1);
		}
	}
	
	/// <summary>
	/// Alpha 0 hides both glow sprites without deactivating them.
	/// </summary>
	void ClearGrow()
	{
		m_SkillGrow1.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 0);
		m_SkillGrow2.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 0);
	}
	
	/// <summary>
	/// nIdCmd indexes m_SkillBtn, so it must be 0 to 4. Slot 0 uses the first glow and the others
	/// the second, and the highlight id is set directly.
	/// </summary>
	public void ShowSelect(int nIdCmd)
	{
		ClearGrow();
		
		if (nIdCmd == 0)
		{
			m_SkillGrow1.GetComponent<SpriteRenderer>().color = Color.white;
			m_SkillGrow1.transform.position = m_SkillBtn[nIdCmd].transform.position;
		}
		else
		{
			m_SkillGrow2.GetComponent<SpriteRenderer>().color = Color.white;
			m_SkillGrow2.transform.position = m_SkillBtn[nIdCmd].transform.position;
		}
		
		m_nButtonHilight = nIdCmd;
	}
	
	void ChangeState(int nState)
	{
		m_nState 		= nState;
		m_fDelayTime 	= 0;
	}
	
	public int GetButtonClicked()
	{
		return m_nButtonClick;
	}
	
	/// <summary>
	/// Reads and clears the click so it is handled once; GetButtonClicked only reads it.
	/// </summary>
	public int UseButtonClicked()
	{
		int nClick = m_nButtonClick;
		m_nButtonClick = -1;
		
		return nClick;
	}
	
	/// <summary>
	/// Returns the highlight id without clearing it.
	/// </summary>
	public int UseButtonHilight()
	{
		int nClick = m_nButtonHilight;
		
		return nClick;
	}
	
	public void ClearHighlight()
	{	
	}
}
