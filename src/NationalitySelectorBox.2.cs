/*
 * Lets the player pick a nationality from a one-column list and saves the choice to the server
 * when the box closes. Each click changes the player's nationality locally and refreshes the
 * label. CloseNationality compares the current name with the one captured in SubStart. It calls
 * SetNationality only when the name differs, and closes once a successful reply arrives. While the
 * box exists, every GameCharacter found at start is kept non-interactable, and OnDestroy gives
 * interaction back.
 */
using UnityEngine;
using System;
using LitJson;

public partial class NationalitySelectorBox : GameListView
{
    protected override void SubStart()
    {
        if (!ABLoader.IsReady()) return;

        m_TextCurrent = this.transform.Find("DLG/text_current").GetComponent<TypogenicText>();
        m_btClose = this.transform.Find("DLG/bt_close").GetComponent<HudInput>();


        // The starting name is the baseline CloseNationality checks against. Picking another entry
        // and then the original one again closes without a server call.
        m_nCurrentSelect = GamePlay.data.Player.NATIONALITYID;
        m_strStartNationalityText = GamePlay.data.Player.NationalityText;
        m_TextCurrent.Text = m_strStartNationalityText.ToUpper();


        m_btClose.SetMouseUpCallback((GameObject go) =>
        {
            CloseNationality();
        });

        m_nDataCount = Nationality.GetNationalityLength();
        m_nNumColInRow = 1;
        m_fOffsetY = 0.3f;
        // Only characters that exist now are collected; ones spawned later are not blocked.
        m_gchars = GameObject.FindObjectsOfType<GameCharacter>();

        InitItem(true);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        goList.gameObject.SetActive(true);
        goList.GetComponentInChildren<TypogenicText>().Text = Nationality.GetNationality(goList.ItemId);
        // The handler reads ItemId from the clicked object, so one method serves every row.
        goList.GetComponent<HudInput>().SetMouseUpCallback(OnNationalityClick);
    }
    public void SetCloseCB(Action closeCB)
    {
        m_acOnClose = closeCB;
    }
    void OnNationalityClick(GameObject go)
    {
        m_nCurrentSelect = go.GetComponent<GameListItem>().ItemId;

        //  set nationality
        GamePlay.data.Player.SetNationalityUseId(m_nCurrentSelect);

        //  update text current
        m_TextCurrent.Text = GamePlay.data.Player.NationalityText.ToUpper();
    }
    void CloseNationality()
    {
        // The comparison is by display text, not by id.
        if (!m_strStartNationalityText.Equals(GamePlay.data.Player.NationalityText))
        {
            CallService.Use(this).SetNationality(CBSetNationality);
        }
        else
        {
            if (m_acOnClose != null) m_acOnClose();
            Destroy(this.gameObject);
        }
    }

    public override GameObject GetListItem()
    {
        GameObject ggo = (GameObject)Instantiate(Resources.Load("UI/arena/text_taunt_selector"));
        return ggo;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_gchars != null)
        {
            // Interaction is switched off again every frame, overriding anything that turns it
            // back on while the box is open.
            for (int i = 0; i < m_gchars.Length; i++)
            {
                m_gchars[i].m_bInteracable = false;
            }
        }
        // With a negative id the close button is hidden, so the box can't be closed until a
        // nationality is picked.
        if (GamePlay.data.Player.NATIONALITYID < 0)
        {
            m_btClose.gameObject.SetActive(false);
        }
        else
        {
            m_btClose.gameObject.SetActive(true);
        }
    }
    void CBSetNationality(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            LitJson.JsonReader rd = new LitJson.JsonReader(strResult);
            JsonData jData = LitJson.JsonMapper.ToObject(rd);
            // On status "1", the new token and save data are stored before closing. Any other
            // status shows the reply's friendly_msg_en and leaves the box open for another try.
            if (jData["status"].ToString() == "1")
            {
                JsonData data = jData["data"];
                GamePlay.data.Player.StrToken = data["token"].ToString();
                GamePlay.data.UpdateGameSave(data);
                if (m_acOnClose != null) m_acOnClose();
                Destroy(this.gameObject);
            }
            else
            {
                GameUtil.ShowMessageBox("ERROR", jData["friendly_msg_en"].ToString(), null);
            }
        }
        else
        {
            // On a failed request, a message is shown and the box stays open.
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null);
        }
    }
    void OnDestroy()
    {
        if (m_gchars != null)
        {
            for (int i = 0; i < m_gchars.Length; i++)
            {
                m_gchars[i].m_bInteracable = true;
            }
        }
    }
}
