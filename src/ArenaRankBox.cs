/*
 * Shows the arena ranking dialog. Two pairs of toggles pick a period (weekly or legend) and a
 * group (individual or guild). dlgReady requests the individual ranking. Update turns toggle
 * presses into new requests, choosing ArenaRank or GuildArenaRank by group. CBGetRankDone stores
 * the reply, fills the player's own rank panel and rebuilds the list for the current period. Row
 * prefabs and bar components are chosen from the same two indexes, so a list is valid only for the
 * pair it was built with.
 */
using UnityEngine;
using System;
using LitJson;

/*************************************************************************************************************************************
class ArenaRankBox
***************************************************************************************************************************************/
public class ArenaRankBox : GameListView
{
  private Action	m_acClose;
  private HudInput	m_btBack;
  private HudInput[]	m_btType;
  private HudInput[]	m_btGroupType;
  
  /// <summary>
  /// The ranking object from the last reply, taken from arena_rank or guild_rank by group. It holds
  /// both weekly_rank and legen_rank arrays and the player's own entries.
  /// </summary>
  private JsonData	m_jsRank;

  private	bool	bReady = false;

  /// <summary>
  /// Selects which array in m_jsRank is listed and which of the player's own entries is shown.
  /// </summary>
  private	int		m_nType = 0; // 0 weekly , 1 legend
  /// <summary>
  /// Selects the request, the reply key and whether rows use ArenaRankBar or ArenaRankGuildBar.
  /// </summary>
  private	int		m_nGroupType = 0; // 0 individual , 1 guild


  protected override void SubStart()
  {
    if (!ABLoader.IsReady())
      return;

    m_btBack = this.transform.Find("DLG/bt_close").GetComponent<HudInput>();
    m_btType 		= new HudInput[2];
    m_btType[0]	= this.transform.Find("DLG/bt_weekly").GetComponent<HudInput>();
    m_btType[1]	= this.transform.Find("DLG/bt_championship").GetComponent<HudInput>();
    
    m_btGroupType 		= new HudInput[2];
    m_btGroupType[0]	= this.transform.Find("DLG/bt_individual").GetComponent<HudInput>();
    m_btGroupType[1]	= this.transform.Find("DLG/bt_guild").GetComponent<HudInput>();
    
    UpdateButtonType();
  }

    public override void UpdateListItem(GameListItem goList)
  {
    // Rows whose ItemId falls past the data count are hidden instead of bound.
    if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
    {
      goList.gameObject.SetActive(false);
      return;
    }
    
    goList.gameObject.SetActive(true);

    if (m_nType == 0)
    {
      if (m_nGroupType == 0)
      {
        ArenaRankBar item = goList.GetComponent<ArenaRankBar>();

        JsonData jsWeeklyRank = m_jsRank["weekly_rank"];

        item.Init(jsWeeklyRank[item.ItemId], item.ItemId);
        item.SetAcceptCallBack (CBAcceptItem);
      }
      else
      {
        ArenaRankGuildBar item = goList.GetComponent<ArenaRankGuildBar>();

        JsonData jsWeeklyRank = m_jsRank["weekly_rank"];

        item.Init(jsWeeklyRank[item.ItemId], item.ItemId);
        item.SetAcceptCallBack (CBAcceptItem);

      }
    }
    else
    {
      if (m_nGroupType == 0)
      {
        ArenaRankBar item = goList.GetComponent<ArenaRankBar>();
        JsonData jsLegendRank = m_jsRank["legen_rank"];
        
        item.Init(jsLegendRank[item.ItemId], item.ItemId);
        item.SetAcceptCallBack (CBAcceptItem);
      }
      else
      {
        ArenaRankGuildBar item = goList.GetComponent<ArenaRankGuildBar>();
        JsonData jsLegendRank = m_jsRank["legen_rank"];
        
        // Only legend guild rows pass true, so they show season_score instead of weekly_score.
        item.Init(jsLegendRank[item.ItemId], item.ItemId, true);
        item.SetAcceptCallBack (CBAcceptItem);

      }
    }
  }
  
