/*
 * Shows one skill's name, description and cooldown line in a popup that deactivates itself after 2
 * s. The timer restarts on each new display or on ResetHideTime.
 */
using UnityEngine;

public class SkillInfoDialog : MonoBehaviour
{
    GameSkill m_Skill;

    TypogenicText m_SkillName, m_SkillDetail, m_SkillCoolDown;

    bool bInit = false;

    float m_fTime = 0;
    // Use this for initialization
    void Start()
    {
        m_fTime = 0;
    }

    // Update is called once per frame
    void Update()
    {
        m_fTime += Time.deltaTime;
        if (m_fTime > 2.0f)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Looks up the three text fields among the dialog's direct children "header", "detail" and
    /// "cooldown".
    /// </summary>
    private void Init()
    {
        if (bInit)
            return;

        m_SkillName = transform.Find("header").GetComponent<TypogenicText>();
        m_SkillDetail = transform.Find("detail").GetComponent<TypogenicText>();
        m_SkillCoolDown = transform.Find("cooldown").GetComponent<TypogenicText>();

        bInit = false;
    }

    public void ShowSkill(GameSkill gs)
    {
        // Asking again for the skill already shown changes nothing, not even the timer;
        // ResetHideTime keeps it open instead.
        if (m_Skill != gs)
        {
            gameObject.SetActive(true);
            Init();

            m_Skill = gs;
            int nMaxCool = (int)gs.TurnCoolDown;
            m_SkillName.Text = gs.Name.ToUpper();
            m_SkillDetail.Text = gs.SkillDetailText();

            // Type 0 skills show their turn cooldown with "%d" replaced by the truncated value,
            // for example 3. A cooldown of 0 leaves the line empty, and any other type shows the
            // passive text.
            if (gs.skillType == 0)
            {
                if (nMaxCool == 0)
                    m_SkillCoolDown.Text = string.Empty;
                else
                    m_SkillCoolDown.Text = GameUtil.TEXT("skill_info_battle_cooldown_turns").Replace("%d", string.Empty + nMaxCool);
            }
            else
            {
                m_SkillCoolDown.Text = GameUtil.TEXT("skill_info_battle_passive");
            }

            m_fTime = 0;
        }
    }

    public void ShowSkill(string strTextName, string strTextDetail)
    {
        gameObject.SetActive(true);
        Init();

        m_Skill = null;
        m_SkillName.Text = strTextName;
        m_SkillDetail.Text = strTextDetail;
        m_SkillCoolDown.Text = string.Empty;

        m_fTime = 0;
    }

    public void Hide()
    {
        // Setting the timer past 2 s and clearing m_Skill means the next ShowSkill with the same
        // skill redraws it.
        m_fTime = 2.0f;
        m_Skill = null;
        gameObject.SetActive(false);
    }

    public void ResetHideTime()
    {
        gameObject.SetActive(true);
        m_fTime = 0;
    }
}
