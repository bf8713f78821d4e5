/*
 * Runs the black market dialog: it builds offer rows from BlackMarket.Get().Json, shows the shop
 * countdown, and sends buy and refresh requests whose replies rebuild the rows. Setup waits for
 * ABLoader; until it is ready Start returns early and Update calls Start again. While open, every
 * frame disables UI buttons and character interaction, and OnDestroy restores them, switches back
 * to the previous music and invokes OnClose. m_nState is 0 when idle and 1 while a confirm box or
 * request is pending, and the shop-closed message only appears from state 0.
 */
using UnityEngine;
using System;
using LitJson;

public class BlackMarketDialog : MonoBehaviour
{
    HudInput m_btrefresh;
    HudInput m_btclose;
    TypogenicText m_textshoptime;
    BlackMarketBar[] m_blackMarketBar;
    GameCharacter[] m_gchars;
    string m_strTimeCount;
    string m_strOldSong;
    GameDialog gd;
    internal System.Action OnClose;
    int m_nState;
    Vector3[] m_vBarPos;
    void Start()
    {
        if (!ABLoader.IsReady())
        {
            // Leaving m_btrefresh null makes Update call Start again once loading is done.
            return;
        }

        m_btrefresh = transform.Find("DLG/bt_refresh").GetComponent<HudInput>();
        m_btclose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_textshoptime = transform.Find("DLG/text_shop_time").GetComponent<TypogenicText>();

        m_btrefresh.gameObject.SetActive(false);
        m_btclose.SetMouseUpCallback(OnButton);
        InitialBlackMarket(BlackMarket.Get().Json);


        m_gchars = FindObjectsOfType<GameCharacter>();


        // The current track is saved so OnDestroy can switch back to it.
        m_strOldSong = SceneManage.s_strCurrentMusic;

        SceneManage.PlayBGMusic("black_market", true, 0f);
    }
    void Update()
    {

        if (!ABLoader.IsReady())
        {
            return;
        }

        if (m_btrefresh == null)
        {
            Start();
        }

        SceneManage.curScene.m_bEnableUIButtonControl = false;
        SceneManage.EnableUIButton(false);
        string currentTimeCount = GameUtil.CountTimeS(BlackMarket.Get().TimeCount ,true);
        m_textshoptime.Text = m_strTimeCount.Replace("%d", currentTimeCount);

        // When the countdown text reads 0:00:00, the shop-closed message is shown once; confirming
        // it destroys the dialog.
        if (m_nState == 0 &&  currentTimeCount.Equals("0:00:00") && gd == null)
        {
            m_nState = 1;
            gd = GameUtil.ShowMessageBox(GameUtil.TEXT("blackmarket_dlg_shopclose_header"),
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
        SceneManage.PlayBGMusic(m_strOldSong , true, 0f);

        SceneManage.curScene.m_bEnableUIButtonControl = true;
        SceneManage.EnableUIButton(true);

        if (m_gchars != null)
        {
            for (int i = 0; i < m_gchars.Length; i++)
            {
                m_gchars[i].m_bInteracable = true;
            }
        }

        if (OnClose != null) OnClose();

    }


    public void InitialBlackMarket(LitJson.JsonData js)
    {



        // Rows from a previous build are destroyed first, so a rebuild after a purchase or refresh
        // replaces them.
        if (m_blackMarketBar != null)
        {
            for (int i = 0; i < m_blackMarketBar.Length; i++)
            {
                if (m_blackMarketBar[i] != null)
                    Destroy(m_blackMarketBar[i].gameObject);
            }
        }


        GameObject goTemp = (GameObject)Resources.Load("UI/black_market/blackmarket_bar");
        

        // Row positions are read once from three placeholder children, which are then destroyed;
        // later rebuilds reuse the stored positions.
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


        JsonData jsdata;


        GameObject goClone;
        jsdata = js["item"];
        // Row i goes to position i, so the item list may hold at most three entries.
        if (jsdata.Count > 0)
        {
            m_blackMarketBar = new BlackMarketBar[jsdata.Count];

            for (int i = 0; i < jsdata.Count; i++)
            {
                goClone = Instantiate(goTemp);
                goClone.transform.position = m_vBarPos[i];
                goClone.transform.parent = transform.Find("DLG");

                m_blackMarketBar[i] = goClone.GetComponent<BlackMarketBar>();
                m_blackMarketBar[i].SetItem(jsdata[i]);
                m_blackMarketBar[i].m_acBuyItem = OnBuyItem;

            }

        }

        m_textshoptime = transform.Find("DLG/text_shop_time").GetComponent<TypogenicText>();
        m_strTimeCount = GameUtil.TEXT("blackmarket_shoptime");

        string currentTimeCount = GameUtil.CountTimeS(BlackMarket.Get().TimeCount , true);

        m_textshoptime.Text = m_strTimeCount.Replace("%d", currentTimeCount);


        if(BlackMarket.Get().IsInTutorial())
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
            gd = GameUtil.ShowMessageBoxCraftClaim(GameUtil.TEXT("blackmarket_dlg_refresh_header"),
                GameUtil.TEXT("blackmarket_dlg_refresh_detail"), 200, RefreshBlackmarket, () => { m_nState = 0; },
                LayerMask.LayerToName(gameObject.layer + 1));

        }
        if (go == m_btclose.gameObject)
        {
            Destroy(gameObject);
        }
    }

    void OnBuyItem(GameItemData gitm)
    {
        m_nState = 1;
        gd = GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("blackmarket_dlg_confirmbuy_header"),
            GameUtil.TEXT("blackmarket_dlg_confirmbuy_detail" , gitm.Title ) , () =>
            {

              // Buying reuses CBRefreshBlackmarket, so a successful purchase also merges the
              // returned save and rebuilds the rows.
              CallService.Use(this).BuyItemBlackMarket(CBRefreshBlackmarket, "" + gitm.ID);  
            }, ()=> { m_nState = 0;}, LayerMask.LayerToName(gameObject.layer + 1));
    }

    void RefreshBlackmarket()
    {
        CallService.Use(this).RefreshBlackMarket(CBRefreshBlackmarket);
    }
    public void CBRefreshBlackmarket(bool access, string result)
    {

        if (access)
        {
            LitJson.JsonReader jsonReader = new LitJson.JsonReader(result);
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(jsonReader);
            
            // Only status "1" updates the save and rebuilds; any other status changes nothing but
            // the state.
            if (jsonData["status"].ToString() == "1")
            {
               LitJson. JsonData js = jsonData["data"];
                GamePlay.data.UpdateGameSave(js, true);

                InitialBlackMarket(BlackMarket.Get().Json);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () => { }, "UI_12");
        }


        // State returns to 0 on every reply, success or failure, which re-enables the shop-closed
        // check.
        m_nState = 0;
    }
}
