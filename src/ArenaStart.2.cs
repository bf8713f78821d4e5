/*
 * Fills the arena versus screen before a battle. Start looks up the player's and rival's level and
 * name texts and their four portrait images. It writes the player's name, level and team icons,
 * then the rival's name and level from GamePlay.m_jsRival and the icons of the characters passed
 * to SetRival. SetRival must be called before Start runs, because Start reads m_rival.
 */
using UnityEngine;
using UnityEngine.UI;


public partial class ArenaStart : MonoBehaviour
{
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

        // nPos counts only filled team slots, so the icons are packed to the left. If slot 1 of
        // team 9 is empty and slots 0, 2 and 3 are filled, they show in char_1, char_2 and char_3.
        int nPos = 0;
        for (int a = 0; a < 4; a++)
        {
            CharacterSlot cs = GamePlay.GetTeam(9).Character(a);
            if (cs != null)
            {
                Sprite sp = cs.CharData.GetCharIcon();

                if (nPos == 0)
                {
                    m_char_1.sprite = sp;
                    // A portrait shows only once it gets a sprite and its colour is set to white.
                    // Slots that get no character keep their prefab colour.
                    m_char_1.color = Color.white;
                }
                else if (nPos == 1)
                {
                    m_char_2.sprite = sp;
                    m_char_2.color = Color.white;
                }
                else if (nPos == 2)
                {
                    m_char_3.sprite = sp;
                    m_char_3.color = Color.white;
                }
                else if (nPos == 3)
                {
                    m_char_4.sprite = sp;
                    m_char_4.color = Color.white;
                }
                nPos++;
            }
        }



        m_text_r_name.text = GamePlay.m_jsRival["dn"].ToString();
        m_text_r_lv.text = GameUtil.TEXT("LV.") + GamePlay.m_jsRival["lv"].ToString();
        // Rival icons follow the array order, one portrait per index. Only indices 0 to 3 have a
        // portrait, so any more characters are skipped.
        for (int a = 0; a < m_rival.Length; a++)
        {
            Sprite sp = m_rival[a].GetStaticCharData().GetCharIcon();

            if (a == 0)
            {
                m_char_r_1.sprite = sp;
                m_char_r_1.color = Color.white;
            }
            else if (a == 1)
            {
                m_char_r_2.sprite = sp;
                m_char_r_2.color = Color.white;
            }
            else if (a == 2)
            {
                m_char_r_3.sprite = sp;
                m_char_r_3.color = Color.white;
            }
            else if (a == 3)
            {
                m_char_r_4.sprite = sp;
                m_char_r_4.color = Color.white;
            }
            nPos++;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetRival(GameCharacter[] arrRival)
    {
        m_rival = arrRival;
    }

    public void End()
    {
        Destroy(this.gameObject);
    }
}
