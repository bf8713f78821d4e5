/*
 * End-of-battle result panel for victory (m_nId 0) or defeat (m_nId 1). PlayVictory fills the
 * player exp bar, gold and stars, and sets up a bar per hero; it adds the earned exp to each hero
 * slot and announces heroes that reach max level. Update then raises levels each time a bar fills.
 * Defeat only wires the revive buttons. Button clicks set flags that the caller polls through
 * IsRevive, IsNoRevive and IsNextState. Start chooses the animation from m_nId, so PlayVictory or
 * PlayDeafeat has to run before Start.
 */
using UnityEngine;

public class ResultUI : MonoBehaviour
{
    Animator                m_anim;        
    /// <summary>
    /// 0 selects victory behaviour, 1 selects defeat; any other value plays no animation.
    /// </summary>
    int                     m_nId;
    /// <summary>
    /// Heroes shown in the icons; the last entry may be a friend, which gets the separate friend
    /// icon instead.
    /// </summary>
    internal GameCharacter[] m_CharUse;
    TypogenicText           PlayerLVText;
    TypogenicText           PlayerExpText;
    TypogenicText           PlayerGoldText;
    /// <summary>
    /// Cumulative exp thresholds: level n's bar runs from entry n-2 to entry n-1.
    /// </summary>
    int[]                   m_arrPlayerExpTable;

    HudInput                m_btnRevieve;
    HudInput                m_btnCancel;
    HudInput                m_btnRevieveAds;
    bool                    m_bRevive               = false;
    bool                    m_bReviveAds            = false;
    bool                    m_bNoRevive             = false;
    bool bShow = true;

    int[]                   m_nCharLevelUpCount     = new int[4];

    int                     m_nCurrentPlayerLevel;
    /// <summary>
    /// Level reached by the new total exp; Update stops raising the player level past it.
    /// </summary>
    int                     m_nMaxPlayerLevel;
    int                     m_nStartPlayerNextExp;
    int                     m_nExpReceive;
    int                     m_nPlayerExp;
    /// <summary>
    /// Exp at which the current player level's bar starts, subtracted from all bar values.
    /// </summary>
    int                     m_nPlayerOldExp;
    int                     m_nPlayerLevelUpCount;
    bool                    m_bStartShow = false;
    /// <summary>
    /// Seconds since PlayVictory; the hero bars start filling once it passes 2.5.
    /// </summary>
    float                   m_fTime      = 0.0f;

