/*
 * Runs the friend-invite dialog, whose list has two modes: 0 lists players from other_in_rank to
 * send friend requests to, and 1 lists invite-count rewards. Server replies arrive in
 * CBFriendList, which caches the player list and the invite_reward block and then redraws through
 * UpdateIcon. Tab clicks change m_nMode, swap the visible background and its Drag list, and
 * rebuild from cached data. The Facebook button opens an app request dialog and posts the chosen
 * ids to the server.
 */
using UnityEngine;
using System;
using LitJson;

using Facebook.Unity;

public class FriendInviteBox : GameListView
{

	#region Public Fields
	public Action m_CBSelectFriend;
	#endregion

	#region Private Fields
	JsonData m_jsData;
	JsonData m_jsFriendInvReward;

	HudInput m_btClose;
	HudInput m_btFace;
	HudInput m_btTabReq;
	HudInput m_btTabInv;
	/// <summary>
	/// 0 is the request tab and 1 is the reward tab. The item prefab, item filling, layout and tab
	/// colours all branch on this value.
	/// </summary>
	int m_nMode = 0;

	GameObject m_bgReq;
	GameObject m_bgInv;

	TypogenicText m_textInvited;
	#endregion


	#region Unity Methods
	protected override void SubStart ()
	{
		m_btClose = transform.Find ("DLG/bt_close").GetComponent<HudInput> ();

		m_btTabReq = transform.Find ("DLG/menu/bt_request").GetComponent<HudInput> ();
		m_btTabInv = transform.Find ("DLG/menu/bt_invite").GetComponent<HudInput> ();
		m_btFace = transform.Find ("DLG/bg_invite/bt_face").GetComponent<HudInput> ();
		m_bgReq = transform.Find("DLG/bg_req").gameObject;
		m_bgInv = transform.Find("DLG/bg_invite").gameObject;

		m_textInvited = m_bgInv.transform.Find ("text_invited").GetComponent<TypogenicText> ();

		m_btClose.SetMouseUpCallback (CBButtonClick);
		m_btFace.SetMouseUpCallback (CBButtonClick);
		m_btTabReq.SetMouseUpCallback (CBButtonClick);
		m_btTabInv.SetMouseUpCallback (CBButtonClick);

		UpdateTabColorByMode ();
	}

