using UnityEngine;
using Xunit;

// The world map (chapters, the area map's stages, difficulty and star chests, the journey bar),
// the underworld and the zodiac, from the start against the server stand-in: the new player, who
// has passed no stage, and the saved player, who has passed chapters 1 to 9 (three stars each,
// chapter 1 on hard too). The tests stand for what the prefab files held (a list row's own
// component and art, the journey bar's spots); GameRun registers the scenes' treasure gauges,
// stage spots and zodiac button.
public class MapTests
{
    // From the world map into chapter 1's area map.
    static void ToAreaMap()
    {
        Assert.True(EngineLoop.Tap("SceneMap/Place_1"));
        GameRun.Until(() => EngineLoop.SceneName == "SceneAreaMap");
        EngineLoop.Wait(3);
    }

    // A tap once the scene has faded in (a button takes none before), and the frames its press
    // animation takes before it answers.
    static void Tap(string strPath)
    {
        GameRun.Until(() => !SceneManage.m_bShowFadeIn);
        GameRun.Tap(strPath);
        EngineLoop.Wait(0.5f);
    }

    static bool Plays(string strPath, string strState) => EngineLoop.Find(strPath).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(strState);

    [Fact]
    public void ChapterOpensItsAreaMapWhereOnlyOpenStagesStartAPreparation()
    {
        GameRun.ToMap();
        Assert.True(EngineLoop.Find("SceneMap/Place_1").GetComponent<MenuButton>().m_bEnable);
        Assert.False(EngineLoop.Find("SceneMap/Place_2").GetComponent<MenuButton>().m_bEnable);
        Tap("SceneMap/Place_2");
        EngineLoop.Wait(1);
        Assert.Equal("SceneMap", EngineLoop.SceneName);

        ToAreaMap();
        Assert.Equal(0, GamePlay.data.CurrentMapId);
        Assert.True(Plays("areaPos/areaSpot_0_1", "areaSpotIdle"));
        Assert.True(Plays("areaPos/areaSpot_0_2", "areaSpotLock"));
        Assert.True(Plays("areaSpot_0_1/star", "areaStar_0"));
        Assert.Equal("areaSpot_0_1", EngineLoop.Find("TextNewCursor").transform.parent.parent.name);

        // a chest the stars do not reach yet is shown but not claimed
        Tap("TreasureBar/tresure_1");
        Tap("TreasureClaimDialog(Clone)/DLG/bt_get");
        EngineLoop.Wait(1);
        Assert.False(GamePlay.data.Player.IsClaimedTreasure(0));
        Tap("TreasureClaimDialog(Clone)/DLG/bt_claim_close");
        Assert.Null(EngineLoop.Find("TreasureClaimDialog(Clone)"));
        // the chest answers a second tap too
        Tap("TreasureBar/tresure_1");
        Tap("TreasureClaimDialog(Clone)/DLG/bt_claim_close");
        Assert.Null(EngineLoop.Find("TreasureClaimDialog(Clone)"));

        // hard waits for a star on every stage
        Tap("levelAdjust/border");
        Tap("dialog_dificult_select/hard");
        EngineLoop.Wait(1);
        Assert.NotNull(EngineLoop.Find("GameDialog(Clone)"));
        Assert.Equal(0, GamePlay.GetCurrentMap().m_nCurrentDifficult);
        GameRun.Ok("GameDialog(Clone)");
        Tap("dialog_dificult_select/normal");

        Tap("area_field/areaPos/areaSpot_0_2");
        Assert.False(EngineLoop.Find("SceneAreaMap/PrepareBattleWindow")?.activeSelf ?? false);
        Tap("area_field/areaPos/areaSpot_0_1");
        EngineLoop.Wait(1);
        Assert.NotNull(EngineLoop.Find("SceneAreaMap/PrepareBattleWindow"));
        Assert.Equal("8", GamePlay.GetCurrentStage().MapID);
    }

