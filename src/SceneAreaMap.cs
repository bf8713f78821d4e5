/*
 * Runs the adventure area-map scene, where the camera pans over a stage map, the player picks a
 * stage to battle and sets a difficulty. Start builds the HUD, remembers the current zone and map,
 * and loads the map prefab asynchronously. PrepareDone then swaps that prefab in for the
 * placeholder and works out the camera target and limits. Update runs a small state machine: it
 * glides the camera to the last stage, then hands control to touch dragging and the story runtime.
 * Inventory and raid results open as additive scenes that hide this scene's root and call back
 * here to reactivate it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using LitJson;

public class SceneAreaMap : SceneManage
{
    private Camera m_MainCamera;
    /// <summary>
    /// Going by the clamps below, limit 1 holds the largest allowed camera x and the smallest y,
    /// and limit 2 the smallest x and the largest y.
    /// </summary>
    private Vector3 m_vLimitCam1;
    private Vector3 m_vLimitCam2;
    /// <summary>
    /// Map-edge markers. PrepareDone turns them through the viewport into the camera-centre limits
    /// above.
    /// </summary>
    private Vector3 m_vLimitCam1X;
    private Vector3 m_vLimitCam2X;
    /// <summary>
    /// Static, so it outlives the scene: only the first visit takes the start-camera position, and
    /// later visits snap back to the remembered target.
    /// </summary>
    static internal bool bFirstTime = true;
    /// <summary>
    /// Where the camera is heading. CamMoving and the drag code move the camera toward it, and it
    /// persists across visits because it is static.
    /// </summary>
    static private Vector3 m_vCamposTarget;
    /// <summary>
    /// When set, state 6 of Update reopens the prepare-battle dialog once. OnRetryStage and
    /// OnDestroy clear it.
    /// </summary>
    static internal bool s_bRetry = false;
    HudInput m_btBack;
    HudInput m_btHome;
    HudInput m_btDifficultSet;
    HudInput m_btDifficultNormal;
    HudInput m_btDifficultHard;
    HudInput m_btDifficultHell;
    /// <summary>
    /// Scene state: 0 and 1 do nothing further, PrepareDone sets 5 (camera gliding to the last
    /// stage), and 5 moves to 6 (free dragging plus story updates).
    /// </summary>
    int m_nState;
    GameObject m_PrepareBattle;
    GameObject m_dlgDifficultSelect;
    GameObject[] m_difficultShows = null;
    FriendToBattleBox m_FriendBattleSelect;
    AreaMapProcess m_arMap = null;


    /// <summary>
    /// Zone and map ids captured in Start so RestoreZoneAndMap can put them back later.
    /// </summary>
    class LastAdventureMap
    {
        public int nZoneId;
        public int MapId;        
    }

    static LastAdventureMap s_lastAdventureMap = null;
    /// <summary>
    /// Does nothing until Start has run at least once; after that it restores the ids from the
    /// latest visit.
    /// </summary>
    static public void RestoreZoneAndMap()
    {
        if (s_lastAdventureMap != null)
        {
            GamePlay.data.CurrentZoneId = s_lastAdventureMap.nZoneId;
            GamePlay.data.CurrentMapId = s_lastAdventureMap.MapId;
        }
    }

    /// <summary>
    /// Sets up everything that does not depend on the map prefab, and leaves the Home and Back
    /// buttons disabled until PrepareDone finishes.
    /// </summary>
    public override void Start()
    {
        base.Start();
        GamePlay.m_nCurrentAdventureMode = 1;
        GamePlay.m_jsRival = null;
        GamePlay.m_jsFriendUse = null;

        // If the asset bundles are not ready, none of the setup below happens and every field
        // stays unset.
        if (!ABLoader.IsReady())
        {
            return;
        }
        StoryRuntime.Get().StopStory();

        m_MainCamera = Camera.main;
        m_vLimitCam1 = GameObject.Find("limitcam_1").transform.position;
        m_vLimitCam2 = GameObject.Find("limitcam_2").transform.position;
        m_vLimitCam1X = GameObject.Find("limitcam_1x").transform.position;
        m_vLimitCam2X = GameObject.Find("limitcam_2x").transform.position;
        GameMap map = GamePlay.GetCurrentMap();

        // Captured on each visit, so RestoreZoneAndMap always returns to the most recently opened
        // zone and map.
        s_lastAdventureMap = new LastAdventureMap();
        s_lastAdventureMap.nZoneId = GamePlay.data.CurrentZoneId;
        s_lastAdventureMap.MapId = GamePlay.data.CurrentMapId;

        m_difficultShows = new GameObject[3];//normal hard hell
        m_difficultShows[0] = transform.Find("Canvas/adjust/levelAdjust/border/text_normal").gameObject;
        m_difficultShows[1] = transform.Find("Canvas/adjust/levelAdjust/border/text_hard").gameObject;
        m_difficultShows[2] = transform.Find("Canvas/adjust/levelAdjust/border/text_hell").gameObject;
        m_dlgDifficultSelect = transform.Find("Canvas/adjust/levelAdjust/dialog_dificult_select").gameObject;

        m_btBack = GameObject.Find("btBack").GetComponent<HudInput>();
        m_btHome = GameObject.Find("btHome").GetComponent<HudInput>();
        // Disabled here so neither button can leave the scene while the map prefab is still
        // loading.
        m_btHome.m_bEnable = false;
        m_btBack.m_bEnable = false;
        m_dlgDifficultSelect.SetActive(false);
        m_btBack.SetMouseUpCallback((GameObject go) =>
        {
            OnBtClick(go);
        });
        m_btHome.SetMouseUpCallback((GameObject go) =>
        {
            OnBtClick(go);
        });

        m_btDifficultSet = transform.Find("Canvas/adjust/levelAdjust/border").GetComponent<HudInput>();
        m_btDifficultNormal = transform.Find("Canvas/adjust/levelAdjust/dialog_dificult_select/normal").GetComponent<HudInput>();
        m_btDifficultHard = transform.Find("Canvas/adjust/levelAdjust/dialog_dificult_select/hard").GetComponent<HudInput>();
        m_btDifficultHell = transform.Find("Canvas/adjust/levelAdjust/dialog_dificult_select/hell").GetComponent<HudInput>();
        m_btDifficultSet.SetMouseUpCallback((GameObject go) =>
        {
            OnBtClick(go);
        });
        m_btDifficultNormal.SetMouseUpCallback((GameObject go) =>
        {
            OnBtClick(go);
        });
        m_btDifficultHard.SetMouseUpCallback((GameObject go) =>
        {
            OnBtClick(go);
        });
        m_btDifficultHell.SetMouseUpCallback((GameObject go) =>
        {
            OnBtClick(go);
        });

        m_PrepareBattle = transform.Find("PrepareBattleWindow").gameObject;
        m_PrepareBattle.SetActive(false);

        Transform trTreasure = transform.Find("Canvas/adjust/TreasureBar");
        trTreasure.gameObject.SetActive(false);

        m_nState = 0;

        SceneBattle.s_strFromScene = string.Empty;
        UIBattleMoney.ResetGoldGet();

        // The scene's ChatBox is replaced by a fresh instance from Resources that reuses the old
        // canvas's world camera and the same name, so ShowChatBox can still find it by path.
        GameObject goOldChatBox = transform.Find("ChatBox").gameObject;
        Camera camChatBox = transform.Find("ChatBox").GetComponent<Canvas>().worldCamera;            

        GameObject goNewChatBox = (GameObject)Instantiate(Resources.Load("UI/chat/ChatBox"));

        goNewChatBox.GetComponent<Canvas>().worldCamera = camChatBox;            
        goNewChatBox.transform.parent = transform;            
        goNewChatBox.name = "ChatBox";
        goNewChatBox.SetActive(false);

        Destroy(goOldChatBox);
      

        HudInput hudChat = transform.Find("PlayerConsole/bt_chat").GetComponent<HudInput>();
        hudChat.SetMouseUpCallback((GameObject g) =>
        {
            ShowChatBox();
        });

        HudInput hudBlackMarket = transform.Find("PlayerConsole/bt_blackmarket").GetComponent<HudInput>();
        hudBlackMarket.SetMouseUpCallback((GameObject g) =>
        {

            ShowBlackMarket();
        });

        // Update returns early while this flag is set, so the state machine stays idle until
        // PrepareDone clears it.
        SceneManage.m_bLoadResource = true;
        StartCoroutine(ABLoader.InstFromAssetBundleAsync(map.Prefab.ToLower(), map.Prefab.ToLower(), PrepareDone, 0));
    }

    /// <summary>
    /// Turns camera dragging off while the chat box is open. The dialog's OnClose callback turns it
    /// back on.
    /// </summary>
    void ShowChatBox()
    {
        ChatBox dlg = transform.Find("ChatBox").GetComponent<ChatBox>();
        dlg.gameObject.SetActive(true);
        
        m_bCanDrag = false;
        dlg.OnClose = () =>
        {
            m_bCanDrag = true;
        };
    }

    /// <summary>
    /// The inventory opens only once the player has passed map "10"; otherwise a message box
    /// explains why it is locked.
    /// </summary>
    void GotoInventory()
    {
        if (GamePlay.data.Player.IsPassedMap("10"))
        {
            SceneManager.LoadSceneAsync("SceneInventory", LoadSceneMode.Additive);
            InventoryDialog.s_acAfterInvLoadDone = AfterAddingSceneLoadDone;
            InventoryDialog.s_acBackFromInv = BackFromAddingScene;
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("alert_inven_header"), GameUtil.TEXT("alert_inven_desc"), null);
        }
    }

    void GotoRaidResult(JsonData jsRaid)
    {        
        SceneManager.LoadSceneAsync("SceneRaidResult", LoadSceneMode.Additive);
        DialogRaidResult.m_jsRaid = jsRaid;

        DialogRaidResult.s_acAfterRaidResultLoadDone = AfterAddingSceneLoadDone;
        DialogRaidResult.s_acBackFromRaidResult = BackFromAddingScene;
    }

    /// <summary>
    /// Called by the additive scene on its way back: makes this the current scene again, re-shows
    /// its root, refreshes the stage markers and shows any pending quest-complete dialog.
    /// </summary>
    public void BackFromAddingScene()
    {
        SceneManage.m_CurScene = this;
        gameObject.SetActive(true);
        m_arMap.UpdateStage();
        SceneManage.ShowQuestCompleteDlg();
    }

    /// <summary>
    /// Hides this scene's root while an additive scene covers it; BackFromAddingScene undoes this.
    /// </summary>
    public void AfterAddingSceneLoadDone()
    {
        gameObject.SetActive(false);			
    }

    /// <summary>
    /// Shows only the label whose index matches the map's current difficulty, 0 to 2; any other
    /// value hides all three.
    /// </summary>
    void UpdateDifficultShow()
    {
        GameMap currentMap = GamePlay.GetCurrentMap();
        Transform trTreasure = transform.Find("Canvas/adjust/TreasureBar");
        trTreasure.GetComponent<AdventureTreasureBar>().UpdateBar();
        for (int i = 0; i < 3; ++i)
        {
            if (currentMap.m_nCurrentDifficult == i)
            {
                m_difficultShows[i].SetActive(true);
            }
            else
            {
                m_difficultShows[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Callback for the async prefab load. The loaded map takes the placeholder's pose and parent,
    /// and its own limit and start markers, when present, override the ones read in Start.
    /// </summary>
    void PrepareDone(GameObject go, int nTag)
    {
        GameMap map = GamePlay.GetCurrentMap();
        GameObject oldMap = GameObject.Find("areaMap");
        GameObject objMap = go;
        objMap.transform.position = oldMap.transform.position;
        objMap.transform.rotation = oldMap.transform.rotation;
        objMap.transform.parent = transform;
        m_arMap = objMap.GetComponent<AreaMapProcess>();
        objMap.name = map.Prefab.ToLower();
        Destroy(oldMap);

        m_arMap.m_CallBackClick = OnStageClick;

        UnityEngine.Transform tranLimit1 = objMap.transform.Find("limitcam_1");
        UnityEngine.Transform tranLimit2 = objMap.transform.Find("limitcam_2");
        UnityEngine.Transform tranStartCam = objMap.transform.Find("startcam");
        // Only the first marker of each pair is checked; the second is assumed to exist alongside
        // it.
        if (tranLimit1 != null)
        {
            m_vLimitCam1 = tranLimit1.position;
            m_vLimitCam2 = tranLimit2.position;
        }
        tranLimit1 = objMap.transform.Find("limitcam_1x");
        tranLimit2 = objMap.transform.Find("limitcam_2x");
        if (tranLimit1 != null)
        {
            m_vLimitCam1X = tranLimit1.transform.position;
            m_vLimitCam2X = tranLimit2.transform.position;    
        }

        // On the first visit the target is set but the camera is not moved, so state 5 glides it
        // there. On later visits the camera snaps straight to the stored target. In every case z
        // is taken from limit 1.
        if (tranStartCam != null)
        {
            if (bFirstTime)
            {
                bFirstTime = false;
                m_vCamposTarget = tranStartCam.position;
                m_vCamposTarget.z = m_vLimitCam1.z;
            }
            else
            {
                m_vCamposTarget.z = m_vLimitCam1.z;
                m_MainCamera.transform.position = m_vCamposTarget;
            }
            Destroy(tranStartCam.gameObject);
        }
        else
        {
            if (bFirstTime)
            {
                bFirstTime = false;
                m_vCamposTarget = m_MainCamera.transform.position;
                m_vCamposTarget.z = m_vLimitCam1.z;
            }
            else
            {
                m_vCamposTarget.z = m_vLimitCam1.z;
                m_MainCamera.transform.position = m_vCamposTarget;
            }
        }

        m_btHome.m_bEnable = true;
        m_btBack.m_bEnable = true;
        m_nState = 5;

        //*** for tablet ***************************************************/
        Vector3 vViewPort1 = m_MainCamera.WorldToViewportPoint(m_vLimitCam1X);
        Vector3 vViewPort2 = m_MainCamera.WorldToViewportPoint(m_vLimitCam2X);
        // fValue is the map's width measured in screen widths. Example: edges at viewport x 1.8
        // and -0.4 give 2.2, so the limits are pulled in by half a screen to 1.3 and 0.1. The
        // camera centre then never shows past the map edge, and y is pulled in the same way.
        float fValue = vViewPort1.x - vViewPort2.x;
        if (fValue > 1f)
        {
            vViewPort1.x = vViewPort1.x - 0.5f;
            vViewPort1.y = vViewPort1.y + 0.5f;
            m_vLimitCam1 = m_MainCamera.ViewportToWorldPoint(vViewPort1);

            vViewPort2.x = vViewPort2.x + 0.5f;
            vViewPort2.y = vViewPort2.y - 0.5f;
            m_vLimitCam2 = m_MainCamera.ViewportToWorldPoint(vViewPort2);
        }
        else
        {
            // When the map fits within one screen width, both x limits equal the target x, which
            // locks horizontal panning.
            m_vLimitCam1.x = m_vCamposTarget.x;
            m_vLimitCam2.x = m_vCamposTarget.x;
        }

        // Clearing m_bLoadResource lets Update start running the state machine from the next
        // frame.
        SceneManage.m_bMainSceneInit = true;
        SceneManage.m_bLoadResource = false;
        StoryRuntime.Get().RunStory();
        SceneManage.PlayBGMusic("worldMap_final");
        Transform trTreasure = transform.Find("Canvas/adjust/TreasureBar");
        trTreasure.gameObject.SetActive(true);
        UpdateDifficultShow();
    }

    /// <summary>
    /// Clears the retry flag first so the dialog opens only once. If no current stage exists,
    /// nothing opens.
    /// </summary>
    void OnRetryStage()
    {
        s_bRetry = false;
        GameStage stage = GamePlay.GetCurrentStage();

        if (stage!=null)
        {
            m_PrepareBattle.SetActive(true);
            m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnItemClick = GotoInventory;
            m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnRaidClick = GotoRaidResult;

        }
    }

    /// <summary>
    /// Called by the map when a stage is tapped. It opens the prepare-battle dialog, wires its
    /// inventory and raid actions, and re-aims the camera at the last stage.
    /// </summary>
    void OnStageClick()
    {
        GameStage stage = GamePlay.GetCurrentStage();

        if (stage!=null)
        {
            m_PrepareBattle.SetActive(true);
            m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnItemClick = GotoInventory;
            m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnRaidClick = GotoRaidResult;
            UpdateCursor();
        }

    }

    /// <summary>
    /// Dispatches on the clicked object's name. Back is ignored while the story locks "bt_back",
    /// but Home has no such check.
    /// </summary>
    void OnBtClick(GameObject go)
    {
        if (go.name.Equals("btBack"))
        {
            if (!StoryRuntime.Get().IsLock("bt_back"))
            {
                StorySystem.SendGameMessage("bt_back");
                SceneManage.SetNextSceneNameFade("SceneMap", true);
            }
        }
        else if (go.name.Equals("btHome"))
        {            
            StorySystem.SendGameMessage("bt_home");
            SceneManage.SetNextSceneNameFade("ScenePrepareS", true);
        }
        else if (go.name.Equals("border"))
        {
            m_btDifficultSet.gameObject.SetActive(false);
            m_dlgDifficultSelect.SetActive(true);
        }
        else if (go.name.Equals("normal"))
        {
            GameMap map = GamePlay.GetCurrentMap();
            m_btDifficultSet.gameObject.SetActive(true);
            map.m_nCurrentDifficult = 0;
            m_dlgDifficultSelect.SetActive(false);
            UpdateDifficultShow();
            m_arMap.UpdateData();
            HeroDataBase.get().SaveDifficultly();
        }
        else if (go.name.Equals("hard"))
        {
            GameMap map = GamePlay.GetCurrentMap();

            // Hard depends on IsDifficultlyEnable(0) and hell on IsDifficultlyEnable(1). When it
            // is locked, a message appears and the selection dialog stays open with the difficulty
            // unchanged.
            bool bOpen = map.IsDifficultlyEnable(0);
            if (!bOpen)
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_difficulity_lock_title"), GameUtil.TEXT("alert_lock_hard"), null);
                return;
            }


            m_btDifficultSet.gameObject.SetActive(true);
            map.m_nCurrentDifficult = 1;
            m_dlgDifficultSelect.SetActive(false);
            UpdateDifficultShow();
            m_arMap.UpdateData();
            HeroDataBase.get().SaveDifficultly();          
        }
        else if (go.name.Equals("hell"))
        {
            GameMap map = GamePlay.GetCurrentMap();

            bool bOpen = map.IsDifficultlyEnable(1);
            if (!bOpen)
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("alert_difficulity_lock_title"), GameUtil.TEXT("alert_lock_hell"), null);
                return;
            }


            m_btDifficultSet.gameObject.SetActive(true);
            map.m_nCurrentDifficult = 2;
            m_dlgDifficultSelect.SetActive(false);
            UpdateDifficultShow();
            m_arMap.UpdateData();
            HeroDataBase.get().SaveDifficultly();
        }
    }

    /// <summary>
    /// Aims the camera target at the map's last stage, keeping the current z and clamping x and y
    /// to the limits. A returned x of -1000 leaves the target unchanged.
    /// </summary>
    void UpdateCursor()
    {
        if (m_arMap.m_nLastStage >-1)
        {
            Vector3 vCur = m_arMap.LastPos();
            if (vCur.x != -1000)
            {
                vCur.z = m_vCamposTarget.z;
                m_vCamposTarget = vCur;       
                if ( m_vCamposTarget.x  > m_vLimitCam1.x)
                {
                    m_vCamposTarget.x = m_vLimitCam1.x;
                }
                if (m_vCamposTarget.x < m_vLimitCam2.x)
                {
                    m_vCamposTarget.x = m_vLimitCam2.x;
                }
                if (m_vCamposTarget.y < m_vLimitCam1.y)
                {
                    m_vCamposTarget.y = m_vLimitCam1.y;
                }
                if (m_vCamposTarget.y > m_vLimitCam2.y)
                {
                    m_vCamposTarget.y = m_vLimitCam2.y;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing while bundles, the base scene or the map prefab are still loading.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (!ABLoader.IsReady() || !IsReady() || m_bLoadResource)
        {
            return;
        }

        if (m_nState == 0)
        {
            m_nState = 1;
        }
        else if (m_nState == 5)
        {
            UpdateCursor();
            {
                // Called each frame, so the target keeps tracking the last stage until the camera
                // arrives. The state moves on only when no offer or quest dialog is open and none
                // is started; the show calls run only if the earlier checks pass.
                if ( m_MainCamera.transform.position == m_vCamposTarget && m_OfferDlg == null && !ShowOfferDialog() 
                        && m_QuestComplete == null && !ShowQuestCompleteDlg())
                {
                    m_nState = 6;
                }
            }            
            CamMoving();
        }
        else if (m_nState == 6)
        {        
            ProcessCamDrag();

          
                        
            // While the prepare-battle dialog is open, the story still updates but retry handling
            // is skipped.
            if (m_PrepareBattle.activeSelf)
            {
                StoryRuntime.Get().Update();              
                return;
            }
            
            //retry back
            if (s_bRetry)
            {
                OnRetryStage();       
            }
            
            StoryRuntime.Get().Update();

        }

    }

    /// <summary>
    /// Clears the shared static flags so a later scene is not blocked by a retry or an unfinished
    /// load left from this one.
    /// </summary>
    void OnDestroy()
    {
        s_bRetry = false;
        m_bLoadResource = false;
    }

    /// <summary>
    /// Moves each axis separately toward the target using the GameUtil helper with the same two
    /// parameters.
    /// </summary>
    void CamMoving()
    {
        Vector3 vCurPos = m_MainCamera.transform.position;

        GameUtil.MoveToLimitForTiny(ref vCurPos.x, m_vCamposTarget.x, 8, 0.02f);
        GameUtil.MoveToLimitForTiny(ref vCurPos.y, m_vCamposTarget.y, 8, 0.02f);
        GameUtil.MoveToLimitForTiny(ref vCurPos.z, m_vCamposTarget.z, 8, 0.02f);
        m_MainCamera.transform.position = vCurPos;
    }

    
    /// <summary>
    /// Drag state: 0 means idle (camera glides to its target), 1 means pressed but not yet
    /// dragging, and 2 means dragging.
    /// </summary>
    int m_nDragState = 0;
    Vector3 vOldPosMouse;
    Vector3 vMouseDis = new Vector3();
    float fTouchTime = 0;
    private bool m_bCanDrag = true;
    
    /// <summary>
    /// Dragging is blocked while the story is talking, the prepare dialog is open, or a chat or
    /// black-market dialog has turned m_bCanDrag off.
    /// </summary>
    void ProcessCamDrag()
    {
        if (StoryRuntime.Get().IsTalking() || m_PrepareBattle.activeSelf ||!m_bCanDrag)
        {
            return;
        }

        if (m_nDragState == 0)
        {
            if (GameUtil.IsTouchDown())
            {
                m_nDragState = 1;
                vOldPosMouse = GameUtil.TouchPos;
            }
            else
            {
                CamMoving();
            }
        }
        else if (m_nDragState == 1)
        {
            // In state 1 this is the distance from the press point. Releasing before it reaches 12
            // pixels cancels the press without any panning.
            vMouseDis = vOldPosMouse - GameUtil.TouchPos;
            if (!GameUtil.IsTouchDown())
            {
                m_nDragState = 0;
            }
            else if (vMouseDis.sqrMagnitude > 12 * 12)
            {
               
                // The timer and reference point are reset so the fling speed counts only from the
                // moment dragging starts.
                m_nDragState = 2;
                fTouchTime = 0;
                vOldPosMouse = GameUtil.TouchPos;
            }
        }
        else if (m_nDragState == 2)//touch down
        {
            Vector3 vCurPos = m_MainCamera.transform.position;
            if (!GameUtil.IsTouchDown())
            {
                // On release, the fling starts from the camera's current position. Short last
                // moves of 7 pixels or less, or a zero timer, stop the camera where it is.
                m_vCamposTarget = vCurPos;
                if (vMouseDis.sqrMagnitude > 7 * 7)
                {
                    if (fTouchTime > 0)
                    {
                        // Fling equals the last frame's pixel delta divided by the time since the
                        // finger last paused, times 0.004. Example: 20 pixels over 0.05 s gives
                        // 400 px/s, so the target moves 1.6 units. X is clamped only on the side
                        // it moves toward, while y is clamped on both sides.
                        m_vCamposTarget.x += (vMouseDis.x / fTouchTime) * 0.004f;
                        m_vCamposTarget.y += (vMouseDis.y / fTouchTime) * 0.004f;
                        if (vMouseDis.x > 0)
                        {

                            if (m_vCamposTarget.x > m_vLimitCam1.x)
                            {
                                m_vCamposTarget.x = m_vLimitCam1.x;
                            }
                        }

                        if (vMouseDis.x < 0)
                        {
                            if (m_vCamposTarget.x < m_vLimitCam2.x)
                            {
                                m_vCamposTarget.x = m_vLimitCam2.x;
                            }
                        }

                        if (m_vCamposTarget.y < m_vLimitCam1.y)
                        {
                            m_vCamposTarget.y = m_vLimitCam1.y;
                        }
                        if (m_vCamposTarget.y > m_vLimitCam2.y)
                        {
                            m_vCamposTarget.y = m_vLimitCam2.y;
                        }
                    }
                    else
                    {
                        m_vCamposTarget = vCurPos;
                    }
                }
                else
                {
                    m_vCamposTarget = vCurPos;
                }
                m_nDragState = 0;
            }
            else
            {
                // The delta is old minus new, so the map follows the finger: moving the touch to
                // the right lowers camera x.
                vMouseDis = vOldPosMouse - GameUtil.TouchPos;
                fTouchTime += Time.deltaTime;

                // A still frame resets the timer, so a later fling is measured from the last pause
                // and not from the start of the drag.
                if (vMouseDis.x == 0 && vMouseDis.y == 0)
                {
                    fTouchTime = 0;
                }
                // While held, the camera follows the finger directly at 0.004 world units per
                // pixel, clamped the same way as the fling.
                vCurPos.x += vMouseDis.x * 0.004f;
                vCurPos.y += vMouseDis.y * 0.004f;

                if (vMouseDis.x > 0)
                {
                   
                    if (vCurPos.x > m_vLimitCam1.x)
                    {
                        vCurPos.x = m_vLimitCam1.x;
                    }
                }
                else if (vMouseDis.x < 0)
                {
                    if (vCurPos.x < m_vLimitCam2.x)
                    {
                        vCurPos.x = m_vLimitCam2.x;
                    }
                }

                if (vCurPos.y < m_vLimitCam1.y)
                {
                    vCurPos.y = m_vLimitCam1.y;
                }
                if (vCurPos.y > m_vLimitCam2.y)
                {
                    vCurPos.y = m_vLimitCam2.y;
                }
            }
            // Runs on the release frame too, where vCurPos still holds the unmoved camera
            // position.
            vOldPosMouse = GameUtil.TouchPos;
            m_MainCamera.transform.position = vCurPos;
        }
    }

    /// <summary>
    /// Creates a new black-market dialog on every call and turns dragging off until that dialog's
    /// OnClose runs.
    /// </summary>
    void ShowBlackMarket()
    {
        m_bCanDrag = false;
        GameObject getGO = (GameObject)Resources.Load("UI/black_market/blackmarket_dlg");
        getGO = GameObject.Instantiate(getGO);
        BlackMarketDialog dlg = getGO.GetComponent<BlackMarketDialog>();
        
        dlg.OnClose = () =>
        {
            m_bCanDrag = true;          
        };
    }
}
