using UnityEngine;
using Xunit;

// The inventory (details, sell, enhance), crafting and its queue, and the summon, each reached from
// the saved player's home as the player reaches it, against the server stand-in.
public class InventoryTests
{
	static string Text(string strPath) => EngineLoop.Find(strPath).GetComponent<TypogenicText>().Text;

	// the home's menu button, once the home has faded in, until what it opens is there
	static void Press(string strButton, string strOpened)
	{
		GameRun.Until(() =>
		{
			if (!SceneManage.m_bShowFadeIn && EngineLoop.Find("ScenePrepareS") != null) EngineLoop.Send("ScenePrepareS", "OnButtonClick", strButton);
			return EngineLoop.Find(strOpened) != null;
		});
	}

	// the inventory over the home, on the equipment tab with the sword picked
	static void ToSword()
	{
		GameRun.HomeAsSavedPlayer();
		Press("bt_inven", "SceneInventory/main_dlg/m_listDrag/item_0");
		Assert.Null(EngineLoop.Find("ScenePrepareS"));
		Assert.Equal("X 3", Text("m_listDrag/item_0/text"));
		GameRun.Tap("main_bt/bt_equipment");
		GameRun.Until("main_dlg/bt_multi_sell");
		GameRun.Tap("m_listDrag/item_0/Icon");
		GameRun.Until(() => Text("item_detail/text_header") == "BRONZE SWORD");
	}

