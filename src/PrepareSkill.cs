/*
 * Shows a character's four skills as icons, plus a detail box for the selected one with a glow
 * moved onto its icon. Update calls ChangeData every frame, but icons are rebuilt only when the
 * character in m_nCurrentSlotId differs from the cached one. It then polls the four icon buttons
 * for a release, which changes the selection and refreshes the detail box.
 */
using UnityEngine;

public class PrepareSkill : MonoBehaviour {
	SpriteRenderer[] m_SkillSprite;
	int m_nSkillSelected;
	TypogenicText[] m_Text;
	TypogenicText m_textNextLevelHeader;
	GameObject m_Hilight;
	CharacterSlot m_CharSlot;
	bool m_bPrepared = false;
	HudInput[] m_SkillButton;

	internal int m_nCurrentSlotId = -1;

	void Start () {

	}
	
	void Update () {
		ChangeData();
		// Each button's Up flag is read and then cleared every frame, so one release selects a
		// skill once.
		for( int i=0;i<4;i++)
		{
			if( m_SkillButton[i].Up == true )
			{
				m_nSkillSelected = i;
				UpdateDetail();
			}
			m_SkillButton[i].ClearBtn();
		}
	}

	void PrepareComponent(){

		if( m_bPrepared )
			return;

		m_SkillSprite = new SpriteRenderer[4];
		m_Text = new TypogenicText[3];
		m_SkillButton = new HudInput[4];
		for(int i=0;i<4;i++){
			m_SkillSprite[i] = transform.Find("SkillBox_Skill/IconSkill/Skill_" + (i+1)).GetComponent<SpriteRenderer>();
			m_SkillButton[i] = transform.Find("SkillBox_Skill/IconSkill/Skill_" + (i+1)).GetComponent<HudInput>();
		}

		m_Text[0] = transform.Find("SkillBox_Skill/SkillDetail/TextSkillName").GetComponent<TypogenicText>();
		m_Text[1] = transform.Find("SkillBox_Skill/SkillDetail/TextSkillDetail").GetComponent<TypogenicText>();
		m_Text[2] = transform.Find("SkillBox_Skill/SkillDetail/TextSkillAddition").GetComponent<TypogenicText>();
		m_textNextLevelHeader = transform.Find("SkillBox_Skill/SkillDetail/TextSkill_NextLevel").GetComponent<TypogenicText>();
		// The glow object is created once, parented here and placed on the buttons' layer so the
		// same camera draws it.
		m_Hilight = (GameObject)Instantiate(Resources.Load("Battle_UI/GlowSkillButton"));
		m_Hilight.transform.parent  = transform;
		m_Hilight.layer = m_SkillButton[0].gameObject.layer;
		m_Hilight.transform.localScale = new Vector3(0.5f,0.5f,1);
		m_Hilight.SetActive(true);

		m_bPrepared = true;
	}

	void ChangeData()
	{
		PrepareComponent();

		CharacterSlot cs = GamePlay.data.CharList.CharFromSlot(m_nCurrentSlotId);


		// Reference comparison: the rebuild and UpdateData run only when the slot now holds a
		// different character object.
		if(cs != m_CharSlot)
		{
			m_CharSlot = cs;
			m_CharSlot.UpdateData();
		
			for(int i=0;i<4;i++)
			{

				TypogenicText txt = m_SkillSprite[i].transform.GetComponentInChildren<TypogenicText>();
				// Skill numbers are 1-based; an unlearned skill at level 0 is tinted 0.7 grey at
				// 0.6 alpha and shows no level text.
				if(cs.SkillLV(i+1) > 0)
				{
					m_SkillSprite[i].color = new Color(1,1,1,1);
					txt.Text = GameUtil.TEXT("LV.") + m_CharSlot.SkillLV(i+1);
				}
				else
				{
					m_SkillSprite[i].color = new Color(0.7f,0.7f,0.7f,0.6f);
					txt.Text = "";
				}
				m_SkillSprite[i].sprite = cs.Skill[(i+1)].GetSprite(i);
			}
			
			UpdateDetail();
		}
	}

	void UpdateDetail()
	{
		if(m_CharSlot != null)
		{
			m_Text[0].Text = m_CharSlot.Skill[(m_nSkillSelected+1)].Name.ToUpper();

			int current_skill_lv = m_CharSlot.SkillLV(m_nSkillSelected+1);
			// Level 0 or below shows the not-learned text instead of a description.
			if( current_skill_lv <= 0 )
			{
				m_Text[1].Text = GameUtil.TEXT("not_learn_yet");
			}else{
				m_Text[1].Text = m_CharSlot.CharData.GetSkill((m_nSkillSelected+1),current_skill_lv).SkillDetailText();
			}

			// Next-level detail appears for levels up to 9; at level 10, 10+1 exceeds 10 and both
			// the header and text are hidden.
			if((current_skill_lv+1) > 10)
			{
				m_Text[2].Text = "";
				m_textNextLevelHeader.gameObject.SetActive(false);
			}else{
				m_textNextLevelHeader.gameObject.SetActive(true);
				m_Text[2].Text = m_CharSlot.CharData.GetSkill((m_nSkillSelected+1),(current_skill_lv+1)).SkillDetailText();
			}

			Vector3 vIcon = m_SkillSprite[m_nSkillSelected].transform.position;
			// The glow takes the icon's position with z lowered by 0.001, so the two do not share
			// the same depth.
			vIcon.z = vIcon.z - 0.001f;
			m_Hilight.transform.position = vIcon;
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
