/*
 * Runs a screen that shows the current team's character models with star and level labels, steps
 * through a chain of startup popups one frame at a time, and routes menu buttons to other scenes
 * or overlay dialogs. The model array and several flags are static and the models use
 * DontDestroyOnLoad, so models loaded once are reused when the scene comes back; ClearStatic,
 * ByPassToFusion and ByPassToEvolution set up how the next Start behaves. Start reopens a
 * character page, begins loading models, or repositions cached ones, and Update then moves
 * m_nState from loading through the popups to the idle state 7. Opening a page hides main_obj and
 * the models, and the page's close callback either shows them again or clears the cache and sets
 * state 0 so Update reloads the team.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class ScenePrepareS : SceneManage
{
	/// <summary>
	/// Defaults: the menu starts accepting clicks, all three countdown timers start at one second,
	/// and star labels sit 0.25 UI units below their projected anchor.
	/// </summary>
	public ScenePrepareS()
	{
		this.m_fTouchTime = 1f;
		this.m_fBundleCountTime = 1f;
		this.m_fNationalityCountTime = 1f;
		this.m_bReadyMenu = true;
		this.v3StartEventPos = new Vector3(-480f, 210f, 0f);
		this.m_fStarOffsetY = 0.25f;
	}

	/// <summary>
	/// Resets the cross-scene statics. Setting m_bClearCached makes the next OnDestroy destroy the
	/// cached models and unload bundles instead of only hiding them, and clearing the bypass id and
	/// mode sends the next Start down the normal path.
	/// </summary>
	public static void ClearStatic()
	{
		ScenePrepareS.m_bClearCached = true;
		ScenePrepareS.s_fusionEvoCharId = string.Empty;
		ScenePrepareS.s_nBypassMode = 0;
		ScenePrepareS.m_bIndividual = false;
	}

	/// <summary>
	/// Makes the next Start open a character page in mode 1 for the given character id. The
	/// single-character page is used if m_bIndividual is set, and the character list otherwise.
	/// </summary>
	public static void ByPassToFusion(string strCharId)
	{
		ScenePrepareS.s_nBypassMode = 1;
		ScenePrepareS.s_fusionEvoCharId = strCharId;
	}

	/// <summary>
	/// Same as ByPassToFusion, but with mode 2, which the character pages receive through
	/// ByPassToEvolution or CharacterManage.Show.
	/// </summary>
	public static void ByPassToEvolution(string strCharId)
	{
		ScenePrepareS.s_nBypassMode = 2;
		ScenePrepareS.s_fusionEvoCharId = strCharId;
	}

	/// <summary>
	/// Called from Start and from every Update that gets past its early returns. Both badge objects
	/// are found once and cached. The free-draw badge shows only when the free draw timer has run
	/// out and map "8" is passed. The guild badge shows once map "20" is passed, and its count is
	/// then refreshed by CheckGuildNoti.
	/// </summary>
	private void CheckShowNoti()
	{
		if (this.m_freeDrawNoti == null)
		{
			this.m_freeDrawNoti = base.transform.Find("main_obj/MainButton/group/bt_summon/noti").gameObject;
		}
		if (GamePlay.data.Player.m_fFreeDrawTime <= 0f && GamePlay.data.Player.IsPassedMap("8"))
		{
			this.m_freeDrawNoti.gameObject.SetActive(true);
		}
		else
		{
			this.m_freeDrawNoti.gameObject.SetActive(false);
		}
		if (this.m_notiGuildNoti == null)
		{
			this.m_notiGuildNoti = base.transform.Find("main_obj/MainButton/group_2/bt_guild/icon_noti").GetComponent<NotiIcon>();
		}
		if (GamePlay.data.Player.IsPassedMap("20"))
		{
			this.m_notiGuildNoti.gameObject.SetActive(true);
			this.CheckGuildNoti();
		}
		else
		{
			this.m_notiGuildNoti.gameObject.SetActive(false);
		}
	}

	public override void Start()
	{
		base.Start();
		// When the loader is not ready, Start returns before any field is set; Update makes the
		// same check and does nothing in that case either.
		if (!ABLoader.IsReady())
		{
			return;
		}
		this.m_fBundleCountTime = 1f;
		StoryRuntime.Get().StopStory();
		SceneManage.PlayBGMusic("prepareMenu_final", true, 0f);
		this.m_tSlot = GamePlay.GetCurrentTeam();
		this.m_numHeroInteam = this.m_tSlot.numHero;
		this.m_StarShow = new StarShow[4];
		// The anchor group is chosen by team size. For example, a team of 3 heroes uses
		// main_obj/hero_group_pos_3, and that group's children give each model its position.
		this.tfGroupUse = base.transform.Find("main_obj/hero_group_pos_" + this.m_numHeroInteam);
		this.m_CameraCharList = GameObject.Find("SceneCharList").transform.Find("Camera_CharList").gameObject;
		this.m_CameraCharList.SetActive(false);
		// With the flag cleared, leaving this scene keeps the cached models, because OnDestroy
		// only hides them, unless ClearStatic or logout sets the flag again.
		ScenePrepareS.m_bClearCached = false;
		this.m_playerConsole = base.transform.Find("main_obj/PlayerConsole").GetComponent<PlayerConsole>();
		this.m_playerConsole.SetBtCallBack(new Action<string>(this.CBMenuClick), new Action(this.CBLogOut));
		this.m_playerConsole.m_cbCredit = new Action(this.OnCredit);
		// These buttons are the set that SetUIButtonState enables and disables; buttons created
		// after this call are not in it.
		this.m_UIButtons = base.GetComponentsInChildren<Button>();
		// OnGotModel and OnModelClick both check this flag; a model that arrives while it is false
		// is counted but not placed.
		SceneManage.m_bMainSceneInit = true;
		this.m_camMain3d = Camera.main;
		this.m_camUI = GameObject.Find("UI_Camera").GetComponent<Camera>();
		this.CheckShowNoti();
		RenderSettings.fog = false;
		// The ChatBox placed in the scene is replaced by a new instance of the chat prefab that
		// reuses the old canvas's camera. The instance keeps the name "ChatBox" under main_obj so
		// that the path lookups in the chat button handler, OnGotModel and OnVisitFriend resolve
		// to it. It starts hidden.
		GameObject gameObject = base.transform.Find("main_obj/ChatBox").gameObject;
		Camera worldCamera = gameObject.GetComponent<Canvas>().worldCamera;
		GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/chat/ChatBox"));
		gameObject2.GetComponent<Canvas>().worldCamera = worldCamera;
		gameObject2.transform.parent = base.transform.Find("main_obj");
		gameObject2.name = "ChatBox";
		gameObject2.SetActive(false);
		UnityEngine.Object.Destroy(gameObject);
		HudInput hudInput = base.transform.Find("main_obj/PlayerConsole/bt_chat").GetComponent<HudInput>();
		// Releasing the chat button shows the chat box, wires its visit-friend action to
		// OnVisitFriend and re-arms m_bReadyMenu when the chat closes.
		hudInput.SetMouseUpCallback(delegate(GameObject g)
		{
			ChatBox component = base.transform.Find("main_obj/ChatBox").GetComponent<ChatBox>();
			component.gameObject.SetActive(true);
			component.OnVisitFriend = new Action(this.OnVisitFriend);
			component.OnClose = new Action(delegate()
			{
				this.m_bReadyMenu = true;
			});
		});
		HudInput hudInput2 = base.transform.Find("main_obj/PlayerConsole/bt_blackmarket").GetComponent<HudInput>();
		// Menu clicks stay blocked until the black market dialog's OnClose re-arms m_bReadyMenu.
		hudInput2.SetMouseUpCallback(delegate(GameObject g)
		{
			this.m_bReadyMenu = false;
			this.ShowBlackMarket();
		});
		// There are three start paths. A pending bypass reopens a character page and jumps to
		// state 2. With no cached models, the team is loaded and state 0 waits for it. Otherwise
		// the cached models are reused and state 1 starts the popup chain right away.
		if (ScenePrepareS.s_nBypassMode > 0)
		{
			// ShowCharacterManageIndividual sets m_bIndividual and leaves it set until that page's
			// close callback clears it. A bypass raised while that page was open therefore returns
			// to the single-character page rather than to the list.
			if (ScenePrepareS.m_bIndividual)
			{
				base.transform.Find("main_obj").gameObject.SetActive(false);
				StorySystem.SendGameMessage("click character");
				if (this.goCharList == null)
				{
					this.goCharList = (GameObject)Resources.Load("Prepare/CharacterListPage");
				}
				if (ScenePrepareS.m_gChars != null)
				{
					for (int i = 0; i < ScenePrepareS.m_gChars.Length; i++)
					{
						if (ScenePrepareS.m_gChars[i] != null)
						{
							ScenePrepareS.m_gChars[i].SetActive(false);
						}
					}
				}
				this.m_CameraCharList.SetActive(true);
				CharacterSlot cSlot = GamePlay.data.CharList.CharSlotFromCharID(ScenePrepareS.s_fusionEvoCharId);
				this.ShowCharacterManageIndividual(ScenePrepareS.s_nBypassMode, cSlot);
				// The mode is cleared once it has been used, so a later Start of this scene takes
				// the normal path.
				ScenePrepareS.s_nBypassMode = 0;
				StoryRuntime.Get().RunStory();
				// Models are not rebuilt on this path. The bypass close callbacks clear the cache
				// and set state 0, so Update loads the team after the page closes.
				this.m_nState = 2;
			}
			else
			{
				this.ShowCharacterList(ScenePrepareS.s_nBypassMode);
				ScenePrepareS.s_nBypassMode = 0;
				StoryRuntime.Get().RunStory();
				this.m_nState = 2;
			}
		}
		else if (ScenePrepareS.m_gChars == null)
		{
			// Bundles are unloaded before a fresh load. The array has four slots, one for each
			// team position that InstatiateModel fills.
			ABLoader.UnloadAll(false);
			this.m_nState = 0;
			ScenePrepareS.m_gChars = new GameObject[4];
			this.InstatiateModel(0);
		}
		else if (ScenePrepareS.m_gChars != null)
		{
			this.m_nState = 1;
			// Star labels start hidden and are shown only for slots that hold a cached model.
			for (int j = 0; j < this.m_StarShow.Length; j++)
			{
				this.m_StarShow[j] = base.transform.Find("main_obj/star_" + (j + 1)).GetComponent<StarShow>();
				this.m_StarShow[j].gameObject.SetActive(false);
			}
			for (int k = 0; k < ScenePrepareS.m_gChars.Length; k++)
			{
				if (ScenePrepareS.m_gChars[k] != null)
				{
					// The cached model's slot is looked up again from the character list by id, so
					// the stars and level shown reflect changes made since the model was loaded.
					CharacterSlot characterSlot = GamePlay.data.CharList.CharSlotFromCharID(ScenePrepareS.m_gChars[k].GetComponent<GameCharacter>().m_CharacterSlotUse.CharID);
					ScenePrepareS.m_gChars[k].GetComponent<GameCharacter>().m_CharacterSlotUse = characterSlot;
					ScenePrepareS.m_gChars[k].SetActive(true);
					// The click callback is bound again to this scene instance, because the model
					// outlived the previous one.
					ScenePrepareS.m_gChars[k].GetComponent<GameCharacter>().m_CBClick = new Action<GameCharacter>(this.OnModelClick);
					this.m_StarShow[k].gameObject.SetActive(true);
					this.m_StarShow[k].ShowStar(ScenePrepareS.m_gChars[k].GetComponent<GameCharacter>().m_CharacterSlotUse.CharData.Stars);
					// Star placement: the model position is raised by its hp-bar offset when
					// m_bUseTop is set, projected to the screen by the main camera, brought back
					// into UI space by the UI camera, and then lowered by m_fStarOffsetY. For
					// example, a point landing on screen pixel (400, 300) becomes the UI camera's
					// world point for that pixel, with y reduced by 0.25.
					Vector3 position = ScenePrepareS.m_gChars[k].transform.position;
					if (this.m_bUseTop)
					{
						position.y += ScenePrepareS.m_gChars[k].GetComponent<GameCharacter>().m_HpBaroffset;
					}
					Vector3 position2 = Camera.main.WorldToScreenPoint(position);
					Vector3 position3 = this.m_camUI.ScreenToWorldPoint(position2);
					position3.y -= this.m_fStarOffsetY;
					this.m_StarShow[k].transform.position = position3;
					this.m_StarShow[k].GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT("LV.") + " " + ScenePrepareS.m_gChars[k].GetComponent<GameCharacter>().m_CharacterSlotUse.m_nLevel;
				}
			}
		}
		// Restarts the frame counter that Update uses for its periodic garbage collection.
		this.m_nFrame = 0;
		this.m_firstRechargeEvent = base.transform.Find("main_obj/PlayerConsole/group/bt_first_recharge").gameObject;
		this.m_onlineRewardEvent = base.transform.Find("main_obj/PlayerConsole/group/bt_collect_reward").gameObject;
		// ShowBtEvent hides both event buttons found just above.
		this.ShowBtEvent();
		this.m_noticeSubGroup = base.transform.Find("main_obj/PlayerConsole/group/notice_sub_group").gameObject;
		// The notice sub-group starts closed. While it is open, OnModelClick ignores clicks on
		// models.
		this.m_noticeSubGroup.SetActive(false);
	}

	/// <summary>
	/// Walks the four team slots and packs the filled ones into consecutive anchor indices; for
	/// example, slots 0 and 2 filled use anchors 0 and 1. Each filled slot gets a spawn effect at
	/// its anchor and a model load whose callback, OnGotModel, receives the packed index as its
	/// tag. An empty team has nothing to wait for and goes straight to state 1.
	/// </summary>
	private void InstatiateModel(int nId = 0)
	{
		this.m_nNumCount = 0;
		this.m_nMaxLoad = 0;
		for (int i = 0; i < this.m_StarShow.Length; i++)
		{
			// Star labels are looked up and hidden here; OnGotModel shows each one as its model
			// arrives.
			this.m_StarShow[i] = base.transform.Find("main_obj/star_" + (i + 1)).GetComponent<StarShow>();
			this.m_StarShow[i].gameObject.SetActive(false);
		}
		for (int j = 0; j < 4; j++)
		{
			CharacterSlot characterSlot = this.m_tSlot.Character(j);
			if (characterSlot != null)
			{
				base.StartCoroutine(this.ShowEffectA("Effect_Pheonix", this.tfGroupUse.GetChild(this.m_nNumCount).position));
				characterSlot.GetModelGameObject(GameUtil.CorutineUse(), new Action<GameObject, int>(this.OnGotModel), this.m_nNumCount);
				this.m_nNumCount++;
			}
		}
		if (this.m_nNumCount == 0)
		{
			this.m_nState = 1;
		}
	}

	private IEnumerator ShowEffectA(string strName, Vector3 vPos)
	{
		// Loads the named effect from the "skill_effect" bundle and spawns it at vPos. It stops
		// without spawning anything if the request cannot be created or produces no asset. It
		// polls once per frame until the request is done.
		AssetBundleRequest resourceRequest = ABLoader.LoadAsync("skill_effect", strName, typeof(GameObject));
		if (resourceRequest == null)
		{
			yield break;
		}
		while (!resourceRequest.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		if (resourceRequest.asset != null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>((GameObject)resourceRequest.asset, vPos, Quaternion.identity);
			// An effect that has neither a GameParticle nor a GameModelEffect component gets a
			// GameParticle added.
			if (gameObject.GetComponent<GameParticle>() == null && gameObject.GetComponent<GameModelEffect>() == null)
			{
				gameObject.AddComponent<GameParticle>();
			}
		}
		yield break;
	}

	private void OnGotModel(GameObject go, int nTag)
	{
		// Each arrival is counted, and once the count reaches the number requested by
		// InstatiateModel the state moves to 1, even if the checks below then return early. For
		// example, with three team members the third call raises m_nMaxLoad to 3, which is at
		// least 3.
		this.m_nMaxLoad++;
		if (this.m_nMaxLoad >= this.m_nNumCount)
		{
			this.m_nState = 1;
		}
		// A model that arrives after the cache was cleared, or before the scene is marked
		// initialized, is counted but not placed.
		if (ScenePrepareS.m_gChars == null || !SceneManage.m_bMainSceneInit)
		{
			return;
		}
		GameCharacter component = go.GetComponent<GameCharacter>();
		// nTag is the packed anchor index from InstatiateModel, so the array slot, the anchor
		// child and the star label all use it.
		ScenePrepareS.m_gChars[nTag] = go;
		ScenePrepareS.m_gChars[nTag].GetComponent<GameCharacter>().m_CBClick = new Action<GameCharacter>(this.OnModelClick);
		ScenePrepareS.m_gChars[nTag].transform.position = this.tfGroupUse.GetChild(nTag).position;
		ScenePrepareS.m_gChars[nTag].transform.rotation = this.tfGroupUse.GetChild(nTag).rotation;
		component.m_bModelOnly = true;
		component.m_bShadow = true;
		// Each model starts its Idle clip at a random normalized time between 0 and 1.3, so the
		// models do not begin the clip at the same frame.
		ScenePrepareS.m_gChars[nTag].GetComponent<Animator>().Play("Idle", -1, global::UnityEngine.Random.Range(0f, 1.3f));
		this.m_StarShow[nTag].gameObject.SetActive(true);
		this.m_StarShow[nTag].ShowStar(component.m_CharacterSlotUse.CharData.Stars);
		// DontDestroyOnLoad keeps the model alive across scene loads, which lets Start reuse
		// m_gChars when the scene returns.
		UnityEngine.Object.DontDestroyOnLoad(ScenePrepareS.m_gChars[nTag]);
		// The star label is placed from the anchor position, using the same projection as in
		// Start.
		Vector3 position = this.tfGroupUse.GetChild(nTag).position;
		if (this.m_bUseTop)
		{
			position.y += component.m_HpBaroffset;
		}
		Vector3 position2 = this.m_camMain3d.WorldToScreenPoint(position);
		Vector3 position3 = this.m_camUI.ScreenToWorldPoint(position2);
		position3.y -= this.m_fStarOffsetY;
		this.m_StarShow[nTag].transform.position = position3;
		this.m_StarShow[nTag].GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT("LV.") + " " + component.m_CharacterSlotUse.m_nLevel;
		// The chat box's ResetCharacters is called after every model that is placed.
		ChatBox component2 = base.transform.Find("main_obj/ChatBox").GetComponent<ChatBox>();
		component2.ResetCharacters();
	}

	/// <summary>
	/// Every frame, after the loader and web-view checks, a garbage collection is forced every 300
	/// frames and the startup chain advances. State 0 loads models, 1 branches on the first login
	/// of the day, 30 waits for the news view, 2 waits for the login event, 3 and 4 wait for the
	/// reward dialogs, 5 and 6 handle the nationality selector, and 7 is idle. Button enabling and
	/// badges are refreshed on every frame that passes the early returns.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (!ABLoader.IsReady())
		{
			return;
		}
		// While a web view is open nothing below runs, including the state machine, button
		// enabling and the badge refresh.
		if (this.m_WebView != null || this.m_bShowWebView)
		{
			return;
		}
		this.m_nFrame++;
		if (this.m_nFrame == 300)
		{
			this.m_nFrame = 0;
			GC.Collect();
		}
		if (this.m_nState == 0)
		{
			// Close callbacks re-enter state 0 after clearing the cache. The load starts only
			// while the array is null, so later frames in state 0 do not load the team again.
			if (ScenePrepareS.m_gChars == null)
			{
				ABLoader.UnloadAll(false);
				ScenePrepareS.m_gChars = new GameObject[4];
				this.InstatiateModel(0);
			}
		}
		else if (this.m_nState == 1)
		{
			// On the first login of the day, the special bundle is armed, news opens, and state 30
			// waits for it. Otherwise the story resumes and state 4 waits for any daily bonus
			// dialog to close.
			if (GamePlay.data.Player.IsFirstLoginDay())
			{
				ScenePrepareS.m_bShowSpecialBundle = true;
				LogInEvent.s_bFirstLogIn = true;
				this.m_nState = 30;
				this.ShowNews();
			}
			else
			{
				StoryRuntime.Get().RunStory();
				this.m_nState = 4;
			}
		}
		else if (this.m_nState == 30)
		{
			// Because of the early return above, this branch runs only once the news view has
			// closed; it then opens the check-in reward and waits in state 2.
			if (this.m_WebView == null || !this.m_bShowWebView)
			{
				this.m_nState = 2;
				this.ShowCheckInReward();
			}
		}
		else if (this.m_nState == 2)
		{
			// Waits for the login event dialog to be gone. In each following step, a Show call
			// that returns true moves to a state that waits for that dialog to close, and a false
			// result skips ahead.
			if (this.m_LogInEvent == null)
			{
				if (SceneManage.ShowVipDailyReward())
				{
					this.m_nState = 3;
				}
				else if (SceneManage.ShowDailyBonus())
				{
					this.m_nState = 4;
				}
				else
				{
					StoryRuntime.Get().RunStory();
					this.m_fNationalityCountTime = 1f;
					this.m_nState = 5;
				}
			}
		}
		else if (this.m_nState == 3)
		{
			if (SceneManage.m_DailyBonusDlg == null)
			{
				if (SceneManage.ShowDailyBonus())
				{
					this.m_nState = 4;
				}
				else
				{
					StoryRuntime.Get().RunStory();
					this.m_fNationalityCountTime = 1f;
					this.m_nState = 5;
				}
			}
		}
		else if (this.m_nState == 4)
		{
			if (SceneManage.m_DailyBonusDlg == null)
			{
				StoryRuntime.Get().RunStory();
				this.m_nState = 5;
				this.m_fNationalityCountTime = 1f;
			}
		}
		else if (this.m_nState == 5)
		{
			if (SceneManage.m_NationalitySelectorDlg == null)
			{
				// The nationality selector waits m_fNationalityCountTime, one second. It is
				// offered only while no story talk, story wait or lock mode is active, the
				// character-page camera is off and no purchase is running; otherwise the chain
				// skips to state 7.
				this.m_fNationalityCountTime -= Time.deltaTime;
				if (this.m_fNationalityCountTime < 0f)
				{
					this.m_fNationalityCountTime = 0f;
					if (!StoryRuntime.Get().IsTalking() && !StoryRuntime.Get().IsWaitTime() && !StoryRuntime.Get().IsLockMode() && !this.m_CameraCharList.gameObject.activeSelf && !Purchase.IsPurchaseWorking())
					{
						if (SceneManage.ShowNationalitySelectorDialog())
						{
							this.m_nState = 6;
						}
						else
						{
							StoryRuntime.Get().RunStory();
							this.m_fBundleCountTime = 1f;
							this.m_nState = 7;
						}
					}
					else
					{
						StoryRuntime.Get().RunStory();
						this.m_fBundleCountTime = 1f;
						this.m_nState = 7;
					}
				}
			}
		}
		else if (this.m_nState == 6)
		{
			if (SceneManage.m_NationalitySelectorDlg == null)
			{
				StoryRuntime.Get().RunStory();
				this.m_fBundleCountTime = 1f;
				this.m_nState = 7;
			}
		}
		else if (this.m_nState == 7)
		{
			if (this.m_WebView == null || !this.m_bShowWebView)
			{
				// Idle state. The special bundle opens by itself at most once per arming. Every
				// dialog must be closed, the character-page camera off, no purchase running, and
				// the offer and quest-complete calls must both return false. After a one-second
				// countdown, the story must also be free, the bundle button unlocked and the
				// socket connected; showing the bundle then clears m_bShowSpecialBundle.
				if (this.m_LogInEvent == null && this.m_achievementBox == null && this.m_GiftBox == null && GameUtil.gd == null && SceneManage.m_DailyBonusDlg == null && SceneManage.m_NationalitySelectorDlg == null && !this.m_CameraCharList.gameObject.activeSelf && !Purchase.IsPurchaseWorking() && !SceneManage.ShowOfferDialog() && !SceneManage.ShowQuestCompleteDlg() && ScenePrepareS.m_bShowSpecialBundle)
				{
					this.m_fBundleCountTime -= Time.deltaTime;
					if (this.m_fBundleCountTime < 0f)
					{
						this.m_fBundleCountTime = 0f;
						if (!StoryRuntime.Get().IsTalking() && !StoryRuntime.Get().IsWaitTime() && !StoryRuntime.Get().IsLock("bt_spbundle") && socketmanager.Obj != null && socketmanager.Obj.isconnected())
						{
							this.m_bReadyMenu = false;
							this.ShowSpecialBundle(true);
							ScenePrepareS.m_bShowSpecialBundle = false;
						}
					}
				}
			}
			// With two or more touches the timer counts down from one second and wraps back to
			// one; with fewer touches it is held at zero.
			if (global::UnityEngine.Input.touchCount > 2)
			{
				this.m_fTouchTime -= Time.deltaTime;
				if (this.m_fTouchTime < 0f)
				{
					this.m_fTouchTime = 1f;
				}
			}
			else if (global::UnityEngine.Input.touchCount > 1)
			{
				this.m_fTouchTime -= Time.deltaTime;
				if (this.m_fTouchTime < 0f)
				{
					this.m_fTouchTime = 1f;
				}
			}
			else
			{
				this.m_fTouchTime = 0f;
			}
			// The story runtime is ticked here only while in state 7.
			StoryRuntime.Get().Update();
		}
		// When this control is enabled, menu buttons are disabled while any dialog is open, a
		// purchase is running, or the startup chain has not yet reached state 7.
		if (this.m_bEnableUIButtonControl)
		{
			if (GameUtil.gd != null || this.m_LogInEvent != null || this.m_GiftBox != null || SceneManage.m_DailyBonusDlg != null || SceneManage.m_NationalitySelectorDlg != null || this.m_achievementBox != null || SceneManage.m_QuestComplete != null || SceneManage.m_OfferDlg != null || this.m_nState < 7 || Purchase.IsPurchaseWorking())
			{
				this.SetUIButtonState(false);
			}
			else
			{
				this.SetUIButtonState(true);
			}
		}
		this.CheckShowNoti();
	}

	/// <summary>
	/// Ignores the click while any overlay, fade, web view, purchase, story lock or story wait, the
	/// console option panel or the notice sub-group is showing, or before state 5. Otherwise it
	/// hides the main UI and all models, turns on the character-list camera and opens the
	/// single-character page in mode 0 for the clicked model's slot.
	/// </summary>
	private void OnModelClick(GameCharacter gc)
	{
		if (this.m_WebView != null || this.m_bShowWebView || this.m_LogInEvent != null || this.m_achievementBox != null || this.m_GiftBox != null || SceneManage.m_DailyBonusDlg != null || GameUtil.gd != null || SceneManage.m_QuestComplete != null || SceneManage.m_OfferDlg != null || !SceneManage.m_bMainSceneInit || SceneManage.m_bShowFadeIn || StoryRuntime.Get().IsLockMode() || this.m_playerConsole.IsShowOption() || Purchase.IsPurchaseWorking() || StoryRuntime.Get().IsWaitTime() || this.m_nState < 5 || this.m_noticeSubGroup.activeSelf)
		{
			return;
		}
		SceneManage.PlayClick();
		base.transform.Find("main_obj").gameObject.SetActive(false);
		StorySystem.SendGameMessage("click character");
		if (this.goCharList == null)
		{
			this.goCharList = (GameObject)Resources.Load("Prepare/CharacterListPage");
		}
		if (ScenePrepareS.m_gChars != null)
		{
			for (int i = 0; i < ScenePrepareS.m_gChars.Length; i++)
			{
				if (ScenePrepareS.m_gChars[i] != null)
				{
					ScenePrepareS.m_gChars[i].SetActive(false);
				}
			}
		}
		this.m_CameraCharList.SetActive(true);
		this.ShowCharacterManageIndividual(0, gc.m_CharacterSlotUse);
	}

	/// <summary>
	/// Acts as the gate for the menu buttons. Clicks are dropped while m_bReadyMenu is false, while
	/// a dialog is open, or before state 5, and buttons that the story has locked are ignored. The
	/// flag is cleared before dispatch, so further clicks wait until each path sets it back, either
	/// directly in ChangeScene or through a dialog's close callback.
	/// </summary>
	public void OnButtonClick(string strBT)
	{
		if (!this.m_bReadyMenu)
		{
			return;
		}
		if (GameUtil.gd != null || this.m_LogInEvent != null || this.m_GiftBox != null || this.m_achievementBox != null || SceneManage.m_QuestComplete != null || SceneManage.m_OfferDlg != null || this.m_nState < 5)
		{
			return;
		}
		if (!StoryRuntime.Get().IsLock(strBT))
		{
			Debug.Log("icon click");
			this.m_bReadyMenu = false;
			if (strBT == "bt_spbundle")
			{
				this.ShowSpecialBundle(false);
			}
			else
			{
				base.StartCoroutine(this.ChangeScene(strBT));
			}
		}
	}

	/// <summary>
	/// Maps a button name to its action. Most branches re-arm m_bReadyMenu at once. For bt_wishing,
	/// CBWishingCraft re-arms it; for bt_inven, AfterInvLoadDone or the alert's callback does. A
	/// name that matches none of the branches leaves m_bReadyMenu false. Several features are gated
	/// on a passed map id and show an alert instead.
	/// </summary>
	private IEnumerator ChangeScene(string strBT)
	{
		if (strBT == "bt_summon")
		{
			StorySystem.SendGameMessage("bt_summon");
			SceneManage.SetNextSceneNameFade("SceneSummon", false, false);
			this.m_bReadyMenu = true;
		}
		else if (strBT == "bt_guild")
		{
			this.m_bReadyMenu = true;
			if (GamePlay.data.Player.IsPassedMap("20"))
			{
				StorySystem.SendGameMessage("bt_guild");
				Debug.Log("bt_guild click");
				CallService.Use(this).GuildHome(SceneGuild.CBSeclectLandingDialog);
			}
			else
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("alert_guild_header"), GameUtil.TEXT("alert_guild_desc"), null, "UI_12");
			}
		}
		else if (strBT == "bt_hero")
		{
			StorySystem.SendGameMessage("bt_hero");
			this.ShowCharacterList(0);
			this.m_bReadyMenu = true;
		}
		else if (strBT == "bt_craft")
		{
			this.m_bReadyMenu = true;
			if (GamePlay.data.Player.IsPassedMap("10"))
			{
				StorySystem.SendGameMessage("bt_craft");
				this.ShowCraftList();
			}
			else
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("alert_craft_header"), GameUtil.TEXT("alert_craft_desc"), null, "UI_12");
			}
		}
		else if (strBT == "bt_shop")
		{
			this.m_bReadyMenu = true;
			if (GamePlay.data.Player.IsPassedMap("10"))
			{
				StorySystem.SendGameMessage("bt_shop");
				Debug.Log("bt_shop click");
				SceneManage.SetNextSceneNameFade("SceneShop", false, false);
			}
			else
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("alert_shop_header"), GameUtil.TEXT("alert_shop_desc"), null, "UI_12");
			}
		}
		else if (strBT == "bt_library")
		{
			StorySystem.SendGameMessage("bt_library");
			SceneManage.SetNextSceneNameFade("SceneLibrary", true, false);
			this.m_bReadyMenu = true;
		}
		else if (strBT == "bt_wishing")
		{
			StorySystem.SendGameMessage("bt_wishing");
			this.ShowWishingCraft();
		}
		else if (strBT == "bt_inven")
		{
			if (GamePlay.data.Player.IsPassedMap("10"))
			{
				StorySystem.SendGameMessage("bt_inven");
				// The inventory callbacks are set before the load starts, so the inventory scene
				// can call AfterInvLoadDone once it has loaded and BackFromInv when it exits.
				InventoryDialog.s_acAfterInvLoadDone = delegate()
				{
					this.AfterInvLoadDone();
				};
				InventoryDialog.s_acBackFromInv = delegate()
				{
					this.BackFromInv();
				};
				// The scene is loaded additively, so this scene and its cached models stay in
				// memory; the coroutine polls once per frame until the load completes.
				AsyncOperation async = SceneManager.LoadSceneAsync("SceneInventory", LoadSceneMode.Additive);
				while (!async.isDone)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			else
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("alert_inven_header"), GameUtil.TEXT("alert_inven_desc"), delegate()
				{
					this.m_bReadyMenu = true;
				}, "UI_12");
			}
		}
		else if (strBT == "bt_adventure")
		{
			if (!GamePlay.IsNoCharInCurrentTeam())
			{
				StorySystem.SendGameMessage("bt_adventure");
				// Adventure mode 0 goes to SceneMap; any other mode restores the zone and map and
				// goes to SceneAreaMap.
				if (GamePlay.m_nCurrentAdventureMode == 0)
				{
					SceneManage.SetNextSceneNameFade("SceneMap", false, false);
				}
				else
				{
					SceneAreaMap.RestoreZoneAndMap();
					SceneManage.SetNextSceneNameFade("SceneAreaMap", false, false);
				}
				this.m_bReadyMenu = true;
			}
			else
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("alert_no_hero_inteam_header"), GameUtil.TEXT("alert_no_hero_inteam_desc"), delegate()
				{
					this.m_bReadyMenu = true;
				}, "UI_12");
			}
		}
		else if (strBT == "bt_arena")
		{
			if (GamePlay.data.Player.IsPassedMap("20"))
			{
				StorySystem.SendGameMessage("bt_arena");
				SceneManage.SetNextSceneNameFade("SceneArena", false, false);
			}
			else
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("alert_arena_header"), GameUtil.TEXT("alert_arena_desc"), null, "UI_12");
			}
			this.m_bReadyMenu = true;
		}
		else if (strBT == "bt_underworld")
		{
			// Underworld needs both map "70" passed and at least one hero in the team, and each
			// missing condition shows its own alert.
			if (GamePlay.data.Player.IsPassedMap("70"))
			{
				if (!GamePlay.IsNoCharInCurrentTeam())
				{
					StorySystem.SendGameMessage("bt_underworld");
					SceneManage.SetNextSceneNameFade("SceneUnderWorld", false, false);
				}
				else
				{
					GameUtil.ShowMessageBox(GameUtil.TEXT("alert_no_hero_inteam_header"), GameUtil.TEXT("alert_no_hero_inteam_desc"), null, "UI_12");
				}
			}
			else
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("alert_underworld_header"), GameUtil.TEXT("alert_underworld_desc"), null, "UI_12");
			}
			this.m_bReadyMenu = true;
		}
		yield break;
	}

	/// <summary>
	/// Serves as the shared return path for the inventory and credit scenes. It makes this the
	/// current scene again, re-enables it and the cached models, and restarts the menu music.
	/// </summary>
	public void BackFromInv()
	{
		SceneManage.m_CurScene = this;
		base.gameObject.SetActive(true);
		if (ScenePrepareS.m_gChars != null)
		{
			for (int i = 0; i < ScenePrepareS.m_gChars.Length; i++)
			{
				if (ScenePrepareS.m_gChars[i] != null)
				{
					ScenePrepareS.m_gChars[i].SetActive(true);
				}
			}
		}
		SceneManage.PlayBGMusic("prepareMenu_final", true, 0f);
	}

	/// <summary>
	/// Runs once an additive scene has loaded. It re-arms menu clicks and then hides this scene and
	/// the models, so only the overlaid scene is shown.
	/// </summary>
	public void AfterInvLoadDone()
	{
		this.m_bReadyMenu = true;
		base.gameObject.SetActive(false);
		if (ScenePrepareS.m_gChars != null)
		{
			for (int i = 0; i < ScenePrepareS.m_gChars.Length; i++)
			{
				if (ScenePrepareS.m_gChars[i] != null)
				{
					ScenePrepareS.m_gChars[i].SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Hides the screen, loads the craft prefab the first time and keeps it, and shows a new
	/// instance on tab 0. Closing it goes through OnCloseCraft, which restores the screen and
	/// destroys the instance.
	/// </summary>
	private void ShowCraftList()
	{
		this.DisablePreparePage();
		if (this.goCraft == null)
		{
			this.goCraft = (GameObject)Resources.Load("Prepare/craft_dialog");
		}
		this.m_CameraCharList.SetActive(true);
		this.m_goCraftUse = UnityEngine.Object.Instantiate<GameObject>(this.goCraft);
		this.m_goCraftUse.GetComponentInChildren<InventoryCraftDialog>().Show(0);
		this.m_goCraftUse.GetComponentInChildren<InventoryCraftDialog>().SetOnCloseCallBack(new Action(this.OnCloseCraft));
	}

	private void ShowWishingCraft()
	{
		// Only sends the request; the screen changes in CBWishingCraft.
		CallService.Use(this).WishingList(new Action<bool, string>(this.CBWishingCraft));
	}

	/// <summary>
	/// On a reply with status "1", the save is updated from "data", the screen is hidden, and the
	/// spin dialog is built from data["wishing"], restoring the screen when it closes. Any other
	/// status shows nothing, and a failed call shows an error box. In every case menu clicks are
	/// re-armed at the end.
	/// </summary>
	public void CBWishingCraft(bool access, string result)
	{
		if (access)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			if (jsonData["status"].ToString() == "1")
			{
				JsonData jd = jsonData["data"];
				GamePlay.data.UpdateGameSave(jd, true);
				this.DisablePreparePage();
				this.m_CameraCharList.SetActive(true);
				this.m_goWishingCraft = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/lucky_spin/lucky_spin_dialog"));
				this.m_goWishingCraft.GetComponent<LuckySpinDialog>().SetJsonData(jd["wishing"]);
				this.m_goWishingCraft.GetComponent<LuckySpinDialog>().SetCloseCallback(new Action(this.RestorePreparePage));
			}
		}
		else
		{
			string title = GameUtil.TEXT("ERROR");
			string message = GameUtil.TEXT("alert_access_server_fail");
			GameUtil.ShowMessageBox(title, message, delegate
			{
			}, "UI_12");
		}
		this.m_bReadyMenu = true;
	}

	/// <summary>
	/// Hides the main UI and the models and opens a new list page. Mode 0 closes through
	/// OnCloseCharacterList. Modes 1 and 2 replace the close callback with the bypass version and
	/// send the page to fusion or evolution for s_fusionEvoCharId.
	/// </summary>
	private void ShowCharacterList(int nBypassMode = 0)
	{
		base.transform.Find("main_obj").gameObject.SetActive(false);
		if (this.goCharList == null)
		{
			this.goCharList = (GameObject)Resources.Load("Prepare/CharacterListPage");
		}
		if (ScenePrepareS.m_gChars != null)
		{
			for (int i = 0; i < ScenePrepareS.m_gChars.Length; i++)
			{
				if (ScenePrepareS.m_gChars[i] != null)
				{
					ScenePrepareS.m_gChars[i].SetActive(false);
				}
			}
		}
		this.m_CameraCharList.SetActive(true);
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.goCharList);
		gameObject.GetComponent<CharacterListPage>().PrepareData();
		gameObject.GetComponent<CharacterListPage>().m_acOnClose = new Action<bool, int[]>(this.OnCloseCharacterList);
		if (nBypassMode == 1)
		{
			gameObject.GetComponent<CharacterListPage>().m_acOnClose = new Action<bool, int[]>(this.OnCloseCharacterListBypass);
			gameObject.GetComponent<CharacterListPage>().ByPassToFusion(ScenePrepareS.s_fusionEvoCharId);
		}
		else if (nBypassMode == 2)
		{
			gameObject.GetComponent<CharacterListPage>().m_acOnClose = new Action<bool, int[]>(this.OnCloseCharacterListBypass);
			gameObject.GetComponent<CharacterListPage>().ByPassToEvolution(ScenePrepareS.s_fusionEvoCharId);
		}
	}

	/// <summary>
	/// Opens a new single-character page for cSlot in the given mode and sets m_bIndividual, so a
	/// bypass raised from that page returns to it. Mode 0 closes through OnCloseCharacterManage,
	/// which only restores the screen; modes 1 and 2 close through the bypass callback, which
	/// reloads the team.
	/// </summary>
	private void ShowCharacterManageIndividual(int nBypassMode, CharacterSlot cSlot)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prepare/CharacterManage"));
		gameObject.GetComponent<CharacterManage>().Show(cSlot, true, nBypassMode);
		gameObject.GetComponent<CharacterManage>().m_cbHide = new Action(this.OnCloseCharacterManage);
		if (nBypassMode == 1)
		{
			gameObject.GetComponent<CharacterManage>().m_cbHide = new Action(this.OnCloseCharacterManageBypass);
		}
		else if (nBypassMode == 2)
		{
			gameObject.GetComponent<CharacterManage>().m_cbHide = new Action(this.OnCloseCharacterManageBypass);
		}
		ScenePrepareS.m_bIndividual = true;
	}

	/// <summary>
	/// Either destroys the cached models and unloads bundles, when m_bClearCached is set, or only
	/// hides the models, so they remain for the next Start.
	/// </summary>
	private void OnDestroy()
	{
		if (ScenePrepareS.m_bClearCached)
		{
			ScenePrepareS.ClearCacheChar();
		}
		else if (ScenePrepareS.m_gChars != null)
		{
			for (int i = 0; i < ScenePrepareS.m_gChars.Length; i++)
			{
				if (ScenePrepareS.m_gChars[i] != null)
				{
					ScenePrepareS.m_gChars[i].SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Destroys every cached model and sets the array to null, so the next Start or state 0 loads
	/// the team again.
	/// </summary>
	internal static void ClearCharAtHome()
	{
		if (ScenePrepareS.m_gChars != null)
		{
			for (int i = 0; i < 4; i++)
			{
				if (ScenePrepareS.m_gChars[i] != null)
				{
					UnityEngine.Object.Destroy(ScenePrepareS.m_gChars[i]);
				}
			}
		}
		ScenePrepareS.m_gChars = null;
	}

	internal static void ClearCacheChar()
	{
		ScenePrepareS.ClearCharAtHome();
		ABLoader.UnloadAll(false);
	}

	/// <summary>
	/// Hides the main UI and the models; turning on the character-list camera is left to the
	/// caller.
	/// </summary>
	private void DisablePreparePage()
	{
		base.transform.Find("main_obj").gameObject.SetActive(false);
		if (ScenePrepareS.m_gChars != null)
		{
			for (int i = 0; i < ScenePrepareS.m_gChars.Length; i++)
			{
				if (ScenePrepareS.m_gChars[i] != null)
				{
					ScenePrepareS.m_gChars[i].SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Reverses the hide: shows the main UI, turns off the character-list camera and re-enables the
	/// four model slots. It indexes m_gChars directly, so the array must already exist.
	/// </summary>
	private void RestorePreparePage()
	{
		base.transform.Find("main_obj").gameObject.SetActive(true);
		this.m_CameraCharList.SetActive(false);
		for (int i = 0; i < 4; i++)
		{
			if (ScenePrepareS.m_gChars[i] != null)
			{
				ScenePrepareS.m_gChars[i].SetActive(true);
			}
		}
	}

	private void OnCloseCraft()
	{
		this.RestorePreparePage();
		UnityEngine.Object.Destroy(this.m_goCraftUse);
	}

	private void OnCloseCharacterManage()
	{
		this.RestorePreparePage();
		ScenePrepareS.m_bIndividual = false;
	}

	/// <summary>
	/// Drops the cached models, reads the team and its anchor group again, and returns to state 0
	/// so that Update loads the models again.
	/// </summary>
	private void OnCloseCharacterManageBypass()
	{
		base.transform.Find("main_obj").gameObject.SetActive(true);
		this.m_CameraCharList.SetActive(false);
		ScenePrepareS.ClearCacheChar();
		this.m_tSlot = GamePlay.GetCurrentTeam();
		this.m_numHeroInteam = this.m_tSlot.numHero;
		this.tfGroupUse = base.transform.Find("main_obj/hero_group_pos_" + this.m_numHeroInteam);
		this.m_nState = 0;
		ScenePrepareS.m_bIndividual = false;
	}

	/// <summary>
	/// When bUpdate is false, the cached models are simply shown again. When it is true, the star
	/// labels are hidden, the cache is dropped, the team is read again, and state 0 reloads the
	/// models.
	/// </summary>
	private void OnCloseCharacterList(bool bUpdate, int[] nUpdateListId)
	{
		base.transform.Find("main_obj").gameObject.SetActive(true);
		this.m_CameraCharList.SetActive(false);
		if (!bUpdate)
		{
			for (int i = 0; i < 4; i++)
			{
				if (ScenePrepareS.m_gChars[i] != null)
				{
					ScenePrepareS.m_gChars[i].SetActive(true);
				}
			}
		}
		else
		{
			for (int j = 0; j < this.m_StarShow.Length; j++)
			{
				this.m_StarShow[j] = base.transform.Find("main_obj/star_" + (j + 1)).GetComponent<StarShow>();
				this.m_StarShow[j].gameObject.SetActive(false);
			}
			ScenePrepareS.ClearCacheChar();
			this.m_tSlot = GamePlay.GetCurrentTeam();
			this.m_numHeroInteam = this.m_tSlot.numHero;
			this.tfGroupUse = base.transform.Find("main_obj/hero_group_pos_" + this.m_numHeroInteam);
			this.m_nState = 0;
		}
	}

	private void OnCloseCharacterListBypass(bool bUpdate, int[] nUpdateListId)
	{
		// With the flag forced to true, closing after a bypass always takes the reload path below,
		// whatever the page reports.
		bUpdate = true;
		base.transform.Find("main_obj").gameObject.SetActive(true);
		this.m_CameraCharList.SetActive(false);
		if (!bUpdate)
		{
			for (int i = 0; i < 4; i++)
			{
				if (ScenePrepareS.m_gChars[i] != null)
				{
					ScenePrepareS.m_gChars[i].SetActive(true);
				}
			}
		}
		else
		{
			for (int j = 0; j < this.m_StarShow.Length; j++)
			{
				this.m_StarShow[j] = base.transform.Find("main_obj/star_" + (j + 1)).GetComponent<StarShow>();
				this.m_StarShow[j].gameObject.SetActive(false);
			}
			ScenePrepareS.ClearCacheChar();
			this.m_tSlot = GamePlay.GetCurrentTeam();
			this.m_numHeroInteam = this.m_tSlot.numHero;
			this.tfGroupUse = base.transform.Find("main_obj/hero_group_pos_" + this.m_numHeroInteam);
			this.m_nState = 0;
		}
	}

	/// <summary>
	/// Hides the scene, runs a collection and opens the news address in the in-app browser with the
	/// current tick count appended as a query value, so each call requests a different URL. Setting
	/// m_bShowWebView makes Update stop until OnWebViewClose clears it.
	/// </summary>
	private void ShowNewsInAppBrowser()
	{
		base.gameObject.SetActive(false);
		GC.Collect();
		GC.WaitForPendingFinalizers();
		string str = GamePlay.data.Player.News + "?timestame=" + DateTime.Now.Ticks;
		InAppBrowser.DisplayOptions displayOptions = default(InAppBrowser.DisplayOptions);
		displayOptions.displayURLAsPageTitle = false;
		displayOptions.hidesTopBar = false;
		displayOptions.browserBackgroundColor = "#ffffff";
		displayOptions.pageTitle = "News & Events";
		InAppBrowser.OpenURL(str, displayOptions);
		this.m_bShowWebView = true;
	}

	/// <summary>
	/// Reverses ShowNewsInAppBrowser: shows the scene again, clears the browser cache, lets Update
	/// run and re-enables the buttons.
	/// </summary>
	public void OnWebViewClose()
	{
		base.gameObject.SetActive(true);
		InAppBrowser.ClearCache();
		this.m_bShowWebView = false;
		this.SetUIButtonState(true);
		GC.Collect();
		GC.WaitForPendingFinalizers();
	}

	private void ShowEventWebView(string type)
	{
		// Only event types known to PrepareEventView open a view. The "/#/main/" part of the news
		// address is rewritten to point at that event and its id; for example, type "abc" with
		// event id "7" becomes "/#/event_abc/7/". Then "/1" and a tick-count query are appended.
		if (PrepareEventView.ContainEvent(type))
		{
			string text = GamePlay.data.Player.News.Replace("/#/main/", string.Concat(new string[]
			{
				"/#/event_",
				type,
				"/",
				GamePlay.data.Player.EVENTVIEW_LIST[PrepareEventView.GetIndexForKey(type)].EVENTID,
				"/"
			}));
			// The frame rate is lowered to 10 while the view is up; both close handlers set it
			// back to 60.
			Application.targetFrameRate = 10;
			Resources.UnloadUnusedAssets();
			base.gameObject.SetActive(false);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			this.m_WebView = GameObject.FindGameObjectWithTag("web_view").AddComponent<UniWebView>();
			this.m_WebView.SetSpinnerLabelText("Please Wait");
			this.m_WebView.url = text + "/1?timestame=" + DateTime.Now.Ticks;
			this.m_WebView.insets = new UniWebViewEdgeInsets(10, 10, 10, 10);
			this.m_WebView.CleanCache();
			this.m_WebView.Load();
			this.m_WebView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
			this.m_WebView.OnWebViewShouldClose += this.OnWebViewShouldClose;
			this.m_WebView.OnReceivedMessage += this.OnWebViewReceivedMessage;
			this.m_bShowWebView = true;
		}
	}

	/// <summary>
	/// Opens the news address in a UniWebView added to the object tagged "web_view". Before that,
	/// the scene is hidden and unused assets and garbage are cleared. Setting m_WebView and
	/// m_bShowWebView makes Update stop until a close handler clears both. Both handlers are
	/// attached, so closing by the control or by a message returns here.
	/// </summary>
	private void ShowNews()
	{
		Application.targetFrameRate = 10;
		Resources.UnloadUnusedAssets();
		base.gameObject.SetActive(false);
		GC.Collect();
		GC.WaitForPendingFinalizers();
		this.m_WebView = GameObject.FindGameObjectWithTag("web_view").AddComponent<UniWebView>();
		this.m_WebView.SetSpinnerLabelText("Please Wait");
		this.m_WebView.url = GamePlay.data.Player.News + "?timestame=" + DateTime.Now.Ticks;
		this.m_WebView.insets = new UniWebViewEdgeInsets(10, 10, 10, 10);
		this.m_WebView.CleanCache();
		this.m_WebView.Load();
		this.m_WebView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
		this.m_WebView.OnWebViewShouldClose += this.OnWebViewShouldClose;
		this.m_WebView.OnReceivedMessage += this.OnWebViewReceivedMessage;
		this.m_bShowWebView = true;
	}

	/// <summary>
	/// Closing through the web view's own control ignores views other than the current one. It does
	/// not refresh login data as the message handler does.
	/// </summary>
	private bool OnWebViewShouldClose(UniWebView webView)
	{
		if (webView == this.m_WebView)
		{
			this.m_WebView.CleanCache();
			// Both handlers are removed before the reference is dropped, so later events from this
			// view no longer reach this scene.
			this.m_WebView.OnReceivedMessage -= this.OnWebViewReceivedMessage;
			this.m_WebView.OnWebViewShouldClose -= this.OnWebViewShouldClose;
			Application.targetFrameRate = 60;
			this.m_bShowWebView = false;
			this.SetUIButtonState(true);
			this.m_WebView = null;
			base.gameObject.SetActive(true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The page signals through message paths. "close" tears the view down, restores the frame
	/// rate, the buttons and the scene, and then requests login data again so CBShowBtEvent can
	/// refresh the save. "shop" does the same and then opens the purchase screen with type 0,
	/// except in visit-friend mode. Other paths are ignored.
	/// </summary>
	private void OnWebViewReceivedMessage(UniWebView webView, UniWebViewMessage message)
	{
		if (string.Equals(message.path, "close"))
		{
			Application.targetFrameRate = 60;
			// The view is blanked and hidden before its component is destroyed.
			webView.Load("about:blank");
			webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
			webView.OnReceivedMessage -= this.OnWebViewReceivedMessage;
			webView.OnWebViewShouldClose -= this.OnWebViewShouldClose;
			webView.CleanCache();
			UnityEngine.Object.Destroy(webView);
			this.m_WebView = null;
			this.m_bShowWebView = false;
			this.SetUIButtonState(true);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			base.gameObject.SetActive(true);
			GC.WaitForPendingFinalizers();
			CallService.Use(this).UserLoginToken(new Action<bool, string>(this.CBShowBtEvent), GamePlay.data.Player.StrToken);
		}
		else if (string.Equals(message.path, "shop"))
		{
			Application.targetFrameRate = 60;
			webView.Load("about:blank");
			webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
			webView.OnReceivedMessage -= this.OnWebViewReceivedMessage;
			webView.OnWebViewShouldClose -= this.OnWebViewShouldClose;
			webView.CleanCache();
			UnityEngine.Object.Destroy(webView);
			this.m_WebView = null;
			this.m_bShowWebView = false;
			this.SetUIButtonState(true);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			base.gameObject.SetActive(true);
			GC.WaitForPendingFinalizers();
			CallService.Use(this).UserLoginToken(new Action<bool, string>(this.CBShowBtEvent), GamePlay.data.Player.StrToken);
			if (GamePlay.s_bVisitFriendMode)
			{
				return;
			}
			Purchase.s_purchaseType = 0;
			Purchase.ShowPurchase();
		}
	}

	/// <summary>
	/// Spawns the login event dialog at z -5. State 2 waits until m_LogInEvent is null, and the
	/// dialog's close callback re-enables the buttons and resumes the story.
	/// </summary>
	private void ShowCheckInReward()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/event/LogInEvent"));
		this.m_LogInEvent = gameObject.GetComponent<LogInEvent>();
		this.m_LogInEvent.transform.position = new Vector3(0f, 0f, -5f);
		this.m_LogInEvent.SetCloseCB(new Action(this.CBCloseLogInEvent));
	}

	/// <summary>
	/// Spawns the gift box at z -5. Update and the menu handlers wait while m_GiftBox is set, and
	/// its close callback re-enables the buttons.
	/// </summary>
	private void ShowGiftBox()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/event/GiftBox"));
		this.m_GiftBox = gameObject.GetComponent<GiftBox>();
		this.m_GiftBox.transform.position = new Vector3(0f, 0f, -5f);
		this.m_GiftBox.SetCloseCB(new Action(this.CBCloseGift));
	}

	/// <summary>
	/// Spawns the achievement box at z -5, and its close callback re-enables the buttons and
	/// resumes the story.
	/// </summary>
	private void ShowAcievementBox()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/event/AchievementBox"));
		this.m_achievementBox = gameObject.GetComponent<AchievementBox>();
		this.m_achievementBox.transform.position = new Vector3(0f, 0f, -5f);
		this.m_achievementBox.SetCloseCB(new Action(this.CBCloseAchievement));
	}

	private void ShowBlackMarket()
	{
		// Menu clicks stay blocked until the dialog's OnClose re-arms m_bReadyMenu.
		GameObject gameObject = (GameObject)Resources.Load("UI/black_market/blackmarket_dlg");
		gameObject = UnityEngine.Object.Instantiate<GameObject>(gameObject);
		BlackMarketDialog component = gameObject.GetComponent<BlackMarketDialog>();
		component.OnClose = delegate()
		{
			this.m_bReadyMenu = true;
		};
	}

	/// <summary>
	/// Parents the bundle popup to this scene. When opened automatically from state 7, the story is
	/// paused and resumed on close; when opened from the button, closing only re-arms menu clicks.
	/// </summary>
	private void ShowSpecialBundle(bool bStopStory = false)
	{
		GameObject gameObject = (GameObject)Resources.Load("UI/bundle/bundlePopup3D");
		gameObject = UnityEngine.Object.Instantiate<GameObject>(gameObject);
		gameObject.transform.parent = base.transform;
		SpecialBundleListView component = gameObject.GetComponent<SpecialBundleListView>();
		if (bStopStory)
		{
			StoryRuntime.Get().StopStory();
			component.OnClose = delegate()
			{
				this.m_bReadyMenu = true;
				StoryRuntime.Get().RunStory();
			};
		}
		else
		{
			component.OnClose = delegate()
			{
				this.m_bReadyMenu = true;
			};
		}
	}

	/// <summary>
	/// Re-enables the buttons and resumes the story if it is not already running.
	/// </summary>
	private void CBCloseLogInEvent()
	{
		this.SetUIButtonState(true);
		if (!StoryRuntime.Get().IsStoryRunning())
		{
			StoryRuntime.Get().RunStory();
		}
	}

	private void CBCloseGift()
	{
		this.SetUIButtonState(true);
		if (!StoryRuntime.Get().IsStoryRunning())
		{
			StoryRuntime.Get().RunStory();
		}
	}

	private void CBCloseAchievement()
	{
		this.SetUIButtonState(true);
		if (!StoryRuntime.Get().IsStoryRunning())
		{
			StoryRuntime.Get().RunStory();
		}
	}

	/// <summary>
	/// Applies only to the buttons collected in Start.
	/// </summary>
	private void SetUIButtonState(bool bState)
	{
		Button[] uibuttons = this.m_UIButtons;
		for (int i = 0; i < uibuttons.Length; i++)
		{
			uibuttons[i].interactable = bState;
		}
	}

	/// <summary>
	/// Handles the console menu from state 3 on, and only while no gift box, login event, web view
	/// or service call is busy. Names are checked one after another. Any name containing
	/// "bt_event_" opens the event view for the text left after that prefix is removed.
	/// </summary>
	private void CBMenuClick(string strMenu)
	{
		if (this.m_nState < 3)
		{
			return;
		}
		if (this.m_GiftBox == null && this.m_LogInEvent == null && !CallService.Use(this).IsLoading() && !this.m_bShowWebView)
		{
			if (strMenu.Equals("bt_notice"))
			{
				this.ShowNews();
			}
			if (strMenu.Equals("bt_gift"))
			{
				this.ShowGiftBox();
			}
			if (strMenu.Equals("bt_checkin"))
			{
				this.ShowCheckInReward();
			}
			if (strMenu.Equals("bt_quest"))
			{
				this.ShowAcievementBox();
			}
			if (strMenu.Equals("bt_friend"))
			{
				SceneManage.SetNextSceneNameFade("SceneFriend", false, false);
			}
			if (strMenu.Contains("bt_event_"))
			{
				this.ShowEventWebView(strMenu.Replace("bt_event_", string.Empty));
			}
			if (strMenu.Equals("bt_toggle_notice_sub_group"))
			{
				this.ToggleNoticeSubGroup();
			}
		}
	}

	/// <summary>
	/// The credit scene loads additively and reuses the inventory callbacks to hide this scene and
	/// to restore it later.
	/// </summary>
	private void OnCredit()
	{
		StorySystem.SendGameMessage("show credit");
		SceneManager.LoadSceneAsync("SceneCredit", LoadSceneMode.Additive);
		SceneCredit.s_acAfterLoadDone = new Action(this.AfterInvLoadDone);
		SceneCredit.s_acBackToOriginScene = new Action(this.BackFromInv);
	}

	/// <summary>
	/// Logs out. Deletes the stored token and user details and logs out of Facebook, first
	/// initializing the SDK with LogOut as its completion callback if needed. Clears story, guild
	/// and chat state, forces the socket closed, stops the shared coroutines, unloads bundles and
	/// assets, and returns to the splash scene. Setting m_bClearCached makes OnDestroy destroy the
	/// cached models.
	/// </summary>
	private void CBLogOut()
	{
		PlayerPrefs.DeleteKey("Token");
		PlayerPrefs.DeleteKey("UserDetails");
		if (!FB.IsInitialized)
		{
			FB.Init(new InitDelegate(FB.LogOut), new HideUnityDelegate(this.OnHideUnity), null);
		}
		else
		{
			FB.LogOut();
		}
		StoryRuntime.ClearStory();
		ScenePrepareS.m_bClearCached = true;
		ABLoader.UnloadAll(true);
		SceneManage.PlayBGMusic(string.Empty, true, 0f);
		GuildJoinedDialog.ResetNumberGuildRequest();
		GamePlay.data.Player.ResetMyGuildInfo();
		ChatBox.s_nRoomTypeMode = 0;
		socketmanager.StartForceDisconnect();
		GameUtil.CorutineUse().StopAllCoroutines();
		Resources.UnloadUnusedAssets();
		GC.Collect();
		GC.WaitForPendingFinalizers();
		SceneManage.SetNextSceneNameFade("SceneSplash", true, false);
	}

	/// <summary>
	/// Loads the friend screen additively, hides the models and this scene, and registers
	/// OnClosePrepareFriend to run when the friend screen closes.
	/// </summary>
	public void OnVisitFriend()
	{
		SceneManager.LoadSceneAsync("ScenePrepareF", LoadSceneMode.Additive);
		if (ScenePrepareS.m_gChars != null)
		{
			for (int i = 0; i < ScenePrepareS.m_gChars.Length; i++)
			{
				if (ScenePrepareS.m_gChars[i] != null)
				{
					ScenePrepareS.m_gChars[i].SetActive(false);
				}
			}
		}
		ChatBox component = base.transform.Find("main_obj/ChatBox").GetComponent<ChatBox>();
		component.ResetCharacters();
		ScenePrepareF.m_acBackFromPrepareFriend = new Action(this.OnClosePrepareFriend);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Drops the cached models, makes this the current scene, reactivates it and reads the team
	/// again. State 0 then has Update reload the models.
	/// </summary>
	private void OnClosePrepareFriend()
	{
		ScenePrepareS.ClearCacheChar();
		SceneManage.m_CurScene = this;
		base.gameObject.SetActive(true);
		this.m_tSlot = GamePlay.GetCurrentTeam();
		this.m_numHeroInteam = this.m_tSlot.numHero;
		this.tfGroupUse = base.transform.Find("main_obj/hero_group_pos_" + this.m_numHeroInteam);
		this.m_nState = 0;
	}

	/// <summary>
	/// Pauses game time while the Facebook SDK hides the game and restores normal speed when it is
	/// shown again.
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
	/// Refreshes save data from a reply with status "1". On any successful call the event buttons
	/// are hidden again, and a failed call changes nothing.
	/// </summary>
	private void CBShowBtEvent(bool access, string result)
	{
		if (access)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			if (jsonData["status"].ToString() == "1")
			{
				JsonData jd = jsonData["data"];
				GamePlay.data.UpdateGameSave(jd, true);
			}
			this.ShowBtEvent();
		}
	}

	private void ShowBtEvent()
	{
		this.m_onlineRewardEvent.SetActive(false);
		this.m_firstRechargeEvent.SetActive(false);
	}

	private void ToggleNoticeSubGroup()
	{
		this.m_noticeSubGroup.SetActive(!this.m_noticeSubGroup.activeSelf);
	}

	/// <summary>
	/// Sets the badge count: 0 without a guild; position 0 shows only MyGuildQuestPass; any other
	/// position adds the pending join requests. For example, 2 requests and 3 passed quests show 5.
	/// </summary>
	private void CheckGuildNoti()
	{
		if (GamePlay.data.Player.MyGuildId > 0)
		{
			if (GamePlay.data.Player.MyGuildPos == 0)
			{
				this.m_notiGuildNoti.SetManualCount(GamePlay.data.Player.MyGuildQuestPass);
			}
			else
			{
				int numberGuildRequest = GuildJoinedDialog.GetNumberGuildRequest();
				int num = numberGuildRequest + GamePlay.data.Player.MyGuildQuestPass;
				this.m_notiGuildNoti.SetManualCount(num);
			}
		}
		else
		{
			this.m_notiGuildNoti.SetManualCount(0);
		}
	}

	/// <summary>
	/// When true, OnDestroy destroys the cached models and unloads bundles instead of hiding them.
	/// ClearStatic and logout set it, and Start clears it.
	/// </summary>
	private static bool m_bClearCached;

	/// <summary>
	/// Holds the cached team models in four slots, indexed by packed anchor index. They are static
	/// and marked DontDestroyOnLoad, so they survive scene changes; null means they must be loaded.
	/// </summary>
	private static GameObject[] m_gChars;

	/// <summary>
	/// Character id for the pending bypass, passed on to the character page.
	/// </summary>
	private static string s_fusionEvoCharId = string.Empty;

	/// <summary>
	/// Pending bypass: 0 for none, 1 from ByPassToFusion, 2 from ByPassToEvolution. Start uses it
	/// once and then clears it.
	/// </summary>
	private static int s_nBypassMode;

	/// <summary>
	/// True while a single-character page opened from here is showing; it makes a bypass return to
	/// that page.
	/// </summary>
	private static bool m_bIndividual;

	/// <summary>
	/// Arms the one-time automatic special bundle popup in state 7. It is set on the first login of
	/// the day and cleared once the popup has been shown.
	/// </summary>
	private static ObscuredBool m_bShowSpecialBundle = true;

	private float m_fTouchTime;

	/// <summary>
	/// One-second delay in state 7 before the automatic bundle popup.
	/// </summary>
	private float m_fBundleCountTime;

	/// <summary>
	/// One-second delay in state 5 before the nationality selector is offered.
	/// </summary>
	private float m_fNationalityCountTime;

	/// <summary>
	/// Menu click gate read by OnButtonClick. It is cleared when a menu action starts and set again
	/// when the action finishes or its dialog closes.
	/// </summary>
	public bool m_bReadyMenu;

	public Vector3 v3StartEventPos;

	/// <summary>
	/// Vertical drop applied to star labels in UI space after the projection.
	/// </summary>
	public float m_fStarOffsetY;
}
