/*
 * Runs a help panel with four tab buttons that swap one text block between localized help texts.
 * The constructor finds the buttons and text under the given transform, wires the close and tab
 * clicks, shows the panel and draws tab 0. OnTabClick maps the clicked button to a tab index and
 * redraws only when the index changes.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DlgHelp {
    private HudInput m_btLimit;
    private HudInput m_btEvo;
    private HudInput m_btSkill;
    private HudInput m_btFusion;
    /// <summary>
    /// Current tab: 0 limit break, 1 evo, 2 skill, 3 fusion.
    /// </summary>
    private int m_nTabShow = 0;
    private TextMesh m_textUse;

    //-------------------------------------------------------------------
    public DlgHelp( Transform tf) {
        m_btLimit = tf.Find( "bt_tab_limitbreak").GetComponent<HudInput>();
        m_btEvo = tf.Find("bt_tab_evo").GetComponent<HudInput>();
        m_btSkill = tf.Find("bt_tab_skill").GetComponent<HudInput>();
        m_btFusion = tf.Find("bt_tab_fusion").GetComponent<HudInput>();
        m_textUse = tf.Find("tab_detail/text_detail").GetComponent<TextMesh>();

        tf.Find("bt_close").GetComponent<HudInput>().SetMouseUpCallback((g) => {
            tf.gameObject.SetActive(false);
        });

        m_btLimit.SetMouseUpCallback( OnTabClick);
        m_btEvo.SetMouseUpCallback(OnTabClick);
        m_btSkill.SetMouseUpCallback(OnTabClick);
        m_btFusion.SetMouseUpCallback(OnTabClick);

        tf.gameObject.SetActive(true);
        UpdateTab();
    }

    //-------------------------------------------------------------------
    private void OnTabClick( GameObject g) {
        int nTabUseCur = 0;
        // Buttons are matched by object name, so a name that matches no tab falls back to tab 0.
        if( g.name == m_btLimit.name) {
            nTabUseCur = 0;
        }

        if (g.name == m_btEvo.name) {
            nTabUseCur = 1;
        }

        if (g.name == m_btSkill.name) {
            nTabUseCur = 2;
        }

        if (g.name == m_btFusion.name) {
            nTabUseCur = 3;
        }

        // Clicking the tab already shown does nothing.
        if (m_nTabShow != nTabUseCur) {
            m_nTabShow = nTabUseCur;
            UpdateTab();
        }
    }

    //-------------------------------------------------------------------
    private void UpdateTab() {
        // All buttons are reset to unselected first so that only the shown tab ends up
        // highlighted.
        GameUtil.UpdateBtnSelected(m_btLimit, GameUtil.colorNotSelected);
        GameUtil.UpdateBtnSelected(m_btEvo, GameUtil.colorNotSelected);
        GameUtil.UpdateBtnSelected(m_btSkill, GameUtil.colorNotSelected);
        GameUtil.UpdateBtnSelected(m_btFusion, GameUtil.colorNotSelected);

        string sHelpUse = string.Empty;
        if ( m_nTabShow == 0) {
            sHelpUse = GameUtil.TEXT("help_limitbreak_detail");
            GameUtil.UpdateBtnSelected(m_btLimit, GameUtil.colorEnable);
        }
        if (m_nTabShow == 1) {
            sHelpUse = GameUtil.TEXT("help_evo_detail");
            GameUtil.UpdateBtnSelected(m_btEvo, GameUtil.colorEnable);
        }
        if (m_nTabShow == 2) {
            sHelpUse = GameUtil.TEXT("help_skill_detail");
            GameUtil.UpdateBtnSelected(m_btSkill, GameUtil.colorEnable);
        }
        if (m_nTabShow == 3) {
            sHelpUse = GameUtil.TEXT("help_fusion_detail");
            GameUtil.UpdateBtnSelected(m_btFusion, GameUtil.colorEnable);
        }

        m_textUse.text = sHelpUse;
    }
}
