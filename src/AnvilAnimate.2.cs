using UnityEngine;

public partial class AnvilAnimate : MonoBehaviour {

	// Use this for initialization
	void Start () {
		m_anim = transform.Find ("anvil").GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Close is done just before the clip's end at 98 percent, checking layer 0 only.
		if (m_anim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.98f) {

			
			if (m_acObClose != null)
				m_acObClose ();
			Destroy(gameObject);
		}
	}
}
