/*
 * Plays the star animation matching the star count a GameStage reports for one map difficulty, at
 * Start or whenever UpdateStage supplies new stage data.
 */
using UnityEngine;

public partial class AreaSpot : MonoBehaviour {

    void Awake () {
    }
    // Use this for initialization
    void Start () {
		mAnim = transform.Find ("star").GetComponent<Animator> ();
		if (gStage != null)
		{
			int nStarNow = gStage.GetStarEachDiff(m_nMapDiff);
			// Layer -1 lets Unity find the state by name; a count of 3 plays areaStar_3 from time
			// 0.
			mAnim.Play ("areaStar_" + nStarNow, -1, 0);
		}
    }

    internal void UpdateStage(GameStage gStageUse, int nMapDiff)
    {
        mAnim = transform.Find ("star").GetComponent<Animator> ();

        gStage = gStageUse;
        m_nMapDiff = nMapDiff;
        int nStarNow = gStage.GetStarEachDiff(m_nMapDiff);
        mAnim.Play("areaStar_" + nStarNow, -1, 0);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
