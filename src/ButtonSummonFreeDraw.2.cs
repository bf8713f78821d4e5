/*
 * Drives the free summon button: it stays disabled until map "8" is passed and shows a countdown
 * to the next free draw. subStart sets the enabled state and fills the star info text. Update then
 * mirrors m_bEnable onto the collider each frame, redraws the countdown from the player's
 * m_fFreeDrawTime, and sets IS_CAN_FREE once that time is zero or below.
 */
using System;
using UnityEngine;

public partial class ButtonSummonFreeDraw : HudInput
{
    internal bool IS_CAN_FREE { get { return m_bCandraw; } }

    protected override void subStart()
    {
        if (!ABLoader.IsReady())
            return;

        
        m_bEnable = true;
        if (!GamePlay.data.Player.IsPassedMap("8"))
        {
            GameUtil.UpdateBtnSelected(this, GameUtil.colorDisable);
            m_bEnable = false;
        }

        m_textStarInfo = transform.Find("star_info").GetComponent<TypogenicText>();

        string strStar = GameUtil.TEXT("stars_info");
        // The %d1 and %d2 placeholders in the localized text are replaced with the fixed values 2
        // and 5.
        strStar = strStar.Replace("%d1", 2 +string.Empty);
        strStar = strStar.Replace("%d2", 5 + string.Empty);
        m_textStarInfo.Text = strStar;

        SecToHMS();
    }

    void Update()
    {
        if (!ABLoader.IsReady())
            return;


        if (m_collider2D)
        {
            m_collider2D.enabled = m_bEnable;
        }
        else if (m_collider)
        {
            m_collider.enabled = m_bEnable;
        }


        AnimateScale();
        SecToHMS();


        if (GamePlay.data.Player.m_fFreeDrawTime <= 0)
        {
            // Negative time is clamped to 0, so the stored time never goes below zero.
            GamePlay.data.Player.m_fFreeDrawTime = 0;
            m_bCandraw = true;
        } else
            m_bCandraw = false;




    }

    void SecToHMS()
    {
        if (m_textCountDown == null)
            m_textCountDown = transform.Find("desc").GetComponent<TypogenicText>();


        // The stored seconds are cut to a whole number and then split into parts: 3725 gives 1
        // hour, 2 minutes and 5 seconds, shown as "01 : 02 : 05".
        int hour =   (int)GamePlay.data.Player.m_fFreeDrawTime / 3600;
        int minutes = ((int)GamePlay.data.Player.m_fFreeDrawTime / 60) % 60;
        int seconds = (int)GamePlay.data.Player.m_fFreeDrawTime % 60;

        // Each part below 10 gets a leading zero; hours above 99 are shown in full.
        m_textCountDown.Text = hour <= 9 ? "0" + hour : hour + string.Empty;


        m_textCountDown.Text += minutes <= 9 ? " : 0" + minutes : " : " + minutes;

        m_textCountDown.Text += seconds <= 9 ? " : 0" + seconds : " : " + seconds;

        // At zero or below, the digits are replaced with the localized "FREE DRAW" text.
        if (GamePlay.data.Player.m_fFreeDrawTime <= 0)
        {
            m_textCountDown.Text = GameUtil.TEXT("FREE DRAW");
        }

    }
}
