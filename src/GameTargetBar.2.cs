/*
 * Drives a screen-space target health bar as a small state machine: 0 hidden, 1 sliding in from
 * the right, 2 parked, 3 sliding out. Show must run before Update does anything, because it looks
 * up the child GUI elements and sets bInit. The first Update after that only captures the starting
 * HP ratio and the full bar width. Later frames slide the bar and resize two bars from the owner's
 * HP: a main bar that snaps to current HP and a damage bar that eases toward it.
 */
using UnityEngine;

public partial class GameTargetBar : MonoBehaviour {
	
    public void Show(GameCharacter gcOwner)
    {
        // When the bar is already parked, it first slides out and comes back in later with the new
        // owner. From any other state, including mid slide-out, it switches straight to sliding
        // in.
        if (m_nState == 2)
        {
            bShowAfterHide = true;
            Hide();
        }
        else
            m_nState = 1;

        m_gcOwner = gcOwner;
        m_HpBar     = transform.Find("HPBar").gameObject.GetComponent(typeof(GUITexture)) as GUITexture;
        m_HpBarDamage     = transform.Find("HPBarDM").gameObject.GetComponent(typeof(GUITexture)) as GUITexture;

        m_name = transform.Find("TargetName").gameObject.GetComponent(typeof(GUIText)) as GUIText;
        m_name.text = m_gcOwner.name;
        if (transform.Find("TargetNameS") != null) {
            m_name = transform.Find("TargetNameS").gameObject.GetComponent(typeof(GUIText)) as GUIText;
            m_name.text = m_gcOwner.name;
        }
        if (transform.Find("TargetHP") != null) {
            m_HpShow = transform.Find("TargetHP").gameObject.GetComponent(typeof(GUIText)) as GUIText;
            m_HpShow.text = string.Empty;
        }

        // The background width sets how far left the bar may slide in.
        GUITexture GuiBorder = transform.Find("HPBarBG").gameObject.GetComponent(typeof(GUITexture)) as GUITexture;
        HpBorderSize = (int)GuiBorder.pixelInset.width;

        bInit = true;
    }

    public void Hide()
    {
        m_nState = 3;
    }

    void Start () 
    {
	}
	// Update is called once per frame
	void Update () 
    {
        if (!bInit)
            return;
        if (bFirstInit == true)
        {
            bFirstInit = false;
            // HP and HPMAX are cast to int before dividing, so the ratio uses whole values: 300 of
            // 1000 gives 0.3.
            m_fScaleTarget = (float)(int)m_gcOwner.chStat.HP / (float)(int)m_gcOwner.chStat.HPMAX;
            m_foldTarget = m_fScaleTarget;
            // The full-HP width is read once, here, before any frame shrinks the bar; later widths
            // are fractions of it.
            HpSize = (int)m_HpBar.pixelInset.width;
            return;
        }

        // Hero bars skip the slide animation and only update their fill.
        if (m_bHeroBar == false)
        {
            if (m_nState == 1)
            {
                transform.Translate(-Time.deltaTime * 2.0f, 0, 0);
                // The stop point is in viewport units: on a 1000 px screen with a 200 px border,
                // (1000 - 220) / 1000 = 0.78 leaves the border 20 px from the right edge.
                float fLimit = (float)(Screen.width - (HpBorderSize + 20)) / (float)Screen.width;
                if (transform.position.x < fLimit)
                {
                    Vector3 vNew = transform.position;
                    vNew.x = fLimit;
                    transform.position = vNew;
                    m_nState = 2;
                }
            }
            else if (m_nState == 3)
            {
                transform.Translate(Time.deltaTime * 2.0f, 0, 0);

                // Past 1.2 the bar is fully off screen. A pending Show restarts the slide-in with
                // both bars set to the new owner's ratio, so no damage animation carries over.
                if (transform.position.x > 1.2f)
                { 
                    if (bShowAfterHide == true)
                    {
                        bShowAfterHide = false;
                        m_nState = 1;
                        m_fScaleTarget = (float)(int)m_gcOwner.chStat.HP / (float)(int)m_gcOwner.chStat.HPMAX;
                        m_fScale = m_fScaleTarget;
                        m_foldTarget = m_fScaleTarget;
                        m_fDelay = 0.0f;

                    }
                    else
                        m_nState = 0;
                }
            }
        }
        m_fDelay -= Time.deltaTime;
        if (m_fDelay < 0.0f)
        {
            m_fDelay = 0.0f;
            m_fScaleTarget = (float)(int)m_gcOwner.chStat.HP / (float)(int)m_gcOwner.chStat.HPMAX;

            // The damage bar eases toward the current ratio only while no hold delay is running.
            GameUtil.MoveToLimit(ref m_fScale, m_fScaleTarget, 3.0f);

            Rect r = m_HpBarDamage.pixelInset;
            int nWith= (int)(HpSize * m_fScale);
            if (nWith < 0)
                nWith = 0;
            r.Set(r.x, r.y, nWith, r.height);
            m_HpBarDamage.pixelInset = r;
        }


        Rect r1 = m_HpBar.pixelInset;
        // The main bar always snaps to the current ratio; negative widths from negative HP clamp
        // to 0.
        int nWith1 = (int)(HpSize * m_fScaleTarget);
        if (nWith1 < 0)
            nWith1 = 0;
        r1.Set(r1.x, r1.y, nWith1, r1.height);
        m_HpBar.pixelInset = r1;

        // A change in HP restarts the 0.5 s hold only if a hold is already counting down. With
        // m_fDelay at zero, the damage bar keeps easing.
        if (m_foldTarget != m_fScaleTarget && m_fDelay > 0.0f)
            m_fDelay = 0.5f;
        m_foldTarget = m_fScaleTarget;

        if (m_HpShow != null)
        {
            // At zero or negative HP the text shows a knock-out label instead of the numbers.
            if ((int)m_gcOwner.chStat.HP <= 0)
            {
                m_HpShow.text = "Knock Out";
            }
            else
            {
                m_HpShow.text = m_gcOwner.chStat.HP + " | " + m_gcOwner.chStat.HPMAX;
            }
        }

    }
}
