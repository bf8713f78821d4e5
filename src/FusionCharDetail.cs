/*
 * Shows the detail panel for one fusion character: base stats, equipment stat bonuses, level and
 * experience, rank, class bonus, skill levels and equipped item icons. Child objects are found and
 * cached on the first ChangeData call through PrepareComponent, and Update does nothing until that
 * has happened. Show sets the mode, activates the panel and fills it. Update then watches the back
 * and select buttons, reports the choice through the callback set with SetCallBack, and hides the
 * panel.
 */
using UnityEngine;

public class FusionCharDetail : MonoBehaviour {
	
	private SpriteRenderer m_IconHero, m_IconType;
	private Guage m_ExpBar;
	private TypogenicText m_TextHeroName, m_TextRank, m_TextLevel, m_TextType, m_TextMax, m_TextLimit;
	private TypogenicText[] m_TextValue, m_TextAddValue;
	
	internal int m_nCurrentSlotId;
	private CharacterSlot m_CharSlot;
	
	private int m_nState = -1;
	/// <summary>
	/// 0 means the select button adds the hero to the fusion list, 1 means it removes it. Show sets
	/// it, and both the button label in ChangeData and the code sent from Update depend on it.
	/// </summary>
	private int m_nMode = 0;
	
	private HudInput m_BackInput, m_SelectInput;
	
	/// <summary>
	/// Receives 0 for back, 1 for select in mode 0, and 2 for select in mode 1.
	/// </summary>
	private System.Action<int> cbCallBack;
	
	/// <summary>
	/// Guards PrepareComponent so the Transform.Find lookups run only once, and keeps Update idle
	/// until the cached references exist.
	/// </summary>
	private bool m_bPrepared = false;

