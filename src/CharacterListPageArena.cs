/*
 * Holds the team-save snapshot that both page classes share, and an arena variant of the
 * team-preparation page. OldSaveInfo keeps the save JSON and team id in static fields, so
 * whichever page last ran PrepareData or got a successful save reply sets the baseline for change
 * checks. The arena page starts in team mode and marks its team list as arena. Its AI tab hides
 * the hero list, and Back is always refused while team 9 is empty. As in the other page, edits are
 * sent through ManageTeam before leaving or opening another page, and CBManageTeam runs the
 * pending action once the save succeeds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class OldSaveInfo
{
    /// <summary>
    /// Static, so the snapshot outlives a page and is shared by every page instance. After
    /// ClearOldSave the save is null, and calling ToJson on it in IsDataChange would throw until
    /// PrepareData runs again.
    /// </summary>
    public static JsonData m_strOldTeamSave = null;
    public static int m_nOldTeamId = 0;
    /// <summary>
    /// This function will call at OnDestroy(Character list page OnDestroy) for clear OldSave data before use again.
    /// </summary>
    public static void ClearOldSave()
    {
        m_strOldTeamSave = null;
        m_nOldTeamId = 0;
    }
}

/// <summary>
/// Arena page: m_bArena defaults to true and is pushed into the team list, so DestroyWindow only
/// deactivates the page.
/// </summary>
public class CharacterListPageArena : MonoBehaviour
{
    private PrepareHeroList m_CharacterList = null;
    private PrepareTeamList m_TeamList = null;
    private Vector3 m_vOldMouse;
    private Animator m_anim;
    /// <summary>
    /// 0 lets Update process picks, 1 means a manage page is open, 2 means a model load or the hide
    /// animation is under way; only Show resets it to 0.
    /// </summary>
    private int m_nState = 0;
    private float m_fTime;
	public bool m_bArena = true;

    private HudInput m_Back;
    private HudInput m_AiBtn;
    private HudInput m_TeamBtn;

    /// <summary>
    /// Starts in team mode, so picks join the team until the AI tab is chosen.
    /// </summary>
    public int m_nMode = 1; // 0 = hero, 1 = team

    private Camera m_uiCam;

    private System.Action<int> m_cbSelectChar = null;

    private bool m_bExit = false;

    internal System.Action<bool, int[]> m_acOnClose;

    private Color clSelected = new Color(0.6f, 0.6f, 0.6f);

    // Use this for initialization
    void Start()
    {

    }


    /// <summary>
    /// Without a ready loader it returns with nothing wired, and Update would then reach m_Back
    /// unset.
    /// </summary>
    public void PrepareData()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }

        m_CharacterList = transform.Find("HeroList").GetComponent<PrepareHeroList>();
        m_TeamList = transform.Find("TeamList").GetComponent<PrepareTeamList>();
        // Must follow the lookup; the team list's flag then controls DestroyWindow's
        // deactivate-only path.
        m_TeamList.m_bArena = m_bArena;
        m_Back = transform.Find("backButton").GetComponent<HudInput>();
        m_AiBtn = transform.Find("AIButton").GetComponent<HudInput>();
        m_TeamBtn = transform.Find("teamButton").GetComponent<HudInput>();
        m_Back.SetMouseUpCallback(OnButtonClick);
        m_AiBtn.SetMouseUpCallback(OnButtonClick);
        m_TeamBtn.SetMouseUpCallback(OnButtonClick);
        m_anim = GetComponent<Animator>();
        m_fTime = 0.0f;
        m_anim.Play("IN");

        m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();

        // Team tab white and AI tab grey, matching the starting mode 1.
        GameUtil.UpdateBtnSelected(m_AiBtn, clSelected);
        GameUtil.UpdateBtnSelected(m_TeamBtn, Color.white);

        if (GamePlay.s_bVisitFriendMode == false)
        {
            GamePlay.data.Player.m_gameSave.PrepareCurrentCharSlot();
        }

        m_TeamList.OnRemoveCharFromTeam = m_CharacterList.UpdateTeamSign;


        m_CharacterList.InitData(true);
        // history
        OldSaveInfo.m_strOldTeamSave = GamePlay.data.GetAllTeamSave();
        OldSaveInfo.m_nOldTeamId = GamePlay.data.CurrentTeamId;


        if (GamePlay.s_bVisitFriendMode == true)
        {
            m_TeamBtn.gameObject.SetActive(false);
        }

        m_TeamList.SetOnArcaneListShow(() =>
            {
                m_CharacterList.m_bShowArcaneList = true;
            });

        m_TeamList.SetOnArcaneListClose(() =>
            {
                m_CharacterList.m_bShowArcaneList = false;
            });

        m_TeamList.SetOnSelectCharacter(OnTeamListSelectCharacter);
    }

    /// <summary>
    /// With unsaved edits, the slot is stored under mode 2 and a save is sent; after status "1" the
    /// reply opens the page. Without edits the model load starts at once.
    /// </summary>
    void OnTeamListSelectCharacter(CharacterSlot cSlot)
    {
        if (IsDataChange())
        {
            m_charSlotFromTeamInfo = cSlot;
            m_nToCharManageMode = 2;
            if (!CallService.Use(this).IsLoading())
            {
                CallService.Use(this).ManageTeam(CBManageTeam, GamePlay.data.GetAllTeamSave());
            }
        }
        else
        {
            ShowCharManageFromTeamSelect(cSlot);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }

        m_fTime += Time.deltaTime;

        if (m_nMode == 0)
        {
            ProcessModeChar();
        }
        else if (m_nMode == 1)
        {
            ProcessModeTeam();
        }

        m_Back.GetComponent<HudInput>().ClearBtn();
    }

    void OnButtonClick(GameObject go)
    {
        // The AI tab hides the hero list and switches to mode 0, then sends any unsaved team
        // edits. With no exit or page pending, the reply only refreshes the list and snapshot.
        if (go == m_AiBtn.gameObject)
        {
            StorySystem.SendGameMessage("AiButton");

            m_nMode = 0;
            m_CharacterList.gameObject.SetActive(false);
            m_TeamList.SetMode(m_nMode);
            GameUtil.UpdateBtnSelected(m_AiBtn, Color.white);
            GameUtil.UpdateBtnSelected(m_TeamBtn, clSelected);

            if (IsDataChange())
            {
                if (!CallService.Use(this).IsLoading())
                {
                    CallService.Use(this).ManageTeam(CBManageTeam, GamePlay.data.GetAllTeamSave());
                }
            }
        }
        else if (go == m_TeamBtn.gameObject)
        {
            StorySystem.SendGameMessage("teamButton");
            // The team tab shows the hero list again so its picks can feed the team.
            m_CharacterList.gameObject.SetActive(true);

            GameUtil.UpdateBtnSelected(m_TeamBtn, Color.white);
            GameUtil.UpdateBtnSelected(m_AiBtn, clSelected);

            m_nMode = 1;
            m_TeamList.SetMode(m_nMode);
        }
        else if (go == m_Back.gameObject)
        {
            // Unlike the other page, this check does not depend on m_bArena: leaving with team 9
            // empty is always refused.
            if (GamePlay.GetTeam(9).numHero == 0)
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("arena_setteam_warning_header"), GameUtil.TEXT("arena_setteam_warning_desc"), null, "UI_12");
                return;
            }

            StorySystem.SendGameMessage("backButton");

            // Without changes the page hides at once. Otherwise m_bExit marks the exit for
            // CBManageTeam, and nothing is sent while a request is loading.
            if (IsDataChange() == false)
            {
                if (!m_TeamList.m_bArena)
                {
                    Hide();
                }
                else
                {
                       Hide();
                }
                StorySystem.SendGameMessage("backFromTeamList");
            }
            else if (!CallService.Use(this).IsLoading())
            {
                m_bExit = true;
                CallService.Use(this).ManageTeam(CBManageTeam, GamePlay.data.GetAllTeamSave());
            }
        }
    }
    private bool m_bIsDataChange = false;
    private int[] m_nIdChange;
    /// <summary>
    /// True when the JSON text of the live save differs from the snapshot, or the team id differs;
    /// for example, the same JSON with team 3 against a stored 1. The m_bIsDataChange latch is
    /// never cleared here, and DestroyWindow reports it.
    /// </summary>
    bool IsDataChange()
    {
        JsonData jData = GamePlay.data.GetAllTeamSave();
        string strOriginal = OldSaveInfo.m_strOldTeamSave.ToJson();
        if (!strOriginal.Equals(jData.ToJson()) || GamePlay.data.CurrentTeamId != OldSaveInfo.m_nOldTeamId)
        {
            m_bIsDataChange = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Server reply for ManageTeam. On status "1" it applies the returned data, rebuilds the list
    /// and retakes the snapshot, then exits or opens the pending manage page, with exit first. Any
    /// other status clears both pending requests. A failed connection shows an error and leaves
    /// them set.
    /// </summary>
    void CBManageTeam(bool access, string result)
    {
        print("Callback CBManageTeam");
        if (access == true)
        {
            JsonReader jReader = new JsonReader(result);
            JsonData serverRes = JsonMapper.ToObject(jReader);

            if (serverRes["status"].ToString() == "1")
            {
                JsonData dataData = serverRes["data"];
                GamePlay.data.UpdateGameSave(dataData, true);
                m_CharacterList.InitData(false);
                OldSaveInfo.m_strOldTeamSave = GamePlay.data.GetAllTeamSave();
                OldSaveInfo.m_nOldTeamId = GamePlay.data.CurrentTeamId;
                if (m_bExit)
                {
                    if (!m_TeamList.m_bArena)
                    {
                        Hide();
                    }
                    else
                    {
                           Hide();
                    }
                    StorySystem.SendGameMessage("backFromTeamList");
                }
                else if (m_nToCharManageMode == 1)
                {
                    m_nState = 1;
                    m_nToCharManageMode = 0;
                    ShowCharacterManage();
                }
                else if (m_nToCharManageMode == 2)
                {
                    m_nToCharManageMode = 0;
                    ShowCharManageFromTeamSelect(m_charSlotFromTeamInfo);
                }
            }
            else
            {
                m_bExit = false;
                m_nToCharManageMode = 0;
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    CharacterSlot m_charSlotFromTeamInfo = null;

    /// <summary>
    /// Opens the manage page directly in FUSION mode for a character id, with no save check. The
    /// page returns through m_cbHide = Show.
    /// </summary>
    public void ByPassToFusion(string strCharId)
    {
        CharacterSlot cSlot = GamePlay.data.CharList.CharSlotFromCharID(strCharId);
        m_CharacterList.CurrentSlotId = GamePlay.data.CharList.SlotIDFromCharSlot(cSlot);


        if (cSlot != null && cSlot.IsHaveChar())
        {
            m_nState = 1;
            GameObject prefab = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
            prefab.GetComponent<CharacterManage>().Show(cSlot, false, (int)CharacterManage.MANAGE_MODE.FUSION);
            prefab.GetComponent<CharacterManage>().m_cbHide = Show;
            gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Same path as ByPassToFusion, in EVOLUTION mode.
    /// </summary>
    public void ByPassToEvolution(string strCharId)
    {
        CharacterSlot cSlot = GamePlay.data.CharList.CharSlotFromCharID(strCharId);
        m_CharacterList.CurrentSlotId = GamePlay.data.CharList.SlotIDFromCharSlot(cSlot);


        if (cSlot != null && cSlot.IsHaveChar())
        {
            m_nState = 1;
            GameObject prefab = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
            prefab.GetComponent<CharacterManage>().Show(cSlot, false, (int)CharacterManage.MANAGE_MODE.EVOLUTION);
            prefab.GetComponent<CharacterManage>().m_cbHide = Show;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs only in state 0. A pick is any CurrentSlotId above -1; only slots holding a character
    /// lead anywhere.
    /// </summary>
    void ProcessModeChar()
    {
        if (m_nState == 0)
        {
            m_CharacterList.ProcessCharacterList();
            if (m_CharacterList.CurrentSlotId > -1)
            {
                m_currentCharSlot = GamePlay.data.CharList.CharFromSlot(m_CharacterList.CurrentSlotId);
                if (m_currentCharSlot != null && m_currentCharSlot.IsHaveChar())
                {
                    // Pending saves leave m_nState at 0; the pick is cleared so it is handled once,
                    // and the reply opens the page for m_currentCharSlot.
                    if (IsDataChange())
                    {
                        m_nToCharManageMode = 1;
                        if (!CallService.Use(this).IsLoading())
                        {
                            CallService.Use(this).ManageTeam(CBManageTeam, GamePlay.data.GetAllTeamSave());
                        }
                        m_CharacterList.CurrentSlotId = -1;
                    }
                    else
                    {
                        m_nState = 1;
                        ShowCharacterManage();
                    }

                }

            }
        }
    }

    CharacterSlot m_currentCharSlot;

    /// <summary>
    /// Deactivates this page, which also stops Update until Show runs from the manage page's
    /// m_cbHide.
    /// </summary>
    void ShowCharacterManage()
    {
        GameObject prefab = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
        prefab.GetComponent<CharacterManage>().Show(m_currentCharSlot, false, (int)CharacterManage.MANAGE_MODE.ALL);
        prefab.GetComponent<CharacterManage>().m_cbHide = Show;
        gameObject.SetActive(false);
    }

    float fLoadTime = 0.0f;

    CharacterSlot m_CharSlotLoad = null;

    /// <summary>
    /// Called when PrepareModel finishes. It hides only the two lists and keeps the page active,
    /// logs the time since the previous fLoadTime value and the time the instantiation took, then
    /// sets state 1.
    /// </summary>
    void ModelLoadDone()
    {
        float fLoadDone = Time.time - fLoadTime;

        m_CharacterList.gameObject.SetActive(false);
        m_TeamList.gameObject.SetActive(false);

        fLoadTime = Time.time;
        GameObject prefab = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
        prefab.GetComponent<CharacterManage>().Show(m_CharSlotLoad, false, (int)CharacterManage.MANAGE_MODE.ALL);
        prefab.GetComponent<CharacterManage>().m_cbHide = Show;
        SceneManage.SetDebug("Load Time : " + fLoadDone + " Instatiate Time : " + (Time.time - fLoadTime));
        m_nState = 1;
    }
    int m_nToCharManageMode = 0; // 0 : none, 1: char manage, 2 : character manage page FROM team list

    /// <summary>
    /// A pick joins the team and is cleared at once, so each pick is handled a single time.
    /// </summary>
    void ProcessModeTeam()
    {
        if (m_nState == 0)
        {
            m_CharacterList.ProcessCharacterList();
            if (m_CharacterList.CurrentSlotId > -1)
            {
                CharacterSlot cChar = GamePlay.data.CharList.CharFromSlot(m_CharacterList.CurrentSlotId);
                m_TeamList.AddCharToTeam(cChar);
                m_CharacterList.CurrentSlotId = -1;
                m_CharacterList.UpdateTeamSign();
            }
        }
    }

    /// <summary>
    /// The slot is read from the hero list's current slot. State 2 holds until ModelLoadDone sets
    /// it to 1.
    /// </summary>
    public void ShowCharManageFromTeamSelect(int nCharId)
    {
        m_CharSlotLoad = GamePlay.data.CharList.CharFromSlot(m_CharacterList.CurrentSlotId);
        if (m_CharSlotLoad != null && m_CharSlotLoad.IsHaveChar())
        {
            m_CharSlotLoad.PrepareModel(this, ModelLoadDone);
            m_nState = 2;
        }
    }


    /// <summary>
    /// State goes to 2 only for a slot with a character, blocking picks until
    /// Show.
    /// </summary>
    public void ShowCharManageFromTeamSelect(CharacterSlot cSlot)
    {
        m_CharSlotLoad = cSlot;

        if (m_CharSlotLoad != null)
        {
            if (m_CharSlotLoad != null && m_CharSlotLoad.IsHaveChar())
            {
                m_CharSlotLoad.PrepareModel(this, ModelLoadDone);
                m_nState = 2;
            }
        }
    }

    /// <summary>
    /// State 2 stops pick processing while the OUT animation plays.
    /// </summary>
    public void Hide()
    {
        m_fTime = 0.0f;
        m_nState = 2;
        m_anim.Play("OUT");
    }

    /// <summary>
    /// Does nothing before PrepareData has set the lists; otherwise it readies dragging and
    /// reapplies the mode.
    /// </summary>
    public void WindowsReady()
    {
        if (m_CharacterList != null)
        {
            m_CharacterList.m_Drag.DragReady();
            m_TeamList.SetMode(m_nMode);
        }
    }

    /// <summary>
    /// Called when the manage page closes. Unlike the other page, it always reloads the arcane
    /// data, clears the pick, rebuilds the list, and sets state 0 to resume processing.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);

        if (m_TeamList != null)
        {
            m_TeamList.gameObject.SetActive(true);
            m_TeamList.LoadTeamArcane(false);
        }

        if (m_CharacterList != null)
        {
            m_CharacterList.gameObject.SetActive(true);
            m_CharacterList.CurrentSlotId = -1;
            m_CharacterList.InitData(false);

        }

        m_nState = 0;
    }

    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// The team list's arena flag is set true by PrepareData, so after that only the deactivate
    /// path runs and the static snapshot survives. Either path then reports the change flag to
    /// m_acOnClose.
    /// </summary>
    public void DestroyWindow()
    {
        if (m_TeamList.m_bArena)
        {
            gameObject.SetActive(false);
            if (m_acOnClose != null)
            {
                m_acOnClose(m_bIsDataChange, m_nIdChange);
            }
        }
        else
        {
            Destroy(transform.root.gameObject);
            if (m_acOnClose != null)
            {
                m_acOnClose(m_bIsDataChange, m_nIdChange);

            }
        }
    }

    public void SetCharSelectCallBabk(System.Action<int> cb)
    {
        m_cbSelectChar = cb;
    }

    /// <summary>
    /// Clears the shared snapshot, unloads the model of the slot loaded last, then forces a garbage
    /// collection and blocks on pending finalizers.
    /// </summary>
    void OnDestroy()
    {
        OldSaveInfo.ClearOldSave();
        if (m_CharSlotLoad != null && m_CharSlotLoad.IsHaveChar())
        {
            m_CharSlotLoad.UnloadModel(false);
            m_CharSlotLoad = null;
        }
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }


}
