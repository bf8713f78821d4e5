/*
 * Shows a skill's cooldown as a number plus at most one of eleven segment objects named
 * "max_remaining", with "0_0" as the full ring. SetSkill only raises a flag. Update redraws once
 * after Start has cached the children, so the icon changes only when SetSkill is called again.
 */
using UnityEngine;

public class coolDownIcon : MonoBehaviour {
	
	private GameSkill	m_skill;
	private	GameObject[]	goUse;
	
	private TypogenicText tCoolDownText;
	
	private bool m_bUpdate;
	private bool bIsInit;
	// Use this for initialization
	void Start () {
        // Child names follow nMax + "_" + nCur, which the redraw below uses to find the segment.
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
        // If SetSkill runs before Start, the flag stays set and the redraw happens once
        // initialisation is done.
        if (!bIsInit)
            return;
	    if(m_bUpdate)
        {
            m_bUpdate = false;
            for(int i=0;i<goUse.Length;i++)
            {
                goUse[i].SetActive(false);
            }
            tCoolDownText.ColorBottomLeft = Color.white;
            tCoolDownText.ColorTopLeft = Color.black;
            // A usable skill shows no number and no segment.
            if(m_skill.IsCanUse())
            {
                tCoolDownText.Text = string.Empty;
            }
            else if(m_skill.m_nTurn == 0)
            {
                goUse[0].SetActive(true);
                tCoolDownText.Text = string.Empty+m_skill.TurnCoolDown;
            }
            else
            {
                int nMax = (int)m_skill.TurnCoolDown;
                // With a cooldown of 4 and turn 1, nCur is 3 and "4_3" shows. With a cooldown of 7
                // and turn 1, nCur is 6, which is above 4, so "0_0" shows. With a cooldown of 7
                // and turn 4, nCur is 3 and "5_3" shows. When no child name matches, such as
                // "5_5", no segment is shown.
                int nCur = (int)m_skill.TurnCoolDown - (int)m_skill.m_nTurn;
			    tCoolDownText.Text = string.Empty+nCur;
                
                if(nMax>5)
                {
                    if(nCur>4)
                    {
                        goUse[0].SetActive(true);	
                    }
                    else
                    {
                        for(int i=0;i<goUse.Length;i++)
                        {
                            
                            if(goUse[i].name.Equals("5_"+nCur))
                            {
                                goUse[i].SetActive(true);	
                                break;
                            }
                        }
                    }
                }
                else
                {
                    for(int i=0;i<goUse.Length;i++)
                    {
                        
                        if(goUse[i].name.Equals(nMax+"_"+nCur))
                        {
                            goUse[i].SetActive(true);	
                            break;
                        }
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
