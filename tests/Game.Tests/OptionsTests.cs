using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Options and profile, from the home's avatar as the player opens them, against the server
// stand-in: sound and notifications (the push registration goes to push_set.php again), nationality
// and avatar, language, credits, log-out and the studio account's link; and the developer tools'
// scenes, which nothing loads, loaded as a test scene.
public class OptionsTests
{
	const string O = "option_setting(Clone)";

	// the new player's home, and the options dialog opened from the avatar
	static void Options()
	{
		GameRun.ToMap();
		Assert.True(EngineLoop.Send("SceneMap", "OnButtonBack"));
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS" && SceneManage.m_bMainSceneInit && !SceneManage.m_bShowFadeIn);
		Tap("ScenePrepareS/main_obj/PlayerConsole/playerConsole/avatar");
	}

	// a button's callback runs once its click animation has played
	static void Tap(string strPath)
	{
		GameRun.Tap(strPath);
		EngineLoop.Wait(0.3f);
	}

	[Fact]
	public void SoundAndNotificationsAreSavedAndThePushRegistrationIsSentAgain()
	{
		Options();
		// the title handed the push provider's registration id to push_set.php
		Assert.StartsWith("push-", GameOption.STRNOTI_ID);
		Tap(O + "/DLG/button_header/bt_option");
		Tap(O + "/DLG/tab_option/music_bar/bt_music_minus");
		Tap(O + "/DLG/tab_option/sound_bar/bt_sound_plus");
		Tap(O + "/DLG/tab_option/check_box_noti");
		Assert.Equal(0.9f, EngineLoop.Find(O + "/DLG/tab_option/music_bar/bar_scale").transform.localScale.x, 3);
		Assert.Equal(0.9f, SceneManage.m_Music.GetComponent<AudioSource>().volume, 3);
		Assert.Equal(1f, GameOption.SOUND_VOLUME);

		// closing with notifications changed registers again; the reply closes the dialog
		Tap(O + "/DLG/button_header/bt_option_close");
		GameRun.Until(() => EngineLoop.Find(O) == null, 5);
		Assert.False(CallService.Use(null).IsLoading());
		Assert.Equal(0.9f, PlayerPrefs.GetFloat("musicvalue"), 3);
		Assert.Equal(0, PlayerPrefs.GetInt("noti"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void GoingToTheBackgroundSchedulesTheEnergyReminderAndComingBackCatchesUp()
	{
		// the saved player has spent energy: 12 of 30, a point every five minutes
		GameRun.HomeAsSavedPlayer();
		var log = new System.IO.StringWriter();
		var stderr = Console.Error;
		Console.SetError(log);
		try { EngineLoop.Background(600); }
		finally { Console.SetError(stderr); }
		Assert.Contains("notification 5 cancelled", log.ToString());
		Assert.Contains("notification 5 scheduled in 5400 s", log.ToString());
		Assert.DoesNotContain("notification 6", log.ToString());
		EngineLoop.Frame();
		Assert.Equal(14, GamePlay.data.Player.Stamina);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void NationalityAndAvatarAreSavedByTheServerOnlyWhenChanged()
	{
		Options();
		Assert.Equal("Mira Stone", EngineLoop.Find(O + "/DLG/tab_account/text_user_name_show").GetComponent<TextMesh>().text);
		Tap(O + "/DLG/tab_account/bt_change_nationality");
		// the list shows its first rows; dragged up, its first row comes round as the third, Japan
		Assert.Null(EngineLoop.Find("NationalitySelectorBox(Clone)/m_listDrag/list_2"));
		Assert.True(EngineLoop.Drag("NationalitySelectorBox(Clone)/m_listDrag/list_0", new Vector2(0, 170)));
		EngineLoop.Wait(1);
		Tap("NationalitySelectorBox(Clone)/m_listDrag/list_0");
		Assert.Equal("JAPAN", EngineLoop.Find("NationalitySelectorBox(Clone)/DLG/text_current").GetComponent<TypogenicText>().Text);
		Tap("NationalitySelectorBox(Clone)/DLG/bt_close");
		GameRun.Until(() => EngineLoop.Find("NationalitySelectorBox(Clone)") == null, 5);
		Assert.Equal("JAPAN", EngineLoop.Find(O + "/DLG/tab_account/text_flag_show_group/text_flag_show").GetComponent<TextMesh>().text);
		Assert.Equal("token1001", GamePlay.data.Player.StrToken);

		// unchanged, the selector closes without a call
		GamePlay.data.Player.StrToken = "kept";
		Tap(O + "/DLG/tab_account/bt_change_nationality");
		Tap("NationalitySelectorBox(Clone)/DLG/bt_close");
		Assert.Null(EngineLoop.Find("NationalitySelectorBox(Clone)"));
		Assert.Equal("kept", GamePlay.data.Player.StrToken);

		// the list is off until its button shows it; the fifth cell is avatar 5; going back saves it and closes the list
		Assert.Null(EngineLoop.Find(O + "/avatar_dialog_list"));
		Tap(O + "/DLG/tab_account/bt_profile_change");
		Tap(O + "/avatar_dialog_list/m_listDrag/list_4");
		Assert.Equal(5, GamePlay.data.Player.AVATARID);
		Assert.Equal(5, EngineLoop.Find(O + "/avatar_dialog_list/avatar_pic").GetComponent<UserAvatar>().m_avatarId);
		Tap(O + "/avatar_dialog_list/avatar_back");
		GameRun.Until(() => EngineLoop.Find(O + "/avatar_dialog_list") == null, 5);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void LanguageCreditsAndLogOut()
	{
		Options();
		Tap(O + "/DLG/button_header/bt_misc");
		Assert.Null(EngineLoop.Find(O + "/lang_selector"));
		Tap(O + "/DLG/tab_misc/bt_lang");
		Tap(O + "/lang_selector/check_box_thai");
		Assert.Equal(1, OptionSetting.GetCurLanguage());
		Assert.Equal(1, PlayerPrefs.GetInt("notfirst"));
		Tap(O + "/lang_selector/lang_back");
		GameRun.Until(() => EngineLoop.Find(O + "/lang_selector") == null, 5);

		// the credits stand over the hidden home until a tap
		Tap(O + "/DLG/tab_misc/bt_credit");
		GameRun.Until("SceneCredit", 5);
		Assert.Null(EngineLoop.Find("ScenePrepareS"));
		GameRun.Tap("SceneCredit");
		GameRun.Until("ScenePrepareS", 5);
		Assert.Null(EngineLoop.Find("SceneCredit"));

		// log-out, once confirmed, forgets the saved player and starts again from the splash
		Tap(O + "/DLG/button_header/bt_account");
		Tap(O + "/DLG/tab_account/bt_logout");
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until(() => EngineLoop.SceneName == "SceneTitle", 10);
		Assert.False(PlayerPrefs.HasKey("Token"));
		Assert.False(PlayerPrefs.HasKey("UserDetails"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void LinkingAStudioAccountAsksFirstAndEndsTheSessionOnceLinked()
	{
		Options();
		Tap(O + "/DLG/tab_account/bt_fun_connect");
		// an existing account: its log-in dialog links it, with no sign-up
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		const string L = "CanvasDlgNativeLogin(Clone)/DialogGuest/";
		GameRun.Until(L + "bt_submit");
		Assert.Null(EngineLoop.Find(L + "bt_register"));
		Assert.True(EngineLoop.Type(L + "input_FieldName", "mira@mail.example"));
		Assert.True(EngineLoop.Type(L + "input_FieldPass", "secret"));
		Tap(L + "bt_submit");
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		GameRun.Until("GameDialog(Clone)/DLG/button/buttonOK", 5);
		Assert.Null(EngineLoop.Find("CanvasDlgNativeLogin(Clone)"));
		// the next session loads the linked account: the saved log-in stays
		GameRun.Ok("GameDialog(Clone)");
		GameRun.Until(() => EngineLoop.SceneName == "SceneTitle", 10);
		Assert.True(PlayerPrefs.HasKey("UserDetails"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void TestScenesPickATestBattleSpawnModelsBrowseShadowsAndPlayASkill()
	{
		// the title's test button logs the saved player in straight to the hero test picker
		GameRun.ToHome();
		EngineLoop.LoadScene("SceneSplash");
		GameRun.Until("SceneTitle/Touch To Start", 60);
		Assert.True(EngineLoop.Send("SceneTitle", "ToTestAsset"));
		GameRun.Tap("SceneTitle/Touch To Start");
		const string C = "SceneSelectHeroForTest/Canvas/";
		// the first slots hold the battle scene's own hero and monster; the second take the picks
		GameRun.Until(() => EngineLoop.Find(C + "hero_group/Button_h2")?.GetComponent<Button>().interactable == true, 60);
		Assert.Equal("8\nhe008_dorn", EngineLoop.Find(C + "hero_group/Button_h1").GetComponent<Text>().text);
		Assert.Equal("123\nmo123_giantslime", EngineLoop.Find(C + "enemy_group/Button_h1").GetComponent<Text>().text);
		GameRun.Tap(C + "hero_group/Button_h2");
		GameRun.Tap("char_select/hero_group/bt_1");
		GameRun.Tap(C + "enemy_group/Button_h2");
		GameRun.Tap("char_select/hero_group/bt_0");
		Assert.Equal("2\nhe002_lyra", EngineLoop.Find(C + "hero_group/Button_h2").GetComponent<Text>().text);
		Assert.Equal("1\nmo001_slime", EngineLoop.Find(C + "enemy_group/Button_h2").GetComponent<Text>().text);
		// a level below 1 is taken as 1
		Assert.True(EngineLoop.Type(C + "InputFieldHLV", "0"));
		Assert.True(EngineLoop.Send("SceneSelectHeroForTest", "OnButtonGo"));
		Assert.Equal("1", EngineLoop.Find(C + "InputFieldHLV").GetComponent<InputField>().text);
		GameRun.Until(() => new[] { "Hpbar_Dorn", "Hpbar_Lyra", "Hpbar_Giant Slime", "Hpbar_Slime" }.All(h => EngineLoop.Find(h) != null), 10);
		Assert.Equal("SceneBattleS", EngineLoop.SceneName);

		// each tap on the performance scene adds a model, on alternate sides
		EngineLoop.LoadScene("SceneTestPerformance");
		for (int i = 0; i < 3; i++) GameRun.Tap("SceneTestPerformance");
		float[] xs = UnityEngine.Object.FindObjectsOfType<GameCharacter>().Where(c => c.name == "UndeadHorseMan(Clone)").Select(c => c.transform.position.x).ToArray();
		Assert.Equal(new[] { -2f, 0f, 2f }, xs.OrderBy(x => x));

		// the shadow check shows the first character with its shadow, takes a new size in percent,
		// and goes on by id, around the ends, or by name
		EngineLoop.LoadScene("SceneShadowCheck");
		GameRun.Until("he001_arin(Clone)/shdwGround(Clone)");
		Assert.Equal("Shadow : 1 Size : M", EngineLoop.Find("SceneShadowCheck/TextData").GetComponent<Text>().text);
		Transform shadow = EngineLoop.Find("he001_arin(Clone)/shdwGround(Clone)").transform;
		Vector3 size = shadow.localScale;
		Assert.True(EngineLoop.Type("SceneShadowCheck/InputField_shadow", "150"));
		Assert.Equal(size * 1.5f, shadow.localScale);
		Assert.True(EngineLoop.Send("SceneShadowCheck", "OnPrevBtn"));
		GameRun.Until("mo123_giantslime(Clone)");
		Assert.True(EngineLoop.Type("SceneShadowCheck/InputField", "he2"));
		Assert.True(EngineLoop.Send("SceneShadowCheck", "OnSearch"));
		Assert.Equal("1", EngineLoop.Find("SceneShadowCheck/InputField_id").GetComponent<InputField>().text);
		Assert.Equal("he002_lyra", EngineLoop.Find("SceneShadowCheck/InputField").GetComponent<InputField>().text);
		// an id typed past the last character shows that no hero stands there
		Assert.True(EngineLoop.Type("SceneShadowCheck/InputField_id", "20"));
		Assert.True(EngineLoop.Send("SceneShadowCheck", "OnPrevBtn"));
		Assert.Equal("?????????????", EngineLoop.Find("SceneShadowCheck/TextData").GetComponent<Text>().text);

		// the skill script editor, on the character its scene names and a dummy six units off,
		// plays the first skill: a run to the dummy, the attack, and back at the attack's end event
		EngineLoop.LoadScene("SceneEditScript");
		GameRun.Until("he001_arin(Clone)");
		Transform hero = EngineLoop.Find("he001_arin(Clone)").transform;
		Assert.True(EngineLoop.Send("SceneEditScript", "ButtonAtk", "0"));
		GameRun.Until(() => hero.position.x > 4.5f, 3);
		GameRun.Until(() => hero.position.x < 0.1f, 3);
		// Arin's other four: a strike, the passive (nothing to play), the guard in place, and the strike of
		// the fifth slot, taken only once the guard has ended
		Assert.True(EngineLoop.Send("SceneEditScript", "ButtonAtk", "1"));
		GameRun.Until(() => hero.position.x > 4.5f, 3);
		GameRun.Until(() => hero.position.x < 0.1f, 3);
		Assert.True(EngineLoop.Send("SceneEditScript", "ButtonAtk", "2"));
		Assert.True(EngineLoop.Send("SceneEditScript", "ButtonAtk", "3"));
		EngineLoop.Wait(1.5f);
		Assert.True(hero.position.x < 0.1f);
		Assert.True(EngineLoop.Send("SceneEditScript", "ButtonAtk", "4"));
		GameRun.Until(() => hero.position.x > 4.5f, 3);
		GameRun.Until(() => hero.position.x < 0.1f, 3);
		SceneEditScript.bEditMode = false;
		Assert.Empty(EngineLoop.Errors);
	}
}
