/*
 * A three-tab panel (daily quests, quests, achievements) that fetches event data from the server
 * once, then builds scrolling AchievementBar rows for the selected tab. Start is skipped until
 * ABLoader is ready, and Update calls it later when m_btType is still null. CBGetAchievementDone
 * stores the "event" node and builds the rows. Each row's claim hands back a fresh event node
 * through CBAcceptItem, which rebuilds the rows. The static m_ItmShow is shared with the rows to
 * hold the reward display. The close button calls m_acClose, so SetCloseCB must be called first.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;

public class AchievementBox : MonoBehaviour
{
    /// <summary>
    /// Scroll container: rows are parented to it and its vMaxPos limits the scroll.
    /// </summary>
    private Drag           m_Drag;
    private Vector3[]      m_StartPos = null;
    private Vector3        vecIconPos1;
    private Vector3        vecIconPos2;
    private float          fItemSpaceX;
    private float          fItemSpaceY;
    /// <summary>
    /// The AchievementBar components of the current tab; all of them are destroyed on each rebuild.
    /// </summary>
    private ArrayList      m_arrItemIcon;
    private Action         m_acClose;
    private HudInput       m_btBack;
    private HudInput[]     m_btType;
    /// <summary>
    /// Null until the first successful response; UpdateItemSlot does nothing until then.
    /// </summary>
    private JsonData       m_jsEvent;
    /// <summary>
    /// Reward display created by a row's claim. While it is non-null, rows stop taking claims.
    /// </summary>
    public  static GameObject  m_ItmShow = null;
    /// <summary>
    /// Also indexes m_btType.
    /// </summary>
    private int            m_nType = 0;        //daily_quest_event="0" , quest_events="1" , achievement="2"
    
    // Use this for initialization
    void Start () {
        // If assets are not ready, setup is skipped; Update runs it once they are.
        if (!ABLoader.IsReady()) return;  //android back
        m_arrItemIcon = new ArrayList();
        
        m_Drag  = this.transform.Find("list").GetComponent<Drag>();
        m_btBack= this.transform.Find("bt_close").GetComponent<HudInput>();

        m_StartPos = new Vector3[3];

        m_StartPos[0] = m_Drag.m_startPos.position;
        m_StartPos[1] = m_Drag.m_startPos.position;
        m_StartPos[2] = m_Drag.m_startPos.position;

        m_btType      = new HudInput[3];
        m_btType[0]   = this.transform.Find("bt_dailyquest").GetComponent<HudInput>();
        m_btType[1]   = this.transform.Find("bt_quest").GetComponent<HudInput>();
        m_btType[2]   = this.transform.Find("bt_achievement").GetComponent<HudInput>();

        vecIconPos1 = this.transform.Find("list/list_pos_1").position;
        vecIconPos2 = this.transform.Find("list/list_pos_2").position;
        // Negative when list_pos_2 is below list_pos_1, so rows stack downward. For example, y 2
        // and 1.2 give -0.8.
        fItemSpaceY = vecIconPos2.y  - vecIconPos1.y;   // vec height between two item
        
        // The markers are hidden but transform.Find still finds inactive children, so
        // UpdateItemSlot can re-read them.
        this.transform.Find("list/list_pos_1").gameObject.SetActive(false);
        this.transform.Find("list/list_pos_2").gameObject.SetActive(false);
        
       // Clears any display left by an earlier panel, so claims are not blocked.
       m_ItmShow = null;

        // load item data from server
        CallService.Use(this).GetAchievement(this.CBGetAchievementDone);

        UpdateButtonType();

    }

    /// <summary>
    /// Marks the selected tab white and the others grey.
    /// </summary>
    private void UpdateButtonType()
    {
        for (int i = 0 ; i < m_btType.Length ; i ++)
        {
            if (this.m_nType == i)
            {
                GameUtil.UpdateBtnSelected(m_btType[i],Color.white);
            }
            else
            {
               GameUtil.UpdateBtnSelected(m_btType[i], Color.grey);
            }
        }
    }	// Update is called once per frame
    void Update () {
        if (!ABLoader.IsReady()) return;  //android back
        // Runs the setup that Start skipped while assets were not ready.
        if (m_btType == null) Start();
       // While a request is running, tab presses are cleared and ignored.
       if(CallService.Use(this).IsLoading())
       {
        for (int i = 0 ; i < m_btType.Length ; i ++)
            m_btType[i].ClearBtn();
        }
        else
        {
            if(this.m_btBack.Up)
            {
                // m_acClose must have been set through SetCloseCB, or this throws.
                this.m_acClose();
                GameObject.Destroy(this.gameObject);
            }
            for (int i = 0 ; i < m_btType.Length ; i ++)
            {
               if (m_btType[i].Up)
               {
                  // Pressing the tab that is already selected does nothing.
                  if (this.m_nType != i)
                  {
                       this.m_nType = i;
                       UpdateButtonType();
                       // recreate item
                       UpdateItemSlot();
                   }
               }
                m_btType[i].ClearBtn();
            }

            this.m_btBack.ClearBtn();
        }
    }

    // get data 
    private void CBGetAchievementDone(bool bAccess,string result)
    {
       if(bAccess==true)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsResult = JsonMapper.ToObject(reader);
            if (jsResult["status"].ToString()=="1")
            {
                JsonData data        = jsResult["data"];
                GamePlay.data.UpdateGameSave(data, true);
                m_jsEvent = data["event"];
                this.UpdateItemSlot();
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"),null, "UI_12");
        }
    }
    /// <summary>
    /// Destroys and rebuilds every row for the current tab. Needs m_jsEvent from the server to hold
    /// all three lists; before that arrives, it does nothing.
    /// </summary>
    public void UpdateItemSlot()
    {
        if (this.m_jsEvent == null) return;
        // drag container setstart
        this.m_Drag.SetStart();
        this.m_Drag.DragReady();

         // Re-reads the markers on every rebuild, so the rows follow the panel's current position.
         vecIconPos1 = this.transform.Find("list/list_pos_1").position;
         vecIconPos2 = this.transform.Find("list/list_pos_2").position;
        
         fItemSpaceY = vecIconPos2.y  - vecIconPos1.y;   // vec height between two item
        
     
        int nIndex = 0;
        
        // clear item in collection

         for(int i=0;i<this.m_arrItemIcon.Count;i++)
         { 
           AchievementBar ai = (AchievementBar)this.m_arrItemIcon[i];
           GameObject.Destroy(ai.gameObject); 
         }
         this.m_arrItemIcon.Clear();

        // Tab index to list key in m_jsEvent; the rows get a different mode string below.
        string strMode = "daily_quest_event";
        if(this.m_nType == 0 )
         strMode = "daily_quest_event";
        if (this.m_nType == 1 )
         strMode = "quest_event";
        if(this.m_nType == 2)
         strMode = "achievement_event";
        // remain
        
        NotiIcon nDailyQ = this.transform.Find("bt_dailyquest/icon_noti").GetComponent<NotiIcon>();
        NotiIcon nQ      = this.transform.Find("bt_quest/icon_noti").GetComponent<NotiIcon>();
        NotiIcon nA      = this.transform.Find("bt_achievement/icon_noti").GetComponent<NotiIcon>();

        int nDailyQuest = this.m_jsEvent["daily_quest_event"].Count;
        int nQuest      = this.m_jsEvent["quest_event"].Count;
        int nAchievment = this.m_jsEvent["achievement_event"].Count;

        nDailyQ.gameObject.SetActive(false);
        nQ.gameObject.SetActive(false);
        nA.gameObject.SetActive(false);
        
        // Each tab's badge is shown only when its remain key exists, with that count.
        if(GameUtil.JsonDataContainsKey(m_jsEvent, "dq_remain"))
        { 
            nDailyQ.gameObject.SetActive(true);
            nDailyQ.SetManualCount(int.Parse(this.m_jsEvent["dq_remain"].ToString()));
        }
        if(GameUtil.JsonDataContainsKey(m_jsEvent, "q_remain"))
        {
            nQ.gameObject.SetActive(true);
            nQ.SetManualCount(int.Parse(this.m_jsEvent["q_remain"].ToString()));
        }
        if(GameUtil.JsonDataContainsKey(m_jsEvent, "ac_remain"))
        {
            nA.gameObject.SetActive(true);
            nA.SetManualCount(int.Parse(this.m_jsEvent["ac_remain"].ToString()));
        }

        JsonData jsList = this.m_jsEvent[strMode];
        float fMaxDown = 0;
        float fBottom = 0.0f;
        for (int i = 0 ; i < jsList.Count;i++)
        {
            GameObject goChild = (GameObject)GameObject.Instantiate(Resources.Load("UI/event/AchievementBar"));
            AchievementBar acBar = goChild.GetComponent<AchievementBar>();
            // Mode sent with this row's claim request.
            if(this.m_nType == 0)
                acBar.m_strMode = "daily_mission";
            if(this.m_nType == 1)
                acBar.m_strMode = "quest_events";
            if(this.m_nType == 2)
                acBar.m_strMode = "achievement";
            
            Vector3     vecPos     = vecIconPos1;
            
            // Parented to the scroll container and given its layer, so the row scrolls and renders
            // with the list.
            goChild.transform.parent = this.m_Drag.transform;
            GameObject  goFixLayer = this.m_Drag.gameObject;
            GameUtil.ChangeLayers(goFixLayer.layer,acBar.gameObject);

            // Row n sits n spacings from the first marker; with spacing -0.8, row 3 is at 2 - 2.4
            // = -0.4.
            vecPos.y = (vecPos.y + (fItemSpaceY * nIndex));
            vecPos.z = vecPos.z - 0.01f;
            goChild.transform.position = vecPos;
            
            acBar.Init(jsList[i]);
            acBar.SetAcceptCallBack(this.CBAcceptItem);
            
            this.m_arrItemIcon.Add(acBar);

            // find vec height to slide
            fBottom = acBar.Bottom();
            // Only the last row's values survive the loop. A row at -0.4 with height 0.7 gives
            // fMaxDown -1.1.
            fMaxDown = vecPos.y - acBar.Bottom();
            nIndex++;
        }// end for update item
        // Continuing the example: -1.1 - 0.1 + 0.35 minus the container's y. With no rows, both
        // values stay 0, giving -0.1 minus that y.
        this.m_Drag.vMaxPos.y =fMaxDown - 0.1f + fBottom/2.0f- this.m_Drag.transform.position.y; 
        
    }// end create item

    public void SetCloseCB(Action ac)
    {
       this.m_acClose = ac;
    }

    /// <summary>
    /// Given to every row. It receives the event node from a claim and rebuilds the current tab.
    /// </summary>
    private void CBAcceptItem(JsonData jsEvent)
    {
        this.m_jsEvent = jsEvent;
        this.UpdateItemSlot(); // update item again
    }


} // end class
