using System;
using UnityEngine;

public class AnvilAnimate : MonoBehaviour {
    internal Action m_acObClose;
    Animator m_anim;

    // Use this for initialization
    void Start () {
	    m_anim  = this.transform.Find("anvil").GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
        // Treats 98% as done, since the last frame may be skipped; it assumes the clip does not
        // loop.
        if(m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >=0.98f)
        {
            if(m_acObClose!=null)
             m_acObClose();
            // The close callback runs before Destroy, so it fires once on that frame.
            GameObject.Destroy(this.gameObject);
        }
	}
}
