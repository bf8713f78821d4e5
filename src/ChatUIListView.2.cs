/*
 * A one-column scrolling list of chat rows, capped at 200 items. UpdateChat takes the guild or
 * public message list from socketmanager according to m_strRoomMode and refreshes the list. Each
 * visible row gets its message and a callback that opens m_dlgFeedShow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ChatUIListView : GameUIListView
{
	public ChatUIListView()
	{
	}

	protected override void SubStart()
	{
		this.m_dicTextBuffer = new Dictionary<int, string>();
		this.m_nDataCount = 200;
		this.m_nNumColInRow = 1;
		// The room mode must be set before UpdateChat, which reads it; the starting mode follows
		// ChatBox.s_nRoomTypeMode.
		bool flag = ChatBox.s_nRoomTypeMode == 0;
		if (flag)
		{
			this.ChangeRoom("public");
		}
		else
		{
			this.ChangeRoom("guild");
		}
		this.UpdateChat();
		this.InitItem();
	}

	public override void UpdateListItem(GameUIListItem goList)
	{
		bool flag = this.m_listShowMsg == null;
		if (flag)
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			// Rows at or past the 200-item cap, or past the current message count, are hidden
			// rather than filled.
			bool flag2 = goList.ItemId >= this.m_nDataCount || goList.ItemId < 0 || goList.ItemId >= this.m_listShowMsg.Count;
			if (flag2)
			{
				goList.gameObject.SetActive(false);
			}
			else
			{
				goList.gameObject.SetActive(true);
				ChatUIListItem chatUIListItem = (ChatUIListItem)goList;
				chatUIListItem.SetTextBuffer(this.m_dicTextBuffer);
				chatUIListItem.UpdateMsg(this.m_listShowMsg[goList.ItemId]);
				chatUIListItem.m_acOnClick = new Action<Smsg, int>(this.OnClickItem);
			}
		}
	}

	public override GameObject GetListItem()
	{
		return UnityEngine.Object.Instantiate<GameObject>((GameObject)Resources.Load("UI/chat/chat_item_list"));
	}

	public void UpdateChat()
	{
		// Any mode other than "guild", including the empty default, shows public messages.
		bool flag = this.m_strRoomMode.Equals("guild");
		if (flag)
		{
			this.m_listShowMsg = socketmanager.getListGuildMsg();
		}
		else
		{
			this.m_listShowMsg = socketmanager.getListMsg();
		}
		base.RefreshList(this.m_listShowMsg.Count);
	}

	public void ChangeRoom(string strRoomMode = "")
	{
		this.m_strRoomMode = strRoomMode;
	}

	private void OnClickItem(Smsg msg, int nFeedType)
	{
		this.m_dlgFeedShow.Show(nFeedType, msg);
	}
}
