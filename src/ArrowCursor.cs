/*
 * Shows one of four arrow children to mark the element matchup between a player character and a
 * target. SetAdventage asks the player for its advantage value against the target and passes that
 * value to SetArrowColor.
 */
using System;
using UnityEngine;

public class ArrowCursor : MonoBehaviour {

    GameCharacter m_player;
    GameCharacter m_target;

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void SetAdventage(GameCharacter gcPlayer, GameCharacter gcTarget)
    {
        m_player = gcPlayer;
        m_target = gcTarget;

        Int32 nAdventage = m_player.GetElementAdventage(m_target);

        SetArrowColor(nAdventage);
    }

    public void SetArrowColor(int nMode)
    {
        // The value 100 is tested before the sign checks, so it shows arrow_b rather than arrow_g.
        if( nMode == 100 ) {
            transform.Find("arrow").gameObject.SetActive(false);
            transform.Find("arrow_g").gameObject.SetActive(false);
            transform.Find("arrow_y").gameObject.SetActive(false);
            transform.Find("arrow_b").gameObject.SetActive(true);
            return;
        }

        // Otherwise the sign picks the arrow: a positive value shows arrow_g, a negative one shows
        // arrow, and zero shows arrow_y. Exactly one child is active afterwards.
        if( nMode > 0 ) {
            transform.Find("arrow").gameObject.SetActive(false);
            transform.Find("arrow_g").gameObject.SetActive(true);
            transform.Find("arrow_y").gameObject.SetActive(false);
            transform.Find("arrow_b").gameObject.SetActive(false);
        }else if( nMode < 0 ) {
            transform.Find("arrow").gameObject.SetActive(true);
            transform.Find("arrow_g").gameObject.SetActive(false);
            transform.Find("arrow_y").gameObject.SetActive(false);
            transform.Find("arrow_b").gameObject.SetActive(false);
        }else { // yellow
            transform.Find("arrow").gameObject.SetActive(false);
            transform.Find("arrow_g").gameObject.SetActive(false);
            transform.Find("arrow_y").gameObject.SetActive(true);
            transform.Find("arrow_b").gameObject.SetActive(false);
        }
    }
}
