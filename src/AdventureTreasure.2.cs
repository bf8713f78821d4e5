/*
 * A tappable chest that shows its star requirement and one of three looks: closed, open or
 * emptied.
 */
using UnityEngine;

public partial class AdventureTreasure : HudInput {

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
	
	}

	public void SetStar( int nStar )
	{
		// The text object is looked up on each call, so this works before Start has run.
		m_Textstar = transform.Find ("text_star").GetComponent<TypogenicText>();
		m_Textstar.Text = string.Empty +nStar;
	}

	public void CloseChest()
	{
		// Only an open chest goes back to closed; an emptied chest stays emptied.
		if (m_nState == 1)
			SetState (0);
	}

	public void SetState( int nState )
	{
		goTreasureClose = transform.Find ("box_close").gameObject;
		goTreasureOpen = transform.Find ("box_open").gameObject;
		goTreasureGot = transform.Find ("box_empty").gameObject;
		m_nState = nState;

		if (nState == 0) { // Close
			goTreasureClose.SetActive (true);
			goTreasureOpen.SetActive (false);
			goTreasureGot.SetActive (false);
		} else if (nState == 1) { // Open
			goTreasureClose.SetActive (false);
			goTreasureOpen.SetActive (true);
			goTreasureGot.SetActive (false);
			// The chest sound plays only when the chest enters the open state.
			SceneManage.PlaySound ("chestOpenEffect",true);
		} else if (nState == 2) { // Got It!
			goTreasureClose.SetActive (false);
			goTreasureOpen.SetActive (false);
			goTreasureGot.SetActive (true);
		}
	}
}
