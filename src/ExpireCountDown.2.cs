/*
 * Shows a countdown to an expiry moment and refreshes it every frame once InitData has run; before
 * that Update does nothing. InitData must come first, because CountTime uses the text component,
 * target time and callback it stores. After expiry the text reads "Expired" in red, and the
 * callback receives this object.
 */
using UnityEngine;
using System;

public partial class ExpireCountDown : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if( m_bInit )
		{
			CountTime();
		}
	}

	public void InitData( double expireDate, Action<GameObject> ac )
	{
		m_bInit = true;
		DateTime epoch = new System.DateTime( 1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc );
		// expireDate is seconds since the Unix epoch in UTC. For example, 3600 means one hour
		// after the epoch.
		m_refreshDate = epoch.AddSeconds( expireDate );
		m_TextTimeOut = transform.Find("text_time").GetComponent<TypogenicText>();
		m_acExpired = ac;
	}

	void CountTime( )
	{
		// The local clock is converted to UTC so its ticks can be compared directly with the UTC
		// expiry time.
		DateTime dateNow = System.TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
		long timeLeftTicks = m_refreshDate.Ticks - dateNow.Ticks;
		TimeSpan timeLeft = new TimeSpan(timeLeftTicks);

		Color colorText = clNormalColor;
		string timerString = string.Empty ;

		if( timeLeft.TotalMinutes < 0 )
		{
			if( timeLeft.TotalMinutes <= 0 )
			{
				colorText = Color.red;
			}
			timerString = "Expired";
			// CountTime runs every frame, so once the time has passed this callback fires on each
			// frame, not just once.
			if( m_acExpired != null )
				m_acExpired( gameObject );
		}
		else
		{
			if( timeLeft.TotalMinutes < 5 )
			{
				colorText = Color.red;
			}
			// Hours are total hours and do not wrap at 24. For example, 26h 5m 3s left shows "26 :
			// 05 : 03".
			timerString = timerString + (int)(timeLeft.TotalHours) + " : ";
			timerString = timerString + timeLeft.Minutes.ToString("00") + " : ";
			timerString = timerString + timeLeft.Seconds.ToString("00");
		}

		if( timerString != null )
		{
			m_TextTimeOut.ColorBottomLeft = colorText;
			
			m_TextTimeOut.Text = timerString;
		}
	}
}
