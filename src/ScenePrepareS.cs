/*
 * Runs the home menu where the current team's hero models stand and the main buttons lead to other
 * scenes. Start sets up the UI and either reuses the static m_gChars models or starts loading
 * them. Update then walks m_nState through the news, check-in, VIP and daily bonus dialogs, then
 * nationality selection, and ends in idle state 7, where a timed special-bundle popup can appear.
 * Overlay pages hide main_obj and the models, and their close callbacks either show them again or
 * drop the cache and return to state 0 to rebuild. Static bypass fields make the next Start open a
 * character page directly.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class ScenePrepareS : SceneManage
{
	/// <summary>
	/// When true, OnDestroy destroys the cached models and unloads bundles instead of only hiding
	/// them. ClearStatic and CBLogOut set it, and Start resets it to false.
	/// </summary>
	public static bool m_bClearCached = false;
	/// <summary>
	/// Gates the automatic special-bundle popup in state 7. ShowSpecialBundle clears it, so the
	/// popup comes once per arming, and state 1 sets it again on the first login of the day. It is
	/// read through a bool cast.
	/// </summary>
	public static CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_bShowSpecialBundle = (CodeStage.AntiCheat.ObscuredTypes.ObscuredBool)true;
	/// <summary>
	/// Counted down only while two or more touches are held in state 7, and set back to 1 each time
	/// it drops below zero. It is zeroed otherwise.
	/// </summary>
	private float m_fTouchTime = 1.0f;
	private float m_fBundleCountTime = 1.0f; //start counting when finished story
	/// <summary>
	/// Delay in seconds that state 5 waits before it tries the nationality selector. States 2, 3
	/// and 4 reset it to 1 whenever they move to state 5.
	/// </summary>
	private float m_fNationalityCountTime = 1.0f;
	private int m_numHeroInteam;
	/// <summary>
	/// Static so that the models outlive this scene object. Slot index n matches child n of
	/// tfGroupUse and m_StarShow[n]. Null means the models must be created again.
	/// </summary>
	private static GameObject[] m_gChars = null;
	/// <summary>
	/// Step of the Update state machine: 0 loads models, 1 means models are ready, 30 waits for the
	/// first-login news view, 2 to 4 run the reward dialogs, 5 and 6 handle nationality, and 7 is
	/// the idle menu. Click handlers refuse input while the value is below 5, 3 or 7.
	/// </summary>
	private int m_nState;
	private TeamSlot m_tSlot;
	/// <summary>
	/// Cleared when a menu action starts and set again by that action's branch or by its dialog's
	/// close callback. While it is false, OnButtonClick ignores clicks and state 7 holds back the
	/// bundle popup.
	/// </summary>
	private bool m_bReadyMenu = true;
	
	private GameObject m_CameraCharacter;
	private GameObject m_CameraCharList;
	private LogInEvent m_LogInEvent;
	private GiftBox m_GiftBox;
	private AchievementBox m_achievementBox;
	private UniWebView m_WebView;
	
	private Button[] m_UIButtons;
	private StarShow[] m_StarShow;
	
	/// <summary>
	/// The hero_group_pos_N container picked by team size. Its children supply the position and
	/// rotation of each model slot.
	/// </summary>
	private Transform tfGroupUse;
	
	private static string s_fusionEvoCharId = string.Empty;
    /// <summary>
    /// Consumed by the next Start, which resets it to 0 after acting on it, so a bypass happens
    /// once.
    /// </summary>
    private static int s_nBypassMode = 0; // 0=normal, 1=fusion, 2=evolution
    
    /// <summary>
    /// Marks the model cache for disposal at the next OnDestroy and clears all pending bypass and
    /// individual-page state.
    /// </summary>
    public static void ClearStatic()
	{
		m_bClearCached = true;
        s_fusionEvoCharId = string.Empty;
        s_nBypassMode = 0;
        m_bIndividual = false;
	}
	/// <summary>
	/// The next Start opens the character list, or the manage page if m_bIndividual is set,
	/// straight into fusion for strCharId.
	/// </summary>
	public static void ByPassToFusion (string strCharId)
    {
        s_nBypassMode = 1;
        s_fusionEvoCharId = strCharId;
    }
    public static void ByPassToEvolution(string strCharId)
    {
        s_nBypassMode = 2;
        s_fusionEvoCharId = strCharId;
    }

    /// <summary>
    /// When true, the star badge is anchored at the model's HP bar offset instead of at its base
    /// position. m_fStarOffsetY then lowers the badge in UI world units.
    /// </summary>
    private bool m_bUseTop = false;
    public float m_fStarOffsetY = 0.25f;

	GameObject goCharList = null;
	GameObject goCraft = null;
	GameObject m_goCraftUse;
    GameObject m_goWishingCraft;
    GameObject m_freeDrawNoti;
    Camera m_camMain3d = null;
    Camera m_camUI = null;

    GameObject m_firstRechargeEvent;
	GameObject m_onlineRewardEvent;
	
	GameObject m_noticeSubGroup;
	
	Vector3 v3StartEventPos = new Vector3(-480, 210, 0);
	
	NotiIcon m_notiGuildNoti;
	PlayerConsole m_playerConsole;

	/// <summary>
	/// Called from Start and from every Update frame. It finds the notification objects once, and
	/// shows the summon dot only when the free draw timer is at or below zero and map "8" has been
	/// passed. The guild icon and its count appear only after map "20".
	/// </summary>
	void CheckShowNoti()
	{
		if (m_freeDrawNoti == null)
			m_freeDrawNoti = transform.Find("main_obj/MainButton/group/bt_summon/noti").gameObject;
		
		if (GamePlay.data.Player.m_fFreeDrawTime <= 0.0f && GamePlay.data.Player.IsPassedMap("8"))
			m_freeDrawNoti.gameObject.SetActive(true);
		else
			m_freeDrawNoti.gameObject.SetActive(false);
		
		if (m_notiGuildNoti == null)
			m_notiGuildNoti = transform.Find("main_obj/MainButton/group_2/bt_guild/icon_noti").GetComponent<NotiIcon>();
		
		if (GamePlay.data.Player.IsPassedMap("20")){
			m_notiGuildNoti.gameObject.SetActive(true);
			CheckGuildNoti();
		}else
			m_notiGuildNoti.gameObject.SetActive(false);
	
	}
	
	/// <summary>
	/// Nothing below runs while the asset bundle loader is not ready.
	/// </summary>
	public override void Start ()
	{
		base.Start ();
		
		if (!ABLoader.IsReady())
			return;
		
		m_fBundleCountTime = 1.0f;
		
		StoryRuntime.Get().StopStory();
		
		PlayBGMusic("prepareMenu_final", true, 0.0f);
		
		m_tSlot = GamePlay.GetCurrentTeam();
		
		m_numHeroInteam = m_tSlot.numHero;
		
		// Four badges, one per team slot, the same length as m_gChars.
		m_StarShow = new StarShow[4];
		
		// The group name depends on the hero count. For example, a team of 3 uses
		// main_obj/hero_group_pos_3.
		tfGroupUse = transform.Find("main_obj/hero_group_pos_"+m_numHeroInteam);
		
		m_CameraCharList = GameObject.Find("SceneCharList").transform.Find("Camera_CharList").gameObject;
		m_CameraCharList.SetActive(false);
		
		m_bClearCached = false;

        m_playerConsole = transform.Find("main_obj/PlayerConsole").GetComponent<PlayerConsole>();
        m_playerConsole.SetBtCallBack(CBMenuClick, CBLogOut);
        
        m_playerConsole.m_cbCredit = OnCredit;
        
        m_UIButtons = GetComponentsInChildren<Button>();
		
		SceneManage.m_bMainSceneInit = true;
        m_camMain3d = Camera.main;
        m_camUI = GameObject.Find("UI_Camera").GetComponent<Camera>();
		
		CheckShowNoti();

        RenderSettings.fog = false;
        
        // Replaces the chat box placed in the scene with a fresh instance from Resources. The new
        // one keeps the old canvas camera and the name ChatBox, so later lookups by path (the chat
        // icon, OnGotModel, OnVisitFriend) reach it. It starts hidden.
        GameObject oldGo = transform.Find("main_obj/ChatBox").gameObject;
        Camera cam = oldGo.GetComponent<Canvas>().worldCamera;
        GameObject newGo = (GameObject)GameObject.Instantiate(Resources.Load("UI/chat/ChatBox"));
        newGo.GetComponent<Canvas>().worldCamera = cam;
        newGo.transform.parent = transform.Find("main_obj");
        newGo.name = "ChatBox";
        newGo.SetActive(false);
        Destroy(oldGo);

        HudInput chatIcon = transform.Find("main_obj/PlayerConsole/bt_chat").GetComponent<HudInput>();
        // Opening chat wires friend visits to OnVisitFriend. Closing chat restores m_bReadyMenu.
        chatIcon.SetMouseUpCallback(delegate (GameObject g) {
            ChatBox chatBox = transform.Find("main_obj/ChatBox").GetComponent<ChatBox>();
            chatBox.gameObject.SetActive(true);
            chatBox.OnVisitFriend = OnVisitFriend;
            chatBox.OnClose = () => {
                m_bReadyMenu = true;
            };
        });
        
        HudInput blackMarketIcon = transform.Find("main_obj/PlayerConsole/bt_blackmarket").GetComponent<HudInput>();
        // Blocks other menu actions until the black market dialog's OnClose sets m_bReadyMenu
        // back.
        blackMarketIcon.SetMouseUpCallback(delegate (GameObject g) {
            m_bReadyMenu = false;
            ShowBlackMarket();
        });


        // Bypass entry skips model loading, the first-login news and state 1, and goes straight to
        // state 2. Models are neither created nor shown here.
        if (s_nBypassMode > 0)
        {
            // m_bIndividual is static, so it still tells whether the page opened before the scene
            // reload was the single-hero manage page.
            if (m_bIndividual) // fusion from individual mode
            {
                transform.Find("main_obj").gameObject.SetActive(false);
                
                StorySystem.SendGameMessage("click character");
                
                if (goCharList == null)
                    goCharList = (GameObject)Resources.Load("Prepare/CharacterListPage");
                
                if (m_gChars != null)
                {
                    for (int i = 0; i < m_gChars.Length; ++i)
                    {
                        if (m_gChars[i] != null)
                            m_gChars[i].SetActive(false);
                    }
                }

                m_CameraCharList.SetActive(true);
                

                CharacterSlot cSlot = GamePlay.data.CharList.CharSlotFromCharID(s_fusionEvoCharId);
                ShowCharacterManageIndividual(
                    s_nBypassMode, 
                    cSlot);
                s_nBypassMode = 0;
                StoryRuntime.Get().RunStory();
                m_nState = 2;                
            }
            else
            {
                ShowCharacterList(s_nBypassMode);
                s_nBypassMode = 0;
                StoryRuntime.Get().RunStory();
                m_nState = 2;
            }
        }
        else
        {
			// First entry, or an entry after the cache was cleared. It unloads bundles, starts
			// async loading, and stays in state 0 until OnGotModel has counted every load.
			// Creating the array here also keeps Update's state 0 branch from loading a second
			// time.
			if (m_gChars == null)
			{
                ABLoader.UnloadAll(false);
				m_nState = 0;
                m_gChars = new GameObject[4];
				InstatiateModel();
			}
			else if (m_gChars != null)
			{
				// Reusing models from a previous visit: each model is relinked by CharID to the
				// current CharacterSlot, so its level and stars show fresh data. The state then
				// goes directly to 1.
				m_nState = 1;
				
				for (int i =0; i < m_StarShow.Length; ++i)
				{
					m_StarShow[i] = transform.Find("main_obj/star_" + (i + 1)).GetComponent<StarShow>();
					m_StarShow[i].gameObject.SetActive(false);
				}
				
				for (int i = 0; i < m_gChars.Length; ++i)
				{
					if (m_gChars[i] != null)
					{
						CharacterSlot cSlot = GamePlay.data.CharList.CharSlotFromCharID (m_gChars[i].GetComponent<GameCharacter>().m_CharacterSlotUse.CharID);
						m_gChars[i].GetComponent<GameCharacter>().m_CharacterSlotUse = cSlot;
						
						m_gChars[i].SetActive(true);
						m_gChars[i].GetComponent<GameCharacter>().m_CBClick = OnModelClick;
						
						m_StarShow[i].gameObject.SetActive(true);
						m_StarShow[i].ShowStar(m_gChars[i].GetComponent<GameCharacter>().m_CharacterSlotUse.CharData.Stars);
						
						

						// Badge placement projects the model position to screen space with the 3D
						// camera, maps that back to world space with the UI camera, and then
						// lowers it by m_fStarOffsetY.
						Vector3 pos = m_gChars[i].transform.position;
						if (m_bUseTop)
							pos.y += m_gChars[i].GetComponent<GameCharacter>().m_HpBaroffset;
								
						Vector3 screenPoint_1 = Camera.main.WorldToScreenPoint(pos);
						
						Vector3 vStarPos = m_camUI.ScreenToWorldPoint(screenPoint_1);
						vStarPos.y -= m_fStarOffsetY;


						m_StarShow[i].transform.position = vStarPos;

						m_StarShow[i].GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT("LV.") + " " + m_gChars[i].GetComponent<GameCharacter>().m_CharacterSlotUse.m_nLevel;
						
					}
				}
			}
		}
        
        // Restarts the frame counter that Update uses for its periodic garbage collection.
        m_nFrame = 0;

        m_firstRechargeEvent = transform.Find("main_obj/PlayerConsole/group/bt_first_recharge").gameObject;
		m_onlineRewardEvent = transform.Find("main_obj/PlayerConsole/group/bt_collect_reward").gameObject;
		// Looks up both event buttons first, because ShowBtEvent touches them and CBShowBtEvent
		// calls it again later.
		ShowBtEvent();

		
		// Hidden at start. While it is visible, OnModelClick ignores taps.
		m_noticeSubGroup = transform.Find("main_obj/PlayerConsole/group/notice_sub_group").gameObject;
		m_noticeSubGroup.SetActive(false);
		
	}

	/// <summary>
	/// Number of model loads started. Loading is finished once m_nMaxLoad, the number of callbacks
	/// received, reaches this.
	/// </summary>
	int m_nNumCount;
	int m_nMaxLoad;
	int m_nFrame;

	/// <summary>
	/// For each non-empty team slot, plays a spawn effect and requests the model with the next
	/// packed index as its tag, so empty slots leave no gaps. For example, filled slots 0 and 2 get
	/// tags 0 and 1, which use group children 0 and 1. The group needs at least as many children as
	/// there are heroes.
	/// </summary>
	private void InstatiateModel(int nId = 0)
	{
		m_nNumCount = 0;
		m_nMaxLoad = 0;
		
		for (int i =0;i < m_StarShow.Length; ++i)
		{
			m_StarShow[i] = transform.Find("main_obj/star_" + (i + 1)).GetComponent<StarShow>();
			m_StarShow[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; ++i)
		{
			CharacterSlot cSlot = m_tSlot.Character(i);
			if (cSlot != null)
			{
				// Spawn effect at the group child whose index is the next packed tag.
				StartCoroutine(ShowEffectA("Effect_Pheonix", tfGroupUse.GetChild(m_nNumCount).position));
				cSlot.GetModelGameObject(GameUtil.CorutineUse(), OnGotModel, m_nNumCount);
				m_nNumCount++;
			}
		}
		// With no heroes, no load callback will ever arrive, so loading is marked finished here.
		if (m_nNumCount == 0){
			//finish
			m_nState = 1;
		}
	}

    /// <summary>
    /// Loads the effect from the skill_effect bundle and polls once per frame until the request
    /// completes. It quits without effect if the request could not be made or the asset is null,
    /// and it adds GameParticle when the prefab has neither effect component.
    /// </summary>
    private System.Collections.IEnumerator ShowEffectA(string strName, Vector3 vPos)
    {
        AssetBundleRequest resourceRequest = ABLoader.LoadAsync("skill_effect", strName, typeof(GameObject));
        if (resourceRequest == null)
            yield break;

        
        while (!resourceRequest.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        
        if (resourceRequest.asset != null)
        {
            GameObject go = GameObject.Instantiate((GameObject)resourceRequest.asset, vPos, Quaternion.identity);
            if (go.GetComponent<GameParticle>() == null && go.GetComponent<GameModelEffect>() == null)
                go.AddComponent<GameParticle>();
        }

    }

	/// <summary>
	/// The count comes before the null check, so the state still reaches 1 even when the model is
	/// discarded. For example, with 3 heroes the third callback makes m_nMaxLoad 3, which is at
	/// least 3, so the state becomes 1.
	/// </summary>
	void OnGotModel(GameObject go, int nTag)
	{
		m_nMaxLoad++;
		if (m_nMaxLoad >= m_nNumCount)
		{
			//finish
			m_nState = 1;
		}
		
		// If the cache was cleared or the scene is not initialised, the loaded model is not stored
		// or placed.
		if (m_gChars == null || !SceneManage.m_bMainSceneInit)
			return;
		
		GameCharacter characterOnCell = go.GetComponent<GameCharacter>();
		m_gChars[nTag] = go;
		
		m_gChars[nTag].GetComponent<GameCharacter>().m_CBClick = OnModelClick;
		m_gChars[nTag].transform.position = tfGroupUse.GetChild(nTag).position;
		m_gChars[nTag].transform.rotation = tfGroupUse.GetChild(nTag).rotation;
		
		characterOnCell.m_bModelOnly = true;
		characterOnCell.m_bShadow = true;

		// A random start time in the Idle clip keeps the heroes from animating in step.
		m_gChars[ nTag].GetComponent<Animator>().Play ("Idle", -1, Random.Range (0.0f, 1.3f));
		
		m_StarShow[ nTag ].gameObject.SetActive(true);
		m_StarShow[ nTag ].ShowStar(characterOnCell.m_CharacterSlotUse.CharData.Stars);
		// Keeps the model across scene loads. OnDestroy hides it and the next Start reuses it,
		// unless ClearCacheChar destroys it first.
		DontDestroyOnLoad(m_gChars[nTag]);

		Vector3 pos = tfGroupUse.GetChild(nTag).position;
		if (m_bUseTop)
			pos.y += characterOnCell.m_HpBaroffset;
		
		Vector3 screenPoint_1 = m_camMain3d.WorldToScreenPoint(pos);
		
		Vector3 vStarPos = m_camUI.ScreenToWorldPoint(screenPoint_1);
		vStarPos.y -= m_fStarOffsetY;

		m_StarShow[ nTag ].transform.position = vStarPos;
		m_StarShow[ nTag ].GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT("LV.") + " " + characterOnCell.m_CharacterSlotUse.m_nLevel;

        // The chat box resets its characters after each model arrives.
        ChatBox chatBox = transform.Find("main_obj/ChatBox").GetComponent<ChatBox>();
        chatBox.ResetCharacters();
    }
	
	protected override void Update ()
	{
		base.Update();

		if (!ABLoader.IsReady())
			return;
		
		// The whole state machine, the button states and the notifications pause while a web view
		// is up.
		if (m_WebView != null || m_bShowWebView)
			return;

        // Forces a garbage collection every 300 frames, which is about every 5 seconds at 60 fps.
        m_nFrame++;
        if (m_nFrame == 300)
        {
            m_nFrame = 0;
            System.GC.Collect();
        }


		if (m_nState == 0)
		{
			// Acts only when the cache was dropped, as in OnCloseCharacterList,
			// OnCloseCharacterManageBypass or OnClosePrepareFriend. On first entry Start has
			// already created the array, so this branch just waits for OnGotModel.
			if (m_gChars == null)
			{
                ABLoader.UnloadAll(false);
				m_gChars = new GameObject[4];
				InstatiateModel();
			}
		}
		else if (m_nState == 1)
		{
            // On the first login day, news opens and the state becomes 30. Otherwise the story
            // resumes and the state jumps to 4, which waits only for the daily bonus dialog, so
            // the check-in and VIP steps are skipped.
            if (GamePlay.data.Player.IsFirstLoginDay())
            {
                m_bShowSpecialBundle = true;
                LogInEvent.s_bFirstLogIn = true;
				m_nState = 30;
                ShowNews();
			}
			else
			{
				StoryRuntime.Get().RunStory();
				m_nState = 4;
			}
		}
		else if (m_nState == 30) //wait for web view closed
        {
			// After the news view closes, shows the check-in dialog and moves to state 2.
			if (m_WebView == null || !m_bShowWebView){
				m_nState = 2;
				ShowCheckInReward();
			}
		}
		else if (m_nState == 2)
		{
			// Waits for the check-in dialog to be gone, since Unity's null check is true once it
			// is destroyed. Then it tries the VIP reward (state 3), else the daily bonus (state
			// 4), else moves directly to nationality (state 5).
			if (m_LogInEvent == null)
			{
				if (ShowVipDailyReward())
				{
					m_nState = 3;
				}
				else if (ShowDailyBonus())
				{
					m_nState = 4;
				}
				else
				{
					StoryRuntime.Get().RunStory();
					m_fNationalityCountTime = 1.0f;
					m_nState = 5;
				}
			}
		}
		else if (m_nState == 3)
		{
			// The VIP dialog is waited out through m_DailyBonusDlg, the same field state 4 checks.
			if (m_DailyBonusDlg == null)
			{
				if (ShowDailyBonus())
				{
					m_nState = 4;
				}
				else
				{
					StoryRuntime.Get().RunStory();
					m_fNationalityCountTime = 1.0f;
					m_nState = 5;
				}
			}
		}
		else if (m_nState == 4)
		{
			if (m_DailyBonusDlg == null)
			{
				StoryRuntime.Get().RunStory();
				m_nState = 5;
				
				//for count nationality selection
				m_fNationalityCountTime = 1.0f;
			}
		}
		else if (m_nState == 5)
		{
			if (m_NationalitySelectorDlg == null)
			{
				//start count for nationality sel
				m_fNationalityCountTime -= Time.deltaTime;
				// After a one-second wait with no selector open, the selector is offered only when
				// no story talk, wait or lock, character list camera or purchase is active.
				// Otherwise the selector is skipped for this visit and the state moves to 7.
				if (m_fNationalityCountTime < 0f)
				{
					m_fNationalityCountTime = 0.0f;
					
					if (!StoryRuntime.Get().IsTalking() && !StoryRuntime.Get().IsWaitTime() && 
					    !StoryRuntime.Get().IsLockMode() && !m_CameraCharList.gameObject.activeSelf &&
					    !Purchase.IsPurchaseWorking())
					{
						if (ShowNationalitySelectorDialog())
						{
							m_nState = 6;
						}
						else
						{
							StoryRuntime.Get().RunStory();
							m_fBundleCountTime = 1.0f;
							m_nState = 7;
						}
					}
					else
					{
						StoryRuntime.Get().RunStory();
						m_fBundleCountTime = 1.0f;
						m_nState = 7;
					}
				}
			}
		}
		else if (m_nState == 6)
		{
			if (m_NationalitySelectorDlg == null)
			{
				StoryRuntime.Get().RunStory();
				m_fBundleCountTime = 1.0f;
				m_nState = 7;
			}
		}
		else if (m_nState == 7)
		{
			if (m_WebView == null || !m_bShowWebView)
			{
				// The bundle countdown runs only on frames when every dialog is gone, the menu is
				// ready and the flag is armed. Because && short-circuits, ShowOfferDialog and
				// ShowQuestCompleteDlg are called only once every earlier check passes, and a true
				// result from either stops the countdown for that frame.
				if (m_LogInEvent == null && m_achievementBox == null 
				    && m_GiftBox == null && GameUtil.gd == null
				    && m_DailyBonusDlg == null
				    && m_NationalitySelectorDlg == null
				    && m_CameraCharList.gameObject.activeSelf == false
				    && Purchase.IsPurchaseWorking() == false
					&& m_bReadyMenu
					&& ShowOfferDialog() == false
					&& ShowQuestCompleteDlg() == false 
					&& (bool)m_bShowSpecialBundle
				    )
				{
					//count start for special bundle
					
					m_fBundleCountTime -= Time.deltaTime;
					if (m_fBundleCountTime < 0f)
					{
						m_fBundleCountTime = 0.0f;
						
						// Once the counter is at zero, the popup still needs the bt_spbundle story
						// lock off and a connected socket. Until then the check repeats every
						// frame.
						if (!StoryRuntime.Get().IsTalking() && !StoryRuntime.Get().IsWaitTime() 
						    && !StoryRuntime.Get().IsLock("bt_spbundle")
						    && socketmanager.Obj != null && socketmanager.Obj.isconnected())
					    {
							m_bReadyMenu = false;
							ShowSpecialBundle(true);
						}
					}	
				}
			}
				
			if (Input.touchCount > 2)
			{
				m_fTouchTime -= Time.deltaTime;
				
				if (m_fTouchTime < 0f)
				{
					m_fTouchTime = 1.0f;
				}
			}
			else if (Input.touchCount > 1)
			{
				m_fTouchTime -= Time.deltaTime;
				
				if (m_fTouchTime < 0f)
				{
					m_fTouchTime = 1.0f;
				}
			}
			else
			{
				m_fTouchTime = 0;
			}
			// The story runtime is updated here only in the idle state.
			StoryRuntime.Get().Update();
		}
		
		
		if (m_bEnableUIButtonControl)
		{
			// Buttons stay disabled before state 7, while any dialog or game dialog is open, or
			// while a purchase is in progress.
			if (GameUtil.gd != null || m_LogInEvent != null || m_GiftBox != null || 
			    m_DailyBonusDlg != null || m_NationalitySelectorDlg != null || m_achievementBox != null || 
			    m_QuestComplete != null || m_OfferDlg != null || m_nState < 7 || 
			    Purchase.IsPurchaseWorking()
				)
				SetUIButtonState( false );
			else
				SetUIButtonState( true );
		}

		CheckShowNoti();
	}
	
	
	/// <summary>
	/// Ignores the tap while any overlay, web view, fade, story lock, option menu, purchase or
	/// story wait is active, before state 5, or while the notice sub group is open. Otherwise it
	/// hides the menu and models and opens the manage page for the tapped hero with bypass 0.
	/// </summary>
	void OnModelClick(GameCharacter gc)
	{
		if (m_WebView != null || m_bShowWebView || m_LogInEvent != null || m_achievementBox != null 
		    || m_GiftBox != null || m_DailyBonusDlg != null || GameUtil.gd != null || m_QuestComplete != null
			|| m_OfferDlg != null || !SceneManage.m_bMainSceneInit || m_bShowFadeIn || StoryRuntime.Get().IsLockMode() || m_playerConsole.IsShowOption() 
		    || Purchase.IsPurchaseWorking() || StoryRuntime.Get().IsWaitTime() || m_nState < 5
		    || m_noticeSubGroup.activeSelf
		    )
			return;
		
		PlayClick ();
		transform.Find("main_obj").gameObject.SetActive(false);
		
		StorySystem.SendGameMessage("click character");
		
		if (goCharList == null)
			goCharList = (GameObject)Resources.Load("Prepare/CharacterListPage");
		
		if (m_gChars != null)
		{
			for (int i = 0; i < m_gChars.Length; ++i)
			{
				if (m_gChars[i] != null)
					m_gChars[i].SetActive(false);
			}
		}
		
		m_CameraCharList.SetActive(true);
		
		ShowCharacterManageIndividual(
			0,//bypassMode
			gc.m_CharacterSlotUse);
	}
	
	/// <summary>
	/// Clears m_bReadyMenu before dispatching, so further taps are ignored until the chosen branch
	/// or its dialog restores it. bt_spbundle opens the bundle without stopping the story; every
	/// other name goes to ChangeScene.
	/// </summary>
	public void OnButtonClick(string strBT)
	{
		if (!m_bReadyMenu)
			return;
		
		if (GameUtil.gd != null || m_LogInEvent != null || m_GiftBox != null
			|| m_achievementBox != null || m_QuestComplete != null || m_OfferDlg != null
			|| m_nState < 5
			)
			return;
		
		if (!StoryRuntime.Get().IsLock(strBT))
		{
			Debug.Log("icon click");
			
			m_bReadyMenu = false;
			
            if (strBT == "bt_spbundle")
            {
                ShowSpecialBundle(false);
            }
            else
                StartCoroutine(ChangeScene(strBT));
		}
	}
	
	/// <summary>
	/// Each branch sets m_bReadyMenu back itself, except three cases. bt_wishing waits for
	/// CBWishingCraft, bt_inven waits for AfterInvLoadDone once the scene loads, and the bt_inven
	/// and bt_adventure refusals wait for their message box callback.
	/// </summary>
	private System.Collections.IEnumerator ChangeScene(string strBT)
    {
        if (strBT == "bt_summon")
        {
            StorySystem.SendGameMessage(strBT);
            SetNextSceneNameFade("SceneSummon", false, false);

            m_bReadyMenu = true;
            yield break;
        }
        if (strBT == "bt_guild")
        {
            m_bReadyMenu = true;

            if (GamePlay.data.Player.IsPassedMap("20"))
            {
                StorySystem.SendGameMessage(strBT);
                Debug.Log("bt_guild click");
                CallService.Use(this).GuildHome(SceneGuild.CBSeclectLandingDialog);
            }
            else {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_guild_header"), GameUtil.TEXT("alert_guild_desc"), null, "UI_12");
            }
            yield break;
        }
        if (strBT == "bt_hero")
        {
            StorySystem.SendGameMessage(strBT);

            ShowCharacterList();

            m_bReadyMenu = true;
            yield break;
        }
        if (strBT == "bt_craft")
        {
            m_bReadyMenu = true;

            if (GamePlay.data.Player.IsPassedMap("10"))
            {
                StorySystem.SendGameMessage(strBT);
                ShowCraftList();
            }
            else {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_craft_header"), GameUtil.TEXT("alert_craft_desc"), null, "UI_12");
            }

            yield break;
        }
        if (strBT == "bt_shop")
        {
            m_bReadyMenu = true;

            if (GamePlay.data.Player.IsPassedMap("10"))
            {
                StorySystem.SendGameMessage(strBT);
                Debug.Log("bt_shop click");
                SetNextSceneNameFade("SceneShop", false, false);
            }
            else {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_shop_header"), GameUtil.TEXT("alert_shop_desc"), null, "UI_12");
            }

            yield break;
        }
        if (strBT == "bt_library")
        {
            StorySystem.SendGameMessage(strBT);
            SetNextSceneNameFade("SceneLibrary", true, false);
            m_bReadyMenu = true;
            yield break;
        }
        if (strBT == "bt_wishing")
        {
            StorySystem.SendGameMessage(strBT);
            ShowWishingCraft();
            yield break;
        }
        if (strBT == "bt_inven")
        {
            if (GamePlay.data.Player.IsPassedMap("10"))
            {
                StorySystem.SendGameMessage(strBT);
                InventoryDialog.s_acAfterInvLoadDone = AfterInvLoadDone;
                InventoryDialog.s_acBackFromInv = BackFromInv;
                // Loads the inventory additively. AfterInvLoadDone hides this scene, and
                // BackFromInv shows it again.
                AsyncOperation async = SceneManager.LoadSceneAsync("SceneInventory", LoadSceneMode.Additive);
                
                while (!async.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            else {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_inven_header"), GameUtil.TEXT("alert_inven_desc"), () => { m_bReadyMenu = true; }, "UI_12");
            }

            yield break;
        }
        if (strBT == "bt_adventure")
        {
            if (!GamePlay.IsNoCharInCurrentTeam())
            {
                StorySystem.SendGameMessage(strBT);

                // Adventure mode 0 opens the map scene. Any other mode first restores the saved
                // zone and map, then opens the area map.
                if (GamePlay.m_nCurrentAdventureMode == 0)
                {
                    SetNextSceneNameFade("SceneMap", false, false);
                }
                else
                {
                    SceneAreaMap.RestoreZoneAndMap();
                    SetNextSceneNameFade("SceneAreaMap", false, false);
                }
                m_bReadyMenu = true;
            }
            else {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_no_hero_inteam_header"), GameUtil.TEXT("alert_no_hero_inteam_desc"), () => { m_bReadyMenu = true; }, "UI_12");
            }
            yield break;
        }
        if (strBT == "bt_arena")
        {
            if (GamePlay.data.Player.IsPassedMap("20"))
            {
                StorySystem.SendGameMessage(strBT);
                SetNextSceneNameFade("SceneArena", false, false);
            }
            else {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_arena_header"), GameUtil.TEXT("alert_arena_desc"), null, "UI_12");
            }
            m_bReadyMenu = true;
            yield break;

        }
        if (strBT == "bt_underworld")
        {
            if (GamePlay.data.Player.IsPassedMap("70"))
            {
                if (!GamePlay.IsNoCharInCurrentTeam())
                {
                    StorySystem.SendGameMessage(strBT);
                    SetNextSceneNameFade("SceneUnderWorld", false, false);
                }
                else
                {
                    GameUtil.ShowMessageBox(GameUtil.TEXT("alert_no_hero_inteam_header"), GameUtil.TEXT("alert_no_hero_inteam_desc"), null, "UI_12");
                }
            }
            else {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_underworld_header"), GameUtil.TEXT("alert_underworld_desc"), null, "UI_12");
            }

            m_bReadyMenu = true;
        }
    }
	
	/// <summary>
	/// Shared return point for the inventory and credit scenes. It reclaims m_CurScene, shows this
	/// object and the cached models, and restarts the menu music.
	/// </summary>
	public void BackFromInv()
	{
		SceneManage.m_CurScene = this;
		gameObject.SetActive(true);
		if (m_gChars != null)
		{
			for (int i = 0; i < m_gChars.Length; ++i)
			{
				if (m_gChars[i] != null)
					m_gChars[i].SetActive(true);
			}
		}
		PlayBGMusic("prepareMenu_final", true, 0.0f);
	}
	
	/// <summary>
	/// Runs once the additive scene has loaded. It hides this scene and its models and allows menu
	/// input again.
	/// </summary>
	public void AfterInvLoadDone()
	{
		m_bReadyMenu = true;
		gameObject.SetActive(false);
		if (m_gChars != null)
		{
			for (int i = 0; i < m_gChars.Length; ++i)
			{
				if (m_gChars[i] != null)
					m_gChars[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The craft prefab is loaded into goCraft once and cached. Each instance is kept in
	/// m_goCraftUse so that OnCloseCraft can destroy it.
	/// </summary>
	void ShowCraftList()
	{
		DisablePreparePage();
		
		if (goCraft == null)
			goCraft = (GameObject)Resources.Load("Prepare/craft_dialog");
		
		m_CameraCharList.SetActive(true);
		
		m_goCraftUse = Instantiate (goCraft);
		m_goCraftUse.GetComponentInChildren<InventoryCraftDialog>().Show(0);
		m_goCraftUse.GetComponentInChildren<InventoryCraftDialog>().SetOnCloseCallBack(OnCloseCraft);
	}
    void ShowWishingCraft()
    {
		// The dialog opens only after the server reply reaches CBWishingCraft.
		CallService.Use(this).WishingList(CBWishingCraft);
    }
    /// <summary>
    /// When access succeeds and status is "1", it applies data to the save and opens the lucky spin
    /// with data["wishing"]. Any other status does nothing visible. An access failure shows an
    /// error box. m_bReadyMenu is restored in every case.
    /// </summary>
    public void CBWishingCraft(bool access, string result)
    {
        if (access)
        {
            LitJson.JsonReader responder = new LitJson.JsonReader(result);
            LitJson.JsonData jsonobject = LitJson.JsonMapper.ToObject(responder);

            if (jsonobject["status"].ToString() == "1")
            {
                LitJson.JsonData reward = jsonobject["data"];
                GamePlay.data.UpdateGameSave(reward, true);
                
                
                DisablePreparePage();
                m_CameraCharList.SetActive(true);
                m_goWishingCraft = (GameObject)Instantiate(Resources.Load("UI/lucky_spin/lucky_spin_dialog"));
                m_goWishingCraft.GetComponent<LuckySpinDialog>().SetJsonData(reward["wishing"]);
                m_goWishingCraft.GetComponent<LuckySpinDialog>().SetCloseCallback(RestorePreparePage);
            }
        }
        else
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () => {}, "UI_12");

        m_bReadyMenu = true;
    }	
	
	/// <summary>
	/// Bypass modes 1 and 2 replace the close callback with OnCloseCharacterListBypass, so leaving
	/// fusion or evolution always rebuilds the models.
	/// </summary>
	void ShowCharacterList(int nBypassMode = 0)
	{
		transform.Find("main_obj").gameObject.SetActive(false);
		
		if (goCharList == null)
			goCharList = (GameObject)Resources.Load("Prepare/CharacterListPage");
		
		if (m_gChars != null)
		{
			for (int i = 0; i < m_gChars.Length; ++i)
			{
				if (m_gChars[i] != null)
					m_gChars[i].SetActive(false);
			}
		}
		
		m_CameraCharList.SetActive(true);
		
		GameObject go = Instantiate (goCharList);
		go.GetComponent<CharacterListPage>().PrepareData();
		go.GetComponent<CharacterListPage>().m_acOnClose = OnCloseCharacterList;

        if (nBypassMode == 1)
        {
            go.GetComponent<CharacterListPage>().m_acOnClose = OnCloseCharacterListBypass;
            go.GetComponent<CharacterListPage>().ByPassToFusion(s_fusionEvoCharId);
        }
        else if (nBypassMode == 2)
        {
            go.GetComponent<CharacterListPage>().m_acOnClose = OnCloseCharacterListBypass;
            go.GetComponent<CharacterListPage>().ByPassToEvolution(s_fusionEvoCharId);
        }
	}
	
	/// <summary>
	/// Sets the static m_bIndividual, so a later bypass restart reopens this page instead of the
	/// list. OnCloseCharacterManage and OnCloseCharacterManageBypass clear it.
	/// </summary>
	void ShowCharacterManageIndividual(int nBypassMode, CharacterSlot cSlot)
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
		go.GetComponent<CharacterManage>().Show(cSlot, true, nBypassMode);
        go.GetComponent<CharacterManage>().m_cbHide = OnCloseCharacterManage;
        
        if (nBypassMode == 1)
        {
            go.GetComponent<CharacterManage>().m_cbHide = OnCloseCharacterManageBypass;
        }
        else if (nBypassMode == 2)
        {
            go.GetComponent<CharacterManage>().m_cbHide = OnCloseCharacterManageBypass;
        }
        m_bIndividual = true;
	}
	
	/// <summary>
	/// By default the cached models are only hidden so the next Start can reuse them. With
	/// m_bClearCached set they are destroyed and bundles unloaded.
	/// </summary>
	void OnDestroy()
	{
		if (m_bClearCached)
		{
			ClearCacheChar();
		}
		else if (m_gChars != null)
		{
			for (int i = 0; i < m_gChars.Length; ++i)
			{
				if (m_gChars[i] != null)
					m_gChars[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Destroys up to four cached models and nulls the array, which sends the next Start down the
	/// load path.
	/// </summary>
	static internal void ClearCharAtHome()
	{
		if (m_gChars != null)
		{
			for (int i = 0; i < 4; ++i)
			{
				if (m_gChars[i] != null)
					Destroy(m_gChars[i]);
			}
		}
		
		m_gChars = null;
	}
	
	/// <summary>
	/// Drops the models, then unloads all bundles with false, which leaves objects already loaded
	/// from them in memory.
	/// </summary>
	static internal void ClearCacheChar()
	{
		ClearCharAtHome();
		ABLoader.UnloadAll(false);
	}
	
	/// <summary>
	/// Hides the menu and models but leaves the 3D character camera to the caller.
	/// </summary>
	void DisablePreparePage()
	{
		transform.Find("main_obj").gameObject.SetActive(false);
		
		if (m_gChars != null)
		{
			for (int i = 0; i < m_gChars.Length; ++i)
			{
				if (m_gChars[i] != null)
					m_gChars[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Indexes m_gChars directly, so the array must exist when this runs.
	/// </summary>
	void RestorePreparePage()
	{
		transform.Find("main_obj").gameObject.SetActive(true);
		m_CameraCharList.SetActive(false);
		
		for (int i = 0; i < 4; ++i)
		{
			if (m_gChars[i] != null)
				m_gChars[i].SetActive(true);
		}
	}
	
	void OnCloseCraft()
	{
		RestorePreparePage();
		Destroy(m_goCraftUse);
	}
	
    static bool m_bIndividual = false;
    void OnCloseCharacterManage()
    {
        RestorePreparePage();
        m_bIndividual = false;
    }

    /// <summary>
    /// Unlike OnCloseCharacterManage, it drops the cache and recomputes the team group from the
    /// current team size. State 0 then rebuilds the models in Update.
    /// </summary>
    void OnCloseCharacterManageBypass()
    {
        transform.Find("main_obj").gameObject.SetActive(true);
        m_CameraCharList.SetActive(false);
        
        ClearCacheChar();
        m_tSlot = GamePlay.GetCurrentTeam();
        m_numHeroInteam = m_tSlot.numHero;

        tfGroupUse = transform.Find("main_obj/hero_group_pos_" + m_numHeroInteam);
        m_nState = 0;
        
        m_bIndividual = false;
    }

	/// <summary>
	/// Without an update, the existing models are just shown again. With an update, badges are
	/// hidden, the cache is dropped, the group is chosen again from the new hero count, and the
	/// state returns to 0. Once loading finishes, the flow runs again from state 1 onward.
	/// </summary>
	void OnCloseCharacterList(bool bUpdate, int [] nUpdateListId)
	{
			
		transform.Find("main_obj").gameObject.SetActive(true);
		m_CameraCharList.SetActive(false);
		
		if (!bUpdate)
		{
			for (int i = 0; i < 4; ++i)
			{
				if (m_gChars[i] != null)
					m_gChars[i].SetActive(true);
			}
		}
		else
		{
			for (int i = 0; i < m_StarShow.Length; ++i)
			{
				m_StarShow[i] = transform.Find("main_obj/star_" + (i + 1)).GetComponent<StarShow>();
				m_StarShow[i].gameObject.SetActive(false);
			}
			
			ClearCacheChar();
			
			m_tSlot = GamePlay.GetCurrentTeam();
			m_numHeroInteam = m_tSlot.numHero;

			tfGroupUse = transform.Find("main_obj/hero_group_pos_"+m_numHeroInteam);
			
			/*status to selection*/
			m_nState = 0;
		}
	}

	void OnCloseCharacterListBypass (bool bUpdate, int[] nUpdateListId)
    {
        // Overwriting the flag makes this close path always take the rebuild branch.
        bUpdate = true;

        transform.Find("main_obj").gameObject.SetActive(true);
        m_CameraCharList.SetActive(false);

        if (!bUpdate)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (m_gChars[i] != null)
                    m_gChars[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < m_StarShow.Length; ++i)
            {
                m_StarShow[i] = transform.Find("main_obj/star_" + (i + 1)).GetComponent<StarShow>();
                m_StarShow[i].gameObject.SetActive(false);
            }

            ClearCacheChar();

            m_tSlot = GamePlay.GetCurrentTeam();
            m_numHeroInteam = m_tSlot.numHero;

            tfGroupUse = transform.Find("main_obj/hero_group_pos_" + m_numHeroInteam);

            /*status to selection*/
            m_nState = 0;
        }
    }
	
	/// <summary>
	/// True while the in-app browser or UniWebView is shown. Update does nothing while it is true.
	/// </summary>
	private bool m_bShowWebView = false;
	/// <summary>
	/// The tick-count query makes each URL unique. OnWebViewClose undoes the hiding and clears the
	/// flag.
	/// </summary>
	void ShowNewsInAppBrowser()
	{
		gameObject.SetActive(false);
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		
		string theURL = GamePlay.data.Player.News + "?timestame=" + System.DateTime.Now.Ticks;
		
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
		options.displayURLAsPageTitle = false;
		options.hidesTopBar = false;
		options.browserBackgroundColor = "#ffffff";
		options.pageTitle = "News & Events";
		InAppBrowser.OpenURL(theURL, options);
		m_bShowWebView = true;
	}
	
	public void OnWebViewClose()
	{
		gameObject.SetActive(true);
		InAppBrowser.ClearCache();
		m_bShowWebView = false;
		SetUIButtonState(true);
		System.GC.Collect();
	    System.GC.WaitForPendingFinalizers();
	}
	
	/// <summary>
	/// Does nothing unless the type is registered. For a registered type it turns the News URL's
	/// /#/main/ segment into /#/event_&lt;type&gt;/&lt;EVENTID&gt;/, then appends /1 and a
	/// tick-count query. The frame rate drops to 10 while the view is open, and the close handlers
	/// bring it back to 60.
	/// </summary>
	void ShowEventWebView(string type)
	{
		if ( PrepareEventView.ContainEvent(type) == true)
		{
			string theURL = GamePlay.data.Player.News.Replace("/#/main/", "/#/event_"+type+"/" + GamePlay.data.Player.EVENTVIEW_LIST[PrepareEventView.GetIndexForKey(type)].EVENTID +"/");

			Application.targetFrameRate = 10;
			Resources.UnloadUnusedAssets();
			gameObject.SetActive(false);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			
			m_WebView = GameObject.FindGameObjectWithTag("web_view").AddComponent<UniWebView>();
			m_WebView.SetSpinnerLabelText("Please Wait");
			m_WebView.url =  theURL + "/1" + "?timestame=" + System.DateTime.Now.Ticks;
            m_WebView.insets = new UniWebViewEdgeInsets(10, 10, 10, 10);
            
			m_WebView.CleanCache();
			m_WebView.Load();
			m_WebView.Show();
			m_WebView.OnWebViewShouldClose += OnWebViewShouldClose;
			m_WebView.OnReceivedMessage += OnWebViewReceivedMessage;
			m_bShowWebView = true;
		}
	}
	
	/// <summary>
	/// Hides this scene and lowers the frame rate before it attaches a UniWebView to the object
	/// tagged web_view. The close handlers undo both.
	/// </summary>
	void ShowNews()
	{
		Application.targetFrameRate = 10;
		Resources.UnloadUnusedAssets();
		gameObject.SetActive(false);
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		
		m_WebView = GameObject.FindGameObjectWithTag("web_view").AddComponent<UniWebView>();
		m_WebView.SetSpinnerLabelText("Please Wait");
		m_WebView.url =  GamePlay.data.Player.News + "?timestame=" + System.DateTime.Now.Ticks;
		m_WebView.insets = new UniWebViewEdgeInsets(10, 10, 10, 10);
		
		m_WebView.CleanCache();
		m_WebView.Load();
		m_WebView.Show();
		m_WebView.OnWebViewShouldClose += OnWebViewShouldClose;
		m_WebView.OnReceivedMessage += OnWebViewReceivedMessage;
		m_bShowWebView = true;
	}
	
	/// <summary>
	/// Acts only for the view this scene opened, and returns false for any other view.
	/// </summary>
	bool OnWebViewShouldClose(UniWebView webView)
	{
		if (webView == m_WebView)
		{
			Application.targetFrameRate = 60;
			m_WebView.CleanCache();
			m_WebView.OnReceivedMessage -= OnWebViewReceivedMessage;
			m_WebView.OnWebViewShouldClose -= OnWebViewShouldClose;
			m_bShowWebView = false;
			SetUIButtonState(true);
			m_WebView = null;
			gameObject.SetActive(true);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Both the "close" and "shop" messages tear down the view, show the scene again and request
	/// the login token so CBShowBtEvent can refresh the save. "shop" also opens purchase type 0
	/// unless the player is visiting a friend.
	/// </summary>
	void OnWebViewReceivedMessage(UniWebView webView, UniWebViewMessage message)
	{
		if (string.Equals (message.path, "close"))
		{
			Application.targetFrameRate = 60;
			
			webView.Load("about:blank");
			webView.Hide();
			webView.OnReceivedMessage -= OnWebViewReceivedMessage;
			webView.OnWebViewShouldClose -= OnWebViewShouldClose;
			webView.CleanCache();
			Destroy(webView);
			m_WebView = null;
			m_bShowWebView = false;
		    SetUIButtonState(true);
		    System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			gameObject.SetActive(true);
			System.GC.WaitForPendingFinalizers();
			CallService.Use(this).UserLoginToken(CBShowBtEvent, GamePlay.data.Player.StrToken);
		}
		else if (string.Equals (message.path, "shop"))
		{
			Application.targetFrameRate = 60;
			webView.Load("about:blank");
			webView.Hide();
			webView.OnReceivedMessage -= OnWebViewReceivedMessage;
			webView.OnWebViewShouldClose -= OnWebViewShouldClose;
			webView.CleanCache();
			Destroy(webView);
			m_WebView = null;
			m_bShowWebView = false;
		    SetUIButtonState(true);
		    System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			gameObject.SetActive(true);
			System.GC.WaitForPendingFinalizers();
			CallService.Use(this).UserLoginToken(CBShowBtEvent, GamePlay.data.Player.StrToken);

			if (GamePlay.s_bVisitFriendMode)
				return;
			
			Purchase.s_purchaseType = 0;
			Purchase.ShowPurchase();
		}
		
	}
	
	/// <summary>
	/// The position with z -5 puts the dialog in front. Update's state 2 watches m_LogInEvent to
	/// know when it has closed.
	/// </summary>
	void ShowCheckInReward()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("UI/event/LogInEvent"));
		m_LogInEvent = go.GetComponent<LogInEvent>();
		m_LogInEvent.transform.position = new Vector3(0f,0f,-5f);
		
		m_LogInEvent.SetCloseCB(CBCloseLogInEvent);
	}

	void ShowGiftBox()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("UI/event/GiftBox"));
		
		m_GiftBox = go.GetComponent<GiftBox>();
		m_GiftBox.transform.position = new Vector3(0f,0f,-5f);
		m_GiftBox.SetCloseCB(CBCloseGift);
	}

	void ShowAcievementBox()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("UI/event/AchievementBox"));
		
		m_achievementBox = go.GetComponent<AchievementBox>();
		m_achievementBox.transform.position = new Vector3(0f,0f,-5f);
		m_achievementBox.SetCloseCB(CBCloseAchievement);
	}


    void ShowBlackMarket()
    {
        GameObject go = (GameObject)Resources.Load("UI/black_market/blackmarket_dlg");
        go = Instantiate(go);
        
        BlackMarketDialog bmi = go.GetComponent<BlackMarketDialog>();
        bmi.OnClose = () => {
            m_bReadyMenu = true;
        };
    }
    /// <summary>
    /// Clears the arming flag first, so state 7 will not spawn another popup. When called from
    /// state 7 with bStopStory set, the story is stopped and resumed on close. m_bReadyMenu comes
    /// back only through OnClose.
    /// </summary>
    void ShowSpecialBundle(bool bStopStory = false)
    {
        m_bShowSpecialBundle = false;

        GameObject go = (GameObject)Resources.Load("UI/bundle/bundlePopup3D");
        go = Instantiate(go);
        go.transform.parent = transform;
        
        SpecialBundleListView bundleView = go.GetComponent<SpecialBundleListView>();
        
        if (bStopStory)
        {
            StoryRuntime.Get().StopStory();
            
            bundleView.OnClose = () => {
                m_bReadyMenu = true;
                StoryRuntime.Get().RunStory();
            };
        }
        else
        {
            bundleView.OnClose = () => {
                m_bReadyMenu = true;
            };
        }
    }
	
	void CBCloseLogInEvent()
	{
		// Turns buttons back on and restarts the story only if it is not already running.
		SetUIButtonState(true);
		if (!StoryRuntime.Get().IsStoryRunning())
			StoryRuntime.Get().RunStory();
	}
	
	void CBCloseGift()
	{
		SetUIButtonState(true);
		if (!StoryRuntime.Get().IsStoryRunning())
			StoryRuntime.Get().RunStory();
	}
	
	void CBCloseAchievement()
	{
		SetUIButtonState(true);
		if (!StoryRuntime.Get().IsStoryRunning())
			StoryRuntime.Get().RunStory();
	}
	
	/// <summary>
	/// Works only on buttons collected by GetComponentsInChildren in Start, so buttons added later
	/// are not affected.
	/// </summary>
	void SetUIButtonState(bool bState)
	{
		foreach (Button btn in m_UIButtons)
		{
			btn.interactable = bState;
		}
	}
	
	void CBMenuClick(string strMenu)
	{
		// Ignored before state 3, or while a gift or check-in dialog, a service call or a web view
		// is active. Event buttons match by prefix, for example "bt_event_abc" opens
		// ShowEventWebView("abc").
		if (m_nState < 3)
			return;
		
		if (m_GiftBox == null && m_LogInEvent == null && !CallService.Use(this).IsLoading() && !m_bShowWebView)
		{
			if (strMenu.Equals("bt_notice"))
			{
				ShowNews();
			}
			
			if (strMenu.Equals("bt_gift"))
			{
				ShowGiftBox();
			}

			if (strMenu.Equals("bt_checkin"))
			{
				ShowCheckInReward();
			}

			if (strMenu.Equals("bt_quest"))
			{
				ShowAcievementBox();
			}
			
			if (strMenu.Equals("bt_friend"))
			{
				SetNextSceneNameFade("SceneFriend", false, false);
			}
			
			
			if (strMenu.Contains("bt_event_"))
			{
				ShowEventWebView (strMenu.Replace("bt_event_", string.Empty));
			}
			
			if (strMenu.Equals("bt_toggle_notice_sub_group"))
			{
				ToggleNoticeSubGroup();
			}
			
		}
	}
	
	/// <summary>
	/// Reuses the inventory hide and return callbacks for the credit scene.
	/// </summary>
	void OnCredit()
	{
		StorySystem.SendGameMessage("show credit");
		AsyncOperation async = SceneManager.LoadSceneAsync("SceneCredit", LoadSceneMode.Additive);
		
		SceneCredit.s_acAfterLoadDone = AfterInvLoadDone;
		SceneCredit.s_acBackToOriginScene = BackFromInv;
	}
	/// <summary>
	/// Removes the stored token and user details, and logs out of Facebook, running LogOut as the
	/// init callback if the SDK is not initialised. It marks the cache for disposal, unloads all
	/// bundles and their loaded objects (true), resets shared statics, disconnects the socket and
	/// stops coroutines on the shared runner before fading to the splash scene.
	/// </summary>
	void CBLogOut()
	{
        PlayerPrefs.DeleteKey("Token");
        PlayerPrefs.DeleteKey("UserDetails");

        if (!FB.IsInitialized)
        {
            FB.Init( FB.LogOut, OnHideUnity, null);
        }
        else
        {
            FB.LogOut();
        }
        
        StoryRuntime.ClearStory();
        m_bClearCached = true;
        ABLoader.UnloadAll(true);

        SceneManage.PlayBGMusic(string.Empty);
        SceneSummon.ResetSaveSummonSatic();
        GuildJoinedDialog.ResetNumberGuildRequest();

        GamePlay.data.Player.ResetMyGuildInfo();
        ChatBox.s_nRoomTypeMode = 0;

        socketmanager.StartForceDisconnect();

        GameUtil.CorutineUse().StopAllCoroutines();
        
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        SetNextSceneNameFade("SceneSplash", true, false);
	}
    
    /// <summary>
    /// Loads the friend prepare scene additively and hides this scene and its models. Return goes
    /// through OnClosePrepareFriend.
    /// </summary>
    public void OnVisitFriend()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync("ScenePrepareF", LoadSceneMode.Additive);
        
        if (m_gChars != null)
        {
            for (int i = 0; i < m_gChars.Length; ++i)
            {
                if (m_gChars[i] != null)
                    m_gChars[i].SetActive(false);
            }
        }

        ChatBox chatBox = transform.Find("main_obj/ChatBox").GetComponent<ChatBox>();
        chatBox.ResetCharacters();
        
        ScenePrepareF.m_acBackFromPrepareFriend = OnClosePrepareFriend;
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Drops the cached models and sends the state back to 0, so Update rebuilds the current team's
    /// layout after the friend scene closes.
    /// </summary>
    void OnClosePrepareFriend()
    {
		ClearCacheChar();
		
		SceneManage.m_CurScene = this;
		gameObject.SetActive(true);

		m_tSlot = GamePlay.GetCurrentTeam();
		m_numHeroInteam = m_tSlot.numHero;
		tfGroupUse = transform.Find("main_obj/hero_group_pos_"+m_numHeroInteam);
		
		/*status to selection*/
		m_nState = 0;
    }
    
    #region FB_INIT
    /// <summary>
    /// Used as the Facebook SDK's hide callback: time stops while the game is hidden and runs again
    /// when it is shown.
    /// </summary>
    void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			// pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else
		{
			// start the game back up - we're getting focus again
			Time.timeScale = 1;
		}
	}
	#endregion
	
	/// <summary>
	/// Updates the save only when status is "1", but it redraws the event buttons whenever access
	/// succeeds.
	/// </summary>
	void CBShowBtEvent(bool access, string result)
	{
		if (access)
		{
			LitJson.JsonReader responder = new LitJson.JsonReader(result);
			LitJson.JsonData jsonobject = LitJson.JsonMapper.ToObject(responder);

			if (jsonobject["status"].ToString() == "1")
			{
				LitJson.JsonData renewData = jsonobject["data"];
				GamePlay.data.UpdateGameSave(renewData, true);
				
			}
			ShowBtEvent();
		}
	}
	
	/// <summary>
	/// Hides both event buttons.
	/// </summary>
	void ShowBtEvent()
	{
		m_onlineRewardEvent.SetActive(false);
		m_firstRechargeEvent.SetActive(false);
	}
	
	void ToggleNoticeSubGroup()
	{
		m_noticeSubGroup.SetActive(!m_noticeSubGroup.activeSelf);
	}
	
	void CheckGuildNoti()
	{
		if (GamePlay.data.Player.MyGuildId > 0) // have guild
		{
			if (GamePlay.data.Player.MyGuildPos == 0) // is master
			{
				m_notiGuildNoti.SetManualCount(GamePlay.data.Player.MyGuildQuestPass);
			}
			else
			{
				// Non-master members see pending requests plus quest passes. For example, 2
				// requests and 1 pass show 3.
				int nReqCount = GuildJoinedDialog.GetNumberGuildRequest();
				int nRealCount = nReqCount + GamePlay.data.Player.MyGuildQuestPass;
				m_notiGuildNoti.SetManualCount(nRealCount);
			}
		}
		else
		{
			m_notiGuildNoti.SetManualCount(0);
		}
	}
}
