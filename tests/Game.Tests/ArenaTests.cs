using UnityEngine;
using Xunit;

// The arena, from the saved player's home (map 20 passed, two heroes in the arena team) against the
// server stand-in: the lobby's rank, the matching box's rival, the fight started in the battle
// scene and its result reported back, the lobby's boxes, the taunts, the revenge fight and the
// arena team's arcane card.
public class ArenaTests
{
	static string Text(string strPath) => EngineLoop.Find(strPath).GetComponent<TypogenicText>().Text;
	static string Mesh(string strPath) => EngineLoop.Find(strPath).GetComponent<TextMesh>().text;

	static void ToArena()
	{
		GameRun.HomeAsSavedPlayer();
		GameRun.Until(() =>
		{
			if (!SceneManage.m_bShowFadeIn) EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_arena");
			return EngineLoop.SceneName == "SceneArena";
		});
		// the rank reply fills the lobby and tells of the rank won since the last visit
		GameRun.Until(() => EngineLoop.Find("RankShowDLG_rankUP(Clone)/DLG/text_rank_num") != null && !SceneManage.m_bShowFadeIn);
		Assert.Equal("25", Text("RankShowDLG_rankUP(Clone)/DLG/text_rank_num"));
		Assert.Equal("30", Text("RankShowDLG_rankUP(Clone)/DLG/rank_up/text"));
		// a touch closes it once its opening clip has made it ready; its closing clip ends it
		GameRun.Until(() =>
		{
			EngineLoop.Tap("RankShowDLG_rankUP(Clone)");
			return EngineLoop.Find("RankShowDLG_rankUP(Clone)") == null;
		}, 5);
	}

	// a box opened from the lobby sends its first request from its opening clip's event
	static void Open(string strButton, string strBox)
	{
		GameRun.Tap("SceneArena/Button/" + strButton);
		GameRun.Until(strBox);
	}

	static void Close(string strBox)
	{
		GameRun.Tap(strBox + "/DLG/bt_close");
		GameRun.Until(() => EngineLoop.Find(strBox) == null, 2);
	}

