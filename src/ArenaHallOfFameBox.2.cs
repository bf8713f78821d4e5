/*
 * Runs a hall of fame dialog that lists the top three guilds and the top three players for one
 * year and one of up to four seasons. dlgReady requests the current year from the server. The
 * reply is unpacked by UpdateHallOfFameInfo into per-season, per-rank arrays, and
 * UpdateHallOfFameSeason copies those arrays into the rank widgets. The year arrows request new
 * data for the neighbouring year, while the season buttons only switch between arrays already
 * loaded. EndDialog destroys the object and then invokes the close callback.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;

public partial class ArenaHallOfFameBox : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // While assets are not ready nothing is looked up, and m_btClose stays null, so Update
        // repeats this setup later.
        if (!ABLoader.IsReady())
            return;

        m_btClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();

        int nTabNum = 0;
        // Caches the widgets for ranks 1 to 3 in both boxes; index i maps to the child named
        // "rank" + (i + 1), and every rank row starts hidden until data arrives.
        for (int i = 0; i < 3; ++i)
        {
            nTabNum = i + 1;
            m_textGuildName[i] = transform.Find("DLG/guildBox/rank" + nTabNum + "/guild_icon/text_guild_name").GetComponent<TextMesh>();
            m_guildIcon[i] = transform.Find("DLG/guildBox/rank" + nTabNum + "/guild_icon").GetComponent<GuildEmblem>();
            m_nationalityGuild[i] = transform.Find("DLG/guildBox/rank" + nTabNum + "/flag").GetComponent<NationalityFlag>();
            m_gGuildRank[i] = transform.Find("DLG/guildBox/rank" + nTabNum).gameObject;
            m_gGuildRank[i].SetActive(false);

            m_textPlayerName[i] = transform.Find("DLG/individualBox/rank" + nTabNum + "/icon/text_name").GetComponent<TextMesh>();
            m_playerIcon[i] = transform.Find("DLG/individualBox/rank" + nTabNum + "/icon/").GetComponent<UserAvatar>();
            m_nationalityPlayer[i] = transform.Find("DLG/individualBox/rank" + nTabNum + "/flag").GetComponent<NationalityFlag>();
            m_gPlayerRank[i] = transform.Find("DLG/individualBox/rank" + nTabNum).gameObject;
            m_gPlayerRank[i].SetActive(false);
        }

        m_btPreviousYear = transform.Find("DLG/yearBox/arrow_back").GetComponent<HudInput>();
        // Both arrows share one handler, which tells them apart by GameObject name.
        m_btPreviousYear.SetMouseUpCallback(OnClickChangeYear);

        m_btNextYear = transform.Find("DLG/yearBox/arrow_next").GetComponent<HudInput>();
        m_btNextYear.SetMouseUpCallback(OnClickChangeYear);

        m_yearText = transform.Find("DLG/yearBox/text").GetComponent<TypogenicText>();
        // Four buttons, bt_s1 to bt_s4, all routed to OnClickChangeSeason, which matches them by
        // name.
        m_btSeason = new HudInput[4];

        int nSummonTimes = 0;
        for (int i = 0; i < 4; ++i)
        {
            nSummonTimes = i + 1;
            m_btSeason[i] = transform.Find("DLG/seasonBox/bt_s" + nSummonTimes).GetComponent<HudInput>();
            m_btSeason[i].SetMouseUpCallback(OnClickChangeSeason);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady())
            return;

        // This redoes the lookups on the first frame where assets are ready, because Start
        // returned early before that.
        if (m_btClose == null)
            Start();

        //play the closing animation when the close button is pressed
        if (m_btClose.Up)
            GetComponent<Animator>().Play("dialogOut");
    }

    /// <summary>
    /// On status "1" the save data is refreshed and the display is rebuilt. Any other status leaves
    /// the dialog unchanged.
    /// </summary>
    void CBGetHallOfFameDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jd = JsonMapper.ToObject(reader);

            if (jd["status"].ToString() == "1")
            {
                JsonData js = jd["data"];
                GamePlay.data.UpdateGameSave(js, true);

                UpdateHallOfFameInfo(js);
            }
        }
        else
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
    }

    /// <summary>
    /// Reads hall_of_fame: the year shown, fame_start as the earliest year, and the guild and arena
    /// objects keyed "q1" to "q4". Each key holds ranked entries for one season.
    /// </summary>
    void UpdateHallOfFameInfo(JsonData js)
    {
        m_jsHallOfFame = js["hall_of_fame"];
        m_nSelectYear = int.Parse(m_jsHallOfFame["year"].ToString());
        m_nStartYear = int.Parse(m_jsHallOfFame["fame_start"].ToString());
        m_nNumSeason = 0;

        int nGuildSeasonNum = 0;
        int nPlayerSeasonNum = 0;

        int nTopRankNum = 0;
        string strTopRank = string.Empty;

        // The label follows the year the server returned.
        m_yearText.Text = "" + m_nSelectYear;

        //parse Guild HallOfFame json
        m_arrGuildId = new int[4][];
        // Every array is indexed [season][rank], 4 by 3, and is built fresh for each reply, so
        // data from the previously shown year does not carry over.
        m_arrGuildEmblem = new int[4][];
        m_arrGuildLeaderNation = new int[4][];
        m_arrGuildName = new string[4][];
        m_arrHaveRankGuild = new bool[4][];

        //because json send back to us with no order, we need to sort it by rank
        nTopRankNum = 0;
        strTopRank = string.Empty;

        JsonData jsGuild = null;
        // With no guild section, every guild slot stays unflagged and the guild season count stays
        // 0.
        bool bHasGuild = GameUtil.JsonDataContainsKey(m_jsHallOfFame, "guild");
        if (bHasGuild)
        {
            jsGuild = m_jsHallOfFame["guild"] as JsonData;
            // The section is a JSON object, so its key count, read through IDictionary, is the
            // number of seasons present; keys q1 and q2 give 2.
            System.Collections.IDictionary dict = jsGuild as System.Collections.IDictionary;
            nGuildSeasonNum = dict.Count;
        }

        for (int i = 0; i < 4; ++i)
        {
            nTopRankNum = (i + 1);
            // Season index i reads key "q" + (i + 1). A missing key leaves all three slots of that
            // season unflagged.
            strTopRank = "q" + nTopRankNum;

            m_arrGuildId[i] = new int[3];
            m_arrGuildEmblem[i] = new int[3];
            m_arrGuildLeaderNation[i] = new int[3];
            m_arrGuildName[i] = new string[3];
            m_arrHaveRankGuild[i] = new bool[3];

            //the order of ticket q1 ~ q4
            if (bHasGuild && GameUtil.JsonDataContainsKey(jsGuild, strTopRank))
            {
                JsonData js = jsGuild[strTopRank];
                for (int j = 0; j < js.Count; ++j)
                {
                    // Entries arrive in any order, so each one is stored at its rank minus 1: rank
                    // 2 goes to slot 1. A rank outside 1 to 3 throws IndexOutOfRangeException.
                    int nIndex = int.Parse(js[j]["rank"].ToString()) - 1;
                    m_arrGuildId[i][nIndex] = int.Parse(js[j]["guild_id"].ToString());
                    m_arrGuildEmblem[i][nIndex] = int.Parse(js[j]["guild_emblem"].ToString());
                    m_arrGuildLeaderNation[i][nIndex] = int.Parse(js[j]["leader_n_id"].ToString());
                    m_arrGuildName[i][nIndex] = js[j]["guild_name"].ToString();
                    // UpdateHallOfFameSeason shows only the slots this flag marks.
                    m_arrHaveRankGuild[i][nIndex] = true;
                }
            }            
        }

        //parse Player HallOfFame json
        m_arrPlayerId = new int[4][];
        // Player arrays use the same [season][rank] layout as the guild arrays. They are filled
        // from the arena section.
        m_arrPlayerIcon = new int[4][];
        m_arrPlayerFBID = new string[4][];
        m_arrPlayerNation = new int[4][];
        m_arrPlayerName = new string[4][];
        m_arrHaveRankPlayer = new bool[4][];

        //because json send back to us with no order, we need to sort it by rank
        nTopRankNum = 0;
        strTopRank = string.Empty;

        JsonData jsArena = null;
        // A missing arena section leaves every player slot unflagged and the player season count
        // at 0.
        bool bHasArena = GameUtil.JsonDataContainsKey(m_jsHallOfFame, "arena");
        if (bHasArena)
        {
            jsArena = m_jsHallOfFame["arena"] as JsonData;
            System.Collections.IDictionary dict = jsArena as System.Collections.IDictionary;
            nPlayerSeasonNum = dict.Count;
        }

        for (int i = 0; i < 4; ++i)
        {
            nTopRankNum = (i + 1);
            strTopRank = "q" + nTopRankNum;

            m_arrPlayerId[i] = new int[3];
            m_arrPlayerIcon[i] = new int[3];
            m_arrPlayerFBID[i] = new string[3];
            m_arrPlayerNation[i] = new int[3];
            m_arrPlayerName[i] = new string[3];
            m_arrHaveRankPlayer[i] = new bool[3];

            //the order of ticket q1 ~ q4
            if (bHasArena && GameUtil.JsonDataContainsKey(jsArena, strTopRank))
            {
                JsonData js = jsArena[strTopRank];
                for (int j = 0; j < js.Count; ++j)
                {
                    // The same rank-minus-1 placement as for guilds, so unordered entries still
                    // land in order.
                    int nIndex = int.Parse(js[j]["rank"].ToString()) - 1;
                    m_arrPlayerId[i][nIndex] = int.Parse(js[j]["players_id"].ToString());
                    m_arrPlayerFBID[i][nIndex] = js[j]["fbid"].ToString();
                    m_arrPlayerIcon[i][nIndex] = int.Parse(js[j]["pic_id"].ToString());
                    m_arrPlayerNation[i][nIndex] = int.Parse(js[j]["n_id"].ToString());
                    m_arrPlayerName[i][nIndex] = js[j]["display_name"].ToString();
                    m_arrHaveRankPlayer[i][nIndex] = true;
                }
            }
        }

        //the number of season buttons is the larger of both season counts
        if (nGuildSeasonNum > m_nNumSeason)
            m_nNumSeason = nGuildSeasonNum;
        // The button count is the larger of the two season counts; 2 guild seasons and 3 player
        // seasons give 3.
        if (nPlayerSeasonNum > m_nNumSeason)
            m_nNumSeason = nPlayerSeasonNum;

        //first located on s1 topRank(quater final)
        UpdateHallOfFameSeason(0);
        // Season 0 is shown first. The buttons are then laid out for the season count, and the
        // year arrows are shown or hidden for the new year.
        UpdateSeasonButtonPos();
        UpdateYearButtonPos();
    }

    void UpdateHallOfFameYear(int nYear)
    {
        // This only sends the request; the arrays and labels change when CBGetHallOfFameDone
        // receives the reply.
        CallService.Use(this).ArenaHallOfFame(nYear, CBGetHallOfFameDone);
    }

    public void OnClickChangeYear(GameObject go)
    {
        // The requested year is one below or one above the year currently shown. Arrows that would
        // leave the allowed range are hidden by UpdateYearButtonPos.
        if (go.name.Equals("arrow_back"))
        {
            int nPreYear = m_nSelectYear - 1;
            UpdateHallOfFameYear(nPreYear);
        }
        else if (go.name.Equals("arrow_next"))
        {
            int nPreYear = m_nSelectYear + 1;
            UpdateHallOfFameYear(nPreYear);
        }
    }

    /// <summary>
    /// nSeason must be 0 to 3. Each row is hidden first and shown again only if its slot is
    /// flagged, so empty ranks never show data left over from another season.
    /// </summary>
    void UpdateHallOfFameSeason(int nSeason)
    {
        m_nSelectSeason = nSeason;

        for (int i = 0; i < 3; i++)
        {
            m_gGuildRank[i].SetActive(false);
            m_gPlayerRank[i].SetActive(false);

            if (m_arrHaveRankGuild[nSeason][i])
            {
                m_gGuildRank[i].SetActive(true);
                m_textGuildName[i].text = m_arrGuildName[nSeason][i];
                // The emblem and flag ids must be set before the Show calls that draw them.
                m_guildIcon[i].m_guildIconId = m_arrGuildEmblem[nSeason][i];
                m_guildIcon[i].ShowGuildIconPic();
                m_nationalityGuild[i].m_flagId = m_arrGuildLeaderNation[nSeason][i];
                m_nationalityGuild[i].ShowFlagPic();
            }

            if (m_arrHaveRankPlayer[nSeason][i])
            {
                m_gPlayerRank[i].SetActive(true);
                m_textPlayerName[i].text = m_arrPlayerName[nSeason][i];
                m_playerIcon[i].m_avatarId = m_arrPlayerIcon[nSeason][i];
                // The avatar id and the fbid string are both set before ShowPic draws the picture.
                m_playerIcon[i].strUrl = m_arrPlayerFBID[nSeason][i];
                m_playerIcon[i].ShowPic();
                m_nationalityPlayer[i].m_flagId = m_arrPlayerNation[nSeason][i];
                m_nationalityPlayer[i].ShowFlagPic();
            }
        }

        UpdateSeasonButtonType();
    }

    public void OnClickChangeSeason(GameObject go)
    {
        int nTabNum = 0;

        // Button bt_sN selects season N - 1. A name matching no button leaves the season
        // unchanged.
        for (int i = 0; i < m_btSeason.Length; ++i)
        {
            nTabNum = i + 1;

            if (go.name.Equals("bt_s" + nTabNum))
            {
                UpdateHallOfFameSeason(i);
                break;
            }
        }
    }

    void UpdateSeasonButtonType()
    {
        for (int i = 0; i < m_btSeason.Length; i++)
        {
            // The selected season gets an opaque orange tint, and the others get a darker brown at
            // 0.6 alpha.
            if (m_nSelectSeason == i)
                GameUtil.UpdateBtnSelected(m_btSeason[i], new Color(1f, 0.54f, 0.21f, 1.0f));
            else
                GameUtil.UpdateBtnSelected(m_btSeason[i], new Color(0.6f, 0.33f, 0.13f, 0.6f));
        }
    }

    void UpdateSeasonButtonPos()
    {
        // Only the first m_nNumSeason buttons stay active: 2 seasons shows bt_s1 and bt_s2.
        for (int i = 0; i < m_btSeason.Length; i++)
        {
            if (i < m_nNumSeason)
                m_btSeason[i].gameObject.SetActive(true);
            else
                m_btSeason[i].gameObject.SetActive(false);
        }

        // The visible buttons are centred on x 0, spaced 4 apart for two buttons and 3 apart for
        // three or four. A count of 0 also takes this branch, with no button active.
        if (m_nNumSeason < 2)
        {
            // Only x changes; the y and z positions from the layout are kept.
            m_btSeason[0].transform.localPosition = new Vector3( 0, m_btSeason[0].transform.localPosition.y, m_btSeason[0].transform.localPosition.z);
        }
        else if (m_nNumSeason < 3)
        {
            m_btSeason[0].transform.localPosition = new Vector3(-2, m_btSeason[0].transform.localPosition.y, m_btSeason[0].transform.localPosition.z);
            m_btSeason[1].transform.localPosition = new Vector3( 2, m_btSeason[1].transform.localPosition.y, m_btSeason[1].transform.localPosition.z);
        }
        else if(m_nNumSeason < 4)
        {
            m_btSeason[0].transform.localPosition = new Vector3(-3, m_btSeason[0].transform.localPosition.y, m_btSeason[0].transform.localPosition.z);
            m_btSeason[1].transform.localPosition = new Vector3( 0, m_btSeason[1].transform.localPosition.y, m_btSeason[1].transform.localPosition.z);
            m_btSeason[2].transform.localPosition = new Vector3( 3, m_btSeason[2].transform.localPosition.y, m_btSeason[2].transform.localPosition.z);
        }
        else
        {
            m_btSeason[0].transform.localPosition = new Vector3(-4.5f, m_btSeason[0].transform.localPosition.y, m_btSeason[0].transform.localPosition.z);
            m_btSeason[1].transform.localPosition = new Vector3(-1.5f, m_btSeason[1].transform.localPosition.y, m_btSeason[1].transform.localPosition.z);
            m_btSeason[2].transform.localPosition = new Vector3( 1.5f, m_btSeason[2].transform.localPosition.y, m_btSeason[2].transform.localPosition.z);
            m_btSeason[3].transform.localPosition = new Vector3( 4.5f, m_btSeason[3].transform.localPosition.y, m_btSeason[3].transform.localPosition.z);
        }
    }

    void UpdateYearButtonPos()
    {
        // The back arrow hides once the shown year reaches fame_start, and the next arrow hides at
        // or after the current calendar year, so navigation stays within that span.
        if (m_nSelectYear <= m_nStartYear)
            m_btPreviousYear.gameObject.SetActive(false);
        else
            m_btPreviousYear.gameObject.SetActive(true);

        if (m_nSelectYear >= DateTime.Now.Year)
            m_btNextYear.gameObject.SetActive(false);
        else
            m_btNextYear.gameObject.SetActive(true);
    }

    /// <summary>
    /// The stored callback runs in EndDialog.
    /// </summary>
    public void SetCloseCB(Action ac)
    {
        m_acClose = ac;
    }

    public void EndDialog()
    {
        // Unity defers Destroy to the end of the frame, so the close callback still runs here.
        Destroy(gameObject);
        if (m_acClose != null)
            m_acClose();
    }

    public void dlgReady()
    {
        // The first request always targets the current calendar year. The label is set right away,
        // before the reply arrives.
        m_nSelectYear = DateTime.Now.Year;
        m_yearText.Text = "" + m_nSelectYear;

        CallService.Use(this).ArenaHallOfFame(m_nSelectYear, CBGetHallOfFameDone);
    }
}
