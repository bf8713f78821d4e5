/*
 * Runs a turn-based battle scene. Start wires the HUD and InitialBattle starts asset preparation;
 * Update then drives a state machine (m_nState with m_nSubState) through loading, intro, turns,
 * wave change and results. Heroes, monsters or an arena rival team load asynchronously, and each
 * load callback sets up a GameCharacter and bumps m_nNumDone; play starts once that count covers
 * every character plus the map. The queue list names each actor: a hero index, an enemy index
 * offset by the hero count, or 100 for an item turn. Server callbacks update the save and choose
 * the next scene, while static fields carry heroes and their HP across waves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Random = UnityEngine.Random;

public class SceneBattle : MonoBehaviour
{
	/// <summary>
	/// When false, heroes are placed straight at their battle positions and the intro skips the
	/// journey bar. Clearing the last wave then sets the cache-clear flag and parks the battle in
	/// state 100 without showing a result screen.
	/// </summary>
	public static bool s_bShowVictory = true;
	/// <summary>
	/// Polled by CheckInteruptBattle on each state-2 tick once the game delay runs out. When set,
	/// it is cleared, the battle moves to state 105, and the scene fades back to s_strFromScene, or
	/// to SceneAreaMap when that is empty.
	/// </summary>
	public static bool s_bEndBattle = false;
	/// <summary>
	/// Start uses this to show or hide the speed, auto and setting buttons; the setting button's
	/// visibility is then set again by the arena check that follows.
	/// </summary>
	public static bool s_bUse2xAndAuto = true;
	/// <summary>
	/// Reset to false by every InitialBattle call and set only for non-arena stages with a positive
	/// MONEYDROP; it drives the visibility of the UI_Money panel.
	/// </summary>
	public static bool s_bMoneyDrop = false;
	/// <summary>
	/// Length in seconds of the arena action countdown. StartCountDownActionTimer puts the deadline
	/// this far ahead of the current UTC time, and ResetActionTimer moves it back by the same
	/// amount.
	/// </summary>
	float s_fActionReactTime = 15;

	/// <summary>
	/// If set when the victory result is confirmed, state 5 runs its DoScript, sends the player's
	/// saved switch string with the pass-map request, and then clears it; OnDestroy also clears it.
	/// </summary>
	public static SwitchChangeScript s_saveStoryWhenPassmap = null;
	/// <summary>
	/// Name of the scene that opened the battle. InitialBattle treats SceneUnderWorld, SceneMap and
	/// SceneZodiac as underworld battles, and the exit paths fade back to this scene, using
	/// SceneAreaMap when it is empty.
	/// </summary>
	internal static string s_strFromScene = string.Empty;
	/// <summary>
	/// Sent as text to ArenaEndBattle together with s_strArenaLogId; CBEndArena resets both once
	/// the server reports status 1.
	/// </summary>
	public static int s_ArenaBattleMode = 0;
	public static string s_strArenaLogId = string.Empty;
	/// <summary>
	/// When true, clearing the last story wave schedules SkipVictory after 2.5 seconds and parks
	/// the battle in state 100 instead of showing results.
	/// </summary>
	private bool m_bSkipVictory;

	GameObject m_CursorCircle;
	/// <summary>
	/// Index into m_gEnemy of the enemy the hero will attack. -1 means no target yet, and
	/// ProcessCursor replaces it with a living enemy; counters and provoke effects also overwrite
	/// it.
	/// </summary>
	int m_nCurrentTarget = -1;
    /// <summary>
    /// Five pooled arrow objects created in Start. Arrow i marks enemy i in ShowTargetCursor and
    /// hero i in ShowArrowHero, so neither side can have more than five characters.
    /// </summary>
    protected GameObject[] m_ArrowCursor;
	/// <summary>
	/// Five arrows shown over heroes while an ally or self item is choosing its target; touching
	/// arrow i applies the item to hero i.
	/// </summary>
	protected GameObject[] m_ArrowCursorItem;

	GameObject m_BattleStartText;
	/// <summary>
	/// Static, so the hero objects (kept alive with DontDestroyOnLoad) are reused on later waves.
	/// When it is null, InitDataENM1 and InitDataPVP1 treat the next load as a first battle.
	/// ClearModelCache destroys the heroes and nulls it.
	/// </summary>
	protected static GameCharacter[] m_gPlayer; // must static to destroy
	/// <summary>
	/// Monsters of the current wave, or the rival team in the arena. In queue ids and
	/// GetCharacterId an enemy index is offset by m_gPlayer.Length: with four heroes, enemy 0 is id
	/// 4.
	/// </summary>
	protected GameCharacter[] m_gEnemy;
	GameCamera m_MainCam;

	GameBattleMap m_gBattleMap;
	GameStage m_CurrentStage;

	GameTargetBar3D m_BossBar;
	/// <summary>
	/// One hero HP bar per completed HeroLoadDone, added in callback order. InitDataENM1 destroys
	/// the old bars and nulls the list before heroes are set up for a new wave.
	/// </summary>
	protected ArrayList m_arrHpBar;
	/// <summary>
	/// Enemy HP bars added by EnemyLoadDone or RivalLoadDone; ShowCurrentTargetBar and
	/// ProcessStatAfterTurn index this list by enemy index.
	/// </summary>
	protected ArrayList m_arrHpBarEnemy;
	/// <summary>
	/// Hero HP snapshot taken when a wave is cleared and written back in HeroLoadDone on the next
	/// wave. Setting it to null, as the exit and result paths do, makes the next load a first
	/// battle with fresh HP.
	/// </summary>
	static int[] m_nHeroHp = null;
    ResultUI m_resultUI;

	SkillButton m_SkillButton;
	BattleItemButton m_ItemButtom;
    /// <summary>
    /// Turn order list. GetCurrentQueueId returns the head: a hero index, an enemy index plus the
    /// hero count, or 100 for a queued item turn.
    /// </summary>
    internal QueList m_QueList;

	/// <summary>
	/// Queue id of the current actor as read by CheckPlayerTurn; during a burst it steps through
	/// each burst participant in turn.
	/// </summary>
	int m_nCurentAttacker;
	/// <summary>
	/// Hero index targeted by the current enemy action; the enemy turn code also moves the cursor
	/// circle onto this hero.
	/// </summary>
	int m_nCurrentTargetE;
	/// <summary>
	/// Battle state. 999 waits for asset preparation, 0 loads characters, 1 plays the intro, 2 runs
	/// turns, 199 follows a cleared wave, 3 and 200 move to the next wave, 4 and 5 are story defeat
	/// and victory, 6 and 7 are arena win and loss, and 99 is a boss entry. Values without an
	/// Update branch, such as 10, 100, 105 and 201, leave the loop idle apart from per-frame work.
	/// </summary>
	int m_nState = -1;
	int m_nSubState;
	float m_fHeroDelay;
	/// <summary>
	/// Seconds left before state 2 resumes turn logic; CBBattleRevive sets it to 2, and Update
	/// counts it down to 0.
	/// </summary>
	float m_fGameDelay;

	/// <summary>
	/// 0 for a hero turn, 1 for an enemy turn, 2 for item mode, as set by CheckPlayerTurn and
	/// OnSkillClick; state 2 dispatches on it.
	/// </summary>
	int m_nPlayerTurn;
	
    HudInput m_btSetting;
	HudInput m_btGiveUp;
	HudInput m_bSpeed;
	HudInput m_bAuto;
	GameDialog m_gdGiveUpBox;
	internal bool bCritical;
	SkillInfoDialog m_skillInfoDlg;
	JourneyBar m_journeyBar;
	/// <summary>
	/// Number of queue entries that act together in a burst, counted from the front of the queue;
	/// the enemy burst code reuses it for rival bursts.
	/// </summary>
	int m_nNumHeroActBurst;
	bool m_bArenaBattle;
	bool m_bBattleUnderWorld;
	/// <summary>
	/// Cap for the hero burst gauge, replaced by the player arcane's BurstMax when that is
	/// positive. OnCommand uses it to reset a gauge that has grown above it after a burst.
	/// </summary>
	float m_BrustMax = 300;
	GameDialog m_GD;
	DebugOption m_dbOption;
    BattleOption m_battleOption;
    GameObject m_defaultCamera;
    GameObject m_arenaStartCam;
    GameObject m_camUIRoot;
    GameObject m_UIMoney;
    Camera m_camUI;
    /// <summary>
    /// Screen y of the ui_skill_lock marker. Taps lower on screen than this, over the skill
    /// interface, are ignored by the target selection methods.
    /// </summary>
    float m_fLockPos;
    
    SkillNameShow m_SkillName;
    
    /// <summary>
    /// True from the moment a phoenix revive is scheduled until 2 seconds after UseAutoPhoenix
    /// runs; state 2 does nothing while it is set.
    /// </summary>
    bool m_bUseAutoPhoenix;
    /// <summary>
    /// Auto mode as it was before an arena battle forced it off; CBEndArena restores it.
    /// </summary>
    bool m_bArenaAutoModeBackUp;
    /// <summary>
    /// Number of reincarnation effects still playing. Each use adds one, and
    /// EndUseAutoReincarnation subtracts one 2.3 seconds later; state 2 waits while the count is
    /// above 0.
    /// </summary>
    int m_nUseAutoReincarnation = 0;
    protected GameObject m_DMGText;
    /// <summary>
    /// Living enemy count captured when a hero action starts. If the count falls by more than 1
    /// after the action, the StarCalculate multiple-kill flag is set.
    /// </summary>
    int m_nNumEnemyBeforeAttack;
    int m_nCurrentDiff;
    StarCalculate m_starCal = null;

    TypogenicText m_textArcane;
    ArcaneCardData m_arcanePlayer = null;
    ArcaneCardData m_arcaneRival = null;
    GuildBuffData m_guildBuffPlayer = null;
    GuildBuffData m_guildBuffRival = null;

    HudInput m_btChat;
    HudInput m_btChatBoss;
    /// <summary>
    /// Loads finished for this wave: one for the map and one per hero and enemy. State 0 waits for
    /// it to reach m_gPlayer.Length + m_gEnemy.Length + 1.
    /// </summary>
    int m_nNumDone;

    GameObject m_goMiniHPBar;
    /// <summary>
    /// Hero slots in load order, so entry nTag holds the slot of m_gPlayer[nTag]; a friend slot, if
    /// any, comes last.
    /// </summary>
    List<CharacterSlot> m_lUseSlot = new List<CharacterSlot>();
    List<CharacterSlot> m_lRivalUseSlot = new List<CharacterSlot>();

    /// <summary>
    /// True when hero objects must be created and given starting HP; InitDataENM1 and InitDataPVP1
    /// set it before loading heroes.
    /// </summary>
    bool m_bFirstInBattle = true;
    /// <summary>
    /// Index in m_gPlayer of the borrowed friend hero, or -1 without one. The friend is prepared
    /// differently for equipment, is left out of the alive and dead lists sent to the server, and
    /// can trigger the invite popup after a win.
    /// </summary>
    int m_nFriend = -1;
    internal bool m_bShowAura = true;
    internal bool m_bShowParticle = true;
    internal bool m_bShowFog = true;
    internal bool m_bShowMap = true;

    /// <summary>
    /// Reset to -1 whenever all living heroes are idle and on each enemy action.
    /// </summary>
    int m_nCharCloseUpId = -1;
    private GUIStyle guiStyleS = new GUIStyle();
    string m_strWaveId = string.Empty;

    /// <summary>
    /// Set when a tap picks a valid target or when auto mode chooses an action. OnCommand acts only
    /// while it is set, and ClearUnitInput clears it after each state-2 tick.
    /// </summary>
    bool m_bAttackByClick;
    float m_fTime;
    int m_nSoundState;
    /// <summary>
    /// Alpha from 0 to 1 of the black fade drawn in OnGUI; state 200 raises it before the next wave
    /// is initialised.
    /// </summary>
    float m_fFadeBlack;

    /// <summary>
    /// Counts Update frames; every 300th frame it wraps to 0 and forces a garbage collection.
    /// </summary>
    int m_nFrame;

    /// <summary>
    /// Item turn steps: 0 waits for everyone to be idle before opening the item menu, 1 while the
    /// menu is shown, 2 while a hero target is chosen, and 3 once the item turn is done or
    /// cancelled.
    /// </summary>
    int m_nItemState;
	/// <summary>
	/// Chosen command: 0 to 5 are the attacker's skill slots, 6 is burst, 7 is item and 8 is guard;
	/// -1 selects nothing.
	/// </summary>
	int m_nSkillSlotChoose = -1;
    float m_fEnemyBurstSpeed = 1f;
	
    int m_nSkillSlotHilight = -1;

    /// <summary>
    /// How a pass-map request ended the battle: -1 for a defeat, 0 for exit to ScenePrepareS from
    /// the options, 1 for exit back to the origin scene. CBPassMapNoRevive picks the scene and the
    /// analytics by it.
    /// </summary>
    int m_nExitType = -1;
    
    string m_strDbgUse;
    int m_nCount;
    float m_fOldTouchX;
    bool m_bFirstTouch;
    bool m_bMouseDown;
    bool m_bShowChatBox;

    int m_nStateBeforePause = -1;
    /// <summary>
    /// Camera index saved when item mode is entered from the skill menu; OnItemDone and
    /// OnItemCancel switch back to it.
    /// </summary>
    int m_nCurcamBeforeItem = -1;
    int numMonInstage = -1;

    
    public GameCharacter[] AllPlayer
    {
        get { return m_gPlayer; }
    }
    public GameCharacter[] AllEnemy
    {
        get { return m_gEnemy; }
    }
    /// <summary>
    /// Index into m_gEnemy of the acting enemy, found by subtracting the hero count from the queue
    /// id.
    /// </summary>
    int m_nCurentEnemyAttacker;
    float m_fEnemyDelay;
    /// <summary>
    /// Rival burst gauge. Outside the arena the burst chance is forced negative, so it only
    /// triggers arena bursts; it also scales rival burst damage.
    /// </summary>
    float m_fEnemyBurst;
    /// <summary>
    /// Set when an action is issued and cleared by ProcessStatAfterTurn, whose end-of-turn work
    /// runs only while it is set. State 2 also holds off the win and loss checks while it is set.
    /// </summary>
    bool m_bProcessStatAfterTurn;
    /// <summary>
    /// Set when ProcessStatAfterTurn starts a counterattack. Hero substate 6 and enemy substate 2
    /// wait for it, and for everyone to be idle, before moving to the next turn.
    /// </summary>
    bool m_bProcessCounter;

    /// <summary>
    /// Attacker and target last shown on the queue list. -5 matches no real index, so the next
    /// ShowTargetOnQueue call redraws.
    /// </summary>
    int nCurentAttackerOnQue = -5;
    int nCurentTargetOnQue = -5;

    /// <summary>
    /// Rival burst gauge cap, replaced by the rival arcane's BurstMax when positive.
    /// IncreaseEnemyBurst clamps to it, and the burst chance divides by it.
    /// </summary>
    float m_fEnemyMaxBurst = 300;

	void Start()
	{
        ScenePrepareS.ClearCacheChar();
        // Without both loaders ready, Start returns before any setup; Update makes the same
        // readiness check every frame.
        if (!SceneManage.IsReady() || !ABLoader.IsReady())
        {
            return;
        }

        // Cleared here so the scene keeps its persisted hero models on destroy, unless an exit or
        // result path sets the flag again.
        m_bClearCache = false;
		
        // Damage and hit totals are reset once per scene start. Later waves run InitialBattle
        // without touching them, so the totals add up over all waves.
        HeroDataBase.s_AtkDamage =0;
        HeroDataBase.s_AtkHits = 0;
        HeroDataBase.s_ReceiveDamage = 0;
        HeroDataBase.s_ReceiveHits = 0;
        HeroDataBase.s_AtkDamageWithFriend = 0;
        HeroDataBase.s_AllAtkDamageShow = 0;

        GamePlay.data.Player.ResetQueuePoint();
        m_DMGText = (GameObject)Resources.Load("damagetext/damagetext_num");
        m_camUIRoot = GameObject.Find("Camera_UI");
        m_camUI = m_camUIRoot.transform.Find("UI_CameraQueue").GetComponent<Camera>();
		m_defaultCamera = GameObject.Find("CenematicCam");
        m_SkillName= GameObject.Find("SkillName").GetComponent<SkillNameShow>();
        m_SkillName.gameObject.SetActive(false);
        m_CursorCircle = (GameObject)GameObject.Instantiate(Resources.Load("charSelectCircle/charSelectCircleP"));
		m_CursorCircle.SetActive(false);

        // Converts the skill lock marker to UI camera screen space once, giving the tap cut-off
        // used in target selection.
        m_fLockPos = GameObject.FindWithTag("ui_cam").GetComponent<Camera>().WorldToScreenPoint(GameObject.Find("ui_skill_lock").transform.position).y;

        // A rival record marks an arena battle: auto mode is saved and turned off for the fight,
        // and the UI camera root stays hidden until the arena intro ends.
        if (GamePlay.m_jsRival != null)
        {
            m_bArenaAutoModeBackUp = GamePlay.s_bAutomode;
            m_bArenaBattle = true;
            GamePlay.s_bAutomode = false;
            m_camUIRoot.SetActive(false);
        }

        m_ArrowCursorItem = new GameObject[5];
        m_ArrowCursor = new GameObject[5];
        GameObject goCI = (GameObject)Resources.Load("arrow/ArrowCursorItem");
        GameObject goCur = (GameObject)Resources.Load("arrow/ArrowCursor");
        // Arrows are instantiated in advance and hidden, so cursor code only moves and toggles
        // them.
        for (int i = 0; i < 5; i++)
        {
            m_ArrowCursorItem[i] = GameObject.Instantiate(goCI);
            m_ArrowCursorItem[i].SetActive(false);
            m_ArrowCursor[i] = GameObject.Instantiate(goCur);
            m_ArrowCursor[i].SetActive(false);
        }
        m_journeyBar = ((GameObject)GameObject.Instantiate(Resources.Load("Battle_UI/journey_bar"))).GetComponent<JourneyBar>();
        m_journeyBar.Hide();
        TypogenicText tgEnemyArcane = GameObject.Find("text_arcane_rival").GetComponent<TypogenicText>();
        tgEnemyArcane.Text = string.Empty;

        m_textArcane = GameObject.Find("text_arcane").GetComponent<TypogenicText>();
        m_textArcane.Text = string.Empty;
        m_skillInfoDlg = GameObject.Find("skillInfoDlg").GetComponent<SkillInfoDialog>();
        m_skillInfoDlg.Hide();
        m_SkillButton = GameObject.Find("Skill_Interface").GetComponent<SkillButton>();
        m_QueList = GameObject.Find("QuePlateList").GetComponent<QueList>();

        m_btSetting = GameObject.Find("Setting").GetComponent<HudInput>();
        m_btGiveUp = GameObject.Find("MenuButton").transform.Find("bt_giveup").GetComponent<HudInput>();
        m_bSpeed = GameObject.Find("ButtonSpeed").GetComponent<HudInput>();
		m_bAuto = GameObject.Find("ButtonAuto").GetComponent<HudInput>();
        m_UIMoney = GameObject.Find("UI_Money");

        // Every change to the queue resets the cached attacker and target, so the queue's target
        // highlight is redrawn.
        m_QueList.SetQueueChangeCallBack(OnAddNewQue);

        m_bSpeed.gameObject.SetActive(s_bUse2xAndAuto);
        m_bAuto.gameObject.SetActive(s_bUse2xAndAuto);
        m_btSetting.gameObject.SetActive(s_bUse2xAndAuto);

        // The countdown flags are static, so they are reset here to drop state left over from an
        // earlier arena fight.
        s_bCountDownend = false;
        s_bStartCountDown = false;
        m_SkillButton.m_bArenaFight = m_bArenaBattle;
        // Arena fights show the give-up button instead of the settings button; both buttons route
        // to ProcessInput.
        if (m_bArenaBattle)
        {
            m_btSetting.gameObject.SetActive(false);
            m_btGiveUp.gameObject.SetActive(true);
        }
        else
        {
            m_btSetting.gameObject.SetActive(true);
            m_btGiveUp.gameObject.SetActive(false);
        }

        m_btSetting.SetMouseUpCallback(new Action<GameObject>(ProcessInput));
        m_btGiveUp.SetMouseUpCallback(new Action<GameObject>(ProcessInput));
        // Toggles speed between 1 and 1.7 and applies it to Time.timeScale at once. Any other
        // stored speed is left as is, and the label reads "x 2" for every value other than 1.
        m_bSpeed.SetMouseUpCallback(delegate(GameObject obj)
        {
            if (GamePlay.data.GameSpeed == 1f)
            {
                GamePlay.data.GameSpeed = 1.7f;
            }
            else if (GamePlay.data.GameSpeed == 1.7f)
            {
                GamePlay.data.GameSpeed = 1f;
            }
            UpdateButtonSpeed();
            Time.timeScale = GamePlay.data.GameSpeed;
        });

		// Flipping auto mode takes effect on the next tick, because ProcessHero and
		// ProcessItemState read GamePlay.s_bAutomode every frame.
		m_bAuto.SetMouseUpCallback(delegate(GameObject obj)
        {
            GamePlay.s_bAutomode = !GamePlay.s_bAutomode;
            UpdateButtonAuto();
        });
        m_ItemButtom = GameObject.Find("Item_Interface").GetComponent<BattleItemButton>();
        Vector3 v1 = GameObject.Find("chp00_setA01").transform.position;
		GameObject.Destroy(GameObject.Find("chp00_setA01"));
        guiStyleS.alignment = TextAnchor.UpperRight;
        guiStyleS.normal.textColor = Color.white;
        // Font size scales with screen width: at 1920 pixels wide it is 27.
        guiStyleS.fontSize = Screen.width / 70;
        SceneManage.m_bLoadResource = true;

        // The scene's ChatBox child is replaced by the prefab instance, which gets the old canvas
        // camera, the same parent and the same name. ShowChat's transform.Find("ChatBox") then
        // resolves to it once the old object is destroyed.
        GameObject goOLD = transform.Find("ChatBox").gameObject;
        Camera camUse = transform.Find("ChatBox").GetComponent<Canvas>().worldCamera;
        GameObject goNew = (GameObject)GameObject.Instantiate(Resources.Load("UI/chat/ChatBox"));
        goNew.GetComponent<Canvas>().worldCamera = camUse;
        goNew.transform.parent = transform;
        goNew.name = "ChatBox";
        goNew.SetActive(false);

        GameObject.Destroy(goOLD);

        m_btChat = transform.Find("PlayerConsole/bt_chat").GetComponent<HudInput>();
        m_btChat.SetMouseUpCallback(delegate(GameObject g)
        {
            ShowChat();
        });

        m_btChatBoss = transform.Find("PlayerConsole/bt_chat_boss").GetComponent<HudInput>();
        m_btChatBoss.SetMouseUpCallback(delegate(GameObject g)
        {
            ShowChat();
        });

		// InitialBattle runs only after the buttons above are found, since it toggles m_btChat and
		// m_btChatBoss and reads m_bArenaBattle.
		InitialBattle();
        SceneManage.m_bMainSceneInit = true;
        StoryRuntime.Get().RunStory();

        // Built after InitialBattle, because that is where m_CurrentStage is set; stars are scored
        // from the stage's monster count and boss flag.
        m_starCal = new StarCalculate(m_CurrentStage.GetNumMonsterInStage(),m_CurrentStage.IsHaveBoss(),this);
    }

    private void ShowChat()
    {
        // While the chat is open, hero selection and the skill callbacks ignore input, and the
        // skill button stops processing; OnClose undoes both.
        m_bShowChatBox = true;
        m_SkillButton.m_bProcess = false;
        ChatBox cb = transform.Find("ChatBox").GetComponent<ChatBox>();
        cb.gameObject.SetActive(true);
        cb.OnClose = delegate()
        {
            m_SkillButton.m_bProcess = true;
            m_bShowChatBox = false;
        };
    }

    private void OnGUI()
	{
        if (!ABLoader.IsReady())
        {
            return;
        }
        // Draws nothing while the fade is 0.
        if(m_fFadeBlack!=0)
        {
            SceneManage.curScene.DrawFadeBlack(m_fFadeBlack);
        }
	}
	
	/// <summary>
	/// Runs at scene start and again from state 200 for each later wave. It reads the current stage
	/// and difficulty, resets the money drop, and then waits in state 999 until the asset bundles
	/// are ready.
	/// </summary>
	private void InitialBattle()
	{
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
		m_CurrentStage = GamePlay.GetCurrentStage();
        m_nCurrentDiff = GamePlay.GetCurrentMap().m_nCurrentDifficult;
        s_bMoneyDrop = false;
        // Stages with a boss, outside the arena, swap in the boss chat button.
        if (m_CurrentStage.IsHaveBoss() && !m_bArenaBattle)
        {
            m_btChat.gameObject.SetActive(false);
            m_btChatBoss.gameObject.SetActive(true);
        }
        else
        {
            m_btChat.gameObject.SetActive(true);
            m_btChatBoss.gameObject.SetActive(false);
        }

        if (!m_bArenaBattle)
        {
            // Any origin other than SceneUnderWorld, SceneMap or SceneZodiac is reported as story
            // progress. Those three mark the battle as underworld, which later changes the
            // rewards, the result screen and the analytics.
            if (!s_strFromScene.Equals("SceneUnderWorld") && !s_strFromScene.Equals("SceneMap") && !s_strFromScene.Equals("SceneZodiac"))
            {
                SendAnalytic.SendStoryProgress("story", 0, 0, m_nCurrentDiff);
            }
            else
            {
                m_bBattleUnderWorld = true;
                SendAnalytic.SendStoryProgress("underworld", 0, 0, m_nCurrentDiff);
            }
            if (m_CurrentStage.MONEYDROP > 0)
            {
                // Splits the stage money across its monsters: 300 money over 6 monsters gives 50
                // per coin drop.
                CoinDrop.m_fCoinValue = (float)m_CurrentStage.MONEYDROP / (float)m_CurrentStage.GetNumMonsterInStage();
                UIBattleMoney.SetGoldMax(m_CurrentStage.MONEYDROP);
                s_bMoneyDrop = true;
            }
        }
        else
        {
            string strRivalId = GamePlay.m_jsRival["pid"].ToString();
            SendAnalytic.SendArenaBattleProgress(GamePlay.data.Player.PLAYERID,strRivalId, "start battle");
        }
        m_UIMoney.SetActive(s_bMoneyDrop);

		// 999 makes Update return early until PrepareAllAssetBundleInStage calls EndPrepare, which
		// moves the battle to state 0.
		m_nState = 999;
		Time.timeScale = GamePlay.data.GameSpeed;
		UpdateButtonSpeed();
		UpdateButtonAuto();

        m_nSoundState = 0;
        StartCoroutine(m_CurrentStage.PrepareAllAssetBundleInStage(EndPrepare,this));
	}

    void EndPrepare()
    {
        // Called once the stage asset bundles are prepared; state 0 substate 0 then calls InitData
        // on the next Update.
        m_nState = 0;
        m_nSubState = 0;
    }

    private void StageLoadDone(GameObject go,int nTag)
    {
        // On later waves the previous map is destroyed before the new one is kept.
        if (m_gBattleMap != null)
        {
            Destroy(m_gBattleMap.gameObject);
        }
        m_gBattleMap = go.GetComponent<GameBattleMap>();
        m_gBattleMap.m_gCam = m_MainCam;
        GameUtil.ChangeLayers(LayerMask.NameToLayer("Water"), m_gBattleMap.gameObject);
        // The map counts as one of the loads that state 0 waits for.
        m_nNumDone++;
    }

    /// <summary>
    /// Sets up hero nTag after its model loads. With bContinue true (later waves) the existing
    /// object is reused, and slot data, equipment, passives and base stats are not applied again.
    /// Arcane, guild buff, links, HP, position and a new HP bar are set on every call.
    /// </summary>
    private void HeroLoadDone(GameObject go,int nTag,bool bContinue = false)
    {
        if (!bContinue)
        {
            m_gPlayer[nTag] = go.GetComponent<GameCharacter>();
            m_lUseSlot[nTag].SetDataPlayToGameCharacter(m_gPlayer[nTag], m_arcanePlayer);
            m_gPlayer[nTag].ResetSkillEffectForAttack();
            // The friend hero is prepared with false and everyone else with true.
            if (nTag == m_nFriend)
            {
                m_gPlayer[nTag].PrepareEquipmentToStat(false);
            }
            else
            {
                m_gPlayer[nTag].PrepareEquipmentToStat(true);
            }
            m_gPlayer[nTag].UsePassiveSkill();
            m_gPlayer[nTag].PrepareBaseATKMAG();
            // Called once per loaded hero on first load, applying the player arcane to the burst
            // start.
            GamePlay.data.Player.BurstStartWithArcane(m_arcanePlayer);
        }
        if (m_arcanePlayer != null)
        { 
            if (m_arcanePlayer.Target.Equals("hero"))
            {
                m_gPlayer[nTag].EffectByArcaneCard(m_arcanePlayer);
            }
        }

        if (m_guildBuffPlayer != null)
        {
            m_gPlayer[nTag].AddGuildBuff(m_guildBuffPlayer);
        }

        if (m_gPlayer[nTag].m_BattleKnowledge != null)
        {
            m_gPlayer[nTag].m_BattleKnowledge.Reset();
        }
        m_gPlayer[nTag].m_mainCam = m_MainCam;
        m_gPlayer[nTag].m_gBattleMap = m_gBattleMap;
        m_gPlayer[nTag].m_bShadow = true;
        m_gPlayer[nTag].m_pSceneBattle = this;

        if (nTag == m_nFriend)
        {
            m_gPlayer[nTag].m_bFriend = true;
        }

        if (!m_bFirstInBattle)
        {
            // player character has real hp so we use from db to make sure that we right
            if (m_gPlayer[nTag].IsAlive())
            {
                m_gPlayer[nTag].SetHP(m_nHeroHp[nTag]);
            }
        }
        else
        {
            // First battle: arena heroes get a 1.7 HP max multiplier and others get 1, then HP is
            // set from 99999999 instead of from a stored value.
            if (m_bArenaBattle)
            {
                m_gPlayer[nTag].chStat.m_fHpMaxMultiply = 1.7f;
            }
            else
            {
                m_gPlayer[nTag].chStat.m_fHpMaxMultiply = 1f;
            }
            m_gPlayer[nTag].SetHP(99999999);
        }

        GameObject goStartPos = Resources.Load("Battle_UI/HeroPosStart") as GameObject;
        GameObject goPos = Resources.Load("Battle_UI/HeroPos") as GameObject;
        // The layout is chosen by team size and the spot by nTag: with four heroes, hero 2 uses
        // child 2 of HeroPos_4.
        Transform vPosStart = goStartPos.transform.Find("HeroPos_" + m_gPlayer.Length);
        Transform vPosEnd = goPos.transform.Find("HeroPos_" + m_gPlayer.Length);

        Transform vStartPos = vPosStart.GetChild(nTag).transform;
        Transform vEndPos = vPosEnd.GetChild(nTag).transform;

        m_gPlayer[nTag].transform.position = vStartPos.position;
        m_gPlayer[nTag].transform.rotation = vStartPos.rotation;

        // m_vStartPos holds the battle spot, the place heroes are put back to, for example after a
        // revive.
        m_gPlayer[nTag].m_vStartPos = vEndPos.position;

        // Arena fights and battles without the victory intro place heroes at their battle spot at
        // once instead of walking them in.
        if (m_bArenaBattle || !s_bShowVictory)
        {
            m_gPlayer[nTag].transform.position = vEndPos.position;
        }

        if (m_arrHpBar == null)
        {
            m_arrHpBar = new ArrayList();
        }

        GameObject hp = Instantiate(m_goMiniHPBar);
        GameHpBar curHPBar = hp.GetComponent<GameHpBar>();

        m_arrHpBar.Add(curHPBar);
        curHPBar.m_gcOwner = m_gPlayer[nTag];
        m_gPlayer[nTag].m_HpBar = curHPBar;

        // A hero already at 0 HP, for example one who died in an earlier wave, is hidden along
        // with its bar and parked at its battle spot.
        if (m_gPlayer[nTag].chStat.HP <= 0)
        {
            curHPBar.gameObject.SetActive(false);
            m_gPlayer[nTag].gameObject.SetActive(false);
            m_gPlayer[nTag].transform.position = m_gPlayer[nTag].m_vStartPos;
        }
        else
        {
            m_gPlayer[nTag].m_nState = GameCharacter.STATE_IDLE;
        }

        m_gPlayer[nTag].DropGuard();

        // Keeps the hero alive across scene loads, matching the static m_gPlayer; ClearModelCache
        // destroys it.
        DontDestroyOnLoad(m_gPlayer[nTag]);
        m_nNumDone++;

	}

    /// <summary>
    /// Sets up monster nTag from the current wave's data at the current difficulty, places it,
    /// creates its HP bar and counts the load.
    /// </summary>
    private void EnemyLoadDone(GameObject go,int nTag)
    {
        m_gEnemy[nTag] = go.GetComponent<GameCharacter>();
        m_CurrentStage.GetCurrentWave().SetDataPlayToGameCharacter(m_gEnemy[nTag], nTag, m_nCurrentDiff, m_bBattleUnderWorld);
        m_gEnemy[nTag].m_mainCam = m_MainCam;
        m_gEnemy[nTag].ResetSkillEffectForAttack();
        m_gEnemy[nTag].UsePassiveSkill();
        m_gEnemy[nTag].PrepareBaseATKMAG();
        m_gEnemy[nTag].m_gBattleMap = m_gBattleMap;
        // The name suffix is the character's combined id: the hero count plus nTag.
        m_gEnemy[nTag].name += " " + (m_gPlayer.Length + nTag);

        m_gEnemy[nTag].m_bEnemy = true;
        m_gEnemy[nTag].m_pSceneBattle = this;

        m_gEnemy[nTag].SetHP(99999999);
        m_gEnemy[nTag].m_bShadow = true;

        // These listed hero IDs get two attacks per turn and every other monster gets one. Enemy
        // substate 1 keeps the enemy acting until IsUseAllAtkTurn reports all its attacks used.
        if (m_gEnemy[nTag].GetStaticCharData().HeroID == 139 ||
            m_gEnemy[nTag].GetStaticCharData().HeroID == 145 ||
            m_gEnemy[nTag].GetStaticCharData().HeroID == 157 ||
            m_gEnemy[nTag].GetStaticCharData().HeroID == 175 ||
            m_gEnemy[nTag].GetStaticCharData().HeroID == 181 ||
            m_gEnemy[nTag].GetStaticCharData().HeroID == 193 ||
            m_gEnemy[nTag].GetStaticCharData().HeroID == 194)
        {
            m_gEnemy[nTag].SetAttackPerTurn(2);
        }
        else
        {
            m_gEnemy[nTag].SetAttackPerTurn(1);
        }


        m_gEnemy[nTag].RestoreAttackPerTurn();
        
        // A stage-specific layout battle_pos/EnemyPos_<PrefabsName> is tried first, with child
        // nTag as the spot. Without it, the generic Battle_UI/EnemyPos prefab is used:
        // EnemyPos_<enemy count>, then child nTag.
        string stageLayoutPath = "battle_pos/EnemyPos_" + m_CurrentStage.PrefabsName;

        GameObject goPos = Resources.Load(stageLayoutPath) as GameObject;
        Transform vStartPos = null;
        Transform vEndPos = null;

        if (goPos == null)
        {
            goPos = Resources.Load("Battle_UI/EnemyPos") as GameObject;
            vStartPos = goPos.transform.Find("EnemyPos_" + m_gEnemy.Length);
            vEndPos = vStartPos.GetChild(nTag).transform;
        }
        else
        {
            vEndPos = goPos.transform.GetChild(nTag).transform;
        }

        m_gEnemy[nTag].transform.position = vEndPos.position;
        m_gEnemy[nTag].transform.rotation = vEndPos.rotation;

        m_gEnemy[nTag].m_vStartPos = vEndPos.position;

        if (m_arrHpBarEnemy == null)
        {
            m_arrHpBarEnemy = new ArrayList();
        }

        GameObject hp = Instantiate(m_goMiniHPBar);
        GameHpBar curHPBar = hp.GetComponent<GameHpBar>();
        m_arrHpBarEnemy.Add(curHPBar);
        curHPBar.m_gcOwner = m_gEnemy[nTag];

        // The enemy whose index equals the stage's BossId gets a boss-style bar.
        if (m_CurrentStage.BossId == nTag)
        {
            curHPBar.m_bBossMode = true;
        }

        m_gEnemy[nTag].m_HpBar = curHPBar;
        m_nNumDone++;
    }

    /// <summary>
    /// Sets up rival nTag in the arena from its rival slot and the rival arcane, placed on the
    /// generic enemy layout chosen by team size.
    /// </summary>
    private void RivalLoadDone(GameObject go,int nTag)
    {
        m_gEnemy[nTag] = go.GetComponent<GameCharacter>();
        m_lRivalUseSlot[nTag].SetDataPlayToGameCharacter(m_gEnemy[nTag],m_arcaneRival);
        m_gEnemy[nTag].m_mainCam = m_MainCam;
        m_gEnemy[nTag].ResetSkillEffectForAttack();
        m_gEnemy[nTag].UsePassiveSkill();
        m_gEnemy[nTag].PrepareEquipmentToStat(false);
        m_gEnemy[nTag].PrepareBaseATKMAG();
        m_gEnemy[nTag].m_gBattleMap = m_gBattleMap;
        m_gEnemy[nTag].name += " " + (m_gPlayer.Length + nTag);

        m_gEnemy[nTag].m_bEnemy = true;
        m_gEnemy[nTag].m_pSceneBattle = this;
        m_gEnemy[nTag].m_bShadow = true;

        // Every rival character applies the same arcane burst settings: a positive BurstMax
        // replaces the cap, a positive BurstStart seeds the gauge, and BurstMultiply scales every
        // later gain.
        if (m_arcaneRival != null)
        {
            if (m_arcaneRival.Target.Equals("hero"))
            {
                m_gEnemy[nTag].EffectByArcaneCard(m_arcaneRival);
            }
            if ((float)m_arcaneRival.BurstMax > 0f)
            {
                m_fEnemyMaxBurst = m_arcaneRival.BurstMax;
            }
            if ((float)m_arcaneRival.BurstStart > 0f)
            {
                m_fEnemyBurst = m_arcaneRival.BurstStart;
            }
            m_fEnemyBurstSpeed = m_arcaneRival.BurstMultiply;
        }
        if (m_guildBuffRival != null)
        {
            m_gEnemy[nTag].AddGuildBuff(m_guildBuffRival);
        }

        // Arena rivals get a 2 HP max multiplier, against the 1.7 that heroes get there.
        if (m_bArenaBattle)
        {
            m_gEnemy[nTag].chStat.m_fHpMaxMultiply = 2f;

        }
        else
        {
            m_gEnemy[nTag].chStat.m_fHpMaxMultiply = 1f;
        }

        m_gEnemy[nTag].SetHP(99999999);

        GameObject goPos = Resources.Load("Battle_UI/EnemyPos") as GameObject;
        Transform vStartPos = goPos.transform.Find("EnemyPos_" + m_gEnemy.Length);
        Transform vEndPos = vStartPos.GetChild(nTag).transform;

        m_gEnemy[nTag].transform.position = vEndPos.position;
        m_gEnemy[nTag].transform.rotation = vEndPos.rotation;

        m_gEnemy[nTag].m_vStartPos = vEndPos.position;

        if (m_arrHpBarEnemy == null)
        {
            m_arrHpBarEnemy = new ArrayList();
        }

        GameObject hp = Instantiate(m_goMiniHPBar);
        GameHpBar curHPBar = hp.GetComponent<GameHpBar>();
        m_arrHpBarEnemy.Add(curHPBar);
        curHPBar.m_gcOwner = m_gEnemy[nTag];

        m_gEnemy[nTag].m_HpBar = curHPBar;
        m_nNumDone++;
    }

	private void InitData()
	{
        // Story battles allow item turns and load monsters; arena battles disallow items and load
        // the rival team. The camera starts after either set of loads has been started.
        if (!m_bArenaBattle)
        {
            m_QueList.m_bCanUseItem = true;
            InitDataENM1();
        }
        else
        {
            m_QueList.m_bCanUseItem = false;
            InitDataPVP1();
        }
        m_MainCam.StartCamera();
	}

    private void PrepareRivalArcane()
    {
        // The rival arcane is kept only if IsRivalCanUse accepts the rival's filled slots. In that
        // case its header text is shown with %s replaced by the arcane title.
        m_arcaneRival = GamePlay.GetArcaneInRivalTeam();
        if (m_arcaneRival != null)
        {
            List<CharacterSlot> lCharacterSlot = new List<CharacterSlot>();
            for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; i++)
            {
                CharacterSlot csTmp = GamePlay.GetCharacterInRivalTeam(i);
                if (csTmp != null)
                {
                    lCharacterSlot.Add(csTmp);
                }
            }

            TypogenicText tgEnemyArcane = GameObject.Find("text_arcane_rival").GetComponent<TypogenicText>();
            if (m_arcaneRival.IsRivalCanUse(lCharacterSlot.ToArray()))
            {
                tgEnemyArcane.Text = GameUtil.TEXT("battle_arcane_show_rival_header").Replace("%s", m_arcaneRival.Title);
            }
            else
            {
                m_arcaneRival = null;
            }
        }
    }
    private void PrepareRivalGuildBuff()
    {
        // Both branches assign the field, so a rival guild buff from earlier is not carried over.
        if (GamePlay.HaveGuildBuffInRivalTeam())
        {
            m_guildBuffRival = GamePlay.GetGuildBuffInRivalTeam();
        }
        else
        {
            m_guildBuffRival = null;
        }
    }

    private void PrepareHeroArcane()
    {
        // Arena fights read team 9 and story fights read the current team; only the enabled arcane
        // is taken.
        if (m_bArenaBattle)
        {
            m_arcanePlayer = GamePlay.GetTeam(9).GetArcaneEnable();
        }
        else
        {
            m_arcanePlayer = GamePlay.GetCurrentTeam().GetArcaneEnable();
        }
        if (m_arcanePlayer != null)
        {
            m_textArcane.Text = GameUtil.TEXT("battle_arcane_show_hero_header").Replace("%s", m_arcanePlayer.Title);
        }
    }

    private void PrepareHeroGuildBuff()
    {
        // Copies each of the player's guild buff slot ids into a fresh GuildBuffData; without a
        // player guild buff the field is cleared.
        if (GuildBuffData.m_bPlayerHaveGuildBuff)
        {
            m_guildBuffPlayer = new GuildBuffData();
            for (int i = 0; i < GuildBuffData.GetNumberSlot(); i++)
            {
                m_guildBuffPlayer.SetGuildBuffId((int)GuildBuffData.m_nPlayerUseGuildBuffId[i], i);
            }
        }
        else
        {
            m_guildBuffPlayer = null;
        }
    }
#region load battle use
    /// <summary>
    /// Loads heroes from the current team. nCount counts only filled slots, so tags stay dense:
    /// with slots 0 and 2 filled, they load as heroes 0 and 1. On later waves HeroLoadDone runs
    /// immediately on the existing objects.
    /// </summary>
    private void StartLoadHero(int nId)
    {
        PrepareHeroArcane();
        PrepareHeroGuildBuff();
        int nCount = 0;
        for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; i++)
        {
            CharacterSlot csTmp = GamePlay.GetCurrentTeam().Character(i);
            if (csTmp != null)
            {
                m_lUseSlot.Add(csTmp);
                if (m_bFirstInBattle)
                {
                    csTmp.GetModelGameObject(this, delegate(GameObject go, int n)
                    {
                        HeroLoadDone(go, n);
                    }, nCount);
                }
                else
                {
                    HeroLoadDone(m_gPlayer[nCount].gameObject, nCount,true);
                }
                nCount++;
            }
        }
        // The friend hero is appended after the team, and its index becomes m_nFriend.
        if (GamePlay.IsHaveFriendInBattle())
        {
            CharacterSlot csTmp = GamePlay.GetCharacterSlotFromFriend();
            m_lUseSlot.Add(csTmp);
            m_nFriend = nCount;

            if (m_bFirstInBattle)
            {
                csTmp.GetModelGameObject(this, delegate(GameObject go, int n)
                {
                    HeroLoadDone(go, n);
                },nCount);
            }
            else
            {
                HeroLoadDone(m_gPlayer[nCount].gameObject, nCount, true);
            }
        }
    }

    private void StartLoadMon(int nId)
    {
        // Starts one asynchronous load per monster in the wave; EnemyLoadDone receives the monster
        // index as its tag.
        for (int i = 0; i < m_CurrentStage.GetCurrentWave().NUMMON; i++)
        {
            m_CurrentStage.LoadMonInCurrentWave(this, EnemyLoadDone, i);
        }
    }
#endregion

    /// <summary>
    /// Same dense tagging as StartLoadHero, but taken from team 9 and without a friend.
    /// </summary>
    private void StartLoadHeroArenaTeam()
    {
        PrepareHeroArcane();
        PrepareHeroGuildBuff();
        int nCount = 0;
        for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; i++)
        {
            CharacterSlot csTmp = GamePlay.GetTeam(9).Character(i);
            if (csTmp != null)
            {
                m_lUseSlot.Add(csTmp);
                if (m_bFirstInBattle)
                {
                    csTmp.GetModelGameObject(this, delegate(GameObject go, int n)
                    {
                        HeroLoadDone(go, n);
                    },nCount);
                }
                else
                {
                    HeroLoadDone(m_gPlayer[nCount].gameObject, nCount, true);
                }
                nCount++;
            }
        }
    }
    /// <summary>
    /// Rivals are loaded fresh with dense tags through RivalLoadDone, so m_gEnemy must already be
    /// sized to the rival count.
    /// </summary>
    private void StartLoadRivalTeam()
    {
        PrepareRivalArcane();
        PrepareRivalGuildBuff();
        int nCount = 0;
        for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; i++)
        {
            CharacterSlot csTmp = GamePlay.GetCharacterInRivalTeam(i);
            if (csTmp != null)
            {
                m_lRivalUseSlot.Add(csTmp);
                csTmp.GetModelGameObject(this, RivalLoadDone, nCount);
                nCount++;
            }
        }
    }

    /// <summary>
    /// Sets up a story wave: the map load starts, heroes are loaded or reused, old enemies and
    /// their bars are destroyed, and the new wave's monsters are loaded. m_nNumDone is reset first
    /// because reused heroes count their loads immediately.
    /// </summary>
    private void InitDataENM1()
    {
        m_nNumDone = 0;
        m_MainCam = m_defaultCamera.GetComponent<GameCamera>();
        m_MainCam.m_ScBat = this;

        m_CurrentStage.LoadStageModel(this, StageLoadDone);

		int nNumHeroInTeam = GamePlay.numHeroInteam;

        // Decided before StartLoadHero: it is a first battle when either the static hero array or
        // the HP snapshot is missing.
        m_bFirstInBattle = false;
        if (GameObject.Find("TargetWindows3D")!=null)
        {
            GameObject.Destroy(GameObject.Find("TargetWindows3D"));
        }
        m_goMiniHPBar = (GameObject)Resources.Load("HeroHpBar");

		if (m_gPlayer == null)
		{
            m_bFirstInBattle = true;
            m_gPlayer = new GameCharacter[nNumHeroInTeam];
        }
		
		if (m_nHeroHp == null)
		{
            m_bFirstInBattle = true;
			m_nHeroHp = new int[nNumHeroInTeam];
		}

        if(m_arrHpBar!=null)
        {
            for (int i = 0; i < m_arrHpBar.Count; i++)
            {
                GameObject.Destroy(((GameHpBar)m_arrHpBar[i]).gameObject);
            }
            m_arrHpBar = null;
        }
		StartLoadHero(0);
		
        if (m_gEnemy != null)
        {
            for (int i = 0; i < m_gEnemy.Length; i++)
            {
                GameObject.Destroy(m_gEnemy[i].gameObject);
            }
            m_gEnemy = null;
        }

        if (m_arrHpBarEnemy != null)
        {
            for (int i = 0; i < m_arrHpBarEnemy.Count; i++)
            {
                GameObject.Destroy(((GameHpBar)m_arrHpBarEnemy[i]).gameObject);
            }
            m_arrHpBarEnemy = null;
        }
        // Sized to the wave's monster count before StartLoadMon, since EnemyLoadDone writes by
        // index.
        m_gEnemy = new GameCharacter[m_CurrentStage.GetCurrentWave().NUMMON];
		
		StartLoadMon(0);

        // First strike side: 1 when the player arcane grants first strike, otherwise 0.
        bool bFirstStrikeHero = false;

        if (m_arcanePlayer != null)
        {
            bFirstStrikeHero = (bool)m_arcanePlayer.FirstStrike;
        }
        m_QueList.m_FirstStrikeSide = 0;
        if (bFirstStrikeHero)
        {
            m_QueList.m_FirstStrikeSide = 1;
        }
    }

    /// <summary>
    /// Sets up an arena fight: the arena map from the arena_seta01 bundle, the team-9 heroes and
    /// the rival team.
    /// </summary>
    private void InitDataPVP1()
    {
        m_nNumDone = 0;
        m_MainCam = m_defaultCamera.GetComponent<GameCamera>();
        m_MainCam.m_ScBat = this;

        StartCoroutine(ABLoader.InstFromAssetBundleAsync("arena_seta01", "arena_seta01", StageLoadDone));
        int nNumHeroInTeam = GamePlay.numHeroInArena;

        m_bFirstInBattle = false;
        GameObject.Destroy(GameObject.Find("TargetWindows3D").gameObject);
        m_goMiniHPBar = (GameObject)Resources.Load("HeroHpBar");

        if (m_gPlayer == null)
        {
            m_bFirstInBattle = true;
            m_gPlayer = new GameCharacter[nNumHeroInTeam];
        }

        if (m_nHeroHp == null)
        {
            m_bFirstInBattle = true;
            m_nHeroHp = new int[nNumHeroInTeam];
        }

        StartLoadHeroArenaTeam();

        int nNumRivalHero = GamePlay.numRivalInArena;
        m_gEnemy = new GameCharacter[nNumRivalHero];

        StartLoadRivalTeam();

        // First strike side is 1 when only the player arcane grants first strike, 2 when only the
        // rival's does, and 0 when neither or both do.
        bool bFirstStrikeHero = false;
        bool bFirstStrikeRival = false;

        if (m_arcanePlayer != null)
        {
            bFirstStrikeHero = (bool)m_arcanePlayer.FirstStrike;
        }
        if (m_arcaneRival != null)
        {
            bFirstStrikeRival = (bool)m_arcaneRival.FirstStrike;
        }
        m_QueList.m_FirstStrikeSide = 0;
        if (bFirstStrikeHero && !bFirstStrikeRival)
        {
            m_QueList.m_FirstStrikeSide = 1;
        }
        if (!bFirstStrikeHero)
        {
            if (bFirstStrikeRival)
            {
                m_QueList.m_FirstStrikeSide = 2;
            }
        }
    }

    /// <summary>
    /// Returns a character's combined id: heroes keep their index and enemies add the hero count,
    /// so with 4 heroes enemy 1 is 5. Returns -1 for anything not in the battle.
    /// </summary>
    public int GetCharacterId(GameCharacter ch)
    {
        for (int i = 0; i < m_gEnemy.Length; i++)
        {
            if (m_gEnemy[i] == ch)
            {
                return i + m_gPlayer.Length;
            }
        }
		
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (m_gPlayer[i] == ch)
            {
                return i;
            }
        }
		
        return -1;
    }

    private GameCharacter Boss()
    {
        if (!m_CurrentStage.IsHaveBoss())
        {
            return null;
        }
        return m_gEnemy[m_CurrentStage.BossId];
    }

    /// <summary>
    /// Leaves through the options menu to ScenePrepareS. Exit type 0 makes CBPassMapNoRevive choose
    /// that scene, the battle is reported with star "0", and the HP snapshot is dropped so the next
    /// battle starts fresh.
    /// </summary>
    private void ExitFromOptionToHome()
    {
        m_nHeroHp = null;
        m_bClearCache = true;
        m_nExitType = 0;

        // The wave id is sent as text, and is empty when no wave has been passed.
        m_strWaveId = string.Empty + GamePlay.data.CurrentWaveId;
        if (GamePlay.data.CurrentWaveId <= 0)
        {
            m_strWaveId = string.Empty;
        }
        CallService.Use(this).UpdatePassMap(CBPassMapNoRevive, GetFriendData(), m_CurrentStage.MapID,
                                                m_strWaveId,
                                                m_nCurrentDiff,
                                                "0",
                                                GamePlay.GetCurrentTeam().strCode,
                                                GetCharAlive(),
                                                GetCharDead(),
                                                GetItemUse(),
                                                string.Empty);

    }
    /// <summary>
    /// Like ExitFromOptionToHome, but exit type 1 makes the callback return to the origin scene.
    /// </summary>
    private void ExitFromOption()
    {
        m_nHeroHp = null;
        m_bClearCache = true;
        m_nExitType = 1;

        m_strWaveId = string.Empty + GamePlay.data.CurrentWaveId;
        if (GamePlay.data.CurrentWaveId <= 0)
        {
            m_strWaveId = string.Empty;
        }
        CallService.Use(this).UpdatePassMap(CBPassMapNoRevive, GetFriendData(), m_CurrentStage.MapID,
                                                m_strWaveId,
                                                m_nCurrentDiff,
                                                "0",
                                                GamePlay.GetCurrentTeam().strCode,
                                                GetCharAlive(),
                                                GetCharDead(),
                                                GetItemUse(),
                                                string.Empty);
    }

    private void ExitToMainMenu()
    {
        m_nHeroHp = null;
        m_bClearCache = true;
    }

    /// <summary>
    /// Arena surrender: the defeat popup appears after 0.2 seconds and the battle moves to state 7.
    /// The give-up button is disabled and its callback removed so it cannot fire again.
    /// </summary>
    private void OnGiveUp()
    {
        Invoke("ShowResultArenaFail", 0.2f);
        ResetActionTimer();
        SceneManage.PlayBGMusic("defeatjingle_final", false);
        m_nState = 7;
        m_nSubState = 0;
        m_QueList.gameObject.SetActive(false);
        m_SkillButton.gameObject.SetActive(false);
        m_btGiveUp.m_bEnable = false;
        m_btGiveUp.SetMouseUpCallback(null);

    }
    
	private void ProcessInput(GameObject obj)
	{
        // The give-up button asks for confirmation: cancelling re-enables it, and confirming calls
        // OnGiveUp.
        if (obj == m_btGiveUp.gameObject)
        {
            m_btGiveUp.m_bEnable = false;
            m_gdGiveUpBox = GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("give_up_arena_title"), GameUtil.TEXT("give_up_arena"),
                OnGiveUp, delegate
            {
                m_btGiveUp.m_bEnable = true;
            },
            "UI_12");
        }
        else
        {
            // Only one option panel exists at a time. Update also returns early while it exists;
            // once the panel's object is destroyed, Unity's null comparison makes the field read
            // as null again.
            if (m_battleOption != null)
            {
                return;
            }

            GameObject goOption = (GameObject)GameObject.Instantiate(Resources.Load("UI/optionSetting/battle_option"));
            m_battleOption = goOption.GetComponent<BattleOption>();
            m_battleOption.m_acOnBTCam = OnLockCam;
            m_battleOption.m_acOnBTHome = ExitFromOptionToHome;
            m_battleOption.m_acOnBTExit = ExitFromOption;
        }
	}

    /// <summary>
    /// 0 leaves the camera choice to GameCamera; a value n above 0 switches to camera n - 1, so 2
    /// selects camera 1.
    /// </summary>
    private void OnLockCam(int nLockCam)
    {
        m_MainCam.SetLockCam(nLockCam);
        if (nLockCam > 0)
        {
            m_MainCam.ChangeCamUse(nLockCam - 1, false);
        }
    }

    /// <summary>
    /// Minimises the target's HP bar and maximises every other enemy bar; does nothing before a
    /// target exists.
    /// </summary>
    private void ShowCurrentTargetBar()
    {
        if (m_nCurrentTarget < 0)
        {
            return;
        }
        if (m_nCurrentTarget == m_CurrentStage.BossId)
        {
            ((GameHpBar)m_arrHpBarEnemy[m_nCurrentTarget]).Minimize();
        }
        else
        {
            ((GameHpBar)m_arrHpBarEnemy[m_nCurrentTarget]).Minimize();
        }
        for (int i = 0; i < m_arrHpBarEnemy.Count; i++)
        {
            GameHpBar ghp = (GameHpBar)m_arrHpBarEnemy[i];
            if (ghp != (GameHpBar)m_arrHpBarEnemy[m_nCurrentTarget])
            {
                ghp.Maximize();
            }
        }
    }

    private void HideCurrentTargetBar()
    {
        if (m_nCurrentTarget < 0)
        {
            return;
        }        
    }

    internal void ShowCurrentHpBarCallBack()
    {
    }

    /// <summary>
    /// Reads the queue head and picks who acts. Id 100 is tested first because it is also above
    /// every hero index; with 4 heroes, ids 0 to 3 are hero turns and 4 and up are enemy turns.
    /// Counter flags are cleared for all characters, and the queue target highlight is forced to
    /// redraw.
    /// </summary>
    private void CheckPlayerTurn()
    {
        m_nCurentAttacker = m_QueList.GetCurrentQueueId();
        m_nSubState = 0;

        if (m_nCurentAttacker == 100)
        {
            m_ItemButtom.UpdateItem();
            m_nPlayerTurn = 2; // item mode
            m_nItemState = 0;
        }
        else if (m_nCurentAttacker > -1 && m_nCurentAttacker < m_gPlayer.Length)
        {
            m_nPlayerTurn = 0; // hero turn
        }
        else if (m_nCurentAttacker > m_gPlayer.Length - 1)
        {
            m_nPlayerTurn = 1; // enemy turn			
        }
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            m_gPlayer[i].GetComponent<GameCharacter>().PrepareCounter = false;
        }

        for (int i = 0; i < m_gEnemy.Length; i++)
        {
            m_gEnemy[i].GetComponent<GameCharacter>().PrepareCounter = false;
        }


        nCurentAttackerOnQue = -5;
        nCurentTargetOnQue = -5;
    }

    /// <summary>
    /// Returns the serialized friend slot, or an empty string when no friend joined.
    /// </summary>
    private string GetFriendData()
    {
        string strData = string.Empty;
        if (m_nFriend > -1)
        {
            strData = GamePlay.m_jsFriendUse.m_charSlotHff.JSON().ToJson();
        }
        return strData;
    }

    /// <summary>
    /// The alive and dead lists cover only the player's own heroes; the friend is left out.
    /// </summary>
    private LitJson.JsonData GetCharAlive()
    {
        LitJson.JsonData jsRet = new LitJson.JsonData();
        jsRet.SetJsonType(LitJson.JsonType.Array);

        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (m_gPlayer[i].IsAlive() && !m_gPlayer[i].m_bFriend)
            {
                jsRet.Add(m_gPlayer[i].m_CharacterSlotUse.CharID);
            }
        }
        return jsRet;
    }
    private LitJson.JsonData GetCharDead()
    {
        LitJson.JsonData jsRet = new LitJson.JsonData();
        jsRet.SetJsonType(LitJson.JsonType.Array);

        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (!m_gPlayer[i].IsAlive() && !m_gPlayer[i].m_bFriend)
            {
                jsRet.Add(m_gPlayer[i].m_CharacterSlotUse.CharID);
            }
        }
        return jsRet;
    }
    private LitJson.JsonData GetItemUse()
    {
        BattleItemBag bi = GamePlay.data.Player.ItemBag;
        return bi.JSON();
    }

    /// <summary>
    /// Each call sends story messages describing the battle: dead or half-HP enemies, dead or low
    /// heroes, and team-wide alerts.
    /// </summary>
    private void ProcessHeroEnemyGameMessage()
    {
        for (int i = 0; i < m_gEnemy.Length; i++)
        {
            if (m_gEnemy[i] != null)
            {
                if (!m_gEnemy[i].IsAlive())
                {
                    StorySystem.SendGameMessage("enemy " + i + " die");
                }
                else if (m_gEnemy[i].chStat.HP < (int)m_gEnemy[i].chStat.HPMAX / 2)
                {
                    StorySystem.SendGameMessage("enemy " + i + " half hp");
                }
            }
        }
        bool bAnyPlayerLow10Hp = false;
        bool bAllPlayerLow10Hp = true;
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (m_gPlayer[i] != null)
            {
                // 10 percent of total HP max, truncated: a hero with 1234 max HP counts as low at
                // 123 or less.
                int nHp10 = (int)((int)(m_gPlayer[i].chStat.GetAllHPMAX()) * 0.1f);
                if (!m_gPlayer[i].IsAlive())
                {
                    StorySystem.SendGameMessage("hero " + i + " die");
                }
                else if (m_gPlayer[i].chStat.HP <= nHp10)
                {
                    bAnyPlayerLow10Hp = true;
                    StorySystem.SendGameMessage("hero " + i + " hp 10%");
                }
                else
                {
                    bAllPlayerLow10Hp = false;
                }
            }
        }

        if (bAnyPlayerLow10Hp)
        {
            StorySystem.SendGameMessage("hero in team hp 10%");
        }

        // Sent when no living hero is above 10 percent.
        if (bAllPlayerLow10Hp)
        {
            StorySystem.SendGameMessage("team hp 10%");

        }
    }

	void Update()
	{
        // Nothing runs before the loaders are ready or while asset preparation (999) is pending.
        if(!ABLoader.IsReady() || !SceneManage.IsReady() || m_nState == 999)
        {
            return;
        }
                
        // An open option panel pauses the whole battle loop.
        if (m_battleOption != null)
        {
            return;
        }
		
        m_nFrame++;
        if (m_nFrame == 300)
        {
            m_nFrame = 0;
            System.GC.Collect();
        }
		
        // The queue updates every frame in active states except the boss entry, and only while it
        // is visible.
        if (m_nState > 0 && m_nState != 99 && m_QueList.gameObject.activeSelf)
        {
            m_QueList.UpdateQue();
        }
		
		if (m_nState == 0)
		{
            m_btSetting.m_bEnable = false;
			if (m_nSubState == 0)
			{
				InitData();
				m_nSubState = 1;
                m_fTime = 0;

                // Applied once per wave, after InitData has loaded the player arcane.
                if (m_arcanePlayer!=null && m_arcanePlayer.BurstMax>0)
                {
                    m_BrustMax = m_arcanePlayer.BurstMax;
                }
			}
			else if (m_nSubState == 1)
			{
                // Waits for every load plus the map, and for any loading dialog to close: 4 heroes
                // and 3 monsters need a count of 8.
                if (m_nNumDone >= (m_gPlayer.Length + m_gEnemy.Length + 1) && SceneManage.m_adLoading == null)
				{
					m_nState = 1;
					m_nSubState = 0;
                    m_fTime = 0;
					
					// setup player in per map first
					for (int i = 0; i < m_gPlayer.Length; i++)
					{
						m_gPlayer[i].m_gBattleMap = m_gBattleMap;
					}
					
					// setup enemy in per map
					for (int i = 0; i < m_gEnemy.Length; i++)
					{
						m_gEnemy[i].m_gBattleMap = m_gBattleMap;
					}

					// clean position holder object if not in bundle
					GameObject.Destroy(GameObject.Find("EnemyPos"));
					GameObject.Destroy(GameObject.Find("HeroPosStart"));
					GameObject.Destroy(GameObject.Find("HeroPos"));

					// The queue gets both arrays before ResetQueue so it can build the turn order
					// from them.
					m_QueList.m_gPlayer = m_gPlayer;
					m_QueList.m_gEnemy = m_gEnemy;
					
					m_QueList.ResetQueue(false);
					m_QueList.UpdateQue();


                    // The boss bar is created once per scene, placed at the scene's BossHPBar
                    // marker, and the marker is destroyed afterwards.
                    if (m_BossBar == null)
                    {
                        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("BossHPBar"));
                        m_BossBar = go.GetComponent<GameTargetBar3D>();
                        m_BossBar.transform.position =  GameObject.Find("BossHPBar").transform.position;
                        m_BossBar.gameObject.SetActive(false);
                    }

                    GameObject.Destroy(GameObject.Find("BossHPBar"));

					if (!m_bArenaBattle)
					{
						// The boss gets its angry HP threshold and its angry skill from the wave
						// data.
						if (m_CurrentStage.IsHaveBoss())
						{
							m_gEnemy[m_CurrentStage.BossId].BOSS = true;
							m_gEnemy[m_CurrentStage.BossId].m_nBossAngryHP = m_CurrentStage.GetCurrentWave().BOSS_ANGRY_HP;
							m_gEnemy[m_CurrentStage.BossId].m_skillEffectAngry = m_CurrentStage.GetCurrentWave().BOSS_ANGRY_SKILL;
							m_BossBar.Show(m_gEnemy[m_CurrentStage.BossId]);
						}
						
						// Wave music takes priority; otherwise the boss or the normal battle track
						// plays.
						if (m_CurrentStage.GetCurrentWave().MUSIC != string.Empty)
						{
                            SceneManage.PlayBGMusic(m_CurrentStage.GetCurrentWave().MUSIC, true);
						}
						else
						{
							if (m_CurrentStage.IsHaveBoss())
							{
                                SceneManage.PlayBGMusic("battleboss_final", true);
							}
							else
							{
                                SceneManage.PlayBGMusic("battle_final", true);
							}
						}
					}
					else
					{
						// Arena fights hide the queue and disable the default camera while the
						// arena intro camera plays.
						m_QueList.gameObject.SetActive(false);
                        m_arenaStartCam = (GameObject)GameObject.Instantiate(Resources.Load("Camera/arenaStart_cam"));
                        m_defaultCamera.SetActive(false);
                        SceneManage.PlayBGMusic("arena_battle", true);
						
					}
					
					SceneManage.m_bMainSceneInit = true;
                    SceneManage.m_bLoadResource = false;
                    m_fFadeBlack = 0;
				}
			}
		}
		else if (m_nState == 1)
		{
            m_fTime += Time.deltaTime;
			if (m_nSubState == 0)
			{
                // Intro timeline: heroes start into the map after 0.1 s. Story fights then show
                // the journey bar after 0.7 s more and start play 1 s after that, about 1.8 s in
                // all. Fights without the victory intro skip the journey bar, and arena fights go
                // through substate 6.
                if (m_fTime > 0.1f)
				{
                    m_fTime = 0;
					m_nSubState = 1;

                    if (m_bArenaBattle)
                    {
                        m_nSubState = 6;
                        m_camUIRoot.SetActive(false);
                    }
                    else if (!s_bShowVictory)
                    {
                        m_nSubState = 2;
                    }
					
					for (int i = 0; i < m_gPlayer.Length; i++)
					{
						m_gPlayer[i].StartInMap();
					}
				}				
			}
			else if (m_nSubState == 1)
			{
                if (m_fTime > 0.7f)
				{
					m_nSubState = 2;
                    m_fTime = 0;
                    m_journeyBar.Show();
				}
			}
			else if (m_nSubState == 2)
			{
                if (m_fTime > 1f)
				{
                    // Start-of-battle effects: each side's arcane is used on its own characters
                    // and, when it targets enemies, applied without keeping to the other side.
                    // Each character's item sets fire after that.
                    if (m_arcanePlayer != null)
                    {
                        for (int i = 0; i < m_gPlayer.Length; i++)
                        {
                            m_arcanePlayer.UseStartBattleArcane(m_gPlayer[i]);
                        }
                        if (m_arcanePlayer.Target.Equals("enemy"))
                        {
                            for (int i = 0; i < m_gEnemy.Length; i++)
                            {
                                m_gEnemy[i].EffectByArcaneCardNotKeep(m_arcanePlayer);
                            }
                        }
                    }

                    for (int i = 0; i < m_gPlayer.Length; i++)
                    {
                        if (m_gPlayer[i].m_itemSetUse != null)
                        {
                            for (int s = 0; s < m_gPlayer[i].m_itemSetUse.Count; s++)
                            {
                                m_gPlayer[i].m_itemSetUse[s].UseStartBattleItemSet(m_gPlayer[i]);
                            }
                        }
                    }

                    if (m_arcaneRival != null)
                    {
                        for (int i = 0; i < m_gEnemy.Length; i++)
                        {
                            m_arcaneRival.UseStartBattleArcane(m_gEnemy[i]);
                        }
                        if (m_arcaneRival.Target.Equals("enemy"))
                        {
                            for (int i = 0; i < m_gPlayer.Length; i++)
                            {
                                m_gPlayer[i].EffectByArcaneCardNotKeep(m_arcaneRival);
                            }
                        }
                    }

                    for (int i = 0; i < m_gEnemy.Length; i++)
                    {
                        if (m_gEnemy[i].m_itemSetUse != null)
                        {
                            for (int s = 0; s <m_gEnemy[i].m_itemSetUse.Count; s++)
                            {
                                m_gEnemy[i].m_itemSetUse[s].UseStartBattleItemSet(m_gEnemy[i]);
                            }
                        }
                    }
                    m_journeyBar.Out();
					m_nState = 2;
                    
                    // Story scripts learn that the battle is ready; story fights also get a
                    // map-specific message.
                    StorySystem.SendGameMessage("ready_battle");
                    if (!m_bArenaBattle)
                    {
                        StorySystem.SendGameMessage("ready_battle_map"+m_CurrentStage.MapID);
                    }

                    StoryRuntime.Get().Update();
					m_nSubState = 0;
					ProcessCursor();

                    m_camUIRoot.SetActive(true);
                    m_QueList.gameObject.SetActive(true);
                    // The first turn is chosen from the queue only after the UI and the queue are
                    // shown.
                    CheckPlayerTurn();
                    m_btSetting.m_bEnable = true;
				}				
			}
            else if (m_nSubState == 6)
            {
                // A non-empty trigger from the arena camera animation spawns the arena start UI;
                // clearing the trigger keeps it from spawning again.
                if (!m_arenaStartCam.GetComponent<CameraAnimation>().m_strTrigger.Equals(string.Empty))
                {
                    GameObject goArenaStarter = (GameObject)GameObject.Instantiate(Resources.Load("UI/arenaStart/arenaStart"));
                    goArenaStarter.GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera_6").GetComponent<Camera>();
                    m_arenaStartCam.GetComponent<CameraAnimation>().m_strTrigger = string.Empty;
                    goArenaStarter.GetComponent<ArenaStart>().SetRival(m_gEnemy);
                }

                if (m_arenaStartCam.GetComponent<CameraAnimation>().m_bEndAnimate)
                {
                    m_camUIRoot.SetActive(true);
                    m_fTime = 0;
                    m_nSubState = 2;
                }
            }
		}
		else if (m_nState == 2)
		{
            // Turn logic pauses while an auto phoenix or a reincarnation is still playing.
            if (!m_bUseAutoPhoenix && m_nUseAutoReincarnation <= 0)
            {
                for (int i = 0; i < m_gEnemy.Length; i++)
                {
                    // Immortal values are pushed into each enemy on every tick; m_enemyImortal has
                    // five entries, one per enemy index.
                    m_gEnemy[i].chStat.m_Immortal = m_enemyImortal[i];
                }

                m_fGameDelay -= Time.deltaTime;
                if (m_fGameDelay <= 0)
                {
                    m_fGameDelay = 0;
                    CheckInteruptBattle();

                    // Once the boss is dead and every hero is idle, the boss bar hides after a
                    // delay.
                    if (!m_bArenaBattle)
                    {
                        if (m_CurrentStage.BossId > -1)
                        {
                            if (!m_gEnemy[m_CurrentStage.BossId].IsAlive() && IsAllHeroActionEnd())
                            {
                                m_BossBar.HideDelay(1);
                            }
                        }
                    }
                    if (m_MainCam.m_CamMoveVelo.magnitude < 0.1f)
                    {
                        ProcessQue();
                    }
                    BattleItemBag bi = GamePlay.data.Player.ItemBag;

                    // Wins and losses are decided only after pending end-of-turn work has run.
                    if (FindIdCharAlive(true) == -1 && !m_bProcessStatAfterTurn)
                    {
                        m_nState = 199;
                        m_BossBar.Hide();
					
                        Time.timeScale = 1;
                        m_fTime = 0;

                        ShowTargetCursor(false);
                        m_CursorCircle.SetActive(false);
                        m_QueList.Show(false);
                        m_SkillButton.Hide();
                        for (int i = 0; i < m_gPlayer.Length; i++)
                        {
                            // HP snapshot for the next wave's HeroLoadDone.
                            m_nHeroHp[i] = m_gPlayer[i].chStat.HP;
                        }

                        StorySystem.SendGameMessage("kill all enemy");
                    }
                    else if (FindIdCharAlive(false) == -1 && !m_bProcessStatAfterTurn)
                    {
                        // Arena losses are final. Story losses are final only without an auto
                        // phoenix in the bag; otherwise play carries on and ProcessStatAfterTurn
                        // schedules the revive.
                        bool bFail = false;
                        m_btGiveUp.gameObject.SetActive(false);
                        if (m_bArenaBattle)
                        {
                            bFail = true;
                        }
                        else
                        {
                            if (!bi.IsHaveAutoPhoenix())
                            {
                                bFail = true;
                            }
                        }
                        if (bFail)
                        {

                            Time.timeScale = 1;
                            ShowTargetCursor(false);
                            m_CursorCircle.SetActive(false);
                            m_QueList.Show(false);
                            m_SkillButton.Hide();
                            m_MainCam.ResetCam();

                            m_nState = 4;
                            SceneManage.PlayBGMusic("defeatjingle_final", false);
                            if (!m_bArenaBattle)
                            {
                                Invoke("ShowResultFail", 3f);
                            }
                            else
                            {
                                Invoke("ShowResultArenaFail", 3f);
                                ResetActionTimer();
                                m_nState = 7;
                                m_nSubState = 0;
                            }
                        }
                    }
                    else
                    {
                        ProcessHeroEnemyGameMessage();
					
                        // Turns advance only while story scripts allow battle; otherwise the
                        // target arrows are hidden.
                        if (StoryRuntime.Get().IsCanDoBattle())
                        {
                            if (m_nPlayerTurn == 0)
                            {
                                ProcessHero();
                            }
                            else if (m_nPlayerTurn == 1)
                            {
                                ProcessEnemy();
                            }
                            else if (m_nPlayerTurn == 2)
                            {
                                ProcessItemState();
                            }
                        }
                        else
                        {
                            ShowTargetCursor(false);
                        }
                    }
                    // Per-unit taps and the click flag are cleared after every tick, so a tap
                    // counts only on the tick it arrives.
                    ClearUnitInput();
                }
            }
		}
		else if (m_nState == 3)
		{
            m_fTime += Time.deltaTime;
            // Waits 0.5 s or a tap, then also needs idle heroes and no coin drops left before
            // moving on.
            if (Input.GetMouseButtonDown(0) || m_fTime > 0.5f)
			{
                if (IsAllHeroActionEnd() && NoCoinDropNow())
                {
                    for (int i = 0; i < m_gPlayer.Length; i++)
                    {
                        m_gPlayer[i].MovetoNextStage();
                    }

                    // Underworld progress is reported with difficulty 1 instead of m_nCurrentDiff.
                    if (!m_bBattleUnderWorld)
                    {
                        SendAnalytic.SendStoryProgress("story", 1, GetStar(), m_nCurrentDiff);
                    }
                    else
                    {
                        SendAnalytic.SendStoryProgress("underworld", 1, GetStar(), 1);
                    }

                    // check if has cinematic after step
                    if (m_CurrentStage.GetCurrentWave().BossCinematic.Equals(string.Empty))
                    {
                        // Without a boss cinematic, the next wave fades in here; with one, the
                        // cinematic scene runs and then loads SceneBattle again.
                        m_fFadeBlack = 0;
                        m_nState = 200;
                    }
                    else
                    {
                        SceneCinematic.m_strCinematicName = m_CurrentStage.GetCurrentWave().BossCinematic;
                        SceneCinematic.m_strNextScene = "SceneBattle";
                        SceneManage.SetNextSceneNameFade("SceneCinematic", true, false);
                    }
                }
			}
		}
        else if (m_nState == 200)
        {
            // Fades at 3 units per second, reaching full black after about a third of a second.
            // InitialBattle then sets state 999 at once, replacing 201.
            m_fFadeBlack += Time.deltaTime * 3;
            if (m_fFadeBlack > 1)
            {
                m_fFadeBlack = 1;
                m_nState = 201;
                this.InitialBattle();
            }
        }
		else if (m_nState == 4)
		{
            // The defeat loop starts after the defeat jingle ends; m_nSoundState 1 is set by
            // ShowResultFail.
            if (m_nSoundState == 1 && !SceneManage.IsMusicPlay())
            {
                SceneManage.PlayBGMusic("defeatloop_final", true);
                m_nSoundState = 2;
            }
            // Result buttons are read only while no server call is in progress.
            if (m_resultUI != null && !CallService.Use(this).IsLoading())
            {
                if (m_resultUI.IsRevive())
                {
                    // A revive needs diamonds. The server call's callback, CBBattleRevive, resumes
                    // the battle; without diamonds, the purchase dialog is offered instead.
                    if (GamePlay.data.Player.Diamond > 0)
                    {
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
					
                        CallService.Use(this).BattleRevive(CBBattleRevive, m_CurrentStage.MapID, GetItemUse());
                    }
                    else
                    {
                        GameUtil.ShowMessageBox(
                            GameUtil.TEXT("not_enought_diamond_header"),
                            GameUtil.TEXT("not_enought_diamond"), delegate()
                        {
                            Purchase.ShowPurchaseDiamond();
                        }
                        , "UI_12");
                    }
                }
                // Declining the revive reports the battle with star "0". m_nExitType stays -1, so
                // CBPassMapNoRevive treats it as a defeat.
                if (m_resultUI.IsNoRevive())
                {
                    m_strWaveId = string.Empty + GamePlay.data.CurrentWaveId;
                    if (GamePlay.data.CurrentWaveId == 0)
                    {
                        m_strWaveId = string.Empty;
                    }
                    CallService.Use(this).UpdatePassMap(CBPassMapNoRevive, GetFriendData(), m_CurrentStage.MapID,
                                                            m_strWaveId,
                                                            m_nCurrentDiff,
                                                            "0",
                                                            GamePlay.GetCurrentTeam().strCode,
                                                            GetCharAlive(),
                                                            GetCharDead(),
                                                            GetItemUse(),
                                                            string.Empty);
                }
            }
		}
		else if (m_nState == 5)
		{
            // Once the victory UI is done, the HP snapshot is dropped and the clear is reported
            // with the star count and the number of waves as the wave id.
            if (m_resultUI != null && m_resultUI.IsNextState())
            {
                m_nHeroHp = null;

                if (!CallService.Use(this).IsLoading())
                {
                    string strStar = string.Empty + GetStar();
                    string strSwitch = string.Empty;
                    // A story switch script runs first, so the switch state sent to the server
                    // includes its effect.
                    if (s_saveStoryWhenPassmap != null)
                    {
                        s_saveStoryWhenPassmap.DoScript();
                        strSwitch = GamePlay.data.Player.SaveGameSwitch();
                        s_saveStoryWhenPassmap = null;
                    }

                    m_strWaveId = string.Empty + m_CurrentStage.GetNumWave();
                    CallService.Use(this).UpdatePassMap(CBPassMap,
                            GetFriendData(), m_CurrentStage.MapID,
                                                    m_strWaveId,
                                                    m_nCurrentDiff,
                                                    strStar,
                                                    GamePlay.GetCurrentTeam().strCode,
                                                    GetCharAlive(),
                                                    GetCharDead(),
                                                    GetItemUse(),
                                                    strSwitch);
                }
            }
            if (m_nSoundState == 1 && !SceneManage.IsMusicPlay())
            {
                SceneManage.PlayBGMusic("victoryloop_final", true);
                m_nSoundState = 2;
            }
		}
        else if (m_nState == 6 || m_nState == 7)
        {
            // While waiting for the arena player to confirm, the give-up dialog is removed and the
            // loop music starts after the jingle. FinishArena sets substate 1, which stops this
            // branch.
            if (m_nSubState == 0)
            {
                if (m_gdGiveUpBox != null)
                {
                    GameObject.Destroy(m_gdGiveUpBox.gameObject);
                }
                if (m_nSoundState == 1 && !SceneManage.IsMusicPlay())
                {
                    if (m_nState == 6)
                    {
                        SceneManage.PlayBGMusic("victoryloop_final", true);
                    }
                    else
                    {
                        SceneManage.PlayBGMusic("defeatloop_final", true);
                    }
                    m_nSoundState = 2;
                }
            }
        }
        else if (m_nState == 99)
        {
            // Boss entry: other characters fade out and the boss plays its entry camera. Once the
            // boss is idle again, play resumes in state 2 with the queue and the boss bar shown.
            if (m_nSubState == 0)
            {
                ShowTargetCursor(false);
                m_gEnemy[m_CurrentStage.BossId].ForceFadeOtherOut();
                m_gEnemy[m_CurrentStage.BossId].UseCinematicCameraEntry();
                m_QueList.Show(false);
                m_nSubState = 1;
            }
            else if (m_nSubState == 1)
            {
                if (m_gEnemy[m_CurrentStage.BossId].m_nState == GameCharacter.STATE_IDLE)
                {
                    m_nSubState = 2;
                }
            }
            else if (m_nSubState == 2)
            {
                m_nState = 2;
                m_nSubState = 0;
                ProcessCursor();
                ShowTargetCursor(true);
                m_QueList.gameObject.SetActive(true);
                m_QueList.UpdateQue();
                m_BossBar.Show(m_gEnemy[m_CurrentStage.BossId]);
                CheckPlayerTurn();
            }
        }
        else if (m_nState == 199)
        {
            m_fTime += Time.deltaTime;
            // Waits 0.1 s, and for story waits and talks to finish, before deciding what follows a
            // cleared wave.
            if (m_fTime > 0.1f && !StoryRuntime.Get().IsWaitTime() && !StoryRuntime.Get().IsTalking())
            {
                if (!m_bArenaBattle)
                {
                    // NextWave reports whether another wave is left; if so, state 3 starts the
                    // move to it.
                    if (m_CurrentStage.NextWave())
                    {
                        m_nState = 3;
                        m_fTime = 0;

                        m_fFadeBlack = 0;
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                    }
                    else
                    {
                        if (m_bSkipVictory)
                        {
                            Invoke("SkipVictory", 2.50f);
                            m_nState = 100;
                        }
                        else if (s_bShowVictory)
                        {
                            m_MainCam.ResetCam();
                            Invoke("ShowResultWin", 1f);

                            // Living heroes are healed of status effects and set idle for the
                            // result screen.
                            for (int i = 0; i < m_gPlayer.Length; i++)
                            {
                                if (m_gPlayer[i].IsAlive())
                                {
                                    m_gPlayer[i].chStat.HealStatus();
                                    m_gPlayer[i].ToIdle(false, 0);
                                }
                            }
                            m_nState = 5;
                        }
                        else
                        {
                            // With no victory screen, the cache is marked for clearing, the HP
                            // snapshot is dropped, and the battle parks in state 100.
                            m_bClearCache = true;
                            m_nState = 100;
                            m_nHeroHp = null;
                        }
                    }
                }
                else
                {
                    // Arena win: the popup appears after 2.5 s, and its OK button calls
                    // FinishArena.
                    m_MainCam.ResetCam();
                    Invoke("ShowResultArenaWin", 2.50f);
                    ResetActionTimer();

                    for (int i = 0; i < m_gPlayer.Length; i++)
                    {
                        if (m_gPlayer[i].IsAlive())
                        {
                            m_gPlayer[i].chStat.HealStatus();
                            m_gPlayer[i].ToIdle(false, 0);
                        }
                    }
                    m_nState = 6;
                    m_nSubState = 0;
                }
            }
        }
		if (m_nState > 0)
		{
            if (IsAllHeroActionEnd())
            {
                m_nCharCloseUpId = -1;
            }
		}

        // The story runtime advances on every frame that passes the early returns, whatever the
        // state.
        StoryRuntime.Get().Update();
	}

    /// <summary>
    /// The star count depends on whether every hero, friend included, is alive; that flag is passed
    /// to StarCalculate.
    /// </summary>
    int GetStar()
    {
        bool bAlive = true;
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (!m_gPlayer[i].IsAlive())
            {
                bAlive = false;
            }
        }

        return m_starCal.GetStar(bAlive);
	}

    /// <summary>
    /// Reports the arena result. Substate 1 stops the state 6/7 waiting work. "1" means a win and
    /// is sent only from state 6, together with both teams' alive and dead lists.
    /// </summary>
    void FinishArena()
    {
        m_nSubState = 1;
        m_bClearCache = true;
        m_nHeroHp = null;
        LitJson.JsonData FreindArena = GetArenaTeamJSON(0);
        LitJson.JsonData EnmArena = GetArenaTeamJSON(1);
        string strWin = "0";
        string strLog = "rival win";
        if (m_nState == 6)
        {
            strLog = "player win";
            strWin = "1";
        }

        string strRivalId = GamePlay.m_jsRival["pid"].ToString();

        SendAnalytic.SendArenaBattleProgress(GamePlay.data.Player.PLAYERID,strRivalId, strLog);

        CallService.Use(this).ArenaEndBattle(CBEndArena, strWin, string.Empty+s_ArenaBattleMode,FreindArena, EnmArena, s_strArenaLogId);
    }

    /// <summary>
    /// Coins still on the field keep the wave transition waiting.
    /// </summary>
    bool NoCoinDropNow()
    {
        return GameObject.FindGameObjectsWithTag("coin_drop").Length == 0;
    }
    /// <summary>
    /// Switches from the arena intro camera to the default one; does nothing when there is no intro
    /// camera.
    /// </summary>
    public void CutToDefaultCamera()
    {
        if (m_arenaStartCam != null)
        {
            Destroy(m_arenaStartCam);
            m_defaultCamera.SetActive(true);
        }
    }

    private void CheckInteruptBattle()
    {
        if (s_bEndBattle)
        {
            s_bEndBattle = false;
            m_nState = 105;
            m_nHeroHp = null;
            m_bClearCache = true;
            if (!s_strFromScene.Equals(string.Empty))
            {
                SceneManage.SetNextSceneNameFade(s_strFromScene, true, false);
            }
            else
            {
                SceneManage.SetNextSceneNameFade("SceneAreaMap", true, false);
            }
        }
    }

    /// <summary>
    /// Called 2.5 s after a skipped victory: drops the HP snapshot, marks the cache for clearing,
    /// and fades back to the origin scene or SceneAreaMap.
    /// </summary>
    private void SkipVictory()
    {
        m_nHeroHp = null;
        m_bClearCache = true;

        if (!s_strFromScene.Equals(string.Empty))
        {
            SceneManage.SetNextSceneNameFade(s_strFromScene, true, false);
        }
        else
        {
            SceneManage.SetNextSceneNameFade("SceneAreaMap", true, false);
        }
    }

    /// <summary>
    /// Destroys the persisted hero objects, nulls the static array so the next battle creates them
    /// again, and unloads all asset bundles with false.
    /// </summary>
    private void ClearModelCache()
    {
        if(m_gPlayer!=null)
        {
            for (int i = 0; i < m_gPlayer.Length; i++)
            {
                if (m_gPlayer[i] != null)
                {
                    Destroy(m_gPlayer[i].gameObject);
                }
            }
            m_gPlayer = null;
        }

        ABLoader.UnloadAll(false);
        m_bClearCache = false;
    }

    /// <summary>
    /// Builds {players_id, alive, die} for one side: 0 means the player's heroes including any
    /// friend, and any other value means the rival team.
    /// </summary>
    private LitJson.JsonData GetArenaTeamJSON(int nTeam)
    {
        LitJson.JsonData jsRet = new LitJson.JsonData();
        LitJson.JsonData jsCharAlive = new LitJson.JsonData();
        LitJson.JsonData jsCharDead = new LitJson.JsonData();

        jsCharAlive.SetJsonType(LitJson.JsonType.Array);
        jsCharDead.SetJsonType(LitJson.JsonType.Array);

        if (nTeam == 0)
        {
            for (int i = 0; i < m_gPlayer.Length; i++)
            {
                if (m_gPlayer[i] != null)
                {
                    string strCharID = m_gPlayer[i].m_CharacterSlotUse.CharID;
                    if (m_gPlayer[i].IsAlive())
                    {
                        jsCharAlive.Add(strCharID);
                    }
                    else
                    {
                        jsCharDead.Add(strCharID);
                    }
                }
            }
            jsRet["players_id"] = GamePlay.data.Player.PLAYERID;
        }
        else
        {
            for (int i = 0; i < m_gEnemy.Length; i++)
            {
                if (m_gEnemy[i] != null)
                {
                    string strCharID = m_gEnemy[i].m_CharacterSlotUse.CharID;
                    if (m_gEnemy[i].IsAlive())
                    {
                        jsCharAlive.Add(strCharID);
                    }
                    else
                    {
                        jsCharDead.Add(strCharID);
                    }
                }
            }
            jsRet["players_id"] = GamePlay.RivalID();
        }
        jsRet["alive"] = jsCharAlive;
        jsRet["die"] = jsCharDead;
        return jsRet;
    }

    /// <summary>
    /// Handles the victory pass-map response; only status "1" continues. The save is updated and
    /// the dropped items are stored for SceneItemDrop, then either the friend invite popup opens
    /// (state 10) or play moves to the item drop.
    /// </summary>
    private void CBPassMap(bool access, string result)
	{
		if (access)
		{
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData jsRecv = LitJson.JsonMapper.ToObject(reader);
			if (jsRecv["status"].ToString() == "1")
			{
				LitJson.JsonData jsResult = jsRecv["data"];
				GamePlay.data.UpdateGameSave(jsResult,true);
                SceneItemDrop.jsItmDrop = jsResult["item_drop"];
                SceneItemDrop.m_bBattleUnderWorld = m_bBattleUnderWorld;

                Destroy(m_resultUI.gameObject);
                if (ShowInviteFriend())
                {
                    m_nState = 10;
                }
                else
                {
                    GotoItemDrop();
                }
			}
		}
	}

    /// <summary>
    /// Chooses the next scene after a win: a pending cinematic first, then SceneItemDrop when items
    /// dropped, otherwise the origin scene.
    /// </summary>
    private void GotoItemDrop()
    {
        m_bClearCache = true;
        StorySystem.SendGameMessage("battle_end");
        StorySystem.SendGameMessage("battle_end_map" + m_CurrentStage.MapID);
        SendAnalytic.SendStoryProgress("story", 1, GetStar(), m_nCurrentDiff);
        StoryRuntime.Get().Update();
        if (s_CinematicScript != null)
        {
            s_CinematicScript.PlayCinematic();
        }
        else if (SceneItemDrop.jsItmDrop!=null && SceneItemDrop.jsItmDrop.Count > 0)
        {
            SceneManage.SetNextSceneNameFade("SceneItemDrop", true, false);
        }
        else
        {
            SceneManage.SetNextSceneNameFade(s_strFromScene, true, false);
        }
    }

    /// <summary>
    /// Handles the pass-map response for defeats and option exits. Only defeats (exit type -1) go
    /// to analytics, with -100 stars. The HP snapshot and wave id are reset whatever the response;
    /// on status "1" the save is updated and the next scene is chosen by exit type.
    /// </summary>
    private void CBPassMapNoRevive(bool access, string result)
	{
        if (m_nExitType == -1)
        {
            if (!m_bBattleUnderWorld)
            {
                SendAnalytic.SendStoryProgress("story", 2, -100, m_nCurrentDiff);
            }
            else
            {
                SendAnalytic.SendStoryProgress("underworld", 2, -100, m_nCurrentDiff);
            }
        }        
        
        m_nHeroHp = null;
        GamePlay.data.CurrentWaveId = 0;
		m_bClearCache = true;
		if (access)
		{
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData jsRecv = LitJson.JsonMapper.ToObject(reader);
			if (jsRecv["status"].ToString() == "1")
			{
				LitJson.JsonData jsResult = jsRecv["data"];
				GamePlay.data.UpdateGameSave(jsResult,true);
                m_bClearCache = true;
                StoryRuntime.Get().SetSubStoryToMark();
                if (m_nExitType == 0)
                {
                    StorySystem.SendGameMessage("battle_end_exit");
                    SceneManage.SetNextSceneNameFade("ScenePrepareS", true, false);
                }
                else if (m_nExitType == 1)
                {
                    StorySystem.SendGameMessage("battle_end_exit");
                    if (!s_strFromScene.Equals(string.Empty))
                    {
                        SceneManage.SetNextSceneNameFade(s_strFromScene, true, false);
                    }
                    else
                    {
                        SceneManage.SetNextSceneNameFade("SceneAreaMap", true, false);
                    }
                }
                else
                {
                    StorySystem.SendGameMessage("battle_end_fail");
                    if (!s_strFromScene.Equals(string.Empty))
                    {
                        SceneManage.SetNextSceneNameFade(s_strFromScene, true, false);
                    }
                    else
                    {
                        SceneManage.SetNextSceneNameFade("SceneAreaMap", true, false);
                    }
                }
			}
            else
            {
                StoryRuntime.Get().SetSubStoryToMark();
            }
        }
        else
        {
            StoryRuntime.Get().SetSubStoryToMark();
        }
    }

    private void CBEndArena(bool access, string result)
	{
        // The arena mode and log id are cleared once the server confirms the result, so they do
        // not carry over to the next match.
		if (access)
		{
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData jsRecv = LitJson.JsonMapper.ToObject(reader);
			if (jsRecv["status"].ToString() == "1")
			{
                s_ArenaBattleMode = 0;
                s_strArenaLogId = string.Empty;
				LitJson.JsonData jsResult = jsRecv["data"];
				GamePlay.data.UpdateGameSave(jsResult,true);
                // Restores the auto mode saved when the arena fight started, then releases models,
                // effects and sounds before returning to SceneArena.
                GamePlay.s_bAutomode = m_bArenaAutoModeBackUp;
                StorySystem.SendGameMessage("arena_end");
                if (m_bClearCache)
                {
                    ClearModelCache();
                }
                GameCharacter.ClearEffectPool();
                SceneManage.ClearAllSound();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                SceneManage.SetNextSceneNameFade("SceneArena", true, false);
			}
            else
            {
                // A rejected or failed report shows an error whose OK button sends the result
                // again through FinishArena.
                GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), "access to serv. fail", delegate() { FinishArena(); }, "UI_12");
            }
		}
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), "access to serv. fail", delegate() { FinishArena(); }, "UI_12");
        }
	}

    /// <summary>
    /// Static arena countdown state. StartCountDownActionTimer sets s_bStartCountDown and the UTC
    /// deadline s_tsActionTime; ResetActionTimer and forceAuto clear both flags; ProcessHero calls
    /// forceAuto when s_bCountDownend is set.
    /// </summary>
    public static bool s_bCountDownend = false;
    public static bool s_bStartCountDown = false;
    public static DateTime s_tsActionTime = System.TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
        
    /// <summary>
    /// Lets other code make the next battle start fresh: models are released on destroy and the HP
    /// snapshot is dropped.
    /// </summary>
    public static void ClearStatic()
    {
        m_bClearCache = true;
        m_nHeroHp = null;
        s_bCountDownend = false;
    }

    /// <summary>
    /// Static flag read by OnDestroy and CBEndArena; when true, the persisted hero models and the
    /// bundles are released through ClearModelCache.
    /// </summary>
    static bool m_bClearCache = false;

    public static float m_fBonusExp = 0f;
    public static float m_fBonusMoney = 0f;
    /// <summary>
    /// Per-enemy immortal values, copied into each enemy's stats on every state-2 tick; OnDestroy
    /// zeroes all five.
    /// </summary>
    public static int[] m_enemyImortal = new int[5] { 0, 0, 0, 0, 0 };
    /// <summary>
    /// When set, GotoItemDrop plays this cinematic instead of loading the next scene; OnDestroy
    /// clears it.
    /// </summary>
    internal static Cinematic s_CinematicScript = null;

    /// <summary>
    /// Scene teardown: static scene links are cleared, models are released only if an exit path
    /// asked for it, and effects, sounds and garbage are cleaned up.
    /// </summary>
    void OnDestroy()
    {
        s_CinematicScript = null;
        s_saveStoryWhenPassmap = null;
        for (int i = 0; i < m_enemyImortal.Length; i++)
        {
            m_enemyImortal[i] = 0;
        }
        if (m_bClearCache)
        {
            ClearModelCache();
        }
        GameCharacter.ClearEffectPool();
        
        SceneManage.ClearAllSound();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }

    /// <summary>
    /// Handles the diamond revive response. On status "1", every hero is revived at its battle spot
    /// with guild buffs reapplied and the music restarts. The queue is rebuilt with
    /// ResetQueue(true), and state 2 resumes after a 2 s delay.
    /// </summary>
    void CBBattleRevive(bool access, string result)
	{
        if (access)
        {
            LitJson.JsonReader reader = new LitJson.JsonReader(result);
            LitJson.JsonData jsRecv = LitJson.JsonMapper.ToObject(reader);
            if (jsRecv["status"].ToString() == "1")
            {
                LitJson.JsonData jsResult = jsRecv["data"];
                GamePlay.data.UpdateGameSave(jsResult, true);
                for (int i = 0; i < m_gPlayer.Length; i++)
                {
                    m_gPlayer[i].ShowEffect("Effect_Pheonix");
                    m_gPlayer[i].Revive(true, false);
                    m_gPlayer[i].transform.position = m_gPlayer[i].m_vStartPos;
                    if (m_guildBuffPlayer != null)
                    {
                        m_gPlayer[i].AddGuildBuff(m_guildBuffPlayer);
                    }
                }

                if (m_CurrentStage.GetCurrentWave().MUSIC != string.Empty)
                {
                    SceneManage.PlayBGMusic(m_CurrentStage.GetCurrentWave().MUSIC, true);
                }
                else
                {
                    if (m_CurrentStage.IsHaveBoss())
                    {
                        SceneManage.PlayBGMusic("battleboss_final", true);
                    }
                    else
                    {
                        SceneManage.PlayBGMusic("battle_final", true);
                    }
                }
                SendAnalytic.SendRevive();
                TipToBeStronger.CloseTip();

                m_QueList.ResetQueue(true);
                m_SkillButton.Hide();
                m_MainCam.ResetCam();
                Time.timeScale = GamePlay.data.GameSpeed;
                m_nState = 2;
                m_fGameDelay = 2.0f;
                CheckPlayerTurn();
                ProcessCursor();

                // Enemy target arrows appear only when the new turn is a hero's.
                ShowTargetCursor(m_nPlayerTurn == 0);
                m_QueList.Show(true);

                Destroy(m_resultUI.gameObject);
            }
            else
            {
                // A rejected revive shows the server's message and offers a diamond purchase.
                GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"),
                    jsRecv["friendly_msg_en"].ToString(), delegate()
                {
                    Purchase.ShowPurchaseDiamond();
                }
                , "UI_12");
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), "access to serv. fail", null, "UI_12");
        }
    }

    /// <summary>
    /// Only a friend who is not already on the friend list triggers the invite popup, whose end
    /// callback continues to GotoItemDrop. Returns whether the popup was shown.
    /// </summary>
    bool ShowInviteFriend()
    {
        if (m_nFriend > -1 && !GamePlay.m_jsFriendUse.m_bIsfriendAlready)
        {
            GameObject goInvite = (GameObject)GameObject.Instantiate(Resources.Load("Battle_UI/invite_friend_after_battle"), Vector3.zero, Quaternion.identity);
            InviteFriendAfterBattle ifab = goInvite.GetComponent<InviteFriendAfterBattle>();
            ifab.InitData(GamePlay.m_jsFriendUse);
            ifab.m_acOnEnd = GotoItemDrop;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Underworld battles use their own result prefab. m_nSoundState 1 lets state 5 start the
    /// victory loop once the jingle ends.
    /// </summary>
    void ShowResultWin()
    {
        string strUIRsult = "Battle_UI/resultUI";
        if (m_bBattleUnderWorld)
        {
            strUIRsult = "Battle_UI/resultUI_underworld";
        }
        SceneManage.PlayBGMusic("victory_final", false);
        GameObject goResulUI = (GameObject)GameObject.Instantiate(Resources.Load(strUIRsult), Vector3.zero, Quaternion.identity);

        m_resultUI = goResulUI.GetComponent<ResultUI>();
        m_resultUI.m_CharUse = m_gPlayer;
        int nStar = GetStar();
        m_resultUI.PlayVictory(m_CurrentStage.GetPlayerExp(m_nCurrentDiff), m_CurrentStage.GetExp(m_nCurrentDiff, m_bBattleUnderWorld), nStar, m_CurrentStage.GetMoneyDrop(m_nCurrentDiff));
        m_fTime = 0;
        m_nSoundState = 1;
        PackageOffer.Obj.SetTypeOffer(-1);
    }
    void ShowResultFail()
    {
        GameObject goResulUI = null;
        // Stages that allow a revive get the result screen with a revive option.
        if (m_CurrentStage.IsCanRevive())
        {
            goResulUI = (GameObject)GameObject.Instantiate(Resources.Load("Battle_UI/resultUI_fail"), Vector3.zero, Quaternion.identity);
        }
        else
        {
            goResulUI = (GameObject)GameObject.Instantiate(Resources.Load("Battle_UI/resultUI_fail_norevive"), Vector3.zero, Quaternion.identity);
        }
        m_resultUI = goResulUI.GetComponent<ResultUI>();
        m_resultUI.m_CharUse = m_gPlayer;
        m_resultUI.PlayDeafeat();
        m_fTime = 0;
        m_nSoundState = 1;
        PackageOffer.Obj.SetTypeOffer(1);
        TipToBeStronger.ShowTip();
    }
    void ShowResultArenaWin()
    {
        SceneManage.PlayBGMusic("victory_final", false);
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/popUp/popUp_arena_victory"), Vector3.zero, Quaternion.identity);
        ArenaVictoryDLG arenaResult = go.GetComponent<ArenaVictoryDLG>();
        arenaResult.strUICam = "UI_Camera_2";
        arenaResult.m_acOKCallBack = FinishArena;
        m_fTime = 0;
        m_nSoundState = 1;
        // Moves the popup 4 units toward negative z.
        go.transform.Translate(new Vector3(0, 0, -4));
    }
    void ShowResultArenaFail()
    {
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/popUp/popUp_arena_defeat"), Vector3.zero, Quaternion.identity);
        ArenaVictoryDLG arenaResult = go.GetComponent<ArenaVictoryDLG>();
        arenaResult.m_acOKCallBack = FinishArena;
        m_fTime = 0;
        m_nSoundState = 1;
        go.transform.Translate(new Vector3(0, 0, -4));
        PackageOffer.Obj.SetTypeOffer(1);
    }
	
    /// <summary>
    /// Keeps m_nCurrentTarget on a living enemy. An index past the end falls back to 0, and a dead
    /// target or -1 is replaced by FindIdCharAlive, which picks at random in auto mode and the
    /// lowest index otherwise. A result of -1 means no enemy is alive.
    /// </summary>
    void ProcessCursor()
    {
        if (m_nCurrentTarget > -1)
        {
            if (m_nCurrentTarget > m_gEnemy.Length - 1)
            {
                m_nCurrentTarget = 0;
            }
            
            if (!m_gEnemy[m_nCurrentTarget].IsAlive())
            {
                m_nCurrentTarget = FindIdCharAlive(true);
                ShowCurrentTargetBar();
            }
        }
        else if (m_nCurrentTarget == -1)
        {
            m_nCurrentTarget = FindIdCharAlive(true);
            ShowCurrentTargetBar();
        }
    }
	
    /// <summary>
    /// Hides every arrow, then, when enabled, shows one over each living enemy with its element
    /// advantage against the current attacker, so m_nCurentAttacker must be a hero index.
    /// </summary>
    internal void ShowTargetCursor(bool bEnable, bool bForceNormal = false)
    {
        for (int i = 0; i < m_ArrowCursor.Length; i++)
        {
            m_ArrowCursor[i].SetActive(false);
        }
        if (bEnable)
        {
            for (int i = 0; i < m_gEnemy.Length; i++)
            {
                if (m_gEnemy[i] == null)
                {
                    continue;
                }
                if (m_gEnemy[i].IsAlive())
                {
                    Vector3 v = m_gEnemy[i].transform.position;
                    v.y += m_gEnemy[i].m_HpBaroffset;
                    m_ArrowCursor[i].transform.position = v;
                    m_ArrowCursor[i].SetActive(true);
                    m_ArrowCursor[i].GetComponent<ArrowCursor>().SetAdventage(m_gPlayer[m_nCurentAttacker], m_gEnemy[i]);
                }
                else
                {
                    m_ArrowCursor[i].SetActive(false);
                }
            }
        }
    }

    private void ClearUnitInput()
    {
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            m_gPlayer[i].m_bMouseDown = false;
        }
        for (int i = 0; i < m_gEnemy.Length; i++)
        {
            m_gEnemy[i].m_bMouseDown = false;
        }
        m_bAttackByClick = false;
    }

    /// <summary>
    /// Ends an item turn: the queue head is consumed with 0 turns, the next actor is found, and the
    /// camera goes back. The enemies hidden for targeting and the ghosts of dead heroes are
    /// restored.
    /// </summary>
    private void OnItemDone()
    {
        m_nItemState = 3;
        m_QueList.UseCurrentQueue(0, 0);
        CheckPlayerTurn();
        m_MainCam.ChangeCamUse(m_nCurcamBeforeItem, false);
        ShowHpBar();
        for (int i = 0; i < m_gEnemy.Length; i++)
        {
            if (m_gEnemy[i].IsAlive())
            {
                m_gEnemy[i].gameObject.SetActive(true);
                m_gEnemy[i].FadeIn();
                m_gEnemy[i].m_collider.enabled = true;
            }
        }
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (!m_gPlayer[i].IsAlive())
            {
                m_gPlayer[i].m_bModelOnly = false;
                m_gPlayer[i].gameObject.SetActive(false);
            }
        }
        HideArrowHero();
        m_ItemButtom.Hide();
    }

    /// <summary>
    /// Cancelling an item chosen from a hero's menu goes back to that menu with slot 0 selected,
    /// and the queue head is not consumed. On a queue item turn it ends the turn like OnItemDone.
    /// </summary>
    private void OnItemCancel()
    {
        if (m_nCurentAttacker == 100)
        {
            OnItemDone();
            return;
        }
        m_nItemState = 3;
        // Restores enemies and hides dead-hero ghosts as OnItemDone does, then shows the skill
        // menu, the cursor circle on the current hero and the arrows for slot 0.
        int nNumBurst = m_QueList.GetNumBurst();
		m_nSkillSlotChoose = 0;
        m_nPlayerTurn = 0;
        m_SkillButton.Show(nNumBurst);
		m_SkillButton.ShowSelect(m_nSkillSlotChoose);
        for (int i = 0; i < m_gEnemy.Length; i++)
        {
            if (m_gEnemy[i].IsAlive())
            {
                m_gEnemy[i].gameObject.SetActive(true);
                m_gEnemy[i].FadeIn();
                m_gEnemy[i].m_collider.enabled = true;
            }
        }
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (!m_gPlayer[i].IsAlive())
            {
                m_gPlayer[i].m_bModelOnly = false;
                m_gPlayer[i].gameObject.SetActive(false);
            }
        }
        HideArrowHero();
        m_ItemButtom.Hide();
        ProcessShowArrowBySkill();
        m_CursorCircle.transform.position = m_gPlayer[m_nCurentAttacker].transform.position;
        m_CursorCircle.transform.Translate(0, 0.1f, 0);
        m_CursorCircle.SetActive(true);
        m_CursorCircle.GetComponent<Animator>().Play("CursorCircle");

        m_MainCam.ChangeCamUse(m_nCurcamBeforeItem, false);
    }

    /// <summary>
    /// Prepares targeting for an ally or self item. A resurrect item marks each dead hero with an
    /// arrow and shows its model faded to 0.3 alpha; other effects mark living heroes. Unless the
    /// effect is auto resurrect, item state moves to 2 and the enemies are hidden so heroes can be
    /// tapped.
    /// </summary>
    private void OnItemSelected(ItemSlot itm)
    {
        if (itm == null)
        {
            return;
        }
        if (itm.Target == "ally" || itm.Target == "self")
        {
            bool bDead = true;
            bool bNeedNormalCam = false;
            if (itm.ITEM.Skill(0) != null)
            {
                SkillEffect se = itm.ITEM.Skill(0).GetSkillEffect(0);
                if (se != null)
                {
                    if (se.IsSP_1Value("resurrect"))
                    {
                        for (int i = 0; i < m_gPlayer.Length; i++)
                        {
                            if (!m_gPlayer[i].IsAlive())
                            {
                                Vector3 v = m_gPlayer[i].transform.position;
                                v.y += m_gPlayer[i].m_HpBaroffset;
                                m_ArrowCursorItem[i].transform.position = v;
                                m_ArrowCursorItem[i].SetActive(true);
                                m_ArrowCursorItem[i].GetComponent<MenuButton>().m_bEnable = true;
                                m_gPlayer[i].m_bModelOnly = true;
                                m_gPlayer[i].gameObject.SetActive(true);
                                m_gPlayer[i].PlayAnimate("Bad");
                                m_gPlayer[i].ChangeColor(new Color(1.0f, 1.0f, 1.0f, 0.3f));
                            }
                            else
                            {
                                m_ArrowCursorItem[i].SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        bNeedNormalCam = true;
                    }

                    if (se.IsSP_1Value("auto resurrect"))
                    {
                        bDead = false;
                    }
                }
                else
                {
                    bNeedNormalCam = true;
                }
            }

            if (bNeedNormalCam)
            {
                for (int i = 0; i < m_gPlayer.Length; i++)
                {
                    if (m_gPlayer[i].IsAlive())
                    {
                        Vector3 v = m_gPlayer[i].transform.position;
                        v.y += m_gPlayer[i].m_HpBaroffset;
                        m_ArrowCursorItem[i].transform.position = v;
                        m_ArrowCursorItem[i].SetActive(true);
                        m_ArrowCursorItem[i].GetComponent<MenuButton>().m_bEnable = true;
                    }
                    else
                    {
                        m_gPlayer[i].m_bModelOnly = false;
                        m_gPlayer[i].gameObject.SetActive(false);
                        m_ArrowCursorItem[i].SetActive(false);
                    }
                }
            }

            if (bDead)
            {
                m_nItemState = 2;
                ShowTargetCursor(false);
                m_MainCam.ChangeCamUseItem(true);
                ShowHpBar(false, 2);
                for (int i = 0; i < m_gEnemy.Length; i++)
                {
                    if (m_gEnemy[i].IsAlive())
                    {
                        m_gEnemy[i].gameObject.SetActive(false);
                        m_gEnemy[i].m_collider.enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The callbacks are reassigned on every tick, and in auto mode the item turn ends at once.
    /// </summary>
    private void ProcessItemState()
    {
        m_ItemButtom.m_acOnItemDone = OnItemDone;
        m_ItemButtom.m_acOnItemCancel = OnItemCancel;
        m_ItemButtom.m_acOnItemSel = OnItemSelected;
        m_CursorCircle.SetActive(false);

        if (GamePlay.s_bAutomode)
        {
            OnItemDone();
        }

        if (m_nItemState == 0)
        {
            if (IsCanAttack())
            {
                m_ItemButtom.Show();
                m_nItemState = 1;
                m_SkillName.Hide();
            }
        }
        else if (m_nItemState == 2)
        {
            // Each hero tapped in this tick, or whose arrow is tapped, receives the item, and one
            // use is consumed per target. A resurrect item accepts only arrow taps, and revived
            // heroes get their queue entries back.
            if (m_ItemButtom.CurrentSlotId > -1)
            {
                ItemSlot itm = m_ItemButtom.GetItemSelected();
                if (itm != null)
                {
                    if (itm.Target == "ally" || itm.Target == "self")
                    {
                        bool bNormalTarget = true;
                        if (itm.ITEM.Skill(0) != null)
                        {
                            SkillEffect se = itm.ITEM.Skill(0).GetSkillEffect(0);
                            if (se != null)
                            {
                                if (se.IsSP_1Value("resurrect"))
                                {
                                    bNormalTarget = false;
                                    for (int i = 0; i < m_ArrowCursorItem.Length; i++)
                                    {
                                        if (m_ArrowCursorItem[i].GetComponent<MenuButton>().IsTouch())
                                        {
                                            m_gPlayer[i].m_bModelOnly = false;
                                            m_gPlayer[i].gameObject.SetActive(false);
                                            m_ArrowCursorItem[i].SetActive(false);
                                            m_gPlayer[i].UseItem(itm);
                                            m_ItemButtom.UseItemSelected();
                                            m_ItemButtom.UpdateItem();
                                            m_QueList.UpdateReviveQueue(i, true);
                                        }
                                    }
                                }
                            }
                        }
                        if (bNormalTarget)
                        {
                            for (int i = 0; i < m_gPlayer.Length; i++)
                            {
                                if (m_gPlayer[i].IsTouch() || m_ArrowCursorItem[i].GetComponent<MenuButton>().IsTouch())
                                {
                                    m_gPlayer[i].UseItem(itm);
                                    m_ItemButtom.UseItemSelected();
                                    m_ItemButtom.UpdateItem();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tap-up targeting of enemies; taps below m_fLockPos are ignored. Among all colliders hit by
    /// the ray, the one whose screen centre is nearest the tap wins: hits 40 and 25 pixels away
    /// choose the second. It counts only if it belongs to a living enemy not locked by story
    /// scripts.
    /// </summary>
    void ProcessEnemySelect()
    {
        if (!StoryRuntime.Get().IsTalking() && !m_bShowChatBox)
        {
            if (GameUtil.IsTouchUp())
            {
                Vector2 touch = GameUtil.TouchPos;
                if (touch.y < m_fLockPos)
                {
                    return;
                }

                float fLength = 10000;
                int nSelect = -1;
                int nMin = -1;
                Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit[] hit = Physics.RaycastAll(r);
                if (hit != null)
                {
                    for (int i = 0; i < hit.Length; i++)
                    {
                        Vector3 v = hit[i].collider.bounds.center;
                        Vector2 ptScreen = (Vector2)Camera.main.WorldToScreenPoint(v);
                        Vector2 ptDiff = touch - ptScreen;
                        float fm = ptDiff.magnitude;
                        if (fm < fLength)
                        {
                            fLength = fm;
                            nMin = i;
                        }
                    }
                    if (nMin > -1)
                    {
                        for (int i = 0; i < m_gEnemy.Length; i++)
                        {
                            if (m_gEnemy[i] != null)
                            {
                                if (m_gEnemy[i].IsAlive() && !StoryRuntime.Get().IsLock("enemy " + i))
                                {
                                    if (hit[nMin].collider == m_gEnemy[i].GetComponent<Collider>())
                                    {
                                        nSelect = i;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (nSelect > -1)
                    {
                        SceneManage.PlaySound("button_click");
                        StorySystem.SendGameMessage("enemy "+nSelect);
                        m_nCurrentTarget = nSelect;
                        ShowCurrentTargetBar();
                        ProcessCursor();

                        m_bAttackByClick = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same tap targeting for heroes. With guard or a self skill only the attacker can be picked;
    /// other skills accept any living hero. The tap sets the click flag but does not change
    /// m_nCurrentTarget.
    /// </summary>
    void ProcessHeroSelect()
    {
        if (!StoryRuntime.Get().IsTalking() && !m_bShowChatBox)
        {
            if (GameUtil.IsTouchUp())
            {
                Vector2 touch = GameUtil.TouchPos;
                if (touch.y < m_fLockPos)
                {
                    return;
                }

                float fLength = 10000;
                int nSelect = -1;
                int nMin = -1;
                Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit[] hit = Physics.RaycastAll(r);
                if (hit != null)
                {
                    for (int i = 0; i < hit.Length; i++)
                    {
                        Vector3 v = hit[i].collider.bounds.center;
                        Vector2 ptScreen = (Vector2)Camera.main.WorldToScreenPoint(v);
                        Vector2 ptDiff = touch - ptScreen;
                        float fm = ptDiff.magnitude;
                        if (fm < fLength)
                        {
                            fLength = fm;
                            nMin = i;
                        }
                    }
                    if (nMin > -1)
                    {
                        for (int i = 0; i < m_gPlayer.Length; i++)
                        {
                            if (m_gPlayer[i] != null)
                            {
                                if (m_gPlayer[i].IsAlive() && !StoryRuntime.Get().IsLock("hero "+i))
                                {
                                    if (hit[nMin].collider == m_gPlayer[i].GetComponent<Collider>())
                                    {
                                        nSelect = i;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (nSelect > -1)
                    {
                        if (m_nSkillSlotChoose == 8)
                        {
                            if (nSelect == m_nCurentAttacker)
                            {
                                StorySystem.SendGameMessage("heroes");
                                StorySystem.SendGameMessage("hero "+nSelect);
                                SceneManage.PlaySound("button_click");
                                m_bAttackByClick = true;
                            }
                        }
                        else if (m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].target == GameSkill.TARGET._SELF)
                        {
                            if (nSelect == m_nCurentAttacker)
                            {
                                StorySystem.SendGameMessage("heroes");
                                StorySystem.SendGameMessage("hero "+nSelect);
                                SceneManage.PlaySound("button_click");
                                m_bAttackByClick = true;
                            }
                        }
                        else
                        {
                            StorySystem.SendGameMessage("heroes");
                            StorySystem.SendGameMessage("hero "+nSelect);
                            SceneManage.PlaySound("button_click");
                            m_bAttackByClick = true;
                        }
                        
                    }
                }
            }            
        }
    }

    /// <summary>
    /// Swipe targeting above m_fLockPos. A horizontal drag longer than 120 pixels, scaled from a
    /// 1920-wide screen (80 pixels at 1280), moves the target to the next living enemy in that
    /// direction. Tapping an enemy selects it directly.
    /// </summary>
    void ProcessEnemySelectS()
    {
        if (!StoryRuntime.Get().IsTalking() && !StoryRuntime.Get().IsLock("skill 0"))
        {
            for (int i = 0; i < m_gEnemy.Length; i++)
            {
                if (m_gEnemy[i].IsTouch())
                {
                    if (i != m_nCurrentTarget)
                    {
                        SceneManage.PlaySound("button_click");
                        m_nCurrentTarget = i;
                        ShowCurrentTargetBar();
                        ProcessCursor();

                    }
                }
            }
            if (GameUtil.IsTouchDown())
            {
                Vector3 touch = GameUtil.TouchPos;
                if (touch.y > m_fLockPos)
                {
                    if (!m_bFirstTouch)
                    {
                        m_bFirstTouch = true;
                        m_fOldTouchX = GameUtil.TouchPos.x;
                    }
                    float fDelta = GameUtil.TouchPos.x - m_fOldTouchX;
                    float FT_Swidth = (Screen.width / 1920.0f) * 120.0f;
                    // The leftward search stops at index 0 and keeps the current target if enemy 0
                    // is dead.
                    if (fDelta < -FT_Swidth)
                    {
                        int nSelect = m_nCurrentTarget;
                        do
                        {
                            nSelect--;
                            if (nSelect < 0)
                            {
                                nSelect = 0;
                                if (!m_gEnemy[nSelect].IsAlive())
                                {
                                    nSelect = m_nCurrentTarget;
                                }
                                break;
                            }
                        }
                        while (!m_gEnemy[nSelect].IsAlive());
                        if (m_nCurrentTarget != nSelect)
                        {
                            m_nCurrentTarget = nSelect;
                            SceneManage.PlaySound("button_click");
                            ShowCurrentTargetBar();
                            ProcessCursor();

                        }
                        // The drag origin resets after each move, so a long drag can step through
                        // several enemies.
                        m_fOldTouchX = GameUtil.TouchPos.x;
                    }
                    else if (fDelta > FT_Swidth)
                    {
                        int nSelect = m_nCurrentTarget;
                        do
                        {
                            nSelect++;
                            if (nSelect > m_gEnemy.Length - 1)
                            {
                                nSelect = m_gEnemy.Length - 1;
                                if (!m_gEnemy[nSelect].IsAlive())
                                {
                                    nSelect = m_nCurrentTarget;
                                }
                            }
                        }
                        while (!m_gEnemy[nSelect].IsAlive());
                        if (m_nCurrentTarget != nSelect)
                        {
                            m_nCurrentTarget = nSelect;
                            SceneManage.PlaySound("button_click");
                            ShowCurrentTargetBar();
                            ProcessCursor();

                        }
                        m_fOldTouchX = GameUtil.TouchPos.x;
                    }
                    return;
                }
            }
            m_bFirstTouch = false;
        }

    }

    /// <summary>
    /// Registered in Start through SetQueueChangeCallBack.
    /// </summary>
    private void OnAddNewQue()
    {
        nCurentAttackerOnQue = -5;
        nCurentTargetOnQue = -5;
    }

    /// <summary>
    /// Updates the queue's target highlight only when the attacker or target changed. The target's
    /// queue id is its enemy index plus the hero count, passed with the attacker's element
    /// advantage over it.
    /// </summary>
    private void ShowTargetOnQueue()
    {
        if (nCurentAttackerOnQue != m_nCurentAttacker || nCurentTargetOnQue != m_nCurrentTarget)
        {
            nCurentAttackerOnQue = m_nCurentAttacker;
            nCurentTargetOnQue = m_nCurrentTarget;

            int nElement = m_gPlayer[m_nCurentAttacker].GetElementAdventage(m_gEnemy[m_nCurrentTarget]);
            m_QueList.ShowTarget(m_nCurrentTarget + m_gPlayer.Length, nElement);
        }

    }

    /// <summary>
    /// Chooses the arrows that fit the command: foe skills and burst point at enemies, self skills
    /// and guard at the attacker, and other active skills at all living heroes. Unusable skills,
    /// item and no choice show neither kind; passive skills hide only the hero arrows.
    /// </summary>
    private void ProcessShowArrowBySkill()
    {
        if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
        {
            GameSkill gSkill = m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];

            if (gSkill.skillType == GameSkill.TYPE_ACTIVE)
            {
                if (gSkill.target == GameSkill.TARGET._FOE || gSkill.target == GameSkill.TARGET._GROUP_FOE)
                {

                    if ((bool) gSkill.IsCanUse())
                    {
                        HideArrowHero();
                        ShowTargetCursor(true);
                    }
                    else
                    {
                        HideArrowHero();
                        ShowTargetCursor(false);
                    }
                }
                else if (gSkill.target == GameSkill.TARGET._SELF)
                {
                    if ((bool) gSkill.IsCanUse())
                    {
                        ShowTargetCursor(false);
                        ShowArrowHero(m_nCurentAttacker);
                    }
                    else
                    {
                        ShowTargetCursor(false);
                        HideArrowHero();
                    }
                }
                else
                {
                    if ((bool) gSkill.IsCanUse())
                    {
                        ShowTargetCursor(false);
                        ShowArrowHero();
                    }
                    else
                    {
                        HideArrowHero();
                        ShowTargetCursor(false);
                    }
                }
            }
            else
            {
                HideArrowHero();
            }
        }
        else if (m_nSkillSlotChoose == 6)
        {
            ShowTargetCursor(true, true);
        }
        else if (m_nSkillSlotChoose == 8)
        {
            ShowTargetCursor(false);
            ShowArrowHero(m_nCurentAttacker);
        }
        else
        {
            HideArrowHero();
            ShowTargetCursor(false);
        }
    }

    /// <summary>
    /// -1 marks every living hero; any other value marks only that hero and hides the rest. Arrows
    /// of dead heroes are left as they are.
    /// </summary>
    void ShowArrowHero(int nId = -1)
    {
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (m_gPlayer[i].IsAlive())
            {
                if (nId == -1)
                {
                    Vector3 v = m_gPlayer[i].transform.position;
                    v.y += m_gPlayer[i].m_HpBaroffset;
                    m_ArrowCursor[i].transform.position = v;
                    m_ArrowCursor[i].SetActive(true);
                    m_ArrowCursor[i].GetComponent<ArrowCursor>().SetArrowColor(100);
                }
                else if (nId == i)
                {
                    Vector3 v = m_gPlayer[i].transform.position;
                    v.y += m_gPlayer[i].m_HpBaroffset;
                    m_ArrowCursor[i].transform.position = v;
                    m_ArrowCursor[i].SetActive(true);
                    m_ArrowCursor[i].GetComponent<ArrowCursor>().SetArrowColor(100);
                }
                else
                {
                    m_ArrowCursor[i].SetActive(false);
                }
            }
        }
    }
    void HideArrowHero()
    {
        for (int i = 0; i < m_ArrowCursorItem.Length; i++)
        {
            m_ArrowCursorItem[i].SetActive(false);
        }
    }

	
	/// <summary>
	/// Preview on hover during the hero's input step. A skill slot shows its info and previews the
	/// queue with its turn cost, plus 2 when the attacker is shocked, so TurnUse 3 becomes 5.
	/// Burst, item and guard restore the queue and show their help text.
	/// </summary>
	void OnSkillHilight(int nSkillSlotHilight)
	{
        if (m_nSubState != 1 || m_bShowChatBox)
        {
            return;
        }

        if (m_nSkillSlotChoose != nSkillSlotHilight)
        {
            if (nSkillSlotHilight > -1 && nSkillSlotHilight < 6)
            {
                GameSkill gSkill = m_gPlayer[m_nCurentAttacker].gSkill[nSkillSlotHilight];
                m_skillInfoDlg.ShowSkill(gSkill);


                int nTurn = (int)gSkill.TurnUse;
                if (m_gPlayer[m_nCurentAttacker].chStat.IsStatus("shock",false))
                {
                    nTurn += 2;
                }
                m_QueList.UpdateQueueByTurnUse(m_nCurentAttacker, nTurn);

                m_nSkillSlotChoose = nSkillSlotHilight;
            }
            else if (nSkillSlotHilight == 6)
            {
                m_nSkillSlotChoose = 6;
                m_QueList.restoreQueue();

                m_skillInfoDlg.ShowSkill(GameUtil.TEXT("skill_info_burst_header"), GameUtil.TEXT("skill_info_burst_desc"));
            }
            else if (nSkillSlotHilight == 7)
            {
                m_nSkillSlotChoose = 7;
                m_QueList.restoreQueue();

                m_skillInfoDlg.ShowSkill(GameUtil.TEXT("skill_info_item_header"), GameUtil.TEXT("skill_info_item_desc"));
            }
            else if (nSkillSlotHilight == 8)
            {
                m_nSkillSlotChoose = 8;
                m_QueList.restoreQueue();
                m_skillInfoDlg.ShowSkill(GameUtil.TEXT("skill_info_guard_header"), GameUtil.TEXT("skill_info_guard_desc"));
            }
            ProcessShowArrowBySkill();
        }
        m_skillInfoDlg.ResetHideTime();
	}
	
	/// <summary>
	/// On leaving a slot, a passive or unusable skill selection falls back to slot 0 with the queue
	/// restored, so only usable choices stay selected.
	/// </summary>
	void OnUnSkillHilight(int nSkillSlotHilight)
	{
        if (m_nSubState != 1 || m_bShowChatBox)
        {
            return;
        }
        if (m_nCurentAttacker > m_gPlayer.Length - 1)
        {
            return;
        }
        if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
        {
            if (m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].skillType == GameSkill.TYPE_PASSIVE ||
                !(bool)m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].IsCanUse())
            {
                m_nSkillSlotChoose = 0;
                m_QueList.restoreQueue();
                m_SkillButton.ShowSelect(m_nSkillSlotChoose);
                GameSkill gSkill = m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];
                m_skillInfoDlg.ShowSkill(gSkill);
            }
        }
        else if (m_nSkillSlotChoose == 6 || m_nSkillSlotChoose == 7 || m_nSkillSlotChoose == 8)
        {
            m_QueList.restoreQueue();
        }
        ProcessShowArrowBySkill();
	}
	
	/// <summary>
	/// A click on a passive or unusable skill falls back to slot 0. A click on item switches to
	/// item mode and saves the camera for restoring later. Clicks on burst or guard leave the
	/// choice as hover set it.
	/// </summary>
	void OnSkillClick(int nSkillSlotClick)
	{
        if (m_nSubState != 1 || m_bShowChatBox)
        {
            return;
        }
        if (nSkillSlotClick < 6 && nSkillSlotClick > -1)
        {
            if (m_gPlayer[m_nCurentAttacker].gSkill[nSkillSlotClick].skillType == GameSkill.TYPE_PASSIVE ||
                !(bool)m_gPlayer[m_nCurentAttacker].gSkill[nSkillSlotClick].IsCanUse())
            {
                m_nSkillSlotChoose = 0;
                m_QueList.restoreQueue();
                m_SkillButton.ShowSelect(m_nSkillSlotChoose);
            }
            else
            {
                m_nSkillSlotChoose = nSkillSlotClick;
            }
        }
        else if (nSkillSlotClick == 7)
        {
            m_ItemButtom.UpdateItem();
            m_nPlayerTurn = 2; // item mode
            m_nItemState = 0;
            m_SkillButton.Hide();
            m_skillInfoDlg.Hide(); 
            m_nCurcamBeforeItem = m_MainCam.CURCAM;
        }
        
        ProcessShowArrowBySkill();
	}
	
	/// <summary>
	/// Acts on the chosen command once the click flag is set, and only in hero substate 1.
	/// </summary>
	void OnCommand()
	{
        if (m_nSubState != 1)
        {
            return;
        }
		
        if (m_bAttackByClick)
		{
			// A burst needs at least two queue entries in the burst group.
			if (m_nSkillSlotChoose == 6 && m_QueList.GetNumBurst() > 1)
			{
                StorySystem.SendGameMessage("use burst");
				m_SkillButton.Hide();
	            m_skillInfoDlg.Hide();
                m_QueList.restoreQueue();
				m_CursorCircle.SetActive(false);
				m_nNumHeroActBurst = m_QueList.GetNumBurst();
				m_nCount = 0;
				m_nCurentAttacker = m_QueList.GetQueueId(m_nCount);
				m_gPlayer[m_nCurentAttacker].m_gFriends = m_gPlayer;
				m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;
                // The burst damage multiplier is 1.1 plus the gauge divided by 100: a gauge of 150
                // gives 2.6.
                m_gPlayer[m_nCurentAttacker].chStat.m_fBurst = (1.1f + PlayerData.m_fBurstGuage / 100);
                m_gPlayer[m_nCurentAttacker].ShowOnlyMe();
				m_gPlayer[m_nCurentAttacker].UseBurstCinematic();

                // Spending a burst resets the gauge to a random value. Above the cap, it is
                // between 0 and half the cap (0 to 150 with cap 300); otherwise it is between 0
                // and half the current gauge.
                if (PlayerData.m_fBurstGuage > m_BrustMax)
                {
                    PlayerData.m_fBurstGuage = Random.Range(0f, m_BrustMax/2);
                }
                else
                {
                    PlayerData.m_fBurstGuage = Random.Range(0f, PlayerData.m_fBurstGuage/2);
                }
				
				ShowHpBar(false);
                m_SkillName.Show(GameUtil.TEXT("skill_info_burst_header"));
                StarCalculate.m_nPlayerTurnUse++;
                m_nNumEnemyBeforeAttack = GetNumEnemyAlive();
				m_nSubState = 5;
            }
            else if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
			{
				
                // Skills fire only when usable and active. The queue is charged the skill's turn
                // cost first, with 2 more under shock.
                if ((bool)m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].IsCanUse() && m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].skillType == GameSkill.TYPE_ACTIVE) // skill
				{

                    int nTurn = (int)m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].TurnUse;
                    if (m_gPlayer[m_nCurentAttacker].chStat.IsStatus("shock", false))
                    {
                        nTurn += 2;
                    }
                    m_QueList.UpdateQueueByTurnUse(m_nCurentAttacker,nTurn);
					
					m_SkillButton.Hide();
                    m_skillInfoDlg.Hide();
                    StorySystem.SendGameMessage("use skill "+m_nSkillSlotChoose);
					m_CursorCircle.SetActive(false);

                    // A provoking enemy overrides the chosen target.
                    int nProvokeEmermyId = m_gPlayer[m_nCurentAttacker].GetProvokeEnemyId(m_gEnemy);
					
                    if (nProvokeEmermyId > -1)
                    {
                        m_nCurrentTarget = nProvokeEmermyId;
                    }
					
                    GameObject goTarget = m_gEnemy[m_nCurrentTarget].gameObject;
					m_gPlayer[m_nCurentAttacker].m_gFriends = m_gPlayer;
					m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;
					m_gPlayer[m_nCurentAttacker].RestoreSkill();
                    m_gPlayer[m_nCurentAttacker].CommandAttack(goTarget, m_nSkillSlotChoose);
					m_SkillName.Show(m_gPlayer[m_nCurentAttacker].getCurrentSkill());
					m_bProcessStatAfterTurn = true;
					ShowHpBar(false, 1);
                    StarCalculate.m_nPlayerTurnUse++;
                    m_nNumEnemyBeforeAttack = GetNumEnemyAlive();
					m_nSubState = 2;
				}
			}
            else if (m_nSkillSlotChoose == 8)
            {
                // Guard spends the turn without a target and goes to the same resolution step as a
                // skill.
                StorySystem.SendGameMessage("use guard ");
                m_CursorCircle.SetActive(false);
                m_gPlayer[m_nCurentAttacker].RestoreSkill();
                m_gPlayer[m_nCurentAttacker].Guard(1);

                m_SkillName.Show(GameUtil.TEXT("guard"));

                m_CursorCircle.SetActive(false);
                m_SkillButton.Hide();
                m_skillInfoDlg.Hide();
                m_bProcessStatAfterTurn = true;
                m_nSubState = 2;
            }
		}
        // In the arena, the countdown stops once a command has moved the hero out of substate 1.
        if (m_bArenaBattle)
        {
            if (m_nSubState != 1)
            {
                ResetActionTimer();
            }
        }
	}

    private int GetNumEnemyAlive()
    {
        int nAlive = 0;
        for (int i = 0; i < m_gEnemy.Length; i++)
        {
            if (m_gEnemy[i]!=null && m_gEnemy[i].IsAlive())
            {
                nAlive++;
            }
        }
        return nAlive;
    }

    /// <summary>
    /// Hero turn steps: 0 waits for everyone to be idle and starts the turn, 1 takes input or the
    /// AI choice, 2 and 3 resolve a skill or a burst, 5 runs the burst cinematics, and 6 waits for
    /// counters and moves on.
    /// </summary>
    void ProcessHero()
    {
        m_fHeroDelay += Time.deltaTime;
		
		ShowTargetOnQueue();
        if (m_nSubState == 0)
        {
            if (IsCanAttack())
            {				
                m_nSubState = 1; // wait skill or burst button
				m_fHeroDelay = 0;
                m_bFirstTouch = false;
				
                ShowTargetCursor(true);

                // With no actor, only the cursor circle is hidden.
                if (m_nCurentAttacker <= -1) // game over
                {
                    m_CursorCircle.SetActive(false);
                }
                else
                {
                    m_QueList.Show(true);
                    m_CursorCircle.transform.position = m_gPlayer[m_nCurentAttacker].transform.position;
                    m_CursorCircle.transform.Translate(0, 0.05f, 0);
                    m_CursorCircle.SetActive(true);
                    m_CursorCircle.GetComponent<Animator>().Play("CursorCircle");

                    // A sleeping hero loses the turn: its effects tick, one queue entry is removed
                    // and the end-of-turn work runs.
                    if (m_gPlayer[m_nCurentAttacker].chStat.IsSleep())	// sleep skip turn
                    {
                        m_gPlayer[m_nCurentAttacker].DecreaseSkillEffectOwnTurn();
                        m_QueList.RemoveQueueFromCharId(m_nCurentAttacker, 1);
                        ProcessStatAfterTurn(true);
                        m_nSubState = 6;
                        return;
                    }

                    int nNumBurst = m_QueList.GetNumBurst();
                    m_nSkillSlotChoose = 0;
			        m_SkillButton.Show(nNumBurst);
			        m_SkillButton.ShowSelect(m_nSkillSlotChoose);
			        GameSkill gSkill = m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];
			        m_skillInfoDlg.ShowSkill(gSkill);

                    // With two or more in the burst group, story messages report each gauge
                    // threshold reached: a gauge of 210 sends the 200, 100 and 50 messages.
                    if (nNumBurst >= 2)
                    {
                        string strLog = "burst turn";
                        StorySystem.SendGameMessage(strLog);
                        if (PlayerData.m_fBurstGuage >= 200)
                        {
                            StorySystem.SendGameMessage("burst more 200%");
                            StorySystem.SendGameMessage("burst turn and burst more 200%");
                        }
                        if (PlayerData.m_fBurstGuage >= 100)
                        {
                            StorySystem.SendGameMessage("burst more 100%");
                            StorySystem.SendGameMessage("burst turn and burst more 100%");
                        }
                        if (PlayerData.m_fBurstGuage >= 50)
                        {
                            StorySystem.SendGameMessage("burst more 50%");
                            StorySystem.SendGameMessage("burst turn and burst more 50%");
                        }
                    }

                    m_gPlayer[m_nCurentAttacker].DropGuard();
                    m_gPlayer[m_nCurentAttacker].HpRegen();
                    m_gPlayer[m_nCurentAttacker].m_BattleKnowledge.m_CurrentOwnTurn++;

                    UpdateCurrentBattleTurn();

                    string strCharID = m_gPlayer[m_nCurentAttacker].m_CharacterSlotUse.CharID;
                    StorySystem.SendGameMessage("charID "+strCharID+"just in turn");
                    bool bSilent = m_gPlayer[m_nCurentAttacker].chStat.IsSilent();
					m_SkillName.Hide();
                    m_SkillButton.UpdateBtn(m_gPlayer[m_nCurentAttacker].gSkill, bSilent);
                    // The arena countdown starts only in manual play.
                    if (m_bArenaBattle && !GamePlay.s_bAutomode)
                    {
                        if (m_nSubState == 1)
                        {
                            StartCountDownActionTimer();
                        }
                    }
                }
                
            }
        }
        else if (m_nSubState == 1)
        {
            int nTarget = -1;
			
			StorySystem.SendGameMessage("hero turn");
            m_SkillButton.m_acOnClickSkill = null;
            if (GamePlay.s_bAutomode)
			{
                // Auto mode bursts when the gauge is above 200 and a burst group exists, with an
                // 89 percent chance (a random 0 to 99 above 10); otherwise the AI picks the target
                // and skill.
                if (PlayerData.m_fBurstGuage > 200 && m_QueList.GetNumBurst() > 1)
                {
                    if (Random.Range(0, 100) > 10)
                    {
                        m_nSkillSlotChoose = 6;

                        // if has provoke effect then set enemy
                        int nProvokeEmermyId = m_gPlayer[m_nCurentAttacker].GetProvokeEnemyId(m_gEnemy);

                        if (nProvokeEmermyId > -1)
                        {
                            m_nCurrentTarget = nProvokeEmermyId;
                        }
                    }
                    else
                    {
                        m_gPlayer[m_nCurentAttacker].GetTargetAndCommandByAI(m_gPlayer, m_gEnemy, out m_nCurrentTarget, out m_nSkillSlotChoose);
                    }
                }
                else
                {
                    m_gPlayer[m_nCurentAttacker].GetTargetAndCommandByAI(m_gPlayer, m_gEnemy, out m_nCurrentTarget, out m_nSkillSlotChoose);
                }

                ProcessCursor();

                m_bAttackByClick = true;
			}
			else
			{
				// When s_bCountDownend is set in the arena, forceAuto toggles auto mode; the input
				// callbacks are still hooked up for manual play.
				if (m_bArenaBattle && s_bCountDownend)
				{
					forceAuto();
				}
                m_SkillButton.m_acOnClickSkill = OnSkillClick;
                m_SkillButton.m_acOnHilightSkill = OnSkillHilight;
                m_SkillButton.m_acOnUnHilightSkill = OnUnSkillHilight;
			}			
			
            m_nSkillSlotHilight = nTarget;
            
			string strCharID = m_gPlayer[m_nCurentAttacker].m_CharacterSlotUse.CharID;
			
			StorySystem.SendGameMessage("charID "+strCharID+" turn");
			
			// The input routine follows the chosen command: foe skills and burst use enemy taps,
			// while other skills and guard use hero taps.
			if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
			{
				if (m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].target == GameSkill.TARGET._FOE ||
                    m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].target == GameSkill.TARGET._GROUP_FOE)
				{
                    ProcessEnemySelect();
				}
				else
				{
                    ProcessHeroSelect();
				}
			}
            else if (m_nSkillSlotChoose == 6)
			{
                ProcessEnemySelect();
			}
            else if (m_nSkillSlotChoose == 8)
            {
                ProcessHeroSelect();
            }

            // A touch on a queue entry darkens that character if its colour state is -1.
            if (GameUtil.IsTouchDown())
            {
                QueueData qd = m_QueList.GetQueSelect(m_camUI);
                if (qd != null)
                {
                    if (qd.CHAR.m_nColorState == -1)
                    {
                        qd.CHAR.ChangeColorState(1, Color.black);
                    }
                }
            }
            
			OnCommand();
        }
        else if (m_nSubState == 2)
        {
            // Single-action resolution waits for everyone to be idle and for no flyingweapon
            // objects to remain. Then the gauge grows, the queue is charged the skill's turn cost
            // and the end-of-turn work runs.
            ShowTargetCursor(false);
            m_SkillButton.ClearHighlight();
            HideArrowHero();
            m_CursorCircle.transform.position = m_gPlayer[m_nCurentAttacker].transform.position;
            m_CursorCircle.transform.Translate(0, 0.05f, 0);
            m_CursorCircle.SetActive(true);
            GameObject[] objMagic = GameObject.FindGameObjectsWithTag("flyingweapon");
            m_skillInfoDlg.Hide();
            if (IsCanAttack() && objMagic.Length == 0)
            {
                GamePlay.data.Player.IncreaseBurst(m_arcanePlayer);
                m_gPlayer[m_nCurentAttacker].DecreaseSkillEffectOwnTurn();
                m_QueList.UseCurrentQueue(m_nCurentAttacker, (int)m_gPlayer[m_nCurentAttacker].getCurrentSkill().TurnUse);
                // True means end-of-turn work ran, so substate 6 waits for counters. False means
                // nothing was pending, or one side has no survivors and no reincarnation, and the
                // next turn is set up here.
                if (ProcessStatAfterTurn(true))
                {
                    m_nSubState = 6;
                }
                else
                {
                    nCurentAttackerOnQue = -5;
                    nCurentTargetOnQue = -5;
                    ProcessCursor();
                    CheckPlayerTurn();
                    ShowCurrentTargetBar();

                    // Two or more enemies killed by one action set the multiple-kill flag: 3 alive
                    // before and 1 after counts.
                    int nAttackerDied = m_nNumEnemyBeforeAttack - GetNumEnemyAlive();
                    if (nAttackerDied > 1)
                    {
                        StarCalculate.m_nNumMultipleKill = 1;
                    }
                }
            }
        }
		else if (m_nSubState == 3)
		{
            ShowTargetCursor(false);
            m_SkillButton.ClearHighlight();
            GameObject[] objMagic = GameObject.FindGameObjectsWithTag("flyingweapon");
            m_skillInfoDlg.Hide();
            int nNumBurst = m_QueList.GetNumBurst();
            if (IsCanAttack() && objMagic.Length == 0)
            {
                // Every burst participant's effects tick and its queue entry is consumed.
                for (int i = 0; i < nNumBurst; i++)
                {
                    m_gPlayer[m_QueList.GetCurrentQueueId()].DecreaseSkillEffectOwnTurn();
                    m_QueList.UseCurrentQueue(0, 0);
                }
                if (ProcessStatAfterTurn(true))
                {
                    m_nSubState = 6;
                }
                else
                {
                    GamePlay.data.Player.IncreaseBurst(m_arcanePlayer);
				
                    ProcessCursor();
                    CheckPlayerTurn();

                    ShowCurrentTargetBar();
                    int nAttackerDied = m_nNumEnemyBeforeAttack - GetNumEnemyAlive();
                    if (nAttackerDied > 1)
                    {
                        StarCalculate.m_nNumMultipleKill = 1;
                    }
                }
            }
		}
		else if (m_nSubState == 5)
        {
			HideArrowHero();
			
			// Each time the camera reports that a burst cinematic ended, the next participant's
			// cinematic plays. After the last one, all participants attack the target together.
			if (m_MainCam.m_bEndBurst)
			{
				m_MainCam.m_bEndBurst = false;
				
				m_nCount++;
				if (m_nCount < m_nNumHeroActBurst)
				{
                    m_MainCam.DisableCinematicCam(true);
					m_nCurentAttacker = m_QueList.GetQueueId(m_nCount);
                    m_gPlayer[m_nCurentAttacker].ShowOnlyMe();
                    m_gPlayer[m_nCurentAttacker].DropGuard();
                    m_gPlayer[m_nCurentAttacker].HpRegen();
					m_gPlayer[m_nCurentAttacker].m_gFriends = m_gPlayer;
					m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;
                    m_gPlayer[m_nCurentAttacker].chStat.m_fBurst = (1.1f + PlayerData.m_fBurstGuage / 100);
					m_gPlayer[m_nCurentAttacker].UseBurstCinematic();
				}
				else
				{
                    m_MainCam.DisableCinematicCam(false);
					GameObject goTarget = m_gEnemy[m_nCurrentTarget].gameObject;
					m_gPlayer[m_nCurentAttacker].ShowAll();
					for (int i = 0; i < m_nNumHeroActBurst; i++)
					{
						m_nCurentAttacker = m_QueList.GetQueueId(i);
						m_gPlayer[m_nCurentAttacker].m_gFriends = m_gPlayer;
						m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;
                        m_gPlayer[m_nCurentAttacker].chStat.m_fBurst = (1.1f + PlayerData.m_fBurstGuage / 100);
						m_gPlayer[m_nCurentAttacker].RestoreSkill();
					    m_gPlayer[m_nCurentAttacker].CommandAttack(goTarget, 0, true);
					}
					
					m_gPlayer[m_nCurentAttacker].FadeOtherOut();
					
					m_bProcessStatAfterTurn = true;
					m_nSubState = 3;
					
				}
			}
		}
        else if (m_nSubState == 6)
        {
            // After a counter, the next turn waits for everyone to be idle and for no flyingweapon
            // objects to remain.
            if (m_bProcessCounter)
            {
                GameObject[] objMagic = GameObject.FindGameObjectsWithTag("flyingweapon");
                m_skillInfoDlg.Hide();
                if (IsCanAttack() && objMagic.Length == 0)
                {
                    m_bProcessCounter = false;
                    ProcessCursor();
                    CheckPlayerTurn();
                    ShowCurrentTargetBar();
                }
            }
            else
            {
                ProcessCursor();
                CheckPlayerTurn();

                ShowCurrentTargetBar();
                
                int nAttackerDied = m_nNumEnemyBeforeAttack - GetNumEnemyAlive();
                if (nAttackerDied > 1)
                {
                    StarCalculate.m_nNumMultipleKill = 1;
                }
            }
        }
	}
	
    /// <summary>
    /// Enemy turn steps: 0 chooses an action, 1 waits for it and repeats for multi-attack enemies,
    /// 4 runs burst cinematics, 3 resolves a burst, and 2 moves on after counters.
    /// </summary>
    void ProcessEnemy()
    {
        m_fEnemyDelay += Time.deltaTime;
        StorySystem.SendGameMessage("enemy turn");
        m_QueList.HideTarget();
        nCurentAttackerOnQue = -5;
        nCurentTargetOnQue = -5;
        if (m_nSubState == 0 && !StoryRuntime.Get().IsTalking())
        {
            m_nCurentEnemyAttacker = m_QueList.GetCurrentQueueId() - m_gPlayer.Length;
            if (m_nCurentEnemyAttacker > -1 && m_gEnemy[m_nCurentEnemyAttacker].IsAlive())
            {
                m_CursorCircle.transform.position = m_gEnemy[m_nCurentEnemyAttacker].transform.position;
                m_CursorCircle.transform.Translate(0, 0.05f, 0);
                m_CursorCircle.SetActive(true);
                if (IsCanAttack())
                {
                    // Sleep skips the enemy's turn in the same way as a hero's.
                    if (m_gEnemy[m_nCurentEnemyAttacker].chStat.IsSleep())// sleep skip turn
                    {
                        m_gEnemy[m_nCurentEnemyAttacker].DecreaseSkillEffectOwnTurn();

                        m_QueList.RemoveQueueFromCharId(m_QueList.GetCurrentQueueId(), 1); 
                        m_nSubState = 2;
                        ProcessStatAfterTurn(false);

                        return;
                    }

                    m_gEnemy[m_nCurentEnemyAttacker].m_BattleKnowledge.m_CurrentOwnTurn++;
                    UpdateCurrentBattleTurn();

                    m_gEnemy[m_nCurentEnemyAttacker].DropGuard();
                    m_gEnemy[m_nCurentEnemyAttacker].HpRegen();
                    int nRnd = Random.Range(0, 100);
                    m_nNumHeroActBurst = m_QueList.GetNumRivalBurst();


                    // The burst chance in percent is the gauge over the cap: 150 of 300 gives 50,
                    // so random values 0 to 49 burst. Outside the arena it is -10, so no burst
                    // happens.
                    float burst = (m_fEnemyBurst / m_fEnemyMaxBurst) * 100;
                    if (!m_bArenaBattle)
                    {
                        burst = -10; // monster doesn't need burst
                    }
                    if (m_nNumHeroActBurst > 1 && nRnd < (int)burst)
                    {
                        m_nCurrentTargetE = m_gEnemy[m_nCurentEnemyAttacker].GetTargetIdFromAI(m_gPlayer);
                        // A missing or dead AI target is replaced by the lowest living hero.
                        if (m_gPlayer[m_nCurrentTargetE] == null)
                        {
                            m_nCurrentTargetE = FindIdCharAlive(false);
                        }
                        else if (!m_gPlayer[m_nCurrentTargetE].IsAlive())
                        {
                            m_nCurrentTargetE = FindIdCharAlive(false);
                        }

                        m_gEnemy[m_nCurentEnemyAttacker].ShowOnlyMe();
                        m_gEnemy[m_nCurentEnemyAttacker].UseBurstCinematic();

                        m_nCount = 0;

                        m_nSubState = 4;
                    }
                    else
                    {
                        m_fEnemyDelay = 0;

                        // target and command
                        int nCmdEnemy;
                        m_gEnemy[m_nCurentEnemyAttacker].GetTargetAndCommandByAI(m_gEnemy, m_gPlayer, out m_nCurrentTargetE, out nCmdEnemy);

                        // An AI result of -1 issues nothing, and this step repeats on the next
                        // tick.
                        if (m_nCurrentTargetE > -1)
                        {
                            m_gEnemy[m_nCurentEnemyAttacker].RestoreSkill();

                            m_nSubState = 1;
                            m_CursorCircle.SetActive(false);

                            ShowTargetCursor(false);
                            GameObject goTarget = m_gPlayer[m_nCurrentTargetE].gameObject;
                            m_gEnemy[m_nCurentEnemyAttacker].RndNumAttack();

                            m_gEnemy[m_nCurentEnemyAttacker].m_gFriends = m_gEnemy;
                            m_gEnemy[m_nCurentEnemyAttacker].m_gTargets = m_gPlayer;
                            m_gEnemy[m_nCurentEnemyAttacker].CommandAttack(goTarget, nCmdEnemy);
                            m_SkillName.Show(m_gEnemy[m_nCurentEnemyAttacker].getCurrentSkill());

                            m_gEnemy[m_nCurentEnemyAttacker].DecreaseSkillEffectOwnTurn();
                            m_nCharCloseUpId = -1;
                            m_bProcessStatAfterTurn = true;
                            ShowHpBar(false, 2);
                            HideCurrentTargetBar();

                            StorySystem.SendGameMessage("enemy " + m_nCurentEnemyAttacker + " use skill " + nCmdEnemy);
                        }
                    }
                }
            }
        }
        else if (m_nSubState == 4)
        {
            if (m_MainCam.m_bEndBurst)
            {
                m_MainCam.m_bEndBurst = false;

                m_nCount++;
                if (m_nCount < m_nNumHeroActBurst)
                {
                    m_MainCam.DisableCinematicCam(true);
                    m_nCurentEnemyAttacker = m_QueList.GetQueueId(m_nCount) - m_gPlayer.Length;
                    m_gEnemy[m_nCurentEnemyAttacker].DropGuard();
                    m_gEnemy[m_nCurentEnemyAttacker].HpRegen();
                    m_gEnemy[m_nCurentEnemyAttacker].ShowOnlyMe();
                    m_gEnemy[m_nCurentEnemyAttacker].UseBurstCinematic();

                }
                else
                {
                    m_gEnemy[m_nCurentEnemyAttacker].ShowAll();
                    m_MainCam.DisableCinematicCam(false);
                    GameObject goTarget = m_gPlayer[m_nCurrentTargetE].gameObject;


                    for (int i = 0; i < m_nNumHeroActBurst; i++)
                    {
                        m_nCurentEnemyAttacker = m_QueList.GetQueueId(i) - m_gPlayer.Length;
                        m_gEnemy[m_nCurentEnemyAttacker].m_gFriends = m_gEnemy;
                        m_gEnemy[m_nCurentEnemyAttacker].m_gTargets = m_gPlayer;
                        // The rival burst multiplier is 1.1 plus the rival gauge divided by 100.
                        m_gEnemy[m_nCurentEnemyAttacker].chStat.m_fBurst = (1.1f + m_fEnemyBurst / 100);
                        m_gEnemy[m_nCurentEnemyAttacker].RestoreSkill();
                        m_gEnemy[m_nCurentEnemyAttacker].CommandAttack(goTarget, 0, true);
                        m_gEnemy[m_nCurentEnemyAttacker].DecreaseSkillEffectOwnTurn();
                    }

                    m_bProcessStatAfterTurn = true;
                    m_nSubState = 3;

                }
            }
        }
        else if (m_nSubState == 3) // process hero hp after enemy end command
        {
            m_CursorCircle.transform.position = m_gPlayer[m_nCurrentTargetE].transform.position;
            m_CursorCircle.transform.Translate(0, 0.05f, 0);
            m_CursorCircle.SetActive(true);
            GameObject[] objMagic = GameObject.FindGameObjectsWithTag("flyingweapon");
            if (IsCanAttack() && objMagic.Length == 0)
            {
                m_gEnemy[m_nCurentEnemyAttacker].RestoreAttackPerTurn();
                int nNumBurst = m_QueList.GetNumRivalBurst();
                for (int i = 0; i < nNumBurst; i++)
                {
                    m_QueList.UseCurrentQueue(0, 0);
                }
                if (ProcessStatAfterTurn(false))
                {
                    m_nSubState = 2;
                }
                else
                {
                    ProcessCursor();
                    CheckPlayerTurn();

                    ShowCurrentTargetBar();
                }
            }
            // Reset on every tick spent in this step.
            m_fEnemyBurst = 0;
        }
        else if (m_nSubState == 1)
        {
            m_CursorCircle.transform.position = m_gPlayer[m_nCurrentTargetE].transform.position;
            m_CursorCircle.transform.Translate(0, 0.05f, 0);
            m_CursorCircle.SetActive(true);
            GameObject[] objMagic = GameObject.FindGameObjectsWithTag("flyingweapon");
            if (IsCanAttack() && objMagic.Length == 0)
            {
                // The target is refreshed to the lowest living hero. An enemy with attacks left
                // returns to substate 0 and acts again; otherwise the turn ends, the hero gauge
                // grows, the queue head is consumed and the rival gauge grows.
                m_nCurrentTargetE = FindIdCharAlive(false);
                if (m_gEnemy[m_nCurentEnemyAttacker].IsUseAllAtkTurn() || m_nCurrentTargetE <= -1)
                {
                    m_gEnemy[m_nCurentEnemyAttacker].RestoreAttackPerTurn();

                    GamePlay.data.Player.IncreaseBurst(m_arcanePlayer);
				
                    m_QueList.UseCurrentQueue(0, 0);
                    if (ProcessStatAfterTurn(false))
                    {
                        m_nSubState = 2;
                    }
                    else
                    {
                        ProcessCursor();
                        CheckPlayerTurn();

                        ShowCurrentTargetBar();

                        IncreaseEnemyBurst();
                    }
                }
                else
                {
                    m_nSubState = 0;
                }

            }
        }
        else if (m_nSubState == 2)
        {
            if (m_bProcessCounter)
            {
                GameObject[] objMagic = GameObject.FindGameObjectsWithTag("flyingweapon");
                m_skillInfoDlg.Hide();
                if (IsCanAttack() && objMagic.Length == 0)
                {
                    m_bProcessCounter = false;
                    ProcessCursor();
                    CheckPlayerTurn();
                    ShowCurrentTargetBar();

                    IncreaseEnemyBurst();
                }
            }
            else
            {
                ProcessCursor();
                CheckPlayerTurn();

                ShowCurrentTargetBar();

                IncreaseEnemyBurst();
            }
        }
    }

    void UpdateCurrentBattleTurn()
    {
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            m_gPlayer[i].m_BattleKnowledge.m_CurrentBattleTurn++;
        }
        for (int i = 0; i < m_gEnemy.Length; i++)
        {
            m_gEnemy[i].m_BattleKnowledge.m_CurrentBattleTurn++;
        }
    }

    /// <summary>
    /// Adds 10 to 39 times the rival burst speed and clamps to the cap: 290 plus 25 gives 300. A
    /// rival arcane start above the cap is left alone while the gauge still equals it, so with cap
    /// 300 and start 400 the gauge stays at 400.
    /// </summary>
    void IncreaseEnemyBurst()
	{
        if (m_arcaneRival != null)
        {
            if (m_fEnemyBurst > m_fEnemyMaxBurst)
            {
                if (m_arcaneRival.BurstStart > m_fEnemyMaxBurst && m_fEnemyBurst == m_arcaneRival.BurstStart)
                 {
                     return;
                 }
            }
        }
        m_fEnemyBurst += (Random.Range(10, 40) * m_fEnemyBurstSpeed);
        if (m_fEnemyBurst > m_fEnemyMaxBurst)
        {
            m_fEnemyBurst = m_fEnemyMaxBurst;
        }
	}

    /// <summary>
    /// End-of-turn work, run once per action while m_bProcessStatAfterTurn is set. Returns false,
    /// with the flag already cleared, when a side has no survivors and no reincarnation. Otherwise
    /// damage over time and effects tick on both sides, the side that did not act may counter, and
    /// the dead may be revived by reincarnation or by a scheduled auto phoenix.
    /// </summary>
    bool ProcessStatAfterTurn(bool bHero)
	{
        if (m_bProcessStatAfterTurn)
        {
		    m_bProcessStatAfterTurn = false;
			
            if (FindIdCharAlive(true) == -1 && !FindHaveCharReincarnation(true))
		    {
                return false;
		    }
            if (FindIdCharAlive(false) == -1 && !FindHaveCharReincarnation(false))
		    {
                return false;
		    }

            // update status and prepare counter
            for (int i = 0; i < m_gPlayer.Length; i++)
            {
                if (m_gPlayer[i].IsAlive())
                {
                    m_gPlayer[i].PoinsonHurt();
                    m_gPlayer[i].BurningFreezeShockHurt();
                    m_gPlayer[i].CursedHurt();
                    m_gPlayer[i].DecreaseSkillEffectEveryTurn();
                    
                    GameHpBar gp = (GameHpBar)m_arrHpBar[i];
                    gp.ClearValue();
                    // Heroes counter only after an enemy action (bHero false), and enemies only
                    // after a hero action.
                    if (m_gPlayer[i].IsAlive() && !bHero)
                    {
                        if (m_gPlayer[i].PrepareCounter)
                        {
                            m_gPlayer[i].PrepareCounter = false;
                            if (m_gPlayer[i].m_gCounterTarget != null)
                            {
                                if (m_gPlayer[i].m_gCounterTarget.GetComponent<GameCharacter>().IsAlive())
                                {
                                    m_bProcessCounter = true;
                                    ShowText(m_gPlayer[i], "!COUNTER!");
                                    // The combined id minus the hero count gives the enemy index
                                    // that the hero's counter targets.
                                    m_nCurrentTarget = GetCharacterId(m_gPlayer[i].m_gCounterTarget.GetComponent<GameCharacter>());
                                    m_nCurrentTarget -= m_gPlayer.Length;
                                    m_gPlayer[i].m_gFriends = m_gPlayer;
                                    m_gPlayer[i].m_gTargets = m_gEnemy;
                                    m_gPlayer[i].Counter();
                                    ShowCurrentTargetBar();
                                }
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < m_gEnemy.Length; i++)
            {
                if (m_gEnemy[i].IsAlive())
                {
                    m_gEnemy[i].PoinsonHurt();
                    m_gEnemy[i].BurningFreezeShockHurt();
                    m_gEnemy[i].CursedHurt();
                    m_gEnemy[i].DecreaseSkillEffectEveryTurn();
                    
                    GameHpBar gp = (GameHpBar)m_arrHpBarEnemy[i];
                    gp.ClearValue();
                    if (m_gEnemy[i].IsAlive())
                    {
                        if (bHero)
                        {
                            if (m_gEnemy[i].PrepareCounter)
                            {
                                m_gEnemy[i].PrepareCounter = false;
                                if (m_gEnemy[i].m_gCounterTarget != null && m_gEnemy[i].m_gCounterTarget.GetComponent<GameCharacter>().IsAlive())
                                {
                                    m_bProcessCounter = true;
                                    ShowText(m_gEnemy[i], "!COUNTER!");
                                    // GetCharacterId of a hero is its index, which the enemy turn
                                    // uses as its target.
                                    m_nCurrentTargetE = GetCharacterId(m_gEnemy[i].m_gCounterTarget.GetComponent<GameCharacter>());
                                    ShowCurrentTargetBar();

                                    m_gEnemy[i].m_gFriends = m_gEnemy;
                                    m_gEnemy[i].m_gTargets = m_gPlayer;
                                    m_gEnemy[i].Counter();
                                }
                            }
                        }
                    }
                }
            }

            BattleItemBag bi = GamePlay.data.Player.ItemBag;
            bool bUseAutoPhoenix = false;
            for (int i = 0; i < m_gPlayer.Length; i++)
            {
                if (!m_gPlayer[i].IsAlive())
                {
                    // A reincarnation status revives at once; otherwise a phoenix item, outside
                    // the arena, schedules UseAutoPhoenix after 2.3 s.
                    if (m_gPlayer[i].chStat.IsStatus("auto_reincarnation", false))
                    {
                        m_nUseAutoReincarnation++;
                        UseAutoReincarnation(m_gPlayer[i], i, true);
                    }
                    else if (bi.IsHaveAutoPhoenix() && !m_bArenaBattle)
                    {
                        bUseAutoPhoenix = true;
                    }
                }
            }

            if (bUseAutoPhoenix)
            {
                m_bUseAutoPhoenix = true;
                Invoke("UseAutoPhoenix", 2.3f);
            }

            for (int i = 0; i < m_gEnemy.Length; i++)
            {
                if (!m_gEnemy[i].IsAlive() && m_gEnemy[i].chStat.IsStatus("auto_reincarnation", false))
                {
                    m_nUseAutoReincarnation++;
                    UseAutoReincarnation(m_gEnemy[i], i, false);
                }
            }

            return true;
        }

        return false;
	}

    /// <summary>
    /// Each dead hero uses one phoenix while any remain, revives at its battle spot and gets its
    /// queue entries back; the pause flag clears 2 s later.
    /// </summary>
    private void UseAutoPhoenix()
    {
        BattleItemBag bi = GamePlay.data.Player.ItemBag;
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (!m_gPlayer[i].IsAlive())
            {
                if (bi.IsHaveAutoPhoenix())
                {
                    bi.UseAutoPhoenix();
                    m_gPlayer[i].ShowEffect("Effect_Pheonix");
                    m_gPlayer[i].Revive(true, false);
                    m_gPlayer[i].transform.position = m_gPlayer[i].m_vStartPos;
                    m_QueList.UpdateReviveQueue(i, true);
                }
            }
        }
			
        m_SkillName.Show(GameUtil.TEXT("!!!AUTO PHOENIX!!!"));
        CheckPlayerTurn();
        ShowCurrentTargetBar();
        Invoke("EndUseAutoPhoenix",2f);
    }

    void EndUseAutoPhoenix()
    {
        m_bUseAutoPhoenix = false;
    }

    /// <summary>
    /// Revives with bIsPlayer and true, restores the queue entries, and keeps state 2 waiting for
    /// 2.3 s through the reincarnation counter.
    /// </summary>
    private void UseAutoReincarnation(GameCharacter gCharacter,int pos,bool bIsPlayer)
    {
        if (!gCharacter.IsAlive())
        {
            gCharacter.ShowEffect("Effect_Pheonix");
            gCharacter.Revive(bIsPlayer, true);
            gCharacter.transform.position = gCharacter.m_vStartPos;
            m_QueList.UpdateReviveQueue(pos,bIsPlayer);
        }
        
        m_SkillName.Show(GameUtil.TEXT("auto_reincarnation_skill_show"));
        Invoke("EndUseAutoReincarnation", 2.3f);
    }

    void EndUseAutoReincarnation()
    {
        m_nUseAutoReincarnation--;
    }

    /// <summary>
    /// Mode 0 affects both sides, 1 affects heroes only, and any other value affects enemies only.
    /// </summary>
    internal void ShowHpBar(bool bShow = true,int nMode = 0)
    {
        if (nMode == 0)
        {
            GameHpBar ghp;
            for (int i = 0; i < m_arrHpBar.Count; i++)
            {
                ghp = (GameHpBar)m_arrHpBar[i];
                if (!bShow)
                {
                    ghp.ForceHide();
                }
                else
                {
                    ghp.ForceShow();
                }
            }
            for (int i = 0; i < m_arrHpBarEnemy.Count; i++)
            {
                ghp = (GameHpBar)m_arrHpBarEnemy[i];
                if (!bShow)
                {
                    ghp.ForceHide();
                }
                else
                {
                    ghp.ForceShow();
                }
            }
        }
        else if (nMode == 1)
        {
            for (int i = 0; i < m_arrHpBar.Count; i++)
            {
                GameHpBar ghp = (GameHpBar)m_arrHpBar[i];
                if (!bShow)
                {
                    ghp.ForceHide();
                }
                else
                {
                    ghp.ForceShow();
                }
            }
        }
        else
        {
            for (int i = 0; i < m_arrHpBarEnemy.Count; i++)
            {
                GameHpBar ghp = (GameHpBar)m_arrHpBarEnemy[i];
                if (!bShow)
                {
                    ghp.ForceHide();
                }
                else
                {
                    ghp.ForceShow();
                }
            }
        }


    }

    internal void ShowText(GameCharacter gCTarget, string strText)
    {
        Vector3 vPos = gCTarget.transform.position;
        vPos.y += 0.7f; // text height
        GameObject goDmg = Instantiate(m_DMGText, vPos, Quaternion.identity);
        goDmg.GetComponent<DamageText>().SetText(strText);
    }

    /// <summary>
    /// Checks every hero and enemy, without a null or alive check, for m_nState 1 or 3.
    /// </summary>
    public bool IsSomeoneAttack()
    {
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (m_gPlayer[i].m_nState == 1 ||
                m_gPlayer[i].m_nState == 3)
            {
                return true;
            }
        }
		
        for (int i = 0; i < m_gEnemy.Length; i++)
        {
            if (m_gEnemy[i].m_nState == 1 ||
                m_gEnemy[i].m_nState == 3)
            {
                return true;
            }
        }
		
        return false;
    }

    /// <summary>
    /// Dead and missing heroes don't count; with no living heroes it returns true.
    /// </summary>
    private bool IsAllHeroActionEnd()
    {
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (m_gPlayer[i] != null)
            {
                if (m_gPlayer[i].IsAlive())
                {
                    if (m_gPlayer[i].m_nState != GameCharacter.STATE_IDLE)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Actions start only when no cinematic camera is running and every living character is idle in
    /// both state and animation, with FADESTATE at -1 or below.
    /// </summary>
    private bool IsCanAttack()
    {  
        if (m_MainCam.CinematicMode)
        {
            return false;
        }
        for (int i = 0; i < m_gEnemy.Length; i++)
        {
            if (m_gEnemy[i] != null)
            {
                if (m_gEnemy[i].IsAlive())
                {
                    if (m_gEnemy[i].m_nState != GameCharacter.STATE_IDLE)
                    {
                        return false;
                    }
                    if (m_gEnemy[i].FADESTATE > -1)
                    {
                        return false;
                    }
				
                    if (!m_gEnemy[i].IsAnimateIdle())
                    {
                        return false;
                    }

                }
            }
        }
        for (int i = 0; i < m_gPlayer.Length; i++)
        {
            if (m_gPlayer[i] != null)
            {
                if (m_gPlayer[i].IsAlive())
                {
                    if (m_gPlayer[i].m_nState != GameCharacter.STATE_IDLE)
                    {
                        return false;
                    }
                    if (m_gPlayer[i].FADESTATE > -1)
                    {
                        return false;
                    }
                    if (!m_gPlayer[i].IsAnimateIdle())
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
	
    /// <summary>
    /// For enemies, returns a random living index in auto mode and the lowest one otherwise; for
    /// heroes, the lowest living index. Returns -1 when none are alive.
    /// </summary>
    private int FindIdCharAlive(bool bEnemy = false)
    {
        if (bEnemy)
        {
            List<int> listIdLive = new List<int>();
            for (int i = 0; i < m_gEnemy.Length; i++)
            {
                if (m_gEnemy[i] != null)
                {
                    if (m_gEnemy[i].IsAlive())
                    {
                        listIdLive.Add(i);
                    }
                }
            }
            if (GamePlay.s_bAutomode)
            {
                if (listIdLive.Count > 0)
                {
                    return listIdLive[Random.Range(0, listIdLive.Count)];
                }
            }
            else
            {
                if (listIdLive.Count > 0)
                {
                    return listIdLive[0];
                }
            }
        }
        else
        {
            for (int i = 0; i < m_gPlayer.Length; i++)
            {
                if (m_gPlayer[i] != null)
                {
                    if (m_gPlayer[i].IsAlive())
                    {
                        return i;
                    }
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// True when any non-null character on that side has the auto_reincarnation status, alive or
    /// not.
    /// </summary>
    private bool FindHaveCharReincarnation(bool bEnemy = false)
    {
        if (bEnemy)
        {
            for (int i = 0; i < m_gEnemy.Length; i++)
            {
                if (m_gEnemy[i] != null)
                {
                    if (m_gEnemy[i].chStat.IsStatus("auto_reincarnation", false))
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < m_gPlayer.Length; i++)
            {
                if (m_gPlayer[i] != null)
                {
                    if (m_gPlayer[i].chStat.IsStatus("auto_reincarnation", false))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private void UpdateButtonSpeed()
    {
        if (GamePlay.data.GameSpeed ==1f)
        {
            m_bSpeed.transform.Find("speed").GetComponent<TypogenicText>().Text = "x 1";
        }
        else
        {
            m_bSpeed.transform.Find("speed").GetComponent<TypogenicText>().Text = "x 2";
        }
    }
	
    private void UpdateButtonAuto()
    {
        if (GamePlay.s_bAutomode)
        {
            m_bAuto.transform.Find("auto").gameObject.SetActive(false);
            m_bAuto.transform.Find("pause").gameObject.SetActive(true);
            
        }
        else
        {
            m_bAuto.transform.Find("auto").gameObject.SetActive(true);
            m_bAuto.transform.Find("pause").gameObject.SetActive(false);
        }
    }

    void ProcessQue()
    {
    }

    /// <summary>
    /// Toggles the aura on every enemy.
    /// </summary>
    public void PressAura()
    {
        if (m_bShowAura)
        {
            foreach (GameCharacter p in AllEnemy)
            {
                p.ShowAura(false);
            }

            m_bShowAura = false;
        }
        else
        {
            m_bShowAura = true;

            foreach (GameCharacter p in AllEnemy)
            {
                p.ShowAura(true);
            }
        }
    }

    /// <summary>
    /// Only flips the flag that other code reads.
    /// </summary>
    public void PressParticle()
    {
        m_bShowParticle = !m_bShowParticle;
    }

    public void PressFog()
    {
        m_bShowFog = !m_bShowFog;
        m_gBattleMap.ShowFog(m_bShowFog);
    }

    public void PressMap()
    {
        m_bShowMap = !m_bShowMap;
        m_gBattleMap.gameObject.SetActive(m_bShowMap);
    }

    /// <summary>
    /// Clears the countdown flags, resets the timer in the arena, and toggles auto mode.
    /// </summary>
    public void forceAuto()
    {
        s_bCountDownend = false;
        s_bStartCountDown = false;
        if (m_bArenaBattle)
        {
            ResetActionTimer();
        }
        GamePlay.s_bAutomode = !GamePlay.s_bAutomode;
        UpdateButtonAuto();
    }

    /// <summary>
    /// Sets the deadline 15 s after the current UTC time.
    /// </summary>
    public void StartCountDownActionTimer()
    {
        s_tsActionTime = System.TimeZoneInfo.ConvertTimeToUtc(System.DateTime.Now).AddSeconds(s_fActionReactTime);
        s_bStartCountDown = true;
    }

    /// <summary>
    /// Moves the deadline back by the reaction time, so a deadline set at T+15 s returns to T.
    /// </summary>
    public void ResetActionTimer()
    {
        s_bCountDownend = false;
        s_bStartCountDown = false;
        s_tsActionTime = s_tsActionTime.AddSeconds(-s_fActionReactTime);
    }
}