	[Fact]
	public void MatchedRivalIsFoughtAndTheGiveUpIsReportedBack()
	{
		ToArena();
		Assert.Equal("Rook", Mesh("rank_name_1"));
		Assert.Equal("NONE", Mesh("rank_name_2"));
		Assert.Equal("25", Text("SceneArena/player_rank_info/text_rank"));

		Open("bt_battle", "ArenaMatchingBox(Clone)");
		GameRun.Until("ArenaMatchingBox(Clone)/m_listDrag/list_0/bt_fight");
		Assert.Equal("Rook", Mesh("ArenaMatchingBox(Clone)/m_listDrag/list_0/player_info/text_name"));
		Assert.Equal("+ 30", Text("ArenaMatchingBox(Clone)/m_listDrag/list_0/arena_point/text"));
		GameRun.Tap("ArenaMatchingBox(Clone)/m_listDrag/list_0/bt_fight");

		// the battle scene fights the rival; giving up ends it as a loss
		GameRun.Until(() => EngineLoop.SceneName == "SceneBattle");
		Assert.Equal("2002", GamePlay.RivalID());
		Assert.Equal(0, SceneBattle.s_ArenaBattleMode);
		GameRun.Until(() => EngineLoop.Find("SceneBattle/MenuButton/bt_giveup") != null && !SceneManage.m_bShowFadeIn, 60);
		GameRun.Tap("SceneBattle/MenuButton/bt_giveup");
		GameRun.Until("GameDialog_OK_CANCEL(Clone)/DLG/button/buttonOK");
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until("popUp_arena_defeat(Clone)/taunt_box/text_rival");
		Assert.Equal("Rook", Text("popUp_arena_defeat(Clone)/taunt_box/text_rival"));
		// a defeat shows the rival's taunt, not the player's own
		Assert.Equal("GOOD GAME!", Text("popUp_arena_defeat(Clone)/taunt_box/bubble/text_taunt"));
		GameRun.Tap("popUp_arena_defeat(Clone)/popUp_playerLV/bt_ok/bt_ok");

		GameRun.Until("RankShowDLG_rankUP(Clone)/DLG/text_rank_num");
		Assert.Equal("SceneArena", EngineLoop.SceneName);
		Assert.Null(GamePlay.m_jsRival);
		// the defeat brings the offer pop-up once the rank pop-up is closed, not over it; a buy takes
		// the tap and stops at the account's purchase lock; its close button takes the tap and ends it
		GameRun.Until(() => !SceneManage.m_bShowFadeIn && !CallService.Use().IsLoading());
		EngineLoop.Wait(0.5f);
		Assert.Null(EngineLoop.Find("offerPopup(Clone)"));
		GameRun.Until(() =>
		{
			EngineLoop.Tap("RankShowDLG_rankUP(Clone)");
			return EngineLoop.Find("RankShowDLG_rankUP(Clone)") == null;
		}, 5);
		GameRun.Until(() => EngineLoop.Find("offerPopup(Clone)/popup/popUp_offerDialog/bt_close/bt_close") != null && !SceneManage.m_bShowFadeIn);
		GameRun.Tap("offerPopup(Clone)/popup/popUp_offerDialog/offerImages_1/bt_buy");
		GameRun.Until("GameDialog(Clone)/DLG/dialog/header", 2);
		Assert.Equal("purchase_locked_warning_header", Text("GameDialog(Clone)/DLG/dialog/header"));
		GameRun.Tap("offerPopup(Clone)/popup/popUp_offerDialog/bt_close/bt_close");
		GameRun.Until(() => SceneManage.m_OfferDlg == null, 2);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void LobbyBoxesShowRankRewardHallOfFameShopAndClaimTheBonus()
	{
		ToArena();

		// the top three get their badge; the player's own rank heads the box
		Open("bt_rank", "ArenaRankBox(Clone)");
		GameRun.Until("ArenaRankBox(Clone)/m_listDrag/list_0/rank_num/1");
		Assert.Equal("Rook", Mesh("ArenaRankBox(Clone)/m_listDrag/list_0/player_info/text_name"));
		Assert.Null(EngineLoop.Find("ArenaRankBox(Clone)/m_listDrag/list_0/rank_num/r"));
		Assert.Equal("25", Text("ArenaRankBox(Clone)/DLG/player_info/text_rank"));
		// the guild tab ranks the guilds, each row its own
		GameRun.Tap("ArenaRankBox(Clone)/DLG/bt_guild");
		GameRun.Until("ArenaRankBox(Clone)/m_listDrag/list_1/rank_num/2");
		Assert.Equal("Dawn Watch", Mesh("ArenaRankBox(Clone)/m_listDrag/list_1/player_info/text_name"));
		Close("ArenaRankBox(Clone)");

		// the reward row whose ranks hold the player's is lit
		Open("bt_reward", "ArenaRewardBox(Clone)");
		GameRun.Until("ArenaRewardBox(Clone)/m_listDrag/list_0/bg/active");
		Assert.Equal("21 - 30", Text("ArenaRewardBox(Clone)/m_listDrag/list_0/text_scorepoint"));
		Assert.Equal("X 2", Text("ArenaRewardBox(Clone)/m_listDrag/list_0/item_1/num"));
		GameRun.Tap("ArenaRewardBox(Clone)/DLG/bt_guild");
		GameRun.Until("ArenaRewardBox(Clone)/m_listDrag/list_1");
		Assert.Equal("2 - 10", Text("ArenaRewardBox(Clone)/m_listDrag/list_1/text_scorepoint"));
		Close("ArenaRewardBox(Clone)");

		// the year's one season: its champion, no guild, no second season button
		Open("bt_hall_of_fame", "ArenaHallOfFrameBox(Clone)");
		GameRun.Until("ArenaHallOfFrameBox(Clone)/DLG/individualBox/rank1/icon/text_name");
		Assert.Equal("Rook", Mesh("ArenaHallOfFrameBox(Clone)/DLG/individualBox/rank1/icon/text_name"));
		Assert.Null(EngineLoop.Find("ArenaHallOfFrameBox(Clone)/DLG/guildBox/rank1"));
		Assert.Null(EngineLoop.Find("ArenaHallOfFrameBox(Clone)/DLG/seasonBox/bt_s2"));
		Close("ArenaHallOfFrameBox(Clone)");

		// the shop prices an arena item in arena points
		Open("bt_shop", "ArenaShopBox(Clone)");
		GameRun.Until("ArenaShopBox(Clone)/m_listDrag/list_1/dialog/text_header");
		Assert.Equal("GOBLIN CHARM", Text("ArenaShopBox(Clone)/m_listDrag/list_1/dialog/text_header"));
		Assert.Equal("150", Text("ArenaShopBox(Clone)/m_listDrag/list_1/dialog/text_buy_price"));
		Close("ArenaShopBox(Clone)");

		Assert.Equal("25", Text("SceneArena/arena_bonus/text_num"));
		GameRun.Tap("SceneArena/arena_bonus/bt_claim");
		GameRun.Until(() => Text("SceneArena/arena_bonus/text_num") == "0");
		// the bonus's 25 points buy a 20-point Hi-Potion
		Assert.Equal(25, GamePlay.data.Player.ArenaPoint);
		Open("bt_shop", "ArenaShopBox(Clone)/m_listDrag/list_0/dialog/shopbuy_bt_buy_0");
		GameRun.Tap("ArenaShopBox(Clone)/m_listDrag/list_0/dialog/shopbuy_bt_buy_0");
		GameRun.Until("dialog_muti_buy(Clone)/DLG/bt_yes");
		EngineLoop.Wait(1.2f);
		GameRun.Tap("dialog_muti_buy(Clone)/DLG/bt_yes");
		GameRun.Until(() => EngineLoop.Find("dialog_muti_buy(Clone)") == null, 5);
		Assert.Null(EngineLoop.Find("GameDialog(Clone)"));
		Assert.Equal(5, GamePlay.data.Player.ArenaPoint);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ChosenTauntIsSavedAndARevengeFightsTheLoggedRival()
	{
		ToArena();
		Open("bt_battle", "ArenaMatchingBox(Clone)");
		GameRun.Until("ArenaMatchingBox(Clone)/m_listDrag/list_0/bt_fight");

		GameRun.Tap("ArenaMatchingBox(Clone)/DLG/bt_message");
		GameRun.Until("TauntMessageSelectorBox(Clone)/m_listDrag/list_1");
		GameRun.Tap("TauntMessageSelectorBox(Clone)/m_listDrag/list_1");
		EngineLoop.Wait(0.5f);
		Assert.Equal(1, GamePlay.data.Player.TAUNT.OffID);
		// closing a changed choice saves it first, then the box shows it
		GameRun.Tap("TauntMessageSelectorBox(Clone)/DLG/bt_close");
		GameRun.Until(() => EngineLoop.Find("TauntMessageSelectorBox(Clone)") == null);
		Assert.Equal(GamePlay.data.Player.OffenceTaunt.ToUpper(), Text("ArenaMatchingBox(Clone)/DLG/bt_message/text_taunt"));

		// a lost defence can be avenged: the fight is a revenge of that log entry
		GameRun.Tap("ArenaMatchingBox(Clone)/DLG/bt_history");
		GameRun.Until("ArenaMatchingBox(Clone)/m_listDrag/list_0/text_status");
		Assert.Equal("arena_history_defence_fail", Text("ArenaMatchingBox(Clone)/m_listDrag/list_0/text_status"));
		GameRun.Tap("ArenaMatchingBox(Clone)/m_listDrag/list_0/bt_fight");
		GameRun.Until(() => EngineLoop.SceneName == "SceneBattle");
		Assert.Equal(1, SceneBattle.s_ArenaBattleMode);
		Assert.Equal("7", SceneBattle.s_strArenaLogId);
		Assert.Equal("2002", GamePlay.RivalID());
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ArenaTeamUnlocksAnArcaneCardAndWearsIt()
	{
		ToArena();
		GameRun.Tap("SceneArena/Button/bt_team");
		GameRun.Until("SceneArena/UI/CharacterListPageArena/TeamList/bt_arcane");
		GameRun.Tap("SceneArena/UI/CharacterListPageArena/TeamList/bt_arcane");

		// the list: "none" first, then the cards; a locked card shows what unlocks it
		GameRun.Until("arcane_list(Clone)/m_listDrag/list_1");
		GameRun.Tap("arcane_list(Clone)/m_listDrag/list_1");
		GameRun.Until("arcane_list(Clone)/arcane_info/unlock_section/bt_arcane_unlock_diamond");
		Assert.Equal("FLAME PACT", Text("arcane_list(Clone)/arcane_info/text_arcane_name"));
		Assert.Equal("X 10", Text("arcane_list(Clone)/arcane_info/unlock_section/text_diamondnum"));
		Assert.Null(EngineLoop.Find("arcane_list(Clone)/arcane_info/bt_arcane_use"));
		Assert.Equal("1 / 1", Text("arcane_list(Clone)/arcane_info/unlock_section/gain_item/materials_pos_2/text"));

		GameRun.Tap("arcane_list(Clone)/arcane_info/unlock_section/bt_arcane_unlock_diamond");
		GameRun.Until("arcane_list(Clone)/arcane_info/bt_arcane_use");
		Assert.Null(EngineLoop.Find("arcane_list(Clone)/arcane_info/unlock_section"));
		Assert.Equal(40, GamePlay.data.Player.Diamond);
		GameRun.Tap("arcane_list(Clone)/arcane_info/bt_arcane_use");

		// the team saved, the list closes and the card's set effect plays; its end wears the card
		GameRun.Until("arcane_seteffect(Clone)");
		Assert.Null(EngineLoop.Find("arcane_list(Clone)"));
		Assert.Equal("1", GamePlay.GetTeam(9).GetArcaneUse().Arcane_ID);
		GameRun.Until(() => EngineLoop.Find("arcane_seteffect(Clone)") == null, 2);
		Assert.Equal("Flame Pact", Text("SceneArena/UI/CharacterListPageArena/TeamList/teamAdvt"));
		Assert.NotNull(EngineLoop.Find("SceneArena/UI/CharacterListPageArena/TeamList/bt_arcane/frame/arcane_enable(Clone)"));
		Assert.Empty(EngineLoop.Errors);
	}
}
