/*
 * Shows a skill's name, description and cooldown or passive line in a popup. The popup deactivates
 * itself two seconds after it was last shown or refreshed.
 */
using UnityEngine;

public partial class SkillInfoDialog : MonoBehaviour 
{
	void Start ()
	{
	
		m_fTime = 0;
		
	}
	
	void Update ()
	{
		m_fTime += Time.deltaTime;
		
		if (m_fTime > 2)
		{
			gameObject.SetActive(false);
		}
	}
	
	void Init()
	{
		if(bInit) return;
		
		m_SkillName = transform.Find("header").GetComponent<TypogenicText>();
		m_SkillDetail = transform.Find("detail").GetComponent<TypogenicText>();
		m_SkillCoolDown = transform.Find("cooldown").GetComponent<TypogenicText>();
		
		bInit = false;
	}
	
	public void ShowSkill(GameSkill gs)
	{
		// Repopulates and restarts the timer only when gs differs from the skill shown. Hide
		// clears m_Skill, so the next call after Hide always repopulates.
		if (m_Skill != gs)
		{
		
			gameObject.SetActive(true);
			Init();
			m_Skill = gs;
			
			int cooldown = (int)gs.TurnCoolDown;
			
			m_SkillName.Text 	= gs.Name.ToUpper();
			m_SkillDetail.Text 	= gs.SkillDetailText();
			
			// Type 0 skills show a cooldown line, blank when the cooldown is 0. For a cooldown of
			// 3, '%d' in the text becomes '3'. Any other type shows the passive text.
			if (gs.skillType == 0)
			{
				if (cooldown == 0)
				{
					m_SkillCoolDown.Text = string.Empty;
				}
				else
				{
					m_SkillCoolDown.Text 	= GameUtil.TEXT("skill_info_battle_cooldown_turns").Replace("%d", "" + cooldown);
				}
			}
			else
			{
				m_SkillCoolDown.Text 	= GameUtil.TEXT("skill_info_battle_passive");
			}
			
			m_fTime = 0;
		}
	}
	
	public void ShowSkill(string strTextName, string strTextDetail)
	{
		gameObject.SetActive(true);
		
		Init();
		
		m_Skill = null;
		
			m_SkillName.Text 		= strTextName;
			m_SkillDetail.Text 	= strTextDetail;
			m_SkillCoolDown.Text 	= string.Empty;
		
		m_fTime = 0;
	}
	
	public void Hide()
	{
		m_fTime = 2;
		m_Skill = null;
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Reopens the popup and restarts its two-second countdown.
	/// </summary>
	public void ResetHideTime()
	{
		gameObject.SetActive(true);
		m_fTime = 0;
	}
}
