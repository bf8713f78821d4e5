/*
 * Drives a summon cost button. SetTier stores the tier and the multiplier, shows the currency sign
 * for each positive cost and toggles an optional guarantee header. Update then redraws the cost
 * text whenever SetTier has just run or the player's gold or diamonds changed since the previous
 * frame, and colours the text red when the player cannot pay. IsEnoughtItem separately compares
 * the tier's stone count with the multiplier.
 */
using UnityEngine;

public class SummonBt : MonoBehaviour
{
    SummonTier m_tier;
    TypogenicText m_TextVal;
    bool bUpdate = false;
    Color ClOriginal;
    int m_nNumGold = 0;
    int m_nNumDiamond = 0;

    /// <summary>
    /// Multiplier applied to every cost and stone check; SetTier sets it, and it is 1 by default.
    /// </summary>
    int m_numSummon = 1;

    // Use this for initialization
    void Start()
    {
        m_TextVal = transform.Find("text_value").GetComponent<TypogenicText>();
        ClOriginal = m_TextVal.ColorBottomLeft;

        // Snapshot that Update compares against to notice a balance change; the end of Update
        // renews it every frame.
        m_nNumGold = GamePlay.data.Player.Gold;
        m_nNumDiamond = GamePlay.data.Player.Diamond;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_tier != null)
        {
            // A change in Player.Social alone does not trigger a redraw; only the flag, gold or
            // diamonds do.
            if (bUpdate || m_nNumGold != GamePlay.data.Player.Gold || m_nNumDiamond != GamePlay.data.Player.Diamond)
            {
                bUpdate = false;

                // Later checks overwrite earlier ones, so with several non-zero costs the text
                // shows Social, else Diamond, else Money. For example, Money 100 with m_numSummon
                // 10 shows "1000".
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

                // The balance checked follows Tier, not which cost is non-zero: tiers 1 to 3
                // compare Money with gold, tier 4 compares Social, and any other tier compares
                // Diamond.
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

        m_nNumGold = GamePlay.data.Player.Gold;
        m_nNumDiamond = GamePlay.data.Player.Diamond;
    }

    public bool IsEnoughtItem()
    {
        // True when the stock covers the multiplier; NumStone 9 with m_numSummon 10 gives false.
        if (m_tier.NumStone >= m_numSummon)
        {
            return true;
        }
        return false;
    }

    public void SetTier( SummonTier tier, int numSummon = 1 )
    {
        m_tier = tier;
        m_numSummon = numSummon;

        bUpdate = true;

        // All signs are cleared first so that signs from a previous tier do not linger; each
        // positive cost then turns its own sign back on.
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

        // The header child is optional and appears only when the Diamond cost is exactly 500.
        Transform trans = transform.Find("header_d_star");

        if (m_tier.Diamond == 500)
        {
            if (trans != null)
            {
                trans.GetComponent<TypogenicText>().Text = GameUtil.TEXT("summon_d_star_Guarantee", 4);
                trans.gameObject.SetActive(true);
            }
        }
        else
        {
            if (trans != null)
            {
                trans.gameObject.SetActive(false);
            }
        }
    }
}
