/*
 * Fills one row of the gate list from an UnderworldGate: banner, title, description, lock icon and
 * expiry countdown. Child components are looked up on the first call and reused, so a recycled row
 * can be filled again.
 */
using System;
using UnityEngine;

public partial class GateItem : GameListItem
{
    public override string GetName()
    {
        return "gate_";
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void SetUnderworldGateData(UnderworldGate ug)
    {
        if (m_textName == null)
        {
            m_textName = transform.Find("text_name").GetComponent<TypogenicText>();
            m_textDesc = transform.Find("text_desc").GetComponent<TypogenicText>();
            m_textExpired = transform.Find("text_countdown").GetComponent<ExpireCountDown>();
            m_sprBanner = transform.Find("picture").GetComponent<SpriteRenderer>();
            m_goLock = transform.Find("lock").gameObject;
        }

        m_sprBanner.sprite = ug.GetSprite();
        m_textName.Text = ug.TITLE.ToUpper();
        m_textDesc.Text = ug.DESC;
        // The lock is shown by default. Disabled gates keep it, and their countdown is left
        // untouched.
        m_goLock.SetActive(true);
        if (ug.ENABLE == true)
        {
            // Gold gates unlock and start their countdown once opened; unopened ones hide the
            // countdown.
            if (ug.DOORTYPE.Equals("gold"))
            {
                if (ug.OPENED == true)
                {
                    m_goLock.SetActive(false);
                    m_textExpired.InitData(ug.EXPIRE, null);
                }
                else
                    m_textExpired.gameObject.SetActive(false);
            } else if (ug.DOORTYPE.Equals("silver"))
            {
                // Silver gates also show the countdown object again when opened, and relock when
                // not opened.
                if (ug.OPENED == true)
                {
                    m_goLock.SetActive(false);
                    m_textExpired.InitData(ug.EXPIRE, null);
                    m_textExpired.gameObject.SetActive(true);
                }
                else
                {
                    m_goLock.SetActive(true);
                    m_textExpired.gameObject.SetActive(false);
                }
            }
            else
            {
                // Enabled gates of any other door type are always unlocked, with no countdown.
                m_goLock.SetActive(false);
                m_textExpired.gameObject.SetActive(false);
            }
        }
    }
}
