/*
 * Drives a guild information panel. Start finds the child widgets, wires the button callbacks,
 * blanks the texts and finally sets m_bStartDone. Guild JSON, either passed to
 * CheckUpdateGuildInfo or returned by the service callbacks, is stored in m_jsDataGuildInfo and
 * drawn by the UpdateGuildInfo coroutine. That coroutine waits for m_bStartDone, so a reply can
 * arrive before Start has run. The introduction, emblem, upgrade, check-in and leave actions each
 * call a service or open a dialog, and their results come back through that same drawing path.
 * CheckMessageUnlock decides from the player's guild position whether the introduction may be
 * edited.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class GuildInfoDialog : MonoBehaviour {

	private void Start () {
		m_currentGuildIcon = transform.Find("guild_icon").GetComponent<GuildEmblem>();

		// Set Guild Emblem Button
		m_btSetGuildEmblem = transform.Find("guild_icon").GetComponent<HudInput>();
		m_btSetGuildEmblem.SetMouseUpCallback(OnSetGuildEmblemClick);

		// Guild Name component
		m_textGuildName = transform.Find("text_guild_name").GetComponent<TextMesh>();
		m_textGuildName.text = string.Empty;

		// Guild Rank component
		m_textGuildRank = transform.Find("text_rank").GetComponent<TypogenicText>();
		m_textGuildRank.Text = string.Empty;

		// Guild Level component
		m_textGuildLv = transform.Find("text_guild_lv").GetComponent<TypogenicText>();
		m_textGuildLv.Text = string.Empty;

		// Guild Point component
		m_textGuildPoint = transform.Find("guild_point_box/text_guild_point").GetComponent<TypogenicText>();
		m_textGuildPoint.Text = string.Empty;

		// My Guild Point component
		m_textMyGuildPoint = transform.Find("my_guild_point_box/text_my_guild_point").GetComponent<TypogenicText>();
		m_textMyGuildPoint.Text = string.Empty;

		// Assign first value
		m_textGuildCapacity = transform.Find("capacity_box/text_capacity").GetComponent<TypogenicText>();
		// The member counts are still their initial values here; UpdateGuildInfo rewrites this
		// text once guild data arrives.
		m_textGuildCapacity.Text = m_nCurrentMember + " / " + m_nMaxMember;

		// Exp bar component
		m_tExpBar = transform.Find("exp_bar/exp_bar_current");

		// Save message button
		m_btSaveMessage = transform.Find("bt_save_message").GetComponent<HudInput>();
		m_btSaveMessage.SetMouseUpCallback(OnSaveMessageClick);
		// Save and cancel stay hidden until CBDoneEdit finds an introduction that differs from the
		// stored one.
		m_btSaveMessage.gameObject.SetActive(false);

		// Cancel message button
		m_btCancelMessage = transform.Find("bt_cancel_message").GetComponent<HudInput>();
		m_btCancelMessage.SetMouseUpCallback(OnCancelMessageClick);
		m_btCancelMessage.gameObject.SetActive(false);

		// Check in button
		m_btCheckIn = transform.Find("bt_check_in").GetComponent<HudInput>();
		m_btCheckIn.SetMouseUpCallback(OnCheckInClick);
		m_textBtCheckInText = transform.Find ("bt_check_in/text").GetComponent<TypogenicText> ();
		// The ready label is kept in a field because Update passes it to GameUtil.CountTime on
		// every frame of the check-in countdown.
		m_strReadyCheckIn = GameUtil.TEXT ("guild_info_check_in_bt").ToUpper ();
		m_textBtCheckInText.Text = m_strReadyCheckIn;

		// Upgrade button
		m_btUpgrade = transform.Find("bt_upgrade").GetComponent<HudInput>();
		m_btUpgrade.SetMouseUpCallback(OnUpgradeClick);

		// Leave button
		m_btLeave = transform.Find("bt_leave").GetComponent<HudInput>();
		m_btLeave.SetMouseUpCallback(OnLeaveClick);

		// Text Leave component
		m_textBtLeaveText = transform.Find("bt_leave/text").GetComponent<TypogenicText>();
		m_textBtLeaveText.Text = string.Empty;

		// Set canvas to current camera
		transform.Find("input_field").GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera").GetComponent<Camera>();
		transform.Find("input_field").GetComponent<Canvas>().planeDistance = 1f;

		// Message component
		m_inputfieldIntroduction = transform.Find("input_field/Dialog/input_FieldIntroduction").GetComponent<InputField>();

		// Default value
		m_inputfieldIntroduction.placeholder.GetComponent<Text>().text = string.Empty;
		m_inputfieldIntroduction.text = string.Empty;

		// Default disable
		m_inputfieldIntroduction.interactable = false;

		// Set default
		m_strDefaultDesc = string.Empty;

		// Start Done
		m_bStartDone = true;
	}

	/// <summary>
	/// Counts down to m_FinishTime, comparing both values in DateTime ticks. With a 90 second wait,
	/// tsDiff is about 90 s just after loading. The check-in button is enabled on the first frame
	/// where tsDiff reaches zero or below.
	/// </summary>
	private void Update () {
		if (m_bNeedCheckInCountdown) {
			System.TimeSpan tsDiff = m_FinishTime.Subtract(new System.TimeSpan(System.DateTime.Now.Ticks));

			GameUtil.CountTime(m_textBtCheckInText, tsDiff , m_strReadyCheckIn) ;

			if (m_btCheckIn.m_bEnable == false && tsDiff.TotalSeconds <= 0
				) {
				m_btCheckIn.m_bEnable = true;
			}
		}
	}

	#region Event Handler

	/// <summary>
	/// Hides the buttons and locks the field before anything else. Text over 50 characters is
	/// rejected locally, and closing the message box runs CheckMessageUnlock. Otherwise the text is
	/// sent, and CBGetGuildInfoDone redraws the panel, which also refreshes m_strDefaultDesc.
	/// </summary>
	private void OnSaveMessageClick(GameObject go)
	{
		// lock input field
		m_inputfieldIntroduction.interactable = false;

		// Hide button / lock input field
		m_btSaveMessage.gameObject.SetActive(false);
		m_btCancelMessage.gameObject.SetActive(false);

		if (m_inputfieldIntroduction.text.Length > 50)
		{
			GameUtil.ShowMessageBox(
				GameUtil.TEXT("guild_introduction_error_header"), 
				GameUtil.TEXT("guild_introduction_error_detail50"), new System.Action(CheckMessageUnlock));
		}
		else
		{
			// Save new message
			CallService.Use(this).EditGuildMessage(CBGetGuildInfoDone, m_nGuildId, m_inputfieldIntroduction.text);
		}
	}

	private void OnCancelMessageClick(GameObject go)
	{
		// Hide button / lock input field
		m_btCancelMessage.gameObject.SetActive(false);
		m_btSaveMessage.gameObject.SetActive(false);
		// Puts back the last description loaded from guild data, dropping the unsaved edit.
		m_inputfieldIntroduction.text = m_strDefaultDesc;
		CheckMessageUnlock();
	}

	/// <summary>
	/// The reply is handled by CBCheckInDone, which shows the reward and restarts the countdown.
	/// </summary>
	private void OnCheckInClick(GameObject go)
	{
		// Call service
		CallService.Use(this).GuildCheckIn(CBCheckInDone);
	}

	private void OnSetGuildEmblemClick(GameObject go)
	{
		// Only a player with a nonzero guild position may open the emblem picker. The field stays
		// locked while the picker is open, and ChangePicId unlocks it again.
		if (GamePlay.data.Player.MyGuildPos != 0)
		{
			GameObject objGuildIconDialog = (GameObject) Instantiate(Resources.Load("UI/guild/guild_dialog_list"));
			GuildIconDialogList clsGuildIconList = objGuildIconDialog.GetComponent<GuildIconDialogList>() ;
			m_inputfieldIntroduction.interactable = false;
			clsGuildIconList.SetStartUp(m_currentGuildIcon.m_guildIconId, ChangePicId);
		}
	}

	/// <summary>
	/// Called by the emblem picker. When bNeedChange is false, no service call is made and only the
	/// field lock is undone.
	/// </summary>
	private void ChangePicId (int newId, bool bNeedChange) {
		if (bNeedChange) {
			// Change guild pic to new one if it different
			CallService.Use (this).SetGuildEmblem (CBGetGuildInfoDone, m_nGuildId, newId);
		}
		CheckMessageUnlock();
	}

	private void OnUpgradeClick(GameObject go)
	{
		// lock input field
		m_inputfieldIntroduction.interactable = false;

		GameObject objDialog = (GameObject) Instantiate(Resources.Load("UI/guild/dialog_guild_upgrade")) ;
		// Attaches the upgrade dialog under this dialog's top-level object; its result returns
		// through CBGuildInfoFromUpgradeDialog.
		objDialog.transform.parent = transform.root;
		objDialog.GetComponent<GuildUpgradeDialog>().SetUpgradeInfo(m_nGuildId, CBGuildInfoFromUpgradeDialog);
	}

	private void OnLeaveClick(GameObject go)
	{
		// lock input field
		m_inputfieldIntroduction.interactable = false;

		// confirm dialog disband or leave, or cancel
		if (GamePlay.data.Player.MyGuildPos == 1)
		{
			GameUtil.ShowMessageBoxCANCEL (GameUtil.TEXT ("disband_guild_header"), GameUtil.TEXT ("disband_guild_desc"), LeaveGuild, new System.Action(CheckMessageUnlock));
		} else
		{
			GameUtil.ShowMessageBoxCANCEL (GameUtil.TEXT ("leave_guild_header"), GameUtil.TEXT ("leave_guild_desc"), LeaveGuild, new System.Action(CheckMessageUnlock));
		}
	}

	private void LeaveGuild()
	{
		// The reply goes to the static CBLeaveGuild, which uses no instance state.
		CallService.Use(this).LeaveGuild(CBLeaveGuild, m_nGuildId);
	}

	#endregion

	#region Update Guild Info

	/// <summary>
	/// Without JSON, asks for the guild by id when m_nGuildId is positive, and otherwise asks
	/// GuildHome, whose reply may show the player has no guild. With JSON, expects the shape of a
	/// service data node: guild_info plus an optional myinfo. A missing myinfo resets the player's
	/// guild info.
	/// </summary>
	public void CheckUpdateGuildInfo(JsonData js = null)
	{
		if (js == null)
		{
			// load from service
			if (m_nGuildId > 0)
			{
				CallService.Use(this).GetGuildInfo(CBGetGuildInfoDone, m_nGuildId);
			} else
			{
				CallService.Use(this).GuildHome(CBGetGuildInfoMissingIdDone);
			}
		} else
		{
			// load from json data
			m_jsDataGuildInfo = js["guild_info"];

			if (GameUtil.JsonDataContainsKey(js, "myinfo"))
			{
				m_jsDataMyGuildInfo = js["myinfo"];
				GamePlay.data.Player.UpdateMyGuildInfo(m_jsDataMyGuildInfo);
			} else
			{
				GamePlay.data.Player.ResetMyGuildInfo();
			}

			StartCoroutine(UpdateGuildInfo());

		}

	}

	// Update guild info
	public IEnumerator UpdateGuildInfo()
	{
		// Polls once per frame end until Start has assigned every widget.
		while (m_bStartDone == false)
		{
			yield return new WaitForEndOfFrame();
		}

		// Guild pic id
		m_currentGuildIcon.m_guildIconId = int.Parse(m_jsDataGuildInfo["emblem_id"].ToString());
		m_currentGuildIcon.ShowGuildIconPic();

		// Guild name
		m_textGuildName.text = m_jsDataGuildInfo["name"].ToString();

		// Guild Rank
		int nRank = int.Parse(m_jsDataGuildInfo["rank"]["rank"].ToString());
		// A rank of zero or below is shown as a dash instead of a number.
		if (nRank > 0)
		{
			m_textGuildRank.Text = GameUtil.TEXT ("guild_info_rank", nRank).ToUpper ();
		} else
		{
			m_textGuildRank.Text = GameUtil.TEXT ("guild_info_rank", "-").ToUpper ();
		}

		// Guild description
		m_strDefaultDesc = m_jsDataGuildInfo["desc"].ToString();
		m_inputfieldIntroduction.text = m_strDefaultDesc;

		// Guild capacity
		m_nCurrentMember = int.Parse(m_jsDataGuildInfo["num_member"].ToString());
		m_nMaxMember = int.Parse(m_jsDataGuildInfo["max_member"].ToString());
		m_textGuildCapacity.Text = m_nCurrentMember + " / " + m_nMaxMember;

		// Guild ID use in message
		m_nGuildId = int.Parse(m_jsDataGuildInfo["guild_id"].ToString());
		// Publishes the id through a static on GuildJoinedDialog so that dialog can use it too.
		GuildJoinedDialog.m_nGuildId = m_nGuildId;

		// My Guild Point
		m_textMyGuildPoint.Text = GamePlay.data.Player.MyGuildPoint.ToString() ;

		// Guild Point
		m_nGuildPoint = int.Parse(m_jsDataGuildInfo["point"].ToString());
		m_textGuildPoint.Text = m_nGuildPoint.ToString();

		// Guild Level
		m_nGuildLv = int.Parse(m_jsDataGuildInfo["level"].ToString());
		m_textGuildLv.Text = GameUtil.TEXT("guild_info_lv", m_nGuildLv);

		// Guild Exp
		int nGuildPointToNextLv = GamePlay.data.Player.GuildPointToNextLv(m_nGuildLv);
		// The bar fraction is guild points over the points needed for the next level, so 300 of
		// 1200 gives an x-scale of 0.25. A zero requirement, where the float division gives
		// infinity or NaN, becomes a full bar. Any other result is clamped to the range 0 to 1.
		float nBarScale = m_nGuildPoint / (float) nGuildPointToNextLv;
		if (nGuildPointToNextLv == 0 || nBarScale > 1){
			nBarScale = 1;
		} else if (nBarScale < 0){
			nBarScale = 0;
		}
		m_tExpBar.localScale = new Vector3(nBarScale, m_tExpBar.localScale.y, m_tExpBar.localScale.z);

		// Text Leave button - manage
		if (GamePlay.data.Player.MyGuildPos == 1)
		{
			m_textBtLeaveText.Text = GameUtil.TEXT("guild_info_disband_bt").ToUpper();
		} else
		{
			m_textBtLeaveText.Text = GameUtil.TEXT("guild_info_leave_bt").ToUpper();
		}

		// Each redraw restarts the countdown. The button is disabled and the finish time is set to
		// now plus MyGuildCheckinTime seconds, so a value of 0 re-enables it on the next frame.
		m_bNeedCheckInCountdown = true ;

		// Calculate wait check in time
		m_btCheckIn.m_bEnable = false;
		m_FinishTime = new System.TimeSpan (System.DateTime.Now.Ticks);
		m_FinishTime += System.TimeSpan.FromSeconds( GamePlay.data.Player.MyGuildCheckinTime );

		// The pending join-request count is shared through GuildJoinedDialog statics, with a flag
		// saying it has been set.
		GuildJoinedDialog.m_nNumberGuildRequest = int.Parse(m_jsDataGuildInfo["num_request"].ToString());
		GuildJoinedDialog.bInitNumberGuildRequest = true;

		// Change message unlock
		CheckMessageUnlock();
	}

	#endregion

	#region Service Callback

	/// <summary>
	/// Shared reply handler for GetGuildInfo, EditGuildMessage and SetGuildEmblem. A status other
	/// than "1" is ignored without a message. Only a failed server access shows the error box.
	/// </summary>
	private void CBGetGuildInfoDone(bool bAccess, string result)
	{
		if (bAccess == true)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);

			if (jsonData["status"].ToString() == "1")
			{
				JsonData js = jsonData["data"];
				m_jsDataGuildInfo = js["guild_info"];

				if (GameUtil.JsonDataContainsKey(js, "myinfo"))
				{
					m_jsDataMyGuildInfo = js["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(m_jsDataMyGuildInfo);
				} else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}

				StartCoroutine(UpdateGuildInfo());
			}
		}
		else
		{
			GameUtil.ShowMessageBox(
				GameUtil.TEXT( "ERROR" ),
				GameUtil.TEXT( "alert_access_server_fail" ) ) ;
		} 
	}

	private void CBGetGuildInfoMissingIdDone(bool bAccess, string result)
	{
		if (bAccess == true)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);

			if (jsonData["status"].ToString() == "1")
			{
				JsonData js = jsonData["data"];

				// have_guild is read with bool.Parse. When it is false, the request count is
				// cleared, the data is handed to SceneGuild statics and the game fades to
				// SceneGuild instead of drawing this panel.
				bool bHaveGuild = bool.Parse(js["have_guild"].ToString() );

				if (bHaveGuild)
				{
					m_jsDataGuildInfo = js["guild_info"];

					if (GameUtil.JsonDataContainsKey(js, "myinfo"))
					{
						m_jsDataMyGuildInfo = js["myinfo"];
						GamePlay.data.Player.UpdateMyGuildInfo(m_jsDataMyGuildInfo);
					} else
					{
						GamePlay.data.Player.ResetMyGuildInfo();
					}
					StartCoroutine(UpdateGuildInfo());
				} else
				{
					GuildJoinedDialog.m_nNumberGuildRequest = 0 ;
					SceneGuild.m_bHaveGuild = bHaveGuild;
					SceneGuild.m_jsdata = js;
					SceneManage.SetNextSceneNameFade("SceneGuild");
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox(
				GameUtil.TEXT( "ERROR" ),
				GameUtil.TEXT( "alert_access_server_fail" ) ) ;
		} 
	}

	// called when service done
	public void CBCheckInDone(bool access, string result)
	{
		// Updates the game save and the player's guild info from the reply, then shows the
		// check-in reward.
		Debug.Log(" CheckInDone Service Done" + result);

		if (access == true)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);

			if (jsonData["status"].ToString() == "1")
			{
				JsonData js = jsonData["data"];

				// Update game save
				GamePlay.data.UpdateGameSave(js, true);

				// Update my guild info
				if (GameUtil.JsonDataContainsKey(js, "myinfo"))
				{
					m_jsDataMyGuildInfo = js["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(m_jsDataMyGuildInfo);
				} else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}

				// Get reward
				JsonData jsReward = js["checkin_reward"];
				string strRewardName = jsReward["name"].ToString();
				string strRewardId = string.Empty;

				// A reward named item takes the upper-cased item_id, and one named hero takes
				// hero_id. Any other name leaves the id empty.
				if (strRewardName.Equals("item"))
				{
					strRewardId = jsReward["item_id"].ToString().ToUpper();
				}
				if (strRewardName.Equals("hero"))
				{
					strRewardId = jsReward["hero_id"].ToString();
				}
				int nRewardCon = 0;
				string strRewardCon = jsReward["con"].ToString();
				// TryParse leaves nRewardCon at 0 when con is not a number.
				int.TryParse(strRewardCon, out nRewardCon);

				// Show reward
				GiftBox.m_ItmShow = (GameObject) Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"), new Vector3(0, 0, -6), Quaternion.identity) ;
				CraftItemDisplay itmSPUse = GiftBox.m_ItmShow.GetComponent<CraftItemDisplay>();
				itmSPUse.SetItemData(strRewardName, strRewardId, nRewardCon);

				// Update guild info
				StartCoroutine(UpdateGuildInfo());
			}
		}
		else
		{
			GameUtil.ShowMessageBox(
				GameUtil.TEXT( "ERROR" ),
				GameUtil.TEXT( "alert_access_server_fail" ) ) ;
		} 
	}

	#endregion

	private void CheckMessageUnlock()
	{
		// Position 0 means the player cannot edit the introduction; any other value allows it.
		if (GamePlay.data.Player.MyGuildPos != 0)
		{
			m_inputfieldIntroduction.interactable = true;
		} else
		{
			m_inputfieldIntroduction.interactable = false;
		}
	}

	public void CBDoneEdit()
	{
		// When the field is editable and its text differs from m_strDefaultDesc, shows save and
		// cancel and locks the field so the edit waits for one of them. Otherwise it re-enables
		// the field, whatever the player's position, and hides both buttons.
		if (m_inputfieldIntroduction.interactable == true && m_strDefaultDesc != m_inputfieldIntroduction.text)
		{
			m_btSaveMessage.gameObject.SetActive(true);
			m_btCancelMessage.gameObject.SetActive(true);

			StartCoroutine(LockInputField());
		} else
		{
			m_inputfieldIntroduction.interactable = true;
			m_btSaveMessage.gameObject.SetActive(false);
			m_btCancelMessage.gameObject.SetActive(false);
		}
	}

	public IEnumerator LockInputField()
	{
		// The lock is applied at the end of the current frame rather than at once.
		yield return new WaitForEndOfFrame();
		m_inputfieldIntroduction.interactable = false;
	}

	private void CBGuildInfoFromUpgradeDialog (JsonData jsDataGuildInfo){
		// The upgrade dialog returns only guild_info, so the player's myinfo is left as it was.
		m_jsDataGuildInfo = jsDataGuildInfo;
		StartCoroutine(UpdateGuildInfo());

		CheckMessageUnlock();
	}
		
	public static void CBLeaveGuild(bool access, string result)
	{
		if (access == true) {
			JsonReader reader = new JsonReader (result);
			JsonData jsonData = JsonMapper.ToObject (reader);

			// On status "1", clears the player's guild info and request count, then forwards the
			// same reply to SceneGuild.CBSeclectLandingDialog.
			if (jsonData ["status"].ToString () == "1") {
				GamePlay.data.Player.ResetMyGuildInfo ();
				GuildJoinedDialog.m_nNumberGuildRequest = 0 ;
				SceneGuild.CBSeclectLandingDialog (access, result);
			}
		}else {
			GameUtil.ShowMessageBox(
				GameUtil.TEXT( "ERROR" ),
				GameUtil.TEXT( "alert_access_server_fail" ) ) ;
		} 
	}
}
