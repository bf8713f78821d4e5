/*
 * Runs the friends dialog: it loads the friend list from the server, turns each your_friend entry
 * into a FriendListData, and shows them in reusable FriendListBar rows. Row callbacks route
 * delete, send and visit requests to the service. Each reply handler then redraws through
 * UpdateIcon from the friend object the server returns. The send-all button is enabled only while
 * at least one friend can receive a gift, and a successful visit updates the save and raises
 * m_CBGotoFriend.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections.Generic;

public class FriendListBox : GameListView
{
	private HudInput m_btClose;

    List<FriendListData> m_listAllFriend;

	public Action m_CBSelectFriend;
	public Action m_CBGotoFriend;
	private HudInput m_btSendAll;

	protected override void SubStart ()
	{
		m_btClose = transform.Find ("DLG/bt_close").GetComponent<HudInput> ();
		m_btSendAll = transform.Find ("DLG/bt_send_all_gift").GetComponent<HudInput> ();

		m_btClose.SetMouseUpCallback (CBCloseClick);
		m_btSendAll.SetMouseUpCallback (CBSendAllClick);

		// Stays disabled until a list reply shows that someone can be sent to.
		m_btSendAll.m_bEnable = false;
		GameUtil.UpdateBtnSelected (m_btSendAll, GameUtil.colorDisable);
	}

	public override void UpdateListItem (GameListItem goList)
	{
		// Pooled rows past the data are hidden. Filled rows get the data for their index plus the
		// three callbacks, which are set again on each reuse.
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
			goList.gameObject.SetActive (false);
		} else {
			goList.gameObject.SetActive (true);
			goList.GetComponent<FriendListBar> ().InitData (m_listAllFriend[goList.ItemId]);
			goList.GetComponent<FriendListBar> ().m_CBDelFriend = OnDelFriend;
			goList.GetComponent<FriendListBar> ().m_CBSendPointToFriend = OnSendPoint;
			goList.GetComponent<FriendListBar>().m_CBVisitFriend = OnVisitFriend;

			HudInput[] child = goList.GetComponentsInChildren<HudInput> ();
			if (child != null) {
				foreach (HudInput input in child) {
					input.m_Drag = this.m_Drag;
				}
			}
		}
	}

	public override GameObject GetListItem ()
	{
		GameObject go = (GameObject)Instantiate (Resources.Load ("UI/friend/friend_list_bar"));
		return go;
	}

	void Update ()
	{

	}

	#region CallBackFunction

	void CBCloseClick (GameObject go)
	{
		if (!CallService.Use (this).IsLoading ()) {
			GetComponent<Animator>().Play("dialogOut");
		}
	}

	void CBSendAllClick (GameObject go)
	{
		// The send-all reply is handled like a single send: the list is refreshed and a success
		// box is shown.
		if (!CallService.Use (null).IsLoading ()) {
			CallService.Use (null).SendPointToAll (CBSendPointToFriend);
		}
	}

	void OnDelFriend(string strFriendId)
	{
		if (!CallService.Use (this).IsLoading ()) {
			CallService.Use (this).DeleteFriend (CBDelFriend, strFriendId);
		}
	}

	void OnSendPoint(string strFriendId)
	{
		if (!CallService.Use (this).IsLoading ()) {
			CallService.Use (this).SendPointToFriend (CBSendPointToFriend, strFriendId);
		}
	}

	void OnVisitFriend(string strFriendId)
	{
		if (!CallService.Use (this).IsLoading ()) {
			CallService.Use (this).VisitFriend (CBVisitFriend, strFriendId);
		}
	}

	/// <summary>
	/// The flag passed to InitItem is false when rows were already shown (m_nDataCount &gt; 0) and
	/// true for the first fill from an empty list.
	/// </summary>
	void CBFriendList (bool bAccess, string strResult)
	{
		if (bAccess) {
			JsonReader loRead = new JsonReader (strResult);
			JsonData loadData = JsonMapper.ToObject (loRead);
			if (loadData ["status"].ToString () == "1") {
				JsonData jsData = loadData ["data"];
                if (m_nDataCount > 0) {
				    UpdateIcon (jsData ["friend"], false);
                } else {
				    UpdateIcon (jsData ["friend"], true);
                }
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_9");
		}
	}

	void CBDelFriend (bool bAccess, string strResult)
	{
		if (bAccess) {
			JsonReader loRead = new JsonReader (strResult);
			JsonData loadData = JsonMapper.ToObject (loRead);
			if (loadData ["status"].ToString () == "1") {
				JsonData jsData = loadData ["data"];
				UpdateIcon (jsData ["friend"]);
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_9");
		}
	}

	/// <summary>
	/// On success the list is replaced with the returned friends, so the send buttons follow the
	/// returned can_send flags, and then a success box is shown.
	/// </summary>
	void CBSendPointToFriend (bool bAccess, string strResult)
	{

		if (bAccess) {
			JsonReader loRead = new JsonReader (strResult);
			JsonData loadData = JsonMapper.ToObject (loRead);
			if (loadData ["status"].ToString () == "1") {
				JsonData jsData = loadData ["data"];
				UpdateIcon (jsData ["friend"]);
				GameUtil.ShowMessageBox(GameUtil.TEXT("SUCCESS") , GameUtil.TEXT ("send_socialpoint_to_friend"), null,"UI_9");
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_9");
		}

	}

	/// <summary>
	/// A successful visit reply is written to the save with false as its second argument, and then
	/// m_CBGotoFriend moves on. A status other than 1 does nothing.
	/// </summary>
	void CBVisitFriend (bool bAccess, string strResult)
	{
		if (bAccess) {
			JsonReader loRead = new JsonReader (strResult);
			JsonData loadData = JsonMapper.ToObject (loRead);
			if (loadData ["status"].ToString () == "1") {
				JsonData jsData = loadData ["data"];
				GamePlay.data.UpdateGameSave (jsData, false);
				if (m_CBGotoFriend != null) {
					m_CBGotoFriend ();
				}
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_9");
		}
	}

	/// <summary>
	/// Rebuilds m_listAllFriend from jsDat.your_friend, so m_nDataCount equals the friend count.
	/// During the loop, haveCanSend becomes true if any friend can be sent to.
	/// </summary>
	public void UpdateIcon (JsonData jsDat, bool bSetSratr = true)
	{
        m_listAllFriend = new List<FriendListData>();
        m_nDataCount = jsDat ["your_friend"].Count;
        FriendListData friendlistdata;
        bool haveCanSend = false;
        for (int i = 0;  i < m_nDataCount; i++) {
			friendlistdata = new FriendListData (jsDat ["your_friend"] [i]);
            m_listAllFriend.Add(friendlistdata);
            if (friendlistdata.IsCanSend()) {
				haveCanSend = true;
            }
        }
		m_btSendAll = transform.Find ("DLG/bt_send_all_gift").GetComponent<HudInput> ();
		// Send-all follows haveCanSend: it is enabled with colorEnable when any friend can
		// receive, and otherwise disabled with colorDisable.
		m_btSendAll.m_bEnable = haveCanSend;
		if (haveCanSend) {
			GameUtil.UpdateBtnSelected (m_btSendAll, GameUtil.colorEnable);
		} else {
			GameUtil.UpdateBtnSelected (m_btSendAll, GameUtil.colorDisable);
		}
		TypogenicText friendCap = transform.Find ("DLG/bg/text_friendslot").GetComponent<TypogenicText> ();
		// The slot caption is the friend count over the player's maximum. For example, 7 friends
		// with a MAXFRIENDSLOT of 30 gives 7/30.
		friendCap.Text = "" + m_nDataCount + "/" + GamePlay.data.Player.MAXFRIENDSLOT.ToString();

		m_nNumColInRow = 1;
		m_fOffsetY = (0.1f);
		InitItem (bSetSratr);
	}

	/// <summary>
	/// Requests friend_list unless a call is already loading, and the reply goes to CBFriendList.
	/// </summary>
	public void dlgReady ()
	{
		if (!CallService.Use (this).IsLoading ()) {
			CallService.Use (this).FriendList (CBFriendList, "friend_list");
		}
	}

	public void EndDialog ()
	{
		GameObject.Destroy (this.gameObject);
	}

	#endregion
}
