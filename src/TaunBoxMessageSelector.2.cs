/*
 * A list of all taunt texts from which the player picks an offence taunt. SubStart records the
 * taunt in use, sets up one column of items and lets GameListView create them, and UpdateListItem
 * fills each item by its ItemId. Clicking an item applies that taunt locally at once. On close,
 * "setting" mode saves to the server only when the taunt text changed, and closes after a
 * successful reply. "selection" mode closes without contacting the server.
 */
using UnityEngine;
using LitJson;

public partial class TaunBoxMessageSelector : GameListView
{
    public TaunBoxMessageSelector()
    {
        m_strMode = "setting";
    }

    protected override void SubStart()
    {
        // Nothing is set up before the asset bundles are ready.
        if (!ABLoader.IsReady()) return;

        m_TextCurrent = transform.Find("DLG/text_current").GetComponent<TypogenicText>();

        m_btClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();

        m_nCurrentSelect = GamePlay.data.Player.TAUNT.OffID;
        // Kept so CloseTaunt can tell whether the taunt text changed.
        m_strStartTauntText = GamePlay.data.Player.OffenceTaunt;
        m_TextCurrent.Text = m_strStartTauntText.ToUpper();

        m_btClose.SetMouseUpCallback((GameObject go) =>
        {
            CloseTaunt();
        });

        m_nDataCount  = Taunt.AllText.Length;

        m_nNumColInRow = 1;
        m_fOffsetY = 0.3f;

        InitItem(true);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Items whose id falls outside 0 to m_nDataCount-1 are hidden instead of filled.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);

            return;
        }

        goList.gameObject.SetActive(true);

        goList.GetComponentInChildren<TypogenicText>().Text = Taunt.GetTaunt(goList.ItemId);

        goList.GetComponent<HudInput>().SetMouseUpCallback(OnTauntClick);

        
    }

    public void SettingMode()
    {
        m_strMode = "setting";
    }

    public void SelectionMode()
    {
        m_strMode = "selection";
    }

    void OnTauntClick(GameObject go)
    {        
        m_nCurrentSelect = go.GetComponent<GameListItem>().ItemId;

        // The same index is passed for both arguments.
        GamePlay.data.Player.SetTauntUseId(m_nCurrentSelect,m_nCurrentSelect);
        m_TextCurrent.Text = GamePlay.data.Player.OffenceTaunt.ToUpper();

    }

    void CloseTaunt()
    {
        if (m_strMode.Equals("setting"))
        {
            // The comparison is by text, so choosing a different entry with identical text counts
            // as unchanged.
            if (!m_strStartTauntText.Equals(GamePlay.data.Player.OffenceTaunt))
            {
                CallService.Use(this).SetTaunt(CBSetTaunt);
            }
            else
            {

                if (m_acOnClose != null)
                {
                    m_acOnClose(m_nCurrentSelect);
                }

                Object.Destroy(this.gameObject);

            }
        }
        else if (m_strMode.Equals("selection"))
        {
            if (m_acOnClose != null)
            {
                m_acOnClose(m_nCurrentSelect);
            }

            Object.Destroy(this.gameObject);
        }
    }

    public override GameObject GetListItem()
    {
        GameObject goItem = (GameObject)Instantiate(Resources.Load(("UI/arena/text_taunt_selector")));
        return goItem;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// On status "1", the new token and save data are stored, m_acOnClose receives the chosen index
    /// and the dialog is destroyed. A server error shows its friendly message, and a failed
    /// connection shows a localized alert. In both of those cases the dialog stays open.
    /// </summary>
    void CBSetTaunt(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(strResult);
            JsonData jResult = JsonMapper.ToObject(reader);


            if (jResult["status"].ToString() == "1")
            {
                JsonData jData = jResult["data"];
                GamePlay.data.Player.StrToken = jData["token"].ToString();

                GamePlay.data.UpdateGameSave(jData,true);

                if (m_acOnClose != null)
                {
                    m_acOnClose(m_nCurrentSelect);
                }

                Object.Destroy(this.gameObject);
            }
            else
            {
                GameUtil.ShowMessageBox("ERROR", jResult["friendly_msg_en"].ToString(), null, "UI_12");
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
}
