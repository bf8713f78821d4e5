/*
 * Drives the summon result panel. It shows a summoned hero's stats, rank, star, skills and
 * element, and pulls the main camera to a distance that suits the hero's size. For a multi-summon
 * it also fills a row of hero icons that can be clicked to switch the detail view. Show is the
 * entry point and reads heroes from the end of GamePlay.data.CharList, so the newest summons sit
 * at the highest slots. Show and icon clicks both use ShowCharacterDetail to fill the panel.
 * Clicks and the Next button are ignored while m_summonStage is still loading a model.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public partial class SummonResultUI: MonoBehaviour
{
	void Start () {
        PrepareComponent();
	}

    /// <summary>
    /// Looks up the animator, cameras, texts and rank sprites. The m_ani null check lets Start and
    /// Show both call it without repeating the lookups. Show calls it directly because Unity calls
    /// Start on a newly activated object only later, before its first Update, and Show needs the
    /// components at once.
    /// </summary>
    void PrepareComponent()
    {
        if (m_ani != null) return;

        m_ani = GetComponent<Animator>();

        m_uiCam = GameObject.FindGameObjectWithTag("ui_cam").GetComponent<Camera>();        
        m_mainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();        

        m_NameText = transform.Find("Name/text_name").GetComponent<TypogenicText>();
        m_NameAlias = transform.Find("Name/text_alias").GetComponent<TypogenicText>();

        m_DetailHeader = transform.Find("Detail/text_header").GetComponent<TypogenicText>();
        m_DetailValue = transform.Find("Detail/text_value").GetComponent<TypogenicText>();

        // The array index is the star count minus one, which is how GetRankSprShow reads it: 1
        // star uses sprite_common and 6 stars use sprite_mega.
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
        m_btNextButton.SetMouseUpCallback(
            (GameObject go) =>
            {
                // While SummonStage is loading a hero model, the Next button does nothing, so the
                // scene is not changed mid-load.
                if (m_summonStage.m_bLoadModel) return;

                StorySystem.SendGameMessage("NextButton");
                SceneManage.SetNextSceneName("SceneSummon");
            }
        );
    }

	void Update () {
		
	}


    /// <summary>
    /// nNumSummon chooses the intro animation: 1 plays the single one and any other value plays the
    /// ten-summon one. From 10 upward it also fills the icon row. Until ABLoader reports ready,
    /// only the animation plays.
    /// </summary>
    public void Show(int nNumSummon = 1)
    {
        this.gameObject.SetActive(true);

        PrepareComponent();

        if (nNumSummon == 1)
        {
            m_ani.Play("summonResult_in");
        }
        else
        {
            m_ani.Play("summonResult_in_10");
        }

        if (ABLoader.IsReady())
        {           
            // The last slot holds the newest hero, and that hero is shown first.
            CharacterSlot cSlot = GamePlay.data.CharList.CharFromLastSlot();                      

            ShowCharacterDetail(cSlot);

            if (nNumSummon >= 10)
            {                
                // Walks nNumSummon+1 slots downward from the last one, so icon hero_(i+1) gets
                // slot NumHero-1-i. For example, with NumHero 30, hero_1 shows slot 29 and hero_11
                // shows slot 20. OnHeroIconClick reverses this mapping with NumHero minus the icon
                // number.
                int nSlot = GamePlay.data.CharList.NumHero - 1;
                for (int i = 0; i<nNumSummon+1;i++ )
                {
                    cSlot = GamePlay.data.CharList.CharFromSlot(nSlot);
                    cSlot.UpdateData(false);

                    SpriteRenderer srIcon = transform.Find("hero_icon/hero_" + (i + 1) + "/icon").GetComponent<SpriteRenderer>();
                    HudInput hudClick = transform.Find("hero_icon/hero_" + (i + 1)).GetComponent<HudInput>();
                    hudClick.SetMouseUpCallback(OnHeroIconClick);

                    srIcon.sprite = cSlot.GetCharSprite();
                    nSlot--;

                    // The first icon matches the hero already in the detail view, so it starts at
                    // the enlarged selected scale. m_nButtonID = 1 below records the same
                    // selection.
                    if (i == 0)
                    {
                        hudClick.transform.localScale = new Vector3(0.57f, 0.57f, 0.57f);

                    }               

                    // Heroes with more than four stars are announced, tagged "from10" or "from1"
                    // by the kind of summon that produced them.
                    if ((cSlot.Star > 4))
                    {
                        string strFrom = "from10";
                        string strHeroId = string.Empty + cSlot.CharData.HeroID;

                        socketmanager.Obj.say_summon(strFrom, strHeroId, cSlot.SkillLVFeed());
                    }

                }

                m_nButtonID = 1;
            }
            else
            {
                if ((cSlot.Star > 4))
                {  
                        string strFrom = "from1";
                        string strHeroId = string.Empty + cSlot.CharData.HeroID;

                        socketmanager.Obj.say_summon(strFrom, strHeroId, cSlot.SkillLVFeed());
                }
            }

        }



    }

    /// <summary>
    /// Fills every detail field from cSlot, then tweens the main camera's z: size "l" goes to 1.8,
    /// "m" to 0.55 and anything else to 0.135. The tween lasts 3.2 s per 1.8 units of travel;
    /// moving from 0.135 to 1.8 takes 3.2*1.665/1.8 ≈ 2.96 s. A zero move gives zero time, and
    /// CameraLerp then snaps straight to the target.
    /// </summary>
    void ShowCharacterDetail(CharacterSlot cSlot)
    {
        cSlot.UpdateData(true);

        m_NameText.Text = cSlot.UnitName.ToUpper();
        m_NameAlias.Text = cSlot.CharData.Alias.ToUpper();

        GetRankSprShow(cSlot);
        m_StarSpr.sprite = GetStarSpr(cSlot);

        m_DetailValue.Text = cSlot.m_nLevel + "/" + cSlot.m_nLevelMax
            + "\n" + cSlot.ChStat.HP
            + "\n" + cSlot.ChStat.ATK
            + "\n" + cSlot.ChStat.DEF
            + "\n" + cSlot.ChStat.MAG
            + "\n" + cSlot.ChStat.SPIRIT
            + "\n" + cSlot.ChStat.ACC
            + "\n" + cSlot.ChStat.EVD
            + "\n" + cSlot.ChStat.SPEED;


        // There are four skill slots, numbered 1 to 4. A skill with level 0 or below is greyed and
        // made partly transparent.
        for (int i = 0; i < 4; i++)
        {
            int nSkillLv = cSlot.SkillLV(i + 1);

            SpriteRenderer sr = transform.Find("Skill/skill_" + (i + 1)).GetComponent<SpriteRenderer>();

            if (nSkillLv > 0)
            {
                sr.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                sr.color = new Color(0.5f, 0.5f, 0.5f, 0.6f);
            }

            sr.sprite = cSlot.Skill[(i + 1)].GetSprite(i);
        }

        m_sprElm.sprite = cSlot.GetElementSprite();

        // Any running tween is stopped first, so two coroutines never write the camera position at
        // the same time.
        if (m_cCameraLerp != null) 
            StopCoroutine(m_cCameraLerp);

        Vector3 vCurCamPos = m_mainCam.transform.localPosition;
        Vector3 vFixedCamPos = m_mainCam.transform.localPosition;
        if (cSlot.CharData.Size == "l")
        {
            vFixedCamPos = new Vector3(m_mainCam.transform.localPosition.x, m_mainCam.transform.localPosition.y, 1.8f);
        }
        else if (cSlot.CharData.Size == "m")
        {
            vFixedCamPos = new Vector3(m_mainCam.transform.localPosition.x, m_mainCam.transform.localPosition.y, 0.55f);
        }
        else
        {
            vFixedCamPos = new Vector3(m_mainCam.transform.localPosition.x, m_mainCam.transform.localPosition.y, 0.135f);
        }

        float fLerpTime = (3.2f) * (Mathf.Abs(vCurCamPos.z - vFixedCamPos.z) / 1.8f);
        m_cCameraLerp = this.StartCoroutine(CameraLerp(vCurCamPos, vFixedCamPos, fLerpTime));



        m_sprRoleIcon = transform.Find("Detail/role").GetComponent<CharTypeRoleIcon>();

        m_sprRoleIcon.initRoleInfo(cSlot, true);

    }

    /// <summary>
    /// Icon names have the form "hero_N", and N maps to slot NumHero - N, the same order Show used.
    /// Clicking the already selected icon only re-applies its enlarged scale. Otherwise the detail
    /// view changes and m_acOnChangeCharSelect receives the new hero. Then all 11 icons shrink to
    /// 0.5 and the clicked one grows to 0.57.
    /// </summary>
    void OnHeroIconClick(GameObject go)
    {

        if (m_summonStage.m_bLoadModel) return;

        int nIndex = int.Parse(go.name.Replace("hero_",string.Empty));

        if (m_nButtonID == nIndex)
        {
            go.transform.localScale = new Vector3(0.57f, 0.57f, 0.57f);
            return;
        }

        m_nButtonID = nIndex;

        int nNumHero  = GamePlay.data.CharList.NumHero;
        int nSlot = nNumHero- nIndex;
        CharacterSlot cSlot = GamePlay.data.CharList.CharFromSlot(nSlot);

        {
            ShowCharacterDetail(cSlot);

            if (this.m_acOnChangeCharSelect != null)
            {
                m_acOnChangeCharSelect.Invoke(cSlot);
            }

            for (int i = 0; i < 11; i++)
            {
                HudInput hudClick = transform.Find("hero_icon/hero_" + (i + 1)).GetComponent<HudInput>();
                hudClick.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
            }

            go.transform.localScale = new Vector3(0.57f, 0.57f, 0.57f);

        }

    }

    /// <summary>
    /// Activates only the sprite at index Star-1. A star count outside 1 to 6 leaves every rank
    /// sprite hidden.
    /// </summary>
    void GetRankSprShow(CharacterSlot cSlot)
    {
        for (int i = 0; i < m_RankSpr.Length; i++)
        {
            if (i == (cSlot.Star - 1))
            {
                m_RankSpr[i].gameObject.SetActive(true);
            }
            else
            {
                m_RankSpr[i].gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Star sprites come from scene objects named "StarSprite/&lt;star count&gt;", found by name on
    /// every call.
    /// </summary>
    Sprite GetStarSpr(CharacterSlot cSlot)
    {
        string strName = "StarSprite/";
        strName = strName + cSlot.Star;
        return GameObject.Find(strName).GetComponent<SpriteRenderer>().sprite;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

	/// <summary>
	/// Moves the camera linearly by the fraction of time elapsed. It then sets the target exactly,
	/// so the last frame never leaves the camera short of it.
	/// </summary>
	private IEnumerator CameraLerp(Vector3 source, Vector3 target, float overTime)
	{
        float startTime = Time.time;
        while (Time.time < startTime + overTime)
        {
            m_mainCam.transform.localPosition = Vector3.Lerp(source, target, (Time.time - startTime) / overTime);

			yield return null;
		}
        m_mainCam.transform.localPosition = target;
    }
}
