/*
 * Shows a skill name or a given text in upper case and plays the "out" animation after 3 s. State
 * 0 counts time and state 1 means the exit has already been played.
 */
using UnityEngine;

public class SkillNameShow : MonoBehaviour
{
    float m_fTime;

    int m_nState;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (m_nState == 0)
        {
            m_fTime += Time.deltaTime;
            if (m_fTime > 3.0f)
            {
                m_nState = 1;
                GetComponent<Animator>().Play("out");
            }
        }
    }

    public void Hide()
    {
        m_nState = 1;
        GetComponent<Animator>().Play("out");
    }

    public void Show(GameSkill gSkill)
    {
        m_fTime = 0.0f;
        m_nState = 0;
        TypogenicText txtMon = transform.Find("go/TargetName").GetComponent<TypogenicText>();

        // Restarts the "in" animation from its first frame on the default layer, so calling Show
        // again replays it.
        GetComponent<Animator>().Play("in", -1, 0.0f);
        txtMon.Text = gSkill.Name.ToUpper();

        gameObject.SetActive(true);
    }

    public void Show(string strText)
    {
        m_fTime = 0.0f;
        m_nState = 0;
        TypogenicText txtMon = transform.Find("go/TargetName").GetComponent<TypogenicText>();

        GetComponent<Animator>().Play("in", -1, 0.0f);
        txtMon.Text = strText.ToUpper();

        gameObject.SetActive(true);
    }
}
