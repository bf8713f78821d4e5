/*
 * Shows the arena reward dialog, with two pairs of tabs (weekly or championship, individual or
 * guild) and a scrolling list of reward bands. Each tab change re-tints the buttons and requests
 * rewards from the server. CBGetRewardDone stores the matching JSON branch, updates the player or
 * guild rank panel, and then rebuilds the list through the base view. The base view gets row
 * objects from GetListItem and binds them with UpdateListItem. After a reply has been applied,
 * Update refreshes the countdown to the next reward reset every frame until the dialog is closed.
 */
using System;
using UnityEngine;
using LitJson;

public class ArenaRewardBox : GameListView
{
    private System.Action m_acClose;

    private HudInput m_btBack;
    private HudInput[] m_btType;
    private HudInput[] m_btGroupType;

    private JsonData m_jsReward;
    /// <summary>
    /// Set only after a reply has been applied, so the per-frame countdown starts only once a
    /// refresh date has been parsed.
    /// </summary>
    private bool bReady = false;
    private int m_nType = 0; //0: Weekly, 1: Championship
    private int m_nGroupType = 0; //0: individual 1: Guild
    private DateTime m_refreshDate;
    private TypogenicText m_TextRefreshTime;

    /// <summary>
    /// Hold the rank from the last reply and the percentile from rank_p, or -1 when rank_p is
    /// absent; both are passed to every row.
    /// </summary>
    int m_nCurrentRank = 0;
    int m_nCurrentRankPercentage = -1;

    protected override void SubStart()
    {
        // Returns early until asset bundles are ready; Update retries SubStart for as long as
        // m_btBack is still null.
        if (!ABLoader.IsReady()) return;

        m_btBack = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_TextRefreshTime = transform.Find("DLG/text_time").GetComponent<TypogenicText>();

        m_btType = new HudInput[2];
        m_btType[0] = transform.Find("DLG/bt_weekly").GetComponent<HudInput>();
        m_btType[1] = transform.Find("DLG/bt_championship").GetComponent<HudInput>();

        m_btGroupType = new HudInput[2];
        m_btGroupType[0] = transform.Find("DLG/bt_individual").GetComponent<HudInput>();
        m_btGroupType[1] = transform.Find("DLG/bt_guild").GetComponent<HudInput>();

        UpdateButtonType();
    }

	// method of the DataGridList
    public override void UpdateListItem(GameListItem goList) {
      // Rows outside 0..m_nDataCount-1 are hidden. Weekly rows read the reward array and
      // championship rows read legen_reward, from the same stored branch.
      if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
      {
        goList.gameObject.SetActive(false);
      }
      else {
          if (m_nType == 0)
          {
              if (m_nGroupType == 0)
              {
                  JsonData rds = m_jsReward["reward"];
                  goList.gameObject.SetActive(true);
                  ArenaRewardBar bar = goList.GetComponent<ArenaRewardBar>();
                  bar.Init(rds[bar.ItemId], m_nCurrentRank, m_nCurrentRankPercentage );
              }
              else
              {
                  JsonData rds = m_jsReward["reward"];
                  goList.gameObject.SetActive(true);
                  GuildArenaRewardBar bar = goList.GetComponent<GuildArenaRewardBar>();
                  bar.Init(rds[bar.ItemId], m_nCurrentRank, m_nCurrentRankPercentage);
              }
          }
          else
          {
              if (m_nGroupType == 0)
              {
                  JsonData rds = m_jsReward["legen_reward"];
                  goList.gameObject.SetActive(true);
                  ArenaRewardBar bar = goList.GetComponent<ArenaRewardBar>();
                  bar.Init(rds[bar.ItemId], m_nCurrentRank, m_nCurrentRankPercentage);
              }
              else
              {
                  JsonData rds = m_jsReward["legen_reward"];
                  goList.gameObject.SetActive(true);
                  GuildArenaRewardBar bar = goList.GetComponent<GuildArenaRewardBar>();
                  bar.Init(rds[bar.ItemId], m_nCurrentRank, m_nCurrentRankPercentage);
              }
          }
        }
    }

