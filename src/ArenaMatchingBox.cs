/*
 * Shows the arena dialog with two tabs: rival teams to match against, and the player's arena
 * history. Both tabs fill one scrolling list from the server. dlgReady builds the tab buttons,
 * sends the first request and sets m_bReady. Update then handles the close, tab and refresh
 * buttons, and each server reply passes through CBGetMatchingDone or CBGetHistoryDone into an
 * UpdateItemSlot method, which rebuilds the list. Refresh is locked by a countdown kept in static
 * fields, so every instance of the dialog shares that state.
 */
using UnityEngine;
using System;
using LitJson;

/*************************************************************************************************************************************
class ArenaMatchingBox
***************************************************************************************************************************************/
public class ArenaMatchingBox : GameListView
{
  /// <summary>
  /// Set through SetCloseCB and invoked by EndDialog after the dialog object is destroyed.
  /// </summary>
  private Action	m_acClose;
  private HudInput	m_btBack;
  private HudInput	m_btRefresh;
  private HudInput	m_btMessage;
  private HudInput[]	m_btType;
  
  /// <summary>
  /// Holds the whole gameplay_data object from the last matching reply; only its rival_team array
  /// is listed.
  /// </summary>
  private JsonData	m_jsMatching;
  private JsonData	m_jsArenaHistory;
  /// <summary>
  /// The array the list rows currently read from, either the rival_team array or the history array,
  /// indexed by each row's ItemId.
  /// </summary>
  private JsonData	m_jsData;
  /// <summary>
  /// Chooses the row prefab in GetListItem, the bar component in UpdateListItem and the request
  /// that is sent, so all three must agree for the rows to bind.
  /// </summary>
  private int		m_nType = 0;	//0 matching , 1 arena history

  private float		s_fRefreshTime = 15.0f;
  /// <summary>
  /// The countdown fields are static, so they outlive this dialog; when a new dialog opens,
  /// SubStart reads s_bStartCountDown and keeps refresh greyed out.
  /// </summary>
  public static DateTime s_tsRefreshTime = TimeZoneInfo.ConvertTimeToUtc (DateTime.Now);
  public static bool s_bCountDownend = false;
  public static bool s_bStartCountDown = false;

  /// <summary>
  /// Only dlgReady sets this. Update does nothing until then, because m_btType is null before
  /// dlgReady builds it.
  /// </summary>
  private	bool	m_bReady = false;
  private TaunBoxMessageSelector m_tauntBox = null;
  private TypogenicText m_textTauntUse;

	internal int m_nYourCurrentRank;

  protected override void SubStart()
  {
    if (!ABLoader.IsReady())
      return;

    m_btBack 	 = this.transform.Find("DLG/bt_close").GetComponent<HudInput>();
    m_btMessage  = this.transform.Find("DLG/bt_message").GetComponent<HudInput>();
    m_btRefresh  = this.transform.Find("DLG/bt_refresh").GetComponent<HudInput>();

    // A countdown started in an earlier dialog keeps the refresh button grey and disabled here
    // until Update sees s_bCountDownend.
    if(s_bStartCountDown)
    {
      GameUtil.UpdateBtnSelected(m_btRefresh, Color.gray);
      m_btRefresh.m_bEnable =  false;
    }

    m_textTauntUse = this.transform.Find("DLG/bt_message/text_taunt").GetComponent<TypogenicText>();

    m_btMessage.SetMouseUpCallback	(OnMessageClick);
    m_btRefresh.SetMouseUpCallback	(OnRefreshClick);

//	YourBattleInfo
	new YourBattleInfo(this.transform.Find("DLG/YourBattleInfo"), GamePlay.GetTeam(9), this.m_nYourCurrentRank);

    // Fills the taunt label from the player's saved taunt when the dialog opens.
    ShowCurrentMessage();
  }

  public override void UpdateListItem(GameListItem goList)
  {
    // Rows past the data end are hidden; with 5 rivals, rows with ItemId 5 and above are switched
    // off.
    if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
    {
      goList.gameObject.SetActive(false);
      return;
    }

    goList.gameObject.SetActive(true);
    // Rows are reused, so every button inside is re-enabled before the row is bound to new data.
    HudInput[] btItem = goList.GetComponentsInChildren<HudInput>();
    if (btItem != null)
      foreach (HudInput bt in btItem)
      {
	bt.m_bEnable = true;
      }

    if (m_nType == 0) //matching
    {
      ArenaMatchingBar item = goList.GetComponent<ArenaMatchingBar>();
      item.Init(m_jsData[item.ItemId]);
      item.SetAcceptCallBack (CBAcceptItem);
    }
    else	//history
    {
      ArenaHistoryBar item = goList.GetComponent<ArenaHistoryBar>();
      item.Init(m_jsData[item.ItemId], 1);
    }
  }

