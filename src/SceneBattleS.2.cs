/*
 * Runs a turn-based battle scene. Start finds the scene's UI objects and calls InitialBattle,
 * which waits for the stage's asset bundles before handing control to Update. Update is a state
 * machine driven by m_nState and m_nSubState: it loads the map, heroes and enemies asynchronously
 * (counting finished loads in m_nNumDone), plays the intro, runs the battle, then moves into
 * victory, defeat or arena-result states. During play, m_QueList decides who acts; CheckPlayerTurn
 * maps the queue id to hero, enemy or item control, and ProcessHero, ProcessEnemy and
 * ProcessItemState each step through their own sub-states, waiting on IsCanAttack until every
 * character is idle. Static fields carry data across scene loads and waves, and server callbacks
 * update the save and choose the next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using UnityEngine;

/// <summary>
/// Battle System of Project MAGES (Core B)
/// </summary>
public class SceneBattleS : SceneBattle
{
    /// <summary>
    /// Set to true at the start of every Start call, before the readiness check.
    /// </summary>
    public static bool s_bTest = false;
    /// <summary>
    /// When false, heroes spawn directly at their end positions and the intro skips the journey bar
    /// by jumping from sub-state 0 straight to sub-state 2.
    /// </summary>
    public static bool s_bShowVictory = true;
    /// <summary>
    /// Polled by CheckInteruptBattle on each play frame once the game delay has run out; when it is
    /// set, the battle is abandoned, the flag is cleared and the scene fades to s_strFromScene, or
    /// to SceneAreaMap when that is empty.
    /// </summary>
    public static bool s_bEndBattle = false;
    /// <summary>
    /// Decides in Start whether the speed and auto buttons are shown; the setting button's
    /// visibility is set here too but is overridden a few lines later by the arena check.
    /// </summary>
    public static bool s_bUse2xAndAuto = true;
    /// <summary>
    /// Recomputed in every InitialBattle call: true only for non-arena stages whose MONEYDROP is
    /// positive. It decides whether the money panel is shown.
    /// </summary>
    public static bool s_bMoneyDrop = false;
    /// <summary>
    /// A story script run once when a won battle is reported in state 5, just before the save
    /// switches are serialised and sent; it is cleared after that run and again in OnDestroy.
    /// </summary>
    public static StoryScript s_saveStoryWhenPassmap = null;
    /// <summary>
    /// Name of the scene to return to when the battle ends. An empty value falls back to
    /// SceneAreaMap, and the value SceneUnderWorld makes InitialBattle treat the fight as an
    /// underworld battle.
    /// </summary>
    public static string s_strFromScene = string.Empty;

    /// <summary>
    /// Hero HP carried from one wave to the next: filled when every enemy has died and read back in
    /// HeroLoadDone when the battle is not the first. Each exit path sets it to null, and
    /// InitDataENM1 treats a null array as the first battle, so heroes then start at full HP.
    /// </summary>
    public static int[] m_nHeroHp = null;
    /// <summary>
    /// Sent as a string to ArenaEndBattle and reset to 0 when that call's callback runs.
    /// </summary>
    public static int s_ArenaBattleMode = 0;
    /// <summary>
    /// Log id passed to ArenaEndBattle; CBEndArena clears it before it looks at the reply.
    /// </summary>
    public static string s_strArenaLogId = string.Empty;
    /// <summary>
    /// When true at OnDestroy, the hero models kept alive across scenes are destroyed and the asset
    /// bundles unloaded. The exit and result paths set it; Start clears it.
    /// </summary>
    public static bool m_bClearCache = false;
    /// <summary>
    /// Per-enemy value copied into each enemy's chStat.m_Immortal on every play frame, indexed by
    /// the compact m_gEnemy index; OnDestroy zeroes all five entries.
    /// </summary>
    public static int[] m_enemyImortal = new int[5];
    /// <summary>
    /// True when the model arrays had to be created for this battle. It decides whether heroes are
    /// loaded fresh from asset bundles and given starting HP, or reused from the previous wave with
    /// their saved HP.
    /// </summary>
    protected bool m_bFirstInBattle = true;

    /// <summary>
    /// When set, GotoItemDrop plays this cinematic instead of loading the item drop scene;
    /// OnDestroy clears it.
    /// </summary>
    public static JournalData s_CinematicScript = null; //transfer if not null

    public GameObject m_DMGText;

    public Camera m_camUI;
    public GameObject m_camUIRoot;
    public GameObject m_defaultCamera;
    /// <summary>
    /// Hero ids for the selection: entries 0 to 3 are team members and entry 4 is the friend slot.
    /// Zero marks an empty entry, and each other value becomes the character name "he" followed by
    /// the id.
    /// </summary>
    public static int[] m_heroSelected = new int[] { 8, 0, 0, 0, 0 };
    /// <summary>
    /// Five enemy ids looked up as "mo" followed by the id. Zero entries are skipped, so loaded
    /// enemies get compact indices.
    /// </summary>
    public static int[] m_EnemySelected = new int[] { 123, 0, 0, 0, 0 };
    /// <summary>
    /// Stat-row index used by StartLoadHero; that row's EXP value minus one is written into each
    /// hero slot's experience.
    /// </summary>
    public static int s_nHeroLV = 00;
    /// <summary>
    /// Zero-based stat-row index for enemies, clamped in EnemyLoadDone to MaxLevel - 1; the enemy's
    /// CurrentLevel is this index plus one.
    /// </summary>
    public static int s_nEnemyLV = 00;

    /// <summary>
    /// Banner that shows the name of the skill being used; Start hides it, and it is shown on each
    /// action.
    /// </summary>
    public SkillNameShow m_SkillName;

    /// <summary>
    /// One selection ring instance, moved under whichever character is acting or being targeted.
    /// </summary>
    public GameObject m_CursorCircle;

    /// <summary>
    /// Shown during intro sub-state 1 and sent out when play starts.
    /// </summary>
    public JourneyBar m_journeyBar;
    /// <summary>
    /// Shows the player's arcane card header once PrepareHeroArcane finds an enabled card; Start
    /// clears it.
    /// </summary>
    public TypogenicText m_textArcane;

    /// <summary>
    /// Describes the highlighted skill; it is hidden whenever an action starts.
    /// </summary>
    public SkillInfoDialog m_skillInfoDlg;

    /// <summary>
    /// Skill bar for the acting hero. Its click and highlight callbacks are rewired on every frame
    /// of hero sub-state 1.
    /// </summary>
    public SkillButton m_SkillButton;
    /// <summary>
    /// Turn order. Ids from 0 to the hero count minus one are heroes, higher ids are enemies offset
    /// by m_gPlayer.Length, and id 100 is an item turn.
    /// </summary>
    public QueList m_QueList;

    /// <summary>
    /// Setting button, shown outside the arena. Its mouse-up leads to ExitFromOption through
    /// ProcessInput.
    /// </summary>
    public HudInput m_btSetting;
    /// <summary>
    /// Give-up button, shown only in arena battles. It opens a confirmation before OnGiveUp.
    /// </summary>
    public HudInput m_btGiveUp;
    /// <summary>
    /// Toggles game speed between 1 and 1.7.
    /// </summary>
    public HudInput m_bSpeed;
    /// <summary>
    /// Toggles GamePlay.s_bAutomode.
    /// </summary>
    public HudInput m_bAuto;

    /// <summary>
    /// Money panel, visible only when s_bMoneyDrop is true.
    /// </summary>
    public GameObject m_UIMoney;

    // Item Button //
    public BattleItemButton m_ItemButtom;
    /// <summary>
    /// Five arrows used to mark item targets, indexed by hero slot. They double as touch targets
    /// through their MenuButton component.
    /// </summary>
    public GameObject[] m_ArrowCursorItem;

    // Arrow Cursor
    public GameObject[] m_ArrowCursor;

    /// <summary>
    /// Number of finished asynchronous loads. Update leaves the prepare state once this reaches
    /// heroes + enemies + 1, where the extra one is the map.
    /// </summary>
    protected int m_nNumDone;
    /// <summary>
    /// Position inside the burst chain, used to fetch the next burst participant from the queue.
    /// </summary>
    protected int m_nCount;

    /// <summary>
    /// Number of queue entries taking part in the current burst, for either side; it comes from
    /// GetNumBurst for heroes and GetNumRivalBurst for enemies.
    /// </summary>
    protected int m_nNumHeroActBurst;
    /// <summary>
    /// Living enemy count taken just before a hero acts; the drop afterwards is the number of
    /// kills, and more than one sets the multi-kill star flag.
    /// </summary>
    protected int m_nNumEnemyBeforeAttack;

    /// <summary>
    /// Acting enemy's index in m_gEnemy, equal to its queue id minus the hero count.
    /// </summary>
    protected int m_nCurentEnemyAttacker;
    /// <summary>
    /// Index in m_gPlayer of the hero the current enemy attacks.
    /// </summary>
    protected int m_nCurrentTargetE;
    /// <summary>
    /// Index in m_gEnemy of the heroes' target; -1 means none is chosen yet, and ProcessCursor then
    /// picks a living enemy.
    /// </summary>
    protected int m_nCurrentTarget = -1;
    /// <summary>
    /// Main state: 999 parks Update, 0 loads, 1 runs the intro, 2 is play, 3 waits after a victory,
    /// 200 fades into the next wave, 199 follows the last kill, 4 and 5 are defeat and victory
    /// results, 6 and 7 are arena results, and 99 is a boss entry.
    /// </summary>
    protected int m_nState = -1;
    /// <summary>
    /// Selected command: 0 to 5 are skill slots, 6 is burst, 7 is item and 8 is guard.
    /// </summary>
    protected int m_nSkillSlotChoose = -1;
    protected GameHpBar m_hpbarCurrentTarget;
    protected GameHpBar m_hpbarCurrentEnemyTarget;

    protected float m_fDestEnemyStopX = 0;
    /// <summary>
    /// Multiplier on each random enemy burst gain; a rival arcane card replaces it.
    /// </summary>
    protected float m_fEnemyBurstSpeed = 1f;
    /// <summary>
    /// Cap for m_fEnemyBurst; a rival arcane card with a positive BurstMax replaces it.
    /// </summary>
    protected float m_fEnemyMaxBurst = 300f;

    /// <summary>
    /// Set back to -1 on every frame of hero sub-state 1.
    /// </summary>
    protected int m_nSkillSlotHilight = -1;
    /// <summary>
    /// Right-aligned white label style whose font size scales with the screen; for example, a
    /// 1920-pixel-wide screen gives 1920 / 70 = 27.
    /// </summary>
    protected GUIStyle guiStyleS = new GUIStyle();

    /// <summary>
    /// Wave id string sent with UpdatePassMap; it stays empty when no wave id applies.
    /// </summary>
    protected string m_strWaveId = string.Empty;

    /// <summary>
    /// Hero slots in load order. The position in this list matches the nTag index of the model in
    /// m_gPlayer.
    /// </summary>
    protected List<CharacterSlot> m_lUseSlot = new List<CharacterSlot>();
    /// <summary>
    /// Rival slots in load order, indexed like m_gEnemy.
    /// </summary>
    protected List<CharacterSlot> m_lRivalUseSlot = new List<CharacterSlot>();

    /// <summary>
    /// True from the moment an automatic revive is scheduled until EndUseAutoPhoenix runs; while it
    /// is set, the play state skips all battle processing.
    /// </summary>
    protected bool m_bUseAutoPhoenix = false;

    /// <summary>
    /// Index in m_gPlayer of the hero loaded from selection entry 4, or -1 when there is none. That
    /// hero skips equipment stats, is left out of the alive and dead lists sent to the server, and
    /// enables the invite dialog.
    /// </summary>
    protected int m_nFriend = -1;
    /// <summary>
    /// Cleared back to -1 whenever every living hero is idle.
    /// </summary>
    protected int m_nCharCloseUpId = -1;
    protected float m_fCloseUpLengh = 3.0f;
    protected float m_fCloseUpAngle = 200f;
    /// <summary>
    /// Besides these values, -1 means no exit was chosen, which marks the battle as lost;
    /// CBPassMapNoRevive sends failure analytics only in that case.
    /// </summary>
    protected int m_nExitType = -1; // 0-> To Prepare 1-> To Home 

    /// <summary>
    /// State saved when the give-up dialog opens, so that cancelling the dialog can resume exactly
    /// where play stopped.
    /// </summary>
    protected int m_nStateBeforePause = -1;

    /// <summary>
    /// Camera index saved when the item button is pressed, and restored when the item turn ends or
    /// is cancelled.
    /// </summary>
    protected int m_nCurcamBeforeItem = -1;

    /// <summary>
    /// Set when the battle was entered from SceneUnderWorld. It picks the analytics label and the
    /// underworld result screen, and it is passed to the exp calculation.
    /// </summary>
    protected bool m_bBattleUnderWorld = false;

    protected int numMonInstage = -1;

    /// <summary>
    /// Attacker and target pair last drawn on the queue. -5 can never equal a real index, so
    /// writing it forces ShowTargetOnQueue to redraw on the next frame.
    /// </summary>
    protected int nCurentAttackerOnQue = -5;
    protected int nCurentTargetOnQue = -5;
    /// <summary>
    /// Wires up the scene once. It clears the character cache, and when both the scene manager and
    /// the asset loader are ready it looks up every UI object by name, creates cursors and arrows,
    /// detects arena mode, hooks up the buttons, and finally starts the battle through
    /// InitialBattle and the story runtime.
    /// </summary>
    private void Start()
    {
        s_bTest = true;
        ScenePrepareS.ClearCacheChar();

        // If either loader isn't ready, none of the setup below runs and m_nState keeps its
        // initial value.
        if (!SceneManage.IsReady() || !ABLoader.IsReady()) return;
        m_bClearCache = false;
        GamePlay.data.Player.ResetQueuePoint();

        {
            m_DMGText = (GameObject)Resources.Load("damagetext/damagetext_num");

            m_camUIRoot = GameObject.Find("Camera_UI");
            m_camUI = m_camUIRoot.transform.Find("UI_CameraQueue").GetComponent<Camera>();
            m_defaultCamera = GameObject.Find("CenematicCam");
            m_SkillName = GameObject.Find("SkillName").GetComponent<SkillNameShow>();
            m_SkillName.gameObject.SetActive(false);

            m_CursorCircle = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("charSelectCircle/charSelectCircleP"));
            m_CursorCircle.SetActive(false);

            // Screen-space y of the skill lock marker. Target selection ignores any touch whose y
            // is below this value, so taps on the skill bar area never pick a character.
            m_fLockPos = GameObject.FindWithTag("ui_cam").GetComponent<Camera>().WorldToScreenPoint(GameObject.Find("ui_skill_lock").transform.position).y;
            // A non-null rival record marks an arena battle. Auto mode is saved and switched off
            // (CBEndArena restores it), and the UI camera stays hidden until the arena intro ends.
            if (GamePlay.m_jsRival != null)
            {
                m_bArenaAutoModeBackUp = GamePlay.s_bAutomode;
                m_bArenaBattle = true;
                GamePlay.s_bAutomode = false;
                m_camUIRoot.SetActive(false);
            }
            // Five arrows of each kind are created up front, one for each possible hero slot, and
            // kept inactive until needed.
            m_ArrowCursorItem = new GameObject[5];
            m_ArrowCursor = new GameObject[5];
            GameObject gArrowItem = (GameObject)UnityEngine.Resources.Load("arrow/ArrowCursorItem");
            GameObject gArrow = (GameObject)UnityEngine.Resources.Load("arrow/ArrowCursor");
            for (int na = 0; na < 5; na++)
            {
                m_ArrowCursorItem[na] = GameObject.Instantiate(gArrowItem) as GameObject;
                m_ArrowCursorItem[na].SetActive(false);
                m_ArrowCursor[na] = GameObject.Instantiate(gArrow) as GameObject;
                m_ArrowCursor[na].SetActive(false);
            }

            // AnimaMask //
            {
                m_journeyBar = ((GameObject)GameObject.Instantiate(Resources.Load("Battle_UI/journey_bar"))).GetComponent<JourneyBar>();
                m_journeyBar.Hide();

                TypogenicText textRival = GameObject.Find("text_arcane_rival").GetComponent<TypogenicText>();
                textRival.Text = string.Empty;

                m_textArcane = GameObject.Find("text_arcane").GetComponent<TypogenicText>();
                m_textArcane.Text = string.Empty;

                m_skillInfoDlg = GameObject.Find("skillInfoDlg").GetComponent<SkillInfoDialog>();
                m_skillInfoDlg.Hide();
            }
            // SKILL BUTTOM //
            {
                m_SkillButton = GameObject.Find("Skill_Interface").GetComponent<SkillButton>();

                m_QueList = GameObject.Find("QuePlateList").GetComponent<QueList>();

                m_btSetting = GameObject.Find("Setting").GetComponent<HudInput>();
                m_btGiveUp = GameObject.Find("MenuButton").transform.Find("bt_giveup").GetComponent<HudInput>();
                m_bSpeed = GameObject.Find("ButtonSpeed").GetComponent<HudInput>();
                m_bAuto = GameObject.Find("ButtonAuto").GetComponent<HudInput>();

                m_UIMoney = GameObject.Find("UI_Money");

                // When the queue gains a new entry, the cached attacker and target pair is reset
                // so the target marker is drawn again.
                m_QueList.SetQueueChangeCallBack(OnAddNewQue);

                m_bSpeed.gameObject.SetActive(s_bUse2xAndAuto);
                m_bAuto.gameObject.SetActive(s_bUse2xAndAuto);

                m_btSetting.gameObject.SetActive(s_bUse2xAndAuto);

                m_SkillButton.m_bArenaFight = m_bArenaBattle;
                // Arena battles offer give-up instead of settings; both buttons go through
                // ProcessInput.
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

                m_btSetting.SetMouseUpCallback(ProcessInput);
                m_btGiveUp.SetMouseUpCallback(ProcessInput);
                // Toggles only between 1 and 1.7. Any other stored speed is left unchanged, but
                // the label still reads "x 2" because UpdateButtonSpeed treats every value other
                // than 1 that way.
                m_bSpeed.SetMouseUpCallback((GameObject obj) =>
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
                    // The new speed is applied to Unity's time scale immediately, so every timer
                    // driven by deltaTime in Update speeds up too.
                    Time.timeScale = GamePlay.data.GameSpeed;
                });
                m_bAuto.SetMouseUpCallback((GameObject obj) =>
                {
                    // The auto flag is read each frame by ProcessHero, ProcessItemState and
                    // FindIdCharAlive, so the change takes effect on the next frame.
                    GamePlay.s_bAutomode = !GamePlay.s_bAutomode;
                    UpdateButtonAuto();
                });

                // Item Button //
                m_ItemButtom = GameObject.Find("Item_Interface").GetComponent<BattleItemButton>();
            }

            // TEST DELETE MAP
            {
                // The scene object named chp00_setA01 is removed before the real stage model is
                // loaded by InitialBattle.
                Vector3 vStartCam = GameObject.Find("chp00_setA01").transform.position;
                Destroy(GameObject.Find("chp00_setA01"));
                guiStyleS.alignment = TextAnchor.UpperRight;
                guiStyleS.normal.textColor = Color.white;
                // Font size scales with screen width; for example, 1280 pixels gives 18.
                guiStyleS.fontSize = Screen.width / 70;
                SceneManage.m_bLoadResource = true;
                // InitialBattle sets m_nState to 999, so Update stays idle until the stage's
                // bundles are ready.
                InitialBattle();
                SceneManage.m_bMainSceneInit = true;
                StoryRuntime.Get().RunStory();
                // The star calculator is built from the stage's monster count and boss flag, and
                // it reads from this scene.
                m_starCal = new StarCalculate(m_CurrentStage.GetNumMonsterInStage(), m_CurrentStage.IsHaveBoss(), this);
            }
        }
    }

    /// <summary>
    /// Prepares one wave. Start calls it for the first wave and state 200 calls it again after the
    /// fade for the next. It picks the stage, sends progress analytics, sets up coin drops, applies
    /// the speed and auto buttons, then parks Update in state 999 while the stage's asset bundles
    /// load; EndPrepare then switches to state 0.
    /// </summary>
    private void InitialBattle()
    {
        m_CurrentStage = GamePlay.GetCurrentStage();
        m_nCurrentDiff = GamePlay.GetCurrentMap().m_nCurrentDifficult;
        s_bMoneyDrop = false;
        if (!m_bArenaBattle)
        {
            // The analytics label depends on the scene the battle came from: underworld when it
            // came from SceneUnderWorld, story otherwise.
            if (!s_strFromScene.Equals("SceneUnderWorld"))
            {
                SendAnalytic.SendStoryProgress("story", 0, 0, m_nCurrentDiff);
            }
            else
            {
                m_bBattleUnderWorld = true;
                SendAnalytic.SendStoryProgress("underworld", 0, 0, m_nCurrentDiff);
            }

            // Coins are only configured when the stage drops money.
            if (m_CurrentStage.MONEYDROP > 0)
            {
                // The stage's money is spread evenly over its monsters; for example, MONEYDROP 300
                // with 6 monsters gives each coin a value of 50.
                CoinDrop.m_fCoinValue = ((float)m_CurrentStage.MONEYDROP) / ((float)m_CurrentStage.GetNumMonsterInStage());
                UIBattleMoney.SetGoldMax(m_CurrentStage.MONEYDROP);
                s_bMoneyDrop = true;
            }
        }
        else
        {
            // Arena battles report the rival's player id instead of story progress.
            string strPID = GamePlay.m_jsRival["pid"].ToString();
            SendAnalytic.SendArenaBattleProgress(GamePlay.data.Player.PLAYERID, strPID, "start battle");
        }

        m_UIMoney.SetActive(s_bMoneyDrop);
        // State 999 makes Update return at once until EndPrepare runs.
        m_nState = 999;
        Time.timeScale = GamePlay.data.GameSpeed;
        UpdateButtonSpeed();
        UpdateButtonAuto();

        m_nSoundState = 0;
        // The coroutine calls EndPrepare when every bundle for the stage is ready.
        StartCoroutine(m_CurrentStage.PrepareAllAssetBundleInStage(EndPrepare, this));
    }

    /// <summary>
    /// Callback from the stage bundle coroutine. State 0 with sub-state 0 makes the next Update
    /// call InitData.
    /// </summary>
    private void EndPrepare()
    {
        m_nState = 0;
        m_nSubState = 0;
    }

    /// <summary>
    /// Callback for the map model. It destroys the previous wave's map if one exists, gives the new
    /// map the main camera, moves it to the Water layer, and counts one finished load.
    /// </summary>
    private void StageLoadDone(GameObject go, int nTag)
    {
        if (m_gBattleMap != null)
        {
            Destroy(m_gBattleMap.gameObject);
        }
        m_gBattleMap = go.GetComponent<GameBattleMap>();
        m_gBattleMap.m_gCam = m_MainCam;
        GameUtil.ChangeLayers(LayerMask.NameToLayer("Water"), m_gBattleMap.gameObject);
        ++m_nNumDone;
    }

    /// <summary>
    /// Callback for a hero model, or a direct call when the previous wave's model is reused
    /// (bContinue true). Fresh models get slot data, equipment, passives and arcane burst setup;
    /// both paths reapply arcane effects, HP, spawn position and a new HP bar, then count one
    /// finished load.
    /// </summary>
    private void HeroLoadDone(GameObject go, int nTag, bool bContinue = false)
    {
        if (!bContinue)
        {
            // Fresh load: the slot at the same index in m_lUseSlot supplies this hero's data.
            m_gPlayer[nTag] = go.GetComponent<GameCharacter>();

            m_lUseSlot[nTag].SetDataPlayToGameCharacter(m_gPlayer[nTag], m_arcanePlayer);
            m_gPlayer[nTag].ResetSkillEffectForAttack();

            // The friend slot is prepared with equipment turned off; every other hero's equipment
            // is applied to its stats.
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
            GamePlay.data.Player.BurstStartWithArcane(m_arcanePlayer);
        }

        // A card aimed at heroes is applied again on every wave, whether the model is fresh or
        // reused.
        if (m_arcanePlayer != null && m_arcanePlayer.Target.Equals("hero"))
        {
            m_gPlayer[nTag].EffectByArcaneCard(m_arcanePlayer);
        }
        // Battle knowledge, such as the turn counters, starts over for each wave.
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

        // On later waves, living heroes get back the HP saved when the previous wave was cleared.
        // On the first battle, the arena raises the HP multiplier to 1.7 and every hero is given a
        // very large HP value.
        if (!m_bFirstInBattle)
        {
            if (m_gPlayer[nTag].IsAlive())
            {
                m_gPlayer[nTag].SetHP(m_nHeroHp[nTag]);
            }
        }
        else
        {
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

        GameObject go2Start =
            (GameObject)Resources.Load("Battle_UI/HeroPosStart");
        GameObject go2Stop =
            (GameObject)UnityEngine.Resources.Load("Battle_UI/HeroPos");
        // The position prefabs hold one child group for each team size; for example, 3 heroes use
        // HeroPos_3, and its children 0 to 2 are the three spots.
        Transform tPosStart = go2Start.transform.Find("HeroPos_" + m_gPlayer.Length);
        Transform tPosStop = go2Stop.transform.Find("HeroPos_" + m_gPlayer.Length);
        Transform trHeroPos_Start = tPosStart.GetChild(nTag).transform;
        Transform trHeroPos_End = tPosStop.GetChild(nTag).transform;
        // The hero appears at the start spot, and m_vStartPos records the end spot used later when
        // repositioning.
        m_gPlayer[nTag].transform.position = trHeroPos_Start.position;
        m_gPlayer[nTag].transform.rotation = trHeroPos_Start.rotation;
        m_gPlayer[nTag].m_vStartPos = trHeroPos_End.position;
        // Arena battles and battles without the victory sequence place heroes directly at the end
        // spot.
        if (m_bArenaBattle || !s_bShowVictory)
        {
            m_gPlayer[nTag].transform.position = trHeroPos_End.position;
        }

        // InitDataENM1 destroys the old bars and nulls this list before loading, so each wave
        // builds a new list.
        if (m_arrHpBar == null)
        {
            m_arrHpBar = new ArrayList();
        }

        GameObject go3 = GameObject.Instantiate(m_goMiniHPBar) as GameObject;
        GameHpBar hpbar = go3.GetComponent<GameHpBar>();

        m_arrHpBar.Add(hpbar);

        hpbar.m_gcOwner = m_gPlayer[nTag];

        m_gPlayer[nTag].m_HpBar = hpbar;

        // A hero already at zero HP gets a hidden bar and a hidden model parked at the end spot;
        // living heroes are set to state 0, which IsCanAttack treats as idle.
        if (m_gPlayer[nTag].chStat.HP <= 0)
        {
            hpbar.gameObject.SetActive(false);
            m_gPlayer[nTag].gameObject.SetActive(false);
            m_gPlayer[nTag].transform.position = m_gPlayer[nTag].m_vStartPos;
        }
        else
        {
            m_gPlayer[nTag].m_nState = 0;
        }

        m_gPlayer[nTag].DropGuard();
        // The model survives scene loads; only ClearModelCache destroys it, which lets the next
        // wave reuse it.
        DontDestroyOnLoad(m_gPlayer[nTag]);
        // Counted once for each hero, whether the model is fresh or reused.
        ++m_nNumDone;
    }

    /// <summary>
    /// Callback for an enemy model. It fills stats and skills from the enemy data at the clamped
    /// level, sets the attack count, places the enemy from the stage layout or the generic one, and
    /// gives it an HP bar, marked as a boss bar when this index is the stage's boss.
    /// </summary>
    private void EnemyLoadDone(GameObject go, int nTag)
    {
        // The data is looked up again from m_EnemySelected using the compact load index.
        var enemyData = HeroDataBase.CharData("mo" + m_EnemySelected[nTag]);
        m_gEnemy[nTag] = go.GetComponent<GameCharacter>();

        m_gEnemy[nTag].SetCharacterData(enemyData);

        // Clamps the level index; for example, MaxLevel 50 with s_nEnemyLV 60 uses index 49 and
        // shows level 50.
        int nLvForUse = s_nEnemyLV;
        if (nLvForUse >= enemyData.MaxLevel - 1)
        {
            nLvForUse = enemyData.MaxLevel - 1;
        }
        m_gEnemy[nTag].CurrentLevel = nLvForUse + 1; ;
        m_gEnemy[nTag].SetStat(enemyData.GetChStat(nLvForUse));
        m_gEnemy[nTag].SetSkill(enemyData.GetSkill(1, 1, 1, 1, 1));

        m_gEnemy[nTag].m_mainCam = m_MainCam;
        m_gEnemy[nTag].ResetSkillEffectForAttack();
        m_gEnemy[nTag].UsePassiveSkill();
        m_gEnemy[nTag].PrepareBaseATKMAG();

        m_gEnemy[nTag].m_gBattleMap = m_gBattleMap;
        // The suffix numbers enemies after the heroes, the same way as queue ids; for example,
        // with 3 heroes enemy 0 becomes " 3".
        m_gEnemy[nTag].name = m_gEnemy[nTag].name + " " + (m_gPlayer.Length + nTag);
        m_gEnemy[nTag].m_bEnemy = true;
        m_gEnemy[nTag].m_pSceneBattle = this;
        m_gEnemy[nTag].SetHP(99999999);
        m_gEnemy[nTag].m_bShadow = true;

        // Special Monster in stage //
        if (m_gEnemy[nTag].GetStaticCharData().HeroID == 139 ||
           m_gEnemy[nTag].GetStaticCharData().HeroID == 145 ||
           m_gEnemy[nTag].GetStaticCharData().HeroID == 157 ||
           m_gEnemy[nTag].GetStaticCharData().HeroID == 175 ||
           m_gEnemy[nTag].GetStaticCharData().HeroID == 181 ||
           m_gEnemy[nTag].GetStaticCharData().HeroID == 193 ||
           m_gEnemy[nTag].GetStaticCharData().HeroID == 194)
        {
            // These monster ids act twice per turn. ProcessEnemy sub-state 1 sends the enemy back
            // to sub-state 0 until IsUseAllAtkTurn reports both attacks used.
            m_gEnemy[nTag].SetAttackPerTurn(2);
        }
        else
        {

            m_gEnemy[nTag].SetAttackPerTurn(1); 
        }
        // Resets the per-turn attack counter to the value just set.
        m_gEnemy[nTag].RestoreAttackPerTurn();

        // Spawn Position //
        GameObject srcEnemyPos = (GameObject)UnityEngine.Resources.Load("battle_pos/EnemyPos_" + m_CurrentStage.PrefabsName);
        Transform tPosStop = null;
        Transform tPosStart = null;
        // Without a stage-specific layout, the generic prefab's EnemyPos_N group for the current
        // enemy count is used; a stage layout indexes its children directly by enemy index.
        if (srcEnemyPos == null)
        {
            srcEnemyPos = (GameObject)UnityEngine.Resources.Load("Battle_UI/EnemyPos");
            tPosStop = srcEnemyPos.transform.Find("EnemyPos_" + m_gEnemy.Length);
            tPosStart = tPosStop.GetChild(nTag).transform;
        }
        else
        {
            tPosStart = srcEnemyPos.transform.GetChild(nTag).transform;
        }

        m_gEnemy[nTag].transform.position = tPosStart.position;
        m_gEnemy[nTag].transform.rotation = tPosStart.rotation;
        // For enemies, the spawn spot and m_vStartPos are the same point.
        m_gEnemy[nTag].m_vStartPos = tPosStart.position;

        if (m_arrHpBarEnemy == null)
        {
            m_arrHpBarEnemy = new ArrayList();
        }

        GameObject go3 = GameObject.Instantiate(m_goMiniHPBar) as GameObject;
        GameHpBar hpbar = go3.GetComponent<GameHpBar>();

        m_arrHpBarEnemy.Add(hpbar);

        hpbar.m_gcOwner = m_gEnemy[nTag];

        // The bar of the stage's boss index switches to boss mode.
        if (m_CurrentStage.BossId == nTag)
        {
            hpbar.m_bBossMode = true;
        }

        m_gEnemy[nTag].m_HpBar = hpbar;

        ++m_nNumDone;
    }

    /// <summary>
    /// Arena counterpart of EnemyLoadDone. The rival's slot data and arcane card shape the enemy,
    /// the card's burst settings replace the enemy burst defaults, the HP multiplier is doubled in
    /// the arena, and the enemy is placed from the generic layout with an HP bar.
    /// </summary>
    private void RivalLoadDone(GameObject go, int nTag)
    {
        m_gEnemy[nTag] = go.GetComponent<GameCharacter>();
        m_lRivalUseSlot[nTag].SetDataPlayToGameCharacter(m_gEnemy[nTag], m_arcaneRival);

        m_gEnemy[nTag].m_mainCam = m_MainCam;
        m_gEnemy[nTag].ResetSkillEffectForAttack();
        m_gEnemy[nTag].UsePassiveSkill();
        m_gEnemy[nTag].PrepareEquipmentToStat(false);
        m_gEnemy[nTag].PrepareBaseATKMAG();

        m_gEnemy[nTag].m_gBattleMap = m_gBattleMap;
        m_gEnemy[nTag].name = m_gEnemy[nTag].name + " " + (m_gPlayer.Length + nTag);
        m_gEnemy[nTag].m_bEnemy = true;
        m_gEnemy[nTag].m_pSceneBattle = this;

        m_gEnemy[nTag].m_bShadow = true;
        // PrepareRivalArcane has already run by the time any rival callback arrives, so
        // m_arcaneRival is settled here.
        if (m_arcaneRival != null)
        {
            if (m_arcaneRival.Target.Equals("hero"))
            {
                m_gEnemy[nTag].EffectByArcaneCard(m_arcaneRival);
            }

            // BurstMax and BurstStart override the defaults only when positive, while
            // BurstMultiply is always copied.
            if (m_arcaneRival.BurstMax > 0)
            {
                m_fEnemyMaxBurst = m_arcaneRival.BurstMax;
            }

            if (m_arcaneRival.BurstStart > 0)
            {
                m_fEnemyBurst = m_arcaneRival.BurstStart;
            }

            m_fEnemyBurstSpeed = m_arcaneRival.BurstMultiply;
        }

        // The arena doubles enemy HP through the multiplier before the HP is set.
        if (m_bArenaBattle)
        {
            m_gEnemy[nTag].chStat.m_fHpMaxMultiply = 2.0f;
        }
        else
        {
            m_gEnemy[nTag].chStat.m_fHpMaxMultiply = 1f;
        }
        m_gEnemy[nTag].SetHP(99999999);

        // Rivals always use the generic enemy layout for the rival count.
        GameObject go2 = (GameObject)UnityEngine.Resources.Load("Battle_UI/EnemyPos");
        Transform tPos = go2.transform.Find("EnemyPos_" + m_gEnemy.Length);
        Transform trHeroPos_Start = tPos.GetChild(nTag).transform;
        m_gEnemy[nTag].transform.position = trHeroPos_Start.position;
        m_gEnemy[nTag].transform.rotation = trHeroPos_Start.rotation;
        m_gEnemy[nTag].m_vStartPos = trHeroPos_Start.position;

        if (m_arrHpBarEnemy == null)
        {
            m_arrHpBarEnemy = new ArrayList();
        }

        GameObject go3 = GameObject.Instantiate(m_goMiniHPBar) as GameObject;
        GameHpBar hpbar = go3.GetComponent<GameHpBar>();

        m_arrHpBarEnemy.Add(hpbar);

        hpbar.m_gcOwner = m_gEnemy[nTag];

        ++m_nNumDone;
    }

    /// <summary>
    /// Entry point of the prepare state: records the start time, sets whether items may be used
    /// (not in the arena), starts either the story or the arena loading, then starts the main
    /// camera.
    /// </summary>
    private void InitData()
    {
        m_fPrepareTime = Time.time;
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

    /// <summary>
    /// Loads the rival's arcane card and keeps it only if the rival's team (up to four characters)
    /// can use it; otherwise m_arcaneRival becomes null and no rival header is shown.
    /// </summary>
    private void PrepareRivalArcane()
    {
        m_arcaneRival = GamePlay.GetArcaneInRivalTeam();
        if (m_arcaneRival != null)
        {
            List<CharacterSlot> lSlot = new List<CharacterSlot>();
            for (int n = 0; n < 4; n++)
            {
                CharacterSlot cha = GamePlay.GetCharacterInRivalTeam(n);
                if (cha != null)
                {
                    lSlot.Add(cha);
                }
            }

            TypogenicText textRival = GameObject.Find("text_arcane_rival").GetComponent<TypogenicText>();
            if (m_arcaneRival.IsRivalCanUse(lSlot.ToArray()))
            {
                // The localised header has its %s placeholder replaced by the card title.
                textRival.Text = GameUtil.TEXT("battle_arcane_show_rival_header").Replace("%s", m_arcaneRival.Title);
            }
            else
            {
                m_arcaneRival = null;
            }
        }
    }

    /// <summary>
    /// Picks the player's enabled arcane card, from team 9 in the arena (the team
    /// StartLoadHeroArenaTeam loads) or from the current team otherwise, and shows its header when
    /// there is one.
    /// </summary>
    private void PrepareHeroArcane()
    {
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

    /// <summary>
    /// Builds a character slot for each nonzero entry among the first four selections and then for
    /// the friend entry, each with the stat row from s_nHeroLV and a level cap of 200. On the first
    /// battle models load asynchronously through HeroLoadDone; on later waves the existing model is
    /// passed straight in.
    /// </summary>
    private void StartLoadHero(int nId)
    {
        // nTag counts only filled entries, so tags are compact; for example, {8, 0, 5, 0, 12}
        // gives team tags 0 and 1 and friend tag 2.
        int nTag = 0;
        for (int n = 0; n < 4; n++)
        {
            if (m_heroSelected[n] != 0)
            {
                CharacterSlot cha = new CharacterSlot();
                cha.m_strCharName = string.Format("he{0}", m_heroSelected[n]);
                cha.m_strCharId = "999999999";
                // Experience is set to that stat row's EXP value minus one before
                // UpdateData(false) runs.
                cha.m_nExp = (int)HeroDataBase.CharData(cha.m_strCharName).GetChStat(s_nHeroLV).EXP - 1;
                cha.m_nLevelMax = 200;
                cha.UpdateData(false);

                if (cha != null)
                {
                    m_lUseSlot.Add(cha);
                    // Hero Assetbundle //
                    if (m_bFirstInBattle)
                    {
                        // The tag is passed back to the callback as n2 and becomes the index into
                        // m_gPlayer.
                        cha.GetModelGameObject(this, (GameObject go, int n2) =>
                        {
                            HeroLoadDone(go, n2, false);
                        }, nTag);
                    }
                    else
                    {
                        // Later waves call the callback synchronously with the model already at
                        // that index.
                        HeroLoadDone(m_gPlayer[nTag].gameObject, nTag, true);
                    }
                    ++nTag;
                }
            }
        }

        // The friend is always appended after the team, so m_nFriend equals the team count.
        if (m_heroSelected[4] != 0)
        {
            CharacterSlot cha = new CharacterSlot();
            cha.m_strCharName = string.Format("he{0}", m_heroSelected[4]);
            cha.m_strCharId = "999999999";
            cha.m_nExp = (int)HeroDataBase.CharData(cha.m_strCharName).GetChStat(s_nHeroLV).EXP - 1;
            cha.m_nLevelMax = 200;
            cha.UpdateData(false);
            m_lUseSlot.Add(cha);
            m_nFriend = nTag;

            // Friend Assetbundle //
            if (m_bFirstInBattle)
            {
                cha.GetModelGameObject(this, (GameObject go, int n2) =>
                {
                    HeroLoadDone(go, n2, false);
                }, nTag);
            }
            else
            {
                HeroLoadDone(m_gPlayer[nTag].gameObject, nTag, true);
            }
        }
    }

    /// <summary>
    /// Starts one asynchronous bundle load per nonzero enemy entry, with compact tags, and
    /// EnemyLoadDone fills m_gEnemy at each tag.
    /// </summary>
    private void StartLoadMon(int nId)
    {
        int nTag = 0;
        for (int n = 0; n < 5; n++)
        {
            if (m_EnemySelected[n] != 0)
            {
                var enemyData = HeroDataBase.CharData("mo" + m_EnemySelected[n]);
                StartCoroutine(ABLoader.InstFromAssetBundleAsync(enemyData.Prefab, enemyData.Prefab, new Action<GameObject, int>(EnemyLoadDone), nTag));
                ++nTag;
            }
        }
    }

    /// <summary>
    /// Arena hero loading: decides the arcane card first, then loads each non-null character of
    /// team 9 with compact tags, reusing models on later battles the same way StartLoadHero does.
    /// </summary>
    private void StartLoadHeroArenaTeam()
    {
        int nTag = 0;

        PrepareHeroArcane();

        for (int n = 0; n < 4; n++)
        {
            CharacterSlot cha = GamePlay.GetTeam(9).Character(n);
            if (cha != null)
            {
                m_lUseSlot.Add(cha);
                // Hero Assetbundle //
                if (m_bFirstInBattle)
                {
                    cha.GetModelGameObject(this, (GameObject go, int n2) =>
                    {
                        HeroLoadDone(go, n2, false);
                    }, nTag);
                }
                else
                {
                    HeroLoadDone(m_gPlayer[nTag].gameObject, nTag, true);
                }

                ++nTag;
            }
        }
    }

    /// <summary>
    /// The rival's arcane card must be settled before any RivalLoadDone callback runs, because
    /// those callbacks read it; loading then follows the same compact tagging.
    /// </summary>
    private void StartLoadRivalTeam()
    {
        PrepareRivalArcane();

        int nTag = 0;
        for (int n = 0; n < 4; n++)
        {
            CharacterSlot cha = GamePlay.GetCharacterInRivalTeam(n);
            if (cha != null)
            {
                m_lRivalUseSlot.Add(cha);
                cha.GetModelGameObject(this, RivalLoadDone, nTag);
                ++nTag;
            }
        }
    }

    /// <summary>
    /// Story-battle setup. It loads the stage model, works out the first-battle flag from whether
    /// the model arrays exist, destroys the previous wave's bars and enemies, then loads heroes and
    /// enemies and sets which side strikes first.
    /// </summary>
    private void InitDataENM1()
    {
        // Reset before any load starts, because reused heroes count themselves synchronously
        // inside StartLoadHero.
        m_nNumDone = 0;

        // Map //
        m_MainCam = m_defaultCamera.GetComponent<GameCamera>();
        m_MainCam.m_ScBat = this;

        m_CurrentStage.LoadStageModel(this, StageLoadDone);

        // Hero //
        int arrayCount = 0;
        // The hero array holds every positive entry of the selection, the friend included.
        for (int n = 0; n < m_heroSelected.Length; n++)
        {
            if (m_heroSelected[n] > 0)
            {
                arrayCount++;
            }
        }

        GameObject go = GameObject.Find("TargetWindows3D");
        // The flag defaults to false and becomes true only if either array still has to be
        // created.
        m_bFirstInBattle = false;
        if (GameObject.Find("TargetWindows3D") != null)
        {
            UnityEngine.Object.Destroy(GameObject.Find("TargetWindows3D"));
        }
        m_goMiniHPBar = (GameObject)Resources.Load("HeroHpBar");
        if (m_gPlayer == null)
        {
            m_bFirstInBattle = true;
            m_gPlayer = new GameCharacter[arrayCount];
        }
        if (m_nHeroHp == null)
        {
            // first battle
            m_bFirstInBattle = true;
            m_nHeroHp = new int[arrayCount];
        }

        // Clear HPBar Player & Enemy //
        if (m_arrHpBar != null)
        {
            // Old hero bars must be destroyed before StartLoadHero, since reused heroes add their
            // new bars synchronously during that call.
            for (int n = 0; n < m_arrHpBar.Count; n++)
            {
                Destroy(((GameHpBar)m_arrHpBar[n]).gameObject);
            }
            m_arrHpBar = null;
        }

        StartLoadHero(0);

        // Enemy models are always rebuilt for each wave.
        if (m_gEnemy != null)
        {
            for (int n = 0; n < m_gEnemy.Length; n++)
            {
                Destroy(m_gEnemy[n].gameObject);
            }

            m_gEnemy = null;
        }

        if (m_arrHpBarEnemy != null)
        {
            for (int n = 0; n < m_arrHpBarEnemy.Count; n++)
            {
                Destroy(((GameHpBar)m_arrHpBarEnemy[n]).gameObject);
            }
            m_arrHpBarEnemy = null;
        }

        // The enemy array holds one place for each positive enemy entry.
        arrayCount = 0;
        for (int n = 0; n < m_EnemySelected.Length; n++)
        {
            if (m_EnemySelected[n] > 0)
            {
                arrayCount++;
            }
        }
        m_gEnemy = new GameCharacter[arrayCount];

        StartLoadMon(0);

        bool bHeroFirst = false;
        if (m_arcanePlayer != null)
        {
            bHeroFirst = m_arcanePlayer.FirstStrike;
        }

        // Only the player's arcane card can grant first strike here; 1 means heroes go first and 0
        // means no side has it.
        m_QueList.m_FirstStrikeSide = 0;
        if (bHeroFirst)
        {
            m_QueList.m_FirstStrikeSide = 1;
        }
    }

    /// <summary>
    /// Arena setup: loads the arena map bundle, sizes the hero and rival arrays from the arena
    /// counts, loads both teams with their arcane cards, and resolves first strike.
    /// </summary>
    private void InitDataPVP1()
    {
        m_nNumDone = 0;

        // Map //
        m_MainCam = m_defaultCamera.GetComponent<GameCamera>();
        m_MainCam.m_ScBat = this;

        // The map goes through StageLoadDone just like a story stage and counts as the one extra
        // load.
        StartCoroutine(ABLoader.InstFromAssetBundleAsync("arena_seta01", "arena_seta01", new Action<GameObject, int>(StageLoadDone), 0));

        // Hero //
        int arrayCount = GamePlay.numHeroInArena;

        m_bFirstInBattle = false;
        // Unlike the story path, the object is destroyed without a null check.
        Destroy(GameObject.Find("TargetWindows3D").gameObject);
        m_goMiniHPBar = (GameObject)Resources.Load("HeroHpBar");
        if (m_gPlayer == null)
        {
            m_bFirstInBattle = true;
            m_gPlayer = new GameCharacter[arrayCount];
        }
        if (m_nHeroHp == null)
        {
            // first battle
            m_bFirstInBattle = true;
            m_nHeroHp = new int[arrayCount];
        }

        StartLoadHeroArenaTeam();

        // Enemy //
        arrayCount = GamePlay.numRivalInArena;
        m_gEnemy = new GameCharacter[arrayCount];

        StartLoadRivalTeam();

        // Arcane //
        bool bHeroFirst = false;
        // First strike goes to a side only if that side alone has it: hero only gives 1, rival
        // only gives 2, both or neither give 0.
        bool bRivalFirst = false;
        if (m_arcanePlayer != null)
        {
            bHeroFirst = m_arcanePlayer.FirstStrike;
        }
        if (m_arcaneRival != null)
        {
            bRivalFirst = m_arcaneRival.FirstStrike;
        }
        m_QueList.m_FirstStrikeSide = 0;
        if (bHeroFirst && !bRivalFirst)
        {
            m_QueList.m_FirstStrikeSide = 1;
        }
        if (!bHeroFirst && bRivalFirst)
        {
            m_QueList.m_FirstStrikeSide = 2;
        }
    }




    /// <summary>
    /// Returns the boss enemy, or null when the stage has no boss.
    /// </summary>
    private GameCharacter Boss()
    {
        if (!m_CurrentStage.IsHaveBoss()) return null;
        return m_gEnemy[(int)m_CurrentStage.BossId];
    }

    /// <summary>
    /// Leaves a story battle through the server: HP and cache are cleared, exit type 0 is recorded,
    /// and UpdatePassMap is sent with star "0"; CBPassMapNoRevive then loads ScenePrepareS.
    /// </summary>
    private void ExitFromOptionToHome()
    {
        SceneBattleS.m_nHeroHp = null;
        m_bClearCache = true;
        m_nExitType = 0;
        // A wave id of 3 is sent as "3"; zero or negative ids are sent as an empty string.
        m_strWaveId = string.Empty + GamePlay.data.CurrentWaveId;
        if (GamePlay.data.CurrentWaveId <= 0) m_strWaveId = string.Empty;
        CallService.Use(this).UpdatePassMap(CBPassMapNoRevive, string.Empty, m_CurrentStage.MapID, m_strWaveId, m_nCurrentDiff, "0", GamePlay.GetCurrentTeam().strCode, GetCharAlive(), GetCharDead(), GetItemUse(), string.Empty);
    }

    /// <summary>
    /// Leaves immediately without a server call: clears carried HP, marks the cache for clearing
    /// and fades to SceneSelectHeroForTest.
    /// </summary>
    private void ExitFromOption()
    {
        SceneBattleS.m_nHeroHp = null;
        m_bClearCache = true;
        m_nExitType = 1;
        SceneManage.SetNextSceneNameFade("SceneSelectHeroForTest", false, false);
    }

    /// <summary>
    /// Marks the battle for full cleanup without choosing a scene.
    /// </summary>
    private void ExitToMainMenu()
    {
        SceneBattleS.m_nHeroHp = null;
        m_bClearCache = true;
    }

    /// <summary>
    /// Arena defeat from the give-up button: the defeat popup appears after 0.2 seconds, the defeat
    /// jingle plays, state 7 is entered, the queue and skill bar are hidden, and the button is
    /// disabled with its callback removed so it cannot fire again.
    /// </summary>
    private void OnGiveUp()
    {
        Invoke("ShowResultArenaFail", 0.2f);
        SceneManage.PlayBGMusic("defeatjingle_final", false);

        m_nState = 7;
        m_nSubState = 0;

        m_QueList.gameObject.SetActive(false);
        m_SkillButton.gameObject.SetActive(false);

        m_btGiveUp.m_bEnable = false;
        m_btGiveUp.SetMouseUpCallback(null);
    }

    /// <summary>
    /// Shared handler for the setting and give-up buttons. Give-up opens a confirmation and freezes
    /// Update in state 999 while it is open; cancelling re-enables the button and restores the
    /// saved state. Any other object leaves through ExitFromOption.
    /// </summary>
    private void ProcessInput(GameObject obj)
    {
        if (obj == m_btGiveUp.gameObject)
        {
            m_btGiveUp.m_bEnable = false;
            m_nStateBeforePause = m_nState;
            GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("give_up_arena_title"), GameUtil.TEXT("give_up_arena"), () =>
            {
                OnGiveUp();
            }, delegate
            {
                m_btGiveUp.m_bEnable = true;
                m_nState = m_nStateBeforePause;
            }, "UI_2");
            // The dialog callbacks run later, so the pause is applied here after the saved state
            // was taken.
            m_nState = 999;
        }
        else
        {
            ExitFromOption();
        }
    }

    /// <summary>
    /// Locks the camera. A positive value is a one-based camera index; for example, 2 switches to
    /// camera 1.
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
    /// Minimises the current target's HP bar and maximises every other enemy bar; it does nothing
    /// while no target is set.
    /// </summary>
    private void ShowCurrentTargetBar()
    {
        if (m_nCurrentTarget < 0) return;

        // Clear Highlight Hp Bar
        if (m_nCurrentTarget == m_CurrentStage.BossId)
        {
            ((GameHpBar)m_arrHpBarEnemy[m_nCurrentTarget]).Minimize();
        }
        else
        {
            ((GameHpBar)m_arrHpBarEnemy[m_nCurrentTarget]).Minimize();
        }

        // Set Target HP Bar //
        foreach (GameHpBar hpbar in m_arrHpBarEnemy)
        {
            if (hpbar != m_arrHpBarEnemy[m_nCurrentTarget])
            {
                hpbar.Maximize();
            }
        }
    }

    private void HideCurrentTargetBar()
    {
        if (m_nCurrentTarget < 0) return;
    }

    internal void ShowCurrentHpBarCallBack()
    {
    }

    /// <summary>
    /// Reads the queue head and sets which side controls the turn: id 100 is an item turn (2), ids
    /// below the hero count are heroes (0), and higher ids are enemies (1). It also resets the
    /// sub-state, clears every pending counter, and invalidates the cached queue marker.
    /// </summary>
    private void CheckPlayerTurn()
    {
        m_nCurentAttacker = m_QueList.GetCurrentQueueId();
        m_nSubState = 0;

        // Id 100 is checked first because it would otherwise fall into the enemy range.
        if (m_nCurentAttacker == 100)
        {
            // Item Turn //
            m_ItemButtom.UpdateItem();
            m_nPlayerTurn = 2;
            m_nItemState = 0;
        }
        else
            if (m_nCurentAttacker > -1 && m_nCurentAttacker < m_gPlayer.Length)
        {
            // For example, with 3 heroes, id 2 is a hero turn and id 3 is enemy 0's turn.
            m_nPlayerTurn = 0;
        }
        else
                if (m_nCurentAttacker > m_gPlayer.Length - 1)
        {
            m_nPlayerTurn = 1;
        }

        // Pending counters never carry over into a new turn.
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            m_gPlayer[n].GetComponent<GameCharacter>().PrepareCounter = false;
        }

        for (int n = 0; n < m_gEnemy.Length; n++)
        {
            m_gEnemy[n].GetComponent<GameCharacter>().PrepareCounter = false;
        }

        // OnAddNewQue
        nCurentAttackerOnQue = -5;
        nCurentTargetOnQue = -5;
    }

    /// <summary>
    /// JSON array of the character ids of living heroes, the friend excluded, sent with pass-map
    /// requests.
    /// </summary>
    private JsonData GetCharAlive()
    {
        JsonData resultJsonData = new JsonData();
        resultJsonData.SetJsonType(JsonType.Array);
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            if (m_gPlayer[n].IsAlive() && (!m_gPlayer[n].m_bFriend))
            {
                resultJsonData.Add(m_gPlayer[n].m_CharacterSlotUse.CharID);
            }
        }
        return resultJsonData;
    }

    /// <summary>
    /// JSON array of the character ids of dead heroes, the friend excluded.
    /// </summary>
    private JsonData GetCharDead()
    {
        JsonData resultJsonData = new JsonData();
        resultJsonData.SetJsonType(JsonType.Array);
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            if ((!m_gPlayer[n].IsAlive()) && (!m_gPlayer[n].m_bFriend))
            {
                resultJsonData.Add(m_gPlayer[n].m_CharacterSlotUse.CharID);
            }
        }
        return resultJsonData;
    }

    /// <summary>
    /// The whole item bag as JSON, sent with pass-map and revive requests.
    /// </summary>
    private JsonData GetItemUse()
    {
        BattleItemBag bagUse = GamePlay.data.Player.ItemBag;
        return bagUse.JSON();
    }

    /// <summary>
    /// Sends story messages each play frame describing HP: enemy deaths and enemies below half HP,
    /// hero deaths and heroes at or below 10 percent, plus team-wide messages for any hero or all
    /// heroes being low.
    /// </summary>
    private void ProcessHeroEnemyGameMessage()
    {
        for (int n = 0; n < m_gEnemy.Length; n++)
        {
            if (m_gEnemy[n] != null)
            {
                if (!m_gEnemy[n].IsAlive())
                {
                    StorySystem.SendGameMessage("enemy " + n.ToString() + " die");
                }
                else
                {
                    // Strictly below half; for example, 499 of 1000 triggers the message and 500
                    // does not.
                    if (m_gEnemy[n].chStat.HP < m_gEnemy[n].chStat.HPMAX / 2)
                    {
                        StorySystem.SendGameMessage("enemy " + n.ToString() + " half hp");
                    }
                }
            }
        }

        bool bHaveCharnearDieInTeam = false;
        // Starts true and is cleared only by a living hero above the threshold, so a team with
        // every hero dead or low still sends "team hp 10%".
        bool bIsAllInTeamNearDie = true;
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            if (m_gPlayer[n] != null)
            {
                // For example, a total max HP of 1234 gives a threshold of 123, and any HP up to
                // 123 counts as low.
                int maxHpValue = (int)((int)m_gPlayer[n].chStat.GetAllHPMAX() * 0.1f);
                if (!m_gPlayer[n].IsAlive())
                {
                    StorySystem.SendGameMessage("hero " + n.ToString() + " die");
                }
                else
                    if (m_gPlayer[n].chStat.HP <= maxHpValue)
                {
                    bHaveCharnearDieInTeam = true;
                    StorySystem.SendGameMessage("hero " + n.ToString() + " hp 10%");
                }
                else
                {
                    bIsAllInTeamNearDie = false;
                }
            }
        }

        if (bHaveCharnearDieInTeam) StorySystem.SendGameMessage("hero in team hp 10%");
        if (bIsAllInTeamNearDie) StorySystem.SendGameMessage("team hp 10%");
    }

    /// <summary>
    /// Per-frame state machine for the whole scene; see the comment on m_nState for the meaning of
    /// each state. The closing story update runs on every frame that gets past the early returns.
    /// </summary>
    private void Update()
    {
        // Nothing runs while loaders are busy, while the scene is parked in 999, or while a battle
        // option menu is open.
        if (!ABLoader.IsReady() || !SceneManage.IsReady()) return;
        if (m_nState == 999) return;

        if (m_battleOption != null) return;

        // Process Queue //
        if (m_nState > 0 && m_nState != 99 && m_QueList.gameObject.activeSelf)
        {
            // The queue advances in every active state except the boss entry, and only while it is
            // visible.
            m_QueList.UpdateQue();
        }

        // Prepare Scene Data //
        if (m_nState == 0)
        {
            // Settings stay disabled until play begins.
            m_btSetting.m_bEnable = false;
            // InitData runs exactly once per prepare, then sub-state 1 waits for the loads.
            if (m_nSubState == 0)
            {
                InitData();
                m_nSubState = 1;
                m_fTime = 0.0f;
            }
            else
            if (m_nSubState == 1 &&
                m_nNumDone >= m_gPlayer.Length + m_gEnemy.Length + 1 &&
                SceneManage.m_adLoading == null)
            {
                // Waits for every hero, every enemy and the map, and for any loading overlay to
                // close; for example, 4 heroes and 3 enemies need 8 completions.
                m_nState = 1;
                m_nSubState = 0;
                m_fTime = 0.0f;

                // Setup Player and Enemy Data //
                for (int n = 0; n < m_gPlayer.Length; n++)
                {
                    // Characters that finished loading before the map got a null map, so the map
                    // is set again for everyone here.
                    m_gPlayer[n].m_gBattleMap = m_gBattleMap;
                }
                for (int n = 0; n < m_gEnemy.Length; n++)
                {
                    m_gEnemy[n].m_gBattleMap = m_gBattleMap;
                }

                // Destory Start Map Character //
                Destroy(GameObject.Find("EnemyPos"));
                // The position prefabs placed in the scene are no longer needed once everyone
                // stands in place.
                Destroy(GameObject.Find("HeroPosStart"));
                Destroy(GameObject.Find("HeroPos"));

                // The queue is rebuilt from the final arrays, which fixes the id layout of heroes
                // followed by enemies.
                m_QueList.m_gPlayer = m_gPlayer;
                m_QueList.m_gEnemy = m_gEnemy;
                m_QueList.ResetQueue(false);
                m_QueList.UpdateQue();

                // GUIBoss //
                if (m_BossBar == null)
                {
                    // The boss bar is created once and placed where the scene's BossHPBar marker
                    // stands; the marker itself is then destroyed.
                    GameObject goBar = (GameObject)Instantiate(Resources.Load("BossHPBar"));
                    m_BossBar = goBar.GetComponent<GameTargetBar3D>();
                    m_BossBar.transform.position = GameObject.Find("BossHPBar").transform.position;
                    m_BossBar.gameObject.SetActive(false);
                }
                Destroy(GameObject.Find("BossHPBar"));

                if (!m_bArenaBattle)
                {
                    // The boss gets its rage HP threshold and rage skill from the current wave,
                    // and the boss bar starts showing it.
                    if (m_CurrentStage.IsHaveBoss())
                    {
                        m_gEnemy[m_CurrentStage.BossId].BOSS = true;
                        m_gEnemy[m_CurrentStage.BossId].m_nBossAngryHP = m_CurrentStage.GetCurrentWave().BOSS_ANGRY_HP;
                        m_gEnemy[m_CurrentStage.BossId].m_skillEffectAngry = m_CurrentStage.GetCurrentWave().BOSS_ANGRY_SKILL;

                        ((GameTargetBar3D)m_BossBar).Show(m_gEnemy[m_CurrentStage.BossId]);
                    }

                    if (m_CurrentStage.IsHaveBoss())
                    {
                        SceneManage.PlayBGMusic("battleboss_final", true);
                    }
                    else
                    {
                        SceneManage.PlayBGMusic("battle_final", true);
                    }

                }
                else
                {
                    // The arena hides the queue and replaces the default camera with the arena
                    // intro camera.
                    m_QueList.gameObject.SetActive(false);
                    // Create Arena Cam
                    m_arenaStartCam = (GameObject)Instantiate(Resources.Load("Camera/arenaStart_cam"));
                    m_defaultCamera.SetActive(false);

                    SceneManage.PlayBGMusic("arena_battle", true);

                }
                SceneManage.m_bMainSceneInit = true;
                SceneManage.m_bLoadResource = false;
                // Clears the fade that state 200 left at full black.
                m_fFadeBlack = 0f;
            }
        }
        else
            // Prepare Hero Pos //
            if (m_nState == 1)
        {
            // Intro timing: after 0.1 seconds heroes start moving in, after a further 0.7 the
            // journey bar shows, and after a further 1 second arcane effects apply and play
            // begins.
            m_fTime += Time.deltaTime;

            if (m_nSubState == 0)
            {
                if (m_fTime > 0.1f)
                {
                    m_fTime = 0f;
                    m_nSubState = 1;

                    // Arena intros go to sub-state 6 and wait for the camera animation; without
                    // the victory sequence the journey bar step is skipped.
                    if (m_bArenaBattle)
                    {
                        m_nSubState = 6;
                        m_camUIRoot.SetActive(false);
                    }
                    else
                    if (!s_bShowVictory)
                    {
                        m_nSubState = 2;
                    }
                    for (int n = 0; n < m_gPlayer.Length; n++)
                    {
                        m_gPlayer[n].StartInMap();
                    }
                }
            }
            else
                if (m_nSubState == 1)
            {
                if (m_fTime > 0.7f)
                {
                    m_nSubState = 2;
                    m_fTime = 0f;
                    m_journeyBar.Show();
                }
            }
            else
                    if (m_nSubState == 2)
            {
                // Each side's arcane card affects its own characters, and a card aimed at enemies
                // also hits the other side with an effect that is not kept.
                if (m_fTime > 1f)
                {
                    // Use Arcane Card //
                    if (m_arcanePlayer != null)
                    {
                        for (int n = 0; n < m_gPlayer.Length; n++)
                        {
                            m_arcanePlayer.UseStartBattleArcane(m_gPlayer[n]);
                        }
                        if (m_arcanePlayer.Target.Equals("enemy"))
                        {
                            for (int n = 0; n < m_gEnemy.Length; n++)
                            {
                                m_gEnemy[n].EffectByArcaneCardNotKeep(m_arcanePlayer);
                            }
                        }
                    }

                    if (m_arcaneRival != null)
                    {
                        for (int n = 0; n < m_gEnemy.Length; n++)
                        {
                            m_arcaneRival.UseStartBattleArcane(m_gEnemy[n]);
                        }
                        if (m_arcaneRival.Target.Equals("enemy"))
                        {
                            for (int n = 0; n < m_gPlayer.Length; n++)
                            {
                                m_gPlayer[n].EffectByArcaneCardNotKeep(m_arcaneRival);
                            }
                        }
                    }
                    m_journeyBar.Out();



                    // Start Game //
                    m_nState = 2;
                    // Story hooks receive the ready messages, both the general one and the one for
                    // this map.
                    StorySystem.SendGameMessage("ready_battle");
                    StorySystem.SendGameMessage("ready_battle_map" + m_CurrentStage.MapID);
                    // The story is run right after the messages in this same frame, in addition to
                    // the call at the end of Update.
                    StoryRuntime.Get().Update();
                    m_nSubState = 0;
                    ProcessCursor();

                    m_camUIRoot.SetActive(true);
                    m_QueList.gameObject.SetActive(true);
                    // Picks who acts first from the queue now that play has begun.
                    CheckPlayerTurn();
                    m_btSetting.m_bEnable = true;
                }

            }
            else
                        if (m_nSubState == 6)
            {
                // Arena Start //
                if (!m_arenaStartCam.GetComponent<CameraAnimation>().m_strTrigger.Equals(string.Empty))
                {
                    // The camera animation sets a trigger once; the intro UI is spawned on the UI
                    // camera and the trigger is cleared, so it is spawned only once.
                    GameObject goUI = (GameObject)Instantiate(Resources.Load("UI/arenaStart/arenaStart"));
                    // change world cam to UI
                    goUI.GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera_6").GetComponent<Camera>();
                    // reset trigger
                    m_arenaStartCam.GetComponent<CameraAnimation>().m_strTrigger = string.Empty;

                    goUI.GetComponent<ArenaStart>().SetRival(m_gEnemy);
                }
                // When the animation ends, play resumes through the normal arcane step in
                // sub-state 2.
                if (m_arenaStartCam.GetComponent<CameraAnimation>().m_bEndAnimate)
                {
                    m_camUIRoot.SetActive(true);
                    m_fTime = 0f;
                    m_nSubState = 2;
                }
            }
        }
        else
            if (m_nState == 2)
        {
            // Everything pauses while an automatic revive is pending.
            if (m_bUseAutoPhoenix)
            {
            }
            else
            {
                // Enemy immortality is reapplied from the static table on every frame.
                for (int n = 0; n < m_gEnemy.Length; n++)
                {
                    m_gEnemy[n].chStat.m_Immortal = (ObscuredInt)m_enemyImortal[n];
                }

                // m_fGameDelay holds play for a while, for example 2 seconds after a revive.
                m_fGameDelay -= Time.deltaTime;
                if (m_fGameDelay <= 0f)
                {
                    m_fGameDelay = 0f;
                    // Clear Hp Bar //
                    CheckInteruptBattle();
                    if (!m_bArenaBattle)
                    {
                        // The boss bar hides one second after the boss dies, once heroes are idle.
                        if (m_CurrentStage.BossId > -1)
                        {
                            if (!m_gEnemy[m_CurrentStage.BossId].IsAlive())
                            {
                                if (IsAllHeroActionEnd())
                                {
                                    m_BossBar.HideDelay(1.0f);
                                }
                            }
                        }
                    }

                    // Wait Camera To Stop Moving //
                    if (m_MainCam.m_CamMoveVelo.magnitude < 0.1f)
                    {
                        // The queue step only runs while the camera is nearly still.
                        ProcessQue();
                    }

                    BattleItemBag bag = GamePlay.data.Player.ItemBag;

                    // Dead Check //
                    if (FindIdCharAlive(true) == -1 &&
                       (!m_bProcessStatAfterTurn))
                    {
                        // No enemy left alive, with end-of-turn effects already processed, means
                        // victory: the UI is hidden, HP is saved for the next wave and state 199
                        // starts.
                        m_nState = 199;
                        m_BossBar.Hide();
                        Time.timeScale = 1.0f;
                        m_fTime = 0.0f;
                        ShowTargetCursor(false);
                        m_CursorCircle.SetActive(false);
                        m_QueList.Show(false);
                        m_SkillButton.Hide();
                        for (int n = 0; n < m_gPlayer.Length; n++)
                        {
                            m_nHeroHp[n] = (int)m_gPlayer[n].chStat.HP;
                        }
                        StorySystem.SendGameMessage("kill all enemy");
                    }
                    else if (FindIdCharAlive(false) == -1 &&
                        (!m_bProcessStatAfterTurn))
                    {
                        // Enemy Died //
                        bool bShowResult = false;
                        // No hero left alive: the arena always shows a result, while a story
                        // battle only does so when the bag has no auto phoenix, letting the revive
                        // run instead.
                        m_btGiveUp.gameObject.SetActive(false);
                        if (m_bArenaBattle)
                        {
                            bShowResult = true;
                        }
                        else
                        if (!bag.IsHaveAutoPhoenix())
                        {
                            bShowResult = true;
                        }

                        if (bShowResult)
                        {
                            Time.timeScale = 1.0f;
                            ShowTargetCursor(false);
                            m_CursorCircle.SetActive(false);
                            m_QueList.Show(false);
                            m_SkillButton.Hide();

                            m_MainCam.ResetCam();
                            // Hero Lost
                            m_nState = 4000;
                            // State 4000 matches no branch in Update, so only the shared
                            // end-of-frame work runs after this exit starts.
                            ExitFromOption();
                        }
                    }
                    else
                    {

                        // Normal play: story messages first, then the controller for the current
                        // side, unless the story blocks battle.
                        ProcessHeroEnemyGameMessage();

                        if (StoryRuntime.Get().IsCanDoBattle())
                        {
                            if (m_nPlayerTurn == 0) // Player Control //
                            {
                                ProcessHero();
                            }
                            else
                            if (m_nPlayerTurn == 1) // Enemy Control //
                            {
                                ProcessEnemy();
                            }
                            else
                                if (m_nPlayerTurn == 2) // Item Control //
                            {
                                ProcessItemState();
                            }
                        }
                        else
                        {
                            ShowTargetCursor(false);
                        }
                    }
                    // Clears this frame's touch flags on every character so a tap cannot count
                    // twice.
                    ClearUnitInput();
                }
            }
        }
        else
                if (m_nState == 3)  // Victory
        {
            // Victory waits at least 0.5 seconds, or a click, and then for all heroes to be idle
            // and every coin to be collected.
            m_fTime += Time.deltaTime;
            if (Input.GetMouseButtonDown(0) || m_fTime > 0.5f)
            {
                // Wait All Animate End //
                if (IsAllHeroActionEnd() && NoCoinDropNow())
                {
                    for (int n = 0; n < m_gPlayer.Length; n++)
                    {
                        m_gPlayer[n].MovetoNextStage();
                    }

                    // Underworld progress is always reported with difficulty 1.
                    if (!m_bBattleUnderWorld)
                    {
                        SendAnalytic.SendStoryProgress("story", 1, GetStar(), m_nCurrentDiff);
                    }
                    else
                    {
                        SendAnalytic.SendStoryProgress("underworld", 1, GetStar(), 1);
                    }

                    // Without a boss cinematic the next wave fades in through state 200; otherwise
                    // the cinematic scene plays and then returns to this scene.
                    if (m_CurrentStage.GetCurrentWave().BossCinematic.Equals(string.Empty))
                    {
                        m_fFadeBlack = 0f;
                        m_nState = 200;
                    }
                    else
                    {
                        SceneCinematic.m_strCinematicName = m_CurrentStage.GetCurrentWave().BossCinematic;
                        SceneCinematic.m_strNextScene = "SceneBattleS";

                        SceneManage.SetNextSceneNameFade("SceneCinematic", false, false);
                    }
                }
            }
        }
        else
                    if (m_nState == 200)
        {
            // The fade rises 3 units per second, so it reaches full black in about a third of a
            // second; InitialBattle then starts the next wave.
            m_fFadeBlack += Time.deltaTime * 3.0f;
            if (m_fFadeBlack > 1f)
            {
                m_fFadeBlack = 1.0f;
                m_nState = 201;
                InitialBattle();
            }
        }
        else
                        if (m_nState == 4)
        {
            // Once the defeat jingle has finished, the defeat loop starts.
            if (m_nSoundState == 1 && !SceneManage.IsMusicPlay())
            {
                SceneManage.PlayBGMusic("defeatloop_final", true);
                m_nSoundState = 2;
            }

            // Waits for the result screen and for any pending service call.
            if (!m_resultUI.IsNull() && !CallService.Use(this).IsLoading())
            {
                if (m_resultUI.IsRevive())
                {

                    // Reviving needs diamonds; without them a message offers the diamond purchase
                    // screen.
                    if (GamePlay.data.Player.Diamond > 0)
                    {
                        CallService.Use(this).BattleRevive(CBBattleRevive, m_CurrentStage.MapID, GetItemUse());
                    }
                    else
                    {
                        GameUtil.ShowMessageBox(GameUtil.TEXT("not_enought_diamond_header"), GameUtil.TEXT("not_enought_diamond"), () =>
                        {
                            Purchase.ShowPurchaseDiamond();
                        }, "UI_12");
                    }

                }

                if (m_resultUI.IsNoRevive())
                {
                    // Declining the revive reports the loss with star "0"; exit type is still -1,
                    // so the callback takes the failure route.
                    m_strWaveId = string.Empty + GamePlay.data.CurrentWaveId;
                    if (GamePlay.data.CurrentWaveId == 0) m_strWaveId = string.Empty;
                    CallService.Use(this).UpdatePassMap(CBPassMapNoRevive, string.Empty, m_CurrentStage.MapID, m_strWaveId, m_nCurrentDiff, "0", GamePlay.GetCurrentTeam().strCode, GetCharAlive(), GetCharDead(), GetItemUse(), string.Empty);
                }
            }
        }
        else
            if (m_nState == 5)
        {
            if (!m_resultUI.IsNull() && m_resultUI.IsNextState())
            {
                // Carried HP is dropped once the victory screen moves on; the report waits until
                // the service is free.
                SceneBattleS.m_nHeroHp = null;
                if (!CallService.Use(this).IsLoading())
                {
                    string strStar = string.Empty + GetStar();
                    string strGameData = string.Empty;
                    // An optional story script runs first, and the resulting save switches go with
                    // the report.
                    if (s_saveStoryWhenPassmap != null)
                    {
                        s_saveStoryWhenPassmap.DoScript();
                        strGameData = GamePlay.data.Player.SaveGameSwitch();
                        s_saveStoryWhenPassmap = null;
                    }

                    // A win reports the stage's wave count as the wave id, together with the star
                    // rating.
                    m_strWaveId = string.Empty + m_CurrentStage.GetNumWave();
                    CallService.Use(this).UpdatePassMap(CBPassMap, string.Empty,
                        m_CurrentStage.MapID, m_strWaveId, m_nCurrentDiff, strStar, GamePlay.GetCurrentTeam().strCode, GetCharAlive(), GetCharDead(), GetItemUse(), strGameData);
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
            // Arena results only manage music; FinishArena drives the rest.
            if (m_nSubState == 0)
            {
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
        else
            if (m_nState == 99)
        {
            // Boss entry: others fade while the boss plays its entry cinematic, then play resumes
            // with the boss bar once the boss is back in state 0.
            if (m_nSubState == 0)
            {
                ShowTargetCursor(false);
                m_gEnemy[m_CurrentStage.BossId].ForceFadeOtherOut();
                m_gEnemy[m_CurrentStage.BossId].UseCinematicCameraEntry();
                m_QueList.Show(false);
                m_nSubState = 1;
            }
            else
                        if (m_nSubState == 1)
            {
                if (m_gEnemy[m_CurrentStage.BossId].m_nState == 0)
                {
                    m_nSubState = 2;
                }
            }
            else
                            if (m_nSubState == 2)
            {
                m_nState = 2;
                m_nSubState = 0;
                ProcessCursor();
                ShowTargetCursor(true);
                m_QueList.gameObject.SetActive(true);
                m_QueList.UpdateQue();
                ((GameTargetBar3D)m_BossBar).Show(m_gEnemy[m_CurrentStage.BossId]);
                CheckPlayerTurn();
            }
        }
        else
                            if (m_nState == 199)
        {
            m_fTime += Time.deltaTime;
            // Statistic After Battle //
            if (m_fTime > 0.1f && !StoryRuntime.Get().IsWaitTime() && !StoryRuntime.Get().IsTalking())
            {
                // Story battles move to the victory wait in state 3 with timers and fade cleared.
                if (!m_bArenaBattle)
                {
                    // normal battle
                    bool bPassMap = true;
                    if (bPassMap)
                    {
                        m_nState = 3;
                        m_fTime = 0f;
                        m_fFadeBlack = 0f;
                    }
                    else
                    {
                        if (m_bSkipVictory)
                        {
                            Invoke("SkipVictory", 2.5f);
                            m_nState = 100;
                        }
                        else
                        if (s_bShowVictory)
                        {
                            m_MainCam.ResetCam();
                            Invoke("ShowResultWin", 1f);

                            for (int n = 0; n < m_gPlayer.Length; n++)
                            {
                                if (m_gPlayer[n].IsAlive())
                                {
                                    m_gPlayer[n].chStat.HealStatus();
                                    m_gPlayer[n].ToIdle(false);
                                }
                            }
                            m_nState = 5;
                        }
                        else
                        {
                            m_bClearCache = true;
                            m_nState = 100;
                            SceneBattleS.m_nHeroHp = null;
                        }
                    }
                }
                else
                {
                    // arena battle
                    m_MainCam.ResetCam();
                    // Arena wins show the result popup after 2.5 seconds, heal the status effects
                    // of living heroes, and enter state 6.
                    Invoke("ShowResultArenaWin", 2.5f);

                    for (int n = 0; n < m_gPlayer.Length; n++)
                    {
                        if (m_gPlayer[n].IsAlive())
                        {
                            m_gPlayer[n].chStat.HealStatus();
                            m_gPlayer[n].ToIdle(false);
                        }
                    }
                    m_nState = 6;
                    m_nSubState = 0;
                }
            }
        }

        // Close-up id is cleared whenever every living hero is idle.
        if (m_nState > 0)
        {
            bool bHaveCinematic = false;
            if (!bHaveCinematic)
            {
                // Reset Set Cam id //
                if (IsAllHeroActionEnd())
                {
                    m_nCharCloseUpId = -1;
                }
            }

            if (!bHaveCinematic)
            {
                if (m_nCharCloseUpId > -1) // Closeup Cam //
                {
                    if (m_gPlayer[m_nCharCloseUpId].m_nState != 1)
                        if (m_gPlayer[m_nCharCloseUpId].m_nState == 3)
                        {

                        }
                }
            }
        }

        // Story Mode Update //
        StoryRuntime.Get().Update();
    }
    /// <summary>
    /// Star rating from the calculator, told whether every hero survived.
    /// </summary>
    private int GetStar()
    {
        bool bPlayerAlive = true;
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            if (!m_gPlayer[n].IsAlive())
            {
                bPlayerAlive = false;
            }
        }
        return m_starCal.GetStar(bPlayerAlive);
    }

    /// <summary>
    /// OK callback of both arena popups. State 6 reports a win ("1"), any other state a loss, with
    /// both teams' alive and dead lists, the battle mode and the log id.
    /// </summary>
    private void FinishArena()
    {
        m_nSubState = 1;
        m_bClearCache = true;
        SceneBattleS.m_nHeroHp = null;
        // Send Ending Battle to web service //
        JsonData jsHero = GetArenaTeamJSON(0);
        JsonData jsRival = GetArenaTeamJSON(1);

        string strWin = "0";
        string strLogText = "rival win";
        if (m_nState == 6)
        {
            strLogText = "player win";
            strWin = "1";
        }
        string strRivalPID = GamePlay.m_jsRival["pid"].ToString();
        SendAnalytic.SendArenaBattleProgress(GamePlay.data.Player.PLAYERID, strRivalPID, strLogText);

        CallService.Use(this).ArenaEndBattle(CBEndArena, strWin, string.Empty + s_ArenaBattleMode, jsHero, jsRival, s_strArenaLogId);
    }

    /// <summary>
    /// True when no objects tagged coin_drop remain.
    /// </summary>
    private bool NoCoinDropNow()
    {
        return GameObject.FindGameObjectsWithTag("coin_drop").Length == 0;
    }

    /// <summary>
    /// Handles the external end request; see s_bEndBattle. State 105 matches no Update branch.
    /// </summary>
    private void CheckInteruptBattle()
    {
        if (s_bEndBattle)
        {
            s_bEndBattle = false;
            m_nState = 105;
            SceneBattleS.m_nHeroHp = null;
            m_bClearCache = true;

            if (s_strFromScene != string.Empty)
            {
                SceneManage.SetNextSceneNameFade(s_strFromScene);
            }
            else
            {
                SceneManage.SetNextSceneNameFade("SceneAreaMap", false, false);
            }
            return;
        }
    }

    /// <summary>
    /// Invoked after a delay to leave without the victory screen, fading to the return scene or the
    /// area map.
    /// </summary>
    private void SkipVictory()
    {
        SceneBattleS.m_nHeroHp = null;
        m_bClearCache = true;
        if (s_strFromScene != string.Empty)
        {
            SceneManage.SetNextSceneNameFade(s_strFromScene);
        }
        else
        {
            SceneManage.SetNextSceneNameFade("SceneAreaMap", false, false);
        }
    }

    /// <summary>
    /// Resets the static state that must not leak into the next battle, clears the model cache when
    /// requested, empties the effect pool and forces a garbage collection.
    /// </summary>
    private void OnDestroy()
    {
        s_CinematicScript = null;
        s_saveStoryWhenPassmap = null;
        for (int n = 0; n < m_enemyImortal.Length; n++)
        {
            m_enemyImortal[n] = 0;
        }

        if (m_bClearCache)
        {
            ClearModelCache();
        }

        GameCharacter.ClearEffectPool();
        System.GC.Collect();
    }

    /// <summary>
    /// Destroys the hero models kept across scenes and nulls the array so the next battle counts as
    /// first, then unloads every bundle.
    /// </summary>
    private void ClearModelCache()
    {
        if (m_gPlayer != null)
        {
            for (int n = 0; n < m_gPlayer.Length; n++)
            {
                if (m_gPlayer[n] != null)
                {
                    UnityEngine.Object.Destroy(m_gPlayer[n].gameObject);
                }
            }
            m_gPlayer = null;
        }

        ABLoader.UnloadAll(false);
        m_bClearCache = false;
    }

    /// <summary>
    /// Builds the arena report for one side, 0 for heroes and anything else for the rival, shaped
    /// as players_id, alive and die, with character ids split by whether each character is alive.
    /// </summary>
    private JsonData GetArenaTeamJSON(int nTeam)
    {
        JsonData result = new JsonData();
        JsonData jsAlive = new JsonData();
        JsonData jsDeath = new JsonData();
        jsAlive.SetJsonType(JsonType.Array);
        jsDeath.SetJsonType(JsonType.Array);
        if (nTeam == 0)
        {
            for (int n = 0; n < m_gPlayer.Length; n++)
            {
                if (m_gPlayer[n] != null)
                {
                    string strCharId = m_gPlayer[n].m_CharacterSlotUse.CharID;
                    if (m_gPlayer[n].IsAlive())
                    {
                        jsAlive.Add(strCharId);
                    }
                    else
                    {
                        jsDeath.Add(strCharId);
                    }
                }
            }
            result["players_id"] = GamePlay.data.Player.PLAYERID;
        }
        else
        {
            for (int n = 0; n < m_gEnemy.Length; n++)
            {
                if (m_gEnemy[n] != null)
                {
                    string strCharId = m_gEnemy[n].m_CharacterSlotUse.CharID;
                    if (m_gEnemy[n].IsAlive())
                    {
                        jsAlive.Add(strCharId);
                    }
                    else
                    {
                        jsDeath.Add(strCharId);
                    }
                }
            }
            result["players_id"] = GamePlay.RivalID();
        }
        result["alive"] = jsAlive;
        result["die"] = jsDeath;

        return result;
    }

    /// <summary>
    /// Victory report callback. On a status of "1" it updates the save, hands the item drop data to
    /// the item scene, removes the result screen, and then either shows the friend invite (state
    /// 10) or goes on to the item drop; other replies leave the screen as it is.
    /// </summary>
    private void CBPassMap(bool access, string result)
    {
        MonoBehaviour.print("Callback CBPassMap");
        if (access)
        {
            MonoBehaviour.print("access to serv. ok");
            JsonReader reader = new JsonReader(result);
            JsonData js_data = JsonMapper.ToObject(reader);
            if (js_data["status"].ToString() == "1")
            {
                MonoBehaviour.print("PassMap success :" + result);
                JsonData jsDataFromServer = js_data["data"];
                GamePlay.data.UpdateGameSave(jsDataFromServer);

                SceneItemDrop.jsItmDrop = jsDataFromServer["item_drop"];
                SceneItemDrop.m_bBattleUnderWorld = m_bBattleUnderWorld;

                UnityEngine.Object.Destroy(m_resultUI.gameObject);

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
    /// Ends a won battle: sends story end messages, reports progress, runs the story, then plays
    /// the pending cinematic or fades to SceneItemDrop.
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
        else
        {
            SceneManage.SetNextSceneNameFade("SceneItemDrop");
        }
    }

    /// <summary>
    /// Callback for every report that is not a win. Failure analytics go out only for a real loss
    /// (exit type -1, star -100). Carried HP, wave id and cache are always reset; on success the
    /// save updates and the scene is picked by exit type: preparation for 0, return scene for 1,
    /// return scene with a failure message otherwise.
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

        SceneBattleS.m_nHeroHp = null;
        GamePlay.data.CurrentWaveId = 0; //reset wave id
        m_bClearCache = true;

        if (access)
        {
            MonoBehaviour.print("access to serv. ok");
            JsonReader reader = new JsonReader(result);
            JsonData js_data = JsonMapper.ToObject(reader);
            if (js_data["status"].ToString() == "1")
            {
                JsonData jsDataFromServer = js_data["data"];
                GamePlay.data.UpdateGameSave(jsDataFromServer);




                m_bClearCache = true;
                StoryRuntime.Get().SetSubStoryToMark();

                // normal exit //
                if (m_nExitType == 0)
                {
                    StorySystem.SendGameMessage("battle_end_exit");
                    SceneManage.SetNextSceneNameFade("ScenePrepareS");
                }
                else
                if (m_nExitType == 1)
                {
                    StorySystem.SendGameMessage("battle_end_exit");

                    if (s_strFromScene != string.Empty)
                    {
                        SceneManage.SetNextSceneNameFade(s_strFromScene);
                    }
                    else
                    {
                        SceneManage.SetNextSceneNameFade("SceneAreaMap", false, false);
                    }
                }
                else
                {
                    // fail map //
                    StorySystem.SendGameMessage("battle_end_fail");
                    if (s_strFromScene != string.Empty)
                    {
                        SceneManage.SetNextSceneNameFade(s_strFromScene);
                    }
                    else
                    {
                        SceneManage.SetNextSceneNameFade("SceneAreaMap", false, false);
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

    /// <summary>
    /// Arena report callback. Mode and log id are cleared whatever the reply; on success the save
    /// updates, auto mode is restored and the arena scene loads.
    /// </summary>
    private void CBEndArena(bool access, string result)
    {
        MonoBehaviour.print("Callback CBEndArena");
        s_ArenaBattleMode = 0;
        s_strArenaLogId = string.Empty;
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData js_data = JsonMapper.ToObject(reader);
            if (js_data["status"].ToString() == "1")
            {
                JsonData jsDataFromServer = js_data["data"];
                GamePlay.data.UpdateGameSave(jsDataFromServer);
                GamePlay.s_bAutomode = m_bArenaAutoModeBackUp;

                StorySystem.SendGameMessage("arena_end");
                SceneManage.SetNextSceneNameFade("SceneArena", false, false);
            }
        }
    }

    /// <summary>
    /// Revive callback. On success every hero runs Revive and returns to its start spot, battle
    /// music resumes, the queue resets, and play restarts in state 2 with a 2-second delay; a
    /// failed status shows the server message with a purchase offer, and a failed call shows an
    /// error.
    /// </summary>
    private void CBBattleRevive(bool access, string result)
    {
        if (access)
        {
            MonoBehaviour.print("CBBattleRevive OK.");
            JsonReader reader = new JsonReader(result);
            JsonData js_data = JsonMapper.ToObject(reader);
            if (js_data["status"].ToString() == "1")
            {
                JsonData jsDataFromServer = js_data["data"];
                GamePlay.data.UpdateGameSave(jsDataFromServer);
                // Revive Success //
                for (int n = 0; n < m_gPlayer.Length; n++)
                {
                    // Revive is called on every hero, living or not.
                    m_gPlayer[n].ShowEffect("Effect_Pheonix");
                    m_gPlayer[n].Revive();
                    m_gPlayer[n].transform.position = m_gPlayer[n].m_vStartPos;
                }

                if (m_CurrentStage.IsHaveBoss())
                {
                    SceneManage.PlayBGMusic("battleboss_final", true);
                }
                else
                {
                    SceneManage.PlayBGMusic("battle_final", true);
                }
                SendAnalytic.SendRevive();
                TipToBeStronger.CloseTip();

                m_QueList.ResetQueue(true);
                m_SkillButton.Hide();
                m_MainCam.ResetCam();
                Time.timeScale = GamePlay.data.GameSpeed;

                m_nState = 2;
                m_fGameDelay = 2f;
                CheckPlayerTurn();
                ProcessCursor();
                ShowTargetCursor(true);
                m_QueList.Show(true);
                UnityEngine.Object.Destroy(m_resultUI.gameObject);
            }
            else
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), js_data["friendly_msg_en"].ToString(), () =>
                {
                    Purchase.ShowPurchaseDiamond();
                }, "UI_12");
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), "access to serv. fail", null, "UI_12");
        }
    }

    /// <summary>
    /// Shows the invite dialog when a friend slot was used and that player is not yet a friend; the
    /// dialog's end action continues to GotoItemDrop.
    /// </summary>
    private bool ShowInviteFriend()
    {
        if (m_nFriend > -1 && !GamePlay.m_jsFriendUse.m_bIsfriendAlready)
        {
            GameObject goDLG = (GameObject)GameObject.Instantiate(Resources.Load("Battle_UI/invite_friend_after_battle"), Vector3.zero, Quaternion.identity);
            InviteFriendAfterBattle inviteFriend = goDLG.GetComponent<InviteFriendAfterBattle>();
            inviteFriend.InitData(GamePlay.m_jsFriendUse);
            inviteFriend.m_acOnEnd = GotoItemDrop;
            return true;

        }
        return false;
    }

    /// <summary>
    /// Shows the victory screen, using the underworld variant when needed, with player exp,
    /// character exp, stars and money for the current difficulty; m_nSoundState 1 lets Update start
    /// the victory loop once the jingle ends.
    /// </summary>
    private void ShowResultWin()
    {
        string strResultUIResourceName = "Battle_UI/resultUI";
        if (m_bBattleUnderWorld)
        {
            strResultUIResourceName = "Battle_UI/resultUI_underworld";
        }
        SceneManage.PlayBGMusic("victory_final", false);
        GameObject goResult = (GameObject)Instantiate(Resources.Load(strResultUIResourceName), Vector3.zero, Quaternion.identity);
        m_resultUI = goResult.GetComponent<ResultUI>();
        m_resultUI.m_CharUse = m_gPlayer;

        int nStar = GetStar();

        m_resultUI.PlayVictory(m_CurrentStage.GetPlayerExp(m_nCurrentDiff), m_CurrentStage.GetExp(m_nCurrentDiff, m_bBattleUnderWorld), nStar, m_CurrentStage.GetMoneyDrop(m_nCurrentDiff));
        m_fTime = 0f;
        m_nSoundState = 1;
        PackageOffer.Obj.SetTypeOffer(-1);
    }

    /// <summary>
    /// Shows the defeat screen, with or without a revive option depending on the stage, and shows
    /// the improvement tip.
    /// </summary>
    private void ShowResultFail()
    {
        GameObject goResult = null;
        if (m_CurrentStage.IsCanRevive())
        {
            goResult = (GameObject)Instantiate(Resources.Load("Battle_UI/resultUI_fail"), Vector3.zero, Quaternion.identity);
        }
        else
        {
            goResult = (GameObject)Instantiate(Resources.Load("Battle_UI/resultUI_fail_norevive"), Vector3.zero, Quaternion.identity);
        }
        m_resultUI = goResult.GetComponent<ResultUI>();
        m_resultUI.m_CharUse = m_gPlayer;

        m_resultUI.PlayDeafeat();
        m_fTime = 0f;
        m_nSoundState = 1;
        PackageOffer.Obj.SetTypeOffer(1);
        TipToBeStronger.ShowTip();
    }

    /// <summary>
    /// Arena victory popup on the UI_Camera_2 camera, moved 4 units towards the camera; OK runs
    /// FinishArena.
    /// </summary>
    private void ShowResultArenaWin()
    {
        SceneManage.PlayBGMusic("victory_final", false);
        GameObject goResult = (GameObject)Instantiate(Resources.Load("UI/popUp/popUp_arena_victory"), Vector3.zero, Quaternion.identity);
        ArenaVictoryDLG resultArena = goResult.GetComponent<ArenaVictoryDLG>();
        resultArena.strUICam = "UI_Camera_2";
        resultArena.m_acOKCallBack = FinishArena;

        m_fTime = 0f;
        m_nSoundState = 1;
        goResult.transform.Translate(new Vector3(0.0f, 0.0f, -4.0f));
    }

    /// <summary>
    /// Arena defeat popup, built and moved like the victory one; OK runs FinishArena.
    /// </summary>
    private void ShowResultArenaFail()
    {
        GameObject goResult = (GameObject)Instantiate(Resources.Load("UI/popUp/popUp_arena_defeat"), Vector3.zero, Quaternion.identity);
        ArenaVictoryDLG resultArena = goResult.GetComponent<ArenaVictoryDLG>();
        resultArena.m_acOKCallBack = FinishArena;

        m_fTime = 0f;
        m_nSoundState = 1;
        goResult.transform.Translate(new Vector3(0.0f, 0.0f, -4.0f));
        PackageOffer.Obj.SetTypeOffer(1);
    }

    /// <summary>
    /// Keeps the current enemy target while it lives; otherwise picks a living enemy (random in
    /// auto mode, the first one otherwise). Values below -1 are left unchanged.
    /// </summary>
    private void ProcessCursor()
    {
        if (m_nCurrentTarget > -1)
        {
            if (!m_gEnemy[m_nCurrentTarget].IsAlive())
            {
                m_nCurrentTarget = FindIdCharAlive(true);
                ShowCurrentTargetBar();
            }
        }
        else
            if (m_nCurrentTarget == -1)
        {
            m_nCurrentTarget = FindIdCharAlive(true);
            ShowCurrentTargetBar();
        }
    }

    /// <summary>
    /// Clears per-frame touch state on all characters and the pending click command.
    /// </summary>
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
    /// Ends an item turn: consumes the queue entry, picks the next actor, restores the saved camera
    /// and the HP bars, brings living enemies back with colliders on, hides the dead heroes shown
    /// as ghosts, and hides the item arrows and button.
    /// </summary>
    private void OnItemDone()
    {
        m_nItemState = 3;
        m_QueList.UseCurrentQueue(0, 0);
        CheckPlayerTurn();
        m_MainCam.ChangeCamUse(m_nCurcamBeforeItem, false);

        ShowHpBar(true, 0);
        for (int n = 0; n < m_gEnemy.Length; n++)
        {
            if (m_gEnemy[n].IsAlive())
            {
                m_gEnemy[n].FadeIn();
                m_gEnemy[n].m_collider.enabled = true;
            }
        }
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            if (!m_gPlayer[n].IsAlive())
            {
                m_gPlayer[n].m_bModelOnly = false;
                m_gPlayer[n].gameObject.SetActive(false);
            }
        }
        HideArrowHero();
        m_ItemButtom.Hide();
    }

    private void OnItemCancel()
    {
        if (m_nCurentAttacker == 100)
        {
            // The reserved item turn has no hero to return to, so cancelling ends the item turn.
            OnItemDone();
            return;
        }
        // Cancelling from a hero's turn returns to that hero's skill selection with slot 0 and
        // restores the enemies, arrows, cursor ring and camera.
        m_nItemState = 3;
        int nBurstCount = m_QueList.GetNumBurst();
        m_nSkillSlotChoose = 0;
        m_nPlayerTurn = 0;
        m_SkillButton.Show(nBurstCount);
        m_SkillButton.ShowSelect(m_nSkillSlotChoose);

        for (int n = 0; n < m_gEnemy.Length; n++)
        {
            if (m_gEnemy[n].IsAlive())
            {
                m_gEnemy[n].FadeIn();
                m_gEnemy[n].m_collider.enabled = true;
            }
        }
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            if (!m_gPlayer[n].IsAlive())
            {
                m_gPlayer[n].m_bModelOnly = false;
                m_gPlayer[n].gameObject.SetActive(false);
            }
        }
        HideArrowHero();
        m_ItemButtom.Hide();
        ProcessShowArrowBySkill();
        m_CursorCircle.transform.position = m_gPlayer[m_nCurentAttacker].transform.position;
        m_CursorCircle.transform.Translate(0.0f, 0.1f, 0.0f);
        m_CursorCircle.SetActive(true);
        m_CursorCircle.GetComponent<Animator>().Play("CursorCircle");
        m_MainCam.ChangeCamUse(m_nCurcamBeforeItem, false);
    }

    /// <summary>
    /// Reacts to an item choice aimed at allies. Resurrect items mark dead heroes, shown as
    /// translucent ghosts; other skill items mark the living. Unless the item resurrects
    /// automatically, the scene enters item targeting (state 2), fades enemies and turns their
    /// colliders off so taps reach heroes.
    /// </summary>
    private void OnItemSelected(ItemSlot itm)
    {
        if (itm == null) return;
        if (itm.Target == "ally" || itm.Target == "self")
        {
            bool bShow2Arrow = true;
            bool b3StdTarget = false;
            if (itm.ITEM.Skill(0) != null)
            {
                SkillEffect seff = itm.ITEM.Skill(0).GetSkillEffect(0);
                if (seff != null)
                {
                    // Dead heroes are shown in the Bad animation at 30 percent opacity so they can
                    // be tapped.
                    if (seff.IsSP_1Value("resurrect"))
                    {
                        for (int i = 0; i < m_gPlayer.Length; i++)
                        {
                            if (!m_gPlayer[i].IsAlive())
                            {
                                // Can Res //
                                Vector3 vArow = m_gPlayer[i].transform.position;
                                vArow.y += m_gPlayer[i].m_HpBaroffset;
                                m_ArrowCursorItem[i].transform.position = vArow;
                                m_ArrowCursorItem[i].SetActive(true);
                                m_ArrowCursorItem[i].GetComponent<MenuButton>().m_bEnable = true;
                                m_gPlayer[i].m_bModelOnly = true;
                                m_gPlayer[i].gameObject.SetActive(true);
                                m_gPlayer[i].PlayAnimate("Bad", 0);
                                m_gPlayer[i].ChangeColor(new Color(1f, 1f, 1f, 0.3f));
                            }
                            else
                            {
                                m_ArrowCursorItem[i].SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        //Normal Use //
                        b3StdTarget = true;
                    }

                    // Auto-resurrect items skip target selection entirely.
                    if (seff.IsSP_1Value("auto resurrect"))
                    {
                        bShow2Arrow = false;
                    }
                }
                else
                {
                    //Normal Use //
                    b3StdTarget = true;
                }
            }

            // An item with no skill marks no hero but still enters targeting.
            if (b3StdTarget)
            {
                // Normal Item Use //
                for (int i = 0; i < m_gPlayer.Length; i++)
                {
                    if (m_gPlayer[i].IsAlive())
                    {
                        Vector3 vArow = m_gPlayer[i].transform.position;
                        vArow.y += m_gPlayer[i].m_HpBaroffset;
                        m_ArrowCursorItem[i].transform.position = vArow;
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

            if (bShow2Arrow)
            {
                m_nItemState = 2;
                ShowTargetCursor(false);
                m_MainCam.ChangeCamUseItem(true);
                ShowHpBar(false, 2);
                for (int n = 0; n < m_gEnemy.Length; n++)
                {
                    if (m_gEnemy[n].IsAlive())
                    {
                        m_gEnemy[n].FadeOut();
                        m_gEnemy[n].m_collider.enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Item turn controller, run each frame the item side controls. It hooks the item button
    /// callbacks, ends the turn at once in auto mode, opens the button when everyone is idle, and
    /// in targeting applies the chosen item to whichever hero or arrow was tapped.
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

        // State 1 waits for button callbacks; only 0 and 2 act here.
        if (m_nItemState == 0) // In Button Item
        {
            if (IsCanAttack())
            {
                m_ItemButtom.Show();
                m_nItemState = 1;
                m_SkillName.Hide();
            }
        }
        else
            if (m_nItemState == 2 && m_ItemButtom.CurrentSlotId > -1)
        {
            ItemSlot itm = m_ItemButtom.GetItemSelected();
            if (itm != null)
            {
                // Target Bar //
                if (itm.Target == "ally" || itm.Target == "self")
                {
                    bool b3Std = true;
                    if (itm.ITEM.Skill(0) != null)
                    {
                        SkillEffect seff = itm.ITEM.Skill(0).GetSkillEffect(0);
                        if (seff != null)
                        {
                            // Resurrection goes through the arrows: the tapped slot's ghost is
                            // hidden, the item used and the hero put back into the queue.
                            if (seff.IsSP_1Value("resurrect"))
                            {
                                b3Std = false;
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

                    if (b3Std)
                    {
                        for (int i = 0; i < m_gPlayer.Length; i++)
                        {
                            // Other items accept a tap on the hero model or on its arrow.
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

    // OnGUI for render after camara is draw //
    private void OnGUI()
    {
        if (!ABLoader.IsReady()) return;

        // Draws the fade only while it is above zero.
        if (m_fFadeBlack != 0f)
        {
            SceneManage.curScene.DrawFadeBlack(m_fFadeBlack);
        }
    }

    /// <summary>
    /// Handles a tap on an enemy. On release above the lock line it raycasts, takes the hit whose
    /// bounds centre is nearest the touch on screen, and selects that enemy if it is alive and not
    /// story-locked, setting m_bAttackByClick for OnCommand.
    /// </summary>
    private void ProcessEnemySelect()
    {
        if (StoryRuntime.Get().IsTalking())
        {
            return;
        }

        if (GameUtil.IsTouchUp())
        {
            Vector2 vTouchPos = (Vector2)GameUtil.TouchPos;
            if (vTouchPos.y < m_fLockPos) return;

            float fSelect = 10000f;
            int nSelected = -1;
            int nId = -1;
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hits = UnityEngine.Physics.RaycastAll(ray);
            if (hits != null)
            {
                for (int i = 0; i < hits.Length; ++i)
                {
                    Vector3 vCenter = hits[i].collider.bounds.center;
                    // convert to screen pos
                    Vector2 vCenterInScreen = (Vector2)UnityEngine.Camera.main.WorldToScreenPoint(vCenter);
                    // distance from mouse to center point
                    float fDistance = (vTouchPos - vCenterInScreen).magnitude;
                    // For example, hits whose centres are 40 and 15 pixels away pick the second.
                    // If the nearest hit is not an enemy, nothing is selected.
                    if (fDistance < fSelect)
                    {
                        fSelect = fDistance;
                        nId = i;
                    }
                }
                if (nId > -1)
                {
                    for (int j = 0; j < m_gEnemy.Length; j++)
                    {
                        if (m_gEnemy[j] != null)
                        {
                            if (m_gEnemy[j].IsAlive())
                            {
                                if (!StoryRuntime.Get().IsLock("enemy " + j))
                                {
                                    if (hits[nId].collider == m_gEnemy[j].GetComponent<Collider>())
                                    {
                                        nSelected = j;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (nSelected > -1)
                    {
                        SceneManage.PlaySound("button_click", false);
                        StorySystem.SendGameMessage("enemy " + nSelected);
                        m_nCurrentTarget = nSelected;
                        ShowCurrentTargetBar();
                        ProcessCursor();
                        m_bAttackByClick = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hero counterpart of ProcessEnemySelect. Guard and self skills accept only the acting hero,
    /// while other skills accept any living hero; a valid tap sets m_bAttackByClick.
    /// </summary>
    private void ProcessHeroSelect()
    {
        if (StoryRuntime.Get().IsTalking())
        {
            return;
        }

        if (GameUtil.IsTouchUp())
        {
            Vector2 vTouchPos = (Vector2)GameUtil.TouchPos;
            if (vTouchPos.y < m_fLockPos) return;

            float fSelect = 10000f;
            int nSelected = -1;
            int nId = -1;
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hits = UnityEngine.Physics.RaycastAll(ray);
            if (hits != null)
            {
                for (int i = 0; i < hits.Length; ++i)
                {
                    Vector3 vCenter = hits[i].collider.bounds.center;
                    // convert to screen pos
                    Vector2 vCenterInScreen = (Vector2)UnityEngine.Camera.main.WorldToScreenPoint(vCenter);
                    // distance from mouse to center point
                    float fDistance = (vTouchPos - vCenterInScreen).magnitude;
                    if (fDistance < fSelect)
                    {
                        fSelect = fDistance;
                        nId = i;
                    }
                }
                if (nId > -1)
                {
                    for (int j = 0; j < m_gPlayer.Length; j++)
                    {
                        if (m_gPlayer[j] != null)
                        {
                            if (m_gPlayer[j].IsAlive())
                            {
                                if (!StoryRuntime.Get().IsLock("hero " + j))
                                {
                                    if (hits[nId].collider == m_gPlayer[j].GetComponent<Collider>())
                                    {
                                        nSelected = j;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (nSelected > -1)
                    {
                        if (m_nSkillSlotChoose == 8)
                        {
                            if (nSelected == m_nCurentAttacker)
                            {
                                StorySystem.SendGameMessage("heroes");
                                StorySystem.SendGameMessage("hero " + nSelected);
                                SceneManage.PlaySound("button_click", false);
                                m_bAttackByClick = true;
                            }
                        }
                        else
                        {
                            if (m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].target == GameSkill.TARGET._SELF)
                            {
                                if (nSelected == m_nCurentAttacker)
                                {
                                    StorySystem.SendGameMessage("heroes");
                                    StorySystem.SendGameMessage("hero " + nSelected);
                                    SceneManage.PlaySound("button_click", false);
                                    m_bAttackByClick = true;
                                }
                            }
                            else
                            {
                                StorySystem.SendGameMessage("heroes");
                                StorySystem.SendGameMessage("hero " + nSelected);
                                SceneManage.PlaySound("button_click", false);
                                m_bAttackByClick = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches targets with taps and horizontal swipes. A tap on another enemy selects it; a swipe
    /// longer than the scaled limit steps left or right, skipping dead enemies and stopping at the
    /// ends.
    /// </summary>
    private void ProcessEnemySelectS()
    {
        if (StoryRuntime.Get().IsTalking()) return;
        if (StoryRuntime.Get().IsLock("skill 0")) return;

        for (int n = 0; n < m_gEnemy.Length; n++)
        {
            if (m_gEnemy[n].IsTouch())
            {
                if (n != m_nCurrentTarget)
                {
                    SceneManage.PlaySound("button_click", false);
                    m_nCurrentTarget = n;
                    ShowCurrentTargetBar();
                    ProcessCursor();
                }
            }
        }

        if (GameUtil.IsTouchDown() && GameUtil.TouchPos.y > m_fLockPos)
        {
            if (!m_bFirstTouch)
            {
                m_bFirstTouch = true;
                m_fOldTouchX = GameUtil.TouchPos.x;
            }
            float fDistance = GameUtil.TouchPos.x - m_fOldTouchX;

            // 120 pixels at 1920 width; for example, a 1280-pixel screen needs 80 pixels.
            float fLimitTouch = (float)Screen.width / 1920f * 120f;

            // Left
            if (fDistance < -fLimitTouch)
            {
                int nTargetNew = m_nCurrentTarget;
                do
                {
                    nTargetNew--;
                    // Stepping past index 0 stops there, or stays on the current target if enemy 0
                    // is dead.
                    if (nTargetNew < 0)
                    {
                        nTargetNew = 0;
                        if (!m_gEnemy[nTargetNew].IsAlive())
                        {
                            nTargetNew = m_nCurrentTarget;
                        }
                        break;
                    }
                } while (!m_gEnemy[nTargetNew].IsAlive());
                if (m_nCurrentTarget != nTargetNew)
                {
                    m_nCurrentTarget = nTargetNew;
                    SceneManage.PlaySound("button_click", false);
                    ShowCurrentTargetBar();
                    ProcessCursor();
                }

                // The reference point moves after each step, so one long swipe can step several
                // times.
                m_fOldTouchX = GameUtil.TouchPos.x;
            }
            else
            // Right
            if (fDistance > fLimitTouch)
            {
                int nTargetNew = m_nCurrentTarget;
                do
                {
                    nTargetNew++;

                    // Stepping past the last index clamps to it, or keeps the current target if
                    // the last enemy is dead.
                    if (nTargetNew > m_gEnemy.Length - 1)
                    {
                        nTargetNew = m_gEnemy.Length - 1;
                        if (!m_gEnemy[nTargetNew].IsAlive())
                        {
                            nTargetNew = m_nCurrentTarget;
                        }
                    }
                } while (!m_gEnemy[nTargetNew].IsAlive());
                if (m_nCurrentTarget != nTargetNew)
                {
                    m_nCurrentTarget = nTargetNew;
                    SceneManage.PlaySound("button_click", false);
                    ShowCurrentTargetBar();
                    ProcessCursor();
                }
                m_fOldTouchX = GameUtil.TouchPos.x;
            }
        }
        else
        {
            m_bFirstTouch = false;
        }
    }

    /// <summary>
    /// Queue change callback; invalidates the cached marker pair.
    /// </summary>
    private void OnAddNewQue()
    {
        nCurentAttackerOnQue = -5;
        nCurentTargetOnQue = -5;
    }

    /// <summary>
    /// Draws the attacker's element advantage at the target's queue plate, only when the pair
    /// changed. It expects a valid hero attacker and enemy target.
    /// </summary>
    private void ShowTargetOnQueue()
    {
        if (nCurentAttackerOnQue != m_nCurentAttacker ||
            nCurentTargetOnQue != m_nCurrentTarget)
        {
            nCurentAttackerOnQue = m_nCurentAttacker;
            nCurentTargetOnQue = m_nCurrentTarget;
            // Show Target Form Attacker to m_nCurrentTarget //
            int nType = m_gPlayer[m_nCurentAttacker].GetElementAdventage(m_gEnemy[m_nCurrentTarget]);
            // Enemy plates sit after the heroes, hence the offset.
            m_QueList.ShowTarget(m_nCurrentTarget + m_gPlayer.Length, nType);
        }
    }

    /// <summary>
    /// Shows the right cursor for the selected command: enemy cursor for usable attacks on foes, an
    /// arrow over the attacker for self skills and guard, arrows over all living heroes for other
    /// usable skills, and the burst cursor for burst.
    /// </summary>
    private void ProcessShowArrowBySkill()
    {
        if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
        {
            GameSkill skill = m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];
            if (skill.skillType == 0) // Attack //
            {
                if (skill.target == GameSkill.TARGET._D_FOE || skill.target == GameSkill.TARGET._GROUP_FOE)
                {
                    if (skill.IsCanUse())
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
                else if (skill.target == GameSkill.TARGET._SELF)
                {
                    if (skill.IsCanUse())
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
                else // Heal //
                {
                    if (skill.IsCanUse())
                    {
                        ShowTargetCursor(false);
                        ShowArrowHero(-1);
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
        else if (m_nSkillSlotChoose == 6) // Burst
        {
            ShowTargetCursor(true, true);
        }
        else if (m_nSkillSlotChoose == 8) // Guard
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
    /// Places cursor arrows over living heroes: all of them for -1, only the given hero otherwise.
    /// Arrows of dead heroes are left untouched.
    /// </summary>
    private void ShowArrowHero(int nId = -1)
    {
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            if (m_gPlayer[n].IsAlive())
            {
                if (nId == -1)
                {
                    Vector3 vArowPos = m_gPlayer[n].transform.position;
                    vArowPos.y += m_gPlayer[n].m_HpBaroffset;
                    m_ArrowCursor[n].transform.position = vArowPos;
                    m_ArrowCursor[n].SetActive(true);
                    m_ArrowCursor[n].GetComponent<ArrowCursor>().SetArrowColor(100);
                }
                else
                {
                    if (nId == n)
                    {
                        Vector3 vArowPos = m_gPlayer[n].transform.position;
                        vArowPos.y += m_gPlayer[n].m_HpBaroffset;
                        m_ArrowCursor[n].transform.position = vArowPos;
                        m_ArrowCursor[n].SetActive(true);
                        m_ArrowCursor[n].GetComponent<ArrowCursor>().SetArrowColor(100);
                    }
                    else
                    {
                        m_ArrowCursor[n].SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deactivates every item-target arrow.
    /// </summary>
    private void HideArrowHero()
    {
        for (int n = 0; n < m_ArrowCursorItem.Length; n++)
        {
            m_ArrowCursorItem[n].SetActive(false);
        }
    }

    /// <summary>
    /// Skill highlight callback, active only in hero sub-state 1. A new skill slot shows its info
    /// and previews the queue with its turn cost; burst, item and guard restore the queue and show
    /// their text. The dialog's hide timer restarts on every call.
    /// </summary>
    private void OnSkillHilight(int nSkillSlotHilight)
    {
        if (m_nSubState != 1) return;

        // Skill Focus //
        if (m_nSkillSlotChoose != nSkillSlotHilight)
        {
            if (nSkillSlotHilight > -1 && nSkillSlotHilight < 6)
            {
                // Attack //
                GameSkill skill = m_gPlayer[m_nCurentAttacker].gSkill[nSkillSlotHilight];
                m_skillInfoDlg.ShowSkill(skill);
                // A shocked hero pays 2 extra turns; for example, TurnUse 3 previews as 5.
                int nTurn = (int)skill.TurnUse;
                if (m_gPlayer[m_nCurentAttacker].chStat.IsStatus("shock", false))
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
                m_skillInfoDlg.ShowSkill(GameUtil.TEXT("skill_info_guard_header"), GameUtil.TEXT("skill_info_burst_desc"));
            }
            ProcessShowArrowBySkill();
        }
        m_skillInfoDlg.ResetHideTime();
    }

    /// <summary>
    /// When a highlight leaves a passive or unusable skill, the selection falls back to slot 0 with
    /// the queue restored; it returns early when the actor is not a hero.
    /// </summary>
    private void OnUnSkillHilight(int nSkillSlotHilight)
    {
        if (m_nSubState != 1) return;
        if (m_nCurentAttacker > m_gPlayer.Length - 1) return;

        if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
        {
            if (m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].skillType == 1 ||
                !m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].IsCanUse())
            {
                m_nSkillSlotChoose = 0;
                m_QueList.restoreQueue();
                m_SkillButton.ShowSelect(m_nSkillSlotChoose);
                GameSkill skill = m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];
                m_skillInfoDlg.ShowSkill(skill);
            }
        }
        else if (m_nSkillSlotChoose == 6 || m_nSkillSlotChoose == 7 || m_nSkillSlotChoose == 8)
        {
            m_QueList.restoreQueue();
        }
        ProcessShowArrowBySkill();
    }

    /// <summary>
    /// Skill click callback. Passive or unusable slots fall back to 0; slot 7 switches this turn to
    /// item control and remembers the camera.
    /// </summary>
    private void OnSkillClick(int nSkillSlotClick)
    {
        if (m_nSubState != 1) return;

        if (nSkillSlotClick < 6 && nSkillSlotClick > -1)
        {
            if (m_gPlayer[m_nCurentAttacker].gSkill[nSkillSlotClick].skillType == 1 ||
                !m_gPlayer[m_nCurentAttacker].gSkill[nSkillSlotClick].IsCanUse())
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
        // Item Button //
        else if (nSkillSlotClick == 7)
        {
            m_ItemButtom.UpdateItem();
            m_nPlayerTurn = 2;
            m_nItemState = 0;
            m_SkillButton.Hide();
            m_skillInfoDlg.Hide();
            m_nCurcamBeforeItem = m_MainCam.CURCAM;
        }

        ProcessShowArrowBySkill();
    }

    /// <summary>
    /// Executes the chosen command once a target was tapped or auto picked one. Burst needs at
    /// least two queued entries, skills must be usable attacks, and guard needs nothing more; each
    /// sets the sub-state that waits for the action to finish.
    /// </summary>
    private void OnCommand()
    {
        if (m_nSubState != 1) return;
        if (m_bAttackByClick)
        {
            // Burst Attack //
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

                // Burst damage multiplier is 1.1 plus the gauge over 100; for example, a gauge of
                // 150 gives 2.6.
                m_gPlayer[m_nCurentAttacker].m_gFriends = m_gPlayer;
                m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;

                // burst //
                m_gPlayer[m_nCurentAttacker].chStat.m_fBurst = 1.1f + (PlayerData.m_fBurstGuage / 100f);

                m_gPlayer[m_nCurentAttacker].ShowOnlyMe();
                m_gPlayer[m_nCurentAttacker].UseBurstCinematic();
                // The gauge then drops to a random value between 0 and half; for example, from 150
                // to somewhere between 0 and 75.
                PlayerData.m_fBurstGuage = UnityEngine.Random.Range(0f, PlayerData.m_fBurstGuage / 2f);
                ShowHpBar(false, 0);
                m_SkillName.Show(GameUtil.TEXT("skill_info_burst_header"));
                StarCalculate.m_nPlayerTurnUse++;
                // Kill count for star rating is measured from here.
                m_nNumEnemyBeforeAttack = GetNumEnemyAlive();
                m_nSubState = 5;
            }
            else if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
            {
                if (m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].IsCanUse() &&
                   m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].skillType == 0)
                {
                    GameSkill skill = m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];
                    int nTurn = (int)skill.TurnUse;
                    if (m_gPlayer[m_nCurentAttacker].chStat.IsStatus("shock", false))
                    {
                        nTurn += 2;
                    }
                    m_QueList.UpdateQueueByTurnUse(m_nCurentAttacker, nTurn);
                    // Attack //
                    m_SkillButton.Hide();
                    m_skillInfoDlg.Hide();
                    StorySystem.SendGameMessage("use skill " + m_nSkillSlotChoose);
                    m_CursorCircle.SetActive(false);

                    GameObject goTarget = m_gEnemy[m_nCurrentTarget].gameObject;
                    m_gPlayer[m_nCurentAttacker].m_gFriends = m_gPlayer;
                    m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;
                    m_gPlayer[m_nCurentAttacker].RestoreSkill();
                    m_gPlayer[m_nCurentAttacker].CommandAttack(goTarget, m_nSkillSlotChoose);
                    m_SkillName.Show(m_gPlayer[m_nCurentAttacker].getCurrentSkill());
                    // End-of-turn effects run once this action finishes.
                    m_bProcessStatAfterTurn = true;
                    ShowHpBar(false, 1);
                    StarCalculate.m_nPlayerTurnUse++;
                    m_nNumEnemyBeforeAttack = GetNumEnemyAlive();
                    m_nSubState = 2;
                }

            }
            else if (m_nSkillSlotChoose == 8)
            {
                StorySystem.SendGameMessage("use guard ");
                m_CursorCircle.SetActive(false);
                m_gPlayer[m_nCurentAttacker].RestoreSkill();
                m_gPlayer[m_nCurentAttacker].Guard(1);
                m_SkillName.Show(GameUtil.TEXT("GUARD"));
                m_CursorCircle.SetActive(false);
                m_SkillButton.Hide();
                m_skillInfoDlg.Hide();
                m_bProcessStatAfterTurn = true;
                m_nSubState = 2;
            }

        }
    }
    private int GetNumEnemyAlive()
    {
        int nCount = 0;

        for (int n = 0; n < m_gEnemy.Length; n++)
        {
            if (m_gEnemy[n] != null && m_gEnemy[n].IsAlive())
            {
                nCount++;
            }
        }

        return nCount;
    }

    /// <summary>
    /// Hero turn controller. Sub-state 0 waits for idle and sets up the turn, 1 takes a command, 2
    /// finishes a single action, 3 finishes a burst, 5 chains the burst cinematics, and 6 waits for
    /// a counterattack.
    /// </summary>
    private void ProcessHero()
    {
        m_fHeroDelay += Time.deltaTime;

        // Runs on every hero frame before the sub-state work.
        ShowTargetOnQueue();

        if (m_nSubState == 0)
        {
            // Turn setup happens only once every character is idle.
            if (IsCanAttack())
            {
                m_nSubState = 1;
                m_fHeroDelay = 0.0f;
                m_bFirstTouch = false;
                ShowTargetCursor(true);
                if (m_nCurentAttacker <= -1)
                {
                    m_CursorCircle.SetActive(false);
                }
                else
                {
                    m_QueList.Show(true);
                    m_CursorCircle.transform.position = m_gPlayer[m_nCurentAttacker].transform.position;
                    m_CursorCircle.transform.Translate(0.0f, 0.05f, 0.0f);
                    m_CursorCircle.SetActive(true);
                    m_CursorCircle.GetComponent<Animator>().Play("CursorCircle");
                    // Two or more queued entries enable burst; the gauge tiers are checked
                    // independently, so a gauge of 250 sends all three tier messages.
                    int nBurstCount = m_QueList.GetNumBurst();
                    m_nSkillSlotChoose = 0;
                    m_SkillButton.Show(nBurstCount);
                    m_SkillButton.ShowSelect(m_nSkillSlotChoose);
                    GameSkill skill = m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];

                    m_skillInfoDlg.ShowSkill(skill);

                    string strStoryCommand;
                    // burst

                    if (nBurstCount >= 2)
                    {
                        strStoryCommand = "burst turn";
                        StorySystem.SendGameMessage(strStoryCommand);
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

                    // ShowSkill
                    m_gPlayer[m_nCurentAttacker].m_BattleKnowledge.m_CurrentOwnTurn++;
                    // Each action advances every character's battle turn counter.
                    UpdateCurrentBattleTurn();

                    string strTempCharID = m_gPlayer[m_nCurentAttacker].m_CharacterSlotUse.CharID;

                    StorySystem.SendGameMessage("charID " + strTempCharID + "just in turn");

                    bool bSilent = m_gPlayer[m_nCurentAttacker].chStat.IsSilent();
                    m_SkillName.Hide();
                    m_SkillButton.UpdateBtn(m_gPlayer[m_nCurentAttacker].gSkill, bSilent);

                }

            }
        }
        else if (m_nSubState == 1)
        {
            int nItm = -1;
            int nHilightSkillSlot = -1;
            StorySystem.SendGameMessage("hero turn");
            {
                // The skill bar's click callback is cleared on every frame and set again only in
                // manual mode.
                m_SkillButton.m_acOnClickSkill = null;
            }
            if (GamePlay.s_bAutomode)
            {
                if (PlayerData.m_fBurstGuage > 200 && m_QueList.GetNumBurst() > 1)
                {
                    // Random.Range(0, 100) gives 0 to 99, so burst is chosen 89 times in 100 when
                    // the gauge is above 200.
                    int nRandomAttack = UnityEngine.Random.Range(0, 100);
                    if (nRandomAttack > 10)
                    {
                        m_nSkillSlotChoose = 6;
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
                // Auto mode acts in the same frame through OnCommand.
                m_bAttackByClick = true;
            }
            else
            {
                m_SkillButton.m_acOnClickSkill = OnSkillClick;
                m_SkillButton.m_acOnHilightSkill = OnSkillHilight;
                m_SkillButton.m_acOnUnHilightSkill = OnUnSkillHilight;
            }
            m_nSkillSlotHilight = nHilightSkillSlot;

            string strTempCharID = m_gPlayer[m_nCurentAttacker].m_CharacterSlotUse.CharID;
            StorySystem.SendGameMessage("charID " + strTempCharID + " turn");

            // Foe-targeting skills and burst select enemies; other skills and guard select heroes.
            if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
            {
                if (m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].target == GameSkill.TARGET._D_FOE ||
                    m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].target == GameSkill.TARGET._GROUP_FOE)
                {
                    ProcessEnemySelect();
                }
                else
                {
                    ProcessHeroSelect();
                }
            }
            else
                if (m_nSkillSlotChoose == 6) // Burst
            {
                ProcessEnemySelect();
            }
            else
                    if (m_nSkillSlotChoose == 8) // Guard
            {
                ProcessHeroSelect();
            }

            // Touching a queue plate recolours that character once.
            if (GameUtil.IsTouchDown())
            {
                QueueData que = m_QueList.GetQueSelect(m_camUI);
                if (que != null)
                {
                    if (que.CHAR.m_nColorState == -1)
                    {
                        que.CHAR.ChangeColorState(1, Color.black);
                    }
                }
            }

            // Commands only execute after a valid tap set the click flag.
            OnCommand();
        }
        else
            if (m_nSubState == 2)
        {
            ShowTargetCursor(false);
            m_SkillButton.ClearHighlight();
            HideArrowHero();
            m_CursorCircle.transform.position = m_gPlayer[m_nCurentAttacker].transform.position;
            m_CursorCircle.transform.Translate(0.0f, 0.05f, 0.0f);
            m_CursorCircle.SetActive(true);
            // The action is over only when everyone is idle and no objects tagged flyingweapon
            // remain.
            GameObject[] goF = GameObject.FindGameObjectsWithTag("flyingweapon");
            m_skillInfoDlg.Hide();

            if (IsCanAttack() && goF.Length == 0)
            {
                GamePlay.data.Player.IncreaseBurst(m_arcanePlayer);
                m_gPlayer[m_nCurentAttacker].DecreaseSkillEffectOwnTurn();
                // The queue entry advances by the used skill's TurnUse.
                m_QueList.UseCurrentQueue(m_nCurentAttacker, (int)m_gPlayer[m_nCurentAttacker].getCurrentSkill().TurnUse);
                // True means end-of-turn effects ran and may have started a counter, handled in
                // sub-state 6.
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
                    // StarRating
                    int nNumKill = m_nNumEnemyBeforeAttack - GetNumEnemyAlive();
                    if (nNumKill > 1)
                    {
                        StarCalculate.m_nNumMultipleKill = 1;
                    }
                }
            }
        }
        else
            if (m_nSubState == 3)
        {
            ShowTargetCursor(false);
            m_SkillButton.ClearHighlight();
            GameObject[] goF = GameObject.FindGameObjectsWithTag("flyingweapon");
            m_skillInfoDlg.Hide();
            int nBurstCount = m_QueList.GetNumBurst();
            if (IsCanAttack() && goF.Length == 0)
            {
                // Each burst participant at the queue head loses its own-turn effects, then its
                // entry is consumed, once for each participant.
                for (int n = 0; n < nBurstCount; n++)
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
                    // Burst gain and the next turn happen here only when no end-of-turn work was
                    // done.
                    GamePlay.data.Player.IncreaseBurst(m_arcanePlayer);
                    ProcessCursor();
                    CheckPlayerTurn();
                    ShowCurrentTargetBar();
                    // StarRating
                    int nNumKill = m_nNumEnemyBeforeAttack - GetNumEnemyAlive();
                    if (nNumKill > 1)
                    {
                        StarCalculate.m_nNumMultipleKill = 1;
                    }
                }
            }
        }
        else
                if (m_nSubState == 5)
        {
            HideArrowHero();
            // The camera raises m_bEndBurst after each cinematic; the next participant follows
            // until all have had one.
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
                    m_gPlayer[m_nCurentAttacker].chStat.m_fBurst = 1.1f + (PlayerData.m_fBurstGuage / 100f);
                    m_gPlayer[m_nCurentAttacker].UseBurstCinematic();
                }
                else
                {
                    m_MainCam.DisableCinematicCam();
                    GameObject goTarget = m_gEnemy[m_nCurrentTarget].gameObject;
                    m_gPlayer[m_nCurentAttacker].ShowAll();
                    // After the last cinematic every participant attacks the chosen enemy with
                    // slot 0 as a burst attack.
                    for (int n = 0; n < m_nNumHeroActBurst; n++)
                    {
                        m_nCurentAttacker = m_QueList.GetQueueId(n);
                        m_gPlayer[m_nCurentAttacker].m_gFriends = m_gPlayer;
                        m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;
                        // burst
                        m_gPlayer[m_nCurentAttacker].chStat.m_fBurst = 1.1f + (PlayerData.m_fBurstGuage / 100f);

                        m_gPlayer[m_nCurentAttacker].RestoreSkill();
                        m_gPlayer[m_nCurentAttacker].CommandAttack(goTarget, 0, true);
                    }

                    // Stat After Turn //
                    m_gPlayer[m_nCurentAttacker].FadeOtherOut();
                    // turn on stat after turn
                    m_bProcessStatAfterTurn = true;
                    m_nSubState = 3;
                }
            }
        }
        else if (m_nSubState == 6)
        {
            // Counter in progress: wait until it finishes before the next turn.
            if (m_bProcessCounter)
            {
                GameObject[] goF = GameObject.FindGameObjectsWithTag("flyingweapon");
                m_skillInfoDlg.Hide();
                if (IsCanAttack() && goF.Length == 0)
                {
                    // End Process Counter //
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
                // StarRating
                int nNumKill = m_nNumEnemyBeforeAttack - GetNumEnemyAlive();
                if (nNumKill > 1)
                {
                    StarCalculate.m_nNumMultipleKill = 1;
                }
            }
        }
    }

    /// <summary>
    /// Enemy turn controller. Sub-state 0 starts an attack or a burst, 4 chains burst cinematics, 3
    /// finishes a burst, 1 finishes an attack and may loop for another, and 2 waits for counters.
    /// Each frame also sends the enemy-turn message and clears the hero target marker.
    /// </summary>
    private void ProcessEnemy()
    {
        m_fEnemyDelay += Time.deltaTime;

        StorySystem.SendGameMessage("enemy turn");

        m_QueList.HideTarget();
        nCurentAttackerOnQue = -5;
        nCurentTargetOnQue = -5;

        if (m_nSubState == 0 && !StoryRuntime.Get().IsTalking())
        {
            // For example, with 4 heroes queue id 5 is enemy 1.
            m_nCurentEnemyAttacker = m_QueList.GetCurrentQueueId() - m_gPlayer.Length;
            // Enemy //
            if (m_nCurentEnemyAttacker > -1 && m_gEnemy[m_nCurentEnemyAttacker].IsAlive())
            {
                m_CursorCircle.transform.position = m_gEnemy[m_nCurentEnemyAttacker].transform.position;
                m_CursorCircle.transform.Translate(0.0f, 0.05f, 0.0f);
                m_CursorCircle.SetActive(true);
                if (IsCanAttack())
                {
                    m_gEnemy[m_nCurentEnemyAttacker].m_BattleKnowledge.m_CurrentOwnTurn++;
                    UpdateCurrentBattleTurn();

                    m_gEnemy[m_nCurentEnemyAttacker].DropGuard();
                    m_gEnemy[m_nCurentEnemyAttacker].HpRegen();
                    int nRandomBurstMode = UnityEngine.Random.Range(0, 100);
                    m_nNumHeroActBurst = m_QueList.GetNumRivalBurst();
                    // Burst chance is the gauge's share of its cap; for example, 150 of 300 gives
                    // 50 percent.
                    float fBurstPercent = m_fEnemyBurst / m_fEnemyMaxBurst * 100f;
                    // Outside the arena the chance is negative, so enemies never burst.
                    if (!m_bArenaBattle)
                    {
                        // can't burst in battle for test //
                        fBurstPercent = -10f;
                    }
                    // Burst also needs at least two enemy entries queued.
                    if (m_nNumHeroActBurst > 1 && nRandomBurstMode < (int)fBurstPercent)
                    {
                        // START BURST MODE
                        m_nCurrentTargetE = m_gEnemy[m_nCurentEnemyAttacker].GetTargetIdFromAI(m_gPlayer);
                        // If the AI picks a missing or dead hero, the first living hero becomes
                        // the target.
                        if (m_gPlayer[m_nCurrentTargetE] == null || !m_gPlayer[m_nCurrentTargetE].IsAlive())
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
                        // Wait animation //
                        m_fEnemyDelay = 0f;
                        int nSkillSlot = 0;
                        m_gEnemy[m_nCurentEnemyAttacker].GetTargetAndCommandByAI(m_gEnemy, m_gPlayer, out m_nCurrentTargetE, out nSkillSlot);
                        // No target means nothing happens and sub-state 0 tries again next frame.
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
                            GameSkill skill = m_gEnemy[m_nCurentEnemyAttacker].getCurrentSkill();
                            int nTurn = (int)skill.TurnUse;
                            if (m_gEnemy[m_nCurentEnemyAttacker].chStat.IsStatus("shock", false))
                            {
                                nTurn += 2;
                            }
                            // Enemy queue ids carry the hero offset; shock adds 2 turns as for
                            // heroes.
                            m_QueList.UpdateQueueByTurnUse(m_nCurentEnemyAttacker + m_gPlayer.Length, nTurn);
                            m_gEnemy[m_nCurentEnemyAttacker].CommandAttack(goTarget, nSkillSlot);
                            m_SkillName.Show(skill);
                            m_gEnemy[m_nCurentEnemyAttacker].DecreaseSkillEffectOwnTurn();
                            m_nCharCloseUpId = -1;
                            m_bProcessStatAfterTurn = true;
                            ShowHpBar(false, 2);
                            HideCurrentTargetBar();
                            StorySystem.SendGameMessage("enemy " + m_nCurentEnemyAttacker + " use skill " + nSkillSlot);
                        }
                    }
                }
            }
        }
        else
            if (m_nSubState == 4) // Enemy Burst Wait Cam Animate To Enemy //
        {
            if (m_MainCam.m_bEndBurst)
            {
                m_MainCam.m_bEndBurst = false;
                m_nCount++;
                if (m_nCount < m_nNumHeroActBurst)
                {
                    m_MainCam.DisableCinematicCam(true);
                    // Burst participants are read from the queue and converted to enemy indices.
                    m_nCurentEnemyAttacker = m_QueList.GetQueueId(m_nCount) - m_gPlayer.Length;
                    m_gEnemy[m_nCurentEnemyAttacker].DropGuard();
                    m_gEnemy[m_nCurentEnemyAttacker].HpRegen();
                    m_gEnemy[m_nCurentEnemyAttacker].ShowOnlyMe();
                    m_gEnemy[m_nCurentEnemyAttacker].UseBurstCinematic();
                }
                else
                {
                    m_gEnemy[m_nCurentEnemyAttacker].ShowAll();
                    m_MainCam.DisableCinematicCam();
                    GameObject goTarget = m_gPlayer[m_nCurrentTargetE].gameObject;
                    for (int n = 0; n < m_nNumHeroActBurst; n++)
                    {
                        m_nCurentEnemyAttacker = m_QueList.GetQueueId(n) - m_gPlayer.Length;
                        m_gEnemy[m_nCurentEnemyAttacker].m_gFriends = m_gEnemy;
                        m_gEnemy[m_nCurentEnemyAttacker].m_gTargets = m_gPlayer;

                        // Enemy burst multiplier uses the raw gauge, so 150 gives 2.6.
                        m_gEnemy[m_nCurentEnemyAttacker].chStat.m_fBurst = 1.1f + (m_fEnemyBurst / 100f);

                        m_gEnemy[m_nCurentEnemyAttacker].RestoreSkill();
                        m_gEnemy[m_nCurentEnemyAttacker].CommandAttack(goTarget, 0, true);
                        m_gEnemy[m_nCurentEnemyAttacker].DecreaseSkillEffectOwnTurn();
                    }

                    // Stat After Turn //
                    m_bProcessStatAfterTurn = true;
                    m_nSubState = 3;
                }
            }
        }
        else
                    if (m_nSubState == 3)
        {
            m_CursorCircle.transform.position = m_gPlayer[m_nCurrentTargetE].transform.position;
            m_CursorCircle.transform.Translate(0.0f, 0.05f, 0.0f);
            m_CursorCircle.SetActive(true);
            GameObject[] goF = GameObject.FindGameObjectsWithTag("flyingweapon");
            if (IsCanAttack() && goF.Length == 0)
            {
                m_gEnemy[m_nCurentEnemyAttacker].RestoreAttackPerTurn();
                // Every burst entry is consumed from the queue head.
                int nNumBurst = m_QueList.GetNumRivalBurst();
                for (int n = 0; n < nNumBurst; n++)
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
            // The enemy gauge is zeroed on every frame spent in this sub-state, including the
            // frames spent waiting.
            m_fEnemyBurst = 0f;
        }
        else
                        if (m_nSubState == 1)
        {
            m_CursorCircle.transform.position = m_gPlayer[m_nCurrentTargetE].transform.position;
            m_CursorCircle.transform.Translate(0.0f, 0.05f, 0.0f);
            m_CursorCircle.SetActive(true);
            GameObject[] goF = GameObject.FindGameObjectsWithTag("flyingweapon");
            if (IsCanAttack() && goF.Length == 0)
            {

                // The target is refreshed to the first living hero.
                m_nCurrentTargetE = FindIdCharAlive(false);
                // The turn ends when the enemy has used all its attacks or no hero lives;
                // otherwise it returns to sub-state 0 for another attack, which is how double
                // attackers act twice.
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
                    // Back to sub-state 0 for the next attack of a double attacker.
                    m_nSubState = 0;
                }
            }
        }
        else
                            if (m_nSubState == 2)
        {
            if (m_bProcessCounter)
            {
                GameObject[] goF = GameObject.FindGameObjectsWithTag("flyingweapon");
                m_skillInfoDlg.Hide();
                if (IsCanAttack() && goF.Length == 0)
                {
                    // End Process Counter //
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
                // Each finished enemy turn adds to the enemy burst gauge.
                IncreaseEnemyBurst();
            }
        }
    }

    /// <summary>
    /// Adds one to every character's battle turn counter.
    /// </summary>
    private void UpdateCurrentBattleTurn()
    {
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            m_gPlayer[n].m_BattleKnowledge.m_CurrentBattleTurn++;
        }
        for (int n = 0; n < m_gEnemy.Length; n++)
        {
            m_gEnemy[n].m_BattleKnowledge.m_CurrentBattleTurn++;
        }
    }

    private void IncreaseEnemyBurst()
    {
        // Random.Range(10, 40) gives 10 to 39; for example, 25 times speed 1.5 adds 37.5.
        m_fEnemyBurst += UnityEngine.Random.Range(10, 40) * m_fEnemyBurstSpeed;
        // The gauge is capped; for example, 290 + 37.5 becomes 300 at the default cap.
        if (m_fEnemyBurst > m_fEnemyMaxBurst)
        {
            m_fEnemyBurst = m_fEnemyMaxBurst;
        }
    }

    /// <summary>
    /// Runs end-of-turn effects once per action: damage over time on every living character, a
    /// counter from the side that was attacked, and an automatic revive if any hero died. Returns
    /// true when this work ran, false when no action was pending or either side was already wiped
    /// out.
    /// </summary>
    private bool ProcessStatAfterTurn(bool bHero)
    {
        if (m_bProcessStatAfterTurn)
        {
            // The flag is cleared first, so the wipe-out returns below also consume it.
            m_bProcessStatAfterTurn = false;
            if (FindIdCharAlive(true) == -1) return false;
            if (FindIdCharAlive(false) == -1) return false;

            for (int n = 0; n < m_gPlayer.Length; n++)
            {
                if (m_gPlayer[n].IsAlive())
                {
                    m_gPlayer[n].PoinsonHurt();
                    m_gPlayer[n].BurningFreezeShockHurt();
                    m_gPlayer[n].CursedHurt();
                    m_gPlayer[n].DecreaseSkillEffectEveryTurn();

                    GameHpBar hpbar = (GameHpBar)m_arrHpBar[n];
                    hpbar.ClearValue();

                    // Heroes counter only after an enemy turn, and only while still alive after
                    // damage over time.
                    if (m_gPlayer[n].IsAlive() && (!bHero))
                    {
                        if (m_gPlayer[n].PrepareCounter)
                        {
                            m_gPlayer[n].PrepareCounter = false;
                            if (m_gPlayer[n].m_gCounterTarget != null)
                            {
                                if (m_gPlayer[n].m_gCounterTarget.GetComponent<GameCharacter>().IsAlive())
                                {
                                    // Do Counter //
                                    m_bProcessCounter = true;
                                    ShowText(m_gPlayer[n], "!COUNTER!");

                                    m_nCurrentTarget = GetCharacterId(m_gPlayer[n].m_gCounterTarget.GetComponent<GameCharacter>());
                                    // Character ids count heroes first, so subtracting the hero
                                    // count gives the enemy index.
                                    m_nCurrentTarget -= m_gPlayer.Length;
                                    m_gPlayer[n].m_gFriends = m_gPlayer;
                                    m_gPlayer[n].m_gTargets = m_gEnemy;
                                    m_gPlayer[n].Counter();
                                    ShowCurrentTargetBar();
                                }
                            }
                        }
                    }
                }
            }

            for (int n = 0; n < m_gEnemy.Length; n++)
            {
                if (m_gEnemy[n].IsAlive())
                {
                    m_gEnemy[n].PoinsonHurt();
                    m_gEnemy[n].BurningFreezeShockHurt();
                    m_gEnemy[n].CursedHurt();
                    m_gEnemy[n].DecreaseSkillEffectEveryTurn();

                    GameHpBar hpbar = (GameHpBar)m_arrHpBarEnemy[n];
                    hpbar.ClearValue();

                    if (m_gEnemy[n].IsAlive())
                    {
                        // Enemies counter only after a hero turn.
                        if (bHero)
                        {
                            if (m_gEnemy[n].PrepareCounter)
                            {
                                m_gEnemy[n].PrepareCounter = false;
                                if (m_gEnemy[n].m_gCounterTarget != null)
                                {
                                    if (m_gEnemy[n].m_gCounterTarget.GetComponent<GameCharacter>().IsAlive())
                                    {
                                        // Do Counter //
                                        m_bProcessCounter = true;
                                        ShowText(m_gEnemy[n], "!COUNTER!");

                                        m_nCurrentTargetE = GetCharacterId(m_gEnemy[n].m_gCounterTarget.GetComponent<GameCharacter>());
                                        ShowCurrentTargetBar();

                                        m_gEnemy[n].m_gFriends = m_gEnemy;
                                        m_gEnemy[n].m_gTargets = m_gPlayer;
                                        m_gEnemy[n].Counter();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            BattleItemBag bag = GamePlay.data.Player.ItemBag;
            // Auto revive is scheduled 2.3 seconds later, once per call, when any hero is dead.
            if (bag.IsHaveAutoPhoenix() && !m_bArenaBattle)
            {
                for (int n = 0; n < m_gPlayer.Length; n++)
                {
                    if (!m_gPlayer[n].IsAlive())
                    {
                        m_bUseAutoPhoenix = true;
                        Invoke("UseAutoPhoenix", 2.3f);

                        break;
                    }
                }
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Revives dead heroes one by one while the bag still has an auto phoenix, using one per hero;
    /// for example, 2 dead and 1 phoenix revives only the first. It then shows the banner and ends
    /// the pause 2 seconds later.
    /// </summary>
    private void UseAutoPhoenix()
    {
        BattleItemBag bag = GamePlay.data.Player.ItemBag;
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            if (!m_gPlayer[n].IsAlive())
            {
                if (bag.IsHaveAutoPhoenix())
                {
                    bag.UseAutoPhoenix();
                    m_gPlayer[n].ShowEffect("Effect_Pheonix");
                    m_gPlayer[n].Revive();
                    m_gPlayer[n].transform.position = m_gPlayer[n].m_vStartPos;
                    m_QueList.UpdateReviveQueue(n, true);
                }
            }
        }
        m_SkillName.Show("!!!AUTO PHOENIX!!!");
        CheckPlayerTurn();
        ShowCurrentTargetBar();

        Invoke("EndUseAutoPhoenix", 2f);
    }

    /// <summary>
    /// Lifts the pause set by the automatic revive.
    /// </summary>
    private void EndUseAutoPhoenix()
    {
        m_bUseAutoPhoenix = false;
    }

    /// <summary>
    /// True when every living hero is in state 0; dead or missing heroes are ignored, so an empty
    /// team also returns true.
    /// </summary>
    private bool IsAllHeroActionEnd()
    {
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            if (m_gPlayer[n] != null)
            {
                if (m_gPlayer[n].IsAlive())
                {
                    if (m_gPlayer[n].m_nState != 0)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// True only outside cinematic mode, with every living character in state 0, not fading
    /// (FADESTATE -1 or lower) and in its idle animation.
    /// </summary>
    private bool IsCanAttack()
    {
        if (m_MainCam.CinematicMode)
        {
            return false;
        }

        for (int n = 0; n < m_gEnemy.Length; n++)
        {
            if (m_gEnemy[n] != null)
            {
                if (m_gEnemy[n].IsAlive())
                {
                    if (m_gEnemy[n].m_nState != 0)
                    {
                        return false;
                    }
                    if (m_gEnemy[n].FADESTATE > -1)
                    {
                        return false;
                    }
                    if (!m_gEnemy[n].IsAnimateIdle())
                    {
                        return false;
                    }
                }
            }
        }
        for (int n = 0; n < m_gPlayer.Length; n++)
        {
            if (m_gPlayer[n] != null)
            {
                if (m_gPlayer[n].IsAlive())
                {
                    if (m_gPlayer[n].m_nState != 0)
                    {
                        return false;
                    }
                    if (m_gPlayer[n].FADESTATE > -1)
                    {
                        return false;
                    }
                    if (!m_gPlayer[n].IsAnimateIdle())
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Index of a living character, or -1 if none. For enemies it is random in auto mode and the
    /// first one otherwise; for heroes it is always the first.
    /// </summary>
    private int FindIdCharAlive(bool bEnemy = false)
    {
        if (bEnemy)
        {
            List<int> canKill = new List<int>();
            for (int n = 0; n < m_gEnemy.Length; n++)
            {
                if (m_gEnemy[n] != null && m_gEnemy[n].IsAlive())
                {
                    canKill.Add(n);
                }
            }
            if (GamePlay.s_bAutomode)
            {
                if (canKill.Count > 0)
                {
                    int canKillRnd = UnityEngine.Random.Range(0, canKill.Count);
                    return canKill[canKillRnd];

                }
            }
            else
            {
                if (canKill.Count > 0)
                {
                    return canKill[0];
                }
            }
        }
        else
        {
            for (int n = 0; n < m_gPlayer.Length; n++)
            {
                if (m_gPlayer[n] != null && m_gPlayer[n].IsAlive())
                {
                    return n;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Shows "x 1" for speed 1 and "x 2" for any other speed, 1.7 included.
    /// </summary>
    private void UpdateButtonSpeed()
    {
        if (GamePlay.data.GameSpeed == 1f)
        {
            m_bSpeed.transform.Find("speed").GetComponent<TypogenicText>().Text = "x 1";
        }
        else
        {
            m_bSpeed.transform.Find("speed").GetComponent<TypogenicText>().Text = "x 2";
        }
    }

    /// <summary>
    /// Auto mode shows the pause icon, manual mode the auto icon.
    /// </summary>
    private void UpdateButtonAuto()
    {
        if (GamePlay.s_bAutomode == true)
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

    private void ProcessQue()
    {

    }
}
