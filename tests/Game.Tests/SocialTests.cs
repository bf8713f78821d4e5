using UnityEngine;
using Xunit;

// Friends, guild and chat, reached from the home screen as the player reaches them, against the
// server stand-in.
public class SocialTests
{
	// from the world map back home, where the friend, guild and chat buttons are
	static void Home()
	{
		GameRun.ToMap();
		Assert.True(EngineLoop.Send("SceneMap", "OnButtonBack"));
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS" && !SceneManage.m_bShowFadeIn);
	}

	static void Send(string strPath, string strMethod, string strArg = null) => Assert.True(EngineLoop.Send(strPath, strMethod, strArg), "nothing at " + strPath + " has " + strMethod);

	// a menu button, pressed until the screen takes it (the home's menu waits for its pop-ups)
	static void Press(string strPath, string strMethod, string strArg, Func<bool> done) => GameRun.Until(() =>
	{
		if (!SceneManage.m_bShowFadeIn && !CallService.Use(null).IsLoading() && EngineLoop.Find("GameDialog(Clone)") == null) EngineLoop.Send(strPath, strMethod, strArg);
		return done();
	});

	// a tap once the screen is idle: a frame on, no fade, no call to the server under way
	static void Tap(string strPath)
	{
		EngineLoop.Frame();
		GameRun.Until(() => !SceneManage.m_bShowFadeIn && !CallService.Use(null).IsLoading());
		GameRun.Tap(strPath);
	}

	static string Text(string strPath) => EngineLoop.Find(strPath)?.GetComponent<TypogenicText>()?.Text;

	static void ToFriends()
	{
		Home();
		Press("ScenePrepareS/main_obj/PlayerConsole", "OnBTClick", "bt_friend", () => EngineLoop.SceneName == "SceneFriend");
		GameRun.Until(() => !SceneManage.m_bShowFadeIn);
	}

