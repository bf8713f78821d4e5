/*
 * Runs the world map: ten place buttons, one per map, a pannable camera, lock icons and a marker
 * on the current map. Start builds the buttons and locks from HeroDataBase.Map(0, i) and puts the
 * camera back at the static m_vCamposTarget kept from an earlier visit. It swaps the scene's chat
 * box for a fresh prefab and hooks the chat and black-market buttons. Those dialogs turn dragging
 * off until their OnClose callbacks turn it back on. Update plays the map music once, then drives
 * the camera through ProcessCamDrag, a small press/drag/fling state machine. The camera's target
 * position is clamped between the limitcam_1 and limitcam_2 markers.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Linq;
using UnityEngine;

public class SceneMap : MonoBehaviour
{
    /// <summary>
    /// -1 until the map music has been started, then 0 for normal input handling.
    /// </summary>
    private int m_nState = -1;
    private HudInput m_BtBack;

    private Camera m_MainCamera;
    private Camera m_uiCam;
    /// <summary>
    /// The two markers bound the camera per axis: x lies between limitcam_2.x and limitcam_1.x, y
    /// between limitcam_2.y and limitcam_1.y, and z between limitcam_1.z and limitcam_2.z.
    /// </summary>
    private Vector3 m_vLimitCam1;
    private Vector3 m_vLimitCam2;
    /// <summary>
    /// Static, like bFirstTime, so the camera target outlives the scene and a return visit opens
    /// the map where the player left it.
    /// </summary>
    private static Vector3 m_vCamposTarget;

    private float fOldTouchDis;

    /// <summary>
    /// Index i is Place_(i+1), and that index is passed as the map id. The lock icons and
    /// CurrentMapId use the same 0–9 numbering.
    /// </summary>
    private MenuButton[] m_Btn;

    private GameObject[] m_lockIcon;
    private GameObject m_currentPosArrow;

    private GameObject m_chickyEvent;
    
    /// <summary>
    /// 0 = no pinch in progress, 1 = starting finger distance recorded.
    /// </summary>
    private int m_nPitchState = 0;
    /// <summary>
    /// 0 = idle, 1 = pressed but not yet moved far enough to count as a drag, 2 = dragging.
    /// </summary>
    private int m_nDragState = 0;

    /// <summary>
    /// Touch position from the previous frame, the movement since then, and time since the last
    /// frame without movement. Fling speed is computed from these three.
    /// </summary>
    Vector3 vOldPosMouse;
    Vector3 vMouseDis;
    float fTouchTime = 0.0f;

    private int nCurrentStage;

    private static bool bFirstTime = true;
    /// <summary>
    /// False while the chat or black-market dialog is open. It blocks both dragging and the camera
    /// easing in ProcessCamDrag.
    /// </summary>
    private bool m_bCanDrag = true;
    
    private void Start()
    {
        if (!ABLoader.IsReady())  return;
        GamePlay.m_nCurrentAdventureMode = 0;

        m_Btn = new MenuButton[10];
        m_lockIcon = new GameObject[10];

        m_MainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();
        m_BtBack = GameObject.Find("back").GetComponent<HudInput>();
        m_BtBack.SetMouseUpCallback((go) =>
        {
            OnButtonBack();
        });

        m_vLimitCam1 = GameObject.Find("limitcam_1").transform.position;
        m_vLimitCam2 = GameObject.Find("limitcam_2").transform.position;

        m_currentPosArrow = (GameObject)Instantiate(Resources.Load("arrow/ArrowCursorWorldMap"));

        m_chickyEvent = GameObject.Find("ChickyEvent");
        ShowChickyEvent();

        // The first visit stores the scene's own camera position as the target. Later visits move
        // the camera straight to the stored target.
        if (bFirstTime)
        {
            bFirstTime = false;
            m_vCamposTarget = m_MainCamera.transform.position;
        }
        else
        {
            m_MainCamera.transform.position = m_vCamposTarget;
        }

        // One lock icon per button. It is hidden when stage 0 of that map is enabled; otherwise
        // the icon stays and the button is disabled.
        GameObject obj = (GameObject)Resources.Load("UI/worldMap/LockButton");
        for (int i = 0; i < m_Btn.Length; i++)
        {
            m_Btn[i] = GameObject.Find("Place_" + (i + 1)).GetComponent<MenuButton>();
            m_Btn[i].m_CBOnClick = OnBtCLick;
            GameMap map = HeroDataBase.Map(0, i);

            m_lockIcon[i] = Instantiate(obj);
            if ( map.GetStage(0).IsEnable())
            {
                m_lockIcon[i].SetActive(false);
            }
            else
            {
                m_Btn[i].m_bEnable = false;
            }
        }

        // Labels worldMapText_01_0 to worldMapText_01_9 get chapter numbers 1 to 10.
        for ( int i = 0; i < 10; i++ )
        {
            GameObject text_chapter = GameObject.Find("worldMapText_01_" + i + "/text_chapter" );
            text_chapter.GetComponent<TypogenicText>().Text = GameUtil.TEXT("adventure_worldmap_chapter", i + 1 );
        }

        UpdateCurrentCursorPos();

        // The old ChatBox is looked up before the new one is parented under the same name. Destroy
        // takes effect at the end of the frame, so later Find("ChatBox") calls reach only the new
        // box.
        GameObject oldChatBox = this.transform.Find("ChatBox").gameObject;
        Camera uiCamera = this.transform.Find("ChatBox").GetComponent<Canvas>().worldCamera;
        
        GameObject chatBoxPrefab = Instantiate( Resources.Load("UI/chat/ChatBox")) as GameObject;

        chatBoxPrefab.GetComponent<Canvas>().worldCamera = uiCamera;
        
        chatBoxPrefab.transform.parent = this.transform;
        chatBoxPrefab.name = "ChatBox";
        chatBoxPrefab.SetActive(false);

        Destroy(oldChatBox);
        
        HudInput btChat = transform.Find("PlayerConsole/bt_chat").GetComponent<HudInput>();

        // Opening chat turns dragging off; the box's OnClose turns it back on.
        btChat.SetMouseUpCallback((g) =>
        {
            ChatBox chatBox = transform.Find("ChatBox").GetComponent<ChatBox>();
            chatBox.gameObject.SetActive(true);

            m_bCanDrag = false;

            chatBox.OnClose = () =>
            {
                m_bCanDrag = true;
            };
        });
        
        HudInput btBlackMarket = transform.Find("PlayerConsole/bt_blackmarket").GetComponent<HudInput>();

        btBlackMarket.SetMouseUpCallback((g) =>
        {
            m_bCanDrag = false;
            ShowBlackMarket();
            
        });

        SceneManage.m_bMainSceneInit = true;
        StoryRuntime.Get().RunStory();
        
    }

    void Update()
    {
        if (m_nState == -1)
        {
            // Runs on the first Update only; the music call is skipped from then on.
            SceneManage.PlayBGMusic("worldMap_final", true);
            m_nState = 0;
        }
        else if (m_nState == 0)
        {
            if ( Input.touchCount > 10000)
            {
                m_nDragState = 0;

                Vector2 touchPos1 = Input.touches[0].position;
                Vector2 touchPos2 = Input.touches[1].position;

                // The first pinch frame records the finger distance. Each later frame moves the
                // target height against the change: spreading by 100 pixels lowers y by 0.5, then
                // y is clamped and the camera eases toward it.
                if (m_nPitchState == 0)
                {
                    Vector2 touchDis = touchPos2 - touchPos1;
                    fOldTouchDis = touchDis.magnitude;
                    m_nPitchState = 1;
                }
                else if (m_nPitchState == 1)
                {
                    Vector2 touchDis = touchPos2 - touchPos1;
                    float fTouchDis = touchDis.magnitude;
                    {
                        float fPitch = fTouchDis - fOldTouchDis;
                        fOldTouchDis = fTouchDis;

                        m_vCamposTarget.y -= fPitch * 0.005f;
                        if (m_vCamposTarget.y > m_vLimitCam1.y)
                        {
                            m_vCamposTarget.y = m_vLimitCam1.y;
                        }
                        else if (m_vCamposTarget.y < m_vLimitCam2.y)
                        {
                            m_vCamposTarget.y = m_vLimitCam2.y;
                        }
                        Vector3 vPos = m_MainCamera.transform.position;
                        GameUtil.MoveToLimitForTiny(ref vPos.y, m_vCamposTarget.y, 7.0f, 0.02f);
                        m_MainCamera.transform.position = vPos;
                    }

                }
            }
            else
            {
                // Any frame that is not pinching resets the pinch state and hands control to
                // dragging.
                m_nPitchState = 0;
                ProcessCamDrag();
            }            
        }

        StoryRuntime.Get().Update();
    }

    /// <summary>
    /// Moves the arrow to the button for GamePlay.data.CurrentMapId, which must be 0–9. Each lock
    /// icon is mapped from the main camera's viewport into the UI camera's world at z 0, so the
    /// icons follow their buttons as the map pans.
    /// </summary>
    private void UpdateCurrentCursorPos()
    {
        nCurrentStage = GamePlay.data.CurrentMapId;
        Vector3 pos = m_MainCamera.WorldToViewportPoint(m_Btn[nCurrentStage].transform.position);
        pos.y += 0.07f;
        m_currentPosArrow.transform.position = m_Btn[nCurrentStage].transform.position;

        for (int i = 0; i < m_lockIcon.Count(); i++)
        {
            pos = m_MainCamera.WorldToViewportPoint(m_Btn[i].transform.position);
            Vector3 vPos = m_uiCam.ViewportToWorldPoint(pos);
            vPos.z = 0.0f;
            m_lockIcon[i].transform.position = vPos;
        }        
    }

    /// <summary>
    /// Opens the chosen map at zone 0, with the area map treated as a first visit.
    /// </summary>
    private void OnBtCLick(int nId)
    {
        GamePlay.data.CurrentMapId = nId;
        GamePlay.data.CurrentZoneId = 0;
        SceneAreaMap.bFirstTime = true;

        SceneManage.SetNextSceneNameFade("SceneAreaMap");
    }

    /// <summary>
    /// Called on every non-pinch frame. Buttons keep their colliders through states 0 and 1, so a
    /// tap that never moves far clicks a place. Once a drag starts, the colliders are off, so
    /// releasing over a button does not open it.
    /// </summary>
    private void ProcessCamDrag()
    {
        // During story dialogue or an open dialog, nothing moves and the cursor and lock icons are
        // not updated.
        if (StoryRuntime.Get().IsTalking() || !m_bCanDrag) return;

        if (m_nDragState == 0)
        {
            for (int i = 0; i < m_Btn.Length; i++)
            {
                m_Btn[i].GetComponent<Collider2D>().enabled = true;
            }

            // The press point is saved as the drag origin.
            if (GameUtil.IsTouchDown())
            {
                m_nDragState = 1;
                vOldPosMouse = GameUtil.TouchPos;
            }

            // more smoothly,,
            Vector3 vPos = m_MainCamera.transform.position;
            // When idle, each axis eases toward the target. This is how a fling glides after
            // release and how a pinch's target height is reached.
            GameUtil.MoveToLimitForTiny(ref vPos.x, m_vCamposTarget.x, 8.0f, 0.02f);
            GameUtil.MoveToLimitForTiny(ref vPos.y, m_vCamposTarget.y, 8.0f, 0.02f);
            GameUtil.MoveToLimitForTiny(ref vPos.z, m_vCamposTarget.z, 8.0f, 0.02f);
            m_MainCamera.transform.position = vPos;
        }
        else if (m_nDragState == 1)
        {
            vMouseDis = vOldPosMouse - GameUtil.TouchPos;
            for (int i = 0; i < m_Btn.Length; i++)
            {
                m_Btn[i].GetComponent<Collider2D>().enabled = true;
            }

            // Released before moving 12 pixels from the press point, so it stays a tap and state
            // returns to idle.
            if (!GameUtil.IsTouchDown())
            {
                m_nDragState = 0;
            }
            else if (vMouseDis.sqrMagnitude > 12f * 12f)
            {
                // Over 12 pixels counts as a drag. The timer and origin restart from here, and
                // colliders are switched off for the rest of the drag.
                m_nDragState = 2;
                fTouchTime = 0;
                vOldPosMouse = GameUtil.TouchPos;
                for (int i = 0; i < m_Btn.Length; i++)
                {
                    m_Btn[i].GetComponent<Collider2D>().enabled = false;
                }
            }

        }
        else if (m_nDragState == 2)
        {
            Vector3 vMousePos = GameUtil.TouchPos;
            Vector3 vCampos = m_MainCamera.transform.position;

            // press off..
            if (!GameUtil.IsTouchDown())
            {
                m_vCamposTarget = vCampos;

                if (vMouseDis.sqrMagnitude > 7f * 7f)
                {
                    if (fTouchTime > 0)
                    {
                        // Fling: step divided by time gives pixels per second. For example, a 20
                        // px step over 0.1 s is 200 px/s, which shifts the target by 0.8 before
                        // clamping. Screen y drives world z.
                        m_vCamposTarget.x -= (vMouseDis.x / fTouchTime) * 0.004f;
                        m_vCamposTarget.z -= (vMouseDis.y / fTouchTime) * 0.004f;

                        if (m_vCamposTarget.x > m_vLimitCam1.x)
                        {
                            m_vCamposTarget.x = m_vLimitCam1.x;
                        }
                        else if (m_vCamposTarget.x < m_vLimitCam2.x)
                        {
                            m_vCamposTarget.x = m_vLimitCam2.x;
                        }
                        if (m_vCamposTarget.z < m_vLimitCam1.z)
                        {
                            m_vCamposTarget.z = m_vLimitCam1.z;
                        }
                        else if (m_vCamposTarget.z > m_vLimitCam2.z)
                        {
                            m_vCamposTarget.z = m_vLimitCam2.z;
                        }
                    }
                    else
                    {
                        // A zero timer means the last frame did not move, so the camera simply
                        // stays where it is.
                        m_vCamposTarget.x = vCampos.x;
                        m_vCamposTarget.z = vCampos.z;
                    }
                }
                else
                {
                    m_vCamposTarget.x = vCampos.x;
                    m_vCamposTarget.z = vCampos.z;
                }

                // drag release..
                m_nDragState = 0;
            }
            else
            {
                fTouchTime += Time.deltaTime;

                vMouseDis = vOldPosMouse - GameUtil.TouchPos;

                if( vMouseDis.x == 0.0f && vMouseDis.y == 0.0f)
                {
                    // A still frame restarts the timer, so fling speed only counts time since the
                    // finger last paused.
                    fTouchTime = 0; 
                }
                // Follows the finger directly at 0.005 world units per pixel. A 100 px step moves
                // the camera 0.5, clamped to the same bounds as the target.
                vCampos.x = vCampos.x - vMouseDis.x * 0.005f;
                vCampos.z = vCampos.z - vMouseDis.y * 0.005f;

                if (vCampos.x > m_vLimitCam1.x)
                {
                    vCampos.x = m_vLimitCam1.x;
                }
                else if (vCampos.x < m_vLimitCam2.x)
                {
                    vCampos.x = m_vLimitCam2.x;
                }
                if (vCampos.z < m_vLimitCam1.z)
                {
                    vCampos.z = m_vLimitCam1.z;
                }
                else if (vCampos.z > m_vLimitCam2.z)
                {
                    vCampos.z = m_vLimitCam2.z;
                }
            }

            m_MainCamera.transform.position = vCampos;

            // Moves the reference point every drag frame, so vMouseDis is always a single frame's
            // step.
            vOldPosMouse = GameUtil.TouchPos;
        }

        // Keeps the arrow and lock icons over their buttons after any camera move.
        UpdateCurrentCursorPos();
    }

    public void OnButtonBack()
    {
        //Lobby
        m_BtBack.SetMouseUpCallback(null);
        // The callback was cleared just above so a second tap during the fade cannot request the
        // scene change again.
        SceneManage.SetNextSceneNameFade("ScenePrepareS");
    }

    private void ShowBlackMarket()
    {
        // Also set here in case this is called from somewhere other than the button. The dialog's
        // OnClose restores dragging.
        m_bCanDrag = false;
        GameObject preBlackMarket = Resources.Load("UI/black_market/blackmarket_dlg") as GameObject;
        preBlackMarket = Instantiate(preBlackMarket);
        BlackMarketDialog blackingMarket = preBlackMarket.GetComponent<BlackMarketDialog>();
        blackingMarket.OnClose = () =>
        {
            m_bCanDrag = true;
        };
    }

    private void ShowChickyEvent()
    {
        if (m_chickyEvent != null)
        {
            // The event object is shown only when the player's CHICK_EVENT flag is set; the call
            // is skipped if the object is absent from the scene.
            m_chickyEvent.SetActive( GamePlay.data.Player.CHICK_EVENT );
        }
    }
}
