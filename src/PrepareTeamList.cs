/*
 * Shows one team's four character plates, its name, battle power and arcane card, and lets the
 * player page between teams and act on the plates. Start waits for asset bundles, caches the
 * plates, arrows and arcane button, then UpdateList fills everything from TeamUse, which is team 9
 * in arena and the current team otherwise. Update polls the plates: in mode 0 a tapped plate's
 * character goes to the select callback, and in mode 1 it is removed from the team. Arrow clicks
 * move GamePlay.data.CurrentTeamId within 0..4 and refresh the list. The arcane button opens a
 * list whose close handler plays effects and refills the arcane frame.
 */
using UnityEngine;
using System.Collections;
using System;

public class PrepareTeamList : MonoBehaviour {

    /// <summary>
    /// The four plate inputs for slot1..slot4. This stays null until Start has fully run, and
    /// Update uses that null to know it must call Start again.
    /// </summary>
    HudInput[] m_gPlate;
    ArrayList m_Icon;
    GameObject m_DragedObject;
    int m_nSlotSelected = -1;
    /// <summary>
    /// Stays -1 until SetMode is called. Update selects with mode 0, removes with mode 1 and does
    /// nothing with mode 2.
    /// </summary>
    int m_nMode = -1;
    /// <summary>
    /// Start sets this to 0, and Update only reads plate taps while it is 0.
    /// </summary>
    int m_nState = -1;
    Vector3 m_vOldMouse;

    Camera m_uiCam;

    TeamSlot m_TeamSlot;

    /// <summary>
    /// World positions of the plates, captured once in Start.
    /// </summary>
    Vector3[] m_vPosSlot;

    /// <summary>
    /// Taken in the Start loop, so it ends up as slot4's sprite. UpdateList puts it back on any
    /// plate whose slot is empty.
    /// </summary>
    Sprite originSprite;

    /// <summary>
    /// Raised after a tap in mode 1 has removed a character from the team.
    /// </summary>
    public Action OnRemoveCharFromTeam;

    /// <summary>
    /// In arena the team is always slot 9, arrows are hidden, the start mode is 1, the arcane list
    /// moves to z = -15 and its set effect goes to layer UI_4.
    /// </summary>
    public bool m_bArena = false;
    /// <summary>
    /// In prepare-battle the arrows are greyed out rather than hidden, and SetMode(0) leaves the
    /// plates enabled.
    /// </summary>
    public bool m_bPrepareBattleMode = false;

    // Use this for initialization
    void Start () {	

        // Start does nothing until asset bundles are ready. If it returns here, m_gPlate stays
        // null, and Update calls Start again once they are, before touching the plates.
        if (!ABLoader.IsReady())
        {
            return;
        }

        m_Icon = new ArrayList();
        m_gPlate = new HudInput[4];

        m_vPosSlot = new Vector3[4];
        for (int i=0;i<4;++i)
        {
            // Plate index i maps to child slot(i+1), so index 0 is slot1.
            m_gPlate[i] = transform.Find("SlotGroup/slot" + (i + 1)).GetComponent<HudInput>();
            m_vPosSlot[i] = m_gPlate[i].transform.position;
            originSprite = m_gPlate[i].GetComponent<SpriteRenderer>().sprite;
        }
    
        m_btBack = transform.Find("SlotGroup/backArrow").GetComponent<HudInput>();
        m_btNext = transform.Find("SlotGroup/nextArrow").GetComponent<HudInput>();


        m_btArcaneGOBJ = transform.Find("bt_arcane").gameObject;
        m_btArcane = transform.Find("bt_arcane").GetComponent<HudInput>();
        m_ArcaneUsed = transform.Find("bt_arcane").GetComponent<ArcaneListItem>();

        // Callbacks are only registered on arrows and the arcane button that have a HudInput.
        if (m_btBack!=null)
            m_btBack.SetMouseUpCallback(CBClick);
        if(m_btNext!=null)
            m_btNext.SetMouseUpCallback(CBClick);

        if (m_btArcane != null)
            m_btArcane.SetMouseUpCallback(CBClick);

        // Passing false makes LoadTeamArcane start the arcane bundle load and fill the frame when
        // it finishes, so no enable or disable effect plays when the screen opens.
        UpdateList(false);

        m_nState = 0;

        // SetMode runs after the plates exist, so in mode 0 its plate-disabling loop has plates to
        // act on.
        if (m_bArena)
        {
            SetMode(1);
        }
        else
        {
            SetMode(0);
        }

        if (m_btNext != null || m_btBack != null)
        {
            if (m_bPrepareBattleMode)
            {
                UpdateArrowPrepareBattle();
            }
            else
            { 
                UpdateArrow();
            }
        }
    }

