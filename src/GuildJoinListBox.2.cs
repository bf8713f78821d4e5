/*
 * A scrolling list of guilds the player may join, with a name search and a refresh button. Data
 * comes either from the service, through CBGetGuildJoinListDone after GuildJoinList or
 * SearchGuild, or as an already-parsed object handed up by a row after a join reply. Both paths
 * store request_sent and guild_list and start the UpdateGuildListSlot coroutine. That coroutine
 * waits for SubStart, sets the count and layout, and calls InitItem, after which UpdateListItem
 * fills each row.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public partial class GuildJoinListBox : GameListView
{
    /// <summary>
    /// Returns early while asset bundles are not ready, which leaves m_bSubStartDone false so
    /// UpdateGuildListSlot keeps waiting.
    /// </summary>
    protected override void SubStart()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }

        m_textRequestSent = transform.Find("request_sent").GetComponent<TypogenicText>();
        m_textRequestSent.Text = string.Empty;

        m_btSearch = transform.Find("bt_search").GetComponent<HudInput>();
        m_btSearch.SetMouseUpCallback(OnSearchClick);

        m_btRefresh = transform.Find("bt_refresh").GetComponent<HudInput>();
        m_btRefresh.SetMouseUpCallback(OnRefreshClick);

        // The input field's canvas is given the UI camera and a plane distance of 1.
        transform.Find("input_field").GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera").GetComponent<Camera>();
        transform.Find("input_field").GetComponent<Canvas>().planeDistance = 1.0f;
        m_inputfieldSearch = transform.Find("input_field/Dialog/input_FieldSearch").GetComponent<UnityEngine.UI.InputField>();
        m_inputfieldSearch.placeholder.GetComponent<UnityEngine.UI.Text>().text = GameUtil.TEXT("place_holder_guild_search"); ;

        m_bSubStartDone = true;
    }

    /// <summary>
    /// Rows whose id falls outside 0 to m_nDataCount-1 are hidden, so a pool larger than the data
    /// shows no empty rows. Each row update also clears the search text and re-enables the field.
    /// </summary>
    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount ||
            goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
            var item = goList.GetComponent<GuildJoinListBar>();
            // Each row gets RefreashListCB, so a successful join reply rebuilds this list from the
            // reply's data.
            item.Init(m_jsDataGuildList[item.ItemId], RefreashListCB);
        }
        m_inputfieldSearch.text = string.Empty;
        EnableInputField();
    }

    public override GameObject GetListItem()
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("UI/guild/GuildJoinListBar"));

        return obj;
    }

    void Update()
    {
    }

    /// <summary>
    /// The field is disabled while the name is checked. Names must be 2 to 12 characters long, so
    /// "a" or a 13-character name opens the error box, whose close callback re-enables the field.
    /// </summary>
    void OnSearchClick(GameObject go)
    {
        Debug.Log("OnSearchClick");
        m_inputfieldSearch.interactable = false;
        if (m_inputfieldSearch.text == string.Empty || m_inputfieldSearch.text.Length > 12 || m_inputfieldSearch.text.Length < 2)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("guild_name_error_header"), GameUtil.TEXT("guild_name_error_detail"), EnableInputField, "UI_12");
            return;
        }
        else
        {
            // Search results use the same reply handler as the full list, so they replace the
            // current list contents.
            CallService.Use(this).SearchGuild(CBGetGuildJoinListDone, m_inputfieldSearch.text);
            EnableInputField();
            Debug.Log("call api search guild with m_inputfieldSearch.text = " + m_inputfieldSearch.text);
        }
    }

    void OnRefreshClick(GameObject go)
    {
        CheckUpdateGuildListSlot(true);
    }

    void RefreashListCB( JsonData js )
    {
        CheckUpdateGuildListSlot(true, js);
    }

    /// <summary>
    /// bForceStart resets the drag position to the start. With no JSON, the list is fetched from
    /// the service; with JSON from a row's join reply, that object is used directly.
    /// </summary>
    public void CheckUpdateGuildListSlot(bool bForceStart = false, JsonData js = null)
    {
        if (bForceStart)
        {
            m_Drag.SetStart();
        }

        if (js == null)
        {
            CallService.Use(this).GuildJoinList(CBGetGuildJoinListDone);
        }
        else
        {
            m_jsDataRequestSent = js["request_sent"];
            m_jsDataGuildList = js["guild_list"];
            StartCoroutine(UpdateGuildListSlot());
        }
    }

    /// <summary>
    /// Waits one frame at a time until SubStart has set up the text and input fields used below.
    /// The layout is one column with a vertical offset of 0.08.
    /// </summary>
    public IEnumerator UpdateGuildListSlot()
    {
        while (!m_bSubStartDone)
        {
            yield return new WaitForEndOfFrame();
        }

        m_nDataCount = m_jsDataGuildList.Count;

        m_nNumColInRow = 1;
        m_fOffsetY = 0.08f;

        // request_sent must parse as an integer.
        m_textRequestSent.Text = GameUtil.TEXT("guild_join_list_request_sent", int.Parse(m_jsDataRequestSent.ToString()));

        InitItem(true);
    }

    void EnableInputField()
    {
        m_inputfieldSearch.interactable = true;
    }

    void CBGetGuildJoinListDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData js = JsonMapper.ToObject(reader);

            if (js["status"].ToString() == "1")
            {
                JsonData jsData = js["data"];

                m_jsDataRequestSent = jsData["request_sent"];
                m_jsDataGuildList = jsData["guild_list"];

                StartCoroutine(UpdateGuildListSlot());
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }        
    }
}
