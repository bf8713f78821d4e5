/*
 * Runs the arena ranking dialog with two independent tab groups: weekly or championship in
 * m_nType, and individual or guild in m_nGroupType. dlgReady asks for the individual ranking, and
 * every tab change in Update sends ArenaRank or GuildArenaRank depending on the group tab.
 * CBGetRankDone keeps the arena_rank or guild_rank block in m_jsRank, sets the row count from its
 * weekly_rank or legen_rank list and fills the player's own summary. Rows are created from one of
 * four prefabs. UpdateListItem binds them by reading m_jsRank directly with each row's ItemId.
 */
using UnityEngine;
using LitJson;
using System;
using Facebook.MiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;

public class ArenaRankBox : GameListView {

	public ArenaRankBox ()
	{
	}

	protected override void SubStart () {
		if (!ABLoader.IsReady())
		{
			return;
		}

		m_btBack = transform.Find("DLG/bt_close").GetComponent<HudInput>();
		m_btType = new HudInput[2];
		m_btType[0] = transform.Find("DLG/bt_weekly").GetComponent<HudInput>();
		m_btType[1] = transform.Find("DLG/bt_championship").GetComponent<HudInput>();

		m_btGroupType = new HudInput[2];
		m_btGroupType[0] = transform.Find("DLG/bt_individual").GetComponent<HudInput>();
		m_btGroupType[1] = transform.Find("DLG/bt_guild").GetComponent<HudInput>();

		UpdateButtonType();
	}

	public override void UpdateListItem(GameListItem goList)
	{
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
			return;
		}
		
		goList.gameObject.SetActive(true);
		
