/*
 * Shows a world-space health bar over the current target. Show fills it from a GameCharacter, and
 * Update animates it each frame through UpDateBar. The main bar's x scale follows current HP. A
 * damage bar trails behind with a hold delay, and a running damage total fades out 3 s after the
 * last hit. The whole bar pops in or out by scaling. Switching targets while the damage bar is
 * still catching up is deferred: ProcessShow waits until it settles, then calls Show again after
 * 0.5 s.
 */
using System;
using UnityEngine;

public partial class GameTargetBar3D : MonoBehaviour
{

    public void Show(GameCharacter gcOwner)
    {
        // While the damage bar is still moving (for example scale 0.6 easing toward 0.3), the new
        // owner is parked in m_gcPrepareOwner instead of replacing the current one.
        if (m_fScaleTarget != m_fScale)
        {
            bWait = true;
            m_gcPrepareOwner = gcOwner;

            return;
        }

        gameObject.SetActive(true);
        m_gcOwner = gcOwner;
        m_HpBar = transform.Find("OBJ/HPBarBG/HPBar").gameObject.GetComponent(typeof(SpriteRenderer)) as SpriteRenderer;
        m_HpBarDamage = transform.Find("OBJ/HPBarBG/HPBarDM").gameObject.GetComponent(typeof(SpriteRenderer)) as SpriteRenderer;
        m_name = transform.Find("OBJ/TargetName").gameObject.GetComponent(typeof(TypogenicText)) as TypogenicText;
        m_textTotalDamage = transform.Find("OBJ/total_damage/total_damage_text").gameObject.GetComponent(typeof(TypogenicText)) as TypogenicText;
        m_LevelBorder = transform.Find("OBJ/LevelBorder").gameObject.GetComponent(typeof(SpriteRenderer)) as SpriteRenderer;

        m_sprRoleIcon = transform.Find("OBJ/role").GetComponent<CharTypeRoleIcon>();
        m_sprRoleIcon.initRoleInfo(m_gcOwner.GetStaticCharData(), false);
        // Only bosses get the angry effect object. For other owners, m_hpbossEffect keeps whatever
        // it held before.
        if (m_gcOwner.BOSS == true)
            m_hpbossEffect = transform.Find("OBJ/hpboss_effect").gameObject;

        EnableBossAngry(false);
        // The level frame sprite is picked by name, "lv" followed by the owner's ELM value. If no
        // sprite matches, the current frame stays.
        if (!m_gcOwner.ELM.Equals(string.Empty))
        {
            Sprite[] sprArray = Resources.LoadAll<Sprite>("Battle_UI/hp/hero/overHeadGage");
            foreach (Sprite spr in sprArray)
            {
                if (spr.name == "lv" + m_gcOwner.ELM)
                {
                    m_LevelBorder.sprite = spr;
                    break;
                }
            }
        }

        m_level = transform.Find("OBJ/Level").gameObject.GetComponent(typeof(TypogenicText)) as TypogenicText;
        m_level.Text = string.Empty + m_gcOwner.CurrentLevel;

        TypogenicText TargetNameStart = transform.Find("OBJ/target").gameObject.GetComponent(typeof(TypogenicText)) as TypogenicText;

        m_name.Text = m_gcOwner.NAME.ToUpper();

        bInit = true;
        bShow = true;
        // Starting at scale 0 makes UpDateBar grow the bar in over 0.1 s (10 per second).
        m_fScaleBAR = 0.0f;
        m_fHPMAX = (Int32)m_gcOwner.chStat.GetAllHPMAX();
        // HP is divided by the total HP maximum, which can include skill effects. CalHpMax
        // refreshes that maximum later.
        m_fScaleTarget = (Int32)m_gcOwner.chStat.HP / m_fHPMAX;
        m_fScale = m_fScaleTarget;

        // Each Show replaces the owner's damage callback, so only the shown bar collects damage
        // totals.
        m_gcOwner.m_CBDamage = CBOwnerDamage;
        m_textTotalDamage.transform.parent.gameObject.SetActive(false);
        m_nTotalDamage = 0;
    }

    /// <summary>
    /// Turns the boss effect and the HP bar's Animator on or off together. m_bShowAngry changes
    /// only when the owner has an effect object.
    /// </summary>
    void EnableBossAngry(bool bTrue)
    {
        if (m_hpbossEffect != null)
        {
            m_bShowAngry = bTrue;
            m_hpbossEffect.SetActive(bTrue);
        }
        SpriteRenderer gHP = m_HpBar as SpriteRenderer;
        Animator animator = gHP.GetComponent<Animator>();
        if (animator != null)
        {
            (m_HpBar.GetComponent<Animator>() as Animator).enabled = bTrue;
            m_HpBar.GetComponent<Animator>().Play(0);
        }
    }
    /// <summary>
    /// Each hit adds to the total and resets its 3 s display timer. The number is placed just right
    /// of the label, at the label's x position plus its width.
    /// </summary>
    void CBOwnerDamage(int nDamage)
    {
        m_fShowTotalDamage = 0.0f;
        m_nTotalDamage += nDamage;
        TypogenicText TargetNameStart = transform.Find("OBJ/total_damage").gameObject.GetComponent(typeof(TypogenicText)) as TypogenicText;

        Vector3 vPos = m_textTotalDamage.transform.position;
        vPos.x = TargetNameStart.transform.position.x + TargetNameStart.Width;
        m_textTotalDamage.transform.position = vPos;
        m_textTotalDamage.transform.parent.gameObject.SetActive(true);
        m_textTotalDamage.Text = " " + m_nTotalDamage;
    }

