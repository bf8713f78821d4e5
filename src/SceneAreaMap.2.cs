/*
 * Runs an adventure area-map scene: Start gathers UI references and default camera bounds, then
 * loads the map prefab from an asset bundle, and PrepareDone swaps it in for the "areaMap"
 * placeholder, recomputes the camera bounds and start target, and moves the scene to state 5.
 * Update then runs a small state machine: state 5 glides the camera to its target until no offer
 * or quest dialog is pending, and state 6 handles dragging, retry requests and story updates.
 * Button callbacks change difficulty or leave the scene, while additive inventory and raid-result
 * scenes hide this scene and call back to show it again. The statics s_lastAdventureMap and
 * bFirstTime outlive any one instance.
 */
using System;
using LitJson;
using UnityEngine;

using UnityEngine.SceneManagement;

public partial class SceneAreaMap : SceneManage
{
    private partial class LastAdventureMap
    {
    }

    /// <summary>
    /// bFirstTime starts true, so the first PrepareDone after the type loads takes its camera
    /// target from the map's startcam marker or the current camera, instead of from the existing
    /// target.
    /// </summary>
    static SceneAreaMap()
    {
        bFirstTime = true;
    }

    /// <summary>
    /// Dragging is allowed by default; ShowChatBox and ShowBlackMarket clear m_bCanDrag while their
    /// dialogs are open, and their OnClose handlers set it back.
    /// </summary>
    public SceneAreaMap()
    {
        m_bCanDrag = true;
    }

    /// <summary>
    /// Writes the zone and map recorded by the last Start back into GamePlay.data; does nothing if
    /// no area map has started since the type loaded.
    /// </summary>
    public static void RestoreZoneAndMap()
    {
        if (SceneAreaMap.s_lastAdventureMap != null)
        {
            GamePlay.data.CurrentZoneId = SceneAreaMap.s_lastAdventureMap.nZoneId;
            GamePlay.data.CurrentMapId = SceneAreaMap.s_lastAdventureMap.MapId;
        }
    }

