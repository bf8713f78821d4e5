/*
 * Shows a zodiac stage list dialog. InitData stores the stages and expiry and fills the header and
 * timer label. dlgReady then sets the row count and builds the items, after which each frame sends
 * "zodiac_stage_box_ready" to the story system. Every frame, CountTime writes one countdown text
 * and color to the dialog label and to each buffered item. The close button hides the drag area
 * and plays "dialogOut", and EndDialog runs the close callback and destroys the box.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ZodiacStageListBox : GameListView
{
    private JsonData m_jsData = null;
    /// <summary>
    /// The UTC moment the countdown runs toward, set by InitData.
    /// </summary>
    private DateTime m_refreshDate;

    internal Action m_acCBOnStageSelect;
    internal Action m_acCBOnClose;

    private TypogenicText m_TextTimeOut = null;
    /// <summary>
    /// True from dlgReady until EndDialog; it gates the per-frame ready message.
    /// </summary>
    private bool m_bInit = false;

    /// <summary>
    /// The timer color used while at least five minutes remain.
    /// </summary>
    private Color clNormalColor = new Color(1, (float)177 / 255, (float)94 / 255, 1);
    protected override void SubStart()
    {
        this.transform.Find("DLG/bt_close").GetComponent<HudInput>().SetMouseUpCallback(OnBtClick);
    }

    private void Update()
    {
        // CountTime uses the label set by InitData, so InitData must run before the first Update.
        CountTime();

        if (m_bInit)
        {
            StorySystem.SendGameMessage("zodiac_stage_box_ready");
        }
    }

    private void OnBtClick(GameObject go)
    {
        if (go.name.Equals("bt_close"))
        {
            // Hides the list's drag area before the closing animation plays.
            this.m_Drag.gameObject.SetActive(false);
            GetComponent<Animator>().Play("dialogOut");
        }
    }

    private void CountTime()
    {
        DateTime now = TimeZoneInfo.ConvertTimeToUtc(System.DateTime.Now);

        long ticksLeft = m_refreshDate.Ticks - now.Ticks;
        TimeSpan timeExpired = new TimeSpan(ticksLeft);

        Color cl = clNormalColor;
        string text = string.Empty;
        // Past expiry, the text is "gift_box_expire" in red. Example: 4 min 30 s left shows "0 :
        // 04 : 30" in red, because under five minutes also turns red.
        if (timeExpired.TotalMinutes < 0)
        {
            if (timeExpired.TotalMinutes <= 0)
            {
                cl = Color.red;
            }
            text = GameUtil.TEXT("gift_box_expire");
        }
        else
        {
            if (timeExpired.TotalMinutes < 5)
            {
                cl = Color.red;
            }

            text = text + (int)timeExpired.TotalHours + " : ";
            text = text + timeExpired.Minutes.ToString("00") + " : ";
            text = text + timeExpired.Seconds.ToString("00");
        }

        if (m_listItemBuffer != null)
        {
            for (int i = 0; i < m_listItemBuffer.Count; i++)
            {
                ZodiacStageListItem listitem = m_listItemBuffer[i].GetComponent<ZodiacStageListItem>();
                listitem.SetTimeOut(text, cl);
            }
        }

        if (text != null)
        {
            m_TextTimeOut.ColorBottomLeft = cl;
            m_TextTimeOut.Text = text;
        }
    }

    public void InitData(JsonData js, string strGateName, double expireDate)
    {
        this.m_jsData = js;
        DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // expireDate counts seconds from the Unix epoch in UTC.
        this.m_refreshDate = startTime.AddSeconds(expireDate);

        TypogenicText ttGate = transform.Find("DLG/haeder_bar/text").GetComponent<TypogenicText>();
        ttGate.Text = strGateName.ToUpper();

        m_TextTimeOut = transform.Find("DLG/text_time/text_timecount").GetComponent<TypogenicText>();
        transform.Find("DLG/text_time").gameObject.SetActive(true);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Pooled items whose id falls outside 0..m_nDataCount-1 are hidden and not filled.
        if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        goList.gameObject.SetActive(true);
        ZodiacStageListItem item = goList.GetComponent<ZodiacStageListItem>();
        JsonData jdItem = m_jsData[goList.ItemId];

        item.SetData(jdItem["map_id"].ToString(), 0, bool.Parse(jdItem["enable"].ToString()));
        item.SetSelectionCallBack(OnSelectStage);

        // Every HudInput inside the item gets this list's drag object.
        HudInput[] hitem = goList.GetComponentsInChildren<HudInput>();
        if (hitem != null)
        {
            foreach (HudInput zHi in hitem)
            {
                zHi.m_Drag = this.m_Drag;
            }
        }
    }

    private void OnSelectStage(int nIdx)
    {
        JsonData jsLocal = m_jsData[nIdx];
        string mapId = jsLocal["map_id"].ToString();
        int zi = HeroDataBase.CalZoneIDMapIDStageIDFromMapID(int.Parse(mapId));
       
        // The owning scene is notified here; with no callback set, a selection does nothing
        // further.
        if(m_acCBOnStageSelect != null)
            m_acCBOnStageSelect();
    }

    public override GameObject GetListItem()
    {
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/zodiac/ZodiacStageBar"));
        return go;
    }

    #region Game event

    public void EndDialog()
    {
        // The close callback runs before destruction, so the owner can react while the box still
        // exists.
        if (m_acCBOnClose != null) m_acCBOnClose();

        m_bInit = false;
        Destroy(gameObject);
    }

    public void dlgReady()
    {
        // The count comes from the stage data, laid out as one column with no vertical offset,
        // before the items are built.
        this.m_nDataCount = m_jsData.Count;
        m_nNumColInRow = 1;
        m_fOffsetY = 0.0f;
        InitItem();

        m_bInit = true;
    }
    #endregion
}
