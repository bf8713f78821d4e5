/*
 * Shows a summon tier's description and stone count, or a fixed zodiac label after SetZodiac. The
 * setters only raise a flag; the next Update looks up the text children and fills them.
 */
using UnityEngine;

public class SummonStoneBt : MonoBehaviour
{
    SummonTier m_tier;
    TypogenicText m_TextNum;
    TypogenicText m_TextDesc;
    bool bUpdate = false;
    bool m_isZodiacBt = false;

    /// <summary>
    /// Reads m_tier, so SetTier must run first.
    /// </summary>
    public string SUMMON_ID { get { return m_tier.SummonId; } }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (bUpdate && !m_isZodiacBt)
        {
            bUpdate = false;

            m_TextNum = transform.Find("num").GetComponent<TypogenicText>();
            m_TextDesc = transform.Find("desc").GetComponent<TypogenicText>();
                        
            // Literal \n sequences in the description become real line breaks.
            m_TextDesc.Text = m_tier.Desc.Replace( "\\n", "\n" ).ToUpper();

            int nNumItem = m_tier.NumStone;
            m_TextNum.Text = string.Empty;
            // The count shows only for tiers with no social or diamond cost; NumStone 0 gives "x
            // 0", and -1 leaves it blank.
            if ( nNumItem > -1 && m_tier.Social == 0 && m_tier.Diamond == 0 )
            {
                m_TextNum.Text = "x " + nNumItem;
            }
        }
        else if (bUpdate && m_isZodiacBt)
        {
            bUpdate = false;

            m_TextNum = transform.Find("num").GetComponent<TypogenicText>();
            m_TextDesc = transform.Find("desc").GetComponent<TypogenicText>();

            m_TextDesc.Text = GameUtil.TEXT("bt_summon_zodiac_menu");
            m_TextNum.Text = string.Empty;

        }
    }

    public void SetTier( SummonTier tier )
    {
        m_tier = tier;
        bUpdate = true;        
    }

    public void SetZodiac()
    {
        m_isZodiacBt = true;
        bUpdate = true;
    }
}
