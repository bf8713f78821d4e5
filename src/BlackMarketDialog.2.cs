/*
 * Runs the black-market shop dialog. Start waits for ABLoader to be ready, and Update calls it
 * again later when it returned early. It builds one BlackMarketBar per offer from BlackMarket's
 * JSON and switches to the shop music. While the dialog is open, Update turns off scene UI buttons
 * and character interaction every frame, counts down the shop time, and shows a closing box when
 * the time reaches zero. OnDestroy undoes all of this and raises OnClose. Buying and refreshing
 * both end in CBRefreshBlackmarket, which applies the new save data and rebuilds the rows.
 * m_nState is 1 while a box is open.
 */
using UnityEngine;
using LitJson;
using System;

public partial class BlackMarketDialog : MonoBehaviour
{

    void Start()
    {
        if (!ABLoader.IsReady())
            return;

        m_btrefresh = transform.Find("DLG/bt_refresh").GetComponent<HudInput>();
        m_btclose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_textshoptime = transform.Find("DLG/text_shop_time").GetComponent<TypogenicText>();

        // The refresh button is hidden, so its branch in OnButton is reached only if some other
        // code shows the button again.
        m_btrefresh.gameObject.SetActive(false);
        m_btclose.SetMouseUpCallback(OnButton);

        InitialBlackMarket(BlackMarket.Get().Json);
        // The characters found here are the ones Update blocks each frame and OnDestroy unblocks.
        m_gchars = FindObjectsOfType<GameCharacter>();

        // Remembers the current track so OnDestroy can switch back to it.
        m_strOldSong = SceneManage.s_strCurrentMusic;
        SceneManage.PlayBGMusic("black_market", true, 0f);
    }

    void Update()
    {
        if (!ABLoader.IsReady())
            return;

        // Start left m_btrefresh null because ABLoader was not ready; it is run again on the first
        // ready frame.
        if (m_btrefresh == null)
            Start();

        // This is repeated every frame so that anything re-enabling the buttons or characters
        // while the shop is open is overridden.
        SceneManage.curScene.m_bEnableUIButtonControl = false;
        SceneManage.EnableUIButton(false);
        string strTime = GameUtil.CountTimeS(BlackMarket.Get().TimeCount);
        m_textshoptime.Text = m_strTimeCount.Replace("%d",strTime);


        // The closing box is shown once: m_nState 1 and a non-null gd stop it from reopening, and
        // its OK destroys the dialog.
        if (m_nState == 0 && strTime.Equals("0:00:00") && gd == null)
        {
            m_nState = 1;
            this.gd = GameUtil.ShowMessageBox(
            GameUtil.TEXT("blackmarket_dlg_shopclose_header"),
            GameUtil.TEXT("blackmarket_dlg_shopclose_detail"), () =>
            {
                Destroy(gameObject);
            }, LayerMask.LayerToName(gameObject.layer + 1));
        }

        if (m_gchars != null)
        {
            for (int i = 0; i < m_gchars.Length; i++)
            {
                m_gchars[i].m_bInteracable = false;
            }

        }
    }

    void OnDestroy()
    {
        SceneManage.PlayBGMusic(m_strOldSong, true, 0f);
        SceneManage.curScene.m_bEnableUIButtonControl = true;
        SceneManage.EnableUIButton(true);

        if (m_gchars != null)
        {
            for (int i = 0; i < m_gchars.Length; i++)
            {
                m_gchars[i].m_bInteracable = true;
            }

        }
        
        if (OnClose != null)
            OnClose();
    }

