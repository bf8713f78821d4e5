/*
 * Shows an overhead HP bar for the current target, made of sprites scaled along x, plus name,
 * level, role icon, an element-based border and a running damage total. Show either binds a new
 * owner at once or, while the damage bar is still draining, parks the owner so that ProcessShow
 * rebinds it half a second after the drain ends. Once bound, Update calls UpDateBar every frame.
 * UpDateBar sets the HP bar to the current fraction, lets the damage bar follow after a hold, pops
 * the whole bar in or out by scale, and re-reads max HP when the owner's skill effects change. The
 * owner reports hits through the m_CBDamage callback registered in Show.
 */
using System;
using UnityEngine;

public class GameTargetBar3D : MonoBehaviour
{
    public float m_fMaxScale = 1f;

    private GameCharacter m_gcOwner;

    private float m_fScale;

    private float m_fScaleTarget;

    private SpriteRenderer m_HpBar;

    private SpriteRenderer m_HpBarDamage;

    private SpriteRenderer m_LevelBorder;

    private CharTypeRoleIcon m_sprRoleIcon;

    private SpriteRenderer[] m_sprStatus;

    private TypogenicText m_name;

    private TypogenicText m_level;

    private bool bInit;

    public bool m_bHeroBar;

    internal int m_nState;

    private bool bShow;

    private float m_fDelay;

    private float m_foldTarget;

    private bool bFirstInit = true;

    /// <summary>
    /// Whole-bar scale from 0 to 1, driving the pop-in and pop-out.
    /// </summary>
    private float m_fScaleBAR;

    private int m_nShowState;

    private bool bWait;

    /// <summary>
    /// Max HP used as the divisor for both bars; it is taken from GetAllHPMAX and refreshed by
    /// CalHpMax.
    /// </summary>
    private float m_fHPMAX;

    private GameCharacter m_gcPrepareOwner;

    private float m_fShowIconTime;

    private System.Collections.ArrayList m_arrIconStr;

    private GameObject m_hpbossEffect;

    private bool m_bShowAngry;

    private int m_nTotalDamage;

    private TypogenicText m_textTotalDamage;

    private float m_fShowTotalDamage;

    private int m_nOldSkillCount;

    public void Show(GameCharacter gcOwner)
    {
        // Differing fractions mean the damage bar is still catching up, so the switch waits. On
        // the first Show both values are 0, and the bar binds directly.
        if (this.m_fScaleTarget != this.m_fScale)
        {
            this.bWait = true;
            this.m_gcPrepareOwner = gcOwner;
        }
        else
        {
            base.gameObject.SetActive(true);
            // Detaching the callback from the previous owner keeps that owner's hits out of the
            // new total.
            if (this.m_gcOwner != null)
            {
                this.m_gcOwner.m_CBDamage = null;
            }
            this.m_gcOwner = gcOwner;
            this.m_HpBar = base.transform.Find("OBJ/HPBarBG/HPBar").gameObject.GetComponent<SpriteRenderer>();
            this.m_HpBarDamage = base.transform.Find("OBJ/HPBarBG/HPBarDM").gameObject.GetComponent<SpriteRenderer>();
            this.m_name = base.transform.Find("OBJ/TargetName").gameObject.GetComponent<TypogenicText>();
            this.m_textTotalDamage = base.transform.Find("OBJ/total_damage/total_damage_text").gameObject.GetComponent<TypogenicText>();
            this.m_LevelBorder = base.transform.Find("OBJ/LevelBorder").gameObject.GetComponent<SpriteRenderer>();
            this.m_sprRoleIcon = base.transform.Find("OBJ/role").GetComponent<CharTypeRoleIcon>();
            this.m_sprRoleIcon.initRoleInfo(this.m_gcOwner.GetStaticCharData(), false);
            if (this.m_gcOwner.BOSS)
            {
                this.m_hpbossEffect = base.transform.Find("OBJ/hpboss_effect").gameObject;
            }
            this.EnableBossAngry(false);
            // The border sprite is the one named lv plus the element string in the overHeadGage
            // folder; with no match, the current sprite stays.
            if (!this.m_gcOwner.ELM.Equals(string.Empty))
            {
                UnityEngine.Object[] arrGageSprite = Resources.LoadAll("Battle_UI/hp/hero/overHeadGage", typeof(Sprite));
                for (int i = 0; i < arrGageSprite.Length; i++)
                {
                    UnityEngine.Object objGageSprite = arrGageSprite[i];
                    if (objGageSprite.name == "lv" + this.m_gcOwner.ELM)
                    {
                        this.m_LevelBorder.sprite = (Sprite)objGageSprite;
                        break;
                    }
                }
            }
            this.m_level = base.transform.Find("OBJ/Level").gameObject.GetComponent<TypogenicText>();
            this.m_level.Text = string.Empty + this.m_gcOwner.CurrentLevel;
            TypogenicText txtTarget = base.transform.Find("OBJ/target").gameObject.GetComponent<TypogenicText>();
            this.m_name.Text = this.m_gcOwner.NAME.ToUpper();
            this.bInit = true;
            this.bShow = true;
            // The bar pops in from scale 0, and m_fScale is set equal to the target below, so the
            // new owner's bar starts without a drain animation.
            this.m_fScaleBAR = 0f;
            this.m_fHPMAX = (int)this.m_gcOwner.chStat.GetAllHPMAX();
            this.m_fScaleTarget = (int)this.m_gcOwner.chStat.HP / this.m_fHPMAX;
            this.m_fScale = this.m_fScaleTarget;
            this.m_gcOwner.m_CBDamage = new Action<int>(this.CBOwnerDamage);
            this.m_textTotalDamage.gameObject.transform.parent.gameObject.SetActive(false);
            this.m_nTotalDamage = 0;
        }
    }

