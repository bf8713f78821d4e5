/*
 * Fills one row of the guild member list from a member's JSON record and lets the player visit
 * that member. Init can run before or after Start, so both call BtInit, which registers the visit
 * button only once. The visit reply loads the member's save data, stores the avatar and name in
 * ScenePrepareF statics and then calls m_CBGotoFriend, which the owning list assigns.
 */
using System;
using Opencoding.Console;
using Opencoding.CommandHandlers;
using UnityEngine;
using LitJson;

//===============================================
//用途：公會界面玩家成員列表
//===============================================

public partial class GuildMemberInfoBar : GameListItem
{
	//=======================================
	//	 Function
	//=======================================
	void Start()
	{
		BtInit();
	}
	
	void Update()
	{

	}

	public override string GetName()
	{ 
		return "guildMemberInfo_";
	}

	public void Init(JsonData js)
	{
		m_jsGuildJoin = js;
		BtInit();
		// Child lookups run only on the first Init; later calls on a reused row skip them.
		if (textName == null)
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

		// guild_point is parsed as an int before COMMA_NUM formats it, so a non-numeric value
		// throws here.
		textGuildPoint.Text = GameUtil.COMMA_NUM(int.Parse(m_jsGuildJoin["guild_point"].ToString()));
		
		int nPosId = int.Parse(m_jsGuildJoin["position_id"].ToString());
		// position_id 1 shows the leader title and icon, 2 the vice-leader ones, and any other
		// value the plain member title with no icon.
		if ( nPosId == 1)
		{
			textRankTitle.Text = GameUtil.TEXT("guild_rank_leader");
			goLeaderIcon.SetActive(true);
			goViceLeaderIcon.SetActive(false);
		}
		else if (nPosId == 2)
		{
			textRankTitle.Text = GameUtil.TEXT("guild_rank_vice_leader");
			goLeaderIcon.SetActive(false);
			goViceLeaderIcon.SetActive(true);
		}
		else
		{
			textRankTitle.Text = GameUtil.TEXT("guild_rank_member");
			goLeaderIcon.SetActive(false);
			goViceLeaderIcon.SetActive(false);
		}

		m_avatar.m_avatarId = int.Parse(m_jsGuildJoin["pic_id"].ToString());
		m_avatar.strUrl = m_jsGuildJoin["fbid"].ToString();
		m_avatar.ShowPic();

		textName.text = m_jsGuildJoin["dn"].ToString();
		textLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_jsGuildJoin["lv"].ToString();
		textLoginTime.Text = GameUtil.TEXT("last_login", m_jsGuildJoin["last_connect"].ToString());

		string hid = "0";
		int exp = 0;
		JsonData js_sk;
		JsonData js_eq;
		JsonData js_hff = m_jsGuildJoin["hff"];
	    // When hff is null the hero panel is hidden instead of filled.
	    if (js_hff != null)
		{
		    transform.Find("hero_info").gameObject.SetActive(true);

		    hid = js_hff["hid"].ToString();
		    exp = int.Parse(js_hff["exp"].ToString());
		    js_sk = js_hff["sk"];
		    js_eq = js_hff["eq"];

		    GameCharacterData hero = HeroDataBase.CharData("he" + hid);
		    textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
		    // The level shown is GetLevel(exp) plus one, so a result of 0 displays as level 1.
		    textHeroLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + (hero.GetLevel(exp) + 1);
		    transform.Find("hero_info/icon").GetComponent<SpriteRenderer>().sprite = hero.GetCharIcon();
		    transform.Find("hero_info/element").GetComponent<SpriteRenderer>().sprite = hero.GetElementIcon();

		    // Rank strings map to 1 through 6 stars; an unlisted rank keeps 1.
		    int star = 1;
		    if (hero.Rank.Equals("common")) star = 1;
		    if (hero.Rank.Equals("basic")) star = 2;
		    if (hero.Rank.Equals("special")) star = 3;
		    if (hero.Rank.Equals("rare")) star = 4;
		    if (hero.Rank.Equals("legend")) star = 5;
		    if (hero.Rank.Equals("mega")) star = 6;

		    m_starShow.ShowStar(star);
		}
		else
		{
            transform.Find("hero_info").gameObject.SetActive(false);
		}
	}

	private void BtInit()
	{
		if (m_btVisit == null)
		{
			m_btVisit = transform.Find("bt_visit").GetComponent<HudInput>();
			m_btVisit.SetMouseUpCallback(OnVisitButtonClick);
		}
	}

	private void OnVisitButtonClick(GameObject go) 
	{
		VisitFriend(m_jsGuildJoin["pid"].ToString());
	}

	private void VisitFriend(string strFriendId)
	{
		// A new visit request is not sent while another service call is still loading.
		if (!CallService.Use(this).IsLoading())
		{
			CallService.Use(this).VisitFriend(CBVisitFriend, strFriendId);
		}
	}

	private void CBVisitFriend(bool bAccess, string strResult)
	{
		if (bAccess)
		{
			JsonReader jr = new JsonReader(strResult);
			
			JsonData jd = JsonMapper.ToObject(jr);
			if (jd["status"].ToString() == "1")
			{
				JsonData data = jd["data"];
				
				// The fetched save data is loaded with false as the second argument, then the
				// avatar url, avatar id and name are stored for the next scene before the callback
				// runs.
				GamePlay.data.UpdateGameSave(data, false);

				ScenePrepareF.s_strFbId = m_avatar.strUrl;
				ScenePrepareF.s_strAvatarId = string.Empty + m_avatar.m_avatarId;
				ScenePrepareF.s_strFriendName = textName.text;

				if (m_CBGotoFriend != null)
				{
					m_CBGotoFriend();
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
		}
	}

}
