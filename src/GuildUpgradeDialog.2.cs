/*
 * Shows a guild's level, points, member capacity, upgrade materials and upkeep countdown, with
 * three tabs for buff, material and upkeep panels. SetUpgradeInfo stores the guild id and a done
 * callback, then requests upgrade info. The reply fills m_jsGuildInfo and m_jsGuildItem, and
 * CheckGetGuildInfoList waits for Start to finish before UpdateGuildUpgradeSlot redraws everything
 * and opens the current tab's panel. The buff and material panels return fresh guild data through
 * GuildInfoCB and GuildInfoInvCB, which redraw the same way. Closing, upgrading and changing tabs
 * each let the buff panel save first and only continue in its callback.
 */
using UnityEngine;
using System.Collections; 
using LitJson;
using System;

public partial class GuildUpgradeDialog : MonoBehaviour
{

	
	void Start()
    {
        m_btClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_btClose.SetMouseUpCallback(CBCloseClick);

        m_btUpgrade = transform.Find("DLG/upgrade_info/bt_upgrade").GetComponent<HudInput>();
        // The button starts disabled. Only UpdateButtonUpdateClickAble turns it on, and only once
        // every requirement is met.
        m_btUpgrade.m_bEnable = false;
        m_btUpgrade.SetMouseUpCallback(CBUpgradeClick);

        m_guildIcon = transform.Find("DLG/upgrade_info/guild_icon").GetComponent<GuildEmblem>();
        m_textGuildName = transform.Find("DLG/upgrade_info/text_guild_name").GetComponent<TextMesh>();
        m_textGuildName.text = string.Empty;
        m_textLevel = transform.Find("DLG/upgrade_info/text_guild_lv").GetComponent<TypogenicText>();
        m_textLevel.Text = string.Empty;
        m_textGuildPoint = transform.Find("DLG/upgrade_info/guild_point_box/text_guild_point").GetComponent<TypogenicText>();
        m_textGuildPoint.Text = string.Empty;
        m_textGuildCapacity = transform.Find("DLG/upgrade_info/capacity_box/text_capacity").GetComponent<TypogenicText>();
        m_textGuildCapacity.Text = string.Empty;
        m_tExpBar = transform.Find("DLG/upgrade_info/exp_bar/exp_bar_current");

        m_textLvUpLevel  = transform.Find("DLG/upgrade_info/lv_up_guild/text_current_lv").GetComponent<TypogenicText>();
        m_textLvUpLevel.Text = string.Empty;
        m_textNextLevel = transform.Find("DLG/upgrade_info/lv_up_guild/text_next_lv").GetComponent<TypogenicText>();
        m_textNextLevel.Text = string.Empty;
        m_textPointToNextLv = transform.Find("DLG/upgrade_info/lv_up_guild/text_guild_point").GetComponent<TypogenicText>();
        m_textPointToNextLv.Text = string.Empty;
        m_gUpgradeInfoGroup = transform.Find("DLG/upgrade_info").gameObject;
        // The info group stays hidden until the first server reply is drawn into it.
        m_gUpgradeInfoGroup.SetActive(false);

        m_GuildBuffBox = transform.Find("DLG/dialog_buff").GetComponent<GuildBuffBox>();
        m_GuildMaterialBox = transform.Find("DLG/dialog_material").GetComponent<GuildMaterialBox>();
        m_GuildUpkeepBox = transform.Find("DLG/dialog_upkeep").GetComponent<GuildUpkeepBox>();

        // Slots 0, 1 and 2 are filled by name, so bottom_bar needs at least three children.
        // m_nType indexes both arrays.
        int nType = transform.Find("DLG/bottom_bar").childCount;
        m_btType = new HudInput[nType];
        m_arrDlgGroup = new GameObject[nType];
        m_btType[0] = transform.Find("DLG/bottom_bar/bt_buff").GetComponent<HudInput>();
        m_arrDlgGroup[0] = transform.Find("DLG/dialog_buff").gameObject;
        m_btType[1] = transform.Find("DLG/bottom_bar/bt_material").GetComponent<HudInput>();
        m_arrDlgGroup[1] = transform.Find("DLG/dialog_material").gameObject;
        m_btType[2] = transform.Find("DLG/bottom_bar/bt_upkeep").GetComponent<HudInput>();
        m_arrDlgGroup[2] = transform.Find("DLG/dialog_upkeep").gameObject;
        for (int i = 0; i < m_btType.Length; i++)
        {
            m_btType[i].SetMouseUpCallback(OnClickChangeTab);
        }
        m_TextRefreshTime = transform.Find("DLG/text_time").GetComponent<TypogenicText>();

        // The tab in m_nType is highlighted before any data arrives. Setting the flag then
        // releases any CheckGetGuildInfoList coroutine that is waiting.
        UpdateButtonTypeSelected();
        m_bSubStartDone = true;
	}

