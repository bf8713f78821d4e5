/*
 * Runs the guild upgrade dialog for one guild id. It shows the level, members, points, a progress
 * bar and up to ten required materials. It decides whether the upgrade button is enabled, counts
 * down to the next tax time, and hosts three tabs for buffs, materials and upkeep. SetUpgradeInfo
 * starts the server request; the reply is stored, and UpdateGuildUpgradeSlot runs once Start has
 * cached the UI nodes. The tab boxes send new guild data back through callbacks that redraw
 * everything, and every button first asks the buff box to save pending changes. EndDialog passes
 * the last guild info to the caller and destroys the dialog.
 */
using LitJson;
using System;
using System.Collections;
using UnityEngine;

public class GuildUpgradeDialog : MonoBehaviour
{
	private HudInput m_btClose;
	private HudInput m_btUpgrade;
	private TextMesh m_textGuildName;
	private TypogenicText m_textLevel;
	private TypogenicText m_textGuildCapacity;
	private TypogenicText m_textGuildPoint;
	private TypogenicText m_textLvUpLevel;
	private TypogenicText m_textNextLevel;
	private TypogenicText m_textPointToNextLv;
	private TypogenicText m_TextRefreshTime;
	private GuildEmblem m_guildIcon;
	private Transform m_tExpBar;
	private int m_nCurrentMember;
	private int m_nMaxMember;
	private int m_nGuildLv;
	private int m_nGuildPoint;
    /// <summary>
    /// Stays -1 until SetUpgradeInfo supplies the id that every server call uses.
    /// </summary>
    private int m_nGuildId = -1;
	private bool m_bSubStartDone;

    /// <summary>
    /// Latest guild item and guild info JSON, from the server or from a tab callback.
    /// UpdateGuildUpgradeSlot reads both.
    /// </summary>
    internal JsonData m_jsGuildItem;
    internal JsonData m_jsGuildInfo;
    private GuildItemInvetoryData myGuildItemInvetory = new GuildItemInvetoryData();
    private SpriteRenderer[] m_sprUpgradeItm;
    private TypogenicText[] m_sprUpgradeItmTextNum;
    private GameObject m_gUpgradeInfoGroup;

	/// <summary>
	/// Both must be true, along with a nonzero MyGuildPos and an existing next level, for the
	/// upgrade button to be enabled.
	/// </summary>
	private bool m_bHaveEnoughtItem;
	private bool m_bHaveEnoughtGuildPoint;
    private Action<JsonData> m_actDoneCallBack;

	/// <summary>
	/// Index of the selected tab: 0 is buff, 1 is material and 2 is upkeep. It matches the slots of
	/// m_btType and m_arrDlgGroup.
	/// </summary>
	private int m_nType;
	private GameObject[] m_arrDlgGroup;
	private HudInput[] m_btType;
    private GuildBuffBox m_GuildBuffBox;
    private GuildMaterialBox m_GuildMaterialBox;
    private GuildUpkeepBox m_GuildUpkeepBox;

    /// <summary>
    /// UTC time of the next tax. It keeps the default value until data arrives, which makes
    /// CountTime show the expired text in red.
    /// </summary>
    private DateTime m_refreshDate;

