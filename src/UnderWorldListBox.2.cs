/*
 * Runs a list dialog whose rows come from a JSON array. InitData stores the rows, the expiry time
 * and the mode, and dlgReady must follow it: it sets the row count and builds the items. After
 * that, Update refreshes the countdown text on every buffered row each frame, and on the header in
 * modes 1 and 2. While the dialog is initialized, Update also sends "underworld_box_ready" each
 * frame. Choosing a row passes its map id to HeroDataBase and then calls the stage callback.
 * EndDialog calls the close callback and destroys the dialog.
 */
using System;
using UnityEngine;
using LitJson;

public partial class UnderWorldListBox : GameListView 
{
	public UnderWorldListBox()
	{
		clNormalColor = new Color(1.0f,0.69411767f,0.36862746f,1.0f);
	}

	protected override void SubStart()
	{
		transform.Find("DLG/bt_close").GetComponent<HudInput>().SetMouseUpCallback(OnBtClick);
	}
	
	void Update()
	{
		CountTime();

		if(m_bInit == true)
		{
			StorySystem.SendGameMessage("underworld_box_ready");
		}
	}
	
	void OnBtClick(GameObject go)
	{
		if(go.name.Equals("bt_close"))
		{
			m_Drag.gameObject.SetActive(false);
			GetComponent<Animator>().Play("dialogOut");
		}
    }


    void CountTime()
	{
		// DateTime.Now is converted to UTC so it can be compared with m_refreshDate, which
		// InitData builds as UTC; the difference is in 100 ns ticks, which is the unit TimeSpan
		// expects.
		DateTime now = System.TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
		long nMsISec  = m_refreshDate.Ticks - now.Ticks;
		TimeSpan nTimeDiffFromExpire = new TimeSpan(nMsISec);
		
		Color cl = clNormalColor;

		string strTimeOut = string.Empty;
		// A negative remaining time shows the expired text in red instead of a countdown.
		if(nTimeDiffFromExpire.TotalMinutes < 0)
		{			
			if(nTimeDiffFromExpire.TotalMinutes <= 0)
				cl = Color.red;
			strTimeOut = GameUtil.TEXT("gift_box_expire");
		}
		else
		{			
			// Less than five minutes left turns the countdown red.
			if(nTimeDiffFromExpire.TotalMinutes < 5)
			{
				cl = Color.red;
			}
            // Hours come from TotalHours, so they keep counting past a day: 1 day, 2 h, 3 min and
            // 4 s shows as "26 : 03 : 04".
            strTimeOut += (int)nTimeDiffFromExpire.TotalHours + " : ";
            strTimeOut += nTimeDiffFromExpire.Minutes.ToString("00") + " : ";
            strTimeOut += nTimeDiffFromExpire.Seconds.ToString("00");
        }

		if(m_listItemBuffer != null)
		{
			// Each buffered row is cast to UnderWorldListItem, which is the type of row
			// GetListItem's prefab provides.
			for(int a=0;a<m_listItemBuffer.Count;a++)
			{
				((UnderWorldListItem)m_listItemBuffer[a]).SetTimeOut(strTimeOut,cl);
			}
		}

		if(strTimeOut != null)
		{
			// The header countdown is written only in the modes where InitData shows it.
			if(m_nMode == 1 || m_nMode == 2)
			{
				m_TextTimeOut.ColorBottomLeft = cl;
				m_TextTimeOut.Text = strTimeOut;
			}
		}
	}

	public void InitData(JsonData js,string strGateName,double expireDate,int nMode)
	{
		m_jsData = js;
		m_nMode = nMode;
		// expireDate is read as seconds since the Unix epoch in UTC; for example, 3600 gives one
		// hour after the epoch.
		DateTime date = new DateTime(1970, 1, 1,0,0,0, DateTimeKind.Utc);
		m_refreshDate = date.AddSeconds(expireDate);


		TypogenicText myText = transform.Find("DLG/haeder_bar/text").GetComponent<TypogenicText>();
		myText.Text = strGateName.ToUpper();

		// The countdown text is looked up in every mode because CountTime writes it whenever the
		// mode is 1 or 2.
		m_TextTimeOut = transform.Find("DLG/text_time/text_timecount").GetComponent<TypogenicText>();
		if(m_nMode == 0)
		{
			transform.Find("DLG/text_time").gameObject.SetActive(false);
		}
		else if(m_nMode == 1 || m_nMode == 2)
		{
			transform.Find("DLG/text_time").gameObject.SetActive(true);
		}
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// Pooled rows whose ItemId falls outside 0..m_nDataCount-1 are hidden rather than bound.
		if(goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);
			
			// Each JSON entry needs "map_id" and an "enable" value that bool.Parse accepts ("true"
			// or "false").
			JsonData js = m_jsData[goList.ItemId];		
			((UnderWorldListItem)goList).SetData(js["map_id"].ToString(),m_nMode,bool.Parse( js["enable"].ToString()));
			((UnderWorldListItem)goList).SetSelectionCallBack(OnSelectStage);

			HudInput[] hudGoList = goList.GetComponentsInChildren<HudInput>();

			if(hudGoList != null)
			{
				for(int i=0;i<hudGoList.Length;i++)
				{
					// Every button in the row gets the list's drag handler, so a press on a button
					// can still scroll the list.
					hudGoList[i].m_Drag = m_Drag;
				}
			}

		}
	}

	void OnSelectStage(int nIdx)
	{
		// nIdx is the row's ItemId, forwarded by the row's fight button.
		JsonData js = m_jsData[nIdx];
		string strMapId = js["map_id"].ToString();
		
		HeroDataBase.CalZoneIDMapIDStageIDFromMapID(int.Parse(strMapId));
		if(m_acCBOnStageSelect != null)
		{
			m_acCBOnStageSelect();		
		}
	}

	
	public override GameObject GetListItem()
	{
		GameObject goItem = GameObject.Instantiate((GameObject)Resources.Load("UI/underworld/UnderWorldBar")) as GameObject;
		return goItem;
	}

	public void EndDialog()
	{
		if(m_acCBOnClose != null)
		{
			m_acCBOnClose();		
		}

		// Clearing the flag stops Update from sending the ready message.
		m_bInit = false;
		Destroy(gameObject);
	}

	public void dlgReady()
	{
		// m_jsData must already be set by InitData; one column per row gives a single vertical
		// list.
		m_nDataCount = m_jsData.Count;
		m_nNumColInRow = 1;
		m_fOffsetY = 0.0f;
		InitItem(true);
		
		m_bInit = true;
	}
}
