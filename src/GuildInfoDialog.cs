/*
 * Guild information panel: it shows the name, rank, level, points, member count, an experience bar
 * and the introduction text, and it offers check-in, upgrade, leave or disband, and emblem change.
 * Guild JSON arrives through CheckUpdateGuildInfo, the service callbacks or the upgrade dialog.
 * Each path stores "guild_info" in m_jsDataGuildInfo and updates the player's own guild data from
 * "myinfo" when it is present. Each then starts UpdateGuildInfo, which waits for Start to finish
 * and fills the screen. The player's MyGuildPos gates actions: 0 keeps the introduction read-only
 * and blocks emblem changes, and 1 turns leave into disband.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.UI;

public class GuildInfoDialog : MonoBehaviour 
{
	int m_nGuildId = -1; 
	GuildEmblem m_currentGuildIcon; 
	TextMesh m_textGuildName;
	TypogenicText m_textGuildRank;
	TypogenicText m_textGuildLv;
	TypogenicText m_textGuildPoint;
	TypogenicText m_textMyGuildPoint;
	TypogenicText m_textGuildCapacity;
	TypogenicText m_textBtLeaveText;
	TypogenicText m_textBtCheckInText;
	Transform m_tExpBar;
	InputField m_inputfieldIntroduction;
	int m_nCurrentMember;
	int m_nMaxMember;
	int m_nGuildLv;
	int m_nGuildPoint;
	HudInput m_btSaveMessage;
	HudInput m_btCancelMessage;
	HudInput m_btCheckIn;
	HudInput m_btUpgrade;
	HudInput m_btLeave;
	HudInput m_btSetGuildEmblem;
	/// <summary>
	/// Set at the end of Start. UpdateGuildInfo waits on it because CheckUpdateGuildInfo may be
	/// called before Start has looked up the text and button objects.
	/// </summary>
	bool m_bStartDone;
	JsonData m_jsDataGuildInfo;
	JsonData m_jsDataMyGuildInfo;
	/// <summary>
	/// Introduction text as last received from the server. Cancel uses it to restore the field, and
	/// CBDoneEdit uses it to detect a change.
	/// </summary>
	string m_strDefaultDesc;
	string m_strReadyCheckIn;
	bool m_bNeedCheckInCountdown = false;
	/// <summary>
	/// Tick-based time at which check-in unlocks, set in UpdateGuildInfo to now plus
	/// MyGuildCheckinTime seconds.
	/// </summary>
	System.TimeSpan m_FinishTime;
	
	// Use this for initialization
	void Start () 
	{
		
		m_currentGuildIcon = transform.Find("guild_icon").GetComponent<GuildEmblem>();
		m_btSetGuildEmblem = transform.Find("guild_icon").GetComponent<HudInput>();
		m_btSetGuildEmblem.SetMouseUpCallback(OnSetGuildEmblemClick);
		m_textGuildName = transform.Find("text_guild_name").GetComponent<TextMesh>();
		m_textGuildName.text = string.Empty;
		m_textGuildRank = transform.Find("text_rank").GetComponent<TypogenicText>();
		m_textGuildRank.Text = string.Empty;
		m_textGuildLv = transform.Find("text_guild_lv").GetComponent<TypogenicText>();
		m_textGuildLv.Text = string.Empty;
		m_textGuildPoint = transform.Find("guild_point_box/text_guild_point").GetComponent<TypogenicText>();
		m_textGuildPoint.Text = string.Empty;
		m_textMyGuildPoint = transform.Find("my_guild_point_box/text_my_guild_point").GetComponent<TypogenicText>();
		m_textMyGuildPoint.Text = string.Empty;
		m_textGuildCapacity = transform.Find("capacity_box/text_capacity").GetComponent<TypogenicText>();
		m_textGuildCapacity.Text = m_nCurrentMember + " / " + m_nMaxMember;
		m_tExpBar = transform.Find("exp_bar/exp_bar_current");
		m_btSaveMessage = transform.Find("bt_save_message").GetComponent<HudInput>();
		m_btSaveMessage.SetMouseUpCallback(OnSaveMessageClick);
		m_btSaveMessage.gameObject.SetActive(false);
		m_btCancelMessage = transform.Find("bt_cancel_message").GetComponent<HudInput>();
		m_btCancelMessage.SetMouseUpCallback(OnCancelMessageClick);
		m_btCancelMessage.gameObject.SetActive(false);
		m_btCheckIn = transform.Find("bt_check_in").GetComponent<HudInput>();
		m_btCheckIn.SetMouseUpCallback(OnCheckInClick);
		m_textBtCheckInText = transform.Find("bt_check_in/text").GetComponent<TypogenicText>();
		m_strReadyCheckIn = GameUtil.TEXT("guild_info_check_in_bt").ToUpper();
		m_textBtCheckInText.Text = m_strReadyCheckIn;
		m_btUpgrade = transform.Find("bt_upgrade").GetComponent<HudInput>();
		m_btUpgrade.SetMouseUpCallback(OnUpgradeClick);
		m_btLeave = transform.Find("bt_leave").GetComponent<HudInput>();
		m_btLeave.SetMouseUpCallback(OnLeaveClick);
		m_textBtLeaveText = transform.Find("bt_leave/text").GetComponent<TypogenicText>();
		m_textBtLeaveText.Text = string.Empty;
		// The introduction field sits on its own Canvas, which is bound here to the scene's
		// UI_Camera at plane distance 1.
		transform.Find("input_field").GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera").GetComponent<Camera>();
		transform.Find("input_field").GetComponent<Canvas>().planeDistance = 1;
		m_inputfieldIntroduction = transform.Find("input_field/Dialog/input_FieldIntroduction").GetComponent<InputField>();
		
		m_inputfieldIntroduction.placeholder.GetComponent<Text>().text = string.Empty;
		m_inputfieldIntroduction.text = string.Empty;
		// Stays read-only until guild data arrives and CheckMessageUnlock checks the player's
		// position.
		m_inputfieldIntroduction.interactable = false;
		m_strDefaultDesc = string.Empty;
		
		m_bStartDone = true;
	}
	
	void Update()
	{
		if(m_bNeedCheckInCountdown)
		{
			//countdown time
			System.TimeSpan ft =  m_FinishTime.Subtract(new System.TimeSpan(System.DateTime.Now.Ticks));
			// ft is the time left. With MyGuildCheckinTime 30, it starts near 30 seconds and drops
			// below zero after the deadline. It is passed each frame to CountTime together with
			// the button label and the ready text.
			GameUtil.CountTime(m_textBtCheckInText,ft, m_strReadyCheckIn);
			
			// if count end
			if(!m_btCheckIn.m_bEnable && ft.TotalSeconds <= 0)
				m_btCheckIn.m_bEnable = true;
		}
	}

	/// <summary>
	/// Locks the field and hides both buttons first. Text over 100 characters shows an error box,
	/// and closing it unlocks the field again. Otherwise the edit is sent, and the reply goes
	/// through CBGetGuildInfoDone, which redraws the panel and unlocks the field through
	/// UpdateGuildInfo.
	/// </summary>
	void OnSaveMessageClick(GameObject go)
	{
		m_inputfieldIntroduction.interactable = false;
		m_btSaveMessage.gameObject.SetActive(false);
		m_btCancelMessage.gameObject.SetActive(false);
		
		// Edit gulid message completed
		
		if(m_inputfieldIntroduction.text.Length > 100)
		{
			GameUtil.ShowMessageBox(
				GameUtil.TEXT("guild_introduction_error_header"),
				GameUtil.TEXT("guild_introduction_error_detail100"),
				CheckMessageUnlock, "UI_12");
		}
		else
		{
			CallService.Use(this).EditGuildMessage(CBGetGuildInfoDone,m_nGuildId,m_inputfieldIntroduction.text);
		}
	}
	
	void OnCancelMessageClick(GameObject go)
	{
		m_btCancelMessage.gameObject.SetActive(false);
		m_btSaveMessage.gameObject.SetActive(false);
		// Restores the last server text, which drops the unsaved edit.
		m_inputfieldIntroduction.text = m_strDefaultDesc; 
		CheckMessageUnlock();
	}
	
	void OnCheckInClick(GameObject go)
	{
		CallService.Use(this).GuildCheckIn(CBCheckInDone);
	}
	
	void OnSetGuildEmblemClick(GameObject go)
	{
		// Only a position other than 0 can open the emblem picker. The field stays locked while
		// the picker is open, and ChangePicId unlocks it when the picker closes.
		if( GamePlay.data.Player.MyGuildPos != 0)
		{
			GameObject goList=(GameObject) Instantiate(Resources.Load("UI/guild/guild_dialog_list")) ;
			GuildIconDialogList guildIconList = goList.GetComponent<GuildIconDialogList>();
			m_inputfieldIntroduction.interactable = false;
			guildIconList.SetStartUp(m_currentGuildIcon.m_guildIconId,ChangePicId);
		}
	}
	
	/// <summary>
	/// Called by the picker's back button. It sends SetGuildEmblem only when the id changed, and
	/// the reply redraws the panel through CBGetGuildInfoDone.
	/// </summary>
	void ChangePicId(int newId,bool bNeedChange)
	{
		if(bNeedChange)
			CallService.Use(this).SetGuildEmblem(CBGetGuildInfoDone,m_nGuildId,newId);
		
		CheckMessageUnlock();
	}
	
	void OnUpgradeClick(GameObject go)
	{
		m_inputfieldIntroduction.interactable = false;
		
		// Create prefabs
		GameObject goDialogGuildUpgrade = (GameObject) Instantiate(Resources.Load("UI/guild/dialog_guild_upgrade"));
		// Parented to the scene root, not to this panel. The upgrade dialog hands new guild JSON
		// back to CBGuildInfoFromUpgradeDialog.
		goDialogGuildUpgrade.transform.parent = transform.root;
		
		goDialogGuildUpgrade.GetComponent<GuildUpgradeDialog>().SetUpgradeInfo(m_nGuildId,CBGuildInfoFromUpgradeDialog);
	}
	
	void OnLeaveClick(GameObject go)
	{
		m_inputfieldIntroduction.interactable = false;
		// Position 1 gets the disband wording. Both boxes call LeaveGuild on confirm and
		// CheckMessageUnlock on cancel.
		if( GamePlay.data.Player.MyGuildPos == 1)
			GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("disband_guild_header"),GameUtil.TEXT("disband_guild_desc"),
			LeaveGuild,CheckMessageUnlock, "UI_12");
		else
			GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("leave_guild_header"),GameUtil.TEXT("leave_guild_desc"),
				LeaveGuild,CheckMessageUnlock, "UI_12");
	}
	
	void LeaveGuild()
	{
		CallService.Use(this).LeaveGuild(CBLeaveGuild,m_nGuildId);
	}
	
	/// <summary>
	/// With no JSON, it fetches by id when one is known (above 0) or falls back to the guild home
	/// call. With JSON, it expects the same shape as a service "data" object: "guild_info" plus an
	/// optional "myinfo".
	/// </summary>
	public void CheckUpdateGuildInfo(JsonData js = null )
	{
		if(js == null)
		{
			if(m_nGuildId > 0)
				CallService.Use(this).GetGuildInfo(CBGetGuildInfoDone,m_nGuildId);
			else // if guild id not found, get Id from GuildHome instead
				CallService.Use(this).GuildHome(CBGetGuildInfoMissingIdDone);
		}
		else
		{
			m_jsDataGuildInfo = js["guild_info"];
			
			if(GameUtil.JsonDataContainsKey(js,"myinfo"))
			{
				m_jsDataMyGuildInfo = js["myinfo"];
				GamePlay.data.Player.UpdateMyGuildInfo(m_jsDataMyGuildInfo);
			}
			else
			{
				GamePlay.data.Player.ResetMyGuildInfo();
			}
			
			StartCoroutine(UpdateGuildInfo());
		}
	}

	
	public IEnumerator UpdateGuildInfo()
	{
		while(!m_bStartDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Setting the id and then calling ShowGuildIconPic reloads the emblem; an id outside 1 to
		// the table size shows emblem 1.
		m_currentGuildIcon.m_guildIconId = int.Parse(m_jsDataGuildInfo["emblem_id"].ToString());
		m_currentGuildIcon.ShowGuildIconPic();
		
		m_textGuildName.text = m_jsDataGuildInfo["name"].ToString();
		int nRank = int.Parse(m_jsDataGuildInfo["rank"]["rank"].ToString());
		// A rank of 0 or below shows "-" instead of a number.
		if(nRank > 0)
		{
			m_textGuildRank.Text = GameUtil.TEXT("guild_info_rank", nRank).ToUpper();
		}
		else
		{
			m_textGuildRank.Text = GameUtil.TEXT("guild_info_rank", "-").ToUpper();
		}
		m_strDefaultDesc = m_jsDataGuildInfo["desc"].ToString();
		m_inputfieldIntroduction.text = m_strDefaultDesc;
		m_nCurrentMember = int.Parse(m_jsDataGuildInfo["num_member"].ToString());
		m_nMaxMember = int.Parse(m_jsDataGuildInfo["max_member"].ToString());

		m_textGuildCapacity.Text = m_nCurrentMember + " / " + m_nMaxMember;
		// The id from the reply replaces any earlier one, so later CheckUpdateGuildInfo calls
		// fetch by id. The id is also copied into GuildJoinedDialog's static field.
		m_nGuildId = int.Parse(m_jsDataGuildInfo["guild_id"].ToString());
		GuildJoinedDialog.m_nGuildId = m_nGuildId;
		
		m_textMyGuildPoint.Text = GamePlay.data.Player.MyGuildPoint.ToString();
		
		m_nGuildPoint = int.Parse(m_jsDataGuildInfo["point"].ToString());
		m_textGuildPoint.Text = m_nGuildPoint.ToString();
		m_nGuildLv = int.Parse(m_jsDataGuildInfo["level"].ToString());
		m_textGuildLv.Text = GameUtil.TEXT("guild_info_lv",m_nGuildLv);
		
		// Set exp bar
		float ratioExpBar = (float)m_nGuildPoint / (float) GamePlay.data.Player.GuildPointToNextLv(m_nGuildLv);
		
		// The ratio is clamped to 0..1 and forced to 1 when the next-level requirement is 0. For
		// example, 300 points toward 1200 gives 0.25, and 1500 toward 1200 gives 1. Only the x
		// scale changes.
		if(GamePlay.data.Player.GuildPointToNextLv(m_nGuildLv) == 0 || ratioExpBar > 1)
		{
			ratioExpBar = 1;	
		}
		else if(ratioExpBar < 0)
		{
			ratioExpBar = 0;	
		}
		
		m_tExpBar.localScale = new Vector3(ratioExpBar,m_tExpBar.localScale.y,m_tExpBar.localScale.z);
		
		if(GamePlay.data.Player.MyGuildPos == 1)
		{
			m_textBtLeaveText.Text = GameUtil.TEXT("guild_info_disband_bt").ToUpper();			
		}
		else
		{
			m_textBtLeaveText.Text = GameUtil.TEXT("guild_info_leave_bt").ToUpper();
		}
		// Restarts the countdown on every refresh, including the one after a check-in, using the
		// latest MyGuildCheckinTime.
		m_bNeedCheckInCountdown = true;
		m_btCheckIn.m_bEnable = false; // lock button, do not allow to push check in before update time.
		m_FinishTime = new System.TimeSpan(System.DateTime.Now.Ticks) ;
		m_FinishTime += System.TimeSpan.FromSeconds(GamePlay.data.Player.MyGuildCheckinTime);
		
		// The pending join-request count and its ready flag go into GuildJoinedDialog's static
		// fields.
		GuildJoinedDialog.m_nNumberGuildRequest = int.Parse(m_jsDataGuildInfo["num_request"].ToString());
		GuildJoinedDialog.bInitNumberGuildRequest = true;
		CheckMessageUnlock();
	}
	
	/// <summary>
	/// Shared reply handler for guild info, introduction edits and emblem changes. Only status "1"
	/// updates the panel; any other status leaves it as it was, and a failed request shows an error
	/// box.
	/// </summary>
	void CBGetGuildInfoDone(bool bAccess,string result)
	{
		if(bAccess)
		{
			JsonReader reader = new JsonReader ( result );
			JsonData jsonObject = JsonMapper.ToObject ( reader );
			
			if(jsonObject["status"].ToString() == "1")
			{
				JsonData j_data= jsonObject["data"];
				
				m_jsDataGuildInfo = j_data["guild_info"];
				
				if(GameUtil.JsonDataContainsKey(j_data,"myinfo"))
				{
					m_jsDataMyGuildInfo = j_data["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(m_jsDataMyGuildInfo);
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				
				StartCoroutine(UpdateGuildInfo());
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
	
	private void CBGetGuildInfoMissingIdDone(bool bAccess,string result)
	{
		if(bAccess)
		{
			JsonReader reader = new JsonReader ( result );
			JsonData jsonObject = JsonMapper.ToObject ( reader );
			
			if(jsonObject["status"].ToString() == "1")
			{
				JsonData j_data= jsonObject["data"];
				// When the player has no guild, the reply is handed to SceneGuild and that scene
				// is loaded instead of this panel being filled.
				bool haveGuild = bool.Parse(j_data["have_guild"].ToString());
				if(haveGuild)
				{
					m_jsDataGuildInfo = j_data["guild_info"];
					
					if(GameUtil.JsonDataContainsKey(j_data,"myinfo"))
					{
						m_jsDataMyGuildInfo = j_data["myinfo"];
						GamePlay.data.Player.UpdateMyGuildInfo(m_jsDataMyGuildInfo);
					}
					else
					{
						GamePlay.data.Player.ResetMyGuildInfo();
					}
					
					StartCoroutine(UpdateGuildInfo());
				}
				else
				{
					// Service not found guild info with id, show matching dialog
					GuildJoinedDialog.m_nNumberGuildRequest = 0;
					SceneGuild.m_bHaveGuild = haveGuild;
					SceneGuild.m_jsdata = j_data;
					SceneManage.SetNextSceneNameFade("SceneGuild",false,false);
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
	
	public void CBCheckInDone(bool access,string result)
    {
		Debug.Log(" CheckInDone Service Done" + result);
		if(access)
		{
			JsonReader reader = new JsonReader ( result );
			JsonData jsonObject = JsonMapper.ToObject ( reader );
			
			if(jsonObject["status"].ToString() == "1")
			{
				JsonData j_data= jsonObject["data"];
				
				GamePlay.data.UpdateGameSave(j_data, true);
				
				if(GameUtil.JsonDataContainsKey(j_data,"myinfo"))
				{
					m_jsDataMyGuildInfo = j_data["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(m_jsDataMyGuildInfo);
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				
				// The reward id comes from "item_id" (uppercased) for type "item" and from
				// "hero_id" for type "hero"; any other type keeps an empty id. An amount in "con"
				// that does not parse stays 0.
				JsonData j_gift_data = j_data["checkin_reward"];
				
				string reward_type = j_gift_data["name"].ToString();
				string rewardId = string.Empty;
				if(reward_type.Equals("item"))
				{
					rewardId = j_gift_data["item_id"].ToString().ToUpper();
				}
				if(reward_type.Equals("hero"))
				{
					rewardId = j_gift_data["hero_id"].ToString();
				}
				int amount = 0;
				string s_amount = j_gift_data["con"].ToString();
				
				int.TryParse(s_amount,out amount);
				
				GiftBox.m_ItmShow=(GameObject) Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"),new Vector3(0,0,-6), Quaternion.identity) ;
				CraftItemDisplay doneDlg = GiftBox.m_ItmShow.GetComponent<CraftItemDisplay>();
				doneDlg.SetItemData(reward_type,rewardId,amount);
				
				// Redraws from the stored guild_info, which this reply does not replace. The
				// player's points and check-in time come from the newly stored myinfo.
				StartCoroutine(UpdateGuildInfo());
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
    }
	
	/// <summary>
	/// Any position other than 0 makes the introduction editable; position 0 keeps it read-only.
	/// </summary>
	private void CheckMessageUnlock()
	{
		if(GamePlay.data.Player.MyGuildPos != 0)
		{
			m_inputfieldIntroduction.interactable = true;	
		}
		else
		{
			m_inputfieldIntroduction.interactable = false;
		}
	}
	
	public void CBDoneEdit()
	{
		// If the field was editable and its text differs from the last server copy, shows Save and
		// Cancel and locks the field at the end of the frame. Otherwise hides both buttons and
		// leaves the field editable.
		if (m_inputfieldIntroduction.interactable  && m_strDefaultDesc != m_inputfieldIntroduction.text)
		{
			m_btSaveMessage.gameObject.SetActive(true);
			m_btCancelMessage.gameObject.SetActive(true);
			StartCoroutine(LockInputField());
		}
		else
		{			
			m_inputfieldIntroduction.interactable = true; // for the blink
	        m_btSaveMessage.gameObject.SetActive(false);
	        m_btCancelMessage.gameObject.SetActive(false);
		}
	}
	
	public IEnumerator LockInputField()
	{
		yield return new WaitForEndOfFrame();
		m_inputfieldIntroduction.interactable = false;
	}
	
	/// <summary>
	/// Takes the guild_info object directly, so the player's own guild data is not touched here.
	/// </summary>
	private void CBGuildInfoFromUpgradeDialog(JsonData jsDataGuildInfo)
	{
		m_jsDataGuildInfo = jsDataGuildInfo;
		StartCoroutine(UpdateGuildInfo());
		CheckMessageUnlock();
	}
	
	/// <summary>
	/// Static and uses no panel state. On status "1" it clears the player's guild data and the
	/// request count, then passes the reply to SceneGuild.CBSeclectLandingDialog.
	/// </summary>
	public static void CBLeaveGuild(bool access,string result)
	{
		if(access)
		{
			JsonReader reader = new JsonReader ( result );
			JsonData jsonObject = JsonMapper.ToObject ( reader );
			
			if(jsonObject["status"].ToString() == "1")
			{
				GamePlay.data.Player.ResetMyGuildInfo();
				GuildJoinedDialog.m_nNumberGuildRequest = 0;
				SceneGuild.CBSeclectLandingDialog(access,result);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
