/*
 * Player card for a social feed entry. Show stores the message, looks up the child widgets and
 * fills the avatar, name, level and, in mode 3, an arena rank title. The card's buttons send a
 * friend request for the stored user id or visit that player through CallService. Each response is
 * parsed as JSON and, when its status is "1", merged into the game save. A successful visit
 * records the friend's picture, face id and name in ScenePrepareF statics, then invokes
 * m_CBGotoFriend, which the owner sets after Show.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;

public partial class DialogFeedPlayer : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Show also calls InitGF, so the widget lookups and button wiring can run more than once
        // for one dialog.
        InitGF();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void InitGF()
    {
        this.m_avatar = transform.Find("DLG/avatar").GetComponent<UserAvatar>();
        m_btrequest = transform.Find("DLG/bt_request").GetComponent<HudInput>();
        m_btvisit = transform.Find("DLG/bt_visit").GetComponent<HudInput>();
        m_btclose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_textplayername = transform.Find("DLG/text_player_name").GetComponent<TextMesh>();
        m_textplayerlevel = transform.Find("DLG/text_player_level").GetComponent<TypogenicText>();
        m_textplayerrank = transform.Find("DLG/text_player_rank").GetComponent<TypogenicText>();

        m_btrequest.SetMouseUpCallback((GameObject g) =>
        {
            RequestFriend();
        });
        m_btvisit.SetMouseUpCallback((GameObject g) =>
        {
            // The visit target is read from the stored message, which after Show in modes 3 and 4
            // is the same id as m_strUserID.
            VisitFriend(m_Smsg.content.subject.user_id);
        });
    }

    private void VisitFriend(string strFriendId)
    {
        // A visit is skipped while another CallService request is still loading, so repeated taps
        // do not start parallel visits.
        if (!CallService.Use(this).IsLoading())
        {
            CallService.Use(this).VisitFriend(CBVisitFriend, strFriendId);
        }
    }

    private void CBVisitFriend(bool bAccess, string strResult)
    {
        // A reply whose status is not "1" does nothing; only a failed server call shows the error
        // box.
        if (bAccess)
        {
            JsonReader r = new JsonReader(strResult);
            JsonData js = JsonMapper.ToObject(r);
            if (js["status"].ToString() == "1")
            {
                JsonData data = js["data"];
                GamePlay.data.UpdateGameSave(data, false);
                // The friend's picture, face id and name are stored in ScenePrepareF statics
                // before m_CBGotoFriend fires, so whatever that callback opens can read them.
                ScenePrepareF.s_strFbId = m_Smsg.content.subject.img;
                ScenePrepareF.s_strAvatarId = "" + m_Smsg.content.subject.face_id;
                ScenePrepareF.s_strFriendName = m_Smsg.content.subject.username;
                if (m_CBGotoFriend != null)
                {
                    m_CBGotoFriend();
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
        }
    }

    private void RequestFriend()
    {
        // Unlike VisitFriend, this call has no IsLoading check, so each tap sends a request.
        CallService.Use(this).RequestFriend(CBReqFriend, this.m_strUserID);
    }

    private void CBReqFriend(bool access, string result)
    {
        if (access)
        {
            JsonReader r = new JsonReader(result);
            JsonData js = JsonMapper.ToObject(r);
            if (js["status"].ToString() == "1")
            {
                JsonData data = js["data"];
                GamePlay.data.UpdateGameSave(data, true);

                // The server's friend_status header and detail are shown when present; otherwise
                // the save update is the only effect.
                if (GameUtil.JsonDataContainsKey(data, "friend_status"))
                {
                    JsonData jsFriendStatus = data["friend_status"];
                    GameUtil.ShowMessageBox(jsFriendStatus["header"].ToString().ToUpper(), jsFriendStatus["detail"].ToString(), null, "UI_9");
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox("ERROR", "Can not connect server.", null, "UI_9");
        }
    }


    /// <summary>
    /// Mode 3 fills the card and also reads a rank from info2. Mode 4 fills the same fields and
    /// leaves the rank blank. Any other mode leaves the widgets and m_strUserID untouched, so the
    /// self check below compares whatever id was stored earlier.
    /// </summary>
    public void Show(Smsg msg, int mode)
    {
        m_Smsg = msg;
        InitGF();

        if (mode == 3)
        {
            char[] spl = { ',' };
            // info2 is comma-separated, and index 5 holds the arena rank key; fewer than six
            // fields throws. Example: a sixth field of "3" shows the "arena_alias_3" text, while
            // "-1" or a non-number leaves the rank empty.
            string[] sInfo = msg.content.verb.info2.Split(spl);

            this.m_avatar.m_bShowSelf = false;
            this.m_strUserID = msg.content.subject.user_id;

            this.m_avatar.strUrl = msg.content.subject.img;
            this.m_textplayername.text = msg.content.subject.username;

            this.m_avatar.m_avatarId = msg.content.subject.face_id;
            this.m_avatar.ShowPic();

            this.m_textplayerlevel.Text = GameUtil.TEXT("LEVEL") + " : " + msg.content.subject.user_level;

            if (!sInfo[5].Equals("-1"))
            {
                int rankKey = 0;
                if (Int32.TryParse(sInfo[5], out rankKey))
                {
                    string title = GameUtil.TEXT("arena_alias_" + rankKey).ToUpper();
                    this.m_textplayerrank.Text = GameUtil.TEXT("arena_rank") + " : " + title;
                }
                else
                {
                    this.m_textplayerrank.Text = string.Empty;
                }
            }
            else
            {
                this.m_textplayerrank.Text = string.Empty;
            }
        }
        else if (mode == 4)
        {
            this.m_avatar.m_bShowSelf = false;

            this.m_strUserID = msg.content.subject.user_id;

            this.m_avatar.strUrl = msg.content.subject.img;
            this.m_textplayername.text = msg.content.subject.username;

            this.m_avatar.m_avatarId = msg.content.subject.face_id;
            this.m_avatar.ShowPic();

            this.m_textplayerlevel.Text = GameUtil.TEXT("LEVEL") + " : " + msg.content.subject.user_level;

            this.m_textplayerrank.Text = string.Empty;
        }

        // On the player's own card, both buttons are disabled and dimmed with 0.3. For other
        // players a friend request is always enabled, and a visit is enabled only when the current
        // scene name contains "ScenePrepareS".
        if (this.m_strUserID.Equals(UserDetails.get().user_id))
        {
            m_btvisit.m_bEnable = false;
            m_btrequest.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btrequest.gameObject, 0.3f);
            GameUtil.UpdateBtnSelected(m_btvisit.gameObject, 0.3f);
        }
        else
        {
            if (SceneManage.curScene.m_SceneName.Contains("ScenePrepareS"))
            {
                m_btvisit.m_bEnable = true;
                GameUtil.UpdateBtnSelected(m_btvisit.gameObject, 1.0f);
            }
            else
            {
                m_btvisit.m_bEnable = false;
                GameUtil.UpdateBtnSelected(m_btvisit.gameObject, 0.3f);

            }
            m_btrequest.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btrequest.gameObject, 1.0f);
        }
    }

    private void OnBtRequest(GameObject g)
    {
        RequestFriend();
    }

    private void OnBtVisitFriend(GameObject g)
    {
        VisitFriend(m_Smsg.content.subject.user_id);
    }
}
