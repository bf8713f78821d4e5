/*
 * Shows one arena history entry as a list row and lets the player start a revenge battle against
 * that rival. Init reads the entry's rival_info and outcome fields, then fills the name, avatar,
 * flag, guild, team icons, summed battle power and arcane card. It then sets the fight button and
 * status text from the defence, offence and revenge results, applied in that order. Update polls
 * the button once a rival is loaded, and GotoBattle sends an arena battle request to the server.
 * CBFight parses the reply and, on success, saves game data, stores the rival in
 * GamePlay.m_jsRival, sets static SceneBattle fields and fades to SceneBattle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class ArenaHistoryBar : GameListItem
{
	#region Parameters

	SpriteRenderer m_splUse;
	HudInput m_btFight;
	
	string m_strRivalId;
	JsonData m_jsRival;
	/// <summary>
	/// Log id of this history entry, taken from arena_log_id in Init and passed to SceneBattle only
	/// on the reply path that has no game_error key.
	/// </summary>
	string m_strArenaLogId = string.Empty;
	
	ArcaneListItem m_arcaneUse;
	
	List<CharacterSlot> csRivalSlot = new List<CharacterSlot>();

	/// <summary>
	/// A value of -1 means the name's original character size has not been captured yet, so the 90%
	/// scaling always starts from the prefab size.
	/// </summary>
	float fTextStartSize = -1f;
	
	#endregion

	// Use this for initialization
	void Start() {
		m_btFight = transform.Find("bt_fight").GetComponent<HudInput>();
	}
	
	// Update is called once per frame
	void Update() {
		// m_jsRival stays null until Init finds a rival_info, so the button is ignored until
		// m_strRivalId exists; ClearBtn runs every frame so that one press makes one request.
		if ( null == m_jsRival ) return;
		
		if (m_btFight.Up) GotoBattle(0);
		m_btFight.ClearBtn();
	}
	
	void GotoBattle(int nMode)
	{
		// While a service call is loading, presses are dropped, so a pending battle request cannot
		// be sent twice.
		if (!CallService.Use(this).IsLoading())
		{
			// The battle power of team 9 is sent along with the rival's pid and the mode.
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

			// Only status "1" is handled; any other status leaves the row unchanged and shows
			// nothing.
			if ( backdata["status"].ToString()  == "1" )
			{
				JsonData datas = backdata ["data"] ;

				if ( GameUtil.JsonDataContainsKey(datas, "game_error") )
				{
					JsonData jsGameError = datas["game_error"];
					// An energy shortage opens a cancelable dialog, and confirming it sends a
					// second request with mode 1.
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
						// An empty game_error enters battle in mode 0 with no arena log id and no
						// guild bonus check.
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
					// With no game_error key, battle starts in mode 1, carries this entry's log id
					// and checks the guild bonus before the scene change.
					GamePlay.data.UpdateGameSave( datas , true ) ;
					GamePlay.m_jsRival = m_jsRival;

					SceneBattle.s_ArenaBattleMode = 1;
					SceneBattle.s_strArenaLogId = m_strArenaLogId;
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
	
	public void Init ( JsonData js , int nType )
	{
		m_jsRival = js["rival_info"];
		// On a missing rival_info the row is left unfilled and Update stays idle.
		if (null == m_jsRival) return;
		
		m_strArenaLogId = js["arena_log_id"].ToString();
		TextMesh txtName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
		TypogenicText infoLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
		TypogenicText infoArPoint = transform.Find("arena_point/text").GetComponent<TypogenicText>();
		TypogenicText infoTime = transform.Find("text_time").GetComponent<TypogenicText>();
		TypogenicText infoStatus = transform.Find("text_status").GetComponent<TypogenicText>();
		TypogenicText infoBattlePower = transform.Find("text_battle_point").GetComponent<TypogenicText>();
		TypogenicText infoRank = transform.Find("text_rank_point").GetComponent<TypogenicText>();
		m_arcaneUse = transform.Find("player_info/arcane_card").GetComponent<ArcaneListItem>();
		HudInput btFight = transform.Find("bt_fight").GetComponent<HudInput>();
		m_btFight = transform.Find("bt_fight").GetComponent<HudInput>();
		TypogenicText txtTaunt = transform.Find ("player_info/bubble/text_taunt").GetComponent<TypogenicText>();
		UserAvatar ua = transform.Find("player_info/icon").GetComponent<UserAvatar>();
		NationalityFlag nf = transform.Find("player_info/flag").GetComponent<NationalityFlag>();

        GuildEmblem guildIcon = transform.Find("player_info/guild_icon").GetComponent<GuildEmblem>();
        TextMesh txtGuildName = transform.Find("player_info/guild_icon/text_guild_name").GetComponent<TextMesh>();
        
        ua.m_avatarId = int.Parse ( m_jsRival["pic_id"].ToString() );
		ua.strUrl = m_jsRival["fbid"].ToString();
		ua.ShowPic();

		nf.m_flagId = int.Parse ( m_jsRival["n_id"].ToString() );
		nf.ShowFlagPic();

        bool isHadGuild = true;
        guildIcon.gameObject.SetActive(isHadGuild);
        txtGuildName.gameObject.SetActive(isHadGuild);

        // The guild is shown only when both keys exist, the name is non-empty and the emblem
        // parses as an int; for example, name "" with emblem "5" still loads icon 5 but hides both
        // objects.
        if (GameUtil.JsonDataContainsKey(js, "guild_name")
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
		infoLevel.Text = GameUtil.TEXT("arena_rank_level",m_jsRival["lv"].ToString());
		infoTime.Text = js["time_ago"].ToString();
		infoRank.Text = m_jsRival["rank"].ToString();
		
		string strRivalArcane = m_jsRival["ac"].ToString();

		// Cleared first so that a repeated Init on a reused row does not keep the old team; heroes
		// whose cid is "0" are left out of the slots.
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
			// Battle power is the sum of BattlePower(false) over the kept slots, so skipped cid
			// "0" entries add nothing.
			int nBattlePower = 0;
			foreach (CharacterSlot cs in csRivalSlot)
			{
				nBattlePower += cs.BattlePower(false);
			}
			infoBattlePower.Text = "" + nBattlePower;
		}
		
		// The arcane card counts as usable only if its data is found and IsRivalCanUse accepts the
		// rival's slots; null data is still passed to SetData with false.
		ArcaneCardData acDataf = HeroDataBase.get().Arcane(strRivalArcane);
		bool bArcaneCanUse = false;
		if (null != acDataf)
		{
			bArcaneCanUse = acDataf.IsRivalCanUse(csRivalSlot.ToArray());
		}
		m_arcaneUse.SetData(acDataf, bArcaneCanUse);
		
		string strReturn = js["status"].ToString();
		string battleType = js["battle_type"].ToString();
		string offence_status = js["offence_status"].ToString();
		string defence_status = js["defence_status"].ToString();
		string defence_revence = js["defence_revence"].ToString();
		string revence_status = js["revence_status"].ToString();

    	// The placeholder stays unless a failed defence, offence or revenge replaces it with
    	// Taunt.GetTaunt(taunt_msg).
    	txtTaunt.Text = ". . . . .";
		int taunt_msg = int.Parse(js["taunt_msg"].ToString());
		
		// The three status blocks run in sequence and later ones override arena_point visibility
		// and status text; for example, defence "failed" then revence "success" ends with the
		// point shown and the button disabled with revenge_success visible.
		if (defence_status.Equals("failed"))
		{
			transform.Find("arena_point").gameObject.SetActive(false);
			btFight.Show();
			infoStatus.ColorBottomLeft = Color.yellow + Color.red;
			infoStatus.Text = GameUtil.TEXT("arena_history_defence_fail");
			m_btFight.m_bEnable = true;
			m_btFight.transform.Find("revenge").gameObject.SetActive(true);
			m_btFight.transform.Find("revenge_failed").gameObject.SetActive(false);
			m_btFight.transform.Find("revenge_success").gameObject.SetActive(false);
			txtTaunt.Text = Taunt.GetTaunt (taunt_msg);
		}
		else if (defence_status.Equals("success"))
		{
			transform.Find("arena_point").gameObject.SetActive(true);
			btFight.Show();
			infoStatus.ColorBottomLeft = Color.green;
			infoStatus.Text = GameUtil.TEXT("arena_history_defence_success");
			m_btFight.m_bEnable = true;
			m_btFight.transform.Find("revenge").gameObject.SetActive(true);
			m_btFight.transform.Find("revenge_failed").gameObject.SetActive(false);
			m_btFight.transform.Find("revenge_success").gameObject.SetActive(false);
		}
		else
		{
			// With no defence result, the button is disabled and hidden, though a later revenge
			// block still toggles its child markers.
			m_btFight.m_bEnable = false;
			m_btFight.Hide();
		}
		
		if (offence_status.Equals("failed"))
		{
			transform.Find("arena_point").gameObject.SetActive(false);
			infoStatus.ColorBottomLeft = Color.yellow + Color.red;
			infoStatus.Text = GameUtil.TEXT("arena_history_offence_fail");
			txtTaunt.Text = Taunt.GetTaunt (taunt_msg);
		}
		else if (offence_status.Equals("success"))
		{
			transform.Find("arena_point").gameObject.SetActive(true);
			infoStatus.ColorBottomLeft = Color.green;
			infoStatus.Text = GameUtil.TEXT("arena_history_offence_success");
		}
		
		// Any revenge result disables the button and leaves exactly one of revenge, revenge_failed
		// and revenge_success active.
		if (revence_status.Equals("failed"))
		{
			transform.Find("arena_point").gameObject.SetActive(false);
			m_btFight.m_bEnable = false;
			m_btFight.transform.Find("revenge").gameObject.SetActive(false);
			m_btFight.transform.Find("revenge_failed").gameObject.SetActive(true);
			m_btFight.transform.Find("revenge_success").gameObject.SetActive(false);			
			txtTaunt.Text = Taunt.GetTaunt (taunt_msg);
		}
		else if (revence_status.Equals("success"))
		{
			transform.Find("arena_point").gameObject.SetActive(true);
			m_btFight.m_bEnable = false;
			m_btFight.transform.Find("revenge").gameObject.SetActive(false);
			m_btFight.transform.Find("revenge_failed").gameObject.SetActive(false);
			m_btFight.transform.Find("revenge_success").gameObject.SetActive(true);
		}
		
		infoArPoint.Text = "+ " + m_jsRival["point"]["win_point"].ToString();
		
		UnityEngine.Vector3 vTalk = txtTaunt.transform.localPosition;
		// The mesh is rebuilt before Height is read so the bubble height matches the new taunt
		// text; for example, Height 0.6 gives y = 0.4.
		txtTaunt.RebuildMesh ();
		vTalk.y = txtTaunt.Height/2f+0.1f;
		txtTaunt.transform.localPosition = vTalk;
		
		// Names longer than 16 characters are drawn at 90% of the captured start size.
		if (fTextStartSize < 0f) fTextStartSize = txtName.characterSize;
		if (txtName.text.Length > 16 ) txtName.characterSize = fTextStartSize*0.9f;

		for (int i=0;i < js_rival_hero.Count;i++)
		{
			// Icons named icon_1, icon_2 and so on match the hero array by index, including cid
			// "0" entries, whose icons are hidden.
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
				// Character data is looked up by "he" plus hid, so hid "12" reads "he12"; a cl of
				// 3 shows "+3", and 0 or less shows nothing.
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
		// The bg renderer is looked up on every call, and its world-space bounds height is
		// returned.
		m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}
}
