/*
 * Binds the chat message list to recycled ChatUIListItem rows, reading the socket manager's public
 * or guild message list according to the room mode, and sends row clicks to the feed dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatUIListView : GameUIListView {

    Dictionary<int, string> m_dicTextBuffer;
    internal DialogFeedShow m_dlgFeedShow;

    //Overrite from GameUIListView
	protected override void SubStart () {

        m_dicTextBuffer = new Dictionary<int, string>();

		// At most 200 rows are bound; messages past that index are hidden.
		m_nDataCount = 200;

        m_nNumColInRow = 1;

        // The starting room follows ChatBox.s_nRoomTypeMode.
        if(ChatBox.s_nRoomTypeMode == 0){
            ChangeRoom("public");
		}else{
			ChangeRoom("guild");
		}

		UpdateChat();

		//call parent start to init ListItem form GameUIList
		InitItem();
	}
	

    public override void UpdateListItem(GameUIListItem goList)
    {
		if(m_lShowMsg == null){
			goList.gameObject.SetActive(false);
			return;
		}
        // For example, with 12 messages a row with ItemId 12 or above is hidden.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0 || goList.ItemId >= m_lShowMsg.Count)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
			ChatUIListItem litem = (ChatUIListItem)goList;
			litem.SetTextBuffer(m_dicTextBuffer);
			litem.UpdateMsg(m_lShowMsg[goList.ItemId]);
            litem.m_acOnClick = OnClickItem;
        }
    }

	public override UnityEngine.GameObject GetListItem(){
        GameObject goItem = Instantiate((GameObject)Resources.Load("UI/chat/chat_item_list"));

		return goItem;
	}

	public void UpdateChat(){
		// Any mode other than "guild", including the empty default of ChangeRoom, reads the public
		// list.
		if(m_strRoomMode.Equals("guild")){
			m_lShowMsg=socketmanager.getListGuildMsg ();
		}else{
			m_lShowMsg=socketmanager.getListMsg ();
		}
		
		RefreshList(m_lShowMsg.Count);
	}

    string m_strRoomMode;
    List<Smsg> m_lShowMsg;
    public void ChangeRoom(string strRoomMode="")
    {
        m_strRoomMode = strRoomMode;
    }

    void OnClickItem(Smsg msg, int nFeedType)
    {
        // m_dlgFeedShow is assigned by ChatBox.Start.
        m_dlgFeedShow.Show(nFeedType, msg);
    }
}
