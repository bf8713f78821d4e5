/*
 * Shows one rival team in the arena matching list and starts an arena battle against it. Init
 * binds a rival's JSON record to the row. It caches child components on its first call, fills the
 * player, guild and level texts, and builds a CharacterSlot for each non-empty hero to sum battle
 * power and check the arcane card. It then sets the team icons. The fight button calls GotoBattle,
 * which sends the rival id stored by Init together with the battle power of team 9. CBFight reads
 * the reply and either offers a retry in mode 1 or loads the battle scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class ArenaMatchingBar : GameListItem {

	/// <summary>
	/// Base character size of the name text, read once when components are first cached and -1
	/// until then; long names are scaled from this value.
	/// </summary>
	public float fStartCharName;

	public ArenaMatchingBar()
	{
		csRivalSlot = new List<CharacterSlot>();
		fStartCharName = -1;
	}

	void Start () {
		m_btFight = transform.Find("bt_fight").GetComponent<HudInput>();
	}

	void Update () {
		// ClearBtn consumes the press every frame, so one release sends one battle request.
		if (m_btFight.Up)
		{
			GotoBattle(0);
		}

		m_btFight.ClearBtn();
	}

	void GotoBattle(int nMode)
	{
		// Presses are ignored while a server call is in progress, so repeated taps cannot queue
		// several battle requests.
		if (CallService.Use(this).IsLoading())
		{
			return;
		}

		int nBattlePower = GamePlay.GetTeam(9).GetBattlePower();

		CallService.Use(this).ArenaBattle(m_strRivalId, nBattlePower, CBFight, nMode);
	}

	/// <summary>
	/// Only a reply with status "1" is acted on. Data without game_error enters battle and applies
	/// guild bonuses. An arn_en_not_enough error opens a box whose confirm calls GotoBattle with
	/// mode 1. An empty game_error enters battle without the guild bonus check.
	/// </summary>
	void CBFight(bool bAccess, string strResult)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader(strResult);
			JsonData jstest = JsonMapper.ToObject(reader);
			if (jstest["status"].ToString() == "1")
			{
				JsonData jsData = jstest["data"];

				if (GameUtil.JsonDataContainsKey(jsData,"game_error"))
				{
					JsonData jsError = jsData["game_error"];
					if (jsError.ToString().Equals("arn_en_not_enough"))
					{
						GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("arena_en_not_enough_header"), GameUtil.TEXT("arena_en_not_enough_desc"), () => {
							GotoBattle(1);
						}, null, "UI_12");
					}
					else if (jsError.Equals(string.Empty))
					{
						// Save data and the rival record are stored before asset bundles are
						// unloaded and the fade to SceneBattle begins.
						GamePlay.data.UpdateGameSave(jsData, true);
						GamePlay.m_jsRival = m_jsRival;
						SceneBattle.s_ArenaBattleMode = 0;
						SceneBattle.s_saveStoryWhenPassmap = null;
						ABLoader.UnloadAll(false);
						SceneManage.SetNextSceneNameFade("SceneBattle", false);
					}
				}
				else
				{
			        GamePlay.data.UpdateGameSave(jsData, true);
			        GamePlay.m_jsRival = m_jsRival;
					SceneBattle.s_ArenaBattleMode = 0;
					SceneBattle.s_saveStoryWhenPassmap = null;
					GuildBuffData.CheckGuildBonus(jsData);
					ABLoader.UnloadAll(false);
					SceneManage.SetNextSceneNameFade("SceneBattle", false);
				}
		        
			}
		}
		else
		{
			// text error
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"),null, "UI_12");
		}
	}

	public void Init(JsonData js)
	{
		m_jsRival = js;

        // Component lookups run only on the first Init, so a row reused by the list view only
        // rebinds data.
        if (txtName == null)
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

		playerAvatar.m_avatarId = int.Parse(js["pic_id"].ToString());
		playerAvatar.strUrl = js["fbid"].ToString();
		playerAvatar.ShowPic();

		playerFlag.m_flagId = int.Parse(js["n_id"].ToString());
		playerFlag.ShowFlagPic();

		// guild
		bool isGuild = true;
		guildIcon.gameObject.SetActive(isGuild);
		txtGuildName.gameObject.SetActive(isGuild);
		// The guild icon and name stay visible only when both guild fields exist, the name is
		// non-empty and the emblem parses as an integer.
		if (GameUtil.JsonDataContainsKey(js, "guild_name") &&
			GameUtil.JsonDataContainsKey(js, "guild_emblem"))
		{
			txtGuildName.text = js["guild_name"].ToString();

			if (txtGuildName.text.Equals(string.Empty))
			{
				isGuild = false;
			}

			int guildIconID = 0;
			if (!int.TryParse(js["guild_emblem"].ToString(), out guildIconID))
			{
				isGuild = false;
			}
			else
			{
				guildIcon.m_guildIconId = guildIconID;
				guildIcon.ShowGuildIconPic();
			}
		}
		else
		{
			isGuild = false;	
		}
		guildIcon.gameObject.SetActive(isGuild);
		txtGuildName.gameObject.SetActive(isGuild);

		JsonData jsHero = js["hero"];
		m_strRivalId = js["pid"].ToString();

		txtName.text = js["dn"].ToString();

		// Names over 10 characters are shrunk to 90% of the base size, so a base of 0.5 becomes
		// 0.45.
		if (txtName.text.Length > 10)
		{
			txtName.characterSize = fStartCharName*0.9f;
		}

		txtLevel.Text = GameUtil.TEXT("arena_rank_level", js["lv"].ToString());
		txtRank.Text = js["rank"].ToString();
		txtArenaPoint.Text = "+ " + js["point"]["win_point"] .ToString();

		string arcaneUse = js["ac"].ToString();


		csRivalSlot.Clear();
		int nBattlePower = 0;
		// Hero entries whose cid is "0" are empty positions and add no slot and no battle power.
		for (int i=0;i<jsHero.Count;i++)
		{
			JsonData jscs = jsHero[i];

			if (jscs["cid"].Equals("0") == false)
			{
				CharacterSlot cs = new CharacterSlot();
				cs.SetJSON(jscs);

				csRivalSlot.Add(cs);
				nBattlePower += cs.BattlePower(false);
			}
		}

		txtBattlePower.Text = string.Empty + nBattlePower;
		
		ArcaneCardData arc = HeroDataBase.get().Arcane(arcaneUse);
		bool isPass = false;
		if (arc != null)
		{
			// The arcane card is marked usable only when HeroDataBase knows it and IsRivalCanUse
			// accepts the rival's filled slots.
			isPass = arc.IsRivalCanUse(csRivalSlot.ToArray());
		}

		m_arcaneUse.SetData(arc, isPass, true);

		// Icons match hero entries by position, with icon_1 for entry 0, so the prefab needs an
		// icon for every entry in the hero array.
		for (int i=0;i<jsHero.Count;i++)
		{
			Transform tfIcon = transform.Find("team_info/icon_" + (i+1).ToString());
			JsonData jscs = jsHero[i];
			SpriteRenderer srChar = tfIcon.GetComponent<SpriteRenderer>();
			StarShow star = tfIcon.Find("star").GetComponent<StarShow>();
			TypogenicText txtLimit = tfIcon.Find("text_limit").GetComponent<TypogenicText>();

			if (jscs["cid"].Equals("0") == true)
			{
				srChar.sprite = null;
				tfIcon.gameObject.SetActive(false);
			}
			else
			{
				GameCharacterData cs = HeroDataBase.CharData("he" + jscs["hid"].ToString());
				tfIcon.gameObject.SetActive(true);
				srChar.sprite = cs.GetCharIcon();
				star.ShowStar(cs.Stars);

				// show skill max
				int limit = int.Parse(jscs["cl"].ToString());
				if (limit > 0)
				{
					txtLimit.Text = "+" + limit;
				}
				else
				{
					txtLimit.Text = string.Empty;
				}
			}
		}
	}

	public void SetAcceptCallBack(Action cb)
	{
	}

	/// <summary>
	/// Returns the height of the bg sprite's world bounds and looks the sprite up again on each
	/// call.
	/// </summary>
	internal float Bottom() {
		m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}

	void zs()
	{
		GotoBattle(1);
	}
}
