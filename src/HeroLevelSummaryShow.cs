/*
 * Result row for one hero after a battle: face, element badge, exp gained and an exp gauge that
 * animates through each level gained. SetCharSlot sets up the gauge from the hero's exp before the
 * gain and counts the levels crossed. Update then advances one level each time the gauge fills.
 */
using UnityEngine;

public partial class HeroLevelSummaryShow : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if( m_ExpGauge == null )
			return;

		if( m_nLevelUpCount > 0 && m_ExpGauge.IsFullFill() )
		{
			m_nLevelUpCount--;
			m_nOldLevel++;
			// The gauge is re-based on the next level's range. Example: with current exp 260 and
			// the next level spanning 200 to 350, the gauge is set to 60 of 150.
			int ExpCurrent = m_nCurrentExp - m_cSlot.StartExpInLV(m_nOldLevel);
			int ExpMax =  m_cSlot.FinishExpInLV(m_nOldLevel) - m_cSlot.StartExpInLV(m_nOldLevel);
			
			m_ExpGauge.SetValue(ExpCurrent, ExpMax, 2);
			
			m_goLevelUp.SetActive(true);
			// Levels are shown one above the internal index.
			m_LVText.Text=""+(m_nOldLevel+1);
		}
		
	}
	
	internal void SetCharSlot(CharacterSlot cslot, int nExpGet)
	{
		m_ExpGauge = transform.Find("expBG").GetComponent<Guage>();
		m_LVText= transform.Find("lvtext").GetComponent<TypogenicText>();
		m_ExpText= transform.Find("exptext").GetComponent<TypogenicText>();
		m_sprFace = transform.Find("face").GetComponent<SpriteRenderer>();		
		m_sprElm = transform.Find("lvBG").GetComponent<SpriteRenderer>();		
        m_goLevelUp = transform.Find("leveluptext").gameObject;
		m_goLevelUp.SetActive(false);
		
        m_cSlot = cslot;
        m_sprFace.sprite = m_cSlot.GetCharSprite();
		m_sprElm.sprite = GetElmSprite(m_cSlot);
		
		// At max level there is nothing to animate, so the gauge is drawn full and no level-ups
		// are queued.
		if(m_cSlot.IsMaxLevel(false))
		{
			// fill up lv text bar just to show the normal full hero bar
			m_LVText.Text=""+m_cSlot.m_nLevelMax;
			m_ExpText.Text = GameUtil.TEXT("level_max").ToUpper();
			m_nLevelUpCount = 0;
			m_ExpGauge.SetValue(1,1,1);	// fill up to full
		}
		else
		{
			m_ExpText.Text = "+"+nExpGet+" "+GameUtil.TEXT("EXP").ToUpper();
			m_nCurrentExp = (int) m_cSlot.m_nExp;			
			// Exp before the battle is recovered by subtracting the gain. Example: 260 now and 80
			// gained give 180.
			int nOldExp = (m_nCurrentExp - nExpGet);
			int nNewLevel = m_cSlot.GetLevelFromExp( m_nCurrentExp );			
			m_nOldLevel = m_cSlot.GetLevelFromExp( nOldExp );
			
			// The number of levels crossed drives how many rollovers Update performs.
			m_nLevelUpCount =  nNewLevel - m_nOldLevel;
			
			int ExpCurrent = nOldExp - m_cSlot.StartExpInLV(m_nOldLevel);
			int ExpMax =  m_cSlot.FinishExpInLV(m_nOldLevel) - m_cSlot.StartExpInLV(m_nOldLevel);
			
			m_ExpGauge.SetValue(ExpCurrent, ExpMax, 1);
			ExpCurrent = m_nCurrentExp - m_cSlot.StartExpInLV(m_nOldLevel);
			// The target is measured from the old level's start, so it can exceed ExpMax when
			// levels were gained; Update handles each rollover.
			m_ExpGauge.SetValue(ExpCurrent, ExpMax, 0);
			m_LVText.Text=""+(m_nOldLevel+1);	// set lv text correctly
		}
	}
	
	 public Sprite GetElmSprite(CharacterSlot cslot)
     { 
	 	// All sprites under this path are loaded on every call, and the one named "lv" plus the
	 	// element is returned, or null if none matches.
	 	Sprite[] arrSpr = Resources.LoadAll<Sprite>("Battle_UI/hp/hero/overHeadGage"); 
		
		foreach(Sprite spr in arrSpr)
		{
			if(spr.name == ("lv"+cslot.Element))
			{
				return spr;
			}
		}
		
		return null;
     }
}
