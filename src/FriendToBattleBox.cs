/*
 * Runs the dialog that lists friends available as battle helpers. SubStart only starts when the
 * asset loader reports ready: it wires the close button and requests the "friend_to_battle" list.
 * CBFriendList passes the reply's "friend" object to UpdateIcon, which stores it, takes the row
 * count from its array and rebuilds the rows. UpdateListItem gives each visible row its record and
 * the owner's m_CBSelectFriend, so a tap reaches the owner with the chosen friend already in
 * GamePlay.m_jsFriendUse.
 */
using UnityEngine;
using LitJson;
using System;

public class FriendToBattleBox : GameListView
{
    private int nIconLayer = 0;
    private HudInput m_btClose;
    /// <summary>
    /// Holds the "friend" object. Rows read its "friend_to_battle" array by ItemId.
    /// </summary>
    JsonData m_jsUSe;
    public Action m_CBSelectFriend;

    private int m_nNumFriend;
    private int m_nNumOther;

    protected override void SubStart()
    {
        // If the loader is not ready, the close button is not wired and no list is requested, so
        // the dialog stays empty.
        if(ABLoader.IsReady())
        {
            m_btClose = transform.Find("bt_close").GetComponent<HudInput>();
            m_btClose.SetMouseUpCallback(CBCloseClick);

            CallService.Use(this).FriendList(CBFriendList, "friend_to_battle");
        }
    }
    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
            JsonData jsData = null;

            {
                jsData = m_jsUSe["friend_to_battle"];
            }
            goList.GetComponent<FriendToBattleBar>().InitData(jsData[goList.ItemId]);
            // The owner's callback goes to the row unchanged. FriendToBattleBar sets
            // GamePlay.m_jsFriendUse before calling it.
            goList.GetComponent<FriendToBattleBar>().m_CBClick = m_CBSelectFriend;
            goList.GetComponent<HudInput>().m_bEnable = true;
        }
    }
    public override GameObject GetListItem()
    {
        GameObject result = GameObject.Instantiate(
            (GameObject)Resources.Load("UI/prepareBattle/friend_to_battle_bar"));
        return result;
    }
    void Update()
    {
    }

    void CBCloseClick(GameObject go)
    {
        // Closing destroys the dialog at once, with no animation, but not while a service call is
        // loading.
        if (!CallService.Use(this).IsLoading())
            GameObject.Destroy(gameObject);
    }
    void CBFriendList(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader jsReader = new JsonReader(strResult);
            JsonData jsData = JsonMapper.ToObject(jsReader);
            // On status "1" the rows are rebuilt. Unlike the request list, the save data is not
            // updated here.
            if (jsData["status"].ToString() == "1")
            {
                JsonData jsDat = jsData["data"];
                UpdateIcon(jsDat["friend"]);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
    public void UpdateIcon(JsonData jsDat)
    {
        m_jsUSe = jsDat;
        // The row count equals the array length. Rows outside it are hidden by UpdateListItem.
        m_nNumFriend = m_jsUSe["friend_to_battle"].Count;

        m_nDataCount = m_nNumFriend;
        m_nNumColInRow = 1;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;
        InitItem(true);
    }
}
