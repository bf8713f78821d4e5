using UnityEngine;
using Xunit;

// Daily rewards, quests and level-up rewards, at the home through the game's own code against the
// server stand-in: the day's bonus, the lucky spin, the gift box, the check-in calendar; the quest
// list's claim, the level-up and quest-complete pop-ups it brings and the level-up bonus; chests.
public class RewardTests
{
	static string Text(string strPath) => EngineLoop.Find(strPath).GetComponent<TypogenicText>().Text;

	[Fact]
	public void FirstLogInOfTheDayBringsTheBonusThenAWishTheGiftsAndTheCalendar()
	{
		GameRun.ToHome();
		GameRun.Until("DailyBonus(Clone)/bt_yes");
		Assert.Equal("POTION", Text("DailyBonus(Clone)/item_detail/text_name"));
		Assert.Equal("X 2", Text("DailyBonus(Clone)/item_detail/text_num"));
		GameRun.Tap("DailyBonus(Clone)/bt_yes");
		GameRun.CloseBundle();

		// a wish spins the reel to the server's reward, shown as the day's bonus is
		GameRun.Until(() =>
		{
			EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_wishing");
			return EngineLoop.Find("lucky_spin_dialog(Clone)") != null;
		});
		GameRun.Until("lucky_spin_dialog(Clone)/DLG/bg_2/item_show/icon_lucky_spin_12/text_num");
		Assert.Equal("X 1200", Text("lucky_spin_dialog(Clone)/DLG/bg_2/item_show/icon_lucky_spin_12/text_num"));
		GameRun.Tap("lucky_spin_dialog(Clone)/DLG/bt_wish");
		GameRun.Until("SpinRewardShow(Clone)/bt_yes");
		Assert.Equal("X 100", Text("SpinRewardShow(Clone)/item_detail/text_num"));
		GameRun.Tap("SpinRewardShow(Clone)/bt_yes");
		GameRun.Tap("lucky_spin_dialog(Clone)/DLG/bt_wish_close");

		// the gift box fetches its gifts once open; taking them all shows what they held
		GameRun.Until(() =>
		{
			EngineLoop.Send("ScenePrepareS/main_obj/PlayerConsole", "OnBTClick", "bt_gift");
			return EngineLoop.Find("GiftBox(Clone)") != null;
		});
		GameRun.Until("GiftBox(Clone)/DLG/list/list_0/text_num");
		Assert.Equal("X 500", Text("GiftBox(Clone)/DLG/list/list_0/text_num"));
		GameRun.Tap("GiftBox(Clone)/DLG/bt_get_all");
		GameRun.Until("GiftAllItemShow(Clone)/DLG/item_icon_0/text_num");
		Assert.Equal("X 500", Text("GiftAllItemShow(Clone)/DLG/item_icon_0/text_num"));
		Assert.Null(EngineLoop.Find("GiftBox(Clone)/DLG/list/list_0"));
		GameRun.Tap("GiftBox(Clone)/DLG/bt_close");
		GameRun.Until(() => EngineLoop.Find("GiftBox(Clone)") == null, 2);
		// the gifts' 500 gold came (on the saved 5,000), not a quest's claim
		Assert.Equal(5500, GamePlay.data.Player.Gold);

		// the check-in calendar again: today, day 1, is taken
		GameRun.Until(() =>
		{
			EngineLoop.Send("ScenePrepareS/main_obj/PlayerConsole", "OnBTClick", "bt_checkin");
			return EngineLoop.Find("LogInEvent(Clone)/DLG/list/LogInEventIcon(Clone)/text_clear") != null;
		});
		Assert.Equal("DAILY_LOGIN_CLEAR", Text("LogInEvent(Clone)/DLG/list/LogInEventIcon(Clone)/text_clear"));
		Assert.Equal("1000", Text("LogInEvent(Clone)/DLG/list/LogInEventIcon(Clone)/text_num"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ClaimedQuestPaysThenTheLevelUpAndTheFinishedQuestAreShown()
	{
		GameRun.Home();
		GameRun.Until(() =>
		{
			EngineLoop.Send("ScenePrepareS/main_obj/PlayerConsole", "OnBTClick", "bt_quest");
			return EngineLoop.Find("AchievementBox(Clone)") != null;
		});
		GameRun.Until("AchievementBox(Clone)/list/AchievementBar(Clone)/bt_accept");
		Assert.Equal("Win a battle", Text("AchievementBox(Clone)/list/AchievementBar(Clone)/text_name"));
		GameRun.Tap("AchievementBox(Clone)/list/AchievementBar(Clone)/bt_accept");
		// the row turns received and the reward is shown
		GameRun.Until("itemDisplayEffect(Clone)/item_detail/bt_yes");
		Assert.Equal("X 300", Text("itemDisplayEffect(Clone)/item_detail/item_sprite/text_num"));
		Assert.NotNull(EngineLoop.Find("AchievementBox(Clone)/list/AchievementBar(Clone)/text_recieved"));
		GameRun.Tap("itemDisplayEffect(Clone)/item_detail/bt_yes");
		// the other tabs list what they listed before the claim
		GameRun.Tap("AchievementBox(Clone)/bt_quest");
		GameRun.Until(() => EngineLoop.Find("AchievementBox(Clone)/list/AchievementBar(Clone)/bt_shortcut") != null);
		Assert.Equal("Clear chapter 10", Text("AchievementBox(Clone)/list/AchievementBar(Clone)/text_name"));
		GameRun.Tap("AchievementBox(Clone)/bt_close");

		// the claim raised the player to level 2: its pop-up, then the bonus dialog
		GameRun.Until("popUp_player(Clone)/popup/popUp_playerLV/icon/text_lv");
		Assert.Equal("2", Text("popUp_player(Clone)/popup/popUp_playerLV/icon/text_lv"));
		Assert.Equal("Mira Stone", Text("popUp_player(Clone)/popup/popUp_playerLV/icon/text_"));
		GameRun.Tap("popUp_player(Clone)/popup/popUp_playerLV/bt_ok/bt_ok");
		GameRun.Until("GameDialogPlayerLevelUp(Clone)");
		GameRun.Until("GameDialogPlayerLevelUp(Clone)/DLG/dialog/attribute_value/1");
		Assert.Equal("50", Text("GameDialogPlayerLevelUp(Clone)/DLG/dialog/attribute_value/1"));
		Assert.Equal("55", Text("GameDialogPlayerLevelUp(Clone)/DLG/dialog/attribute_next_value/1"));
		GameRun.Ok("GameDialogPlayerLevelUp(Clone)");

		// the claim's save has Arin at his level cap, a level above the sign-up's: his pop-up
		GameRun.Until(() => EngineLoop.Find("popUp_herolevelmax(Clone)/popup/popUp_herolevelmax/icon/text_") != null && !CallService.Use().IsLoading());
		Assert.Equal("Arin", Text("popUp_herolevelmax(Clone)/popup/popUp_herolevelmax/icon/text_"));
		GameRun.Tap("popUp_herolevelmax(Clone)/popup/popUp_herolevelmax/bt_ok/bt_ok");

		// then the quest it finished; closing it tells the server the last one was seen
		GameRun.Until("popUp_quest(Clone)/popup/popUp_quest/icon/text_questname");
		Assert.Equal("Win a battle", Text("popUp_quest(Clone)/popup/popUp_quest/icon/text_questname"));
		GameRun.Tap("popUp_quest(Clone)/popup/popUp_quest/bt_ok/bt_ok");
		GameRun.Until(() => EngineLoop.Find("popUp_quest(Clone)") == null);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void OpeningAStackOfChestsShowsWhatTheyHeldAndAWishShowsItsReward()
	{
		GameRun.HomeAsSavedPlayer();
		GameRun.Until(() =>
		{
			if (!SceneManage.m_bShowFadeIn && EngineLoop.Find("ScenePrepareS") != null) EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_inven");
			return EngineLoop.Find("SceneInventory/main_dlg/m_listDrag/item_1/Icon") != null;
		});
		GameRun.Tap("SceneInventory/main_dlg/m_listDrag/item_1/Icon");
		GameRun.Until(() => Text("item_detail/text_header") == "WOODEN CHEST");
		GameRun.Tap("item_detail/bt_open");
		GameRun.Until("OpenAllChestShow(Clone)/DLG/item_icon_0/text_name");
		Assert.Equal("POTION", Text("OpenAllChestShow(Clone)/DLG/item_icon_0/text_name"));
		Assert.Equal("X 1", Text("OpenAllChestShow(Clone)/DLG/item_icon_0/text_num"));
		Assert.DoesNotContain(GamePlay.data.Player.GetAllItemSlot(), i => i.ITEM.Name == "Wooden Chest");

		// the saved player's wish: no day's bonus at this log-in, the reward is shown all the same
		GameRun.Close("OpenAllChestShow(Clone)", "DLG/bt_next");
		GameRun.Tap("SceneInventory/back_bt");
		GameRun.Until(() =>
		{
			if (!SceneManage.m_bShowFadeIn && EngineLoop.Find("ScenePrepareS") != null) EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_wishing");
			return EngineLoop.Find("lucky_spin_dialog(Clone)/DLG/bt_wish") != null;
		});
		// the button takes no tap while a fade runs or a call to the server is in flight (HudInput)
		GameRun.Until(() => !SceneManage.m_bShowFadeIn && !CallService.Use(null).IsLoading());
		GameRun.Tap("lucky_spin_dialog(Clone)/DLG/bt_wish");
		GameRun.Until("SpinRewardShow(Clone)/bt_yes");
		Assert.Equal(5100, GamePlay.data.Player.Gold);
		Assert.Empty(EngineLoop.Errors);
	}
}
