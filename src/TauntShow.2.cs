/*
 * Shows the player and rival names, the rival's avatar and a taunt in a speech bubble, and plays a
 * firework sound on start. When m_nMode is 0 it shows the player's offence taunt; any other value
 * shows the rival's taunt by id.
 */
using UnityEngine;

public partial class TauntShow : MonoBehaviour
{

	void Start ()
    {
        m_rivalAvatar = transform.Find("pic_rival").GetComponent<UserAvatar>();
        TypogenicText textPlayerName = transform.Find("text_player").GetComponent<TypogenicText>();
        TypogenicText textRivalName = transform.Find("text_rival").GetComponent<TypogenicText>();
        m_textTaunt = transform.Find("bubble/text_taunt").GetComponent<TypogenicText>();

        textPlayerName.Text = UserDetails.get().display_name;
        textRivalName.Text =  GamePlay.m_jsRival["dn"].ToString();

        m_rivalAvatar.strUrl = GamePlay.RivalFBID();

        m_vStartTextPos = m_textTaunt.transform.localPosition;

        UpdateTauntText();

        SceneManage.PlaySound("firework", false);
 
	}
	
	void Update()
    {
        m_vPosUse = m_textTaunt.transform.localPosition;

        // Each frame sets the text's y to half its height plus 0.12; for example, a height of 0.5
        // gives y = 0.37.
        m_vPosUse.y = (m_textTaunt.Height / 2f) + 0.12f;


        m_textTaunt.transform.localPosition = m_vPosUse;
	}


    public void UpdateTauntText()
    {
        string strTaunt = string.Empty;
        if (m_nMode == 0)
        {
            strTaunt = GamePlay.data.Player.OffenceTaunt;
        }
        else
        {
            strTaunt = Taunt.GetTaunt(GamePlay.RivalTauntID());
            
        }

        m_textTaunt.Text = strTaunt.ToUpper();
    }

}
