/*
 * Shows a grid of selectable player avatars and saves the chosen one to the server when the dialog
 * is closed. SubStart sets up a seven-cell grid (four per row) and records the avatar id the
 * player had on opening. UpdateListItem fills each cell. Clicking a cell writes the choice
 * straight into GamePlay.data.Player.AVATARID and redraws the large header picture. OnBack
 * compares that id with the recorded one: if it changed, the dialog calls the UpdateAvatar service
 * and closes only in CBUpdateAvatarDone, after the server replies with status "1".
 */
using UnityEngine;
using LitJson;

public partial class AvatarDialogList : GameListView
{
    protected override void SubStart()
    {
        // The first six cells show built-in pictures; the last cell is the fbid picture, which
        // UpdateListItem and OnIconClick both test for with m_nDataCount - 1.
        m_nDataCount = 7;
        m_nNumColInRow = 4;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;
        // Kept as the id from when the dialog opened, so OnBack can tell whether the player
        // changed it.
        m_nCurrentPicId = GamePlay.data.Player.AVATARID;
        transform.Find("avatar_back").GetComponent<HudInput>().SetMouseUpCallback((go) =>
        {
            OnBack(go);
        });

        m_currentAvatar = transform.Find("avatar_pic").GetComponent<UserAvatar>();

        InitItem(true);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Cells outside 0..m_nDataCount-1 are hidden, because the view can hold more cells than
        // there is data.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        goList.gameObject.SetActive(true);

        // Gives the cell the list's drag handler, so a drag that starts on an icon still scrolls
        // the list.
        goList.GetComponent<HudInput>().m_Drag = m_Drag;
        goList.GetComponent<HudInput>().SetMouseUpCallback((go) =>
        {
            OnIconClick(go);
        });

        UserAvatar userAvatar = goList.GetComponent<UserAvatar>();

        // The last cell appears only when UserDetails has a non-empty fbid; otherwise it stays
        // hidden and cannot be clicked.
        if (goList.ItemId == m_nDataCount - 1)
        {
            if (UserDetails.get().fbid != string.Empty)
            {
                // Avatar id 0 marks the fbid picture, which is loaded from strUrl instead of the
                // built-in set.
                userAvatar.m_avatarId = 0;

                userAvatar.strUrl = UserDetails.get().fbid;
                userAvatar.ShowPic();
            } else
            {
                goList.gameObject.SetActive(false);
            }
            return;
        }

        // Cell ids are shifted by one so that id 0 stays free for the fbid picture: for example,
        // cell 2 shows avatar 3.
        userAvatar.m_avatarId = goList.ItemId + 1; 
        userAvatar.ShowSummonerPic();
    }

    void OnBack(GameObject go)
    {
        // No request is sent while another service call is loading, so that press does nothing and
        // the dialog stays open.
        if (GamePlay.data.Player.AVATARID != m_nCurrentPicId)
        {
            if (!CallService.Use(this).IsLoading())
            {
                CallService.Use(this).UpdateAvatar(CBUpdateAvatarDone, "" + GamePlay.data.Player.AVATARID);
            }
            
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Server reply to UpdateAvatar. Only status "1" applies the returned save data and closes the
    /// dialog. A transport failure shows an error box and leaves the dialog open.
    /// </summary>
    public void CBUpdateAvatarDone(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData DataGet = JsonMapper.ToObject(reader);
            if (DataGet["status"].ToString() == "1")
            {
                JsonData data = DataGet["data"];
                GamePlay.data.UpdateGameSave(data, true);
                gameObject.SetActive(false);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(
            GameUtil.TEXT("ERROR"),
            GameUtil.TEXT("alert_access_server_fail"), () => { }, "UI_7");
        }
    }

    void OnIconClick(GameObject go)
    {
        GameListItem tempItem = go.GetComponent<GameListItem>();

        if (tempItem.ItemId == m_nDataCount - 1)
        {
            if (UserDetails.get().fbid != string.Empty)
            {
                // The choice is stored locally right away; it reaches the server only through
                // OnBack.
                GamePlay.data.Player.AVATARID = 0;

                m_currentAvatar.m_avatarId = 0;
                // Unlike the list icons (see GetListItem), the header picture is flagged to show
                // the player's own picture when the fbid picture is chosen.
                m_currentAvatar.m_bShowSelf = true;
                m_currentAvatar.strUrl = UserDetails.get().fbid;

                m_currentAvatar.ShowPic();
                return;
            }
            else
                UpdateAvatartToSummonerPic(tempItem.ItemId);
        }
        else
        {

        UpdateAvatartToSummonerPic(tempItem.ItemId);
        }
    }

    /// <summary>
    /// Turns a cell index into an avatar id with the same +1 shift as UpdateListItem: cell 0 stores
    /// AVATARID 1.
    /// </summary>
    void UpdateAvatartToSummonerPic(int nId)
    {
        GamePlay.data.Player.AVATARID = nId + 1;
        m_currentAvatar.m_avatarId = GamePlay.data.Player.AVATARID;


        m_currentAvatar.ShowSummonerPic();
    }

    public override GameObject GetListItem()
    {
        GameObject go = Instantiate((GameObject)Resources.Load("icon/playerIcon/avatar_pic_icon")) as GameObject;
        // New cells take their starting scale from the drag handler, so they match the cells
        // already in the list.
        go.transform.localScale = m_Drag.ItemStartScale();


        UserAvatar userAvatar = go.GetComponent<UserAvatar>();
        // Cells start with m_bShowSelf cleared; only m_currentAvatar has it set, in OnIconClick.
        userAvatar.m_bShowSelf = false;
        return go;
    }

    public override void SetLayer(int nLayer)
    {
        // The root goes on nLayer and the named children go one layer above it. The children are
        // set after the root, so their layer is the one that remains if the root call also reaches
        // them.
        GameUtil.ChangeLayers(nLayer, gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("list").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("bgFrameMask").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("avatar_back").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("avatar_pic").gameObject);
    }
}