		// The four branches pair a list (weekly_rank or legen_rank) with a row type; guild rows
		// get false for the weekly list and true for the championship list.
		if (m_nType == 0)
		{
			if (m_nGroupType == 0){
				ArenaRankBar agg =  goList.GetComponent<ArenaRankBar>();

				JsonData js = m_jsRank["weekly_rank"];

				// ArenaRankBar.Init recomputes the displayed rank from the record's rank field, so
				// the index passed here does not decide it.
				agg.Init(js[agg.ItemId], agg.ItemId);
				agg.SetAcceptCallBack(CBAcceptItem);
			}
			else
			{
				ArenaRankGuildBar agg =  goList.GetComponent<ArenaRankGuildBar>();

				JsonData js = m_jsRank["weekly_rank"];

				agg.Init(js[agg.ItemId], agg.ItemId,false);

				agg.SetAcceptCallBack(CBAcceptItem);
			}
		}
		else
		{
			if (m_nGroupType == 0)
			{
				ArenaRankBar agg =  goList.GetComponent<ArenaRankBar>();

				JsonData js = m_jsRank["legen_rank"];

				agg.Init(js[agg.ItemId], agg.ItemId);
				agg.SetAcceptCallBack(CBAcceptItem);
			}
			else
			{
				ArenaRankGuildBar agg =  goList.GetComponent<ArenaRankGuildBar>();

				JsonData js = m_jsRank["legen_rank"];

				agg.Init(js[agg.ItemId], agg.ItemId,true);

				agg.SetAcceptCallBack(CBAcceptItem);
			}
		}		
	}

	public override GameObject GetListItem()
	{
		GameObject go;
		
		// The prefab must carry the bar type that UpdateListItem fetches for the same m_nType and
		// m_nGroupType.
		if (m_nType == 0)
		{
			if (m_nGroupType == 0)
			{
				Debug.Log("show ArenaRankBarWeek individual");
				go = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaRankBarWeek"));
			}
			else{
				Debug.Log("show ArenaRankBarWeek guild");
				go = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaRankGuildBarWeek"));
			}
		}
		else
		{
			if (m_nGroupType == 0)
			{
				Debug.Log("show ArenaRankBarLegend individual");
				go = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaRankBarLegend"));
			}
			else
			{
				Debug.Log("show ArenaRankBarLegend guild");
				go = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaRankGuildBarLegend"));
			}
		}
		
		return go;
	}

	void UpdateButtonType()
	{
		for (int i=0;i<m_btType.Length;i++)
		{
			if (m_nType == i)
			{
				GameUtil.UpdateBtnSelected(m_btType[i], Color.white);
			}
			else
			{
				// Unselected buttons are tinted 60% grey with alpha 0.6, and the selected one is
				// white.
				GameUtil.UpdateBtnSelected(m_btType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
			}
		}

		for (int i=0;i<m_btGroupType.Length;i++)
		{
			if (m_nGroupType == i)
			{
				GameUtil.UpdateBtnSelected(m_btGroupType[i], Color.white);
			}
			else
			{
				GameUtil.UpdateBtnSelected(m_btGroupType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (!ABLoader.IsReady())
		{
			return;
		}

		if (CallService.Use(this).IsLoading())
		{
			for (int i=0;i<m_btType.Length;i++)
			{
				m_btType[i].ClearBtn();
			}
			return;
		}

		if (m_btBack.Up)
		{
			
			GetComponent<Animator>().Play("dialogOut");
		}

		// Group tabs are checked before type tabs. Each change requests the ranking for the
		// current group again, because the type only picks which list of that reply is shown.
		for (int i=0;i<m_btGroupType.Length;i++)
		{
			if (m_btGroupType[i].Up && m_nGroupType != i)
			{
				m_nGroupType = i;
				UpdateButtonType();

				if (m_nGroupType == 0)
				{
					CallService.Use(this).ArenaRank(CBGetRankDone);					
				}
				else
				{
					CallService.Use(this).GuildArenaRank(CBGetRankDone);					
				}
			}

			m_btGroupType[i].ClearBtn();
		}

		for (int i=0;i<m_btType.Length;i++)
		{
			if (m_btType[i].Up && m_nType != i)
			{
				m_nType = i;
				UpdateButtonType();

				if (m_nGroupType == 0)
				{
					CallService.Use(this).ArenaRank(CBGetRankDone);					
				}
				else
				{
					CallService.Use(this).GuildArenaRank(CBGetRankDone);					
				}
			}

			m_btType[i].ClearBtn();
		}


		m_btBack.ClearBtn();
	} // function Update

	/// <summary>
	/// Both rank requests share this callback; the value of m_nGroupType when the reply arrives
	/// decides whether arena_rank or guild_rank is read.
	/// </summary>
	void CBGetRankDone(bool bAccess, string result)
	{
		if (bAccess)
		{
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData jstest = LitJson.JsonMapper.ToObject(reader);
			if (jstest["status"].ToString() == "1")
			{
				LitJson.JsonData jsData = jstest["data"];
			    GamePlay.data.UpdateGameSave(jsData, true);			

				if (m_nGroupType == 0)
				{
					m_jsRank = jsData["arena_rank"];
				}
				else if (m_nGroupType == 1)
				{
					m_jsRank = jsData["guild_rank"];
				}
				
				if (m_nType == 0)
				{
					UpdateItemSlot_Weekly();		
				}

				if (m_nType == 1)
				{
					UpdateItemSlot_Legend();		
				}

				UpdateYourRank();
			}
		}
		else
		{
			// text error
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"),null, "UI_12");
		}
	}

	void UpdateYourRank()
	{
		JsonData jsArenaRank;
		// The summary comes from your_rank in the weekly tab and from your_legen_rank in the
		// championship tab.
		if (m_nType == 0)
		{
			jsArenaRank = m_jsRank["your_rank"];

		}
		else
		{
			jsArenaRank = m_jsRank["your_legen_rank"];
		}

        TypogenicText text_scorepoint = transform.Find("DLG/player_info/text_scorepoint").GetComponent<TypogenicText>();
        TypogenicText text_level = transform.Find("DLG/player_info/text_level").GetComponent<TypogenicText>();
        TypogenicText text_rank = transform.Find("DLG/player_info/text_rank").GetComponent<TypogenicText>();
		TextMesh text_name = transform.Find("DLG/player_info/text_name").GetComponent<TextMesh>();
		GameObject go_score = transform.Find("DLG/player_info/text_score").gameObject;
		GameObject go_border = transform.Find("DLG/player_info/scorepoint_border").gameObject;

		if (m_nGroupType == 0){
			text_name.text = jsArenaRank["display_name"].ToString();
		    text_level.Text = GameUtil.TEXT("arena_rank_level", jsArenaRank["lv"].ToString());

		    // A rating of 0 or less shows "-", and a rating of 12 shows "12".
		    int rith = int.Parse(jsArenaRank["your_rating"].ToString());
		    if (rith > 0)
		    {
		    	text_rank.Text = rith.ToString();
		    }
		    else
		    {
		    	text_rank.Text = "-";
		    }

		    // For individual rankings the score block appears only in the championship tab.
		    if (m_nType == 0)
		    {
		    	go_score.SetActive(false);
		        go_border.SetActive(false);
				text_scorepoint.gameObject.SetActive(false);
		    }
		    else
		    {
		    	go_score.SetActive(true);
		        go_border.SetActive(true);
				text_scorepoint.gameObject.SetActive(true);
				text_scorepoint.Text = jsArenaRank["arena_score"].ToString();
		    }
		}
		else if (m_nGroupType == 1){
			text_name.text = jsArenaRank["guild_name"].ToString();
		    text_level.Text = GameUtil.TEXT("arena_rank_level", jsArenaRank["level"].ToString());

		    int rith = int.Parse(jsArenaRank["rank"].ToString());
		    if (rith > 0)
		    {
		    	text_rank.Text = rith.ToString();
		    }
		    else
		    {
		    	text_rank.Text = "-";
		    }

			go_score.SetActive(true);
			go_border.SetActive(true);
			text_scorepoint.gameObject.SetActive(true);

			// Guild summaries always show a score: weekly_score in the weekly tab and season_score
			// otherwise.
			if (m_nType == 0)
			{
				text_scorepoint.Text = jsArenaRank["weekly_score"].ToString();
			}
			else
			{
				text_scorepoint.Text = jsArenaRank["season_score"].ToString();
			}
		}
		
	}

	public void UpdateItemSlot_Weekly()
	{
		// m_jsData is not set here because rows read m_jsRank in UpdateListItem, so m_jsRank must
		// be stored before this runs.
		JsonData jsWeekly = m_jsRank["weekly_rank"];

		m_nDataCount =  jsWeekly.Count;
		
		m_nNumColInRow = 1;
		m_fOffsetY = 0.1f;
		// SetStart is called before InitItem rebuilds the rows for the new count.
		m_Drag.SetStart();
		InitItem(true);
	}

	public void UpdateItemSlot_Legend()
	{
		JsonData jsLegen = m_jsRank["legen_rank"];
		
		m_nDataCount =  jsLegen.Count;
		
		m_nNumColInRow = 1;
		m_fOffsetY = 0.1f;
		m_Drag.SetStart();
		InitItem(true);
	}

	public void SetCloseCB(Action ac)
	{
		m_acClose = ac;
	}

  	private void CBAcceptItem() {
    
  	}

	public void EndDialog () {		
		Destroy(gameObject);
		
		if (m_acClose != null)
			m_acClose();
	}
	
	public void dlgReady () {
		// The first request uses ArenaRank, the same call Update uses for the individual group.
		CallService.Use(this).ArenaRank(CBGetRankDone);
	}
}
