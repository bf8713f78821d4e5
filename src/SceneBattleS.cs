/*
 * Runs one turn-based fight, either a story stage against monsters or an arena match against a
 * rival team, as a frame-driven state machine held in m_nState and m_nSubState. Start finds the UI
 * objects and wires the button callbacks. InitialBattle starts asset preparation, and its callback
 * EndPrepare moves Update into loading. The load callbacks (StageLoadDone, HeroLoadDone,
 * EnemyLoadDone, RivalLoadDone) each add one to m_nNumDone, and Update starts the fight once that
 * count covers the map, every hero and every enemy. During the fight the queue's current id routes
 * each frame to ProcessHero, ProcessEnemy or ProcessItemState; a finished action passes through
 * ProcessStatAfterTurn and CheckPlayerTurn. Heroes and their HP live in static fields so a
 * following wave can reuse them, and the server callbacks pick the next scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using System;

/// <summary>
/// Static fields are set before the scene loads and configure the fight: picked hero and enemy ids,
/// levels, and the scene to return to. Instance fields hold this scene's UI objects and turn state.
/// </summary>
public class SceneBattleS : SceneBattle
{
    internal static bool s_bTest = false;
    private bool m_bSkipVictory = false;

    /// <summary>
    /// When false, heroes are placed straight at their battle positions instead of walking in, and
    /// the intro jumps from sub-state 0 to sub-state 2, skipping the journey bar.
    /// </summary>
    public static bool s_bShowVictory = true;
    /// <summary>
    /// Polled by CheckInteruptBattle on each game tick of state 2. When set, it is cleared and the
    /// scene fades back to s_strFromScene, or to SceneAreaMap when that is empty.
    /// </summary>
    public static bool s_bEndBattle = false;
    /// <summary>
    /// Shows or hides the speed, auto and setting buttons in Start; the arena check that follows
    /// then overrides the setting button's visibility.
    /// </summary>
    public static bool s_bUse2xAndAuto = true;
    /// <summary>
    /// Cleared in InitialBattle and set only for a non-arena stage whose MONEYDROP is above zero;
    /// it drives whether UI_Money is shown.
    /// </summary>
    public static bool s_bMoneyDrop = false;
    /// <summary>
    /// When set, state 5 runs its script just before the pass-map call, sends the resulting switch
    /// save with it, and then clears it. OnDestroy also clears it.
    /// </summary>
    public static SwitchChangeScript s_saveStoryWhenPassmap = null;
    
    /// <summary>
    /// Scene to return to on exit. The value "SceneUnderWorld" marks an underworld battle in
    /// InitialBattle, and an empty string makes the exits fall back to SceneAreaMap.
    /// </summary>
    internal static string s_strFromScene = "";

    //Cache Start
    private static int[] m_nHeroHp = null;

    /// <summary>
    /// Sent to the server with ArenaEndBattle together with s_strArenaLogId. CBEndArena resets both
    /// to 0 and "" before it looks at the reply.
    /// </summary>
    public static int s_ArenaBattleMode = 0;
    public static string s_strArenaLogId = "";

    /// <summary>
    /// Static, so it survives between waves. OnDestroy destroys the hero models and unloads bundles
    /// only when this is true; it stays false on the wave-to-wave path so heroes carry over.
    /// </summary>
    private static bool m_bClearCache = false;

    /// <summary>
    /// Five hero ids, where 0 means an empty slot. Slots 0 to 3 form the team and slot 4 is the
    /// friend hero; each id is prefixed with "he" to look up character data.
    /// </summary>
    public static int[] m_heroSelected = { 8, 0, 0, 0, 0 };
    /// <summary>
    /// Enemy ids, prefixed with "mo" for data lookup. The count of positive entries sizes m_gEnemy,
    /// and loaded enemies are packed into consecutive indexes.
    /// </summary>
    public static int[] m_EnemySelected = { 123, 0, 0,0,0};
    /// <summary>
    /// Indexed by enemy slot and copied into each enemy's chStat.m_Immortal on every frame of state
    /// 2. OnDestroy zeroes it.
    /// </summary>
    public static int[] m_enemyImortal = new int[5];

    /// <summary>
    /// Hero level used as the index into the stat table. Each hero's EXP is set one below that
    /// entry's EXP value.
    /// </summary>
    public static int s_nHeroLV = 0;
    /// <summary>
    /// Enemy level index, clamped to MaxLevel - 1, with CurrentLevel stored as one more. Example:
    /// s_nEnemyLV 10 with MaxLevel 5 uses stat index 4 and shows level 5.
    /// </summary>
    public static int s_nEnemyLV = 0;

    /// <summary>
    /// When set, GotoItemDrop plays this cinematic instead of loading SceneItemDrop. OnDestroy
    /// clears it.
    /// </summary>
    internal static Cinematic s_CinematicScript = null;

    //Cache End
    private GameObject m_CursorCircle;
    private GameObject m_BattleStartText;
    private GameCamera m_MainCam;
    private GameBattleMap m_gBattleMap;
    private GameStage m_CurrentStage;
    /// <summary>
    /// Created once from the BossHPBar resource and placed at the scene placeholder of the same
    /// name; it is reused across waves because it is only created while null.
    /// </summary>
    private GameTargetBar3D m_BossBar;
    /// <summary>
    /// Result screen that states 4 and 5 poll for revive, no-revive and next choices. Server
    /// callbacks destroy it once they are done with it.
    /// </summary>
    private ResultUI m_resultUI;
    private SkillButton m_SkillButton;
    private BattleItemButton m_ItemButtom;

    /// <summary>
    /// Index into m_gEnemy that heroes attack, or -1 when nothing is picked. ProcessCursor replaces
    /// it when that enemy dies.
    /// </summary>
    int m_nCurrentTarget = -1;
    /// <summary>
    /// Queue id of the acting unit. Values 0 to m_gPlayer.Length - 1 are heroes, higher values are
    /// enemies offset by the hero count, and 100 is an item turn.
    /// </summary>
    int m_nCurentAttacker = -1;
    /// <summary>
    /// Index into m_gPlayer that the acting enemy attacks.
    /// </summary>
    int m_nCurrentTargetE = -1;

    /// <summary>
    /// Values seen here: 999 idles Update, 0 loads, 1 plays the intro, 2 fights, 99 plays the boss
    /// entry, 199 follows a cleared wave, 3 waits before the next wave, 200 fades, 4 and 5 show
    /// story results, 6 and 7 show arena results.
    /// </summary>
    int m_nState = -1;
    int m_nSubState = 0;
    int m_nSkillSlotHilight = -1;
    /// <summary>
    /// Values 0 to 5 are skill slots, 6 is burst, 7 is item and 8 is guard.
    /// </summary>
    int m_nSkillSlotChoose = -1;
    /// <summary>
    /// 0 runs ProcessHero, 1 runs ProcessEnemy and 2 runs ProcessItemState; CheckPlayerTurn sets it
    /// from the queue.
    /// </summary>
    int m_nPlayerTurn = -1;

    float m_fHeroDelay = 0f;
    /// <summary>
    /// Counts down each frame in state 2, and the battle logic runs only once it reaches zero.
    /// CBBattleRevive sets it to 2 seconds so the revive has time to play.
    /// </summary>
    float m_fGameDelay = 0f;

    /// <summary>
    /// Font size scales with screen width, set in Start as Screen.width / 70; a 1920-pixel screen
    /// gives 27.
    /// </summary>
    GUIStyle guiStyleS = new GUIStyle();

    HudInput m_btSetting = null;
    HudInput m_btGiveUp = null;
    HudInput m_bSpeed = null;
    HudInput m_bAuto = null;

    SkillInfoDialog m_skillInfoDlg;

    /// <summary>
    /// Wave id sent to the server as a string. It is empty when the current wave id is zero (or, on
    /// the exit-to-home path, zero or less).
    /// </summary>
    string m_strWaveId = "";
    JourneyBar m_journeyBar;

    /// <summary>
    /// Character slots for the heroes, in the same order as their tag index in m_gPlayer.
    /// </summary>
    List<CharacterSlot> m_lUseSlot = new List<CharacterSlot>();
    List<CharacterSlot> m_lRivalUseSlot = new List<CharacterSlot>();
    /// <summary>
    /// True when the static hero array or HP cache had to be made new; hero models are then loaded
    /// fresh. When false, the heroes kept from the last wave are reused and their saved HP is
    /// restored.
    /// </summary>
    bool m_bFirstInBattle = true;
    /// <summary>
    /// Number of units taking part in the current burst, taken from the queue; ProcessHero and
    /// ProcessEnemy also use it as the loop bound when they chain burst cinematics.
    /// </summary>
    int m_nNumHeroActBurst = 0;
    /// <summary>
    /// Tag index of the friend hero from slot 4, or -1 when none was picked. It controls equipment
    /// handling, is excluded from the alive and dead lists, and enables the invite dialog.
    /// </summary>
    int m_nFriend = -1;

    bool m_bArenaBattle = false;
    int m_nCharCloseUpId = -1;
    float m_fCloseUpLengh = 3f;
    float m_fCloseUpAngle = 200f;
    /// <summary>
    /// Read by CBPassMapNoRevive: -1 is a plain defeat, 0 is an exit to home and 1 is an exit from
    /// the options button.
    /// </summary>
    int m_nExitType = -1;
    /// <summary>
    /// Saved when the give-up dialog opens, because m_nState is forced to 999 while the dialog is
    /// up; the cancel callback puts it back.
    /// </summary>
    int m_nStateBeforePause = -1;

    bool m_bBattleUnderWorld = false;

    GameDialog m_GD;

    DebugOption m_dbOption;
    /// <summary>
    /// While non-null, Update returns at once, so the whole battle is paused.
    /// </summary>
    BattleOption m_battleOption = null;

    /// <summary>
    /// Camera index saved when the item menu opens and restored by OnItemDone and OnItemCancel.
    /// </summary>
    int m_nCurcamBeforeItem = -1;

    float m_fPrepareTime = 0f;

    GameObject m_defaultCamera;
    GameObject m_arenaStartCam;
    GameObject m_camUIRoot;

    GameObject m_UIMoney;

    int numMonInstage = -1;

    Camera m_camUI;
    /// <summary>
    /// Screen-space y of the ui_skill_lock object. Touches below it fall on the skill bar and are
    /// ignored when picking targets.
    /// </summary>
    float m_fLockPos = 0f;
    
    SkillNameShow m_SkillName;

    /// <summary>
    /// True while auto phoenix runs; state 2 is skipped until EndUseAutoPhoenix clears it, which is
    /// 2.3 s plus 2 s after it is set.
    /// </summary>
    bool m_bUseAutoPhoenix = false;

    /// <summary>
    /// Auto-mode setting from before the arena forced it off; CBEndArena restores it.
    /// </summary>
    bool m_bArenaAutoModeBackUp = false;

    /// <summary>
    /// Living enemy count taken before a hero acts. A drop of more than one after the action sets
    /// StarCalculate.m_nNumMultipleKill.
    /// </summary>
    int m_nNumEnemyBeforeAttack = 0;

    int m_nCurrentDiff = 0;
    StarCalculate m_starCal;

    /// <summary>
    /// HeroHpBar prefab, which must be loaded before any HeroLoadDone call because the reuse path
    /// calls it synchronously.
    /// </summary>
    GameObject m_goMiniHPBar;
    int m_nTestCLoseUp = 0;

    public SceneBattleS()
    {
        
    }

    private void Start()
    {
        // Unity calls Start only once, so if either loader is not ready here, none of the setup
        // below runs for this instance.
        s_bTest = true;
        ScenePrepareS.ClearCacheChar();
        if (!SceneManage.IsReady() || !ABLoader.IsReady()) return;

        m_bClearCache = false;

        GamePlay.data.Player.ResetQueuePoint();

        m_DMGText = (GameObject)Resources.Load("damagetext/damagetext_num");

        

        m_camUIRoot = GameObject.Find("Camera_UI");
        m_camUI = m_camUIRoot.transform.Find("UI_CameraQueue").GetComponent<Camera>();

        m_defaultCamera = GameObject.Find("CenematicCam");

        m_SkillName = GameObject.Find("SkillName").GetComponent<SkillNameShow>();
        m_SkillName.gameObject.SetActive(false);

        m_CursorCircle = (GameObject)Instantiate(Resources.Load("charSelectCircle/charSelectCircleP"));
        // hide it first
        m_CursorCircle.SetActive(false);

        // Projects the lock marker into the UI camera's screen space; only the y value is kept,
        // and the touch handlers compare against it.
        m_fLockPos = GameObject.FindWithTag("ui_cam").GetComponent<Camera>().WorldToScreenPoint( GameObject.Find("ui_skill_lock").transform.position).y;

        // A non-null rival JSON object is what marks an arena battle. Auto mode is saved and
        // switched off, and the UI root stays hidden until the arena intro ends.
        if (GamePlay.m_jsRival != null)
        {
            m_bArenaAutoModeBackUp = GamePlay.s_bAutomode;
            m_bArenaBattle = true;
            GamePlay.s_bAutomode = false;
            m_camUIRoot.SetActive(false);
        }

        GameObject objArrowCursorItem = (GameObject)Resources.Load("arrow/ArrowCursorItem");
        GameObject objArrowCursor = (GameObject)Resources.Load("arrow/ArrowCursor");
        // Five arrows of each kind, indexed by hero slot, so this code handles at most five
        // heroes.
        m_ArrowCursorItem = new GameObject[5];
        m_ArrowCursor = new GameObject[5];
        for (int i = 0; i < 5; ++i)
        {
            m_ArrowCursorItem[i] = Instantiate(objArrowCursorItem);
            m_ArrowCursorItem[i].SetActive(false);

            m_ArrowCursor[i] = Instantiate(objArrowCursor);
            m_ArrowCursor[i].SetActive(false);
        }

        m_journeyBar = ((GameObject)Instantiate(Resources.Load("Battle_UI/journey_bar"))).GetComponent<JourneyBar>();
        m_journeyBar.Hide();

        TypogenicText tmpText = GameObject.Find("text_arcane_rival").GetComponent<TypogenicText>();
        tmpText.Text = "";

        m_textArcane = GameObject.Find("text_arcane").GetComponent<TypogenicText>();
        m_textArcane.Text = "";

        m_skillInfoDlg = GameObject.Find("skillInfoDlg").GetComponent<SkillInfoDialog>();
        m_skillInfoDlg.Hide();

        m_SkillButton = GameObject.Find("Skill_Interface").GetComponent<SkillButton>();
        m_QueList = GameObject.Find("QuePlateList").GetComponent<QueList>();


        m_btSetting = GameObject.Find("Setting").GetComponent<HudInput>();
        m_btGiveUp = GameObject.Find("MenuButton").transform.Find("bt_giveup").GetComponent<HudInput>();
        
        m_bSpeed = GameObject.Find("ButtonSpeed").GetComponent<HudInput>();
        m_bAuto = GameObject.Find("ButtonAuto").GetComponent<HudInput>();

        m_UIMoney = GameObject.Find("UI_Money");
        
        // The queue calls back on changes so the cached attacker and target are reset and
        // ShowTargetOnQueue redraws its marker.
        m_QueList.SetQueueChangeCallBack(OnAddNewQue);

        m_bSpeed.gameObject.SetActive(s_bUse2xAndAuto);
        m_bAuto.gameObject.SetActive(s_bUse2xAndAuto);
        m_btSetting.gameObject.SetActive(s_bUse2xAndAuto);

        m_SkillButton.m_bArenaFight = m_bArenaBattle;

        // Arena battles show only the give-up button; this overrides the visibility set from
        // s_bUse2xAndAuto above.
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


        // Toggles between 1 and 1.7; any other stored speed is left as it is. Time.timeScale
        // follows, so all animation and deltaTime-based timers speed up.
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

        m_bAuto.SetMouseUpCallback(delegate(GameObject obj)
        {
            GamePlay.s_bAutomode = !GamePlay.s_bAutomode;
            UpdateButtonAuto();
        });

        m_ItemButtom = GameObject.Find("Item_Interface").GetComponent<BattleItemButton>();

        Vector3 vSetCharPos = GameObject.Find("chp00_setA01").transform.position;
        // The placeholder object is removed once its position has been read.
        Destroy(GameObject.Find("chp00_setA01"));

        guiStyleS.alignment = TextAnchor.UpperRight;
        guiStyleS.normal.textColor = Color.white;
        guiStyleS.fontSize = Screen.width / 70;


        // Marked as loading here; state 0 clears it once every model has arrived.
        SceneManage.m_bLoadResource = true;
        InitialBattle();
        
        SceneManage.m_bMainSceneInit = true;
        StoryRuntime.Get().RunStory();

        // Built after InitialBattle because m_CurrentStage is assigned there.
        m_starCal = new StarCalculate(m_CurrentStage.GetNumMonsterInStage(), m_CurrentStage.IsHaveBoss(), this);
    }
    
    //////////////////////////////////

    

    private void InitialBattle()
    {
        // Runs from Start and again from state 200 for the next wave. It resets money-drop
        // settings, sends progress analytics and ends by setting state 999 until assets are
        // prepared.
        m_CurrentStage = GamePlay.GetCurrentStage();
        m_nCurrentDiff = GamePlay.GetCurrentMap().m_nCurrentDifficult;
        s_bMoneyDrop = false;

        if(!m_bArenaBattle)
        {
            if(!s_strFromScene.Equals("SceneUnderWorld"))
                SendAnalytic.SendStoryProgress("story", 0, 0, m_nCurrentDiff);
            else
            {
                m_bBattleUnderWorld = true;
                SendAnalytic.SendStoryProgress("underworld", 0, 0, m_nCurrentDiff);
            }

            if(m_CurrentStage.MONEYDROP > 0)
            {
                // Each killed monster's coin is worth an equal share. Example: MONEYDROP 300 over
                // 6 monsters gives 50 per coin.
                CoinDrop.m_fCoinValue = (float)m_CurrentStage.MONEYDROP / m_CurrentStage.GetNumMonsterInStage();
                UIBattleMoney.SetGoldMax(m_CurrentStage.MONEYDROP);

                s_bMoneyDrop = true;
            }
        }
        else
        {
            string strRivalID = GamePlay.m_jsRival["pid"].ToString();
            SendAnalytic.SendArenaBattleProgress(GamePlay.data.Player.PLAYERID, strRivalID, "start battle");
        }        

        m_UIMoney.SetActive(s_bMoneyDrop);

        // 999 makes Update return at once until EndPrepare runs.
        m_nState = 999;

        Time.timeScale = GamePlay.data.GameSpeed;
        UpdateButtonSpeed();
        UpdateButtonAuto();

        m_nSoundState = 0;

        // Prepares every asset bundle the stage needs as a coroutine, then calls EndPrepare.
        StartCoroutine(m_CurrentStage.PrepareAllAssetBundleInStage(new Action(EndPrepare), this));
    }

    void EndPrepare()
    {
        // Sub-state 0 of state 0 makes the next Update call InitData.
        m_nState = 0;
        m_nSubState = 0;
    }

    /// <summary>
    /// Counts finished loads. It is reset in InitDataENM1 and InitDataPVP1, and state 0 waits until
    /// it reaches hero count + enemy count + 1, the extra one being the map.
    /// </summary>
    int m_nNumDone = 0;
    /// <summary>
    /// Swaps in a new battle map and destroys any map left from the previous wave; it accounts for
    /// the single map load in m_nNumDone.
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

        m_nNumDone++;
    }

    bool m_bAttackByClick = false;

    /// <summary>
    /// Sets up one hero at tag index nTag. With bContinue true the hero is reused from the last
    /// wave, so slot data, equipment, passives and burst setup are skipped, and only position,
    /// links, HP and HP bar are refreshed.
    /// </summary>
    private void HeroLoadDone(GameObject go, int nTag,bool bContinue = false)
    {
        if (!bContinue)
        {
            SceneBattle.m_gPlayer[nTag] = go.GetComponent<GameCharacter>();
            m_lUseSlot[nTag].SetDataPlayToGameCharacter(SceneBattle.m_gPlayer[nTag], m_arcanePlayer);
            SceneBattle.m_gPlayer[nTag].ResetSkillEffectForAttack();

            // The friend hero is prepared with false; every other hero with true.
            if (nTag == m_nFriend) SceneBattle.m_gPlayer[nTag].PrepareEquipmentToStat(false);
            else SceneBattle.m_gPlayer[nTag].PrepareEquipmentToStat(true);

            SceneBattle.m_gPlayer[nTag].UsePassiveSkill();
            SceneBattle.m_gPlayer[nTag].PrepareBaseATKMAG();

            
            // Runs once per freshly loaded hero, not once per battle.
            GamePlay.data.Player.BurstStartWithArcane(m_arcanePlayer);
        }
            

        if (m_arcanePlayer != null)
        {
            if (m_arcanePlayer.Target.Equals("hero"))
                SceneBattle.m_gPlayer[nTag].EffectByArcaneCard(m_arcanePlayer);
        }

        if(SceneBattle.m_gPlayer[nTag].m_BattleKnowledge != null)
            SceneBattle.m_gPlayer[nTag].m_BattleKnowledge.Reset();

        SceneBattle.m_gPlayer[nTag].m_mainCam = m_MainCam;
        // m_gBattleMap can still be null if the map has not finished loading; state 0 sets it
        // again on every character once all loads are done.
        SceneBattle.m_gPlayer[nTag].m_gBattleMap = m_gBattleMap;
        SceneBattle.m_gPlayer[nTag].m_bShadow = true;
        SceneBattle.m_gPlayer[nTag].m_pSceneBattle = this;

        if (nTag == m_nFriend) SceneBattle.m_gPlayer[nTag].m_bFriend = true;

        // On a later wave a living hero gets back the HP saved when the last wave was cleared. On
        // the first battle the arena HP multiplier is 1.7, otherwise 1, and HP is then set to a
        // very large value.
        if (!m_bFirstInBattle)
        {
            if (SceneBattle.m_gPlayer[nTag].IsAlive())
            {
                SceneBattle.m_gPlayer[nTag].SetHP( m_nHeroHp[nTag]);
            }
        }
        else
        {
            if (m_bArenaBattle)
            {
                SceneBattle.m_gPlayer[nTag].chStat.m_fHpMaxMultiply = 1.7f;
            }
            else
            {
                SceneBattle.m_gPlayer[nTag].chStat.m_fHpMaxMultiply = 1f;
            }

            SceneBattle.m_gPlayer[nTag].SetHP(99999999);
        }

        GameObject objStart = (GameObject)Resources.Load("Battle_UI/HeroPosStart");
        GameObject objHeroPos = (GameObject)Resources.Load("Battle_UI/HeroPos");
        
        // Position templates are chosen by team size. Example: three heroes use child nTag of
        // HeroPos_3. HeroPosStart gives the walk-in spot and HeroPos gives the battle spot saved
        // as m_vStartPos.
        Transform gameObjPosDatas = objStart.transform.Find("HeroPos_" + SceneBattle.m_gPlayer.Length);
        Transform gameObjPosDatas_e = objHeroPos.transform.Find("HeroPos_" + SceneBattle.m_gPlayer.Length);
        
        Transform trActorPoint = gameObjPosDatas.GetChild(nTag).transform;
        Transform trActorPoint_e = gameObjPosDatas_e.GetChild(nTag).transform;

        SceneBattle.m_gPlayer[nTag].transform.position = trActorPoint.position;
        SceneBattle.m_gPlayer[nTag].transform.rotation = trActorPoint.rotation;

        SceneBattle.m_gPlayer[nTag].m_vStartPos = trActorPoint_e.position;

        // Arena battles and battles without the victory walk start heroes at their battle spot.
        if(m_bArenaBattle || !s_bShowVictory)
        {
            SceneBattle.m_gPlayer[nTag].transform.position = trActorPoint_e.position;
        }

        // Created lazily; InitDataENM1 destroys the old bars and nulls the list before each wave,
        // so each wave's bars are added fresh.
        if (m_arrHpBar == null)
        {
            m_arrHpBar = new ArrayList();
        }

        GameObject objHPBar = Instantiate(m_goMiniHPBar);
        GameHpBar gb = objHPBar.GetComponent<GameHpBar>();
        m_arrHpBar.Add(gb);
        gb.m_gcOwner = SceneBattle.m_gPlayer[nTag];
        SceneBattle.m_gPlayer[nTag].m_HpBar = gb;

        // A dead hero carried over is hidden and parked at its battle spot; a living one is set to
        // state 0, which the idle checks treat as idle.
        if (SceneBattle.m_gPlayer[nTag].chStat.HP <= 0)
        {
            gb.gameObject.SetActive(false);
            SceneBattle.m_gPlayer[nTag].gameObject.SetActive(false);
            SceneBattle.m_gPlayer[nTag].transform.position = SceneBattle.m_gPlayer[nTag].m_vStartPos;
        }
        else
        {
            SceneBattle.m_gPlayer[nTag].m_nState = 0;
        }

        SceneBattle.m_gPlayer[nTag].DropGuard();

        // Don't destroy SceneBattle.m_gPlayer
        DontDestroyOnLoad(SceneBattle.m_gPlayer[nTag]);

        // Counts this hero toward the load total, on both the fresh and the reused path.
        m_nNumDone++;
    }

    /// <summary>
    /// Builds one monster at index nTag from character data "mo" + id: level clamped to the data's
    /// max, default skills, shadow and a very large starting HP.
    /// </summary>
    private void EnemyLoadDone(GameObject go, int nTag)
    {
        GameCharacterData data = HeroDataBase.CharData("mo" + m_EnemySelected[nTag]);

        m_gEnemy[nTag] = go.GetComponent<GameCharacter>();
        m_gEnemy[nTag].SetCharacterData(data);
        int nEnemyLevel = s_nEnemyLV;
        if (nEnemyLevel >= data.MaxLevel - 1) nEnemyLevel = data.MaxLevel - 1;
        m_gEnemy[nTag].CurrentLevel = nEnemyLevel+1;
        m_gEnemy[nTag].SetStat(data.GetChStat(nEnemyLevel));
        m_gEnemy[nTag].SetSkill(data.GetSkill(1, 1, 1, 1, 1));

        m_gEnemy[nTag].m_mainCam = m_MainCam;
        m_gEnemy[nTag].ResetSkillEffectForAttack();

        m_gEnemy[nTag].UsePassiveSkill();
        m_gEnemy[nTag].PrepareBaseATKMAG();

        m_gEnemy[nTag].m_gBattleMap = m_gBattleMap;

        // The suffix equals the unit's queue id, because enemies follow the heroes in the queue
        // numbering.
        m_gEnemy[nTag].name += " " + (SceneBattle.m_gPlayer.Length + nTag);
        m_gEnemy[nTag].m_bEnemy = true;
        m_gEnemy[nTag].m_pSceneBattle = this;
        m_gEnemy[nTag].SetHP(99999999);
        m_gEnemy[nTag].m_bShadow = true;

        // Monsters with these fixed hero ids get two attacks per turn; every other monster gets
        // one. ProcessEnemy loops sub-states 0 and 1 until IsUseAllAtkTurn.
        if (m_gEnemy[nTag].GetStaticCharData().HeroID == 139 || m_gEnemy[nTag].GetStaticCharData().HeroID == 145
            || m_gEnemy[nTag].GetStaticCharData().HeroID == 157 || m_gEnemy[nTag].GetStaticCharData().HeroID == 175
            || m_gEnemy[nTag].GetStaticCharData().HeroID == 181 || m_gEnemy[nTag].GetStaticCharData().HeroID == 193
            || m_gEnemy[nTag].GetStaticCharData().HeroID == 194)
        {
            m_gEnemy[nTag].SetAttackPerTurn(2);
        }
        else
        {
            m_gEnemy[nTag].SetAttackPerTurn(1);
        }

        m_gEnemy[nTag].RestoreAttackPerTurn();

        // A stage-specific position prefab is used when it exists. Otherwise the generic EnemyPos
        // prefab's child group is chosen by enemy count, for example EnemyPos_3 for three enemies.
        GameObject objStart = (GameObject)Resources.Load(("battle_pos/EnemyPos_" + m_CurrentStage.PrefabsName));
        Transform gameObjPosDatas = null;
        Transform trActorPoint = null;

        if (objStart == null)
        {
            objStart = (GameObject)Resources.Load("Battle_UI/EnemyPos");
            gameObjPosDatas = objStart.transform.Find("EnemyPos_" + m_gEnemy.Length);
            trActorPoint = gameObjPosDatas.GetChild(nTag).transform;
        }
        else
        {
            trActorPoint = objStart.transform.GetChild(nTag).transform;
        }

        m_gEnemy[nTag].transform.position = trActorPoint.position;
        m_gEnemy[nTag].transform.rotation = trActorPoint.rotation;

        m_gEnemy[nTag].m_vStartPos = trActorPoint.position;

        if (m_arrHpBarEnemy == null)
        {
            m_arrHpBarEnemy = new ArrayList();
        }

        GameObject objHPBar = Instantiate(m_goMiniHPBar);
        GameHpBar gb = objHPBar.GetComponent<GameHpBar>();
        m_arrHpBarEnemy.Add(gb);
        gb.m_gcOwner = m_gEnemy[nTag];
        // The HP bar of the stage's boss index is put in boss mode.
        if(m_CurrentStage.BossId == nTag)
        {
            gb.m_bBossMode = true;
        }
        
        m_gEnemy[nTag].m_HpBar = gb;

        m_nNumDone++;
    }

    /// <summary>
    /// Builds one arena rival from its character slot. It is set up like a hero but flagged as an
    /// enemy, and the rival's arcane card may change the enemy burst gauge.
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

        m_gEnemy[nTag].name += " " + (SceneBattle.m_gPlayer.Length + nTag);
        m_gEnemy[nTag].m_bEnemy = true;
        m_gEnemy[nTag].m_pSceneBattle = this;        
        m_gEnemy[nTag].m_bShadow = true;

        if (m_arcaneRival != null)
        {
            if (m_arcaneRival.Target.Equals("hero"))
                m_gEnemy[nTag].EffectByArcaneCard(m_arcaneRival);

            // Burst max and start are replaced only by positive card values; burst speed is taken
            // as it is.
            if ((float)m_arcaneRival.BurstMax > 0f)
                m_fEnemyMaxBurst = (float)m_arcaneRival.BurstMax;

            if ((float)m_arcaneRival.BurstStart > 0f)
                m_fEnemyBurst = (float)m_arcaneRival.BurstStart;

            m_fEnemyBurstSpeed = (float)m_arcaneRival.BurstMultiply;
        }

        // Arena rivals get a 2x max-HP multiplier, against 1.7 for the player's arena heroes.
        if (m_bArenaBattle)
        {
            m_gEnemy[nTag].chStat.m_fHpMaxMultiply = 2f;
        }
        else
        {
            m_gEnemy[nTag].chStat.m_fHpMaxMultiply = 1f;
        }

        m_gEnemy[nTag].SetHP(99999999);

        GameObject objStart = (GameObject)Resources.Load("Battle_UI/EnemyPos");
        Transform gameObjPosDatas = objStart.transform.Find("EnemyPos_" + m_gEnemy.Length);
        Transform trActorPoint = gameObjPosDatas.GetChild(nTag).transform;

        m_gEnemy[nTag].transform.position = trActorPoint.position;
        m_gEnemy[nTag].transform.rotation = trActorPoint.rotation;

        m_gEnemy[nTag].m_vStartPos = trActorPoint.position;

        if (m_arrHpBarEnemy == null)
        {
            m_arrHpBarEnemy = new ArrayList();
        }

        GameObject objHPBar = Instantiate(m_goMiniHPBar);
        GameHpBar gb = objHPBar.GetComponent<GameHpBar>();
        m_arrHpBarEnemy.Add(gb);
        gb.m_gcOwner = m_gEnemy[nTag];

        m_nNumDone++;

    }

    

    /// <summary>
    /// Called once from state 0. Items are allowed only outside the arena, then the story or arena
    /// load path starts and the main camera begins.
    /// </summary>
    private void InitData()
    {
        this.m_fPrepareTime = Time.time;

        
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

    TypogenicText m_textArcane;
    ArcaneCardData m_arcanePlayer = null;
    ArcaneCardData m_arcaneRival = null;
    /// <summary>
    /// Keeps the rival's arcane card only if IsRivalCanUse accepts the rival's non-empty slots;
    /// otherwise the card is dropped and no header is shown.
    /// </summary>
    void PrepareRivalArcane()
    {
        m_arcaneRival = GamePlay.GetArcaneInRivalTeam();
        if(m_arcaneRival != null)
        {
            List<CharacterSlot> lsChar = new List<CharacterSlot>();
            for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; ++i)
            {
                CharacterSlot charSlot = GamePlay.GetCharacterInRivalTeam(i);
                if (charSlot != null)
                    lsChar.Add(charSlot);
            }
        
            TypogenicText tmpText = GameObject.Find("text_arcane_rival").GetComponent<TypogenicText>();
            if (m_arcaneRival.IsRivalCanUse(lsChar.ToArray()))
                tmpText.Text = GameUtil.TEXT("battle_arcane_show_rival_header").Replace("%s", m_arcaneRival.Title);
            else
                m_arcaneRival = null;
        }
    }

    /// <summary>
    /// Arena battles read team 9, which is also the team StartLoadHeroArenaTeam loads; other
    /// battles use the current team.
    /// </summary>
    void PrepareHeroArcane()
    {
        // for player
        if(this.m_bArenaBattle)
        {
            m_arcanePlayer = GamePlay.GetTeam(9).GetArcaneEnable();
        }
        else
        {
            m_arcanePlayer = GamePlay.GetCurrentTeam().GetArcaneEnable();
        }
        if(m_arcanePlayer != null)
        {
            m_textArcane.Text = GameUtil.TEXT("battle_arcane_show_hero_header").Replace("%s", m_arcanePlayer.Title);
        }
    }

    /// <summary>
    /// Builds character slots from m_heroSelected, packing non-empty slots into consecutive tags.
    /// Example: {8,0,12,0,5} gives he8 at tag 0 and he12 at tag 1, and the friend he5 at tag 2 with
    /// m_nFriend 2.
    /// </summary>
    private void StartLoadHero(int nId)
    {
        //Number of Hero In Team
        int nCurrentTagIndex = 0;
        for (int i = 0; i < 4; ++i)
        {
            if (m_heroSelected[i] == 0) continue;

            CharacterSlot cs = new CharacterSlot();
            cs.m_strCharName = "he" + m_heroSelected[i];
            cs.m_strCharId = "999999999";
            // The EXP value is one below the stat entry for s_nHeroLV, so the slot lands at that
            // level once UpdateData runs.
            cs.m_nExp = (int)HeroDataBase.CharData(cs.m_strCharName).GetChStat(s_nHeroLV).EXP - 1;
            cs.m_nLevelMax = 200;
            cs.UpdateData(false);


            if (cs != null)
            {
                m_lUseSlot.Add(cs);
                // A first battle loads each model asynchronously, and HeroLoadDone runs when it
                // arrives. Later waves call HeroLoadDone at once on the existing object, using the
                // same tag.
                if (m_bFirstInBattle)
                {
                    cs.GetModelGameObject(this, delegate(GameObject go, int n)
                    {
                        HeroLoadDone(go, n);

                    }, nCurrentTagIndex);
                }
                else
                {
                    HeroLoadDone(SceneBattle.m_gPlayer[nCurrentTagIndex].gameObject, nCurrentTagIndex,true);
                }


                nCurrentTagIndex++;
            }
        }

        // Slot 4 is the friend hero and takes the tag right after the last team hero.
        if (m_heroSelected[4] != 0)
        {
            CharacterSlot cs = new CharacterSlot();
            cs.m_strCharName = "he" + m_heroSelected[4];
            cs.m_strCharId = "999999999";
            cs.m_nExp = (int)HeroDataBase.CharData(cs.m_strCharName).GetChStat(s_nHeroLV).EXP - 1;
            cs.m_nLevelMax = 200;
            cs.UpdateData(false);

            m_lUseSlot.Add(cs);
            m_nFriend = nCurrentTagIndex;
            if (m_bFirstInBattle)
            {
                cs.GetModelGameObject(this, delegate(GameObject go, int n)
                {
                    HeroLoadDone(go, n);

                }, nCurrentTagIndex);
            }
            else
            {
                HeroLoadDone(SceneBattle.m_gPlayer[nCurrentTagIndex].gameObject, nCurrentTagIndex, true);
            }

        }
    }

    /// <summary>
    /// Starts one asynchronous bundle load per non-empty enemy slot, using the prefab name as both
    /// bundle and asset name and packed indexes as tags.
    /// </summary>
    private void StartLoadMon(int nId)
    {
        //number of Monsters in Stage
        int nCurretnI = 0;
        for (int i = 0; i < 5; ++i)
        {
            if (m_EnemySelected[i] != 0)
            {
                GameCharacterData data = HeroDataBase.CharData("mo" + m_EnemySelected[i]);
                StartCoroutine(ABLoader.InstFromAssetBundleAsync(data.Prefab, data.Prefab, EnemyLoadDone, nCurretnI));

                nCurretnI++;
            }
        }
    }

    /// <summary>
    /// Loads the arena team from team 9 and picks the hero arcane card first, so HeroLoadDone can
    /// apply it.
    /// </summary>
    private void StartLoadHeroArenaTeam()
    {
        int nCurrentTagIndex = 0;

        PrepareHeroArcane();

        for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; ++i)
        {
            CharacterSlot cs = GamePlay.GetTeam(9).Character(i);

            if (cs != null)
            {
                m_lUseSlot.Add(cs);
                if (m_bFirstInBattle)
                {
                    cs.GetModelGameObject(this, delegate (GameObject go, int n)
                    {
                        HeroLoadDone(go, n);

                    }, nCurrentTagIndex);
                }
                else
                {
                    HeroLoadDone(SceneBattle.m_gPlayer[nCurrentTagIndex].gameObject, nCurrentTagIndex, true);
                }


                nCurrentTagIndex++;
            }
        }
    }

    /// <summary>
    /// The rival arcane card is resolved before any rival model loads, so RivalLoadDone sees the
    /// final card.
    /// </summary>
    private void StartLoadRivalTeam()
    {
        PrepareRivalArcane();
        int nCurrentTagIndex = 0;

        for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; ++i)
        {
            CharacterSlot cs = GamePlay.GetCharacterInRivalTeam(i);

            if (cs != null)
            {
                //LoadHeroRival
                m_lRivalUseSlot.Add(cs);
                cs.GetModelGameObject(this, RivalLoadDone, nCurrentTagIndex);

                nCurrentTagIndex++;
            }

        }
    }

    /// <summary>
    /// Order matters here. The counter is reset before any load starts; the HP bar prefab is loaded
    /// before heroes, because reused heroes call HeroLoadDone at once; and m_gEnemy is resized
    /// before StartLoadMon, because EnemyLoadDone writes into it.
    /// </summary>
    private void InitDataENM1()
    {
        m_nNumDone = 0;

        m_MainCam = m_defaultCamera.GetComponent<GameCamera>();
         
        m_MainCam.m_ScBat = this;

        m_CurrentStage.LoadStageModel(this, StageLoadDone);
         
        int nUseHero = 0;
        for (int i = 0; i < m_heroSelected.Length; ++i)
        {
            if (m_heroSelected[i] > 0)
            {
                ++nUseHero;
            }
        }

        GameObject objTarget = GameObject.Find("TargetWindows3D");
         
        // Assumed false, then set back to true below if either static cache is missing, which
        // means the models must be loaded again.
        m_bFirstInBattle = false;

        if(GameObject.Find("TargetWindows3D")!= null)
            GameObject.Destroy(GameObject.Find("TargetWindows3D"));

        m_goMiniHPBar = (GameObject)Resources.Load("HeroHpBar");

        if (SceneBattle.m_gPlayer == null)
        {
            m_bFirstInBattle = true;
            //Number of Hero In Team
            SceneBattle.m_gPlayer = new GameCharacter[nUseHero];
        }

        if (m_nHeroHp == null)
        {
            m_bFirstInBattle = true;
            m_nHeroHp = new int[nUseHero];
        }

        // Old hero HP bars are destroyed every wave; HeroLoadDone makes new ones.
        if (m_arrHpBar != null)
        {
            for (int i = 0; i < m_arrHpBar.Count; ++i)
            {
                GameObject.Destroy((m_arrHpBar[i] as GameHpBar).gameObject);
            }

            m_arrHpBar = null;
        }

        StartLoadHero(0);

        // Monsters are never carried over: last wave's enemies are destroyed and the array is
        // rebuilt for this wave's count.
        if (m_gEnemy != null)
        {
            for (int i = 0; i < m_gEnemy.Length; ++i)
            {
                GameObject.Destroy(m_gEnemy[i].gameObject);
            }

            m_gEnemy = null;
        }

        if (m_arrHpBarEnemy != null)
        {
            for (int i = 0; i < m_arrHpBarEnemy.Count; ++i)
            {
                GameObject.Destroy((m_arrHpBarEnemy[i] as GameHpBar).gameObject);
            }

            m_arrHpBarEnemy = null;
        }

        int nEnemyInStage = 0;
        for (int i = 0; i < m_EnemySelected.Length; ++i)
        {
            if (m_EnemySelected[i] > 0)
            {
                ++nEnemyInStage;
            }
        }
        m_gEnemy = new GameCharacter[nEnemyInStage];

        StartLoadMon(0);

        bool bFirstStrike = false;
        if (m_arcanePlayer != null)
            bFirstStrike = m_arcanePlayer.FirstStrike;
        // A player arcane card with FirstStrike sets side 1; otherwise side 0.
        m_QueList.m_FirstStrikeSide = 0;
        if(bFirstStrike)
        {
            m_QueList.m_FirstStrikeSide = 1;
        }
    }

    /// <summary>
    /// Arena counterpart of InitDataENM1: the arena map loads from a fixed bundle, and hero and
    /// rival counts come from GamePlay instead of the selection arrays.
    /// </summary>
    private void InitDataPVP1()
    {
        m_nNumDone = 0;

        // camera init
        m_MainCam = m_defaultCamera.GetComponent<GameCamera>();
        
        m_MainCam.m_ScBat = this;

        StartCoroutine(ABLoader.InstFromAssetBundleAsync("arena_seta01", "arena_seta01", StageLoadDone, 0));

        int nUseHero = GamePlay.numHeroInArena;

        m_bFirstInBattle = false;

        GameObject.Destroy(GameObject.Find("TargetWindows3D").gameObject);

        m_goMiniHPBar = (GameObject)Resources.Load("HeroHpBar");

        if (SceneBattle.m_gPlayer == null)
        {
            m_bFirstInBattle = true;
            //Number of Hero In Team
            SceneBattle.m_gPlayer = new GameCharacter[nUseHero];
        }

        if (m_nHeroHp == null)
        {
            m_bFirstInBattle = true;
            m_nHeroHp = new int[nUseHero];
        }

        StartLoadHeroArenaTeam();


        m_gEnemy = new GameCharacter[GamePlay.numRivalInArena];

        

        StartLoadRivalTeam();


        bool bFirstStrikePlayer = false;
        bool bFirstStrikeRival = false;

        if (m_arcanePlayer != null)
            bFirstStrikePlayer = m_arcanePlayer.FirstStrike;

        if (m_arcaneRival != null)
            bFirstStrikeRival = m_arcaneRival.FirstStrike;

        // First-strike side: player card only gives 1, rival card only gives 2, and both or
        // neither gives 0.
        m_QueList.m_FirstStrikeSide = 0;
        if (bFirstStrikePlayer && !bFirstStrikeRival)
        {
            m_QueList.m_FirstStrikeSide = 1;
        }
        if (!bFirstStrikePlayer)
            if (bFirstStrikeRival)
            {
                m_QueList.m_FirstStrikeSide = 2;
            }
    }

    /// <summary>
    /// Returns null for stages without a boss; otherwise the enemy at the stage's boss index.
    /// </summary>
    GameCharacter Boss()
    {
        if (!m_CurrentStage.IsHaveBoss())
            return null;
        return m_gEnemy[m_CurrentStage.BossId];
    }

    /// <summary>
    /// Quits the battle to the home scene. The HP cache is dropped, exit type 0 is recorded, and
    /// the server is told of the pass with star "0"; CBPassMapNoRevive then picks ScenePrepareS.
    /// </summary>
    private void ExitFromOptionToHome()
    {
        m_nHeroHp = null;
        m_bClearCache = true;

        m_nExitType = 0;
        m_strWaveId = "" + GamePlay.data.CurrentWaveId;
        if (GamePlay.data.CurrentWaveId <= 0)
        {
            m_strWaveId = "";
        }
        CallService.Use(this).UpdatePassMap(CBPassMapNoRevive, "", m_CurrentStage.MapID, m_strWaveId, m_nCurrentDiff, "0", GamePlay.GetCurrentTeam().strCode, GetCharAlive(), GetCharDead(), GetItemUse(), "");
    }

    /// <summary>
    /// Quits without a server call, straight to SceneSelectHeroForTest. State 2 also calls it when
    /// the heroes lose.
    /// </summary>
    private void ExitFromOption()
    {
        m_nHeroHp = null;
        m_bClearCache = true;

        m_nExitType = 1;

        SceneManage.SetNextSceneNameFade("SceneSelectHeroForTest", false, false);
    }

    private void ExitToMainMenu()
    {
        m_nHeroHp = null;
        m_bClearCache = true;
    }
    
    /// <summary>
    /// Runs when the give-up is confirmed. The defeat popup is scheduled by method name 0.2 s
    /// later, and state 7 runs the defeat music loop once the jingle ends.
    /// </summary>
    void OnGiveUp()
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
    /// The give-up button opens a confirm dialog and forces state 999 so Update pauses while it is
    /// open; cancel restores the button and the saved state. Any other button leaves through
    /// ExitFromOption.
    /// </summary>
    private void ProcessInput(GameObject obj)
    {
        if (obj == m_btGiveUp.gameObject)
        {
            m_btGiveUp.m_bEnable = false;
            m_nStateBeforePause = m_nState;

   GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("give_up_arena_title"), GameUtil.TEXT("give_up_arena"), OnGiveUp
                , delegate()
                {
                    m_btGiveUp.m_bEnable = true;
                    m_nState = m_nStateBeforePause;
                },"UI_2");
            m_nState = 999;
        }
        else
        {
            ExitFromOption();
        }
    }

    /// <summary>
    /// Values above zero pick camera nLockCam - 1.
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
    /// Minimizes the HP bar of the current target and maximizes every other enemy bar; it does
    /// nothing while no target is picked.
    /// </summary>
    private void ShowCurrentTargetBar()
    {
        if (m_nCurrentTarget < 0)
            return;

        if (m_nCurrentTarget == m_CurrentStage.BossId)
        {
            (m_arrHpBarEnemy[m_nCurrentTarget] as GameHpBar).Minimize();
        }
        else
        {
            (m_arrHpBarEnemy[m_nCurrentTarget] as GameHpBar).Minimize();
        }

         

        foreach (GameHpBar gb in m_arrHpBarEnemy)
        {
            if (gb != m_arrHpBarEnemy[m_nCurrentTarget])
            {
                gb.Maximize();
            }
        }
    }

    private void HideCurrentTargetBar()
    {
        if (m_nCurrentTarget < 0)
            return;
    }

    internal void ShowCurrentHpBarCallBack()
    {
    }

    /// <summary>
    /// Maps the queue's current id to a turn type. Example with three heroes: id 1 is a hero turn,
    /// id 4 is enemy 1, and 100 is an item turn. The test for 100 must come first, because 100
    /// would also pass the enemy test.
    /// </summary>
    private void CheckPlayerTurn()
    {
        m_nCurentAttacker = m_QueList.GetCurrentQueueId();
        m_nSubState = 0;
        if (m_nCurentAttacker == 100)
        {
            m_ItemButtom.UpdateItem();
            m_nPlayerTurn = 2;
            m_nItemState = 0;
        }
        else if (m_nCurentAttacker > -1 && m_nCurentAttacker < SceneBattle.m_gPlayer.Length)
        {
            m_nPlayerTurn = 0;
        }
        else if (m_nCurentAttacker > SceneBattle.m_gPlayer.Length - 1)
        {
            m_nPlayerTurn = 1;
        }

        // Pending counters are cancelled on both sides at the start of each turn.
        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            SceneBattle.m_gPlayer[i].GetComponent<GameCharacter>().PrepareCounter = false;
        }
        for (int i = 0; i < m_gEnemy.Length; ++i)
        {
            m_gEnemy[i].GetComponent<GameCharacter>().PrepareCounter = false;
        }

        // -5 matches no real id, so ShowTargetOnQueue redraws on its next call.
        nCurentAttackerOnQue = -5;
        nCurentTargetOnQue = -5;
    }

    /// <summary>
    /// JSON array of the CharIDs of living heroes, leaving out the friend hero.
    /// </summary>
    LitJson.JsonData GetCharAlive()
    {
        LitJson.JsonData Alive = new LitJson.JsonData();
        Alive.SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            if (SceneBattle.m_gPlayer[i].IsAlive() && !SceneBattle.m_gPlayer[i].m_bFriend)
                Alive.Add(SceneBattle.m_gPlayer[i].m_CharacterSlotUse.CharID);
        }
        return Alive;
    }

    /// <summary>
    /// Same as GetCharAlive for dead heroes.
    /// </summary>
    LitJson.JsonData GetCharDead()
    {
        LitJson.JsonData Dead = new LitJson.JsonData();
        Dead.SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            if (!SceneBattle.m_gPlayer[i].IsAlive() && !SceneBattle.m_gPlayer[i].m_bFriend)
                Dead.Add(SceneBattle.m_gPlayer[i].m_CharacterSlotUse.CharID);
        }
        return Dead;
    }

    LitJson.JsonData GetItemUse()
    {
        BattleItemBag battleitembag = GamePlay.data.Player.ItemBag;
        return battleitembag.JSON();
    }

    /// <summary>
    /// Posts story messages about HP every frame of the battle. Enemies report death or being below
    /// half HP; heroes report death or being at or below 10% of their total max HP, for example 123
    /// for a max of 1234.
    /// </summary>
    private void ProcessHeroEnemyGameMessage()
    {
        for(int i=0;i< m_gEnemy.Length;++i)
        {
            if(m_gEnemy[i] != null)
                if (!m_gEnemy[i].IsAlive())
                {
                    StorySystem.SendGameMessage("enemy " + i + " die");
                }
                else
                {
                    if (m_gEnemy[i].chStat.HP < m_gEnemy[i].chStat.HPMAX / 2)
                    {
                        StorySystem.SendGameMessage("enemy " + i + " half hp");
                    }
                }
        }

        // bTeamHpLow becomes true if any living hero is at or below 10%. bTeamLowNone stays true
        // unless some living hero is above 10%, so it is also true when no hero is alive.
        bool bTeamHpLow = false;
        bool bTeamLowNone = true;

        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            if (SceneBattle.m_gPlayer[i] != null)
            {
                int nHpLow10Per = (int)(SceneBattle.m_gPlayer[i].chStat.GetAllHPMAX() * 0.1f);
                if (!SceneBattle.m_gPlayer[i].IsAlive())
                {
                    StorySystem.SendGameMessage("hero " + i + " die");
                }
                else
                {
                    if (SceneBattle.m_gPlayer[i].chStat.HP <= nHpLow10Per)
                    {
                        bTeamHpLow = true;
                        StorySystem.SendGameMessage("hero " + i + " hp 10%");
                    }
                    else
                        bTeamLowNone = false;
                }
            }
        }
        if (bTeamHpLow)
        {
            StorySystem.SendGameMessage("hero in team hp 10%");
        }
        if (bTeamLowNone)
        {
            StorySystem.SendGameMessage("team hp 10%");
        }

    }

    float m_fTime = 0.0f;
    int m_nSoundState = 0;

    float m_fFadeBlack = 0f;

    void Update()
    {
        // Nothing runs until both loaders report ready, not even the story update at the end.
        if (!ABLoader.IsReady() || !SceneManage.IsReady()) return;

        if (m_nState == 999)
        {
            return;
        }

        if (m_battleOption != null)
            return;

        // The queue display is updated in every active state except the boss entry (99), and only
        // while it is visible.
        if (m_nState > 0)
        {
            if(m_nState != 99)
                if(m_QueList.gameObject.activeSelf)
                    m_QueList.UpdateQue();
        }
        if (m_nState == 0)
        {
            m_btSetting.m_bEnable = false;
            if (m_nSubState == 0)
            {
                InitData();
                m_nSubState = 1;
                m_fTime = 0f;
            }
            else if (m_nSubState == 1)
            {
                // Waits for the map plus every hero and enemy and for any loading ad to close.
                // Example: four heroes and three enemies need m_nNumDone of 8.
                if (m_nNumDone >= SceneBattle.m_gPlayer.Length + m_gEnemy.Length + 1 && SceneManage.m_adLoading == null)
                {
                    m_nState = 1;
                    m_nSubState = 0;
                    m_fTime = 0f;

                    // Characters that loaded before the map got a null map reference, so it is set
                    // again here.
                    for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                    {
                        SceneBattle.m_gPlayer[i].m_gBattleMap = m_gBattleMap;
                    }

                    for (int i = 0; i < m_gEnemy.Length; ++i)
                    {
                        m_gEnemy[i].m_gBattleMap = m_gBattleMap;
                    }

                    // Removes the position template objects from the scene now that every unit is
                    // placed.
                    Destroy(GameObject.Find("EnemyPos"));
                    Destroy(GameObject.Find("HeroPosStart"));
                    Destroy(GameObject.Find("HeroPos"));

                    m_QueList.m_gPlayer = SceneBattle.m_gPlayer;
                    m_QueList.m_gEnemy = m_gEnemy;
                    m_QueList.ResetQueue(false);
                    m_QueList.UpdateQue();
                    // update only first time
                    if (m_BossBar == null)
                    {
                        GameObject objBossBar = (GameObject)Instantiate(Resources.Load("BossHPBar"));

                        m_BossBar = objBossBar.GetComponent<GameTargetBar3D>();
                        m_BossBar.transform.position = GameObject.Find("BossHPBar").transform.position;
                        m_BossBar.gameObject.SetActive(false);
                        

                    }
                    Destroy(GameObject.Find("BossHPBar"));

                    // In story battles the boss gets its angry HP threshold and skill from the
                    // current wave, and its bar is shown; boss stages play the boss music.
                    if (!m_bArenaBattle)
                    {
                        if (m_CurrentStage.IsHaveBoss())
                        {
                            m_gEnemy[m_CurrentStage.BossId].BOSS = true;
                            m_gEnemy[m_CurrentStage.BossId].m_nBossAngryHP = m_CurrentStage.GetCurrentWave().BOSS_ANGRY_HP;
                            m_gEnemy[m_CurrentStage.BossId].m_skillEffectAngry = m_CurrentStage.GetCurrentWave().BOSS_ANGRY_SKILL;
                            m_BossBar.Show(m_gEnemy[m_CurrentStage.BossId]);
                        }

                        if (m_CurrentStage.IsHaveBoss())
                            SceneManage.PlayBGMusic("battleboss_final", true);
                        else
                            SceneManage.PlayBGMusic("battle_final", true);
                    }
                    else
                    {
                        // The arena hides the queue and default camera while the intro camera
                        // animation plays.
                        m_QueList.gameObject.SetActive(false);
                        m_arenaStartCam = (GameObject)Instantiate(Resources.Load("Camera/arenaStart_cam"));
                        m_defaultCamera.SetActive(false);

                        SceneManage.PlayBGMusic("arena_battle", true);
                    }

                    SceneManage.m_bMainSceneInit = true;
                    SceneManage.m_bLoadResource = false;

                    m_fFadeBlack = 0f;
                }
            }
        }
        else if (m_nState == 1)
        {
            // Intro sequence: sub-state 0 waits 0.1 s for the fade, 1 shows the journey bar after
            // 0.7 s, and 2 applies arcane cards after 1 s and starts the fight. Sub-state 6 runs
            // the arena intro instead.
            m_fTime += Time.deltaTime;

            if (m_nSubState == 0)
            {
                // wait fade
                if (m_fTime > 0.1f)
                {
                    m_fTime = 0f;
                    m_nSubState = 1;
                    // The arena goes to its camera intro; without the victory walk it skips the
                    // journey bar.
                    if (m_bArenaBattle)
                    {
                        m_nSubState = 6;
                        m_camUIRoot.SetActive(false);
                    }
                    else
                        if (!s_bShowVictory)
                        m_nSubState = 2;

                    for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                    {
                        SceneBattle.m_gPlayer[i].StartInMap();
                    }
                }
            }
            else if (m_nSubState == 1)
            {
                if (m_fTime > 0.7f)
                {
                    m_nSubState = 2;
                    m_fTime = 0f;
                    m_journeyBar.Show();

                }
            }
            else if (m_nSubState == 2)
            {
                if (m_fTime > 1f)
                {
                    //use arcane
                    if(m_arcanePlayer != null)
                    {
                        // Every unit on the card owner's side gets the start-of-battle effect. A
                        // card targeting "enemy" also applies a one-off effect to every unit on
                        // the other side.
                        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                        {
                            //skill burn start
                            m_arcanePlayer.UseStartBattleArcane(SceneBattle.m_gPlayer[i]);
                        }
                        if(m_arcanePlayer.Target.Equals("enemy"))
                        {
                            for(int i = 0; i < m_gEnemy.Length;++i)
                            {
                                m_gEnemy[i].EffectByArcaneCardNotKeep(m_arcanePlayer);
                            }
                        }
                    }
                    if(m_arcaneRival != null)
                    {
                        for (int i = 0; i < m_gEnemy.Length; ++i)
                        {
                            //skill burn start
                            m_arcaneRival.UseStartBattleArcane(m_gEnemy[i]);
                        }
                        if (m_arcaneRival.Target.Equals("enemy"))
                        {
                            for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                            {
                                SceneBattle.m_gPlayer[i].EffectByArcaneCardNotKeep(m_arcaneRival);
                            }
                        }
                    }

                    m_journeyBar.Out();
                    // The ready_battle messages and the story update run before the first turn is
                    // checked, so story scripts can act before anyone moves.
                    m_nState = 2;

                    StorySystem.SendGameMessage("ready_battle");
                    StorySystem.SendGameMessage("ready_battle_map" + m_CurrentStage.MapID);
                    StoryRuntime.Get().Update();
                    
                    m_nSubState = 0;
                    ProcessCursor();
                    m_camUIRoot.SetActive(true);
                    m_QueList.gameObject.SetActive(true);
                    CheckPlayerTurn();

                    m_btSetting.m_bEnable = true;
                }
            }
            else if (m_nSubState == 6)
            {
                if(!m_arenaStartCam.GetComponent<CameraAnimation>().m_strTrigger.Equals(""))
                {
                    GameObject bg = (GameObject)Instantiate(Resources.Load("UI/arenaStart/arenaStart"));
                    bg.GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera_6").GetComponent<Camera>();
                    m_arenaStartCam.GetComponent<CameraAnimation>().m_strTrigger = "";

                    bg.GetComponent<ArenaStart>().SetRival(m_gEnemy);
                }
                if (m_arenaStartCam.GetComponent<CameraAnimation>().m_bEndAnimate)
                {
                    m_camUIRoot.SetActive(true);

                    m_fTime = 0f;
                    m_nSubState = 2;
                }
            }
        }
        else if (m_nState == 2 && !m_bUseAutoPhoenix)
        {
            // for enemy
            for (int i = 0; i < m_gEnemy.Length; ++i)
            {
                // Re-applied every frame so story-set immortality for each enemy slot keeps its
                // value.
                m_gEnemy[i].chStat.m_Immortal = m_enemyImortal[i];
            }

            m_fGameDelay -= Time.deltaTime;
            if (m_fGameDelay <= 0)
            {
                m_fGameDelay = 0f;

                // A pending end-battle request switches the state to 105, which no branch of
                // Update handles, so battle logic stops while the scene fades out.
                CheckInteruptBattle();

                // In story battles the boss bar hides once the boss is dead and every hero has
                // gone back to idle.
                if (!m_bArenaBattle && m_CurrentStage.BossId > -1 && !m_gEnemy[m_CurrentStage.BossId].IsAlive() && IsAllHeroActionEnd())
                {
                    m_BossBar.HideDelay(1f);
                }

                if (m_MainCam.m_CamMoveVelo.magnitude < 0.1f)
                {
                    ProcessQue();
                }

                BattleItemBag battleitembag = GamePlay.data.Player.ItemBag;

                // Win check: no living enemy and no pending end-of-turn pass. Hero HP is saved to
                // the static cache so the next wave restores it.
                if (FindIdCharAlive(true) == -1 && !m_bProcessStatAfterTurn)
                {
                    m_nState = 199;
                    m_BossBar.Hide();
                    Time.timeScale = 1f;
                    m_fTime = 0f;

                    ShowTargetCursor(false);
                    m_CursorCircle.SetActive(false);
                    m_QueList.Show(false);
                    m_SkillButton.Hide();
                    for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                    {
                        m_nHeroHp[i] = (int)SceneBattle.m_gPlayer[i].chStat.HP;
                    }

                    StorySystem.SendGameMessage("kill all enemy");
                }
                else if (FindIdCharAlive(false) == -1 && !m_bProcessStatAfterTurn)
                {
                    bool bLose = false;

                    m_btGiveUp.gameObject.SetActive(false);

                    if (m_bArenaBattle)
                    {
                        bLose = true;
                    }
                    else
                    {
                        
                        if (!battleitembag.IsHaveAutoPhoenix())
                        {
                            bLose = true;
                        }
                    }

                    if (bLose)
                    {
                        Time.timeScale = 1f;
                        ShowTargetCursor(false);
                        m_CursorCircle.SetActive(false);
                        m_QueList.Show(false);
                        m_SkillButton.Hide();

                        m_MainCam.ResetCam();
                        m_nState = 4000;

                        ExitFromOption();
                    }
                }
                else
                {
                    ProcessHeroEnemyGameMessage();

                    // Story scripts can hold the turn, for example during dialogue; the target
                    // cursor is hidden meanwhile.
                    if(StoryRuntime.Get().IsCanDoBattle())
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

                // Tap flags are cleared on every tick, so a tap counts only in the frame it is
                // handled.
                ClearUnitInput();
            }


        }
        else if (m_nState == 3)
        {
            // Between waves: waits at least 0.5 s or a tap, then until every hero is idle and no
            // coin is still flying, before heroes move on.
            m_fTime += Time.deltaTime;
            if (Input.GetMouseButtonDown(0) || m_fTime > 0.5f)
            {
                if (IsAllHeroActionEnd() && NoCoinDropNow())
                {
                    for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                    {
                        SceneBattle.m_gPlayer[i].MovetoNextStage();
                    }

                    if(!m_bBattleUnderWorld)
                        SendAnalytic.SendStoryProgress("story", 1, GetStar(), m_nCurrentDiff);
                    else
                        SendAnalytic.SendStoryProgress("underworld", 1, GetStar(), 1);

                    // A wave with a boss cinematic leaves for SceneCinematic, which comes back to
                    // this scene; heroes survive because DontDestroyOnLoad was set and the cache
                    // is not cleared.
                    if (m_CurrentStage.GetCurrentWave().BossCinematic.Equals(""))
                    {
                        m_fFadeBlack = 0;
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
        else if (m_nState == 200) // fade next map
        {
            // The fade rises at 3 per second, about a third of a second, then InitialBattle loads
            // the next wave and sets state 999.
            m_fFadeBlack += Time.deltaTime * 3.0f;

            if (m_fFadeBlack > 1)
            {
                m_fFadeBlack = 1;
                m_nState = 201;

                InitialBattle();
            }
        }
        else if (m_nState == 4)
        {
            // m_nSoundState 1 is set by the result popups; once the jingle stops, the loop track
            // starts and the state moves to 2 so it starts only once.
            if (m_nSoundState == 1 && !SceneManage.IsMusicPlay())
            {
                SceneManage.PlayBGMusic("defeatloop_final", true);
                m_nSoundState = 2;
            }
            if (m_resultUI != null && !CallService.Use(this).IsLoading())
            {
                // A revive needs at least one diamond, or the purchase prompt opens instead. Calls
                // wait until the service is not loading, which keeps them from overlapping.
                if (m_resultUI.IsRevive())
                {
                    if (GamePlay.data.Player.Diamond > 0)
                    {
                        CallService.Use(this).BattleRevive(CBBattleRevive, m_CurrentStage.MapID, GetItemUse());
                    }
                    else
                    {
                        GameUtil.ShowMessageBox(GameUtil.TEXT("not_enought_diamond_header"), GameUtil.TEXT("not_enought_diamond"), delegate ()
                        {
                            Purchase.ShowPurchaseDiamond();
                        },"UI_12");
                    }

                }
                // Declining the revive reports the map with star "0"; wave id 0 is sent as an
                // empty string.
                if (m_resultUI.IsNoRevive())
                {
                    m_strWaveId = "" + GamePlay.data.CurrentWaveId;
                    if (GamePlay.data.CurrentWaveId == 0)
                    {
                        m_strWaveId = "";
                    }

                    CallService.Use(this).UpdatePassMap(CBPassMapNoRevive, "", m_CurrentStage.MapID, m_strWaveId, m_nCurrentDiff, "0", GamePlay.GetCurrentTeam().strCode, GetCharAlive(), GetCharDead(), GetItemUse(), "");
                }
            }
        }
        else if (m_nState == 5)
        {
            // Once the win screen reports next, the HP cache is dropped and the stars and optional
            // story switch save are sent with the pass-map call.
            if (m_resultUI != null && m_resultUI.IsNextState())
            {
                m_nHeroHp = null;
                if (!CallService.Use(this).IsLoading())
                {
                    string star = "" + GetStar();
                    string strSaveSwitch = "";
                    if (s_saveStoryWhenPassmap != null)
                    {
                        s_saveStoryWhenPassmap.DoScript();
                        strSaveSwitch = GamePlay.data.Player.SaveGameSwitch();
                        s_saveStoryWhenPassmap = null;
                    }
                    m_strWaveId = "" + m_CurrentStage.GetNumWave();
                    CallService.Use(this).UpdatePassMap(CBPassMap, "", m_CurrentStage.MapID, m_strWaveId, m_nCurrentDiff, star, GamePlay.GetCurrentTeam().strCode, GetCharAlive(), GetCharDead(), GetItemUse(), strSaveSwitch);
                }
            }
            if (m_nSoundState == 1 && !SceneManage.IsMusicPlay())
            {
                SceneManage.PlayBGMusic("victoryloop_final", true);
                m_nSoundState = 2;
            }

        }
        else if (m_nState == 6)
        {
            if (m_nSubState == 0)
            {
                if(m_nSoundState == 1 && !SceneManage.IsMusicPlay())
                {
                    SceneManage.PlayBGMusic("victoryloop_final", true);
                    m_nSoundState = 2;
                }
            }
        }
        else if (m_nState == 7)
        {
            if (m_nSubState == 0)
            {
                if (m_nSoundState == 1 && !SceneManage.IsMusicPlay())
                {
                    SceneManage.PlayBGMusic("defeatloop_final", true);
                    m_nSoundState = 2;
                }
            }
        }
        else if (m_nState == 99)
        {
            // Boss entry: fades others out and plays the boss's entry camera, waits for the boss
            // to return to state 0, then restores the fight and shows the boss bar.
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
                if (m_gEnemy[m_CurrentStage.BossId].m_nState == 0)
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
            // Waits 0.1 s and until story scripts are neither waiting nor talking. Story battles
            // then go to state 3 for the next wave; the arena heals statuses, idles living heroes
            // and shows its result after 2.5 s.
            if (m_fTime > 0.1f && !StoryRuntime.Get().IsWaitTime() && !StoryRuntime.Get().IsTalking())
            {
                if (!m_bArenaBattle)
                {
                    bool bVictory = true;
                    if(bVictory)
                    {
                        m_nState = 3;
                        m_fTime = 0f;
                        m_fFadeBlack = 0f;

                    }
                    else
                    if (m_bSkipVictory)
                    {
                        Invoke("SkipVictory", 2.5f);
                        m_nState = 100;
                    }
                    else if (s_bShowVictory)
                    {
                        m_MainCam.ResetCam();
                        Invoke("ShowResultWin", 1.0f);

                        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                        {
                            if (SceneBattle.m_gPlayer[i].IsAlive())
                            {
                                SceneBattle.m_gPlayer[i].chStat.HealStatus();
                                SceneBattle.m_gPlayer[i].ToIdle(false, 0f);
                            }
                        }

                        m_nState = 5;
                    }
                    else
                    {
                        m_bClearCache = true;
                        m_nState = 100;
                        m_nHeroHp = null;
                    }
                }
                else
                {
                    m_MainCam.ResetCam();
                    Invoke("ShowResultArenaWin", 2.5f);

                    for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                    {
                        if (SceneBattle.m_gPlayer[i].IsAlive())
                        {
                            SceneBattle.m_gPlayer[i].chStat.HealStatus();
                            SceneBattle.m_gPlayer[i].ToIdle(false, 0f);
                        }
                    }

                    m_nState = 6;
                    m_nSubState = 0;
                }
            }
        }


        if(m_nState > 0)
        {
            bool bTest = false;
            if(!bTest)
            {
                // No close-up target is kept once every living hero is idle.
                if (IsAllHeroActionEnd())
                {
                    m_nCharCloseUpId = -1;
                }
            }
            
        }

        StoryRuntime.Get().Update();
    }

    /// <summary>
    /// Stars come from StarCalculate, told whether every hero, the friend included, is still alive.
    /// </summary>
    int GetStar()
    {
        bool bNoOneDie = true;
        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            if (!SceneBattle.m_gPlayer[i].IsAlive())
            {
                bNoOneDie = false;
            }
        }
        return m_starCal.GetStar(bNoOneDie);
    }

    /// <summary>
    /// OK callback of both arena popups. Sub-state 1 stops the music-loop check of states 6 and 7;
    /// the result is "1" only when reached from the win state 6.
    /// </summary>
    void FinishArena()
    {
        m_nSubState = 1;
        m_bClearCache = true;
        m_nHeroHp = null;

        LitJson.JsonData jsonHero = GetArenaTeamJSON(0);
        LitJson.JsonData jsonRival = GetArenaTeamJSON(1);

        string strResult = "0";

        string strResultText = "rival win";

        if (m_nState == 6)
        {
            strResultText = "player win";
            strResult = "1";
        }

        string strRivalID = GamePlay.m_jsRival["pid"].ToString();
        SendAnalytic.SendArenaBattleProgress(GamePlay.data.Player.PLAYERID, strRivalID, strResultText);

        CallService.Use(this).ArenaEndBattle(CBEndArena, strResult, "" + SceneBattle.s_ArenaBattleMode, jsonHero, jsonRival, SceneBattle.s_strArenaLogId);
    }

    /// <summary>
    /// True when no object tagged coin_drop exists, meaning every dropped coin has been collected
    /// or removed.
    /// </summary>
    bool NoCoinDropNow()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("coin_drop");
        return objs.Length == 0;
    }

    void CheckInteruptBattle()
    {
        if (s_bEndBattle)
        {
            s_bEndBattle = false;
            
            m_nState = 105;
            m_nHeroHp = null;
            m_bClearCache = true;
            if (!s_strFromScene.Equals(""))
            {
                SceneManage.SetNextSceneNameFade(s_strFromScene, false, false);
            }
            else
            {
                SceneManage.SetNextSceneNameFade("SceneAreaMap", false, false);
            }

            return;
        }
    }

    /// <summary>
    /// Clears the hero cache and fades back to the scene the battle came from, or to SceneAreaMap.
    /// </summary>
    void SkipVictory()
    {
        m_nHeroHp = null;
        m_bClearCache = true;
        if (!s_strFromScene.Equals(""))
        {
            SceneManage.SetNextSceneNameFade(s_strFromScene, false, false);
        }
        else
        {
            SceneManage.SetNextSceneNameFade("SceneAreaMap", false, false);
        }
    }

    /// <summary>
    /// Destroys every kept hero object, nulls the static array so the next battle loads fresh
    /// models, and unloads the asset bundles.
    /// </summary>
    void ClearModelCache()
    {
        if (SceneBattle.m_gPlayer != null)
        {
            for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
            {
                if (SceneBattle.m_gPlayer[i] != null)
                {
                    Destroy(SceneBattle.m_gPlayer[i].gameObject);
                }
            }
            SceneBattle.m_gPlayer = null;
        }

        
        ABLoader.UnloadAll(false);

        m_bClearCache = false;
    }

    /// <summary>
    /// Builds {"players_id", "alive", "die"} for team 0 (heroes) or any other value (rivals).
    /// Example: two heroes with one dead give alive [id1] and die [id2].
    /// </summary>
    private LitJson.JsonData GetArenaTeamJSON(int nTeam)
    {
        LitJson.JsonData jsonTeam = new LitJson.JsonData();
        LitJson.JsonData jsonAlive = new LitJson.JsonData();
        LitJson.JsonData jsonDie = new LitJson.JsonData();

        jsonAlive.SetJsonType(LitJson.JsonType.Array);
        jsonDie.SetJsonType(LitJson.JsonType.Array);

        if (nTeam == 0)
        {
            for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
            {
                if (SceneBattle.m_gPlayer[i] != null)
                {
                    string charid = SceneBattle.m_gPlayer[i].m_CharacterSlotUse.CharID;
                    if (SceneBattle.m_gPlayer[i].IsAlive())
                    {
                        jsonAlive.Add(charid);
                    }
                    else
                    {
                        jsonDie.Add(charid);
                    }
                }
            }
            jsonTeam["players_id"] = GamePlay.data.Player.PLAYERID;
        }
        else
        {
            for (int i = 0; i < m_gEnemy.Length; ++i)
            {
                if (m_gEnemy[i] != null)
                {
                    string charid = m_gEnemy[i].m_CharacterSlotUse.CharID;
                    if (m_gEnemy[i].IsAlive())
                    {
                        jsonAlive.Add(charid);
                    }
                    else
                    {
                        jsonDie.Add(charid);
                    }
                }
            }
            jsonTeam["players_id"] = GamePlay.RivalID();
        }


        jsonTeam["alive"] = jsonAlive;
        jsonTeam["die"] = jsonDie;
        return jsonTeam;
    }

    /// <summary>
    /// On status "1" the save data and item drops are applied and the result screen is destroyed;
    /// then either the invite dialog opens (state 10) or the scene goes to item drop. Otherwise
    /// nothing changes here.
    /// </summary>
    private void CBPassMap(bool access, string result)
    {
        print("Callback CBPassMap");
        if(access)
        {
            print("access to serv. ok");
            JsonReader reader = new JsonReader(result);
            JsonData jsonStatus = JsonMapper.ToObject(reader);
            if (jsonStatus["status"].ToString() == "1")
            {
                print("PassMap success :" + result);

                JsonData jsonResult = jsonStatus["data"];

                GamePlay.data.UpdateGameSave(jsonResult, true);

                SceneItemDrop.jsItmDrop = jsonResult["item_drop"];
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
    /// Story end messages and analytics go out first so scripts react before the scene changes; a
    /// cinematic set in s_CinematicScript replaces the move to SceneItemDrop.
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
            SceneManage.SetNextSceneNameFade("SceneItemDrop", false, false);
        }
    }

    /// <summary>
    /// Shared by defeat and both option exits. Only a defeat (exit type -1) sends fail analytics.
    /// The wave id and hero cache are reset whatever the reply, and on success the exit type picks
    /// the next scene.
    /// </summary>
    private void CBPassMapNoRevive(bool access, string result)
    {
        if (m_nExitType == -1)
        {
            if (!m_bBattleUnderWorld)
                SendAnalytic.SendStoryProgress("story", 2, -100, m_nCurrentDiff);
            else
                SendAnalytic.SendStoryProgress("underworld", 2, -100, m_nCurrentDiff);
        }

        m_nHeroHp = null;
        GamePlay.data.CurrentWaveId = 0;

        m_bClearCache = true;
        if (access)
        {
            print("access to serv. ok");
            JsonReader reader = new JsonReader(result);
            JsonData jsonStatus = JsonMapper.ToObject(reader);
            if (jsonStatus["status"].ToString() == "1")
            {
                JsonData jsonResult = jsonStatus["data"];
                GamePlay.data.UpdateGameSave(jsonResult, true);
                m_bClearCache = true;

                StoryRuntime.Get().SetSubStoryToMark();
                if (m_nExitType == 0) // for exit to home
                {
                    StorySystem.SendGameMessage("battle_end_exit");
                    SceneManage.SetNextSceneNameFade("ScenePrepareS", false, false);
                }
                else if (m_nExitType == 1)
                {
                    StorySystem.SendGameMessage("battle_end_exit");
                    if (!s_strFromScene.Equals(""))
                    {
                        SceneManage.SetNextSceneNameFade(s_strFromScene, false, false);
                    }
                    else
                    {
                        SceneManage.SetNextSceneNameFade("SceneAreaMap", false, false);
                    }
                }
                else
                {
                    StorySystem.SendGameMessage("battle_end_fail");

                    if (!s_strFromScene.Equals(""))
                    {
                        SceneManage.SetNextSceneNameFade(s_strFromScene, false, false);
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
    /// The arena mode and log id are cleared before the reply is checked. On success, auto mode is
    /// restored and the scene returns to SceneArena.
    /// </summary>
    private void CBEndArena(bool access, string result)
    {
        print("Callback CBEndArena");
        s_ArenaBattleMode = 0;
        s_strArenaLogId = "";
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsonStatus = JsonMapper.ToObject(reader);
            if (jsonStatus["status"].ToString() == "1")
            {
                JsonData jsonResult = jsonStatus["data"];

                GamePlay.data.UpdateGameSave(jsonResult, true);
                GamePlay.s_bAutomode = m_bArenaAutoModeBackUp;
                StorySystem.SendGameMessage("arena_end");
                SceneManage.SetNextSceneNameFade("SceneArena", false, false);
            }
        }
    }

    /// <summary>
    /// Clears the static hooks and the immortal flags so the next battle starts clean; hero models
    /// are freed only when m_bClearCache was set.
    /// </summary>
    void OnDestroy()
    {
        s_CinematicScript = null;
        s_saveStoryWhenPassmap = null;

        for (int i = 0; i < m_enemyImortal.Length; ++i)
        {
            m_enemyImortal[i] = 0;
        }

        if (m_bClearCache)
        {
            ClearModelCache();
        }

        GameCharacter.ClearEffectPool();

        GC.Collect();
    }

    /// <summary>
    /// On success every hero is revived at its battle spot, the queue is rebuilt, and the fight
    /// resumes in state 2 after a 2-second delay. A status other than "1" shows the server's
    /// message.
    /// </summary>
    private void CBBattleRevive(bool access, string result)
    {
        if (access)
        {
            UnityEngine.MonoBehaviour.print("CBBattleRevive OK.");

            JsonReader reader = new JsonReader(result);
            JsonData jsonStatus = JsonMapper.ToObject(reader);
            if (jsonStatus["status"].ToString() == "1")
            {
                JsonData jsonResult = jsonStatus["data"];

                GamePlay.data.UpdateGameSave(jsonResult, true);

                for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                {
                    SceneBattle.m_gPlayer[i].ShowEffect("Effect_Pheonix");
                    SceneBattle.m_gPlayer[i].Revive(true);
                    SceneBattle.m_gPlayer[i].transform.position = SceneBattle.m_gPlayer[i].m_vStartPos;
                }


                if (m_CurrentStage.IsHaveBoss())
                    SceneManage.PlayBGMusic("battleboss_final", true);
                else
                    SceneManage.PlayBGMusic("battle_final", true);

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
                ShowTargetCursor(true);
                m_QueList.Show(true);

                Destroy(m_resultUI.gameObject);
            }
            else
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), jsonStatus["friendly_msg_en"].ToString(), delegate ()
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
    /// Offers a friend invite only when a friend hero was used who is not already a friend; the
    /// dialog calls GotoItemDrop when it closes.
    /// </summary>
    bool ShowInviteFriend()
    {
        if (m_nFriend > -1 && !GamePlay.m_jsFriendUse.m_bIsfriendAlready)
        {
            GameObject objInviteFriend = (GameObject)Instantiate(Resources.Load("Battle_UI/invite_friend_after_battle"), Vector3.zero, Quaternion.identity);
            InviteFriendAfterBattle inviteDLG = objInviteFriend.GetComponent<InviteFriendAfterBattle>();
            inviteDLG.InitData(GamePlay.m_jsFriendUse);
            inviteDLG.m_acOnEnd = GotoItemDrop;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the victory screen (the underworld variant if needed) with player EXP, character EXP,
    /// stars and money for the current difficulty, and arms the music-loop switch.
    /// </summary>
    private void ShowResultWin()
    {
        string strPrefab = "Battle_UI/resultUI";
        if (m_bBattleUnderWorld)
            strPrefab = "Battle_UI/resultUI_underworld";

        SceneManage.PlayBGMusic("victory_final", false);
        GameObject objRevive = (GameObject)Instantiate(Resources.Load(strPrefab), Vector3.zero, Quaternion.identity);
        m_resultUI = objRevive.GetComponent<ResultUI>();
        m_resultUI.m_CharUse = SceneBattle.m_gPlayer;
        int star = GetStar();
        m_resultUI.PlayVictory(m_CurrentStage.GetPlayerExp(m_nCurrentDiff), m_CurrentStage.GetExp(m_nCurrentDiff, m_bBattleUnderWorld), star, m_CurrentStage.GetMoneyDrop(m_nCurrentDiff));

        m_fTime = 0f;
        m_nSoundState = 1;

        PackageOffer.Obj.SetTypeOffer(-1);
    }

    /// <summary>
    /// Shows the defeat screen, with or without a revive button according to the stage, and arms
    /// the music-loop switch.
    /// </summary>
    private void ShowResultFail()
    {

        GameObject objRevive = null;
        if (m_CurrentStage.IsCanRevive())
        {
            objRevive = (GameObject)Instantiate(Resources.Load("Battle_UI/resultUI_fail"), Vector3.zero, Quaternion.identity);
        }
        else
        {
            objRevive = (GameObject)Instantiate(Resources.Load("Battle_UI/resultUI_fail_norevive"), Vector3.zero, Quaternion.identity);
        }

        m_resultUI = objRevive.GetComponent<ResultUI>();
        m_resultUI.m_CharUse = SceneBattle.m_gPlayer;
        m_resultUI.PlayDeafeat();

        m_fTime = 0f;
        m_nSoundState = 1;

        PackageOffer.Obj.SetTypeOffer(1);

        TipToBeStronger.ShowTip();
    }

    private void ShowResultArenaWin()
    {
        SceneManage.PlayBGMusic("victory_final", false);
        GameObject objRevive = (GameObject)Instantiate(Resources.Load("UI/popUp/popUp_arena_victory"), Vector3.zero, Quaternion.identity);
        ArenaVictoryDLG avDLG = objRevive.GetComponent<ArenaVictoryDLG>();
        avDLG.strUICam = "UI_Camera_2";
        avDLG.m_acOKCallBack = FinishArena;

        m_fTime = 0f;
        m_nSoundState = 1;
        // Moves the popup 4 units toward the camera along z.
        objRevive.transform.Translate(new Vector3(0, 0, -4f));
    }

    private void ShowResultArenaFail()
    {
        GameObject objRevive = (GameObject)Instantiate(Resources.Load("UI/popUp/popUp_arena_defeat"), Vector3.zero, Quaternion.identity);
        ArenaVictoryDLG avDLG = objRevive.GetComponent<ArenaVictoryDLG>();
        avDLG.m_acOKCallBack = FinishArena;

        m_fTime = 0f;
        m_nSoundState = 1;
        objRevive.transform.Translate(new Vector3(0, 0, -4f));
        PackageOffer.Obj.SetTypeOffer(1);
    }

    /// <summary>
    /// Replaces a dead target with a living enemy; with no target yet it picks one. FindIdCharAlive
    /// picks at random in auto mode and the lowest index otherwise.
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
        else if (m_nCurrentTarget == -1)
        {
            m_nCurrentTarget = FindIdCharAlive(true);

            ShowCurrentTargetBar();
        }

    }

    private void ClearUnitInput()
    {
        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            SceneBattle.m_gPlayer[i].m_bMouseDown = false;
        }
        for (int i = 0; i < m_gEnemy.Length; ++i)
        {
            m_gEnemy[i].m_bMouseDown = false;
        }
        m_bAttackByClick = false;
    }

    #region process item

    /// <summary>
    /// 0 waits to open the item menu, 1 means the menu is open, 2 means an item is chosen and a
    /// target is awaited, and 3 means done or cancelled.
    /// </summary>
    int m_nItemState = 0;

    string m_strDbgUse = "";

    int m_nCount = 0;

    /// <summary>
    /// Ends an item turn: spends the queue entry with no turn cost, picks the next turn, restores
    /// the camera and enemies, and hides dead heroes that were shown as revive targets.
    /// </summary>
    void OnItemDone()
    {
        m_nItemState = 3;
        m_QueList.UseCurrentQueue(0,0);

        CheckPlayerTurn();
        m_MainCam.ChangeCamUse(m_nCurcamBeforeItem);

        ShowHpBar(true, 0);
        for (int i = 0; i < m_gEnemy.Length; ++i)
        {
            if (m_gEnemy[i].IsAlive())
            {
                m_gEnemy[i].FadeIn();
                m_gEnemy[i].m_collider.enabled = true;
            }
        }
        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            if (!SceneBattle.m_gPlayer[i].IsAlive())
            {
                SceneBattle.m_gPlayer[i].m_bModelOnly = false;
                SceneBattle.m_gPlayer[i].gameObject.SetActive(false);
            }
        }

        HideArrowHero();
        m_ItemButtom.Hide();
    }

    /// <summary>
    /// Returns from the item menu to the hero's skill menu with slot 0 chosen and the cursor under
    /// the acting hero.
    /// </summary>
    void OnItemCancel()
    {
        m_nItemState = 3;

        int nNumBurst = m_QueList.GetNumBurst();
        m_nSkillSlotChoose = 0;
        m_nPlayerTurn = 0;
        m_SkillButton.Show(nNumBurst);
        m_SkillButton.ShowSelect(m_nSkillSlotChoose);

        for (int i = 0; i < m_gEnemy.Length; ++i)
        {
            if (m_gEnemy[i].IsAlive())
            {
                m_gEnemy[i].FadeIn();
                m_gEnemy[i].m_collider.enabled = true;
            }
        }

        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            if (!SceneBattle.m_gPlayer[i].IsAlive())
            {
                SceneBattle.m_gPlayer[i].m_bModelOnly = false;
                SceneBattle.m_gPlayer[i].gameObject.SetActive(false);
            }
        }

        HideArrowHero();
        m_ItemButtom.Hide();

        ProcessShowArrowBySkill();

        m_CursorCircle.transform.position = SceneBattle.m_gPlayer[m_nCurentAttacker].transform.position;
        m_CursorCircle.transform.Translate(0f, 0.1f, 0f);
        m_CursorCircle.SetActive(true);
        m_CursorCircle.GetComponent<Animator>().Play("CursorCircle");
        m_MainCam.ChangeCamUse(m_nCurcamBeforeItem);
        
    }

    /// <summary>
    /// Shows target arrows for an ally or self item. A resurrect item marks dead heroes, shown
    /// faded at 0.3 alpha; other items mark living heroes. Enemies are faded and their colliders
    /// turned off so taps reach heroes.
    /// </summary>
    void OnItemSelected(ItemSlot itm)
    {
        if(itm == null)
        {
            return;
        }

        if(itm.Target == "ally" || itm.Target == "self")
        {
            bool IsCanUse = true;
            bool bEncounter = false;

            if (itm.ITEM.Skill(0) != null)
            {
                SkillEffect se = itm.ITEM.Skill(0).GetSkillEffect(0);
                if (se != null)
                {

                    if (se.IsSP_1Value("resurrect"))
                    {

                        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                        {
                            if (!SceneBattle.m_gPlayer[i].IsAlive())
                            {
                                Vector3 vPointHP = SceneBattle.m_gPlayer[i].transform.position;
                                vPointHP.y += SceneBattle.m_gPlayer[i].m_HpBaroffset;
                                m_ArrowCursorItem[i].transform.position = vPointHP;
                                m_ArrowCursorItem[i].SetActive(true);
                                m_ArrowCursorItem[i].GetComponent<MenuButton>().m_bEnable = true;


                                SceneBattle.m_gPlayer[i].m_bModelOnly = true;
                                SceneBattle.m_gPlayer[i].gameObject.SetActive(true);

                                SceneBattle.m_gPlayer[i].PlayAnimate("Bad");
                                SceneBattle.m_gPlayer[i].ChangeColor(new UnityEngine.Color(1f, 1f, 1f, 0.3f));
                            }
                            else
                            {
                                m_ArrowCursorItem[i].SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        bEncounter = true;
                        
                    }
                    // Auto-resurrect items cannot be used by hand, so the target step is not
                    // entered.
                    if(se.IsSP_1Value("auto resurrect"))
                    {
                        IsCanUse = false;
                    }
                        
                }
                else
                {
                    bEncounter = true;
                }
                    
            }

            if (bEncounter)
            {
                for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                {
                    if (SceneBattle.m_gPlayer[i].IsAlive())
                    {
                        Vector3 vPointHP = SceneBattle.m_gPlayer[i].transform.position;
                        vPointHP.y += SceneBattle.m_gPlayer[i].m_HpBaroffset;
                        m_ArrowCursorItem[i].transform.position = vPointHP;
                        m_ArrowCursorItem[i].SetActive(true);
                        m_ArrowCursorItem[i].GetComponent<MenuButton>().m_bEnable = true;
                    }
                    else
                    {

                        SceneBattle.m_gPlayer[i].m_bModelOnly = false;
                        SceneBattle.m_gPlayer[i].gameObject.SetActive(false);
                        m_ArrowCursorItem[i].SetActive(false);
                    }
                }
            }
            
            if (IsCanUse)
            {
                m_nItemState = 2;

                ShowTargetCursor(false);
                m_MainCam.ChangeCamUseItem(true);
                ShowHpBar(false, 2);
                for (int i = 0; i < m_gEnemy.Length; ++i)
                {
                    if (m_gEnemy[i].IsAlive())
                    {
                        m_gEnemy[i].FadeOut();
                        m_gEnemy[i].m_collider.enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs each frame of an item turn. The callbacks are rebound every time, and auto mode ends
    /// the item turn at once.
    /// </summary>
    private void ProcessItemState()
    {
        m_ItemButtom.m_acOnItemDone = OnItemDone;
        m_ItemButtom.m_acOnItemCancel = OnItemCancel;
        m_ItemButtom.m_acOnItemSel = OnItemSelected;
        m_CursorCircle.SetActive(false);
        if(GamePlay.s_bAutomode)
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
        else if(m_nItemState == 2)
        {
            if(m_ItemButtom.CurrentSlotId > -1)
            {

                ItemSlot itm = m_ItemButtom.GetItemSelected();
                if(itm != null)
                {
                    if (itm.Target == "ally" || itm.Target == "self")
                    {
                        bool bEncounter = true;
                        if (itm.ITEM.Skill(0) != null)
                        {
                            SkillEffect se = itm.ITEM.Skill(0).GetSkillEffect(0);
                            if (se != null)
                            {
                                // A resurrect item is applied to the dead hero whose arrow was
                                // touched, and the queue gives that hero a place again.
                                if (se.IsSP_1Value("resurrect"))
                                {
                                    bEncounter = false;
                                    for (int i = 0; i < m_ArrowCursorItem.Length; ++i)
                                    {
                                        if (m_ArrowCursorItem[i].GetComponent<MenuButton>().IsTouch())
                                        {
                                            SceneBattle.m_gPlayer[i].m_bModelOnly = false;
                                            SceneBattle.m_gPlayer[i].gameObject.SetActive(false);
                                            m_ArrowCursorItem[i].SetActive(false);
                                            SceneBattle.m_gPlayer[i].UseItem(itm);
                                            m_ItemButtom.UseItemSelected();
                                            m_ItemButtom.UpdateItem();
                                            m_QueList.UpdateReviveQueue(i);
                                        }
                                    }
                                }
                            }
                        }

                        // Other ally items apply to a living hero touched directly or through its
                        // arrow.
                        if (bEncounter)
                        {
                            for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                            {
                                if (SceneBattle.m_gPlayer[i].IsTouch() || m_ArrowCursorItem[i].GetComponent<MenuButton>().IsTouch())
                                {
                                    SceneBattle.m_gPlayer[i].UseItem(itm);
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
    #endregion

    private void OnGUI()
    {
        if (!ABLoader.IsReady()) return;

        // Draws the wave-change fade whenever it is above zero; state 200 raises it.
        if (m_fFadeBlack != 0f)
        {
            SceneManage.curScene.DrawFadeBlack(m_fFadeBlack);
        }
    }

    /// <summary>
    /// On touch release above the skill bar, casts a ray through all colliders and keeps the hit
    /// whose bounds center is closest to the touch on screen. It then targets the living,
    /// story-unlocked enemy that owns that collider.
    /// </summary>
    void ProcessEnemySelect()
    {
        if (!StoryRuntime.Get().IsTalking())
        {
            if (GameUtil.IsTouchUp())
            {
                Vector2 vTouchPos = GameUtil.TouchPos;
                if (vTouchPos.y < m_fLockPos) return;
                {
                    // Start value for the nearest-hit search: a hit more than 10000 pixels from
                    // the touch is never chosen.
                    float fDisMin = 10000;
                    int nCTarget = -1;
                    int nCIndex = -1;
                    
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                    
                    RaycastHit[] hits = Physics.RaycastAll(ray);

                    
                    if (hits != null)
                    {
                        for (int i = 0; i < hits.Length; ++i)
                        {


                            Vector3 vCenter = hits[i].collider.bounds.center;
                            Vector2 vScreen = Camera.main.WorldToScreenPoint(vCenter);
                            Vector2 v = new Vector2(vTouchPos.x - vScreen.x, vTouchPos.y - vScreen.y);
                            float fDis = v.magnitude;
                            if (fDis < fDisMin)
                            {
                                fDisMin = fDis;
                                nCIndex = i;
                            }
                        }

                        if (nCIndex > -1)
                        {
                            for (int i = 0; i < m_gEnemy.Length; ++i)
                            {
                                if (m_gEnemy[i] == null) continue;

                                if (m_gEnemy[i].IsAlive() && !StoryRuntime.Get().IsLock("enemy " + i) && hits[nCIndex].collider == m_gEnemy[i].GetComponent<Collider>())
                                {
                                    nCTarget = i;
                                    break;
                                }
                            }

                            if (nCTarget > -1)
                            {
                                SceneManage.PlaySound("button_click");
                                StorySystem.SendGameMessage("enemy " + nCTarget);
                                m_nCurrentTarget = nCTarget;
                                ShowCurrentTargetBar();
                                ProcessCursor();

                                m_bAttackByClick = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same nearest-hit search over heroes. Guard (slot 8) and self-target skills accept only the
    /// acting hero; other skills accept any living, story-unlocked hero.
    /// </summary>
    void ProcessHeroSelect()
    {
        if (!StoryRuntime.Get().IsTalking())
        {
            if (GameUtil.IsTouchUp())
            {
                Vector2 vTouchPos = GameUtil.TouchPos;
                if (vTouchPos.y < m_fLockPos) return;
                {
                    float fDisMin = 10000;
                    int nCTarget = -1;
                    int nCIndex = -1;

                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);


                    RaycastHit[] hits = Physics.RaycastAll(ray);


                    if (hits != null)
                    {
                        for (int i = 0; i < hits.Length; ++i)
                        {


                            Vector3 vCenter = hits[i].collider.bounds.center;
                            Vector2 vScreen = Camera.main.WorldToScreenPoint(vCenter);
                            Vector2 v = new Vector2(vTouchPos.x - vScreen.x, vTouchPos.y - vScreen.y);
                            float fDis = v.magnitude;
                            if (fDis < fDisMin)
                            {
                                fDisMin = fDis;
                                nCIndex = i;
                            }
                        }

                        if (nCIndex > -1)
                        {
                            for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                            {
                                if (SceneBattle.m_gPlayer[i] == null) continue;

                                if (SceneBattle.m_gPlayer[i].IsAlive() && !StoryRuntime.Get().IsLock("hero " + i) && hits[nCIndex].collider == SceneBattle.m_gPlayer[i].GetComponent<Collider>())
                                {
                                    nCTarget = i;
                                    break;
                                }
                            }

                            if (nCTarget > -1)
                            {
                                if(m_nSkillSlotChoose == 8)
                                {
                                    if (nCTarget == m_nCurentAttacker)
                                    {
                                        StorySystem.SendGameMessage("heroes");
                                        StorySystem.SendGameMessage("hero " + nCTarget);
                                
                                        SceneManage.PlaySound("button_click");
                                        m_bAttackByClick = true;
                                    }
                                }
                                else
                                    if (SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].target == GameSkill.TARGET._SELF)
                                {
                                    if(nCTarget == m_nCurentAttacker)
                                    {
                                        StorySystem.SendGameMessage("heroes");
                                        StorySystem.SendGameMessage("hero " + nCTarget);
                                
                                        SceneManage.PlaySound("button_click");
                                        m_bAttackByClick = true;
                                    }
                                }
                                else
                                {
                                    StorySystem.SendGameMessage("heroes");
                                    StorySystem.SendGameMessage("hero " + nCTarget);
                                
                                    SceneManage.PlaySound("button_click");
                                    m_bAttackByClick = true;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    float m_fOldTouchX = 0f;
    bool m_bFirstTouch = false;
    bool m_bMouseDown = false;

    /// <summary>
    /// Target change by tapping an enemy or swiping. A swipe must move more than 120 pixels at 1920
    /// width, scaled with screen width (80 at 1280), and each step moves to the next living enemy
    /// in that direction.
    /// </summary>
    void ProcessEnemySelectS()
    {
        if (!StoryRuntime.Get().IsTalking() && !StoryRuntime.Get().IsLock("skill 0"))
        {
            for (int i = 0; i < m_gEnemy.Length; ++i)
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
                Vector3 v = GameUtil.TouchPos;

                if (v.y > m_fLockPos)
                {
                    if (!m_bFirstTouch)
                    {
                        m_bFirstTouch = true;
                        m_fOldTouchX = GameUtil.TouchPos.x;
                    }

                    float fDis = GameUtil.TouchPos.x - m_fOldTouchX;
                    float fThreshold = (float)Screen.width / 1920f * 120f;
                    if (fDis < -fThreshold)
                    {
                        int nNewTarget = m_nCurrentTarget;
                        while (true)
                        {
                            --nNewTarget;
                            // Past the first enemy the index clamps to 0, falling back to the
                            // current target if enemy 0 is dead.
                            if (nNewTarget < 0)
                            {
                                nNewTarget = 0;
                                if (!m_gEnemy[nNewTarget].IsAlive()) nNewTarget = m_nCurrentTarget;
                                break;
                            }
                            if (m_gEnemy[nNewTarget].IsAlive())
                            {
                                
                                break;
                            }
                        }

                        if (m_nCurrentTarget != nNewTarget)
                        {
                            m_nCurrentTarget = nNewTarget;
                            SceneManage.PlaySound("button_click");
                            ShowCurrentTargetBar();
                            ProcessCursor();
                        }
                        m_fOldTouchX = GameUtil.TouchPos.x;
                    }
                    else if (fDis > fThreshold)
                    {
                        int nNewTarget = m_nCurrentTarget;
                        while (true)
                        {
                            ++nNewTarget;
                            // Past the last enemy the index clamps to the last slot, falling back
                            // to the current target if that slot is dead.
                            if (nNewTarget > m_gEnemy.Length - 1)
                            {
                                nNewTarget = m_gEnemy.Length - 1;
                                if (!m_gEnemy[nNewTarget].IsAlive()) nNewTarget = m_nCurrentTarget;
                            }
                            if (m_gEnemy[nNewTarget].IsAlive())
                            {
                                
                                
                                break;
                            }
                        }

                        if (m_nCurrentTarget != nNewTarget)
                        {
                            m_nCurrentTarget = nNewTarget;
                            SceneManage.PlaySound("button_click");
                            ShowCurrentTargetBar();
                            ProcessCursor();
                        }
                        m_fOldTouchX = GameUtil.TouchPos.x;
                    }
                    return;
                }
            }

            // Lifting the finger resets the swipe origin so the next touch starts a new swipe.
            m_bFirstTouch = false;
            
        }
    }

    private int nCurentAttackerOnQue = -5;
    private int nCurentTargetOnQue = -5;

    private void OnAddNewQue()
    {
        nCurentAttackerOnQue = -5;
        nCurentTargetOnQue = -5;
    }

    /// <summary>
    /// Redraws the queue target marker only when the attacker or target has changed. The enemy's
    /// queue id is its index plus the hero count, and the element advantage colours the marker.
    /// </summary>
    private void ShowTargetOnQueue()
    {
        if (nCurentAttackerOnQue != m_nCurentAttacker ||
              nCurentTargetOnQue != m_nCurrentTarget)
        {
            nCurentAttackerOnQue = m_nCurentAttacker;
            nCurentTargetOnQue = m_nCurrentTarget;
            int nAdventage = SceneBattle.m_gPlayer[m_nCurentAttacker].GetElementAdventage(m_gEnemy[m_nCurrentTarget]);
            m_QueList.ShowTarget(m_nCurrentTarget + SceneBattle.m_gPlayer.Length, nAdventage);
        }
    }

    /// <summary>
    /// Shows the cursor that fits the chosen slot: the enemy cursor for foe skills and burst (slot
    /// 6), an arrow on the attacker for self skills and guard (slot 8), and arrows on all heroes
    /// for other usable actives.
    /// </summary>
    private void ProcessShowArrowBySkill()
    {
        if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
        {
            GameSkill skill = SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];
            if (skill.skillType == GameSkill.TYPE_ACTIVE)
            {
                if (skill.target == GameSkill.TARGET._FOE || skill.target == GameSkill.TARGET._GROUP_FOE)
                {
                    if ((bool)skill.IsCanUse() )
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
                else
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
        else if (m_nSkillSlotChoose == 6)
        {
            ShowTargetCursor(true, true);
        }
        else if(m_nSkillSlotChoose == 8)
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
    /// -1 marks every living hero; another value marks only that hero. Arrows of dead heroes are
    /// left unchanged.
    /// </summary>
    void ShowArrowHero(int nId = -1)
    {
        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            if (SceneBattle.m_gPlayer[i].IsAlive())
            {
                if (nId == -1)
                {
                    Vector3 vPointHP = SceneBattle.m_gPlayer[i].transform.position;
                    vPointHP.y += SceneBattle.m_gPlayer[i].m_HpBaroffset;
                    m_ArrowCursor[i].transform.position = vPointHP;
                    m_ArrowCursor[i].SetActive(true);
                    m_ArrowCursor[i].GetComponent<ArrowCursor>().SetArrowColor(100);
                }
                else if(nId == i)
                {
                    Vector3 vPointHP = SceneBattle.m_gPlayer[i].transform.position;
                    vPointHP.y += SceneBattle.m_gPlayer[i].m_HpBaroffset;
                    m_ArrowCursor[i].transform.position = vPointHP;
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
        for (int i = 0; i < m_ArrowCursorItem.Length; ++i)
        {
            m_ArrowCursorItem[i].SetActive(false);
        }
    }

    /// <summary>
    /// Ignored unless the hero menu is open (sub-state 1). For skill slots it previews the queue
    /// with the skill's turn cost, plus 2 under shock. Example: TurnUse 3 while shocked previews 5.
    /// </summary>
    void OnSkillHilight(int nSkillSlotHilight)
    {
        if (m_nSubState != 1)
            return;

        if (m_nSkillSlotChoose != nSkillSlotHilight)
        {
            if (nSkillSlotHilight > -1 && nSkillSlotHilight < 6)
            {
                GameSkill skill = SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[nSkillSlotHilight];
                m_skillInfoDlg.ShowSkill(skill);

                int nTurnUse = (int)skill.TurnUse;
                if (SceneBattle.m_gPlayer[m_nCurentAttacker].chStat.IsStatus("shock"))
                {
                    nTurnUse += 2;
                }


                m_QueList.UpdateQueueByTurnUse(m_nCurentAttacker, nTurnUse);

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
    /// When the pointer leaves a skill that is passive or unusable, the choice falls back to slot 0
    /// and the queue preview is reset.
    /// </summary>
    void OnUnSkillHilight(int nSkillSlotHilight)
    {
        if (m_nSubState != 1)
            return;
        if (m_nCurentAttacker > SceneBattle.m_gPlayer.Length - 1)
            return;
        if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
        {
            if (SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].skillType == GameSkill.TYPE_PASSIVE
                    || !(bool)SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].IsCanUse())
            {
                m_nSkillSlotChoose = 0;
                m_QueList.restoreQueue();
                m_SkillButton.ShowSelect(m_nSkillSlotChoose);

                GameSkill skill = SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];
                m_skillInfoDlg.ShowSkill(skill);
            }
        }
        else if(m_nSkillSlotChoose == 6 || m_nSkillSlotChoose == 7 || m_nSkillSlotChoose == 8)
        {
            m_QueList.restoreQueue();
        }

        ProcessShowArrowBySkill();
    }

    /// <summary>
    /// Clicking a passive or unusable skill falls back to slot 0. Clicking item (slot 7) switches
    /// to an item turn and saves the camera for later.
    /// </summary>
    void OnSkillClick(int nSkillSlotClick)
    {
        if (m_nSubState != 1)
            return;

        if (nSkillSlotClick < 6 && nSkillSlotClick > -1)
        {
            if (SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[nSkillSlotClick].skillType == GameSkill.TYPE_PASSIVE
                    || !(bool)SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[nSkillSlotClick].IsCanUse())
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
            m_nPlayerTurn = 2;
            m_nItemState = 0;

            m_SkillButton.Hide();
            m_skillInfoDlg.Hide();

            m_nCurcamBeforeItem = m_MainCam.CURCAM;
        }

        ProcessShowArrowBySkill();

    }

    /// <summary>
    /// Runs only after a target tap or an auto-mode pick. Burst needs more than one unit in the
    /// burst group and goes to sub-state 5; a usable active skill or guard ends in sub-state 2.
    /// </summary>
    void OnCommand()
    {
        if (m_nSubState != 1)
            return;

        if (m_bAttackByClick)
        {
            if (m_nSkillSlotChoose == 6)
            {
                if (m_QueList.GetNumBurst() > 1)
                {
                    StorySystem.SendGameMessage("use burst");

                    m_SkillButton.Hide();
                    m_skillInfoDlg.Hide();
                    m_QueList.restoreQueue();
                    m_CursorCircle.SetActive(false);

                    m_nNumHeroActBurst = m_QueList.GetNumBurst();
                    m_nCount = 0;
                    m_nCurentAttacker = m_QueList.GetQueueId(m_nCount);

                    SceneBattle.m_gPlayer[m_nCurentAttacker].m_gFriends = SceneBattle.m_gPlayer;
                    SceneBattle.m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;
                    // Burst damage factor is 1.1 plus gauge / 100. Example: gauge 150 gives 2.6.
                    // The gauge is then reset to a random value below half its old amount.
                    SceneBattle.m_gPlayer[m_nCurentAttacker].chStat.m_fBurst = 1.1f + PlayerData.m_fBurstGuage / 100f;
                    SceneBattle.m_gPlayer[m_nCurentAttacker].ShowOnlyMe();
                    SceneBattle.m_gPlayer[m_nCurentAttacker].UseBurstCinematic();

                    m_SkillName.Show(GameUtil.TEXT("skill_info_burst_header"));

                    PlayerData.m_fBurstGuage = UnityEngine.Random.Range(0f, PlayerData.m_fBurstGuage / 2f);

                    ShowHpBar(false, 0);
                    StarCalculate.m_nPlayerTurnUse++;

                    m_nNumEnemyBeforeAttack = GetNumEnemyAlive();
                    m_nSubState = 5;
                }
            }
            else
            {
                if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
                {
                    if ((bool)SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].IsCanUse()
                            && SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].skillType == GameSkill.TYPE_ACTIVE)
                    {
                        GameSkill skill = SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];
                        int nTurnUse = (int)skill.TurnUse;
                        if (SceneBattle.m_gPlayer[m_nCurentAttacker].chStat.IsStatus("shock"))
                        {
                            nTurnUse += 2;
                        }

                        
                        // Queue positions are changed before the attack starts so the display
                        // shows the hero's next turn straight away.
                        m_QueList.UpdateQueueByTurnUse(m_nCurentAttacker, nTurnUse);

                        m_SkillButton.Hide();
                        m_skillInfoDlg.Hide();
                        StorySystem.SendGameMessage("use skill " + m_nSkillSlotChoose);
                        
                        m_CursorCircle.SetActive(false);

                        GameObject ga = m_gEnemy[m_nCurrentTarget].gameObject;

                        SceneBattle.m_gPlayer[m_nCurentAttacker].m_gFriends = SceneBattle.m_gPlayer;
                        SceneBattle.m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;
                        SceneBattle.m_gPlayer[m_nCurentAttacker].RestoreSkill();
                        SceneBattle.m_gPlayer[m_nCurentAttacker].CommandAttack(ga, m_nSkillSlotChoose);
                        m_SkillName.Show(SceneBattle.m_gPlayer[m_nCurentAttacker].getCurrentSkill());

                        
                        // Marks the action for one end-of-turn pass (damage over time, counters,
                        // phoenix) once every unit is idle again.
                        m_bProcessStatAfterTurn = true;
                        ShowHpBar(false, 1);
                        StarCalculate.m_nPlayerTurnUse++;

                        m_nNumEnemyBeforeAttack = GetNumEnemyAlive();
                        m_nSubState = 2;
                    }
                }
                else if(m_nSkillSlotChoose == 8)
                {
                    StorySystem.SendGameMessage("use guard ");

                    m_CursorCircle.SetActive(false);
                    SceneBattle.m_gPlayer[m_nCurentAttacker].RestoreSkill();
                    SceneBattle.m_gPlayer[m_nCurentAttacker].Guard(1);
                    m_SkillName.Show(GameUtil.TEXT("GUARD"));

                    m_CursorCircle.SetActive(false);
                    m_SkillButton.Hide();
                    
                    m_skillInfoDlg.Hide();
                    m_bProcessStatAfterTurn = true;
                    m_nSubState = 2;
                }
            }
        }
    }

    int GetNumEnemyAlive()
    {
        int nNumEnemy = 0;
        for(int i=0;i<m_gEnemy.Length;++i)
        {
            if (m_gEnemy[i] != null && m_gEnemy[i].IsAlive())
                ++nNumEnemy;
        }
        return nNumEnemy;
    }

    /// <summary>
    /// Enemy burst gauge, used only in the arena: it grows after enemy turns up to m_fEnemyMaxBurst
    /// (300 unless the rival card sets it) and drives the chance of an enemy burst.
    /// </summary>
    float m_fEnemyDelay = 0f;

    int m_nCurentEnemyAttacker = 0;
    float m_fEnemyBurst = 0f;
    float m_fEnemyBurstSpeed = 1f;
    float m_fEnemyMaxBurst = 300f;

    /// <summary>
    /// Hero turn sub-states: 0 opens the menu once all units are idle, 1 waits for a choice, 2
    /// finishes a single action, 5 chains burst cinematics, 3 finishes a burst, and 6 waits for
    /// counters.
    /// </summary>
    void ProcessHero()
    {
        m_fHeroDelay += Time.deltaTime;
        ShowTargetOnQueue();
        if (m_nSubState == 0)
        {
            if (IsCanAttack())
            {
                m_nSubState = 1;
                m_fHeroDelay = 0f;
                m_bFirstTouch = false;

                ShowTargetCursor(true);

                if (m_nCurentAttacker <= -1)
                {
                    m_CursorCircle.SetActive(false);
                    return;
                }
                else
                {
                    m_QueList.Show(true);
                    m_CursorCircle.transform.position = SceneBattle.m_gPlayer[m_nCurentAttacker].transform.position;
                    m_CursorCircle.transform.Translate(0f, 0.05f, 0f);
                    m_CursorCircle.SetActive(true);
                    m_CursorCircle.GetComponent<Animator>().Play("CursorCircle");

                    

                    int nNumBurst = m_QueList.GetNumBurst();
                    m_nSkillSlotChoose = 0;
                    m_SkillButton.Show(nNumBurst);

                    m_SkillButton.ShowSelect(m_nSkillSlotChoose);

                    GameSkill skill = SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose];
                    m_skillInfoDlg.ShowSkill(skill);

                    // With at least two units in the burst group, gauge messages build on each
                    // other. Example: a gauge of 250 sends the 200%, 100% and 50% messages.
                    if (nNumBurst >= 2)
                    {
                        string strStory = "burst turn";
                        StorySystem.SendGameMessage(strStory);
                        if(PlayerData.m_fBurstGuage >= 200f)
                        {
                            StorySystem.SendGameMessage("burst more 200%");
                            StorySystem.SendGameMessage("burst turn and burst more 200%");
                        }
                        if(PlayerData.m_fBurstGuage >= 100f)
                        {
                            StorySystem.SendGameMessage("burst more 100%");
                            StorySystem.SendGameMessage("burst turn and burst more 100%");
                        }
                        if(PlayerData.m_fBurstGuage >= 50f)
                        {
                            StorySystem.SendGameMessage("burst more 50%");
                            StorySystem.SendGameMessage("burst turn and burst more 50%");
                        }
                    }

                    SceneBattle.m_gPlayer[m_nCurentAttacker].DropGuard();
                    SceneBattle.m_gPlayer[m_nCurentAttacker].HpRegen();

                    // The acting hero's own-turn count and everyone's battle-turn count go up
                    // before the menu is shown.
                    SceneBattle.m_gPlayer[m_nCurentAttacker].m_BattleKnowledge.m_CurrentOwnTurn++;

                    UpdateCurrentBattleTurn();

                    string strCharID = SceneBattle.m_gPlayer[m_nCurentAttacker].m_CharacterSlotUse.CharID;
                    StorySystem.SendGameMessage("charID "+ strCharID + "just in turn");
                    bool bSilent = SceneBattle.m_gPlayer[m_nCurentAttacker].chStat.IsSilent();

                    m_SkillName.Hide();
                    

                    m_SkillButton.UpdateBtn(SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill, bSilent);
                }
                
            }
        }
        else if (m_nSubState == 1)
        {
            StorySystem.SendGameMessage("hero turn");

            m_SkillButton.m_acOnClickSkill = null;

            if (GamePlay.s_bAutomode)
            {
                // In auto mode with gauge above 200 and a burst group, a roll of 11 to 99 out of 0
                // to 99, 89 of 100 values, picks burst; otherwise the hero's AI picks a target and
                // skill.
                if (PlayerData.m_fBurstGuage > 200f && m_QueList.GetNumBurst() > 1)
                {
                    int nRnd = UnityEngine.Random.Range(0, 100);
                    if (nRnd > 10)// 90% use burst
                    {
                        m_nSkillSlotChoose = 6;
                    }
                    else
                    {
                        SceneBattle.m_gPlayer[m_nCurentAttacker].GetTargetAndCommandByAI(SceneBattle.m_gPlayer, m_gEnemy, out m_nCurrentTarget, out m_nSkillSlotChoose);
                    }
                }
                else
                {
                    SceneBattle.m_gPlayer[m_nCurentAttacker].GetTargetAndCommandByAI(SceneBattle.m_gPlayer, m_gEnemy, out m_nCurrentTarget, out m_nSkillSlotChoose);
                }

                ProcessCursor();


                m_bAttackByClick = true;
            }
            else
            {
                m_SkillButton.m_acOnClickSkill = OnSkillClick;
                m_SkillButton.m_acOnHilightSkill = OnSkillHilight;
                m_SkillButton.m_acOnUnHilightSkill = OnUnSkillHilight;
            }

            int nSkillSlotHilight = -1;
            m_nSkillSlotHilight = nSkillSlotHilight;

            string strCharIDturn = SceneBattle.m_gPlayer[m_nCurentAttacker].m_CharacterSlotUse.CharID;
            StorySystem.SendGameMessage("charID " + strCharIDturn + " turn");

            if (m_nSkillSlotChoose > -1 && m_nSkillSlotChoose < 6)
            {
                if (SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].target == GameSkill.TARGET._FOE || SceneBattle.m_gPlayer[m_nCurentAttacker].gSkill[m_nSkillSlotChoose].target == GameSkill.TARGET._GROUP_FOE)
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
            else if(m_nSkillSlotChoose == 8)
            {
                ProcessHeroSelect();
            }

            // Touching a queue plate darkens that unit if its colour state is -1.
            if (GameUtil.IsTouchDown())
            {
                QueueData qSelect = m_QueList.GetQueSelect(m_camUI);
                if (qSelect != null)
                {
                    if(qSelect.CHAR.m_nColorState == -1)
                        qSelect.CHAR.ChangeColorState(1, Color.black);
                }
            }

            OnCommand();
        }
        else if (m_nSubState == 2)
        {

            ShowTargetCursor(false);
            m_SkillButton.ClearHighlight();
            HideArrowHero();

            m_CursorCircle.transform.position = SceneBattle.m_gPlayer[m_nCurentAttacker].transform.position;
            m_CursorCircle.transform.Translate(0f, 0.05f, 0f);
            m_CursorCircle.SetActive(true);
            GameObject[] treasures = GameObject.FindGameObjectsWithTag("flyingweapon");
            m_skillInfoDlg.Hide();
            // Waits until every unit is idle and no object tagged flyingweapon remains before the
            // turn is charged to the queue.
            if (IsCanAttack() && treasures.Length == 0)
            {
                GamePlay.data.Player.IncreaseBurst(m_arcanePlayer);
                SceneBattle.m_gPlayer[m_nCurentAttacker].DecreaseSkillEffectOwnTurn();
                m_QueList.UseCurrentQueue(m_nCurentAttacker, (int)SceneBattle.m_gPlayer[m_nCurentAttacker].getCurrentSkill().TurnUse); // increasing frequency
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
                    int nNumOfKill = m_nNumEnemyBeforeAttack - GetNumEnemyAlive();
                    if(nNumOfKill > 1)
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
            GameObject[] treasures = GameObject.FindGameObjectsWithTag("flyingweapon");
            m_skillInfoDlg.Hide();
            int nNumBurst = m_QueList.GetNumBurst();
            if (IsCanAttack() && treasures.Length == 0)
            {
                // Every unit in the burst group spends its queue entry and one turn of its own
                // effects.
                for(int i=0;i<nNumBurst;++i)
                {
                    SceneBattle.m_gPlayer[m_QueList.GetCurrentQueueId()].DecreaseSkillEffectOwnTurn();
                    m_QueList.UseCurrentQueue(0,0); // increasing frequency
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

                    int nNumOfKill = m_nNumEnemyBeforeAttack - GetNumEnemyAlive();
                    if (nNumOfKill > 1)
                    {
                        StarCalculate.m_nNumMultipleKill = 1;
                    }
                }
            }
        }
        else if (m_nSubState == 5)
        {
            HideArrowHero();

            // Each camera burst-end signal moves to the next unit in the group; after the last
            // one, all of them attack the current target with the burst flag.
            if (m_MainCam.m_bEndBurst)
            {
                m_MainCam.m_bEndBurst = false;
                ++m_nCount;
                if (m_nCount < m_nNumHeroActBurst)
                {
                    m_MainCam.DisableCinematicCam(true);
                    // back to idle
                    m_nCurentAttacker = m_QueList.GetQueueId(m_nCount);
                    SceneBattle.m_gPlayer[m_nCurentAttacker].ShowOnlyMe();
                    SceneBattle.m_gPlayer[m_nCurentAttacker].DropGuard();
                    SceneBattle.m_gPlayer[m_nCurentAttacker].HpRegen();

                    SceneBattle.m_gPlayer[m_nCurentAttacker].m_gFriends = SceneBattle.m_gPlayer;
                    SceneBattle.m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;
                    SceneBattle.m_gPlayer[m_nCurentAttacker].chStat.m_fBurst = 1.1f + PlayerData.m_fBurstGuage / 100f;
                    SceneBattle.m_gPlayer[m_nCurentAttacker].UseBurstCinematic();
                }
                else
                {
                    m_MainCam.DisableCinematicCam(false);
                    GameObject ga = m_gEnemy[m_nCurrentTarget].gameObject;
                    SceneBattle.m_gPlayer[m_nCurentAttacker].ShowAll();
                    for (int i = 0; i < m_nNumHeroActBurst; ++i)
                    {
                        m_nCurentAttacker = m_QueList.GetQueueId(i);
                        SceneBattle.m_gPlayer[m_nCurentAttacker].m_gFriends = SceneBattle.m_gPlayer;
                        SceneBattle.m_gPlayer[m_nCurentAttacker].m_gTargets = m_gEnemy;
                        SceneBattle.m_gPlayer[m_nCurentAttacker].chStat.m_fBurst = 1.1f + PlayerData.m_fBurstGuage / 100f;
                        SceneBattle.m_gPlayer[m_nCurentAttacker].RestoreSkill();
                        SceneBattle.m_gPlayer[m_nCurentAttacker].CommandAttack(ga, 0, true);
                    }

                    SceneBattle.m_gPlayer[m_nCurentAttacker].FadeOtherOut();

                    m_bProcessStatAfterTurn = true;
                    m_nSubState = 3;
                }
            }
        }
        else if (m_nSubState == 6)
        {
            if (m_bProcessCounter)
            {
                GameObject[] treasures = GameObject.FindGameObjectsWithTag("flyingweapon");
                m_skillInfoDlg.Hide();
                if (IsCanAttack() && treasures.Length == 0)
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
                int nNumOfKill = m_nNumEnemyBeforeAttack - GetNumEnemyAlive();
                if (nNumOfKill > 1)
                {
                    StarCalculate.m_nNumMultipleKill = 1;
                }
            }
        }
    }

    /// <summary>
    /// Enemy turn sub-states: 0 picks the action, 4 chains burst cinematics, 3 finishes a burst, 1
    /// finishes a single attack, and 2 waits for counters.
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
            // The queue id minus the hero count gives the enemy index, so a negative result means
            // the turn is not an enemy's.
            m_nCurentEnemyAttacker = (m_QueList.GetCurrentQueueId() - SceneBattle.m_gPlayer.Length);
            if (m_nCurentEnemyAttacker > -1 && m_gEnemy[m_nCurentEnemyAttacker].IsAlive())
            {
                m_CursorCircle.transform.position = m_gEnemy[m_nCurentEnemyAttacker].transform.position;
                m_CursorCircle.transform.Translate(0f, 0.05f, 0f);
                m_CursorCircle.SetActive(true);

                if (IsCanAttack())
                {
                    m_gEnemy[m_nCurentEnemyAttacker].m_BattleKnowledge.m_CurrentOwnTurn++;

                    UpdateCurrentBattleTurn();

                    m_gEnemy[m_nCurentEnemyAttacker].DropGuard();
                    m_gEnemy[m_nCurentEnemyAttacker].HpRegen();

                    int nRnd = UnityEngine.Random.Range(0, 100);
                    m_nNumHeroActBurst = m_QueList.GetNumRivalBurst();
                    // Burst chance in percent is gauge / max * 100. Example: 150 of 300 gives 50,
                    // so rolls 0 to 49 burst. Outside the arena the chance is -10, and no roll
                    // reaches it.
                    float fChance = m_fEnemyBurst / m_fEnemyMaxBurst*100f;
                    if (!m_bArenaBattle)
                        fChance = -10f;

                    if (m_nNumHeroActBurst > 1 && nRnd < (int)fChance)
                    {
                        m_nCurrentTargetE = m_gEnemy[m_nCurentEnemyAttacker].GetTargetIdFromAI(SceneBattle.m_gPlayer);

                        // If the AI's hero target is missing or dead, the first living hero is
                        // used.
                        if (SceneBattle.m_gPlayer[m_nCurrentTargetE] == null || !SceneBattle.m_gPlayer[m_nCurrentTargetE].IsAlive())
                        {
                            m_nCurrentTargetE = FindIdCharAlive();
                        }
                        m_gEnemy[m_nCurentEnemyAttacker].ShowOnlyMe();

                        m_gEnemy[m_nCurentEnemyAttacker].UseBurstCinematic();

                        m_nCount = 0;
                        m_nSubState = 4;
                    }
                    else
                    {
                        m_fEnemyDelay = 0f;

                        int nIndexCom;
                        m_gEnemy[m_nCurentEnemyAttacker].GetTargetAndCommandByAI(m_gEnemy, SceneBattle.m_gPlayer, out m_nCurrentTargetE, out nIndexCom);

                        if (m_nCurrentTargetE > -1)
                        {
                            m_gEnemy[m_nCurentEnemyAttacker].RestoreSkill();

                            m_nSubState = 1;
                            m_CursorCircle.SetActive(false);


                            ShowTargetCursor(false);
                            GameObject ga = SceneBattle.m_gPlayer[m_nCurrentTargetE].gameObject;

                            m_gEnemy[m_nCurentEnemyAttacker].RndNumAttack();
                            m_gEnemy[m_nCurentEnemyAttacker].m_gFriends = m_gEnemy;
                            m_gEnemy[m_nCurentEnemyAttacker].m_gTargets = SceneBattle.m_gPlayer;
                            GameSkill skill = m_gEnemy[m_nCurentEnemyAttacker].getCurrentSkill();
                            int nTurnUse = (int)skill.TurnUse;
                            if (m_gEnemy[m_nCurentEnemyAttacker].chStat.IsStatus("shock"))
                            {
                                nTurnUse += 2;
                            }

                            m_QueList.UpdateQueueByTurnUse(m_nCurentEnemyAttacker + SceneBattle.m_gPlayer.Length, nTurnUse);
                            
                            m_gEnemy[m_nCurentEnemyAttacker].CommandAttack(ga, nIndexCom);
                            m_SkillName.Show(skill);
                            m_gEnemy[m_nCurentEnemyAttacker].DecreaseSkillEffectOwnTurn();
                            m_nCharCloseUpId = -1;
                            m_bProcessStatAfterTurn = true;
                            ShowHpBar(false, 2);
                            HideCurrentTargetBar();
                            StorySystem.SendGameMessage("enemy " + m_nCurentEnemyAttacker+ " use skill " + nIndexCom);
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
                ++m_nCount;
                if (m_nCount < m_nNumHeroActBurst)
                {
                    m_MainCam.DisableCinematicCam(true);
                    // back to idle
                    m_nCurentEnemyAttacker = (m_QueList.GetQueueId(m_nCount) - SceneBattle.m_gPlayer.Length);
                    m_gEnemy[m_nCurentEnemyAttacker].DropGuard();
                    m_gEnemy[m_nCurentEnemyAttacker].HpRegen();
                    m_gEnemy[m_nCurentEnemyAttacker].ShowOnlyMe();

                    m_gEnemy[m_nCurentEnemyAttacker].UseBurstCinematic();
                }
                else
                {
                    m_gEnemy[m_nCurentEnemyAttacker].ShowAll();
                    m_MainCam.DisableCinematicCam(false);
                    GameObject ga = SceneBattle.m_gPlayer[m_nCurrentTargetE].gameObject;
                    for (int i = 0; i < m_nNumHeroActBurst; ++i)
                    {
                        m_nCurentEnemyAttacker = (m_QueList.GetQueueId(i) - SceneBattle.m_gPlayer.Length);
                        m_gEnemy[m_nCurentEnemyAttacker].m_gFriends = m_gEnemy;
                        m_gEnemy[m_nCurentEnemyAttacker].m_gTargets = SceneBattle.m_gPlayer;
                        m_gEnemy[m_nCurentEnemyAttacker].chStat.m_fBurst = 1.1f + m_fEnemyBurst / 100f;
                        m_gEnemy[m_nCurentEnemyAttacker].RestoreSkill();
                        m_gEnemy[m_nCurentEnemyAttacker].CommandAttack(ga, 0, true);
                        m_gEnemy[m_nCurentEnemyAttacker].DecreaseSkillEffectOwnTurn();
                    }

                    m_bProcessStatAfterTurn = true;
                    m_nSubState = 3;
                }
            }
        }
        else if (m_nSubState == 3)
        {
            m_CursorCircle.transform.position = SceneBattle.m_gPlayer[m_nCurrentTargetE].transform.position;
            m_CursorCircle.transform.Translate(0f, 0.05f, 0f);
            m_CursorCircle.SetActive(true);

            GameObject[] treasures = GameObject.FindGameObjectsWithTag("flyingweapon");

            if (IsCanAttack() && treasures.Length == 0)
            {
                m_gEnemy[m_nCurentEnemyAttacker].RestoreAttackPerTurn();

                int nNumBurst = m_QueList.GetNumRivalBurst();

                for (int i = 0; i < nNumBurst; ++i)
                {
                    m_QueList.UseCurrentQueue(0,0); // increasing frequency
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

            // The enemy gauge is cleared on every frame this sub-state runs, so a burst empties
            // it.
            m_fEnemyBurst = 0f;
        }
        else if (m_nSubState == 1)
        {
            m_CursorCircle.transform.position = SceneBattle.m_gPlayer[m_nCurrentTargetE].transform.position;
            m_CursorCircle.transform.Translate(0f, 0.05f, 0f);
            m_CursorCircle.SetActive(true);

            GameObject[] treasures = GameObject.FindGameObjectsWithTag("flyingweapon");
            
            if (IsCanAttack() && treasures.Length == 0)
            {
                // check target alive
                m_nCurrentTargetE = FindIdCharAlive();
                
                // An enemy with attacks left goes back to sub-state 0 for another attack; once all
                // are used, or no hero is alive, its queue entry is spent.
                if (m_gEnemy[m_nCurentEnemyAttacker].IsUseAllAtkTurn() || m_nCurrentTargetE <= -1)
                {
                    m_gEnemy[m_nCurentEnemyAttacker].RestoreAttackPerTurn();

                    GamePlay.data.Player.IncreaseBurst(m_arcanePlayer);
                    m_QueList.UseCurrentQueue(0,0); // increasing frequency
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
                GameObject[] treasures = GameObject.FindGameObjectsWithTag("flyingweapon");
                m_skillInfoDlg.Hide();
                if (IsCanAttack() && treasures.Length == 0)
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

    private void UpdateCurrentBattleTurn()
    {
        for(int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            SceneBattle.m_gPlayer[i].m_BattleKnowledge.m_CurrentBattleTurn++;
        }
        for (int i = 0; i < m_gEnemy.Length; ++i)
        {
            m_gEnemy[i].m_BattleKnowledge.m_CurrentBattleTurn++;
        }
    }

    /// <summary>
    /// Adds a random 10 to 39 times the card's speed, capped at the max. Example: roll 20 at speed
    /// 1.5 adds 30.
    /// </summary>
    private void IncreaseEnemyBurst()
    {
        m_fEnemyBurst += UnityEngine.Random.Range(10, 40) * m_fEnemyBurstSpeed;
        if (m_fEnemyBurst > m_fEnemyMaxBurst)
            m_fEnemyBurst = m_fEnemyMaxBurst;
    }

    bool m_bProcessStatAfterTurn = false;

    bool m_bProcessCounter = false;

    /// <summary>
    /// Runs once per marked action. It returns false when either side is wiped out, leaving state
    /// 2's win and lose checks to act. Otherwise it applies poison, burn, freeze, shock and curse
    /// damage and turn-based effect decay, then starts counters from the side that was attacked.
    /// </summary>
    bool ProcessStatAfterTurn(bool bHero)
    {
        if (m_bProcessStatAfterTurn)
        {
            m_bProcessStatAfterTurn = false;
            if (FindIdCharAlive(true) == -1) return false;
            else
                if (FindIdCharAlive() == -1) return false;

            
            
            
            for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
            {
                if (SceneBattle.m_gPlayer[i].IsAlive())
                {
                    SceneBattle.m_gPlayer[i].PoinsonHurt();
                    SceneBattle.m_gPlayer[i].BurningFreezeShockHurt();
                    SceneBattle.m_gPlayer[i].CursedHurt();
                    SceneBattle.m_gPlayer[i].DecreaseSkillEffectEveryTurn();

                    GameHpBar gb = (GameHpBar)m_arrHpBar[i];
                    gb.ClearValue();

                    
                    if (SceneBattle.m_gPlayer[i].IsAlive() && !bHero)
                    {
                        if (SceneBattle.m_gPlayer[i].PrepareCounter)
                        {
                            SceneBattle.m_gPlayer[i].PrepareCounter = false;
                            if(SceneBattle.m_gPlayer[i].m_gCounterTarget != null)
                            {
                                if (SceneBattle.m_gPlayer[i].m_gCounterTarget.GetComponent<GameCharacter>().IsAlive())
                                {
                                    m_bProcessCounter = true;
                                    ShowText(SceneBattle.m_gPlayer[i], "!COUNTER!");
                                    // GetCharacterId gives a queue id, so the hero count is taken
                                    // off to get the enemy index.
                                    m_nCurrentTarget = GetCharacterId(SceneBattle.m_gPlayer[i].m_gCounterTarget.GetComponent<GameCharacter>()) - SceneBattle.m_gPlayer.Length;
                                    SceneBattle.m_gPlayer[i].m_gFriends = SceneBattle.m_gPlayer;
                                    SceneBattle.m_gPlayer[i].m_gTargets = m_gEnemy;
                                    SceneBattle.m_gPlayer[i].Counter();
                                    ShowCurrentTargetBar();
                                }
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < m_gEnemy.Length; ++i)
            {
                if (m_gEnemy[i].IsAlive())
                {
                    m_gEnemy[i].PoinsonHurt();
                    m_gEnemy[i].BurningFreezeShockHurt();
                    m_gEnemy[i].CursedHurt();
                    m_gEnemy[i].DecreaseSkillEffectEveryTurn();

                    GameHpBar gb = (GameHpBar)m_arrHpBarEnemy[i];
                    gb.ClearValue();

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
                                    m_nCurrentTargetE = GetCharacterId(m_gEnemy[i].m_gCounterTarget.GetComponent<GameCharacter>());
                                    ShowCurrentTargetBar();
                                    m_gEnemy[i].m_gFriends = m_gEnemy;
                                    m_gEnemy[i].m_gTargets = SceneBattle.m_gPlayer;
                                    m_gEnemy[i].Counter();
                                }
                            }
                        }
                    }
                }
            }

            BattleItemBag battleitembag = GamePlay.data.Player.ItemBag;

            // In story battles with an auto-phoenix item, any dead hero schedules UseAutoPhoenix
            // 2.3 s later and blocks state 2 until it ends.
            if (battleitembag.IsHaveAutoPhoenix() && !m_bArenaBattle)
            {
                for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
                {
                    if (!SceneBattle.m_gPlayer[i].IsAlive())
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
    /// Revives each dead hero in slot order while auto-phoenix items last, one item per hero, and
    /// puts each one back in the queue.
    /// </summary>
    private void UseAutoPhoenix()
    {
        BattleItemBag battleitembag = GamePlay.data.Player.ItemBag;

        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            if (!SceneBattle.m_gPlayer[i].IsAlive())
            {
                if (battleitembag.IsHaveAutoPhoenix())
                {
                    battleitembag.UseAutoPhoenix();

                    SceneBattle.m_gPlayer[i].ShowEffect("Effect_Pheonix");
                    SceneBattle.m_gPlayer[i].Revive(true);
                    SceneBattle.m_gPlayer[i].transform.position = SceneBattle.m_gPlayer[i].m_vStartPos;
                    m_QueList.UpdateReviveQueue(i);
                }

            }
        }

        m_SkillName.Show("!!!AUTO PHOENIX!!!");
        CheckPlayerTurn();
        ShowCurrentTargetBar();
        Invoke("EndUseAutoPhoenix", 2.0f);
        
    }

    private void EndUseAutoPhoenix()
    {
        m_bUseAutoPhoenix = false;
    }

    /// <summary>
    /// True when every living hero is in state 0; dead and missing heroes do not count.
    /// </summary>
    bool IsAllHeroActionEnd()
    {
        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            if (SceneBattle.m_gPlayer[i] != null)
            {
                if (SceneBattle.m_gPlayer[i].IsAlive() && SceneBattle.m_gPlayer[i].m_nState != 0)
                {
                    return false;
                }
            }
        }


        return true;
    }

    /// <summary>
    /// False during a cinematic or while any living unit on either side is out of state 0, fading,
    /// or not in its idle animation.
    /// </summary>
    bool IsCanAttack()
    {
        if (m_MainCam.CinematicMode)
            return false;

        for (int i = 0; i < m_gEnemy.Length; ++i)
        {
            if (m_gEnemy[i] != null && m_gEnemy[i].IsAlive())
            {
                if (m_gEnemy[i].m_nState != 0)
                {
                    return false;
                }
                if (m_gEnemy[i].FADESTATE > -1)
                {
                    return false;
                }

                if (!m_gEnemy[i].IsAnimateIdle())
                    return false;
            }
        }
        for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
        {
            if (SceneBattle.m_gPlayer[i] != null && SceneBattle.m_gPlayer[i].IsAlive())
            {
                if (SceneBattle.m_gPlayer[i].m_nState != 0)
                {
                    return false;
                }
                if (SceneBattle.m_gPlayer[i].FADESTATE > -1)
                {
                    return false;
                }
                if (!SceneBattle.m_gPlayer[i].IsAnimateIdle())
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// For enemies it picks a random living index in auto mode and the lowest one otherwise; for
    /// heroes, the lowest living index. With nobody alive it returns -1.
    /// </summary>
    int FindIdCharAlive(bool bEnemy = false)
    {
        if (bEnemy)
        {
            
            List<int> lsTarget = new List<int>();

            for (int i = 0; i < m_gEnemy.Length; ++i)
            {
                if (m_gEnemy[i] != null && m_gEnemy[i].IsAlive())
                {
                    lsTarget.Add(i);
                }
            }

            if (GamePlay.s_bAutomode)
            {
                if (lsTarget.Count > 0)
                {
                    return lsTarget[UnityEngine.Random.Range(0, lsTarget.Count)];
                }
            }
            else
            {
                if (lsTarget.Count > 0)
                    return lsTarget[0];
            }
        }
        else
        {
            for (int i = 0; i < SceneBattle.m_gPlayer.Length; ++i)
            {
                if (SceneBattle.m_gPlayer[i] != null && SceneBattle.m_gPlayer[i].IsAlive())
                    return i;
            }
        }
        return -1;
    }


    /// <summary>
    /// Any speed other than 1 is labelled "x 2", including the 1.7 set by the speed button.
    /// </summary>
    void UpdateButtonSpeed()
    {
        if(GamePlay.data.GameSpeed == 1)
        {
            m_bSpeed.transform.Find("speed").GetComponent<TypogenicText>().Text = "x 1";
        }
        else
        {
            m_bSpeed.transform.Find("speed").GetComponent<TypogenicText>().Text = "x 2";
        }
    }

    /// <summary>
    /// The label shows "pause" while auto mode is on and "auto" while it is off.
    /// </summary>
    void UpdateButtonAuto()
    {
        if(GamePlay.s_bAutomode)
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
}
