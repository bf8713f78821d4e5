/*
 * Shows a four-column grid of avatar choices and a preview of the current one. Picking an entry
 * writes GamePlay.data.Player.AVATARID at once and redraws the preview. Nothing is sent until the
 * back button, which calls UpdateAvatar only when the id differs from the one captured in
 * SubStart. A reply with status "1" is merged into the game save and the dialog hides itself.
 */
using UnityEngine;

public class AvatarDialogList : GameListView
{
    private HudInput m_btBack;
    private UserAvatar m_currentAvatar;
    /// <summary>
    /// Avatar id captured when the list starts; OnBack compares the player's current id with it to
    /// choose between sending an update and just closing.
    /// </summary>
    private int m_nCurrentPicId;

    public AvatarDialogList()
    {
    }
    protected override void SubStart()
    {
        // Seven entries: ItemId 0 to 5 map to summoner avatar ids 1 to 6, and ItemId 6 is the fbid
        // picture, which uses avatar id 0.
        m_nDataCount = 7;

        m_nNumColInRow = 4;

        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;

        m_nCurrentPicId = GamePlay.data.Player.AVATARID;
        transform.Find("avatar_back").GetComponent<HudInput>().SetMouseUpCallback(OnBack);
        m_currentAvatar = transform.Find("avatar_pic").GetComponent<UserAvatar>();
        InitItem(true);
    }
    public override void UpdateListItem(GameListItem goList)
    {
        // Item objects whose ItemId falls outside 0..6 are hidden rather than filled.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        goList.gameObject.SetActive(true);
        goList.GetComponent<HudInput>().m_Drag = m_Drag;
        goList.GetComponent<HudInput>().SetMouseUpCallback(OnIconClick);

        UserAvatar pic = goList.GetComponent<UserAvatar>();

        if (goList.ItemId == m_nDataCount - 1)
        {
            if (UserDetails.get().fbid != string.Empty)
            {
                pic.m_avatarId = 0;
                pic.strUrl = UserDetails.get().fbid;
                pic.ShowPic();
            }
            else
            {
                goList.gameObject.SetActive(false);
            }
        }
        else
        {
            pic.m_avatarId = goList.ItemId + 1;
            pic.ShowSummonerPic();
        }
    }
    private void OnBack(GameObject go)
    {
        if (GamePlay.data.Player.AVATARID != m_nCurrentPicId)
        {
            // While a request is loading the press is ignored; the dialog stays open until
            // CBUpdateAvatarDone closes it.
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

    public void CBUpdateAvatarDone(bool access, string result)
    {
        if (access)
        {
            LitJson.JsonReader jsonReader = new LitJson.JsonReader(result);
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(jsonReader);

            // The dialog closes only on status "1"; any other status leaves it open with no
            // message.
            if (jsonData["status"].ToString() == "1")
            {
                LitJson.JsonData js = jsonData["data"];
                GamePlay.data.UpdateGameSave(js, true);

                gameObject.SetActive(false);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () => { }, "UI_7");
        }
    }


    private void OnIconClick(GameObject go)
    {
        GameListItem gl = go.GetComponent<GameListItem>();

        if (gl.ItemId == m_nDataCount - 1)
        {
            if (UserDetails.get().fbid != string.Empty)
            {
                GamePlay.data.Player.AVATARID = 0;
                m_currentAvatar.m_avatarId = 0;
                m_currentAvatar.m_bShowSelf = true;
                m_currentAvatar.strUrl = UserDetails.get().fbid;
                m_currentAvatar.ShowPic();
            }
            else
            {
                // With an empty fbid the last entry falls back to a summoner picture, giving
                // AVATARID 7 for ItemId 6.
                UpdateAvatartToSummonerPic(gl.ItemId);
           }
        }
        else
        {
            UpdateAvatartToSummonerPic(gl.ItemId);
        }
    }
    private void UpdateAvatartToSummonerPic(int nId)
    {
        GamePlay.data.Player.AVATARID = nId + 1;
        m_currentAvatar.m_avatarId = GamePlay.data.Player.AVATARID;
        m_currentAvatar.ShowSummonerPic();
    }
     
    public override GameObject GetListItem()
    {
         GameObject go = GameObject.Instantiate((GameObject)Resources.Load("icon/playerIcon/avatar_pic_icon"));
         go.transform.localScale = m_Drag.ItemStartScale();
         go.GetComponent<UserAvatar>().m_bShowSelf = false;
         return go;
    }
    public override void SetLayer(int nLayer)
    {
        GameUtil.ChangeLayers(nLayer, gameObject);
        // Child panels go one layer above the dialog root, e.g. nLayer 5 puts the list, mask, back
        // button and preview on layer 6.
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("list").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("bgFrameMask").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("avatar_back").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("avatar_pic").gameObject);
    }
}
