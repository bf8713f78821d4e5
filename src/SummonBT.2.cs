/*
 * Drives a summon button's cost label: SetTier stores the tier and summon count, shows the
 * matching currency sign and an optional header, and flags a refresh. Update then rewrites the
 * cost text and tints it red when the player cannot afford it. It repeats this whenever the gold
 * or diamond totals change. Start caches the label and the colour restored when the cost is
 * affordable.
 */
using UnityEngine;
using GamePlay;

public partial class SummonBt : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        m_TextVal = transform.Find("text_value").GetComponent<TypogenicText>();
        ClOriginal = m_TextVal.ColorBottomLeft;

        // Snapshot used by Update to detect a change; Social is not tracked, so a change to it
        // alone does not trigger a refresh.
        m_nNumGold = GamePlay.data.Player.Gold;
        m_nNumDiamond = GamePlay.data.Player.Diamond;
    }

    // Update is called once per frame
    private void Update()
    {
        if (m_tier != null)
        {
            if (bUpdate || m_nNumGold != GamePlay.data.Player.Gold || m_nNumDiamond != GamePlay.data.Player.Diamond)
            {
                bUpdate = false;

                // Checked in the order money, diamond, social, so when several costs are nonzero
                // the last one wins; Money 100 and Diamond 5 with 2 summons shows 10.
                if (m_tier.Money != 0)
                {
                    m_TextVal.Text = string.Empty + (m_tier.Money * m_numSummon);
                }

                if (m_tier.Diamond != 0)
                {
                    m_TextVal.Text = string.Empty + (m_tier.Diamond * m_numSummon);
                }

                if (m_tier.Social != 0)
                {
                    m_TextVal.Text = string.Empty + (m_tier.Social * m_numSummon);
                }

                // The tier number picks the comparison, not which cost is set: tiers 1 to 3 check
                // money against Gold, tier 4 checks social, and any other tier checks diamond.
                if (m_tier.Tier == 1 || m_tier.Tier == 2 || m_tier.Tier == 3)
                {
                    if (m_tier.Money * m_numSummon > GamePlay.data.Player.Gold)
                    {
                        m_TextVal.ColorBottomLeft = Color.red;
                    }
                    else
                    {
                        m_TextVal.ColorBottomLeft = ClOriginal;
                    }
                }
                else if (m_tier.Tier == 4)
                {
                    if (m_tier.Social * m_numSummon > GamePlay.data.Player.Social)
                    {
                        m_TextVal.ColorBottomLeft = Color.red;
                    }
                    else
                    {
                        m_TextVal.ColorBottomLeft = ClOriginal;
                    }
                }
                else
                {
                    if (m_tier.Diamond * m_numSummon > GamePlay.data.Player.Diamond)
                    {
                        m_TextVal.ColorBottomLeft = Color.red;
                    }
                    else
                    {
                        m_TextVal.ColorBottomLeft = ClOriginal;
                    }
                }
            }
        }

        // Refreshed every frame, even without a tier, so each currency change causes one redraw.
        m_nNumGold = GamePlay.data.Player.Gold;
        m_nNumDiamond = GamePlay.data.Player.Diamond;
    }

    public bool IsEnoughtItem()
    {
        // Passes when the stone count covers the summons: 10 stones for 10 summons passes, 9
        // fails.
        if (m_tier.NumStone >= m_numSummon)
        {
            return true;
        }

        return false;
    }

    public void SetTier(SummonTier tier, int numSummon = 1)
    {
        m_tier = tier;
        m_numSummon = numSummon;
        // Makes the next Update redraw the label even if no currency changed.
        bUpdate = true;

        // All signs are hidden first, then each currency with a positive cost re-enables its own,
        // so more than one may show.
        transform.Find("sign_social").gameObject.SetActive(false);
        transform.Find("sign_money").gameObject.SetActive(false);
        transform.Find("sign_diamond").gameObject.SetActive(false);

        if (m_tier.Diamond > 0)
        {
            transform.Find("sign_diamond").gameObject.SetActive(true);
        }

        if (m_tier.Money > 0)
        {
            transform.Find("sign_money").gameObject.SetActive(true);
        }

        if (m_tier.Social > 0)
        {
            transform.Find("sign_social").gameObject.SetActive(true);
        }


        Transform cntrTextHeader = transform.Find("header_d_star");


        // The header is optional; it is shown only when the diamond cost is exactly 500 and is
        // hidden otherwise.
        if (m_tier.Diamond == 500)
        {
            if (cntrTextHeader != null)
            {
                cntrTextHeader.GetComponent<TypogenicText>().Text = GameUtil.TEXT("summon_d_star_Guarantee", 4);
                cntrTextHeader.gameObject.SetActive(true);
            }
        }
        else
        {
            if (cntrTextHeader != null)
            {
                cntrTextHeader.gameObject.SetActive(false);
            }

        }
    }
}