    private void EnableBossAngry(bool bTrue)
    {
        if (this.m_hpbossEffect != null)
        {
            this.m_bShowAngry = bTrue;
            this.m_hpbossEffect.SetActive(bTrue);
        }
        // The HP bar's Animator, when present, runs only in the angry state and restarts through
        // Play(0) on each toggle.
        Animator animHpBar = this.m_HpBar.GetComponent<Animator>();
        if (animHpBar != null)
        {
            this.m_HpBar.GetComponent<Animator>().enabled = bTrue;
            this.m_HpBar.GetComponent<Animator>().Play(0);
        }
    }

    /// <summary>
    /// Each hit restarts the 3-second display window and adds to the total, so hits of 120 and 80
    /// within the window show 200. The number is placed just right of the label by adding the
    /// label's width to the label's x position.
    /// </summary>
    private void CBOwnerDamage(int nDamage)
    {
        this.m_fShowTotalDamage = 0f;
        this.m_nTotalDamage += nDamage;
        TypogenicText txtTotalDamageLabel = base.transform.Find("OBJ/total_damage").gameObject.GetComponent<TypogenicText>();
        Vector3 position = this.m_textTotalDamage.transform.position;
        position.x = txtTotalDamageLabel.transform.position.x + txtTotalDamageLabel.Width;
        this.m_textTotalDamage.transform.position = position;
        this.m_textTotalDamage.gameObject.transform.parent.gameObject.SetActive(true);
        this.m_textTotalDamage.Text = " " + this.m_nTotalDamage;
    }

    public void Hide()
    {
        // Hide only starts the pop-out in UpDateBar; the object stays active and keeps updating at
        // scale 0.
        if (this.bShow)
        {
            this.bShow = false;
            this.m_fScaleBAR = 1f;
        }
    }

    public void HideDelay(float fTime)
    {
        // Hide is called by name through Invoke, as ShowNewTargetBar is below, so renaming either
        // method stops these calls.
        base.Invoke("Hide", fTime);
    }

    private void Start()
    {
    }

    private void ProcessShow()
    {
        // Runs first in each update: once the damage bar has caught up, a parked owner is shown
        // 0.5 seconds later.
        if (this.bWait && this.m_fScaleTarget == this.m_fScale)
        {
            this.bWait = false;
            base.Invoke("ShowNewTargetBar", 0.5f);
        }
    }

    private void ShowNewTargetBar()
    {
        this.Show(this.m_gcPrepareOwner);
    }

