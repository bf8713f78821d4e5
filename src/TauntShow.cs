/*
 * Fills a taunt bubble with both players' names, the rival avatar and a taunt text, and each frame
 * places the bubble text vertically by its rendered height. m_nMode picks the taunt: 0 shows the
 * player's offence taunt, any other value shows the taunt for the rival's taunt id.
 */
using System;
using UnityEngine;

public class TauntShow : MonoBehaviour
{
	public TauntShow()
	{
	}

	private void Start()
	{
		this.m_rivalAvatar = base.transform.Find("pic_rival").GetComponent<UserAvatar>();
		TypogenicText txtPlayerName = base.transform.Find("text_player").GetComponent<TypogenicText>();
		TypogenicText txtRivalName = base.transform.Find("text_rival").GetComponent<TypogenicText>();
		this.m_textTaunt = base.transform.Find("bubble/text_taunt").GetComponent<TypogenicText>();
		txtPlayerName.Text = UserDetails.get().display_name;
		txtRivalName.Text = GamePlay.m_jsRival["dn"].ToString();
		this.m_rivalAvatar.strUrl = GamePlay.RivalFBID();
		this.m_vStartTextPos = this.m_textTaunt.transform.localPosition;
		// Reads m_nMode, so the mode must be set before Start runs, or UpdateTauntText must be
		// called again afterwards.
		this.UpdateTauntText();
		SceneManage.PlaySound("firework", false);
	}

	private void Update()
	{
		this.m_vPosUse = this.m_textTaunt.transform.localPosition;
		// Y follows half the text height plus a fixed offset, e.g. height 0.5 gives y 0.37; x and
		// z are kept.
		this.m_vPosUse.y = this.m_textTaunt.Height / 2f + 0.12f;
		this.m_textTaunt.transform.localPosition = this.m_vPosUse;
	}

	public void UpdateTauntText()
	{
		string strTaunt = string.Empty;
		if (this.m_nMode == 0)
		{
			strTaunt = GamePlay.data.Player.OffenceTaunt;
		}
		else
		{
			strTaunt = Taunt.GetTaunt(GamePlay.RivalTauntID());
		}
		this.m_textTaunt.Text = strTaunt.ToUpper();
	}

	private UserAvatar m_rivalAvatar;

	private TypogenicText m_textTaunt;

	internal int m_nMode;

	private Vector3 m_vStartTextPos;

	private Vector3 m_vPosUse;
}
