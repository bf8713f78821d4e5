/*
 * Runs the world map scene: Start wires up ten place buttons, each with its own lock icon, plus
 * the back, chat and black-market buttons, swaps in a fresh chat box and starts the story runtime.
 * Update plays the map music once, then drives a touch state machine in ProcessCamDrag that pans
 * the camera inside the box set by the limitcam_1 and limitcam_2 objects and eases it toward
 * m_vCamposTarget. After each drag step, UpdateCurrentCursorPos keeps the arrow on the current
 * map's button and moves each lock icon over its button in UI camera space. Opening the chat or
 * the black market clears m_bCanDrag, and their OnClose callbacks set it again.
 */
using UnityEngine;
public partial class SceneMap : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across loads of this scene; only the first Start takes the
    /// camera's placed position as the pan target.
    /// </summary>
    static public bool bFirstTime = true;

    private void Start()
    {
        // Nothing is set up until ABLoader reports ready.
        if(!ABLoader.IsReady()) return;

        GamePlay.m_nCurrentAdventureMode = 0;

        m_Btn = new MenuButton[10];
        m_lockIcon = new GameObject[10];

        m_MainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();
        
        m_BtBack = GameObject.Find("back").GetComponent<HudInput>();
        m_BtBack.SetMouseUpCallback((GameObject go) => {
            OnButtonBack();
        });

        m_vLimitCam1 = GameObject.Find("limitcam_1").transform.position;
        m_vLimitCam2 = GameObject.Find("limitcam_2").transform.position;

        m_currentPosArrow = (GameObject)GameObject.Instantiate(Resources.Load("arrow/ArrowCursorWorldMap"));
        
        m_chickyEvent = GameObject.Find("ChickyEvent");
        ShowChickyEvent();

        // On the first visit the camera's placed position becomes the target; on later visits the
        // camera is put straight at m_vCamposTarget rather than easing there.
        if (bFirstTime)
        {
            bFirstTime = false;
            m_vCamposTarget = m_MainCamera.transform.position;
        }
        else m_MainCamera.transform.position = m_vCamposTarget;

        GameObject LockBt = (GameObject)Resources.Load("UI/worldMap/LockButton");
        for (int i = 0; i < m_Btn.Length; i++)
        {
            // Buttons are found as Place_1 to Place_10, while map indices here run from 0 to 9.
            m_Btn[i] = GameObject.Find("Place_" + (i + 1)).GetComponent<MenuButton>();
            m_Btn[i].m_CBOnClick = OnBtCLick;
            
            GameMap gMap = HeroDataBase.Map(0, i);
            
            m_lockIcon[i] = (GameObject)GameObject.Instantiate(LockBt);
            // A place counts as unlocked when stage 0 of map i is enabled, and then its lock icon
            // is hidden; otherwise the icon stays visible and the button's m_bEnable is cleared.
            if (gMap.GetStage(0).IsEnable()) m_lockIcon[i].SetActive(false);
            else m_Btn[i].m_bEnable = false;
        }

        GameObject goArea;
        for (int i = 0; i < 10; i++)
        {
            // Label objects are numbered from 0 but show chapter numbers from 1, so
            // worldMapText_01_0 shows chapter 1.
            goArea = GameObject.Find("worldMapText_01_" + i + "/text_chapter");
            goArea.GetComponent<TypogenicText>().Text = GameUtil.TEXT("adventure_worldmap_chapter", i + 1);
        }

        UpdateCurrentCursorPos();

        // The ChatBox placed in the scene is replaced by a new prefab instance: its Canvas camera
        // is read first and passed to the new one, and the new one takes the name ChatBox so the
        // chat button's lookup by name finds it.
        GameObject go = transform.Find("ChatBox").gameObject;
        Camera uiCamera = transform.Find("ChatBox").GetComponent<Canvas>().worldCamera;

        GameObject goChatBox = (GameObject)Instantiate(Resources.Load("UI/chat/ChatBox"));
        goChatBox.GetComponent<Canvas>().worldCamera = uiCamera;

        goChatBox.transform.parent = transform;
        goChatBox.name = "ChatBox";
        goChatBox.SetActive(false);

        // The old chat box is destroyed only after its camera has been copied.
        Destroy(go);

        // Opening the chat stops map dragging until the chat box calls OnClose.
        HudInput buttonChat = transform.Find("PlayerConsole/bt_chat").GetComponent<HudInput>();
        buttonChat.SetMouseUpCallback((GameObject g) => {
            ChatBox chatbox = transform.Find("ChatBox").GetComponent<ChatBox>();
            chatbox.gameObject.SetActive(true);
            m_bCanDrag = false;

            chatbox.OnClose = () => {
                m_bCanDrag = true;
            };

        });

        HudInput buttonBlackMarket = transform.Find("PlayerConsole/bt_blackmarket").GetComponent<HudInput>();
        buttonBlackMarket.SetMouseUpCallback((GameObject g) => {
            m_bCanDrag = false;
            ShowBlackMarket();

        });

        SceneManage.m_bMainSceneInit = true;

        StoryRuntime.Get().RunStory();
    }

    private void Update()
    {
        // State -1 starts the looping map music once and moves to 0, and input is handled only in
        // state 0.
        if (m_nState == -1)
        {
            SceneManage.PlayBGMusic("worldMap_final", true);
            m_nState = 0;
        }
        else if (m_nState == 0)
        {
            if (Input.touchCount > 10000)
            {
                m_nDragState = 0;
                Vector2 ta = Input.touches[0].position;
                Vector2 tb = Input.touches[1].position;


                if (m_nPitchState == 0)
                {
                    fOldTouchDis = (tb - ta).magnitude;
                    m_nPitchState = 1;
                }
                else if (m_nPitchState == 1)
                {
                    float fDis = (tb - ta).magnitude;
                    float dif = fDis - fOldTouchDis;
                    fOldTouchDis = fDis;

                    m_vCamposTarget.y -= dif * 0.005f;

                    if (m_vCamposTarget.y > m_vLimitCam1.y) m_vCamposTarget.y = m_vLimitCam1.y;
                    else if (m_vCamposTarget.y < m_vLimitCam2.y) m_vCamposTarget.y = m_vLimitCam2.y;

                    Vector3 curCampos = m_MainCamera.transform.position;

                    GameUtil.MoveToLimitForTiny(ref curCampos.y, m_vCamposTarget.y, 7.0f, 0.02f);

                    m_MainCamera.transform.position = curCampos;
                }
            }
            else
            {
                m_nPitchState = 0;
                ProcessCamDrag();
            }
        }

        StoryRuntime.Get().Update();
    }

    /// <summary>
    /// Indexes m_Btn with GamePlay.data.CurrentMapId, so the stored map id must be between 0 and 9.
    /// </summary>
    void UpdateCurrentCursorPos()
    {
        nCurrentStage = GamePlay.data.CurrentMapId;
        Vector3 worldPos = m_MainCamera.WorldToViewportPoint(m_Btn[nCurrentStage].transform.position);
        worldPos.y += 0.07f;
        m_currentPosArrow.transform.position = m_Btn[nCurrentStage].transform.position;
        


        Vector3 uiWorldPos;
        for (int i = 0; i < m_lockIcon.Length; i++)
        {
            // Each lock icon follows its button: world position to main-camera viewport, then to a
            // UI-camera world point, with z forced to 0.
            worldPos = m_MainCamera.WorldToViewportPoint(m_Btn[i].transform.position);
            uiWorldPos = m_uiCam.ViewportToWorldPoint(worldPos);
            uiWorldPos.z = 0;
            m_lockIcon[i].transform.position = uiWorldPos;
        }
    }

    /// <summary>
    /// Choosing a place opens its area map at zone 0 and sets SceneAreaMap.bFirstTime before the
    /// fade starts.
    /// </summary>
    void OnBtCLick(int nId)
    {
        GamePlay.data.CurrentMapId = nId;
        GamePlay.data.CurrentZoneId = 0;
        SceneAreaMap.bFirstTime = true;
        SceneManage.SetNextSceneNameFade("SceneAreaMap");
    }

    /// <summary>
    /// Touch state machine with three states: 0 is idle and eases the camera toward
    /// m_vCamposTarget, 1 is a touch that has moved no more than 12 units from where it began, and
    /// 2 is dragging. Story dialogue or a cleared m_bCanDrag holds it in whatever state it is in.
    /// </summary>
    void ProcessCamDrag()
    {
        if (StoryRuntime.Get().IsTalking() || !m_bCanDrag) return ;

        if (m_nDragState == 0)
        {
            // Idle turns every button collider back on, undoing the change made when a drag
            // starts.
            for (int i = 0; i < m_Btn.Length; i++)
                m_Btn[i].GetComponent<Collider2D>().enabled = true;

            if (GameUtil.IsTouchDown())
            {
                m_nDragState = 1;
                vOldPosMouse = GameUtil.TouchPos;
            }

            Vector3 vCurpos = m_MainCamera.transform.position;
            GameUtil.MoveToLimitForTiny(ref vCurpos.x, m_vCamposTarget.x, 8.0f, 0.02f);
            GameUtil.MoveToLimitForTiny(ref vCurpos.y, m_vCamposTarget.y, 8.0f, 0.02f);
            GameUtil.MoveToLimitForTiny(ref vCurpos.z, m_vCamposTarget.z, 8.0f, 0.02f);

            m_MainCamera.transform.position = vCurpos;
        }
        else if (m_nDragState == 1)
        {
            vMouseDis = vOldPosMouse - GameUtil.TouchPos;

            // Colliders stay on while the touch can still be a tap.
            for (int i = 0; i < m_Btn.Length; i++)
                m_Btn[i].GetComponent<Collider2D>().enabled = true;


            if (!GameUtil.IsTouchDown())
            {
                m_nDragState = 0;
            }
            else if (vMouseDis.sqrMagnitude > 12.0f * 12.0f)
            {
                // Once the touch moves past 12 units it becomes a drag: the flick timer restarts
                // and the place buttons' colliders are turned off for the length of the drag.
                m_nDragState = 2;
                fTouchTime = 0;
                vOldPosMouse = GameUtil.TouchPos;

                for (int i = 0; i < m_Btn.Length; i++)
                    m_Btn[i].GetComponent<Collider2D>().enabled = false;
            }
        }
        else if (m_nDragState == 2)
        {
            Vector3 vCursorMousePosInWorld = GameUtil.TouchPos;
            Vector3 vCurpos = m_MainCamera.transform.position;

            if (!GameUtil.IsTouchDown())
            {
                // On release, the target starts from where the drag left the camera.
                m_vCamposTarget = vCurpos;

                // vMouseDis still holds the movement from the last held frame, and above 7 units
                // it adds a flick. That movement divided by fTouchTime, times 0.004, shifts the
                // target: an x movement of -20 over 0.1 s gives -200, so target x grows by 0.8
                // before clamping.
                if (vMouseDis.sqrMagnitude > 7.0f * 7.0f)
                {
                    if (fTouchTime > 0)
                    {
                        m_vCamposTarget.x -= (vMouseDis.x / fTouchTime) * 0.004f;
                        m_vCamposTarget.z -= (vMouseDis.y / fTouchTime) * 0.004f;

                        // The clamps treat limitcam_1 as maximum x and minimum z, and limitcam_2
                        // as minimum x and maximum z.
                        if (m_vCamposTarget.x > m_vLimitCam1.x) m_vCamposTarget.x = m_vLimitCam1.x;
                        else if (m_vCamposTarget.x < m_vLimitCam2.x) m_vCamposTarget.x = m_vLimitCam2.x;

                        if (m_vCamposTarget.z < m_vLimitCam1.z) m_vCamposTarget.z = m_vLimitCam1.z;
                        else if (m_vCamposTarget.z > m_vLimitCam2.z) m_vCamposTarget.z = m_vLimitCam2.z;
                    }
                    else
                    {
                        // With a zero timer there is no speed to divide out, so the camera just
                        // stays where it is.
                        m_vCamposTarget.x = vCurpos.x;
                        m_vCamposTarget.z = vCurpos.z;
                    }
                }
                else
                {
                    m_vCamposTarget.x = vCurpos.x;
                    m_vCamposTarget.z = vCurpos.z;
                }

                m_nDragState = 0;
            }
            else
            {
                // fTouchTime counts time since the drag began or last stood still; a frame without
                // movement restarts it.
                fTouchTime += Time.deltaTime;

                vMouseDis = vOldPosMouse - GameUtil.TouchPos;

                if (vMouseDis.x == 0 && vMouseDis.y == 0) fTouchTime = 0;

                // vMouseDis is old minus new, so a finger moving 100 units right gives -100 and
                // camera x grows by 0.5; screen y drives world z.
                vCurpos.x -= vMouseDis.x * 0.005f;
                vCurpos.z -= vMouseDis.y * 0.005f;

                if (vCurpos.x > m_vLimitCam1.x) vCurpos.x = m_vLimitCam1.x;
                else if (vCurpos.x < m_vLimitCam2.x) vCurpos.x = m_vLimitCam2.x;

                if (vCurpos.z < m_vLimitCam1.z) vCurpos.z = m_vLimitCam1.z;
                else if (vCurpos.z > m_vLimitCam2.z) vCurpos.z = m_vLimitCam2.z;
            }

            m_MainCamera.transform.position = vCurpos;
            // Stored every frame, so vMouseDis is always a one-frame delta.
            vOldPosMouse = GameUtil.TouchPos;
        }

        // The arrow and lock icons are placed again after every step, since the camera may have
        // moved.
        UpdateCurrentCursorPos();
    }
    
    public void OnButtonBack()
    {
        // Clearing the callback makes further taps on back do nothing while the scene fades out.
        m_BtBack.SetMouseUpCallback(null);
        SceneManage.SetNextSceneNameFade("ScenePrepareS");
    }

    /// <summary>
    /// Opens a black-market dialog instance, and dragging stays off until its OnClose runs.
    /// </summary>
    void ShowBlackMarket()
    {
        m_bCanDrag = false;

        GameObject MiniBlackMarket = (GameObject)Resources.Load("UI/black_market/blackmarket_dlg");
        MiniBlackMarket = (GameObject)GameObject.Instantiate(MiniBlackMarket);

        BlackMarketDialog bMarket= MiniBlackMarket.GetComponent<BlackMarketDialog>();

        bMarket.OnClose = () =>
        {
            m_bCanDrag = true;
        };
    }

    void ShowChickyEvent()
    {
        if (m_chickyEvent != null)
        {
            // The ChickyEvent object is shown only while the player's CHICK_EVENT flag is set, and
            // nothing happens if the scene has no such object.
            m_chickyEvent.SetActive(GamePlay.data.Player.CHICK_EVENT);
        }
    }

}
