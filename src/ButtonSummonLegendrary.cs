/*
 * Shows a summon counter and runs m_acOnSummon on click. subStart caches the text, registers the
 * click handler and, by comparing SUMMON_COUNT with SUMMON_COUNT_MAX once, picks between the "dis"
 * and "enable" children and sets m_bEnable. Update only rewrites the text when either count
 * differs from the cached copy.
 */
using UnityEngine;

public class ButtonSummonLegendrary : HudInput
{
	TypogenicText m_textNum;
	/// <summary>
	/// Cached copies of the player's counts, used to detect changes in Update.
	/// </summary>
	int m_nCount = 0;
	int m_nCountMax = 0;
	
	internal System.Action m_acOnSummon = null;
	float m_fSinAngle = 0.0f;
	protected override void subStart ()
	{
		m_textNum = transform.Find("desc").GetComponent<TypogenicText>();
		UpdateText();
		
		SetMouseUpCallback(delegate(GameObject go) 
		                   {
			// Clicks before a caller assigns m_acOnSummon do nothing.
			if(m_acOnSummon != null)
				m_acOnSummon();
			return;
		});
		
		if(GamePlay.data.Player.SUMMON_COUNT >= GamePlay.data.Player.SUMMON_COUNT_MAX)
		{
			transform.Find("dis").gameObject.SetActive(false);			
			transform.Find("enable").gameObject.SetActive(true);			
			m_bEnable = true;
		}
		else
		{
			transform.Find("dis").gameObject.SetActive(true);			
			transform.Find("enable").gameObject.SetActive(false);			
			m_bEnable = false;
		}
	}

	void UpdateText()
	{
		m_nCount = GamePlay.data.Player.SUMMON_COUNT;
		m_nCountMax = GamePlay.data.Player.SUMMON_COUNT_MAX;
		
		// For example, 3 of 10 shows "3/10" in white, while 10 of 10 or more shows READY in green.
		if(m_nCount >= m_nCountMax)
		{
			m_textNum.Text = GameUtil.TEXT("READY");
			m_textNum.ColorBottomLeft = Color.green;
		}
		else
		{
			m_textNum.ColorBottomLeft = Color.white;
			m_textNum.Text = string.Empty + GamePlay.data.Player.SUMMON_COUNT + "/" +GamePlay.data.Player.SUMMON_COUNT_MAX;
		}
		
	}
	
	void Update ()
	{
		if( m_collider2D )
			m_collider2D.enabled = m_bEnable;
		else if( m_collider )
			m_collider.enabled = m_bEnable;
		
		AnimateScale();		
		
		if(m_nCount != GamePlay.data.Player.SUMMON_COUNT ||
		   m_nCountMax != GamePlay.data.Player.SUMMON_COUNT_MAX)
			UpdateText();

	}
}
