/*
 * A treasure chest button that switches between closed, open and emptied child objects. A sound
 * plays when it opens. SetStar and SetState look up their children on each call, so they work even
 * before Start.
 */
using UnityEngine;

public class AdventureTreasure : HudInput
{
    private GameObject goTreasureClose;
    private GameObject goTreasureOpen;
    private GameObject goTreasureGot;
    private TypogenicText m_Textstar;
    /// <summary>
    /// 0 closed, 1 open (claimable), 2 claimed; other values leave the children unchanged.
    /// </summary>
    private int m_nState;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetStar(int nStar)
    {
        m_Textstar = this.transform.Find("text_star").GetComponent<TypogenicText>();
        m_Textstar.Text = "" + nStar;
    }

    /// <summary>
    /// Only an open chest goes back to closed; closed and claimed chests stay as they are.
    /// </summary>
    public void CloseChest()
    {
        if (m_nState == 1)
            this.SetState(0);
    }

    public void SetState(int nState)
    {
        goTreasureClose = this.transform.Find("box_close").gameObject;
        goTreasureOpen = this.transform.Find("box_open").gameObject;
        goTreasureGot = this.transform.Find("box_empty").gameObject;
        m_nState = nState;
        if (nState == 0)
        {
            goTreasureClose.SetActive(true);
            goTreasureOpen.SetActive(false);
            goTreasureGot.SetActive(false);
        }
        else if (nState == 1)
        {
            goTreasureClose.SetActive(false);
            goTreasureOpen.SetActive(true);
            goTreasureGot.SetActive(false);
            // Plays the open sound on every switch to state 1, including repeated calls.
            SceneManage.PlaySound("chestOpenEffect",true);
        }
        else if (nState == 2)
        {
            goTreasureClose.SetActive(false);
            goTreasureOpen.SetActive(false);
            goTreasureGot.SetActive(true);

        }
    }

}
