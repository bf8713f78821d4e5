/*
 * Shows a skill's cooldown as a number and an overlay image. The overlay is a child object picked
 * by a "total_remaining" naming scheme. SetSkill stores the skill and marks it dirty. The next
 * Update after Start hides every overlay, then turns on at most one and sets the text. Refreshes
 * happen only after SetSkill, so later cooldown changes appear only when SetSkill is called again.
 */
using UnityEngine;

public partial class coolDownIcon : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Eleven overlays are cached. Each name is a total cooldown length and a remaining turn
		// count, with "0_0" as the full-cover image.
		goUse = new GameObject[11];
		goUse[0] = transform.Find("0_0").gameObject;
		goUse[1] = transform.Find("2_1").gameObject;
		goUse[2] = transform.Find("3_2").gameObject;
		goUse[3] = transform.Find("3_1").gameObject;
		goUse[4] = transform.Find("4_3").gameObject;
		goUse[5] = transform.Find("4_2").gameObject;
		goUse[6] = transform.Find("4_1").gameObject;
		goUse[7] = transform.Find("5_4").gameObject;
		goUse[8] = transform.Find("5_3").gameObject;
		goUse[9] = transform.Find("5_2").gameObject;
		goUse[10] = transform.Find("5_1").gameObject;
		tCoolDownText = transform.Find("text").GetComponent<TypogenicText>();
		
		bIsInit = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(!bIsInit)
			return;
		
		if(m_bUpdate)
		{
			m_bUpdate = false;
			for (int ii = 0; ii < goUse.Length; ii++)
			{
				goUse[ii].SetActive(false);
			}
			// A usable skill shows no overlay and no text. A skill at turn 0 shows "0_0" and its
			// full cooldown length.
			if(m_skill.IsCanUse())
			{
				tCoolDownText.gameObject.SetActive(false);
				tCoolDownText.Text = string.Empty;
				return;
			}
			else if(m_skill.m_nTurn == 0)
			{
				goUse[0].SetActive(true);
				tCoolDownText.gameObject.SetActive(true);
				tCoolDownText.Text = string.Empty + m_skill.TurnCoolDown;
				return;
			}
			else
			{
				int nTotalCol = (int)m_skill.TurnCoolDown;
				// Remaining turns equal the cooldown length minus the turns already counted. A
				// length of 4 at turn 1 leaves 3, which selects the "4_3" overlay.
				int nTurnNow = ((int)m_skill.TurnCoolDown - (int)m_skill.m_nTurn);
				tCoolDownText.gameObject.SetActive(true);
				tCoolDownText.Text = string.Empty + nTurnNow;
				// Cooldowns longer than 5 use the 5-turn images. More than 4 remaining shows
				// "0_0", and otherwise "5_n" is used for n remaining.
				if(nTotalCol > 5)
				{
					if(nTurnNow > 4)
						goUse[0].SetActive(true);
					else
					{
						for (int ii = 0; ii < goUse.Length; ii++)
						{
							if(goUse[ii].name.Equals("5_"+nTurnNow))
							{
								goUse[ii].SetActive(true);
								break;
							}
						}
					}
						
					return;
				}
					
				for (int ii = 0; ii < goUse.Length; ii++)
				{
					// If no cached child has the built name, no overlay is shown, but the text
					// still shows the remaining count.
					if(goUse[ii].name.Equals(nTotalCol+"_"+nTurnNow))
					{
						goUse[ii].SetActive(true);
						break;
					}
				}
			}
		}
	}

	public void SetSkill(GameSkill gs)
	{
		m_skill = gs;
		m_bUpdate = true;
	}
}
