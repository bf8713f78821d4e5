/*
 * Shows the latest chat message in a small bar and keeps it current from the shared socket
 * manager. Start creates that manager from a Resources prefab if none exists, connects, and
 * subscribes to the room-load, room-joined and message events; OnDestroy removes those handlers.
 * ChatBox.s_nRoomTypeMode decides which messages pass: 0 shows public rooms and 1 shows guild
 * rooms. Start also puts UpdateRoomLatest in the static ChatBox.CBUpdateRoomLatest, so other code
 * can refresh this bar.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ChatButtonBar : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }

        // The url is written to the loaded prefab before Instantiate, so the created copy carries
        // it.
        if (socketmanager.Obj == null)
        {
            GameObject goSocket = (GameObject)Resources.Load("UI/chat/socketmanager");
            goSocket.GetComponent<socketmanager>().url = GameVersion.version.chat_host;
            if (CallService.m_strServer.Equals("thaidev"))
            {
                goSocket.GetComponent<socketmanager>().url = "http://chat-dev.example:1299/";
            }

            Instantiate(goSocket);
        }
        // Connects whether or not the manager was just created.
        socketmanager.StartConnect();
        

        socketmanager.Obj.myonroomload += OnRoomLoad;
        socketmanager.Obj.myonroomjoined += OnJoinRoom;
        socketmanager.Obj.myOnhearSomething += OnHear;

        m_chatShow = this.GetComponentInChildren<ChatUIListItem>();

        UpdateRoomLatest();

        m_gGuildChatNoti = transform.Find("noti").gameObject;

        ChatBox.CBUpdateRoomLatest = UpdateRoomLatest;
    }

    // Update is called once per frame
    void Update()
    {
        // In public mode the guild notification mirrors the pending flag. In any other mode the
        // flag is cleared every frame, so it cannot show later.
        if (ChatBox.s_nRoomTypeMode == 0)
        {
            m_gGuildChatNoti.SetActive(socketmanager.m_bGuildMsgNoti);
        }
        else
        {
            m_gGuildChatNoti.SetActive(false);
            socketmanager.m_bGuildMsgNoti = false;
        }
    }

    void OnRoomLoad(List<Sroom> lRoom)
    {
        ChatBox.m_listRoom = lRoom;

        Debug.Log("rooms loaded chat bt: socketmanager.lastid =" + socketmanager.lastid);

        // The -999 lastid case forces public mode and joins the first loaded room. This needs the
        // list to hold at least one room.
        if (socketmanager.lastid == -999)
        {
            Debug.Log("rooms loaded chat bt: -999");
            ChatBox.s_nRoomTypeMode = 0;
            JoinRoom(0);

        }

    }

    /// <summary>
    /// Same room-type filter as OnHear: messages for the other mode are dropped.
    /// </summary>
    void OnJoinRoom(Smsg msg)
    {
        if (ChatBox.s_nRoomTypeMode == 0)
        {
            if (msg.room_type.Equals("public"))
            {

                m_chatShow.UpdateMsg(msg);

            }

        }
        else if (ChatBox.s_nRoomTypeMode == 1)
        {
            if (msg.room_type.Equals("guild"))
            {

                m_chatShow.UpdateMsg(msg);

            }
        }

    }

    void OnHear(Smsg msg)
    {
        if (ChatBox.s_nRoomTypeMode == 0)
        {
            if (msg.room_type.Equals("public"))
            {
                m_chatShow.UpdateMsg(msg);
            }

        }
        else if (ChatBox.s_nRoomTypeMode == 1)
        {
            if (msg.room_type.Equals("guild"))
            {
                m_chatShow.UpdateMsg(msg);
            }
        }

    }

    void JoinRoom(int nRoom)
    {
        Debug.Log("rooms loaded chat bt : ChatBox.m_listRoom[nRoom].id  = " + ChatBox.m_listRoom[nRoom].id);

        socketmanager.Obj.joinroom(ChatBox.m_listRoom[nRoom].id);
        Debug.Log("join to room " + ChatBox.m_listRoom[nRoom].name);


    }

    /// <summary>
    /// Pulls the latest cached message for the current mode. For a mode other than 0 or 1, msg
    /// stays null and the display is left unchanged.
    /// </summary>
    void UpdateRoomLatest()
    {
        Smsg msg = null;
        if (ChatBox.s_nRoomTypeMode == 0)
        {
            msg = socketmanager.getLatedMsg();
        }
        else
        if (ChatBox.s_nRoomTypeMode == 1)
        {
            msg = socketmanager.getLatedGuildMsg();
        }
        if (msg != null)
        {

            m_chatShow.UpdateMsg(msg);
        }
    }

    void OnDestroy()
    {
        // Mirrors the readiness check in Start, which subscribes nothing when the loader is not
        // ready.
        if (!ABLoader.IsReady())
        {
            return;
        }

        if (socketmanager.Obj != null)
        {
            socketmanager.Obj.myonroomload -= OnRoomLoad;
            socketmanager.Obj.myonroomjoined -= OnJoinRoom;
            socketmanager.Obj.myOnhearSomething -= OnHear;
        }

    }
}