  public override GameObject GetListItem()
  {
    GameObject obBar;
    if (m_nType == 0) //matching
    {
      obBar = Instantiate(Resources.Load("UI/arena/ArenaMatchingBar") as GameObject);
    }
    else	//history
    {
      obBar = Instantiate(Resources.Load("UI/arena/ArenaHistoryBar") as GameObject);
    }

    return obBar;
  }


  //====================
  //=
  //= private function
  //=
  //====================
  private void UpdateButtonType()
  {
    // Index 0 is the matching tab and index 1 the history tab; the active one is drawn white and
    // the other grey.
    for (int i = 0; i < m_btType.Length; i++)
    {
      if (m_nType == i)
      {
	GameUtil.UpdateBtnSelected(m_btType[i], Color.white);
      }
      else
      {
	GameUtil.UpdateBtnSelected(m_btType[i], Color.gray);
      }
    }
  }

  private void Update()
  {
    if (!ABLoader.IsReady() || !m_bReady)
      return;

    // While a request is in flight, tab presses are cleared and dropped, so no second request
    // starts before the reply arrives.
    if (CallService.Use(this).IsLoading())
    {
      for (int i = 0; i < m_btType.Length; i++)
      {
	m_btType[i].ClearBtn();
      }
      return;
    }

    if (m_btBack.Up) GetComponent<Animator>().Play("dialogOut");

    for (int i = 0; i < m_btType.Length; i++)
    {
      // Pressing the tab that is already active does nothing, and the button is still cleared.
      if (m_btType[i].Up && m_nType != i)
      {
	m_nType = i;
	UpdateButtonType();
	if (m_nType == 0) //matching
	{
	  CallService.Use(this).Matching(CBGetMatchingDone);
	}
	else //history
	{
	  CallService.Use(this).ArenaHistory(CBGetHistoryDone);
	}
      }
      m_btType[i].ClearBtn();
    }

    m_btBack.ClearBtn();

    // Once the countdown reports its end, the shared timer flags are reset and refresh is enabled
    // and drawn white again.
    if (s_bCountDownend )
    {
      ResetRefreshTimer ();
      m_btRefresh.m_bEnable = true;
      GameUtil.UpdateBtnSelected (m_btRefresh, Color.white);

    }
  }