    /// <summary>
    /// One mouse-up handler serves both arrows and the arcane button, told apart by GameObject
    /// name. The team id stays within 0..4: pressing next at 4 or back at 0 changes nothing. The
    /// arrows are refreshed after any click.
    /// </summary>
    void CBClick(GameObject go)
    {
        if (go.name.Equals("nextArrow") && GamePlay.data.CurrentTeamId < 4)
        {
            GamePlay.data.CurrentTeamId += 1;

            UpdateList();
        }

        if (go.name.Equals("backArrow") && GamePlay.data.CurrentTeamId > 0)
        {
            GamePlay.data.CurrentTeamId -= 1;

            UpdateList();
        }

        if (go.name.Equals("bt_arcane"))
        {
            ShowArcaneList();
        }

        if (m_bPrepareBattleMode)
        {
            UpdateArrowPrepareBattle();
        }
        else
        {
            UpdateArrow();
        }
    }
    /// <summary>
    /// Owner callbacks, set through the SetOn... methods below and invoked only when non-null.
    /// </summary>
    Action m_acArcaneShow;
    Action m_acArcaneClose;
    Action<CharacterSlot> m_acOnSeletChar;

    HudInput m_btBack;
    HudInput m_btNext;
    HudInput m_btArcane;

    ArcaneListItem m_ArcaneUsed;

    /// <summary>
    /// The most recently opened arcane list; each click creates a new one.
    /// </summary>
    ArcaneListBox m_arcaneList;
    GameObject m_btArcaneGOBJ;

    /// <summary>
    /// Looked up on the first UpdateList call, and a null m_textName is what triggers that lookup.
    /// m_textAdven shows the team arcane's title.
    /// </summary>
    TypogenicText m_textName;
    TypogenicText m_textAdven;

    internal void SetOnArcaneListShow(Action acArcaneShow)
    {
        m_acArcaneShow = acArcaneShow;
    }
    internal void SetOnArcaneListClose(Action acArcaneClose)
    {
        m_acArcaneClose = acArcaneClose;
    }
    internal void SetOnSelectCharacter(Action<CharacterSlot> acOnSeletChar)
    {
        m_acOnSeletChar = acOnSeletChar;
    }

    /// <summary>
    /// Loads a fresh list prefab from Resources on every click, with OnArcaneListClose as its close
    /// callback, then tells the owner the list is showing.
    /// </summary>
    void ShowArcaneList()
    {
        GameObject gobjList = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_list"));
        m_arcaneList = gobjList.GetComponent<ArcaneListBox>();
        m_arcaneList.SetOnCloseCallBack(OnArcaneListClose);

        m_arcaneList.m_bArena = m_bArena;

        if(m_bArena)
        {
            var pos = m_arcaneList.transform.position;
            pos.z = -15;
            m_arcaneList.transform.position = pos;
        }

        if (m_acArcaneShow != null)
        {
            m_acArcaneShow();
        }
    }

