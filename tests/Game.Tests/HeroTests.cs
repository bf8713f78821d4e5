using UnityEngine;
using Xunit;

// Heroes, fusion, evolution and limit break, as the player reaches them from the home screen
// (ScenePrepareS) against the server stand-in. The new player's list, newest first: 0 and 1 two
// Arins out of the team (c5; c4 a level below his cap of 5, at it in the saved player's save), 2
// Arin the Blaze, 3 Lyra, 4 Arin at level 1 (c1).
public class HeroTests
{
	const string List = "CharacterListPage(Clone)/HeroList/m_listDrag";
	const string Manage = "CharacterManage(Clone)";
	const string Equip = Manage + "/CharacterEquipment/";
	const string Fusion = Manage + "/TabFusion/";

	static string Text(string strPath) => EngineLoop.Find(strPath)?.GetComponent<TypogenicText>().Text;

	// the new (or the saved) player's home, its pop-ups closed, then the hero button and a hero of the list
	internal static void OpenHero(int nListId, bool bSavedPlayer = false)
	{
		if (bSavedPlayer) GameRun.HomeAsSavedPlayer();
		else GameRun.Home();
		GameRun.Until(() =>
		{
			if (!SceneManage.m_bShowFadeIn) EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_hero");
			return EngineLoop.Find(List + "/bt_hero_4") != null;
		});
		GameRun.Tap(List + "/bt_hero_" + nListId);
		GameRun.Until(Manage + "/TabInfo");
	}

	// a fusion material picked from the fusion tab's list
	static void PickMaterial(string strMainName)
	{
		GameRun.Until(() => EngineLoop.Find(Manage + "/" + strMainName + "(Clone)") != null);
		GameRun.Tap(Manage + "/ManageButton/fusionButton");
		GameRun.Until(Fusion + "fusionlist/m_listDrag/fusion_slot_0");
		GameRun.Tap(Fusion + "fusionlist/m_listDrag/fusion_slot_0");
		GameRun.Until(Fusion + "FusionCharDetail/bt_select");
		GameRun.Tap(Fusion + "FusionCharDetail/bt_select");
		GameRun.Until(Fusion + "FusionSlot/iconHero(Clone)");
	}

