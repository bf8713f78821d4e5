/*
 * Previews a fusion: for each of the main character's four skills it adds up each selected
 * material character's chance to raise it, and it counts random and fixed bonuses. UpdateData
 * takes the main character and four material slot ids, where -1 means an empty slot. It builds a
 * SkillChanceIcon for each skill slot and fills the bonus text. SkillChanceIcon only sets up the
 * child objects of one skill icon from a skill, its index and an integer percentage.
 */
using UnityEngine;

public class FusionPossible : MonoBehaviour {
		
	class SkillChanceIcon
	{
		TypogenicText m_textChanceNum;
		TypogenicText m_textSkillLV;
		TypogenicText m_textChance;
		SpriteRenderer m_sprIcon;
		GameObject m_arrow;
		
		/// <summary>
		/// nId is the 1-based skill slot, so the sprite is taken with nId-1.
		/// </summary>
		internal SkillChanceIcon(GameSkill gs, Transform ts, int nId, int chance)
		{
			m_textChanceNum = ts.Find("TextChanceNum").GetComponent<TypogenicText>();
			m_textSkillLV = ts.Find("TextSkillLv").GetComponent<TypogenicText>();
			
			m_textChance = ts.Find("text_chance").GetComponent<TypogenicText>();
			m_arrow = ts.Find("arrow").gameObject;

			m_sprIcon = ts.GetComponent<SpriteRenderer>();
			
			m_sprIcon.sprite = gs.GetSprite(nId-1);
			m_textSkillLV.Text = GameUtil.TEXT("LV.") + " "+gs.m_nCurrentLV;
			// A skill at level 0 shows no level text.
			if (gs.m_nCurrentLV == 0)
			{
				m_textSkillLV.Text = string.Empty;
				
			}
			m_textChanceNum.Text = string.Empty + chance + "%";
			
			// The chance arrives truncated to an integer, so a total of 0.01 becomes 0 and its
			// chance texts and arrow are hidden.
			if (chance <= 0)
			{
				m_textChance.gameObject.SetActive(false);
				m_textChanceNum.gameObject.SetActive(false);
				m_arrow.SetActive(false);
			}
			else
			{
				m_textChance.gameObject.SetActive(true);
				m_textChanceNum.gameObject.SetActive(true);
				m_arrow.SetActive(true);
				
				m_textChanceNum.ColorBottomLeft = Color.white;
				
				// A chance of 100 or more turns the number's bottom-left colour yellow; lower
				// chances stay white.
				if (chance >= 100)
				{
					m_textChanceNum.ColorBottomLeft = Color.yellow;
				}
			}
			
			ts.gameObject.SetActive(true);
		}
		
	}
	
	private CharacterSlot m_currentChar;
	private SkillChanceIcon[] m_skillIcon;
	private SpriteRenderer m_sprElm;

	void Start () 
	{
	    
	}

	void Update () 
	{
	    
	}

	public void UpdateData(GameCharacter currentChar, int[] nIdCharSelect)
	{
		m_skillIcon = new SkillChanceIcon[4];
		CharacterListManager cManager = GamePlay.data.CharList;
		// One running total per skill index 0 to 4, each capped at 100.
		float[] fChance = new float[5];
		
		int bonusRandom = 0;
		int bonusFix = 0;
		
		m_currentChar = currentChar.m_CharacterSlotUse;
		
		m_sprElm = transform.Find("elm").GetComponent<SpriteRenderer>();
		m_sprElm.sprite = m_currentChar.GetElementSprite();
		
		
		
		for(int i = 0; i < 5; i++)
		{
			for(int j = 0; j < 4; j++)
			{
				
				int id = nIdCharSelect[j];
				float chance = 0;
				if(id != -1)
				{
					CharacterSlot slot = cManager.CharFromSlot(id);
					// Only materials with RTYPE 0 add to a skill's chance; any other RTYPE adds 0.
					if (slot.CharData.RTYPE == 0)
					{
						if(slot.SkillLV(i) == 0)
						{
							// If the material lacks the skill, it still starts with a small 0.01
							// chance before the halvings below.
							chance = 0.01f;
						}
						else
						{
							// The main character's level is raised to at least 1 to avoid dividing
							// by zero. currentLV is a float, so the division keeps fractions.
							float currentLV = m_currentChar.SkillLV(i);
							if (currentLV < 1)
							{
								currentLV = 1;
							}
							chance = (slot.SkillLV(i) / currentLV) * 100;
						}
						// Each mismatch halves the chance. For example, material level 2 over main
						// level 4 gives 50; a different name makes it 25; a different element as
						// well gives 12.5, which the icon shows as 12.
						if(m_currentChar.CharData.Name != slot.CharData.Name)
						{
							chance = chance * 0.5f;
							if(!m_currentChar.Element.Equals(slot.Element))
							{
								chance = chance * 0.5f;
							}
						}
						if(slot.m_nLevel < m_currentChar.m_nLevel)
						{
							chance = chance * 0.5f;
						}
                        if(slot.Star < m_currentChar.Star)
						{
							chance = chance * 0.5f;
						}
					}
				}
				// The cap is applied after each material is added, so four materials can never
				// push a skill past 100.
				fChance[i] += chance;
				if(fChance[i] > 100)
				{
					fChance[i] = 100;
				}
				
				
				
			}
			
			
			// Only indices 1 to 4 get an icon, stored at m_skillIcon[i-1] and placed on
			// IconSkill/Skill_i.
			if(i > 0)
			{
				
				m_skillIcon[i-1] = new SkillChanceIcon(m_currentChar.Skill[i], transform.Find("IconSkill/Skill_"+i), i, (int)fChance[i]);
			}
			
		}
		
		//calculate bonus
		for(int j = 0; j < 4; j++)
		{
			
			int id = nIdCharSelect[j];
			if(id != -1)
			{
				CharacterSlot slot = cManager.CharFromSlot(id);
				// Each material with the same HeroID as the main character adds one fixed bonus.
				// RTYPE 3 adds another, so one material can count twice.
				if(m_currentChar.CharData.HeroID == slot.CharData.HeroID)
				{
					bonusFix++;
				}
			}
		}
		for(int j = 0; j < 4; j++)
		{
			
			int id = nIdCharSelect[j];
			if(id != -1)
			{
				CharacterSlot slot = cManager.CharFromSlot(id);
				if(slot.CharData.RTYPE == 1)
				{
					bonusRandom++;
				}
				else if(  slot.CharData.RTYPE == 3)
				{
					bonusFix++;
				}
			}			
		}
		
		TypogenicText strBonus = transform.Find("text_bonus").GetComponent<TypogenicText>();
		strBonus.Text = string.Empty;
		// Shows the random line, the fixed line, both on separate lines, or leaves the text empty
		// when both counts are 0.
		if(bonusRandom > 0 && bonusFix > 0)
		{
			strBonus.Text = GameUtil.TEXT("skill_random_bonus", bonusRandom );
			strBonus.Text = strBonus.Text + "\n" +GameUtil.TEXT("skill_random_bonus_fix", bonusFix );
		}else if(bonusRandom > 0)
		{
			strBonus.Text = GameUtil.TEXT("skill_random_bonus", bonusRandom );
		}
		else if(bonusFix > 0)
		{
			strBonus.Text = GameUtil.TEXT("skill_random_bonus_fix", bonusFix );
		}
	}
	
}
