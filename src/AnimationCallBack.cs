/*
 * Exposes EndAnimation, which sets m_bEnd and invokes m_cbEndAnimate if set, and PlayMusic and
 * PlaySound, which pass their names to SceneManage.
 */
using System;
using UnityEngine;

public class AnimationCallBack : MonoBehaviour {
	
    public Action m_cbEndAnimate;
    /// <summary>
    /// Reset in both Awake and Start; set only by EndAnimation.
    /// </summary>
    public bool m_bEnd ;
    void Awake()
    {
        m_bEnd = false;
    }
	// Use this for initialization
	void Start () {
        m_bEnd = false;
	}

    void Update()
    {
       if(!m_bEnd && Input.GetMouseButtonUp(0))
       { 
          
       }
    }

    public void EndAnimation()
    {
        this.m_bEnd = true;
        if (m_cbEndAnimate != null)
            m_cbEndAnimate();
    }

    public void PlayMusic(string strMusic)
    { 
	    SceneManage.PlayBGMusic(strMusic,true,0);
    }

    public void PlaySound(string strSound)
    {
        SceneManage.PlaySound(strSound,false);
     }
}