    [Fact]
    public void SavedPlayersChaptersStarsHardAndHellAreOpenAndAClaimedChestEmpties()
    {
        GameRun.HomeAsSavedPlayer();
        GameRun.Adventure();
        for (int i = 1; i <= 10; i++)
            Assert.True(EngineLoop.Find("SceneMap/Place_" + i).GetComponent<MenuButton>().m_bEnable);
        // the last chapter, past the saved player's, opens on its first stage
        Tap("SceneMap/Place_10");
        GameRun.Until(() => EngineLoop.SceneName == "SceneAreaMap" && EngineLoop.Find("area_field/areaPos/areaSpot_9_2") != null);
        Assert.True(Plays("areaSpot_9_1", "areaSpotIdle"));
        Assert.True(Plays("areaSpot_9_2", "areaSpotLock"));
        Tap("SceneAreaMap/btBack");
        GameRun.Until(() => EngineLoop.SceneName == "SceneMap" && EngineLoop.Find("SceneMap/Place_1") != null);
        ToAreaMap();
        Assert.True(Plays("areaSpot_0_3/star", "areaStar_3"));
        Assert.NotNull(EngineLoop.Find("TreasureBar/tresure_3/box_open"));

        Tap("levelAdjust/border");
        Tap("dialog_dificult_select/hell");
        EngineLoop.Wait(1);
        Assert.Equal(2, GamePlay.GetCurrentMap().m_nCurrentDifficult);
        Assert.True(Plays("areaSpot_0_3/star", "areaStar_0"));
        Tap("levelAdjust/border");
        Tap("dialog_dificult_select/hard");
        EngineLoop.Wait(1);
        Assert.Equal(1, GamePlay.GetCurrentMap().m_nCurrentDifficult);
        Assert.NotNull(EngineLoop.Find("border/text_hard"));
        Assert.Null(EngineLoop.Find("border/text_normal"));
        Assert.True(Plays("areaSpot_0_3/star", "areaStar_3"));
        Assert.Null(EngineLoop.Find("TreasureBar"));

        Tap("levelAdjust/border");
        Tap("dialog_dificult_select/normal");
        EngineLoop.Wait(1);
        Assert.NotNull(EngineLoop.Find("border/text_normal"));
        Assert.True(Plays("areaSpot_0_3/star", "areaStar_3"));
        Assert.Equal("0", PlayerPrefs.GetString(GamePlay.data.Player.PLAYERID + "_diff_Adventure").Split(',')[0]);

        Tap("TreasureBar/tresure_1");
        EngineLoop.Wait(1);
        Assert.Equal("POTION", Text("TreasureClaimDialog(Clone)/DLG/items_3/item_1/text_name"));
        Tap("TreasureClaimDialog(Clone)/DLG/bt_get");
        EngineLoop.Wait(3);
        Assert.True(GamePlay.data.Player.IsClaimedTreasure(0));
        Assert.NotNull(EngineLoop.Find("TreasureBar/tresure_1/box_empty"));
        Assert.NotNull(EngineLoop.Find("TreasureBar/tresure_2/box_open"));
        Assert.Null(EngineLoop.Find("TreasureClaimDialog(Clone)/DLG/bt_get"));

        // the next chest claimed empties too, the first stays so
        GameRun.Ok("GameDialog(Clone)");
        Tap("TreasureClaimDialog(Clone)/DLG/bt_claim_close");
        Tap("TreasureBar/tresure_2");
        EngineLoop.Wait(1);
        Tap("TreasureClaimDialog(Clone)/DLG/bt_get");
        EngineLoop.Wait(3);
        Assert.NotNull(EngineLoop.Find("TreasureBar/tresure_2/box_empty"));
        Assert.NotNull(EngineLoop.Find("TreasureBar/tresure_1/box_empty"));
        Assert.Empty(EngineLoop.Errors);
    }

    static string Text(string strPath) => EngineLoop.Find(strPath).GetComponent<TypogenicText>().Text;