	void Start () 
	{
		
	}
	private void PrepareComponent()
	{
		// Every path below is a fixed child name, so a missing child makes GetComponent fail
		// during this first call.
		if(m_bPrepared == true) return;	
		//Title HERO
		m_TextHeroName	= transform.Find("characterHeader/TextHeroName").GetComponent<TypogenicText>();
		m_TextRank = transform.Find("characterHeader/TextRank").GetComponent<TypogenicText>();
		m_TextMax = transform.Find("characterHeader/TextMax").GetComponent<TypogenicText>();
		m_TextLimit = transform.Find("characterHeader/TextLimit").GetComponent<TypogenicText>();
		m_TextLevel = transform.Find("characterHeader/TextLevel").GetComponent<TypogenicText>();
		m_TextType	= transform.Find("characterHeader/iconType/Text").GetComponent<TypogenicText>();
		m_IconHero = transform.Find("characterHeader/iconHero").GetComponent<SpriteRenderer>();
		m_IconType = transform.Find("characterHeader/iconType").GetComponent<SpriteRenderer>();


		m_BackInput = transform.Find("bt_back").GetComponent<HudInput>();
		m_SelectInput = transform.Find("bt_select").GetComponent<HudInput>();
				
		// Both arrays use the same nine stat positions (HP, Atk, Def, Mag, Spirit, Accuracy,
		// Evade, Spd, Cri), and ChangeData fills them in that order.
		m_TextValue = new TypogenicText[9];
		m_TextAddValue = new TypogenicText[9];

		m_TextValue[0] = transform.Find("infoGroup/infoStat/ValueGroup/TextHP").GetComponent<TypogenicText>();
		m_TextValue[1] = transform.Find("infoGroup/infoStat/ValueGroup/TextAtk").GetComponent<TypogenicText>();
		m_TextValue[2] = transform.Find("infoGroup/infoStat/ValueGroup/TextDef").GetComponent<TypogenicText>();
		m_TextValue[3] = transform.Find("infoGroup/infoStat/ValueGroup/TextMag").GetComponent<TypogenicText>();
		m_TextValue[4] = transform.Find("infoGroup/infoStat/ValueGroup/TextSpirit").GetComponent<TypogenicText>();
		m_TextValue[5] = transform.Find("infoGroup/infoStat/ValueGroup/TextAccuracy").GetComponent<TypogenicText>();
		m_TextValue[6] = transform.Find("infoGroup/infoStat/ValueGroup/TextEvade").GetComponent<TypogenicText>();
        m_TextValue[7] = transform.Find("infoGroup/infoStat/ValueGroup/TextSpd").GetComponent<TypogenicText>();
        m_TextValue[8] = transform.Find("infoGroup/infoStat/ValueGroup/TextCri").GetComponent<TypogenicText>();


		m_TextAddValue[0] = transform.Find("infoGroup/infoStat/AdditionGroup/TextHP").GetComponent<TypogenicText>();
		m_TextAddValue[1] = transform.Find("infoGroup/infoStat/AdditionGroup/TextAtk").GetComponent<TypogenicText>();
		m_TextAddValue[2] = transform.Find("infoGroup/infoStat/AdditionGroup/TextDef").GetComponent<TypogenicText>();
		m_TextAddValue[3] = transform.Find("infoGroup/infoStat/AdditionGroup/TextMag").GetComponent<TypogenicText>();
		m_TextAddValue[4] = transform.Find("infoGroup/infoStat/AdditionGroup/TextSpirit").GetComponent<TypogenicText>();
		m_TextAddValue[5] = transform.Find("infoGroup/infoStat/AdditionGroup/TextAccuracy").GetComponent<TypogenicText>();
		m_TextAddValue[6] = transform.Find("infoGroup/infoStat/AdditionGroup/TextEvade").GetComponent<TypogenicText>();
		m_TextAddValue[7] = transform.Find("infoGroup/infoStat/AdditionGroup/TextSpd").GetComponent<TypogenicText>();
		m_TextAddValue[8] = transform.Find("infoGroup/infoStat/AdditionGroup/TextCri").GetComponent<TypogenicText>();
				
		m_ExpBar =  transform.Find("characterHeader/expBG").GetComponent<Guage>();
		
		// Starts blank so nothing stale shows before ChangeData writes real values.
		m_TextHeroName.Text = string.Empty;
		for(int i = 0; i < m_TextValue.Length; i++)
		{
			m_TextValue[i].Text = string.Empty;		
			m_TextAddValue[i].Text = string.Empty;		
		}
		m_bPrepared = true;
	}
	void Update () 
	{
		if (false == m_bPrepared)
			return;

		// Back always sends code 0 and closes, even when no callback is set.
		if (m_BackInput.Up)
		{
			if (cbCallBack != null)
			{
				cbCallBack(0);
			}

			gameObject.SetActive(false);		
		}
		
		// In a mode other than 0 or 1 no code is sent, but the panel still closes.
		if (m_SelectInput.Up)
		{
			if (cbCallBack != null)
			{
				if (m_nMode == 0) //list
				{
					cbCallBack(1);
				}
				else if (m_nMode == 1) //remove
				{
					cbCallBack(2);
				}
			}

			gameObject.SetActive(false);		
		}

		// Button states are cleared every frame, so each Up is handled once.
		m_BackInput.ClearBtn();
		m_SelectInput.ClearBtn();
	}
	public void SetCallBack(System.Action<int> action)
	{
		cbCallBack = action;
	}
	public void ChangeData(CharacterSlot cSlot)
	{
		PrepareComponent();

		// A null slot leaves whatever the panel showed before.
		if (null != cSlot)
		{
			m_CharSlot = cSlot;
			// Refreshes the slot's derived data before any stat or level is read from it.
			m_CharSlot.UpdateData(false);	

			m_TextValue[0].Text = "" + m_CharSlot.ChStat.HPMAX;
	        m_TextValue[1].Text = "" + m_CharSlot.ChStat.ATK;
	        m_TextValue[2].Text = "" + m_CharSlot.ChStat.DEF;
	        m_TextValue[3].Text = "" + m_CharSlot.ChStat.MAG;
	        m_TextValue[4].Text = "" + m_CharSlot.ChStat.SPIRIT;
	        m_TextValue[5].Text = "" + m_CharSlot.ChStat.ACC;
	        m_TextValue[6].Text = "" + m_CharSlot.ChStat.EVD;
	        m_TextValue[7].Text = "" + m_CharSlot.ChStat.SPEED;
	        m_TextValue[8].Text = "" + m_CharSlot.ChStat.CRIRATE;
			
			m_TextHeroName.Text = m_CharSlot.UnitName.ToUpper();
			m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_CharSlot.m_nLevel;
			m_TextRank.Text = m_CharSlot.RankName;

			m_IconHero.sprite = m_CharSlot.GetCharSprite();

			m_IconHero.transform.Find("star").GetComponent<StarShow>().UpdateChar(m_CharSlot);


			// At max level the bar's value and maximum are both the total experience, so it draws
			// full; the level reads max/max and the MAX label shows.
			if (true == m_CharSlot.IsMaxLevel(false))
		    {
				m_ExpBar.m_fValue = (int)m_CharSlot.m_nExp;
				m_ExpBar.m_fMaxValue = (int)m_CharSlot.m_nExp;
				m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_CharSlot.m_nLevelMax + "/" + m_CharSlot.m_nLevelMax;
				m_TextMax.gameObject.SetActive(true);
			}
			else
			{
				// Below max level the bar counts only experience earned inside the current level.
				// For example, exp 150 with the level starting at 100 and the next at 200 gives 50
				// of 100.
				m_ExpBar.m_fValue = (int)cSlot.m_nExp - cSlot.StartLVExp() ;;
				m_ExpBar.m_fMaxValue = cSlot.NextExp() - cSlot.StartLVExp() ;
				m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_CharSlot.m_nLevel + "/" + m_CharSlot.m_nLevelMax;
				m_TextMax.gameObject.SetActive(false);
			}

			// A class above 0 shows as "+N" (class 2 gives "+2"); otherwise the label is cleared
			// and hidden.
			if(m_CharSlot.CLASS > 0)
			{
				m_TextLimit.Text = "+"+ m_CharSlot.CLASS;
				m_TextLimit.gameObject.SetActive(true);
			}
			else
			{
				m_TextLimit.Text = string.Empty;
				m_TextLimit.gameObject.SetActive(false);
			}
					
			// Called after both the bar's value and its maximum are set.
			m_ExpBar.ShowImidiate();		
			m_IconType.sprite = m_CharSlot.GetElementSprite();
			
			int i = 0;
			for(i = 0; i < 9; i++)
			{			
				// A zero equipment bonus leaves the addition label empty instead of showing "+ 0".
				int bonus = m_CharSlot.GetEquipedValFromInvId(i, null, null);
				if (bonus != 0)
					m_TextAddValue[i].Text = "+ "+ bonus;
				else
					m_TextAddValue[i].Text = string.Empty;					
			}
			// The button label follows m_nMode, which is why Show must set the mode before calling
			// ChangeData.
			if (m_nMode == 0)
			{
				m_SelectInput.transform.Find("Text").GetComponent<TypogenicText>().Text = GameUtil.TEXT("heroes_detail_fusion_select").ToUpper();
			}
			else
			{
				m_SelectInput.transform.Find("Text").GetComponent<TypogenicText>().Text = GameUtil.TEXT("heroes_detail_fusion_remove").ToUpper();
			}
			// Skill slots are 1 to 4 in the scene and in SkillLV and Skill, while the loop index
			// runs from 0 to 3.
			for(i = 0; i < 4; i++)
			{
				SpriteRenderer ic = transform.Find("infoGroup/IconSkill/Skill_"+(i+1)).GetComponent<SpriteRenderer>();
				TypogenicText tx = ic.transform.GetComponentInChildren<TypogenicText>();
				// Skills the hero has not learned are drawn grey and translucent, with no level
				// text.
				if(cSlot.SkillLV(i+1) > 0)
				{
					ic.color = new Color(1f, 1f, 1f, 1f);
					tx.Text = GameUtil.TEXT("LV.") + m_CharSlot.SkillLV(i+1);
				}
				else
				{
					ic.color = new Color(0.7f, 0.7f, 0.7f, 0.3f);
					tx.Text = string.Empty;
				}
				ic.sprite = cSlot.Skill[(i+1)].GetSprite(i);
			}

			// The empty-slot sprite comes from a hidden template object in the panel rather than
			// from an item.
			Sprite sprEmptySlot = transform.Find("infoGroup/equip_slot/itemSlot_empty").GetComponent<SpriteRenderer>().sprite;
			for(i = 0; i < 5; i++)
			{
				SpriteRenderer ic = transform.Find("infoGroup/equip_slot/itemSlot_"+(i+1)).GetComponent<SpriteRenderer>();
				string strItuseid = cSlot.GetEquipSlot(i);
				// The string "0" marks an empty equipment slot; any other value is looked up as an
				// inventory id.
				if (strItuseid.Equals("0") == false)
				{
					ItemSlot its = GamePlay.data.Player.GetItemSlotFromInvId(strItuseid);
					ic.sprite = its.GetItemSprite();
				}
				else
				{
					ic.sprite = sprEmptySlot;
				}
			}




		}
	}	
	
	
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show(CharacterSlot cSlot, int nMode = 0)
	{
		// The mode is stored first because ChangeData reads it to label the select button.
		m_nMode = nMode;
		gameObject.SetActive(true);
		ChangeData(cSlot);
	}	
}