    /// <summary>
    /// Caches UI nodes by path and clears their text. The upgrade button starts disabled and the
    /// info group hidden until data loads. m_bSubStartDone is set last, so CheckGetGuildInfoList
    /// never draws into uncached fields.
    /// </summary>
    private void Start()
	{
		m_btClose = base.transform.Find("DLG/bt_close").GetComponent<HudInput>();
		m_btClose.SetMouseUpCallback(CBCloseClick);
		m_btUpgrade = base.transform.Find("DLG/upgrade_info/bt_upgrade").GetComponent<HudInput>();
        m_btUpgrade.m_bEnable = false;
        m_btUpgrade.SetMouseUpCallback(CBUpgradeClick);
		m_guildIcon = base.transform.Find("DLG/upgrade_info/guild_icon").GetComponent<GuildEmblem>();
		m_textGuildName = base.transform.Find("DLG/upgrade_info/text_guild_name").GetComponent<TextMesh>();
		m_textGuildName.text = string.Empty;
		m_textLevel = base.transform.Find("DLG/upgrade_info/text_guild_lv").GetComponent<TypogenicText>();
		m_textLevel.Text = string.Empty;
		m_textGuildPoint = base.transform.Find("DLG/upgrade_info/guild_point_box/text_guild_point").GetComponent<TypogenicText>();
		m_textGuildPoint.Text = string.Empty;
		m_textGuildCapacity = base.transform.Find("DLG/upgrade_info/capacity_box/text_capacity").GetComponent<TypogenicText>();
        m_textGuildCapacity.Text = string.Empty;
        m_tExpBar = base.transform.Find("DLG/upgrade_info/exp_bar/exp_bar_current");
		m_textLvUpLevel = base.transform.Find("DLG/upgrade_info/lv_up_guild/text_current_lv").GetComponent<TypogenicText>();
		m_textLvUpLevel.Text = string.Empty;
		m_textNextLevel = base.transform.Find("DLG/upgrade_info/lv_up_guild/text_next_lv").GetComponent<TypogenicText>();
		m_textNextLevel.Text = string.Empty;
		m_textPointToNextLv = base.transform.Find("DLG/upgrade_info/lv_up_guild/text_guild_point").GetComponent<TypogenicText>();
		m_textPointToNextLv.Text = string.Empty;

        m_gUpgradeInfoGroup = base.transform.Find("DLG/upgrade_info").gameObject;
        m_gUpgradeInfoGroup.SetActive(false);

        m_GuildBuffBox = base.transform.Find("DLG/dialog_buff").GetComponent<GuildBuffBox>();
        m_GuildMaterialBox = base.transform.Find("DLG/dialog_material").GetComponent<GuildMaterialBox>();
        m_GuildUpkeepBox = base.transform.Find("DLG/dialog_upkeep").GetComponent<GuildUpkeepBox>();
		// The arrays are sized from the bottom bar's child count, while slots 0 to 2 are filled by
		// name to match the tab indices used in UpdateDlg.
		int childCount = base.transform.Find("DLG/bottom_bar").childCount;
		m_btType = new HudInput[childCount];
		m_arrDlgGroup = new GameObject[childCount];
		m_btType[0] = base.transform.Find("DLG/bottom_bar/bt_buff").GetComponent<HudInput>();
		m_arrDlgGroup[0] = base.transform.Find("DLG/dialog_buff").gameObject;
		m_btType[1] = base.transform.Find("DLG/bottom_bar/bt_material").GetComponent<HudInput>();
		m_arrDlgGroup[1] = base.transform.Find("DLG/dialog_material").gameObject;
		m_btType[2] = base.transform.Find("DLG/bottom_bar/bt_upkeep").GetComponent<HudInput>();
		m_arrDlgGroup[2] = base.transform.Find("DLG/dialog_upkeep").gameObject;
        for (int i = 0; i < m_btType.Length; ++i)
        {
			m_btType[i].SetMouseUpCallback(OnClickChangeTab);
        }

        m_TextRefreshTime = base.transform.Find ("DLG/text_time").GetComponent<TypogenicText> ();

        UpdateButtonTypeSelected();
		m_bSubStartDone = true;
	}

	private void Update()
	{
        CountTime ();
	}

	/// <summary>
	/// Buff edits are saved before the upgrade request. The upgrade reply goes through the same
	/// handler as the initial info, so the dialog redraws at the new level.
	/// </summary>
	private void CBUpgradeClick(GameObject go)
	{
        m_GuildBuffBox.SaveBuffChangeAndClose(CBUpgradeClickAfterSave);
    }

    private void CBUpgradeClickAfterSave()
    {
        CallService.Use(this).UpgradeGuild(CBGetGuildUpgradeInfoDone, m_nGuildId);
    }

	private void CBCloseClick(GameObject go)
	{
        m_GuildBuffBox.SaveBuffChangeAndClose(CBCloseClickAfterSave);
	}

    /// <summary>
    /// The close animation plays only when no server call is pending; otherwise the click does
    /// nothing.
    /// </summary>
    private void CBCloseClickAfterSave()
    {
        if (!CallService.Use(this).IsLoading())
        {
            base.GetComponent<Animator>().Play("dialogOut");
        }
    }

