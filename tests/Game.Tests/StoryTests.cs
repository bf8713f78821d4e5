using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The story past the intro (which the start plays): the served chapter that waits for the new
// player's first way home from an area map, run by the story runtime: a talk that pages and names
// the player, a lock, an arrow, a tutorial dialog, a wait for the player's tap, a saved switch and a
// cinematic that hands on to the next scene.
public class StoryTests
{
	[Fact]
	public void TutorialChapterTalksLocksPointsWaitsForTheTapAndPlaysACinematic()
	{
		GameRun.ToMap();
		GameRun.Tap("SceneMap/Place_1");
		GameRun.Until(() => EngineLoop.Find("SceneAreaMap/area_field") != null && SceneManage.m_bMainSceneInit && !SceneManage.m_bShowFadeIn && !SceneManage.m_bLoadResource && !CallService.Use().IsLoading());
		GameRun.Tap("btHome");
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS", 10);

		// three lines a page: a tap shows the page whole, the next turns it, the last ends the talk
		const string T = "TalkScreen(Clone)/Canvas/";
		GameRun.Until(T + "border");
		GameRun.Tap(T + "border");
		Assert.StartsWith("Welcome home, Mira Stone!", EngineLoop.Find(T + "TextTalk").GetComponent<Text>().text);
		Assert.Equal("LYRA", EngineLoop.Find(T + "TextName").GetComponent<Text>().text);
		GameRun.Tap(T + "border");
		GameRun.Until(() => EngineLoop.Find(T + "TextTalk").GetComponent<Text>().text == "Your portrait keeps your options.\n", 3);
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
}
