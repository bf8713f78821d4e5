/*
 * Shows one guild member as a list row and handles the visit, kick and change-rank actions for
 * that member. Init reads the member's JSON and caches child components on first use. It then
 * fills the texts, avatar and hero panel, and shows the kick and rank buttons according to the
 * member's position and the viewer's MyGuildPos. The rank dialog's checkbox callbacks write the
 * static selection flags, and the OK handlers read those flags to pick the position sent to
 * GuildSetPosition. Kick and position requests both end in CBLoadDone, which hands the server's
 * guild data to the refresh callback given to Init.
 */
using LitJson;
using UnityEngine;
using System;


public class GuildMemberManageBar : GameListItem
{
	private int m_nCurrentMember;
	private int m_nMaxMember;
	private JsonData m_jsGuildMember;
	private HudInput m_btVisit;
	private HudInput m_btDel;
	private HudInput m_btChangeRank;
	/// <summary>
	/// Set at the end of Init. CBLoadDone calls it with the guild id and the server's data so the
	/// owning list can rebuild.
	/// </summary>
	private Action<int, JsonData> m_actRefreashListCB;
	TextMesh textName;
	TypogenicText textLevel;
	TypogenicText textLoginTime;
	TypogenicText textHeroLevel;
	StarShow m_starShow;
	UserAvatar m_avatar;
	TypogenicText textRankTitle;
	TypogenicText textGuildPoint;

	GameObject goLeaderIcon;
	GameObject goViceLeaderIcon;

