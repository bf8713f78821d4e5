/*
 * Fills one recycled row of the underworld gate list from an UnderworldGate: banner, localized
 * title and description, a lock overlay and an expiry countdown.
 */
using System;
using UnityEngine;

public class GateItem : GameListItem
{
    private TypogenicText m_textName;

    private TypogenicText m_textDesc;

    private ExpireCountDown m_textExpired;

    private SpriteRenderer m_sprBanner;

    private GameObject m_goLock;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public override string GetName()
    {
        return "gate_";
    }

    public void SetUnderworldGateData(UnderworldGate ug)
    {
        // Child lookups happen only on the first call and are reused whenever the row is given
        // another gate.
        if (this.m_textName == null)
        {
            this.m_textName = base.transform.Find("text_name").GetComponent<TypogenicText>();
            this.m_textDesc = base.transform.Find("text_desc").GetComponent<TypogenicText>();
            this.m_textExpired = base.transform.Find("text_countdown").GetComponent<ExpireCountDown>();
            this.m_sprBanner = base.transform.Find("picture").GetComponent<SpriteRenderer>();
            this.m_goLock = base.transform.Find("lock").gameObject;
        }
        this.m_sprBanner.sprite = ug.GetSprite();
        this.m_textName.Text = ug.TITLE.ToUpper();
        this.m_textDesc.Text = ug.DESC;
        // The lock is shown by default, so a disabled gate stays locked and its countdown is left
        // as it was.
        this.m_goLock.SetActive(true);
        if (ug.ENABLE)
        {
            // Gold and silver gates unlock and start the countdown from EXPIRE only when opened,
            // and hide the countdown otherwise. Any other door type is unlocked without a
            // countdown.
            if (ug.DOORTYPE.Equals("gold"))
            {
                if (ug.OPENED)
                {
                    this.m_goLock.SetActive(false);
                    this.m_textExpired.InitData(ug.EXPIRE, null);
                }
                else
                {
                    this.m_textExpired.gameObject.SetActive(false);
                }
            }
            else if (ug.DOORTYPE.Equals("silver"))
            {
                if (ug.OPENED)
                {
                    this.m_goLock.SetActive(false);
                    this.m_textExpired.InitData(ug.EXPIRE, null);
                    this.m_textExpired.gameObject.SetActive(true);
                }
                else
                {
                    this.m_goLock.SetActive(true);
                    this.m_textExpired.gameObject.SetActive(false);
                }
            }
            else
            {
                this.m_goLock.SetActive(false);
                this.m_textExpired.gameObject.SetActive(false);
            }
        }
    }
}
