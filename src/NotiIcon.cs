/*
 * Badge that shows a count on an icon, polled every frame from a source chosen by the m_strMode
 * string, or from a value pushed in through SetManualCount. Start maps the string to modes 0 to 5,
 * and UpdateData reads the matching source. The sprite and text change only when the count differs
 * from the cached nCount, which starts at -1 so the first poll always draws. A count of 0 hides
 * both sprite and text, a count above 99 shows "99+", and any other count shows the number.
 */
using System;
using UnityEngine;

// Token: 0x02000B48 RID: 2888
public class NotiIcon : MonoBehaviour
{
	// Token: 0x06004971 RID: 18801 RVA: 0x001F0A44 File Offset: 0x001EEE44
	private void Start()
	{
		this.m_spr = base.GetComponent<SpriteRenderer>();
		this.m_textNum = base.GetComponentInChildren<TypogenicText>();
		// Strings other than the six listed leave m_nMode unchanged: 0 by default, so they behave
		// as "gift", or 6 if SetManualCount already ran.
		if (this.m_strMode.Equals("gift"))
		{
			this.m_nMode = 0;
		}
		if (this.m_strMode.Equals("quest"))
		{
			this.m_nMode = 1;
		}
		if (this.m_strMode.Equals("friend"))
		{
			this.m_nMode = 2;
		}
		if (this.m_strMode.Equals("craft"))
		{
			this.m_nMode = 3;
		}
		if (this.m_strMode.Equals("guild_request"))
		{
			this.m_nMode = 4;
		}
		if (this.m_strMode.Equals("guild_quest"))
		{
			this.m_nMode = 5;
		}
		this.UpdateData();
	}

	// Token: 0x06004972 RID: 18802 RVA: 0x001F0B4C File Offset: 0x001EEF4C
	public void SetManualCount(int nNum)
	{
		// Mode 6 reaches the final branch of UpdateData, which shows m_nCurrentCount on the next
		// frame. If Start runs later, it overwrites the mode only when m_strMode is one of the six
		// known strings.
		this.m_nCurrentCount = nNum;
		this.m_nMode = 6;
	}

	// Token: 0x06004973 RID: 18803 RVA: 0x000371A5 File Offset: 0x000355A5
	private void Update()
	{
		this.UpdateData();
	}