    public override void Start()
    {
        // m_bStartWaited is set only by StartWhenReady, so the second call, made after the bundles
        // are ready, skips base.Start, which already ran on the first call.
        if (!this.m_bStartWaited)
        {
            base.Start();
        }
        // These resets run on both calls, including the first call that returns early.
        GamePlay.m_nCurrentAdventureMode = 1;
        GamePlay.m_jsRival = null;
        GamePlay.m_jsFriendUse = null;
        // If bundles are not ready, Start stops before any lookup and runs again once they are,
        // and Update also waits until ABLoader is ready.
        if (!ABLoader.IsReady())
        {
            base.StartCoroutine(this.StartWhenReady());
            return;
        }
        StoryRuntime.Get().StopStory();
        this.m_MainCamera = Camera.main;
        // Scene markers give the default camera bounds; PrepareDone replaces them when the map
        // prefab carries its own markers.
        this.m_vLimitCam1 = GameObject.Find("limitcam_1").transform.position;
        this.m_vLimitCam2 = GameObject.Find("limitcam_2").transform.position;
        this.m_vLimitCam1X = GameObject.Find("limitcam_1x").transform.position;
        this.m_vLimitCam2X = GameObject.Find("limitcam_2x").transform.position;
        GameMap currentMap = GamePlay.GetCurrentMap();
        // A fresh record on each Start stores the zone and map that RestoreZoneAndMap later puts
        // back.
        SceneAreaMap.s_lastAdventureMap = new SceneAreaMap.LastAdventureMap();
        SceneAreaMap.s_lastAdventureMap.nZoneId = GamePlay.data.CurrentZoneId;
        SceneAreaMap.s_lastAdventureMap.MapId = GamePlay.data.CurrentMapId;
        // Indices 0, 1 and 2 are normal, hard and hell, matching the m_nCurrentDifficult values
        // used by UpdateDifficultShow and OnBtClick.
        this.m_difficultShows = new GameObject[3];
        this.m_difficultShows[0] = base.transform.Find("Canvas/adjust/levelAdjust/border/text_normal").gameObject;
        this.m_difficultShows[1] = base.transform.Find("Canvas/adjust/levelAdjust/border/text_hard").gameObject;
        this.m_difficultShows[2] = base.transform.Find("Canvas/adjust/levelAdjust/border/text_hell").gameObject;
        this.m_dlgDifficultSelect = base.transform.Find("Canvas/adjust/levelAdjust/dialog_dificult_select").gameObject;
        this.m_btBack = GameObject.Find("btBack").GetComponent<HudInput>();
        this.m_btHome = GameObject.Find("btHome").GetComponent<HudInput>();
        // Back and Home stay disabled until PrepareDone enables them, so the scene can't be left
        // while the map prefab is loading.
        this.m_btHome.m_bEnable = false;
        this.m_btBack.m_bEnable = false;
        this.m_dlgDifficultSelect.SetActive(false);
        this.m_btBack.SetMouseUpCallback(new Action<GameObject>(this.OnBtClick));
        this.m_btHome.SetMouseUpCallback(new Action<GameObject>(this.OnBtClick));
        this.m_btDifficultSet = base.transform.Find("Canvas/adjust/levelAdjust/border").GetComponent<HudInput>();
        this.m_btDifficultNormal = base.transform.Find("Canvas/adjust/levelAdjust/dialog_dificult_select/normal").GetComponent<HudInput>();
        this.m_btDifficultHard = base.transform.Find("Canvas/adjust/levelAdjust/dialog_dificult_select/hard").GetComponent<HudInput>();
        this.m_btDifficultHell = base.transform.Find("Canvas/adjust/levelAdjust/dialog_dificult_select/hell").GetComponent<HudInput>();
        // All four difficulty controls share OnBtClick, which tells them apart by GameObject name:
        // "border", "normal", "hard" and "hell".
        this.m_btDifficultSet.SetMouseUpCallback(new Action<GameObject>(this.OnBtClick));
        this.m_btDifficultNormal.SetMouseUpCallback(new Action<GameObject>(this.OnBtClick));
        this.m_btDifficultHard.SetMouseUpCallback(new Action<GameObject>(this.OnBtClick));
        this.m_btDifficultHell.SetMouseUpCallback(new Action<GameObject>(this.OnBtClick));
        this.m_PrepareBattle = base.transform.Find("PrepareBattleWindow").gameObject;
        this.m_PrepareBattle.SetActive(false);
        // The treasure bar stays hidden until PrepareDone shows it.
        base.transform.Find("Canvas/adjust/TreasureBar").gameObject.SetActive(false);
        // Update moves state 0 to 1; nothing leaves state 1 until PrepareDone sets state 5.
        this.m_nState = 0;
        SceneBattle.s_strFromScene = string.Empty;
        UIBattleMoney.ResetGoldGet();

        // Replaces the scene's ChatBox with a new instance from Resources that uses the old
        // canvas's world camera; the name "ChatBox" is what ShowChatBox looks up.
        GameObject gameObject = base.transform.Find("ChatBox").gameObject;
        Camera worldCamera = base.transform.Find("ChatBox").GetComponent<Canvas>().worldCamera;
        GameObject gameObject2 = (GameObject)Instantiate(Resources.Load("UI/chat/ChatBox"));
        gameObject2.GetComponent<Canvas>().worldCamera = worldCamera;
        gameObject2.transform.parent = base.transform;
        gameObject2.name = "ChatBox";
        gameObject2.SetActive(false);
        Destroy(gameObject);

        var btChat = base.transform.Find("PlayerConsole/bt_chat").GetComponent<HudInput>();
        btChat.SetMouseUpCallback(g =>
        {
            ShowChatBox();
        });

        var btBlackmarket = base.transform.Find("PlayerConsole/bt_blackmarket").GetComponent<HudInput>();
        btBlackmarket.SetMouseUpCallback(g =>
        {
            ShowBlackMarket();
        });

        // While m_bLoadResource is true, Update returns early; PrepareDone clears it. The bundle
        // name and the asset name are both the lowercased prefab name.
        SceneManage.m_bLoadResource = true;
        base.StartCoroutine(ABLoader.InstFromAssetBundleAsync(currentMap.Prefab.ToLower(), currentMap.Prefab.ToLower(), new Action<GameObject, int>(this.PrepareDone), 0, null));
    }

    private bool m_bStartWaited;

