/*
 * Shows the daily login reward calendar. UpdateItemSlot reads the player's "dle" event JSON, lays
 * out one LogInEventIcon per day in rows of five inside a draggable list, and sets the scroll
 * limit. Update plays the exit animation once the close button is released. EndDialog runs the
 * close callback and destroys the dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;

public class LogInEvent : MonoBehaviour {

    Drag m_Drag;
    Vector3 m_Startos;
    Vector3 vecIconPos1, vecIconPos2, vecIconPos3;
    float fItemSpaceX, fItemSpaceY;
    ArrayList m_arrItemIcon;
    System.Action m_acClose;
    HudInput m_btClose;
    /// <summary>
    /// Shared by all instances. UpdateItemSlot sets it to false after its first run, so later calls
    /// skip the clear animation.
    /// </summary>
    internal static bool s_bFirstLogIn = true;
    bool bExit;
    string m_strDayLeft;

    // Use this for initialization
    void Start () 
    {
        if (!ABLoader.IsReady ())
            return;
        m_arrItemIcon = new ArrayList ();
        m_Drag = transform.Find("DLG/list").GetComponent<Drag> ();
        m_btClose = transform.Find ("DLG/bt_close").GetComponent<HudInput> ();
        UpdateItemSlot ();
        // m_strDayLeft is filled by UpdateItemSlot, which must run first. "0" selects the
        // last-night text, and any other value is parsed as a day count.
        if (m_strDayLeft.Equals ("0")) {
            transform.Find ("DLG/text_time").GetComponent<TypogenicText>().Text = GameUtil.TEXT("daily_reset_lastnight");
        } else {
            transform.Find ("DLG/text_time").GetComponent<TypogenicText>().Text = GameUtil.TEXT("daily_reset_in_day", int.Parse(m_strDayLeft));
        }
    }
    
    // Update is called once per frame
    void Update () 
    {
        if (!ABLoader.IsReady ())
            return;
        if (!bExit) {
            if (m_btClose.Up) {
                bExit = true;
                GetComponent<Animator>().Play("dialogOut");
            }
        }
        m_btClose.ClearBtn ();
    }

    public void UpdateItemSlot()
    {
        m_Drag.DragReady ();
        JsonData js = GamePlay.data.Player.JSEVENT ["dle"];
        JsonData jsEvents = js ["event"];
        m_strDayLeft = js ["day_left"].ToString ();

        m_Startos = m_Drag.transform.position;
        vecIconPos1 = transform.Find ("DLG/list/list_pos_1").position;
        vecIconPos2 = transform.Find ("DLG/list/list_pos_2").position;
        vecIconPos3 = transform.Find ("DLG/list/list_pos_3").position;
        // pos_1 to pos_2 spans four gaps, which gives five columns. With x values 0 and 8, the
        // columns fall at 0, 2, 4, 6 and 8. pos_3 sets the row height.
        fItemSpaceX = (vecIconPos2.x - vecIconPos1.x) / 4;
        fItemSpaceY = vecIconPos3.y - vecIconPos1.y;

        transform.Find ("DLG/list/list_pos_1").gameObject.SetActive (false);
        transform.Find ("DLG/list/list_pos_2").gameObject.SetActive (false);
        transform.Find ("DLG/list/list_pos_3").gameObject.SetActive (false);
        int n = 0;
        for (int i = 0; i < m_arrItemIcon.Count; i++) {
            LogInEventIcon icon = (LogInEventIcon)m_arrItemIcon[i];
            Destroy (icon.gameObject);
        }
        m_arrItemIcon.Clear ();
        float fMinY = 0f;
        float fHalfIconHeight = 0;
        int n_clear_already = -1;
        // Day i+1 goes to column n % 5 and row n / 5, so the seventh day (n=6) lands in column 1
        // of row 1.
        for (int i = 0; i < jsEvents.Count; i++) {
            GameObject goIcon = (GameObject)Instantiate (Resources.Load ("UI/event/LogInEventIcon"));
            LogInEventIcon itm = goIcon.GetComponent<LogInEventIcon> ();
            Vector3 vPos = vecIconPos1;
            itm.transform.parent = m_Drag.transform;
            GameUtil.ChangeLayers (m_Drag.gameObject.layer, itm.gameObject);
            vPos.x += (fItemSpaceX * (n % 5));
            vPos.y += (fItemSpaceY * (n / 5));
            vPos.z -= 0.01f;
            itm.transform.position = vPos;
            itm.Init (jsEvents ["day" + (i + 1)], GameUtil.TEXT("daily_login_day", (i + 1)));
            // Later cleared days overwrite earlier ones, so this ends as the last cleared day.
            if (itm.IsClearAlready ()) {
                n_clear_already = i;
            }
            m_arrItemIcon.Add (itm);

            fHalfIconHeight = itm.Bottom ();
            fMinY = vPos.y - itm.Bottom ();

            n++;
        }
        // animation time.
        if (s_bFirstLogIn && n_clear_already >= 0) {
            ((LogInEventIcon)m_arrItemIcon [n_clear_already]).ShowClearAnimation ();
        }
        s_bFirstLogIn = false;

        // The last icon's y, minus its full background height, plus half that height, taken
        // relative to the dialog, becomes the list's maximum drag y.
        m_Drag.vMaxPos.y = fMinY + fHalfIconHeight / 2 - this.transform.position.y;
        // When the last cleared day is past the 15th, so beyond three rows, the list jumps to its
        // max position.
        if (n_clear_already > 14)
            m_Drag.ToMaxPos ();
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
        if (m_acClose != null) {
            m_acClose.Invoke ();
        }
        Destroy (gameObject);
    }
}
