/*
 * Friend hub dialog. Start looks up the page buttons and sends their mouse-up events to one
 * callback, which dispatches on the clicked object's name. Each choice either instantiates a
 * sub-box prefab (list, requests, search, invite) parented under this dialog, or opens the guild
 * page. While any sub-box field is non-null, Update disables the four friend buttons and IsCanBack
 * returns false. A destroyed box compares equal to null under Unity's object equality, so closing
 * it re-enables the buttons.
 */
using UnityEngine;
using LitJson;
using Facebook.Unity;
using UnityEngine.UI;

public partial class FriendDialog : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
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

    /// <summary>
    /// If the path is missing, Find returns null and this call throws a NullReferenceException.
    /// </summary>
    HudInput GetBT(string strName)
    {
        return transform.Find(strName).GetComponent<HudInput>();
    }

    // Update is called once per frame
    void Update()
    {
        // This check runs every frame, so button state follows the sub-box fields with no explicit
        // open or close events.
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

    /// <summary>
    /// Dispatch compares against the child objects' names, so renaming a button in the prefab means
    /// its click no longer matches any branch.
    /// </summary>
    void CallBackClickBT(GameObject go)
    {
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
        // FindObjectsOfType returns every active UI Button in the scene, not only the ones under
        // this dialog.
        foreach (Button button in Object.FindObjectsOfType<Button>())
        {
            button.interactable = false;
        }
    }

    void EnableAllUIButton()
    {
        foreach (Button button in Object.FindObjectsOfType<Button>())
        {
            button.interactable = true;
        }
    }

    void ShowFriendList()
    {
        GameObject go = Object.Instantiate((GameObject)Resources.Load("UI/friend/friend_list_box"));
        m_friendListBox = go.GetComponent<FriendListBox>();
        // The list box is given the stored visit-friend callback, so choosing a friend there
        // reaches whatever m_acOnVisitFriend holds.
        m_friendListBox.m_CBGotoFriend = m_acOnVisitFriend;

        // Parenting under this dialog ties the box's lifetime and transform to the dialog; setting
        // transform.parent keeps the box's world position.
        m_friendListBox.transform.parent = transform;

    }

    void ShowFriendRequest()
    {
        GameObject go = Object.Instantiate((GameObject)Resources.Load("UI/friend/friend_request_box"));
        m_friendReqBox = go.GetComponent<FriendRequestBox>();
        m_friendReqBox.transform.parent = transform;
    }

    void ShowFindFriend()
    {
        GameObject go = Object.Instantiate((GameObject)Resources.Load("UI/friend/friend_search_dialog"));
        m_friendSearchBox = go.GetComponent<FriendSearchIDDialog>();
        // The search dialog renders on a Canvas, and that canvas needs the camera found by the
        // name "UI_Camera_1". If no such object exists, this line throws.
        m_friendSearchBox.GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera_1").GetComponent<Camera>();
        m_friendSearchBox.transform.parent = transform;
    }

    void ShowInvite()
    {
        GameObject go = Object.Instantiate((GameObject)Resources.Load("UI/friend/friend_invite_box"));
        m_friendInviteBox = go.GetComponent<FriendInviteBox>();
        m_friendInviteBox.transform.parent = transform;
    }

    void GotoGuildPage()
    {
        // The guild is available only after map "10" is passed; before that, a message box
        // explains the restriction.
        if (GamePlay.data.Player.IsPassedMap("10"))
        {
            StorySystem.SendGameMessage("bt_guild");
            Debug.Log("bt_guild click");
            CallService cs = CallService.Use(this);

            // The landing-dialog callback is used only when agk has not already been set, so a
            // preassigned callback takes priority.
            if (agk == null)
            {
                agk = SceneGuild.CBSeclectLandingDialog;
            }

            cs.GuildHome(agk);
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("alert_guild_header")
                , GameUtil.TEXT("alert_guild_desc")
                , null
                , "UI_12");
        }
    }


}
