/*
 * Runs the arena dialog that lists either rival teams to fight or past arena results, chosen by
 * two tab buttons. dlgReady builds the tab buttons, requests the data for the current tab and sets
 * m_bReady, which Update waits for before reading input. Changing tab sends a Matching or
 * ArenaHistory request. The callbacks store the reply's list in m_jsData and m_nDataCount and call
 * InitItem, and the base list view then binds each row through UpdateListItem. A taunt button
 * opens a selector box and refreshes the shown taunt when that box closes.
 */
using UnityEngine;
using LitJson;
using System;
using Facebook.MiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;

public class ArenaMatchingBox : GameListView {

	JsonData m_jsMatching;
	JsonData m_jsArenaHistory;
	TaunBoxMessageSelector m_tauntBox;

	TypogenicText m_textTauntUse;
	public ArenaMatchingBox ()
	{
	}

	protected override void SubStart () {
		if (!ABLoader.IsReady())
		{
			return;
		}

		m_btBack = transform.Find("DLG/bt_close").GetComponent<HudInput>();
		m_btMessage = transform.Find("DLG/bt_message").GetComponent<HudInput>();
		m_textTauntUse = transform.Find("DLG/bt_message/text_taunt").GetComponent<TypogenicText>();

		m_btMessage.SetMouseUpCallback(OnMessageClick);

		new YourBattleInfo(transform.Find("DLG/YourBattleInfo"), GamePlay.GetTeam(9), m_nYourCurrentRank);
		ShowCurrentMessage();
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// Rows whose ItemId falls outside the loaded data are hidden rather than bound; with 3
		// rivals, ids 3 and up stay inactive.
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
			return;
		}
		
		goList.gameObject.SetActive(true);
		
		HudInput[] hudAll = goList.GetComponentsInChildren<HudInput>();
		
		if (hudAll != null)
		{
			foreach(HudInput hud in hudAll)
			{
				hud.m_bEnable = true;
			}
		}
		
		// An m_nType of 0 binds ArenaMatchingBar rows and any other value binds ArenaHistoryBar
		// rows, matching the prefab that GetListItem chose.
		if (m_nType == 0)
		{
			ArenaMatchingBar agg =  goList.GetComponent<ArenaMatchingBar>();
			agg.Init(m_jsData[agg.ItemId]);	
			agg.SetAcceptCallBack(CBAcceptItem);
		}
		else
		{
			ArenaHistoryBar agg =  goList.GetComponent<ArenaHistoryBar>();
			agg.Init(m_jsData[agg.ItemId], 1);
		}
	}

	public override GameObject GetListItem()
	{
		GameObject go;
		
		if (m_nType == 0)
		{
			go = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaMatchingBar"));
		}
		else
		{
			go = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaHistoryBar"));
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
				GameUtil.UpdateBtnSelected(m_btType[i], Color.grey);
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (!ABLoader.IsReady() || !m_bReady)
		{
			return;
		}

		// While a request is pending, tab presses are cleared without effect, so no second request
		// starts.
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

		for (int i=0;i<m_btType.Length;i++)
		{
			// Pressing the tab that is already selected does nothing; only a change of tab sends a
			// new request.
			if (m_btType[i].Up && m_nType != i)
			{
				m_nType = i;
				UpdateButtonType();


				if (m_nType == 0)
				{
					CallService.Use(this).Matching(CBGetMatchingDone);					
				}
				else
				{
					CallService.Use(this).ArenaHistory(CBGetHistoryDone);					
				}
			}

			m_btType[i].ClearBtn();
		}


		m_btBack.ClearBtn();
	} // function Update

	void CBGetMatchingDone(bool bAccess, string result)
	{
		if (bAccess)
		{
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData jstest = LitJson.JsonMapper.ToObject(reader);
			if (jstest["status"].ToString() == "1")
			{
				LitJson.JsonData jsData = jstest["data"];
				m_jsMatching = jsData["gameplay_data"];
				
				UpdateItemSlot_Matching();		
			}
		}
		else
		{
			// text error
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"),null, "UI_12");
		}
	}

	void CBGetHistoryDone(bool bAccess, string result)
	{
		if (bAccess)
		{
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData jstest = LitJson.JsonMapper.ToObject(reader);
			if (jstest["status"].ToString() == "1")
			{
				LitJson.JsonData jsData = jstest["data"];
			    // Unlike the matching reply, the history reply also refreshes the saved game data.
			    GamePlay.data.UpdateGameSave(jsData, true);			

				m_jsArenaHistory = jsData["arena_history"];
				
				UpdateItemSlot_History();		
			}
		}
		else
		{
			// text error
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"),null, "UI_12");
		}
	}


	public void UpdateItemSlot_Matching()
	{
		// The rival list is the rival_team array inside gameplay_data, and each row later reads
		// its element by ItemId.
		m_jsData = m_jsMatching["rival_team"];
		m_nDataCount =  m_jsData.Count;
		
		m_nNumColInRow = 1;
		m_fOffsetY = 0.01f;
				
		InitItem(true);
	}

	public void UpdateItemSlot_History()
	{
		m_jsData = m_jsArenaHistory;
		m_nDataCount =  m_jsData.Count;
		
		m_nNumColInRow = 1;
		m_fOffsetY = 0.01f;
				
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
		// init class values
		m_btType = new HudInput[2];
		
		m_btType[0] = transform.Find("DLG/bt_match").GetComponent<HudInput>();
		m_btType[1] = transform.Find("DLG/bt_history").GetComponent<HudInput>();


		if (m_nType == 0)
		{
			CallService.Use(this).Matching(CBGetMatchingDone);					
		}
		else
		{
			CallService.Use(this).ArenaHistory(CBGetHistoryDone);					
		}

		UpdateButtonType();
		  
		m_bReady = true;
	}

	void OnMessageClick(GameObject go)
	{
		// List dragging is paused while the taunt selector is open and resumed in
		// OnTauntSelectorClose.
		m_Drag.bProcess = false;
		GameObject newGo = (GameObject)Instantiate(Resources.Load("UI/arena/TauntMessageSelectorBox"));

		m_tauntBox = newGo.GetComponent<TaunBoxMessageSelector>();
		m_tauntBox.m_acOnClose = OnTauntSelectorClose;
	}

	void OnTauntSelectorClose(int nSelect)
	{
		m_Drag.bProcess = true;
		ShowCurrentMessage();
	}

	void ShowCurrentMessage()
	{
		string strTauntDesc = GamePlay.data.Player.OffenceTaunt;
		
		// Taunts longer than 15 characters are cut; a 20-character taunt shows its first 15
		// characters followed by ". . .", in upper case.
		if (strTauntDesc.Length > 15)
		{
			strTauntDesc = strTauntDesc.Substring(0, 15);
			strTauntDesc += ". . .";
		}

		m_textTauntUse.Text = strTauntDesc.ToUpper();
	}

	/// <summary>
	/// Fills the player's rank and team battle power once, when SubStart constructs it, and does
	/// not refresh them afterwards.
	/// </summary>
	class YourBattleInfo
	{
		Transform m_tf;

		public YourBattleInfo(Transform tf, TeamSlot tslot, int nRank)
		{
			m_tf = tf;

			TypogenicText text_rank = m_tf.Find("text_rank").GetComponent<TypogenicText>();
			TypogenicText text_battle_point = m_tf.Find("text_battle_power").GetComponent<TypogenicText>();

			text_rank.Text = string.Empty + nRank;
			text_battle_point.Text = string.Empty + tslot.GetBattlePower();
		}
	}
}