    public void dlgReady()
    {

    }

	private void CheckSetUpgradeInfo()
	{
        CallService.Use(this).GetGuildUpgradeInfo(CBGetGuildUpgradeInfoDone, m_nGuildId);
	}

	/// <summary>
	/// Waits until Start has run, because the server reply can arrive first, and then draws.
	/// </summary>
	public IEnumerator CheckGetGuildInfoList()
	{
        while (!m_bSubStartDone)
        {
            yield return new WaitForEndOfFrame();
        }

		UpdateGuildUpgradeSlot();
	}

    /// <summary>
    /// Hands the latest guild info to the caller's callback, if there is one, before destroying the
    /// dialog.
    /// </summary>
    public void EndDialog()
    {
        if(m_actDoneCallBack != null)
        {
            m_actDoneCallBack(m_jsGuildInfo);    
        }
        Destroy(base.gameObject);
    }

    public void SetUpgradeInfo(int nGuildId, Action<JsonData> doneCallBack)
    {
        m_nGuildId = nGuildId;
        m_actDoneCallBack = doneCallBack;
        CheckSetUpgradeInfo();
    }

    /// <summary>
    /// Only status "1" stores the data and schedules a redraw; other statuses change nothing. A
    /// failed connection shows an error box.
    /// </summary>
    private void CBGetGuildUpgradeInfoDone(bool bAccess,string result)
	{
        if (bAccess)
		{
            JsonReader reader = new JsonReader(result);
            JsonData dat = JsonMapper.ToObject(reader);
            if (dat["status"].ToString() == "1"){
                JsonData jsInfo = dat["data"];

                m_jsGuildItem = jsInfo["guild_itm"];
                m_jsGuildInfo = jsInfo["guild_info"];
                if (GameUtil.JsonDataContainsKey(jsInfo, "myinfo"))
                {
                    JsonData mygulidinfo = jsInfo["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(mygulidinfo);
                }
                else
                {
                    GamePlay.data.Player.ResetMyGuildInfo();
                }
                StartCoroutine(CheckGetGuildInfoList());
            }
		}else{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	/// <summary>
	/// Rebuilds every panel from m_jsGuildInfo and m_jsGuildItem, and runs after each fetch or tab
	/// callback.
	/// </summary>
	public void UpdateGuildUpgradeSlot()
	{
        m_gUpgradeInfoGroup.SetActive(true);
		m_guildIcon.m_guildIconId = int.Parse(m_jsGuildInfo["emblem_id"].ToString());
		m_guildIcon.ShowGuildIconPic();
		m_textGuildName.text = m_jsGuildInfo["name"].ToString();
		m_nGuildLv = int.Parse(m_jsGuildInfo["level"].ToString());
        m_textLevel.Text = GameUtil.TEXT ("guild_info_lv", m_nGuildLv);

        m_nCurrentMember = int.Parse(m_jsGuildInfo["num_member"].ToString());
		m_nMaxMember = int.Parse(m_jsGuildInfo["max_member"].ToString());
        m_textGuildCapacity.Text = m_nCurrentMember + " / " + m_nMaxMember;
		m_nGuildPoint = int.Parse(m_jsGuildInfo["point"].ToString());
        m_textGuildPoint.Text = m_nGuildPoint.ToString();

		// The progress ratio sets the bar width: 500 of 2000 gives 0.25, and 2500 of 2000 gives
		// 1.25, which is clamped to 1. A zero requirement also counts as full.
		int pointToNextLv = GamePlay.data.Player.GuildPointToNextLv(m_nGuildLv);
		float fGuildPointRatio = ((float)m_nGuildPoint / (float)pointToNextLv);

		m_bHaveEnoughtGuildPoint = false;
		if (pointToNextLv == 0f || fGuildPointRatio > 1f)
		{
			fGuildPointRatio = 1f;
		}
		else if (fGuildPointRatio < 0f)
		{
			fGuildPointRatio = 0f;
		}
		m_tExpBar.localScale = new Vector3(fGuildPointRatio, m_tExpBar.localScale.y, m_tExpBar.localScale.z);

		if (GamePlay.data.Player.GuildHasNextLv(m_nGuildLv))
		{
            m_textLvUpLevel.Text = GameUtil.TEXT ("guild_info_lv", m_nGuildLv);
			m_textNextLevel.Text = GameUtil.TEXT("guild_info_lv", m_nGuildLv + 1);

			// Below 1 the current points are shown in red. At 1 (points equal or above the
			// requirement, or nothing required) the points flag is set.
			if (fGuildPointRatio<1f)
			{
				m_textPointToNextLv.Text = "<#FF0000FF>" + GameUtil.COMMA_NUM(m_nGuildPoint) + "</>" + " / " + GameUtil.COMMA_NUM(pointToNextLv);
			}
			else
			{
				m_textPointToNextLv.Text = GameUtil.COMMA_NUM(m_nGuildPoint) + " / " + GameUtil.COMMA_NUM(pointToNextLv);
				m_bHaveEnoughtGuildPoint = true;
			}
		}
		else
		{
			// At the last level the level-up group is hidden and the points flag stays false.
			m_textLvUpLevel.transform.parent.gameObject.SetActive(false);
		}

		m_sprUpgradeItm = new SpriteRenderer[10];
		m_sprUpgradeItmTextNum = new TypogenicText[10];

		// The inventory is reloaded before the material loop, so the owned counts reflect the
		// latest guild items.
		myGuildItemInvetory.Load(m_jsGuildItem, m_jsGuildInfo["max_inv"]);
		m_bHaveEnoughtItem = true;
		// There are ten material slots, img_mat_1 to img_mat_10, and a slot with no icon for this
		// level is hidden. Needing 5 with 3 owned shows "3/5" in red, dims the icon and clears
		// m_bHaveEnoughtItem.
		for (int i = 0; i < 10; ++i)
		{
			m_sprUpgradeItm[i] = base.transform.Find("DLG/upgrade_info/upgrade_mat/img_mat_" + (i + 1)).GetComponent<SpriteRenderer>();
			m_sprUpgradeItmTextNum[i] = base.transform.Find("DLG/upgrade_info/upgrade_mat/img_mat_" + (i + 1) + "/text_num").GetComponent<TypogenicText>();

			Sprite sprIcon = GuildItemInvetoryData.GetUpgradeItmIcon(i, m_nGuildLv);
			string itmIdReq = GuildItemInvetoryData.GetUpgradeItmUse(i, m_nGuildLv);
			if (sprIcon == null)
			{
				m_sprUpgradeItm[i].gameObject.SetActive(false);
			}
			else
			{
				int myItmNum = myGuildItemInvetory.getNumItm(itmIdReq);
				int reqItemNum = GuildItemInvetoryData.GetUpgradeItemIdNumUse(i, m_nGuildLv);
				m_sprUpgradeItmTextNum[i].Text = string.Empty + myItmNum + "/" + reqItemNum;
				if (reqItemNum > myItmNum)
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
			// Assigned even when null, so a hidden slot drops the icon from a previous draw.
			m_sprUpgradeItm[i].sprite = sprIcon;
		}

        UpdateButtonUpdateClickAble ();

        // tax_time is read as seconds since the Unix epoch in UTC.
        DateTime refTime = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        double nextRefTimeD = double.Parse(m_jsGuildInfo["tax_time"].ToString());
        m_refreshDate = refTime.AddSeconds (nextRefTimeD);
        CountTime ();

        UpdateDlg(m_nType);
	}

    private void UpdateButtonUpdateClickAble()
    {
        // Enabled only with a nonzero MyGuildPos, a next level, all materials and enough points;
        // otherwise the button is greyed out.
        if ( GamePlay.data.Player.MyGuildPos != 0 && GamePlay.data.Player.GuildHasNextLv(m_nGuildLv) && m_bHaveEnoughtItem && m_bHaveEnoughtGuildPoint )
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

	/// <summary>
	/// Shows the tab's panel and tells that box to refresh. The buff and material boxes get
	/// callbacks that feed new guild data back into a full redraw.
	/// </summary>
	private void UpdateDlg(int nType)
	{
		UpdateShowDlg(nType);
		if (nType == 0)
		{
            m_GuildBuffBox.CheckUpdateBuffInfo(m_nGuildLv, m_nGuildId, m_nCurrentMember, m_jsGuildInfo["buff"], GuildInfoCB);
		}
		if (nType == 1)
		{
            m_GuildMaterialBox.CheckUpdateGuildMaterialInfo(m_nGuildId, myGuildItemInvetory, GuildInfoInvCB);
		}
		if (nType == 2)
		{
            m_GuildUpkeepBox.CheckUpdateUpkeepInfo(m_nGuildLv, m_nGuildId, m_nCurrentMember, m_nGuildPoint, myGuildItemInvetory);
		}
	}

	private void UpdateShowDlg(int nType)
	{
		for (int i = 0; i < m_btType.Length; ++i)
		{
			if (nType == i)
			{
				if (m_arrDlgGroup[i] != null)
				{
					m_arrDlgGroup[i].SetActive(true);
				}
			}
			else if (m_arrDlgGroup[i] != null)
			{
				m_arrDlgGroup[i].SetActive(false);
			}
		}
	}

	private void UpdateButtonTypeSelected()
	{
		for (int i = 0; i < m_btType.Length; ++i)
		{
			if (m_nType == i)
			{
				GameUtil.UpdateBtnSelected(m_btType[i], Color.white);
				continue;
			}
			GameUtil.UpdateBtnSelected(m_btType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
		}
	}

	/// <summary>
	/// Finds the index of the clicked button, and a click on an unknown object keeps the current
	/// tab. The switch is applied only after the buff box saves.
	/// </summary>
	private void OnClickChangeTab(GameObject go)
	{
        for(var i = 0; i < m_btType.Length; i++)
        {
            if( go == m_btType[i].gameObject )
            {
                m_nType = i;
                break;
            }
        }
        m_GuildBuffBox.SaveBuffChangeAndClose(CBChangeTabAfterSave);
    }

    private void CBChangeTabAfterSave()
    {
        UpdateButtonTypeSelected();
        UpdateDlg(m_nType);
	}

    /// <summary>
    /// Replaces the stored JSON, then redraws through the coroutine so the redraw still waits for
    /// Start.
    /// </summary>
    private void GuildInfoCB(JsonData jsGuildInfo)
    {
        m_jsGuildInfo = jsGuildInfo;
        StartCoroutine(CheckGetGuildInfoList());
    }

    private void GuildInfoInvCB(JsonData jsGuildInfo,JsonData jsGuildItem)
    {
        m_jsGuildInfo = jsGuildInfo;
        m_jsGuildItem = jsGuildItem;
        StartCoroutine(CheckGetGuildInfoList());
    }

    /// <summary>
    /// Compares the current time in UTC with m_refreshDate every frame. Under a day left shows
    /// hours : minutes : seconds, so 5 h 3 m 9 s gives 5 : 03 : 09. A negative gap shows the
    /// expired text in red. A day or more shows only whole days, so 2 days 4 h gives 2.
    /// </summary>
    private void CountTime()
    {
        DateTime nowTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
        long span_Ticks = m_refreshDate.Ticks-nowTime.Ticks;
        TimeSpan gap = new TimeSpan(span_Ticks);

        string strText = GameUtil.TEXT ("upkeep_timeleft");
        if (gap.Days < 1) 
		{  
            if (gap.TotalSeconds < 0)
            {
                m_TextRefreshTime.ColorBottomLeft = Color.red;
                strText = GameUtil.TEXT ("gift_box_expire");
            } 
            else
            {
                m_TextRefreshTime.ColorBottomLeft = Color.white;
                strText += (int)gap.TotalHours + " : ";
                strText += gap.Minutes.ToString ("00") + " : ";
                strText += gap.Seconds.ToString ("00");
            }
		} 
		else 
		{
            m_TextRefreshTime.ColorBottomLeft = Color.white;
			strText = GameUtil.TEXT ("upkeep_timeleft_day", gap.Days);
		}
		m_TextRefreshTime.Text = strText;
    }
}
