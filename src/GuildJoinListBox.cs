/*
 * A scrolling list of guilds, with a search field and a refresh button. Guild data arrives from
 * the join-list or search service callback, or from a join response passed up by a row. In each
 * case request_sent and guild_list are stored. UpdateGuildListSlot then waits for SubStart to
 * finish before setting the row count and rebuilding the rows. UpdateListItem hides rows whose
 * ItemId lies outside the data and initialises the rest with their guild record and
 * RefreashListCB.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;

public class GuildJoinListBox : GameListView
{
	HudInput m_btSearch;
	HudInput m_btRefresh;

	TypogenicText m_textRequestSent;
	InputField m_inputfieldSearch;

	JsonData m_jsDataGuildList;
	JsonData m_jsDataRequestSent;

	/// <summary>
	/// Set only at the end of SubStart. The refresh coroutine waits on it because data can arrive
	/// before the UI references exist.
	/// </summary>
	bool m_bSubStartDone = false;

	protected override void SubStart()
	{
		// Returning here leaves m_bSubStartDone false, so any pending UpdateGuildListSlot keeps
		// waiting.
		if(!ABLoader.IsReady()) return;

		m_textRequestSent = transform.Find("request_sent").GetComponent<TypogenicText>();
		m_textRequestSent.Text = string.Empty;

		m_btSearch = transform.Find("bt_search").GetComponent<HudInput>();
		m_btSearch.SetMouseUpCallback( OnSearchClick );

		m_btRefresh = transform.Find("bt_refresh").GetComponent<HudInput>();
		m_btRefresh.SetMouseUpCallback( OnRefreshClick );

		// Binds the input field's canvas to the UI camera at plane distance 1.
		Camera uiCamera = GameObject.Find("UI_Camera").GetComponent<Camera>();
		transform.Find("input_field").GetComponent<Canvas>().worldCamera = uiCamera;
		transform.Find("input_field").GetComponent<Canvas>().planeDistance = 1;

		m_inputfieldSearch = transform.Find("input_field/Dialog/input_FieldSearch").GetComponent<InputField>();
		m_inputfieldSearch.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_guild_search");

		m_bSubStartDone = true;
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// The valid range is 0 to m_nDataCount minus 1. With 5 records, ItemId 5 is hidden.
		if( goList.ItemId >= m_nDataCount || goList.ItemId < 0 )
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);

			GuildJoinListBar gl = goList.GetComponent <GuildJoinListBar>();
			gl.Init(m_jsDataGuildList[gl.ItemId], RefreashListCB);
		}
		// Every row update clears the search text and re-enables the field.
		m_inputfieldSearch.text = string.Empty;
		EnableInputField();
	}
	// return gameobject will destroy when list change
	public override GameObject GetListItem()
	{
		GameObject obj = (GameObject) Instantiate(Resources.Load("UI/guild/GuildJoinListBar"));
		return obj;
	}


	void Update () 
	{

	}
	void OnSearchClick(GameObject go) {
		Debug.Log("OnSearchClick");
		m_inputfieldSearch.interactable = false;
		// A valid query is 2 to 12 characters inclusive: "a" is rejected and "abcd" is sent. The
		// field is disabled first, then re-enabled by the message box callback or right after the
		// request is sent.
		if(string.Empty == m_inputfieldSearch.text || m_inputfieldSearch.text.Length > 12 || m_inputfieldSearch.text.Length < 2)
		{
			GameUtil.ShowMessageBox(
				GameUtil.TEXT("guild_name_error_header"),
				GameUtil.TEXT("guild_name_error_detail"),
				EnableInputField,
				"UI_12");
		}
		else
		{
			CallService.Use(this).SearchGuild(CBGetGuildJoinListDone, m_inputfieldSearch.text);

			EnableInputField();
			Debug.Log("call api search guild with m_inputfieldSearch.text = " + m_inputfieldSearch.text);
		}
	}
	void OnRefreshClick(GameObject go) {
		// Forcing the start resets the drag position before a fresh fetch.
		CheckUpdateGuildListSlot(true);
	}

	void RefreashListCB(JsonData js)
	{
		CheckUpdateGuildListSlot(true,js);
	}

	public void CheckUpdateGuildListSlot(bool bForceStart = false, JsonData js = null)
	{
		if( bForceStart ) m_Drag.SetStart();

		// With no js, a fresh list is requested from the server. Otherwise js is a join response's
		// data, carrying the same request_sent and guild_list keys.
		if(js == null )
		{
			CallService.Use(this).GuildJoinList(CBGetGuildJoinListDone);
		}
		else
		{
			m_jsDataRequestSent = js["request_sent"];
			m_jsDataGuildList = js["guild_list"];			
			StartCoroutine(UpdateGuildListSlot());
		}
	}

	public IEnumerator UpdateGuildListSlot()
	{
		while(!m_bSubStartDone)
		{
			yield return new WaitForEndOfFrame();
		}
		m_nDataCount = m_jsDataGuildList.Count;
		// Single column, with a row offset of 0.08.
		m_nNumColInRow = 1;

		m_fOffsetY = 0.08f;

		// request_sent must be integer text for int.Parse.
		m_textRequestSent.Text = GameUtil.TEXT("guild_join_list_request_sent", int.Parse(m_jsDataRequestSent.ToString()));
		InitItem(true);
	}
		

	void EnableInputField()
	{
		m_inputfieldSearch.interactable = true;
	}

	void CBGetGuildJoinListDone(bool bAccess, string result)
	{
		if( bAccess ) {

			JsonReader reader = new JsonReader( result );

			JsonData jsData = JsonMapper.ToObject( reader );

			if( jsData["status"].ToString() == "1" )
			{
				JsonData jstr = jsData["data"];

				// 加入審核中必須寫上
				m_jsDataRequestSent = jstr["request_sent"];
				m_jsDataGuildList = jstr["guild_list"];
				StartCoroutine(UpdateGuildListSlot());
			}
		} else {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}


}
