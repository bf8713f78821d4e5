/*
 * Runs a team panel with four character plates, back/next arrows that step
 * GamePlay.data.CurrentTeamId between 0 and 4, and a special-card (arcane) button. UpdateList
 * redraws the plates and battle power for the team chosen by TeamUse, and hands card display to
 * LoadTeamArcane, which may finish later in OnPrepareArcaneAssetFinish once the "arcane" bundle is
 * ready. Update reads plate presses each frame: in mode 0 a press goes to the select-character
 * callback, and in mode 1 it removes that character. Opening the card list registers
 * OnArcaneListClose, which compares the chosen card with the one shown and plays the matching
 * effects. Update calls Start again while m_gPlate is null, so the arrays exist before any plate
 * is read.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class PrepareTeamList : MonoBehaviour
{
    /// <summary>
    /// Builds the four slot plates and the arrow and special-card buttons, then shows the current
    /// team. Does nothing if the asset loader is not ready, and in that case Update calls it again
    /// once the loader is ready, before the arrays are touched.
    /// </summary>
    void Start()
    {
        if (!ABLoader.IsReady()) return;

        m_Icon = new ArrayList();
        m_gPlate = new HudInput[4];
        m_vPosSlot = new Vector3[4];

        for (int i = 0; i < 4; i++)
        {
            // Child names are 1-based (slot1 to slot4) while the arrays are 0-based.
            m_gPlate[i] = transform.Find("SlotGroup/slot" + (i + 1)).GetComponent<HudInput>();
            m_vPosSlot[i] = m_gPlate[i].transform.position;
            // Each pass overwrites originSprite, so it ends up holding the last plate's sprite;
            // UpdateList puts it back on plates whose slot is empty.
            originSprite = m_gPlate[i].GetComponent<SpriteRenderer>().sprite;
        }

        m_btBack = transform.Find("SlotGroup/backArrow").GetComponent<HudInput>();
        m_btNext = transform.Find("SlotGroup/nextArrow").GetComponent<HudInput>();
        m_btArcaneGOBJ = transform.Find("bt_arcane").gameObject;
        m_btArcane = transform.Find("bt_arcane").GetComponent<HudInput>();

        // m_ArcaneUsed sits on the same bt_arcane object and holds the card currently shown on the
        // button.
        m_ArcaneUsed = transform.Find("bt_arcane").GetComponent<ArcaneListItem>();

        if (m_btBack != null) m_btBack.SetMouseUpCallback(CBClick);
        if (m_btNext != null) m_btNext.SetMouseUpCallback(CBClick);
        if (m_btArcane != null) m_btArcane.SetMouseUpCallback(CBClick);

        // Passing false makes LoadTeamArcane start the bundle load rather than compare usability,
        // so no enable or disable effect plays on first display.
        UpdateList(false);

        // State 0 is what lets Update act on plate presses.
        m_nState = 0;
        SetMode(0);

        if (m_btNext != null || m_btBack != null)
        {
            if (m_bPrepareBattleMode)
                UpdateArrowPrepareBattle();
            else
                UpdateArrow();
        }
    }

    /// <summary>
    /// The three buttons share this handler, which tells them apart by object name. The bounds keep
    /// the team id in 0 to 4; at 4 a next click changes nothing and only the arrows are refreshed.
    /// </summary>
    void CBClick(GameObject go)
    {
        if (go.name.Equals("nextArrow") && GamePlay.data.CurrentTeamId < 4)
        {
            GamePlay.data.CurrentTeamId++;
            UpdateList();
        }

        if (go.name.Equals("backArrow") && GamePlay.data.CurrentTeamId > 0)
        {
            GamePlay.data.CurrentTeamId--;
            UpdateList();
        }

        if (go.name.Equals("bt_arcane"))
        {
            ShowArcaneList();
        }
        if (m_bPrepareBattleMode)
            UpdateArrowPrepareBattle();
        else
            UpdateArrow();
    }

    internal void SetOnArcaneListShow(Action acArcaneShow)
    {
        m_acArcaneShow = acArcaneShow;
    }

    internal void SetOnArcaneListClose(Action acArcaneClose)
    {
        m_acArcaneClose = acArcaneClose;
    }

    /// <summary>
    /// The callback receives the plate's CharacterSlot, which is null when that slot is empty.
    /// </summary>
    internal void SetOnSelectCharacter(Action<CharacterSlot> acOnSeletChar)
    {
        m_acOnSeletChar = acOnSeletChar;
    }

    void ShowArcaneList()
    {
        // A fresh list is instantiated every time the button is pressed.
        var arcaneObj = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_list"));
        m_arcaneList = arcaneObj.GetComponent<ArcaneListBox>();
        // close callback, check player selected arcane
        m_arcaneList.SetOnCloseCallBack(OnArcaneListClose);
        // 竞技场
        m_arcaneList.m_bArena = m_bArena;
        // In arena mode the list is placed at z = -15 instead of its prefab depth.
        if (m_bArena)
        {
            var pos = m_arcaneList.transform.position;
            pos.z = -15f;
            m_arcaneList.transform.position = pos;
        }

        if (m_acArcaneShow != null) m_acArcaneShow();
    }

    /// <summary>
    /// Three cases after the list closes: no card leaves the button empty; the same card as before
    /// only replays the enable or disable effect; a different card clears the button, plays the set
    /// effect and shows the new card when that effect is done. In that last case the close callback
    /// waits for the effect.
    /// </summary>
    void OnArcaneListClose()
    {
        ArcaneCardData arcaneData = TeamUse().GetArcaneUse();

        if (arcaneData != null)
        {
            // The enable effect needs both checks to pass; failing either one plays the disable
            // effect.
            bool bCanUse = arcaneData.IsTeamCanUse(TeamUse());
            bool bUnlocked = arcaneData.IsPlayerUnlocked();

            if (m_ArcaneUsed.ArcaneUse != null && m_ArcaneUsed.ArcaneUse.Arcane_ID == arcaneData.Arcane_ID)
            {
                // check can use
                if (bCanUse && bUnlocked)
                {
                    var go = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_enable"));
                    // Effects are parented to the button's frame child at local zero so they sit
                    // on the frame.
                    go.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                    go.transform.localPosition = Vector3.zero;
                    SceneManage.PlaySound("arcane_Enable", false);
                }
                else
                {
                    var go = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_disable"));
                    go.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                    go.transform.localPosition = Vector3.zero;
                    SceneManage.PlaySound("arcane_Disable", false);
                }

                m_ArcaneUsed.SetData(arcaneData, bCanUse, bUnlocked, false);
                m_ArcaneUsed.ShowFrame();
                m_textAdven.Text = arcaneData.Title;

                // close
                if (m_acArcaneClose != null) m_acArcaneClose();

                return;
            }

            // Clearing first keeps the old card off the button while the set effect plays.
            m_ArcaneUsed.SetData(null, false, false);
            m_ArcaneUsed.HideFrame();
            m_textAdven.Text = string.Empty;

            var pref = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_seteffect"));
            // Arena mode moves the effect to the UI_4 layer.
            if (m_bArena) GameUtil.ChangeLayers(LayerMask.NameToLayer("UI_4"), pref);
            pref.GetComponent<ArcaneSetEffect>().SetArcaneData(arcaneData, bCanUse, bUnlocked);
            // The callback captures this close's card and flags, so it applies them even if it
            // finishes later.
            pref.GetComponent<ArcaneSetEffect>().m_onDone = () =>
            {
                var wear = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_wear"));
                wear.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                wear.transform.localPosition = Vector3.zero;

                SceneManage.PlaySound("logoImpact", false);

                //效果
                if (bCanUse && bUnlocked)
                {
                    SceneManage.PlaySound("arcane_Enable", false);

                    var go = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_enable"));
                    go.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                    go.transform.localPosition = Vector3.zero;
                }
                else
                {
                    var go = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_disable"));
                    go.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                    go.transform.localPosition = Vector3.zero;

                    SceneManage.PlaySound("arcane_Disable", false);
                }

                m_ArcaneUsed.SetData(arcaneData, bCanUse, bUnlocked, false);
                m_ArcaneUsed.ShowFrame();
                m_textAdven.Text = arcaneData.Title;

                // close
                if (m_acArcaneClose != null) m_acArcaneClose();
            };
        }
        else
        {
            m_textAdven.Text = string.Empty;
            m_ArcaneUsed.SetData(null, false, false);
            // close
            if (m_acArcaneClose != null) m_acArcaneClose();
        }
    }

    /// <summary>
    /// At either end the arrow stays visible but is disabled and greyed; for example id 4 disables
    /// next and enables back, while id 2 enables both.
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
    /// Unlike the prepare-battle version, arrows are hidden rather than greyed, and arena or
    /// visit-friend mode hides both whatever the team id.
    /// </summary>
    void UpdateArrow()
    {
        if (m_bArena || GamePlay.s_bVisitFriendMode)
        {
            m_btNext.gameObject.SetActive(false);
            m_btBack.gameObject.SetActive(false);
        }
        else
        {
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
 
    }

    /// <summary>
    /// Arena mode always uses team 9, so the team id set by the arrows does not affect what is
    /// shown there.
    /// </summary>
    TeamSlot TeamUse()
    {
        TeamSlot use = null;
        if (m_bArena)
        {
            use = GamePlay.GetTeam(9);
        }
        else
        {
            use = GamePlay.GetCurrentTeam();
        }
        return use;
    }

    public void UpdateList(bool bArcaneCheck = true)
    {
        TeamSlot ts = TeamUse();

        // The three lookups run on the first call only; m_textName stands as the marker for all of
        // them.
        if (m_textName == null)
        {
            m_textName = transform.Find("TeamPreset").GetComponent<TypogenicText>();
            m_textAdven = transform.Find("teamAdvt").GetComponent<TypogenicText>();
            m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();
        }
        // A null team shows an empty name here, and the null check further down shows 0.
        string teamName = ts != null ? ts.strName : string.Empty;
        // A team named "X" shows the localized arena team text instead.
        if (teamName == "X")
        {
            teamName = GameUtil.TEXT("arena_team");
        }
        // The team name replaces the "%d" placeholder in the localized bar text.
        m_textName.Text = GameUtil.TEXT("heroes_team_bar").Replace("%d", teamName);

        // Cleared here; LoadTeamArcane writes the card title back when the team has a card in use.
        m_textAdven.Text = string.Empty;
        // load arcane use
        if (ts != null) LoadTeamArcane(bArcaneCheck);

        // Team data is refreshed before characters are read from it.
        GamePlay.data.UpdateCharacerInTeam();
        if (ts == null)
        {
            ShowBattlePower(ts); // not used team, show 0
            return;
        }

        // Plate i shows the character in team slot i.
        for (int i = 0; i < 4; i++)
        {
            CharacterSlot cs = ts.Character(i);
            if (cs != null)
            {
                cs.UpdateData(false);

                m_gPlate[i].GetComponent<SpriteRenderer>().sprite = cs.GetCharSprite();

                // star show
                m_gPlate[i].transform.Find("star").gameObject.SetActive(true);
                m_gPlate[i].transform.Find("star").GetComponent<StarShow>().ShowStar(cs.Star);

                // elm
                m_gPlate[i].transform.Find("elm").gameObject.SetActive(true);
                m_gPlate[i].transform.Find("elm").GetComponent<SpriteRenderer>().sprite = cs.GetElementSprite();

                // limit break
                if (cs.CLASS > 0)
                {
                    // The class value is shown with a plus sign, so a class of 2 reads "+2"; a
                    // class of 0 hides the sign.
                    m_gPlate[i].transform.Find("limit_sign").gameObject.SetActive(true);
                    m_gPlate[i].transform.Find("limit_sign/TextLimit").GetComponent<TypogenicText>().Text = "+" + cs.CLASS;
                }
                else
                {
                    m_gPlate[i].transform.Find("limit_sign").gameObject.SetActive(false);
                }
            }
            else
            {
                // An empty slot hides every badge and restores the default plate sprite.
                m_gPlate[i].transform.Find("elm").gameObject.SetActive(false);
                m_gPlate[i].transform.Find("star").gameObject.SetActive(false);
                m_gPlate[i].transform.Find("limit_sign").gameObject.SetActive(false);

                m_gPlate[i].GetComponent<SpriteRenderer>().sprite = originSprite;
            }
        }
        ShowBattlePower(ts);
    }

    void ShowBattlePower(TeamSlot tSlot)
    {
        // The battle power node is optional; without it nothing is written.
        Transform trNode = transform.Find("battle_power_show");
        if(trNode != null)
        {
            TypogenicText tgText = trNode.Find("text_battle_powerpoint").GetComponent<TypogenicText>();
            if(tSlot != null)
                tgText.Text = string.Empty + tSlot.GetBattlePower();
            else
                tgText.Text = "0";
        }
    }


    /// <summary>
    /// Removing before adding keeps a character that is already in the team from appearing twice.
    /// It always returns true.
    /// </summary>
    public bool AddCharToTeam(CharacterSlot cSlot)
    {
        TeamSlot ts = TeamUse();
        ts.RemoveCharInTeam(cSlot);
        ts.AddCharater(cSlot);
        UpdateList();

        SceneManage.PlaySound("itemAdd", false);

        return true;
    }

    void Update()
    {
        // Input is ignored while assets are loading or a story dialogue is running.
        if (!ABLoader.IsReady() || StoryRuntime.Get().IsTalking()) return;
        if (m_gPlate == null) Start();

        if (m_nMode == 0) //team page
        {
            if (m_nState == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Plates are re-enabled every frame in state 0, so the disabling done by
                    // SetMode lasts only until the next Update.
                    m_gPlate[i].m_bEnable = true;

                    if (m_gPlate[i].Up)
                    {
                        var team = TeamUse();

                        if(m_acOnSeletChar != null)
                            m_acOnSeletChar(team.Character(i));
                    }
                }
            }

            // ClearBtn runs on all four plates every frame after the presses are checked, whatever
            // the state.
            for (int i = 0; i < 4; i++) m_gPlate[i].ClearBtn();
        }
        else if (m_nMode == 1) //heroes page
        {
            // The story lock "team_list" blocks removing characters on the heroes page.
            if (!StoryRuntime.Get().IsLock("team_list") && m_nState == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    m_gPlate[i].m_bEnable = true;
                    if (m_gPlate[i].Up) RemoveCharFromCurrentTeam(i);
                }
            }
            for (int i = 0; i < 4; i++) m_gPlate[i].ClearBtn();
        }
    }

    /// <summary>
    /// Only an occupied slot is removed. Two story messages go out, one general and one with the
    /// plate index, for example "bt_team_slot_2" for the third plate.
    /// </summary>
    private void RemoveCharFromCurrentTeam(int nId)
    {
        TeamSlot ts = TeamUse();
        if (ts.Character(nId) != null)
        {
            StorySystem.SendGameMessage("bt_team_slot");
            StorySystem.SendGameMessage("bt_team_slot_" + nId);
            SceneManage.PlaySound("button_back", false);

            ts.RemoveCharInTeam(nId);
            UpdateList();

            if( OnRemoveCharFromTeam != null)
                OnRemoveCharFromTeam();
        }
    }

    void OnDisable()
    {
    }

    public void SetMode(int nMode)
    {
        m_nMode = nMode;//0 team page/1 heroes page/2 change team page
        SpriteRenderer[] gSpr = GetComponentsInChildren<SpriteRenderer>();

        TypogenicText[] gFont = GetComponentsInChildren<TypogenicText>();

        // m_gPlate is null until Start has run, and prepare-battle mode keeps its plates as they
        // are.
        if (m_nMode == 0 && !m_bPrepareBattleMode && m_gPlate != null)
        {
            for (int i = 0; i < 4; i++)
            {
                m_gPlate[i].m_bEnable = false;
                m_gPlate[i].ClearBtn();
            }
        }
      }

    #region arcane load
    /// <summary>
    /// TeamUse must return a team here, which UpdateList makes sure of before calling. With the
    /// check on, the card is applied at once and the bundle is loaded only if missing; an effect
    /// plays only when usability changes, such as a usable card becoming unusable, which plays the
    /// disable effect. With it off, the bundle load always starts and the card appears only when
    /// the load completes, with no effect.
    /// </summary>
    public void LoadTeamArcane(bool bArcaneCheck)
    {
        ArcaneCardData useData = TeamUse().GetArcaneUse();

        if(m_ArcaneUsed == null)
            return;


        if (useData == null)
        {
            m_ArcaneUsed.HideFrame();
            return;
        }

        if (bArcaneCheck)
        {
            if (!ABLoader.IsHaveAsset("arcane"))
            {
                // load arcane asset
                StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("arcane", OnPrepareArcaneAssetFinish));
            }

            // The old usability is read before SetData replaces it, so the two can be compared.
            bool bCanUse = m_ArcaneUsed.IsCanUse;
            m_textAdven.Text = useData.Title;
            // arcane frame
            m_ArcaneUsed.ShowFrame();
            bool teamCanUse = useData.IsTeamCanUse(TeamUse());
            bool bUnlocked = useData.IsPlayerUnlocked();
            m_ArcaneUsed.SetData(useData, teamCanUse, bUnlocked, false);

            if (bCanUse != m_ArcaneUsed.IsCanUse)
            {
                if (m_ArcaneUsed.IsCanUse)
                {
                    var go = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_enable"));
                    go.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                    go.transform.localPosition = Vector3.zero;
                    SceneManage.PlaySound("arcane_Enable", false);
                }
                else
                {
                    var go = (GameObject)Instantiate(Resources.Load("UI/arcane/arcane_disable"));
                    go.transform.parent = m_btArcaneGOBJ.transform.Find("frame");
                    go.transform.localPosition = Vector3.zero;
                    SceneManage.PlaySound("arcane_Disable", false);
                }
            }
        }
        else
        {
            // load arcane asset
            StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("arcane", OnPrepareArcaneAssetFinish));
        }
    }

    /// <summary>
    /// The card is read again when loading completes, so it reflects whichever team TeamUse returns
    /// at that moment, and no effect is played.
    /// </summary>
    void OnPrepareArcaneAssetFinish()
    {
        ArcaneCardData useData = TeamUse().GetArcaneUse();
        bool bCanUse = m_ArcaneUsed.IsCanUse;
        m_textAdven.Text = useData.Title;
        // arcane frame
        m_ArcaneUsed.ShowFrame();
        bool teamCanUse = useData.IsTeamCanUse(TeamUse());
        bool bUnlocked = useData.IsPlayerUnlocked();
        m_ArcaneUsed.SetData(useData, teamCanUse, bUnlocked, false);
    }
    #endregion
}
