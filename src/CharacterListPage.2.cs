/*
 * Drives a hero-preparation screen with two modes: in mode 0 a chosen hero opens a CharacterManage
 * screen, and in mode 1 the chosen hero is added to the team list. PrepareData wires the child
 * lists and buttons and snapshots the team save. Update then polls the character list every frame
 * while m_nState is 0. Before leaving or opening CharacterManage, IsDataChange compares the live
 * team save with that snapshot; when they differ, ManageTeam is sent and CBManageTeam finishes the
 * pending action recorded in m_bExit or m_nToCharManageMode. Show, called through
 * CharacterManage's m_cbHide, returns control here and restarts polling.
 */
using System;
using LitJson;
using UnityEngine;

public partial class CharacterListPage : MonoBehaviour
{
    void Start()
    {
    }

    //------------------------------------------------------------------------
    public void PrepareData()
    {
        // Nothing is looked up or wired until asset bundles are ready, which is why WindowsReady
        // and Show check the lists for null.
        if (!ABLoader.IsReady())
            return;

        m_CharacterList = transform.Find("HeroList").GetComponent<PrepareHeroList>();
        m_TeamList = transform.Find("TeamList").GetComponent<PrepareTeamList>();

        m_Back = transform.Find("backButton").GetComponent<HudInput>();

        m_HeroesBtn = transform.Find("heroesButton").GetComponent<HudInput>();
        m_TeamBtn = transform.Find("teamButton").GetComponent<HudInput>();

        m_Back.SetMouseUpCallback(OnButtonClick);
        m_HeroesBtn.SetMouseUpCallback(OnButtonClick);
        m_TeamBtn.SetMouseUpCallback(OnButtonClick);

        m_anim = GetComponent<Animator>();
        m_fTime = 0;

        m_anim.Play("IN");

        m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();

        // The button painted white is the one for the current mode, so mode 0 (heroes) starts
        // selected, matching what the heroes click does.
        GameUtil.UpdateBtnSelected(m_HeroesBtn, Color.white);
        GameUtil.UpdateBtnSelected(m_TeamBtn, clSelected);

        // A visited friend's save is not prepared as the current slot, and the team button is
        // hidden further down, so team mode cannot be entered through its button.
        if ( !GamePlay.s_bVisitFriendMode )
        {
            GamePlay.data.Player.m_gameSave.PrepareCurrentCharSlot();
        }

        m_TeamList.OnRemoveCharFromTeam = m_CharacterList.UpdateTeamSign;
        m_CharacterList.InitData(true);

        // This snapshot is the baseline for IsDataChange; it is retaken only after a ManageTeam
        // reply with status "1".
        OldSaveInfo.m_strOldTeamSave = GamePlay.data.GetAllTeamSave();
        OldSaveInfo.m_nOldTeamId = GamePlay.data.CurrentTeamId;

        if (GamePlay.s_bVisitFriendMode)
        {
            m_TeamBtn.gameObject.SetActive(false);
        }

        m_TeamList.SetOnArcaneListShow(()=> { m_CharacterList.m_bShowArcaneList = true; });
        m_TeamList.SetOnArcaneListClose(()=> { m_CharacterList.m_bShowArcaneList = false; });
        m_TeamList.SetOnSelectCharacter(OnTeamListSelectCharacter);
    }

    //------------------------------------------------------------------------
    void OnTeamListSelectCharacter( CharacterSlot cSlot )
    {
        // With unsynced team edits, the chosen slot is parked in m_charSlotFromTeamInfo with
        // pending mode 2, and CBManageTeam opens the screen once the server accepts the save.
        if( IsDataChange() )
        {
            // 서버와 sync를 하지 않은 상태일때.
            m_charSlotFromTeamInfo = cSlot;
            m_nToCharManageMode = 2;   // TeamList에서 
            if (!CallService.Use(this).IsLoading())
            {
                CallService.Use(this).ManageTeam(this.CBManageTeam, GamePlay.data.GetAllTeamSave());
            }
        }
        else
        {
            ShowCharManageFromTeamSelect(cSlot);
        }
    }

    //------------------------------------------------------------------------
    void Update()
    {
        if (!ABLoader.IsReady())
            return;
        
        m_fTime += Time.deltaTime;
        // m_nMode picks the per-frame handler: 0 opens hero management on a selection, 1 adds the
        // selection to the team.
        if (m_nMode == 0)
            ProcessModeChar();
        else if( m_nMode == 1 )
            ProcessModeTeam();

        m_Back.GetComponent<HudInput>().ClearBtn();
    }

