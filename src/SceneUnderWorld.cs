/*
 * Runs the underworld gate screen. Start wires the buttons, swaps in a fresh chat box and begins
 * loading the "underworld_banner" asset bundle, retrying on failure. Update moves m_nState from 0
 * (bundle loading) to 1 (bundle ready) to 2, requesting the area list once the service is idle,
 * and from then on handles the offer dialogs and scrolling each frame. A gate click requests that
 * gate's stage list. The reply either opens a stage list box or asks the player to spend a key or
 * diamonds, which sends the request again with a confirm code.
 */
using System;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class SceneUnderWorld : SceneManage
{
    /// <summary>
    /// Area list from the last area or stage reply, indexed by gate id when building a stage
    /// request; both replies replace it.
    /// </summary>
    private JsonData m_jsArea = null;
    /// <summary>
    /// Index of the clicked gate into m_jsArea and m_expireDate; it stays -1 until the first click,
    /// and CallAPIGate sends nothing while it is -1.
    /// </summary>
    private int m_nGateId = -1;
    /// <summary>
    /// Open stage list box; while it is set, gate clicks are ignored and the offer and quest
    /// dialogs are held back, since Unity objects compare equal to null once destroyed.
    /// </summary>
    private GameObject m_UnderWorldListBox = null;
    /// <summary>
    /// Expiry per gate as received, in seconds, indexed by m_nGateId, so gate ids must lie in 0..6
    /// for this seven-slot array.
    /// </summary>
    private double[] m_expireDate = new double[7];
    private GameObject m_PrepareBattle = null;
    private GateListView m_gateList = null;
    private ChatBox m_chatBox = null;
    /// <summary>
    /// Load phase: 0 waits for the asset bundle, 1 waits for an idle service, 2 means the area list
    /// was requested.
    /// </summary>
    private int m_nState = 0;
    /// <summary>
    /// Upper-cased title of the clicked gate, stored before the stage request so OpenStageList can
    /// show it in the box header.
    /// </summary>
    private string m_strGateSelected = null;
    /// <summary>
    /// The mode field of the last stage reply; 0 opens the gate directly, while 1 and 2 make
    /// ManageOpenGate ask for a silver or golden key.
    /// </summary>
    private int m_nMode = 0;



    public override void Start()
    {
        base.Start();

        // All setup is skipped until the asset loader is ready; Update also does nothing until
        // then.
        if (!ABLoader.IsReady()) return;

        
        // Stored rival and friend-use data are cleared before this screen leads to a new battle
        // selection.
        GamePlay.m_jsRival = null;
        GamePlay.m_jsFriendUse = null;

        this.m_PrepareBattle = this.transform.Find("UnderWorldPrepareBattleWindows").gameObject;
        this.m_PrepareBattle.gameObject.SetActive(false);
        this.m_gateList = this.transform.Find("underworldMain/gate_list").GetComponent<GateListView>();
        this.m_gateList.SetOnGateClick(OnGateClick);

        SceneManage.PlayBGMusic("arenaMain", true, 0.0f);
        SceneManage.m_bMainSceneInit = true;

        // Records this scene as the one SceneBattle takes as its origin.
        SceneBattle.s_strFromScene = "SceneUnderWorld";
        UIBattleMoney.ResetGoldGet();

        StoryRuntime.Get().RunStory();

        HudInput btClose = this.transform.Find("Canvas/bottom_left/bt_underworld_back").GetComponent<HudInput>();
        btClose.SetMouseUpCallback(this.OnBtCloseClick);

        // The scene's chat box is replaced by a new prefab instance that reuses the old canvas
        // camera and the name "ChatBox", so ShowChat's Find reaches it.
        GameObject oldChatBox = transform.Find("ChatBox").gameObject;
        Camera cam = oldChatBox.GetComponent<Canvas>().worldCamera;

        GameObject newChatBox = (GameObject)GameObject.Instantiate(Resources.Load("UI/chat/ChatBox"));
        newChatBox.GetComponent<Canvas>().worldCamera = cam;
        newChatBox.transform.parent = transform;
        newChatBox.name = "ChatBox";
        newChatBox.SetActive(false);
        GameObject.Destroy(oldChatBox);

        HudInput btChat = this.transform.Find("PlayerConsole/bt_chat").GetComponent<HudInput>();
        btChat.SetMouseUpCallback((GameObject g) => {
            ShowChat();
        });

        // The phase restarts at 0; OnPrepareDone sets it to 1 when the bundle is ready.
        this.m_nState = 0;

        // On failure, OnPrepareFail starts this same coroutine again, so loading retries with no
        // limit.
        StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("underworld_banner", this.OnPrepareDone, this.OnPrepareFail));
    }

    private void ShowChat()
    {
        // Dragging is stopped on the gate list and on any open stage box while chat is shown; the
        // OnClose callback below turns both back on.
        m_gateList.m_Drag.bProcess = false;
        if (m_UnderWorldListBox != null)
        {
            m_UnderWorldListBox.GetComponent<UnderWorldListBox>().m_Drag.bProcess = false;
        }

        m_chatBox = transform.Find("ChatBox").GetComponent<ChatBox>();
        m_chatBox.gameObject.SetActive(true);

        m_chatBox.OnClose = () => {
            m_gateList.m_Drag.bProcess = true;
            if (m_UnderWorldListBox != null)
            {
                m_UnderWorldListBox.GetComponent<UnderWorldListBox>().m_Drag.bProcess = true;
            }
        };
    }

    private void OnPrepareDone()
    {
        this.m_nState = 1;
    }

    private void OnPrepareFail()
    {
        StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("underworld_banner", this.OnPrepareDone, this.OnPrepareFail));
    }

    protected override void Update()
    {
        // Unlike Start, base.Update is also skipped until the loader is ready.
        if (!ABLoader.IsReady())
        {
            return;
        }

        base.Update();

        if (this.m_nState == 0) return;
        else if (this.m_nState == 1)
        {
            // The condition reads "not loading". The area request goes out only when the service
            // is idle, and setting phase 2 first keeps later frames from sending it again.
            if (!CallService.Use(this).IsLoading() == true)
            {
                this.m_nState = 2;
                CallService.Use(this).UnderWorldAreaList(UnderWorldAreaDone);
            }

            return;
        }

        
        // This check runs every frame once the area list is requested. With no battle window,
        // stage box, GameUtil.gd, daily bonus, purchase or pending call, an offer dialog is tried
        // first, and the quest-complete dialog is shown only if no offer was shown.
        if (this.m_PrepareBattle.gameObject.activeSelf == false && this.m_UnderWorldListBox == null
            && GameUtil.gd == null && SceneManage.m_DailyBonusDlg == null
            && !Purchase.IsPurchaseWorking() && CallService.Use(this).IsLoading() == false)
        {
            if(SceneManage.ShowOfferDialog() == false)
                SceneManage.ShowQuestCompleteDlg();
        }



        // While the prepare window is hidden, the stage box scrolls only when chat is closed.
        // While that window is shown, its scroll stays off as set in OnStageSeleted.
        if (this.m_PrepareBattle.gameObject.activeSelf == false)
        {
            bool bCanScroll = true;

            if (m_chatBox != null && m_chatBox.gameObject.activeSelf == true)
            {
                bCanScroll = false;
            }

            if (this.m_UnderWorldListBox != null)
            {
                this.m_UnderWorldListBox.GetComponent<UnderWorldListBox>().m_Drag.bProcess = bCanScroll;
            }
        }

        StoryRuntime.Get().Update();
    }

    public void OnGateClick(int nId)
    {
        // Clicks are dropped while a call is pending or a stage box is open, so only one gate
        // request runs at a time.
        if (CallService.Use(this).IsLoading() || m_UnderWorldListBox != null) return;

        this.m_nGateId = nId;

        // Confirm code 0 is the first request, with nothing spent.
        CallAPIGate(0);
    }

    private void CallAPIGate(int nConfirm)
    {
        // Confirm code 1 follows a key confirmation and 2 a diamond confirmation; any nonzero code
        // plays the unlock sound. The reply goes to UnderWorldStageDone.
        if (nConfirm > 0)
        {
            SceneManage.PlaySound("unlockGate", false);
        }

        if (this.m_nGateId > -1)
        {
            UnderworldGate gate = new UnderworldGate(this.m_jsArea[this.m_nGateId]);
            this.m_strGateSelected = gate.TITLE.ToUpper();
            CallService.Use(this).UnderWorldStageList(delegate(bool bAccess, string result)
            {
                UnderWorldStageDone(bAccess, result);
            }, this.m_jsArea[this.m_nGateId]["area_id"].ToString(), nConfirm);
        }
    }

    public void OnBtCloseClick(GameObject go)
    {
        // Leaving is blocked while a service call is pending; otherwise the screen fades to
        // ScenePrepareS.
        if (CallService.Use(this).IsLoading() == true) return;

        SceneManage.SetNextSceneNameFade("ScenePrepareS");
    }

    private void OnExpired(GameObject go)
    {
        
    }

    #region UnderWorld function
    /// <summary>
    /// The box receives the stage data, the gate title, that gate's expiry and the mode. The gate
    /// list stays hidden until the box's close callback shows it again.
    /// </summary>
    private void OpenStageList(JsonData jsDat)
    {
        this.m_UnderWorldListBox = (GameObject)GameObject.Instantiate(Resources.Load("UI/underworld/UnderWorldBox"));
        this.m_UnderWorldListBox.GetComponent<UnderWorldListBox>().InitData(jsDat, m_strGateSelected, m_expireDate[this.m_nGateId], m_nMode);
        this.m_UnderWorldListBox.GetComponent<UnderWorldListBox>().m_acCBOnStageSelect = this.OnStageSeleted;
        this.m_UnderWorldListBox.transform.parent = this.transform;

        this.m_gateList.gameObject.SetActive(false);
        this.m_UnderWorldListBox.GetComponent<UnderWorldListBox>().m_acCBOnClose = () => {
            this.m_gateList.gameObject.SetActive(true);
        };
    }

    private void OnStageSeleted()
    {
        // Shows the prepare window and freezes the stage box's scrolling; Update leaves it frozen
        // while the window is active.
        m_PrepareBattle.gameObject.SetActive(true);
        this.m_UnderWorldListBox.GetComponent<UnderWorldListBox>().m_Drag.bProcess = false;
        m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnItemClick = this.GotoInventory;
    }

    private void GotoInventory()
    {
        // The inventory scene loads on top of this one. InventoryDialog then calls
        // AfterInvLoadDone to hide this scene and BackFromInv to bring it back.
        Application.LoadLevelAdditiveAsync("SceneInventory");
        InventoryDialog.s_acAfterInvLoadDone = this.AfterInvLoadDone;
        InventoryDialog.s_acBackFromInv = this.BackFromInv;
    }

    public void BackFromInv()
    {   
        // This scene is registered as current again before it is reactivated.
        SceneManage.m_CurScene = this;
        gameObject.SetActive(true);
    }

    public void AfterInvLoadDone()
    {
        gameObject.SetActive(false);
    }
    #endregion

    #region PopupDiamond

    private void UnderWorldAreaDone(bool bAccess, string result)
    {
        // Only replies with status "1" are applied: the save data is updated and the gate list is
        // filled. Other statuses change nothing, and a failed call shows an error box.
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData js = JsonMapper.ToObject(reader);

            if (js["status"].ToString() == "1")
            {
                JsonData jsData = js["data"];

                GamePlay.data.UpdateGameSave(jsData, true);
                JsonData jsArea = jsData["area_list"];
                this.m_jsArea = jsArea;

                this.m_gateList.SetUnderWorldData(jsArea, true);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    private void UnderWorldStageDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData js = JsonMapper.ToObject(reader);
            if (js["status"].ToString() == "1")
            {
                JsonData jsData = js["data"];

                // The new token goes into the player data and into PlayerPrefs under "Token".
                GamePlay.data.Player.StrToken = jsData["token"].ToString();
                PlayerPrefs.SetString("Token", jsData["token"].ToString());

                GamePlay.data.UpdateGameSave(jsData, true);


                JsonData jsExpire = jsData["area_expire"];
                this.m_jsArea = jsData["area_list"];

                this.m_nMode = int.Parse(jsExpire["mode"].ToString());
                bool bOpenExpire = (bool)jsExpire["opened"];

                // Branches are checked in order. An error_code of 1 offers a diamond purchase in
                // any mode. Mode 0, or an already opened gate, opens the stage list. Anything else
                // goes to ManageOpenGate. Example: mode 1, opened false, error 0 leads to the
                // silver key prompt.
                int nErr = (int)jsExpire["error_code"];
                if(nErr == 1)
                {
                    //popup diamond
                    GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("underworld_open_gate_diamond_header"), GameUtil.TEXT("underworld_open_gate_diamond_desc"), BuyMoreDiamond);
                }
                else if (this.m_nMode == 0)
                {
                    // Stores this gate's expiry and refreshes the gate list, with the second
                    // argument false, before opening the stage box.
                    this.m_expireDate[this.m_nGateId] = double.Parse(jsExpire["expire_date"].ToString());
                    this.m_gateList.SetUnderWorldData(this.m_jsArea, false);
                    OpenStageList(jsData["stage_list"]);
                }
                else if (bOpenExpire)
                {
                    this.m_expireDate[this.m_nGateId] = double.Parse(jsExpire["expire_date"].ToString());
                    this.m_gateList.SetUnderWorldData(this.m_jsArea, false);
                    OpenStageList(jsData["stage_list"]);
                }
                else
                {
                    ManageOpenGate(jsData["underworld_offer"]);
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    private void ManageOpenGate(JsonData jsDat)
    {
        // Modes other than 1 and 2 show nothing. Holding a key prompts for it, and confirming
        // calls CallAPIGate(1). Without a key, an enabled offer shows its cost. Example:
        // diamond_use 50 and remain_times 3 put "50" into %s1 and "3" into %s2.
        if (this.m_nMode == 1)
        {
            if (GamePlay.data.Player.SILVER_KEY > 0)
            {
                GameUtil.ShowMessageBoxCANCEL_Lock(GameUtil.TEXT("use_silver_key_header"), GameUtil.TEXT("use_silver_key_desc"), ConfirmUseSilverKey);
            }
            else
            {
                if (bool.Parse(jsDat["enable"].ToString()) == true)
                {
                    int nDiamondUse = int.Parse(jsDat["diamond_use"].ToString());
                    int nDiamondLeft = int.Parse(jsDat["remain_times"].ToString());
                    string textUse = GameUtil.TEXT("use_diamond_opengate").Replace("%s1", "" + nDiamondUse);
                    textUse = textUse.Replace("%s2", "" + nDiamondLeft);

                    // The parsed cost is captured so that confirming checks that exact amount.
                    GameUtil.ShowMessageBoxCANCEL_Lock(GameUtil.TEXT("no_silver_key_header"), textUse, () => { ConfirmUseDiamond(nDiamondUse); });
                }
                else
                {
                    GameUtil.ShowMessageBox(GameUtil.TEXT("no_silver_key_header"), GameUtil.TEXT("no_silver_key_desc"), null);
                }
            }
        }
        else if (this.m_nMode == 2)
        {
            if (GamePlay.data.Player.GOLDEN_KEY > 0)
            {
                GameUtil.ShowMessageBoxCANCEL_Lock(GameUtil.TEXT("use_golden_key_header"), GameUtil.TEXT("use_golden_key_desc"), ConfirmUseGoldenKey);
            }
            else
            {
                if (bool.Parse(jsDat["enable"].ToString()) == true)
                {
                    int nDiamondUse = int.Parse(jsDat["diamond_use"].ToString());
                    int nDiamondLeft = int.Parse(jsDat["remain_times"].ToString());
                    string textUse = GameUtil.TEXT("use_diamond_opengate").Replace("%s1", "" + nDiamondUse);
                    textUse = textUse.Replace("%s2", "" + nDiamondLeft);

                    GameUtil.ShowMessageBoxCANCEL_Lock(GameUtil.TEXT("no_golden_key_header"), textUse, () => { ConfirmUseDiamond(nDiamondUse); });
                }
                else
                {
                    GameUtil.ShowMessageBox(GameUtil.TEXT("no_golden_key_header"), GameUtil.TEXT("no_golden_key_desc"), null);
                }
            }
        }
    }

    private void ConfirmUseGoldenKey()
    {
        CallAPIGate(1);
    }

    private void ConfirmUseSilverKey()
    {
        CallAPIGate(1);
    }

    private void ConfirmUseDiamond(int nDiamondUse)
    {
        // The local balance is checked first. If it is short, a purchase prompt appears; otherwise
        // the request is sent again with code 2.
        if (GamePlay.data.Player.Diamond < nDiamondUse)
        {
            GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("underworld_open_gate_diamond_header"), GameUtil.TEXT("underworld_open_gate_diamond_desc"), BuyMoreDiamond);
        }
        else
        {
            CallAPIGate(2);
        }
    }

    private void BuyMoreDiamond()
    {
        Purchase.ShowPurchaseDiamond();
    }
    #endregion

    private void OnDestroy()
    {
        // Unloads the bundle that Start loaded, passing true as the second argument.
        ABLoader.Unload("underworld_banner", true);
    }
}
