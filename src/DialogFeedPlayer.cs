/*
 * Player card opened from a feed message: it shows the avatar, name, level and, in mode 3, the
 * arena rank, and it offers friend-request and visit buttons. Show stores the message, runs InitGF
 * to find the children and wire the buttons, then fills the fields and sets which buttons are
 * enabled. Each button calls the server through CallService, and the reply handlers parse JSON and
 * act only when "status" is "1". A successful visit loads the friend's save data, puts the
 * friend's identity in ScenePrepareF's static fields and calls m_CBGotoFriend, which the owning
 * dialog sets.
 */
using System;
using UnityEngine;
using LitJson;

public class DialogFeedPlayer : MonoBehaviour
{
    private HudInput m_btrequest;
    private HudInput m_btvisit;
    private HudInput m_btclose;

    private TextMesh m_textplayername;
    private TypogenicText m_textplayerlevel;
    private TypogenicText m_textplayerrank;
    private UserAvatar m_avatar;
    private string m_strUserID;
    private Smsg m_Smsg;
    /// <summary>
    /// Assigned by DialogFeedShow right after Show, and called only after a successful visit.
    /// </summary>
    internal Action m_CBGotoFriend;


    // Use this for initialization
    private void Start()
    {
        InitGF();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void InitGF()
    {
        m_avatar = transform.Find("DLG/avatar").GetComponent<UserAvatar>();
        m_btrequest = transform.Find("DLG/bt_request").GetComponent<HudInput>();
        m_btvisit = transform.Find("DLG/bt_visit").GetComponent<HudInput>();
        m_btclose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_textplayername = transform.Find("DLG/text_player_name").GetComponent<TextMesh>();
        m_textplayerlevel = transform.Find("DLG/text_player_level").GetComponent<TypogenicText>();
        m_textplayerrank = transform.Find("DLG/text_player_rank").GetComponent<TypogenicText>();

        m_btrequest.SetMouseUpCallback(g => RequestFriend());
        // The lambda reads m_Smsg when the button is clicked, so the visit goes to the subject of
        // the most recent message passed to Show.
        m_btvisit.SetMouseUpCallback(g => VisitFriend(m_Smsg.content.subject.user_id));
    }

    private void VisitFriend(string strFriendId)
    {
        // Clicks are ignored while another service call is loading.
        if (CallService.Use(this).IsLoading() == false)
            CallService.Use(this).VisitFriend(CBVisitFriend, strFriendId);
    }

    private void CBVisitFriend(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(strResult);
            JsonData js = JsonMapper.ToObject(reader);
            // Any status other than "1" is dropped without a message.
            if (js["status"].ToString() == "1")
            {
                JsonData data = js["data"];
                GamePlay.data.UpdateGameSave(data, false);
                ScenePrepareF.s_strFbId = m_Smsg.content.subject.img;
                // Concatenating with an empty string turns face_id into a string.
                ScenePrepareF.s_strAvatarId = string.Empty + m_Smsg.content.subject.face_id;
                ScenePrepareF.s_strFriendName = m_Smsg.content.subject.username;
                if (m_CBGotoFriend != null)
                    m_CBGotoFriend();
            }
        }
        else
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
    }

    private void RequestFriend()
    {
        // Unlike a visit, this sends without checking whether a call is loading; it uses the user
        // ID that Show stored.
        CallService.Use(this).RequestFriend(CBReqFriend, m_strUserID);
    }

    private void CBReqFriend(bool access, string result)
    {
        if (access == true)
        {
            JsonReader reader = new JsonReader(result);
            JsonData js = JsonMapper.ToObject(reader);
            if (js["status"].ToString() == "1")
            {
                JsonData data = js["data"];
                GamePlay.data.UpdateGameSave(data, true);
                // A popup appears only when the reply data has "friend_status"; its header is
                // shown in upper case.
                if (GameUtil.JsonDataContainsKey(data, "friend_status"))
                {
                    JsonData res = data["friend_status"];
                    GameUtil.ShowMessageBox(res["header"].ToString().ToUpper(), res["detail"].ToString(), null, "UI_9");
                }
            }
        }
        else
        {
            // The error text here is literal, whereas the visit path looks its text up through
            // GameUtil.TEXT.
            GameUtil.ShowMessageBox("ERROR", "Can not connect server.", null, "UI_9");
        }
    }

    public void Show(Smsg msg, int mode)
    {
        m_Smsg = msg;
        InitGF();
        // In mode 3, info2 is a comma-separated list whose element 5 is read as the arena rank
        // number. For "…,7" the rank line reads "arena_rank : " plus the uppercased text of
        // "arena_alias_7". A value of "-1" or a non-numeric value leaves the line empty.
        char[] spliter = { ',' };
        if (mode == 3)
        {
            string[] str = msg.content.verb.info2.Split(spliter);
            m_avatar.m_bShowSelf = false;
            m_strUserID = msg.content.subject.user_id;
            m_avatar.strUrl = msg.content.subject.img;
            m_textplayername.text = msg.content.subject.username;
            m_avatar.m_avatarId = msg.content.subject.face_id;
            m_avatar.ShowPic();
            m_textplayerlevel.Text = GameUtil.TEXT("LEVEL") + " : " + msg.content.subject.user_level;
            if (!str[5].Equals("-1"))
            {
                int nRank = 0;
                if (int.TryParse(str[5], out nRank))
                {
                    string strRank = GameUtil.TEXT("arena_alias_" + nRank).ToUpper();
                    m_textplayerrank.Text = GameUtil.TEXT("arena_rank") + " : " + strRank;
                }
                else
                {
                    m_textplayerrank.Text = string.Empty;
                }
            }
            else
            {
                m_textplayerrank.Text = string.Empty;
            }

        }
        else if (mode == 4)
        {
            m_avatar.m_bShowSelf = false;
            m_strUserID = msg.content.subject.user_id;
            m_avatar.strUrl = msg.content.subject.img;
            m_textplayername.text = msg.content.subject.username;
            m_avatar.m_avatarId = msg.content.subject.face_id;
            m_avatar.ShowPic();
            m_textplayerlevel.Text = GameUtil.TEXT("LEVEL") + " : " + msg.content.subject.user_level;
            m_textplayerrank.Text = string.Empty;
        }
        // m_strUserID is set only in modes 3 and 4. On the viewer's own card, both buttons are
        // disabled and dimmed to 0.3.
        if (m_strUserID.Equals(UserDetails.get().user_id))
        {
            m_btvisit.m_bEnable = false;
            m_btrequest.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btrequest.gameObject, 0.3f);
            GameUtil.UpdateBtnSelected(m_btvisit.gameObject, 0.3f);
        }
        else
        {
            // For other players, visiting is enabled only when the current scene name contains
            // "ScenePrepareS", while a friend request is always allowed.
            if (SceneManage.curScene.m_SceneName.Contains("ScenePrepareS"))
            {
                m_btvisit.m_bEnable = true;
                GameUtil.UpdateBtnSelected(m_btvisit.gameObject, 1);
            }
            else
            {
                m_btvisit.m_bEnable = false;
                GameUtil.UpdateBtnSelected(m_btvisit.gameObject, 0.3f);
            }
            m_btrequest.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btrequest.gameObject, 1);
        }
    }
}
