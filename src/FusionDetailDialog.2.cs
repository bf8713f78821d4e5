/*
 * Shows a hero's result screen after fusion. SetData fills in the name, alias, element icon, seven
 * before/after stats and four skill icons, then primes the experience bar. Update then animates
 * that bar level by level. SetData must run first, because Update does nothing until SetData sets
 * bPrepare. The two methods share m_nStartLevel, m_nEndLevel and m_nFinishExp: SetData derives
 * them from the old and new experience, and Update raises m_nStartLevel one step each time the bar
 * reports full, until it reaches m_nEndLevel. The skill up and new markers appear through
 * EnableEff coroutines on a timer that runs alongside the bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//헤로스 정보
public class FusionDetailDialog : MonoBehaviour
{
	/// <summary>
	/// Experience stored for the level just before m_nStartLevel; Update uses it as the zero point
	/// of the bar for each newly reached level.
	/// </summary>
	int 						m_nOldExp = 0;				//이전 exp
	/// <summary>
	/// Seconds counted by Update once SetData has finished; the bar is held still until this passes
	/// 1.1.
	/// </summary>
	float 						m_fTime = 0;				//경과 타임.
	void Start()
	{
	}

	void Update()
	{
		// Nothing runs until SetData has filled the fields and primed the bar.
		if (!bPrepare)
			return;

		m_fTime += Time.deltaTime;

		// SetData leaves m_bRun false, so the bar starts only after a 1.1 second pause; EnableEff
		// waits 1.2 seconds, so the skill effects start just after it.
		if (m_fTime > 1.1f)
			m_heroLvBar.m_bRun = true;
		
		// The level-up label is shown whenever the bar is full and the hero is below max level,
		// including a frame where no level remains to step.
		if (m_heroLvBar.IsFullFill()) {
			if(!m_charSlot.IsMaxLevel(false))
				m_goTextLevelUp.SetActive (true);

			// Steps one level per full bar until the new level is reached; levels are zero-based
			// indexes, which is why the text shows m_nStartLevel+1.
			if(m_nStartLevel < m_nEndLevel)
			{
				m_nStartLevel++;
				// The last index is m_nLevelMax - 1, so reaching it pins the bar at 1/1 and shows
				// the max label instead of rescaling the bar.
				if(m_nStartLevel >= m_charSlot.m_nLevelMax - 1)
				{
					m_textMax.gameObject.SetActive(true);
					m_heroLvBar.SetValue(1,1,1);

					m_textLevel.Text = GameUtil.TEXT("LEVEL") + " " + m_charSlot.m_nLevelMax + "/" + m_charSlot.m_nLevelMax;		// 알림사항
				}
				else
				{
					
					m_nOldExp = (int)m_charSlot.CharData.GetChStat(m_nStartLevel-1).EXP;

					// Rescales the bar to the experience within the new level. With the previous
					// level's EXP at 300, this level's EXP at 500 and a new exp of 420, the bar
					// gets 120 of 200.
					m_heroLvBar.SetValue(m_nFinishExp - m_nOldExp, (int)m_charSlot.CharData.GetChStat(m_nStartLevel).EXP - m_nOldExp ,2 );

					m_textLevel.Text = GameUtil.TEXT("LEVEL") + " " + (m_nStartLevel+1) + "/" + m_charSlot.m_nLevelMax;		// 알림사항
				}
			}
		}
	}

	/// <summary>
	/// Set by SetData and kept out of Unity serialization.
	/// </summary>
	[System.NonSerialized]
	public CharacterSlot 		m_charSlot = null;		//헤로스 슬롯 정보
	/// <summary>
	/// The before and after stats are compared entry by entry in ShowAdditionValue to decide which
	/// rises to show.
	/// </summary>
	CharacterStat 				m_chStatBefore = null;		//귀족 처리전 스테이터스
	CharacterStat 				m_chStatAfter = null;		//귀족 처리후 스테이터스
	int							m_nStartExp = 0;
	int							m_nFinishExp = 0;
	/// <summary>
	/// Zero-based levels for the old and new experience; Update moves m_nStartLevel up to
	/// m_nEndLevel.
	/// </summary>
	int							m_nStartLevel, m_nEndLevel;
									
	TypogenicText 				m_textLevel	= null;
	TypogenicText 				m_textMax	= null;
	TypogenicText 				m_textName	= null;
	TypogenicText 				m_textAlias	= null;
	/// <summary>
	/// Indexed in the order of textnames in SetData: hp, atk, def, speed, acc, evd, spirit.
	/// </summary>
	TypogenicText[]				m_textBefore = new TypogenicText[7];
	TypogenicText[]				m_textAfter = new TypogenicText[7];
	GameObject					m_goTextLevelUp = null;
	Guage						m_heroLvBar;				//레벨 바부분

	/// <summary>
	/// Set at the end of SetData; it gates Update.
	/// </summary>
	bool						bPrepare = false;
	public void	SetData(CharacterSlot cSlot, CharacterStat cStat1, CharacterStat cStat2, int nExpStart, int[] nArrSkillUp)
	{
		cSlot.UpdateData (false);
		m_charSlot = cSlot;
		m_chStatBefore = cStat1;
		m_chStatAfter = cStat2;
		
		// Child names shared by the value, addition and sign groups; their order fixes the stat
		// index used by the arrays and by ShowAdditionValue.
		string[] textnames = {"text_hp", "text_atk", "text_def", "text_speed", "text_acc", "text_evd", "text_spirit"};
		m_textLevel	= transform.Find("text_level").GetComponent<TypogenicText>();
		m_textMax	= transform.Find("text_max").GetComponent<TypogenicText>();
		m_textName	= transform.Find("text_name").GetComponent<TypogenicText>();		
		m_textAlias	= transform.Find("text_alias").GetComponent<TypogenicText>();
		GameObject[]				goSign = new GameObject[7];
		for(int i = 0; i < textnames.Length; ++i)
		{
			m_textBefore[i]	= transform.Find("text_value/"+textnames[i]).GetComponent<TypogenicText>();
			m_textAfter[i]	= transform.Find("text_addition/"+textnames[i]).GetComponent<TypogenicText>();
			goSign[i]	= transform.Find("text_sign/"+textnames[i]).gameObject;
			// Signs start hidden; ShowAdditionValue turns on only the signs of stats that rise.
			goSign[i].SetActive(false);
		}
		
		m_textLevel.Text = GameUtil.TEXT("LEVEL") + " " + cSlot.m_nLevel + "/" + cSlot.m_nLevelMax;		// 알림사항
		m_textName.Text = string.Empty + cSlot.CharData.Title;
		m_textAlias.Text = string.Empty + cSlot.CharData.Alias;
		
		m_textBefore[0].Text 	= string.Empty + m_chStatBefore.HPMAX;
		m_textBefore[1].Text 	= string.Empty + m_chStatBefore.ATK;
		m_textBefore[2].Text 	= string.Empty + m_chStatBefore.DEF;
		m_textBefore[3].Text 	= string.Empty + m_chStatBefore.SPEED;
		m_textBefore[4].Text 	= string.Empty + m_chStatBefore.ACC;
		m_textBefore[5].Text 	= string.Empty + m_chStatBefore.EVD;
		m_textBefore[6].Text 	= string.Empty + m_chStatBefore.SPIRIT;
		// The addition texts are cleared first, so stats that do not rise show nothing.
		for(int i = 0; i < m_textAfter.Length; ++i) {
			m_textAfter[i].Text = string.Empty;
			ShowAdditionValue(i, m_textAfter, goSign);
		}


		transform.Find ("img_elem").GetComponent<UnityEngine.UI.Image>().sprite = cSlot.GetElementSprite ();
		

		m_goTextLevelUp = transform.Find("text_levelup").gameObject;
		m_goTextLevelUp.SetActive (false);

		// Skill slots 1 to 4 map to Skill[1] through Skill[4]. A skill at level 0 is greyed to 0.6
		// and its level text is cleared.
		for(int i=0 ; i< 4 ; i++)
		{
			SpriteRenderer cSpriteR =  transform.Find ("IconSkill/Skill_"+( i+1)).GetComponent<SpriteRenderer>();
			cSpriteR.sprite = cSlot.Skill[i+1].GetSprite(i);

			if(m_charSlot.SkillLV (i+1) >0)
			{
				cSpriteR.color = Color.white;
				transform.Find ("IconSkill/Skill_"+( i+1)+"/TextSkillLv").GetComponent<TypogenicText>().Text = GameUtil.TEXT("LV.") + m_charSlot.SkillLV (i+1);
			}
			else
			{
				cSpriteR.color = new Color(0.6f,0.6f,0.6f,0.6f);
				transform.Find ("IconSkill/Skill_"+( i+1)+"/TextSkillLv").GetComponent<TypogenicText>().Text = string.Empty;
			}

			GameObject goUpArrow = transform.Find ("IconSkill/Skill_"+( i+1)+"/skill_up_arrow").gameObject;
			GameObject goSKillNew = transform.Find ("IconSkill/Skill_"+( i+1)+"/skill_new").gameObject;
			GameObject goAnimEff = transform.Find ("IconSkill/Skill_"+( i+1)+"/effect").gameObject;

			if( nArrSkillUp == null)
			{
				nArrSkillUp = new int[4];
				nArrSkillUp[0] = Random.Range (0,3);
				nArrSkillUp[1] = Random.Range (0,3);
				nArrSkillUp[2] = Random.Range (0,3);
				nArrSkillUp[3] = Random.Range (0,3);
			}

			// A value of 1 shows the up arrow and 2 shows the new badge, each after EnableEff's
			// delay and with the other marker hidden; any other value hides both.
			if( nArrSkillUp[ i ] == 1)
			{
				goSKillNew.SetActive(false);
				StartCoroutine(EnableEff( goUpArrow, goAnimEff ));
			}
			else if( nArrSkillUp[ i ] == 2)
			{
				goUpArrow.SetActive(false);
				StartCoroutine(EnableEff( goSKillNew,  goAnimEff));
			}
			else
			{
				goSKillNew.SetActive(false);
				goUpArrow.SetActive(false);
			}
			
		}
		
		m_heroLvBar = transform.Find ("heroesLVbar").GetComponent<Guage>();
		// exp bar
		m_nStartExp = nExpStart;		//old exp
		m_nFinishExp  = (int)cSlot.m_nExp;		//New exp
		// GetLevel maps experience to a zero-based level.
		m_nStartLevel = cSlot.CharData.GetLevel (m_nStartExp);		//old Level
		m_nEndLevel = cSlot.CharData.GetLevel (m_nFinishExp);		//New Level

		// Bar values are relative to the start of the old level. If that level spans 100 to 250
		// and the old exp is 160, the bar shows 60 of 150.
		int nFrom = m_charSlot.StartExpInLV(m_nStartLevel);
		int nExpStart2 = m_nStartExp - nFrom;
		
		int nExpTo = m_charSlot.FinishExpInLV(m_nStartLevel) -nFrom;
		

		// At max level the bar is simply set full and the max label stays visible.
		if(m_charSlot.IsMaxLevel(false))
		{
			m_heroLvBar.SetValue(1,1,1);
			bPrepare = true;
		}
		else
		{
			m_textMax.gameObject.SetActive(false);
			m_heroLvBar.SetValue(nExpStart2, nExpTo, 1);
			
			m_textLevel.Text = GameUtil.TEXT("LEVEL") + " " + (m_charSlot.CharData.GetLevel (m_nStartExp)+1) + "/" + m_charSlot.m_nLevelMax;		// 알림사항
			
			// The old position is shown at once, and the second SetValue sets the target. When the
			// new exp lies past the old level, the target exceeds nExpTo (new exp 400 gives 300 of
			// 150), so the bar can reach full and hand over to Update.
			m_heroLvBar.ShowImidiate();
			m_heroLvBar.m_bRun = false;
			m_heroLvBar.SetValue(m_nFinishExp - nFrom, nExpTo, 0);
			bPrepare = true;
		}
	}

	/// <summary>
	/// Waits 1.2 seconds and shows the effect, then 0.3 seconds later plays the skill sound and
	/// shows the marker icon.
	/// </summary>
	IEnumerator EnableEff( GameObject gouseIcon, GameObject gouseEff)
	{
		yield return new WaitForSeconds(1.2f);
		
		gouseEff.SetActive (true);

		yield return new WaitForSeconds(0.3f);
		
		SceneManage.PlaySound("skillLevelUp" , false);
		
		gouseIcon.SetActive(true);
		yield return null;

	}
	

	/// <summary>
	/// Builds both stat arrays on each call. Only when the after value exceeds the before value
	/// does it show that stat's sign and after value; equal or lower stats stay as cleared.
	/// </summary>
	void ShowAdditionValue(int nId, TypogenicText[] tText, GameObject[] goSign)
	{
		int[]						nArrValueBefore = {(int)m_chStatBefore.HPMAX, (int)m_chStatBefore.ATK, (int)m_chStatBefore.DEF, (int)m_chStatBefore.SPEED, (int)m_chStatBefore.ACC, (int)m_chStatBefore.EVD, (int)m_chStatBefore.SPIRIT};
		int[]						nArrValueAfter = {(int)m_chStatAfter.HPMAX, (int)m_chStatAfter.ATK, (int)m_chStatAfter.DEF, (int)m_chStatAfter.SPEED, (int)m_chStatAfter.ACC, (int)m_chStatAfter.EVD, (int)m_chStatAfter.SPIRIT};
		if(nArrValueAfter[nId] > nArrValueBefore[nId])
		{
			goSign[nId].SetActive(true);
			tText[nId].Text = string.Empty + nArrValueAfter[nId];
		}
	}
}
