using UnityEngine;


public partial class VisittFriendControll : MonoBehaviour {

	// Whether this object shows, and its button takes input, while visiting a friend; set on the prefab.
	public bool m_bVisible;
	public bool m_bEnable;
	HudInput hInput;


	// Use this for initialization
	void Start () {

		hInput = this.GetComponent<HudInput>();
		// Visibility and input are overridden only in visit-friend mode.
		if( GamePlay.s_bVisitFriendMode == true)
		{
			this.gameObject.SetActive(m_bVisible);
			if(hInput != null)
			{
				hInput.m_bEnable = m_bEnable;
			}
		}
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// This is reapplied every frame while the object stays active.
		if( GamePlay.s_bVisitFriendMode == true)
		{
			this.gameObject.SetActive(m_bVisible);
			if(hInput != null)
			{
				hInput.m_bEnable = m_bEnable;
			}
		}
	}
	
}