    private Sprite[]        spritesElm;
    bool                    m_bReadyForClick    = false;
    // Use this for initialization
    void Start()
    {
        // When the loader is not ready nothing is wired, and Update returns early too, so the
        // panel stays inert.
        if (!ABLoader.IsReady())    return;

        m_anim = GetComponent<Animator>();
        if (m_nId == 0)
        {
            m_anim.Play("victory");            
        }
        else if(m_nId == 1)
        {
            m_anim.Play("defeat");
        }

        Vector3 vPos  = transform.position;
        vPos.z        = -7.0f;
        transform.position = vPos;

        m_bReadyForClick = false;

        // "next" sets the revive flag and "replay" sets the no-revive flag; the caller reads them
        // through IsRevive and IsNoRevive.
        m_btnRevieve = transform.Find("next/next").GetComponent<HudInput>();
        m_btnCancel = transform.Find("replay/replay").GetComponent<HudInput>();
        
        m_btnRevieve.SetMouseUpCallback((GameObject obj) =>
        {
            m_bRevive = true;

        });
        m_btnCancel.SetMouseUpCallback((GameObject obj) =>
        {
            m_bNoRevive = true;
        });

        if (m_nId == 1)
        {
            // The ads revive button is hidden. When no ad revives remain it is also greyed out,
            // disabled and left without a callback.
            m_btnRevieveAds = transform.Find("ads_revive/next").GetComponent<HudInput>();
            m_btnRevieveAds.SetMouseUpCallback((GameObject obj) =>
            {
                m_bReviveAds = true;
            });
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
        // Throws if the path has no child, because Find returns null.
        return transform.Find(strObj).GetComponent<Guage>();
    }

    void Update()
    {
        if (!ABLoader.IsReady())    return;
        if (!bShow) return;
        // Defeat panels have no bars to animate.
        if (m_nId == 1)
        {
            return;
        }

        Guage g = transform.Find("expIcon/expBG").GetComponent<Guage>();        
        // A level below Length-2 keeps entry level-1 inside the table after the increment.
        if (m_arrPlayerExpTable != null && m_nCurrentPlayerLevel < m_arrPlayerExpTable.Length - 2 )
        {
            //현재레벨이 다음 레벨에 도달했다.
            if (g.IsFullFill() && m_nCurrentPlayerLevel <= m_nMaxPlayerLevel)
            {
                SceneManage.PlaySound("levelup", true);

                m_nCurrentPlayerLevel++;
                //발화수준이 테이블보다 크면.  테이블의 크기로 리셋
                if (m_nCurrentPlayerLevel >= m_arrPlayerExpTable.Length)
                {
                    m_nCurrentPlayerLevel = m_arrPlayerExpTable.Length;
                    PlayerLVText.Text = GameUtil.TEXT("LV.") + m_nCurrentPlayerLevel;
                }
                else
                {
                    PlayerLVText.Text = GameUtil.TEXT("LV.") + m_nCurrentPlayerLevel;
                    // As in PlayVictory, the new level starts at table entry level-2, so the bar
                    // refills from there up to table entry level-1.
                    m_nPlayerOldExp = m_arrPlayerExpTable[m_nCurrentPlayerLevel - 2];
                    g.SetValue(m_nPlayerExp - m_nPlayerOldExp, m_arrPlayerExpTable[m_nCurrentPlayerLevel - 1] - m_nPlayerOldExp, 2);
                }
            }
        }  

        m_fTime += Time.deltaTime;
       
        for (int i = 0; i < 4; i++)
        {
            Guage           gHeroExp   = transform.Find("charIcon_" + (i + 1) + "/expBG").GetComponent<Guage>();
            TypogenicText   txtHeroLv = transform.Find("charIcon_" + (i + 1) + "/lvtext").GetComponent<TypogenicText>();
            TypogenicText   txtHeroExp = transform.Find("charIcon_" + (i + 1) + "/exptext").GetComponent<TypogenicText>();            

            // Hero bars stay frozen until 2.5 s have passed, then run.
            if (m_fTime > 2.5f)
            {
                gHeroExp.m_bRun       = true;
            }

            // Icons beyond the hero count are skipped. Each full fill raises the slot level and
            // restarts the bar inside the new level, or pins the level to max.
            if (i < m_CharUse.Length)
            {
                if (gHeroExp.IsFullFill())
                {
                    m_CharUse[i].m_CharacterSlotUse.m_nLevel++;
                    //1회 Fill 된것에 대한 끝난 Fill 처리                
                    if(m_CharUse[i].m_CharacterSlotUse.IsMaxLevel(false) == false)
                    {
                        SceneManage.PlaySound("levelup", true);

                        txtHeroExp.Text = GameUtil.TEXT("battlescene_result_levelup").ToUpper();
                        int nNextLVStartExp = m_CharUse[i].m_CharacterSlotUse.StartLVExp();
                        int nCurrentNextLevelExp = (int)m_CharUse[i].m_CharacterSlotUse.m_nExp - nNextLVStartExp;
                        gHeroExp.SetValue(nCurrentNextLevelExp, m_CharUse[i].m_CharacterSlotUse.NextExp() - nNextLVStartExp, 2);
                        txtHeroLv.Text = string.Empty + m_CharUse[i].m_CharacterSlotUse.m_nLevel;
                    }
                    else
                    {
                        m_CharUse[i].m_CharacterSlotUse.m_nLevel = m_CharUse[i].m_CharacterSlotUse.m_nLevelMax;
                        txtHeroLv.Text = string.Empty + m_CharUse[i].m_CharacterSlotUse.m_nLevelMax;
                    }
                }
            }
        }                        
    }

    public void PlayVictory(
        int nPlayerExpReceive, 
        int nExpReceive, 
        int nStar, 
        int nMoney)
    {
        // Resets the timer and marks the panel as victory. The player's stored EXP is not changed
        // here; only the displayed total includes the gain.
        m_fTime                 = 0.0f;
        m_nId                   = 0;
        m_nExpReceive           = nExpReceive;
        m_arrPlayerExpTable     = GamePlay.data.Player.ExpTable;
        PlayerLVText            = transform.Find("expIcon/lvtext").GetComponent<TypogenicText>();
        PlayerExpText           = transform.Find("platyerIcon/exptext").GetComponent<TypogenicText>();
        PlayerGoldText          = transform.Find("goldIcon/goldtext").GetComponent<TypogenicText>();
        Guage g                 = transform.Find("expIcon/expBG").GetComponent<Guage>();


        m_nPlayerExp            = GamePlay.data.Player.EXP + nPlayerExpReceive;
        m_nCurrentPlayerLevel   = GamePlay.data.Player.CurrentLevel(); //현재레벨
        m_nMaxPlayerLevel       = GamePlay.data.Player.GetLevelFromExp(m_nPlayerExp);
        m_nPlayerLevelUpCount   = m_nMaxPlayerLevel - m_nCurrentPlayerLevel;

        PlayerLVText.Text       = GameUtil.TEXT("LV.") + m_nCurrentPlayerLevel;
        PlayerGoldText.Text     = string.Empty + nMoney;
        PlayerExpText.Text      = "+" + nPlayerExpReceive + " EXP";

        // Level 1 counts from 0; level n's bar counts from table entry n-2, e.g. level 2
        // starts at table[0].
        if ( (m_nCurrentPlayerLevel - 2) < 0)
        {
            m_nPlayerOldExp     = 0;
        }
        else
        {
            m_nPlayerOldExp     = m_arrPlayerExpTable[m_nCurrentPlayerLevel - 2];
        }

       

        // A level at or past the table end shows a full bar.
        if (m_nCurrentPlayerLevel >= m_arrPlayerExpTable.Length)
        {
            g.SetValue(m_nPlayerExp, m_nPlayerExp, 1);
        }
        else
        {
            int nPlayerOldExp           = GamePlay.data.Player.EXP - m_nPlayerOldExp;
            int nPlayerNewExp           = m_nPlayerExp - m_nPlayerOldExp;
            int nPlayerNextLevelExp     = m_arrPlayerExpTable[m_nCurrentPlayerLevel - 1] - m_nPlayerOldExp;

            // The bar is set to the old exp and shown instantly, then aimed at the new exp, so
            // only the gain animates.
            g.SetValue(nPlayerOldExp,       nPlayerNextLevelExp, 1);
            g.ShowImidiate();
            g.SetValue(nPlayerNewExp, nPlayerNextLevelExp, 0);
        }
        
        // 별 갯수
        if(transform.Find("star") != null)
        {
            // The three stars are hidden first, then star01 up to star0 plus nStar are shown; an
            // nStar of 0 leaves them all hidden.
            transform.Find("star/star01").gameObject.SetActive(false);
            transform.Find("star/star02").gameObject.SetActive(false);
            transform.Find("star/star03").gameObject.SetActive(false);

            for (int j = 0; j < nStar; j++)
            {
                transform.Find("star/star0" + (j + 1)).gameObject.SetActive(true);
            }
        }
               

        // All four icons are activated with their contents hidden, so empty slots show just the
        // frame.
        for (int i = 0; i < 4; i++)
        {
            int     nIndex      = i + 1;
                            
            transform.Find("charIcon_" + nIndex).gameObject.SetActive(true);

            TypogenicText       txtHeroExp    = transform.Find("charIcon_" + nIndex + "/exptext").GetComponent<TypogenicText>();
            TypogenicText       txtHeroLv    = transform.Find("charIcon_" + nIndex + "/lvtext").GetComponent<TypogenicText>();
            SpriteRenderer      charFace = transform.Find("charIcon_" + nIndex + "/face").GetComponent<SpriteRenderer>();
            GameObject          infoBG  = transform.Find("charIcon_" + nIndex + "/lvBG").gameObject;
            Guage               gHeroExp      = transform.Find("charIcon_" + nIndex + "/expBG").GetComponent<Guage>();           

            txtHeroExp.gameObject.SetActive(false);
            txtHeroLv.gameObject.SetActive(false);
            charFace.gameObject.SetActive(false);            
            infoBG.gameObject.SetActive(false);
            gHeroExp.gameObject.SetActive(false);
        }

        for (int i = 0; i < m_CharUse.Length; i++)
        {
            // Friends get no exp or icon here; the friend icon is handled after the loop.
            if(m_CharUse[i].m_bFriend == true)  continue;

            int     nIndex      = i + 1;

            transform.Find("charIcon_" + nIndex).gameObject.SetActive(true);

            TypogenicText       txtHeroExp    = transform.Find("charIcon_" + nIndex + "/exptext").GetComponent<TypogenicText>();
            TypogenicText       txtHeroLv    = transform.Find("charIcon_" + nIndex + "/lvtext").GetComponent<TypogenicText>();
            SpriteRenderer      charFace = transform.Find("charIcon_" + nIndex + "/face").GetComponent<SpriteRenderer>();
            GameObject          infoBG  = transform.Find("charIcon_" + nIndex + "/lvBG").gameObject;
            SpriteRenderer      Render  = infoBG.GetComponent<SpriteRenderer>();
            Render.sprite               = GetElmSprite(i);
            txtHeroExp.Text               = string.Empty;
            txtHeroLv.Text               = string.Empty;
            Guage               gHeroExp      = transform.Find("charIcon_" + nIndex + "/expBG").GetComponent<Guage>();
            
            //캐릭터 상세정보 하단의 캐릭터 정보 Show           
            charFace.sprite                         = m_CharUse[i].m_CharacterSlotUse.GetCharSprite();
            txtHeroLv.Text                               = string.Empty + m_CharUse[i].m_CharacterSlotUse.m_nLevel;
            int nCharNextLVStartExp                 = m_CharUse[i].m_CharacterSlotUse.StartLVExp();
            int nCurrentCharNextLevelExp            = (int)m_CharUse[i].m_CharacterSlotUse.m_nExp - nCharNextLVStartExp;
            // The bar first shows the hero's exp before the gain, so the later SetValue animates
            // only the added part.
            gHeroExp.SetValue(nCurrentCharNextLevelExp,   m_CharUse[i].m_CharacterSlotUse.NextExp() - nCharNextLVStartExp, 1);                        

            txtHeroExp.gameObject.SetActive(true);
            txtHeroLv.gameObject.SetActive(true);
            charFace.gameObject.SetActive(true);            
            infoBG.gameObject.SetActive(true);
            gHeroExp.gameObject.SetActive(true);
                                                           
            int nCurrentCharExp = nExpReceive;
            bool bMaxLevel      = m_CharUse[i].m_CharacterSlotUse.IsMaxLevel(false);
                        
            
            //경험치 넣어주기.                                
            if (m_CharUse[i].IsAlive())
            {
                m_CharUse[i].m_CharacterSlotUse.m_nExp += nExpReceive;
                charFace.color = Color.white;
            }
            else
            {
                // Heroes that are not alive get a quarter of the exp by integer division, e.g. 90
                // becomes 22.
                nCurrentCharExp /= 4;
                m_CharUse[i].m_CharacterSlotUse.m_nExp += nCurrentCharExp;
                charFace.color = new Color(0.2f, 0.2f, 0.2f);
            }

            nCharNextLVStartExp             = m_CharUse[i].m_CharacterSlotUse.StartLVExp();
            nCurrentCharNextLevelExp        = (int)m_CharUse[i].m_CharacterSlotUse.m_nExp - nCharNextLVStartExp;
            int nCurrentNextOriginalLVExp   = m_CharUse[i].m_CharacterSlotUse.NextExp() - nCharNextLVStartExp;
            gHeroExp.SetValue(nCurrentCharNextLevelExp, nCurrentNextOriginalLVExp, 0);
            // The bar is held still until Update starts it after 2.5 s.
            gHeroExp.m_bRun           = false;
            txtHeroExp.Text           = "+" + nCurrentCharExp + " EXP";

            // The level-up message is sent only when the hero was not already at max and has Star
            // above 4. The bar is then shown full at the total exp, with the max level displayed.
            if (m_CharUse[i].m_CharacterSlotUse.IsMaxLevel(true))
            {
                //레벨업 했을때만. 멘트 보내라.
                if(bMaxLevel == false && m_CharUse[i].m_CharacterSlotUse.Star > 4)
                {
                    
                    string szHeroID = string.Empty + m_CharUse[i].GetStaticCharData().HeroID;
                    socketmanager.Obj.say_herolevelup(string.Empty + m_CharUse[i].m_CharacterSlotUse.m_nLevelMax, szHeroID, m_CharUse[i].m_CharacterSlotUse.SkillLVFeed());
                }

                txtHeroExp.Text                               = GameUtil.TEXT("level_max").ToUpper();
                nCurrentCharNextLevelExp                = (int)m_CharUse[i].m_CharacterSlotUse.m_nExp;
                nCurrentNextOriginalLVExp               = (int)m_CharUse[i].m_CharacterSlotUse.m_nExp;
                gHeroExp.SetValue(nCurrentCharNextLevelExp, nCurrentNextOriginalLVExp, 1);
                txtHeroLv.Text                               = string.Empty + m_CharUse[i].m_CharacterSlotUse.m_nLevelMax;
            }
        }

        //친구몹 Update
        SpriteRenderer      friendFace               = transform.Find("friendIcon/face").GetComponent<SpriteRenderer>();
        
        // Assumes m_CharUse has at least one entry; its last entry decides the friend face, which
        // is cleared otherwise.
        if ( m_CharUse[m_CharUse.Length - 1].m_bFriend)
        {
            friendFace.sprite                        = m_CharUse[m_CharUse.Length - 1].m_CharacterSlotUse.GetCharSprite();
        }
        else
        {
            friendFace.sprite                        = null;
        }
    }
    /// <summary>
    /// The parameter is used as an index into m_CharUse. The sprite sheet loads once, and the
    /// sprite named "lv" plus that hero's ELM is returned, or null if none matches.
    /// </summary>
    public Sprite GetElmSprite(int nHeroId)
    {
       if (spritesElm == null )
       {
           spritesElm = Resources.LoadAll<Sprite>("Battle_UI/hp/hero/overHeadGage");
       }

        foreach (Sprite s in spritesElm)
        {
            if (s.name == "lv" + m_CharUse[nHeroId].ELM)
                return s;
        }
        return null;
    }
   

    /// <summary>
    /// Only switches the mode; no bars are filled and Update returns early for defeat.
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


    /// <summary>
    /// True only on victory, after ReadyClick, on this frame's mouse release and while GameUtil.gd
    /// is null. It also turns off Update's animation.
    /// </summary>
    public bool IsNextState()
    {
        if (m_nId == 0 && m_bReadyForClick && Input.GetMouseButtonUp(0))
        {
            if(GameUtil.gd == null)
            {
                bShow = false;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Consumes the flag, so each click reports true once. IsNoRevive keeps returning true once
    /// set.
    /// </summary>
    public bool IsRevive()
    {
        if (m_bRevive == true)
        {
            m_bRevive = false;
            return true;
        }

        return false;
    }

    public bool IsNoRevive()
    {
        return m_bNoRevive;
    }

    public void ShowFirework()
    {
        GameObject goFireworks = transform.Find("fireworks").gameObject;
        goFireworks.SetActive(true);
    }

    public void PlaySound(string strSound)
    {
        bool bPlay = true;
        // The presence of a "star" child marks a victory panel. "stars1" always plays, while
        // "stars2" and "stars3" play only when that star is visible.
        if (transform.Find("star") != null) // victory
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
            {
                SceneManage.PlaySound(strSound, false);
            }
        }
        else
        {
            // Defeat panels skip any sound name containing "star".
            if(!strSound.Contains("star"))
            {
                SceneManage.PlaySound(strSound, false);
            }
        }
    }
}
