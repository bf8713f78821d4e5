/*
 * Dialog listing every member of one guild. dlgReady starts a coroutine that waits until
 * SetGuildId supplies the guild id, then requests the guild's info. The response's "guild_info" is
 * shown once SubStart has run: emblem, name, level, member count and a one-column list with one
 * GuildMemberInfoBar per entry of its "member" array. Each row receives the static m_CBGotoFriend.
 * The close button plays "dialogOut" unless a request is loading, and EndDialog destroys the
 * dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class GuildMemberInfoBox : GameListView
{
    private HudInput m_btClose;
    private JsonData m_jsGuildInfo;
    private JsonData m_jsMemberInfo;
    private TypogenicText m_textGuildName;
    private TypogenicText m_textLevel;
    private TypogenicText m_textMember;
    private GuildEmblem m_guildIcon;

    /// <summary>
    /// Static, so one callback is shared by every instance; UpdateListItem copies it into each row.
    /// </summary>
    public static System.Action m_CBGotoFriend
    {
        get;
        set;
    }
    bool m_bSubStartDone = false;

    /// <summary>
    /// Set by SetGuildId; CheckSetGuildId polls it, so dlgReady and SetGuildId may be called in
    /// either order.
    /// </summary>
    bool m_bSetGuildIdDone = false;
    private int m_nGuildId = -1;
    protected override void SubStart()
    {
        m_btClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_btClose.SetMouseUpCallback(CBCloseClick);
        m_textGuildName = transform.Find("DLG/text_guild_name").GetComponent<TypogenicText>();
        m_textGuildName.Text = string.Empty;
        m_textLevel = transform.Find("DLG/text_lv").GetComponent<TypogenicText>();
        m_textLevel.Text = string.Empty;
        m_textMember = transform.Find("DLG/text_member").GetComponent<TypogenicText>();
        m_textMember.Text = string.Empty;
        m_guildIcon = transform.Find("DLG/guild_icon").GetComponent<GuildEmblem>();

        m_bSubStartDone = true;
    }
    public override void UpdateListItem(GameListItem goList)
    {
        if(goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        goList.gameObject.SetActive(true);
        GuildMemberInfoBar gjb = goList.GetComponent<GuildMemberInfoBar>();
        gjb.m_CBGotoFriend = m_CBGotoFriend;
        // The row's ItemId indexes straight into the member array; the dialog applies no sorting.
        gjb.Init(m_jsMemberInfo[gjb.ItemId]);
    }
    public override GameObject GetListItem()
    {
        GameObject goMemberInfoBar = (GameObject) Instantiate(Resources.Load("UI/guild/guild_member_info_bar"));
        return goMemberInfoBar;
    }
    void Update()
    {
    }
    private void CBCloseClick(GameObject go)
    {
        if(!CallService.Use(this).IsLoading())
        {
            // The dialog is only animated out here; it is destroyed in EndDialog.
            GetComponent<Animator>().Play("dialogOut");
        }
    }
    public void dlgReady()
    {   
        StartCoroutine(CheckSetGuildId());
    }
    public void EndDialog()
    {
        Destroy(gameObject);
    }
    IEnumerator CheckSetGuildId () 
    {
        while (!m_bSetGuildIdDone)
        {
            yield return new WaitForEndOfFrame();
        }
        CallService.Use(this).GetGuildInfoList(CBGetGuildInfoListDone, m_nGuildId);
    }
    public void SetGuildId(int nGuildId)
    {
        m_nGuildId = nGuildId;
        m_bSetGuildIdDone = true;
    }
    public IEnumerator UpdateGuildMemberInfoSlot()
    {
        while(!m_bSubStartDone)
        {
            yield return new WaitForEndOfFrame();
        }
        m_guildIcon.m_guildIconId = int.Parse(m_jsGuildInfo["emblem_id"].ToString());
        m_guildIcon.ShowGuildIconPic();
        m_textGuildName.Text = m_jsGuildInfo["name"].ToString();
        m_textLevel.Text = GameUtil.TEXT("guild_join_bar_level", m_jsGuildInfo["level"].ToString());
        int m_nCurrentMember = int.Parse(m_jsGuildInfo["num_member"].ToString());
        int m_nMaxMember = int.Parse(m_jsGuildInfo["max_member"].ToString());
        string strMemberCapacity = GameUtil.TEXT("guild_join_bar_member");
        // Fills the template's "%d1" and "%d2" placeholders, e.g. 8 members of 20 turns "%d1/%d2"
        // into "8/20".
        strMemberCapacity = strMemberCapacity.Replace("%d1", "" + m_nCurrentMember);
        strMemberCapacity = strMemberCapacity.Replace("%d2", "" + m_nMaxMember);
        m_textMember.Text = strMemberCapacity;

        m_jsMemberInfo = m_jsGuildInfo["member"];
        // Row count comes from the member array, laid out one per row.
        m_nDataCount = m_jsMemberInfo.Count;
        m_nNumColInRow = 1;
        InitItem(true);
    }
    private void CBGetGuildInfoListDone(bool bAccess, string result)
    {
        if(bAccess == true)
        {
            JsonReader reader = new JsonReader(result);
            var data = JsonMapper.ToObject(reader);
            string status = data["status"].ToString();
            if(status == "1")
            {
                JsonData jsData = data["data"];
                m_jsGuildInfo = jsData["guild_info"];
                // A coroutine is used because the response may arrive before SubStart has looked
                // up the text fields.
                StartCoroutine(UpdateGuildMemberInfoSlot());
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
}