	/// <summary>
	/// Rows outside 0..m_nDataCount-1 are hidden. For example, with 5 entries ItemId 5 is hidden,
	/// while 0-4 are filled for the current mode.
	/// </summary>
	public override void UpdateListItem (GameListItem goList)
	{
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
			goList.gameObject.SetActive (false);
		} else {
			goList.gameObject.SetActive (true);
			if (m_nMode == 0) {
				UpdateListItemMode0 (goList);
			} else {
				UpdateListItemMode1 (goList);
			}
		}
	}

	public void UpdateListItemMode0(GameListItem goList)
	{
		// m_Drag changes when the tab switches, so every HudInput in the row is pointed at the
		// current one on each update.
		HudInput[] child = goList.GetComponentsInChildren<HudInput> ();
		if (child != null) {
			foreach (HudInput input in child) {
				input.m_Drag = this.m_Drag;
			}
		}
		goList.GetComponent<FriendInviteBT> ().InitData (m_jsData [goList.ItemId]);
		goList.GetComponent<FriendInviteBT> ().SetSelCalback (ACSelFriend);
	}

	public void UpdateListItemMode1(GameListItem goList)
	{
		TypogenicText textName = goList.transform.Find ("text_name").GetComponent<TypogenicText> ();
		TypogenicText textNum = goList.transform.Find ("text_num").GetComponent<TypogenicText> ();

		JsonData jsReward = m_jsFriendInvReward ["reward"];
		JsonData jsInvItem = jsReward [goList.ItemId];
		textName.Text = GameUtil.TEXT("friend_invite_reward_name",jsInvItem["invite_count"].ToString());
		textNum.Text = "X " + jsInvItem ["diamond"].ToString ();

		// A status of 0 dims the bar to 0.4 and a status of 1 draws it at 1. Any other value
		// leaves the bar as its previous use left it.
		int invStatus = (int)jsInvItem["status"];

		if (invStatus == 0) {
			GameUtil.UpdateBtnSelected (goList.gameObject, 0.4f);
		} else if(invStatus == 1) {
			GameUtil.UpdateBtnSelected (goList.gameObject, 1f);
		}
	}

	/// <summary>
	/// The prefab follows the current mode, and a mode other than 0 or 1 returns null.
	/// </summary>
	public override GameObject GetListItem ()
	{
		GameObject go = null;
		if (m_nMode == 0) {
			go = Instantiate ((GameObject)Resources.Load ("UI/friend/friend_invite_bt"));
		} else if (m_nMode == 1) {
			go = Instantiate ((GameObject)Resources.Load ("UI/friend/friend_invite_reward_bar"));
		}
		return go;
	}

	void Update ()
	{

	}

	#endregion

	#region CallBackFunction
	void UpdateTabColorByMode(){
		if (m_nMode == 0) {
			GameUtil.UpdateBtnSelected (m_btTabReq, GameUtil.colorEnable);
			GameUtil.UpdateBtnSelected (m_btTabInv, GameUtil.colorNotSelected);

			m_bgInv.SetActive (false);
			m_bgReq.SetActive (true);
		} else if(m_nMode == 1) {
			GameUtil.UpdateBtnSelected (m_btTabReq, GameUtil.colorNotSelected);
			GameUtil.UpdateBtnSelected (m_btTabInv, GameUtil.colorEnable);

			m_bgInv.SetActive (true);
			m_bgReq.SetActive (false);
		}
	}

	void CBButtonClick (GameObject go)
	{
		// Every click is ignored while a service call is loading.
		if (CallService.Use (this).IsLoading () == false) {
			if (go.name == "bt_close") {
				GetComponent<Animator>().Play("dialogOut");
			} else if (go.name == "bt_face") {
				// The SDK is initialized on first use, and InitCallback runs once init completes.
				// If the SDK is already initialized, app activation is logged and the request
				// dialog opens directly.
				if (FB.IsInitialized == false) {
					FB.Init (InitCallback, OnHideUnity,null);
				} else {
					FB.ActivateApp();
					InitCallback();
				}
			} else if (go.name == m_btTabReq.name) {
				// Only a switch from the other tab does anything. The list and Drag are taken from
				// the newly shown background before UpdateIcon calls SetStart on m_Drag and
				// rebuilds the items.
				if (m_nMode == 1) {
					m_nMode = 0;
					UpdateTabColorByMode ();

					m_listDrag = m_bgReq.transform.Find ("list");
					m_Drag = m_listDrag.GetComponent<Drag> ();

					UpdateIcon (m_jsData, false);
				}
			} else if (go.name == m_btTabInv.name) {
				if (m_nMode == 0) {
					m_nMode = 1;
					UpdateTabColorByMode ();

					m_listDrag = m_bgInv.transform.Find ("list");
					m_Drag = m_listDrag.GetComponent<Drag> ();

					UpdateIcon (m_jsData, false);
				}
			}
		}
	}

	/// <summary>
	/// Opens the Facebook app request dialog with a fixed message, and the result arrives in
	/// AppInviteCallback.
	/// </summary>
	void InitCallback () {
		FB.AppRequest (
			"Heroes Guardian",null,null,null,null,string.Empty,"Adventure with me",
			AppInviteCallback);
	}

	private void AppInviteCallback(IAppRequestResult iResult)
	{
		if (iResult.Cancelled == false) {
			JsonReader loRead = new JsonReader (iResult.RawResult);
			JsonData loadData = null;

			try {
				loadData = JsonMapper.ToObject (loRead);

				// The to field can come as a JSON array or as one comma-separated string, and both
				// become an array of recipient ids. For example, "11,22" gives {"11","22"}. That
				// array is posted through SendInvited, with CBFriendList handling the reply.
				if (GameUtil.JsonDataContainsKey (loadData, "to")) {
					if (loadData ["to"].IsArray) {
						JsonData jsInvites = loadData ["to"];
						string[] toStr = new string[jsInvites.Count];
						for (int i = 0; i < jsInvites.Count; i++) {
							toStr [i] = jsInvites [i].ToString ();
						}
						CallService.Use (this).SendInvited (CBFriendList, toStr);
					} else {
						string[] result = loadData["to"].ToString ().Split (',');
						CallService.Use (this).SendInvited (CBFriendList, result);
					}
				}
			} catch (Exception) {
			}
		}
	}

	/// <summary>
	/// Facebook SDK visibility callback: a time scale of 0 freezes scaled time while the game is
	/// hidden, and 1 restores it.
	/// </summary>
	void OnHideUnity (bool isGameShown)
	{
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// A successful reply carries data.friend. Its invite_reward block is kept for the reward tab,
	/// and the friend object is passed on with bLoadNew true so the request tab reads a fresh
	/// other_in_rank list.
	/// </summary>
	void CBFriendList(bool bAccess,string strResult){
		if (bAccess) {
			JsonReader loRead = new JsonReader (strResult);
			JsonData loadData = JsonMapper.ToObject (loRead);
			if (loadData ["status"].ToString () == "1") {
				JsonData jsData = loadData ["data"];
				m_jsFriendInvReward = jsData ["friend"];
				m_jsFriendInvReward = m_jsFriendInvReward ["invite_reward"];
				UpdateIcon (jsData ["friend"]);
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_9");
		}
	}

	/// <summary>
	/// Rebuilds the list for the current mode. Mode 0 reads jsDat.other_in_rank only when bLoadNew
	/// is true and turns drag processing on. Mode 1 ignores jsDat, shows the invite count in green
	/// from m_jsFriendInvReward, and turns drag processing off.
	/// </summary>
	public void UpdateIcon(JsonData jsDat, bool bLoadNew = true){

		if (m_nMode == 0) {
			if (bLoadNew) {
				m_jsData = jsDat ["other_in_rank"];
			}

			m_Drag.SetStart ();

			m_nDataCount = m_jsData.Count;
			m_nNumColInRow = 1;
			m_fOffsetX = 0.0f;
			m_fOffsetY = (0.04f);
			InitItem (true);
			m_Drag.bProcess = true;
		} else if (m_nMode == 1) {

			m_textInvited.Text = GameUtil.TEXT("friend_invite_inv_count","<#00AA10>" + m_jsFriendInvReward["invite_count"].ToString() + "</>");
			m_nDataCount = m_jsFriendInvReward ["reward"].Count;

			m_Drag.SetStart ();
			m_nNumColInRow = 1;
			m_fOffsetX = 0.0f;
			m_fOffsetY = (0.07f);
			InitItem (true);
			m_Drag.bProcess = false;
		}
	}

	/// <summary>
	/// Called by a row with the chosen player's pid. It sends a friend request whose reply goes to
	/// CBReqFriend.
	/// </summary>
	void ACSelFriend (string strFriendId)
	{
		CallService.Use (this).RequestFriend (CBReqFriend, strFriendId);
	}

	void CBReqFriend (bool access, string result)
	{
		if (access) {
			JsonReader loRead = new JsonReader (result);
			JsonData loadData = JsonMapper.ToObject (loRead);
			if (loadData ["status"].ToString () == "1") {
				JsonData jsData = loadData ["data"];
				// The save is updated from data, an optional friend_status box is shown, and the
				// player list is fetched again so the rows reflect the server.
				GamePlay.data.UpdateGameSave (jsData, true);

				if (GameUtil.JsonDataContainsKey (jsData, "friend_status")) {
					JsonData friendStatus = jsData ["friend_status"];
					GameUtil.ShowMessageBox (friendStatus ["header"].ToString ().ToUpper (), friendStatus ["detail"].ToString(),null, "UI_9");

				}
				CallService.Use (this).FriendList (CBFriendList,"other_in_rank");
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_9");
		}
	}

	public void dlgReady(){
		CallService.Use (this).FriendList (CBFriendList,"other_in_rank");
	}

	public void EndDialog(){
		GameObject.Destroy (this.gameObject);
	}

	#endregion
}
