using UnityEngine;
using Xunit;

// The library, from the new player's home: the heroes, items and arcane cards of the static data,
// each with its detail, the heroes an arcane card's condition names, and back home.
public class LibraryTests
{
	static string Text(string strPath) => EngineLoop.Find(strPath).GetComponent<TypogenicText>().Text;

	static void Tab(string strButton)
	{
		GameRun.Tap("SceneLibrary/main_bt/" + strButton);
		EngineLoop.Wait(0.2f);
	}

	[Fact]
	public void LibraryShowsHeroesItemsAndArcaneCardsWithTheirDetails()
	{
		GameRun.ToMap();
		// the map's back button goes home, the home's library button on to the library
		GameRun.Until(() =>
		{
			if (EngineLoop.SceneName == "SceneMap" && !SceneManage.m_bShowFadeIn) EngineLoop.Tap("SceneMap/back");
			if (EngineLoop.SceneName == "ScenePrepareS" && !SceneManage.m_bShowFadeIn) EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_library");
			return EngineLoop.SceneName == "SceneLibrary";
		});

		// the heroes by stars, then name; a long name is cut to twelve letters
		GameRun.Until(() => EngineLoop.Find("SceneLibrary/library_heroes/list/list_2/card/text") != null && !SceneManage.m_bShowFadeIn);
		Assert.Equal("Arin", Text("SceneLibrary/library_heroes/list/list_0/card/text"));
		Assert.Equal("Arin the bla..", Text("SceneLibrary/library_heroes/list/list_2/card/text"));
		GameRun.Tap("SceneLibrary/library_heroes/list/list_1");
		GameRun.Until("libCharacterDetail(Clone)/TextHeroName");
		Assert.Equal("LYRA", Text("libCharacterDetail(Clone)/TextHeroName"));
		GameRun.Tap("libCharacterDetail(Clone)/backButton");
		GameRun.Until(() => EngineLoop.Find("libCharacterDetail(Clone)") == null);
		// sorted by race, the elf comes first
		GameRun.Tap("SceneLibrary/library_heroes/bt_sort");
		GameRun.Until("SceneLibrary/library_heroes/sort_box/sort_race");
		GameRun.Tap("SceneLibrary/library_heroes/sort_box/sort_race");
		GameRun.Until(() => EngineLoop.Find("SceneLibrary/library_heroes/list/list_0/card/text")?.GetComponent<TypogenicText>().Text == "Lyra");

		// the equipment, a piece's detail with its set
		Tab("bt_items");
		Assert.Null(EngineLoop.Find("SceneLibrary/library_heroes"));
		GameRun.Tap("SceneLibrary/library_item/list/list_0");
		GameRun.Until("libItemDetail(Clone)/item_icon_show/text_name");
		Assert.Equal("BRONZE SWORD", Text("libItemDetail(Clone)/item_icon_show/text_name"));
		Assert.Equal("IRON ORE", Text("libItemDetail(Clone)/craft_show/show_4/item_1/text_name"));
		Assert.Equal("X 3", Text("libItemDetail(Clone)/craft_show/show_4/item_1/text_num"));
		Assert.StartsWith("Bronze set", Text("libItemDetail(Clone)/item_set_show/text_status_detail"));

		// an arcane card whose condition names heroes lists them
		Tab("bt_arcane");
		GameRun.Tap("SceneLibrary/library_arcane/list/list_1");
		GameRun.Until("libArcaneDetail(Clone)/bt_hero_canuse");
		Assert.Equal("IRON WALL", Text("libArcaneDetail(Clone)/arcane_info/text_arcane_name"));
		GameRun.Tap("libArcaneDetail(Clone)/bt_hero_canuse");
		GameRun.Until("library_heroes_set(Clone)/m_listDrag/list_0/text_name");
		Assert.Equal("Arin", Text("library_heroes_set(Clone)/m_listDrag/list_0/text_name"));

		GameRun.Tap("SceneLibrary/back_bt");
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS");
		Assert.Empty(EngineLoop.Errors);
	}
}