  void CBGetMatchingDone(bool bAccess, string result)
  {
    if(bAccess)
    {
      JsonReader reader = new JsonReader(result);
      JsonData jsdata = JsonMapper.ToObject(reader);
      // Only a reply whose status is "1" updates the list; any other status is ignored without a
      // message.
      if(jsdata["status"].ToString() == "1")
      {
	//success
	JsonData data = jsdata["data"];
	m_jsMatching = data["gameplay_data"];
	UpdateItemSlot_Matching();
      }
    }
    else
    {
      GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null , "UI_12");
    }
  }

  void CBGetHistoryDone(bool bAccess, string result)
  {
    if(bAccess)
    {
      JsonReader reader = new JsonReader(result);
      JsonData jsdata = JsonMapper.ToObject(reader);
      if(jsdata["status"].ToString() == "1")
      {
	//success
	JsonData data = jsdata["data"];
	// The history reply also updates the saved game data before its arena_history array is listed.
	GamePlay.data.UpdateGameSave(data, true);
	m_jsArenaHistory = data["arena_history"];
	UpdateItemSlot_History();
      }
    }
    else
    {
      GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null , "UI_12");
    }
  }
	
	public void UpdateItemSlot_Matching()
  {
    // The matching list shows the rival_team array from the stored gameplay_data.
    m_jsData = m_jsMatching["rival_team"];
    m_nDataCount = m_jsData.Count;
    m_nNumColInRow = 1;
    m_fOffsetY = 0.01f;
    
    InitItem(true);
  }
  
  public void UpdateItemSlot_History()
  {
    m_jsData = m_jsArenaHistory;
    m_nDataCount = m_jsData.Count;
    m_nNumColInRow = 1;
    m_fOffsetY = 0.01f;
    
    InitItem(true);
  }
  
  //=====================
  //=
  //= public function
  //=
  //=====================
  public void SetCloseCB(Action ac)
  {
    m_acClose	= ac;
  }
  
  private void CBAcceptItem()
  {
  }
  
  /// <summary>
  /// The object is destroyed first, and then the close callback runs if one was set.
  /// </summary>
  public void EndDialog()
  {
    Destroy(gameObject);
    if (m_acClose != null) m_acClose();
  }
  
  /// <summary>
  /// Must run before Update does anything: it finds the two tab buttons, requests data for the
  /// current tab, then marks the dialog ready.
  /// </summary>
  public void dlgReady()
  {
    m_btType 	 = new HudInput[2];
    m_btType[0]	 = this.transform.Find("DLG/bt_match"	).GetComponent<HudInput>();
    m_btType[1]	 = this.transform.Find("DLG/bt_history"	).GetComponent<HudInput>();
    
    if (m_nType == 0) //matching
    {
      CallService.Use(this).Matching(CBGetMatchingDone);
    }
    else	//history
    {
      CallService.Use(this).ArenaHistory(CBGetHistoryDone);
    }
    
    UpdateButtonType();
    m_bReady = true;

  }

  void OnMessageClick(GameObject go)
  {
    // List dragging is turned off while the taunt selector is open and turned back on in
    // OnTauntSelectorClose.
    m_Drag.bProcess = false;

    GameObject goPrefab = Instantiate(Resources.Load("UI/arena/TauntMessageSelectorBox") as GameObject);
    m_tauntBox = goPrefab.GetComponent <TaunBoxMessageSelector>();
    m_tauntBox.m_acOnClose = OnTauntSelectorClose;
  }

  void OnRefreshClick(GameObject go)
  {
    // Refreshes the current tab, then locks the button and starts the shared countdown.
    if (m_nType == 0) //matching
    {
      CallService.Use(this).Matching(CBGetMatchingDone);
    }
    else	//history
    {
      CallService.Use(this).ArenaHistory(CBGetHistoryDone);
    }
    GameUtil.UpdateBtnSelected (m_btRefresh, Color.gray);
    m_btRefresh.m_bEnable = false;
    StartCountDownRefreshTimer();

  }


  void OnTauntSelectorClose(int nSelect)
  {
    m_Drag.bProcess = true;
    ShowCurrentMessage ();
  }

  void ShowCurrentMessage()
  {
    string strUse = GamePlay.data.Player.OffenceTaunt;
    // Taunts longer than 15 characters are cut. A 20-character taunt keeps its first 15 characters
    // plus ". . .", and the result is uppercased.
    if(strUse.Length > 15)
    {
      strUse = strUse.Substring (0, 15);
      strUse = strUse + ". . .";
    }
    m_textTauntUse.Text = strUse.ToUpper();
  }


  public void StartCountDownRefreshTimer()
  {
    // The deadline is the current UTC time plus s_fRefreshTime, which is 15 seconds.
    s_tsRefreshTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).AddSeconds(s_fRefreshTime);
    s_bStartCountDown = true;
  }
  public void ResetRefreshTimer(){
    s_bCountDownend = false;
    s_bStartCountDown = false;
    // Clears both flags and moves the stored deadline back by s_fRefreshTime.
    s_tsRefreshTime = s_tsRefreshTime.AddSeconds(-s_fRefreshTime);
  }

	/// <summary>
	/// Writes the given rank and the team slot's battle power into the text_rank and
	/// text_battle_power labels under the given transform; the constructor does all the work.
	/// </summary>
	class YourBattleInfo
	{
		private Transform m_tf;
		
		public YourBattleInfo(Transform tf, TeamSlot tslot, int nRank)
		{
			m_tf = tf;
			
			TypogenicText textRank 		 = m_tf.Find("text_rank"	).GetComponent<TypogenicText>();
			TypogenicText textBattlePower = m_tf.Find("text_battle_power").GetComponent<TypogenicText>();
			
			textRank.Text 		= string.Empty + nRank;
			textBattlePower.Text 	= string.Empty + tslot.GetBattlePower();
		}
			
	}
}
