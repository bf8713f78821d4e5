/*
 * Drives the chat dialog. It makes sure one socket manager instance exists and connects it,
 * subscribes to its room-load, room-join and message events, and refreshes the ChatUIListView
 * whenever they fire. The static s_nRoomTypeMode selects public (0) or guild (1) chat;
 * ChatUIListView also reads it when it starts. Switching to guild goes through a GetGuildMyInfo
 * server call, and only that reply sets mode 1 and repoints the list; without a guild entry it
 * falls back to public. While the dialog is open, every GameCharacter found in the scene is kept
 * non-interactable, and interaction is restored on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ChatBox : MonoBehaviour{
	
	/// <summary>
	/// 0 means public chat and 1 means guild chat. It is static, so the choice outlives this dialog
	/// and is read by ChatUIListView.SubStart.
	/// </summary>
	public static int s_nRoomTypeMode;
	/// <summary>
	/// Invoked on every switch to public or guild mode without a null check, so it must be assigned
	/// before any tab switch or guild reply arrives.
	/// </summary>
	public static System.Action CBUpdateRoomLatest;

	HudInput m_btClose;
	HudInput m_btChannel;
    TypogenicText m_ChannelName;
	
	InputField m_inputText;
	InputField m_inputChannel;
	ChatUIListView m_chatList;

	internal System.Action OnClose;
	internal System.Action OnVisitFriend;
	/// <summary>
	/// Scene characters gathered once by Update. Null means the next Update scans the scene again,
	/// which ResetCharacters forces so newly spawned characters are included.
	/// </summary>
	GameCharacter[] m_gchars;

	HudInput[] m_btRoomType;
	GameObject m_gGuildChatNoti;
	/// <summary>
	/// On-screen keyboard opened by the channel button. Its result is polled in Update rather than
	/// read when it opens.
	/// </summary>
	TouchScreenKeyboard m_tKey;
	
	void Start () {
		// A socket manager is created only when none exists. The URL is written onto the loaded
		// prefab before instantiating, so the clone starts with it.
		if (socketmanager.Obj == null) {
			UnityEngine.Object prefab=Resources.Load("UI/chat/socketmanager");
            GameObject itemBundle=prefab as GameObject;
            itemBundle.GetComponent<socketmanager>().url = GameVersion.version.chat_host;
            // For one specific server setting, the chat URL is replaced by a fixed development
            // host.
            if( CallService.m_strServer.Equals("thaidev") )
            {
                itemBundle.GetComponent<socketmanager>().url = "http://chat-dev.example:1299/";
            }
            UnityEngine.Object.Instantiate(itemBundle);
		}
		
		// Handlers are added after StartConnect; OnDestroy removes these same three.
		socketmanager.StartConnect();
		socketmanager.Obj.myonroomload += OnRoomLoad;
		socketmanager.Obj.myonroomjoined += OnJoinRoom;
		socketmanager.Obj.myOnhearSomething += OnHear;
		
		m_chatList = transform.Find("DLG/Scroll View").GetComponent<ChatUIListView>();
        m_chatList.m_dlgFeedShow = transform.Find("DLG/feed_show").GetComponent<DialogFeedShow>();

        m_inputText = transform.Find("DLG/InputField").GetComponent<InputField>();
        m_inputChannel = transform.Find("DLG/InputField_channel").GetComponent<InputField>();
		m_btClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
		m_btChannel = transform.Find("DLG/bt_channel").GetComponent<HudInput>();
		m_ChannelName = transform.Find("DLG/bt_channel/text").GetComponent<TypogenicText>();
		
		m_btClose.SetMouseUpCallback(OnBtClick);
		m_btChannel.SetMouseUpCallback(OnBtClick);
		m_inputText.onEndEdit.AddListener(OnSay);
		m_inputChannel.onEndEdit.AddListener(OnChangeChannel);
        m_ChannelName.Text = GameUtil.TEXT("chat_channel", socketmanager.lastid);
        m_chatList.m_dlgFeedShow.gameObject.SetActive(false);
        // This copies the delegate's value at Start time, so assigning OnVisitFriend after Start
        // does not reach the feed dialog.
        m_chatList.m_dlgFeedShow.m_CBGotoFriend = OnVisitFriend;

        m_gGuildChatNoti = transform.Find("DLG/noti_guild_chat").gameObject;
        int size = transform.Find("DLG/bottom_bar").childCount;
        m_btRoomType = new HudInput[size];
        // Slot 0 is the public tab and slot 1 the guild tab, matching the s_nRoomTypeMode values
        // that UpdateButtonTypeSelected compares against the index.
        m_btRoomType[0] = transform.Find("DLG/bottom_bar/bt_tab_normal").GetComponent<HudInput>();
        m_btRoomType[0].SetMouseUpCallback(CBTabClick);
        m_btRoomType[1] = transform.Find("DLG/bottom_bar/bt_tab_guild").GetComponent<HudInput>();
        m_btRoomType[1].SetMouseUpCallback(CBTabClick);

        // When the dialog opens in guild mode, membership is checked with the server again before
        // guild chat is shown.
        if(s_nRoomTypeMode == 1 && gameObject.activeSelf)
        {
            CallService.Use(this).GetGuildMyInfo(CBGuildGetGuildInfo);
        }
        UpdateButtonTypeSelected();
	}

    public void ResetCharacters()
    {
        m_gchars = null;
    }
	void Update(){
		//interactable character exist?
		if(m_gchars!=null){
			// Cached characters are switched off every frame so they stay non-interactable while
			// chat is open. The frame that finds the array null only gathers them.
			for(int i=0;i<m_gchars.Length;i++)
				m_gchars[i].m_bInteracable=false;
		}else{
			m_gchars=FindObjectsOfType<GameCharacter>();
		}

        // A finished, non-cancelled keyboard is cleared once its text is applied, so the channel
        // change runs only once.
        if (m_tKey != null && m_tKey.done && !m_tKey.wasCanceled)
        {
            OnChangeChannel(m_tKey.text);
            m_tKey = null;
        }
        // The guild-message dot only shows in public mode. In guild mode the flag is cleared,
        // since guild messages are already on screen.
        if (s_nRoomTypeMode == 0)
        {
            m_gGuildChatNoti.SetActive(socketmanager.m_bGuildMsgNoti);
        }
        else
        {
            m_gGuildChatNoti.SetActive(false);
            socketmanager.m_bGuildMsgNoti = false;
        }
	}

	void OnChangeChannel(string strChannel){
		int n = -1;
		// The channel number is 1-based. For example, "3" with 5 rooms joins index 2; "0", "6" or
		// any non-number is ignored.
		if (int.TryParse(strChannel, out n))
		{
			if (n > 0 && n < socketmanager.rooms.Count + 1)
			{
				JoinRoom(n - 1);
			}
		}
	}
	void OnSay(string strMessage){
		if (strMessage != string.Empty)
		{
			// On mobile, ending the edit sends the message at once. Elsewhere it sends only if
			// Return or keypad Enter went down this frame, so clicking away from the field does
			// not send.
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
                if(s_nRoomTypeMode == 0)
                {
				    socketmanager.Obj.say(strMessage, "0xffffff");
                }
                else if(s_nRoomTypeMode == 1)
                {
                    socketmanager.Obj.sayGuild(strMessage, "0xffffff");
                }
				// Clearing the field and deselecting it releases focus, so the next message starts
				// from an empty input.
				m_inputText.text = string.Empty;
				UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
			}
			else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
                if (s_nRoomTypeMode == 0)
                {
                    socketmanager.Obj.say(strMessage, "0xffffff");
                }
                else if (s_nRoomTypeMode == 1)
                {
                    socketmanager.Obj.sayGuild(strMessage, "0xffffff");
                }
				m_inputText.text = string.Empty;
				UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
			}
		}
	}
	
	void OnBtClick(GameObject go){
		// Buttons are told apart by GameObject name, so the close and channel buttons need
		// distinct names.
		if(go.name == m_btClose.name){
			//reset the mobile_keyboard
			if(m_tKey!=null){
				// Hides any on-screen keyboard still open from the channel prompt.
				m_tKey.active=false;
			}
			
			if(OnClose!=null){
				OnClose();
			}
			// Interaction is restored before deactivation, because Update, which keeps characters
			// disabled, stops running once the object is inactive.
			if(m_gchars!=null){
				//interactable all characters
				for(int i=0;i<m_gchars.Length;i++)
					m_gchars[i].m_bInteracable=true;
			}
			
			gameObject.SetActive(false);
		}else if(go.name == m_btChannel.name){
			// The prompt shows the valid range, e.g. "1 - 5" for five rooms. The typed value is
			// applied later by Update through OnChangeChannel.
			string strMsg=GameUtil.TEXT("please_input", "1 - " + socketmanager.rooms.Count);
            m_tKey = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NumbersAndPunctuation, false, false, false, false, strMsg);
		}
	}
	
	public static List<Sroom> m_listRoom;
	/// <summary>
	/// The room list is kept statically for JoinRoom to index. A lastid of -999 is treated as "not
	/// in any room yet", which resets to public mode and joins the first room.
	/// </summary>
	void OnRoomLoad(List<Sroom> lRoom){
		m_listRoom = lRoom;
        Debug.Log("rooms loaded chat box: socketmanager.lastid =" + socketmanager.lastid);
        if (socketmanager.lastid == -999)
        {
            Debug.Log("rooms loaded chat box: -999");
            s_nRoomTypeMode = 0;
            JoinRoom(0);
        }
	}
	
	void OnJoinRoom(Smsg msg){
		// The header shows socketmanager.lastid, which reflects the room just joined.
		m_ChannelName.Text = GameUtil.TEXT("chat_channel", socketmanager.lastid);
		m_chatList.UpdateChat();
	}
	
	void OnHear(Smsg msg){
		m_chatList.UpdateChat();
	}
	void JoinRoom(int nRoom){

        Debug.Log("rooms loaded chat box : ChatBox.m_listRoom[nRoom].id  = " + m_listRoom[nRoom].id);
        Debug.Log("rooms loaded chat box : socketmanager.lastid  = " + socketmanager.lastid);
        Debug.Log("rooms loaded chat box : ChatBox.m_listRoom[nRoom].id != socketmanager.lastid " + (ChatBox.m_listRoom[nRoom].id != socketmanager.lastid));
        // Does nothing when the chosen room is already the current one. Otherwise the header shows
        // a placeholder until OnJoinRoom replaces it.
        if (ChatBox.m_listRoom[nRoom].id != socketmanager.lastid) {
			m_ChannelName.Text = "Joining Channel";
            socketmanager.Obj.joinroom(m_listRoom[nRoom].id);
            Debug.Log("join to room " + m_listRoom[nRoom].name);
		}
	}

	void OnDestroy(){
		// Handlers are removed only while the manager still exists; without this, a destroyed
		// dialog would stay subscribed.
		if(socketmanager.Obj!=null){
			socketmanager.Obj.myonroomload-=OnRoomLoad;
			socketmanager.Obj.myonroomjoined-=OnJoinRoom;
			socketmanager.Obj.myOnhearSomething-=OnHear;
		}
	}

	void OnEnable(){
		//check the socketmanager
		if(GameObject.Find("socketmanager(Clone)")!=null){
			Debug.Log("socketmanager found");
		}else{
			Debug.Log("socketmanager null");
		}

		
		//update the list
		if(m_chatList!=null){
			if(s_nRoomTypeMode == 1 && gameObject.activeSelf)
            {
                CallService.Use(this).GetGuildMyInfo(CBGuildGetGuildInfo);
            }else if(s_nRoomTypeMode == 0){
                m_chatList.UpdateChat();
            }
		}
	}

    void UpdateButtonTypeSelected()
    {
        // The tab whose index equals the current mode is drawn white; the others are dimmed to 60%
        // grey and alpha.
        for (int i = 0; i < m_btRoomType.Length; i++ )
        {
            if (s_nRoomTypeMode == i)
            {
                GameUtil.UpdateBtnSelected(m_btRoomType[i], Color.white);
            }
            else
            {
                GameUtil.UpdateBtnSelected(m_btRoomType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
            }
        }
    }

    void CBTabClick( GameObject go )
    {
        if( go == m_btRoomType[0].gameObject )
        {
            // Clicking the tab of the mode already shown does nothing.
            if (s_nRoomTypeMode != 0)
            {
                Debug.Log("bt_tab_normal click");
                s_nRoomTypeMode = 0;
                UpdateButtonTypeSelected();
                m_chatList.ChangeRoom("public");
                CBUpdateRoomLatest();
                m_chatList.UpdateChat();
            }
        }
        else if (go == m_btRoomType[1].gameObject)
        {
            // The guild tab is ignored unless the player has a guild id above 0. The mode only
            // changes once CBGuildGetGuildInfo handles the server reply.
            if (GamePlay.data.Player.MyGuildId > 0 
                && s_nRoomTypeMode != 1)
            {
                CallService.Use(this).GetGuildMyInfo(CBGuildGetGuildInfo);

                Debug.Log("bt_tab_guild click");
            }
        }
    }
    void CBGuildGetGuildInfo(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsResult = JsonMapper.ToObject(reader);
            // Only status "1" is acted on; any other status leaves the mode unchanged. A failed
            // request shows an error box instead.
            if (jsResult["status"].ToString() == "1")
            {
                JsonData info = jsResult["data"];

                // The presence of "myinfo" is taken as guild membership. When it is absent, local
                // guild info is reset, the request count is zeroed and chat returns to public
                // mode.
                if(GameUtil.JsonDataContainsKey(info, "myinfo"))
                {
                    JsonData myGuildInfo = info["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(myGuildInfo);
                    s_nRoomTypeMode = 1;
                    UpdateButtonTypeSelected();

                    //! reset noti red dot
                    socketmanager.m_bGuildMsgNoti = false;

                    m_chatList.ChangeRoom("guild");
                    CBUpdateRoomLatest();
                    if (m_chatList != null)
                    {
                        m_chatList.UpdateChat();
                    }
                }
                else
                {
                    GamePlay.data.Player.ResetMyGuildInfo();
                    GuildJoinedDialog.m_nNumberGuildRequest = 0;
                    s_nRoomTypeMode = 0;
                    UpdateButtonTypeSelected();

                    m_chatList.ChangeRoom("public");
                    CBUpdateRoomLatest();
                    if (m_chatList != null)
                    {
                        m_chatList.UpdateChat();
                    }
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
}
