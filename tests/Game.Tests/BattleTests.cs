using System.Reflection;
using UnityEngine;
using Xunit;

// The battle as the player reaches it: from the map to the first stage's preparation dialog, then
// the battle scene's turns, its options, its result and its drops.
public class BattleTests
{
	static readonly FieldInfo s_fieldState = typeof(SceneBattle).GetField("m_nState", BindingFlags.Instance | BindingFlags.NonPublic);
	static readonly FieldInfo s_fieldCharState = typeof(GameCharacter).GetField("m_nState", BindingFlags.Instance | BindingFlags.NonPublic);

	static SceneBattle Battle => UnityEngine.Object.FindObjectsOfType<SceneBattle>().FirstOrDefault();
	static int State => (int)s_fieldState.GetValue(Battle);
	static int Field(string strName) => (int)typeof(SceneBattle).GetField(strName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Battle);

	/// <summary>Runs until a hero's turn waits for the player's command; that hero.</summary>
	static GameCharacter HeroTurn()
	{
		Fight(() => State == 2 && Field("m_nPlayerTurn") == 0 && Field("m_nSubState") == 1 && EngineLoop.Find("Skill_Interface/skill 1") != null);
		return Battle.AllPlayer[Field("m_nCurentAttacker")];
	}

	/// <summary>From the map (a new player's, from the start, unless told), the first area, a stage's dialog.</summary>
	static void ToPrepare(bool bNewPlayer = true, int nStage = 1)
	{
		if (bNewPlayer) GameRun.ToMap();
		GameRun.Tap("SceneMap/Place_1");
		GameRun.Until(() => EngineLoop.Find("area_field/areaPos/areaSpot_0_" + nStage) != null && !SceneManage.m_bShowFadeIn);
		EngineLoop.Errors.Clear();
		GameRun.Tap("area_field/areaPos/areaSpot_0_" + nStage);
		GameRun.Until(() => EngineLoop.Find("PrepareBattleDialog/BattleButton") != null && !CallService.Use().IsLoading());
	}

	/// <summary>Runs the battle until the condition holds.</summary>
	static void Fight(System.Func<bool> until) => GameRun.Until(until, 120);

	static void ToBattle()
	{
		GameRun.Tap("PrepareBattleDialog/BattleButton");
		// the battle's buttons take a tap once no call to the server is in flight
		GameRun.Until(() => EngineLoop.SceneName == "SceneBattle" && Battle != null && State == 2 && !CallService.Use().IsLoading(), 60);
	}