    /// <summary>
    /// Re-reads the team's arcane once the list closes. If it differs from the one in the frame, or
    /// the frame was empty, the frame is cleared and a set effect plays. Only when that effect's
    /// m_onDone fires are the wear and enable or disable effects attached, the frame refilled and
    /// the owner's close callback raised. The same arcane refills the frame at once, and no arcane
    /// clears the frame and title.
    /// </summary>
    void OnArcaneListClose()
    {
        ArcaneCardData arcaneData = TeamUse().GetArcaneUse();
        if (arcaneData != null)
        {
            bool bCanUse = arcaneData.IsTeamCanUse(TeamUse());
            bool bUnlocked = arcaneData.IsPlayerUnlocked();

            // Stays true when the frame holds nothing or a different Arcane_ID, so true means the
            // chosen arcane is new.
            bool bSameArcaneDiff = true;

            if (m_ArcaneUsed.ArcaneUse != null)
            {
                if (m_ArcaneUsed.ArcaneUse.Arcane_ID == arcaneData.Arcane_ID)
                {
                    bSameArcaneDiff = false;
                }
            }

            if (bSameArcaneDiff)
            {
                m_ArcaneUsed.SetData(null, false, false,false);
                m_ArcaneUsed.HideFrame();
                m_textAdven.Text = string.Empty;

                GameObject gobj = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_seteffect"));
                if (m_bArena)
                {
                    // In arena the effect is moved to layer UI_4 so it draws with the arena UI.
                    GameUtil.ChangeLayers(LayerMask.NameToLayer("UI_4"), gobj);
                }
                gobj.GetComponent<ArcaneSetEffect>().SetArcaneData(arcaneData, bCanUse, bUnlocked);
                gobj.GetComponent<ArcaneSetEffect>().m_onDone = () =>
                  {
                      GameObject endL = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_wear"));
                      endL.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                      endL.transform.localPosition = Vector3.zero;
                      SceneManage.PlaySound("logoImpact");
                   
                      // The enable effect and sound need both team eligibility and the player's
                      // unlock. Failing either gives the disable effect.
                      if (bCanUse && bUnlocked == true)
                      {
                          SceneManage.PlaySound("arcane_Enable");

                          GameObject gobjEnable = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_enable"));
                          gobjEnable.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                          gobjEnable.transform.localPosition = Vector3.zero;
                      }
                      else
                      {
                          GameObject gobjDisable = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_disable"));
                          gobjDisable.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                          gobjDisable.transform.localPosition = Vector3.zero;
                          SceneManage.PlaySound("arcane_Disable");
                      }



                      m_ArcaneUsed.SetData(arcaneData, bCanUse, bUnlocked,false);

                      m_ArcaneUsed.ShowFrame();
                      m_textAdven.Text = arcaneData.Title;

                      if (m_acArcaneClose != null)
                      {
                          m_acArcaneClose();
                      }
                  };
            }
            else
            {


                if (bCanUse && bUnlocked == true)
                {
                    GameObject gobjEnable = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_enable"));
                    gobjEnable.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                    gobjEnable.transform.localPosition = Vector3.zero;
                    SceneManage.PlaySound("arcane_Enable");
                }
                else
                {
                    GameObject gobjDisable = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_disable"));
                    gobjDisable.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                    gobjDisable.transform.localPosition = Vector3.zero;
                    SceneManage.PlaySound("arcane_Disable");
                }


                m_ArcaneUsed.SetData(arcaneData, bCanUse, bUnlocked, false);
                m_ArcaneUsed.ShowFrame();
                m_textAdven.Text = arcaneData.Title;
                if (m_acArcaneClose != null)
                {
                    m_acArcaneClose();
                }
            }
        }
        else
        {
            m_textAdven.Text = string.Empty;
            m_ArcaneUsed.SetData(null, false, false,false);
            if (m_acArcaneClose != null)
            {
                m_acArcaneClose();
            }
        }
    }

