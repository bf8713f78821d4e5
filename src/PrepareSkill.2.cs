/*
 * Shows the four skills of the character in slot m_nCurrentSlotId with their levels, plus a detail
 * box for the selected skill. Update runs every frame. ChangeData rebuilds the icons only when the
 * slot now holds a different character object, and then the buttons are polled, so a release
 * selects that skill and redraws the detail. PrepareComponent creates the glow highlight once, and
 * UpdateDetail moves it onto the selected icon.
 */
using UnityEngine;


public partial class PrepareSkill : MonoBehaviour 
{
	void Start () 
	{

	}

	void Update () 
	{
		ChangeData();

		for(int i=0; i<4; ++i)
		{
			if( m_SkillButton[i].Up == true )
			{
				m_nSkillSelected	= i;
				UpdateDetail();
			}

			// Each button is cleared every frame after it has been read.
			m_SkillButton[i].ClearBtn();
		}
	}


	private void PrepareComponent()
	{
		if (m_bPrepared == true)
			return;

		m_SkillSprite 			= new SpriteRenderer[4];
		m_Text					= new TypogenicText[3];
		m_SkillButton 			= new HudInput[4];
		
		for(int i=0; i<4; ++i)
		{
			m_SkillSprite[i]	= transform.Find("SkillBox_Skill/IconSkill/Skill_"+(i+1)).GetComponent<SpriteRenderer>();
			m_SkillButton[i]	= transform.Find("SkillBox_Skill/IconSkill/Skill_"+(i+1)).GetComponent<HudInput>();
		}
		
		m_Text[0]				= transform.Find("SkillBox_Skill/SkillDetail/TextSkillName").GetComponent<TypogenicText>();
		m_Text[1]				= transform.Find("SkillBox_Skill/SkillDetail/TextSkillDetail").GetComponent<TypogenicText>();
		m_Text[2]				= transform.Find("SkillBox_Skill/SkillDetail/TextSkillAddition").GetComponent<TypogenicText>();
		m_textNextLevelHeader	= transform.Find("SkillBox_Skill/SkillDetail/TextSkill_NextLevel").GetComponent<TypogenicText>();
		
		// The highlight is created once here, guarded by m_bPrepared, and drawn at half scale on
		// the buttons' layer.
		m_Hilight				= (GameObject)GameObject.Instantiate(Resources.Load("Battle_UI/GlowSkillButton"));
		m_Hilight.transform.parent	= transform;
		m_Hilight.layer				= m_SkillButton[0].gameObject.layer;
		m_Hilight.transform.localScale	= new Vector3(0.5f, 0.5f, 1f);
		m_Hilight.SetActive(true);
		
		m_bPrepared = true;
	}

	void ChangeData()
	{
		PrepareComponent();

		CharacterSlot Char = GamePlay.data.CharList.CharFromSlot(m_nCurrentSlotId);

		// The reference check skips the rebuild while the same character stays in the slot, so the
		// per-frame calls from Update do little work.
		if( Char != m_CharSlot )
		{
			m_CharSlot = Char;

			m_CharSlot.UpdateData(false);

			for(int i=0; i<4; ++i)
			{

				TypogenicText	textLevel		= m_SkillSprite[i].transform.GetComponentInChildren<TypogenicText>();

				// Skills are numbered 1 to 4 while the arrays use 0 to 3; an unlearned skill is
				// dimmed and shows no level.
				if( Char.SkillLV(i+1) > 0 )
				{
					m_SkillSprite[i].color			= new Color(1f, 1f, 1f, 1f);
					textLevel.Text					= GameUtil.TEXT("LV.")+m_CharSlot.SkillLV(i+1);
				}
				else
				{
					m_SkillSprite[i].color			= new Color(0.7f, 0.7f, 0.7f, 0.6f);
					textLevel.Text					= string.Empty;
				}

				m_SkillSprite[i].sprite			= Char.Skill[i+1].GetSprite(i);
			}

			UpdateDetail();
		}
	}

	void UpdateDetail()
	{
		if( m_CharSlot != null )
		{
			m_Text[0].Text	= m_CharSlot.Skill[m_nSkillSelected+1].Name.ToUpper();

			int	nLevel	= m_CharSlot.SkillLV(m_nSkillSelected+1);

			if(nLevel <= 0)
			{
				m_Text[1].Text	= GameUtil.TEXT("not_learn_yet");
			}
			else
			{
				m_Text[1].Text	= m_CharSlot.CharData.GetSkill(m_nSkillSelected+1, nLevel).SkillDetailText();
			}

			// Skill levels stop at 10. At level 9 the next box shows level 10; at level 10 the box
			// and its header are hidden.
			if( (nLevel+1) > 10 )
			{
				m_Text[2].Text	= string.Empty;
				m_textNextLevelHeader.gameObject.SetActive(false);
			}
			else
			{
				m_textNextLevelHeader.gameObject.SetActive(true);
				m_Text[2].Text	= m_CharSlot.CharData.GetSkill(m_nSkillSelected+1, nLevel+1).SkillDetailText();
			}

			Vector3	m_vPos	= m_SkillSprite[m_nSkillSelected].transform.position;
			// The highlight sits at the icon's position with z reduced by 0.001, so the two don't
			// share a depth.
			m_vPos.z		= m_vPos.z - 0.001f;

			m_Hilight.transform.position = m_vPos;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);

		ChangeData();
	}
}   
