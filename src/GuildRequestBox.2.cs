/*
 * Shows a guild's pending join requests as a one-column scrolling list. CheckUpdateGuildRequest
 * either fetches the request list from the server or takes JSON handed back by a request bar,
 * stores it in m_jsRequestList, updates the player's guild info, then starts the
 * UpdateGuildRequest coroutine. That coroutine waits for SubStart before it sizes and rebuilds the
 * list. Each bar receives RefreashListCB, so acting on one request feeds fresh JSON back into
 * CheckUpdateGuildRequest. A guild id of zero or less sends the player to the guild home call
 * instead.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;

public partial class GuildRequestBox : GameListView
{

	public GuildRequestBox ()
	{
		// -1 means no guild is set yet, and CheckUpdateGuildRequest treats any id at or below zero
		// as no guild.
		m_nGuildId = -1;
	}

	protected override void SubStart () {
		m_bSubStartDone = true;
	}

	public override void UpdateListItem (GameListItem goList)
	{
		// Pooled slots whose index falls outside 0 to m_nDataCount - 1 have no request behind
		// them, so they are hidden rather than filled.
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
			goList.gameObject.SetActive (false);
		} else {
			goList.gameObject.SetActive (true);
			goList.GetComponent<GuildRequestBar> ().InitData (m_jsRequestList[goList.ItemId], m_nGuildId, RefreashListCB);		
		}
	}

	public override GameObject GetListItem ()
	{
		GameObject itm = (GameObject)GameObject.Instantiate (Resources.Load ("UI/guild/guild_request_bar"));
		return itm;
	}

	void Update ()
	{

	}

	public IEnumerator UpdateGuildRequest () {
		// The list layout and InitItem depend on the base view having started, so the coroutine
		// polls the flag that SubStart sets.
		while(!m_bSubStartDone)
			yield return new WaitForEndOfFrame();

		m_nDataCount = m_jsRequestList.Count;
		m_fOffsetY = 0.1f;
		m_nNumColInRow = 1;
		TypogenicText text_number = transform.Find ("DLG/bg/text_youhave").GetComponent<TypogenicText> ();
		text_number.Text = GameUtil.TEXT("guild_request_num", m_jsRequestList.Count).ToUpper();
		// The count is copied into GuildJoinedDialog's statics, and the flag marks that copy as
		// valid.
		GuildJoinedDialog.m_nNumberGuildRequest = m_jsRequestList.Count;
		GuildJoinedDialog.bInitNumberGuildRequest = true;
		InitItem (true);
	}

	private void RefreashListCB (int nGuildId, JsonData js)
	{
		CheckUpdateGuildRequest (nGuildId, true, js);
	}

	public void SetGuildId (int nGuildId)
	{
		m_nGuildId = nGuildId;
	}

	public void CheckUpdateGuildRequest (int nGuildId, bool bForceStart = false, JsonData js = null)
	{
		if (bForceStart) {
			// The drag position is reset only after SubStart has run.
			if (m_bSubStartDone) {
				m_Drag.SetStart ();
			}
		}

		SetGuildId (nGuildId);
		// With null JSON the list comes from the server. Otherwise the given object must carry
		// "request_list" and may carry "myinfo".
		if (js == null) {
			if (m_nGuildId > 0) {
				CallService.Use (this).GetGuildRequestList (CBGetGuildRequestListDone, m_nGuildId);	
			} else {
				CallService.Use (this).GuildHome (SceneGuild.CBSeclectLandingDialog);
			}
		} else {
			if (m_nGuildId > 0) {
				m_jsRequestList = js ["request_list"];
				if (GameUtil.JsonDataContainsKey (js, "myinfo")) {
					JsonData objMyInfo = js ["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo (objMyInfo);
				} else {
					GamePlay.data.Player.ResetMyGuildInfo ();
				}
				StartCoroutine (UpdateGuildRequest ());		
			} else {
				CallService.Use (this).GuildHome (SceneGuild.CBSeclectLandingDialog);
			}
		}
	}

	private void CBGetGuildRequestListDone (bool bAccess, string result)
	{
		if (bAccess) {
			JsonReader reader = new JsonReader (result);
			JsonData api_result = JsonMapper.ToObject (reader);
			// Only status "1" is handled. Any other status leaves the list unchanged and shows no
			// message.
			if (api_result ["status"].ToString () == "1") {
				JsonData jsData = api_result ["data"];

				m_jsRequestList = jsData ["request_list"];
				if (GameUtil.JsonDataContainsKey (jsData, "myinfo")) {
					JsonData objMyInfo = jsData ["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo (objMyInfo);
				} else {
					GamePlay.data.Player.ResetMyGuildInfo ();
				}
				StartCoroutine (UpdateGuildRequest ());			
			}
		} else {
			GameObject dlgMessageBox = GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_12");
		}
	}


}
