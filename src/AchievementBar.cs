/*
 * Shows one reward row in the achievement list and handles claiming its reward. Init reads a JSON
 * entry to fill in the title, description, reward icon and progress, and puts the row in one of
 * three states: in progress (gauge plus optional shortcut), already received, or claimable (accept
 * button). Update sends a claim when the accept button is released. The claim callback updates the
 * save, passes the new event data to the owner through m_acClick, and creates a hidden reward
 * display in the static AchievementBox.m_ItmShow. A coroutine shows that display once loading has
 * finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class AchievementBar : MonoBehaviour
{
    /// <summary>
    /// Set by Bottom on each call.
    /// </summary>
    SpriteRenderer       m_splUse;
    private HudInput m_btAccept, m_btShortCut;
    private Action<JsonData> m_acClick;
    /// <summary>
    /// m_rewardID is sent to ClaimReward; m_strItemId is set only for "item" and "hero" rewards;
    /// m_strType picks the icon and is passed to the reward display.
    /// </summary>
    private string m_rewardID, m_strItemId, m_strType;
    /// <summary>
    /// Set by the owner before Init; sent as the mode argument of ClaimReward.
    /// </summary>
    internal string m_strMode = System.String.Empty;
    private Guage m_guage;
    private GameObject m_goRecieved;
    /// <summary>
    /// From check_mission.is_recieved; stays false if parsing in Init throws first.
    /// </summary>
    private bool isReceived = false;
    /// <summary>
    /// Holds "zone" and, for zone "adv", "map_id".
    /// </summary>
    private JsonData m_jsShortCut;

	/// <summary>
	/// Parsed from "con"; stays 0 when that text is not an integer.
	/// </summary>
	private int m_nNumItm;

	// Use this for initialization
    void Start () {
        // When Init is called right after instantiation it runs before Start, so these lookups
        // find the same components Init already stored.
        this.m_btAccept = this.transform.Find("bt_accept").GetComponent<HudInput>();
        this.m_btShortCut = this.transform.Find("bt_shortcut").GetComponent<HudInput>();
        m_guage = this.transform.Find("LVbg").GetComponent<Guage>();
    }

    // Update is called once per frame
    void Update () {
         // Claims are accepted only while no reward display exists. Once one exists, rows wait to
         // reveal it instead.
         if (AchievementBox.m_ItmShow == null)
         {
            // The IsLoading check stops a second claim from being sent while a request is pending.
            if(this.m_btAccept.Up && CallService.Use(this).IsLoading()==false)
            {
                // send request to server
                this.m_btAccept.ClearBtn();
                CallService.Use(this).ClaimReward(this.m_rewardID, this.m_strMode, this.CBClaimReward);
            }
         }
         else
         { 
            // The display is created inactive by CBClaimReward; the coroutine activates it after
            // loading ends.
            if(AchievementBox.m_ItmShow.activeSelf==false)
                StartCoroutine(WaitLoadReallyDone());
         }
         // Clears the press every frame, so a press seen while loading or while a display exists
         // is dropped, not queued.
         this.m_btAccept.ClearBtn();
    }

    /// <summary>
    /// Mouse-up callback set in Init. Zone "adv" loads that map's zone and stage data and fades to
    /// the area map with retry set. Any other zone fades to the underworld scene.
    /// </summary>
    void OnShortCut(GameObject go)
    {
       if (this.m_jsShortCut["zone"].ToString().Equals("adv"))
        {
            // int.Parse throws if map_id is not an integer.
            int nmapID = int.Parse(this.m_jsShortCut["map_id"].ToString());
            ScenePrepareS.ClearCacheChar();
            HeroDataBase.CalZoneIDMapIDStageIDFromMapID(nmapID);
            
            SceneAreaMap.s_bRetry = true;

            SceneManage.SetNextSceneNameFade("SceneAreaMap", false, false);
        }
        else
        {
            SceneManage.SetNextSceneNameFade("SceneUnderworld", false, false);
         }
    }

    /// <summary>
    /// Acts only on status "1"; any other status is ignored silently. A transport failure shows an
    /// error box.
    /// </summary>
    private void CBClaimReward(bool bAccess, string strResult)
    {
        if(bAccess==true)
        {
            JsonReader reader = new JsonReader(strResult);
            JsonData jsResult = JsonMapper.ToObject(reader);
            if (jsResult["status"].ToString()=="1")
            {
               JsonData data = jsResult["data"];
               GamePlay.data.UpdateGameSave(data, true);
               // In AchievementBox this rebuilds every row and destroys this one. Unity defers
               // Destroy to the end of the frame, so the fields read below are still valid.
               this.m_acClick(data["event"]);
               GameObject itmShow = (GameObject) Resources.Load("UI/itemPlay/itemDisplayEffect");
               // z of -12 places the display in front of the list.
               AchievementBox.m_ItmShow = GameObject.Instantiate(itmShow, new Vector3(0.0f, 0.0f, -12.0f), Quaternion.identity);
               CraftItemDisplay div = AchievementBox.m_ItmShow.GetComponent<CraftItemDisplay>();
               // For gems, money and other non-item types m_strItemId is never assigned; the count
               // comes from "con".
               div.SetItemData(this.m_strType, this.m_strItemId, m_nNumItm);
               // Kept hidden until a row's Update starts WaitLoadReallyDone.
               AchievementBox.m_ItmShow.SetActive(false);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"),null, "UI_12");
        }
    } //end func

    /// <summary>
    /// Looks up child components, fills the texts and icon from js, then uses check_mission to
    /// choose which of the button, gauge and received label are shown.
    /// </summary>
    public void Init(JsonData js)
    {
        TypogenicText txName = this.transform.Find("text_name").GetComponent<TypogenicText>();
        TypogenicText txTag =  this.transform.Find("text_tag").GetComponent<TypogenicText>();
        TypogenicText txNumItm = this.transform.Find("text_num_itm").GetComponent<TypogenicText>();
        SpriteRenderer itemIcon = this.transform.Find("item").GetComponent<SpriteRenderer>();
        m_btAccept = this.transform.Find("bt_accept").GetComponent<HudInput>();
        m_btShortCut = this.transform.Find("bt_shortcut").GetComponent<HudInput>();
        m_guage = this.transform.Find("LVbg").GetComponent<Guage>();
        m_goRecieved = this.transform.Find("text_recieved").gameObject;
        
        this.m_btAccept.Hide();
        this.m_btShortCut.Hide();
        this.m_btShortCut.SetMouseUpCallback(this.OnShortCut);
        
        this.m_guage.gameObject.SetActive(true);
        
        this.m_rewardID = js["gift_id"].ToString();
        this.m_strType  = js["reward_type"].ToString();
        txName.Text     = js["title"].ToString();
        txTag.Text      = js["desc"].ToString();
        // Titles over 35 characters shrink to 80%; for example, size 40 becomes 32.
        float currentSize = txName.Size;
        if (txName.Text.Length>35)
        {
            txName.Size = (int)(currentSize*0.8f);
        }
        // Each reward type sets its own icon. An unknown type leaves the prefab's icon. Guild
        // point icons use a 0.46 scale, the others 0.26.
        if (this.m_strType.Equals("item"))
        {
            this.m_strItemId = js["reward_mission_item"].ToString();
            itemIcon.sprite  =  HeroDataBase.Item(this.m_strItemId).GetItemSprite();
            itemIcon.transform.localScale = new Vector3(0.26f   , 0.26f  , 0.26f);
        }
        if(this.m_strType.Equals("hero"))
        {
            this.m_strItemId = js["reward_mission_hero"].ToString();
            // Hero ids are prefixed, so "12" looks up "he12".
            string strIdH = "he" + this.m_strItemId;
            itemIcon.sprite = HeroDataBase.CharData(strIdH).GetCharIcon();
            itemIcon.transform.localScale = new Vector3(0.26f   , 0.26f  , 0.26f);
        }
        if(this.m_strType.Equals("gems"))
        {
            itemIcon.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
            itemIcon.transform.localScale = new Vector3(0.26f   , 0.26f  , 0.26f);
        }
        if(this.m_strType.Equals("money"))
        { 
            itemIcon.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
            itemIcon.transform.localScale = new Vector3(0.26f   , 0.26f  , 0.26f);
        }
        if (this.m_strType.Equals("player_en"))
        { 
            itemIcon.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
            itemIcon.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
        }
        if (this.m_strType.Equals("arena_en"))
        {
            itemIcon.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
            itemIcon.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
        }

        if (this.m_strType.Equals("guild_point"))
        {
            itemIcon.sprite = GameObject.Find("special_item/guild_point").GetComponent<SpriteRenderer>().sprite;
            itemIcon.transform.localScale = new Vector3(0.46f, 0.46f, 0.46f);
        }

        if (this.m_strType.Equals("my_guild_point"))
        {
            itemIcon.sprite = GameObject.Find("special_item/my_guild_point").GetComponent<SpriteRenderer>().sprite;
            itemIcon.transform.localScale = new Vector3(0.46f, 0.46f, 0.46f);
        }
		
		// "con" is shown as text and also parsed for the display count.
		txNumItm.Text = js["con"].ToString();
		int.TryParse(txNumItm.Text, out m_nNumItm);

        // check status
        JsonData jsCheck = js["check_mission"];
        // Defaults used when a field is missing or bad. The catch stops at the first failure, so
        // earlier values are kept; for example, a bad max_mission leaves max at 1, status 0 and
        // isReceived false.
        int current = 0;
        int max =1;
        int status = 0;
        try{
        current = int.Parse(jsCheck["current_mision"].ToString());
        max     = int.Parse(jsCheck["max_mission"].ToString());
        status  = int.Parse(jsCheck["status"].ToString());
        isReceived= bool.Parse(jsCheck["is_recieved"].ToString());
        }
        catch (System.Exception){}

        m_goRecieved.SetActive(false);
        // Status 0 means not finished: the gauge is shown and the accept button stays hidden.
        if (status==0)
        {
            // not show button don't have shortcut
            this.m_btAccept.Hide();
            this.m_guage.gameObject.SetActive(true);
            
            if (GameUtil.JsonDataContainsKey(js,"shortcut"))
            {
                this.m_jsShortCut = js["shortcut"];
                // The shortcut is shown disabled and grey by default. It is enabled in white only
                // when the target is open and the current team is not empty.
                if (this.m_jsShortCut!=null)
                {
                    this.m_btShortCut.Show();
                    this.m_btShortCut.m_bEnable = false;
                    GameUtil.UpdateBtnSelected(this.m_btShortCut, GameUtil.colorDisable);
                    GameStage gs;
                    // check open stage
                    if (this.m_jsShortCut["zone"].ToString().Equals("adv"))
                    {   
                        gs = HeroDataBase.GetGameStageFromMapID(int.Parse(this.m_jsShortCut["map_id"].ToString()));
                        if (gs.IsEnable()&& GamePlay.IsNoCharInCurrentTeam()==false)
                        {
                            this.m_btShortCut.m_bEnable = true;
                            GameUtil.UpdateBtnSelected(this.m_btShortCut, Color.white);

                        }
                    }  
                    else
                    {
                        // Zones other than "adv" need map "70" to be passed.
                        if(GamePlay.data.Player.IsPassedMap("70")&& GamePlay.IsNoCharInCurrentTeam()==false)
                        {   this.m_btShortCut.m_bEnable = true;
                            GameUtil.UpdateBtnSelected(this.m_btShortCut, Color.white);
                        }
                    }
                
                }
            }//end if show shortcut
        } //end if not finish
        else if(this.isReceived)
        { 
            // Finished and claimed: only the received label is shown.
            this.m_goRecieved.SetActive(true);
            this.m_btAccept.Hide();
            this.m_guage.gameObject.SetActive(false); 
        }
        else
        {
            // Finished but not claimed: the accept button replaces the gauge.
            this.m_btAccept.Show();
            this.m_guage.gameObject.SetActive(false);
        }

        // The gauge value is set even when it is hidden.
        this.m_guage.SetValue(current,max,0);
        this.m_guage.ShowImidiate();

    }
    
    /// <summary>
    /// True only in the claimable state, because Init hides the gauge only for received or
    /// claimable rows, and received rows are excluded next.
    /// </summary>
    public bool IsEnableAndNotRecieve()
    {
       if(this.m_guage.gameObject.activeSelf)
        return false;
       if(this.isReceived)
        return false;
       return true;
    }

    public void SetAcceptCallBack(Action<JsonData>  cb)
    {
        this.m_acClick = cb;
    }

   // height of the background sprite
    internal float Bottom()
    {         
       // Returns the world-space height of the bg sprite's bounds, not a y position;
       // AchievementBox uses it to size the scroll range.
       m_splUse  = this.transform.Find("bg").GetComponent<SpriteRenderer>();
       float fHeight = m_splUse.bounds.size.y ;
       return fHeight;
    }

    IEnumerator WaitLoadReallyDone()
    { 
        // Waits while a scene load or a service request is running.
        while (SceneManage.m_bShowLoaing || CallService.Use(this).IsLoading())
            yield return new WaitForEndOfFrame(); // must WaitForEndOfFrame ,wait render to cam
        yield return new WaitForEndOfFrame();
        // Simulate(0) resets the particle system to its start before the object is activated and
        // played.
        AchievementBox.m_ItmShow.GetComponentInChildren<ParticleSystem>().Simulate(0.0f);
        AchievementBox.m_ItmShow.SetActive(true);
        AchievementBox.m_ItmShow.GetComponentInChildren<ParticleSystem>().Play();
    }
}
