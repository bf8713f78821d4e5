/*
 * Fills the arena start screen with the player's name, level and team icons beside the rival's
 * name, level and team icons. SetRival must be called before Start runs, because Start reads
 * m_rival.Length. The rival's name and level come from the dn and lv keys of GamePlay.m_jsRival.
 * Icons that receive a sprite are set to white; a slot with no character keeps its existing sprite
 * and colour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ArenaStart : MonoBehaviour
{
    private Text m_text_lv;
    private Text m_text_name;
    private Image m_char_1;
    private Image m_char_2;
    private Image m_char_3;
    private Image m_char_4;

    private Text m_text_r_lv;
    private Text m_text_r_name;
    private Image m_char_r_4;
    private Image m_char_r_3;
    private Image m_char_r_2;
    private Image m_char_r_1;
    private GameCharacter[] m_rival;

    // Use this for initialization
    void Start()
    {
        m_text_lv = transform.Find("border_player/text_lv").GetComponent<Text>();
        m_text_name = transform.Find("border_player/text_name").GetComponent<Text>();
        m_char_1 = transform.Find("border_player/char_1").GetComponent<Image>();
        m_char_2 = transform.Find("border_player/char_2").GetComponent<Image>();
        m_char_3 = transform.Find("border_player/char_3").GetComponent<Image>();
        m_char_4 = transform.Find("border_player/char_4").GetComponent<Image>();

        m_text_r_lv = transform.Find("border_rival/text_r_lv").GetComponent<Text>();
        m_text_r_name = transform.Find("border_rival/text_r_name").GetComponent<Text>();
        m_char_r_4 = transform.Find("border_rival/char_r_4").GetComponent<Image>();
        m_char_r_3 = transform.Find("border_rival/char_r_3").GetComponent<Image>();
        m_char_r_2 = transform.Find("border_rival/char_r_2").GetComponent<Image>();
        m_char_r_1 = transform.Find("border_rival/char_r_1").GetComponent<Image>();

        m_text_name.text = UserDetails.get().display_name;
        m_text_lv.text = GameUtil.TEXT("LV.") + GamePlay.data.Player.CurrentLevel();
        int nCharacterOnTheSameTeam = 0;

        // Team 9 is read slot by slot. Empty slots are skipped and filled ones are packed into
        // char_1 to char_4 in order, so if only slots 0 and 2 are filled they appear in char_1 and
        // char_2.
        for (Int32 i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; ++i) // only for 4 char on the team
        {
            CharacterSlot slot = GamePlay.GetTeam(9).Character(i);
            if (slot != null)
            {
                Sprite spr = slot.CharData.GetCharIcon();
                if (nCharacterOnTheSameTeam == 0)
                {
                    m_char_1.sprite = spr;
                    m_char_1.color = Color.white;
                }
                else if (nCharacterOnTheSameTeam == 1)
                {
                    m_char_2.sprite = spr;
                    m_char_2.color = Color.white;
                }
                else if (nCharacterOnTheSameTeam == 2)
                {
                    m_char_3.sprite = spr;
                    m_char_3.color = Color.white;
                }
                else if (nCharacterOnTheSameTeam == 3)
                {
                    m_char_4.sprite = spr;
                    m_char_4.color = Color.white;
                }

                nCharacterOnTheSameTeam++;
            }
        }
        m_text_r_name.text = GamePlay.m_jsRival["dn"].ToString();
        m_text_r_lv.text = GameUtil.TEXT("LV.") + GamePlay.m_jsRival["lv"].ToString();

        // Rival icons follow array order directly: index 0 goes to char_r_1 and index 3 to
        // char_r_4. An entry beyond the fourth is looked up but not shown.
        for (Int32 i = 0; i < m_rival.Length; ++i) // only for 4 char on the team
        {
            Sprite spr = m_rival[i].GetStaticCharData().GetCharIcon();
            if (i == 0)
            {
                m_char_r_1.sprite = spr;
                m_char_r_1.color = Color.white;
            }
            else if (i == 1)
            {
                m_char_r_2.sprite = spr;
                m_char_r_2.color = Color.white;
            }
            else if (i == 2)
            {
                m_char_r_3.sprite = spr;
                m_char_r_3.color = Color.white;
            }
            else if (i == 3)
            {
                m_char_r_4.sprite = spr;
                m_char_r_4.color = Color.white;
            }

            nCharacterOnTheSameTeam++;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Stores the rival team for Start to display; the array reference is kept, not copied.
    /// </summary>
    public void SetRival(GameCharacter[] arrRival)
    {
        m_rival = arrRival;
    }

    /// <summary>
    /// Destroys the whole start-screen object.
    /// </summary>
    public void End()
    {
        GameObject.Destroy(this.gameObject);
    }
}
