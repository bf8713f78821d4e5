/*
 * After one second it calls m_acEndLoad if set, starts StoryRuntime's story, and destroys itself.
 */
using System;
using UnityEngine;

public class AdLoading : MonoBehaviour {
    private float    m_fTime;
    public Action    m_acEndLoad;
	// Use this for initialization
	void Start ()
    {
        Sprite sp  = null;
        m_fTime    = 0.0f;
        int nRnd  = UnityEngine.Random.Range(0, 3);
    }

	// Update is called once per frame
	void Update ()
    {
        m_fTime += Time.deltaTime;
        if(m_fTime>1.0f)
        {
            if(m_acEndLoad!=null)
                m_acEndLoad();
            StoryRuntime.Get().RunStory();
            // Destroying the object stops Update, so the callback and story run only once.
            GameObject.Destroy(this.gameObject);
        }
	}

};
