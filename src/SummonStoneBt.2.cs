/*
 * Shows one summon tier's description and stone count on a button. SetTier only stores the tier
 * and raises bUpdate, and the next Update fills the texts once. The count appears as "x N" only
 * when N is not negative and the tier costs neither Social nor Diamond.
 */
using UnityEngine;

public partial class SummonStoneBt : MonoBehaviour
{

    public string SUMMON_ID
    {
        get
        {
            return m_tier.SummonId;
        }
    }

	void Start () 
    {
        
	}
	
	void Update () 
    {        
        if (bUpdate)
        {
            bUpdate = false;

            m_TextNum = transform.Find("num").GetComponent<TypogenicText>();
            m_TextDesc = transform.Find("desc").GetComponent<TypogenicText>();

            // Turns each literal backslash-n pair in the description into a real line break.
            m_TextDesc.Text = m_tier.Desc.Replace("\\n", "\n").ToUpper();


            int nNumStone = m_tier.NumStone;

            m_TextNum.Text = string.Empty;
            if (nNumStone > -1 && m_tier.Social == 0 && m_tier.Diamond == 0)
            {
                m_TextNum.Text = "x " + nNumStone;
            }
                        

        }
	}

    public void SetTier(SummonTier tier)
    {
        m_tier = tier;
        bUpdate = true;        
    }

}
