using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start, through the game's own scenes as the Player plays them against the server stand-in:
// the splash's first-run language choice, the publisher choice, the title's sign-up on to the
// world map and the saved player's log-in, and the test account scene.
public class StartTests
{
	[Fact]
	public void SplashAsksTheLanguageOnceAndRemembersIt()
	{
		GameRun.Launch();
		EngineLoop.Paced = false;
		GameRun.Until("selectLang/toggle_thai");
		GameRun.Tap("selectLang/toggle_thai");
		Assert.True(EngineLoop.Send("SceneSplash", "OnGo"));
		GameRun.Until(() => EngineLoop.SceneName == "SceneTitle");
		Assert.Equal(1, PlayerPrefs.GetInt("notfirst"));
		// the A key let go while the title loads (as a name typed on a keyboard lets it go) wipes
		// nothing saved
		GameRun.Until(() => SceneManage.IsReady());
		Assert.True(EngineLoop.Key("A"));
		Assert.Equal(1, PlayerPrefs.GetInt("notfirst"));

		// the second launch goes on to the title by itself, in the chosen language
		EngineLoop.LoadScene("SceneSplash");
		GameRun.Until(() =>
		{
			Assert.Null(EngineLoop.Find("selectLang"));
			return EngineLoop.SceneName == "SceneTitle";
		});
		Assert.Equal(1, OptionSetting.GetCurLanguage());
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void PublisherChoiceTakesOnlyAKnownCodeAndStoresIt()
	{
		GameRun.Launch("ScenePublisher");
		EngineLoop.Paced = false;
		GameRun.Until("ScenePublisher/CanvasDlgNativePublisher/Dialog/bt_submit");
		GameRun.Tap("ScenePublisher/CanvasDlgNativePublisher/Dialog/bt_submit");
		GameRun.Until("GameDialog(Clone)");
		Assert.Equal("Invalid Publisher", EngineLoop.Find("GameDialog(Clone)/DLG/dialog/header").GetComponent<TypogenicText>().Text);
		Assert.False(PlayerPrefs.HasKey("publisher_ref"));

		Assert.True(EngineLoop.Type("ScenePublisher/CanvasDlgNativePublisher/Dialog/input_FieldName", "echovhkg"));
		GameRun.Tap("ScenePublisher/CanvasDlgNativePublisher/Dialog/bt_submit");
		GameRun.Until(() => EngineLoop.SceneName == "SceneTitle");
		Assert.Equal("echovhkg", PlayerPrefs.GetString("publisher_ref"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void NewGuestSignsUpAndReachesTheMapThenLogsInAgain()
	{
		GameRun.ToMap("Mira Stone");

		Assert.Equal("Mira Stone", UserDetails.get().display_name);
		Assert.Equal("guest1001", JsonMapper.ToObject(PlayerPrefs.GetString("UserDetails"))["init_id"].ToString());
		Assert.Equal(5000, GamePlay.data.Player.Gold);
		Assert.Equal(1, GamePlay.data.Player.LEVEL);
		Assert.Equal("he1", HeroDataBase.CharData("he1").Name);
		// the first chapter is open, the other nine are locked
		Assert.Equal(9, EngineLoop.Dump().Split('\n').Count(l => l == "LockButton(Clone)"));
		// the day's news, which the home opened at 10 frames a second, closed by its own control,
		// gave the game its 60 back
		Assert.Equal(60, Application.targetFrameRate);

		// the next launch logs the saved player in and goes home
		EngineLoop.LoadScene("SceneSplash");
		GameRun.Until("SceneTitle/Touch To Start", 60);
		GameRun.Tap("SceneTitle/Touch To Start");
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS", 60);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void CancelledFacebookLogInBringsTheLogInDialogBack()
	{
		GameRun.Launch();
		GameRun.Until("selectLang/toggle_english");
		GameRun.Tap("selectLang/toggle_english");
		Assert.True(EngineLoop.Send("SceneSplash", "OnGo"));
		GameRun.Until("GameDialog(Clone)/DLG/button/buttonOK", 60);
		GameRun.Ok("GameDialog(Clone)");
		GameRun.Until("SceneTitle/Touch To Start", 60);
		GameRun.Tap("SceneTitle/Touch To Start");
		GameRun.Until("LoginDialog(Clone)/FacebookButton");
		GameObject dialog = EngineLoop.Find("LoginDialog(Clone)");

		// the player confirms the question; the sign-in service answers, cancelled, on a later frame
		GameRun.Tap("LoginDialog(Clone)/FacebookButton");
		GameRun.Until("GameDialog_OK_CANCEL(Clone)/DLG/button/buttonOK");
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until(() => dialog == null && EngineLoop.Find("LoginDialog(Clone)/GuestButton") != null);
		GameRun.Tap("LoginDialog(Clone)/GuestButton");
		GameRun.Until("CanvasDlgGuest(Clone)/DialogGuest/InputField");
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void AccountScenePicksServerAndOptions()
	{
		GameRun.Launch("SceneAccount");
		EngineLoop.Paced = false;
		GameRun.Until("SceneAccount/Text_server");
		Assert.Equal("Server sea", EngineLoop.Find("SceneAccount/Text_server").GetComponent<Text>().text);

		// the scene shows its options from the start
		GameRun.Tap("SceneAccount/Canvas/Toggle_Thai");
		Assert.True(EngineLoop.Send("SceneAccount", "OnClick", "1"));
		Assert.Equal("Server thaidev", EngineLoop.Find("SceneAccount/Text_server").GetComponent<Text>().text);
		Assert.Equal("thaidev", PlayerPrefs.GetString("server"));

		Assert.True(EngineLoop.Send("SceneAccount", "OnClick", "4"));
		GameRun.Until(() => EngineLoop.SceneName == "SceneTitle");
		Assert.Equal(1, OptionSetting.GetCurLanguage());
		Assert.Equal("brivania", PlayerPrefs.GetString("publisher"));
		Assert.Empty(EngineLoop.Errors);
	}
}
