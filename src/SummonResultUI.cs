/*
 * Fills the post-summon result panel. Show plays the intro animation and details the newest hero.
 * For ten or more summons it also fills a row of icons, newest first, and wires their clicks to
 * OnHeroIconClick, which redisplays the chosen hero and tells m_acOnChangeCharSelect. Each detail
 * view moves the main camera to a depth that suits the model size, using a coroutine. Clicks on
 * icons and on Next are ignored while the linked SummonStage is loading a model.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonResultUI : MonoBehaviour
{
    Animator m_ani;
    
    Camera m_uiCam;
    Camera m_mainCam;
    
    /// <summary>
    /// Optional listener told which CharacterSlot the player picked from the icon row.
    /// </summary>
    internal System.Action<CharacterSlot> m_acOnChangeCharSelect;

    TypogenicText m_NameText;
    TypogenicText m_NameAlias;
    /// <summary>
    /// Indexed by Star - 1, from common at 0 to mega at 5.
    /// </summary>
    SpriteRenderer[] m_RankSpr = new SpriteRenderer[6];
    TypogenicText m_DetailHeader;
    TypogenicText m_DetailValue;

    SpriteRenderer m_StarSpr;

    SpriteRenderer m_sprElm;

    HudInput m_btNextButton;

    CharTypeRoleIcon m_sprRoleIcon;

    internal SummonStage m_summonStage;

    Coroutine m_cCameraLerp;

    // Use this for initialization
    void Start()
    {
        PrepareComponent();
    }

    void PrepareComponent()
    {
        // m_ani doubles as a done flag, so the lookups and the Next button callback are wired
        // once, whether Start or Show runs first.
        if (m_ani == null)
        {
            m_ani = GetComponent<Animator>();
            m_uiCam = GameObject.FindGameObjectWithTag("ui_cam").GetComponent<Camera>();
            m_mainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

            m_NameText = transform.Find("Name/text_name").GetComponent<TypogenicText>();
            m_NameAlias = transform.Find("Name/text_alias").GetComponent<TypogenicText>();
            m_DetailHeader = transform.Find("Detail/text_header").GetComponent<TypogenicText>();
            m_DetailValue = transform.Find("Detail/text_value").GetComponent<TypogenicText>();

            m_RankSpr[0] = transform.Find("RankName/sprite_common").GetComponent<SpriteRenderer>();
            m_RankSpr[1] = transform.Find("RankName/sprite_basic").GetComponent<SpriteRenderer>();
            m_RankSpr[2] = transform.Find("RankName/sprite_special").GetComponent<SpriteRenderer>();
            m_RankSpr[3] = transform.Find("RankName/sprite_rare").GetComponent<SpriteRenderer>();
            m_RankSpr[4] = transform.Find("RankName/sprite_legendrary").GetComponent<SpriteRenderer>();
            m_RankSpr[5] = transform.Find("RankName/sprite_mega").GetComponent<SpriteRenderer>();

            m_StarSpr = transform.Find("RankName/star_sprite").GetComponent<SpriteRenderer>();
            
            m_sprElm = transform.Find("Name/elm").GetComponent<SpriteRenderer>();

            m_NameAlias.Text = string.Empty;

            m_btNextButton = transform.Find("BT/NextButton").GetComponent<HudInput>();
            m_btNextButton.SetMouseUpCallback((go) => { 
                // Next is ignored while SummonStage is still loading a model.
                if (m_summonStage.m_bLoadModel) return;
                StorySystem.SendGameMessage("NextButton");
                SceneManage.SetNextSceneName( "SceneSummon" );
            });
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Show( int nNumSummon = 1 )
    {
        gameObject.SetActive(true);
        // Show can be called while the object was inactive and before Start has run, so components
        // are prepared here too.
        PrepareComponent();

        // Only a count of exactly 1 plays the single intro; any other count plays the ten-summon
        // intro, but the icon row is filled only for 10 or more.
        if ( nNumSummon == 1 )
        {
            m_ani.Play("summonResult_in");
        }
        else
        {
            m_ani.Play("summonResult_in_10");
        }

        // Without loaded asset bundles, only the animation plays and no details are filled.
        if (ABLoader.IsReady())
        {
            CharacterSlot cSlot = GamePlay.data.CharList.CharFromLastSlot();
            ShowCharacterDetail(cSlot);

            //-- 10 Summmon
            if (nNumSummon >= 10)
            {
                // Icons are filled newest first: icon hero_k gets slot NumHero - k, the same
                // mapping that OnHeroIconClick reads back.
                int iIndex = GamePlay.data.CharList.NumHero - 1;

                // Runs nNumSummon + 1 times, so for 10 it fills hero_1 to hero_11 from slots
                // NumHero - 1 down to NumHero - 11.
                for ( int i=0; i < nNumSummon+1; i++ )
                {
                    cSlot = GamePlay.data.CharList.CharFromSlot( iIndex );
                    cSlot.UpdateData( false );

                    SpriteRenderer iconSpr = transform.Find("hero_icon/hero_" + (i+1) + "/icon").GetComponent<SpriteRenderer>();
                    HudInput hudInput = transform.Find("hero_icon/hero_" + (i + 1) ).GetComponent<HudInput>();
                    hudInput.SetMouseUpCallback( OnHeroIconClick );

                    iconSpr.sprite = cSlot.GetCharSprite();

                    iIndex--;

                    // The first icon starts enlarged to the selected scale, matching m_nButtonID =
                    // 1, which is set after the loop.
                    if ( i == 0 )
                    {
                        hudInput.transform.localScale = new Vector3(0.57f, 0.57f, 0.57f);
                    }

                    // Heroes above four stars are reported to the server, tagged by summon type.
                    if (cSlot.Star > 4)
                    {
                        string strType = "from10";
                        string strItemID = string.Empty + cSlot.CharData.HeroID;
                        socketmanager.Obj.say_summon(strType, strItemID, cSlot.SkillLVFeed());
                    }
                }

                m_nButtonID = 1;
            }
            else
            {
                if (cSlot.Star > 4)
                {
                    string strType = "from1";
                    string strItemID = string.Empty + cSlot.CharData.HeroID;
                    socketmanager.Obj.say_summon(strType, strItemID, cSlot.SkillLVFeed());
                }
            }
        }
    }

    void ShowCharacterDetail( CharacterSlot cSlot )
    {
        // Slot data is refreshed before its name, rank and stats are read.
        cSlot.UpdateData( true );

        m_NameText.Text = cSlot.UnitName.ToUpper();
        m_NameAlias.Text = cSlot.CharData.Alias.ToUpper();
        GetRankSprShow(cSlot);
        m_StarSpr.sprite = GetStarSpr(cSlot);

        // One value per line: level as current/max, then HP, ATK, DEF, MAG, SPIRIT, ACC, EVD and
        // SPEED.
        m_DetailValue.Text = 
            cSlot.m_nLevel + "/" + cSlot.m_nLevelMax + "\n" +
            cSlot.ChStat.HP + "\n" +
            cSlot.ChStat.ATK + "\n" +
            cSlot.ChStat.DEF + "\n" +
            cSlot.ChStat.MAG + "\n" +
            cSlot.ChStat.SPIRIT + "\n" +
            cSlot.ChStat.ACC + "\n" +
            cSlot.ChStat.EVD + "\n" +           
            cSlot.ChStat.SPEED;

        for ( int i=0; i<4; i++  )
        {
            int nSkillLv = cSlot.SkillLV( i + 1 );
            SpriteRenderer sprRenderer = transform.Find( "Skill/skill_"+ (i + 1) ).GetComponent<SpriteRenderer>();

            // Skills 1 to 4 are drawn in full colour when learned, otherwise dimmed grey at 60%
            // alpha.
            if ( nSkillLv > 0 )
            {
                sprRenderer.color = new Color(1, 1, 1, 1.0f);
            }
            else
            {
                sprRenderer.color = new Color(0.5f, 0.5f, 0.5f, 0.6f);
            }

            sprRenderer.sprite = cSlot.Skill[i + 1].GetSprite(i);
            
        }


        m_sprElm.sprite = cSlot.GetElementSprite();

        // Stopping the running move keeps two lerps from fighting over the camera.
        if (m_cCameraLerp != null) StopCoroutine(m_cCameraLerp);

        Vector3 source = m_mainCam.transform.localPosition;
        Vector3 targetPos = m_mainCam.transform.localPosition;

        // Camera depth is chosen by model size: "l" gives 1.8, "m" gives 0.55 and anything else
        // gives 0.135.
        if (cSlot.CharData.Size == "l")
        {
            targetPos = new Vector3(m_mainCam.transform.localPosition.x, m_mainCam.transform.localPosition.y, 1.8f);
        }
        else if (cSlot.CharData.Size == "m")
        {
            targetPos = new Vector3(m_mainCam.transform.localPosition.x, m_mainCam.transform.localPosition.y, 0.55f);
        }
        else
        {
            targetPos = new Vector3(m_mainCam.transform.localPosition.x, m_mainCam.transform.localPosition.y, 0.135f);
        }

        // Duration scales with distance at 3.2 s per 1.8 units, so moving from 1.8 to 0.135 takes
        // 3.2 × 1.665 / 1.8 ≈ 2.96 s. Equal depths give 0, so CameraLerp skips its loop and snaps
        // straight to the target.
        float overTime = 3.2f * (Mathf.Abs(source.z - targetPos.z) / 1.8f);
        m_cCameraLerp = StartCoroutine( CameraLerp(source, targetPos, overTime ) );

        m_sprRoleIcon = transform.Find("Detail/role").GetComponent<CharTypeRoleIcon>();
        m_sprRoleIcon.initRoleInfo(cSlot, true);
    }

    int m_nButtonID;
    void OnHeroIconClick( GameObject go )
    {
        if (m_summonStage.m_bLoadModel) return;

        // Icon names carry their position: "hero_3" gives 3, which is read back as slot NumHero -
        // 3.
        int iIndex = int.Parse(go.name.Replace("hero_", string.Empty) );

        // Clicking the already selected icon only reasserts its enlarged scale, with no reload and
        // no listener call.
        if ( m_nButtonID == iIndex )
        {
            go.transform.localScale = new Vector3(0.57f, 0.57f, 0.57f);
            return;
        }
        m_nButtonID = iIndex;        

        int nNumHero = GamePlay.data.CharList.NumHero;
        int iArrayIdx = nNumHero - iIndex;

        CharacterSlot cSlot = GamePlay.data.CharList.CharFromSlot( iArrayIdx );
        ShowCharacterDetail(cSlot);

        if (m_acOnChangeCharSelect != null)
        {
            m_acOnChangeCharSelect( cSlot );
        }

        // All 11 icons shrink to 0.5 so that only the clicked one stays enlarged.
        for ( int i=0; i < 11; i++)
        {
            HudInput hudInput = transform.Find("hero_icon/hero_" + (i + 1)).GetComponent<HudInput>();
            hudInput.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }

        go.transform.localScale = new Vector3(0.57f, 0.57f, 0.57f);
    }

    void GetRankSprShow(CharacterSlot cSlot)
    {
        for (int i = 0; i < m_RankSpr.Length; i++)
        {
            // Only the sprite at Star - 1 stays visible; a Star outside 1 to 6 shows none.
            if (i == cSlot.Star - 1)
                m_RankSpr[i].gameObject.SetActive(true);
            else
                m_RankSpr[i].gameObject.SetActive(false);
        }
    }

    Sprite GetStarSpr(CharacterSlot cSlot)
    {
        // Star sprites come from scene objects named StarSprite/<Star>, for example StarSprite/5.
        string starSprName = "StarSprite/";
        starSprName += cSlot.Star;
        return GameObject.Find(starSprName).GetComponent<SpriteRenderer>().sprite;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    IEnumerator CameraLerp(Vector3 source, Vector3 target, float overTime)
    {
        float startTime = Time.time;
        while (Time.time < startTime + overTime)
        {
            // The fraction runs from 0 toward 1 with elapsed time; the assignment after the loop
            // snaps exactly to the target.
            m_mainCam.transform.localPosition = Vector3.Lerp(source, target, (Time.time - startTime) / overTime);
            yield return null;
        }
        m_mainCam.transform.localPosition = target;
    }
}
