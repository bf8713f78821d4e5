/*
 * Drives the chat window. It makes sure one socket manager exists, subscribes to its room-load,
 * join and message events, and wires buttons and input fields to send messages, change channel and
 * switch between the public and guild tabs. The static s_nRoomTypeMode (0 public, 1 guild) is
 * shared with ChatUIListView, which reads it to pick its room, and it outlives this dialog.
 * Switching to guild first asks the server for the player's guild info, and the tab only changes
 * when the reply has "myinfo". While the window is open every GameCharacter in the scene is made
 * non-interactable, and the close button restores them.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class ChatBox : MonoBehaviour
{
	private void Start()
	{
		if (socketmanager.Obj == null)
		{
			GameObject gameObject = (GameObject)Resources.Load("UI/chat/socketmanager");
			// The url is written on the loaded prefab before Instantiate, so the clone starts with
			// the chosen chat host; one specific server name swaps in a fixed host instead.
			gameObject.GetComponent<socketmanager>().url = GameVersion.version.chat_host;
			if (CallService.m_strServer.Equals("thaidev"))
			{
				gameObject.GetComponent<socketmanager>().url = "http://thai-api.example:1299/";
			}
			Instantiate<GameObject>(gameObject);
		}
		socketmanager.StartConnect();
		// socketmanager.Obj is static and outlives this box, so these handlers are removed again
		// in OnDestroy.
		socketmanager.Obj.myonroomload += this.OnRoomLoad;
		socketmanager.Obj.myonroomjoined += this.OnJoinRoom;
		socketmanager.Obj.myOnhearSomething += this.OnHear;
		this.m_chatList = base.transform.Find("DLG/Scroll View").GetComponent<ChatUIListView>();
		this.m_chatList.m_dlgFeedShow = base.transform.Find("DLG/feed_show").GetComponent<DialogFeedShow>();
		this.m_inputText = base.transform.Find("DLG/InputField").GetComponent<InputField>();
		this.m_inputChannel = base.transform.Find("DLG/InputField_channel").GetComponent<InputField>();
		this.m_btClose = base.transform.Find("DLG/bt_close").GetComponent<HudInput>();
		this.m_btChannel = base.transform.Find("DLG/bt_channel").GetComponent<HudInput>();
		this.m_ChannelName = base.transform.Find("DLG/bt_channel/text").GetComponent<TypogenicText>();
		this.m_btClose.SetMouseUpCallback(new Action<GameObject>(this.OnBtClick));
		this.m_btChannel.SetMouseUpCallback(new Action<GameObject>(this.OnBtClick));
		this.m_inputText.onEndEdit.AddListener(new UnityEngine.Events.UnityAction<string>(this.OnSay));
		this.m_inputChannel.onEndEdit.AddListener(new UnityEngine.Events.UnityAction<string>(this.OnChangeChannel));
		// The label shows socketmanager.lastid and is rewritten on each successful join in
		// OnJoinRoom.
		this.m_ChannelName.Text = GameUtil.TEXT("chat_channel", new object[]
		{
			socketmanager.lastid
		});
		this.m_chatList.m_dlgFeedShow.gameObject.SetActive(false);
		this.m_chatList.m_dlgFeedShow.m_CBGotoFriend = this.OnVisitFriend;
		this.m_gGuildChatNoti = base.transform.Find("DLG/noti_guild_chat").gameObject;
		int childCount = base.transform.Find("DLG/bottom_bar").childCount;
		this.m_btRoomType = new HudInput[childCount];
		// Index 0 is the public tab and index 1 the guild tab, matching the s_nRoomTypeMode values
		// that UpdateButtonTypeSelected compares with.
		this.m_btRoomType[0] = base.transform.Find("DLG/bottom_bar/bt_tab_normal").GetComponent<HudInput>();
		this.m_btRoomType[0].SetMouseUpCallback(new Action<GameObject>(this.CBTabClick));
		this.m_btRoomType[1] = base.transform.Find("DLG/bottom_bar/bt_tab_guild").GetComponent<HudInput>();
		this.m_btRoomType[1].SetMouseUpCallback(new Action<GameObject>(this.CBTabClick));
		// Reopening in guild mode fetches the guild info again instead of trusting the stored
		// mode.
		if (ChatBox.s_nRoomTypeMode == 1 && base.gameObject.activeSelf)
		{
			CallService.Use(this).GetGuildMyInfo(new Action<bool, string>(this.CBGuildGetGuildInfo));
		}
		this.UpdateButtonTypeSelected();
	}

	public void ResetCharacters()
	{
		// Clearing the cache makes the next Update collect the scene's characters again.
		this.m_gchars = null;
	}

	private void Update()
	{
		// The first frame after a reset caches every GameCharacter in the scene; after that each
		// frame switches them all off again, so one re-enabled elsewhere stays off while the box
		// is active.
		if (this.m_gchars != null)
		{
			for (int i = 0; i < this.m_gchars.Length; i++)
			{
				this.m_gchars[i].m_bInteracable = false;
			}
		}
		else
		{
			this.m_gchars = UnityEngine.Object.FindObjectsOfType<GameCharacter>();
		}
		// The on-screen keyboard is polled here because it has no callback. A done keyboard is
		// cleared after its text is applied, so the channel change runs only once.
		if (this.m_tKey != null && this.m_tKey.done && !this.m_tKey.wasCanceled)
		{
			this.OnChangeChannel(this.m_tKey.text);
			this.m_tKey = null;
		}
		// The guild badge is shown only on the public tab; on the guild tab the static flag is
		// cleared because those messages are now in view.
		if (ChatBox.s_nRoomTypeMode == 0)
		{
			this.m_gGuildChatNoti.SetActive(socketmanager.m_bGuildMsgNoti);
		}
		else
		{
			this.m_gGuildChatNoti.SetActive(false);
			socketmanager.m_bGuildMsgNoti = false;
		}
	}

	private void OnChangeChannel(string str)
	{
		// The input is a 1-based channel number: with 5 rooms, "3" joins index 2, while "0", "6"
		// or non-numeric text is ignored.
		int num = -1;
		bool flag = int.TryParse(str, out num);
		if (flag)
		{
			bool flag2 = num > 0 && num < socketmanager.rooms.Count + 1;
			if (flag2)
			{
				this.JoinRoom(num - 1);
			}
		}
	}

	private void OnSay(string str)
	{
		// Empty text sends nothing; a mode other than 0 or 1 clears the field without sending.
		bool flag = str != string.Empty;
		if (flag)
		{
			bool flag2 = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
			if (flag2)
			{
				bool flag3 = ChatBox.s_nRoomTypeMode == 0;
				if (flag3)
				{
					socketmanager.Obj.say(str, "0xffffff");
				}
				else
				{
					bool flag4 = ChatBox.s_nRoomTypeMode == 1;
					if (flag4)
					{
						socketmanager.Obj.sayGuild(str, "0xffffff");
					}
				}
				this.m_inputText.text = string.Empty;
				// Dropping the selection takes focus off the input field after sending.
				EventSystem.current.SetSelectedGameObject(null);
			}
			else
			{
				// On desktop, onEndEdit also fires when the field loses focus, so a message is
				// sent only if Return or keypad Enter went down this frame; otherwise the text
				// stays in the field.
				bool flag5 = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
				if (flag5)
				{
					bool flag6 = ChatBox.s_nRoomTypeMode == 0;
					if (flag6)
					{
						socketmanager.Obj.say(str, "0xffffff");
					}
					else
					{
						bool flag7 = ChatBox.s_nRoomTypeMode == 1;
						if (flag7)
						{
							socketmanager.Obj.sayGuild(str, "0xffffff");
						}
					}
					this.m_inputText.text = string.Empty;
					EventSystem.current.SetSelectedGameObject(null);
				}
			}
		}
	}

	private void OnBtClick(GameObject go)
	{
		// The buttons are told apart by comparing the clicked object's name with the names of the
		// stored controls.
		bool flag = go.name == this.m_btClose.name;
		if (flag)
		{
			bool flag2 = this.m_tKey != null;
			if (flag2)
			{
				// Hides the on-screen keyboard if the channel prompt is still open when closing.
				this.m_tKey.active = false;
			}
			bool flag3 = this.OnClose != null;
			if (flag3)
			{
				this.OnClose();
			}
			bool flag4 = this.m_gchars != null;
			if (flag4)
			{
				// This restores the interactivity that Update has been turning off every frame.
				for (int i = 0; i < this.m_gchars.Length; i++)
				{
					this.m_gchars[i].m_bInteracable = true;
				}
			}
			base.gameObject.SetActive(false);
		}
		else
		{
			bool flag5 = go.name == this.m_btChannel.name;
			if (flag5)
			{
				// The placeholder shows the valid range, e.g. "1 - 4" with four rooms; the typed
				// value is picked up later by polling in Update.
				string placeholder = GameUtil.TEXT("please_input", "1 - " + socketmanager.rooms.Count);
				this.m_tKey = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NumbersAndPunctuation, false, false, false, false, placeholder);
			}
		}
	}

	private void OnRoomLoad(List<Sroom> lRoom)
	{
		this.m_listRoom = lRoom;
		Debug.Log("rooms loaded chat box: socketmanager.lastid =" + socketmanager.lastid);
		// When lastid equals -999 the box resets to the public tab and joins the first loaded
		// room; any other value leaves the current room alone.
		bool flag = socketmanager.lastid == -999;
		if (flag)
		{
			Debug.Log("rooms loaded chat box: -999");
			ChatBox.s_nRoomTypeMode = 0;
			this.JoinRoom(0);
		}
	}

	private void OnJoinRoom(Smsg msg)
	{
		this.m_ChannelName.Text = GameUtil.TEXT("chat_channel", new object[]
		{
			socketmanager.lastid
		});
		this.m_chatList.UpdateChat();
	}

	private void OnHear(Smsg msg)
	{
		this.m_chatList.UpdateChat();
	}

	/// <summary>
	/// Indexes m_listRoom, which OnRoomLoad fills, and sends a join only when the chosen room's id
	/// differs from lastid, so choosing the current channel does nothing. The label shows a joining
	/// text until OnJoinRoom rewrites it.
	/// </summary>
	private void JoinRoom(int nRoom)
	{
		Debug.Log("rooms loaded chat box : ChatBox.m_listRoom[nRoom].id  = " + this.m_listRoom[nRoom].id);
		Debug.Log("rooms loaded chat box : socketmanager.lastid  = " + socketmanager.lastid);
		bool flag = this.m_listRoom[nRoom].id != socketmanager.lastid;
		Debug.Log("rooms loaded chat box : ChatBox.m_listRoom[nRoom].id != socketmanager.lastid " + flag);
		if (flag)
		{
			this.m_ChannelName.Text = "Joining Channel";
			socketmanager.Obj.joinroom(this.m_listRoom[nRoom].id);
			Debug.Log("join to room " + this.m_listRoom[nRoom].name);
		}
	}

	private void OnDestroy()
	{
		// Unsubscribing keeps the static manager from calling handlers on a destroyed box.
		bool flag = socketmanager.Obj != null;
		if (flag)
		{
			socketmanager.Obj.myonroomload -= this.OnRoomLoad;
			socketmanager.Obj.myonroomjoined -= this.OnJoinRoom;
			socketmanager.Obj.myOnhearSomething -= this.OnHear;
		}
	}

	private void OnEnable()
	{
		bool flag = GameObject.Find("socketmanager(Clone)") != null;
		if (flag)
		{
			Debug.Log("socketmanager found");
		}
		else
		{
			Debug.Log("socketmanager null");
		}
		// m_chatList is still null on the first enable because Start has not run yet, so this
		// refresh only happens when the box is re-enabled. Guild mode fetches the guild info
		// again; public mode only reloads the list.
		bool flag2 = this.m_chatList != null;
		if (flag2)
		{
			bool flag3 = ChatBox.s_nRoomTypeMode == 1 && base.gameObject.activeSelf;
			if (flag3)
			{
				CallService.Use(this).GetGuildMyInfo(new Action<bool, string>(this.CBGuildGetGuildInfo));
			}
			else
			{
				bool flag4 = ChatBox.s_nRoomTypeMode == 0;
				if (flag4)
				{
					this.m_chatList.UpdateChat();
				}
			}
		}
	}

	private void UpdateButtonTypeSelected()
	{
		for (int i = 0; i < this.m_btRoomType.Length; i++)
		{
			bool flag = ChatBox.s_nRoomTypeMode == i;
			if (flag)
			{
				// The selected tab is drawn white and the others dimmed to 60% grey at 60% alpha.
				GameUtil.UpdateBtnSelected(this.m_btRoomType[i], Color.white);
			}
			else
			{
				GameUtil.UpdateBtnSelected(this.m_btRoomType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
			}
		}
	}

	private void CBTabClick(GameObject go)
	{
		// Public takes effect at once. Guild needs MyGuildId > 0 and waits for the server reply in
		// CBGuildGetGuildInfo. Clicking the tab that is already active does nothing.
		bool flag = go == this.m_btRoomType[0].gameObject;
		if (flag)
		{
			bool flag2 = ChatBox.s_nRoomTypeMode != 0;
			if (flag2)
			{
				Debug.Log("bt_tab_normal click");
				ChatBox.s_nRoomTypeMode = 0;
				this.UpdateButtonTypeSelected();
				this.m_chatList.ChangeRoom("public");
				this.CBUpdateRoomLatest();
				this.m_chatList.UpdateChat();
			}
		}
		else
		{
			bool flag3 = go == this.m_btRoomType[1].gameObject;
			if (flag3)
			{
				bool flag4 = GamePlay.data.Player.MyGuildId > 0 && ChatBox.s_nRoomTypeMode != 1;
				if (flag4)
				{
					CallService.Use(this).GetGuildMyInfo(new Action<bool, string>(this.CBGuildGetGuildInfo));
					Debug.Log("bt_tab_guild click");
				}
			}
		}
	}

	private void CBGuildGetGuildInfo(bool bAccess, string result)
	{
		bool flag = bAccess;
		if (flag)
		{
			// The reply is JSON. Status "1" with "myinfo" under data switches to guild mode;
			// without "myinfo" the stored guild info and the request count are cleared and the
			// mode falls back to public. Any other status changes nothing.
			JsonReader reader = new JsonReader(result);
			JsonData content = JsonMapper.ToObject(reader);
			bool flag2 = content["status"].ToString() == "1";
			if (flag2)
			{
				JsonData gguild_result = content["data"];
				bool flag3 = GameUtil.JsonDataContainsKey(gguild_result, "myinfo");
				if (flag3)
				{
					JsonData jMyinfo = gguild_result["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(jMyinfo);
					ChatBox.s_nRoomTypeMode = 1;
					this.UpdateButtonTypeSelected();
					socketmanager.m_bGuildMsgNoti = false;
					this.m_chatList.ChangeRoom("guild");
					this.CBUpdateRoomLatest();
					bool flag4 = this.m_chatList != null;
					if (flag4)
					{
						this.m_chatList.UpdateChat();
					}
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
					GuildJoinedDialog.m_nNumberGuildRequest = 0;
					ChatBox.s_nRoomTypeMode = 0;
					this.UpdateButtonTypeSelected();
					this.m_chatList.ChangeRoom("public");
					this.CBUpdateRoomLatest();
					bool flag5 = this.m_chatList != null;
					if (flag5)
					{
						this.m_chatList.UpdateChat();
					}
				}
			}
		}
		else
		{
			// A failed request shows an error box and leaves the mode unchanged.
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	/// <summary>
	/// It is static so the chosen tab persists across ChatBox instances; 0 is public, 1 is guild.
	/// </summary>
	public static int s_nRoomTypeMode = 0;
}