	[Fact]
	public void HeroPageShowsInfoAndSkillsAndBrowsesOn()
	{
		OpenHero(3);
		Assert.Equal("Lyra : Healer", Text(Manage + "/TabInfo/characterHeader/TextHeroName"));
		Assert.Equal("650", Text(Manage + "/TabInfo/infoGroup/infoStat/ValueGroup/TextHP"));
		// the lock and the friend helper show as the save that the server gives back has them
		GameRun.Tap(Manage + "/TabInfo/bt_lock");
		GameRun.Until(Manage + "/TabInfo/bt_lock/lock");
		GameRun.Until(() => !CallService.Use(null).IsLoading());
		GameRun.Tap(Manage + "/TabInfo/bt_settofriend");
		GameRun.Until(Manage + "/TabInfo/set_friend_sign");
		Assert.Equal("c2", GamePlay.data.Player.HEROFORFRIEND);

		GameRun.Tap(Manage + "/ManageButton/skillButton");
		GameRun.Until(() => Text(Manage + "/TabCharacterSkill/SkillBox_Skill/SkillDetail/TextSkillName") == "HEALING LIGHT");
		GameRun.Tap(Manage + "/nextArrow");
		GameRun.Until(() => Text(Manage + "/TabCharacterSkill/SkillBox_Skill/SkillDetail/TextSkillName") == "POWER STRIKE");
		Assert.Equal("ARIN", Text(Manage + "/TextHeroName"));

		GameRun.Tap(Manage + "/backButton");
		GameRun.Until(() => EngineLoop.Find(Manage) == null && EngineLoop.Find(List) != null);
		// sorted by HP, Lyra (650) comes last
		GameRun.Tap("CharacterListPage(Clone)/HeroList/sort");
		GameRun.Until("CharacterListPage(Clone)/HeroList/sort_box/hp");
		GameRun.Tap("CharacterListPage(Clone)/HeroList/sort_box/hp");
		GameRun.Until(() => Text(List + "/bt_hero_4/TextName") == "Lyra", 2);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void EquippingASwordRaisesAttackAndIsSaved()
	{
		OpenHero(3);
		GameRun.Tap(Manage + "/EquipmentSlot/itemSlot_1");
		GameRun.Until(Equip + "EquipmentBox_Inventory/m_listDrag/item_0/Icon");
		GameRun.Tap(Equip + "EquipmentBox_Inventory/m_listDrag/item_0/Icon");
		GameRun.Until(Equip + "EquipmentBox_Equip/OKButton");
		Assert.Equal("BRONZE SWORD", Text(Equip + "EquipmentBox_Equip/Text"));
		GameRun.Tap(Equip + "EquipmentBox_Equip/OKButton");
		EngineLoop.Wait(0.5f);

		CharacterSlot lyra = GamePlay.data.CharList.CharSlotFromCharID("c2");
		Assert.Equal("i2", lyra.GetEquipSlot(0));
		Assert.Equal(0, GamePlay.data.Player.GetItemSlotFromInvId("i2").Count);
		Assert.Null(EngineLoop.Find(Equip + "EquipmentBox_Inventory/m_listDrag/item_0"));

		// closing the inventory saves the hero and shows the sword's attack
		GameRun.Tap(Equip + "EquipmentBox_Inventory/closeButton");
		GameRun.Until(() => Text(Manage + "/TabInfo/infoGroup/infoStat/AdditionGroup/TextAtk") == "+ 15");
		GameRun.Until(() => !CallService.Use(null).IsLoading());
		// the sword's slot opens its remove window, which takes it off again
		GameRun.Tap(Manage + "/EquipmentSlot/itemSlot_1");
		GameRun.Until(Equip + "EquipmentBox_Remove/OKButton");
		GameRun.Tap(Equip + "EquipmentBox_Remove/OKButton");
		GameRun.Until(() => lyra.GetEquipSlot(0) == "0");
		Assert.Equal(1, GamePlay.data.Player.GetItemSlotFromInvId("i2").Count);
		GameRun.Tap(Equip + "EquipmentBox_Inventory/closeButton");
		GameRun.Until(() => Text(Manage + "/TabInfo/infoGroup/infoStat/AdditionGroup/TextAtk") == "");
		GameRun.Until(() => !CallService.Use(null).IsLoading());
		GameRun.Tap(Manage + "/backButton");
		GameRun.Until(() => EngineLoop.Find(Manage) == null && EngineLoop.Find(List) != null);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void TeamChangeIsSavedAndHomeShowsTheNewTeam()
	{
		OpenHero(4);
		GameRun.Tap(Manage + "/backButton");
		GameRun.Until(() => EngineLoop.Find(Manage) == null && EngineLoop.Find(List) != null);
		GameRun.Tap("CharacterListPage(Clone)/teamButton");
		EngineLoop.Wait(0.2f);
		GameRun.Tap("CharacterListPage(Clone)/TeamList/SlotGroup/slot1");
		EngineLoop.Wait(0.2f);
		Assert.Equal(2, GamePlay.GetCurrentTeam().numHero);
		Assert.Equal(string.Empty, GamePlay.data.CharList.CharSlotFromCharID("c1").m_strTeam);

		// back saves the team first, then the page plays its way out
		GameRun.Tap("CharacterListPage(Clone)/backButton");
		GameRun.Until("ScenePrepareS/main_obj/star_2");
		EngineLoop.Wait(1);
		Assert.Null(EngineLoop.Find("ScenePrepareS/main_obj/star_3"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void FusionFeedsAHeroAndShowsItsGain()
	{
		OpenHero(4);
		PickMaterial("he001_arin");
		// the heroes of a team are no material: c4 and c5 only
		Assert.NotNull(EngineLoop.Find(Fusion + "fusionlist/m_listDrag/fusion_slot_1"));
		Assert.Null(EngineLoop.Find(Fusion + "fusionlist/m_listDrag/fusion_slot_2"));
		// a level 1 hero with one material: 1 x 1 x 100 gold, and no limit break
		Assert.Equal("100", Text(Fusion + "bt_fusion/text_money"));
		Assert.Equal("0", Text(Fusion + "bt_limitbreak/text_money"));
		// a filled slot takes its material out again, and the cost falls; then it is picked again
		GameRun.Tap(Fusion + "FusionSlot/Slot_1");
		GameRun.Until(() => Text(Fusion + "FusionCharDetail/bt_select/Text") == "HEROES_DETAIL_FUSION_REMOVE");
		GameRun.Tap(Fusion + "FusionCharDetail/bt_select");
		GameRun.Until(() => Text(Fusion + "bt_fusion/text_money") == "0" && EngineLoop.Find(Fusion + "FusionSlot/iconHero(Clone)") == null);
		GameRun.Tap(Fusion + "fusionlist/m_listDrag/fusion_slot_0");
		GameRun.Until(Fusion + "FusionCharDetail/bt_select");
		GameRun.Tap(Fusion + "FusionCharDetail/bt_select");
		GameRun.Until(() => Text(Fusion + "bt_fusion/text_money") == "100");

		GameRun.Tap(Fusion + "bt_fusion");
		GameRun.Until(() => EngineLoop.SceneName == "SceneFusion" && EngineLoop.Find("SceneFusion/Touch to skip") != null);
		EngineLoop.Wait(1);
		GameRun.Tap("SceneFusion");
		// the reply's 100 exp takes the hero to level 2
		GameRun.Until(() => Text("SceneFusion/Canvas/img_bg/text_addition/text_hp") == "864");
		Assert.Equal("800", Text("SceneFusion/Canvas/img_bg/text_value/text_hp"));

		// back home, the hero's page opens on its fusion tab
		GameRun.Tap("SceneFusion/bt_back");
		GameRun.Until(Fusion + "bt_fusion");
		Assert.Equal("ARIN", Text(Manage + "/TextHeroName"));
		// the save that the reply brought: the fed hero is gone, the hero kept its exp
		Assert.Null(GamePlay.data.CharList.CharSlotFromCharID("c5"));
		Assert.Equal(100, (int)GamePlay.data.CharList.CharSlotFromCharID("c1").m_nExp);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void LimitBreakIsAskedForAndShown()
	{
		OpenHero(1, true);
		PickMaterial("he001_arin");
		// a capped hero fed one of its equal: limit break at 5 x 1 x 100 gold
		Assert.Equal("500", Text(Fusion + "bt_limitbreak/text_money"));

		// a plain fusion would spend a limit-break material: it asks first
		GameRun.Tap(Fusion + "bt_fusion");
		GameRun.Until("GameDialog_OK_CANCEL(Clone)/DLG/dialog/message");
		Assert.Equal("fusion_has_limitbreak_heroes", Text("GameDialog_OK_CANCEL(Clone)/DLG/dialog/message"));
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until(() => EngineLoop.SceneName == "SceneFusion" && EngineLoop.Find("SceneFusion/Touch to skip") != null);
		EngineLoop.Wait(1);
		GameRun.Tap("SceneFusion");
		GameRun.Until("popUp_limitBreak(Clone)/popup/popUp_/bt_ok/bt_ok");
		GameRun.Tap("popUp_limitBreak(Clone)/popup/popUp_/bt_ok/bt_ok");
		GameRun.Until(() => EngineLoop.Find("popUp_limitBreak(Clone)") == null);
		GameRun.Until("SceneFusion/bt_back");
		// the save keeps it: one class up, five levels more, the equal fed
		CharacterSlot c4 = GamePlay.data.CharList.CharSlotFromCharID("c4");
		Assert.Equal(1, c4.CLASS);
		Assert.Equal(10, (int)c4.m_nLevelMax);
		Assert.Null(GamePlay.data.CharList.CharSlotFromCharID("c5"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void EvolutionTurnsAHeroIntoItsNextForm()
	{
		OpenHero(1, true);
		GameRun.Until(() => EngineLoop.Find(Manage + "/he001_arin(Clone)") != null);
		GameRun.Tap(Manage + "/ManageButton/evolveTab");
		// the price is the level cap x 1000; each material shows what is held of what is needed
		GameRun.Until(() => Text(Manage + "/TabEvolve/evolveButton/text_gold") == "5000");
		Assert.Equal("1/1", Text(Manage + "/TabEvolve/EvoItemSlot/evomat_2/text_use"));
		Assert.Equal("1000", Text(Manage + "/TabEvolve/StatusDetail/FutureStatus/TextHP"));

		GameRun.Tap(Manage + "/TabEvolve/evolveButton");
		GameRun.Until(() => EngineLoop.SceneName == "SceneEvolution" && EngineLoop.Find("SceneEvolution/Touch to skip") != null);
		EngineLoop.Wait(1);
		GameRun.Tap("SceneEvolution");
		EngineLoop.Wait(0.5f);
		Assert.NotNull(EngineLoop.Find("he003_arinblaze(Clone)"));
		// the evolution's clip ends in the congratulation, then back
		GameRun.Until("popUp_evo(Clone)/popup/popUp_/bt_ok/bt_ok");
		GameRun.Tap("SceneEvolution/bt_back");

		// home opens the evolved hero's page, from the save the reply brought
		GameRun.Until(Manage + "/TabInfo/characterHeader/TextHeroName", 10);
		Assert.Equal("Arin the Blaze : Blade of Embers", Text(Manage + "/TabInfo/characterHeader/TextHeroName"));
		Assert.Equal(0, GamePlay.data.Player.Gold);
		Assert.Empty(EngineLoop.Errors);
	}
}
