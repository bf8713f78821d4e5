/*
 * Shows a live countdown to a Unix-time deadline and calls a callback once that deadline has
 * passed. InitData must be called first. Until then Update does nothing; afterwards, CountTime
 * redraws the text every frame.
 */
using UnityEngine;
using System;

public class ExpireCountDown : MonoBehaviour
{

    private DateTime m_refreshDate;
    private TypogenicText m_TextTimeOut;
    private Action<GameObject> m_acExpired;

    private bool m_bInit = false;
    private Color clNormalColor = new Color(1f, 177f / 255f, 94f / 255f, 1f);
    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
        if (m_bInit)
        {
            CountTime();
        }
    }

    public void InitData(double expireDate, Action<GameObject> ac)
    {
        m_bInit = true;
        DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // expireDate counts seconds since the 1970 UTC epoch.
        m_refreshDate = date.AddSeconds(expireDate);
        m_TextTimeOut = transform.Find("text_time").GetComponent<TypogenicText>();
        m_acExpired = ac;
    }

    void CountTime()
    {
        DateTime currentDate = TimeZoneInfo.ConvertTimeToUtc(System.DateTime.Now);

        long elapsedTicks = m_refreshDate.Ticks - currentDate.Ticks;
        TimeSpan elapsedSpan = new TimeSpan(elapsedTicks);

        Color clTextColor = clNormalColor;

        string strText = string.Empty;

        // Once the deadline has passed, the text reads Expired in red, and m_acExpired is invoked
        // on every frame, not just once.
        if (elapsedSpan.TotalMinutes < 0)
        {
            if (elapsedSpan.TotalMinutes <= 0)
            {
                clTextColor = Color.red;
            }
            strText = "Expired";
            if (m_acExpired != null)
            {
                m_acExpired(this.gameObject);
            }
        }
        else
        {
            // With under five minutes left, the countdown turns red.
            if (elapsedSpan.TotalMinutes < 5)
            {
                clTextColor = Color.red;
            }
            // Hours are not wrapped at 24; for example, 3725 seconds left shows as "1 : 02 : 05".
            strText += ((int)elapsedSpan.TotalHours) + " : ";
            strText += elapsedSpan.Minutes.ToString("00") + " : ";
            strText += elapsedSpan.Seconds.ToString("00");
        }
        if (strText != null)
        {
            m_TextTimeOut.ColorBottomLeft = clTextColor;
            m_TextTimeOut.Text = strText;
        }
    }
}