	int m_nGuildId;
	/// <summary>
	/// The target member's position as parsed in Init. Values 1 and 2 get the leader and
	/// vice-leader titles, and any other value gets the member title. The rank handlers treat 0 as
	/// member.
	/// </summary>
	int m_nPositionId;
	string m_strTargetPlayerId;

//	문파정보
	public Action m_CBGotoFriend {get; set;}
	/// <summary>
	/// Rank dialog opened by the last OnChangeRankButtonClick; the checkbox handlers use it to
	/// clear the other boxes.
	/// </summary>
	GameDialog gd ;
	/// <summary>
	/// These flags are static, so every bar shares them. OnChangeRankButtonClick presets them to
	/// the target's current rank, the checkbox handlers overwrite them, and the OK handlers read
	/// them. In the three-option dialog they mean leader, vice leader and member; in the two-option
	/// dialog the first two mean vice leader and member.
	/// </summary>
	static bool m_1selected = false;
	static bool m_2selected = false;
	static bool m_3selected = false;
	// Use this for initialization
	void Start ()
	{
		// Init also calls BtInit, and its null checks keep callbacks from being registered twice,
		// whichever runs first.
		BtInit();
	}
	void Update ()
	{
	}
	public override string GetName()
	{
		return "guildMemberManage_";
	}
	public void Init(JsonData js, int nGuildId, Action<int, JsonData> RefreashListCB)
	{
		m_jsGuildMember = js;
		m_nGuildId = nGuildId;
		
		// The buttons must exist before the position branch below toggles them, and Init can run
		// before Start.
		BtInit();
		
		// Child lookups run only once per bar; textName stands as the marker for the whole set, so
		// a reused row skips the Find calls.
		if(textName == null) 
		{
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

//		문파직위 & 문파기여도
		textGuildPoint.Text = GameUtil.COMMA_NUM(int.Parse(m_jsGuildMember["guild_point"].ToString()));
		// Position 1 hides both manage buttons. Position 2 shows them only when the viewer's
		// MyGuildPos is 1, and any other position shows them unless MyGuildPos is 0. For example,
		// a viewer with MyGuildPos 2 sees both buttons on a member at position 0, but neither on
		// one at position 2.
		m_nPositionId = int.Parse(m_jsGuildMember["position_id"].ToString());
		if(m_nPositionId == 1)
		{
			textRankTitle.Text = GameUtil.TEXT("guild_rank_leader");
			goLeaderIcon.SetActive(true);
			goViceLeaderIcon.SetActive(false);
			m_btDel.gameObject.SetActive(false);
			m_btChangeRank.gameObject.SetActive(false);
		}
		else if(m_nPositionId == 2)
		{
			textRankTitle.Text = GameUtil.TEXT("guild_rank_vice_leader");
			goLeaderIcon.SetActive(false);
			goViceLeaderIcon.SetActive(true);
			if(GamePlay.data.Player.MyGuildPos != 1)
			{
				m_btDel.gameObject.SetActive(false);
				m_btChangeRank.gameObject.SetActive(false);
			}
			else
			{
				m_btDel.gameObject.SetActive(true);
				m_btChangeRank.gameObject.SetActive(true);
			}
		}
		else
		{
			textRankTitle.Text = GameUtil.TEXT("guild_rank_member");	
			goLeaderIcon.SetActive(false);
			goViceLeaderIcon.SetActive(false);
			if(GamePlay.data.Player.MyGuildPos == 0)
			{
				m_btDel.gameObject.SetActive(false);
				m_btChangeRank.gameObject.SetActive(false);
			}
			else
			{
				m_btDel.gameObject.SetActive(true);
				m_btChangeRank.gameObject.SetActive(true);
			}
		}

		// The avatar id and fbid kept here are copied into ScenePrepareF by CBVisitFriend when a
		// visit succeeds.
		m_avatar.m_avatarId = int.Parse(m_jsGuildMember["pic_id"].ToString());
		m_avatar.strUrl = m_jsGuildMember["fbid"].ToString();
		m_avatar.ShowPic();
		
		textName.text = m_jsGuildMember["dn"].ToString();
		textLevel.Text = GameUtil.TEXT("heroes_detail_level") +" "+ m_jsGuildMember["lv"].ToString();
		textLoginTime.Text = GameUtil.TEXT("last_login", m_jsGuildMember["last_connect"].ToString());

		string strHeroId = "0";
		int nHeroExp = 0;
		JsonData jsHeroSkill;
		JsonData jsHeroEq;
		JsonData jsHeroInfo;
		jsHeroInfo = m_jsGuildMember["hff"];
		// hff holds the member's hero. When it is null the hero_info panel is hidden and the stars
		// are left as they were.
		if( jsHeroInfo != null )
		{
			// 사용중인 전사
			transform.Find("hero_info").gameObject.SetActive(true);
			strHeroId = jsHeroInfo["hid"].ToString();
			nHeroExp = int.Parse(jsHeroInfo["exp"].ToString());
			jsHeroSkill = jsHeroInfo["sk"];
			jsHeroEq = jsHeroInfo["eq"];			
			GameCharacterData char_data = HeroDataBase.CharData("he"+strHeroId);
			textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
			// GetLevel's result is shown plus one, so a result of 0 displays as level 1.
			textHeroLevel.Text = GameUtil.TEXT("heroes_detail_level") +" "+ (char_data.GetLevel(nHeroExp)+1);
			transform.Find("hero_info/icon").GetComponent<SpriteRenderer>().sprite = char_data.GetCharIcon();
			transform.Find("hero_info/element").GetComponent<SpriteRenderer>().sprite = char_data.GetElementIcon();

			// Maps the hero's rank string to a star count, from common at 1 up to ultra at 7. For
			// example, rare gives 4 stars, and a string that matches none keeps the default of 1.
			int nRank = 1;
			if (char_data.Rank.Equals("common"))
				nRank = 1;
			if (char_data.Rank.Equals("basic"))
				nRank = 2;
			if (char_data.Rank.Equals("special"))
				nRank = 3;
			if (char_data.Rank.Equals("rare"))
				nRank = 4;
			if (char_data.Rank.Equals("legend"))
				nRank = 5;
			if (char_data.Rank.Equals("mega"))
				nRank = 6;
			if (char_data.Rank.Equals("ultra"))
				nRank = 7;
		
			//	별 그리기
			m_starShow.ShowStar(nRank);
		}
		else
		{
			// 사용중인 전사 없다
			transform.Find("hero_info").gameObject.SetActive(false);
		}
		// The visit, kick and rank requests all target this player id.
		m_strTargetPlayerId = m_jsGuildMember["pid"].ToString();
		m_actRefreashListCB = RefreashListCB;
	}
	
	/// <summary>
	/// Each lookup and callback registration runs only while its field is null, so repeated calls
	/// from Start and Init register each button once.
	/// </summary>
	void BtInit()
	{
		//	상세 버튼
		
		if(m_btVisit == null) 
		{
			m_btVisit = transform.Find("bt_visit").GetComponent<HudInput>();
			m_btVisit.SetMouseUpCallback(OnVisitButtonClick);
			
		}
		
		//-------------------------------
		if(m_btDel == null) 
		{
			m_btDel = transform.Find("bt_del").GetComponent<HudInput>();
			m_btDel.SetMouseUpCallback(OnKickButtonClick);
		}
	
		if(m_btChangeRank == null) 
		{
			m_btChangeRank = transform.Find("bt_change_rank").GetComponent<HudInput>();
			m_btChangeRank.SetMouseUpCallback(OnChangeRankButtonClick);
		}
	}
	private void OnVisitButtonClick(GameObject go)
	{
		VisitFriend(m_strTargetPlayerId);
	}

	private void OnKickButtonClick(GameObject go)
	{
		Debug.Log("OnKickButtonClick");
		// The kick request is sent only from the confirmation box's OK callback, KickPlayer;
		// cancelling sends nothing.
		GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("guild_kick_player_header"), GameUtil.TEXT("guild_kick_player_desc", textName.text), KickPlayer, null, "UI_12");
	}
	private void KickPlayer()
	{
		// 클릭한 플레이어 정보 가지고 쫒아내기
		CallService.Use(this).KickFromGuild(CBLoadDone, m_nGuildId, m_strTargetPlayerId);
	}
	/// <summary>
	/// A viewer with MyGuildPos 1 gets three options (leader, vice leader, member), and anyone else
	/// gets two (vice leader, member). The flags are preset so the target's current rank shows as
	/// checked. For example, a target at position 2 has the vice-leader box checked in either
	/// dialog.
	/// </summary>
	private void OnChangeRankButtonClick(GameObject go)
	{
		if(GamePlay.data.Player.MyGuildPos == 1)
		{
			if(m_nPositionId == 0)
			{
				m_1selected = false;
				m_2selected = false;
				m_3selected = true;
			}
			else if(m_nPositionId == 2)
			{
				m_1selected = false;
				m_2selected = true;
				m_3selected = false;
			}
			gd = GameUtil.ShowMessageBoxCheckBox(GameUtil.TEXT("guild_member_manage_change_rank_header"), OnLeaderClickOK, null, 3, GameUtil.TEXT("guild_rank_leader"), m_1selected, OnClickCheckBox1, GameUtil.TEXT("guild_rank_vice_leader"), m_2selected, OnClickCheckBox2, GameUtil.TEXT("guild_rank_member"), m_3selected, OnClickCheckBox3, "UI_12");
		}
		else
		{
			if(m_nPositionId == 0)
			{
				m_1selected = false;
				m_2selected = true;
			}
			else if(m_nPositionId == 2)
			{
				m_1selected = true;
				m_2selected = false;
			}
			gd = GameUtil.ShowMessageBoxCheckBox(GameUtil.TEXT("guild_member_manage_change_rank_header"), OnViceLeaderClickOK, null, 2, GameUtil.TEXT("guild_rank_vice_leader"), m_1selected, OnClickCheckBox1, GameUtil.TEXT("guild_rank_member"), m_2selected, OnClickCheckBox2, string.Empty, false, null, "UI_12");
		}
	}
	/// <summary>
	/// Keeps the choice single: it records option 1 and clears every other checkbox in the open
	/// dialog. The next two handlers do the same for options 2 and 3.
	/// </summary>
	private void OnClickCheckBox1(GameObject g)
	{
		m_1selected = true;
		m_2selected = false;
		m_3selected = false;
		if(gd != null)
		{
			foreach(GameCheckBox box in gd.getGameCheckBoxList())
			{
				if(box.gameObject != g)
					box.SELECTED = false;
			}
		}
	}
	private void OnClickCheckBox2(GameObject g)
	{
		m_1selected = false;
		m_2selected = true;
		m_3selected = false;
		if(gd != null)
		{
			foreach(GameCheckBox box in gd.getGameCheckBoxList())
			{
				if(box.gameObject != g)
					box.SELECTED = false;
			}
		}
	}
	private void OnClickCheckBox3(GameObject g)
	{
		m_1selected = false;
		m_2selected = false;
		m_3selected = true;
		if(gd != null)
		{
			foreach(GameCheckBox box in gd.getGameCheckBoxList())
			{
				if(box.gameObject != g)
					box.SELECTED = false;
			}
		}
	}
	/// <summary>
	/// In the two-option dialog, option 1 (vice leader) promotes a position-0 member to 2, and
	/// option 2 (member) demotes a position-2 member to 0. Any other combination, such as choosing
	/// the rank the target already has, sends nothing.
	/// </summary>
	private void OnViceLeaderClickOK()
	{
		// 부문주 변경
		if(m_1selected && m_nPositionId == 0)
		{
			CallService.Use(this).GuildSetPosition(CBLoadDone, m_nGuildId, 2, m_strTargetPlayerId); // 부문주
		}
		else if(m_2selected && m_nPositionId == 2)
		{
			CallService.Use(this).GuildSetPosition(CBLoadDone, m_nGuildId, 0, m_strTargetPlayerId); // 단원
		}
	}
	/// <summary>
	/// Sends the chosen position only if it differs from the target's current one. For example, a
	/// target at 2 with option 3 checked is set to 0, while option 2 checked sends nothing.
	/// </summary>
	private void OnLeaderClickOK()
	{
		if(m_1selected && m_nPositionId!= 1)
		{
			CallService.Use(this).GuildSetPosition(CBLoadDone, m_nGuildId, 1, m_strTargetPlayerId); // 문주
		}
		else if(m_2selected && m_nPositionId != 2)
		{
			CallService.Use(this).GuildSetPosition(CBLoadDone, m_nGuildId, 2, m_strTargetPlayerId); // 부문주
		}
		else if(m_3selected && m_nPositionId != 0)
		{
			CallService.Use(this).GuildSetPosition(CBLoadDone, m_nGuildId, 0, m_strTargetPlayerId); // 단원
		}
	}
	private void VisitFriend(string strFriendId)
	{
		// Skips the request while CallService reports it is loading, so repeated taps don't start
		// overlapping visits.
		if(CallService.Use(this).IsLoading()) return;
		CallService.Use(this).VisitFriend(CBVisitFriend, strFriendId);
	}
	private void CBVisitFriend(bool bAccess, string strResult)
	{
		if(bAccess == true)
		{
			JsonReader reader = new JsonReader(strResult);
			JsonData jsonResult = JsonMapper.ToObject(reader);
			// Only status 1 moves on: the friend's data replaces the game save. The avatar and
			// name are stored in ScenePrepareF before m_CBGotoFriend runs, so they are set when it
			// is called. Any other status does nothing.
			if(jsonResult["status"].ToString() == "1")
			{
				JsonData json = jsonResult["data"];
				GamePlay.data.UpdateGameSave(json, false);
				ScenePrepareF.s_strFbId = m_avatar.strUrl;
				ScenePrepareF.s_strAvatarId = string.Empty + m_avatar.m_avatarId;
				ScenePrepareF.s_strFriendName = textName.text;			
			 	if(m_CBGotoFriend!=null)
			 		m_CBGotoFriend();				
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
		}
	}
	
	/// <summary>
	/// Shared result handler for kick and position changes. On status 1 the returned data goes to
	/// the list's refresh callback, other statuses are ignored, and a failed connection shows an
	/// error box.
	/// </summary>
	private void CBLoadDone(bool bAccess, string result)
	{
		if(bAccess == true)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonResult = JsonMapper.ToObject(reader);
			if(jsonResult["status"].ToString() == "1")
			{
				JsonData jsGuildInfo = jsonResult["data"];
				if(m_actRefreashListCB != null)
					m_actRefreashListCB(m_nGuildId, jsGuildInfo);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
