/*
 * Runs the dialog that lists incoming friend requests and lets the player accept or decline each
 * one. dlgReady asks the service for the "friend_request" list. CBFriendList parses the reply,
 * updates the save data and passes the "friend" object to UpdateIcon, which sets the row count and
 * rebuilds the rows. UpdateListItem fills each visible row and points its callback at
 * CBFriendAction, which sends AcceptFriend. CBAcceptFriend then shows the server's message and
 * fetches the list again, so the rows and count follow each decision.
 */
using UnityEngine;
using LitJson;
using System;

public class FriendRequestBox : GameListView
{
    private HudInput m_btClose;
    public Action m_CBSelectFriend;
    /// <summary>
    /// Array of request records, replaced on each UpdateIcon. Rows index it by ItemId.
    /// </summary>
    JsonData m_jsData;

    protected override void SubStart() {
        m_btClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_btClose.SetMouseUpCallback(CBCloseClick);
    }

    /// <summary>
    /// Rows whose ItemId falls outside 0 to m_nDataCount-1 are hidden. For example, with 3 requests
    /// and 5 rows, ItemIds 3 and 4 are hidden.
    /// </summary>
    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
            goList.GetComponent<FriendRequestBar>().InitData(m_jsData[goList.ItemId]);
            goList.GetComponent<FriendRequestBar>().m_CBClick = CBFriendAction;
            // Copies the list's m_Drag to every HudInput in the row, buttons included, so each one
            // shares the list's drag setting.
            HudInput[] aryhud = goList.GetComponentsInChildren<HudInput>();
            if (aryhud != null)
            {
                foreach (HudInput hd in aryhud)
                {
                    hd.m_Drag = m_Drag;
                }
            }
        }
    }
    public override GameObject GetListItem()
    {
        GameObject result = (GameObject)GameObject.Instantiate(Resources.Load("UI/friend/friend_request_bar"));
        return result;
    }
    void Update()
    {
     
    }
    void CBCloseClick(GameObject go)
    {
        // Closing is ignored while a service call is in progress. Otherwise the dialogOut
        // animation plays.
        if (!CallService.Use(this).IsLoading())
            GetComponent<Animator>().Play("dialogOut");
    }

    void CBFriendList(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader jsReader = new JsonReader(strResult);
            JsonData jsData = JsonMapper.ToObject(jsReader);
            // Only status "1" is acted on. Any other status leaves the list as it is and shows no
            // message.
            if (jsData["status"].ToString() == "1")
            {
                JsonData jsDat = jsData["data"];
                GamePlay.data.UpdateGameSave(jsDat, true);
                UpdateIcon(jsDat["friend"]);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
        }
    }
    private void CBAcceptFriend(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader jsReader = new JsonReader(strResult);
            JsonData jsData = JsonMapper.ToObject(jsReader);
            if (jsData["status"].ToString() == "1")
            {
                JsonData jsDat = jsData["data"];
                GamePlay.data.UpdateGameSave(jsDat, true);
                JsonData jsdt = jsDat["friend_status"];
                GameUtil.ShowMessageBox(jsdt["header"].ToString().ToUpper(), jsdt["detail"].ToString(), null, "UI_9");
                // After an accept or decline succeeds, the list is requested again and rebuilt
                // from the new reply through CBFriendList.
                CallService.Use(this).FriendList(CBFriendList, "friend_request");
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
        }
    }
    /// <summary>
    /// Expects an object that holds a "friend_request" array. It lays the rows out in one column,
    /// calls InitItem(true) to rebuild them, and writes the request count into the header text.
    /// </summary>
    public void UpdateIcon(JsonData jsDat)
    {
        m_jsData = jsDat["friend_request"];
        m_nDataCount = m_jsData.Count;
        m_fOffsetY = 0.1f;
        m_nNumColInRow = 1;
        InitItem(true);
        TypogenicText vt = transform.Find("DLG/bg/text_youhave").GetComponent<TypogenicText>();
        vt.Text = GameUtil.TEXT("friend_friendrequest_num", m_jsData.Count).ToUpper();
    }

    public void dlgReady()
    {
        CallService.Use(this).FriendList(CBFriendList, "friend_request");
    }
    public void EndDialog()
    {
        GameObject.Destroy(gameObject);
    }
    /// <summary>
    /// strCmd passes through unchanged, "0" or "1" as set by FriendRequestBar, together with the
    /// row's pid.
    /// </summary>
    void CBFriendAction(String strCmd, String playerId)
    {
        CallService.Use(this).AcceptFriend(CBAcceptFriend, strCmd, playerId);
    }
}
