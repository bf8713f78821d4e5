/*
 * Shows one candidate rival as a list row in arena matching and starts a battle against it when
 * the fight button is pressed. Init takes the rival object directly, caches the child components
 * on its first call, and fills the same name, avatar, flag, guild, team icon, battle power and
 * arcane card display as the history row. Update polls the button, GotoBattle sends the server
 * request, and CBFight parses the reply and, on success, saves data, stores the rival in
 * GamePlay.m_jsRival and fades to SceneBattle. Both success paths set battle mode 0 and pass no
 * arena log id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class ArenaMatchingBar : GameListItem
{
	#region Parameters

	SpriteRenderer m_splUse;
	HudInput m_btFight;
	
	ArcaneListItem m_arcaneUse;
	
	string m_strRivalId;
	JsonData m_jsRival;
	List<CharacterSlot> csRivalSlot = new List<CharacterSlot>();

	TextMesh txtName;
	TypogenicText txtLevel;
	TypogenicText txtArenaPoint;
	TypogenicText txtRank;
	TypogenicText txtBattlePower;
	
	UserAvatar playerAvatar;
	NationalityFlag playerFlag;
	GuildEmblem guildIcon;
	TextMesh txtGuildName;

	/// <summary>
	/// Captured together with the component cache, so later Inits scale the name from the original
	/// size.
	/// </summary>
	float fStartCharName = -1f;
	#endregion

	// Use this for initialization
	void Start() {
		m_btFight = transform.Find("bt_fight").GetComponent<HudInput>();
	}
	
	// Update is called once per frame
	void Update() {
		// No rival check guards this, so a press sends whatever m_strRivalId the last Init set.
		if (m_btFight.Up) GotoBattle(0);
		m_btFight.ClearBtn();
	}

	void GotoBattle(int nMode)
	{
		// A press made while a service call is loading is ignored, so requests are not duplicated.
		if (!CallService.Use(this).IsLoading())
		{
			int nPowerMulti = GamePlay.GetTeam(9).GetBattlePower();
			CallService.Use(this).ArenaBattle ( this.m_strRivalId, nPowerMulti , CBFight , nMode);
		}
	}
	
	void CBFight ( bool bAccess, string strResult )
	{
		if (bAccess)
		{
			JsonReader reader_result = new JsonReader ( strResult ) ;
			JsonData backdata = JsonMapper.ToObject ( reader_result ) ;
			
			if ( backdata["status"].ToString()  == "1" )
			{
				JsonData datas = backdata ["data"] ;
				
				if ( GameUtil.JsonDataContainsKey(datas, "game_error") )
				{
					JsonData jsGameError = datas["game_error"];
					// An energy shortage offers a cancelable dialog, and confirming it resends the
					// request with mode 1.
					if (jsGameError.ToString().Equals("arn_en_not_enough"))
					{
						GameUtil.ShowMessageBoxCANCEL(
							GameUtil.TEXT("arena_en_not_enough_header"), 
							GameUtil.TEXT("arena_en_not_enough_desc"), 
							delegate() {
								GotoBattle(1);
							}, 
							null, "UI_12");
					}
					else if (jsGameError.Equals(String.Empty))
					{
						GamePlay.data.UpdateGameSave( datas , true ) ;
						GamePlay.m_jsRival = m_jsRival;

                        SceneBattle.s_ArenaBattleMode = 0;
						SceneBattle.s_saveStoryWhenPassmap = null;
		                ABLoader.UnloadAll(false);
						SceneManage.SetNextSceneNameFade ( "SceneBattle" );
					}
				}
				else
				{
					// This path matches the empty game_error path apart from the guild bonus
					// check; both use mode 0.
					GamePlay.data.UpdateGameSave( datas , true ) ;
					GamePlay.m_jsRival = m_jsRival;
					
					SceneBattle.s_ArenaBattleMode = 0;
					SceneBattle.s_saveStoryWhenPassmap = null;
					GuildBuffData.CheckGuildBonus(datas);
	                ABLoader.UnloadAll(false);
					SceneManage.SetNextSceneNameFade ( "SceneBattle" );
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox ( GameUtil.TEXT ( "ERROR" ) , GameUtil.TEXT ( "alert_access_server_fail" ), null , "UI_12" ) ;
		}
	}
	
	public void Init ( JsonData js )
	{
		m_jsRival = js;
		
		// txtName doubles as the cache flag, so the Find lookups run only on the first Init of
		// this row.
		if (null == txtName)
		{
			txtName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
			txtLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
			txtArenaPoint = transform.Find("arena_point/text").GetComponent<TypogenicText>();
			txtRank = transform.Find("text_rank_point").GetComponent<TypogenicText>();
			m_arcaneUse = transform.Find("player_info/arcane_card").GetComponent<ArcaneListItem>();
			playerAvatar = transform.Find("player_info/icon").GetComponent<UserAvatar>();
			playerFlag = transform.Find("player_info/flag").GetComponent<NationalityFlag>();
        
            guildIcon = transform.Find("player_info/guild_icon").GetComponent<GuildEmblem>();
            txtGuildName = transform.Find("player_info/guild_icon/text_guild_name").GetComponent<TextMesh>();
			txtBattlePower = transform.Find("text_battle_point").GetComponent<TypogenicText>();
			
			fStartCharName = txtName.characterSize;
		}
		
		playerAvatar.m_avatarId = int.Parse ( js["pic_id"].ToString() );
		playerAvatar.strUrl = js["fbid"].ToString();
		playerAvatar.ShowPic();
		
		playerFlag.m_flagId = int.Parse ( js["n_id"].ToString() );
		playerFlag.ShowFlagPic();
		
        bool isHadGuild = true;
        guildIcon.gameObject.SetActive(isHadGuild);
        txtGuildName.gameObject.SetActive(isHadGuild);

        // The guild is shown only if both keys exist, the name is non-empty and the emblem parses
        // as an int.
        if ( GameUtil.JsonDataContainsKey(js, "guild_name")
			&& GameUtil.JsonDataContainsKey(js, "guild_emblem"))
        {
            txtGuildName.text = js["guild_name"].ToString();
            if (txtGuildName.text.Equals(String.Empty))
                isHadGuild = false;

            int n = 0;
            if (!int.TryParse(js["guild_emblem"].ToString(), out n))
                isHadGuild = false;
            else
            {
                guildIcon.m_guildIconId = n;
                guildIcon.ShowGuildIconPic();
            }
        }
        else
            isHadGuild = false;

        guildIcon.gameObject.SetActive(isHadGuild);
        txtGuildName.gameObject.SetActive(isHadGuild);

		JsonData js_rival_hero = m_jsRival["hero"];
		m_strRivalId = m_jsRival ["pid"].ToString();
		txtName.text = m_jsRival ["dn"].ToString ();
		// Names longer than 10 characters shrink to 90% of the cached start size.
		if ( txtName.text.Length > 10 )
		{
			txtName.characterSize = fStartCharName*0.9f;
		}
		txtLevel.Text = GameUtil.TEXT("arena_rank_level",m_jsRival ["lv"].ToString ());
		txtRank.Text = m_jsRival ["rank"].ToString();
		txtArenaPoint.Text = "+ "+ m_jsRival["point"]["win_point"].ToString();
		
        string strRivalArcane = m_jsRival["ac"].ToString();
		
		// Cleared so that a reused row rebuilds its team; cid "0" entries are skipped, and their
		// icons are hidden below.
		csRivalSlot.Clear();
		for (int i=0;i<js_rival_hero.Count;i++)
		{
			JsonData js_rival_char = js_rival_hero[i];
			
			if (js_rival_char["cid"].Equals("0")) continue;
			
			CharacterSlot cs_temp = new CharacterSlot();
			cs_temp.SetJSON(js_rival_char);
			csRivalSlot.Add(cs_temp);
		}
		
		{
			// Battle power is the sum of BattlePower(false) over the kept slots.
			int nBattlePower = 0;
			foreach (CharacterSlot cs in csRivalSlot)
			{
				nBattlePower += cs.BattlePower(false);
			}
			txtBattlePower.Text = "" + nBattlePower;
		}
		

		// With no arcane data found, SetData receives null and false.
		ArcaneCardData acDataf = HeroDataBase.get().Arcane(strRivalArcane);
		bool bArcaneCanUse = false;
		if (null != acDataf)
		{
			bArcaneCanUse = acDataf.IsRivalCanUse(csRivalSlot.ToArray());
		}
		m_arcaneUse.SetData(acDataf, bArcaneCanUse);
		
		for (int i=0;i < js_rival_hero.Count;i++)
		{
			// Icons icon_1, icon_2 and so on follow the hero array index; a cl above 0 shows as
			// "+cl".
			Transform tf_icon = transform.Find ("team_info/icon_" + (i+1));
			JsonData js_char = js_rival_hero[i];
			
			SpriteRenderer spr_icon = tf_icon.GetComponent<SpriteRenderer>();
			StarShow ss = tf_icon.Find("star").GetComponent<StarShow>();
			TypogenicText text_quene = tf_icon.Find("text_limit").GetComponent<TypogenicText>();
			
			if (js_char["cid"].Equals("0"))
			{
				spr_icon.sprite = null;
				tf_icon.gameObject.SetActive(false);
			}
			else
			{
				GameCharacterData char_data = HeroDataBase.CharData("he"+js_char["hid"].ToString());
				
				tf_icon.gameObject.SetActive(true);
				spr_icon.sprite = char_data.GetCharIcon();
				ss.ShowStar(char_data.Stars);
				int nLimit = int.Parse(js_char["cl"].ToString());
				if (nLimit>0)
				{
					text_quene.Text = "+" + nLimit;
				}
				else
					text_quene.Text = "";
			}
		}
	}
	
	public void SetAcceptCallBack ( Action cb )
	{

	}
	
	internal float Bottom () {
		// Returns the world-space height of the bg sprite's bounds, looked up on each call.
		m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}
}
