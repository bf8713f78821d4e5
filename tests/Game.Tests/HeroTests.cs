using UnityEngine;
using Xunit;

// Heroes, fusion, evolution and limit break, as the player reaches them from the home screen
// (ScenePrepareS) against the server stand-in.
public class HeroTests
{
	const string List = "CharacterListPage(Clone)/HeroList/m_listDrag";
	const string Manage = "CharacterManage(Clone)";
	const string Equip = Manage + "/CharacterEquipment/";

	static string Text(string strPath) => EngineLoop.Find(strPath)?.GetComponent<TypogenicText>().Text;

	// the new player from the world map back home, then the home's hero button
	static void OpenHeroList()
	{
		GameRun.ToMap();
		Assert.True(EngineLoop.Send("SceneMap", "OnButtonBack"));
		GameRun.Until(() =>
		{
			if (EngineLoop.SceneName == "ScenePrepareS" && !SceneManage.m_bShowFadeIn)
				EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_hero");
			return EngineLoop.Find(List + "/bt_hero_2") != null;
		});
	}

	[Fact]
	public void HeroPageShowsInfoAndSkillsAndBrowsesOn()
	{
		OpenHeroList();
		Assert.Equal("Lyra", Text(List + "/bt_hero_1/TextName"));
		GameRun.Tap(List + "/bt_hero_1");
		GameRun.Until(Manage + "/TabInfo");
		Assert.Equal("Lyra : Healer", Text(Manage + "/TabInfo/characterHeader/TextHeroName"));
		Assert.Equal("360", Text(Manage + "/TabInfo/infoGroup/infoStat/ValueGroup/TextHP"));

		GameRun.Tap(Manage + "/ManageButton/skillButton");
		GameRun.Until(() => Text(Manage + "/TabCharacterSkill/SkillBox_Skill/SkillDetail/TextSkillName") == "HEALING LIGHT");
		GameRun.Tap(Manage + "/nextArrow");
		GameRun.Until(() => Text(Manage + "/TabCharacterSkill/SkillBox_Skill/SkillDetail/TextSkillName") == "POWER STRIKE");
		Assert.Equal("ARIN", Text(Manage + "/TextHeroName"));

		GameRun.Tap(Manage + "/backButton");
		GameRun.Until(() => EngineLoop.Find(Manage) == null && EngineLoop.Find(List) != null);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void EquippingASwordRaisesAttackAndIsSaved()
	{
		OpenHeroList();
		GameRun.Tap(List + "/bt_hero_1");
		GameRun.Until(Manage + "/TabInfo");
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
		GameRun.Tap(Manage + "/backButton");
		GameRun.Until(() => EngineLoop.Find(Manage) == null && EngineLoop.Find(List) != null);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void TeamChangeIsSavedAndHomeShowsTheNewTeam()
	{
		OpenHeroList();
		GameRun.Tap("CharacterListPage(Clone)/teamButton");
		EngineLoop.Wait(0.2f);
		GameRun.Tap("CharacterListPage(Clone)/TeamList/SlotGroup/slot1");
		EngineLoop.Wait(0.2f);
		Assert.Equal(2, GamePlay.GetCurrentTeam().numHero);
		Assert.Equal(string.Empty, GamePlay.data.CharList.CharSlotFromCharID("c1").m_strTeam);

		// back saves the team first, then the page plays its way out
		GameRun.Tap("CharacterListPage(Clone)/backButton");
		GameRun.Until(() => EngineLoop.Find("CharacterListPage(Clone)").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("OUT"));
		Assert.True(EngineLoop.Send("CharacterListPage(Clone)", "DestroyWindow"));
		GameRun.Until("ScenePrepareS/main_obj/star_2");
		EngineLoop.Wait(1);
		Assert.Null(EngineLoop.Find("ScenePrepareS/main_obj/star_3"));
		Assert.Empty(EngineLoop.Errors);
	}
}
