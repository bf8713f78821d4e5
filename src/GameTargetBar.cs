/*
 * Drives a screen-space HP bar for a targeted character, built from GUITexture and GUIText
 * children. Show binds the owner and looks up the child elements. Update does nothing until Show
 * has run; after that it slides the bar in from the right or out again through m_nState, unless
 * m_bHeroBar keeps it in place. Each frame the front bar snaps to the current HP fraction, while
 * the damage bar behind it catches up after a hold, and an optional label prints the HP numbers.
 */
using UnityEngine;

public class GameTargetBar : MonoBehaviour
{
    private GameCharacter m_gcOwner;

    private float m_fScale;

    private float m_fScaleTarget;

    private int HpSize = 300;

    private int HpBorderSize = 300;

    private GUITexture m_HpBar;

    private GUITexture m_HpBarDamage;

    private GUIText m_name;

    private GUIText m_HpShow;

    private bool bInit;

    public bool m_bHeroBar;

    /// <summary>
    /// Slide state read by Update: 0 off screen, 1 sliding in, 2 resting on screen, 3 sliding out.
    /// </summary>
    private int m_nState;

    private bool bShowAfterHide;

    private float m_fDelay;

    private float m_foldTarget;

    private bool bFirstInit = true;

    public void Show(GameCharacter gcOwner)
    {
        // A bar already resting on screen is sent out first. bShowAfterHide then makes Update
        // bring it back in with fresh HP values once it is off screen.
        if (this.m_nState == 2)
        {
            this.bShowAfterHide = true;
            this.Hide();
        }
        else
        {
            this.m_nState = 1;
        }
        this.m_gcOwner = gcOwner;
        this.m_HpBar = base.transform.Find("HPBar").gameObject.GetComponent<GUITexture>();
        this.m_HpBarDamage = base.transform.Find("HPBarDM").gameObject.GetComponent<GUITexture>();
        this.m_name = base.transform.Find("TargetName").gameObject.GetComponent<GUIText>();
        this.m_name.text = this.m_gcOwner.name;
        // When the optional TargetNameS child exists, m_name ends up pointing at it, though both
        // labels receive the name.
        if (base.transform.Find("TargetNameS") != null)
        {
            this.m_name = base.transform.Find("TargetNameS").gameObject.GetComponent<GUIText>();
            this.m_name.text = this.m_gcOwner.name;
        }
        if (base.transform.Find("TargetHP") != null)
        {
            this.m_HpShow = base.transform.Find("TargetHP").gameObject.GetComponent<GUIText>();
            this.m_HpShow.text = string.Empty;
        }
        GUITexture texHpBarBG = base.transform.Find("HPBarBG").gameObject.GetComponent<GUITexture>();
        // HpBorderSize is the background width in pixels and sets where the sliding bar stops.
        this.HpBorderSize = (int)texHpBarBG.pixelInset.width;
        this.bInit = true;
    }

    public void Hide()
    {
        this.m_nState = 3;
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (!this.bInit)
        {
            return;
        }
        // The first frame after Show only records the HP fraction and the bar's full pixel width,
        // which all later widths are scaled from.
        if (this.bFirstInit)
        {
            this.bFirstInit = false;
            this.m_fScaleTarget = (float)(int)this.m_gcOwner.chStat.HP / (float)(int)this.m_gcOwner.chStat.HPMAX;
            this.m_foldTarget = this.m_fScaleTarget;
            this.HpSize = (int)this.m_HpBar.pixelInset.width;
            return;
        }
        if (!this.m_bHeroBar)
        {
            if (this.m_nState == 1)
            {
                base.transform.Translate(-Time.deltaTime * 2f, 0f, 0f);
                // Stop point in the 0 to 1 screen coordinates that GUITexture uses, placed the
                // bar's width plus 20 pixels from the right edge. With a 1280 pixel screen and
                // HpBorderSize 300, the bar stops at x = 960 / 1280 = 0.75.
                float fStopX = (float)(Screen.width - (this.HpBorderSize + 20)) / (float)Screen.width;
                if (base.transform.position.x < fStopX)
                {
                    base.transform.position = new Vector3(fStopX, base.transform.position.y, base.transform.position.z);
                    this.m_nState = 2;
                }
            }
            else
            {
                if (this.m_nState == 3)
                {
                    base.transform.Translate(Time.deltaTime * 2f, 0f, 0f);
                    // Past x = 1.2 the bar is fully off screen. It then rests, or, for a pending
                    // Show, starts sliding in again with the damage bar reset to the current HP so
                    // no old drain animates.
                    if (base.transform.position.x > 1.2f)
                    {
                        if (this.bShowAfterHide)
                        {
                            this.bShowAfterHide = false;
                            this.m_nState = 1;
                            this.m_fScaleTarget = (float)(int)this.m_gcOwner.chStat.HP / (float)(int)this.m_gcOwner.chStat.HPMAX;
                            this.m_fScale = this.m_fScaleTarget;
                            this.m_foldTarget = this.m_fScaleTarget;
                            this.m_fDelay = 0f;
                        }
                        else
                        {
                            this.m_nState = 0;
                        }
                    }
                }
            }
        }
        this.m_fDelay -= Time.deltaTime;
        // Once the hold has run out, the damage bar follows the HP fraction; GameUtil.MoveToLimit
        // updates m_fScale by reference toward the target at rate 3.
        if (this.m_fDelay < 0f)
        {
            this.m_fDelay = 0f;
            this.m_fScaleTarget = (float)(int)this.m_gcOwner.chStat.HP / (float)(int)this.m_gcOwner.chStat.HPMAX;
            GameUtil.MoveToLimit(ref this.m_fScale, this.m_fScaleTarget, 3f);
            Rect rectDamageInset = this.m_HpBarDamage.pixelInset;
            // Width is the full width times the fraction, so 300 pixels at 45 of 100 HP gives 135.
            // Negative HP would give a negative width, so the width is clamped to 0.
            int nDamageWidth = (int)((float)this.HpSize * this.m_fScale);
            if (nDamageWidth < 0)
            {
                nDamageWidth = 0;
            }
            rectDamageInset.Set(rectDamageInset.x, rectDamageInset.y, (float)nDamageWidth, rectDamageInset.height);
            this.m_HpBarDamage.pixelInset = rectDamageInset;
        }
        Rect rectHpInset = this.m_HpBar.pixelInset;
        int nHpWidth = (int)((float)this.HpSize * this.m_fScaleTarget);
        if (nHpWidth < 0)
        {
            nHpWidth = 0;
        }
        rectHpInset.Set(rectHpInset.x, rectHpInset.y, (float)nHpWidth, rectHpInset.height);
        this.m_HpBar.pixelInset = rectHpInset;
        // A change in HP while the hold is still counting down restarts it at 0.5 seconds.
        if (this.m_foldTarget != this.m_fScaleTarget && this.m_fDelay > 0f)
        {
            this.m_fDelay = 0.5f;
        }
        this.m_foldTarget = this.m_fScaleTarget;
        if (this.m_HpShow != null)
        {
            // Knock Out replaces the numbers at zero or less HP; otherwise the label reads HP |
            // HPMAX, for example 45 | 100.
            if ((int)this.m_gcOwner.chStat.HP <= 0)
            {
                this.m_HpShow.text = "Knock Out";
            }
            else
            {
                this.m_HpShow.text = string.Concat(new object[]
				{
					this.m_gcOwner.chStat.HP,
					" | ",
					this.m_gcOwner.chStat.HPMAX
				});
            }
        }
    }
}
