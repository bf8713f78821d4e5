/*
 * Runs the arena reward dialog. Two pairs of tab buttons choose weekly or championship rewards
 * (m_nType) and individual or guild rewards (m_nGroupType). Changing a tab re-requests the data
 * from the server, and CBGetRewardDone stores the matching reward JSON in m_jsReward. From there
 * the list is rebuilt, the player's own rank panel is filled and the countdown starts. The list
 * view calls GetListItem and UpdateListItem to create and fill rows, and both use the same two tab
 * values to choose the prefab, the bar component and the JSON array. Every frame, Update polls the
 * buttons and, once bReady is set, refreshes the countdown text.
 */
using LitJson;
using System;
using UnityEngine;

public partial class ArenaRewardBox : GameListView
{
    public ArenaRewardBox()
    {
        // -1 lies outside any tier range that starts at zero or above, so a percentage-based tier
        // row is not highlighted until a real percentage is set.
        m_nCurrentRankPercentage = -1;
    }

    protected override void SubStart()
    {
        // If asset loading isn't ready, setup is skipped and the buttons stay unassigned.
        if (!ABLoader.IsReady()) return;

        m_btBack = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_TextRefreshTime = transform.Find("DLG/text_time").GetComponent<TypogenicText>();

        // Type
        m_btType = new HudInput[2];
        m_btType[0] = transform.Find("DLG/bt_weekly").GetComponent<HudInput>();
        m_btType[1] = transform.Find("DLG/bt_championship").GetComponent<HudInput>();

        // Group Type
        m_btGroupType = new HudInput[2];
        m_btGroupType[0] = transform.Find("DLG/bt_individual").GetComponent<HudInput>();
        m_btGroupType[1] = transform.Find("DLG/bt_guild").GetComponent<HudInput>();


        // Colours the tabs for the starting m_nType and m_nGroupType values.
        UpdateButtonType();
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Row slots with an ItemId outside 0 to m_nDataCount - 1 are hidden, so the view can hold
        // more slots than there are tiers.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            // m_nType picks the JSON array ("reward" for weekly, "legen_reward" for championship).
            // m_nGroupType picks the bar component, which must match the prefab GetListItem made
            // for the same group type.
            if (m_nType == 0)
            {
                if(m_nGroupType == 0)
                {
                    JsonData jsonData = m_jsReward["reward"];

                    goList.gameObject.SetActive(true);
                    ArenaRewardBar arb = goList.GetComponent<ArenaRewardBar>();
                    arb.Init(jsonData[arb.ItemId], m_nCurrentRank, m_nCurrentRankPercentage);
                }
                else
                {
                    JsonData jsonData = m_jsReward["reward"];

                    goList.gameObject.SetActive(true);
                    GuildArenaRewardBar arb = goList.GetComponent<GuildArenaRewardBar>();
                    arb.Init(jsonData[arb.ItemId], m_nCurrentRank, m_nCurrentRankPercentage);
                }
            }
            else
                if(m_nGroupType == 0)
            {
                JsonData jsonData = m_jsReward["legen_reward"];

                goList.gameObject.SetActive(true);
                ArenaRewardBar arb = goList.GetComponent<ArenaRewardBar>();
                arb.Init(jsonData[arb.ItemId], m_nCurrentRank, m_nCurrentRankPercentage);
            }
            else
            {

                JsonData jsonData = m_jsReward["legen_reward"];

                goList.gameObject.SetActive(true);
                GuildArenaRewardBar arb = goList.GetComponent<GuildArenaRewardBar>();
                arb.Init(jsonData[arb.ItemId], m_nCurrentRank, m_nCurrentRankPercentage);
            }

            


        }
    }

    public override GameObject GetListItem()
    {
        GameObject go;
        // Individual and guild rows use different prefabs.
        if(m_nGroupType == 0)
            go = Instantiate((GameObject)Resources.Load("UI/arena/ArenaRewardBar"));
        else
            go = Instantiate((GameObject)Resources.Load("UI/guild/ArenaGuildRewardBar"));
        return go;

    }

    private void Update()
    {
        if (!ABLoader.IsReady()) return;

        // Closing clears bReady, so the countdown stops updating while the close animation plays.
        if (m_btBack.Up)
        {
            bReady = false;
            GetComponent<Animator>().Play("dialogOut");
        }
        // The button state is cleared every frame, so a release is handled only once.
        m_btBack.ClearBtn();

        for (int a = 0; a < m_btGroupType.Length; a++)
        {
            if (m_btGroupType[a].Up)
            {
                // Pressing the tab that is already selected does nothing. Only a change updates
                // the tab colours and sends a new request for the current group.
                if (m_nGroupType != a)
                {
                    m_nGroupType = a;
                    UpdateButtonType();
                    if (m_nGroupType == 0)
                        CallService.Use(this).ArenaReward(CBGetRewardDone);
                    else
                        CallService.Use(this).GuildArenaReward(CBGetRewardDone);

                }
            }
            m_btGroupType[a].ClearBtn();
        }

        // The weekly or championship switch also asks the server again. The request goes to the
        // individual or guild service, depending on the group tab.
        for (int a = 0; a < m_btType.Length; a++)
        {
            if (m_btType[a].Up)
            {
                if (m_nType != a)
                {
                    m_nType = a;
                    UpdateButtonType();

                    if (m_nGroupType == 0)
                        CallService.Use(this).ArenaReward(CBGetRewardDone);
                    else
                        CallService.Use(this).GuildArenaReward(CBGetRewardDone);
                }
            }
            m_btType[a].ClearBtn();
        }

        if (bReady)
        {
            CountTime();
        }
    }

    private void CountTime()
    {
        // The local time is converted to UTC so it can be compared with m_refreshDate, which is
        // built from Unix seconds in UTC.
        DateTime dtNow = System.TimeZoneInfo.ConvertTimeToUtc(System.DateTime.Now);

        Int64 nTimeDiff = m_refreshDate.Ticks - dtNow.Ticks;

        TimeSpan tsDiffTime = new TimeSpan(nTimeDiff);
        string strTime = GameUtil.TEXT("arena_reward_timeleft");

        // TimeSpan.Days is zero or negative for anything under a day, including spans that are
        // already past, so the negative check inside handles expiry. For 3700 seconds left, the
        // text shows "1 : 01 : 40" after the label. For 90000 seconds, Days is 1 and the day-count
        // text is used.
        if (tsDiffTime.Days < 1)
        {
            if (tsDiffTime.TotalSeconds < 0)
            {
                m_TextRefreshTime.ColorBottomLeft = Color.red;
                strTime = GameUtil.TEXT("gift_box_expire");
            }
            else
            {
                m_TextRefreshTime.ColorBottomLeft = Color.white;
                // The hours come from TotalHours, not Hours, and are cut to whole hours, so they
                // are not padded to two digits.
                strTime += (int)tsDiffTime.TotalHours + " : ";
                strTime += tsDiffTime.Minutes.ToString("00") + " : ";
                strTime += tsDiffTime.Seconds.ToString("00");
            }

        }
        else
        {
            strTime = GameUtil.TEXT("arena_reward_timeleft_day", tsDiffTime.Days);
        }

        m_TextRefreshTime.Text = strTime;

    }

    // Reward request
    private void CBGetRewardDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader jr = new JsonReader(result);
            JsonData jd = JsonMapper.ToObject(jr);
            // A status other than "1" is ignored without any message, and bReady stays as it was.
            if (jd["status"].ToString() == "1")
            {
                JsonData jForeData = jd["data"];
                // The game save is updated from the response before the reward JSON is read from
                // it.
                GamePlay.data.UpdateGameSave(jForeData, true);

                if (m_nGroupType == 0)
                {
                    // The group tab decides which part of the response becomes m_jsReward, so
                    // m_nGroupType must still match the request that produced this response.
                    m_jsReward = jForeData["arena_reward"];
                }
                else
                {
                    m_jsReward = jForeData["guild_reward"];
                }

                // The list must be rebuilt before UpdateYourRank, and both read the m_jsReward
                // just stored.
                if (m_nType == 0)
                    UpdateItemSlot_Weekly();

                if (m_nType == 1)
                    UpdateItemSlot_Legend();

                UpdateYourRank();

                // Set only after the refresh date is known, so Update's CountTime never runs on a
                // stale or unset date after a successful load.
                bReady = true;

            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    private void UpdateYourRank()
    {
        JsonData jdYourRankData;

        // Weekly and championship store the player's own rank under different keys.
        if (m_nType == 0)
            jdYourRankData = m_jsReward["your_rank"];
        else
            jdYourRankData = m_jsReward["your_legen_rank"];

        TypogenicText txtLevel = transform.Find("DLG/player_info/text_level").GetComponent<TypogenicText>();
        TypogenicText txtRank = transform.Find("DLG/player_info/text_rank").GetComponent<TypogenicText>();
        TextMesh txtName = transform.Find("DLG/player_info/text_name").GetComponent<TextMesh>();


        // Individual and guild rank records use different field names for the name, level and
        // rank. A rank of 0 or below shows "-".
        if (m_nGroupType == 0)
        {
            txtName.text = jdYourRankData["display_name"].ToString();
            txtLevel.Text = GameUtil.TEXT("arena_rank_level", jdYourRankData["lv"].ToString());

            int nRank = int.Parse(jdYourRankData["your_rating"].ToString());
            if (nRank > 0)
            {
                txtRank.Text = nRank.ToString();
            }
            else
            {
                txtRank.Text = "-";
            }
        }
        else
            if(m_nGroupType == 1)
        {
            
            txtName.text = jdYourRankData["guild_name"].ToString();
            txtLevel.Text = GameUtil.TEXT("arena_rank_level", jdYourRankData["level"].ToString());

            int nRank = int.Parse(jdYourRankData["rank"].ToString());
            if (nRank > 0)
            {
                txtRank.Text = nRank.ToString();
            }
            else
            {
                txtRank.Text = "-";
            }
        }
    }

    // weekly reward
    public void UpdateItemSlot_Weekly()
    {
        JsonData jData = m_jsReward["reward"];
        // The number of tiers becomes the list's item count. The list has one column and a 0.1
        // vertical gap, and InitItem then builds the rows.
        m_nDataCount = jData.Count;
        m_nNumColInRow = 1;
        m_fOffsetY = 0.1f;
        InitItem(true);

        DateTime dtReference = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // The refresh time is Unix seconds. For example, 86400 becomes midnight UTC on 2 January
        // 1970.
        double nRefreshTime = double.Parse(m_jsReward["refresh_time"].ToString());

        m_refreshDate = dtReference.AddSeconds(nRefreshTime);
        CountTime();

    }


    public void UpdateItemSlot_Legend()
    {
        JsonData jData = m_jsReward["legen_reward"];
        m_nDataCount = jData.Count;
        m_nNumColInRow = 1;
        m_fOffsetY = 0.1f;
        InitItem(true);

        DateTime dtReference = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // The same as the weekly path, but it reads the championship array and its own refresh
        // time.
        double nRefreshTime = double.Parse(m_jsReward["legen_refresh_time"].ToString());

        m_refreshDate = dtReference.AddSeconds(nRefreshTime);
        CountTime();


    }



    public void SetCloseCB(Action ac)
    {
        m_acClose = ac;
    }

    public void EndDialog()
    {
        // The close callback runs after Destroy is requested. Unity destroys the object at the end
        // of the frame, so the callback still runs here.
        Destroy(this.gameObject);

        if (m_acClose != null)
            m_acClose();
    }

    public void dlgReady()
    {
        // The first load always uses the individual arena service.
        CallService.Use(this).ArenaReward(CBGetRewardDone);
    }

    /// <summary>
    /// The selected tab in each pair is drawn white and the other is dimmed to 0.6 grey with 0.6
    /// alpha.
    /// </summary>
    private void UpdateButtonType()
    {
        for (int a = 0; a < m_btType.Length; a++)
        {
            if (m_nType == a)
            {
                GameUtil.UpdateBtnSelected(m_btType[a], Color.white);
            }
            else
            {
                GameUtil.UpdateBtnSelected(m_btType[a], new Color(0.6f, 0.6f, 0.6f, 0.6f));
            }
        }

        for (int a = 0; a < m_btGroupType.Length; a++)
        {
            if (m_nGroupType == a)
            {
                GameUtil.UpdateBtnSelected(m_btGroupType[a], Color.white);
            }
            else
            {
                GameUtil.UpdateBtnSelected(m_btGroupType[a], new Color(0.6f, 0.6f, 0.6f, 0.6f));
            }
        }
    }
}