	// Token: 0x06004974 RID: 18804 RVA: 0x001F0B60 File Offset: 0x001EEF60
	private void UpdateData()
	{
		if (this.m_nMode == 0)
		{
			if (this.nCount != ActivityResult.Obj.NUMGIFT)
			{
				this.m_spr.enabled = true;
				this.m_textNum.gameObject.SetActive(true);
				this.nCount = ActivityResult.Obj.NUMGIFT;
				// Example: 0 hides the badge, 7 shows "7", and 150 shows "99+". The sprite and
				// text are re-enabled just above, so a count that rises from 0 appears again.
				if (this.nCount == 0)
				{
					this.m_spr.enabled = false;
					this.m_textNum.gameObject.SetActive(false);
				}
				else if (this.nCount > 99)
				{
					this.m_textNum.Text = "99+";
				}
				else
				{
					this.m_textNum.Text = string.Empty + this.nCount;
				}
			}
		}
		else if (this.m_nMode == 1)
		{
			if (this.nCount != ActivityResult.Obj.NUMQUEST)
			{
				this.m_spr.enabled = true;
				this.m_textNum.gameObject.SetActive(true);
				this.nCount = ActivityResult.Obj.NUMQUEST;
				if (this.nCount == 0)
				{
					this.m_spr.enabled = false;
					this.m_textNum.gameObject.SetActive(false);
				}
				else if (this.nCount > 99)
				{
					this.m_textNum.Text = "99+";
				}
				else
				{
					this.m_textNum.Text = string.Empty + this.nCount;
				}
			}
		}
		else if (this.m_nMode == 2)
		{
			if (this.nCount != ActivityResult.Obj.NUMFRIENDREQ)
			{
				this.m_spr.enabled = true;
				this.m_textNum.gameObject.SetActive(true);
				this.nCount = ActivityResult.Obj.NUMFRIENDREQ;
				if (this.nCount == 0)
				{
					this.m_spr.enabled = false;
					this.m_textNum.gameObject.SetActive(false);
				}
				else if (this.nCount > 99)
				{
					this.m_textNum.Text = "99+";
				}
				else
				{
					this.m_textNum.Text = string.Empty + this.nCount;
				}
			}
		}
		else if (this.m_nMode == 3)
		{
			int finishCount = CraftNotiManage.Get().GetFinishCount();
			if (this.nCount != finishCount)
			{
				this.m_spr.enabled = true;
				this.m_textNum.gameObject.SetActive(true);
				this.nCount = finishCount;
				if (this.nCount == 0)
				{
					this.m_spr.enabled = false;
					this.m_textNum.gameObject.SetActive(false);
				}
				else if (this.nCount > 99)
				{
					this.m_textNum.Text = "99+";
				}
				else
				{
					this.m_textNum.Text = string.Empty + this.nCount;
				}
			}
		}
		else if (this.m_nMode == 4)
		{
			int numberGuildRequest = GuildJoinedDialog.GetNumberGuildRequest();
			// Until the guild request count is initialised the badge is hidden every frame and
			// nCount is left untouched, so the first value afterwards is drawn if it differs from
			// the cached one.
			if (!GuildJoinedDialog.bInitNumberGuildRequest)
			{
				this.m_spr.enabled = false;
				this.m_textNum.gameObject.SetActive(false);
				return;
			}
			if (this.nCount != numberGuildRequest)
			{
				this.m_spr.enabled = true;
				this.m_textNum.gameObject.SetActive(true);
				this.nCount = numberGuildRequest;
				if (this.nCount == 0)
				{
					this.m_spr.enabled = false;
					this.m_textNum.gameObject.SetActive(false);
				}
				else if (this.nCount > 99)
				{
					this.m_textNum.Text = "99+";
				}
				else
				{
					this.m_textNum.Text = string.Empty + this.nCount;
				}
			}
		}
		else if (this.m_nMode == 5)
		{
			int myGuildQuestPass = GamePlay.data.Player.MyGuildQuestPass;
			if (this.nCount != myGuildQuestPass)
			{
				this.m_spr.enabled = true;
				this.m_textNum.gameObject.SetActive(true);
				this.nCount = myGuildQuestPass;
				if (this.nCount == 0)
				{
					this.m_spr.enabled = false;
					this.m_textNum.gameObject.SetActive(false);
				}
				else if (this.nCount > 99)
				{
					this.m_textNum.Text = "99+";
				}
				else
				{
					this.m_textNum.Text = string.Empty + this.nCount;
				}
			}
		}
		else if (this.nCount != this.m_nCurrentCount)
		{
			// Mode 6 from SetManualCount, or any value outside 0 to 5, compares against
			// m_nCurrentCount rather than a shared source.
			this.m_spr.enabled = true;
			this.m_textNum.gameObject.SetActive(true);
			this.nCount = this.m_nCurrentCount;
			if (this.nCount == 0)
			{
				this.m_spr.enabled = false;
				this.m_textNum.gameObject.SetActive(false);
			}
			else if (this.nCount > 99)
			{
				this.m_textNum.Text = "99+";
			}
			else
			{
				this.m_textNum.Text = string.Empty + this.nCount;
			}
		}
	}

	// Token: 0x04005269 RID: 21097
	public string m_strMode;

	// Token: 0x0400526A RID: 21098
	private int m_nMode;

	// Token: 0x0400526B RID: 21099
	private int m_nCurrentCount;

	// Token: 0x0400526C RID: 21100
	private SpriteRenderer m_spr;

	// Token: 0x0400526D RID: 21101
	private TypogenicText m_textNum;

	// Token: 0x0400526E RID: 21102
	private int nCount = -1;
}
