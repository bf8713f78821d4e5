using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using Xunit;

// The static database, loaded from the server stand-in's static files the way the title screen
// loads them: each file's "data" handed to the loaders as text, the player level table through
// PlayerData (arcane cards and item sets).
public class HeroDataBaseTests
{
	static string StaticData(string strName)
	{
		DirectoryInfo dir = new DirectoryInfo(System.AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "Game.sln")))
			dir = dir.Parent;
		string strFile = Path.Combine(dir.FullName, "stubs", "GameServer", "data", "static", "staticdata", strName);
		return JsonMapper.ToObject(File.ReadAllText(strFile))["data"].ToJson();
	}

	static void Run(IEnumerator loader)
	{
		// Cleared first so the assert after the loop proves that this loader set the flag, not one
		// that ran earlier.
		HeroDataBase.get().bLoadDone = false;
		while (loader.MoveNext()) { }
		Assert.True(HeroDataBase.get().bLoadDone);
	}

	static HeroDataBaseTests()
	{
		HeroDataBase db = HeroDataBase.get();
		Run(db.InitStaticHeroData(StaticData("heroesst")));
		Run(db.InitStaticSkillData(StaticData("skilldetail")));
		Run(db.InitStaticItemData(StaticData("item")));
		Run(db.InitStaticMapData(StaticData("maps")));
		GamePlay.data.Player.LoadStaticEXPTable(StaticData("player_lv"));
	}

	[Fact]
	public void LoadersBuildEveryKindAndLookUpsFindIt()
	{
		GameCharacterData hero = HeroDataBase.CharData("he1");
		Assert.Equal(1, hero.HeroID);
		Assert.Same(hero, HeroDataBase.CharData(HeroDataBase.CharDataId("he1")));
		// UpgradeID is itself a numeric hero id, so it goes straight back into CharData; he1
		// upgrades to he3.
		Assert.Equal("he3", HeroDataBase.CharData(hero.UpgradeID).Name);
		Assert.Null(HeroDataBase.CharData("he99"));
		Assert.Equal(new List<int> { 1 }, HeroDataBase.GetAllHeroesIdByRank("common"));

		Assert.Equal(15, (int)hero.GetSkill(1, 1).ATK);
		Assert.NotNull(HeroDataBase.CharSkill("2").SKILLEFFECT[0]);

		GameItemData sword = HeroDataBase.Item("2001");
		Assert.Equal("Bronze Sword", sword.Name);
		Assert.Contains(sword, HeroDataBase.AllCraftItem());

		GameStage stage = HeroDataBase.Stage("9");
		Assert.Equal(1, stage.m_nMapId);
		Assert.Equal(2, stage.m_nStageId);
		Assert.Equal("mo3", HeroDataBase.Stage("10").GetLastBoss().Name);

		ArcaneCardData arcane = HeroDataBase.get().Arcane("1");
		Assert.Equal("Flame Pact", arcane.Name);
		Assert.Equal(2, HeroDataBase.get().NumArcane());
		Assert.Null(HeroDataBase.get().Arcane(string.Empty));
	}

	[Fact]
	public void EachHeroGetsItsOwnCopyOfASkill()
	{
		GameCharacterData hero = HeroDataBase.CharData("he1");
		// The first argument is the skill level: 0 leaves the skill unusable and 1 makes it
		// usable. If both calls handed back the same skill object, the second call would change
		// the first and the two asserts could not both hold.
		GameSkill[] locked = hero.GetSkill(0, 1, 1, 1, 1);
		GameSkill[] learned = hero.GetSkill(1, 1, 1, 1, 1);
		Assert.False((bool)locked[0].IsCanUse());
		Assert.True((bool)learned[0].IsCanUse());
	}

	[Fact]
	public void MapIdMakesItsStageCurrentAndUnknownChangesNothing()
	{
		// Success returns 0 and makes map 20's stage current, and that stage's map id is 1. An
		// unknown id returns -1 and keeps the stage that was already current.
		Assert.Equal(0, HeroDataBase.CalZoneIDMapIDStageIDFromMapID(20));
		Assert.Equal("20", GamePlay.GetCurrentStage().MapID);
		Assert.Equal(1, GamePlay.data.CurrentMapId);

		Assert.Equal(-1, HeroDataBase.CalZoneIDMapIDStageIDFromMapID(999));
		Assert.Equal("20", GamePlay.GetCurrentStage().MapID);
		Assert.Equal(-1, (int)HeroDataBase.GetZoneIDMapIDStageIDFromMapID(999)["map_id"]);
		Assert.Null(HeroDataBase.GetGameStageFromMapID(999));
	}

	[Fact]
	public void ItemSetCountsOnlyWhenEveryPieceIsWorn()
	{
		CharacterSlot slot = new CharacterSlot();
		slot.SetEquipSlot(0, "2001");
		// With only piece 2001 worn the set is incomplete; adding 2002 completes it, and the set
		// then grants 20 to P.
		Assert.Empty(HeroDataBase.get().CheckUseItemSet(slot, false));
		slot.SetEquipSlot(1, "2002");
		ItemSetData set = Assert.Single(HeroDataBase.get().CheckUseItemSet(slot, false));
		Assert.Equal(20, set.AllStatBuffText("P")[0]);

		// The item overload finds the set an item belongs to, whether or not it is worn: 2002 is
		// in one, 1001 in none.
		Assert.Single(HeroDataBase.get().CheckUseItemSet(HeroDataBase.Item("2002")));
		Assert.Empty(HeroDataBase.get().CheckUseItemSet(HeroDataBase.Item("1001")));
	}

	[Fact]
	public void GuildShopLeavesOutSoldOutAndShowsLockedOnlyWhenAsked()
	{
		// The arguments are a level, item ids to leave out as sold out, and whether to include
		// items locked at that level. At level 1 only the elixir is open, showing locked items
		// gives two, and listing 6001 as sold out drops one of them.
		List<GameItemData> open = HeroDataBase.AllGuildItemRequestLv(1, new List<int>(), false);
		Assert.Equal(new[] { "Guild Elixir" }, open.ConvertAll(i => i.Name));
		Assert.Equal(2, HeroDataBase.AllGuildItemRequestLv(1, new List<int>(), true).Count);
		Assert.Single(HeroDataBase.AllGuildItemRequestLv(1, new List<int> { 6001 }, true));
	}
}
