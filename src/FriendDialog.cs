/*
 * Runs the friends screen, whose buttons either open one of four sub-boxes loaded as prefabs
 * (friend list, friend requests, search by ID, invite) or move to the guild page. A single click
 * handler dispatches on the clicked object's name. While any sub-box reference still points to a
 * live object, Update disables the friend-page buttons and IsCanBack returns false. Once a box is
 * destroyed, Unity's null comparison makes its reference null, and input is allowed again. The
 * guild page opens only after map "10" is passed.
 */
using UnityEngine;

public class FriendDialog : MonoBehaviour
{

    // Main tab; friend or guild

    private HudInput m_btFriendPage;
    private HudInput m_btGuildPage;


    //--------------------------------------------
    private HudInput m_btFriendList;
    private HudInput m_btFriendReq;
    private HudInput m_btFindFriend;
    private HudInput m_btInvite;


    private FriendListBox m_friendListBox;
    private FriendRequestBox m_friendReqBox;
    private FriendSearchIDDialog m_friendSearchBox;
    private FriendInviteBox m_friendInviteBox;

    /// <summary>
    /// Handed to the friend list box, which calls it when the player visits a friend.
    /// </summary>
    internal System.Action m_acOnVisitFriend;

    // Use this for initialization
    void Start()
    {
        // The paths are relative to this object, and GetBT expects each child found to carry a
        // HudInput.
        m_btFriendPage = GetBT("DLG/bt_friend_page");
        m_btGuildPage = GetBT("DLG/bt_guild_page");
        m_btFriendList = GetBT("DLG/page_friend/bt_friend_list");
        m_btFriendReq = GetBT("DLG/page_friend/bt_friend_requests");
        m_btFindFriend = GetBT("DLG/page_friend/bt_find_friend");
        m_btInvite = GetBT("DLG/page_friend/bt_friend_invite");

        m_btGuildPage.SetMouseUpCallback(CallBackClickBT);
        m_btFriendList.SetMouseUpCallback(CallBackClickBT);
        m_btFriendReq.SetMouseUpCallback(CallBackClickBT);
        m_btFindFriend.SetMouseUpCallback(CallBackClickBT);
        m_btInvite.SetMouseUpCallback(CallBackClickBT);
    }

    private HudInput GetBT(string strName)
    {
        return transform.Find(strName).GetComponent<HudInput>();
    }
    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so the buttons become enabled again in the first frame after the
        // last open box is gone.
        if (m_friendInviteBox == null
            && m_friendListBox == null
            && m_friendSearchBox == null
            && m_friendReqBox == null)
        {
            m_btFriendList.m_bEnable = true;
            m_btFriendReq.m_bEnable = true;
            m_btFindFriend.m_bEnable = true;
            m_btInvite.m_bEnable = true;
        }
        else
        {
            m_btFriendList.m_bEnable = false;
            m_btFriendReq.m_bEnable = false;
            m_btFindFriend.m_bEnable = false;
            m_btInvite.m_bEnable = false;
        }
    }

    /// <summary>
    /// Lets the caller block back navigation while a sub-box is open.
    /// </summary>
    internal bool IsCanBack()
    {
        if (m_friendInviteBox == null
            && m_friendListBox == null
            && m_friendSearchBox == null
            && m_friendReqBox == null)
        {
            return true;
        }
        return false;
    }

    public void dlgReady()
    {

    }

    #region CallBack

    private void CallBackClickBT(GameObject go)
    {
        // These names must match the button objects in the hierarchy; a name that matches none of
        // them does nothing.
        if (go.name.Equals("bt_friend_list"))
        {
            ShowFriendList();
        }

        if (go.name.Equals("bt_friend_requests"))
        {
            ShowFriendRequest();
        }

        if (go.name.Equals("bt_find_friend"))
        {
            ShowFindFriend();
        }
        if (go.name.Equals("bt_friend_invite"))
        {
            ShowInvite();
        }
        if (go.name.Equals("bt_guild_page"))
        {
            GotoGuildPage();
        }
    }

    void DisableAllUIButton()
    {
        foreach (UnityEngine.UI.Button b in GameObject.FindObjectsOfType<UnityEngine.UI.Button>())
        {
            b.interactable = false;
        }
    }

    void EnableAllUIButton()
    {
        foreach (UnityEngine.UI.Button b in GameObject.FindObjectsOfType<UnityEngine.UI.Button>())
        {
            b.interactable = true;
        }
    }

    void ShowFriendList()
    {
        GameObject goFriendBox = (GameObject)Instantiate(Resources.Load("UI/friend/friend_list_box"));
        m_friendListBox = goFriendBox.GetComponent<FriendListBox>();
        m_friendListBox.m_CBGotoFriend = m_acOnVisitFriend;
        // Each box is parented under this dialog, so it is deactivated and destroyed along with
        // it.
        m_friendListBox.transform.parent = this.transform;
    }

    void ShowFriendRequest()
    {
        GameObject goFriendReqBox = (GameObject)Instantiate(Resources.Load("UI/friend/friend_request_box"));
        m_friendReqBox = goFriendReqBox.GetComponent<FriendRequestBox>();
        m_friendReqBox.transform.parent = this.transform;
    }

    void ShowFindFriend()
    {
        GameObject goFriendSearchBox = (GameObject)Instantiate(Resources.Load("UI/friend/friend_search_dialog"));
        m_friendSearchBox = goFriendSearchBox.GetComponent<FriendSearchIDDialog>();
        // The search dialog's canvas renders through the camera object named UI_Camera_1, which
        // must exist in the scene.
        m_friendSearchBox.GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera_1").GetComponent<Camera>();
        m_friendSearchBox.transform.parent = this.transform;
    }

    void ShowInvite()
    {
        GameObject goFriendInviteBox = (GameObject)Instantiate(Resources.Load("UI/friend/friend_invite_box"));
        m_friendInviteBox = goFriendInviteBox.GetComponent<FriendInviteBox>();
        m_friendInviteBox.transform.parent = this.transform;
    }

    void GotoGuildPage()
    {
        // Guild access requires map "10" to be passed; otherwise, a localized alert is shown.
        if (GamePlay.data.Player.IsPassedMap("10"))
        {
            StorySystem.SendGameMessage("bt_guild");
            Debug.Log("bt_guild click");
            // The guild home service is called with SceneGuild's landing-dialog callback as its
            // completion handler.
            CallService.Use(this).GuildHome(SceneGuild.CBSeclectLandingDialog);
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("alert_guild_header"), GameUtil.TEXT("alert_guild_desc"), null, "UI_12");
        }
    }
    #endregion

}
