/*
 * Shows a character's result after fusion: name, alias, element, seven stats before and after,
 * four skill icons, and an experience bar that animates any level gain. SetData must run first. It
 * looks up every child by path, caches the slot and the level range, stages the bar, and sets
 * bPrepare. Until then Update returns at once. Each frame after that, Update lets the bar run once
 * 1.1 seconds have passed. Whenever the bar reports full, it advances m_nStartLevel one step
 * toward m_nEndLevel and rescales the bar to that level's span. Skill icons marked as raised or
 * new show their badge and effect through the EnableEff coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FusionDetailDialog : MonoBehaviour
{
    private CharacterSlot		m_charSlot = null;
    private CharacterStat		m_chStatBefore = null;	// 원래 스탯
    private CharacterStat		m_chStatAfter = null;	// 강화후 스탯
    
    private TypogenicText m_textLevel = null;
    private TypogenicText m_textMax = null;
    private TypogenicText m_textName = null; 
    private TypogenicText m_textAlias = null; 
    /// <summary>
    /// Seven entries each, in the order of strTextName in SetData; ShowAdditionValue uses the same
    /// index for both arrays.
    /// </summary>
    private TypogenicText[] m_textBefore = new TypogenicText[7];
    private TypogenicText[] m_textAfter = new TypogenicText[7];

    private Guage m_heroLvBar = null;
    private GameObject m_goTextLevelUp = null;
    private bool bPrepare = false;

    /// <summary>
    /// Experience totals before and after, and the zero-based level range that Update walks one
    /// level per full bar.
    /// </summary>
    private int m_nStartExp = 0;
    private int m_nFinishExp = 0;
    private int m_nStartLevel = 1;
    private int m_nEndLevel = 1;
    /// <summary>
    /// EXP stored for the level below the one being animated; it is the base that rebases the bar
    /// in Update.
    /// </summary>
    private int m_nOldExp = 0;
    /// <summary>
    /// Seconds since the dialog became ready; the bar only starts to run after 1.1 seconds.
    /// </summary>
    private float m_fTime = 0f;

    void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
        if ( bPrepare == false )
            return;

        m_fTime += Time.deltaTime;
        if ( m_fTime > 1.1f )
            m_heroLvBar.m_bRun = true;

        // A full bar means the current level's span was crossed. The level-up text appears unless
        // the slot is at max level, and the next level is loaded if one remains.
        if ( m_heroLvBar.IsFullFill() == true )
        {
            if ( m_charSlot.IsMaxLevel() == false )
                m_goTextLevelUp.SetActive( true );

            if ( m_nStartLevel < m_nEndLevel )
            {
                ++m_nStartLevel;

                // Levels are zero-based here (shown as m_nStartLevel+1), so m_nLevelMax - 1 is the
                // last level: the bar is pinned full and the text reads max/max.
                if ( m_nStartLevel >= m_charSlot.m_nLevelMax - 1 )
                {
                    // maxicon
                    m_textMax.gameObject.SetActive( true );
                    m_heroLvBar.SetValue( 1, 1, 1 );
                    m_textLevel.Text = GameUtil.TEXT("LEVEL") + " " + m_charSlot.m_nLevelMax + "/" + m_charSlot.m_nLevelMax;
                }
                else
                {
                    // Rebases the bar on the new level. With EXP 100 at the previous level, 250 at
                    // this one and a final total of 180, the bar shows 80 out of 150.
                    m_nOldExp = (int)m_charSlot.CharData.GetChStat( m_nStartLevel-1 ).EXP;
                    m_heroLvBar.SetValue( m_nFinishExp-m_nOldExp, (int)m_charSlot.CharData.GetChStat( m_nStartLevel ).EXP-m_nOldExp, 2 );
                    m_textLevel.Text = GameUtil.TEXT("LEVEL") + " " + (m_nStartLevel+1) + "/" + m_charSlot.m_nLevelMax;
                }
            }
        }

	}

    /// <summary>
    /// cStat1 and cStat2 are the stats before and after, nExpStart is the total experience before
    /// fusion, and nArrSkillUp holds a code for each of four skills. Every child is found by path,
    /// so each must exist: Find returns null and the chained GetComponent throws.
    /// </summary>
    public void SetData( CharacterSlot cSlot, CharacterStat cStat1, CharacterStat cStat2, int nExpStart, int[] nArrSkillUp )
    {
        // Refreshes the slot before its level, EXP and skill levels are read below.
        cSlot.UpdateData();

        m_charSlot = cSlot;
        m_chStatBefore = cStat1;
        m_chStatAfter = cStat2;

        string[] strTextName = new string[]{"text_hp", "text_atk", "text_def", "text_speed", "text_acc", "text_evd", "text_spirit"};
        
        m_textLevel = transform.Find( "text_level" ).GetComponent<TypogenicText>();
        m_textMax = transform.Find( "text_max" ).GetComponent<TypogenicText>();
        m_textName = transform.Find( "text_name" ).GetComponent<TypogenicText>();
        m_textAlias = transform.Find( "text_alias" ).GetComponent<TypogenicText>();
        var goTextSign = new GameObject[7];
        // Each stat has a child of the same name under text_value, text_addition and text_sign.
        // All signs start hidden, and ShowAdditionValue turns on those whose stat rose.
        for ( int i = 0; i < strTextName.Length; ++i )
        {
            m_textBefore[i] = transform.Find( "text_value/" + strTextName[i] ).GetComponent<TypogenicText>();
            m_textAfter[i] = transform.Find( "text_addition/" + strTextName[i] ).GetComponent<TypogenicText>();
            goTextSign[i] = transform.Find( "text_sign/" + strTextName[i] ).gameObject;
            goTextSign[i].SetActive( false );
        }

        m_textLevel.Text = GameUtil.TEXT("LEVEL") + " " + cSlot.m_nLevel + "/" + cSlot.m_nLevelMax;

        // 네임

        m_textName.Text = "" + cSlot.CharData.Title;
        m_textAlias.Text = "" + cSlot.CharData.Alias;

        // 파츠

        m_textBefore[0].Text = "" + m_chStatBefore.HPMAX;
        m_textBefore[1].Text = "" + m_chStatBefore.ATK;
        m_textBefore[2].Text = "" + m_chStatBefore.DEF;
        m_textBefore[3].Text = "" + m_chStatBefore.SPEED;
        m_textBefore[4].Text = "" + m_chStatBefore.ACC;
        m_textBefore[5].Text = "" + m_chStatBefore.EVD;
        m_textBefore[6].Text = "" + m_chStatBefore.SPIRIT;

        // After-values start empty and are filled only for stats that increased.
        for ( int i = 0; i < m_textAfter.Length; ++i )
        {
            m_textAfter[i].Text = "";
            ShowAdditionValue( i, m_textAfter, goTextSign );
        }

        // element

        transform.Find( "img_elem" ).GetComponent<Image>().sprite = cSlot.GetElementSprite();

        // level up

        m_goTextLevelUp = transform.Find( "text_levelup" ).gameObject;
        m_goTextLevelUp.SetActive( false );

        // skill

        for ( int i = 0; i < 4; ++i )
        {
            var skillIcon = transform.Find( "IconSkill/Skill_" + (i+1) ).GetComponent<SpriteRenderer>();
            // Skills are indexed from 1, so Skill[i+1] and SkillLV(i+1) cover slots 1 to 4.
            skillIcon.sprite = cSlot.Skill[i+1].GetSprite( i );

            if ( m_charSlot.SkillLV( i + 1 ) > 0 )
            {
                skillIcon.color = Color.white;
                transform.Find( "IconSkill/Skill_" + (i+1) + "/TextSkillLv" ).GetComponent<TypogenicText>().Text = GameUtil.TEXT("LV.") + m_charSlot.SkillLV( i + 1 );
            }
            else
            {
                // A skill at level 0 is drawn grey and semi-transparent with no level text.
                skillIcon.color = new Color( 0.6f, 0.6f, 0.6f, 0.6f );
                transform.Find( "IconSkill/Skill_" + (i+1) + "/TextSkillLv" ).GetComponent<TypogenicText>().Text = "";
            }

            // effect

            var goSkillIconSign = transform.Find( "IconSkill/Skill_" + (i+1) + "/skill_up_arrow" ).gameObject;
            var goSkillIconNew = transform.Find( "IconSkill/Skill_" + (i+1) + "/skill_new" ).gameObject;
            var goIconEff = transform.Find( "IconSkill/Skill_" + (i+1) + "/effect" ).gameObject;
            {
                // For a null argument, one random code from 0 to 2 is drawn per skill. The
                // parameter is reassigned on the first pass, so later passes reuse the same array.
                if ( nArrSkillUp == null )
                {
                    nArrSkillUp = new int[4];
                    nArrSkillUp[0] = Random.Range( 0, 3 );
                    nArrSkillUp[1] = Random.Range( 0, 3 );
                    nArrSkillUp[2] = Random.Range( 0, 3 );
                    nArrSkillUp[3] = Random.Range( 0, 3 );
                }

                // Code 1 hides the new badge and reveals the up arrow. Code 2 hides the arrow and
                // reveals the new badge. Any other value hides both. Revealed items appear only
                // after EnableEff's delay.
                switch ( nArrSkillUp[i] )
                {
                case 1:	// 레벨업
                    goSkillIconNew.SetActive( false );
                    StartCoroutine(EnableEff(goSkillIconSign, goIconEff));
                    break;
                case 2:	// 신규
                    goSkillIconSign.SetActive( false );
                    StartCoroutine(EnableEff(goSkillIconNew, goIconEff));
                    break;
                default:
                    goSkillIconNew.SetActive( false );
                    goSkillIconSign.SetActive( false );
                    break;
                }
            }

        }

        m_heroLvBar = transform.Find("heroesLVbar").GetComponent<Guage>();

        m_nStartExp = nExpStart;
        m_nFinishExp = (int)cSlot.m_nExp;

        // Levels come from total EXP, and the bar is measured inside the starting level. If that
        // level spans 1000 to 1500 and nExpStart is 1200, the bar starts at 200 of 500.
        m_nStartLevel = cSlot.CharData.GetLevel( m_nStartExp );
        m_nEndLevel = cSlot.CharData.GetLevel( m_nFinishExp );
        int nExpLevelStart = m_charSlot.StartExpInLV( m_nStartLevel );		// 시작 exp
        int nStartExp = m_nStartExp - nExpLevelStart;
        int nExpLevelFinish = m_charSlot.FinishExpInLV( m_nStartLevel ) - nExpLevelStart;

        if ( m_charSlot.IsMaxLevel() == true )
        {
            m_heroLvBar.SetValue( 1, 1, 1 );
        }
        else
        {
            // start

            m_textMax.gameObject.SetActive( false );
            // The bar is first shown at the starting value at once. It then gets its target with
            // m_bRun off, so Update's 1.1-second timer decides when it moves.
            m_heroLvBar.SetValue( nStartExp, nExpLevelFinish, 1 );
            m_textLevel.Text = GameUtil.TEXT("LEVEL") + " " + (m_nStartLevel+1) + "/" + m_charSlot.m_nLevelMax;
            m_heroLvBar.ShowImidiate();

            // finish

            m_heroLvBar.m_bRun = false;
            // If levels were gained, the target exceeds nExpLevelFinish, and Update's full-bar
            // branch carries the animation into the next level.
            m_heroLvBar.SetValue( m_nFinishExp - nExpLevelStart, nExpLevelFinish, 0 );
        }

        bPrepare = true;
    }

	/// <summary>
	/// Waits 1.2 seconds, shows the effect, waits 0.3 seconds more, then plays the sound and shows
	/// the badge. Each skill runs its own coroutine, so marked skills reveal together.
	/// </summary>
	private IEnumerator EnableEff(GameObject gouseIcon, GameObject gouseEff) {
		yield return new WaitForSeconds(1.2f);
		gouseEff.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		
		SceneManage.PlaySound ("skillLevelUp", false);
		gouseIcon.SetActive(true);
		
		yield return null;
	}

	/// <summary>
	/// Rebuilds both stat arrays on each call, truncating to int. Only a strict increase lights the
	/// sign and writes the new value, so equal or lower stats keep the empty text set by SetData.
	/// </summary>
	private void ShowAdditionValue( int nId, TypogenicText[] tText, GameObject[] goSign )
    {
        int[] nBefore = new int[7]{ (int)m_chStatBefore.HPMAX, (int)m_chStatBefore.ATK, (int)m_chStatBefore.DEF, (int)m_chStatBefore.SPEED,
                            (int)m_chStatBefore.ACC, (int)m_chStatBefore.EVD, (int)m_chStatBefore.SPIRIT };
        int[] nAfter = new int[7]{ (int)m_chStatAfter.HPMAX, (int)m_chStatAfter.ATK, (int)m_chStatAfter.DEF, (int)m_chStatAfter.SPEED,
                            (int)m_chStatAfter.ACC, (int)m_chStatAfter.EVD, (int)m_chStatAfter.SPIRIT };

        if ( nAfter[nId] > nBefore[nId] )
        {
            goSign[nId].SetActive( true );
            tText[nId].Text = "" + nAfter[nId];
        }
    }
}
