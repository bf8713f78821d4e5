/*
 * Provides two dialogs shown after heroes gain experience. HeroLevelSummaryShow animates one
 * hero's experience gauge. SetCharSlot must run first: it looks up the widgets and counts how many
 * levels the gain crossed. After that, Update advances the gauge one level each time it fills.
 * HeroLVMaxDialog announces that a hero reached max level. SetData must set the camera and hero id
 * before Start reads the hero data. Pressing OK plays the "end" animation, and the dialog destroys
 * itself once that animation has nearly finished.
 */
using UnityEngine;
#region Collection
public class HeroLevelSummaryShow : MonoBehaviour
{
	#region Field
	Guage m_ExpGauge;
	TypogenicText m_LVText;
	TypogenicText m_ExpText;
	SpriteRenderer m_sprFace;
	SpriteRenderer m_sprElm;
	GameObject m_goLevelUp;
	CharacterSlot m_cSlot;
	int m_nExpGet = 0;
	int m_nCurrentExp;
	int m_nOldLevel;
	int m_nLevelUpCount;
	#endregion

	#region Unity
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Nothing runs until SetCharSlot has found the gauge.
		if(m_ExpGauge == null)
		{
			return;
		}
		if(m_nLevelUpCount > 0)
		{
			// Each fill moves on to the next level and restarts the gauge at the experience held
			// inside it. Example: level start 200, level finish 500 and total 260 give 60 of 300.
			if(m_ExpGauge.IsFullFill())
			{
				m_nLevelUpCount--;
				m_nOldLevel++;
				int INEXP = m_nCurrentExp - m_cSlot.StartExpInLV(m_nOldLevel);
				int MAXEXP = m_cSlot.FinishExpInLV(m_nOldLevel) - m_cSlot.StartExpInLV(m_nOldLevel);
				m_ExpGauge.SetValue(INEXP, MAXEXP, 2);
				m_goLevelUp.SetActive(true);
				// Level indices from CharacterSlot are shown plus one throughout this class.
				m_LVText.Text = string.Empty + (m_nOldLevel + 1);
			}
		}
	}
	#endregion

	#region Method
	internal void SetCharSlot(CharacterSlot cslot, int nExpGet)
	{
		m_ExpGauge = transform.Find("expBG").GetComponent<Guage>();
		m_LVText = transform.Find("lvtext").GetComponent<TypogenicText>();
		m_ExpText = transform.Find("exptext").GetComponent<TypogenicText>();
		m_sprFace = transform.Find("face").GetComponent<SpriteRenderer>();
		m_sprElm = transform.Find("lvBG").GetComponent<SpriteRenderer>();
		m_goLevelUp = transform.Find("leveluptext").gameObject;
		m_goLevelUp.SetActive(false);

		m_cSlot = cslot;
		m_sprFace.sprite = m_cSlot.GetCharSprite();
		m_sprElm.sprite = GetElmSprite(m_cSlot);

		if(m_cSlot.IsMaxLevel())
		{
			m_LVText.Text = string.Empty + m_cSlot.m_nLevelMax;
			m_ExpText.Text = GameUtil.TEXT("level_max").ToUpper();
			m_nLevelUpCount = 0;
			// At max level the gauge is shown full and the count stays 0, so Update never steps
			// it.
			m_ExpGauge.SetValue(1, 1, 1);
			return;
		}
		m_ExpText.Text = "+" + nExpGet + " " + GameUtil.TEXT("EXP").ToUpper();
		m_nCurrentExp = (int)m_cSlot.m_nExp;

		// The old experience is the stored total minus the gain. Example: total 1200 and gain 300
		// give 900; if 900 falls in level index 4 and 1200 in index 5, the count is 1.
		int nOldExp = m_nCurrentExp - nExpGet;
		int nCurLevel = m_cSlot.GetLevelFromExp(m_nCurrentExp);
		m_nOldLevel = m_cSlot.GetLevelFromExp(nOldExp);
		m_nLevelUpCount = nCurLevel - m_nOldLevel;

		int nCurrentLevelExp = nOldExp - m_cSlot.StartExpInLV(m_nOldLevel);
		int nMaxCalLevel = m_cSlot.FinishExpInLV(m_nOldLevel) - m_cSlot.StartExpInLV(m_nOldLevel);
		// The gauge is set twice with different third arguments: first to the old experience
		// inside the old level, then to the new total measured from the same level start, which
		// exceeds the span whenever levels were gained.
		m_ExpGauge.SetValue(nCurrentLevelExp, nMaxCalLevel, 1);

		nCurrentLevelExp = m_nCurrentExp - m_cSlot.StartExpInLV(m_nOldLevel);
		m_ExpGauge.SetValue(nCurrentLevelExp, nMaxCalLevel, 0);
		m_LVText.Text = string.Empty + (m_nOldLevel + 1);
	}

	public Sprite GetElmSprite(CharacterSlot cslot)
	{
		// All sprites under this path are loaded on every call, and the one named "lv" plus the
		// element is returned, or null if there is none.
		Sprite[] eleIcons = Resources.LoadAll<Sprite>("Battle_UI/hp/hero/overHeadGage");
		foreach(Sprite elm in eleIcons)
		{
			if(elm.name == "lv" + cslot.Element)
			{
				return elm;
			}
		}

		return null;
	}
	#endregion
}
#endregion

#region Level Max
public class HeroLVMaxDialog : MonoBehaviour
{
	private TypogenicText m_text_questname;
	private HudInput m_btOk;
	private TypogenicText m_textName;
	private int m_heroID;
	private Animator m_anim;
	private bool m_bClose = false;
	private string m_strLV = string.Empty;

	// Use this for initialization
	void Start()
	{
		m_btOk = transform.Find("popup/popUp_herolevelmax/bt_ok/bt_ok").GetComponent<HudInput>();
		m_textName = transform.Find("popup/popUp_herolevelmax/icon/text_").GetComponent<TypogenicText>();
		SpriteRenderer sprHero = transform.Find("popup/popUp_herolevelmax/icon/icon_hero").GetComponent<SpriteRenderer>();

		m_btOk.SetMouseUpCallback((GameObject go) =>
		{
			OnClose();
		});

		m_anim = GetComponentInChildren<Animator>();

		// The lookup key is "he" followed by the id, so SetData must run before Start.
		GameCharacterData hero = HeroDataBase.CharData("he" + m_heroID);
		m_textName.Text = hero.Title;
		sprHero.sprite = hero.GetCharIcon();
		sprHero.GetComponentInChildren<StarShow>().ShowStar(hero.Stars);
		SendAnalytic.SendHeroesLevelMax(hero.Name);
	}

	// Update is called once per frame
	void Update()
	{
		if(m_bClose)
		{
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if(info.IsName("end"))
			{
				// The object is destroyed once the "end" state reaches 98% of its normalized time,
				// so the closing animation plays almost fully.
				if(m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.98f)
				{
					Destroy(gameObject);
				}
			}
		}
	}

	private void OnClose()
	{
		// Removes the first entry of ActivityResult's m_arrJustLevelMax each time OK closes the
		// dialog.
		ActivityResult.Obj.m_arrJustLevelMax.RemoveAt(0);
		m_anim.Play("end");
		m_bClose = true;
	}

	internal void SetData(int heroID, Camera cam)
	{
		GetComponent<Canvas>().worldCamera = cam;
		m_heroID = heroID;
	}
}
#endregion
