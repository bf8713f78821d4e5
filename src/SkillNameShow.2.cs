/*
 * Shows a skill name, or given text, in upper case with an 'in' animation, and plays 'out' after
 * three seconds or on Hide.
 */
using UnityEngine;
using System;

public partial class SkillNameShow : MonoBehaviour
{
	void Start ()
	{
	}
	
	
	void Update ()
	{
		// State 0 counts time; state 1 stops the count, so 'out' plays only once.
		if (m_nState == 0)
		{
			m_fTime += Time.deltaTime;
			
			if (m_fTime > 3)
			{
				m_nState = 1;
				GetComponent<Animator>().Play("out");
			}
		}
	}
	
	public void Hide()
	{
		m_nState = 1;
		GetComponent<Animator>().Play("out");
	}
	
	public void Show(GameSkill gSkill)
	{
		m_fTime = 0;
		m_nState = 0;
		
		TypogenicText textControl = transform.Find("go/TargetName").GetComponent<TypogenicText>();
		
		// Layer -1 and time 0 restart 'in' from its start, even if it is already playing.
		GetComponent<Animator>().Play("in", -1, 0.0f);
		
		textControl.Text = gSkill.Name.ToUpper();
		
		gameObject.SetActive(true);
	}
	
	public void Show(string strText)
	{
		m_fTime = 0;
		m_nState = 0;
		
		TypogenicText textControl = transform.Find("go/TargetName").GetComponent<TypogenicText>();

		GetComponent<Animator>().Play("in", -1, 0.0f);
		
		textControl.Text = strText.ToUpper();
		
		gameObject.SetActive(true);
	}
}
