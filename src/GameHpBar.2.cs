/*
 * Keeps a health bar over its owning character and shows that character's buffs, debuffs and
 * status effects as icons. Each frame, Update reads the current HP, moves the bar by projecting
 * the owner's position through the main camera and back through the UI camera, and calls
 * ShowStatusIcon. ShowStatusIcon rebuilds the icon list only when the number of skill effects
 * changes. When there are more icons than the four slots, Update rotates through them every 1.2
 * seconds. Fading uses the shared m_alphaBar, which HideChildren and ShowChildren move at five
 * units per second and ChangeMatColor applies to child materials and texts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GameHpBar : MonoBehaviour
{
    void Start()
    {
        // -1 never equals an array length, so the first ShowStatusIcon call that gets a non-null
        // effect array always rebuilds the icons; ClearValue uses the same trick later.
        m_nOldSkillCount = -1;
        m_guage = transform.Find("HPBarBG").GetComponent<Guage>();
        m_level = transform.Find("Level").GetComponent<TypogenicText>();
        m_HpText = transform.Find("hp").GetComponent<TextMesh>();
        m_LevelBorder = transform.Find("LevelBorder").gameObject.GetComponent<SpriteRenderer>();
        m_sprRoleIcon = transform.Find("role").GetComponent<CharTypeRoleIcon>();
        m_sprRoleIcon.initRoleInfo(m_gcOwner.GetStaticCharData(), false);
        // Boss mode hides these objects only after they have been found, so later code that writes
        // the gauge value, level text or border colour still holds valid references.
        if (m_bBossMode)
        { 
            m_guage.gameObject.SetActive(false);
            m_level.gameObject.SetActive(false);
            m_LevelBorder.gameObject.SetActive(false);
            m_sprRoleIcon.gameObject.SetActive(false);
        }

        // There are exactly four slots, found as status/icon_st_1 to icon_st_4, each with a
        // text_turn child; all start hidden until ShowStatusIcon fills them.
        m_sprStatus = new SpriteRenderer[4];
        m_textStatusTurn = new TypogenicText[4];
        for (int i = 0; i < m_sprStatus.Length; i++)
        {
            m_sprStatus[i] = transform.Find("status/icon_st_" + (i + 1)).gameObject.GetComponent<SpriteRenderer>();
            m_sprStatus[i].gameObject.SetActive(false);
            m_textStatusTurn[i] = transform.Find("status/icon_st_" + (i + 1) + "/text_turn").gameObject.GetComponent<TypogenicText>();
            m_textStatusTurn[i].gameObject.SetActive(false);
        }

        // An empty ELM skips the resource load. Otherwise the border takes the first sprite named
        // "lv" followed by ELM from overHeadGage, and if no sprite matches, the border keeps its
        // current sprite.
        if (!m_gcOwner.ELM.Equals(string.Empty))
        {
            Sprite[] arrSpr = (Sprite[])Resources.LoadAll<Sprite>("Battle_UI/hp/hero/overHeadGage");
            foreach (Sprite sp in arrSpr)
            {
                if (sp.name == "lv" + m_gcOwner.ELM)
                {
                    m_LevelBorder.sprite = sp;
                    break;
                }
            }
        }

        m_level.Text = string.Empty + m_gcOwner.CurrentLevel;
        camUI = GameObject.FindWithTag("ui_cam").GetComponent<Camera>();
        m_guage.barColor = clBar;
        // Max HP is truncated to an int here and on every icon rebuild, so a fractional maximum
        // loses its fraction on the gauge.
        m_guage.m_fMaxValue = (int)m_gcOwner.chStat.GetAllHPMAX();
        m_guage.m_fConstSpeed = m_guage.m_fMaxValue;
    }

    void Update()
    {
        // The object is renamed only on the first Update, using the owner's NAME at that moment.
        if (!bSetName)
        {
            bSetName = true;
            name = "Hpbar_" + m_gcOwner.NAME;


        }
        if (m_gcOwner == null) return;
        // The owner's back-reference to this bar is set again every frame instead of once.
        m_gcOwner.m_HpBar = this;
        m_guage.m_fValue = (int)m_gcOwner.chStat.HP;
        // The anchor is the owner's position raised by m_HpBaroffset. WorldToViewportPoint gives
        // its place on the main camera's screen in 0..1 terms, and the UI camera turns that back
        // into a world point, so the bar follows the character even though the two cameras project
        // differently.
        vPos = m_gcOwner.transform.position;
        vPos.y += m_gcOwner.m_HpBaroffset;
        worldP = Camera.main.WorldToViewportPoint(vPos);
        orthoPos = camUI.ViewportToWorldPoint(worldP);
        transform.position = orthoPos;


        // This runs every frame, but it does real work only when the skill-effect count changes or
        // the owner's stats are missing or dead.
        ShowStatusIcon();
        // Rotation runs only when icons outnumber the four slots. Every 1.2 seconds m_nId moves up
        // by one and wraps to 0 at Count, and slot i shows icon (m_nId + i) % Count. For example,
        // with 6 icons and m_nId 4, the slots show icons 4, 5, 0 and 1.
        if (m_arrIconStr != null && m_arrIconStr.Count > m_sprStatus.Length)
        {
            m_fShowIconTime -= Time.deltaTime;
            if (m_fShowIconTime <= 0)
            {
                m_fShowIconTime = 1.2f;
                m_nId++;
                if (m_nId >= m_arrIconStr.Count)
                    m_nId = 0;
                IconStatus istStats;
                for (int i = 0; i < m_sprStatus.Length; i++)
                {
                    int n = (m_nId + i) % m_arrIconStr.Count;
                    m_sprStatus[i].gameObject.SetActive(true);
                    istStats = (IconStatus)m_arrIconStr[n];
                    m_sprStatus[i].sprite = (Sprite)ABLoader.Load("icon_status", istStats.strSprName, typeof(Sprite));
                    m_sprStatus[i].color = m_LevelBorder.color;

                    // A turn count of 9999 or more leaves the slot's text blank; lower counts are
                    // printed as digits.
                    if (istStats.m_nNumTurn >= 9999)
                    {
                        m_textStatusTurn[i].Text = string.Empty;
                    }
                    else
                    {
                        m_textStatusTurn[i].Text = string.Empty + istStats.m_nNumTurn;
                    }
                }
            }

        }
        // Outside debug mode the hp text is cleared every frame; in debug mode this code leaves it
        // untouched.
        if (SceneManage.m_bShowDebug)
        {
        }
        else
        {
            m_HpText.text = string.Empty;
        }
        // Forced hiding wins first, then a dead owner, then an inactive owner object. Only a
        // living, active owner that is not force-hidden fades the bar in.
        if (bForceHide)
            HideChildren();
        else if (!m_gcOwner.IsAlive())
            HideChildren();
        else
        {
            if (m_gcOwner.gameObject.activeSelf)
                ShowChildren();
            else
                HideChildren();
        }

    }

    /// <summary>
    /// A rebuild needs a non-null chStat, a living owner, and a non-null GetSkillEffect(true)
    /// result whose length differs from the last one seen. If one effect is swapped for another and
    /// the count stays the same, the icons are not refreshed.
    /// </summary>
    void ShowStatusIcon()
    {
        bool bHasStats = true;
        if (m_gcOwner.chStat != null&&  m_gcOwner.IsAlive())
        {
            CharacterStat cs = m_gcOwner.chStat;
            if (cs != null)
            {
                SkillEffect[] sks = m_gcOwner.chStat.GetSkillEffect(true);

                if (sks != null && m_nOldSkillCount != sks.Length)
                {
                    m_nOldSkillCount = sks.Length;
                    if (sks.Length > 0)
                    {
                        // Max HP is read again on each rebuild, since one of the buff values read
                        // below is an HP-max entry.
                        m_guage.m_fMaxValue = (int)m_gcOwner.chStat.GetAllHPMAX();
                        if (m_arrIconStr == null)
                        {
                            m_arrIconStr = new ArrayList();
                        }
                        else
                        {
                            m_arrIconStr.Clear();
                        }
                        // Resetting the timer holds the first rotation for 1.2 seconds after a
                        // rebuild. m_nId is not reset, so the new list starts from the old offset
                        // modulo its new size.
                        m_fShowIconTime = 1.2f;
                        string strPath = string.Empty;
                        // AllBuff is read as ten stat changes in a fixed order, ATK, DEF, STR,
                        // VIT, INT, MND, DEX, AGI, LUK and HP max, and AllBuffTurnCount gives the
                        // matching turn counts at the same indices.
                        int[] arrVl = cs.AllBuff();
                        int[] arrTurnStat = cs.AllBuffTurnCount(arrVl);
                        int iATKPlus = arrVl[0];
                        int iDEFPlus = arrVl[1];
                        int iSTRPlus = arrVl[2];
                        int iVITPlus = arrVl[3];
                        int iINTPlus = arrVl[4];
                        int iMNDPlus = arrVl[5];
                        int iDEXPlus = arrVl[6];
                        int iAGIPlus = arrVl[7];
                        int iLUKPlus = arrVl[8];
                        int iHpmax = arrVl[9];
                        strPath = string.Empty;
                        // For each stat, a positive value adds its buff icon, a negative value
                        // adds its debuff icon, and zero adds nothing. The order of these checks
                        // is the order the icons are listed and rotated in.
                        if (iATKPlus > 0)
                            strPath = "icon/status/st0001";
                        else if (iATKPlus < 0)
                            strPath = "icon/status/st0012";
                        if (!strPath.Equals(string.Empty))
                        {
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = arrTurnStat[0];
                            m_arrIconStr.Add(istData);
                        }
                        strPath = string.Empty;
                        if (iDEFPlus > 0)
                            strPath = "icon/status/st0002";
                        else if (iDEFPlus < 0)
                            strPath = "icon/status/st0013";
                        if (!strPath.Equals(string.Empty))
                        {
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = arrTurnStat[1];
                            m_arrIconStr.Add(istData);
                        }
                        strPath = string.Empty;
                        if (iSTRPlus > 0)
                            strPath = "icon/status/st0004";
                        else if (iSTRPlus < 0)
                            strPath = "icon/status/st0015";
                        if (!strPath.Equals(string.Empty))
                        {
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = arrTurnStat[2];
                            m_arrIconStr.Add(istData);
                        }
                        strPath = string.Empty;
                        if (iVITPlus > 0)
                            strPath = "icon/status/st0005";
                        else if (iVITPlus < 0)
                            strPath = "icon/status/st0016";
                        if (!strPath.Equals(string.Empty))
                        {
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = arrTurnStat[3];
                            m_arrIconStr.Add(istData);
                        }
                        strPath = string.Empty;
                        if (iINTPlus > 0)
                            strPath = "icon/status/st0006";
                        else if (iINTPlus < 0)
                            strPath = "icon/status/st0017";
                        if (!strPath.Equals(string.Empty))
                        {
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = arrTurnStat[4];
                            m_arrIconStr.Add(istData);
                        }
                        strPath = string.Empty;
                        if (iMNDPlus > 0)
                            strPath = "icon/status/st0007";
                        else if (iMNDPlus < 0)
                            strPath = "icon/status/st0018";
                        if (!strPath.Equals(string.Empty))
                        {
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = arrTurnStat[5];
                            m_arrIconStr.Add(istData);
                        }
                        strPath = string.Empty;
                        if (iDEXPlus > 0)
                            strPath = "icon/status/st0003";
                        else if (iDEXPlus < 0)
                            strPath = "icon/status/st0014";
                        if (!strPath.Equals(string.Empty))
                        {
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = arrTurnStat[6];
                            m_arrIconStr.Add(istData);
                        }
                        strPath = string.Empty;
                        if (iAGIPlus > 0)
                            strPath = "icon/status/st0008";
                        else if (iAGIPlus < 0)
                            strPath = "icon/status/st0019";
                        if (!strPath.Equals(string.Empty))
                        {
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = arrTurnStat[7];
                            m_arrIconStr.Add(istData);
                        }
                        strPath = string.Empty;
                        if (iLUKPlus > 0)
                            strPath = "icon/status/st0009";
                        else if (iLUKPlus < 0)
                            strPath = "icon/status/st0020";
                        if (!strPath.Equals(string.Empty))
                        {
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = arrTurnStat[8];
                            m_arrIconStr.Add(istData);
                        }
                        strPath = string.Empty;
                        if (iHpmax > 0)
                            strPath = "icon/status/st0036";
                        else if (iHpmax < 0)
                            strPath = "icon/status/st0037";
                        if (!strPath.Equals(string.Empty))
                        {
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = arrTurnStat[9];
                            m_arrIconStr.Add(istData);
                        }
                        // Named statuses follow, and each adds one icon with the turn count from
                        // GetTurnEffect, after all stat icons and in this fixed order.
                        if (cs.IsStatus("guard", false))
                        {
                            strPath = "icon/status/st0032";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("guard", false);
                            m_arrIconStr.Add(istData);

                        }
                        if (cs.IsStatus("immunity", false))
                        {
                            strPath = "icon/status/st0030";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("immunity", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("brutal", false))
                        {
                            strPath = "icon/status/st0024";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("brutal", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("counter", false))
                        {
                            strPath = "icon/status/st0028";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("counter", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("curse", false))
                        {
                            strPath = "icon/status/st0025";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("curse", false);
                            m_arrIconStr.Add(istData);
                        }
                        // drain and all_drain share one icon, which shows the larger of their two
                        // turn counts; for example, turns of 2 and 5 show 5.
                        if (cs.IsStatus("drain", true) || cs.IsStatus("all_drain", true))
                        {
                            strPath = "icon/status/st0026";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            int nTurn1 = cs.GetTurnEffect("drain", true);
                            int nTurn2 = cs.GetTurnEffect("all_drain", true);
                            istData.m_nNumTurn = nTurn1; ;
                            if (nTurn2 > nTurn1) istData.m_nNumTurn = nTurn2;
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("sleep", false))
                        {
                            strPath = "icon/status/st0041";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("sleep", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("auto_reincarnation", false))
                        {
                            strPath = "icon/status/st0042";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("auto_reincarnation", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("poison", false))
                        {
                            strPath = "icon/status/st0021";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("poison", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("burn", false))
                        {
                            strPath = "icon/status/st0022";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("burn", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("godeyes", false))
                        {
                            strPath = "icon/status/st0040";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("godeyes", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("freeze", false))
                        {
                            strPath = "icon/status/st0038";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("freeze", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("shock", false))
                        {
                            strPath = "icon/status/st0039";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("shock", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("silent", false))
                        {
                            strPath = "icon/status/st0023";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("silent", false);
                            m_arrIconStr.Add(istData);
                        }
                        if (cs.IsStatus("regeneration", false))
                        {
                            strPath = "icon/status/st0035";
                            IconStatus istData = new IconStatus();
                            istData.strSprName = strPath;
                            istData.m_nNumTurn = cs.GetTurnEffect("regeneration", false);
                            m_arrIconStr.Add(istData);
                        }
                        // This fills the slots right away instead of waiting for rotation, and
                        // slots past the icon count are hidden. With 2 icons and m_nId 3, slot 0
                        // shows icon 3 % 2 = 1, slot 1 shows icon 0, and slots 2 and 3 are hidden.
                        if (m_arrIconStr.Count > 0)
                        {
                            string strSpr = string.Empty;
                            for (int i = 0; i < m_sprStatus.Length; i++)
                            {
                                if (i < m_arrIconStr.Count)
                                {
                                    int n = (m_nId + i) % m_arrIconStr.Count;
                                    m_sprStatus[i].gameObject.SetActive(true);
                                    IconStatus istStats = (IconStatus)m_arrIconStr[n];
                                    strSpr = istStats.strSprName;
                                    m_sprStatus[i].sprite = (Sprite)ABLoader.Load("icon_status", strSpr, typeof(Sprite));
                                    m_sprStatus[i].color = m_LevelBorder.color;
                                    if (istStats.m_nNumTurn >= 9999)
                                    {
                                        m_textStatusTurn[i].Text = string.Empty;
                                    }
                                    else
                                    {
                                        m_textStatusTurn[i].Text = string.Empty + istStats.m_nNumTurn;
                                    }
                                    // The turn text's top-left alpha is set to 0 here, and
                                    // ChangeMatColor below then replaces it with the current
                                    // m_alphaBar.
                                    Color cl = m_textStatusTurn[i].ColorTopLeft;
                                    cl.a = 0;
                                    m_textStatusTurn[i].ColorTopLeft = cl;
                                    m_textStatusTurn[i].gameObject.SetActive(true);
                                }
                                else
                                {
                                    m_sprStatus[i].gameObject.SetActive(false);
                                }
                            }
                        }
                        // The current fade alpha is applied to the newly loaded sprites and texts,
                        // so a half-faded bar stays consistent after a rebuild.
                        ChangeMatColor();
                    }
                    else
                    {
                        // With no effects at all, max HP is read again, the list is cleared and
                        // every slot is hidden.
                        m_guage.m_fMaxValue = (int)m_gcOwner.chStat.GetAllHPMAX();
                        if (m_arrIconStr != null)
                            m_arrIconStr.Clear();
                        for (int i = 0; i < m_sprStatus.Length; i++)
                            m_sprStatus[i].gameObject.SetActive(false);
                    }

                }
            }
            else
                bHasStats = false;
        }
        else
            bHasStats = false;
    }

    internal void Minimize()
    { }
    internal void Maximize()
    { }
    /// <summary>
    /// This only sets the flag; Update then fades the bar toward fully shown or fully hidden over
    /// the next frames.
    /// </summary>
    internal void ForceShow()
    { bForceHide = false; }
    internal void ForceHide()
    { bForceHide = true; }
    /// <summary>
    /// This makes the next ShowStatusIcon call rebuild the icons even if the effect count has not
    /// changed.
    /// </summary>
    internal void ClearValue()
    {
        m_nOldSkillCount = -1;
    }

    /// <summary>
    /// Alpha falls by 5 per second and is clamped at 0, so a fade from 1 takes about 0.2 seconds.
    /// Once alpha reaches 0, ChangeMatColor is no longer called.
    /// </summary>
    void HideChildren()
    {
        if (m_alphaBar > 0)
        {
            m_alphaBar -= Time.deltaTime * 5f;
            if (m_alphaBar < 0)
                m_alphaBar = 0;
            ChangeMatColor();
        }
    }

    /// <summary>
    /// Renderers, including inactive ones, are collected on the first call only. For each one, its
    /// material (a per-renderer instance in Unity) is kept, so alpha changes affect only this bar.
    /// Renderers added later are not faded.
    /// </summary>
    void ChangeMatColor()
    {
        if (lChildRenderers == null)
        {
            lChildRenderers = gameObject.GetComponentsInChildren<Renderer>(true);
            if (m_listMat == null)
            {
                m_listMat = new List<Material>();
                foreach (Renderer fbxRenderer in lChildRenderers)
                    m_listMat.Add(fbxRenderer.material);
            }
        }

        foreach (Material material in m_listMat)
        {
            if (material != null)
            {
                Color cl = material.color;
                cl.a = m_alphaBar;
                material.color = cl;
            }
        }

        // On texts, only the top-left corner colour receives the alpha, both for the status turn
        // counts and for the level text.
        foreach (TypogenicText uiText in m_textStatusTurn)
        {
            Color cl = uiText.ColorTopLeft;
            cl.a = m_alphaBar;
            uiText.ColorTopLeft = cl;
        }
        {
            Color cl = m_level.ColorTopLeft;
            cl.a = m_alphaBar;
            m_level.ColorTopLeft = cl;
        }
    }

    /// <summary>
    /// A dead owner never fades in. Otherwise alpha rises by 5 per second up to 1, the mirror of
    /// HideChildren.
    /// </summary>
    void ShowChildren()
    {
        if (!m_gcOwner.IsAlive())
            return;

        if (m_alphaBar < 1)
        {
            m_alphaBar += Time.deltaTime * 5f;
            if (m_alphaBar > 1)
                m_alphaBar = 1;
            ChangeMatColor();
        }
    }


}