	[Fact]
	public void PreparationShowsTheStageAndTakesAFriendsHeroIntoBattle()
	{
		ToPrepare();
		Assert.Contains("\"GREEN FIELD [1]\"", EngineLoop.Dump("PrepareMenu/TextHeader"));
		Assert.Contains("\"3\"", EngineLoop.Dump("EnergyUse/TextNumEnergy"));
		// one kind of monster, its name shown, one item dropped
		Assert.NotNull(EngineLoop.Find("EnemyList_1/IconEnemy"));
		Assert.Contains("\"SLIME\"", EngineLoop.Dump("EnemyList_1/TextNameMon"));
		Assert.Null(EngineLoop.Find("EnemyList_2/IconEnemy"));
		Assert.NotNull(EngineLoop.Find("ItemList/ItemList_1"));
		Assert.Null(EngineLoop.Find("ItemList/ItemList_2"));
		// the team that goes in: three heroes and their battle power
		GameRun.Until(() => EngineLoop.Dump("TeamList/battle_power_show").Contains("\"16\""));
		Assert.NotNull(EngineLoop.Find("TeamList/SlotGroup/slot3/star"));
		Assert.Null(EngineLoop.Find("TeamList/SlotGroup/slot4/star"));

		// the stage is not cleared with three stars: no raid
		GameRun.Tap("RaidMenu/button_raid_1");
		EngineLoop.Wait(0.5f);
		Assert.Null(EngineLoop.Find("GameDialog_OK_CANCEL(Clone)"));
		// cancel closes the dialog as its closing clip ends; the stage opens it again
		GameRun.Tap("PrepareBattleDialog/CancelButton");
		GameRun.Until(() => EngineLoop.Find("PrepareBattleWindow") == null, 2);
		GameRun.Tap("area_field/areaPos/areaSpot_0_1");
		GameRun.Until("PrepareBattleDialog/BattleButton");

		GameRun.Tap("PrepareBattleDialog/FriendList");
		GameRun.Until("list_0/player_info/text_name");
		Assert.Contains("\"Tomas Reed\"", EngineLoop.Dump("list_0/player_info/text_name"));
		GameRun.Tap("list_0");
		GameRun.Until(() => EngineLoop.Find("friend_to_battle_box(Clone)") == null);
		Assert.NotNull(GamePlay.m_jsFriendUse);
		Assert.NotNull(EngineLoop.Find("FriendList/icon/star"));

		ToBattle();
		// the team's three heroes and the friend's
		Assert.Equal(4, Battle.AllPlayer.Length);
		Assert.Equal("he2", Battle.AllPlayer[3].GetStaticCharData().Name);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ASwordWornAddsItsAttackInBattle()
	{
		// the new player's Lyra (in the team) wears the bronze sword (attack 15) from her hero page
		HeroTests.OpenHero(3);
		GameRun.Tap("CharacterManage(Clone)/EquipmentSlot/itemSlot_1");
		const string E = "CharacterManage(Clone)/CharacterEquipment/";
		GameRun.Until(E + "EquipmentBox_Inventory/m_listDrag/item_0/Icon");
		GameRun.Tap(E + "EquipmentBox_Inventory/m_listDrag/item_0/Icon");
		GameRun.Until(E + "EquipmentBox_Equip/OKButton");
		GameRun.Tap(E + "EquipmentBox_Equip/OKButton");
		EngineLoop.Wait(0.5f);
		GameRun.Tap(E + "EquipmentBox_Inventory/closeButton");
		GameRun.Until(() => !CallService.Use(null).IsLoading());
		GameRun.Tap("CharacterManage(Clone)/backButton");
		GameRun.Until("CharacterListPage(Clone)/backButton");
		GameRun.Tap("CharacterListPage(Clone)/backButton");
		GameRun.Until("ScenePrepareS/main_obj");
		GameRun.Adventure();
		ToPrepare(false);
		ToBattle();

		// in battle her equipment adds the sword's attack, no more
		GameCharacter lyra = Battle.AllPlayer.Single(c => c.GetStaticCharData().Name == "he2");
		object equipAtk = typeof(CharacterStat).GetMethod("AllEquipStat", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lyra.chStat, new object[] { "ATK" });
		Assert.Equal(15, (int)(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)equipAtk);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void BattleRunsToVictoryAndTheChestGivesTheDrops()
	{
		ToPrepare();
		ToBattle();
		Assert.Equal(3, Battle.AllPlayer.Length);
		Assert.Equal(2, Battle.AllEnemy.Length);
		if (!GamePlay.s_bAutomode) GameRun.Tap("SceneBattle/ButtonAuto");
		GameRun.Until(() => GamePlay.s_bAutomode);

		// the slimes win one battle in twenty: the fallen heroes are revived for diamonds and fight on
		Func<bool> won = () =>
		{
			if (EngineLoop.Find("resultUI_fail(Clone)/next/next") != null)
			{
				EngineLoop.Wait(1);
				GameRun.Tap("resultUI_fail(Clone)/next/next");
				GameRun.Until(() => EngineLoop.Find("resultUI_fail(Clone)") == null);
			}
			return EngineLoop.Find("resultUI(Clone)") != null;
		};
		Fight(won);
		Assert.Equal(5, State);
		Assert.All(Battle.AllEnemy, e => Assert.False(e.IsAlive()));
		Assert.Contains("\"+30 EXP\"", EngineLoop.Dump("resultUI(Clone)/platyerIcon/exptext"));
		Assert.Contains("\"100\"", EngineLoop.Dump("resultUI(Clone)/goldIcon/goldtext"));
		// a hero that fell gets a quarter of it
		Assert.Contains(Battle.AllPlayer[0].IsAlive() ? "\"+40 EXP\"" : "\"+10 EXP\"", EngineLoop.Dump("resultUI(Clone)/charIcon_1/exptext"));

		int nStars = Enumerable.Range(1, 3).Count(i => EngineLoop.Find("resultUI(Clone)/star/star0" + i) != null);

		// the victory clip's end makes the screen take a tap; the stage is reported cleared
		EngineLoop.Wait(1.2f);
		GameRun.Tap("resultUI(Clone)");
		GameRun.Until(() => EngineLoop.SceneName == "SceneItemDrop" && !SceneManage.m_bShowFadeIn);
		// a touch opens the chest (after half a second); its opening clip shows what it held
		EngineLoop.Wait(0.6f);
		GameRun.Tap("resultItem/chestAll/chest");
		GameRun.Until("openItem/item_1/itemtext", 2);
		Assert.Contains("\"IRON ORE\"", EngineLoop.Dump("openItem/item_1/itemtext"));
		EngineLoop.Wait(0.5f);

		GameRun.Tap("openItem/NextButton/NextButton");
		GameRun.Until(() => EngineLoop.SceneName == "SceneAreaMap");
		// the won stage comes back passed with the stars won and opens the next; its save has Arin at
		// his level cap, a level above the sign-up's: his pop-up, closed by its OK
		GameRun.Until(() => EngineLoop.Find("area_field/areaPos/areaSpot_0_2")?.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("areaSpotIdle") ?? false);
		Assert.Equal(nStars, GamePlay.data.Player.GetPassedMap("8").GetScore(0));
		GameRun.Until(() => EngineLoop.Find("popUp_herolevelmax(Clone)/popup/popUp_herolevelmax/icon/text_") != null && !SceneManage.m_bShowFadeIn && !CallService.Use().IsLoading());
		Assert.Contains("\"Arin\"", EngineLoop.Dump("popUp_herolevelmax(Clone)/popup/popUp_herolevelmax/icon/text_"));
		GameRun.Tap("popUp_herolevelmax(Clone)/popup/popUp_herolevelmax/bt_ok/bt_ok");
		GameRun.Until(() => EngineLoop.Find("popUp_herolevelmax(Clone)") == null, 2);

		// a second won stage tells of no hero: its camera's move ends where no pop-up is to show
		GameRun.Tap("area_field/areaPos/areaSpot_0_2");
		GameRun.Until(() => EngineLoop.Find("PrepareBattleDialog/BattleButton") != null && !CallService.Use().IsLoading());
		ToBattle();
		Fight(won);
		EngineLoop.Wait(1.2f);
		GameRun.Tap("resultUI(Clone)");
		GameRun.Until(() => EngineLoop.SceneName == "SceneItemDrop" && !SceneManage.m_bShowFadeIn);
		EngineLoop.Wait(0.6f);
		GameRun.Tap("resultItem/chestAll/chest");
		GameRun.Until("openItem/NextButton/NextButton", 3);
		GameRun.Tap("openItem/NextButton/NextButton");
		GameRun.Until(() => EngineLoop.SceneName == "SceneAreaMap");
		SceneAreaMap area = UnityEngine.Object.FindObjectsOfType<SceneAreaMap>().First();
		GameRun.Until(() => (int)typeof(SceneAreaMap).GetField("m_nState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(area) == 6);
		Assert.Null(EngineLoop.Find("popUp_herolevelmax(Clone)"));
		Assert.Empty(EngineLoop.Errors);
	}

	// the last enemy hits land: every hero falls
	static void Defeat()
	{
		foreach (GameCharacter c in Battle.AllPlayer)
		{
			c.SetHP(0);
			c.Die();
		}
		Fight(() => EngineLoop.Find("resultUI_fail(Clone)/next/next") != null);
		Assert.Equal(4, State);
		EngineLoop.Wait(1);
	}

	[Fact]
	public void DefeatRevivesForDiamondsOrReportsTheStageLost()
	{
		ToPrepare();
		ToBattle();
		if (GamePlay.s_bAutomode) GameRun.Tap("SceneBattle/ButtonAuto");
		GameRun.Until(() => !GamePlay.s_bAutomode);

		Defeat();
		GameRun.Tap("resultUI_fail(Clone)/next/next");
		GameRun.Until(() => State == 2 && EngineLoop.Find("resultUI_fail(Clone)") == null);
		Assert.All(Battle.AllPlayer, c => Assert.True(c.IsAlive()));

		Defeat();
		GameRun.Tap("resultUI_fail(Clone)/replay/replay");
		GameRun.Until(() => EngineLoop.SceneName == "SceneAreaMap");
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void StageClearedWithThreeStarsIsRaidedAndTheRaidResultShown()
	{
		GameRun.HomeAsSavedPlayer();
		GameRun.Adventure();
		ToPrepare(false);

		GameRun.Tap("RaidMenu/button_raid_1");
		GameRun.Until("GameDialog_OK_CANCEL(Clone)/DLG/button/buttonOK");
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until(() => EngineLoop.Find("SceneRaidResult") != null && EngineLoop.Find("SceneAreaMap") == null);
		Assert.Contains("\"IRON ORE\"", EngineLoop.Dump("items/item_icon_0/text_name"));
		Assert.Contains("\"X 1\"", EngineLoop.Dump("items/item_icon_0/text_num"));
		Assert.Contains("\"100\"", EngineLoop.Dump("goldIcon/goldtext"));

		// a tap brings the items in, the clip's end makes the dialog take the tap that closes it
		GameRun.Tap("SceneRaidResult");
		EngineLoop.Wait(1.2f);
		GameRun.Tap("SceneRaidResult");
		GameRun.Until(() => EngineLoop.Find("SceneAreaMap") != null && EngineLoop.Find("SceneRaidResult") == null);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void NextWaveKeepsTheHeroesHpAndItsBossTurnsAngryWhenLow()
	{
		GameRun.HomeAsSavedPlayer();
		GameRun.Adventure();
		ToPrepare(false, 3);
		ToBattle();
		Assert.Single(Battle.AllEnemy);
		Battle.AllPlayer[0].SetHP(100);   // hurt in the first wave
		if (!GamePlay.s_bAutomode) GameRun.Tap("SceneBattle/ButtonAuto");
		GameRun.Until(() => GamePlay.s_bAutomode);
		// its monster falls
		Battle.AllEnemy[0].SetHP(0);
		Battle.AllEnemy[0].Die();

		Fight(() => State == 199);
		int[] hp = Battle.AllPlayer.Select(c => (int)c.chStat.HP).ToArray();
		Fight(() => GamePlay.data.CurrentWaveId == 1 && State == 2);
		Assert.Equal(hp, Battle.AllPlayer.Select(c => (int)c.chStat.HP).ToArray());
		Assert.True(hp[0] < Battle.AllPlayer[0].chStat.GetAllHPMAX());   // still hurt, maybe healed a little
		Assert.Equal(new[] { "mo2", "mo3" }, Battle.AllEnemy.Select(c => c.GetStaticCharData().Name).ToArray());

		GameCharacter boss = Battle.AllEnemy[1];
		Assert.True(boss.BOSS);
		int nAtk = boss.chStat.AllBuff("ATK");
		boss.SetHP(boss.chStat.GetAllHPMAX() / 10);
		EngineLoop.Frame();
		Assert.True(boss.chStat.AllBuff("ATK") > nAtk);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void HeroTurnUsesTheItemAndTheSkillTheTapsChoose()
	{
		// the saved player's three potions (200 HP) set on the belt from the inventory
		GameRun.HomeAsSavedPlayer();
		GameRun.Until(() =>
		{
			if (!SceneManage.m_bShowFadeIn && EngineLoop.Find("ScenePrepareS") != null) EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_inven");
			return EngineLoop.Find("SceneInventory/main_dlg/m_listDrag/item_0/Icon") != null;
		});
		GameRun.Tap("SceneInventory/main_dlg/m_listDrag/item_0/Icon");
		GameRun.Until(() => EngineLoop.Dump("item_detail/text_header").Contains("\"POTION\""));
		GameRun.Tap("item_detail/bt_set");
		GameRun.Until(() => EngineLoop.Dump("belt_dlg/itm_1/text_num").Contains("\"X 3\""));
		GameRun.Tap("SceneInventory/back_bt");
		GameRun.Until(() => EngineLoop.Find("SceneInventory") == null);
		GameRun.Adventure();
		ToPrepare(false);
		ToBattle();
		if (GamePlay.s_bAutomode) GameRun.Tap("SceneBattle/ButtonAuto");
		GameRun.Until(() => !GamePlay.s_bAutomode);

		HeroTurn();
		GameCharacter hurt = Battle.AllPlayer[0];
		hurt.SetHP(50);
		GameRun.Tap("Skill_Interface/skill3D_item");
		GameRun.Until("Item_Interface/item_1");
		// the belt's slot shows the belt's three, not the inventory's stack
		Assert.Contains("\"x3\"", EngineLoop.Dump("Item_Interface/item_1/text"));
		GameRun.Tap("Item_Interface/item_1");
		EngineLoop.Wait(0.3f);
		GameRun.Tap(hurt.name);
		Assert.Equal(250, (int)hurt.chStat.HP);
		Assert.Contains("\"x2\"", EngineLoop.Dump("Item_Interface/item_1/text"));
		GameRun.Tap("Item_Interface/item_done");
		EngineLoop.Wait(0.3f);
		Assert.NotEqual(2, Field("m_nPlayerTurn"));

		// the hero's first skill on a foe, tapped where it is on the skill bar, on a tapped monster
		// (the touch lands away from the bar), then the cooldown it leaves
		GameCharacter hero = HeroTurn();
		int nSlot = Enumerable.Range(1, 4).First(i => hero.gSkill[i].skillType == 0 && hero.gSkill[i].target <= GameSkill.TARGET._GROUP_FOE && hero.gSkill[i].IsCanUse());
		GameRun.Tap("Skill_Interface/skill " + nSlot);
		EngineLoop.Wait(0.3f);
		GameRun.Tap(Battle.AllEnemy[0].name);
		GameRun.Until(() => (int)s_fieldCharState.GetValue(hero) == 3);
		Assert.Equal(nSlot, hero.COMMANDUSEID);
		Fight(() => Field("m_nCurentAttacker") != Battle.AllPlayer.ToList().IndexOf(hero) || State != 2);
		Assert.False((bool)hero.gSkill[nSlot].IsCanUse());
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void OptionsTurnTheCameraAndGoHome()
	{
		ToPrepare();
		ToBattle();
		// the options button answers once the battle is set up
		GameRun.Until(() => EngineLoop.Tap("SceneBattle/Setting") && EngineLoop.Find("battle_option(Clone)") != null);
		const string B = "battle_option(Clone)/DLG/";
		EngineLoop.Wait(0.3f);
		// the camera goes through its three locks (the term "CAM" shows its number) and back to automatic
		foreach (string strCam in new[] { "CAM", "CAM", "CAM", "CAM_AUTO" })
		{
			TapAndWait(B + "bt_cam");
			Assert.Equal(strCam, EngineLoop.Find(B + "bt_cam/text").GetComponent<TypogenicText>().Text);
		}
		TapAndWait(B + "bt_continue");
		Assert.Null(EngineLoop.Find("battle_option(Clone)"));

		// home, once confirmed, leaves the stage through the server
		TapAndWait("SceneBattle/Setting");
		TapAndWait(B + "bt_home");
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS", 10);
		Assert.Empty(EngineLoop.Errors);
	}

	// a button's callback runs once its click animation has played
	static void TapAndWait(string strPath)
	{
		GameRun.Tap(strPath);
		EngineLoop.Wait(0.3f);
	}
}