    /// <summary>
    /// Keeps both arrows visible but toggles m_bEnable and the tint. At team 4 next is disabled, at
    /// 0 back is disabled, and between them both are enabled.
    /// </summary>
    void UpdateArrowPrepareBattle()
    {
        if (GamePlay.data.CurrentTeamId >= 4)
        {
            m_btNext.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btNext, GameUtil.colorDisable);

            m_btBack.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btBack, Color.white);
        }
        else if (GamePlay.data.CurrentTeamId <= 0)
        {
            m_btBack.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btBack, GameUtil.colorDisable);

            m_btNext.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btNext, Color.white);
        }
        else
        {
            m_btNext.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btNext, Color.white);

            m_btBack.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btBack, Color.white);
        }
    }

    /// <summary>
    /// Hides both arrows in arena or friend-visit mode. Otherwise next is hidden at team 4 and back
    /// at team 0, for example team 2 shows both.
    /// </summary>
    void UpdateArrow()
    {
        if (m_bArena || GamePlay.s_bVisitFriendMode)
        {
            m_btNext.gameObject.SetActive(false);
            m_btBack.gameObject.SetActive(false);
            return;
        }

        if (GamePlay.data.CurrentTeamId >= 4)
        {
            m_btNext.gameObject.SetActive(false);

            m_btBack.gameObject.SetActive(true);
        }
        else if (GamePlay.data.CurrentTeamId <= 0)
        {
            m_btNext.gameObject.SetActive(true);

            m_btBack.gameObject.SetActive(false);
        }
        else
        {
            m_btNext.gameObject.SetActive(true);

            m_btBack.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// In arena this ignores CurrentTeamId and always uses team 9.
    /// </summary>
    TeamSlot TeamUse()
    {
        TeamSlot tSlot = null;

        if (m_bArena)
        {
            tSlot = GamePlay.GetTeam(9);
        
        }
        else
        {
            tSlot = GamePlay.GetCurrentTeam();
        }
        return tSlot;
    }

    /// <summary>
    /// Refreshes the name, arcane, plates and battle power for TeamUse. The slot loop indexes
    /// m_gPlate, which has four entries, so NUMCHARTER_IN_TEAM must not exceed 4.
    /// </summary>
    public void UpdateList(bool bArcaneCheck = true)
    {
        TeamSlot tSlot = TeamUse();
        if (m_textName == null)
        {
            m_textName = transform.Find("TeamPreset").GetComponent<TypogenicText>();
            m_textAdven = transform.Find("teamAdvt").GetComponent<TypogenicText>();
            m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();
        }
        // A null team shows an empty name here, and the null check further down shows 0.
        string strTeamName = tSlot != null ? tSlot.strName : string.Empty;

        // A team named "X" shows the localized arena team label instead.
        if (strTeamName == "X")
            strTeamName = GameUtil.TEXT("arena_team");

        // The team name replaces "%d" in the localized bar text.
        m_textName.Text = GameUtil.TEXT("heroes_team_bar").Replace("%d", strTeamName);

        // The title is cleared here and refilled by LoadTeamArcane, or later by
        // OnPrepareArcaneAssetFinish when the bundle loads first.
        m_textAdven.Text = string.Empty;

        if (tSlot != null)
            LoadTeamArcane(bArcaneCheck);

        GamePlay.data.UpdateCharacerInTeam();
        
        if (null == tSlot)
        {
            ShowBattlePower(tSlot);
            return;
        }
        for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; i++)
        {
            CharacterSlot chrSlot = tSlot.Character(i);

            if (null != chrSlot)
            {
                chrSlot.UpdateData();

                m_gPlate[i].GetComponent<SpriteRenderer>().sprite = chrSlot.GetCharSprite();

                m_gPlate[i].transform.Find("star").gameObject.SetActive(true);
                m_gPlate[i].transform.Find("star").GetComponent<StarShow>().ShowStar(chrSlot.Star);

                m_gPlate[i].transform.Find("elm").gameObject.SetActive(true);
                m_gPlate[i].transform.Find("elm").GetComponent<SpriteRenderer>().sprite = chrSlot.GetElementSprite();

                // A class above 0 shows a badge, for example CLASS 2 shows "+2". Class 0 or below
                // hides the badge.
                if (chrSlot.CLASS > 0)
                {
                    m_gPlate[i].transform.Find("limit_sign").gameObject.SetActive(true);
                    m_gPlate[i].transform.Find("limit_sign/TextLimit").GetComponent<TypogenicText>().Text = "+"+chrSlot.CLASS;
                }
                else
                {
                    m_gPlate[i].transform.Find("limit_sign").gameObject.SetActive(false);
                }
            }
            else
            {
                // An empty slot hides its element, stars and badge and shows the default plate
                // sprite.
                m_gPlate[i].transform.Find("elm").gameObject.SetActive(false);
                m_gPlate[i].transform.Find("star").gameObject.SetActive(false);
                m_gPlate[i].transform.Find("limit_sign").gameObject.SetActive(false);
                m_gPlate[i].GetComponent<SpriteRenderer>().sprite = originSprite;
            }
        }

        ShowBattlePower(tSlot);
    }

     /// <summary>
     /// Writes only if a battle_power_show child exists. A null team shows "0".
     /// </summary>
     void ShowBattlePower(TeamSlot tSlot)
    {
        Transform battlePowerShow = this.transform.Find("battle_power_show");
        if(null != battlePowerShow)
        {
            TypogenicText text_battle_powerpoint = battlePowerShow.Find("text_battle_powerpoint").GetComponent<TypogenicText>();
            if(null != tSlot)
            {

                text_battle_powerpoint.Text = "" + tSlot.GetBattlePower();
            }
            else
            {
                text_battle_powerpoint.Text = "0";
            }
        }
    }


    /// <summary>
    /// Removes cSlot from the team before adding it, so the character is not listed twice. It then
    /// refreshes and plays a sound, and always returns true.
    /// </summary>
    public bool AddCharToTeam(CharacterSlot cSlot)
    {
        TeamSlot tSlot = TeamUse();

        tSlot.RemoveCharInTeam(cSlot);

        tSlot.AddCharater(cSlot);
        UpdateList();
        SceneManage.PlaySound("itemAdd");
        return true;
    }

    void Update()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }

        if (StoryRuntime.Get().IsTalking())
        {
            return;
        }

        // Retries Start once bundles are ready and no story talk is running.
        if (m_gPlate == null)
            Start();

        if (m_nMode == 0)
        {
            if (m_nState == 0)
            {
                for (int i = 0; i < 4; ++i)
                {
                    m_gPlate[i].m_bEnable = true;

                    if (m_gPlate[i].Up)
                    {
                        TeamSlot tSlot = TeamUse();
                        if(m_acOnSeletChar!=null)
                        {
                            // Character(i) may be null for an empty slot, and that null is passed
                            // to the callback as is.
                            m_acOnSeletChar(tSlot.Character(i));
                        }
                    }
                }
            }
            // The plates' button state is cleared after polling in both modes, whether or not they
            // were read.
            for (int i = 0; i < 4; ++i)
            {
                m_gPlate[i].ClearBtn();
            }
        }
        else if (m_nMode == 1)
        {
            // In mode 1 taps are ignored while the story system locks "team_list", but button
            // state is still cleared below.
            if (!StoryRuntime.Get().IsLock("team_list"))
            {
                if (m_nState == 0)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        m_gPlate[i].m_bEnable = true;

                        if (m_gPlate[i].Up)
                        {
                            RemoveCharFromCurrentTeam(i);
                        }
                    }
                }
            }
            for (int i = 0; i < 4; ++i)
            {
                m_gPlate[i].ClearBtn();
            }

        }
        else if (m_nMode == 2)
        {


        }
    }

    /// <summary>
    /// Only acts on an occupied slot. It sends a generic story message and an index-specific one,
    /// for example "bt_team_slot_2" for slot 2, then removes the character, refreshes and raises
    /// OnRemoveCharFromTeam.
    /// </summary>
    void RemoveCharFromCurrentTeam(int nId)
    {
        TeamSlot tSlot = TeamUse();
        if (tSlot.Character(nId) != null)
        {
            StorySystem.SendGameMessage("bt_team_slot");
            StorySystem.SendGameMessage("bt_team_slot_"+nId);
            SceneManage.PlaySound("button_back");
            tSlot.RemoveCharInTeam(nId);
            UpdateList();
            if(OnRemoveCharFromTeam!=null)
            {
                OnRemoveCharFromTeam();
            }
        }
    }

    void OnDisable()
    {

    }

    /// <summary>
    /// Mode 0 outside prepare-battle disables and clears the plates. Update re-enables them on its
    /// next pass while m_nState is 0, so the disable lasts only until then.
    /// </summary>
    public void SetMode(int nMode)
    {
        m_nMode = nMode;

        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        TypogenicText[] texts = GetComponentsInChildren<TypogenicText>();

        if (m_nMode == 0)
        {
            if (m_bPrepareBattleMode == false)
            {
                if (m_gPlate != null)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        m_gPlate[i].m_bEnable = false;
                        m_gPlate[i].ClearBtn();
                    }
                }
            }
        }
        else if (m_nMode == 1)
        {
        }
    }

    /// <summary>
    /// Fills the arcane frame for the team. It returns before touching the UI when there is no
    /// arcane button component. With the check on, it starts the bundle load if the asset is
    /// missing and fills the frame at once. If usability changed from the frame's last state, an
    /// effect plays: for example usable before and not now plays the disable effect. With the check
    /// off, it always starts the bundle load and leaves filling to OnPrepareArcaneAssetFinish.
    /// </summary>
    public void LoadTeamArcane(bool bArcaneCheck)
    {
        ArcaneCardData arcaneCardData = TeamUse().GetArcaneUse();
        if (m_ArcaneUsed == null)
            return;

        if (arcaneCardData == null)
        {
            m_ArcaneUsed.HideFrame();

        }
        else
        {
            if (bArcaneCheck == true)
            {
                if (ABLoader.IsHaveAsset("arcane") == false)
                {
                    StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("arcane", OnPrepareArcaneAssetFinish));
                }

                bool bUseLast = m_ArcaneUsed.IsCanUse;

                m_textAdven.Text = arcaneCardData.Title;

                m_ArcaneUsed.ShowFrame();

                bool bCanUse = arcaneCardData.IsTeamCanUse(TeamUse());
                bool bUnlocked = arcaneCardData.IsPlayerUnlocked();
                m_ArcaneUsed.SetData(arcaneCardData, bCanUse, bUnlocked, false);


                //play effect
                if (bUseLast != m_ArcaneUsed.IsCanUse)
                {
                    if (m_ArcaneUsed.IsCanUse)
                    {
                        GameObject gobjEnable = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_enable"));
                        gobjEnable.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                        gobjEnable.transform.localPosition = Vector3.zero;
                        SceneManage.PlaySound("arcane_Enable");
                    }
                    else
                    {
                        GameObject gobjDisable = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_disable"));
                        gobjDisable.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                        gobjDisable.transform.localPosition = Vector3.zero;
                        SceneManage.PlaySound("arcane_Disable");
                    }
                }
            }
            else
            {
                StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("arcane", OnPrepareArcaneAssetFinish));
            }
        }
    }
    /// <summary>
    /// Runs when the arcane bundle is prepared and re-reads the team's arcane at that moment. It
    /// fills the title and frame without playing any enable or disable effect.
    /// </summary>
    void OnPrepareArcaneAssetFinish()
    {
        ArcaneCardData arcaneCardData = TeamUse().GetArcaneUse();

        bool bUseLast = m_ArcaneUsed.IsCanUse;

        m_textAdven.Text = arcaneCardData.Title;

        m_ArcaneUsed.ShowFrame();

        bool bCanUse = arcaneCardData.IsTeamCanUse(TeamUse());
        bool bUnlocked = arcaneCardData.IsPlayerUnlocked();
        m_ArcaneUsed.SetData(arcaneCardData, bCanUse, bUnlocked,false);
    }

}