    [Fact]
    public void UnderworldOpensAfterMap70AndAGateListsItsStagesToFight()
    {
        GameRun.Home();
        GameRun.Until(() => !SceneManage.m_bShowFadeIn);
        EngineLoop.Wait(1);
        Assert.True(EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_underworld"));
        GameRun.Until("GameDialog(Clone)/DLG/button/buttonOK");
        GameRun.Ok("GameDialog(Clone)");
        EngineLoop.Wait(1);
        Assert.Equal("ScenePrepareS", EngineLoop.SceneName);

        // the saved player has passed map 70
        GameRun.LogInAgain();
        GameRun.Until(() =>
        {
            if (!SceneManage.m_bShowFadeIn) EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_underworld");
            return EngineLoop.SceneName == "SceneUnderWorld";
        });
        GameRun.Until("gate_list/m_listDrag/gate_0/text_name");
        Assert.Equal("GATE OF DUSK", Text("gate_list/m_listDrag/gate_0/text_name"));

        // a silver gate, shut to a player with no silver key, opens for diamonds
        Tap("gate_list/m_listDrag/gate_1");
        GameRun.Until("GameDialog_OK_CANCEL_Lock(Clone)/DLG/button/buttonOK");
        GameRun.Ok("GameDialog_OK_CANCEL_Lock(Clone)");
        GameRun.Until("UnderWorldBox(Clone)/DLG/bt_close");
        Assert.Equal("GATE OF EMBERS", Text("UnderWorldBox(Clone)/DLG/haeder_bar/text"));
        Assert.Equal(40, GamePlay.data.Player.Diamond);
        Assert.NotNull(EngineLoop.Find("UnderWorldBox(Clone)/DLG/text_time"));
        Tap("UnderWorldBox(Clone)/DLG/bt_close");
        GameRun.Until(() => EngineLoop.Find("UnderWorldBox(Clone)") == null);

        Tap("gate_list/m_listDrag/gate_0");
        GameRun.Until("UnderWorldBox(Clone)");
        Assert.Null(EngineLoop.Find("underworldMain/gate_list"));
        GameRun.Until("list_0/player_info/text_name", 2);
        Assert.Equal("Dusk Hollow", Text("list_0/player_info/text_name"));
        Assert.Equal("3", Text("list_0/bt_fight_0/text_energy"));
        Assert.Null(EngineLoop.Find("list_0/text_time"));

        // the gate's own stage, which the saved player has not passed, offers no raid
        Tap("list_0/bt_fight_0");
        GameRun.Until("SceneUnderWorld/UnderWorldPrepareBattleWindows/PrepareBattleDialog/BattleButton");
        Assert.Null(EngineLoop.Find("SceneUnderWorld/UnderWorldPrepareBattleWindows/PrepareBattleDialog/star"));
        Assert.Equal("200", GamePlay.GetCurrentStage().MapID);
        GameRun.Tap("SceneUnderWorld/UnderWorldPrepareBattleWindows/PrepareBattleDialog/RaidMenu/button_raid_1");
        EngineLoop.Wait(0.5f);
        Assert.Null(EngineLoop.Find("GameDialog_OK_CANCEL(Clone)"));
    }

    [Fact]
    public void ZodiacShowsTheOpenSignCountingDownAndItsStagesToFight()
    {
        GameRun.HomeAsSavedPlayer();
        GameRun.Adventure();
        Tap("SceneMap/bt_zodiac");
        GameRun.Until(() => EngineLoop.SceneName == "SceneZodiac");
        GameRun.Until("symbol_group/symbol_0/text_time");
        EngineLoop.Wait(0.5f);
        Assert.Matches(@"^\d+ : \d\d : \d\d$", Text("symbol_group/symbol_0/text_time"));
        Assert.Null(EngineLoop.Find("symbol_group/symbol_1"));

        Tap("symbol_group/symbol_0");
        GameRun.Until("ZodiacStageBox(Clone)");
        Assert.Equal("ARIES", Text("ZodiacStageBox(Clone)/DLG/haeder_bar/text"));
        GameRun.Until("list_0/player_info/text_level", 2);
        Assert.Equal("Level 3", Text("list_0/player_info/text_level"));
        Tap("list_0/bt_fight_0");
        // the zodiac's own preparation (no star row) sends the zodiac's battle; its own stage, which
        // the saved player has not passed, offers no raid
        const string P = "SceneZodiac/ZodiacPrepareBattleWindows/PrepareBattleDialog/";
        GameRun.Until(P + "BattleButton");
        Assert.Null(EngineLoop.Find(P + "star"));
        Assert.Equal("270", GamePlay.GetCurrentStage().MapID);
        GameRun.Tap(P + "RaidMenu/button_raid_1");
        EngineLoop.Wait(0.5f);
        Assert.Null(EngineLoop.Find("GameDialog_OK_CANCEL(Clone)"));
        Tap(P + "BattleButton");
        GameRun.Until(() => EngineLoop.SceneName == "SceneBattle");
    }

    [Fact]
    public void AZodiacStonePickedFromTheSummonListSetsThePrice()
    {
        GameRun.HomeAsSavedPlayer();
        GameRun.Until(() =>
        {
            if (!SceneManage.m_bShowFadeIn && EngineLoop.Find("ScenePrepareS") != null) EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_summon");
            return EngineLoop.SceneName == "SceneSummon";
        });
        Tap("Button Stone/bt_stone_zodiac");
        GameRun.Until("Zodiac_Stone_List/DLG/m_listDrag/zodiac_stone_7");
        Tap("zodiac_stone_3/dialog/bt_stone");
        GameRun.Until("stone4(Clone)");
        Assert.Null(EngineLoop.Find("Zodiac_Stone_List/DLG"));
        Assert.Equal("20", Text("Button Summon/bt_summon/text_value"));
        Assert.Equal("200", Text("Button Summon/bt_summon_10/text_value"));
    }

    // The journey bar as the battle makes it for the chosen stage (8, one wave): the prefab's
    // first and last spots six units apart.
    [Fact]
    public void JourneyIconSlidesFromTheFirstSpotToTheNextWave()
    {
        GameRun.ToMap();
        ((GameObject)Resources.Load("Battle_UI/journey_bar")).transform.Find("DLG/spot_2").position = new Vector3(6, 0, 0);
        JourneyBar bar = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Battle_UI/journey_bar"))).GetComponent<JourneyBar>();
        EngineLoop.Wait(0.5f);
        Transform icon = bar.transform.Find("DLG/journeyIcon");
        Assert.Equal("GREEN FIELD [1]", bar.transform.Find("DLG/header").GetComponent<TypogenicText>().Text);
        Assert.Equal(0f, icon.position.x);

        // the bar comes in and its clip sets the icon off
        bar.Show();
        EngineLoop.Wait(1);
        Assert.Equal(6f, icon.position.x);
    }
}