    private void UpDateBar()
    {
        this.ProcessShow();
        // The angry effect is switched on the first frame the owner reports ANGRY.
        if (!this.m_bShowAngry && this.m_gcOwner.ANGRY)
        {
            this.EnableBossAngry(true);
        }
        this.m_fDelay -= Time.deltaTime;
        if (this.m_textTotalDamage.gameObject.transform.parent.gameObject.activeSelf)
        {
            this.m_fShowTotalDamage += Time.deltaTime;
            // After 3 seconds without a hit, the total resets and its display hides.
            if (this.m_fShowTotalDamage > 3f)
            {
                this.m_fShowTotalDamage = 0f;
                this.m_nTotalDamage = 0;
                this.m_textTotalDamage.gameObject.transform.parent.gameObject.SetActive(false);
            }
        }
        // HP is truncated to an integer before dividing, so 500 of 1000 gives 0.5.
        this.m_fScaleTarget = (int)this.m_gcOwner.chStat.HP / this.m_fHPMAX;
        if (this.m_fDelay < 0f)
        {
            this.m_fDelay = 0f;
            if (this.m_fScaleTarget < 0f)
            {
                this.m_fScaleTarget = 0f;
            }
            // The damage bar moves only when the hold is over, through GameUtil.MoveToLimitForTiny
            // with rate 3 and 0.02; both fractions are kept at or above 0.
            GameUtil.MoveToLimitForTiny(ref this.m_fScale, this.m_fScaleTarget, 3f, 0.02f);
            Vector3 vDamageScale = this.m_HpBarDamage.transform.localScale;
            if (this.m_fScale < 0f)
            {
                this.m_fScale = 0f;
            }
            vDamageScale.x = 1f * this.m_fScale;
            this.m_HpBarDamage.transform.localScale = vDamageScale;
        }
        Vector3 vHpScale = this.m_HpBar.transform.localScale;
        // The HP bar jumps straight to the current fraction, so the gap to the damage bar shows
        // the recent loss.
        vHpScale.x = 1f * this.m_fScaleTarget;
        this.m_HpBar.transform.localScale = vHpScale;
        // A change in HP while the hold is still counting down restarts it at 3.5 seconds.
        if (this.m_foldTarget != this.m_fScaleTarget && this.m_fDelay > 0f)
        {
            this.m_fDelay = 3.5f;
        }
        this.m_foldTarget = this.m_fScaleTarget;
        if (this.bShow)
        {
            // At 10 per second, the pop-in or pop-out takes about 0.1 seconds.
            this.m_fScaleBAR += Time.deltaTime * 10f;
            if (this.m_fScaleBAR > 1f)
            {
                this.m_fScaleBAR = 1f;
                if (this.m_bShowAngry && this.m_hpbossEffect != null && !this.m_hpbossEffect.activeSelf)
                {
                    this.m_hpbossEffect.SetActive(false);
                }
            }
            base.transform.localScale = new Vector3(this.m_fScaleBAR, this.m_fScaleBAR, this.m_fScaleBAR);
        }
        else
        {
            this.m_fScaleBAR -= Time.deltaTime * 10f;
            if (this.m_fScaleBAR < 0f)
            {
                this.m_fScaleBAR = 0f;
                if (this.m_hpbossEffect != null)
                {
                    this.m_hpbossEffect.SetActive(false);
                }
            }
            base.transform.localScale = new Vector3(this.m_fScaleBAR, this.m_fScaleBAR, this.m_fScaleBAR);
        }
        // The name label is rewritten every frame as the uppercased name, a colon and the current
        // HP.
        this.m_name.Text = this.m_gcOwner.NAME.ToUpper() + " : " + this.m_gcOwner.chStat.HP;
        this.CalHpMax();
    }

    private void Update()
    {
        if (!this.bInit)
        {
            return;
        }
        this.UpDateBar();
    }

    /// <summary>
    /// The count of skill effects on the owner's stats is used as a change signal: when it differs
    /// from the last count seen, m_fHPMAX is re-read from GetAllHPMAX. If that new max is 1250, 500
    /// HP shows as 0.4 instead of 0.5. Dead owners and owners without stats keep the last value.
    /// </summary>
    private void CalHpMax()
    {
        bool paramIsOwner = true;
        if (this.m_gcOwner.chStat != null && this.m_gcOwner.IsAlive())
        {
            CharacterStat currentChStat = (!paramIsOwner) ? null : this.m_gcOwner.chStat;
            if (this.m_nOldSkillCount != currentChStat.NumSkillEffect())
            {
                this.m_fHPMAX = (int)this.m_gcOwner.chStat.GetAllHPMAX();
                this.m_nOldSkillCount = currentChStat.NumSkillEffect();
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
