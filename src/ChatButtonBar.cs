using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the latest message for the current room type (0 public, 1 guild) and a guild notification
/// dot.
/// </summary>
public class ChatButtonBar : MonoBehaviour
{
	private ChatUIListItem m_chatShow;

	private GameObject m_gGuildChatNoti;

	private void Start()
	{
		if (!ABLoader.IsReady())
		{
			return;
		}
		if (socketmanager.Obj == null)
		{
			// The url is set on the loaded prefab before Instantiate so the created copy carries
			// it. This is done only when no manager exists yet.
			GameObject goSocketManagerPrefab = (GameObject)Resources.Load("UI/chat/socketmanager");
			goSocketManagerPrefab.GetComponent<socketmanager>().url = GameVersion.version.chat_host;
			if (CallService.m_strServer.Equals("thaidev"))
			{
				goSocketManagerPrefab.GetComponent<socketmanager>().url = "http://chat-dev.example:1299/";
			}
			UnityEngine.Object.Instantiate<GameObject>(goSocketManagerPrefab);
		}
		socketmanager.StartConnect();
		socketmanager.Obj.myonroomload += new socketmanager.OnRoomloaded(this.OnRoomLoad);
		socketmanager.Obj.myonroomjoined += new socketmanager.OnRoomJoined(this.OnJoinRoom);
		socketmanager.Obj.myOnhearSomething += new socketmanager.onheresomething(this.OnHear);
		this.m_chatShow = base.GetComponentInChildren<ChatUIListItem>();
		this.UpdateRoomLatest();
		this.m_gGuildChatNoti = base.transform.Find("noti").gameObject;
		// Lets ChatBox ask this bar to refresh its shown message.
		ChatBox.CBUpdateRoomLatest = new Action(this.UpdateRoomLatest);
	}

	private void Update()
	{
		if (this.m_gGuildChatNoti == null)
		{
			this.m_gGuildChatNoti = base.transform.Find("noti").gameObject;
		}
		// The guild dot shows only in public mode. In guild mode the flag is cleared every frame.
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

	private void OnRoomLoad(List<Sroom> lRoom)
	{
		ChatBox.m_listRoom = lRoom;
		Debug.Log("rooms loaded chat bt: socketmanager.lastid =" + socketmanager.lastid);
		// When lastid is -999, this switches to public mode and joins the first loaded room.
		if (socketmanager.lastid == -999)
		{
			Debug.Log("rooms loaded chat bt: -999");
			ChatBox.s_nRoomTypeMode = 0;
			this.JoinRoom(0);
		}
	}

	private void OnJoinRoom(Smsg msg)
	{
		// Only messages whose room type matches the current mode replace the shown one.
		if (ChatBox.s_nRoomTypeMode == 0)
		{
			if (msg.room_type.Equals("public"))
			{
				this.m_chatShow.UpdateMsg(msg);
			}
		}
		else if (ChatBox.s_nRoomTypeMode == 1 && msg.room_type.Equals("guild"))
		{
			this.m_chatShow.UpdateMsg(msg);
		}
	}

	private void OnHear(Smsg msg)
	{
		if (ChatBox.s_nRoomTypeMode == 0)
		{
			if (msg.room_type.Equals("public"))
			{
				this.m_chatShow.UpdateMsg(msg);
			}
		}
		else if (ChatBox.s_nRoomTypeMode == 1 && msg.room_type.Equals("guild"))
		{
			this.m_chatShow.UpdateMsg(msg);
		}
	}

	private void JoinRoom(int nRoom)
	{
		Debug.Log("rooms loaded chat bt : ChatBox.m_listRoom[nRoom].id  = " + ChatBox.m_listRoom[nRoom].id);
		socketmanager.Obj.joinroom(ChatBox.m_listRoom[nRoom].id);
		Debug.Log("join to room " + ChatBox.m_listRoom[nRoom].name);
	}

	private void UpdateRoomLatest()
	{
		Smsg lastedGuildMsg = null;
		if (ChatBox.s_nRoomTypeMode == 0)
		{
			lastedGuildMsg = socketmanager.getLatedMsg();
		}
		else if (ChatBox.s_nRoomTypeMode == 1)
		{
			lastedGuildMsg = socketmanager.getLatedGuildMsg();
		}
		if (lastedGuildMsg != null)
		{
			this.m_chatShow.UpdateMsg(lastedGuildMsg);
		}
	}

	private void OnDestroy()
	{
		if (!ABLoader.IsReady())
		{
			return;
		}
		if (socketmanager.Obj != null)
		{
			// The new delegates compare equal to those added in Start, since they share the same
			// target and method, so removal works.
			socketmanager.Obj.myonroomload -= new socketmanager.OnRoomloaded(this.OnRoomLoad);
			socketmanager.Obj.myonroomjoined -= new socketmanager.OnRoomJoined(this.OnJoinRoom);
			socketmanager.Obj.myOnhearSomething -= new socketmanager.onheresomething(this.OnHear);
		}
	}
}