    void OnButtonClick(GameObject go)
    {
        if( go == m_HeroesBtn.gameObject )
        {            
            StorySystem.SendGameMessage("heroesButton");
            m_nMode = 0;
            m_TeamList.SetMode(m_nMode);
            GameUtil.UpdateBtnSelected(m_HeroesBtn, Color.white);
            GameUtil.UpdateBtnSelected(m_TeamBtn, clSelected);

            // 서버에 보낸다.
            if (IsDataChange())
            {
                // 서버 콜 하고
                if (!CallService.Use(this).IsLoading())
                {
                    // Neither m_bExit nor m_nToCharManageMode is set here, so a successful reply
                    // only refreshes the list and snapshot unless one of them was set earlier.
                    CallService.Use(this).ManageTeam(this.CBManageTeam, GamePlay.data.GetAllTeamSave());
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
            // In arena setup, leaving is refused while team 9 has no hero; the warning is shown
            // and nothing is sent to the server.
            if (m_bArena)
            {
                if (GamePlay.GetTeam(9).numHero == 0)
                {
                    GameUtil.ShowMessageBox(GameUtil.TEXT("arena_setteam_warning_header"), GameUtil.TEXT("arena_setteam_warning_desc"), null);
                    return;
                }
            }

            StorySystem.SendGameMessage("backButton");
            // 서버에 보낸다.
            if (!IsDataChange())
            {
                // Arena and normal teams both call Hide here, and backFromTeamList is sent right
                // away rather than after the OUT animation.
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
            else
            {
                // 서버 콜 하고
                if ( !CallService.Use(this).IsLoading())
                {
                    // m_bExit tells CBManageTeam to hide the screen once the save succeeds; if a
                    // request is already loading, this click does nothing.
                    m_bExit = true;
                    CallService.Use(this).ManageTeam(this.CBManageTeam, GamePlay.data.GetAllTeamSave());
                }
            }
        }
    }

    /// <summary>
    /// Compares serialized JSON text, so key order counts as well as values. Example: snapshot team
    /// id 3 and live id 4 is a change even when both saves serialize identically. m_bIsDataChange
    /// is only ever set to true, so once any check sees a change it stays set and DestroyWindow
    /// reports it to m_acOnClose.
    /// </summary>
    bool IsDataChange()
    {
        JsonData lastTeamSave = GamePlay.data.GetAllTeamSave();
        String lastTS = OldSaveInfo.m_strOldTeamSave.ToJson();
        if (!lastTS.Equals(lastTeamSave.ToJson()) ||
            GamePlay.data.CurrentTeamId != OldSaveInfo.m_nOldTeamId)
        {
            m_bIsDataChange = true;
            return true;
        }
        else
        {
            return false;
        }

    }

    //------------------------------------------------------------------------
    void CBManageTeam( bool access, string result )
    {
        print("Callback CBManageTeam");
        // access false means the call itself failed; status "1" in the reply means the save was
        // accepted.
        if (access) {
            JsonReader jsonReader = new JsonReader(result);
            JsonData schema = JsonMapper.ToObject(jsonReader);
            if (schema["status"].ToString() == "1")
            {
                JsonData save = schema["data"];
                // The server's data replaces the local save and the list is rebuilt. The snapshot
                // is then retaken, so IsDataChange reports no change until the next edit.
                GamePlay.data.UpdateGameSave(save);
                m_CharacterList.InitData(false);

                OldSaveInfo.m_strOldTeamSave = GamePlay.data.GetAllTeamSave();
                OldSaveInfo.m_nOldTeamId = GamePlay.data.CurrentTeamId;

                // Pending actions are checked in order: exit first, then a manage screen requested
                // from the hero list (1), then one requested from the team list (2).
                if( m_bExit )
                {
                    if( !m_TeamList.m_bArena )
                    {
                        Hide();
                    }
                    else
                    {
                        Hide();
                    }

                    StorySystem.SendGameMessage("backFromTeamList");
                }
                else if( m_nToCharManageMode == 1 )
                {
                    m_nState = 1;
                    m_nToCharManageMode = 0;
                    ShowCharacterManage();
                }
                else if (m_nToCharManageMode == 2)
                {
                    m_nToCharManageMode = 0;
                    ShowCharManageFromTeamSelect( m_charSlotFromTeamInfo );
                }
            }
            else if (m_nToCharManageMode == 1)
            {
                // Clearing the selection stops ProcessModeChar from sending the request again on
                // the next frame, because the slot would otherwise still count as selected.
                m_nToCharManageMode = 0;
                m_CharacterList.CurrentSlotId = -1;
            }
        } else {
            if (m_nToCharManageMode == 1)
            {
                m_nToCharManageMode = 0;
                m_CharacterList.CurrentSlotId = -1;
            }
            GameUtil.ShowMessageBox(
                GameUtil.TEXT("ERROR"),
                GameUtil.TEXT("alert_access_server_fail"),
                null
                );
        }
    }

    /// <summary>
    /// Opens CharacterManage directly for the hero with the given id, passing 1 as Show's third
    /// argument. Unsynced team edits are not sent first. If the id finds no slot or the slot holds
    /// no hero, only CurrentSlotId changes.
    /// </summary>
    public void ByPassToFusion(string strCharId)
    {
        CharacterSlot cs = GamePlay.data.CharList.CharSlotFromCharID(strCharId);
        m_CharacterList.CurrentSlotId = GamePlay.data.CharList.SlotIDFromCharSlot(cs);

        if (cs != null && cs.IsHaveChar() == true)
        {
            m_nState = 1;

            GameObject prefebCM = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
            prefebCM.GetComponent<CharacterManage>().Show(cs, false, 1);
            prefebCM.GetComponent<CharacterManage>().m_cbHide = this.Show;

            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same as ByPassToFusion except that 2 is passed as CharacterManage.Show's third argument.
    /// </summary>
    public void ByPassToEvolution(string strCharId)
    {
        CharacterSlot cs = GamePlay.data.CharList.CharSlotFromCharID(strCharId);
        m_CharacterList.CurrentSlotId = GamePlay.data.CharList.SlotIDFromCharSlot(cs);

        if (cs != null && cs.IsHaveChar() == true)
        {
            m_nState = 1;

            GameObject prefebCM = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
            prefebCM.GetComponent<CharacterManage>().Show(cs, false, 2);
            prefebCM.GetComponent<CharacterManage>().m_cbHide = this.Show;

            this.gameObject.SetActive(false);
        }
    }


    void ProcessModeChar()
    {
        if (m_nState == 0)
        {
            m_CharacterList.ProcessCharacterList();

            // CurrentSlotId stays above -1 across frames until it is cleared, so while a sync is
            // loading this branch runs again every frame; the IsLoading check keeps it to one
            // request.
            if (m_CharacterList.CurrentSlotId > -1)
            {
                m_currentCharSlot = GamePlay.data.CharList.CharFromSlot(m_CharacterList.CurrentSlotId);
                if (m_currentCharSlot != null && m_currentCharSlot.IsHaveChar())
                {
                    if ( IsDataChange())
                    {
                        m_nToCharManageMode = 1;    // 캐릭터 매니지에서 
                        if (!CallService.Use(this).IsLoading())
                        {
                            CallService.Use(this).ManageTeam(this.CBManageTeam, GamePlay.data.GetAllTeamSave());
                        }
                    }
                    else
                    {
                        // State 1 stops polling while CharacterManage is up; Show sets it back to
                        // 0.
                        m_nState = 1;
                        ShowCharacterManage();
                    }
                }
            }

        }
    }
    /// <summary>
    /// Uses m_currentCharSlot set by ProcessModeChar. This page is deactivated here and comes back
    /// when the manage screen calls m_cbHide.
    /// </summary>
    void ShowCharacterManage()
    {

        GameObject prefebCM = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
        prefebCM.GetComponent<CharacterManage>().Show(m_currentCharSlot, false);
        prefebCM.GetComponent<CharacterManage>().m_cbHide = this.Show;

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs as PrepareModel's completion callback. Unlike ShowCharacterManage, it hides the two
    /// lists instead of this object. It reports two timings: time since fLoadTime, then the
    /// instantiate time measured after fLoadTime is reset.
    /// </summary>
    void ModelLoadDone()
    {
        float fLoadingTime = Time.time - fLoadTime;
        m_CharacterList.gameObject.SetActive(false);
        m_TeamList.gameObject.SetActive(false);

        fLoadTime = Time.time;
        GameObject prefebCM = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
        prefebCM.GetComponent<CharacterManage>().Show(m_CharSlotLoad, false);
        prefebCM.GetComponent<CharacterManage>().m_cbHide = this.Show;

        SceneManage.SetDebug("Load Time : " + fLoadingTime + " Instatiate Time : " + (Time.time - fLoadTime));
        m_nState = 1;
    }

    //------------------------------------------------------------------------
    void ProcessModeTeam()
    {
        if (m_nState == 0)
        {
            m_CharacterList.ProcessCharacterList();

            if (m_CharacterList.CurrentSlotId > -1)
            {
                // Each selection is handled once: the slot is added, the selection is cleared to
                // -1, and the team markers on the hero list are refreshed.
                CharacterSlot charSlot = GamePlay.data.CharList.CharFromSlot(m_CharacterList.CurrentSlotId);
                m_TeamList.AddCharToTeam(charSlot);
                m_CharacterList.CurrentSlotId = -1;
                m_CharacterList.UpdateTeamSign();
            }
        }
    }


    /// <summary>
    /// Loads the model for the slot currently selected in the hero list; ModelLoadDone shows
    /// CharacterManage when loading finishes.
    /// </summary>
    public void ShowCharManageFromTeamSelect(int nCharId)
    {
        m_CharSlotLoad = GamePlay.data.CharList.CharFromSlot(m_CharacterList.CurrentSlotId);
        if (m_CharSlotLoad != null && m_CharSlotLoad.IsHaveChar())
        {
            m_CharSlotLoad.PrepareModel(this, this.ModelLoadDone);
            m_nState = 2;
            return;
        }

    }
    /// <summary>
    /// Works like the overload above but takes a slot passed in, such as one from the team list.
    /// For a null slot or one without a hero, only m_CharSlotLoad changes.
    /// </summary>
    public void ShowCharManageFromTeamSelect(CharacterSlot cSlot)
    {
        m_CharSlotLoad = cSlot;
        if (m_CharSlotLoad != null )
        {
            if (m_CharSlotLoad != null && m_CharSlotLoad.IsHaveChar())
            {
                m_CharSlotLoad.PrepareModel(this, this.ModelLoadDone);

                // State 2 stops per-frame selection processing while the model loads. The screen
                // then stays idle until Show resets the state to 0.
                m_nState = 2;
            }

            return;
        }

    }

    /// <summary>
    /// State 2 stops per-frame selection while the OUT animation plays, and m_fTime restarts from
    /// zero.
    /// </summary>
    public void Hide()
    {
        m_fTime = 0;
        m_nState = 2;
        m_anim.Play("OUT");
    }

    /// <summary>
    /// The null check covers a call before PrepareData has found the lists; otherwise dragging is
    /// enabled and the team list is put into the current mode.
    /// </summary>
    public void WindowsReady()
    {
        if (m_CharacterList != null)
        {
            m_CharacterList.m_Drag.DragReady();
            m_TeamList.SetMode(m_nMode);
        }
    }

    //------------------------------------------------------------------------
    public void Show()
    {
        this.gameObject.SetActive(true);
        if (m_TeamList != null)
        {
            m_TeamList.gameObject.SetActive(true);
            // An arena team's arcane data is reloaded each time the screen comes back.
            if (m_bArena)
            {
                m_TeamList.LoadTeamArcane(false);
            }
        }
        if (m_CharacterList != null)
        {
            m_CharacterList.gameObject.SetActive(true);
            // Any selection left from before CharacterManage opened is cleared, so the same hero
            // does not reopen the manage screen on the first polled frame.
            m_CharacterList.CurrentSlotId = -1;
            m_CharacterList.InitData(false);
        }
        m_nState = 0;
    }
    public bool IsShow() { return this.gameObject.activeSelf; }

    /// <summary>
    /// An arena screen is only deactivated, so it can be shown again; otherwise the whole root
    /// object is destroyed. Either way m_acOnClose receives whether any change was seen, plus
    /// m_nIdChange.
    /// </summary>
    public void DestroyWindow()
    {
        if (m_TeamList.m_bArena)
        {
            this.gameObject.SetActive(false);
            if (m_acOnClose != null)
                m_acOnClose(m_bIsDataChange, m_nIdChange);
        }
        else
        {
            Destroy(transform.root.gameObject);
            if (m_acOnClose != null)
                m_acOnClose(m_bIsDataChange, m_nIdChange);
        }
    }

    public void SetCharSelectCallBabk(Action<int> cb)
    {
        this.m_cbSelectChar = cb;

    }

    //------------------------------------------------------------------------
    void OnDestroy()
    {
        // The shared snapshot is cleared, and any hero model loaded for the manage screen is
        // unloaded before a forced collection.
        OldSaveInfo.ClearOldSave();
        if (m_CharSlotLoad != null && m_CharSlotLoad.IsHaveChar())
        {
            m_CharSlotLoad.UnloadModel(false);
            m_CharSlotLoad = null;
        }

        GC.Collect();
        GC.WaitForPendingFinalizers();

    }

    /// <summary>
    /// These two have the same effect as the arcane-list callbacks registered in PrepareData.
    /// </summary>
    void ShowArcaneList()
    {
        m_CharacterList.m_bShowArcaneList = true;
    }
    void CloseArcaneList()
    {
        m_CharacterList.m_bShowArcaneList = false;
    }
}