    /// <summary>
    /// Polls once per frame until the bundles are ready, then reruns Start with the wait flag set.
    /// </summary>
    private System.Collections.IEnumerator StartWhenReady()
    {
        while (!ABLoader.IsReady())
        {
            yield return null;
        }
        this.m_bStartWaited = true;
        this.Start();
    }

    /// <summary>
    /// Shows the chat box and blocks camera dragging until the box's OnClose handler runs.
    /// </summary>
    private void ShowChatBox()
    {
        ChatBox chatBox = base.transform.Find("ChatBox").GetComponent<ChatBox>();
        chatBox.gameObject.SetActive(true);
        m_bCanDrag = false;
        chatBox.OnClose = () =>
        {
            m_bCanDrag = true;
        };

    }

    /// <summary>
    /// Opens the inventory only once the player has passed map "10"; otherwise a message box is
    /// shown. LoadSceneAsync finishes on a later frame, so the two static callbacks are in place
    /// before the inventory scene needs them.
    /// </summary>
    private void GotoInventory()
    {
        if (GamePlay.data.Player.IsPassedMap("10"))
        {
            SceneManager.LoadSceneAsync("SceneInventory", LoadSceneMode.Additive);
            InventoryDialog.s_acAfterInvLoadDone = new System.Action(this.AfterAddingSceneLoadDone);
            InventoryDialog.s_acBackFromInv = new System.Action(this.BackFromAddingScene);
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("alert_inven_header"), GameUtil.TEXT("alert_inven_desc"), null, "UI_12");
        }
    }

    /// <summary>
    /// Hands the raid JSON to the raid-result scene through a static field and registers the same
    /// hide/show callbacks as the inventory.
    /// </summary>
    private void GotoRaidResult(JsonData jsRaid)
    {
        SceneManager.LoadSceneAsync("SceneRaidResult", LoadSceneMode.Additive);
        DialogRaidResult.m_jsRaid = jsRaid;
        DialogRaidResult.s_acAfterRaidResultLoadDone = new System.Action(this.AfterAddingSceneLoadDone);
        DialogRaidResult.s_acBackFromRaidResult = new System.Action(this.BackFromAddingScene);
    }

    /// <summary>
    /// Called when an added scene closes: makes this the current scene again, reactivates it,
    /// redraws the stages through UpdateStage, and shows any pending quest-complete dialog.
    /// </summary>
    public void BackFromAddingScene()
    {
        SceneManage.m_CurScene = this;
        base.gameObject.SetActive(true);
        this.m_arMap.UpdateStage();
        SceneManage.ShowQuestCompleteDlg();
    }
    /// <summary>
    /// Hides this scene's whole object while the added scene is on screen.
    /// </summary>
    public void AfterAddingSceneLoadDone()
    {
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes the treasure bar and shows only the label that matches the current difficulty; a
    /// value outside 0 to 2 hides all three.
    /// </summary>
    private void UpdateDifficultShow()
    {
        GameMap currentMap = GamePlay.GetCurrentMap();
        base.transform.Find("Canvas/adjust/TreasureBar").GetComponent<AdventureTreasureBar>().UpdateBar();
        for (int i = 0; i < 3; i++)
        {
            if (currentMap.m_nCurrentDifficult == i)
            {
                this.m_difficultShows[i].SetActive(true);
            }
            else
            {
                this.m_difficultShows[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Callback from ABLoader with the instantiated map: the map takes the placeholder's position
    /// and rotation, becomes a child of this scene, and the placeholder is destroyed.
    /// </summary>
    private void PrepareDone(GameObject go, int nTag)
    {
        GameMap currentMap = GamePlay.GetCurrentMap();

        GameObject areaMap = GameObject.Find("areaMap");
        GameObject gameObject = go;
        gameObject.transform.position = areaMap.transform.position;
        gameObject.transform.rotation = areaMap.transform.rotation;
        gameObject.transform.parent = base.transform;        
        this.m_arMap = gameObject.GetComponent<AreaMapProcess>();
        gameObject.name = currentMap.Prefab.ToLower();
        Destroy(areaMap);
        
        // Stage taps on the map open the prepare-battle window through OnStageClick.
        m_arMap.m_CallBackClick = new System.Action(this.OnStageClick);

        // Only the presence of limitcam_1 and limitcam_1x is checked before their partner markers
        // are read.
        Transform transform = gameObject.transform.Find("limitcam_1");
        Transform transform2 = gameObject.transform.Find("limitcam_2");
        Transform transform3 = gameObject.transform.Find("startcam");
        if (transform != null)
        {
            this.m_vLimitCam1 = transform.position;
            this.m_vLimitCam2 = transform2.position;
        }
        transform = gameObject.transform.Find("limitcam_1x");
        transform2 = gameObject.transform.Find("limitcam_2x");       
        if (transform != null)
        {
            this.m_vLimitCam1X = transform.transform.position;
            this.m_vLimitCam2X = transform2.transform.position;
        }
        // On the first load after the type initializes, the target becomes the startcam marker, or
        // else the current camera position, and the camera then glides there in state 5. On later
        // loads the camera jumps straight to the kept target. Either way z comes from limit 1.
        if (transform3 != null)
        {
            if (SceneAreaMap.bFirstTime)
            {
                SceneAreaMap.bFirstTime = false;
                this.m_vCamposTarget = transform3.position;
                this.m_vCamposTarget.z = this.m_vLimitCam1.z;
            }
            else
            {
                this.m_vCamposTarget.z = this.m_vLimitCam1.z;
                this.m_MainCamera.transform.position = this.m_vCamposTarget;
            }
            UnityEngine.Object.Destroy(transform3.gameObject);
        }
        else if (SceneAreaMap.bFirstTime)
        {
            SceneAreaMap.bFirstTime = false;
            this.m_vCamposTarget = this.m_MainCamera.transform.position;
            this.m_vCamposTarget.z = this.m_vLimitCam1.z;
        }
        else
        {
            this.m_vCamposTarget.z = this.m_vLimitCam1.z;
            this.m_MainCamera.transform.position = this.m_vCamposTarget;
        }
        // The map is ready, so the buttons are enabled and Update starts gliding the camera.
        this.m_btHome.m_bEnable = true;
        this.m_btBack.m_bEnable = true;
        this.m_nState = 5;
        // Both X markers are projected into viewport space. If they lie more than one screen width
        // apart (for example 2.3 and -0.4, a gap of 2.7), each limit moves half a screen inward:
        // limit 1 to x 1.8 and y +0.5, limit 2 to x 0.1 and y -0.5, then both are converted back
        // to world space. Otherwise the x of both limits is pinned to the target, which locks
        // horizontal panning.
        Vector3 vector = this.m_MainCamera.WorldToViewportPoint(this.m_vLimitCam1X);
        Vector3 vector2 = this.m_MainCamera.WorldToViewportPoint(this.m_vLimitCam2X);
        if (vector.x - vector2.x > 1f)
        {
            vector.x -= 0.5f;
            vector.y += 0.5f;
            this.m_vLimitCam1 = this.m_MainCamera.ViewportToWorldPoint(vector);
            vector2.x += 0.5f;
            vector2.y -= 0.5f;
            this.m_vLimitCam2 = this.m_MainCamera.ViewportToWorldPoint(vector2);
        }
        else
        {
            this.m_vLimitCam1.x = this.m_vCamposTarget.x;
            this.m_vLimitCam2.x = this.m_vCamposTarget.x;
        }
        // Clearing m_bLoadResource lets Update run its state machine from the next frame.
        SceneManage.m_bMainSceneInit = true;
        SceneManage.m_bLoadResource = false;
        StoryRuntime.Get().RunStory();
        SceneManage.PlayBGMusic("worldMap_final", true, 0f);
        base.transform.Find("Canvas/adjust/TreasureBar").gameObject.SetActive(true);
        UpdateDifficultShow();
    }

    /// <summary>
    /// Clears s_bRetry first so the retry runs once, then reopens the prepare window for the
    /// current stage, like a stage tap but without moving the camera.
    /// </summary>
    private void OnRetryStage()
    {
        SceneAreaMap.s_bRetry = false;
        GameStage currentStage = GamePlay.GetCurrentStage();
        if (currentStage != null)
        {
            this.m_PrepareBattle.SetActive(true);
            this.m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnItemClick = new System.Action(this.GotoInventory);
            this.m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnRaidClick = new Action<JsonData>(this.GotoRaidResult);
        }
    }

    /// <summary>
    /// Opens the prepare window only when a current stage exists, wires its item and raid buttons,
    /// and retargets the camera on the last stage.
    /// </summary>
    private void OnStageClick()
    {
        GameStage currentStage = GamePlay.GetCurrentStage();
        if (currentStage != null)
        {
            this.m_PrepareBattle.SetActive(true);
            this.m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnItemClick = new System.Action(this.GotoInventory);
            this.m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnRaidClick = new Action<JsonData>(this.GotoRaidResult);
            this.UpdateCursor();
        }
    }

    /// <summary>
    /// Dispatches on the clicked object's name. Back is ignored while the story locks "bt_back";
    /// Home has no lock check. Each sends its story message before the fading scene change.
    /// </summary>
    private void OnBtClick(GameObject go)
    {
        if (go.name.Equals("btBack"))
        {
            if (!StoryRuntime.Get().IsLock("bt_back"))
            {
                StorySystem.SendGameMessage("bt_back");
                SceneManage.SetNextSceneNameFade("SceneMap", true, false);
            }
        }
        else if (go.name.Equals("btHome"))
        {
            StorySystem.SendGameMessage("bt_home");
            SceneManage.SetNextSceneNameFade("ScenePrepareS", true, false);
        }
        else if (go.name.Equals("border"))
        {
            // The difficulty border hides itself while the selection dialog is open; picking a
            // difficulty shows it again.
            this.m_btDifficultSet.gameObject.SetActive(false);
            this.m_dlgDifficultSelect.SetActive(true);
        }
        else if (go.name.Equals("normal"))
        {
            // Normal is always allowed. Hard checks IsDifficultlyEnable(0) and hell checks
            // IsDifficultlyEnable(1). An accepted choice updates the label, refreshes the map data
            // and saves the difficulty.
            GameMap currentMap = GamePlay.GetCurrentMap();
            this.m_btDifficultSet.gameObject.SetActive(true);
            currentMap.m_nCurrentDifficult = 0;
            this.m_dlgDifficultSelect.SetActive(false);
            this.UpdateDifficultShow();
            this.m_arMap.UpdateData();
            HeroDataBase.get().SaveDifficultly();
        }
        else if (go.name.Equals("hard"))
        {
            GameMap currentMap2 = GamePlay.GetCurrentMap();
            if (currentMap2.IsDifficultlyEnable(0))
            {
                this.m_btDifficultSet.gameObject.SetActive(true);
                currentMap2.m_nCurrentDifficult = 1;
                this.m_dlgDifficultSelect.SetActive(false);
                this.UpdateDifficultShow();
                this.m_arMap.UpdateData();
                HeroDataBase.get().SaveDifficultly();
            }
            else
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_difficulity_lock_title"), GameUtil.TEXT("alert_lock_hard"), null, "UI_12");
            }
        }
        else if (go.name.Equals("hell"))
        {
            GameMap currentMap3 = GamePlay.GetCurrentMap();
            if (currentMap3.IsDifficultlyEnable(1))
            {
                this.m_btDifficultSet.gameObject.SetActive(true);
                currentMap3.m_nCurrentDifficult = 2;
                this.m_dlgDifficultSelect.SetActive(false);
                this.UpdateDifficultShow();
                this.m_arMap.UpdateData();
                HeroDataBase.get().SaveDifficultly();
            }
            else
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_difficulity_lock_title"), GameUtil.TEXT("alert_lock_hell"), null, "UI_12");
            }
        }
    }

    /// <summary>
    /// When a stage was selected (m_nLastStage above -1) and LastPos is not the x = -1000 sentinel,
    /// the target moves there, keeping its z, and is clamped to the box x in [limit2.x, limit1.x]
    /// and y in [limit1.y, limit2.y]. With limit1.x 12, limit2.x -3 and LastPos x 15, the target x
    /// becomes 12. The lower x bound is applied last, so it wins if the limits cross.
    /// </summary>
    private void UpdateCursor()
    {
        if (this.m_arMap.m_nLastStage > -1)
        {
            Vector3 vector = this.m_arMap.LastPos();
            if (vector.x != -1000f)
            {
                vector.z = this.m_vCamposTarget.z;
                this.m_vCamposTarget = vector;
                if (this.m_vCamposTarget.x > this.m_vLimitCam1.x)
                {
                    this.m_vCamposTarget.x = this.m_vLimitCam1.x;
                }
                if (this.m_vCamposTarget.x < this.m_vLimitCam2.x)
                {
                    this.m_vCamposTarget.x = this.m_vLimitCam2.x;
                }
                if (this.m_vCamposTarget.y < this.m_vLimitCam1.y)
                {
                    this.m_vCamposTarget.y = this.m_vLimitCam1.y;
                }
                if (this.m_vCamposTarget.y > this.m_vLimitCam2.y)
                {
                    this.m_vCamposTarget.y = this.m_vLimitCam2.y;
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        // Nothing runs until the bundles and SceneManage are ready and no resource load is in
        // progress.
        if (!ABLoader.IsReady() || !SceneManage.IsReady() || SceneManage.m_bLoadResource)
        {
            return;
        }
        if (this.m_nState == 0)
        {
            this.m_nState = 1;
        }
        else if (this.m_nState == 5)
        {
            this.UpdateCursor();
            // State 5 ends only when the camera sits exactly on its target and no offer or
            // quest-complete dialog is open or was just opened. Short-circuiting lets at most one
            // of them be shown per frame. CamMoving runs after this check, so the check sees the
            // previous frame's position.
            if (this.m_MainCamera.transform.position == this.m_vCamposTarget && SceneManage.m_OfferDlg == null && !SceneManage.ShowOfferDialog() && SceneManage.m_QuestComplete == null && !SceneManage.ShowQuestCompleteDlg())
            {
                this.m_nState = 6;
            }
            this.CamMoving();
        }
        else if (this.m_nState == 6)
        {
            // In state 6 the story updates every frame; a pending retry is handled only while the
            // prepare window is closed.
            this.ProcessCamDrag();
            if (this.m_PrepareBattle.activeSelf)
            {
                StoryRuntime.Get().Update();
            }
            else
            {
                if (SceneAreaMap.s_bRetry)
                {
                    this.OnRetryStage();
                }
                StoryRuntime.Get().Update();
            }
        }
    }

    /// <summary>
    /// Clears both statics so a pending retry or a stuck loading flag doesn't carry over to the
    /// next scene.
    /// </summary>
    private void OnDestroy()
    {
        SceneAreaMap.s_bRetry = false;
        SceneManage.m_bLoadResource = false;
    }

    /// <summary>
    /// Moves each axis of the camera toward the target separately, through MoveToLimitForTiny.
    /// </summary>
    private void CamMoving()
    {
        Vector3 position = this.m_MainCamera.transform.position;
        GameUtil.MoveToLimitForTiny(ref position.x, this.m_vCamposTarget.x, 8f, 0.02f);
        GameUtil.MoveToLimitForTiny(ref position.y, this.m_vCamposTarget.y, 8f, 0.02f);
        GameUtil.MoveToLimitForTiny(ref position.z, this.m_vCamposTarget.z, 8f, 0.02f);
        this.m_MainCamera.transform.position = position;
    }

    /// <summary>
    /// Drag states: 0 is idle, where the camera keeps gliding to its target; 1 is pressed but not
    /// yet moved past the threshold; 2 is dragging. Nothing runs while the story is talking, the
    /// prepare window is open, or a dialog has turned dragging off.
    /// </summary>
    private void ProcessCamDrag()
    {
        if (StoryRuntime.Get().IsTalking() || this.m_PrepareBattle.activeSelf || !m_bCanDrag)
        {
            return;
        }
        if (this.m_nDragState == 0)
        {
            if (GameUtil.IsTouchDown())
            {
                this.m_nDragState = 1;
                this.vOldPosMouse = GameUtil.TouchPos;
            }
            else
            {
                this.CamMoving();
            }
        }
        else if (this.m_nDragState == 1)
        {
            // Releasing before the 12-unit threshold (compared squared, 144) counts as a tap and
            // returns to idle without moving the camera.
            this.vMouseDis = this.vOldPosMouse - GameUtil.TouchPos;
            if (!GameUtil.IsTouchDown())
            {
                this.m_nDragState = 0;
            }
            else if (vMouseDis.sqrMagnitude > 12f * 12f)
            {
                // Resetting the timer and the reference point here makes the first drag frame
                // measure from the point where the threshold was crossed.
                this.m_nDragState = 2;
                this.fTouchTime = 0f;
                this.vOldPosMouse = GameUtil.TouchPos;
            }
        }
        else if (this.m_nDragState == 2)
        {
            Vector3 position = this.m_MainCamera.transform.position;
            // On release comes a flick. vMouseDis is the last frame's delta and fTouchTime is the
            // time since the last still frame. If the delta passes 7 units (49 squared), the
            // target is pushed by delta / time * 0.004; for example, 20 / 0.1 * 0.004 = 0.8 world
            // units. Otherwise the camera stops where it is.
            if (!GameUtil.IsTouchDown())
            {
                this.m_vCamposTarget = position;
                if (vMouseDis.sqrMagnitude > 7f * 7f)
                {
                    if (fTouchTime > 0f)
                    {
                        this.m_vCamposTarget.x += this.vMouseDis.x / this.fTouchTime * 0.004f;
                        this.m_vCamposTarget.y += this.vMouseDis.y / this.fTouchTime * 0.004f;
                        // x is clamped only in the direction of motion, while y is always clamped.
                        if (this.vMouseDis.x > 0f && this.m_vCamposTarget.x > this.m_vLimitCam1.x)
                        {
                            this.m_vCamposTarget.x = this.m_vLimitCam1.x;
                        }
                        if (this.vMouseDis.x < 0f && this.m_vCamposTarget.x < this.m_vLimitCam2.x)
                        {
                            this.m_vCamposTarget.x = this.m_vLimitCam2.x;
                        }
                        if (this.m_vCamposTarget.y < this.m_vLimitCam1.y)
                        {
                            this.m_vCamposTarget.y = this.m_vLimitCam1.y;
                        }
                        if (this.m_vCamposTarget.y > this.m_vLimitCam2.y)
                        {
                            this.m_vCamposTarget.y = this.m_vLimitCam2.y;
                        }
                    }
                    else
                    {
                        this.m_vCamposTarget = position;
                    }
                }
                else
                {
                    this.m_vCamposTarget = position;
                }
                this.m_nDragState = 0;
            }
            else
            {
                // While held, the camera follows the finger by 0.004 world units per unit of touch
                // delta (a delta of 50 gives 0.2). A frame with no movement resets the flick
                // timer.
                this.vMouseDis = this.vOldPosMouse - GameUtil.TouchPos;
                this.fTouchTime += Time.deltaTime;
                if (this.vMouseDis.x == 0f && this.vMouseDis.y == 0f)
                {
                    this.fTouchTime = 0f;
                }
                position.x += this.vMouseDis.x * 0.004f;
                position.y += this.vMouseDis.y * 0.004f;
                // The x clamp applies only in the direction of motion, so a camera already past an
                // x bound is stopped from going further but not pulled back.
                if (this.vMouseDis.x > 0f)
                {
                    if (position.x > this.m_vLimitCam1.x)
                    {
                        position.x = this.m_vLimitCam1.x;
                    }
                }
                else if (this.vMouseDis.x < 0f && position.x < this.m_vLimitCam2.x)
                {
                    position.x = this.m_vLimitCam2.x;
                }
                if (position.y < this.m_vLimitCam1.y)
                {
                    position.y = this.m_vLimitCam1.y;
                }
                if (position.y > this.m_vLimitCam2.y)
                {
                    position.y = this.m_vLimitCam2.y;
                }
            }
            // The reference point is updated every frame in state 2, so vMouseDis is always a
            // per-frame delta.
            this.vOldPosMouse = GameUtil.TouchPos;
            this.m_MainCamera.transform.position = position;
        }
    }

    /// <summary>
    /// Instantiates a new black-market dialog from Resources on every call, without a parent, and
    /// blocks dragging until its OnClose handler runs.
    /// </summary>
    private void ShowBlackMarket()
    {
        m_bCanDrag = false;
        GameObject obj = (GameObject)Resources.Load("UI/black_market/blackmarket_dlg");
        obj = GameObject.Instantiate(obj);
        BlackMarketDialog dlg = obj.GetComponent<BlackMarketDialog>();
        dlg.OnClose = () => { m_bCanDrag = true; };
    }
}
