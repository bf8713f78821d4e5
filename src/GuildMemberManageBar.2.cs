/*
 * Fills one row of a guild member list from a member JSON object and wires its three buttons:
 * visit the member, kick them, or change their rank. Init can run again on a recycled row. It
 * caches child components on the first call, then sets texts and icons, and shows or hides the
 * buttons from the member's position_id and the viewer's own MyGuildPos. Kick and rank requests go
 * through CallService, and a status "1" reply is handed to the list's refresh callback. A
 * successful visit updates the save and calls m_CBGotoFriend. The m_?selected flags and gd carry
 * the checkbox dialog's state from the click handlers to the OK handlers.
 */
using System;
using System.Collections.Generic;
using GameStructType;

// 追加
using UnityEngine;
using LitJson;

public partial class GuildMemberManageBar : GameListItem {
	public GuildMemberManageBar() {}
	
	void Start() {
		// Init also calls BtInit, and the null checks there keep handlers from being registered
		// twice, whichever call runs first.
		BtInit();
	}
	
    // Update is called once per frame
    void Update() {}

	public override string GetName() {
		return "guildMemberManage_";
	}
	
	
	
	// ===========================================================
	public void Init(JsonData js, int nGuildId, Action<int, JsonData> RefreashListCB) {
		// Everything below is read from js on every call, so a reused row shows only the new
		// member's data.
		m_jsGuildMember = js;
		m_nGuildId = nGuildId;
		BtInit();		
		// textName stands for all ten cached lookups; they are assigned together, so testing one
		// is enough.
		if(textName == null) {
			textName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
			textLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
			textLoginTime = transform.Find("player_info/text_login_time").GetComponent<TypogenicText>();
			textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
			m_starShow = transform.Find("hero_info/star").GetComponent<StarShow>();
			m_avatar = transform.Find("player_info/icon").GetComponent<UserAvatar>();
			textRankTitle = transform.Find("guild_rank_title/text").GetComponent<TypogenicText>();
			textGuildPoint = transform.Find("guild_point").GetComponent<TypogenicText>();
			goLeaderIcon = transform.Find("player_info/icon/guild_rank_leader").gameObject;
			goViceLeaderIcon = transform.Find("player_info/icon/guild_rank_vice_leader").gameObject;
		}
		
		// guild_point is parsed to int before formatting; a non-integer value makes int.Parse
		// throw FormatException.
		textGuildPoint.Text = GameUtil.COMMA_NUM(int.Parse(m_jsGuildMember ["guild_point"].ToString()));
		
		// Position 1 is leader, 2 vice leader, and any other value is a plain member. A leader row
		// never shows kick or change-rank. A vice leader row shows them only to a viewer whose
		// MyGuildPos is 1. A member row shows them to any viewer whose MyGuildPos is not 0.
		// Example: a viewer at position 2 sees the buttons on a member row but not on a vice
		// leader row.
		m_nPositionId = int.Parse(m_jsGuildMember["position_id"].ToString());
		if(m_nPositionId == 1) {
			textRankTitle.Text = GameUtil.TEXT("guild_rank_leader");
			goLeaderIcon.SetActive(true);
			goViceLeaderIcon.SetActive(false);
			m_btDel.gameObject.SetActive(false);
			m_btChangeRank.gameObject.SetActive(false);
		} else if(m_nPositionId == 2){
			textRankTitle.Text = GameUtil.TEXT("guild_rank_vice_leader");
			goLeaderIcon.SetActive(false);
			goViceLeaderIcon.SetActive(true);
			if(GamePlay.data.Player.MyGuildPos != 1) {
				m_btDel.gameObject.SetActive(false);
				m_btChangeRank.gameObject.SetActive(false);
			} else {
				m_btDel.gameObject.SetActive(true);
				m_btChangeRank.gameObject.SetActive(true);
			}
		} else {
			textRankTitle.Text = GameUtil.TEXT("guild_rank_member");
			goLeaderIcon.SetActive(false);
			goViceLeaderIcon.SetActive(false);
			if(GamePlay.data.Player.MyGuildPos == 0) {
				m_btDel.gameObject.SetActive(false);
				m_btChangeRank.gameObject.SetActive(false);
			} else {
				m_btDel.gameObject.SetActive(true);
				m_btChangeRank.gameObject.SetActive(true);
			}
		}
		
		// 顯示要訪問的對象資訊
		m_avatar.m_avatarId = int.Parse(m_jsGuildMember["pic_id"].ToString());
		m_avatar.strUrl = m_jsGuildMember["fbid"].ToString();
		// Avatar id and fbid are set before ShowPic. CBVisitFriend reads them back later.
		m_avatar.ShowPic();
		
		// textName is a TextMesh, so it uses lowercase text. Its value is reused in the kick
		// prompt and by the visit.
		textName.text = m_jsGuildMember["dn"].ToString();
		textLevel.Text = GameUtil.TEXT("heroes_detail_level")+" "+m_jsGuildMember["lv"].ToString();
		textLoginTime.Text = GameUtil.TEXT("last_login", m_jsGuildMember["last_connect"].ToString());
		
		// 設置夥伴大頭照、等級L、星數S
		string strRoleModel = "0";
		int nRoleExp = 0;
		JsonData jsonSkill;
		JsonData jsonEquip;
		// JsonData implements IDictionary, so Contains tests for the optional "hff" key without
		// indexing it. When the key is absent, the whole hero_info block is hidden.
		JsonData jsonHyperFight = ((System.Collections.IDictionary)m_jsGuildMember).Contains("hff") ? m_jsGuildMember["hff"] : null;
		if(jsonHyperFight != null) {
			transform.Find("hero_info").gameObject.SetActive(true);
			strRoleModel = jsonHyperFight["hid"].ToString();
			nRoleExp = int.Parse(jsonHyperFight["exp"].ToString());
			jsonSkill = jsonHyperFight["sk"];
			jsonEquip = jsonHyperFight["eq"];
			// The hero id gets the "he" prefix to form the character database key.
			GameCharacterData roleData = HeroDataBase.CharData("he"+strRoleModel);
			textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
			// GetLevel's result is shown plus one, so a return of 0 displays as level 1.
			textHeroLevel.Text = GameUtil.TEXT("heroes_detail_level")+" "+(roleData.GetLevel(nRoleExp)+1).ToString();
			transform.Find("hero_info/icon").GetComponent<SpriteRenderer>().sprite = roleData.GetCharIcon();
			transform.Find("hero_info/element").GetComponent<SpriteRenderer>().sprite = roleData.GetElementIcon();
			
			// Maps the rank string to 1 through 6 stars. An unrecognised rank keeps the default of
			// 1; for example, "rare" gives 4.
			int nStarCount = 1;
			if(roleData.Rank.Equals("common"))
				nStarCount = 1;
			if(roleData.Rank.Equals("basic"))
				nStarCount = 2;
			if(roleData.Rank.Equals("special"))
				nStarCount = 3;
			if(roleData.Rank.Equals("rare"))
				nStarCount = 4;
			if(roleData.Rank.Equals("legend"))
				nStarCount = 5;
			if(roleData.Rank.Equals("mega"))
				nStarCount = 6;
			m_starShow.ShowStar(nStarCount);
		} else {
			transform.Find("hero_info").gameObject.SetActive(false);
		}
		
		
		// 取得訪問對象的Player Id
		m_strTargetPlayerId = m_jsGuildMember["pid"].ToString();
		// CBLoadDone calls this callback after a kick or a rank change succeeds.
		m_actRefreashListCB = RefreashListCB;
	}
	
