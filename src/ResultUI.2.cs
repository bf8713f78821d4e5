/*
 * Drives the battle result screen. Start plays the victory or defeat animation chosen by m_nId,
 * moves the screen to z -7, and wires the next, replay and, on defeat, ads-revive buttons to
 * flags. PlayVictory fills the player, star and team panels, adds the battle experience to each
 * owned character's slot, and sets the gauges to move from the old experience to the new. On
 * victory, Update then watches those gauges and raises a level each time one fills. The flags and
 * IsNextState are polled: IsNextState returns true after ReadyClick once the player clicks.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class ResultUI : MonoBehaviour
{
    void Start()
    {
        // If ABLoader is not ready when Start runs, none of the setup below happens.
        if (!ABLoader.IsReady())
            return;

        m_anim = gameObject.GetComponent<Animator>();
        // 0 is victory and 1 is defeat. PlayVictory or PlayDeafeat must set m_nId before Start
        // runs for the right animation to play.
        if (m_nId == 0)
        {
            m_anim.Play("victory");
        }
        else if (m_nId == 1)
        {
            m_anim.Play("defeat");
        }

        Vector3 currentPosition = gameObject.transform.position;
        currentPosition.z = -7.0f;
        gameObject.transform.position = currentPosition;

        // IsNextState ignores clicks until ReadyClick sets this flag.
        m_bReadyForClick = false;

        m_btnRevieve = transform.Find("next/next").GetComponent<HudInput>();
        m_btnCancel = transform.Find("replay/replay").GetComponent<HudInput>();

        // The "next" button sets m_bRevive, read and cleared by IsRevive.
        m_btnRevieve.SetMouseUpCallback(
            (obj) =>
            {
                m_bRevive = true;
            });

        // The "replay" button sets m_bNoRevive, read by IsNoRevive.
        m_btnCancel.SetMouseUpCallback(
            (obj) =>
            {
                m_bNoRevive = true;
            });

        if (m_nId == 1)
        {
            m_btnRevieveAds = transform.Find("ads_revive/next").GetComponent<HudInput>();
            m_btnRevieveAds.SetMouseUpCallback(
                (obj) =>
                {
                    m_bReviveAds = true;
                }
            );

            // The ads button starts hidden. With no ad revives left it is also greyed, disabled
            // and given a null callback, so m_bReviveAds cannot be set.
            m_btnRevieveAds.gameObject.SetActive(false);
            if (GamePlay.data.Player.REVIVEADS <= 0)
            {
                GameUtil.UpdateBtnSelected(m_btnRevieveAds, GameUtil.colorDisable);
                m_btnRevieveAds.m_bEnable = false;
                m_btnRevieveAds.SetMouseUpCallback(null);
            }
        }

    }

    Guage GetGuage(string strObj)
    {
        return transform.Find(strObj).GetComponent<Guage>();
    }

    // Update is called once per frame
    void Update()
    {
        // Update does nothing while ABLoader is not ready, after IsNextState clears bShow, or on
        // defeat.
        if (!ABLoader.IsReady())
            return;
        if (!bShow)
            return;

        if (m_nId == 1)
            return;

        Guage PlayerExpGuage = transform.Find("expIcon/expBG").GetComponent<Guage>();


        
        

        //====player level up====
        if (m_arrPlayerExpTable != null && m_nCurrentPlayerLevel < m_arrPlayerExpTable.Length - 2 && PlayerExpGuage.IsFullFill() && m_nCurrentPlayerLevel <= m_nMaxPlayerLevel)
        {
            // Reached only when the player gauge is full, the level is below the table length
            // minus 2, and the level is not above m_nMaxPlayerLevel. Each time the gauge fills,
            // the level rises by one.
            SceneManage.PlaySound("levelup", true);
            m_nCurrentPlayerLevel++;
            if (m_nCurrentPlayerLevel >= m_arrPlayerExpTable.Length)
            {
                m_nCurrentPlayerLevel = m_arrPlayerExpTable.Length;
                PlayerLVText.Text = GameUtil.TEXT("LV.") + m_nCurrentPlayerLevel;
            }
            else
            {
                PlayerLVText.Text = GameUtil.TEXT("LV.") + m_nCurrentPlayerLevel;

                // Table entry level - 2 is the total experience at the start of the new level, so
                // the gauge shows progress within that level.
                m_nPlayerOldExp         = m_arrPlayerExpTable[m_nCurrentPlayerLevel - 2];

                // Example: with a table starting 100, 250, 450, 700 and 500 total experience,
                // moving to level 4 sets the old experience to 450 and the gauge to 50 out of 250.
                PlayerExpGuage.SetValue(m_nPlayerExp - m_nPlayerOldExp, m_arrPlayerExpTable[m_nCurrentPlayerLevel - 1] - m_nPlayerOldExp, 2);
            }
            
        }
        //============================================
        m_fTime += Time.deltaTime;

        //=======================char level up=======================
        for (int i = 0; i < 4 ; i++ )
        {
            // Looked up every frame for each of the four slots, whether or not a character uses
            // it.
            Guage CharExpGuage = transform.Find("charIcon_" + (i + 1) + "/expBG").GetComponent<Guage>();
            TypogenicText LvText = transform.Find("charIcon_" + (i + 1) + "/lvtext").GetComponent<TypogenicText>();
            TypogenicText ExpText = transform.Find("charIcon_" + (i + 1) + "/exptext").GetComponent<TypogenicText>();

            // PlayVictory stops the character gauges and resets m_fTime, so they start moving 2.5
            // s later.
            if (m_fTime > 2.5f)
                CharExpGuage.m_bRun = true ;

            // Slots past the team size are skipped. A full gauge means the experience already
            // added in PlayVictory passed this level's threshold, so the level goes up by one.
            if (i < m_CharUse.Length && CharExpGuage.IsFullFill())
            {
                m_CharUse[i].m_CharacterSlotUse.m_nLevel++;

                if (!m_CharUse[i].m_CharacterSlotUse.IsMaxLevel(false))
                {
                    SceneManage.PlaySound("levelup", true);
                    ExpText.Text = GameUtil.TEXT("battlescene_result_levelup").ToUpper();

                    // Measured from the new level's start, so the gauge restarts within the new
                    // level.
                    int nExpCurrentLevel    = (int)m_CharUse[i].m_CharacterSlotUse.m_nExp - m_CharUse[i].m_CharacterSlotUse.StartLVExp();
                    int nExpNextLevel       = m_CharUse[i].m_CharacterSlotUse.NextExp() - m_CharUse[i].m_CharacterSlotUse.StartLVExp();

                    CharExpGuage.SetValue(nExpCurrentLevel, nExpNextLevel, 2);

                    LvText.Text = string.Empty + m_CharUse[i].m_CharacterSlotUse.m_nLevel;
                }
                else
                {
                    // At max level the increment is undone by clamping to m_nLevelMax.
                    m_CharUse[i].m_CharacterSlotUse.m_nLevel = m_CharUse[i].m_CharacterSlotUse.m_nLevelMax;
                    LvText.Text = string.Empty + m_CharUse[i].m_CharacterSlotUse.m_nLevelMax;
                }
                
            }
        }
        //============================================



    } // End Update

    /// <summary>
    /// Besides updating the display, this adds experience to each owned character's slot data, so
    /// each call adds it again.
    /// </summary>
    public void PlayVictory(int nPlayerExpReceive, int nExpReceive, int nStar, int nMoney)
    {
        // Resets the timer that Update uses to start the character gauges after 2.5 s.
        m_fTime = 0.0f;
        m_nId = 0;
        m_nExpReceive = nExpReceive;

        // set exp
        m_arrPlayerExpTable = GamePlay.data.Player.ExpTable;
        PlayerLVText    = transform.Find("expIcon/lvtext").GetComponent<TypogenicText>();
        PlayerExpText   = transform.Find("platyerIcon/exptext").GetComponent<TypogenicText>();
        PlayerGoldText  = transform.Find("goldIcon/goldtext").GetComponent<TypogenicText>();
        Guage PlayerExpGuage = transform.Find("expIcon/expBG").GetComponent<Guage>();

        m_nPlayerExp                = GamePlay.data.Player.EXP + nPlayerExpReceive;
        m_nCurrentPlayerLevel       = GamePlay.data.Player.CurrentLevel();
        // The level the new total reaches; Update stops raising the player level beyond it.
        m_nMaxPlayerLevel           = GamePlay.data.Player.GetLevelFromExp(m_nPlayerExp);
        m_nPlayerLevelUpCount       = m_nMaxPlayerLevel - m_nCurrentPlayerLevel;

        PlayerLVText.Text           = GameUtil.TEXT("LV.") + m_nCurrentPlayerLevel;
        PlayerGoldText.Text         = string.Empty + nMoney;
        PlayerExpText.Text          = "+" + nPlayerExpReceive + " EXP";

        // Level 1 begins from zero experience; above that, table entry level - 2 is the
        // previous level's threshold.
        if (m_nCurrentPlayerLevel - 2 < 0)
        {
            m_nPlayerOldExp = 0;
        }
        else
        {
            m_nPlayerOldExp = m_arrPlayerExpTable[m_nCurrentPlayerLevel - 2];
        }

        // At or past the table's last level, value and maximum are equal, so the gauge shows full.
        if (m_nCurrentPlayerLevel >= m_arrPlayerExpTable.Length)
        {
            PlayerExpGuage.SetValue(m_nPlayerExp, m_nPlayerExp, 1);
        }
        else
        {
            // Example with a table of 100, 250, 450: at level 3 with 300 experience and a gain of
            // 200, the old experience is 250. The gauge starts at 50 of 200 and is then set to 250
            // of 200, above its maximum.
            int nPlayerExpCurrent   = GamePlay.data.Player.EXP - m_nPlayerOldExp;
            int nPlayerExpUpdate    = m_nPlayerExp - m_nPlayerOldExp;

            int nMaxPlayerLevel     = m_arrPlayerExpTable[m_nCurrentPlayerLevel - 1] - m_nPlayerOldExp;
            PlayerExpGuage.SetValue(nPlayerExpCurrent, nMaxPlayerLevel, 1);
            // The start value is set and shown at once before the gained value is set, so the
            // gauge begins at the pre-battle experience.
            PlayerExpGuage.ShowImidiate();
            PlayerExpGuage.SetValue(nPlayerExpUpdate, nMaxPlayerLevel, 0);
        }
        //==============================================================================

        //set title star
        if (transform.Find("star"))
        {
            // All three stars are cleared first, then the first nStar are turned on.
            transform.Find("star/star01").gameObject.SetActive(false);
            transform.Find("star/star02").gameObject.SetActive(false);
            transform.Find("star/star03").gameObject.SetActive(false);

            for (int i = 0; i < nStar; i++)
            {
                transform.Find("star/star0" + (i + 1)).gameObject.SetActive(true);
            }
        }

        // set my team
        for (int i = 0; i < 4; i++)
        {
            // All four icons are activated with their contents hidden, so unused and friend slots
            // show the icon without a face, level or gauge.
            int nId = i + 1;

            transform.Find("charIcon_" + nId).gameObject.SetActive(true);


            TypogenicText text1         = transform.Find("charIcon_" + nId + "/exptext").GetComponent<TypogenicText>();
            TypogenicText text2         = transform.Find("charIcon_" + nId + "/lvtext").GetComponent<TypogenicText>();
            SpriteRenderer charFace     = transform.Find("charIcon_" + nId + "/face").GetComponent<SpriteRenderer>();
            GameObject lvBG             = transform.Find("charIcon_" + nId + "/lvBG").gameObject;
            Guage CharExpGuage          = transform.Find("charIcon_" + nId + "/expBG").GetComponent<Guage>();

            text1.gameObject.SetActive(false);
            text2.gameObject.SetActive(false);
            charFace.gameObject.SetActive(false);
            lvBG.gameObject.SetActive(false);
            CharExpGuage.gameObject.SetActive(false);
        }

        // set my
        for (int i = 0; i < m_CharUse.Length; i++)
        {
            // A friend gets no slot icon or experience here; it appears in friendIcon instead.
            if (m_CharUse[i].m_bFriend)
                continue;

            int nId = i + 1;

            transform.Find("charIcon_" + nId).gameObject.SetActive(true);

            TypogenicText text1         = transform.Find("charIcon_" + nId + "/exptext").GetComponent<TypogenicText>();
            TypogenicText text2         = transform.Find("charIcon_" + nId + "/lvtext").GetComponent<TypogenicText>();
            SpriteRenderer charFace     = transform.Find("charIcon_" + nId + "/face").GetComponent<SpriteRenderer>();
            GameObject lvBG = transform.Find("charIcon_" + nId + "/lvBG").gameObject;
            lvBG.GetComponent<SpriteRenderer>().sprite = GetElmSprite(i);           
            text1.Text = string.Empty;
            text2.Text = string.Empty;

            Guage CharExpGuage = transform.Find("charIcon_" + nId + "/expBG").GetComponent<Guage>();
            charFace.sprite = m_CharUse[i].m_CharacterSlotUse.GetCharSprite();
            text2.Text = string.Empty + m_CharUse[i].m_CharacterSlotUse.m_nLevel;

            {
                // The first gauge value is the pre-battle experience within the current level, set
                // before experience is added.
                int nExpCurrentLevel = (int)m_CharUse[i].m_CharacterSlotUse.m_nExp - m_CharUse[i].m_CharacterSlotUse.StartLVExp();
                int nExpNextLevel = m_CharUse[i].m_CharacterSlotUse.NextExp() - m_CharUse[i].m_CharacterSlotUse.StartLVExp();

                CharExpGuage.SetValue(nExpCurrentLevel, nExpNextLevel, 1);
            }

            text1.gameObject.SetActive(true);
            text2.gameObject.SetActive(true);
            charFace.gameObject.SetActive(true);
            lvBG.gameObject.SetActive(true);
            CharExpGuage.gameObject.SetActive(true);

            int expGain = nExpReceive;
            // Recorded before the gain, so the level-up report below is sent only for a character
            // that reaches max in this battle.
            bool bMaxLevelAtStart = m_CharUse[i].m_CharacterSlotUse.IsMaxLevel(false);
            
            if (m_CharUse[i].IsAlive())
            {
                m_CharUse[i].m_CharacterSlotUse.m_nExp += nExpReceive;
                charFace.color = Color.white;
            }
            else
            {
                // A defeated character gets a quarter, rounded down by integer division: 100
                // becomes 25, and 3 becomes 0.
                expGain = expGain / 4;
                m_CharUse[i].m_CharacterSlotUse.m_nExp += expGain;
                charFace.color = new Color(0.2f, 0.2f, 0.2f);
            }

            {
                int nExpCurrentLevel = (int)m_CharUse[i].m_CharacterSlotUse.m_nExp - m_CharUse[i].m_CharacterSlotUse.StartLVExp();
                int nExpNextLevel = m_CharUse[i].m_CharacterSlotUse.NextExp() - m_CharUse[i].m_CharacterSlotUse.StartLVExp();

                CharExpGuage.SetValue(nExpCurrentLevel, nExpNextLevel, 0);
                // The gauge is held still until Update sets m_bRun after 2.5 s.
                CharExpGuage.m_bRun = false;
            }

            text1.Text = "+" + expGain + " EXP";

            //====char level up at play====
            if (m_CharUse[i].m_CharacterSlotUse.IsMaxLevel(true))
            {
                // Sent only for characters with Star above 4 that were not at max before this
                // battle. It passes the max level, the hero id and the skill feed value to the
                // socket manager.
                if (!bMaxLevelAtStart && m_CharUse[i].m_CharacterSlotUse.Star > 4)
                {
                    string hero_id = string.Empty + m_CharUse[i].GetStaticCharData().HeroID;
                    string level_id = string.Empty + m_CharUse[i].m_CharacterSlotUse.m_nLevelMax;
                    int skill_lv_feed = m_CharUse[i].m_CharacterSlotUse.SkillLVFeed();

                    socketmanager.Obj.say_herolevelup(level_id, hero_id, skill_lv_feed);
                }

                text1.Text          = GameUtil.TEXT("level_max").ToUpper();

                // Value and maximum both equal the experience, so the gauge shows full.
                int nExpCurrentLevel = (int)m_CharUse[i].m_CharacterSlotUse.m_nExp;
                int nExpNextLevel = (int)m_CharUse[i].m_CharacterSlotUse.m_nExp;

                CharExpGuage.SetValue(nExpCurrentLevel, nExpNextLevel, 1);

                text2.Text = string.Empty + m_CharUse[i].m_CharacterSlotUse.m_nLevelMax;
            }
            //============================
        }


        SpriteRenderer faceFriend = transform.Find("friendIcon/face").GetComponent<SpriteRenderer>();

        // Takes the friend, if any, to be the last entry of m_CharUse; this index needs a
        // non-empty array.
        if (m_CharUse[m_CharUse.Length - 1].m_bFriend)
        {
            faceFriend.sprite = m_CharUse[m_CharUse.Length - 1].m_CharacterSlotUse.GetCharSprite();
        }
        else
        {
            faceFriend.sprite = null ;
        }


	}

    /// <summary>
    /// Loads the overHeadGage sprites once into spritesElm. It returns the sprite named "lv" plus
    /// the ELM of m_CharUse at index nHeroId, or null if no sprite matches.
    /// </summary>
    public Sprite GetElmSprite(int nHeroId)
    {
        if (spritesElm == null)
            spritesElm = Resources.LoadAll<Sprite>("Battle_UI/hp/hero/overHeadGage");

        foreach (Sprite sp in spritesElm)
        {
            if (sp.name == "lv" + m_CharUse[nHeroId].ELM)
            {
                return sp;
            }
        }

        return null;
    }

    /// <summary>
    /// Only marks defeat. Start uses it to pick the defeat animation and set up the ads button, and
    /// Update returns early.
    /// </summary>
    public void PlayDeafeat()
    {
        m_nId = 1;
    }

    public void UpdateExpBar()
    {

    }

    public void ReadyClick()
    {
        m_bReadyForClick = true;
    }

    public bool IsNextState()
    {
        // Victory only. It needs ReadyClick first, a mouse release, and GameUtil.gd to be null.
        // Clearing bShow also stops Update.
        if (m_nId == 0 && m_bReadyForClick && Input.GetMouseButtonUp(0) && GameUtil.gd == null)
        {
            bShow = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true once per press of the next button, because the flag is cleared when read.
    /// </summary>
    public bool IsRevive()
    {
        if (m_bRevive)
        {
            m_bRevive = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike IsRevive, this flag is not cleared, so it stays true after the replay button is
    /// pressed.
    /// </summary>
    public bool IsNoRevive()
    {
        return m_bNoRevive;
    }


    public void ShowFirework()
    {
        GameObject m_effect = transform.Find("fireworks").gameObject;
        m_effect.SetActive(true);
    }

    public void PlaySound(string strSound)
    {
        bool bPlay = true;
        // On screens with stars, "stars2" and "stars3" play only if PlayVictory turned that star
        // on, and any other sound plays. Screens without stars skip any sound whose name contains
        // "star".
        if (transform.Find("star"))
        {
            if (strSound.Equals("stars1"))
            {
            }
            else if (strSound.Equals("stars2"))
            {
                bPlay = transform.Find("star/star02").gameObject.activeSelf;
            }
            else if (strSound.Equals("stars3"))
            {
                bPlay = transform.Find("star/star03").gameObject.activeSelf;
            }

            if(bPlay)
                SceneManage.PlaySound(strSound, false);
        }
        else if (!strSound.Contains("star"))
        {
            SceneManage.PlaySound(strSound, false);
        }
    }


}
