/*
 * Public callbacks for an object whose parent carries a GameCamera. Two of them act on that
 * parent, ending its cinematic camera or its burst, and two only record an end flag or a trigger
 * string here.
 */
using UnityEngine;

public class CameraAnimation : MonoBehaviour {
	public bool m_bEndAnimate = false;
	public string m_strTrigger = string.Empty;

	public void EndAnimation()
	{
		GameCamera camScript = transform.parent.gameObject.GetComponent<GameCamera>();
		if( camScript != null )
		{
			camScript.DisableCinematicCam(false);
		}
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
