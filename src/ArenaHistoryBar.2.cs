/*
 * Fills one arena history row from a log entry: the rival's avatar, flag, guild, team icons,
 * summed battle power and arcane card, plus a status text and fight button chosen from the
 * defence, offence and revenge results. Pressing the fight button asks the server for an arena
 * battle against that rival. A reply without a game_error key refreshes the save data, stores the
 * rival on GamePlay, sets the SceneBattle statics and loads the battle scene. An energy shortage
 * reply offers a retry in mode 1. Update does nothing until Init has stored a non-null rival.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

public partial class ArenaHistoryBar : GameListItem
{
    /// <summary>
    /// fTextStartSize of -1 means the name's original character size has not been captured yet.
    /// </summary>
    public ArenaHistoryBar()
    {
        m_strArenaLogId = string.Empty;
        csRivalSlot = new List<CharacterSlot>();
        fTextStartSize = -1;
    }

    // Use this for initialization
    void Start () 
    {
        m_btFight = transform.Find("bt_fight").GetComponent<HudInput>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Rows that Init never filled, or that had a null rival_info, ignore the button.
        if (m_jsRival == null)
            return;

		if(m_btFight.Up)
            GotoBattle(0);

        m_btFight.ClearBtn();
	}

    void GotoBattle(int nMode)
    {
        // Returns early while CallService reports loading, so presses made during a pending
        // request send nothing.
        if (CallService.Use(this).IsLoading())
            return;

        // The player's team battle power is sent with the rival id. nMode is 0 from the button and
        // 1 from the energy retry prompt.
        int nBP = GamePlay.GetTeam(BTN.EMPTY).GetBattlePower();
        CallService.Use(this).ArenaBattle(m_strRivalId, nBP, CBFight, nMode);
    }

    void CBFight(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(strResult);

            JsonData jd = JsonMapper.ToObject(reader);
            if (jd["status"].ToString() == "1")
            {
                JsonData js = jd["data"];
                // If the data has a game_error key, its value picks the energy prompt or a
                // practice battle. Without the key, the battle is a compete battle.
                if (GameUtil.JsonDataContainsKey(js, "game_error"))
                {
                    JsonData game_error = js["game_error"];
                    if (game_error.ToString().Equals("arn_en_not_enough"))
                    {
                        // Confirming the prompt calls GotoBattle again with mode 1.
                        GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("arena_en_not_enough_header"), GameUtil.TEXT("arena_en_not_enough_desc"), delegate { GotoBattle(1) ; }, null, "UI_12");
                    }
                    else if (game_error.Equals(string.Empty))
                    {
                        GamePlay.data.UpdateGameSave(js, true);
                        GamePlay.m_jsRival = m_jsRival;

                        //mode 0: practice , 1: compete
                        SceneBattle.s_ArenaBattleMode = BattleMode.MODE_PRACTISE_ARENA;
                        // The practice branch passes no arena log id to the battle scene, unlike
                        // the compete branch below.
                        SceneBattle.s_saveStoryWhenPassmap = null;
                        ABLoader.UnloadAll(false);
                        SceneManage.SetNextSceneNameFade("SceneBattle", false, false);
                    }
                }
                else
                {
                    GamePlay.data.UpdateGameSave(js, true);
                    GamePlay.m_jsRival = m_jsRival;

                    //mode 0: practice , 1: compete
                    SceneBattle.s_ArenaBattleMode = BattleMode.MODE_COMPETE_ARENA;
                    // Only the compete branch hands this row's arena_log_id to SceneBattle.
                    SceneBattle.s_strArenaLogId = m_strArenaLogId;
                    SceneBattle.s_saveStoryWhenPassmap = null;

                    //var for guild buff
                    GuildBuffData.CheckGuildBonus(js);

                    ABLoader.UnloadAll(false);
                    SceneManage.SetNextSceneNameFade("SceneBattle", false, false);
                }
            }
        }
        else
        {
            // A failed request shows only this error box, and the scene stays as it is.
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"),null,"UI_12");
        }
    }

    /// <summary>
    /// A null rival_info value returns before any widget is touched, leaving the row unfilled and
    /// Update inert.
    /// </summary>
    public void Init(JsonData js, int nType)
    {
        m_jsRival = js["rival_info"];
        if (m_jsRival == null)
            return;

        m_strArenaLogId = js["arena_log_id"].ToString();

        TextMesh player_name = transform.Find("player_info/text_name").GetComponent<TextMesh>();
        TypogenicText text_player_level = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
        TypogenicText text_arena_point = transform.Find("arena_point/text").GetComponent<TypogenicText>();
        TypogenicText text_time = transform.Find("text_time").GetComponent<TypogenicText>();
        TypogenicText text_status = transform.Find("text_status").GetComponent<TypogenicText>();
        TypogenicText text_battle_point = transform.Find("text_battle_point").GetComponent<TypogenicText>();
        TypogenicText text_rank_point = transform.Find("text_rank_point").GetComponent<TypogenicText>();
        m_arcaneUse = transform.Find("player_info/arcane_card").GetComponent<ArcaneListItem>();
        HudInput bt_fight = transform.Find("bt_fight").GetComponent<HudInput>();
        // m_btFight and bt_fight refer to the same component, so the status branches below that
        // set either one affect the same button.
        m_btFight = transform.Find("bt_fight").GetComponent<HudInput>();
        TypogenicText player_battle_taunt = transform.Find("player_info/bubble/text_taunt").GetComponent<TypogenicText>();
        UserAvatar PlayerIcon = transform.Find("player_info/icon").GetComponent<UserAvatar>();
        NationalityFlag PlayerFlag = transform.Find("player_info/flag").GetComponent<NationalityFlag>();
        GuildEmblem guildIcon = transform.Find("player_info/guild_icon").GetComponent<GuildEmblem>();
        TextMesh guildName = transform.Find("player_info/guild_icon/text_guild_name").GetComponent<TextMesh>();

        PlayerIcon.m_avatarId = int.Parse(m_jsRival["pic_id"].ToString());
        PlayerIcon.strUrl = m_jsRival["fbid"].ToString();
        PlayerIcon.ShowPic();

        PlayerFlag.m_flagId = int.Parse(m_jsRival["n_id"].ToString());
        PlayerFlag.ShowFlagPic();

        // The guild widgets are first shown, then hidden if either key is missing, the name is
        // empty, or the emblem does not parse as an integer.
        bool bShow = true;
        guildIcon.gameObject.SetActive(bShow);
        guildName.gameObject.SetActive(bShow);

        if (GameUtil.JsonDataContainsKey(js, "guild_name")
         && GameUtil.JsonDataContainsKey(js, "guild_emblem"))
        {
            guildName.text = js["guild_name"].ToString();

            // "" or null是不顯示
            if (guildName.text.Equals(string.Empty))
                bShow = false;

            // 若沒有guild_icon是不顯示
            int nGuildIcon = 0;
            if (!int.TryParse(js["guild_emblem"].ToString(), out nGuildIcon))
                bShow = false;
            else
            { 
                guildIcon.m_guildIconId = nGuildIcon;
                guildIcon.ShowGuildIconPic();
            }
        }
        else
        {
            // 沒有guild_name與guild_emblem的key是不顯示
            bShow = false;
        }

        guildIcon.gameObject.SetActive(bShow);
        guildName.gameObject.SetActive(bShow);


        // The rival's hero array drives both the battle power total and the team icons.
        JsonData jsRivalTeam = m_jsRival["hero"];

        m_strRivalId = m_jsRival["pid"].ToString();
        player_name.text = m_jsRival["dn"].ToString();
        text_player_level.Text = GameUtil.TEXT("arena_rank_level", m_jsRival["lv"].ToString());
        text_time.Text = js["time_ago"].ToString();
        text_rank_point.Text = m_jsRival["rank"].ToString();
        string strRivalArcaneId = m_jsRival["ac"].ToString();

        csRivalSlot.Clear();
        CharacterSlot cs;
        int nBattleCounts = 0;

        // Slots whose cid equals "0" are empty and skipped, so the total covers only real heroes:
        // two heroes of 1200 and 900 show 2100.
        for (int i = 0; i < jsRivalTeam.Count; ++i)
        {
            JsonData js1 = jsRivalTeam[i];
            if (!js1["cid"].Equals("0"))
            {
                cs = new CharacterSlot();
                cs.SetJSON(js1);

                csRivalSlot.Add(cs);

                nBattleCounts += cs.BattlePower(false);                
            }
        }

        text_battle_point.Text = "" + nBattleCounts;

        // The card is marked usable only when the database knows the id and the rival's team
        // passes IsRivalCanUse. An unknown id passes null with false.
        ArcaneCardData acd = HeroDataBase.get().Arcane(strRivalArcaneId);
        bool bCanUse = false;
        if (acd != null)
            bCanUse = acd.IsRivalCanUse(csRivalSlot.ToArray());
        m_arcaneUse.SetData(acd, bCanUse, true, false);

        string strStatus = js["status"].ToString();
        string strBattleType = js["battle_type"].ToString();
        string strOffStatus = js["offence_status"].ToString();
        string strDefStatus = js["defence_status"].ToString();
        string strDefRevStatus = js["defence_revence"].ToString();
        string strRevStatus = js["revence_status"].ToString();
        player_battle_taunt.Text = ". . . . .";
        // The taunt index is read for every entry, but only failed results below show its text;
        // the others keep the dots.
        int nTauntIndex = int.Parse(js["taunt_msg"].ToString());

        // Defence, offence and revenge are checked in that order, and each later match overwrites
        // the point visibility, status text or button state set earlier. For example, a failed
        // defence followed by a successful revenge shows the points and the revenge_success badge,
        // with the button disabled.
        if (strDefStatus.Equals("failed"))
        {
            transform.Find("arena_point").gameObject.SetActive(false);        
            bt_fight.Show();
            text_status.ColorBottomLeft = Color.yellow + Color.red;
            text_status.Text = GameUtil.TEXT("arena_history_defence_fail");
            bt_fight.m_bEnable = true;
            m_btFight.transform.Find("revenge").gameObject.SetActive(true);
            m_btFight.transform.Find("revenge_failed").gameObject.SetActive(false);
            m_btFight.transform.Find("revenge_success").gameObject.SetActive(false);
            player_battle_taunt.Text = Taunt.GetTaunt(nTauntIndex);
        }
        else if (strDefStatus.Equals("success"))
        {
            transform.Find("arena_point").gameObject.SetActive(true);            
            bt_fight.Show();
            text_status.ColorBottomLeft = Color.green;
            text_status.Text = GameUtil.TEXT("arena_history_defence_success");
            bt_fight.m_bEnable = true;
            m_btFight.transform.Find("revenge").gameObject.SetActive(true);
            m_btFight.transform.Find("revenge_failed").gameObject.SetActive(false);
            m_btFight.transform.Find("revenge_success").gameObject.SetActive(false);
        } 
        else
        {
            // With neither defence result, the button is hidden and disabled. The offence and
            // revenge branches never show it again.
            bt_fight.m_bEnable = false;
            bt_fight.Hide();
        }

        if (strOffStatus.Equals("failed"))
        {
            transform.Find("arena_point").gameObject.SetActive(false);    
            text_status.ColorBottomLeft = Color.yellow + Color.red;
            text_status.Text = GameUtil.TEXT("arena_history_offence_fail");
            player_battle_taunt.Text = Taunt.GetTaunt(nTauntIndex);
        }
        else if (strOffStatus.Equals("success"))
        {
            transform.Find("arena_point").gameObject.SetActive(true);    
            text_status.ColorBottomLeft = Color.green;
            text_status.Text = GameUtil.TEXT("arena_history_offence_success");
        }

        if (strRevStatus.Equals("failed"))
        {
            transform.Find("arena_point").gameObject.SetActive(false);
            bt_fight.m_bEnable = false;
            m_btFight.transform.Find("revenge").gameObject.SetActive(false);
            m_btFight.transform.Find("revenge_failed").gameObject.SetActive(true);
            m_btFight.transform.Find("revenge_success").gameObject.SetActive(false);
            player_battle_taunt.Text = Taunt.GetTaunt(nTauntIndex);
        }
        else if (strRevStatus.Equals("success"))
        {
            transform.Find("arena_point").gameObject.SetActive(true);
            bt_fight.m_bEnable = false;
            m_btFight.transform.Find("revenge").gameObject.SetActive(false);
            m_btFight.transform.Find("revenge_failed").gameObject.SetActive(false);
            m_btFight.transform.Find("revenge_success").gameObject.SetActive(true);
        }

        //set revenge position 
        Vector3 localPos = player_battle_taunt.transform.localPosition;
        // The mesh is rebuilt first so that Height reflects the new taunt text. The bubble text is
        // then raised by half that height plus 0.1, so a height of 1.2 gives y 0.7.
        player_battle_taunt.RebuildMesh();
        localPos.y = player_battle_taunt.Height / 2.0f + 0.1f;
        player_battle_taunt.transform.localPosition = localPos;

        //point text
        text_arena_point.Text = "+ " + m_jsRival["point"]["win_point"].ToString();

        // The size is captured on the first Init only, so a later call scales from the original
        // size rather than from an already reduced one.
        if (fTextStartSize < 0) 
        {
            fTextStartSize = player_name.characterSize;
        }

        // Names longer than 16 characters use 90% of the original size.
        if (player_name.text.Length > 16) 
        {
            player_name.characterSize = fTextStartSize * 0.9f;
        }

        // Icon children team_info/icon_1 onward follow the hero array order. Empty slots are
        // hidden and their sprite cleared.
        for (int i = 0; i < jsRivalTeam.Count; i++)
        {
            Transform ts = base.transform.Find("team_info/icon_" + (i + 1));
            JsonData js1 = jsRivalTeam[i];
            SpriteRenderer srCharIcon = ts.GetComponent<SpriteRenderer>();
            StarShow ssStar = ts.Find("star").GetComponent<StarShow>();
            TypogenicText limitBreak = ts.Find("text_limit").GetComponent<TypogenicText>();

            if (js1["cid"].Equals("0"))
            {
                srCharIcon.sprite = null;
                ts.gameObject.SetActive(false);
            }
            else
            {
                // Hero data is looked up by "he" followed by the entry's hid value.
                GameCharacterData gcd = HeroDataBase.CharData("he" + js1["hid"]);                
                ts.gameObject.SetActive(true);
                srCharIcon.sprite = gcd.GetCharIcon();

                ssStar.ShowStar(gcd.Stars);

                // A limit break above 0 shows as +N, so 2 shows "+2". A value of 0 or below leaves
                // the text empty.
                int limit_break = int.Parse(js1["cl"].ToString());
                if (limit_break > 0)
                    limitBreak.Text = "+" + limit_break;
                else
                    limitBreak.Text = "";
            }
        }
    }

    public void SetAcceptCallBack(Action cb)
    {

    }

    /// <summary>
    /// Returns the height of the bg sprite's world-space bounds.
    /// </summary>
    internal float Bottom()
    {
        m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();
        return m_splUse.bounds.size.y;
    }
}