  public override GameObject GetListItem()
  {
    GameObject obBar;
    // The four prefabs match the four component choices in UpdateListItem for the same pair of
    // indexes.
    if (m_nType == 0) //weekly
    {
      if (m_nGroupType == 0)
      {
        Debug.Log("show ArenaRankBarWeek individual");
        obBar = Instantiate(Resources.Load("UI/arena/ArenaRankBarWeek") as GameObject);
      }
      else
      {
        Debug.Log("show ArenaRankBarWeek guild");
        obBar = Instantiate(Resources.Load("UI/arena/ArenaRankGuildBarWeek") as GameObject);
      }
    }
    else	//legend
    {
      if (m_nGroupType == 0)
      {
        Debug.Log("show ArenaRankBarLegend individual");
        obBar = Instantiate(Resources.Load("UI/arena/ArenaRankBarLegend") as GameObject);
      }
      else
      {
        Debug.Log("show ArenaRankBarLegend guild");
        obBar = Instantiate(Resources.Load("UI/arena/ArenaRankGuildBarLegend") as GameObject);

      }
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
    // Selected toggles are white; unselected ones are a translucent grey at 0.6 on every channel.
    for (int i = 0; i < m_btType.Length; i++)
    {
      if (m_nType == i)
      {
	GameUtil.UpdateBtnSelected(m_btType[i], Color.white);
      }
      else
      {
	GameUtil.UpdateBtnSelected(m_btType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f ) );
      }
    }

    for (int i = 0; i < m_btGroupType.Length; i++)
    {
          if (m_nGroupType == i)
          {
                GameUtil.UpdateBtnSelected(m_btGroupType[i], Color.white);
          }
          else
          {
                GameUtil.UpdateBtnSelected(m_btGroupType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f ) );
          }
    }
  }

  private void Update()
  {
    if (!ABLoader.IsReady())
      return;

    // While a request is loading, period presses are cleared and dropped.
    if (CallService.Use(this).IsLoading())
    {
      for (int i = 0; i < m_btType.Length; i++)
      {
	m_btType[i].ClearBtn();
      }
      return;
    }

    if (m_btBack.Up) GetComponent<Animator>().Play("dialogOut");

    for (int i = 0; i < m_btGroupType.Length; i++)
    {
      // Changing group fetches a different ranking, because individual and guild data come from
      // separate requests.
      if (m_btGroupType[i].Up && m_nGroupType != i )
      {
        m_nGroupType = i;
        UpdateButtonType();

        if(m_nGroupType == 0)
          CallService.Use (this).ArenaRank (CBGetRankDone);
        else
          CallService.Use(this).GuildArenaRank(CBGetRankDone);
      }
      m_btGroupType[i].ClearBtn();
    }
    for (int i = 0; i < m_btType.Length; i++)
    {
      if (m_btType[i].Up && m_nType != i )
      {
	m_nType = i;
	UpdateButtonType();

	// Changing period re-requests the ranking for the current group; the reply holds both period
	// arrays and m_nType picks one.
	if(m_nGroupType == 0)
	  CallService.Use (this).ArenaRank (CBGetRankDone);
	else
	  CallService.Use(this).GuildArenaRank(CBGetRankDone);
      }
      m_btType[i].ClearBtn();
    }
    m_btBack.ClearBtn();

  }

  void CBGetRankDone(bool bAccess, string result)
  {
    if(bAccess){
      JsonReader reader = new JsonReader(result);
      JsonData jsdata = JsonMapper.ToObject(reader);
      if(jsdata["status"].ToString() == "1"){
	//success
	JsonData data = jsdata["data"];

	GamePlay.data.UpdateGameSave(data, true);

    // The key is chosen by the group in effect when the reply arrives.
    if (m_nGroupType == 0)
    {
         m_jsRank = data["arena_rank"];
    }
    else if (m_nGroupType == 1)
    {
         m_jsRank = data["guild_rank"];
    }


    // The own-rank panel is filled before the list, and only the list for the current period is
    // rebuilt.
    UpdateYourRank();
    if (m_nType == 0)
       UpdateItemSlot_Weekly();
    if (m_nType == 1)
       UpdateItemSlot_Legend();
    
      }
    }else{
      GameUtil.ShowMessageBox(
	GameUtil.TEXT("ERROR"),
	GameUtil.TEXT("alert_access_server_fail"),
	null ,
	"UI_12"
	);
    }
  }

  void UpdateYourRank()
  {
    JsonData data;
    
    // Individual replies keep the player's own entry under your_rank for weekly and
    // your_legen_rank for legend. Guild replies use the same keys.
    if (m_nType == 0)
      data = m_jsRank["your_rank"];
    else
      data = m_jsRank["your_legen_rank"];
    
    TypogenicText txtScore = this.transform.Find("DLG/player_info/text_scorepoint").GetComponent<TypogenicText>();
    TypogenicText txtLevel = this.transform.Find("DLG/player_info/text_level").GetComponent<TypogenicText>();
    TypogenicText txtRank = this.transform.Find("DLG/player_info/text_rank").GetComponent<TypogenicText>();
    TextMesh txtName = this.transform.Find("DLG/player_info/text_name").GetComponent<TextMesh>();

#region WeeklyRank Show Score

    GameObject goTxtScore = this.transform.Find("DLG/player_info/text_score").gameObject;
    GameObject goScoreBorder = this.transform.Find("DLG/player_info/scorepoint_border").gameObject;
    
#endregion


    if (m_nGroupType == 0)
    {
          txtName.text = data["display_name"].ToString();
          txtLevel.Text = GameUtil.TEXT("arena_rank_level",data["lv"].ToString()) ;
          int yourRank = int.Parse(data["your_rating"].ToString());
          // A rating or rank of zero or less is shown as "-".
          if( yourRank > 0)
            txtRank.Text = yourRank.ToString() ;
          else
            txtRank.Text = "-" ;
          
          // Individual weekly hides all three score widgets; individual legend shows them with
          // arena_score.
          if (m_nType == 0 ) //weekly
          {
                goTxtScore.SetActive (false);
                goScoreBorder.SetActive(false);
                txtScore.gameObject.SetActive(false);
          }
          else
          {
                goTxtScore.SetActive (true);
                goScoreBorder.SetActive(true);
                txtScore.gameObject.SetActive(true);
                txtScore.Text = data["arena_score"].ToString();

          }
    }
    else if (m_nGroupType == 1)
    {
          txtName.text = data["guild_name"].ToString();
          txtLevel.Text = GameUtil.TEXT("arena_rank_level",data["level"].ToString()) ;
          int yourRank = int.Parse(data["rank"].ToString());
          if( yourRank > 0)
            txtRank.Text = yourRank.ToString() ;
          else
            txtRank.Text = "-" ;

          // Guild mode always shows the score: weekly_score for the weekly period and season_score
          // for legend.
          goTxtScore.SetActive (true);
          goScoreBorder.SetActive(true);
          txtScore.gameObject.SetActive(true);
          if ( m_nType == 0)
          {
                txtScore.Text = data["weekly_score"].ToString();
          }
          else
          {
                txtScore.Text = data["season_score"].ToString();


          }
    }
  }

  public void UpdateItemSlot_Weekly()
  {
    JsonData jsWeeklyRank = m_jsRank["weekly_rank"];
    m_nDataCount = jsWeeklyRank.Count;
    m_nNumColInRow = 1;
    m_fOffsetY = 0.1f;

    // m_Drag.SetStart is called before InitItem rebuilds the rows for the new data.
    m_Drag.SetStart();
    InitItem(true);
  }

  public void UpdateItemSlot_Legend()
  {
    JsonData jsLegendRank = m_jsRank["legen_rank"];
    m_nDataCount = jsLegendRank.Count;
    m_nNumColInRow = 1;
    m_fOffsetY = 0.1f;

    m_Drag.SetStart();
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
  /// Destroys the dialog, then invokes the close callback if one was set.
  /// </summary>
  public void EndDialog()
  {
    Destroy(gameObject);
    if (m_acClose != null) m_acClose();
  }

  /// <summary>
  /// Starts with the individual ranking, matching the default indexes of 0.
  /// </summary>
  public void dlgReady()
  {
    CallService.Use (this).ArenaRank (CBGetRankDone);
  }

}