    void Update()
    {
        // The upkeep countdown is redrawn every frame from m_refreshDate.
        CountTime();
    }

    void CBUpgradeClick(GameObject go)
    {
        // Buff edits are saved first. The upgrade reply goes to the same handler as the info
        // request, so the dialog redraws with the new level.
        m_GuildBuffBox.SaveBuffChangeAndClose(CBUpgradeClickAfterSave);
    }

    void CBUpgradeClickAfterSave()
    {
        CallService.Use(this).UpgradeGuild(CBGetGuildUpgradeInfoDone, m_nGuildId);
    }

    void CBCloseClick(GameObject go)
    {
        m_GuildBuffBox.SaveBuffChangeAndClose(CBCloseClickAfterSave);
    }

    void CBCloseClickAfterSave()
    {        
        // While a service call is still loading, the close animation is not played and the dialog
        // stays open.
        if (!CallService.Use(this).IsLoading())
            GetComponent<Animator>().Play("dialogOut");
    }

   public void dlgReady()
    {
    }

    void CheckSetUpgradeInfo()
    {
        CallService.Use(this).GetGuildUpgradeInfo(CBGetGuildUpgradeInfoDone, m_nGuildId);        
    }

    public IEnumerator CheckGetGuildInfoList()
    {
        while (!m_bSubStartDone)
            yield return new WaitForEndOfFrame();

        UpdateGuildUpgradeSlot();
    }

    public void EndDialog()
    {
        // The callback gets the latest guild info, which is whatever the server or a panel last
        // supplied.
        if (m_actDoneCallBack != null)
            m_actDoneCallBack(m_jsGuildInfo);

        Destroy(this.gameObject);
    }

    public void SetUpgradeInfo(int nGuildId, Action<JsonData> doneCallBack)
    {
        m_nGuildId = nGuildId;
        m_actDoneCallBack = doneCallBack;
        CheckSetUpgradeInfo();
    }

    void CBGetGuildUpgradeInfoDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData api_result = JsonMapper.ToObject(reader);
            if (api_result["status"].ToString() == "1")
            {
                JsonData jsDataRoot = api_result["data"];

                m_jsGuildItem = jsDataRoot["guild_itm"];
                m_jsGuildInfo = jsDataRoot["guild_info"];
                if (GameUtil.JsonDataContainsKey(jsDataRoot, "myinfo"))
                {
                    JsonData objMyInfo = jsDataRoot["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(objMyInfo);
                }
                else
                {
                    GamePlay.data.Player.ResetMyGuildInfo();
                }
                StartCoroutine(CheckGetGuildInfoList());
            }
        }
        else
        {
            GameObject dlgMessageBox = GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    public void UpdateGuildUpgradeSlot()
    {
        m_gUpgradeInfoGroup.SetActive(true);

        //update guild info
        m_guildIcon.m_guildIconId = int.Parse(m_jsGuildInfo["emblem_id"].ToString());
        // The emblem id must be set before ShowGuildIconPic draws it.
        m_guildIcon.ShowGuildIconPic();
        m_textGuildName.text = m_jsGuildInfo["name"].ToString();
        m_nGuildLv = int.Parse(m_jsGuildInfo["level"].ToString());
        m_textLevel.Text = GameUtil.TEXT("guild_info_lv", m_nGuildLv);

        m_nCurrentMember = int.Parse(m_jsGuildInfo["num_member"].ToString());
        m_nMaxMember = int.Parse(m_jsGuildInfo["max_member"].ToString());
        m_textGuildCapacity.Text = m_nCurrentMember + " / " + m_nMaxMember;
 
        m_nGuildPoint = int.Parse(m_jsGuildInfo["point"].ToString());
        m_textGuildPoint.Text = m_nGuildPoint.ToString();
        // This is the number of points needed to reach the next level from m_nGuildLv.
        int nGuildPointToNextLv = GamePlay.data.Player.GuildPointToNextLv(m_nGuildLv);

        

        // For example, 300 points with 1200 needed gives 0.25, a quarter-length bar. With 0
        // needed, the float division yields infinity or NaN, so the zero check below comes first
        // and makes the bar full.
        float fBarLength = (float)m_nGuildPoint / ((float)nGuildPointToNextLv);

        // The flag is reset on every redraw. It becomes true only when a next level exists and the
        // bar is full.
        m_bHaveEnoughtGuildPoint = false;
        if (nGuildPointToNextLv == 0 || fBarLength > 1)
        {
            fBarLength = 1;
        }           
        else if (fBarLength < 0)
        {
            fBarLength = 0;
        }
        m_tExpBar.localScale = new Vector3(fBarLength, m_tExpBar.localScale.y, m_tExpBar.localScale.z);
                
        if (GamePlay.data.Player.GuildHasNextLv(m_nGuildLv))
        {
            m_textLvUpLevel.Text = GameUtil.TEXT("guild_info_lv", m_nGuildLv);
            m_textNextLevel.Text = GameUtil.TEXT("guild_info_lv", m_nGuildLv + 1);
            // A value below 1 means the points fall short. For example, 1,499 of 1,500 is shown
            // with the current amount in red.
            if (fBarLength < 1)
            {
                m_textPointToNextLv.Text = "<#FF0000FF>" + GameUtil.COMMA_NUM(m_nGuildPoint) + "</> / " + GameUtil.COMMA_NUM(nGuildPointToNextLv);
            }
            else
            {
                m_textPointToNextLv.Text = GameUtil.COMMA_NUM(m_nGuildPoint) + " / " + GameUtil.COMMA_NUM(nGuildPointToNextLv);
                m_bHaveEnoughtGuildPoint = true;
            }
        }
        else
        {
            // At the top level the whole level-up group, parent of the current-level text, is
            // hidden. m_bHaveEnoughtGuildPoint stays false, so upgrading stays off.
            m_textLvUpLevel.transform.parent.gameObject.SetActive(false);
        }
        
        //update item upgrade num        
        m_sprUpgradeItm = new SpriteRenderer[10];
        // The arrays are rebuilt on each redraw, and the ten fixed slots img_mat_1 to img_mat_10
        // are looked up by name.
        m_sprUpgradeItmTextNum = new TypogenicText[10];
        // The inventory is reloaded from the latest item JSON and max_inv before any counts are
        // read.
        myGuildItemInvetory.Load(m_jsGuildItem, m_jsGuildInfo["max_inv"]);
        // The flag starts true, and any slot that falls short clears it.
        m_bHaveEnoughtItem = true;
        for (int i = 0; i < 10; ++i)
        {
            m_sprUpgradeItm[i] = transform.Find("DLG/upgrade_info/upgrade_mat/img_mat_" + (i + 1)).GetComponent<SpriteRenderer>();
            m_sprUpgradeItmTextNum[i] = transform.Find("DLG/upgrade_info/upgrade_mat/img_mat_" + (i + 1) + "/text_num").GetComponent<TypogenicText>();
            Sprite sprIcon = GuildItemInvetoryData.GetUpgradeItmIcon(i, m_nGuildLv);
            string strIdUse = GuildItemInvetoryData.GetUpgradeItmUse(i, m_nGuildLv);
            // A null icon means this slot has no material at the current level. The slot is hidden
            // and does not affect m_bHaveEnoughtItem.
            if (sprIcon == null)
            {
                m_sprUpgradeItm[i].gameObject.SetActive(false);
            }
            else
            {
                int nNumItm = myGuildItemInvetory.getNumItm(strIdUse);
                int nNumItmNeed = GuildItemInvetoryData.GetUpgradeItemIdNumUse(i, m_nGuildLv);
                m_sprUpgradeItmTextNum[i].Text = string.Empty + nNumItm + "/" + nNumItmNeed;

                // For example, having 3 of 5 shows "3/5" in red with a greyed icon, and the
                // upgrade stays blocked.
                if (nNumItmNeed > nNumItm)
                {
                    m_bHaveEnoughtItem = false;
                    m_sprUpgradeItmTextNum[i].ColorBottomLeft = Color.red;
                    m_sprUpgradeItm[i].color = new Color(0.7f, 0.7f, 0.7f);
                }
                else
                {
                    m_sprUpgradeItmTextNum[i].ColorBottomLeft = Color.white;
                    m_sprUpgradeItm[i].color = Color.white;
                }

                m_sprUpgradeItm[i].gameObject.SetActive(true);
            }
            // The sprite is assigned even when null, which clears the image of a hidden slot.
            m_sprUpgradeItm[i].sprite = sprIcon;
        }

        UpdateButtonUpdateClickAble();

        //upkeep      
        DateTime refDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // tax_time is read as seconds since the Unix epoch, which makes m_refreshDate a UTC time.
        double refDouble = double.Parse(m_jsGuildInfo["tax_time"].ToString());
        m_refreshDate = refDate.AddSeconds(refDouble);
        CountTime();
        // Only the current tab's panel is reopened, using the freshly parsed data.
        UpdateDlg(m_nType);
    }

    void UpdateButtonUpdateClickAble()
    {
        // All four must hold: a non-zero MyGuildPos, a next level, enough of every material and
        // enough points.
        if (GamePlay.data.Player.MyGuildPos != 0 && GamePlay.data.Player.GuildHasNextLv(m_nGuildLv) && m_bHaveEnoughtItem && m_bHaveEnoughtGuildPoint)
        {
            m_btUpgrade.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btUpgrade, Color.white);
        }
        else
        {
            m_btUpgrade.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btUpgrade, new Color(0.6f, 0.6f, 0.6f, 0.6f));
        }
    }

    void UpdateDlg(int nType)
    {
        UpdateShowDlg(nType);

        //dlg Buff
        if (nType == 0)
        {
            // Only the selected tab's panel gets data. The buff panel receives the guild's buff
            // JSON and reports back through GuildInfoCB.
            m_GuildBuffBox.CheckUpdateBuffInfo(m_nGuildLv,m_nGuildId, m_nCurrentMember, m_jsGuildInfo["buff"], GuildInfoCB);
        }

        //dlg Material
        if (nType == 1)
        {
            // The material panel shares the inventory loaded in UpdateGuildUpgradeSlot and returns
            // new info and items through GuildInfoInvCB.
            m_GuildMaterialBox.CheckUpdateGuildMaterialInfo(m_nGuildId, myGuildItemInvetory, GuildInfoInvCB);
        }

        //Upkeep
        if (nType == 2)
        {
            m_GuildUpkeepBox.CheckUpdateUpkeepInfo(m_nGuildLv, m_nGuildId, m_nCurrentMember, m_nGuildPoint, myGuildItemInvetory);
        }
    }

    void UpdateShowDlg(int nType)
    {
        // The loop runs over the tab buttons, so each button index picks its panel. Null panel
        // entries are skipped.
        for (int i = 0; i < m_btType.Length; i++)
        {
            if (nType == i)
            {
                if (m_arrDlgGroup[i] != null)
                    m_arrDlgGroup[i].SetActive(true);
            }
            else
            {
                if (m_arrDlgGroup[i] != null)
                    m_arrDlgGroup[i].SetActive(false);
            }
        }
    }

    void UpdateButtonTypeSelected()
    {
        for (int i = 0; i < m_btType.Length; i++)
        {
            if (m_nType == i)
            {
                GameUtil.UpdateBtnSelected(m_btType[i], Color.white);
            }
            else
            {
                GameUtil.UpdateBtnSelected(m_btType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
            }
        }
    }

    void OnClickChangeTab(GameObject go)
    {
        // The clicked button's index becomes the tab. If none matches, m_nType keeps its old
        // value.
        for (int i = 0; i < m_btType.Length; i++)
        {
            if (go == m_btType[i].gameObject)
            {
                m_nType = i;
                break;
            }
        }
        // The buff panel saves before the switch. The highlight and panel are redrawn only in the
        // callback.
        m_GuildBuffBox.SaveBuffChangeAndClose(CBChangeTabAfterSave);
    }

    void CBChangeTabAfterSave()
    {
        UpdateButtonTypeSelected();
        UpdateDlg(m_nType);
    }

    void GuildInfoCB(JsonData jsGuildInfo)
    {
        m_jsGuildInfo = jsGuildInfo;
        // The redraw goes through the coroutine, so it still waits for Start when needed.
        StartCoroutine(CheckGetGuildInfoList());
    }

    void GuildInfoInvCB(JsonData jsGuildInfo, JsonData jsGuildItem)
    {
        m_jsGuildInfo = jsGuildInfo;
        m_jsGuildItem = jsGuildItem;
        StartCoroutine(CheckGetGuildInfoList());
    }

    void CountTime()
    {
        // Local now is converted to UTC so it compares with the UTC m_refreshDate.
        DateTime timeUtc = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
        // The result is the time left, and it turns negative once the refresh time has passed.
        long elapsedTicks = m_refreshDate.Ticks - timeUtc.Ticks;
        TimeSpan elapsedSpan = new TimeSpan(elapsedTicks);
        String textRefresh = GameUtil.TEXT("upkeep_timeleft");

        // Days truncates toward zero, so any negative span also lands here and shows the expired
        // text. For example, 1 day 3 hours left uses the day text, while 5 h 7 min 9 s shows "5 :
        // 07 : 09".
        if (elapsedSpan.Days < 1)
        {
            if (elapsedSpan.TotalSeconds < 0)
            {
                m_TextRefreshTime.ColorBottomLeft = Color.red;
                textRefresh = GameUtil.TEXT("gift_box_expire");
            }
            else
            {
                m_TextRefreshTime.ColorBottomLeft = Color.white;
                textRefresh += ((int)elapsedSpan.TotalHours) + " : ";
                textRefresh += elapsedSpan.Minutes.ToString("00") + " : ";
                textRefresh += elapsedSpan.Seconds.ToString("00");
            }                                
        }
        else
        {
            m_TextRefreshTime.ColorBottomLeft = Color.white;
            textRefresh = GameUtil.TEXT("upkeep_timeleft_day", elapsedSpan.Days);
        }
        m_TextRefreshTime.Text = textRefresh;
    }
}
