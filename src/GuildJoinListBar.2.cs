/*
 * One row of a guild join list: Init fills the labels, emblem and flag from one guild's JSON
 * record, shows the join button only while the guild has room, and keeps the guild id and a
 * refresh callback. BtInit looks up the two buttons and wires their mouse-up callbacks, and both
 * Start and Init call it. The join button sends a join request for the stored guild id. On a reply
 * with status "1", the reply's data object goes to the callback the list passed in. The info
 * button opens a member info box for the same guild id.
 */
using UnityEngine;
using System;
using LitJson;

public partial class GuildJoinListBar : GameListItem
{
    void Start()
    {
        BtInit();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnBtInfo(GameObject go)
    {
    }

    void OnBtJoin(GameObject go)
    {
    }

    public override string GetName()
    {
        return "guildjoin_";
    }

    /// <summary>
    /// Init may run again on a reused row. The null check on txtName limits child lookups to the
    /// first call, while every text, id and callback is rewritten each time. Each key read here
    /// must be present, and the numeric ones must parse as integers or int.Parse throws.
    /// </summary>
    public void Init(JsonData js, Action<JsonData> RefreashListCB)
    {
        m_jsGuildJoin = js;

        BtInit();

        if (txtName == null)
        {
            txtName = transform.Find("dialog/text_name").GetComponent<TextMesh>();
            txtGuildName = transform.Find("dialog/text_guild_name").GetComponent<TextMesh>();
            txtLevel = transform.Find("dialog/text_lv").GetComponent<TypogenicText>();
            txtMember = transform.Find("dialog/text_member").GetComponent<TypogenicText>();
            guildIcon = transform.Find("dialog/guild_icon").GetComponent<GuildEmblem>();
            leaderFlag = transform.Find("dialog/flag").GetComponent<NationalityFlag>();
        }
        txtName.text = m_jsGuildJoin["display_name"].ToString();
        txtGuildName.text = m_jsGuildJoin["name"].ToString();
        txtLevel.Text = GameUtil.TEXT("guild_join_bar_level", m_jsGuildJoin["level"].ToString());

        m_nCurrentMember = int.Parse(m_jsGuildJoin["num_member"].ToString());
        m_nMaxMember = int.Parse(m_jsGuildJoin["max_member"].ToString());

        // A full guild hides the join button: with 30 of 30 members it is hidden, and with 29 of
        // 30 it is shown.
        if (m_nCurrentMember < m_nMaxMember)
        {
            m_btJoin.gameObject.SetActive(true);
        }
        else
        {
            m_btJoin.gameObject.SetActive(false);
        }
        // The localized template carries %d1 and %d2, replaced by the current and max counts, for
        // example 12 and 30.
        string sMemText = GameUtil.TEXT("guild_join_bar_member");
        sMemText = sMemText.Replace("%d1", "" + m_nCurrentMember);
        sMemText = sMemText.Replace("%d2", "" + m_nMaxMember);
        txtMember.Text = sMemText;
        guildIcon.m_guildIconId = int.Parse(m_jsGuildJoin["emblem_id"].ToString());
        guildIcon.ShowGuildIconPic();

        Debug.Log(m_jsGuildJoin["n_id"].ToString());

        leaderFlag.m_flagId = int.Parse(m_jsGuildJoin["n_id"].ToString());
        leaderFlag.ShowFlagPic();

        m_nGuildId = int.Parse(m_jsGuildJoin["guild_id"].ToString());
        // Kept for CBRequestToJoinGuildDone, which hands the join reply's data object to it.
        m_actRefreashListCB = RefreashListCB;
    }

    void OnJoinButtonClick(GameObject go)
    {
        CallService.Use(this).RequestToJoinGuild(CBRequestToJoinGuildDone, m_nGuildId);
    }

    void OnInfoButtonClick(GameObject go)
    {
        GameObject dlg = (GameObject)Instantiate(Resources.Load("UI/guild/guild_member_info_box"));
        dlg.transform.parent = transform.root;
        dlg.GetComponent<GuildMemberInfoBox>().SetGuildId(m_nGuildId);
    }

    /// <summary>
    /// The null checks mean each button is looked up and given its callback only once, even though
    /// Start and Init both call this.
    /// </summary>
    void BtInit()
    {
        if (m_btJoin == null)
        {
            m_btJoin = transform.Find("dialog/bt_join").GetComponent<HudInput>();
            m_btJoin.SetMouseUpCallback(OnJoinButtonClick);
        }

        if (m_btInfo == null)
        {
            m_btInfo = transform.Find("dialog/bt_info").GetComponent<HudInput>();
            m_btInfo.SetMouseUpCallback(OnInfoButtonClick);
        }
    }

    /// <summary>
    /// A reply whose status is not "1" shows nothing and skips the callback. Only a failed request
    /// shows the error box.
    /// </summary>
    void CBRequestToJoinGuildDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData js = JsonMapper.ToObject(reader);

            if (js["status"].ToString() == "1")
            {
                JsonData jsData = js["data"];

                if (m_actRefreashListCB != null)
                {
                    m_actRefreashListCB(jsData);
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }        
    }
}
