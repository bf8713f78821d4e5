using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The story past the intro (which the start plays): chapters at the home, in the file form the
// title downloads, run by the story runtime: a talk that pages and names the player, a lock, an
// arrow, a tutorial dialog, a wait for the player's tap, a saved switch, a cinematic that hands on
// to the next scene, and a battle, with its options.
public class StoryTests
{
	const string Chapter = @"{""text"":{""7"":{""en"":""Welcome, player!\nTwo\nThree\nFour"",""th"":""""}},""story"":{""0"":{
""condition"":{""switch"":[{""id"":0,""value"":2,""operator"":""==""}]},""script"":[
{""command"":""talk"",""text_id"":""7"",""talker_left"":""Arin"",""talker_right"":"""",""current_talk_side"":0},
{""command"":""lock"",""type"":""lock"",""except"":[""avatar""]},
{""command"":""arrow"",""type"":""down"",""text"":"""",""obj_target"":""avatar"",""pos_x"":0,""pos_y"":0},
{""command"":""tutorial"",""text"":""Your portrait opens the options"",""pos_x"":10,""pos_y"":20},
{""command"":""wait"",""type"":""game message"",""wait_time"":0,""wait_game_message"":""avatar""},
{""command"":""lock"",""type"":""lock none""},
{""command"":""switch change"",""type"":""set"",""switch_id"":[0],""switch_value"":[3]},
{""command"":""cinematic"",""type"":"""",""cinematic_name"":""cinematic01"",""next_scene"":""ScenePrepareS"",""music"":""""}]}}}";

	// the new player's home, where the chapter arrives as the title's download brings one: the
	// story file, then a fresh runtime
	static void Play(string strChapter)
	{
		GameRun.ToMap();
		Assert.True(EngineLoop.Send("SceneMap", "OnButtonBack"));
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS" && SceneManage.m_bMainSceneInit && !SceneManage.m_bShowFadeIn);
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "Story.json"), strChapter);
		StoryRuntime.ClearStory();
		StoryRuntime.Get().LoadStory();
		StoryRuntime.Get().RunStory();
	}

	[Fact]
	public void TutorialChapterTalksLocksPointsWaitsForTheTapAndPlaysACinematic()
	{
		Play(Chapter);

		// three lines a page: a tap shows the page whole, the next turns it, the last ends the talk
		const string T = "TalkScreen(Clone)/Canvas/";
		GameRun.Until(T + "border");
		GameRun.Tap(T + "border");
		Assert.StartsWith("Welcome, Mira Stone!\n", EngineLoop.Find(T + "TextTalk").GetComponent<Text>().text);
		Assert.Equal("ARIN", EngineLoop.Find(T + "TextName").GetComponent<Text>().text);
		GameRun.Tap(T + "border");
		EngineLoop.Wait(0.2f);
		Assert.Equal("Four\n", EngineLoop.Find(T + "TextTalk").GetComponent<Text>().text);
		GameRun.Tap(T + "border");

		GameRun.Until("TutorialDialog(Clone)/Canvas/dialog/Text");
		Assert.Equal("Your portrait opens the options", EngineLoop.Find("TutorialDialog(Clone)/Canvas/dialog/Text").GetComponent<Text>().text);
		Assert.NotNull(EngineLoop.Find("TutorialArrow(Clone)/Canvas/dialog/down"));
		Assert.True(StoryRuntime.Get().IsLock("bt_chat"));
		Assert.False(StoryRuntime.Get().IsLock("avatar"));
		GameRun.Tap("TutorialDialog(Clone)");
		GameRun.Until(() => !StoryRuntime.Get().IsTalking(), 1);

		// the awaited tap opens the options, and the chapter goes on to the cinematic
		GameRun.Tap("ScenePrepareS/main_obj/PlayerConsole/playerConsole/avatar");
		GameRun.Until(() => EngineLoop.SceneName == "SceneCinematic", 10);
		Assert.False(StoryRuntime.Get().IsLockMode());
		Assert.Equal(3, GamePlay.data.Player.GAMESWITCH[0]);
		GameRun.Until("cinematic01(Clone)", 5);
		// its clip's end hands on
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS", 5);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ChapterTakesThePlayerIntoABattleWhoseOptionsTurnTheCameraAndGoHome()
	{
		Play(@"{""text"":{},""story"":{""0"":{""condition"":{""switch"":[{""id"":0,""value"":2,""operator"":""==""}]},""script"":[
{""command"":""switch change"",""type"":""set"",""switch_id"":[0],""switch_value"":[3]},
{""command"":""to battle"",""zone_id"":""0"",""map_id"":""101"",""next_script_condition"":"""",""victory"":""false""}]}}}");
		// the options button answers once the battle is set up
		GameRun.Until(() => EngineLoop.Tap("SceneBattle/Setting") && EngineLoop.Find("battle_option(Clone)") != null);
		const string B = "battle_option(Clone)/DLG/";
		EngineLoop.Wait(0.3f);
		// the camera goes through its three locks (the term "CAM" shows its number) and back to automatic
		foreach (string strCam in new[] { "CAM", "CAM", "CAM", "CAM_AUTO" })
		{
			Tap(B + "bt_cam");
			Assert.Equal(strCam, EngineLoop.Find(B + "bt_cam/text").GetComponent<TypogenicText>().Text);
		}
		Tap(B + "bt_continue");
		Assert.Null(EngineLoop.Find("battle_option(Clone)"));

		// home, once confirmed, leaves the stage through the server
		Tap("SceneBattle/Setting");
		Tap(B + "bt_home");
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS", 10);
		Assert.Empty(EngineLoop.Errors);
	}

	// a button's callback runs once its click animation has played
	static void Tap(string strPath)
	{
		GameRun.Tap(strPath);
		EngineLoop.Wait(0.3f);
	}
}
