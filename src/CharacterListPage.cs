/*
 * Runs a team-preparation page with a hero list and a team list, switching between a hero mode
 * where a pick opens the character manage page and a team mode where a pick joins the team.
 * PrepareData wires the child lists and the three buttons and stores a snapshot of the team save
 * in the static OldSaveInfo. IsDataChange compares the live save against that snapshot. When a
 * change exists before leaving or opening another page, ManageTeam sends the save, and
 * CBManageTeam retakes the snapshot and then carries out the action left in m_bExit or
 * m_nToCharManageMode. Show resets m_nState to 0 when the manage page closes, which lets Update
 * process picks again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CharacterListPage : MonoBehaviour
{
    private PrepareHeroList m_CharacterList = null;
    private PrepareTeamList m_TeamList = null;
    private Vector3 m_vOldMouse;
    private Animator m_anim;
    /// <summary>
    /// Page state: 0 lets Update process list picks, 1 means a manage page is open, 2 means a model
    /// is loading or the page is hiding. Only 0 is tested, and only Show returns it to 0.
    /// </summary>
    private int m_nState = 0;
    /// <summary>
    /// Counts seconds, added in Update and reset to zero by Hide.
    /// </summary>
    private float m_fTime;
    /// <summary>
    /// When set, Back is refused while team 9 has no heroes, and Show reloads the team list's
    /// arcane data.
    /// </summary>
    public bool m_bArena = false;

    private HudInput m_Back;
    private HudInput m_HeroesBtn;
    private HudInput m_TeamBtn;

    public int m_nMode = 0; // 0 = hero, 1 = team

    private Camera m_uiCam;

    private System.Action<int> m_cbSelectChar = null;

    private bool m_bExit = false;
    /// <summary>
    /// Grey tint for the tab button that is not selected; the selected tab gets white.
    /// </summary>
    private Color clSelected = new Color(0.6f, 0.6f, 0.6f);

    /// <summary>
    /// Called by DestroyWindow with the latched change flag and m_nIdChange.
    /// </summary>
    internal System.Action<bool, int[]> m_acOnClose;



    // Use this for initialization
    void Start()
    {

    }


    /// <summary>
    /// If the asset loader is not ready, nothing is wired; Update also needs m_Back, so this must
    /// have run with the loader ready before Update passes its own ready check.
    /// </summary>
    public void PrepareData()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }

        // Children are looked up by name; a missing child makes Find return null and the
        // GetComponent call throw.
        m_CharacterList = transform.Find("HeroList").GetComponent<PrepareHeroList>();
        m_TeamList = transform.Find("TeamList").GetComponent<PrepareTeamList>();
        m_Back = transform.Find("backButton").GetComponent<HudInput>();
        m_HeroesBtn = transform.Find("heroesButton").GetComponent<HudInput>();
        m_TeamBtn = transform.Find("teamButton").GetComponent<HudInput>();
        m_Back.SetMouseUpCallback(OnButtonClick);
        m_HeroesBtn.SetMouseUpCallback(OnButtonClick);
        m_TeamBtn.SetMouseUpCallback(OnButtonClick);
        m_anim = GetComponent<Animator>();
        m_fTime = 0.0f;
        m_anim.Play("IN");

        m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();

        // Starts with the Heroes tab white and the Team tab grey, matching the default m_nMode of
        // 0.
        GameUtil.UpdateBtnSelected(m_HeroesBtn, Color.white);
        GameUtil.UpdateBtnSelected(m_TeamBtn, clSelected);

        if (GamePlay.s_bVisitFriendMode == false)
        {
            // The current character slot is prepared only for the player's own data, not while
            // visiting a friend.
            GamePlay.data.Player.m_gameSave.PrepareCurrentCharSlot();
        }

        // When the team list drops a character, the hero list refreshes its team marks.
        m_TeamList.OnRemoveCharFromTeam = m_CharacterList.UpdateTeamSign;


        m_CharacterList.InitData(true);
        // history
        OldSaveInfo.m_strOldTeamSave = GamePlay.data.GetAllTeamSave();
        OldSaveInfo.m_nOldTeamId = GamePlay.data.CurrentTeamId;


        if (GamePlay.s_bVisitFriendMode == true)
        {
            m_TeamBtn.gameObject.SetActive(false);
        }

        // The hero list's m_bShowArcaneList follows the team list's arcane panel, true while it is
        // open and false once it closes.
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
    /// With unsaved edits, the slot and mode 2 are stored and a save is sent, and CBManageTeam
    /// opens the page after status "1". If a request is already loading, none is sent, but the
    /// stored mode still applies when that earlier reply arrives.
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

        // The mode decides what a pick in the hero list does: open the manage page in mode 0, or
        // join the team in mode 1.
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

    /// <summary>
    /// Shared by all three buttons; the sender's GameObject tells them apart.
    /// </summary>
    void OnButtonClick(GameObject go)
    {
        if (go == m_HeroesBtn.gameObject)
        {
            StorySystem.SendGameMessage("heroesButton");

            m_nMode = 0;
            m_TeamList.SetMode(m_nMode);
            GameUtil.UpdateBtnSelected(m_HeroesBtn, Color.white);
            GameUtil.UpdateBtnSelected(m_TeamBtn, clSelected);

            // Going back to hero mode sends any unsaved team edits; with m_bExit false and no page
            // pending, the reply only rebuilds the list and the snapshot.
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

            GameUtil.UpdateBtnSelected(m_TeamBtn, Color.white);
            GameUtil.UpdateBtnSelected(m_HeroesBtn, clSelected);

            m_nMode = 1;
            m_TeamList.SetMode(m_nMode);
        }
        else if (go == m_Back.gameObject)
        {
            // Only in arena use: leaving with an empty team 9 shows a warning and returns before
            // any message or save.
            if (m_bArena && GamePlay.GetTeam(9).numHero == 0)
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("arena_setteam_warning_header"), GameUtil.TEXT("arena_setteam_warning_desc"), null, "UI_12");
                return;
            }

            StorySystem.SendGameMessage("backButton");

            // Without changes the page hides at once. Otherwise m_bExit is set and the save is
            // sent, and CBManageTeam hides the page after status "1". While a request is loading,
            // the click does nothing.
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
    /// Compares the JSON text of the live team save with the snapshot's text, and the current team
    /// id with the stored one. For example, identical JSON but team id 2 against a stored 1 returns
    /// true. The snapshot must have been set by PrepareData and not yet cleared by OnDestroy.
    /// m_bIsDataChange is only ever set here, so it records whether any check found a change.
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
    /// Server reply for ManageTeam. Only status "1" updates the save and takes the new snapshot,
    /// and that must happen before the follow-up actions, or they would see changes again. A
    /// non-"1" status clears the pending exit and page request.
    /// </summary>
    void CBManageTeam(bool access, string result)
    {
        print("Callback CBManageTeam");
        if (access == true)
        {
            JsonReader jReader = new JsonReader(result);
            JsonData serverRes = JsonMapper.ToObject(jReader);

            // The status is compared as text, so only a value that prints as "1" counts as
            // success.
            if (serverRes["status"].ToString() == "1")
            {
                JsonData dataData = serverRes["data"];
                GamePlay.data.UpdateGameSave(dataData, true);
                // The list is rebuilt from the updated save before the snapshot is retaken, and
                // the pending actions run only after both.
                m_CharacterList.InitData(false);

                OldSaveInfo.m_strOldTeamSave = GamePlay.data.GetAllTeamSave();
                OldSaveInfo.m_nOldTeamId = GamePlay.data.CurrentTeamId;
                // A pending exit takes precedence over a pending manage page.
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
            // On a failed connection only the error box appears; m_bExit and m_nToCharManageMode
            // keep their values for the next reply.
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    CharacterSlot m_charSlotFromTeamInfo = null;

    /// <summary>
    /// Opens the manage page straight in FUSION mode for a character id, with no unsaved-change
    /// check. The list's current slot is set first, and m_cbHide = Show brings this page back when
    /// the manage page closes.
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
    /// Same path as ByPassToFusion, but it opens the manage page in EVOLUTION mode.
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
    /// A pick is any CurrentSlotId above -1 after ProcessCharacterList. In the direct branch the
    /// pick is not cleared here; Show resets it to -1 when the page returns.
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
                    // m_nState stays 0 while the save is pending; the pick is cleared so it is
                    // handled once, and the reply opens the page for m_currentCharSlot.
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
    /// Deactivating this page also stops Update until the manage page's m_cbHide calls Show.
    /// </summary>
    void ShowCharacterManage()
    {
        GameObject prefab = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
        prefab.GetComponent<CharacterManage>().Show(m_currentCharSlot, false, (int)CharacterManage.MANAGE_MODE.ALL);
        prefab.GetComponent<CharacterManage>().m_cbHide = Show;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Time mark for the debug timings in ModelLoadDone; it is 0 until the first ModelLoadDone.
    /// </summary>
    float fLoadTime = 0.0f;

    CharacterSlot m_CharSlotLoad = null;

    /// <summary>
    /// Runs when PrepareModel finishes. Unlike ShowCharacterManage, it keeps the page active and
    /// hides only the two lists, which Show re-enables. The first logged figure runs from the
    /// previous fLoadTime value: for example, 2.5 if it was 10.0 and the time is now 12.5. The
    /// second figure is how long the instantiation took.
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
    /// Each pick is added to the team and cleared at once so it is handled only once, and the team
    /// marks are then refreshed.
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
    /// The slot comes from the hero list's CurrentSlotId. Model preparation starts and m_nState
    /// stays 2 until ModelLoadDone sets it to 1.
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
    /// m_nState becomes 2 only for a slot with a character, which stops list processing until Show
    /// resets it.
    /// </summary>
    public void ShowCharManageFromTeamSelect(CharacterSlot cSlot)
    {
        // Once the model is ready, ModelLoadDone opens the manage page for this slot.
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
    /// State 2 stops list processing while the OUT animation plays.
    /// </summary>
    public void Hide()
    {
        m_fTime = 0.0f;
        m_nState = 2;
        m_anim.Play("OUT");
    }

    /// <summary>
    /// Acts only after PrepareData has found the lists. It readies dragging and reapplies the
    /// current mode to the team list.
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
    /// Used as the manage page's m_cbHide. It reactivates the page and both lists, clears the pick,
    /// rebuilds the hero list, and sets state 0 so picks are processed again.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);

        if (m_TeamList != null)
        {
            m_TeamList.gameObject.SetActive(true);

            if (m_bArena)
            {
                m_TeamList.LoadTeamArcane(false);
            }
        }

        if (m_CharacterList != null)
        {
            m_CharacterList.gameObject.SetActive(true);
            m_CharacterList.CurrentSlotId = -1;
            m_CharacterList.InitData(false);

        }

        m_nState = 0;
    }

    /// <summary>
    /// Reports only this object's own active flag.
    /// </summary>
    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// In arena use the page is only deactivated, so it can be shown again and the static snapshot
    /// is kept. Otherwise the whole root hierarchy is destroyed; Unity defers destruction to the
    /// end of the frame, so the close callback still runs first.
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
    /// Clears the shared static snapshot, so the next page must run PrepareData before
    /// IsDataChange. It unloads the last loaded slot's model and then forces a collection, which
    /// blocks until pending finalizers finish.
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
