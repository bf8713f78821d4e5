/*
 * Shows the arena victory popup on a world-space canvas. It finds the UI camera by name and wires
 * the OK button to a one-time callback. In mode 0 it also shows the arena points earned and lets
 * the player open a taunt selector. When the selector closes, the taunt box text is refreshed.
 */
using System;
using UnityEngine;

public partial class ArenaVictoryDLG : MonoBehaviour
{
    string strGrade;
    Action m_acOKCallBack;
    TauntShow m_taunt;

    // Use this for initialization
    void Start()
    {

        // An empty camera name falls back to "UI_Camera_6".
        if (strUICam.Equals(string.Empty))
        {
            strUICam = "UI_Camera_6";
        }

        GetComponent<Canvas>().worldCamera = GameObject.Find(strUICam).GetComponent<Camera>();

        m_btOK = transform.Find("popUp_playerLV/bt_ok/bt_ok").GetComponent<HudInput>();

        m_btOK.SetMouseUpCallback(g =>
        {
            if (m_acOKCallBack != null)
                m_acOKCallBack();

            // The callback is cleared after it runs, so later OK presses do nothing.
            m_acOKCallBack = null;
        });

        // Only mode 0 shows the points and makes the taunt box clickable. The taunt box gets the
        // mode in every case.
        if (m_nMode == 0)
        {
            TypogenicText txtLocalRankPoint = transform.Find("popUp_playerLV/icon/text_arena_coin").GetComponent<TypogenicText>();
            txtLocalRankPoint.Text = GamePlay.ArenaResultPoint();


            HudInput hiTauntBox = transform.Find("taunt_box").GetComponent<HudInput>();
            hiTauntBox.SetMouseUpCallback(OnTauntBoxClick);
        }

        m_taunt = transform.Find("taunt_box").GetComponent<TauntShow>();
        m_taunt.m_nMode = m_nMode;
    }

    // Update is called once per frame
    void Update()
    {

    }


    private void OnTauntBoxClick(GameObject go)
    {
        // Create Selection / Custom Input Screen
        GameObject goSelector = (GameObject)Instantiate(Resources.Load("UI/arena/TauntMessageSelectorBox"));
        TaunBoxMessageSelector ss_selector = goSelector.GetComponent<TaunBoxMessageSelector>();
        ss_selector.SelectionMode();
        ss_selector.m_acOnClose = OnTauntSelectorClose;
    }

    private void OnTauntSelectorClose(int nSelect)
    {
        // The TauntShow is looked up again and its text refreshed, so the newly chosen taunt is
        // shown. The selected index isn't used here.
        m_taunt = transform.Find("taunt_box").GetComponent<TauntShow>();
        m_taunt.UpdateTauntText();
    }

}
