/*
 * Runs the arena result popup: an OK button that fires m_acOKCallBack once and, in mode 0, an
 * arena point label plus a taunt box that opens a message selector. Start also arms a 15-second
 * timer held in static fields that every instance shares. When s_bCountDownend becomes true,
 * Update removes the selector, rewinds the timer and fires the OK callback as if OK had been
 * pressed.
 */
using System;
using UnityEngine;

public class ArenaVictoryDLG : MonoBehaviour {

    HudInput m_btOK;
    internal System.Action m_acOKCallBack = null;
    TauntShow m_taunt;
    GameObject m_goTaunt;
    public string strUICam = string.Empty;

    public int m_nMode;

    public static DateTime s_tsPopUpTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
    public static bool s_bCountDownend = false;
    public static bool s_bStartCountDown = false;
    private float s_fPopUpTime = 15;

    void Start () {
        // If no camera name was set on the component, the canvas uses the object named
        // UI_Camera_6.
        if (strUICam.Equals(string.Empty)) strUICam = "UI_Camera_6";
        this.GetComponent<Canvas>().worldCamera = GameObject.Find(strUICam).GetComponent<Camera>();

        m_btOK = transform.Find("popUp_playerLV/bt_ok/bt_ok").GetComponent<HudInput>();
        // The callback is cleared after it runs, so a second tap does nothing.
        m_btOK.SetMouseUpCallback((g) =>
        {
            if (m_acOKCallBack != null) m_acOKCallBack();
            m_acOKCallBack = null;
        });

        if( m_nMode == 0 ) {
            TypogenicText tgArena = transform.Find("popUp_playerLV/icon/text_arena_coin").GetComponent<TypogenicText>();
            tgArena.Text = GamePlay.ArenaResultPoint();

            HudInput tauntBox = transform.Find("taunt_box").GetComponent<HudInput>();
            tauntBox.SetMouseUpCallback(OnTauntBoxClick);
        }
        m_taunt = transform.Find("taunt_box").GetComponent<TauntShow>();
        m_taunt.m_nMode = m_nMode;
        StartCountDownPopUpTimer();
    }
	
	void Update ()
    {
        if (s_bCountDownend)
        {
            if (m_goTaunt != null) Destroy(m_goTaunt.gameObject);
            ResetPopUpTimer();
            m_btOK.SetMouseUpCallback(null);
            if (m_acOKCallBack != null)
            {
                m_acOKCallBack();
                m_acOKCallBack = null;
            }
        }
	}

    void OnTauntBoxClick(GameObject go)
    {
        m_goTaunt = GameObject.Instantiate(Resources.Load("UI/arena/TauntMessageSelectorBox")) as GameObject;
        TaunBoxMessageSelector tbms = m_goTaunt.GetComponent<TaunBoxMessageSelector>();
        tbms.SelectionMode();
        tbms.m_acOnClose = OnTauntSelectorClose;
    }

    void OnTauntSelectorClose(int nSelect)
    {
        // After the selector closes, the TauntShow is looked up again and told to refresh its
        // text.
        m_taunt = transform.Find("taunt_box").GetComponent<TauntShow>();
        m_taunt.UpdateTauntText();
    }

    public void StartCountDownPopUpTimer()
    {
        s_tsPopUpTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).AddSeconds(s_fPopUpTime);
        s_bStartCountDown = true;
    }

    public void ResetPopUpTimer()
    {
        s_bCountDownend = false;
        s_bStartCountDown = false;
        // Moves the deadline back by the same 15 seconds that StartCountDownPopUpTimer added.
        s_tsPopUpTime = s_tsPopUpTime.AddSeconds(- s_fPopUpTime);
    }
}
