/*
 * Drives the title screen as a per-frame state machine: Update switches on m_nState and a sub-step
 * m_nSubState, and request or coroutine callbacks move the sub-step on when their work ends. The
 * path runs from a connectivity check, through a version and config fetch, then a table-by-table
 * load of static game data from the server or from local JSON files, then an asset-bundle list
 * check and download, then login by saved user ID, guest, BrivaNia or Facebook, and finally bundle
 * and image preloading before the next scene is chosen. Values such as 100 or 15 mark a wait that
 * no branch handles, so Update idles until a callback writes the next step. ChangeState always
 * resets the sub-step to 0, so a callback that needs a later step must assign m_nSubState after
 * calling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using CI.HttpClient;
using Facebook.Unity;
using I2.Loc;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public partial class SceneTitle : SceneManage
{
	/// <summary>
	/// Sets default URLs and empty strings. InitServer, called from Start, overwrites the URLs and
	/// serverPlace for every server key it recognises, so these defaults survive only when
	/// CallService.m_strServer matches none of them.
	/// </summary>
	public SceneTitle()
	{
		strStaticURL = "http://cdn.example/hg-th-static/staticdata/heroesst";
		strRestListURL = "http://cdn.example/hg-th-static/bin/";
		serverPlace = "JAPAN";
		lastResponse = string.Empty;
		m_strTokenTest = string.Empty;
		m_strBrivaNiaLogIn = string.Empty;
		// Graph API path that AuthCallback sends after a successful login. It asks for the fields
		// FBCallbackProfileInfo reads (id, first_name, last_name, gender, email) and for up to 100
		// friends.
		meQueryString = "me?fields=id,first_name,last_name,gender,email,friends.limit(100).fields(first_name,id)";
		strResumeScene = string.Empty;
		FBID = string.Empty;
	}

	/// <summary>
	/// InitServer runs before base.Start, so the URLs are fixed before anything else starts. The
	/// state begins at STATE_CHECKCONNECTION. The update bars and the touch prompt stay hidden
	/// until the asset step shows them, and ShowSpriteStatus(0) leaves only the check-update sprite
	/// visible.
	/// </summary>
	public override void Start()
	{
		InitServer();
		base.Start();
		ActivityResult.ClearActivityResult();
		UserAvatar.m_bInitAvatar = false;
		// Game speed is reset to 1 and copied into Time.timeScale, so the title screen starts with
		// the clock running at normal speed.
		GamePlay.data.GameSpeed = 1f;
		Time.timeScale = GamePlay.data.GameSpeed;
		m_nState = GAME_STATE.STATE_CHECKCONNECTION;
		SendAnalytic.InitAnalytic();
		StoryRuntime.Get().StopStory();
		GameUtil.CalScale(Screen.width, Screen.height);
		m_ObjTouchToStart = GameObject.Find("Touch To Start");
		GameObject.Find("version").GetComponent<TypogenicText>().Text = "V." + SceneManage.strVersionNumOnly;
		GameObject gameObject = GameObject.Find("sprite_use");
		m_SprStatusCheckUpdate = gameObject.transform.Find("spr_check_update").GetComponent<SpriteRenderer>();
		m_SprStatusUpdating = gameObject.transform.Find("spr_updating").GetComponent<SpriteRenderer>();
		m_SprStatusPleaseWait = gameObject.transform.Find("spr_pleasewait").GetComponent<SpriteRenderer>();
		float num = Camera.main.aspect;
		string value = num.ToString("F2");
		m_UpdateBar0 = GameObject.Find("Updatebar0");
		m_UpdateBar1 = GameObject.Find("Updatebar1");
		m_UpdateBar0.SetActive(value: false);
		m_UpdateBar1.SetActive(value: false);
		m_ObjTouchToStart.SetActive(value: false);
		ShowSpriteStatus(0);
		GameOption.ReadOption();
		SceneManage.PlayBGMusic("Title");
		SceneManage.m_bMainSceneInit = true;
	}

	/// <summary>
	/// Picks the static-data and resource-list base URLs from CallService.m_strServer by exact,
	/// case-sensitive comparison. Each chosen URL ends in a slash because later code appends names
	/// such as "heroesst", "item" or "android/" directly. The last line runs for every server key,
	/// matched or not.
	/// </summary>
	private void InitServer()
	{
		if (CallService.m_strServer.Equals("jap"))
		{
			strStaticURL = "http://cdn.example/hg-th-static/staticdata/";
			strRestListURL = "http://cdn.example/hg-th-static/bin/";
			serverPlace = "JAPAN";
		}
		else if (CallService.m_strServer.Equals("thaidev"))
		{
			strStaticURL = "http://unity.appserver.example/staticdata/";
			strRestListURL = "http://heroes-th.appserver.example/bin/";
			serverPlace = "THAI DEV";
		}
		else if (CallService.m_strServer.Equals("sea"))
		{
			strStaticURL = "http://thai-st.gamesite.example/staticdata/";
			strRestListURL = "http://thai-st.gamesite.example/bin/";
			serverPlace = "LAUNCH SEA";
		}
		else if (CallService.m_strServer.Equals("thai"))
		{
			strStaticURL = "http://hg-th-static.appserver.example/staticdata/";
			strRestListURL = "http://hg-th-static.appserver.example/bin/";
			serverPlace = "LAUNCH THAI";
		}
		else if (CallService.m_strServer.Equals("usa"))
		{
			strStaticURL = "http://cdn.example/hg-th-static/staticdata/";
			strRestListURL = "http://cdn.example/hg-th-static/bin/";
			serverPlace = "USA";
		}
		else if (CallService.m_strServer.Equals("gdc"))
		{
			strStaticURL = "http://cdn.example/hg-gc/staticdata/";
			strRestListURL = "http://cdn.example/hg-gc/bin/";
			serverPlace = "GDC";
		}
		else if (CallService.m_strServer.Equals("us_1"))
		{
			strStaticURL = "http://cdn.example/hg-us1/staticdata/";
			strRestListURL = "http://cdn.example/hg-us1/bin/";
			serverPlace = "US_1";
		}
		else if (CallService.m_strServer.Equals("asia"))
		{
			strStaticURL = "http://cdn.example/hg-dev-cms/staticdata/";
			strRestListURL = "http://cdn.example/hg-dev-cms/bin/";
			serverPlace = "ASIA";
		}
		else if (CallService.m_strServer.Equals("america"))
		{
			strStaticURL = "http://cdn.example/hg-dev-cms/staticdata/";
			strRestListURL = "http://cdn.example/hg-dev-cms/bin/";
			serverPlace = "AMERICA";
		}
		else if (CallService.m_strServer.Equals("launch_thai"))
		{
			strStaticURL = "http://cdn.example/hg-thai-beta-static/staticdata/";
			strRestListURL = "http://cdn.example/hg-thai-beta-static/bin/";
			serverPlace = "LAUNCH THAI";
		}
		else if (CallService.m_strServer.Equals("chinese_dev"))
		{
			strStaticURL = "http://203.0.113.61:2239/staticdata/";
			strRestListURL = "http://203.0.113.61:2239/bin/";
			serverPlace = "CHINESE DEV";
		}
		else if (CallService.m_strServer.Equals("global"))
		{
			strStaticURL = "http://203.0.113.61:3239/staticdata/";
			strRestListURL = "http://203.0.113.61:3239/bin/";
			serverPlace = "Global";
		}
		else if (CallService.m_strServer.Equals("global_dev"))
		{
			strStaticURL = "http://hg-r2global-dev-static.appserver.example/staticdata/";
			strRestListURL = "http://hg-r2global-dev-static.appserver.example/bin/";
			serverPlace = "Global DEV";
		}
		TouchScreenKeyboard.hideInput = false;
	}

	/// <summary>
	/// Awake runs before Start, so language index 0 is set when no language is current, before any
	/// text lookup happens.
	/// </summary>
	private void Awake()
	{
		if (LocalizationManager.CurrentLanguage == null)
		{
			OptionSetting.SetLanguage(0);
		}
	}

	/// <summary>
	/// 0 shows the check-update sprite, 1 the updating sprite and 2 the please-wait sprite. Any
	/// other value, such as the -1 used once assets are ready, hides all three.
	/// </summary>
	private void ShowSpriteStatus(int nStatus)
	{
		m_SprStatusCheckUpdate.gameObject.SetActive((nStatus == 0) ? true : false);
		m_SprStatusUpdating.gameObject.SetActive((nStatus == 1) ? true : false);
		m_SprStatusPleaseWait.gameObject.SetActive((nStatus == 2) ? true : false);
	}

	/// <summary>
	/// The three handlers are detached so the notifications manager instance no longer calls into
	/// this scene after it is destroyed. The version label is cleared and its parent hidden only
	/// when that object exists.
	/// </summary>
	private void OnDestroy()
	{
		ScenePrepareS.m_bShowSpecialBundle = true;
		GameOption.ChangeResolution();
		if (m_notificationsManager != null)
		{
			m_notificationsManager.OnSendRegistrationId -= SendRegistrationId;
			m_notificationsManager.OnNotificationClicked -= OnNotificationClicked;
			m_notificationsManager.OnNotificationsReceived -= OnNotificationsReceived;
		}
		if (m_goZalrizoVersion != null)
		{
			m_goZalrizoVersion.GetComponent<Text>().text = string.Empty;
			m_goZalrizoVersion.transform.parent.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Every state starts at sub-step 0. This is why callbacks that need sub-step 1 set it after
	/// calling ChangeState.
	/// </summary>
	private void ChangeState(GAME_STATE state)
	{
		m_nState = state;
		m_nSubState = 0;
	}

	/// <summary>
	/// Builds the resource-list URL from strRestListURL plus a platform folder: ios/ on iPhone, and
	/// android/ on Android and on every other platform. The URL goes through
	/// StaticDataConfig.AssetsUse before the request, and CBUpdateResourceList receives the reply.
	/// </summary>
	private void CheckUpdateResList()
	{
		string path = "android/";
		if (Application.platform == RuntimePlatform.Android)
		{
			path = "android/";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			path = "ios/";
		}
		HeroDataBase.MuskcehcChar();
		string url = strRestListURL + path;
		StartCoroutine(CallService.Use(this).WaitRequestDirectly(CBUpdateResourceList, StaticDataConfig.sConfig.AssetsUse(url)));
	}

	/// <summary>
	/// Moves to STATE_CHECKVERSION at the first check that passes. The checks are an HttpClient GET
	/// of CallService.CheckInternetUrl() whose body contains "true", then the same URL again
	/// through WWW, then a public web page whose HTML must contain a marker string. An exception
	/// from the first request shows the no-internet message at once. Every failure path sets
	/// sub-step 0, which makes Update start this coroutine again.
	/// </summary>
	private IEnumerator CheckConnection()
	{
		string HtmlText = string.Empty;
		bool bFinish = false;
		HttpClient client = new HttpClient();
		HttpResponseMessage<string> hRes = null;
		client.GetString(new Uri(CallService.CheckInternetUrl()), delegate(HttpResponseMessage<string> r)
		{
			HtmlText = r.Data;
			hRes = r;
			r = null;
			bFinish = true;
		});
		// The callback's captured locals carry the result back. This loop polls them once per
		// frame until bFinish is set.
		while (!bFinish)
		{
			yield return new WaitForEndOfFrame();
		}
		client.Abort();
		if (hRes.Exception != null)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("title_header_internet"), GameUtil.TEXT("title_alert_no_internet"), delegate
			{
				m_nSubState = 0;
			});
			yield break;
		}
		hRes = null;
		if (HtmlText.Contains("true"))
		{
			ChangeState(GAME_STATE.STATE_CHECKVERSION);
			yield break;
		}
		WWW www = new WWW(CallService.CheckInternetUrl());
		bool bTimeOut = false;
		while (!www.isDone)
		{
			// m_fTimeOut adds up frame time while the WWW request runs. Once it passes 200, the
			// request is disposed and control falls through to the last check.
			m_fTimeOut += Time.deltaTime;
			if (m_fTimeOut > 200f)
			{
				m_fTimeOut = 0f;
				www.Dispose();
				www = null;
				bTimeOut = true;
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		// After a timeout www is null, so the reply is read only when the loop ended because the
		// request completed. A WWW error leaves HtmlText holding the first reply's body.
		if (!bTimeOut)
		{
			if (www.error == null)
			{
				HtmlText = www.text;
			}
			if (HtmlText.Contains("true"))
			{
				ChangeState(GAME_STATE.STATE_CHECKVERSION);
				yield break;
			}
		}
		HtmlText = string.Empty;
		// Last check: a public page, tested for a marker in its HTML rather than for the request
		// status.
		www = new WWW("http://www.google.com/");
		while (!www.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		if (www.error == null)
		{
			HtmlText = www.text;
		}
		www.Dispose();
		www = null;
		// An empty body or a missing marker counts as no internet. Closing the message box
		// restarts the whole check.
		if (HtmlText == string.Empty || !HtmlText.Contains("schema.org/WebPage"))
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("title_header_internet"), GameUtil.TEXT("title_alert_no_internet"), delegate
			{
				m_nSubState = 0;
			});
		}
		else
		{
			ChangeState(GAME_STATE.STATE_CHECKVERSION);
		}
	}

	private void ProcessGyro()
	{
	}

	/// <summary>
	/// Marks a scene to open directly after login. bLogInImidiate makes sub-step 2 of
	/// STATE_PREPARE_ASSETBUNDLE fade to strResumeScene instead of the story or ScenePrepareS.
	/// </summary>
	private void ToShadowCheck()
	{
		strResumeScene = "SceneShadowCheck";
		bLogInImidiate = true;
	}

	/// <summary>
	/// Same as ToShadowCheck, but with the hero-test scene as the target.
	/// </summary>
	private void ToTestAsset()
	{
		strResumeScene = "SceneSelectHeroForTest";
		bLogInImidiate = true;
	}

	/// <summary>
	/// Nothing runs until SceneManage.IsReady(). A step that starts work usually parks the sub-step
	/// on a value no branch handles, and the matching callback writes the next step.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (!SceneManage.IsReady())
		{
			return;
		}
		switch (m_nState)
		{
		case GAME_STATE.STATE_CHECKCONNECTION:
			if (m_nSubState == 0)
			{
				// m_fTime > 0 passes on the first frame with a positive delta, so the check starts
				// almost at once. The sub-step is set to 1 before the coroutine starts, so only
				// one check runs at a time.
				m_fTime += Time.smoothDeltaTime;
				if (m_fTime > 0f)
				{
					m_fTime = 0f;
					m_nSubState = 1;
					StartCoroutine(CheckConnection());
				}
			}
			break;
		case GAME_STATE.STATE_CHECKVERSION:
			// Sub-step 0 asks for the version check. CBCheckVersion sets 1 on success, or sets 0
			// again once its error message is closed.
			if (m_nSubState == 0)
			{
				m_nSubState = 100;
				CallService.Use(this).CheckVersion(CBCheckVersion);
			}
			else if (m_nSubState == 1)
			{
				// For the thaidev, thai and sea keys a default StaticDataConfig is built locally.
				// Every other key downloads the config, and CBGetConfig stores it and sets 2.
				if (CallService.m_strServer.Equals("thaidev") || CallService.m_strServer.Equals("thai") || CallService.m_strServer.Equals("sea"))
				{
					StaticDataConfig.sConfig = new StaticDataConfig();
					m_nSubState = 2;
				}
				else
				{
					m_nSubState = 100;
					string url = "https://s3-ap-southeast-1.amazonaws.com/game-staticdata-th/assets/configs";
					CallService.Use(this).RequestStatic(CBGetConfig, url, bBrowserCache: true);
				}
			}
			else if (m_nSubState == 2)
			{
				m_nSubState = 100;
				// check_update_static returns the last-update stamp of each static table.
				// CBCheckStaticDataVersion compares these stamps with Version.json and then
				// switches to STATE_LOADSTATIC.
				string url2 = strStaticURL + "check_update_static";
				CallService.Use(this).RequestStatic(CBCheckStaticDataVersion, StaticDataConfig.sConfig.CheckUpdateStatic(url2));
			}
			break;
		case GAME_STATE.STATE_LOADSTATIC:
			// Sub-step 100 waits for bLoadDone, then jumps to the step the last callback stored in
			// m_NextSubState. The steps are heroes 0, skills 1, items 2, maps 3, player levels 4
			// and stories 5. Reaching 6 ends the chain.
			if (m_nSubState == 100)
			{
				if (HeroDataBase.get().bLoadDone)
				{
					m_nSubState = m_NextSubState;
					if (m_nSubState == 6)
					{
						// Version.json is written only after every table has loaded. If a load
						// fails partway, the next launch still compares against the old stamps and
						// fetches the changed tables again.
						GameUtil.SaveToFile(m_strVersionData, "Version.json");
						m_strVersionData = null;
						ChangeState(GAME_STATE.STATE_LOADASSET);
					}
				}
			}
			else if (m_nSubState == 0 && !CallService.Use(this).IsLoading())
			{
				// Each step also waits until CallService is idle. It then parks on 100 and clears
				// bLoadDone before starting its load, so the wait cannot pass on the previous
				// table's flag.
				m_nSubState = 100;
				HeroDataBase.get().bLoadDone = false;
				string path = Path.Combine(Application.persistentDataPath, "Character.json");
				// Heroes come from Character.json only when that file exists and its stamp
				// matched, which removed "heroesst" from the dictionary. In every other case they
				// come from the network.
				if (GameUtil.IsHaveFile(path) && !m_dicStaticUpdate.ContainsKey("heroesst"))
				{
					SceneManage.SetDebug("Load Static Hero from File ");
					FileInfo finfo3 = new FileInfo(path);
					StartCoroutine(ReadStaticFile(CBLoadStaticHeroesData, finfo3));
				}
				else
				{
					SceneManage.SetDebug("Load Static Hero from Net " + serverPlace);
					string url10 = strStaticURL + "heroesst";
					CallService.Use(this).RequestStatic(CBLoadStaticHeroesData, StaticDataConfig.sConfig.HeroesSt(url10));
				}
			}
			else if (m_nSubState == 1 && !CallService.Use(this).IsLoading())
			{
				m_nSubState = 100;
				HeroDataBase.get().bLoadDone = false;
				// From this step on, a table comes from the network only when its key is still in
				// m_dicStaticUpdate. For example, a server stamp of 7 against a stored 6 keeps
				// "skilldetail" there, so skills are fetched again.
				if (m_dicStaticUpdate.ContainsKey("skilldetail"))
				{
					SceneManage.SetDebug("Load Static Skill from Net " + serverPlace);
					string url8 = strStaticURL + "skilldetail";
					CallService.Use(this).RequestStatic(CBLoadStaticSkillData, StaticDataConfig.sConfig.SkillDetail(url8));
				}
				else
				{
					SceneManage.SetDebug("Load Static Skill from File ");
					string path3 = Path.Combine(Application.persistentDataPath, "Skill.json");
					FileInfo finfo2 = new FileInfo(path3);
					StartCoroutine(ReadStaticFile(CBLoadStaticSkillData, finfo2));
				}
			}
			else if (m_nSubState == 2 && !CallService.Use(this).IsLoading())
			{
				m_nSubState = 100;
				HeroDataBase.get().bLoadDone = false;
				if (m_dicStaticUpdate.ContainsKey("item"))
				{
					SceneManage.SetDebug("Load Static Item from Net " + serverPlace);
					string url6 = strStaticURL + "item";
					CallService.Use(this).RequestStatic(CBLoadStaticItemData, StaticDataConfig.sConfig.Items(url6));
				}
				else
				{
					SceneManage.SetDebug("Load Static Item from file ");
					string path5 = Path.Combine(Application.persistentDataPath, "Item.json");
					FileInfo finfo = new FileInfo(path5);
					StartCoroutine(ReadStaticFile(CBLoadStaticItemData, finfo));
				}
			}
			else if (m_nSubState == 3 && !CallService.Use(this).IsLoading())
			{
				m_nSubState = 100;
				HeroDataBase.get().bLoadDone = false;
				if (m_dicStaticUpdate.ContainsKey("maps"))
				{
					SceneManage.SetDebug("Load Static Map from Net " + serverPlace);
					string url4 = strStaticURL + "maps";
					CallService.Use(this).RequestStatic(CBLoadStaticMapData, StaticDataConfig.sConfig.Maps(url4));
				}
				else
				{
					SceneManage.SetDebug("Load Static Map from File ");
					string path7 = Path.Combine(Application.persistentDataPath, "Map.json");
					FileInfo finfo4 = new FileInfo(path7);
					StartCoroutine(ReadStaticFile(CBLoadStaticMapData, finfo4));
				}
			}
			else if (m_nSubState == 4 && !CallService.Use(this).IsLoading())
			{
				HeroDataBase.get().bLoadDone = false;
				m_nSubState = 100;
				if (m_dicStaticUpdate.ContainsKey("player_lv"))
				{
					SceneManage.SetDebug("Load Static Player LV. from Net " + serverPlace);
					string url2 = strStaticURL + "player_lv";
					CallService.Use(this).RequestStatic(CBLoadStaticPlayerData, StaticDataConfig.sConfig.PlayerLV(url2));
				}
				else
				{
					SceneManage.SetDebug("Load Static Player LV. from Files ");
					string path9 = Path.Combine(Application.persistentDataPath, "player_lv.json");
					FileInfo finfo3 = new FileInfo(path9);
					StartCoroutine(ReadStaticFile(CBLoadStaticPlayerData, finfo3));
				}
			}
			else if (m_nSubState == 5 && !CallService.Use(this).IsLoading())
			{
				m_nSubState = 100;
				HeroDataBase.get().bLoadDone = false;
				if (m_dicStaticUpdate.ContainsKey("stories"))
				{
					SceneManage.SetDebug("Load Static Story from Net " + serverPlace);
					// The key checked is "stories", but the path requested is the English
					// static_stories resource.
					string url = strStaticURL + "static_stories/en";
					CallService.Use(this).RequestStatic(CBLoadStaticStoryData, StaticDataConfig.sConfig.StaticStories(url));
				}
				else
				{
					SceneManage.SetDebug("Load Static Story. from Files ");
					string path2 = Path.Combine(Application.persistentDataPath, "Story.json");
					FileInfo finfo = new FileInfo(path2);
					StartCoroutine(ReadStaticFile(CBLoadStaticStoryData, finfo));
				}
			}
			break;
		case GAME_STATE.STATE_LOADASSET:
			// -1 is Unity's never-sleep value, so the screen stays on during downloads.
			Screen.sleepTimeout = -1;
			if (m_nSubState == 0)
			{
				if (!CallService.Use(this).IsLoading())
				{
					// Holding two or more touches, or the E key, when this step starts clears
					// Unity's download cache.
					if (Input.touchCount > 1 || Input.GetKey(KeyCode.E))
					{
						Caching.ClearCache();
					}
					// 15 is a holding value. PrepareCurrentFileList sets 1 once the file list has
					// been processed.
					m_nSubState = 15;
					CheckUpdateResList();
				}
			}
			else if (m_nSubState == 1)
			{
				SceneManage.SetDebug("Load ASSET");
				// Nothing changes until ABLoader reports ready. The touch prompt then appears, and
				// the normal login state begins only when ResumeScene returns false. Otherwise
				// ResumeScene was handed CBLogInImidiate as its callback.
				if (ABLoader.IsReady())
				{
					m_UpdateBar0.gameObject.SetActive(value: false);
					m_UpdateBar1.gameObject.SetActive(value: false);
					m_ObjTouchToStart.SetActive(value: true);
					ShowSpriteStatus(-1);
					if (!SceneManage.ResumeScene(CBLogInImidiate))
					{
						ChangeState(GAME_STATE.STATE_LOGIN);
					}
				}
			}
			break;
		case GAME_STATE.STATE_LOGIN:
			if (m_nSubState == 0)
			{
				m_ObjTouchToStart.SetActive(value: true);
				// While no m_goZalrizoVersion object exists, holding A deletes the saved login
				// keys and logs out of Facebook, initialising the SDK first when it is not ready.
				if (m_goZalrizoVersion == null && Input.GetKey(KeyCode.A))
				{
					PlayerPrefs.DeleteKey("UserDetails");
					PlayerPrefs.DeleteKey("server");
					PlayerPrefs.DeleteKey("publisher");
					if (!FB.IsInitialized)
					{
						FB.Init(FB.LogOut, OnHideUnity);
					}
					else
					{
						FB.LogOut();
					}
				}
				// A mouse-up starts login only when no request is running, GameUtil.gd is null,
				// and bOnToggle was not set by OnToggleStory earlier in the same frame.
				if (!CallService.Use().IsLoading() && GameUtil.gd == null && Input.GetMouseButtonUp(0))
				{
					SceneManage.PlaySound("start");
					if (!bOnToggle)
					{
						// When UserDetails exists, IsNeverLogin starts the saved-ID login itself,
						// so this branch only waits in STATE_WAIT for CBLoginUserID. Without saved
						// details, the login dialog appears and sub-step 1 polls its buttons.
						if (IsNeverLogin())
						{
							NewPlayer();
							m_nSubState = 1;
						}
						else
						{
							ChangeState(GAME_STATE.STATE_WAIT);
						}
					}
				}
			}
			else if (m_nSubState == 1)
			{
				// Each button's Up flag is cleared after handling, so the same press is not seen
				// again on the next frame.
				if (m_HudInputGuest.Up)
				{
					OnClickGuestButton();
					m_HudInputGuest.ClearBtn();
					ChangeState(GAME_STATE.STATE_WAIT);
				}
				if (m_HudInputBrivaNia.Up)
				{
					ShowBrivaNiaLogIn();
					m_HudInputBrivaNia.ClearBtn();
					ChangeState(GAME_STATE.STATE_WAIT);
				}
				if (m_HudInputFacebook.Up)
				{
					// Facebook asks for confirmation first. Cancelling calls
					// ChangeState(STATE_LOGIN), which returns to sub-step 0 and the touch prompt,
					// while the dialog's buttons stay bound.
					GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("facebook_login_header"), GameUtil.TEXT("facebook_login_info"), OnClickFacebookButton, delegate
					{
						ChangeState(GAME_STATE.STATE_LOGIN);
					});
					m_HudInputFacebook.ClearBtn();
				}
			}
			break;
		// Left only when a callback, such as a login reply or a closed dialog, calls ChangeState.
		case GAME_STATE.STATE_WAIT:
			break;
		case GAME_STATE.STATE_PREPARE_ASSETBUNDLE:
			// The sub-steps run 0, 105, 5, 1, then bundle loading, then 6, then image preloading,
			// then 2, and end at 3 or 4.
			m_ObjTouchToStart.SetActive(value: false);
			ShowSpriteStatus(2);
			if (m_nSubState == 0)
			{
				if (!CallService.Use(this).IsLoading())
				{
					m_nSubState = 105;
					InitializeNoti();
					m_fTime = 0f;
				}
			}
			else if (m_nSubState == 105)
			{
				// Holds for 3 seconds of smoothed frame time after InitializeNoti, then moves to
				// 5, which starts purchases.
				m_fTime += Time.smoothDeltaTime;
				if (m_fTime > 3f)
				{
					m_fTime = 0f;
					m_nSubState = 5;
				}
			}
			else if (m_nSubState == 1)
			{
				// Stays on sub-step 1 while Purchase.m_arrProduct is null.
				if (Purchase.m_arrProduct == null)
				{
					break;
				}
				m_nSubState = 100;
				numAssetPrepare = 0;
				// Eight bundles load in parallel. LoadAssetBundleDone counts completions and moves
				// to 6 at the eighth, so adding or removing a bundle here means changing that
				// count too.
				StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("skill_effect", LoadAssetBundleDone));
				StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("characterlist", LoadAssetBundleDone));
				StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("skill_icon", LoadAssetBundleDone));
				StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("item_icon", LoadAssetBundleDone));
				StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("skill_cam", LoadAssetBundleDone));
				StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("queue_icon", LoadAssetBundleDone));
				StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("tutorial", LoadAssetBundleDone));
				StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("sound_effect", LoadAssetBundleDone));
			}
			else if (m_nSubState == 6)
			{
				m_nSubState = 100;
				numAssetPrepare = 0;
				// Guild icons load first. PreLoadSpirtImageDone then chains the avatar and flag
				// preloads one after another, counting in numAssetPrepare, which was just reset.
				StartCoroutine(GuildEmblem.PreloadGuildIconPic(PreLoadSpirtImageDone));
			}
			else if (m_nSubState == 5)
			{
				if (!CallService.Use(this).IsLoading())
				{
					m_nSubState = 1;
					Purchase.InitializePurchase();
				}
			}
			else if (m_nSubState == 2)
			{
				if (CallService.Use(this).IsLoading())
				{
					break;
				}
				// The current character slot and difficulty are prepared before the next scene is
				// chosen. A set bLogInImidiate takes priority over every first-time check.
				GamePlay.data.Player.m_gameSave.PrepareCurrentCharSlot();
				HeroDataBase.get().LoadDifficultly();
				if (bLogInImidiate)
				{
					m_nSubState = 3;
					SetNextSceneNameFade(strResumeScene);
					break;
				}
				// First-time players go straight to ScenePrepareS when StoryRuntime.s_SkipStory is
				// set. They watch the intro movie while game switch 0 is 0, and otherwise the
				// story runs here in sub-step 4. Returning players fade to ScenePrepareS with the
				// camera reset.
				if (GamePlay.data.Player.IsFirstTime())
				{
					if (StoryRuntime.s_SkipStory)
					{
						m_nSubState = 3;
						SetNextSceneNameFade("ScenePrepareS");
					}
					else if (GamePlay.data.Player.GetGameSwitch(0) == 0)
					{
						SceneMovie.m_strCinematicName = "intro.mp4";
						SceneManage.PlayBGMusic(string.Empty);
						SetNextSceneNameFade("SceneMovie");
					}
					else
					{
						StoryRuntime.Get().RunStory();
						m_nSubState = 4;
					}
				}
				else
				{
					m_nSubState = 3;
					SetNextSceneNameFade("ScenePrepareS", bResetCamera: true);
				}
			}
			else
			{
				// Sub-step 4 ticks the story runtime every frame. Sub-step 3 and the wait values
				// do nothing.
				if (m_nSubState != 4)
				{
					break;
				}
				StoryRuntime.Get().Update();
			}
			break;
		}
		// Releasing A in any state deletes all PlayerPrefs, including the saved login details.
		if (Input.GetKeyUp(KeyCode.A))
		{
			PlayerPrefs.DeleteAll();
		}
		// bOnToggle lasts for one frame. It is cleared here, after the login branch has read it.
		bOnToggle = false;
	}

	/// <summary>
	/// On every GUI pass, the x scale of each bar's first child is set to ABLoader's current and
	/// total progress values.
	/// </summary>
	protected override void OnGUI()
	{
		if (m_UpdateBar0 != null)
		{
			m_UpdateBar0.transform.GetChild(0).localScale = new Vector3(ABLoader.CurrentProgress(), 1f, 1f);
		}
		if (m_UpdateBar1 != null)
		{
			m_UpdateBar1.transform.GetChild(0).localScale = new Vector3(ABLoader.TotalProgress(), 1f, 1f);
		}
		base.OnGUI();
	}

	/// <summary>
	/// Called once by each of the eight bundle coroutines. At the eighth call, memory is collected
	/// and sub-step 6 starts the image preloads.
	/// </summary>
	private void LoadAssetBundleDone()
	{
		numAssetPrepare++;
		if (numAssetPrepare == 8)
		{
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			m_nSubState = 6;
		}
	}

	/// <summary>
	/// numAssetPrepare was reset to 0 before the guild preload. The first completion (1) starts the
	/// avatar preload, the second (2) starts the flag preload, and the third (3) collects memory
	/// and sets sub-step 2.
	/// </summary>
	private void PreLoadSpirtImageDone()
	{
		numAssetPrepare++;
		if (numAssetPrepare == 1)
		{
			StartCoroutine(UserAvatar.PreloadSummonerPic(PreLoadSpirtImageDone));
		}
		if (numAssetPrepare == 2)
		{
			StartCoroutine(NationalityFlag.PreloadFlagPic(PreLoadSpirtImageDone));
		}
		if (numAssetPrepare == 3)
		{
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			m_nSubState = 2;
		}
	}

	/// <summary>
	/// Callback given to ResumeScene. It logs in with the saved user ID through CBLoginUserID and
	/// records strData as the scene to open once assets are prepared.
	/// </summary>
	private void CBLogInImidiate(bool bAccess, string strData)
	{
		string userIDFromSave = GetUserIDFromSave();
		CallService.Use(this).UserLoginUserID(CBLoginUserID, userIDFromSave);
		bLogInImidiate = true;
		strResumeScene = strData;
	}

	/// <summary>
	/// Only a status of "1" counts as success. Any other status, or a failed request, shows the
	/// server error, and closing it sets sub-step 0 so the version check runs again.
	/// </summary>
	private void CBCheckVersion(bool access, string result)
	{
		if (access)
		{
			JsonReader jsonReader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(jsonReader);
			jsonReader.Close();
			string text = jsonData["status"].ToString();
			if (text == "1")
			{
				JsonData jsonData2 = jsonData["data"];
				m_nSubState = 1;
			}
			else
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), delegate
				{
					m_nSubState = 0;
				});
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), delegate
			{
				m_nSubState = 0;
			});
		}
	}

	/// <summary>
	/// Deserialises the whole reply into StaticDataConfig.sConfig, which later steps use to shape
	/// each static URL. On failure, the message box sends the flow back to sub-step 0.
	/// </summary>
	private void CBGetConfig(bool bAccess, string strData)
	{
		if (!bAccess)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, delegate
			{
				m_nSubState = 0;
			});
			return;
		}
		JsonReader js = new JsonReader(strData);
		StaticDataConfig.sConfig = JsonMapper.ToObject<StaticDataConfig>(js);
		js.Close();
		m_nSubState = 2;
	}

	/// <summary>
	/// Fills m_dicStaticUpdate with every table id and stamp the server reports, then removes each
	/// id whose stamp equals the one stored in Version.json. The keys left are the tables to fetch.
	/// For example, server {heroesst:5, item:9} against stored {heroesst:5, item:8} leaves only
	/// item. The raw reply is kept in m_strVersionData so it can be saved once loading finishes.
	/// </summary>
	private void CBCheckStaticDataVersion(bool bAccess, string strData)
	{
		m_dicStaticUpdate = new Dictionary<string, int>();
		m_strVersionData = strData;
		if (!bAccess)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, delegate
			{
				m_nSubState = 0;
			});
			return;
		}
		JsonReader jsonReader = new JsonReader(strData);
		JsonData jsonData = JsonMapper.ToObject(jsonReader);
		jsonReader.Close();
		// A version that is not current shows the update prompt. Closing it calls ForceUpdate and
		// quits, so loading never continues.
		GameVersion.version = JsonMapper.ToObject<GameVersion>(jsonData["version"].ToJson());
		if (!GameVersion.version.IsCurrentVersion())
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("version_update_header"), GameUtil.TEXT("version_update_detail"), delegate
			{
				GameVersion.version.ForceUpdate();
				m_nSubState = 0;
				Application.Quit();
			});
			return;
		}
		JsonData jsonData2 = jsonData["check_update"];
		m_strBrivaNiaLogIn = jsonData["brivania_login"].ToString();
		OptionSetting.s_strFunSyncExisting = jsonData["fun_sync_exist"].ToString();
		OptionSetting.s_strFunSyncNew = jsonData["fun_sync_new"].ToString();
		OptionSetting.s_strWebsite = jsonData["website"].ToString();
		OptionSetting.s_strTerm = jsonData["website"].ToString();
		OptionSetting.s_strPolicy = jsonData["website"].ToString();
		OptionSetting.s_strCustomer = jsonData["customerservice"].ToString();
		// The value is multiplied by 60, so "5" becomes 300. aenr is optional, and when it is
		// missing s_fArEnRegenTime keeps its previous value.
		GamePlay.s_fEnRegenTime = float.Parse(jsonData["enr"].ToString()) * 60f;
		if (GameUtil.JsonDataContainsKey(jsonData, "aenr"))
		{
			GamePlay.s_fArEnRegenTime = float.Parse(jsonData["aenr"].ToString()) * 60f;
		}
		// Every table the server lists starts out as needing an update. A repeated _id makes
		// Dictionary.Add throw.
		for (int i = 0; i < jsonData2.Count; i++)
		{
			JsonData jsonData3 = jsonData2[i];
			m_dicStaticUpdate.Add(jsonData3["_id"].ToString(), (int)jsonData3["last_update"]);
		}
		string path = Path.Combine(Application.persistentDataPath, "Version.json");
		FileInfo fileInfo = new FileInfo(path);
		// A missing or empty Version.json removes nothing, so every listed table is fetched from
		// the network.
		if (!fileInfo.Exists || fileInfo.Length == 0)
		{
		}
		else
		{
			// Read or parse errors are swallowed. Keys removed before the error stay removed, the
			// rest stay in place, and loading proceeds either way.
			try
			{
				using (StreamReader streamReader = fileInfo.OpenText())
				{
					string text = streamReader.ReadToEnd();
					streamReader.Close();
					JsonReader jsonReader2 = new JsonReader(text);
					JsonData jsonData4 = JsonMapper.ToObject(jsonReader2);
					jsonReader2.Close();
					JsonData jsonData5 = jsonData4["check_update"];
					for (int j = 0; j < jsonData5.Count; j++)
					{
						JsonData jsonData6 = jsonData5[j];
						string key = jsonData6["_id"].ToString();
						if (m_dicStaticUpdate.ContainsKey(key))
						{
							// Only an exact stamp match removes a key. An id that exists only in
							// the stored file is ignored.
							bool flag = (int)jsonData6["last_update"] == m_dicStaticUpdate[key];
							if (flag)
							{
								m_dicStaticUpdate.Remove(key);
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		ChangeState(GAME_STATE.STATE_LOADSTATIC);
	}

	/// <summary>
	/// Saves the text as Character.json, then parses it in a HeroDataBase coroutine. Update moves
	/// to step 1 once bLoadDone becomes true. On failure, closing the message retries step 0.
	/// </summary>
	private void CBLoadStaticHeroesData(bool bAccess, string strData)
	{
		if (!bAccess)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, delegate
			{
				m_nSubState = 0;
			});
			return;
		}
		GameUtil.SaveToFile(strData, "Character.json");
		IEnumerator coroutine = HeroDataBase.get().InitStaticHeroData(strData);
		StartCoroutine(coroutine);
		strData = null;
		m_NextSubState = 1;
	}

	/// <summary>
	/// Reads a file as text in blocks of 16384 chars, yielding one frame after each full block so a
	/// large file does not stall a frame. The callback then receives success and the full text. For
	/// example, a 40000-char file gives two full blocks over two frames, and the remaining 7232
	/// chars are copied out after the loop.
	/// </summary>
	private IEnumerator ReadStaticFile(Action<bool, string> cbAction, FileInfo f)
	{
		SceneManage.m_bShowLoaing = true;
		using (StreamReader stream = f.OpenText())
		{
			int nBlockSize = 16384;
			string strInfo = string.Empty;
			char[] buffer = new char[nBlockSize];
			int len = 0;
			// ReadBlock returns at most nBlockSize, so this test is true only for a full block. A
			// short read, including 0 at the end of the file, ends the loop with len chars still
			// in the buffer.
			while ((len = stream.ReadBlock(buffer, 0, nBlockSize)) >= nBlockSize)
			{
				string text = new string(buffer);
				strInfo += text.ToString();
				buffer = null;
				buffer = new char[nBlockSize];
				yield return null;
			}
			char[] remainBuffer = new char[len];
			for (int i = 0; i < len; i++)
			{
				remainBuffer[i] = buffer[i];
			}
			string text2 = new string(remainBuffer);
			strInfo += text2.ToString();
			remainBuffer = null;
			buffer = null;
			stream.Close();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			yield return new WaitForEndOfFrame();
			// The loading indicator is turned off one frame later, just before the callback runs.
			SceneManage.m_bShowLoaing = false;
			if (cbAction != null)
			{
				cbAction(arg1: true, strInfo);
			}
		}
	}

	/// <summary>
	/// Same pattern as the hero callback: saves Skill.json, parses the data in a coroutine and sets
	/// the next step to 2. A failure retries step 1.
	/// </summary>
	private void CBLoadStaticSkillData(bool bAcces, string strData)
	{
		if (!bAcces)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, delegate
			{
				m_nSubState = 1;
			});
			return;
		}
		GameUtil.SaveToFile(strData, "Skill.json");
		IEnumerator coroutine = HeroDataBase.get().InitStaticSkillData(strData);
		StartCoroutine(coroutine);
		strData = null;
		m_NextSubState = 2;
	}

	/// <summary>
	/// Saves Item.json, parses the data in a coroutine and sets the next step to 3. A failure
	/// retries step 2.
	/// </summary>
	private void CBLoadStaticItemData(bool bAcces, string strData)
	{
		if (!bAcces)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, delegate
			{
				m_nSubState = 2;
			});
			return;
		}
		GameUtil.SaveToFile(strData, "Item.json");
		IEnumerator coroutine = HeroDataBase.get().InitStaticItemData(strData);
		StartCoroutine(coroutine);
		strData = null;
		m_NextSubState = 3;
	}

	/// <summary>
	/// Saves Map.json, parses the data in a coroutine and sets the next step to 4. A failure
	/// retries step 3.
	/// </summary>
	private void CBLoadStaticMapData(bool bAcces, string strData)
	{
		if (!bAcces)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, delegate
			{
				m_nSubState = 3;
			});
			return;
		}
		GameUtil.SaveToFile(strData, "Map.json");
		IEnumerator coroutine = HeroDataBase.get().InitStaticMapData(strData);
		StartCoroutine(coroutine);
		strData = null;
		m_NextSubState = 4;
	}

	/// <summary>
	/// The EXP table is parsed synchronously, so this callback sets bLoadDone itself. The other
	/// tables leave that flag to their parsing coroutine.
	/// </summary>
	private void CBLoadStaticPlayerData(bool bAcces, string strData)
	{
		if (!bAcces)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, delegate
			{
				m_nSubState = 4;
			});
			return;
		}
		GameUtil.SaveToFile(strData, "player_lv.json");
		GamePlay.data.Player.LoadStaticEXPTable(strData);
		strData = null;
		HeroDataBase.get().bLoadDone = true;
		m_NextSubState = 5;
	}

	/// <summary>
	/// Empty data is not written, so an existing Story.json is kept. LoadStory runs synchronously,
	/// bLoadDone is set here, and step 6 ends the static chain.
	/// </summary>
	private void CBLoadStaticStoryData(bool bAcces, string strData)
	{
		if (!bAcces)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, delegate
			{
				m_nSubState = 5;
			});
			return;
		}
		if (!strData.Equals(string.Empty))
		{
			GameUtil.SaveToFile(strData, "Story.json");
		}
		StoryRuntime.Get().LoadStory();
		HeroDataBase.get().bLoadDone = true;
		m_NextSubState = 6;
	}

	/// <summary>
	/// Creates the login dialog only once and rebinds its three buttons on every call. When
	/// serverPlace is exactly "THAI", the guest and Facebook buttons are disabled and greyed out.
	/// </summary>
	private void NewPlayer()
	{
		m_ObjTouchToStart.SetActive(value: false);
		if (m_goLoginDialog == null)
		{
			m_goLoginDialog = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/dialog/LoginDialog"));
		}
		m_HudInputGuest = m_goLoginDialog.transform.Find("GuestButton").GetComponent<HudInput>();
		m_HudInputBrivaNia = m_goLoginDialog.transform.Find("BrivaNiaButton").GetComponent<HudInput>();
		m_HudInputFacebook = m_goLoginDialog.transform.Find("FacebookButton").GetComponent<HudInput>();
		if (serverPlace.Equals("THAI"))
		{
			m_HudInputGuest.m_bEnable = false;
			m_HudInputFacebook.m_bEnable = false;
			GameUtil.UpdateBtnSelected(m_HudInputGuest, GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected(m_HudInputFacebook, GameUtil.colorDisable);
		}
	}

	/// <summary>
	/// Parses the UserDetails pref once into JsonUserDetailTemp and reuses that result on later
	/// calls. Returns empty when the pref or its init_id is missing.
	/// </summary>
	private string GetUserIDFromSave()
	{
		if (JsonUserDetailTemp == null)
		{
			if (PlayerPrefs.HasKey("UserDetails"))
			{
				string json = PlayerPrefs.GetString("UserDetails");
				JsonReader jsonReader = new JsonReader(json);
				JsonUserDetailTemp = JsonMapper.ToObject(jsonReader);
				jsonReader.Close();
			}
			else
			{
				return string.Empty;
			}
		}
		if (!GameUtil.JsonDataContainsKey(JsonUserDetailTemp, "init_id"))
		{
			return string.Empty;
		}
		return JsonUserDetailTemp["init_id"].ToString();
	}

	/// <summary>
	/// Shares the JsonUserDetailTemp cache with GetUserIDFromSave and returns the stored fbid as
	/// text.
	/// </summary>
	private string GetFBIDFromSave()
	{
		if (JsonUserDetailTemp == null)
		{
			if (PlayerPrefs.HasKey("UserDetails"))
			{
				string json = PlayerPrefs.GetString("UserDetails");
				JsonReader jsonReader = new JsonReader(json);
				JsonUserDetailTemp = JsonMapper.ToObject(jsonReader);
				jsonReader.Close();
			}
			else
			{
				return string.Empty;
			}
		}
		return JsonUserDetailTemp["fbid"].ToString();
	}

	/// <summary>
	/// Returns true only when no UserDetails pref exists. Otherwise it records the saved ID for
	/// analytics and starts a login by that ID, whose reply arrives in CBLoginUserID.
	/// </summary>
	private bool IsNeverLogin()
	{
		bool result = true;
		if (PlayerPrefs.HasKey("UserDetails"))
		{
			string userIDFromSave = GetUserIDFromSave();
			SendAnalytic.SetUserID(userIDFromSave);
			SendAnalytic.SendEvent("LogIn With LastUserID");
			if (GetFBIDFromSave() == string.Empty)
			{
				CallService.Use(this).UserLoginUserID(CBLoginUserID, userIDFromSave);
			}
			else
			{
				CallService.Use(this).UserLoginUserID(CBLoginUserID, userIDFromSave);
			}
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Replaces the login dialog with a name field. When editing ends, SubmitName stores the text
	/// and registers a guest. The Facebook sign-up path reaches this method too, with m_nRegisMode
	/// set to 1.
	/// </summary>
	private void OnClickGuestButton()
	{
		SendAnalytic.SendEvent("Guest LogIn");
		UnityEngine.Object.Destroy(m_goLoginDialog);
		GameObject gameObject = null;
		if (m_goGuestNameInput == null)
		{
			m_goGuestNameInput = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/dialog/CanvasDlgGuest"));
			gameObject = m_goGuestNameInput.transform.Find("DialogGuest").gameObject;
			gameObject.SetActive(value: true);
		}
		InputField component = gameObject.transform.Find("InputField").GetComponent<InputField>();
		component.onEndEdit.AddListener(SubmitName);
		component.ActivateInputField();
		component.Select();
	}

	private void SubmitName(string ip)
	{
		m_DispName = ip;
		RegisGuest();
	}

	/// <summary>
	/// Registers a guest with the typed name and the device's unique identifier. Latitude and
	/// longitude stay "0" when reading the last location throws.
	/// </summary>
	private void RegisGuest()
	{
		string name = m_DispName;
		string unique_id = SystemInfo.deviceUniqueIdentifier;
		string lat = "0";
		string lon = "0";
		try
		{
			lat = Input.location.lastData.latitude.ToString();
			lon = Input.location.lastData.longitude.ToString();
		}
		catch (Exception)
		{
		}
		CallService.Use(this).UserRegisterGuest(CBRegGuest, name, unique_id, lat, lon);
	}

	/// <summary>
	/// The name dialog is destroyed first, whatever the outcome. With status "1", mode 0 stores the
	/// returned save and prepares assets, while mode 1 uses the new guest token to connect the
	/// Facebook profile gathered earlier. Any other status returns to the login dialog.
	/// </summary>
	private void CBRegGuest(bool access, string result)
	{
		UnityEngine.Object.Destroy(m_goGuestNameInput);
		m_goGuestNameInput = null;
		if (access)
		{
			JsonReader jsonReader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(jsonReader);
			jsonReader.Close();
			if (jsonData["status"].ToString() == "1")
			{
				JsonData userDetail = jsonData["data"];
				if (m_nRegisMode == 0)
				{
					GamePlay.data.UpdateGameSave(userDetail);
					ChangeState(GAME_STATE.STATE_PREPARE_ASSETBUNDLE);
				}
				else if (m_nRegisMode == 1)
				{
					string fBID = FBID;
					string email = m_Email;
					string firstname = m_Firstname;
					string lastname = m_Lastname;
					string country_code = m_Firstname;
					string device_name = SystemInfo.deviceName;
					string pToken = userDetail["token"].ToString();
					CallService.Use(this).UserConnectFacebook(CBConnectFacebook, pToken, fBID, email, firstname, lastname, "0", "0");
				}
			}
			else
			{
				CBGameDialogDone();
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), result, CBGameDialogDone);
		}
	}

	/// <summary>
	/// Rebuilds the login dialog. ChangeState resets the sub-step to 0, so 1 is set afterwards to
	/// keep the new dialog's buttons polled.
	/// </summary>
	private void CBGameDialogDone()
	{
		if (m_goLoginDialog != null)
		{
			UnityEngine.Object.Destroy(m_goLoginDialog);
			m_goLoginDialog = null;
		}
		m_HudInputGuest = null;
		m_HudInputBrivaNia = null;
		m_HudInputFacebook = null;
		m_ObjTouchToStart.SetActive(value: false);
		ChangeState(GAME_STATE.STATE_LOGIN);
		NewPlayer();
		m_nSubState = 1;
	}

	/// <summary>
	/// Both paths end in InitCallback: as the FB.Init callback when the SDK is not ready, or
	/// directly after ActivateApp when it is.
	/// </summary>
	private void OnClickFacebookButton()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			FB.ActivateApp();
			InitCallback();
		}
	}

	/// <summary>
	/// Removes the login dialog at once and starts the Facebook login.
	/// </summary>
	private void InitCallback()
	{
		if (m_goLoginDialog != null)
		{
			UnityEngine.Object.Destroy(m_goLoginDialog, 0f);
		}
		FacebookLogIn();
	}

	/// <summary>
	/// Stops game time while the Facebook UI hides the game and restores normal speed when the game
	/// is shown again.
	/// </summary>
	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}

	/// <summary>
	/// Asks only for the public profile and email read permissions. The result arrives in
	/// AuthCallback.
	/// </summary>
	private void FacebookLogIn()
	{
		List<string> list = new List<string>();
		list.Add("public_profile");
		list.Add("email");
		List<string> permissions = list;
		FB.LogInWithReadPermissions(permissions, AuthCallback);
	}

	/// <summary>
	/// An error clears the buttons, reopens the login dialog at sub-step 1 and keeps the message in
	/// lastResponse. After that, in every case, a logged-in session requests the profile, and a
	/// missing session also reopens the dialog.
	/// </summary>
	private void AuthCallback(ILoginResult result)
	{
		if (result.Error != null)
		{
			if (m_HudInputFacebook != null)
			{
				m_HudInputFacebook.ClearBtn();
			}
			if (m_HudInputBrivaNia != null)
			{
				m_HudInputBrivaNia.ClearBtn();
			}
			if (m_HudInputGuest != null)
			{
				m_HudInputGuest.ClearBtn();
			}
			NewPlayer();
			ChangeState(GAME_STATE.STATE_LOGIN);
			m_nSubState = 1;
			lastResponse = "Error Response:\n" + result.Error;
		}
		if (FB.IsLoggedIn)
		{
			FB.API(meQueryString, HttpMethod.GET, FBCallbackProfileInfo);
		}
		else
		{
			if (m_HudInputFacebook != null)
			{
				m_HudInputFacebook.ClearBtn();
			}
			if (m_HudInputBrivaNia != null)
			{
				m_HudInputBrivaNia.ClearBtn();
			}
			if (m_HudInputGuest != null)
			{
				m_HudInputGuest.ClearBtn();
			}
			NewPlayer();
			ChangeState(GAME_STATE.STATE_LOGIN);
			m_nSubState = 1;
		}
	}

	/// <summary>
	/// A Graph error stops here and leaves the state unchanged. The names and id are read directly,
	/// while gender and email are read only when present. FBID and the device ID go to the Facebook
	/// login, whose reply arrives in CBLoginFacebook.
	/// </summary>
	private void FBCallbackProfileInfo(IResult result)
	{
		if (result.Error != null)
		{
			return;
		}
		Debug.Log("result.RawResult " + result.RawResult);
		JsonReader jsonReader = new JsonReader(result.RawResult);
		JsonData jsonData = JsonMapper.ToObject(jsonReader);
		jsonReader.Close();
		m_Firstname = jsonData["first_name"].ToString();
		m_Lastname = jsonData["last_name"].ToString();
		if (GameUtil.JsonDataContainsKey(jsonData, "gender"))
		{
			m_Gender = jsonData["gender"].ToString();
		}
		if (GameUtil.JsonDataContainsKey(jsonData, "email"))
		{
			m_Email = jsonData["email"].ToString();
		}
		FBID = jsonData["id"].ToString();
		string deviceID = SystemInfo.deviceUniqueIdentifier;
		CallService.Use(this).UserLoginFacebook(CBLoginFacebook, FBID, deviceID);
	}

	private void MyPictureCallback(Texture texture)
	{
		if (texture == null)
		{
			return;
		}
	}

	/// <summary>
	/// Returns the signed rotation that brings an angle back to 0. For example, 90 gives -90 and
	/// 270 gives 90.
	/// </summary>
	private float GetToCenter(float angle)
	{
		if (angle < 180f)
		{
			return 0f - angle;
		}
		return 360f - angle;
	}

	/// <summary>
	/// Opens the file read-only with shared read access and returns its MD5 as hex.
	/// </summary>
	private string HashFile(string filePath)
	{
		using FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		return HashStream(stream);
	}

	/// <summary>
	/// Rewinds the stream, hashes it, and writes each of the 16 MD5 bytes as two lowercase hex
	/// digits, so 0x0A becomes "0a" and the result has 32 chars. A null stream gives an empty
	/// string. The stream is closed before returning.
	/// </summary>
	private string HashStream(FileStream stream)
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (stream != null)
		{
			stream.Seek(0L, SeekOrigin.Begin);
			MD5 mD = MD5.Create();
			byte[] array = mD.ComputeHash(stream);
			byte[] array2 = array;
			foreach (byte b in array2)
			{
				stringBuilder.Append(b.ToString("x2"));
			}
			stream.Seek(0L, SeekOrigin.Begin);
			stream.Close();
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// On success, the list is processed in a coroutine. On failure, closing the message returns
	/// LOADASSET to sub-step 0, which requests the list again.
	/// </summary>
	private void CBUpdateResourceList(bool access, string result)
	{
		if (access)
		{
			StartCoroutine(PrepareCurrentFileList(result));
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), delegate
			{
				m_nSubState = 0;
			});
		}
	}

	/// <summary>
	/// Reads the base path and file map from the list, stores the base path in
	/// SceneManage.s_StrPathResoure, registers each file with ABLoader, and sums the sizes of the
	/// files that need loading. It then either asks the player to confirm the download size or
	/// starts loading at once.
	/// </summary>
	private IEnumerator PrepareCurrentFileList(string result)
	{
		int nNewLoad = 0;
		JsonReader jR = new JsonReader(result);
		JsonData jsDat = JsonMapper.ToObject(jR);
		jR.Close();
		JsonData jsFiles = jsDat["files"];
		string strPathFile = jsDat["path"].ToString();
		SceneManage.s_StrPathResoure = strPathFile;
		int nCount = jsFiles.Count;
		// ABLoader prepares its current file list before AddLoadURL is asked about any entry.
		yield return ABLoader.PrepareCurrentFileList();
		float fFileSize = 0f;
		if (nCount > 0)
		{
			foreach (DictionaryEntry item in (IDictionary)jsFiles)
			{
				JsonData jsf = item.Value as JsonData;
				string strFile = strPathFile + jsf["name"].ToString();
				uint uiCrc = uint.Parse(jsf["crc"].ToString());
				// AddLoadURL decides for each file from its full path, updated stamp and CRC. Only
				// files it accepts are counted, and their sizes are added up in bytes.
				if (ABLoader.AddLoadURL(strFile, (int)jsf["updated"], uiCrc))
				{
					nNewLoad++;
					fFileSize += float.Parse(jsf["size"].ToString());
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("File List 0"), result);
		}
		GC.Collect();
		GC.WaitForPendingFinalizers();
		if (nNewLoad > 0)
		{
			m_UpdateBar0.gameObject.SetActive(value: true);
			m_UpdateBar1.gameObject.SetActive(value: true);
			// Bytes are converted to MB with 1048576, so 5242880 bytes shows as "5.00 MB".
			// Anything under 0.01 shows as "< 0.01 MB".
			float num = fFileSize / 1048576f;
			string empty = string.Empty;
			empty = ((!(num < 0.01f)) ? ("\n" + num.ToString("#.00") + " MB") : "\n< 0.01 MB");
			// StartLoadAB runs when the player closes the warning. With nothing to load, it runs
			// immediately.
			GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), GameUtil.TEXT("title_alert_load_wifi") + empty, StartLoadAB);
		}
		else
		{
			m_UpdateBar0.gameObject.SetActive(value: false);
			m_UpdateBar1.gameObject.SetActive(value: false);
			StartLoadAB();
		}
		// Set on both paths. Update then waits for ABLoader.IsReady before showing the touch
		// prompt.
		m_nSubState = 1;
		yield return null;
	}

	/// <summary>
	/// Shows the updating sprite and hands this scene to ABLoader to run the download.
	/// </summary>
	private void StartLoadAB()
	{
		ShowSpriteStatus(1);
		ABLoader.StartLoadZip(this);
	}

	/// <summary>
	/// Handles the reply the same way CBLoginUserID does, except that a failed request only shows
	/// the error and leaves the state unchanged.
	/// </summary>
	private void CBLoginToken(bool access, string result)
	{
		if (access)
		{
			JsonReader jsonReader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(jsonReader);
			jsonReader.Close();
			// The server field is optional. When it is present, it replaces SceneManage.s_sServer
			// before the status is checked.
			if (GameUtil.JsonDataContainsKey(jsonData, "server"))
			{
				SceneManage.s_sServer = jsonData["server"].ToString();
			}
			string text = jsonData["status"].ToString();
			if (text == "1")
			{
				JsonData jsonData2 = jsonData["data"];
				GamePlay.data.UpdateGameSave(jsonData2);
				if (GameUtil.JsonDataContainsKey(jsonData2, "myinfo"))
				{
					JsonData guildInfo = jsonData2["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(guildInfo);
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				ChangeState(GAME_STATE.STATE_PREPARE_ASSETBUNDLE);
			}
			else
			{
				PlayerPrefs.DeleteKey("UserDetails");
				ChangeState(GAME_STATE.STATE_LOGIN);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"));
		}
	}

	/// <summary>
	/// With status "1", the returned save and guild info (from myinfo, or reset when absent) are
	/// applied, and asset preparation starts. Any other status deletes the saved UserDetails and
	/// returns to the touch prompt. A failed request shows an error and returns to login once it is
	/// closed.
	/// </summary>
	private void CBLoginUserID(bool access, string result)
	{
		if (access)
		{
			JsonReader jsonReader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(jsonReader);
			jsonReader.Close();
			if (GameUtil.JsonDataContainsKey(jsonData, "server"))
			{
				SceneManage.s_sServer = jsonData["server"].ToString();
			}
			string text = jsonData["status"].ToString();
			if (text == "1")
			{
				JsonData jsonData2 = jsonData["data"];
				GamePlay.data.UpdateGameSave(jsonData2);
				if (GameUtil.JsonDataContainsKey(jsonData2, "myinfo"))
				{
					JsonData guildInfo = jsonData2["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(guildInfo);
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				ChangeState(GAME_STATE.STATE_PREPARE_ASSETBUNDLE);
			}
			else
			{
				PlayerPrefs.DeleteKey("UserDetails");
				ChangeState(GAME_STATE.STATE_LOGIN);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), delegate
			{
				ChangeState(GAME_STATE.STATE_LOGIN);
			});
		}
	}

	/// <summary>
	/// Logs in with the token from the reply, or with m_strTokenTest whenever that field is not
	/// empty. The reply arrives in CBLoginToken.
	/// </summary>
	private void CBConnectFacebook(bool access, string result)
	{
		if (access)
		{
			JsonReader jsonReader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(jsonReader);
			jsonReader.Close();
			string text = jsonData["status"].ToString();
			if (text.Equals("1"))
			{
				JsonData jsonData2 = jsonData["data"];
				string pToken = jsonData2["token"].ToString();
				if (!m_strTokenTest.Equals(string.Empty))
				{
					pToken = m_strTokenTest;
				}
				CallService.Use(this).UserLoginToken(CBLoginToken, pToken);
			}
			else
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), CBGameDialogDone);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"));
		}
	}

	/// <summary>
	/// When the Facebook ID is known, the returned user details are saved and the player logs in by
	/// init_id through CBLoginToken. Otherwise the saved details are deleted and guest registration
	/// starts in mode 1, which links the new account to Facebook in CBRegGuest.
	/// </summary>
	private void CBLoginFacebook(bool access, string result)
	{
		if (access)
		{
			JsonReader jsonReader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(jsonReader);
			jsonReader.Close();
			if (jsonData["status"].ToString() == "1")
			{
				JsonData jsonData2 = jsonData["data"];
				if (GameUtil.JsonDataContainsKey(jsonData2, "user_details"))
				{
					PlayerPrefs.SetString("UserDetails", jsonData2["user_details"].ToJson());
					UserDetails.Init(jsonData2["user_details"]);
				}
				SendAnalytic.SetUserID(UserDetails.get().init_id);
				SendAnalytic.SendEvent("LogIn With Facebook");
				CallService.Use(this).UserLoginUserID(CBLoginToken, UserDetails.get().init_id);
			}
			else
			{
				PlayerPrefs.DeleteKey("UserDetails");
				m_nRegisMode = 1;
				OnClickGuestButton();
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"));
		}
	}

	/// <summary>
	/// With status "1", stores the returned user details both in PlayerPrefs and in UserDetails,
	/// applies the save, and starts asset preparation.
	/// </summary>
	private void CBRegisterFacebook(bool access, string result)
	{
		if (access)
		{
			JsonReader jsonReader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(jsonReader);
			jsonReader.Close();
			if (jsonData["status"].ToString() == "1")
			{
				JsonData jsonData2 = jsonData["data"];
				PlayerPrefs.SetString("UserDetails", jsonData2["user_details"].ToJson());
				UserDetails.Init(jsonData2["user_details"]);
				GamePlay.data.UpdateGameSave(jsonData2);
				ChangeState(GAME_STATE.STATE_PREPARE_ASSETBUNDLE);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"));
		}
	}

	/// <summary>
	/// Makes a blocking GET without a proxy. For a status from 200 to 298, it reads one block of up
	/// to 80 chars and returns it. Any exception gives an empty string. The whole 80-element buffer
	/// is appended, including slots that Read left unfilled.
	/// </summary>
	public string GetHtmlFromUri(string resource)
	{
		string text = string.Empty;
		HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(resource);
		httpWebRequest.Proxy = null;
		try
		{
			using HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			bool flag = (int)httpWebResponse.StatusCode < 299 && (int)httpWebResponse.StatusCode >= 200;
			if (flag)
			{
				using StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
				char[] array = new char[80];
				streamReader.Read(array, 0, array.Length);
				char[] array2 = array;
				foreach (char c in array2)
				{
					text += c;
				}
				streamReader.Close();
			}
		}
		catch
		{
			return string.Empty;
		}
		return text;
	}

	/// <summary>
	/// Waits for the download, then passes its texture to the callback.
	/// </summary>
	private IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
	{
		WWW www = new WWW(url);
		yield return www;
		callback(www.texture);
	}

	/// <summary>
	/// Treats the Graph API's raw result as the picture URL. When the API returns an error, the
	/// callback is never called.
	/// </summary>
	private void LoadPictureAPI(string url, LoadPictureCallback callback)
	{
		FB.API(url, HttpMethod.GET, delegate(IGraphResult result)
		{
			if (result.Error == null)
			{
				StartCoroutine(LoadPictureEnumerator(result.RawResult, callback));
			}
		});
	}

	private void LoadPictureURL(string url, LoadPictureCallback callback)
	{
		StartCoroutine(LoadPictureEnumerator(url, callback));
	}

	/// <summary>
	/// Sets a one-frame flag that Update reads to ignore the same frame's touch-to-start click,
	/// then clears.
	/// </summary>
	public void OnToggleStory()
	{
		bOnToggle = true;
	}

	/// <summary>
	/// Replaces the login dialog with the native BrivaNia login. Closing it restores the login
	/// dialog at sub-step 1, setting m_nState directly so the sub-step is not reset. A successful
	/// submit logs in by UserDetails' init_id through CBLoginUserID.
	/// </summary>
	private void ShowBrivaNiaLogIn()
	{
		UnityEngine.Object.Destroy(m_goLoginDialog);
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/dialog/CanvasDlgNativeLogin"));
		NativeLogIn component = gameObject.GetComponent<NativeLogIn>();
		component.m_acClose = delegate
		{
			m_nSubState = 1;
			NewPlayer();
			m_nState = GAME_STATE.STATE_LOGIN;
		};
		component.m_acSubmitDone = delegate
		{
			SendAnalytic.SetUserID(UserDetails.get().init_id);
			SendAnalytic.SendEvent("LogIn With BrivaNia");
			CallService.Use(this).UserLoginUserID(CBLoginUserID, UserDetails.get().init_id);
		};
	}

	/// <summary>
	/// The handlers are attached before Initialize, so events raised during initialisation already
	/// reach them. SceneManage.s_bInitialNoti records that this setup has run.
	/// </summary>
	private void InitializeNoti()
	{
		m_notificationsManager = UTNotifications.Manager.Instance;
		m_notificationsManager.OnSendRegistrationId += SendRegistrationId;
		m_notificationsManager.OnNotificationClicked += OnNotificationClicked;
		m_notificationsManager.OnNotificationsReceived += OnNotificationsReceived;
		bool flag = m_notificationsManager.Initialize(true, 0, false);
		bool flag2 = m_notificationsManager.NotificationsEnabled();
		SceneManage.s_bInitialNoti = true;
	}

	/// <summary>
	/// Stores the push registration ID in GameOption.STRNOTI_ID, then registers it with the server
	/// under the saved user ID.
	/// </summary>
	protected void SendRegistrationId(string providerName, string registrationId)
	{
		string deviceID = SystemInfo.deviceUniqueIdentifier;
		GameOption.STRNOTI_ID = registrationId;
		CallService.Use(this).RegisNoti(CBRegisNoti, GetUserIDFromSave());
	}

	private void CBRegisNoti(bool bAccess, string strResult)
	{
	}

	protected void OnNotificationClicked(UTNotifications.ReceivedNotification notification)
	{
	}

	protected void OnNotificationsReceived(IList<UTNotifications.ReceivedNotification> receivedNotifications)
	{
	}
}
