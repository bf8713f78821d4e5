/*
 * Previews a planned fusion for one hero by working out a chance for each of its four skills from
 * up to four selected material heroes, and shows a bonus line counting materials of special types.
 * UpdateData does all the work, and SkillChanceIcon only binds one skill icon's sprite, level text
 * and chance display. nIdCharSelect holds four hero slot indexes, with -1 marking an empty pick.
 */
using UnityEngine;

public partial class FusionPossible : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    partial class SkillChanceIcon
    {
        /// <summary>
        /// nId is the skill number 1 to 4, so the sprite index is nId - 1. A chance of 0 or less
        /// hides the chance label, number and arrow; 100 or more turns the number's bottom-left
        /// colour yellow, otherwise it is white.
        /// </summary>
        internal SkillChanceIcon(GameSkill gs, Transform ts, int nId, int chance)
        {
            m_textChanceNum = ts.Find("TextChanceNum").GetComponent<TypogenicText>();
            m_textSkillLV = ts.Find("TextSkillLv").GetComponent<TypogenicText>();
            m_textChance = ts.Find("text_chance").GetComponent<TypogenicText>();
            m_arrow = ts.Find("arrow").gameObject;
            m_sprIcon = ts.GetComponent<SpriteRenderer>();

            m_sprIcon.sprite = gs.GetSprite(nId - 1);
            m_textSkillLV.Text = GameUtil.TEXT("LV.") + " " + gs.m_nCurrentLV;
            if (gs.m_nCurrentLV == 0)
                m_textSkillLV.Text = string.Empty;

            m_textChanceNum.Text = string.Empty + chance + "%";
            if (chance <= 0)
            {
                m_textChance.gameObject.SetActive(false);
                m_textChanceNum.gameObject.SetActive(false);
                m_arrow.SetActive(false);
            }
            else
            {
                m_textChance.gameObject.SetActive(true);
                m_textChanceNum.gameObject.SetActive(true);
                m_arrow.SetActive(true);
                m_textChanceNum.ColorBottomLeft = Color.white;
                if (chance >= 100)
                {
                    m_textChanceNum.ColorBottomLeft = Color.yellow;
                }
            }
            ts.gameObject.SetActive(true);
        }
    }

    public void UpdateData(GameCharacter currentChar, int[] nIdCharSelect)
    {
        m_skillIcon = new SkillChanceIcon[4];
        CharacterListManager charLs = GamePlay.data.CharList;

        // Five entries let skill numbers 1 to 4 index directly; entry 0 is computed too but gets
        // no icon.
        float[] fChangeSkill = new float[5];
        int nAttr = 0;
        m_currentChar = currentChar.m_CharacterSlotUse;
        m_sprElm = transform.Find("elm").GetComponent<SpriteRenderer>();
        m_sprElm.sprite = m_currentChar.GetElementSprite();
        int nNumSubInJob = 0;
        int nNumBloodline = 0;
        int nCharId = 0;
        for (nCharId = 0; nCharId < 5; nCharId++)
        {
            for (int i = 0; i < 4; i++)
            {
                int nTarget = nIdCharSelect[i];

                float fAdd = 0.0f;
                if (nTarget != -1)
                {
                    CharacterSlot slotTarget = charLs.CharFromSlot(nTarget);
                    // Only RTYPE 0 materials raise a chance. A material at skill level 0 adds
                    // 0.01. Otherwise the base is material skill level over main skill level times
                    // 100, with the main level floored at 1 so it never divides by zero. Each of
                    // these halves it: a different name, and then a different element as well, a
                    // lower hero level, fewer stars. Example: material level 2 over main level 4
                    // gives 50; a different name makes 25, and a different element then makes
                    // 12.5.
                    if (slotTarget.CharData.RTYPE == 0)
                    {
                        if (slotTarget.SkillLV(nCharId) == 0)
                        {
                            fAdd = 0.01f;
                        }
                        else
                        {
                            float fTempA = m_currentChar.SkillLV(nCharId);
                            if (fTempA < 1.0f)
                                fTempA = 1.0f;
                            fAdd = (slotTarget.SkillLV(nCharId) / fTempA) * 100.0f;

                        }
                        if (m_currentChar.CharData.Name != slotTarget.CharData.Name)
                        {
                            fAdd = fAdd * 0.5f;
                            if (m_currentChar.Element.Equals(slotTarget.Element) == false)
                            {
                                fAdd = fAdd * 0.5f;
                            }
                        }
                        if (slotTarget.m_nLevel < m_currentChar.m_nLevel)
                        {
                            fAdd = fAdd * 0.5f;
                        }
                        if (slotTarget.Star < m_currentChar.Star)
                        {
                            fAdd = fAdd * 0.5f;
                        }
                    }

                }
                // The four materials' values add up per skill and are capped at 100 after each
                // addition.
                fChangeSkill[nCharId] += fAdd;
                if (fChangeSkill[nCharId] > 100.0f)
                {
                    fChangeSkill[nCharId] = 100.0f;
                }

            }//end for
            if (nCharId > 0)
            {
                // Chances are truncated to whole percent when passed to the icon, so 12.5 shows 12
                // and a lone 0.01 shows as 0, which hides the chance.
                m_skillIcon[nCharId - 1] = new SkillChanceIcon(m_currentChar.Skill[nCharId], transform.Find("IconSkill/Skill_" + (nCharId)), nCharId,
                     (int)fChangeSkill[nCharId]);
            }
        }//end for
        //count number that can fused.

        for (int i = 0; i < 4; i++)
        {
            int nTarget = nIdCharSelect[i];
            float fAdd = 0.0f;
            if (nTarget != -1)
            {
                CharacterSlot slotTarget = charLs.CharFromSlot(nTarget);
                
                // A material sharing the main hero's HeroID counts toward the bloodline total, and
                // an RTYPE 3 material counts again in the next loop, so one material can add two.
                if (m_currentChar.CharData.HeroID == slotTarget.CharData.HeroID)
                {
                    nNumBloodline += 1;
                }
            }
        }
        for (int i = 0; i < 4; i++)
        {
            int nTarget = nIdCharSelect[i];
            float fAdd = 0.0f;
            if (nTarget != -1)
            {
                CharacterSlot slotTarget = charLs.CharFromSlot(nTarget);

                // RTYPE 1 materials count toward the random-skill bonus.
                if (slotTarget.CharData.RTYPE == 1)
                {
                    nNumSubInJob += 1;
                }
                else if (slotTarget.CharData.RTYPE == 3)
                {
                    nNumBloodline += 1;
                }
            }
        }//end for
        TypogenicText txtBonus = transform.Find("text_bonus").GetComponent<TypogenicText>();
        txtBonus.Text = string.Empty;
        // When both counts are positive both bonus lines show, one per line; otherwise only the
        // positive one shows, or nothing.
        if (nNumSubInJob > 0 && nNumBloodline > 0)
        {
            txtBonus.Text = GameUtil.TEXT("skill_random_bonus", nNumSubInJob);
            txtBonus.Text += "\n" + GameUtil.TEXT("skill_random_bonus_fix", nNumBloodline);
        }
        else if (nNumSubInJob > 0)
        {
            txtBonus.Text = GameUtil.TEXT("skill_random_bonus", nNumSubInJob);
        }
        else if (nNumBloodline > 0)
        {
            txtBonus.Text = GameUtil.TEXT("skill_random_bonus_fix", nNumBloodline);
        }



    }
}
