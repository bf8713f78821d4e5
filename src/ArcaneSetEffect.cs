/*
 * Effect object that shows an arcane card through its child ArcaneListItem and, in Done, runs
 * m_onDone before destroying itself.
 */
using UnityEngine;

public class ArcaneSetEffect : MonoBehaviour {
	public System.Action	m_onDone;
	
	void Start () {

	}
	
	void Update () {
	
	}
	public void Done() {
		if( m_onDone != null ) {
			m_onDone();
		}
		Destroy(gameObject);
	}
	
	public void SetArcaneData(ArcaneCardData acData, bool bCanUse, bool bUnlocked ) {
		transform.Find("arcane_card").GetComponent<ArcaneListItem>().SetData(acData, bCanUse, bUnlocked);
	}
}
