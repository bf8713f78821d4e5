/*
 * Shows the daily log-in reward calendar from the player's "dle" event data as a scrollable grid
 * of LogInEventIcon cells. UpdateItemSlot rebuilds all the icons and sets the Drag scroll limit.
 * On the first build in a run, it also plays the clear animation on the latest cleared day. Start
 * shows the days until reset, and Update plays the exit animation when the close button is
 * released.
 */
using UnityEngine;
using System.Collections;

using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class LogInEvent : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it, and it becomes false after the first UpdateItemSlot
    /// call; later dialogs skip the clear animation.
    /// </summary>
    public static bool s_bFirstLogIn = true;

    // Use this for initialization
    void Start()
    {
        if (!ABLoader.IsReady())
            return;

        m_arrItemIcon = new System.Collections.ArrayList();

        m_Drag = transform.Find("DLG/list").GetComponent<Drag>();
        m_btClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();

        UpdateItemSlot();

        // A day_left of "0" shows the reset-tonight text; any other value must parse as an int for
        // the countdown text.
        if (m_strDayLeft.Equals("0"))
        {
            transform.Find("DLG/text_time").GetComponent<TypogenicText>().Text = GameUtil.TEXT("daily_reset_lastnight");
        }
        else
        {
            transform.Find("DLG/text_time").GetComponent<TypogenicText>().Text = GameUtil.TEXT("daily_reset_in_day", int.Parse(m_strDayLeft)); ;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady())
            return;

        // bExit makes the exit animation start only once. ClearBtn runs every frame so the same
        // release is not read again.
        if (!bExit && m_btClose.Up)
        {
            bExit = true;
            GetComponent<Animator>().Play("dialogOut");
        }

        m_btClose.ClearBtn();
    }

    public void UpdateItemSlot()
    {
        m_Drag.DragReady();
        JsonData jsExchange = GamePlay.data.Player.JSEVENT["dle"];
        JsonData jsItem = jsExchange["event"];
        m_strDayLeft = jsExchange["day_left"].ToString();

        m_Startos = m_Drag.transform.position;
        vecIconPos1 = transform.Find("DLG/list/list_pos_1").position;
        vecIconPos2 = transform.Find("DLG/list/list_pos_2").position;
        vecIconPos3 = transform.Find("DLG/list/list_pos_3").position;

        // The grid has five columns. list_pos_1 and list_pos_2 mark the first and fifth columns,
        // so the gap between them is split in four, and list_pos_3 gives the row pitch.
        fItemSpaceX = (vecIconPos2.x - vecIconPos1.x) / 4;
        fItemSpaceY = vecIconPos3.y - vecIconPos1.y;

        transform.Find("DLG/list/list_pos_1").gameObject.SetActive(false);
        transform.Find("DLG/list/list_pos_2").gameObject.SetActive(false);
        transform.Find("DLG/list/list_pos_3").gameObject.SetActive(false);

        int nHXA = 0;

        // Icons from an earlier call are destroyed first, so calling this again rebuilds the grid.
        for (int i = 0; i < m_arrItemIcon.Count; i++)
        {
            LogInEventIcon icon = (LogInEventIcon)m_arrItemIcon[i];
            Destroy(icon.gameObject);
        }
        m_arrItemIcon.Clear();

        float fBop = 0, fLastButtom = 0;
        int nCleared = -1;

        for (int i = 0; i < jsItem.Count; i++)
        {
            GameObject goIconNow = (GameObject)Resources.Load("UI/event/LogInEventIcon");
            goIconNow = (GameObject)Instantiate(goIconNow);
            LogInEventIcon iicon = goIconNow.GetComponent<LogInEventIcon>();

            Vector3 vecPosNow = vecIconPos1;
            iicon.transform.parent = m_Drag.transform;
            GameUtil.ChangeLayers(m_Drag.gameObject.layer, iicon.gameObject);

            // Index 7 lands in column 2 of row 1. The small negative z puts each icon in front of
            // the list.
            vecPosNow.x += fItemSpaceX * (nHXA % 5);
            vecPosNow.y += fItemSpaceY * (nHXA / 5);
            vecPosNow.z -= 0.01f;
            iicon.transform.position = vecPosNow;
            iicon.Init(jsItem["day" + (i + 1)], GameUtil.TEXT("daily_login_day", i + 1));

            // nCleared ends as the highest index whose status is cleared.
            if (iicon.IsClearAlready())
            {
                nCleared = i;
            }

            m_arrItemIcon.Add(iicon);

            fLastButtom = iicon.Bottom();
            fBop = vecPosNow.y - iicon.Bottom();

            nHXA++;
        }

        if (s_bFirstLogIn)
        {
            ((LogInEventIcon)m_arrItemIcon[nCleared]).ShowClearAnimation();
        }

        s_bFirstLogIn = false;


        // fBop and fLastButtom come from the last icon only, so the scroll limit follows the
        // bottom row.
        m_Drag.vMaxPos.y = fBop + fLastButtom / 2 - transform.position.y;

        // The first three rows of five hold indices 0 to 14, so a cleared day beyond the fifteenth
        // scrolls the list to its end.
        if (nCleared > 14)
        {
            m_Drag.ToMaxPos();
        }
    }

    public void SetCloseCB(System.Action ac)
    {
        m_acClose = ac;
    }

    public void dlgReady()
    {
    }

    public void EndDialog()
    {
        // Runs the close callback before destroying the dialog.
        if (m_acClose != null)
        {
            m_acClose();
        }

        Destroy(gameObject);
    }
}
