/*
 * Flag setters for animation points: ending the parent GameCamera's cinematic camera, marking its
 * burst end, or recording local end and trigger state.
 */
using UnityEngine;

public partial class CameraAnimation : MonoBehaviour {

    public void EndAnimation()
    {
        GameCamera gameCam = transform.parent.gameObject.GetComponent<GameCamera>();
        if (gameCam != null)
            gameCam.DisableCinematicCam(false);
    }

    public void EndBurstAnim()
    {
        transform.parent.gameObject.GetComponent<GameCamera>().m_bEndBurst = true;
    }

    public void EndAnimation2()
    {
        m_bEndAnimate = true;
    }

    public void Trigger(string strTrigger)
    {
        m_strTrigger = strTrigger;
    }
}