    public void InitialBlackMarket(JsonData js)
    {
        // Earlier rows are destroyed so a rebuild after a buy or refresh does not stack rows.
        if (m_blackMarketBar != null)
        {
            for (int i = 0; i < m_blackMarketBar.Length; i++)
            {
                if(m_blackMarketBar[i] != null)
                    Destroy(m_blackMarketBar[i].gameObject);
            }

        }
        GameObject goBar = (GameObject)Resources.Load("UI/black_market/blackmarket_bar");

        // The placeholder rows are read for their positions only once and then destroyed; later
        // rebuilds reuse m_vBarPos.
        if (m_vBarPos == null)
        {
            m_vBarPos = new Vector3[3];
            m_vBarPos[0] = transform.Find("DLG/blackmarket_bar_1").position;
            m_vBarPos[1] = transform.Find("DLG/blackmarket_bar_2").position;
            m_vBarPos[2] = transform.Find("DLG/blackmarket_bar_3").position;

            Destroy(transform.Find("DLG/blackmarket_bar_1").gameObject);
            Destroy(transform.Find("DLG/blackmarket_bar_2").gameObject);
            Destroy(transform.Find("DLG/blackmarket_bar_3").gameObject);
        }

        JsonData itms = js["item"];
        if (itms.Count > 0)
        {
            // Offer i goes to m_vBarPos[i], and there are three positions.
            m_blackMarketBar = new BlackMarketBar[itms.Count];
            for (int i = 0; i < itms.Count; i++)
            {
                GameObject go = Instantiate(goBar) as GameObject;
                go.transform.position = m_vBarPos[i];

                go.transform.parent = transform.Find("DLG");
                m_blackMarketBar[i] = go.GetComponent<BlackMarketBar>();
                m_blackMarketBar[i].SetItem(itms[i]);

                // Every row's buy button goes to OnBuyItem, which asks for confirmation before
                // calling the service.
                m_blackMarketBar[i].m_acBuyItem = OnBuyItem;
            }
        }

        m_textshoptime = transform.Find("DLG/text_shop_time").GetComponent<TypogenicText>();

        m_strTimeCount = GameUtil.TEXT("blackmarket_shoptime");

        string strTime = GameUtil.CountTimeS(BlackMarket.Get().TimeCount); ;
        m_textshoptime.Text = m_strTimeCount.Replace("%d",strTime);

        // During the tutorial the shop time is hidden, though Update still writes to it.
        if (BlackMarket.Get().IsInTutorial())
        {
            m_textshoptime.gameObject.SetActive(false);
        }

        StorySystem.SendGameMessage("BlackMarketReady");

    }

    void OnButton(GameObject go)
    {
        if (go == m_btrefresh.gameObject)
        {
            m_nState = 1;
            this.gd = GameUtil.ShowMessageBoxCraftClaim(
                GameUtil.TEXT("blackmarket_dlg_refresh_header"),
                GameUtil.TEXT("blackmarket_dlg_refresh_detail"), 200, RefreshBlackmarket,
                () =>
                {
                    m_nState = 0;
                }, LayerMask.LayerToName(gameObject.layer + 1));

           
        }
        if (go == m_btclose.gameObject)
        {
            Destroy(gameObject);
        }
    }

    void OnBuyItem(GameItemData gitm)
    {
        // While the confirmation is open, m_nState 1 stops the closing box in Update. Cancel
        // returns m_nState to 0; after OK, CBRefreshBlackmarket does so.
        m_nState = 1;
        this.gd = GameUtil.ShowMessageBoxCANCEL(
            GameUtil.TEXT("blackmarket_dlg_confirmbuy_header"),
            GameUtil.TEXT("blackmarket_dlg_confirmbuy_detail", gitm.Title), () =>
            {

                CallService.Use(this).BuyItemBlackMarket(CBRefreshBlackmarket, string.Empty + gitm.ID);
            }, () =>
            {
                m_nState = 0;
            }, LayerMask.LayerToName(gameObject.layer + 1));

    }

    void RefreshBlackmarket()
    {
        CallService.Use(this).RefreshBlackMarket(CBRefreshBlackmarket);
    }
    
    /// <summary>
    /// Shared reply handler for buying and refreshing. Only status "1" applies the save data and
    /// rebuilds the rows from the updated BlackMarket JSON. m_nState goes back to 0 in every case.
    /// </summary>
    public void CBRefreshBlackmarket(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData DataGet = JsonMapper.ToObject(reader);
            if (DataGet["status"].ToString() == "1")
            {
                JsonData data = DataGet["data"];
                GamePlay.data.UpdateGameSave(data, true);
                InitialBlackMarket(BlackMarket.Get().Json);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(
            GameUtil.TEXT("ERROR"),
            GameUtil.TEXT("alert_access_server_fail"), () => {
            }, "UI_12");
        }
        m_nState = 0;
    }
}
