/*
 * Shows one arcane card on its child card object and, when Done is called, runs the done callback
 * and then removes itself.
 */
using UnityEngine;

public partial class ArcaneSetEffect : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	public void Done()
	{
		if (null != m_onDone)
			m_onDone();
		
		Destroy(gameObject);
	}
	
	public void SetArcaneData(ArcaneCardData acData, bool bCanUse, bool bUnlocked)
	{
		transform.Find("arcane_card").GetComponent<ArcaneListItem>().SetData(acData, bCanUse, bUnlocked);
	}
}