	/// <summary>
	/// Looks up each button once and attaches its mouse-up handler.
	/// </summary>
	void BtInit() {
		if(m_btVisit == null) {
			m_btVisit = transform.Find("bt_visit").GetComponent<HudInput>();
			m_btVisit.SetMouseUpCallback(OnVisitButtonClick);
		}
		
		if(m_btDel == null) {
			m_btDel = transform.Find("bt_del").GetComponent<HudInput>();
			m_btDel.SetMouseUpCallback(OnKickButtonClick);
		}
		
		if(m_btChangeRank == null) {
			m_btChangeRank = transform.Find("bt_change_rank").GetComponent<HudInput>();
			m_btChangeRank.SetMouseUpCallback(OnChangeRankButtonClick);
		}
		
	}
	
	void OnVisitButtonClick(GameObject go) {
		VisitFriend(m_strTargetPlayerId);
	}
	
	void OnKickButtonClick(GameObject go) {
		Debug.Log("OnKickButtonClick");
		// Only the confirm action, KickPlayer, contacts the server. The member's name is inserted
		// into the prompt text.
		GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("guild_kick_player_header"), GameUtil.TEXT("guild_kick_player_desc", textName.text), KickPlayer, null, "UI_12");		
	}
	
	void KickPlayer() {
		CallService.Use(this).KickFromGuild(CBLoadDone, m_nGuildId, m_strTargetPlayerId);				
	}
	/// <summary>
	/// Opens the rank dialog with the target's current rank preselected. A viewer at position 1
	/// gets three boxes: leader, vice leader and member, tracked by m_1, m_2 and m_3. Other viewers
	/// get two boxes, vice leader and member, so m_1 means vice leader and m_2 means member.
	/// Example: a leader opening a vice leader's row sees box 2 checked.
	/// </summary>
	void OnChangeRankButtonClick(GameObject go) {
		if(GamePlay.data.Player.MyGuildPos == 1) {
			if(m_nPositionId == 0) {
				m_1selected = false;
				
				m_2selected = false;
				m_3selected = true;
			} else if(m_nPositionId == 2) {
				m_1selected = false;
				
				m_2selected = true;
				m_3selected = false;
			}
			// gd is kept so the checkbox handlers can clear the other boxes in this dialog.
			gd = GameUtil.ShowMessageBoxCheckBox(GameUtil.TEXT("guild_member_manage_change_rank_header"), OnLeaderClickOK, null, 3,
			                                                 GameUtil.TEXT("guild_rank_leader"), m_1selected, OnClickCheckBox1,
			                                                 GameUtil.TEXT("guild_rank_vice_leader"), m_2selected, OnClickCheckBox2,
		 	                                                 GameUtil.TEXT("guild_rank_member"), m_3selected, OnClickCheckBox3, "UI_12");
		} else {
			if(m_nPositionId == 0) {
				m_1selected = false;
			
				m_2selected = true;
			} else if(m_nPositionId == 2) {
				m_1selected = true;
			
				m_2selected = false;
			}
			// The third slot is left empty with a null callback because the count is 2.
			gd = GameUtil.ShowMessageBoxCheckBox(GameUtil.TEXT("guild_member_manage_change_rank_header"), OnViceLeaderClickOK, null, 2,
		                                                 GameUtil.TEXT("guild_rank_vice_leader"), m_1selected, OnClickCheckBox1,
		 	                                                 GameUtil.TEXT("guild_rank_member"), m_2selected, OnClickCheckBox2,
		 	                                                 string.Empty, false, null, "UI_12");
		}
	}
	
	/// <summary>
	/// Makes the boxes act as radio buttons. The choice is recorded in the flags, and every box
	/// except the clicked one, g, is unchecked. If gd is null, only the flags change.
	/// </summary>
	void OnClickCheckBox1(GameObject g) {
		m_1selected = true;
		m_2selected = false;
		m_3selected = false;
		
		//unselect others
		if(gd != null) {
			List<GameCheckBox> res = gd.getGameCheckBoxList();
			foreach(GameCheckBox c in res) {
				if(c.gameObject != g) {
					c.SELECTED = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Same radio behaviour for the second box.
	/// </summary>
	void OnClickCheckBox2(GameObject g) {
		m_1selected = false;
		m_2selected = true;
		m_3selected = false;
		
		//unselect others
		if(gd != null) {
			List<GameCheckBox> res = gd.getGameCheckBoxList();
			foreach(GameCheckBox c in res) {
				if(c.gameObject != g) {
					c.SELECTED = false;
				}
			}
		} 

	}
	/// <summary>
	/// Same radio behaviour for the third box, which only the three-box dialog has.
	/// </summary>
	void OnClickCheckBox3(GameObject g) {
		m_1selected = false;
		m_2selected = false;
		m_3selected = true;
		
		//unselect others
		if(gd != null) {
			List<GameCheckBox> res = gd.getGameCheckBoxList();
			foreach(GameCheckBox c in res) {
				if(c.gameObject != g) {
					c.SELECTED = false;
				}
			}
		}
		
	}
	
	
	/// <summary>
	/// In the two-box dialog, box 1 promotes a member (0) to vice leader (2) and box 2 demotes a
	/// vice leader to member. Choosing the rank the member already holds sends nothing.
	/// </summary>
	void OnViceLeaderClickOK() {
		if(m_1selected && m_nPositionId == 0)
			CallService.Use(this).GuildSetPosition(CBLoadDone, m_nGuildId, 2, m_strTargetPlayerId);				
		else if(m_2selected && m_nPositionId == 2)
			CallService.Use(this).GuildSetPosition(CBLoadDone, m_nGuildId, 0, m_strTargetPlayerId);
	}
	
	/// <summary>
	/// Checks the flags in order (leader, vice leader, member) and sends the first chosen rank that
	/// differs from the current one. Example: a member row with box 1 checked sends position 1.
	/// </summary>
	void OnLeaderClickOK() {
		if(m_1selected && m_nPositionId != 1)
			CallService.Use(this).GuildSetPosition(CBLoadDone, m_nGuildId, 1, m_strTargetPlayerId);				
		else if(m_2selected && m_nPositionId != 2) {
			CallService.Use(this).GuildSetPosition(CBLoadDone, m_nGuildId, 2, m_strTargetPlayerId);
		} else if(m_3selected && m_nPositionId != 0) {
			CallService.Use(this).GuildSetPosition(CBLoadDone, m_nGuildId, 0, m_strTargetPlayerId);
		}
	}	
	
	
	//CallService connting	
	void VisitFriend(string strFriendId) {
		// Skipped while another request is loading, so repeated taps do not send a second visit.
		if(!CallService.Use(this).IsLoading()) {
			CallService.Use(this).VisitFriend(CBVisitFriend, strFriendId);
		}
	}
	
	/// <summary>
	/// On status "1", the returned data goes to UpdateGameSave. The avatar and name are then stored
	/// in ScenePrepareF's static fields before m_CBGotoFriend runs. Other statuses are ignored, and
	/// a failed request shows an error box.
	/// </summary>
	void CBVisitFriend (bool bAccess, string strResult )
	{
		if (bAccess) {
			JsonReader reader = new JsonReader(strResult);
			JsonData info = JsonMapper.ToObject (reader);
			if (info ["status"].ToString() == "1") {
				JsonData data = info ["data"];
				GamePlay.data.UpdateGameSave(data, false);
				ScenePrepareF.s_strFbId = m_avatar.strUrl;
				ScenePrepareF.s_strAvatarId = ""+m_avatar.m_avatarId;
				ScenePrepareF.s_strFriendName = textName.text;
				if(m_CBGotoFriend != null) {
					m_CBGotoFriend ();	
				} 
			}
		} else {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
		}
	}
	
	/// <summary>
	/// Shared reply handler for kick and set-position. On status "1" it passes the guild id and
	/// data to the list so it can rebuild without another request.
	/// </summary>
	void CBLoadDone (bool bAccess, string result)
	{
		if (bAccess) {
			JsonReader reader = new JsonReader (result);
			JsonData info = JsonMapper.ToObject (reader);
			
			if (info ["status"].ToString() == "1") {
				JsonData data = info ["data"];
				if(m_actRefreashListCB != null) {
					m_actRefreashListCB(m_nGuildId, data);
				}
			}
		} else {			
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}	
}
