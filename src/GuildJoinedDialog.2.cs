/*
 * The screen shown to a player who belongs to a guild. A bottom bar of five tab buttons switches
 * among the info, member, request, quest and shop panels, and a back button leads to
 * ScenePrepareS. Start builds parallel arrays indexed by tab, and Update polls button releases
 * each frame, then recolors the tabs, swaps the visible panel and asks that panel to reload. The
 * init coroutine waits for Start before showing the current tab with its initial data. Static
 * members cache the guild's pending join-request count, which is fetched from the service once
 * until it is reset.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public partial class GuildJoinedDialog : MonoBehaviour
{
    /// <summary>
    /// -1 marks the guild id and the request count as not yet known.
    /// </summary>
    static GuildJoinedDialog()
    {
        m_nGuildId = -1;
        m_nNumberGuildRequest = -1;
    }

    void Start()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }

        m_InfoGuild = transform.Find("dlg_guild_info").GetComponent<GuildInfoDialog>();
        m_GuildMemberManage = transform.Find("dlg_guild_member").GetComponent<GuildMemberManageBox>();
        m_GuildRequest = transform.Find("dlg_guild_request").GetComponent<GuildRequestBox>();
        m_GuildQuest = transform.Find("dlg_guild_quest").GetComponent<GuildQuestBox>();
        m_GuildShop = transform.Find("dlg_guild_shop").GetComponent<GuildShopBox>();

        m_txtHeaderText = transform.Find("head_bar/header_title/text").GetComponent<TypogenicText>();

        // The three arrays are parallel: index i pairs a tab button with its header text key and
        // its panel.
        int nObjSize = transform.Find("bottom_bar").childCount;
        m_btType = new HudInput[nObjSize];
        m_sTypeHeaderKey = new string[nObjSize];
        m_arrDlgGroup = new GameObject[nObjSize];
        m_btType[0] = transform.Find("bottom_bar/bt_info").GetComponent<HudInput>();
        m_sTypeHeaderKey[0] = "guild_joined_info_title";
        m_arrDlgGroup[0] = transform.Find("dlg_guild_info").gameObject;
        m_btType[1] = transform.Find("bottom_bar/bt_member").GetComponent<HudInput>();
        m_sTypeHeaderKey[1] = "guild_joined_member_title";
        m_arrDlgGroup[1] = transform.Find("dlg_guild_member").gameObject;
        m_btType[2] = transform.Find("bottom_bar/bt_request").GetComponent<HudInput>();
        m_sTypeHeaderKey[2] = "guild_joined_request_title";
        m_arrDlgGroup[2] = transform.Find("dlg_guild_request").gameObject;
        m_btType[3] = transform.Find("bottom_bar/bt_quest").GetComponent<HudInput>();
        m_sTypeHeaderKey[3] = "guild_joined_quest_title";
        m_arrDlgGroup[3] = transform.Find("dlg_guild_quest").gameObject;
        m_btType[4] = transform.Find("bottom_bar/bt_shop").GetComponent<HudInput>();
        m_sTypeHeaderKey[4] = "guild_joined_shop_title";
        m_arrDlgGroup[4] = transform.Find("dlg_guild_shop").gameObject;
        m_btBack = transform.Find("bt_back").GetComponent<HudInput>();

        UpdateButtonTypeSelected();
    }

    void Update()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }

        // If Start returned early because bundles were not ready, it runs again here once they
        // are.
        if (m_btType == null)
        {
            Start();
        }

        // Tab and back input is handled only while GameUtil.gd is null.
        if (GameUtil.gd == null)
        {
            for (int i = 0; i < m_btType.Length; i++)
            {
                if (m_btType[i].Up)
                {
                    m_nType = i;
                    UpdateButtonTypeSelected();
                    UpdateDlg(m_nType);
                }
                // Every button is cleared each frame after its Up state is read, whether or not it
                // was pressed.
                m_btType[i].ClearBtn();
            }
			
            if (m_btBack.Up)
            {
                SceneManage.SetNextSceneNameFade("ScenePrepareS", false, false);
            }
            m_btBack.ClearBtn();
        }
    }
	
    /// <summary>
    /// The selected tab is drawn white and sets the header to its localized title in upper case.
    /// The other tabs are tinted grey at 0.6 with 0.6 alpha.
    /// </summary>
    void UpdateButtonTypeSelected()
    {
        for (int i = 0; i < m_btType.Length; i++)
        {
            if (m_nType == i)
            {
                GameUtil.UpdateBtnSelected(m_btType[i], Color.white);
                m_txtHeaderText.Text = GameUtil.TEXT(m_sTypeHeaderKey[i]).ToUpper();
            }
            else
            {
                GameUtil.UpdateBtnSelected(m_btType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
            }
        }
    }

    /// <summary>
    /// Shows the panel for nType, then asks it to reload. Info reloads with no data, members and
    /// requests get m_nGuildId with a forced start, and quest and shop get a forced start.
    /// </summary>
    void UpdateDlg(int nType)
    {
        UpdateShowDlg(nType);
        if (nType == 0)
        {
            m_InfoGuild.CheckUpdateGuildInfo(null);
        }
        if (nType == 1)
        {
            m_GuildMemberManage.CheckUpdateGuildMemberManageBox(m_nGuildId, true, null);
        }
        if (nType == 2)
        {
            m_GuildRequest.CheckUpdateGuildRequest(m_nGuildId, true, null);
        }
        if (nType == 3)
        {
            m_GuildQuest.CheckUpdateQuestList(true, null);
        }
        if (nType == 4)
        {
            m_GuildShop.CheckUpdateItemSlot(true);
        }
    }

    /// <summary>
    /// Activates only the matching panel and deactivates the others, skipping null slots.
    /// </summary>
    void UpdateShowDlg(int nType)
    {
        for (int i = 0; i < m_btType.Length; i++)
        {
            if (nType == i)
            {
                if (m_arrDlgGroup[i] != null)
                {
                    m_arrDlgGroup[i].SetActive(true);
                }
            }
            else
            {
                if (m_arrDlgGroup[i] != null)
                    m_arrDlgGroup[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// jsInitData is passed on only for the first display of the info tab. Any other tab is just
    /// shown.
    /// </summary>
    void UpdateShowDlg(int nType, bool fristTime, JsonData jsInitData)
    {
        UpdateShowDlg(nType);
        if (fristTime && nType == 0)
            m_InfoGuild.CheckUpdateGuildInfo(jsInitData);
    }

    /// <summary>
    /// Waits frame by frame until Start has built the tab buttons and the back button, so a caller
    /// can start this right after creating the dialog.
    /// </summary>
    public IEnumerator init(JsonData jsInitData)
    {
        var js = jsInitData;
        while (m_btType == null || m_btBack == null)
        {
            yield return new WaitForEndOfFrame();
        }
        UpdateShowDlg(m_nType, true, js);
    }

    /// <summary>
    /// Returns 0 when the player has no guild id or a guild position of 0. Otherwise the first call
    /// starts one request, and bLoadNumberGuildRequest blocks repeats. It returns 0 until the reply
    /// arrives; after a reply with num_request 3, later calls return 3.
    /// </summary>
    public static int GetNumberGuildRequest()
    {
        if (GamePlay.data.Player.MyGuildId == 0 || GamePlay.data.Player.MyGuildPos == 0)
        {
            return 0;
        }

        if (!bInitNumberGuildRequest && !bLoadNumberGuildRequest)
        {
            bLoadNumberGuildRequest = true;
            // A null owner is passed because this method is static and has no instance to give.
            CallService.Use(null).GetGuildRequestNumber(CBGetNumberGuildRequest);
        }

        if (m_nNumberGuildRequest < 0 || !bInitNumberGuildRequest)
        {
            return 0;
        }
        return m_nNumberGuildRequest;
    }

    /// <summary>
    /// Clearing both flags and the count lets the next GetNumberGuildRequest call fetch again.
    /// </summary>
    public static void ResetNumberGuildRequest()
    {
        bInitNumberGuildRequest = false;
        bLoadNumberGuildRequest = false;
        m_nNumberGuildRequest = -1;
    }

    static void CBGetNumberGuildRequest(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData js = JsonMapper.ToObject(reader);

            if (js["status"].ToString() == "1")
            {
                JsonData jsData = js["data"];

                // If the reply reports no guild, the load flag stays set and the count stays
                // unset. GetNumberGuildRequest then returns 0 without fetching again until
                // ResetNumberGuildRequest is called.
                SceneGuild.m_bHaveGuild = bool.Parse(jsData["have_guild"].ToString());
                if (SceneGuild.m_bHaveGuild)
                {
                    m_nNumberGuildRequest = int.Parse(jsData["num_request"].ToString());
                    bInitNumberGuildRequest = true;
                    bLoadNumberGuildRequest = false;
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
}
