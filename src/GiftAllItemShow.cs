/*
 * Shows a paged dialog of gift items, four per page. Either init method builds m_giftAll from JSON
 * and draws the first page. Each press of the next button moves one page forward. Pressing past
 * the last page plays the dialog's exit animation; EndDialog destroys the object.
 */
using LitJson;
using System;
using System.Collections;
using UnityEngine;

public partial class GiftAllItemShow : GameDialog
{
    public GiftAllItemShow()
    {
        m_strSoudName = "stars1";
    }

    void Start()
    {
        // The opening sound plays only when asset bundles are ready.
        if (!ABLoader.IsReady())
            return;

        if (!m_strSoudName.Equals(string.Empty))
            SceneManage.PlaySound(m_strSoudName, false);
    }

    void Update()
    {
        // Nothing to do.
    }

    internal void InitDataArray(JsonData JsDat)
    {
        m_textPage = transform.Find("DLG/text_page").GetComponent<TypogenicText>();
        m_btNext = transform.Find("DLG/bt_next").GetComponent<HudInput>();
        m_btNext.SetMouseUpCallback((GameObject go) => { OnButtonClick(go); });

        var dict = JsDat as IDictionary;
        // Pages are rounded up: 9 gifts give 9 / 4 = 2, and the remainder adds one page, so 3.
        m_nNumAllPage = dict.Count / 4;
        if ((dict.Count % 4) != 0)
            m_nNumAllPage += 1;
        m_giftAll = new GiftAllItem[dict.Count];
        m_nNumAllItem = 0;
        for (int i = 0; i < JsDat.Count; i++)
        {
            // Each array element is turned into an item by GiftJsonData.
            GiftJsonData giftData = new GiftJsonData(JsDat[i]);
            m_giftAll[m_nNumAllItem] = giftData.Item();
            m_nNumAllItem++;
        }
        m_Icons = new GiftAllItemIcon[4];
        UpdatePage();
    }

    internal void InitData(JsonData JsDat)
    {
        m_textPage = transform.Find("DLG/text_page").GetComponent<TypogenicText>();
        m_btNext = transform.Find("DLG/bt_next").GetComponent<HudInput>();
        m_btNext.SetMouseUpCallback((GameObject go) => { OnButtonClick(go); });

        IDictionary dict = JsDat as IDictionary;
        m_nNumAllPage = dict.Count / 4;
        if ((dict.Count % 4) != 0)
            m_nNumAllPage += 1;
        m_giftAll = new GiftAllItem[dict.Count];
        m_nNumAllItem = 0;
        foreach (DictionaryEntry data in dict)
        {
            // Keys have the form type_id with the count as the value: "hero_12": 5 gives type
            // hero, id 12, num 5. A key without an underscore, such as "gold", gets id 0.
            string[] strArr = data.Key.ToString().Split('_');

            string strType = strArr[0];
            string strId = "0";
            // These three keys keep both parts as the type, since their second part is not an id:
            // "player_exp" gives type player_exp, id 0.
            if (data.Key.Equals("player_en") || data.Key.Equals("player_exp") || data.Key.Equals("arena_en"))
            {
                strType = strArr[0] + "_" + strArr[1];
            }
            else
            {
                if (strArr.Length > 1)
                    strId = strArr[1];
            }


            m_giftAll[m_nNumAllItem] = new GiftAllItem();
            m_giftAll[m_nNumAllItem].strType = strType;
            m_giftAll[m_nNumAllItem].nId = Int32.Parse(strId);
            m_giftAll[m_nNumAllItem].num = Int32.Parse(data.Value.ToString());
            m_nNumAllItem++;
        }
        m_Icons = new GiftAllItemIcon[4];
        UpdatePage();
    }

    private void UpdatePage()
    {
        // Slot j shows item page * 4 + j. Slots past the last item are reset with null, so a short
        // last page shows empty icons.
        int i = m_nCurrentPage * 4;
        for (int j = 0; j < 4; j++)
        {
            if (m_Icons[j] == null)
                m_Icons[j] = new GiftAllItemIcon();
            if (i < m_nNumAllItem)
            {
                m_Icons[j].Init(transform.Find("DLG/item_icon_" + j), m_giftAll[i], true);
            }
            else
                m_Icons[j].Init(transform.Find("DLG/item_icon_" + j), null, true);
            i++;
        }

        // On the last page the button label changes to the close text.
        if (m_nCurrentPage == m_nNumAllPage - 1)
            m_btNext.GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT("bt_close");

        // The page text template has its %d1 placeholder replaced by the 1-based current page and
        // %d2 by the page total.
        string strNum = GameUtil.TEXT("system_page").Replace("%d1", string.Empty + (m_nCurrentPage + 1));
        strNum = strNum.Replace("%d2", string.Empty + m_nNumAllPage);
        m_textPage.Text = strNum;
    }

    private void OnButtonClick(GameObject go)
    {
        m_nCurrentPage += 1;
        if (m_nCurrentPage > m_nNumAllPage - 1)
        {
            // Close this page.
            GetComponent<Animator>().Play("dialogOut");
            // Clearing the callback stops further presses from advancing the page while the dialog
            // closes.
            m_btNext.SetMouseUpCallback(null);
        }
        else
        {
            UpdatePage();
        }
    }

    public void dlgReady()
    {
    }

    public void EndDialog()
    {
        Destroy(gameObject);
    }
}
