/*
 * Runs the zodiac ring screen. Start wires the close and chat buttons, swaps in a fresh chat box,
 * binds twelve symbol buttons and their hidden time labels, and requests the area list. Each area
 * or stage reply stores area_list, and UpdateZodiacBt shows the enabled areas with either a
 * running UTC expiry or a fixed label; Update counts the expiries down every frame. A symbol click
 * requests that area's stages. The reply opens a ZodiacStageListBox, and picking a stage there
 * shows the prepare-battle window, which can load the inventory on top while this scene is hidden.
 */
using System;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class SceneZodiac : SceneManage
{
    private ChatBox m_chatBox = null;
    private int m_nState = 0;
    /// <summary>
    /// Index of the last clicked symbol; OpenStageList reads that area's name and expiry through
    /// it.
    /// </summary>
    private int m_nZodiacAreaIndex = 0;
    private HudInput[] m_btZodiac = null;
    private TypogenicText[] m_TextBtZodiac = null;
    /// <summary>
    /// Set once any area has a running expiry, and never cleared here; until then Update runs no
    /// countdown.
    /// </summary>
    private bool m_bInitTime = false;
    private JsonData m_jsZodiacArea = null;
    /// <summary>
    /// Per-area expiry in UTC; default(DateTime) marks an area with no countdown.
    /// </summary>
    private DateTime[] m_DateExpire = null;
    private GameObject m_ZodiacListBox = null;
    private GameObject m_PrepareBattle = null;

    public override void Start()
    {
        base.Start();

        if (!ABLoader.IsReady()) return;

        GamePlay.m_jsRival = null;
        GamePlay.m_jsFriendUse = null;

        SceneManage.PlayBGMusic("zodiac_areaMap", true, 0.0f);
        SceneManage.m_bMainSceneInit = true;

        SceneBattle.s_strFromScene = "SceneZodiac";
        UIBattleMoney.ResetGoldGet();

        StoryRuntime.Get().RunStory();

        HudInput btClose = this.transform.Find("Canvas/bottom_left/bt_zodiac_back").GetComponent<HudInput>();
        btClose.SetMouseUpCallback(this.OnBtCloseClick);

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
        
        // There are twelve slots, and UpdateZodiacBt reads area_list entries 0..11, so the list
        // must hold at least twelve entries.
        m_DateExpire = new DateTime[12];
        m_btZodiac = new HudInput[12];
        m_TextBtZodiac = new TypogenicText[12];

        for (int i = 0; i < this.m_btZodiac.Length; i++)
        {
            // Button i is found at "symbol_" + i, so array index and symbol number match;
            // OnZodiacBtClick relies on this when it matches by object name.
            this.m_btZodiac[i] = this.transform.Find("zodiac_ring/ring/symbol_group/symbol_" + i).GetComponent<HudInput>();
            this.m_btZodiac[i].SetMouseUpCallback(this.OnZodiacBtClick);

            this.m_TextBtZodiac[i] = this.transform.Find("zodiac_ring/ring/symbol_group/symbol_" + i + "/text_time").GetComponent<TypogenicText>();
            this.m_TextBtZodiac[i].Text = string.Empty;
            this.m_TextBtZodiac[i].gameObject.SetActive(false);
            this.m_btZodiac[i].gameObject.SetActive(false);
        }
        this.m_PrepareBattle = this.transform.Find("ZodiacPrepareBattleWindows").gameObject;
        this.m_PrepareBattle.gameObject.SetActive(false);

        this.m_nState = 0;

        // The area request is sent right away; its reply goes to ZodiacAreaDone, which fills the
        // buttons.
        CallService.Use(this).ZodiacAreaList(ZodiacAreaDone);
    }

    private void ShowChat()
    {
        // Shows the chat box; Update stops the stage list from scrolling while it is active.
        m_chatBox = transform.Find("ChatBox").GetComponent<ChatBox>();
        m_chatBox.gameObject.SetActive(true);
    }

    public void OnBtCloseClick(GameObject go)
    {
        // Leaving is blocked while a call is pending; otherwise the screen fades to SceneMap.
        if (CallService.Use(this).IsLoading() == true) return;

        SceneManage.SetNextSceneNameFade("SceneMap");
    }



    private void ZodiacAreaDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData js = JsonMapper.ToObject(reader);

            // Only replies with status "1" are applied; other statuses change nothing, and a
            // failed call shows an error box.
            if (js["status"].ToString() == "1")
            {
                JsonData jsData = js["data"];

                GamePlay.data.UpdateGameSave(jsData, true);

                this.m_jsZodiacArea = jsData["area_list"];

                UpdateZodiacBt();
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    protected override void Update()
    {
        // Here base.Update runs before the readiness checks, which then skip the countdown and
        // scroll handling.
        base.Update();

        if (!ABLoader.IsReady()) return;

        if (!SceneManage.IsReady())
        {
            return;
        }

        if (SceneManage.m_bLoadResource) return;

        // The countdown runs only after at least one area has a running expiry; areas not in time
        // keep their fixed "1 / 1" or "0 / 1" text, which this loop leaves alone.
        if (m_bInitTime)
        {
            for (int i = 0; i < this.m_TextBtZodiac.Length; i++)
            {
                if (this.m_TextBtZodiac[i].gameObject.activeSelf == true && this.m_DateExpire[i] != default(DateTime))
                {
                    CountZodiacTime(this.m_TextBtZodiac[i], i);
                }
            }
        }

        if (this.m_PrepareBattle.gameObject.activeSelf == false)
        {
            bool bCanScroll = true;

            if (m_chatBox != null && m_chatBox.gameObject.activeSelf == true)
            {
                bCanScroll = false;
            }

            if (this.m_ZodiacListBox != null)
            {
                this.m_ZodiacListBox.GetComponent<ZodiacStageListBox>().m_Drag.bProcess = bCanScroll;
            }
        }
    }

    private void CountZodiacTime(TypogenicText textZodiacTime, int nIndex)
    {
        // The local time is converted to UTC so it can be compared with the UTC expiry.
        DateTime now = TimeZoneInfo.ConvertTimeToUtc(System.DateTime.Now);

        long ticksLeft = m_DateExpire[nIndex].Ticks - now.Ticks;
        TimeSpan timeExpired = new TimeSpan(ticksLeft);

        string text = string.Empty;
        // A negative remaining time shows "0 / 1". Otherwise the hours are not capped at 24.
        // Example: 1 day 2 h 3 min 4 s left shows "26 : 03 : 04".
        if (timeExpired.TotalMinutes < 0)
        {
            text = "0 / 1";
        }
        else
        {
            text = text + (int)timeExpired.TotalHours + " : ";
            text = text + timeExpired.Minutes.ToString("00") + " : ";
            text = text + timeExpired.Seconds.ToString("00");
        }

        if (text != null)
        {
            textZodiacTime.Text = text;
        }
    }

    private void UpdateZodiacBt()
    {
        bool bEnable = false;
        bool bOpenExpired = false;
        bool bCanOpen = false;

        // Disabled areas are skipped, not hidden, so a button shown by an earlier reply stays
        // visible with its old expiry.
        for (int i = 0; i < m_btZodiac.Length; i++)
        {
            bEnable = bool.Parse(m_jsZodiacArea[i]["enable"].ToString());
            if (bEnable)
            {
                this.m_btZodiac[i].gameObject.SetActive(true);
                this.m_TextBtZodiac[i].gameObject.SetActive(true);
                JsonData js = m_jsZodiacArea[i]["area_expire"];
                bOpenExpired = bool.Parse(js["intime"].ToString());
                if (bOpenExpired)
                {
                    // expire_date counts seconds from the Unix epoch. Example: 86400 gives 2 Jan
                    // 1970 00:00 UTC.
                    DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    double dExpire = double.Parse(js["expire_date"].ToString());
                    this.m_DateExpire[i] = startTime.AddSeconds(dExpire);
                    m_bInitTime = true;
                }
                else
                {
                    this.m_DateExpire[i] = default(DateTime);
                    bCanOpen = bool.Parse(js["can_open"].ToString());
                    if (bCanOpen)
                    {
                        m_TextBtZodiac[i].Text = "1 / 1";
                    }
                    else
                    {
                        m_TextBtZodiac[i].Text = "0 / 1";
                    }
                }
            }
        }
    }

    private void OnZodiacBtClick(GameObject obj)
    {
        // Clicks are matched by object name, so each symbol needs a unique name.
        for (int i = 0; i < this.m_btZodiac.Length; i++)
        {
            if (obj.name == this.m_btZodiac[i].gameObject.name)
            {
                m_nZodiacAreaIndex = i;
                // The area id sent is 27 plus the index. Example: symbol_3 sends "30".
                int nArea = 27 + m_nZodiacAreaIndex;
                CallService.Use(this).ZodiacStageList(ZodiacStageDone, "" + nArea);
            }
        }
    }

    private void ZodiacStageDone(bool bAccess, string result)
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
                this.m_jsZodiacArea = jsData["area_list"];

                // Buttons are refreshed first, so OpenStageList reads the name and expiry from the
                // new area list.
                UpdateZodiacBt();
                OpenStageList(jsData["stage_list"]);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    private void OpenStageList(JsonData jsDat)
    {
        this.m_ZodiacListBox = (GameObject)GameObject.Instantiate(Resources.Load("UI/zodiac/ZodiacStageBox"));

        // The expiry is read whether or not the area is in time, and is passed to the box as raw
        // seconds.
        string sAreaName = m_jsZodiacArea[m_nZodiacAreaIndex]["name"].ToString();
        JsonData js = m_jsZodiacArea[m_nZodiacAreaIndex]["area_expire"];
        double dExpire = double.Parse(js["expire_date"].ToString());

        this.m_ZodiacListBox.GetComponent<ZodiacStageListBox>().InitData(jsDat, sAreaName, dExpire);
        this.m_ZodiacListBox.GetComponent<ZodiacStageListBox>().m_acCBOnStageSelect = this.OnStageSeleted;
        this.m_ZodiacListBox.transform.parent = this.transform;
    }

    private void OnStageSeleted()
    {
        // Shows the prepare window and freezes the list's scrolling; Update leaves it frozen while
        // the window is active.
        m_PrepareBattle.gameObject.SetActive(true);
        this.m_ZodiacListBox.GetComponent<ZodiacStageListBox>().m_Drag.bProcess = false;
        m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnItemClick = this.GotoInventory;
    }

    private void GotoInventory()
    {
        // The inventory loads on top of this scene. InventoryDialog calls AfterInvLoadDone to hide
        // this scene and BackFromInv to bring it back.
        Application.LoadLevelAdditiveAsync("SceneInventory");
        InventoryDialog.s_acAfterInvLoadDone = this.AfterInvLoadDone;
        InventoryDialog.s_acBackFromInv = this.BackFromInv;
    }

    public void AfterInvLoadDone()
    {
        gameObject.SetActive(false);
    }

    public void BackFromInv()
    {
        // This scene is registered as current again before it is reactivated.
        SceneManage.m_CurScene = this;
        gameObject.SetActive(true);
    }
}
