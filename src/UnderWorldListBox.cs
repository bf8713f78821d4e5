/*
 * Dialog that lists stages from a JSON array as one-column rows of UnderWorldListItem. InitData
 * stores the data, the mode and the expiry and sets up the header. dlgReady then builds the rows
 * from that data and marks the list as initialised; from then on each frame sends the
 * "underworld_box_ready" game message. Every frame CountTime formats the time left until expiry
 * and pushes it to the header timer and to each row. Choosing a row resolves its map id and calls
 * m_acCBOnStageSelect; EndDialog calls m_acCBOnClose and destroys the dialog.
 */
using System;
using UnityEngine;
using LitJson;

public class UnderWorldListBox : GameListView
{
	public UnderWorldListBox()
	{
	}

	protected override void SubStart()
	{
		base.transform.Find("DLG/bt_close").GetComponent<HudInput>().SetMouseUpCallback(new Action<GameObject>(this.OnBtClick));
	}

	private void Update()
	{
		this.CountTime();
		if (this.m_bInit)
		{
			// Sent on every frame while initialised, not once.
			StorySystem.SendGameMessage("underworld_box_ready");
		}
	}

	private void OnBtClick(GameObject go)
	{
		if (go.name.Equals("bt_close"))
		{
			// The close button only hides the drag area and starts the dialogOut animation; it
			// does not destroy the dialog here.
			this.m_Drag.gameObject.SetActive(false);
			base.GetComponent<Animator>().Play("dialogOut");
		}
	}

	private void CountTime()
	{
		DateTime dateTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
		// Ticks left until expiry, both times in UTC; the value is negative once the expiry has
		// passed.
		long num = this.m_refreshDate.Ticks - dateTime.Ticks;
		TimeSpan timeSpan = new TimeSpan(num);
		Color color = this.clNormalColor;
		string text = string.Empty;
		if (timeSpan.TotalMinutes < 0.0)
		{
			if (timeSpan.TotalMinutes <= 0.0)
			{
				color = Color.red;
			}
			text = GameUtil.TEXT("gift_box_expire");
		}
		else
		{
			// Under five minutes left shows in red, otherwise in clNormalColor.
			if (timeSpan.TotalMinutes < 5.0)
			{
				color = Color.red;
			}
			// Hours are total hours, so 26 h 5 min 3 s shows as "26 : 05 : 03".
			text = text + (int)timeSpan.TotalHours + " : ";
			text = text + timeSpan.Minutes.ToString("00") + " : ";
			text += timeSpan.Seconds.ToString("00");
		}
		if (this.m_listItemBuffer != null)
		{
			for (int i = 0; i < this.m_listItemBuffer.Count; i++)
			{
				((UnderWorldListItem)this.m_listItemBuffer[i]).SetTimeOut(text, color);
			}
		}
		if (text != null)
		{
			// The header timer is written only in modes 1 and 2, the modes in which InitData shows
			// it.
			if (this.m_nMode == 1 || this.m_nMode == 2)
			{
				this.m_TextTimeOut.ColorBottomLeft = color;
				this.m_TextTimeOut.Text = text;
			}
		}
	}

	public void InitData(JsonData js, string strGateName, double expireDate, int nMode)
	{
		this.m_jsData = js;
		this.m_nMode = nMode;
		DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// expireDate is in seconds since the Unix epoch in UTC, which matches the UTC now used in
		// CountTime.
		this.m_refreshDate = dateTime.AddSeconds(expireDate);
		TypogenicText ttlGateName = base.transform.Find("DLG/haeder_bar/text").GetComponent<TypogenicText>();
		ttlGateName.Text = strGateName.ToUpper();
		this.m_TextTimeOut = base.transform.Find("DLG/text_time/text_timecount").GetComponent<TypogenicText>();
		if (this.m_nMode == 0)
		{
			base.transform.Find("DLG/text_time").gameObject.SetActive(false);
		}
		else if (this.m_nMode == 1 || this.m_nMode == 2)
		{
			base.transform.Find("DLG/text_time").gameObject.SetActive(true);
		}
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// Pooled rows with ids outside the data are hidden, not filled.
		if (goList.ItemId < 0 || goList.ItemId >= this.m_nDataCount)
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);
			// Each entry needs "map_id" and an "enable" value that bool.Parse accepts, such as
			// "True"; row clicks come back as the row's index into m_jsData.
			JsonData jsStage = this.m_jsData[goList.ItemId];
			((UnderWorldListItem)goList).SetData(jsStage["map_id"].ToString(), this.m_nMode, bool.Parse(jsStage["enable"].ToString()));
			((UnderWorldListItem)goList).SetSelectionCallBack(new Action<int>(this.OnSelectStage));
			HudInput[] arrHudInput = goList.GetComponentsInChildren<HudInput>();
			if (arrHudInput != null)
			{
				foreach (HudInput hudInput in arrHudInput)
				{
					// Every button in the row is given the list's m_Drag.
					hudInput.m_Drag = this.m_Drag;
				}
			}
		}
	}

	private void OnSelectStage(int nIdx)
	{
		JsonData jsStage = this.m_jsData[nIdx];
		string strMapId = jsStage["map_id"].ToString();
		// The map id is passed to HeroDataBase.CalZoneIDMapIDStageIDFromMapID before the selection
		// callback, so the callback sees its result.
		HeroDataBase.CalZoneIDMapIDStageIDFromMapID(int.Parse(strMapId));
		if (this.m_acCBOnStageSelect != null)
		{
			this.m_acCBOnStageSelect();
		}
	}

	public override GameObject GetListItem()
	{
		return UnityEngine.Object.Instantiate<GameObject>((GameObject)Resources.Load("UI/underworld/UnderWorldBar"));
	}

	public void EndDialog()
	{
		if (this.m_acCBOnClose != null)
		{
			this.m_acCBOnClose();
		}
		// Clearing m_bInit stops the per-frame ready message.
		this.m_bInit = false;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void dlgReady()
	{
		// Needs InitData first, because m_jsData supplies the row count here.
		this.m_nDataCount = this.m_jsData.Count;
		this.m_nNumColInRow = 1;
		this.m_fOffsetY = 0f;
		this.InitItem(true);
		this.m_bInit = true;
	}

	private JsonData m_jsData;

	private DateTime m_refreshDate;

	private int m_nMode;

	internal Action m_acCBOnStageSelect;

	internal Action m_acCBOnClose;

	private Color clNormalColor = new Color(1f, 0.69411767f, 0.36862746f, 1f);

	private TypogenicText m_TextTimeOut;

	private bool m_bInit;
}
