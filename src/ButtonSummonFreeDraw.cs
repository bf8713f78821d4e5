/*
 * Drives a free-draw button from the player's m_fFreeDrawTime. subStart disables the button unless
 * map "8" is passed and fills the star info text. Each frame, Update copies m_bEnable onto
 * whichever collider exists, redraws the countdown and sets IS_CAN_FREE once the time reaches
 * zero. Both methods do nothing until ABLoader reports ready.
 */
using UnityEngine;

public class ButtonSummonFreeDraw : HudInput
{
	TypogenicText m_textCountDown = null;
	TypogenicText m_textStarInfo = null;
	/// <summary>
	/// Recomputed every Update: true only while m_fFreeDrawTime is zero or below.
	/// </summary>
	bool m_bCandraw = false;

	internal bool IS_CAN_FREE
	{
		get{return m_bCandraw;}
	}

	protected override void subStart ()
	{
		if( !ABLoader.IsReady() )
			return;

		m_bEnable = true;
		if( !GamePlay.data.Player.IsPassedMap("8") )
		{
			GameUtil.UpdateBtnSelected(this,GameUtil.colorDisable);
			m_bEnable = false;
		}

		m_textStarInfo = transform.Find("star_info").GetComponent<TypogenicText>();
		string txt = GameUtil.TEXT("stars_info");
		// The numbers 2 and 5 fill the %d1 and %d2 placeholders of the localized text.
		txt = txt.Replace("%d1",string.Empty + 2);
		txt = txt.Replace("%d2",string.Empty + 5);
		m_textStarInfo.Text = txt;


		SecToHMS();

	}
	// Update is called once per frame
	void Update () 
	{
		if( !ABLoader.IsReady() )
			return;
		if( m_collider2D )
			m_collider2D.enabled = m_bEnable;
		else if( m_collider )
			m_collider.enabled = m_bEnable;
		
		AnimateScale();
		SecToHMS();
		if( GamePlay.data.Player.m_fFreeDrawTime <= 0 )
		{
			// Negative leftover time is clamped to zero, so later reads see exactly zero.
			GamePlay.data.Player.m_fFreeDrawTime = 0;
			m_bCandraw = true;
		}
		else
		{
			m_bCandraw = false;
		}
	}

	void SecToHMS()
	{
		// Looked up lazily because subStart calls this before Update has run.
		if( m_textCountDown == null )
			m_textCountDown = transform.Find("desc").GetComponent<TypogenicText>();
		
		// Time is truncated to whole seconds. For example, 3725.9 becomes 3725, giving h=1, m=2,
		// s=5, shown as "01 : 02 : 05". Hours do not wrap, so 100 hours shows "100".
		int h = ((int)GamePlay.data.Player.m_fFreeDrawTime) / 3600;
		int m = ((int)GamePlay.data.Player.m_fFreeDrawTime) / 60 % 60;
		int s = ((int)GamePlay.data.Player.m_fFreeDrawTime) % 60;
		
		m_textCountDown.Text = h <= 9 ? ("0" + h) : (string.Empty + h);
		m_textCountDown.Text += m <= 9 ? (" : 0" + m) : (" : " + m);
		m_textCountDown.Text += s <= 9 ? (" : 0" + s) : (" : " + s);
		
		// At zero or below, the digits are replaced by the localized free-draw text.
		if( GamePlay.data.Player.m_fFreeDrawTime <= 0 )
		{
			m_textCountDown.Text = GameUtil.TEXT("FREE DRAW");
		}
	}
}