	[Fact]
	public void SellingTheSwordTakesItOutAndBackGoesHome()
	{
		ToSword();
		Assert.Equal("+15\n+5\n", Text("item_detail/text_detail_value"));
		Assert.Equal("60", Text("item_detail/text_sell_price"));

		GameRun.Tap("item_detail/bt_sell");
		GameRun.Until("dialog_muti_sell(Clone)/DLG/bt_yes");
		Assert.Equal("BRONZE SWORD", Text("dialog_muti_sell(Clone)/DLG/text_header"));
		// the open dialog holds the tabs still
		GameRun.Tap("main_bt/bt_usable");
		Assert.NotNull(EngineLoop.Find("main_dlg/bt_multi_sell"));
		GameRun.Tap("dialog_muti_sell(Clone)/DLG/bt_yes");
		GameRun.Until(() => EngineLoop.Find("m_listDrag/item_0") == null);
		Assert.Equal(5060, GamePlay.data.Player.Gold);
		Assert.Equal("", Text("item_detail/text_header"));
		GameRun.Until(() => EngineLoop.Find("dialog_muti_sell(Clone)") == null, 2);

		// the belt did not change, so leaving sends nothing and the home comes back at once
		GameRun.Tap("SceneInventory/back_bt");
		GameRun.Until("ScenePrepareS");
		Assert.Null(EngineLoop.Find("SceneInventory"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ASortPickedBeforeAnyTabSortsTheUsableListItOpensOn()
	{
		GameRun.HomeAsSavedPlayer();
		Press("bt_inven", "SceneInventory/main_dlg/m_listDrag/item_0");
		GameRun.Tap("main_dlg/bt_sort");
		GameRun.Until("sort_list_usable_material/sort_list_RANK");
		GameRun.Tap("sort_list_usable_material/sort_list_RANK");
		GameRun.Until(() => EngineLoop.Find("main_dlg/sort_list_usable_material") == null);
		Assert.Equal("X 3", Text("m_listDrag/item_0/text"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void EnhancingShowsTheNewLevelAndTheDetailTakesIt()
	{
		ToSword();
		GameRun.Until("item_detail/bt_enhance");
		GameRun.Tap("item_detail/bt_enhance");
		GameRun.Until("inventory_enhance(Clone)/enhance_set/bt_enhance1");
		// no stone held: each shows none of the one it takes; the first one's range is shown
		Assert.Equal("0/1", Text("enchant_mat/img_mat_1/text_num"));
		Assert.Equal("(16 - 18)\n\n", Text("inventory_enhance(Clone)/text_detail_next_value"));

		GameRun.Tap("inventory_enhance(Clone)/enhance_set/bt_enhance1");
		GameRun.Until("Enhance_result(Clone)/DLG");
		// the stat rows, looked up by their shown names: the attack before and after
		Assert.Equal("ATK\nACC\n", Text("Enhance_result(Clone)/DLG/upgrade_detail/text_detail_header"));
		Assert.Equal("+15\n+5\n", Text("Enhance_result(Clone)/DLG/upgrade_detail/text_detail_value"));
		Assert.Equal("+16\n\n", Text("Enhance_result(Clone)/DLG/upgrade_detail/text_detail_next_value"));
		GameRun.Until(() => Text("Enhance_result(Clone)/DLG/img_pic/text_rank") == "+1");
		GameRun.Tap("Enhance_result(Clone)/DLG");
		GameRun.Until(() => EngineLoop.Find("Enhance_result(Clone)") == null);
		Assert.Equal("+1", Text("inventory_enhance(Clone)/img_pic/text_rank"));
		// the attack it gained is kept: the next enhancement starts from it
		Assert.Equal("(17 - 19)\n\n", Text("inventory_enhance(Clone)/text_detail_next_value"));

		GameRun.Tap("inventory_enhance(Clone)/bt_close");
		GameRun.Until(() => Text("item_detail/img_pic/textELV") == "+1");
		Assert.Equal("+16\n+5\n", Text("item_detail/text_detail_value"));
		Assert.Null(EngineLoop.Find("inventory_enhance(Clone)"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void CraftingTakesTheMaterialsAndTheQueueShowsTheItemUntilItIsClaimed()
	{
		GameRun.HomeAsSavedPlayer();
		Press("bt_craft", "craft_dialog(Clone)");
		GameRun.Until("craft_dlg/list/craft_1/bt_craft");

		// the equipment recipes: the sword takes three ore, the armor four, of five held
		Assert.Equal("BRONZE SWORD", Text("craft_0/item_name_text"));
		Assert.Equal("5/4", Text("craft_1/materials_pos_1/text"));
		// a material shows where it drops: two stages passed, so open
		GameRun.Tap("craft_1/materials_pos_1");
		GameRun.Until("craft_dlg_shortcut(Clone)/m_listDrag/list_1/text_detail");
		Assert.Equal("IRON ORE", Text("craft_dlg_shortcut(Clone)/craft_header/text_name"));
		Assert.Equal("stage 1 - 3", Text("craft_dlg_shortcut(Clone)/m_listDrag/list_1/text_detail"));
		Assert.Null(EngineLoop.Find("craft_dlg_shortcut(Clone)/m_listDrag/list_1/LockButton"));
		GameRun.Tap("craft_dlg_shortcut(Clone)/bt_close");
		GameRun.Until(() => EngineLoop.Find("craft_dlg_shortcut(Clone)") == null);
		GameRun.Tap("craft_1/bt_craft");
		GameRun.Until("GameDialog_OK_CANCEL_Lock(Clone)/DLG/button/buttonOK");
		GameRun.Until(() => Text("craft_detail/text_header") == "BRONZE ARMOR");
		// its sell price shows, though the panel opened with nothing picked
		Assert.Equal("60", Text("craft_detail/text_sell_price"));
		GameRun.Ok("GameDialog_OK_CANCEL_Lock(Clone)");
		GameRun.Until(() => Text("craft_1/materials_pos_1/text") == "1/4");
		Assert.Equal("1/3", Text("craft_0/materials_pos_1/text"));
		Assert.Equal(4850, GamePlay.data.Player.Gold);

		GameRun.Tap("main_bt/bt_crafting_list");
		GameRun.Until("list/crafting_0/text_crafting");
		Assert.Equal("BRONZE ARMOR", Text("crafting_0/item_name_text"));
		Assert.Equal("X50", Text("crafting_1/bg_lock/text_num"));
		// the locked slot offers no claim
		Assert.Null(EngineLoop.Find("crafting_1/bt_claimquick"));

		// claimed before it is done: the server asks its price in diamonds, then hands the item over
		GameRun.Tap("crafting_0/bt_claimquick");
		GameRun.Until("GameDialog_OK_CANCEL_craft_claim(Clone)/DLG/button/buttonOK");
		GameRun.Ok("GameDialog_OK_CANCEL_craft_claim(Clone)");
		GameRun.Until("itemDisplayEffect(Clone)/item_detail/text_name");
		Assert.Equal("BRONZE ARMOR", Text("itemDisplayEffect(Clone)/item_detail/text_name"));
		Assert.Contains(GamePlay.data.Player.GetAllItemSlot(), i => i.ITEM.Name == "Bronze Armor");
		Assert.Equal(40, GamePlay.data.Player.Diamond);
		GameRun.Tap("itemDisplayEffect(Clone)/item_detail/bt_yes");
		GameRun.Until(() => EngineLoop.Find("itemDisplayEffect(Clone)") == null);

		// a quick craft brings the item at once, for its diamonds
		GameRun.Tap("main_bt/bt_equipment");
		GameRun.Until("craft_dlg/list/craft_0/bt_quick_craft");
		GameRun.Tap("craft_0/bt_quick_craft");
		GameRun.Until("GameDialog_OK_CANCEL_craft_claim(Clone)/DLG/button/buttonOK");
		GameRun.Ok("GameDialog_OK_CANCEL_craft_claim(Clone)");
		GameRun.Until("itemDisplayEffect(Clone)/item_detail/text_name");
		Assert.Equal("BRONZE SWORD", Text("itemDisplayEffect(Clone)/item_detail/text_name"));
		Assert.Equal(45, GamePlay.data.Player.Diamond);
		GameRun.Tap("itemDisplayEffect(Clone)/item_detail/bt_yes");
		GameRun.Until(() => EngineLoop.Find("itemDisplayEffect(Clone)") == null);
		// closing the list brings the home back
		GameRun.Tap("craft_dlg/bt_close");
		GameRun.Until(() => EngineLoop.Find("craft_dialog(Clone)") == null);
		Assert.NotNull(EngineLoop.Find("ScenePrepareS/main_obj/MainButton"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void MultiSellPicksUnlockedEquipmentAndSellsIt()
	{
		ToSword();
		GameRun.Tap("main_dlg/bt_multi_sell");
		GameRun.Until("multi_sell_detail/text_price");
		Assert.Equal("0", Text("multi_sell_detail/text_price"));
		Assert.Null(EngineLoop.Find("item_detail/bt_sell"));

		// a tap picks the sword, a second one drops it, a third picks it again
		for (int i = 0; i < 3; i++)
		{
			GameRun.Tap("m_listDrag/item_0/Icon");
			EngineLoop.Wait(0.2f);
			Assert.Equal(i == 1 ? "0" : "60", Text("multi_sell_detail/text_price"));
		}
		GameRun.Tap("multi_sell_detail/bt_multisell_sell");
		GameRun.Until("GameDialog_OK_CANCEL(Clone)/DLG/button/buttonOK");
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until(() => EngineLoop.Find("m_listDrag/item_0") == null);
		Assert.Equal("0", Text("multi_sell_detail/text_price"));
		Assert.Equal(5060, GamePlay.data.Player.Gold);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void SummoningWithAStoneShowsTheNewHero()
	{
		GameRun.HomeAsSavedPlayer();
		Press("bt_summon", "SceneSummon/SummonUI/Button Stone/bt_stone_1");
		Assert.Null(EngineLoop.Find("Button Summon/bt_summon"));

		GameRun.Until(() => !SceneManage.m_bShowFadeIn);
		// the legendary summon counts the summons toward its ten: the saved player has made them
		Assert.Equal("READY", Text("bt_summon_legendrary/desc"));
		GameRun.Tap("Button Stone/bt_stone_1");
		GameRun.Until("stone1(Clone)");
		// the first stone costs 5 diamonds a summon, 50 for ten
		Assert.Equal("5", Text("Button Summon/bt_summon/text_value"));
		Assert.Equal("50", Text("Button Summon/bt_summon_10/text_value"));

		Assert.Equal(5, GamePlay.data.CharList.NumHero);
		GameRun.Tap("Button Summon/bt_summon");
		GameRun.Until("summonStage/effect");
		GameRun.Until(() =>
		{
			EngineLoop.Tap("SceneSummon");
			return EngineLoop.Find("SummonResultUI/Name/text_name") != null;
		});
		Assert.Equal("ARIN", Text("SummonResultUI/Name/text_name"));
		// one summon brings one hero and is paid
		Assert.Equal(6, GamePlay.data.CharList.NumHero);
		Assert.Equal(45, GamePlay.data.Player.Diamond);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void LegendaryDrawOnceReadyBringsASpecialHeroAndStartsTheCountAgain()
	{
		GameRun.HomeAsSavedPlayer();
		Press("bt_summon", "SceneSummon/SummonUI/summon_legendrary/bt_summon_legendrary/desc");
		GameRun.Until(() => !SceneManage.m_bShowFadeIn);
		GameRun.Tap("summon_legendrary/bt_summon_legendrary");
		GameRun.Until("summonStage/effect");
		GameRun.Until(() =>
		{
			EngineLoop.Tap("SceneSummon");
			return EngineLoop.Find("SummonResultUI/Name/text_name") != null;
		});
		Assert.Equal("ARIN THE BLAZE", Text("SummonResultUI/Name/text_name"));
		Assert.Equal(0, GamePlay.data.Player.SUMMON_COUNT);
		Assert.Empty(EngineLoop.Errors);
	}
}