    public void Hide()
    {
        // Hiding only starts the shrink from full scale. UpDateBar shrinks the bar to 0 and
        // switches the boss effect off.
        if (bShow == true)
        {
            bShow = false;
            m_fScaleBAR = 1.0f;
        }
    }

    public void HideDelay(float fTime)
    {
        // Invoke calls Hide by name after fTime seconds.
        Invoke("Hide", fTime);
    }

    void Start()
    {
    }

    void ProcessShow()
    {
        // The deferred Show fires once the damage bar has caught up, with an extra 0.5 s pause.
        if (bWait == true && m_fScaleTarget == m_fScale)
        {
            bWait = false;
            Invoke("ShowNewTargetBar", 0.5f);
        }
    }
    void ShowNewTargetBar()
    {
        Show(m_gcPrepareOwner);
    }
    void UpDateBar()
    {
        ProcessShow();
        // The angry state is only switched on here, the first frame the owner becomes angry.
        if (m_bShowAngry == false && m_gcOwner.ANGRY == true)
            EnableBossAngry(true);
        m_fDelay -= Time.deltaTime;

        if (m_textTotalDamage.transform.parent.gameObject.activeSelf == true)
        {
            m_fShowTotalDamage += Time.deltaTime;
            // The total disappears 3 s after the last hit, and the count starts again from zero.
            if (m_fShowTotalDamage > 3.0f)
            {
                m_fShowTotalDamage = 0.0f;
                m_nTotalDamage = 0;
                m_textTotalDamage.transform.parent.gameObject.SetActive(false);
            }
        }
        m_fScaleTarget = (Int32)m_gcOwner.chStat.HP / m_fHPMAX;

        if (m_fDelay < 0.0f)
        {
            m_fDelay = 0.0f;
            if (m_fScaleTarget < 0.0f)
                m_fScaleTarget = 0.0f;

            // The damage bar eases toward the target only after the hold has run out. Target and
            // scale are clamped at 0 so the sprite never flips.
            GameUtil.MoveToLimitForTiny(ref m_fScale, m_fScaleTarget, 3.0f, 0.02f);


            Vector3 vScaleDamage = m_HpBarDamage.transform.localScale;
            if (m_fScale < 0.0f)
                m_fScale = 0.0f;
            vScaleDamage.x = 1.0f * m_fScale;
            m_HpBarDamage.transform.localScale = vScaleDamage;
        }

        Vector3 vScaleHp = m_HpBar.transform.localScale;
        vScaleHp.x = 1.0f * m_fScaleTarget;
        m_HpBar.transform.localScale = vScaleHp;


        // An HP change restarts a 3.5 s hold only while a hold is already counting down.
        if (m_foldTarget != m_fScaleTarget && m_fDelay > 0.0f)
            m_fDelay = 3.5f;
        m_foldTarget = m_fScaleTarget;

        if (bShow == true)
        {
            m_fScaleBAR += Time.deltaTime * 10.0f;
            if (m_fScaleBAR > 1.0f)
            {
                m_fScaleBAR = 1.0f;
                if (m_bShowAngry == true && m_hpbossEffect != null && m_hpbossEffect.activeSelf == false)
                    m_hpbossEffect.SetActive(false);
            }
            transform.localScale = new Vector3(m_fScaleBAR, m_fScaleBAR, m_fScaleBAR);
        }
        else
        {
            m_fScaleBAR -= Time.deltaTime * 10.0f;
            if (m_fScaleBAR < 0.0f)
            {
                m_fScaleBAR = 0.0f;
                if (m_hpbossEffect != null)
                    m_hpbossEffect.SetActive(false);
            }
            transform.localScale = new Vector3(m_fScaleBAR, m_fScaleBAR, m_fScaleBAR);
        }

        // The name label is rewritten every frame with the owner's current HP appended.
        m_name.Text = m_gcOwner.NAME.ToUpper() + " : " + m_gcOwner.chStat.HP;
        CalHpMax();

    }
    // Update is called once per frame
    void Update()
    {
        if (!bInit)
        {
            return;
        }
        UpDateBar();
    }

    /// <summary>
    /// Refreshes the HP maximum only when a live owner's skill-effect count changes. This keeps the
    /// ratio right when buffs add or remove HP without looking up the maximum every frame.
    /// </summary>
    void CalHpMax()
    {
        bool bAlive = true;
        if (m_gcOwner.chStat == null)
            bAlive = false;
        else
        {
            if (!m_gcOwner.IsAlive())
                bAlive = false;
        }
        if (bAlive == true)
        {
            CharacterStat stat = m_gcOwner.chStat;
            if (this.m_nOldSkillCount != stat.NumSkillEffect())
            {
                m_fHPMAX = (Int32)m_gcOwner.chStat.GetAllHPMAX();
                m_nOldSkillCount = stat.NumSkillEffect();
            }
        }
    }

    public void EndShow()
    {

    }
    public void EndHide()
    {

    }
}
