/*
 * Friend dialogs and their list rows: a friend list, incoming friend requests, a search-by-ID
 * dialog, and a row for choosing a friend's hero for battle. FriendListBox and FriendRequestBox
 * fetch JSON through CallService, act only when "status" is "1", store the rows from the "friend"
 * block and call InitItem, after which UpdateListItem fills each row bar by its ItemId. The friend
 * list and request rows send no requests themselves; they pass an ID up through delegate fields
 * the box assigns, and the box makes the call and rebuilds its list from the reply. Successful
 * replies often go through GamePlay.data.UpdateGameSave before the UI changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// Friend list bar.包含方法：Enable(),Disable(),InitData(...).
/// </summary>
public partial class FriendListBar : GameListItem
{

    /// <summary>
    /// Start sets m_bEnable to true again, so the flag is true both when the component is built and
    /// when Unity starts it.
    /// </summary>
    public FriendListBar()
    {
        m_bEnable = true;
    }

    void Start ()
	{
        m_bEnable = true;
	}
	
	void Update ()
	{       
	}

    /// <summary>
    /// Looks up child components once; textName doubles as the "already done" flag, so later
    /// InitData calls reuse the cached references and do not register the click callbacks a second
    /// time.
    /// </summary>
    void InitOBJ()
    {
        if (textName == null)
        {
            textName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
            textLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
            textLoginTime = transform.Find("player_info/text_login_time").GetComponent<TypogenicText>();

            btVisit = transform.Find("bt_visit").GetComponent<HudInput>();
            btSend = transform.Find("bt_send").GetComponent<HudInput>();
            btdel = transform.Find("bt_del").GetComponent<HudInput>();

            textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
            m_sprIcon = transform.Find("hero_info/icon").GetComponent<SpriteRenderer>();
            m_sprElm = transform.Find("hero_info/element").GetComponent<SpriteRenderer>();
            m_stars = transform.Find("hero_info/star").GetComponent<StarShow>();
            goHeroInfo = transform.Find("hero_info").gameObject;

            m_avatar = transform.Find("player_info/icon").GetComponent<UserAvatar>();

            // Visit and send start grey and disabled; InitData enables visit and decides send, so
            // a bar that never gets data keeps both inert.
            GameUtil.UpdateBtnSelected(btVisit, Color.gray);
            GameUtil.UpdateBtnSelected(btSend, Color.gray);
            btVisit.m_bEnable = false;
            btSend.m_bEnable = false;

            btdel.SetMouseUpCallback(CBClick);
            btSend.SetMouseUpCallback(CBClick);
            btVisit.SetMouseUpCallback(CBClick);
        }
    }

    /// <summary>
    /// One handler serves all three buttons; it tells them apart by comparing the clicked object
    /// with the cached button objects.
    /// </summary>
    void CBClick(GameObject go)
    {
        if (go == btdel.gameObject)
        {
            // 朋友 cancel 是刪除 
            string strTitle = GameUtil.TEXT("friend_delete_friend_header");
            // The "%d" placeholder in the localised text is replaced with the friend's display
            // name, not a number.
            string strMessage = GameUtil.TEXT("friend_delete_friend").Replace("%d", m_FriendListData.DisplayName);
            // The delete callback is given to the message box as its action, so the friend ID is
            // handed up from there and not when the button is pressed.
            GameUtil.ShowMessageBoxCANCEL(strTitle, strMessage, () =>
            {
                if (m_CBDelFriend != null)
                {
                    m_CBDelFriend(m_FriendListData.FriendID);
                }
            }, null, "UI_12");
        }
        else if (go == btSend.gameObject)
        {
            if (m_CBSendPointToFriend != null)
            {
                m_CBSendPointToFriend(m_FriendListData.FriendID);
            }
        }
        else if (go == btVisit.gameObject)
        {
            // The ScenePrepareF statics are filled only when a visit callback exists, so nothing
            // is stored for a bar that has no owner.
            if (m_CBVisitFriend != null)
            {
                ScenePrepareF.s_strFbId = m_avatar.strUrl;
                // Concatenating with string.Empty turns the numeric avatar id into text.
                ScenePrepareF.s_strAvatarId = string.Empty + m_avatar.m_avatarId;
                ScenePrepareF.s_strFriendName = m_FriendListData.DisplayName;
                m_CBVisitFriend(m_FriendListData.FriendID);
            }
        }
    }

    /// <summary>
    /// Stores the row data first because CBClick later reads FriendID and DisplayName from
    /// m_FriendListData, then makes sure the child references exist before writing to them.
    /// </summary>
    public void InitData(FriendListData fDat)
    {

        m_FriendListData = fDat;
        InitOBJ();

        // Hero data is keyed as "he" plus the hero ID; for HeroID 12 the key is "he12". A null
        // result hides the whole hero panel.
        gDat = HeroDataBase.CharData("he"+fDat.HeroID);
        if (gDat != null)
        {
            // The shown level is GetLevel plus one, so an EXP that GetLevel maps to 0 displays as
            // level 1.
            textHeroLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + (gDat.GetLevel(fDat.HeroEXP) + 1);
            m_sprIcon.sprite = gDat.GetCharIcon();
            m_sprElm.sprite = gDat.GetElementIcon();
            m_stars.ShowStar( gDat.Stars);
            goHeroInfo.SetActive(true);
        }
        else
        {
            goHeroInfo.SetActive(false);
        }

        textName.text = fDat.DisplayName;
        textLoginTime.Text = GameUtil.TEXT("last_login").Replace("%d", fDat.LastLogin);
        textLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + fDat.Level;

        
        m_avatar.m_avatarId = fDat.AvatarID;
        m_avatar.strUrl = fDat.Avatar;
        m_avatar.ShowPic();


        // The send button is enabled only when IsCanSend reports true; otherwise it is reset to
        // grey and disabled, since the same bar may have been enabled by earlier data.
        if (fDat.IsCanSend())
        {
            // 朋友送免費SocialIUser
            GameUtil.UpdateBtnSelected(btSend, Color.white);
            btSend.m_bEnable = true;
        }
        else 
        {
            GameUtil.UpdateBtnSelected(btSend, Color.gray);
            btSend.m_bEnable = false;
        }
        btVisit.m_bEnable = true;
        GameUtil.UpdateBtnSelected(btVisit, Color.white);
    }

    /// <summary>
    /// Toggles only the HudInput on the bar's root object; the child buttons keep their own
    /// m_bEnable values.
    /// </summary>
    internal void Enable()
    {
        GetComponent<HudInput>().m_bEnable = true;
    }

    internal void Disable()
    {
        GetComponent<HudInput>().m_bEnable = false;
    }

    void agl()
    {
        if (m_CBDelFriend != null)
        {
            m_CBDelFriend(m_FriendListData.FriendID);
        }
    }
}
public partial class FriendListBox : GameListView
{


    public FriendListBox()
    {
    }

    /// <summary>
    /// Send-all stays disabled until UpdateIcon has seen the friend data and found a friend that
    /// can receive points.
    /// </summary>
    protected override void SubStart()
    {
        m_btClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_btSendAll = transform.Find("DLG/bt_send_all_gift").GetComponent<HudInput>();
        m_btClose.SetMouseUpCallback(CBCloseClick);
        m_btSendAll.SetMouseUpCallback(CBSendAllClick);

        m_btSendAll.m_bEnable = false;
        GameUtil.UpdateBtnSelected(m_btSendAll, GameUtil.colorDisable);
    }

    /// <summary>
    /// Any item whose ItemId is outside 0 to m_nDataCount - 1 is hidden; with 3 friends, items 3
    /// and above stay inactive.
    /// </summary>
    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        goList.gameObject.SetActive(true);
        // The three delegates are assigned again on every update, so a bar always reports to this
        // box whichever row it now shows.
        goList.GetComponent<FriendListBar>().InitData(m_listAllFriend[goList.ItemId]);
        goList.GetComponent<FriendListBar>().m_CBDelFriend = OnDelFriend;
        goList.GetComponent<FriendListBar>().m_CBSendPointToFriend = OnSendPoint;
        goList.GetComponent<FriendListBar>().m_CBVisitFriend = OnVisitFriend;

        // Every HudInput in the bar is given the list's m_Drag value, the buttons included.
        HudInput[] listHud = goList.GetComponentsInChildren<HudInput>();
        if (listHud != null)
        {
            foreach (HudInput input in listHud)
            {
                input.m_Drag = m_Drag;
            }
        }

    }

    /// <summary>
    /// Loads the row prefab from Resources and makes a new instance on every call.
    /// </summary>
    public override GameObject GetListItem()
    {
        GameObject go = Instantiate((GameObject)Resources.Load("UI/friend/friend_list_bar"));
        return go;
    }

    void Update ()
	{}

    void CBCloseClick(GameObject go)
    {
        // Close is ignored while CallService reports a request loading; otherwise it only starts
        // the "dialogOut" animation, and destroying the object is left to EndDialog.
        if (!CallService.Use(this).IsLoading())
            GetComponent<Animator>().Play("dialogOut");
    }

    void CBSendAllClick(GameObject go)
    {
        if (!CallService.Use(null).IsLoading())
            CallService.Use(null).SendPointToAll(CBSendPointToFriend);
    }
    /// <summary>
    /// Each row action does nothing while a request is loading, so a second tap during a pending
    /// call is dropped rather than queued.
    /// </summary>
    void OnDelFriend(string strFriendId)
    {
        if (!CallService.Use(this).IsLoading())
            CallService.Use(this).DeleteFriend(CBDelFriend, strFriendId);
    }
    void OnSendPoint(string strFriendId)
    {
        if (!CallService.Use(this).IsLoading())
            CallService.Use(this).SendPointToFriend(CBSendPointToFriend, strFriendId);
    }
    void OnVisitFriend(string strFriendId)
    {
        if (!CallService.Use(this).IsLoading())
            CallService.Use(this).VisitFriend(CBVisitFriend, strFriendId);
    }


    /// <summary>
    /// Handles the friend list reply. A status other than "1" is ignored with no message; a failed
    /// call shows the server-error box.
    /// </summary>
    void CBFriendList(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader r = new JsonReader(strResult);
            JsonData jsAll = JsonMapper.ToObject(r);
            if (jsAll["status"].ToString() == "1")
            {
                JsonData jData = jsAll["data"];
                // The first load passes true to UpdateIcon's bSetSratr, while a reload over
                // existing rows passes false to InitItem.
                if (m_nDataCount > 0)
                    UpdateIcon(jData["friend"], false);
                else
                    UpdateIcon(jData["friend"]);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
        }
    }

    /// <summary>
    /// A successful delete rebuilds the list from the "friend" block in the reply, so the removed
    /// friend disappears without a second fetch.
    /// </summary>
    void CBDelFriend(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader r = new JsonReader(strResult);
            JsonData jsAll = JsonMapper.ToObject(r);
            if (jsAll["status"].ToString() == "1")
            {
                JsonData jData = jsAll["data"];
                UpdateIcon(jData["friend"]);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
        }
    }
    /// <summary>
    /// Serves both the single send and send-all; the list is rebuilt first so send buttons reflect
    /// the new state, then the success box is shown.
    /// </summary>
    void CBSendPointToFriend(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader r = new JsonReader(strResult);
            JsonData jsAll = JsonMapper.ToObject(r);
            if (jsAll["status"].ToString() == "1")
            {
                JsonData jData = jsAll["data"];
                UpdateIcon(jData["friend"]);
                GameUtil.ShowMessageBox(GameUtil.TEXT("SUCCESS"), GameUtil.TEXT("send_socialpoint_to_friend"), null, "UI_9");
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
        }
    }
    /// <summary>
    /// A successful visit loads the reply into the game save with false as the second argument and
    /// then calls m_CBGotoFriend if one is set; the list itself is not changed.
    /// </summary>
    void CBVisitFriend(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader r = new JsonReader(strResult);
            JsonData jsAll = JsonMapper.ToObject(r);
            if (jsAll["status"].ToString() == "1")
            {
                JsonData jData = jsAll["data"];
                GamePlay.data.UpdateGameSave(jData, false);
                if (m_CBGotoFriend!=null)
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


    /// <summary>
    /// Replaces m_listAllFriend with a fresh list built from jsDat["your_friend"] and sets
    /// m_nDataCount to its length before InitItem, which UpdateListItem relies on for its range
    /// check.
    /// </summary>
    public void UpdateIcon(JsonData jsDat, bool bSetSratr = true)
    {
        m_listAllFriend = new List<FriendListData>();

        m_nDataCount = jsDat["your_friend"].Count;
        FriendListData ff;
        // Send-all is enabled if at least one friend IsCanSend; an empty list leaves it disabled.
        bool bCanSend = false;
        for (int i = 0; i < m_nDataCount; i++)
        {
            ff = new FriendListData(jsDat["your_friend"][i]);
            m_listAllFriend.Add(ff);
            if(ff.IsCanSend())
                bCanSend = true;
        }
        // m_btSendAll is looked up again here instead of relying on the reference from SubStart.
        m_btSendAll = transform.Find("DLG/bt_send_all_gift").GetComponent<HudInput>();
        m_btSendAll.m_bEnable = bCanSend;
        if (bCanSend)
        {
            GameUtil.UpdateBtnSelected(m_btSendAll, GameUtil.colorEnable);
        }
        else
        {
            GameUtil.UpdateBtnSelected(m_btSendAll, GameUtil.colorDisable);
        }

        TypogenicText textlimit = transform.Find("DLG/bg/text_friendslot").GetComponent<TypogenicText>();
        // Shows the count against the slot limit; 12 friends with MAXFRIENDSLOT 30 reads "12/30".
        textlimit.Text = string.Empty + m_nDataCount + "/" + GamePlay.data.Player.MAXFRIENDSLOT;
        // One column per row and 0.1 vertical offset are set before InitItem lays out the rows.
        m_nNumColInRow = 1;
        m_fOffsetY = 0.1f;
        InitItem(bSetSratr);
    }

    /// <summary>
    /// Starts the "friend_list" fetch unless a request is already loading; the reply arrives in
    /// CBFriendList.
    /// </summary>
    public void dlgReady()
    {
        if (!CallService.Use(this).IsLoading())
            CallService.Use(this).FriendList(CBFriendList, "friend_list");
    }

    public void EndDialog()
    {
        Destroy(gameObject);
    }

}
public partial class FriendRequestBar : GameListItem
{

    public FriendRequestBar()
    {
        m_bEnable = true;
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Unlike FriendListBar, this also switches both child buttons, found through GameUtil.GetBT by
    /// name.
    /// </summary>
    internal void Enable()
    {
        GetComponent<HudInput>().m_bEnable = true;
        GameUtil.GetBT(transform, "bt_del").m_bEnable = true;
        GameUtil.GetBT(transform, "bt_add").m_bEnable = true;
    }

    internal void Disable()
    {
        GetComponent<HudInput>().m_bEnable = false;
        GameUtil.GetBT(transform, "bt_del").m_bEnable = false;
        GameUtil.GetBT(transform, "bt_add").m_bEnable = false;
    }
    void Update()
    { }

    /// <summary>
    /// Acts only when the clicked object's name is "bt_del" or "bt_add"; "0" is sent for cancel and
    /// "1" for accept, together with the requester's "pid".
    /// </summary>
    void CBClick(GameObject go)
    {
        if (go.name.Equals("bt_del"))
        {
            if (m_CBClick != null)
            {
                //cancel
                m_CBClick("0", m_jsData["pid"].ToString());
            }                  
        }
        else  if (go.name.Equals("bt_add"))
        {
            if (m_CBClick != null)
            {
                //accept
                m_CBClick("1", m_jsData["pid"].ToString());
            }
        }
    }

    /// <summary>
    /// Registers CBClick on the bar's own HudInput and on both buttons each time it is called.
    /// </summary>
    public void InitData(JsonData jsDat)
    {
        m_jsData = jsDat;
        transform.GetComponent<HudInput>().SetMouseUpCallback(CBClick);
        m_bEnable = true;
        JsonData jshff = m_jsData["hff"];

        // Child components are found once, with textName as the marker that the lookup has run.
        if (textName == null)
        {
            textName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
            textLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
            textLoginTime = transform.Find("player_info/text_login_time").GetComponent<TypogenicText>();
            textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
            m_starShow = transform.Find("hero_info/star").GetComponent<StarShow>();
            m_avatar = transform.Find("player_info/icon").GetComponent<UserAvatar>();
        }

        // int.Parse throws a FormatException if "pic_id" is not a plain integer string.
        m_avatar.m_avatarId = int.Parse(m_jsData["pic_id"].ToString());
        m_avatar.strUrl = m_jsData["fbid"].ToString();
        m_avatar.ShowPic();


        textName.text = m_jsData["dn"].ToString();
        textLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_jsData["lv"].ToString();
        textLoginTime.Text = GameUtil.TEXT("last_login", m_jsData["last_connect"].ToString());

        // nHID and nEXP keep their defaults "0" and 0 only when there is no hero block; in that
        // case the hero panel is hidden and they are not used.
        string nHID = "0";
        int nEXP = 0;
        if (jshff != null)
        {
            transform.Find("hero_info").gameObject.SetActive(true);
            nHID = jshff["hid"].ToString();
            nEXP = int.Parse(jshff["exp"].ToString());

            JsonData jsSK = jshff["sk"];
            JsonData jsEQ = jshff["eq"];

            GameCharacterData gDat = HeroDataBase.CharData("he"+nHID);

            textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
            // As in the friend list, the displayed level is GetLevel plus one.
            textHeroLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + (gDat.GetLevel(nEXP) + 1);
            SpriteRenderer icon = transform.Find("hero_info/icon").GetComponent<SpriteRenderer>();
            SpriteRenderer elm = transform.Find("hero_info/element").GetComponent<SpriteRenderer>();


            icon.sprite = gDat.GetCharIcon();
            elm.sprite = gDat.GetElementIcon();


            // The rank string maps to a star count: common 1, basic 2, special 3, rare 4, legend
            // 5, mega 6. Any other rank keeps the default of 1; "rare" gives 4 stars.
            int nstar = 1;

            if (gDat.Rank.Equals("common"))
            {
                nstar = 1;
            }
            if (gDat.Rank.Equals("basic"))
            {
                nstar = 2;
            }
            if (gDat.Rank.Equals("special"))
            {
                nstar = 3;
            }
            if (gDat.Rank.Equals("rare"))
            {
                nstar = 4;
            }
            if (gDat.Rank.Equals("legend"))
            {
                nstar = 5;
            }
            if (gDat.Rank.Equals("mega"))
            {
                nstar = 6;
            }

            m_starShow.ShowStar(nstar);

        }
        else 
        {
            transform.Find("hero_info").gameObject.SetActive(false);
        }


        GameUtil.GetBT(transform, "bt_del").SetMouseUpCallback(CBClick);
        GameUtil.GetBT(transform, "bt_add").SetMouseUpCallback(CBClick);
    }

}
public partial class FriendRequestBox : GameListView
{

    public FriendRequestBox()
    {
    }

    protected override void SubStart()
    {
        m_btClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_btClose.SetMouseUpCallback(CBCloseClick);
    }

    /// <summary>
    /// Same range rule as the friend list: rows outside 0 to m_nDataCount - 1 are hidden, and the
    /// others get the JSON entry at their ItemId.
    /// </summary>
    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        goList.gameObject.SetActive(true);
        goList.GetComponent<FriendRequestBar>().InitData(m_jsData[goList.ItemId]);
        // Every row reports accept or cancel to CBFriendAction, which forwards it to the server.
        goList.GetComponent<FriendRequestBar>().m_CBClick = CBFriendAction;

        HudInput[] listHud = goList.GetComponentsInChildren<HudInput>();
        if (listHud != null)
        {
            foreach (HudInput input in listHud)
            {
                input.m_Drag = m_Drag;
            }
        }
    }

    public override GameObject GetListItem()
    {
        GameObject go = (GameObject)Instantiate(Resources.Load("UI/friend/friend_request_bar"));
        return go;
    }

    void Update()
    {
    }

    void CBCloseClick(GameObject go)
    {
        if (!CallService.Use(this).IsLoading())
            GetComponent<Animator>().Play("dialogOut");
    }

    void CBFriendList(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader r = new JsonReader(strResult);
            JsonData jsAll = JsonMapper.ToObject(r);
            if (jsAll["status"].ToString() == "1")
            {
                JsonData jData = jsAll["data"];
                GamePlay.data.UpdateGameSave(jData, true);
                UpdateIcon(jData["friend"]);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
        }
    }

    /// <summary>
    /// After an accept or cancel, the game save is updated, the server's "friend_status" header
    /// (upper-cased) and detail are shown, and the request list is fetched again so the handled
    /// request drops out.
    /// </summary>
    void CBAcceptFriend(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader r = new JsonReader(strResult);
            JsonData jsAll = JsonMapper.ToObject(r);
            if (jsAll["status"].ToString() == "1")
            {
                JsonData jData = jsAll["data"];
                GamePlay.data.UpdateGameSave(jData, true);

                JsonData jsStatus = jData["friend_status"];
                GameUtil.ShowMessageBox(jsStatus["header"].ToString().ToUpper(), jsStatus["detail"].ToString(), null, "UI_9");

                CallService.Use(this).FriendList(CBFriendList, "friend_request");
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
        }
    }

    /// <summary>
    /// m_jsData is set to the "friend_request" array and its Count becomes m_nDataCount before
    /// InitItem, so rows and the count text read the same data.
    /// </summary>
    public void UpdateIcon(JsonData jsDat)
    {
        m_jsData = jsDat["friend_request"];
        m_nDataCount = m_jsData.Count;
        m_fOffsetY = 0.1f;
        m_nNumColInRow = 1;
        InitItem(true);

        TypogenicText textreqNum = transform.Find("DLG/bg/text_youhave").GetComponent<TypogenicText>();
        // The request count is passed into the localised "friend_friendrequest_num" text and the
        // result is upper-cased.
        textreqNum.Text = GameUtil.TEXT("friend_friendrequest_num", m_jsData.Count).ToUpper();
    }

    public void dlgReady()
    {
        // Fetches the "friend_request" list; the reply goes to CBFriendList.
        CallService.Use(this).FriendList(CBFriendList, "friend_request");
    }

    public void EndDialog()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Cbs the friend action.
    /// strCmd == "0" (cancel) || strCmd == "1" (accept)
    /// </summary>
    /// <param name="strCmd">String cmd.</param>
    /// <param name="playerId">Player identifier.</param>
    void CBFriendAction(string strCmd, string playerId)
    {
        CallService.Use(this).AcceptFriend(CBAcceptFriend, strCmd, playerId);
    }
}
public partial class FriendSearchIDDialog : MonoBehaviour
{

    
    /// <summary>
    /// Shows the player's own ID so it can be read or copied with ClickCopy.
    /// </summary>
    void Start ()
    {
        TypogenicText textid = transform.Find("DLG/text_id").GetComponent<TypogenicText>();

        textid.Text = string.Empty + GamePlay.data.Player.MYID;
	}

	
	/// <summary>
	/// Polled every frame: while m_GD is non-null, the search and close buttons are disabled; they
	/// are enabled again once m_GD compares equal to null.
	/// </summary>
	void Update ()
    {
        if (m_GD != null)
        {
            transform.Find("DLG/Button").GetComponent<Button>().enabled = false;
            transform.Find("DLG/Button_Close").GetComponent<Button>().enabled = false;
        }
        else
        {
            transform.Find("DLG/Button").GetComponent<Button>().enabled = true;
            transform.Find("DLG/Button_Close").GetComponent<Button>().enabled = true;
        }
	}

    public void dlgReady()
    {
    }

    public void EndDialog()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// The input text is sent as typed; no trimming or empty check happens here.
    /// </summary>
    public void ClickSearch()
    {
        InputField input_text = transform.Find("DLG/InputField").GetComponent<InputField>();
        string stId = input_text.text;
        CallService.Use(this).RequestFriendBYID(CBSearchFriend, stId);
    }

    /// <summary>
    /// Copies the same MYID value that Start shows.
    /// </summary>
    public void ClickCopy()
    {
        UniPasteBoard.SetClipBoardString(string.Empty + GamePlay.data.Player.MYID);
    }

    public void ClickClose()
    {
      GetComponent<Animator>().Play("dialogOut");
    }

    /// <summary>
    /// On success, the game save is updated and a message is shown only if the reply holds
    /// "friend_status". Both that box and the error box are kept in m_GD, which blocks the dialog's
    /// buttons through Update.
    /// </summary>
    void CBSearchFriend(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader r = new JsonReader(strResult);
            JsonData jsAll = JsonMapper.ToObject(r);
            if (jsAll["status"].ToString() == "1")
            {
                JsonData jData = jsAll["data"];
				GamePlay.data.UpdateGameSave(jData, true);
                if (GameUtil.JsonDataContainsKey(jData, "friend_status"))
                {
                    JsonData jsStatus = jData["friend_status"];
                    m_GD = GameUtil.ShowMessageBox(jsStatus["header"].ToString().ToUpper(), jsStatus["detail"].ToString(), null, "UI_9");
                }
            }
        }
        else
        {
            m_GD = GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
        }    
    }
    
}
public partial class FriendToBattleBar : GameListItem
{

    public FriendToBattleBar()
    {
        m_bEnable = true;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
      
    }

    /// <summary>
    /// Stores this row's data in GamePlay.m_jsFriendUse before telling the owner; for a row whose
    /// friend has no hero, InitData has set m_friendToBattle to null.
    /// </summary>
    void CBClick(GameObject go)
    {
        GamePlay.m_jsFriendUse = m_friendToBattle;
        if (m_CBClick != null)
        {
            m_CBClick();
        }
    }

    /// <summary>
    /// The "disable" child is found before any early return so it can be switched on or off in
    /// either branch.
    /// </summary>
    public void InitData(JsonData jsDat)
    {
        Transform trans = transform.Find("disable");

        if (textName == null)
        {
            textName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
            textLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
            textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
            m_sprHero = transform.Find("hero_info/icon").GetComponent<SpriteRenderer>();
            textClass= transform.Find("hero_info/text_class").GetComponent<TypogenicText>();
            m_sprElem = transform.Find("hero_info/element").GetComponent<SpriteRenderer>();
            m_starShow = transform.Find("hero_info/star").GetComponent<StarShow>();

            // Captures itemSlot_1's sprite at first setup, before any slot is overwritten, so
            // empty slots can be reset to it later.
            m_spBlank = transform.Find("hero_info/equipmentSlot/itemSlot_1").GetComponent<SpriteRenderer>().sprite;
        }
      
        m_friendToBattle = new FriendToBattleData(jsDat);

        UserAvatar avatar = transform.Find("player_info/icon").GetComponent<UserAvatar>();
        avatar.m_avatarId = m_friendToBattle.m_avatarID;
        avatar.strUrl = m_friendToBattle.m_strFbid;
        avatar.ShowPic();

        transform.GetComponent<HudInput>().SetMouseUpCallback(CBClick);

        // With no hero, the row keeps the previous text and slots, shows the "disable" overlay and
        // clears m_bEnable; only the avatar is refreshed.
        if (!m_friendToBattle.IsHaveHero)
        {
            m_friendToBattle = null;
            trans.gameObject.SetActive(true);
            m_bEnable = false;
            return;
        }
        trans.gameObject.SetActive(false);
        m_bEnable = true;
        m_starShow.ShowStar(m_friendToBattle.m_charSlotHff.Star);
        textName.text = m_friendToBattle.m_strDisplayName;
        textLevel.Text = GameUtil.TEXT("LEVEL") + " " + m_friendToBattle.m_PlayerLV;
        textHeroLevel.Text = GameUtil.TEXT("LEVEL") + " " + m_friendToBattle.m_charSlotHff.m_nLevel;

        // The class bonus appears only when positive; CLASS 2 shows "+2", and 0 clears the text.
        if (m_friendToBattle.m_charSlotHff.CLASS > 0)
        {
            textClass.Text = "+" + m_friendToBattle.m_charSlotHff.CLASS;
        }
        else
        {
            textClass.Text = string.Empty;
        }
        
        m_sprHero.sprite = m_friendToBattle.m_charSlotHff.CharData.GetCharIcon();
        m_sprElem.sprite = m_friendToBattle.m_charSlotHff.GetElementSprite();

        GameSkill[] listSkill = m_friendToBattle.m_charSlotHff.Skill;
        // Index 0 of the skill array is skipped; skill i fills object "Skill_i" with the sprite
        // from GetSprite(i - 1), so skill 1 uses GetSprite(0).
        for (int i = 1; i < listSkill.Length; i++)
        {
            SpriteRenderer icon = transform.Find("hero_info/iconSkill/Skill_"+i).GetComponent<SpriteRenderer>();
            TypogenicText lv = transform.Find("hero_info/iconSkill/Skill_" + i + "/TextSkillLv").GetComponent<TypogenicText>();
            icon.sprite = listSkill[i].GetSprite(i-1);
            // A skill below level 1 has its level text hidden and its icon drawn at 30% opacity;
            // the else branch restores both, since the row may have shown another hero before.
            if (listSkill[i].m_nCurrentLV < 1)
            {
                lv.gameObject.SetActive(false);
                icon.color = new Color(1,1,1,0.3f);
            }
            else
            {
                lv.gameObject.SetActive(true);
                lv.Text = GameUtil.TEXT("LV.") + listSkill[i].m_nCurrentLV;
                icon.color = Color.white;
            }
        }

        GameObject goSlot;
        GameItemData itemData;
        // Equipment slot index i fills object "itemSlot_(i + 1)"; an ID that HeroDataBase.Item
        // does not resolve leaves a blank slot with the captured sprite, no stars and no text.
        for (int i = 0; i < m_friendToBattle.m_charSlotHff.GetEquipSlots().Length; i++)
        {
            itemData = HeroDataBase.Item(m_friendToBattle.m_charSlotHff.GetEquipSlot(i).ToString());
            goSlot = transform.Find("hero_info/equipmentSlot/itemSlot_" + (i + 1)).gameObject;
            if (itemData!=null)
            {
                goSlot.GetComponent<SpriteRenderer>().sprite = itemData.GetItemSprite();
                goSlot.transform.Find("star").GetComponent<StarShow>().gameObject.SetActive(true);
                goSlot.transform.Find("star").GetComponent<StarShow>().ShowStar(itemData.Star());

                // An enhance level of 3 shows "+3"; zero or below clears the label.
                int EnhanceLV = m_friendToBattle.GetEnhanceLVEquipment(i);
                if (EnhanceLV > 0)
                {
                    goSlot.GetComponentInChildren<TypogenicText>().Text = "+" + EnhanceLV;
                }
                else
                {
                    goSlot.GetComponentInChildren<TypogenicText>().Text = string.Empty;
                }

            }
            else
            {
                goSlot.GetComponent<SpriteRenderer>().sprite = m_spBlank;
                goSlot.GetComponentInChildren<TypogenicText>().Text = string.Empty;
                goSlot.transform.Find("star").GetComponent<StarShow>().gameObject.SetActive(false);
            }

        }
    }
}