	[Fact]
	public void FriendListSendsAPointAndVisitsAFriend()
	{
		ToFriends();
		GameRun.Tap("friend_dialog/DLG/page_friend/bt_friend_list");
		GameRun.Until("friend_list_box(Clone)");
		// the box's opening clip ends by asking for the list
		GameRun.Until("list_0/player_info/text_name");
		Assert.Equal("Rook Vale", EngineLoop.Find("list_0/player_info/text_name").GetComponent<TextMesh>().text);
		Assert.Equal("1/20", Text("friend_list_box(Clone)/DLG/bg/text_friendslot"));

		// a point a day: once sent, the reply turns the friend's send button off
		GameRun.Tap("list_0/bt_send");
		GameRun.Until("GameDialog(Clone)");
		Assert.Equal("SUCCESS", Text("GameDialog(Clone)/DLG/dialog/header"));
		EngineLoop.Wait(0.1f);
		Assert.False(EngineLoop.Find("list_0/bt_send").GetComponent<Collider2D>().enabled);
		GameRun.Ok("GameDialog(Clone)");

		// the friend's home opens over the friends scene, which waits hidden until it is left
		GameRun.Tap("list_0/bt_visit");
		GameRun.Until("ScenePrepareF/main_obj/PlayerConsole/playerConsole/PlayerName");
		Assert.Null(EngineLoop.Find("SceneFriend"));
		Assert.Equal("Rook Vale", EngineLoop.Find("ScenePrepareF/main_obj/PlayerConsole/playerConsole/PlayerName").GetComponent<TextMesh>().text);
		Assert.True(GamePlay.s_bVisitFriendMode);
		// the friend's own team stands there: its two heroes, from the visit's save
		GameRun.Until(() => Text("ScenePrepareF/main_obj/star_2") != null);
		EngineLoop.Wait(0.1f);
		Assert.Equal("LV. 10", Text("ScenePrepareF/main_obj/star_1"));
		Assert.NotNull(EngineLoop.Find("he003_arinblaze(Clone)"));
		Assert.Null(EngineLoop.Find("ScenePrepareF/main_obj/star_3"));
		// the friend's inventory opens over it with the belt greyed out, held off, and closes back to it
		Send("ScenePrepareF", "OnButtonClick", "bt_inven");
		GameRun.Until("SceneInventory/main_dlg/m_listDrag/item_0");
		Assert.Equal(new Color(0.6f, 0.6f, 0.6f), EngineLoop.Find("SceneInventory/belt_dlg/itm_1").GetComponent<SpriteRenderer>().color);
		Tap("SceneInventory/back_bt");
		GameRun.Until(() => EngineLoop.Find("SceneInventory") == null && EngineLoop.Find("ScenePrepareF/main_obj") != null);
		Send("ScenePrepareF", "OnButtonClick", "bt_back");
		GameRun.Until("SceneFriend");
		Assert.Null(EngineLoop.Find("ScenePrepareF"));
		Assert.False(GamePlay.s_bVisitFriendMode);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void FriendRequestsSearchAndInvitesAnswerWithTheServersWord()
	{
		ToFriends();
		// a request from another player; accepting it shows the server's word
		Tap("friend_dialog/DLG/page_friend/bt_friend_requests");
		GameRun.Until("friend_request_box(Clone)/m_listDrag/list_0/player_info/text_name");
		Assert.Equal("Ash Wren", EngineLoop.Find("friend_request_box(Clone)/m_listDrag/list_0/player_info/text_name").GetComponent<TextMesh>().text);
		Tap("friend_request_box(Clone)/m_listDrag/list_0/bt_add");
		GameRun.Until("GameDialog(Clone)/DLG/dialog/message");
		Assert.Equal("FRIEND", Text("GameDialog(Clone)/DLG/dialog/header"));
		Assert.Equal("Done.", Text("GameDialog(Clone)/DLG/dialog/message"));
		GameRun.Ok("GameDialog(Clone)");
		Tap("friend_request_box(Clone)/DLG/bt_close");
		GameRun.Until(() => EngineLoop.Find("friend_request_box(Clone)") == null, 2);

		// the search shows the player's own id and sends the one typed first, before the code
		// looked its field up; its buttons are off while the answer (naming that id) is up
		Tap("friend_dialog/DLG/page_friend/bt_find_friend");
		GameRun.Until("friend_search_dialog(Clone)/DLG/text_id");
		Assert.Equal("A1001", Text("friend_search_dialog(Clone)/DLG/text_id"));
		Assert.True(EngineLoop.Type("friend_search_dialog(Clone)/DLG/InputField", "A2002"));
		Send("friend_search_dialog(Clone)", "ClickSearch");
		GameRun.Until("GameDialog(Clone)/DLG/dialog/message");
		Assert.Equal("A2002", Text("GameDialog(Clone)/DLG/dialog/header"));
		EngineLoop.Wait(0.1f);
		Assert.False(EngineLoop.Find("friend_search_dialog(Clone)/DLG/Button").GetComponent<UnityEngine.UI.Button>().enabled);
		GameRun.Ok("GameDialog(Clone)");
		EngineLoop.Wait(0.1f);
		Assert.True(EngineLoop.Find("friend_search_dialog(Clone)/DLG/Button").GetComponent<UnityEngine.UI.Button>().enabled);
		Send("friend_search_dialog(Clone)", "ClickClose");
		GameRun.Until(() => EngineLoop.Find("friend_search_dialog(Clone)") == null, 2);

		// a ranked player to invite; the reward tab is drawn from the same reply
		Tap("friend_dialog/DLG/page_friend/bt_friend_invite");
		GameRun.Until("friend_invite_box(Clone)/m_listDrag/list_0/player_info/text_name");
		Assert.Equal("KEL MOSS", EngineLoop.Find("friend_invite_box(Clone)/m_listDrag/list_0/player_info/text_name").GetComponent<TextMesh>().text);
		Tap("friend_invite_box(Clone)/m_listDrag/list_0/bt_invite");
		GameRun.Until("GameDialog(Clone)/DLG/dialog/message");
		GameRun.Ok("GameDialog(Clone)");
		Tap("friend_invite_box(Clone)/DLG/menu/bt_invite");
		GameRun.Until("friend_invite_box(Clone)/DLG/bg_invite/list/list_0/text_num");
		Assert.Equal("X 10", Text("friend_invite_box(Clone)/DLG/bg_invite/list/list_0/text_num"));
		Assert.False(CallService.Use(null).IsLoading());
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ChatJoinsTheFirstRoomAndShowsWhatIsSaid()
	{
		GameRun.ToMap();
		GameRun.Until(() => !SceneManage.m_bShowFadeIn);
		GameRun.Tap("SceneMap/PlayerConsole/bt_chat");
		// log-in, the room list, the first room joined and its welcome (the home's chat bar joined it)
		GameRun.Until(() => socketmanager.getLatedMsg()?.text == "Welcome to the chat room" && EngineLoop.Find("ChatBox/DLG/InputField") != null);
		Assert.True(EngineLoop.Type("ChatBox/DLG/InputField", "hello there"));
		Assert.Equal("", EngineLoop.Find("ChatBox/DLG/InputField").GetComponent<UnityEngine.UI.InputField>().text);
		// the room hands the line back to everyone in it, the sayer too; the list scrolls to it
		GameRun.Until(() => EngineLoop.Dump("ChatBox/DLG/Scroll View").Contains("[Mira Stone]</color> : hello there\""));
		Assert.Equal("hello there", socketmanager.getLatedMsg().text);

		// a sayer's name opens the player's card; on the player's own, request and visit are off
		string strRow = "";
		foreach (Transform row in EngineLoop.Find("ChatBox/DLG/Scroll View/Viewport/Content").transform)
			if (row.gameObject.activeSelf && row.Find("TextTalk").GetComponent<UnityEngine.UI.Text>().text.EndsWith("hello there")) strRow = row.name;
		Tap("ChatBox/DLG/Scroll View/Viewport/Content/" + strRow + "/name");
		GameRun.Until("ChatBox/DLG/feed_show/dlg_feed_player/DLG/text_player_name");
		Assert.Equal("Mira Stone", EngineLoop.Find("ChatBox/DLG/feed_show/dlg_feed_player/DLG/text_player_name").GetComponent<TextMesh>().text);
		Assert.Null(EngineLoop.Find("ChatBox/DLG/feed_show/dlg_feed_heroes"));
		EngineLoop.Wait(0.1f);
		Assert.False(EngineLoop.Find("ChatBox/DLG/feed_show/dlg_feed_player/DLG/bt_request").GetComponent<Collider2D>().enabled);
		Assert.False(EngineLoop.Find("ChatBox/DLG/feed_show/dlg_feed_player/DLG/bt_visit").GetComponent<Collider2D>().enabled);
		Tap("ChatBox/DLG/feed_show/dlg_feed_player/DLG/bt_close");
		GameRun.Until(() => EngineLoop.Find("ChatBox/DLG/feed_show") == null);

		// two lines more: a drag down shows the first line, a drag back up the last
		Assert.True(EngineLoop.Type("ChatBox/DLG/InputField", "second"));
		GameRun.Until(() => socketmanager.getLatedMsg().text == "second");
		Assert.True(EngineLoop.Type("ChatBox/DLG/InputField", "third"));
		GameRun.Until(() => EngineLoop.Dump("ChatBox/DLG/Scroll View").Contains(" : third\""));
		Assert.True(EngineLoop.Drag("ChatBox/DLG/Scroll View/Viewport/Content", new Vector2(0, -300)));
		EngineLoop.Frame();
		Assert.Contains("[Welcome to the chat room]", EngineLoop.Dump("ChatBox/DLG/Scroll View"));
		Assert.True(EngineLoop.Drag("ChatBox/DLG/Scroll View/Viewport/Content", new Vector2(0, 300)));
		EngineLoop.Frame();
		Assert.Contains(" : third\"", EngineLoop.Dump("ChatBox/DLG/Scroll View"));

		GameRun.Tap("ChatBox/DLG/bt_close");
		GameRun.Until(() => EngineLoop.Find("ChatBox") == null);

		// the next launch, the saved player, has an id of its own; the chat, still connected in this
		// run, lists what the new player said: from home, that card takes a friend request and a
		// visit, which shows the new player's home
		GameRun.LogInAgain();
		const string Card = "ScenePrepareS/main_obj/ChatBox/DLG/feed_show/dlg_feed_player/DLG/";
		Tap("ScenePrepareS/main_obj/PlayerConsole/bt_chat");
		GameRun.Until("ScenePrepareS/main_obj/ChatBox/DLG/Scroll View/Viewport/Content/1");
		Assert.True(EngineLoop.Drag("ScenePrepareS/main_obj/ChatBox/DLG/Scroll View/Viewport/Content", new Vector2(0, 300)));
		EngineLoop.Frame();
		foreach (Transform row in EngineLoop.Find("ScenePrepareS/main_obj/ChatBox/DLG/Scroll View/Viewport/Content").transform)
			if (row.gameObject.activeSelf && row.Find("TextTalk").GetComponent<UnityEngine.UI.Text>().text.EndsWith(" : third")) strRow = row.name;
		Tap("ScenePrepareS/main_obj/ChatBox/DLG/Scroll View/Viewport/Content/" + strRow + "/name");
		GameRun.Until(Card + "text_player_name");
		Assert.Equal("Mira Stone", EngineLoop.Find(Card + "text_player_name").GetComponent<TextMesh>().text);
		Tap(Card + "bt_request");
		GameRun.Until("GameDialog(Clone)/DLG/dialog/message");
		Assert.Equal("FRIEND", Text("GameDialog(Clone)/DLG/dialog/header"));
		GameRun.Ok("GameDialog(Clone)");
		Tap(Card + "bt_visit");
		GameRun.Until("ScenePrepareF/main_obj/PlayerConsole/playerConsole/PlayerName");
		Assert.Equal("Mira Stone", EngineLoop.Find("ScenePrepareF/main_obj/PlayerConsole/playerConsole/PlayerName").GetComponent<TextMesh>().text);
		// the visit holds the new player's own save: its team of three at level 1
		GameRun.Until(() => Text("ScenePrepareF/main_obj/star_3") != null);
		Assert.Equal("LV. 1", Text("ScenePrepareF/main_obj/star_1"));
		Assert.Empty(EngineLoop.Errors);
	}

	const string NotJoined = "SceneGuild/GuildLandingSelector/dialog_guild_not_join";
	const string Joined = "SceneGuild/GuildLandingSelector/dialog_guild_joined";

	// the saved player has passed map 10, which opens the guild from the friends scene's guild
	// tab; the server says which landing to show
	static void ToGuild()
	{
		GameRun.HomeAsSavedPlayer();
		Press("ScenePrepareS/main_obj/PlayerConsole", "OnBTClick", "bt_friend", () => EngineLoop.SceneName == "SceneFriend");
		Tap("friend_dialog/DLG/bt_guild_page");
		GameRun.Until(() => EngineLoop.SceneName == "SceneGuild");
		GameRun.Until(() => !SceneManage.m_bShowFadeIn && EngineLoop.Find(NotJoined + "/dlg_join_guild/request_sent") != null);
	}

	// a guild made from the create page, whose reply says the player leads it
	static void CreateGuild()
	{
		Tap(NotJoined + "/bottom_bar/bt_create");
		GameRun.Until(NotJoined + "/dlg_create/input_field/Dialog/input_FieldGuildName");
		Assert.True(EngineLoop.Type(NotJoined + "/dlg_create/input_field/Dialog/input_FieldGuildName", "Iron Oath"));
		Assert.True(EngineLoop.Type(NotJoined + "/dlg_create/input_field/Dialog/input_FieldIntroduction", "We hold the pass"));
		Tap(NotJoined + "/dlg_create/bt_pay_create");
		GameRun.Until(() => EngineLoop.SceneName == "SceneGuild" && EngineLoop.Find(Joined) != null);
		GameRun.Until(() => !SceneManage.m_bShowFadeIn && EngineLoop.Find(Joined + "/dlg_guild_info/text_guild_name")?.GetComponent<TextMesh>().text == "Iron Oath");
	}

	[Fact]
	public void GuildIsCreatedShownAndDisbanded()
	{
		ToGuild();
		CreateGuild();
		Assert.Equal("We hold the pass", EngineLoop.Find(Joined + "/dlg_guild_info/input_field/Dialog/input_FieldIntroduction").GetComponent<UnityEngine.UI.InputField>().text);
		Assert.Equal("1 / 20", Text(Joined + "/dlg_guild_info/capacity_box/text_capacity"));
		Assert.Equal(1, GamePlay.data.Player.MyGuildId);
		// the leader's leave button disbands
		Assert.Equal("GUILD_INFO_DISBAND_BT", Text(Joined + "/dlg_guild_info/bt_leave/text"));
		// a changed introduction offers its save, which sends it
		Assert.True(EngineLoop.Type(Joined + "/dlg_guild_info/input_field/Dialog/input_FieldIntroduction", "We hold the river too"));
		GameRun.Until(Joined + "/dlg_guild_info/bt_save_message");
		Assert.NotNull(EngineLoop.Find(Joined + "/dlg_guild_info/bt_cancel_message"));
		Tap(Joined + "/dlg_guild_info/bt_save_message");
		GameRun.Until(() => EngineLoop.Find(Joined + "/dlg_guild_info/bt_save_message") == null && !CallService.Use(null).IsLoading());

		Tap(Joined + "/dlg_guild_info/bt_leave");
		GameRun.Until("GameDialog_OK_CANCEL(Clone)/DLG/button/buttonOK");
		Assert.Equal("disband_guild_header", Text("GameDialog_OK_CANCEL(Clone)/DLG/dialog/header"));
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until(() => EngineLoop.Find(NotJoined) != null && EngineLoop.Find(Joined) == null);
		Assert.Equal(0, GamePlay.data.Player.MyGuildId);
		// the landing offers the open guilds again
		GameRun.Until(NotJoined + "/dlg_join_guild/m_listDrag/guildjoin_1/dialog/text_guild_name");
		Assert.Equal("Dawn Watch", EngineLoop.Find(NotJoined + "/dlg_join_guild/m_listDrag/guildjoin_0/dialog/text_guild_name").GetComponent<TextMesh>().text);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void GuildLeaderManagesMembersAndRequests()
	{
		ToGuild();
		CreateGuild();
		Tap(Joined + "/bottom_bar/bt_member");
		string strMembers = Joined + "/dlg_guild_member/m_listDrag/";
		// a plain member's row offers the leader expel and rank; expelled, only the leader is left,
		// whose own row offers nothing
		GameRun.Until(strMembers + "guildMemberManage_1/player_info/text_name");
		Assert.Equal("Rook Vale", EngineLoop.Find(strMembers + "guildMemberManage_1/player_info/text_name").GetComponent<TextMesh>().text);
		// made vice leader, the member is listed with the new rank, the leader still above
		Tap(strMembers + "guildMemberManage_1/bt_change_rank");
		GameRun.Until("GameDialog_OK_CANCEL_check_box(Clone)/DLG/CheckBoxGroup/check_box_2");
		Tap("GameDialog_OK_CANCEL_check_box(Clone)/DLG/CheckBoxGroup/check_box_2");
		GameRun.Ok("GameDialog_OK_CANCEL_check_box(Clone)");
		GameRun.Until(() => Text(strMembers + "guildMemberManage_1/guild_rank_title/text") == "guild_rank_vice_leader");
		Assert.Equal("guild_rank_leader", Text(strMembers + "guildMemberManage_0/guild_rank_title/text"));
		Tap(strMembers + "guildMemberManage_1/bt_del");
		GameRun.Until("GameDialog_OK_CANCEL(Clone)/DLG/button/buttonOK");
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until(() => EngineLoop.Find(strMembers + "guildMemberManage_1") == null);
		Assert.Equal("Mira Stone", EngineLoop.Find(strMembers + "guildMemberManage_0/player_info/text_name").GetComponent<TextMesh>().text);
		Assert.Null(EngineLoop.Find(strMembers + "guildMemberManage_0/bt_del"));
		Assert.Null(EngineLoop.Find(strMembers + "guildMemberManage_1"));

		// one player asks to join; accepting empties the list and the count the home's badge shows
		Tap(Joined + "/bottom_bar/bt_request");
		GameRun.Until(Joined + "/dlg_guild_request/m_listDrag/list_0/bt_add");
		Assert.Equal(1, GuildJoinedDialog.m_nNumberGuildRequest);
		Tap(Joined + "/dlg_guild_request/m_listDrag/list_0/bt_add");
		GameRun.Until(() => GuildJoinedDialog.m_nNumberGuildRequest == 0);
		Assert.Null(EngineLoop.Find(Joined + "/dlg_guild_request/m_listDrag/list_0"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void GuildListOffersOpenGuildsAndFindsThemByName()
	{
		ToGuild();
		string strList = NotJoined + "/dlg_join_guild/m_listDrag/";
		string strSearch = NotJoined + "/dlg_join_guild/input_field/Dialog/input_FieldSearch";
		// a full guild takes no request
		GameRun.Until(strList + "guildjoin_1/dialog/text_guild_name");
		Assert.Equal("Full Moon", EngineLoop.Find(strList + "guildjoin_1/dialog/text_guild_name").GetComponent<TextMesh>().text);
		Assert.Null(EngineLoop.Find(strList + "guildjoin_1/dialog/bt_join"));

		// a search takes two to twelve letters
		Assert.True(EngineLoop.Type(strSearch, "D"));
		Tap(NotJoined + "/dlg_join_guild/bt_search");
		GameRun.Until("GameDialog(Clone)/DLG/dialog/header");
		Assert.Equal("guild_name_error_header", Text("GameDialog(Clone)/DLG/dialog/header"));
		GameRun.Ok("GameDialog(Clone)");
		Assert.True(EngineLoop.Type(strSearch, "Dawn"));
		Tap(NotJoined + "/dlg_join_guild/bt_search");
		GameRun.Until(() => EngineLoop.Find(strList + "guildjoin_1") == null && EngineLoop.Find(strList + "guildjoin_0/dialog/bt_join") != null);
		Assert.Equal("Dawn Watch", EngineLoop.Find(strList + "guildjoin_0/dialog/text_guild_name").GetComponent<TextMesh>().text);
		Assert.Equal("", EngineLoop.Find(strSearch).GetComponent<UnityEngine.UI.InputField>().text);

		// asking to join: the reply's list is drawn at once
		Tap(strList + "guildjoin_0/dialog/bt_join");
		GameRun.Until(strList + "guildjoin_1");
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void GuildCheckInQuestsAndShopFollowTheGuildsDayAndLevel()
	{
		ToGuild();
		CreateGuild();
		// the day's check-in gives its reward, then waits a day
		Tap(Joined + "/dlg_guild_info/bt_check_in");
		GameRun.Until("itemDisplayEffect(Clone)/item_detail/item_sprite/text_num");
		Assert.Equal("X 100", Text("itemDisplayEffect(Clone)/item_detail/item_sprite/text_num"));
		EngineLoop.Wait(0.1f);
		Assert.False(EngineLoop.Find(Joined + "/dlg_guild_info/bt_check_in").GetComponent<Collider2D>().enabled);
		Assert.Equal(86400, GamePlay.data.Player.MyGuildCheckinTime);

		// a daily quest under way has no claim; a finished weekly one has
		Tap(Joined + "/bottom_bar/bt_quest");
		string strQuest = Joined + "/dlg_guild_quest/m_listDrag/guildQuest_0/";
		GameRun.Until(() => Text(strQuest + "text_name") == "Check in");
		Assert.Null(EngineLoop.Find(strQuest + "bt_accept"));
		Tap(Joined + "/dlg_guild_quest/bottom_bar/bt_guild_weekly");
		GameRun.Until(() => Text(strQuest + "text_name") == "Hunt goblins");
		Assert.NotNull(EngineLoop.Find(strQuest + "bt_accept"));

		// the banner waits for a higher guild level
		Tap(Joined + "/bottom_bar/bt_shop");
		string strBanner = Joined + "/dlg_guild_shop/m_listDrag/list_1/dialog/";
		GameRun.Until(() => Text(strBanner + "text_header") == "GUILD BANNER");
		Assert.NotNull(EngineLoop.Find(strBanner + "need_unlock"));
		Assert.Null(EngineLoop.Find(strBanner + "bt_buy"));
		// the elixir is bought with the player's guild points
		Assert.Equal(100, GamePlay.data.Player.MyGuildPoint);
		Tap(Joined + "/dlg_guild_shop/m_listDrag/list_0/dialog/shopbuy_bt_buy_0");
		GameRun.Until("dialog_muti_buy(Clone)/DLG/bt_yes");
		EngineLoop.Wait(1.2f);
		Tap("dialog_muti_buy(Clone)/DLG/bt_yes");
		GameRun.Until(() => GamePlay.data.Player.GetNumItem("6001") == 1);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void GuildUpgradeTakesPointsAndMaterialsAndUnlocksABuffSlot()
	{
		ToGuild();
		CreateGuild();
		Tap(Joined + "/dlg_guild_info/bt_upgrade");
		const string Dlg = "dialog_guild_upgrade(Clone)/DLG/";
		const string Slots = Dlg + "dialog_buff/buffSlot/";
		// the slots are drawn once the icons' bundle is in
		GameRun.Until(() => Text(Slots + "BuffSlotBtGroup/bt_buffSlot_2/text_bonus_name") == "guild_buff_unlock_lv");
		// a level 1 guild has its first buff slot; the upgrade has its points and iron ore
		Assert.Null(EngineLoop.Find(Slots + "buffSlotLock/buff_lock1"));
		Assert.NotNull(EngineLoop.Find(Slots + "buffSlotLock/buff_lock2"));
		Assert.Equal("1,000 / 1,000", Text(Dlg + "upgrade_info/lv_up_guild/text_guild_point"));
		Assert.Equal("5/5", Text(Dlg + "upgrade_info/upgrade_mat/img_mat_1/text_num"));

		// attack in the first slot, kept by the save
		Tap(Slots + "BuffSlotBtGroup/bt_buffSlot_1");
		GameRun.Until(Dlg + "dialog_buff/dialog_change_buff/buff_type/bt_buffSlot_1/text_bonus_name");
		Tap(Dlg + "dialog_buff/dialog_change_buff/buff_type/bt_buffSlot_1");
		GameRun.Until(() => Text(Slots + "BuffSlotBtGroup/bt_buffSlot_1/text_bonus_name") == "guild_buff_status_atk");
		Tap(Dlg + "dialog_buff/dialog_change_buff/bt_close");
		GameRun.Until(() => !CallService.Use(null).IsLoading() && EngineLoop.Find(Dlg + "dialog_buff/dialog_change_buff") == null);
		EngineLoop.Wait(0.2f);
		Assert.Equal("guild_buff_status_atk", Text(Slots + "BuffSlotBtGroup/bt_buffSlot_1/text_bonus_name"));

		// level 2 opens the second slot
		Tap(Dlg + "upgrade_info/bt_upgrade");
		GameRun.Until(() => EngineLoop.Find(Slots + "buffSlotLock/buff_lock2") == null);
		Assert.NotNull(EngineLoop.Find(Slots + "buffSlotLock/buff_lock3"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void GuildChatKeepsTheGuildsLinesApart()
	{
		ToGuild();
		CreateGuild();
		Tap(Joined + "/bt_back");
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS" && !SceneManage.m_bShowFadeIn);
		// the chat bar joins a member to the public room and the guild's, each with its welcome
		GameRun.Until(() => socketmanager.getLatedGuildMsg()?.text == "Welcome to the Guild chat");
		Assert.Equal("Welcome to the chat room", socketmanager.getLatedMsg().text);
		Tap("ScenePrepareS/main_obj/PlayerConsole/bt_chat");
		GameRun.Until("ChatBox/DLG/Scroll View/Viewport/Content/1");
		Tap("ChatBox/DLG/bottom_bar/bt_tab_guild");
		GameRun.Until(() => ChatBox.s_nRoomTypeMode == 1);
		Assert.True(EngineLoop.Type("ChatBox/DLG/InputField", "to arms"));
		GameRun.Until(() => EngineLoop.Dump("ChatBox/DLG/Scroll View").Contains("(Guild)</color> : to arms\""));
		Assert.DoesNotContain(socketmanager.getListMsg(), m => m.text == "to arms");
		Assert.EndsWith(" : to arms", EngineLoop.Find("ScenePrepareS/main_obj/PlayerConsole/bt_chat/TextTalk").GetComponent<UnityEngine.UI.Text>().text);
		// back on the public tab, the list shows the public room's welcome, the bar its last line again
		Tap("ChatBox/DLG/bottom_bar/bt_tab_normal");
		GameRun.Until(() => ChatBox.s_nRoomTypeMode == 0);
		Assert.Contains("[Welcome to the chat room]</color>\"", EngineLoop.Dump("ChatBox/DLG/Scroll View/Viewport/Content"));
		Assert.EndsWith("[Welcome to the chat room]</color>", EngineLoop.Find("ScenePrepareS/main_obj/PlayerConsole/bt_chat/TextTalk").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Empty(EngineLoop.Errors);
	}
}