	// method of the DataGridList
    public override GameObject GetListItem() {
        GameObject go;
        // The row prefab follows the group tab, so UpdateListItem must fetch the matching
        // component: ArenaRewardBar for individual, GuildArenaRewardBar for guild.
        if (m_nGroupType == 0)
        {
            go = GameObject.Instantiate((GameObject)Resources.Load("UI/arena/ArenaRewardBar"));
        }
        else {
            go = GameObject.Instantiate((GameObject)Resources.Load("UI/guild/ArenaGuildRewardBar"));
        }
        return go;
    }

    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady()) return;
        // Completes initialisation late if SubStart returned early before bundles were ready.
        if (m_btBack == null) SubStart();

        // Closing stops the countdown and plays the exit animation instead of destroying the
        // object; destruction is left to EndDialog.
        if (m_btBack.Up) {
            bReady = false;
            GetComponent<Animator>().Play("dialogOut");
        }
        // Each button's pressed state is cleared every frame after it is read, whether it was
        // pressed or not.
        m_btBack.ClearBtn();

        for (int i = 0; i < m_btGroupType.Length; ++i)
        {
            if (m_btGroupType[i].Up)
            {
                // Pressing the tab that is already active does nothing. A new tab updates the tint
                // and requests the reward set for the current group; that reply carries both the
                // weekly and the championship lists.
                if (m_nGroupType != i)
                {
                    m_nGroupType = i;
                    UpdateButtonType();
                    if (m_nGroupType == 0)
                    {
                        CallService.Use(this).ArenaReward(CBGetRewardDone);
                    }
                    else
                    {
                        CallService.Use(this).GuildArenaReward(CBGetRewardDone);
                    }
                }
            }
            m_btGroupType[i].ClearBtn();
        }

        for (int i = 0; i < m_btType.Length; ++i)
        {
            if (m_btType[i].Up) {
                // Switching between weekly and championship still refetches from the server, using
                // the request for the current group.
                if (m_nType != i) {
                    m_nType = i;
                    UpdateButtonType();
                    if (m_nGroupType == 0)
                    {
                        CallService.Use(this).ArenaReward(CBGetRewardDone);
                    }
                    else
                    {
                        CallService.Use(this).GuildArenaReward(CBGetRewardDone);
                    }
                }
            }
            m_btType[i].ClearBtn();
        }

        if (bReady)
        {
            CountTime();
        }
    }

    void CountTime()
    {
        // Local time is converted to UTC to match m_refreshDate, which is built in UTC.
        DateTime cTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
        long raw = m_refreshDate.Ticks - cTime.Ticks;
        TimeSpan ts = new TimeSpan(raw);

        string strShow = GameUtil.TEXT("arena_reward_timeleft");
        // TimeSpan.Days truncates toward zero, so any span under one day, negative ones included,
        // takes this branch. For example, 5400 seconds left shows "1 : 30 : 00" after the
        // localized prefix. With 26 hours left, Days is 1 and the per-day text is used. A past
        // date turns the text red and shows the expiry string.
        if (ts.Days < 1)
        {
            if (ts.TotalSeconds < 0)
            {
                m_TextRefreshTime.ColorBottomLeft = Color.red;
                strShow = GameUtil.TEXT("gift_box_expire"); // Expired
            }
            else
            {
                m_TextRefreshTime.ColorBottomLeft = Color.white;
                strShow = strShow + (int)ts.TotalHours + " : ";
                strShow = strShow + ts.Minutes.ToString("00") + " : ";
                strShow = strShow + ts.Seconds.ToString("00");
            }
        }
        else
        {
            strShow = GameUtil.TEXT("arena_reward_timeleft_day", ts.Days);
        }

        m_TextRefreshTime.Text = strShow;
    }


    void CBGetRewardDone(bool bAccess, string result)
    {
        // A failed call shows an error box and keeps the current list; a reply whose status is not
        // "1" changes nothing and shows no message.
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsrs = JsonMapper.ToObject(reader);
            string status = jsrs["status"].ToString();
            if (status == "1")
            {
                JsonData data = jsrs["data"];
                // Save data is updated from the reply before the reward branch is taken from it.
                GamePlay.data.UpdateGameSave(data, true);

                // The branch follows the group tab as it stands when the reply arrives.
                if (m_nGroupType == 0)
                {
                    m_jsReward = data["arena_reward"];
                }
                else
                {
                    m_jsReward = data["guild_reward"];
                }
                
                // The rank is refreshed before the list is rebuilt, so rows bound afterwards
                // compare against the new values.
                UpdateYourRank();

                if (m_nType == 0)
                {
                    UpdateItemSlot_Weekly();
                }
                
                if (m_nType == 1)
                {
                    UpdateItemSlot_Legend();
                }
                bReady = true;
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    /// <summary>
    /// Fills the rank panel from your_rank (weekly) or your_legen_rank (championship). Individual
    /// data uses display_name, lv and your_rating; guild data uses guild_name, level and rank. A
    /// missing rank_p resets the percentage to -1, and a rank of 0 or below is shown as "-".
    /// </summary>
    void UpdateYourRank() {
        JsonData jsYourRank;
        if( m_nType == 0 ) {
            jsYourRank = m_jsReward["your_rank"];
        }else {
            jsYourRank = m_jsReward["your_legen_rank"];
        }
        
        TypogenicText tlevel = transform.Find("DLG/player_info/text_level").GetComponent<TypogenicText>();
        TypogenicText trank = transform.Find("DLG/player_info/text_rank").GetComponent<TypogenicText>();
        TextMesh tname = transform.Find("DLG/player_info/text_name").GetComponent<TextMesh>();

        if (m_nGroupType == 0)
        {
            tname.text = jsYourRank["display_name"].ToString();
            tlevel.Text = GameUtil.TEXT("arena_rank_level", jsYourRank["lv"].ToString());
            m_nCurrentRank = Int32.Parse(jsYourRank["your_rating"].ToString());
            m_nCurrentRankPercentage = -1;
            if (GameUtil.JsonDataContainsKey(jsYourRank, ("rank_p")))
            {
                m_nCurrentRankPercentage = Int32.Parse(jsYourRank["rank_p"].ToString());
            }

            if (m_nCurrentRank > 0)
            {
                trank.Text = m_nCurrentRank.ToString();
            }
            else
            {
                trank.Text = "-";
            }
        }
        else if( m_nGroupType == 1 ) {
            tname.text = jsYourRank["guild_name"].ToString();
            tlevel.Text = GameUtil.TEXT("arena_rank_level", jsYourRank["level"].ToString());
            m_nCurrentRank = Int32.Parse(jsYourRank["rank"].ToString());
            m_nCurrentRankPercentage = -1;
            if (GameUtil.JsonDataContainsKey(jsYourRank, ("rank_p")))
            {
                m_nCurrentRankPercentage = Int32.Parse(jsYourRank["rank_p"].ToString());
            }

            if (m_nCurrentRank > 0)
            {
                trank.Text = m_nCurrentRank.ToString();
            }
            else
            {
                trank.Text = "-";
            }
        }
    }

    /// <summary>
    /// Rebuilds the list with one row per entry in reward, in a single column with 0.1 vertical
    /// spacing. It then converts refresh_time, read as seconds since the Unix epoch, to a UTC date
    /// and draws the countdown at once rather than waiting for the next frame.
    /// </summary>
    public void UpdateItemSlot_Weekly()
    {
        JsonData rds = m_jsReward["reward"];
        m_nDataCount = rds.Count;
        m_nNumColInRow = 1;
        m_fOffsetY = 0.1f;
        InitItem(true);

        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        double ds = double.Parse(m_jsReward["refresh_time"].ToString());
        m_refreshDate = dt.AddSeconds(ds);
        CountTime();
    }

    /// <summary>
    /// Works like the weekly version but reads legen_reward and legen_refresh_time.
    /// </summary>
    public void UpdateItemSlot_Legend()
    {
        JsonData rds = m_jsReward["legen_reward"];
        m_nDataCount = rds.Count;
        m_nNumColInRow = 1;
        m_fOffsetY = 0.1f;
        InitItem(true);

        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        double ds = double.Parse(m_jsReward["legen_refresh_time"].ToString());
        m_refreshDate = dt.AddSeconds(ds);
        CountTime();
    }

    public void SetCloseCB(System.Action ac)
    {
        m_acClose = ac;
    }

    /// <summary>
    /// Destroys the dialog and then calls the close callback set through SetCloseCB, if any; Unity
    /// applies Destroy at the end of the frame, so the callback still runs.
    /// </summary>
    public void EndDialog() {
        GameObject.Destroy(this.gameObject);
        if (m_acClose != null)
        {
            m_acClose();
        }
    }

    /// <summary>
    /// The first fetch always uses the individual request, which matches the default group tab 0.
    /// </summary>
    public void dlgReady()
    {
        CallService.Use(this).ArenaReward(CBGetRewardDone);
    }

    /// <summary>
    /// The active tab in each pair is tinted white, and the others a translucent grey of 0.6.
    /// </summary>
    void UpdateButtonType()
    {
        for (int i = 0; i < m_btType.Length; ++i)
        {
            if (m_nType == i)
            {
                GameUtil.UpdateBtnSelected(m_btType[i], Color.white);
            }
            else
            {
                GameUtil.UpdateBtnSelected(m_btType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
            }
        }

        for (int i = 0; i < m_btGroupType.Length; ++i)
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
}
