/*
 * Runs a two-tab panel for a player with no guild: tab 0 is the join list and tab 1 is the create
 * dialog. Start caches the bottom-bar buttons, the header text and the dialog groups in arrays
 * that share one index. While GameUtil.gd is null, Update polls those buttons each frame, switches
 * m_nType, re-tints the buttons and shows the matching group, and the back button fades to
 * ScenePrepareS. The init coroutine waits until Start has set the button fields, then shows the
 * current tab and passes the initial JSON to the join list.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Xml.Serialization;
using System;

public partial class GuildDialogNotJoin : MonoBehaviour 
{

    void Start()
    {
        Debug.Log("GuildDialogNotJoin start()");

        // If the loader is not ready, every cached field stays null and the init coroutine keeps
        // waiting.
        if (!ABLoader.IsReady())
            return;

        m_JoinGuild = transform.Find("dlg_join_guild").GetComponent<GuildJoinListBox>();

        m_txtHeaderText = transform.Find("head_bar/header_title/text").GetComponent<TypogenicText>();

        // The arrays are sized from the bottom bar's child count, and slots 0 and 1 are filled
        // below, so one index ties a button to its header key and its dialog group.
        int nTypeId = transform.Find("bottom_bar").childCount;
        m_btType = new HudInput[nTypeId];
        m_sTypeHeaderKey = new string[nTypeId];
        m_arrDlgGroup = new GameObject[nTypeId];
        m_btType[0] = transform.Find("bottom_bar/bt_join").GetComponent<HudInput>();
        m_sTypeHeaderKey[0] = "guild_not_join_join_title";
        m_arrDlgGroup[0] = transform.Find("dlg_join_guild").gameObject;

        m_btType[1] = transform.Find("bottom_bar/bt_create").GetComponent<HudInput>();
        m_sTypeHeaderKey[1] = "guild_not_join_create_title";
        m_arrDlgGroup[1] = transform.Find("dlg_create").gameObject;

        m_btBack = transform.Find("bt_back").GetComponent<HudInput>();
        // Tints the buttons and sets the header for the starting m_nType before any tap.
        UpdateButtonTypeSelected();
    }

    void Update()
    {
        if (!ABLoader.IsReady())
            return;

        if(GameUtil.gd == null)
        {
            for (int i = 0; i < m_btType.Length; i++)
            {
                if (m_btType[i].Up)
                {
                    m_nType = i;
                    UpdateButtonTypeSelected();
                    UpdateDlg(m_nType);
                }
                // Clearing every button each frame makes one release count only once.
                m_btType[i].ClearBtn();
            }
            if (m_btBack.Up)
            {
                SceneManage.SetNextSceneNameFade("ScenePrepareS", false, false);
            }
            m_btBack.ClearBtn();

        }
    }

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
                // Unselected buttons are dimmed to 60% grey at 60% alpha.
                GameUtil.UpdateBtnSelected(m_btType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
            }
        }
    }

    void UpdateDlg(int nType)
    {
        UpdateShowDlg(nType);


        // Only the join tab refreshes its list, with true and no data; the create tab needs no
        // refresh.
        if (nType == 0)
        {
            m_JoinGuild.CheckUpdateGuildListSlot(true, null);
        }
    }

    void UpdateShowDlg(int nType)
    {
        for (int i = 0; i < m_btType.Length; i++)
        {
            if (nType == i)
            {
                m_arrDlgGroup[i].SetActive(true);
            }
            else
            {
                m_arrDlgGroup[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Used only by init: on the first show of tab 0, the join list gets the initial JSON with a
    /// false flag instead of a fresh refresh.
    /// </summary>
    void UpdateShowDlg(int nType,bool fristTime, JsonData jsInitData)
    {
        UpdateShowDlg(nType);


        if (fristTime && nType == 0)
        {
            m_JoinGuild.CheckUpdateGuildListSlot(false, jsInitData);
        }
    }

    public IEnumerator  init(JsonData jsInitData)
    {
        JsonData js = jsInitData;
        // init can start before Start has filled these fields, so it waits frame by frame until
        // both are set.
        while (m_btType == null || m_btBack == null)
        {
            yield return new WaitForEndOfFrame();
        }
        UpdateShowDlg(m_nType, true, js);
    }


}
