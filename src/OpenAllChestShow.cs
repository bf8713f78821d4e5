/*
 * Shows gift rewards parsed from a JSON object, four per page. InitData converts each key/value
 * pair into a GiftAllItem by splitting the key on '_' into a type and an id, then fills the first
 * page. The next button advances pages. Advancing past the last page plays "dialogOut" and
 * detaches the button; EndDialog destroys the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using System;

public class OpenAllChestShow : GameDialog
{
    int m_nCurrentPage;
    int m_nNumAllPage;
    int m_nNumAllItem;

    HudInput m_btNext;
    TypogenicText m_textPage;
    GiftAllItem[] m_giftAll;
    GiftAllItemIcon[] m_Icons;
    public string m_strSoudName = "stars1";
    // Use this for initialization
    void Start()
    {
        if (!ABLoader.IsReady())
            return;

        // An empty sound name suppresses the opening sound.
        if (!m_strSoudName.Equals(string.Empty))
        {
            SceneManage.PlaySound(m_strSoudName, false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    internal void InitData(LitJson.JsonData JsDat)
    {
        m_textPage = transform.Find("DLG/text_page").GetComponent<TypogenicText>();
        m_btNext = transform.Find("DLG/bt_next").GetComponent<HudInput>();
        m_btNext.SetMouseUpCallback(OnButtonClick);
        IDictionary dic = JsDat;
        // The page count rounds up; for example, 9 entries give 9 / 4 = 2, plus 1 for the
        // remainder, so 3 pages.
        m_nNumAllPage = dic.Count / 4;
        if (dic.Count % 4 != 0)
        {
            m_nNumAllPage++;
        }
        m_giftAll = new GiftAllItem[dic.Count];
        m_nNumAllItem = 0;
        foreach (DictionaryEntry kv in dic)
        {
            var ss = kv.Key.ToString().Split(new char[] { '_' });
            string strType = ss[0];
            string strId = "0";


            // These keys keep both parts as the type with id 0; "gem_5" gives type "gem" and id 5,
            // and a key without '_' keeps id 0.
            if (kv.Key.Equals("player_en") || kv.Key.Equals("player_exp") || kv.Key.Equals("arena_en"))
            {
                strType = ss[0] + "_" + ss[1];
            }
            else if (ss.Length > 1)
            {
                strId = ss[1];
            }

            m_giftAll[m_nNumAllItem] = new GiftAllItem();
            m_giftAll[m_nNumAllItem].strType = strType;
            // int.Parse throws if the id part or the value is not an integer.
            m_giftAll[m_nNumAllItem].nId = int.Parse(strId);
            m_giftAll[m_nNumAllItem].num = int.Parse(kv.Value.ToString());
            m_nNumAllItem++;
        }
        m_Icons = new GiftAllItemIcon[4];
        UpdatePage();
    }
    private void UpdatePage()
    {
        // The first item index for this page; page index 1 shows items 4 to 7.
        int nNumItem = m_nCurrentPage * 4;
        for (int i = 0; i < 4; ++i)
        {
            if (m_Icons[i] == null)
            {
                m_Icons[i] = new GiftAllItemIcon();
            }
            if (nNumItem < m_nNumAllItem)
            {
                m_Icons[i].Init(this.transform.Find("DLG/item_icon_" + i), m_giftAll[nNumItem], true);
            }
            else
            {
                // Slots past the last item get null; with 9 items, the third page shows item 8
                // followed by three empty slots.
                m_Icons[i].Init(this.transform.Find("DLG/item_icon_" + i), null, true);
            }
            nNumItem++;
        }
        // The button is relabelled on the last page and never reset, since pages only move
        // forward.
        if (m_nCurrentPage == m_nNumAllPage - 1)
        {
            m_btNext.GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT("bt_close");
        }
        
        string strText = GameUtil.TEXT("system_page");
        // "%d1" becomes the 1-based current page and "%d2" the total page count.
        strText = strText.Replace("%d1", string.Empty + (m_nCurrentPage + 1));
        strText = strText.Replace("%d2", string.Empty + m_nNumAllPage);
        m_textPage.Text = strText;
    }

    private void OnButtonClick(GameObject go)
    {
        m_nCurrentPage++;

        // Clicking on the last page closes the dialog; clearing the callback stops further clicks
        // during the exit animation.
        if (m_nCurrentPage > m_nNumAllPage - 1)
        {
            GetComponent<Animator>().Play("dialogOut");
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
