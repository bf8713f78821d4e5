using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// The start as the Player runs it, for the tests: the server stand-in in-process on a free port,
// a fresh engine (empty PlayerPrefs, a new data folder), the game's assembly registered with the
// SceneManage that every scene holds and what one scene holds beside its controller (as the Player
// registers them), and the player's taps and sends from SceneSplash on.
public static class GameRun
{
	static string s_strServer;
	// what a first launch finds, as a new process has it: the server and publisher that CallService
	// starts with, no CallService yet (none loading), no fade, no story runtime, no pop-up pending
	// from a reply, no home kept from before (its team's models, a fusion or evolution to go back to)
	static readonly FieldInfo[] s_launchFields = { Field("m_strServer"), Field("m_strPublisher") };
	static readonly object[] s_launchValues = s_launchFields.Select(f => f.GetValue(null)).ToArray();
	static FieldInfo Field(string strName) => typeof(CallService).GetField(strName, BindingFlags.Static | BindingFlags.NonPublic);

	/// <summary>A first launch: a fresh engine pointed at the server stand-in, on the given scene.</summary>
	public static void Launch(string strScene = "SceneSplash")
	{
		if (s_strServer == null)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string strPort = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
			probe.Stop();
			GameServer.Start(strPort);
			s_strServer = "http://127.0.0.1:" + strPort;
		}
		Environment.SetEnvironmentVariable("GAME_SERVER", s_strServer);
		for (int i = 0; i < s_launchFields.Length; i++) s_launchFields[i].SetValue(null, s_launchValues[i]);
		Field("m_inst").SetValue(null, null);
		ActivityResult.ClearActivityResult();
		ScenePrepareS.ClearStatic();
		typeof(ScenePrepareS).GetField("m_gChars", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		SceneManage.m_bShowFadeIn = false;
		GamePlay.m_nCurrentAdventureMode = SelectAdventureMode.MODE_NORMAL;   // the home's adventure button opens the world map
		SceneBattle.ClearStatic();   // no kept heroes: the next battle loads its own
		typeof(SceneBattle).GetField("m_gPlayer", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		SceneSummon.ResetSaveSummonSatic();   // no stone picked yet (a zodiac stone is kept across visits)
		ChatBox.s_nRoomTypeMode = 0;   // the chat opens on the public room
		EngineLoop.Quit();   // the earlier run ends as the engine ends one: the chat client forgets its rooms and lines
		EngineLoop.Reset();
		StoryRuntime.ClearStory();
		PackageOffer.Obj = null;
		EngineLoop.Paced = true;
		EngineLoop.Register(typeof(SceneManage).Assembly, SceneHolds.Paths);
		Animator.Register(ClipEvents.Events);
		EngineLoop.LoadScene(strScene);
	}

	/// <summary>Runs frames until the condition holds; fails after the given simulated seconds.</summary>
	public static void Until(Func<bool> cond, float seconds = 30f)
	{
		for (int i = 0; !cond(); i++)
		{
			Assert.True(i < seconds * 60, "timed out in " + EngineLoop.SceneName);
			EngineLoop.Frame();
		}
	}

	/// <summary>Runs frames until an active object is at the path.</summary>
	public static void Until(string strPath, float seconds = 30f) => Until(() => EngineLoop.Find(strPath) != null, seconds);

	public static void Tap(string strPath) => Assert.True(EngineLoop.Tap(strPath), "nothing to tap at " + strPath);

	/// <summary>Taps a dialog's OK button (once no fade or call to the server holds the buttons); its
	/// closing clip ends it.</summary>
	public static void Ok(string strDialog)
	{
		GameObject dialog = EngineLoop.Find(strDialog);
		Until(() => !SceneManage.m_bShowFadeIn && !CallService.Use(null).IsLoading());
		Tap(strDialog + "/DLG/button/buttonOK");
		Until(() => !dialog, 2);
	}

	/// <summary>First launch of a new player, from the splash to the world map: the language, the
	/// download, a guest sign-up under the name, the intro and its story, the home and the day's
	/// bonus, the map.</summary>
	public static void ToMap(string strName = "Mira Stone")
	{
		Home(strName);
		Adventure();
	}

	/// <summary>The home's adventure button, once the home's pop-ups are done, on to the world map.</summary>
	public static void Adventure()
	{
		Until(() =>
		{
			if (!SceneManage.m_bShowFadeIn) EngineLoop.Send("ScenePrepareS", "OnButtonClick", "bt_adventure");
			return EngineLoop.SceneName == "SceneMap" && EngineLoop.Find("SceneMap/Place_1") != null;
		});
		Assert.Empty(EngineLoop.Errors);
	}

	/// <summary>The same first launch to the home, the day's bonus taken (it follows the check-in
	/// calendar) and the special bundle closed.</summary>
	public static void Home(string strName = "Mira Stone")
	{
		ToHome(strName);
		Until("DailyBonus(Clone)/bt_yes");
		Tap("DailyBonus(Clone)/bt_yes");
		CloseBundle();
	}

	/// <summary>Closes the special bundle that the home pops up once its chat is connected.</summary>
	public static void CloseBundle() => Close("bundlePopup3D(Clone)", "DLG/bt_close/bt_close");

	/// <summary>Taps the object's close button until the object is gone: a button takes no tap while a
	/// call to the server is in flight or a fade runs (HudInput), and a closing clip may end it.</summary>
	public static void Close(string strObject, string strButton)
	{
		Until(strObject + "/" + strButton);
		GameObject go = EngineLoop.Find(strObject);
		Until(() =>
		{
			if (go) EngineLoop.Tap(strObject + "/" + strButton);
			return !go;
		});
	}

	/// <summary>The same first launch as far as the home and its check-in calendar, closed.</summary>
	public static void ToHome(string strName = "Mira Stone")
	{
		Launch();
		Until("selectLang/toggle_english");
		Tap("selectLang/toggle_english");
		Assert.True(EngineLoop.Send("SceneSplash", "OnGo"));

		Until("GameDialog(Clone)/DLG/button/buttonOK", 60);
		Ok("GameDialog(Clone)");
		Until("SceneTitle/Touch To Start", 60);
		Tap("SceneTitle/Touch To Start");
		Until("LoginDialog(Clone)/GuestButton");
		Tap("LoginDialog(Clone)/GuestButton");
		Until("CanvasDlgGuest(Clone)/DialogGuest/InputField");
		Assert.True(EngineLoop.Type("CanvasDlgGuest(Clone)/DialogGuest/InputField", strName));

		// the intro movie, then the story: a tap shows a page whole, the next one turns it
		Until(() =>
		{
			if (EngineLoop.Find("TalkScreen(Clone)/Canvas/border") != null) EngineLoop.Tap("TalkScreen(Clone)/Canvas/border");
			return EngineLoop.SceneName == "ScenePrepareS";
		}, 60);

		// its close button answers once the home is up; its closing clip ends it
		Close("LogInEvent(Clone)", "DLG/bt_close");
	}

	/// <summary>The saved player's next launch, after the sign-up: the log-in, on to the home and its
	/// special bundle, closed.</summary>
	public static void HomeAsSavedPlayer()
	{
		ToHome();
		LogInAgain();
	}

	/// <summary>The next launch of the player signed up: the saved player's log-in, on to the home.</summary>
	public static void LogInAgain()
	{
		EngineLoop.LoadScene("SceneSplash");
		Until("SceneTitle/Touch To Start", 60);
		Tap("SceneTitle/Touch To Start");
		Until(() => EngineLoop.SceneName == "ScenePrepareS", 60);
		CloseBundle();
	}
}
