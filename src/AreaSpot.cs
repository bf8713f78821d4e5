/*
 * Shows a stage's star count at the map difficulty by playing the areaStar_N animation;
 * UpdateStage fetches the animator itself because it may be called before Start.
 */
using UnityEngine;

public class AreaSpot : MonoBehaviour {
	Animator	mAnim;
	internal GameStage	gStage;
	int			m_nMapDiff;

	void Awake () {
		
	}
	
	void Start () {
		mAnim = transform.Find("star").GetComponent<Animator>();
		if( gStage != null ) {
			int nStar = gStage.GetStarEachDiff(m_nMapDiff);
			mAnim.Play ("areaStar_"+nStar,-1,0);
		}
	}
	
	internal void UpdateStage( GameStage gStageUse, int nMapDiff ) {
		mAnim = transform.Find("star").GetComponent<Animator>();
		gStage = gStageUse;
		m_nMapDiff = nMapDiff;
		
		int nStar = gStage.GetStarEachDiff(m_nMapDiff);
		mAnim.Play ("areaStar_"+nStar,-1,0);
	}

	void	Update () {
	}
}
