/*
 * Drives the legendary summon button, which becomes usable once the player's SUMMON_COUNT reaches
 * SUMMON_COUNT_MAX. subStart wires the press to m_acOnSummon and chooses the enabled or disabled
 * look. UpdateText shows either "READY" in green or a white "count/max" label. Update keeps the
 * collider in step with m_bEnable and redraws the text only when the cached count or maximum
 * differs from the player data.
 */
using UnityEngine;

public partial class ButtonSummonLegendrary : HudInput
{
    protected override void subStart()
    {
        m_textNum = transform.Find("desc").GetComponent<TypogenicText>();
        UpdateText();

        SetMouseUpCallback((go) =>
        {
            if (m_acOnSummon != null)
                m_acOnSummon();
        });

        

        // m_bEnable and the "dis" and "enable" children are set only here; Update refreshes the
        // text but not this state.
        if (GamePlay.data.Player.SUMMON_COUNT >= GamePlay.data.Player.SUMMON_COUNT_MAX)
        {
            transform.Find("dis").gameObject.SetActive(false);
            transform.Find("enable").gameObject.SetActive(true);

            m_bEnable = true;
        } else
        {
            transform.Find("dis").gameObject.SetActive(true);
            transform.Find("enable").gameObject.SetActive(false);

            m_bEnable = false;
        }
    }

    void UpdateText()
    {
        // The values are cached so Update can skip redrawing when nothing changed.
        m_nCount = GamePlay.data.Player.SUMMON_COUNT;
        m_nCountMax = GamePlay.data.Player.SUMMON_COUNT_MAX;

        if (m_nCount >= m_nCountMax)
        {
            m_textNum.Text = GameUtil.TEXT("READY");
            m_textNum.ColorBottomLeft = Color.green;
        }
        else
        {
            m_textNum.ColorBottomLeft = Color.white;
            // For example, a count of 3 with a maximum of 10 shows "3/10" in white.
            m_textNum.Text = "" + GamePlay.data.Player.SUMMON_COUNT + "/" + GamePlay.data.Player.SUMMON_COUNT_MAX;
        }
    }
    void Update()
    {

        if (m_collider2D)
        {
            m_collider2D.enabled = m_bEnable;
        }
        else if (m_collider)
        {
            m_collider.enabled = m_bEnable;
        }


        AnimateScale();


        if (m_nCount != GamePlay.data.Player.SUMMON_COUNT || m_nCountMax != GamePlay.data.Player.SUMMON_COUNT_MAX)
        {
            UpdateText();
        }
    }
}
