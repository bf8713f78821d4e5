/*
 * Counts the gold earned in battle on screen. The static GetGold, ResetGoldGet and SetGoldMax
 * change shared values. Each Update eases the displayed count toward the total, caps it at
 * m_nGoldMax and rounds it up for display. GetGold plays the animator that an instance's Start
 * assigned, so it needs that Start to have run.
 */
using UnityEngine;

public partial class UIBattleMoney : MonoBehaviour
{
	void Start () 
    {
        mthis = this;
        m_nGoldRun = m_nGoldGet; 
        m_text = transform.Find("text").GetComponent<TypogenicText>();
        m_text.Text = string.Empty + (int)m_nGoldRun;
        m_ani = GetComponent<Animator>();
	}
	

	void Update ()
    {
        int nGoldPrev = (int)m_nGoldRun;

        GameUtil.MoveToLimitTime(ref m_nGoldRun, m_nGoldGet, m_nGoldGet/2f, 1.0f);

        // The text is refreshed whenever the integer shown last frame differs from the target.
        if (nGoldPrev != m_nGoldGet)
        {
            if (m_nGoldRun > m_nGoldMax)
            {
                m_nGoldRun = m_nGoldMax;
            }

            m_text.Text = string.Empty + Mathf.CeilToInt(m_nGoldRun);
        }


	}

    public static void ResetGoldGet()
    {
        m_nGoldGet = 0;
    }

    public static void GetGold(float fGet)
    {
        m_nGoldGet += fGet;

        m_ani.Play("GetGold");
    }

    public static void SetGoldMax(float fMax)
    {
        m_nGoldMax = fMax;
    }

}
