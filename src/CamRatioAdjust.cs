/*
 * Sets the attached camera's orthographic size and field of view once, at Awake, to suit the
 * screen's aspect ratio. It picks one of three sizes set in the inspector, and it widens the field
 * of view only for the 4:3 and 3:2 cases.
 */
using UnityEngine;

public class CamRatioAdjust : MonoBehaviour {
	public float m_fSizeForRatio16_9 = 3.2f;
	public float m_fSizeForRatio4_3 = 3.6f;
	public float m_fSizeForRatio3_2 = 3.2f;

	// Use this for initialization
	void Awake () {
		float fDefaultRatio = 1280/720.0f;
		float fCurRatio = (float)GetComponent<Camera>().pixelWidth / Screen.height;

		// This is the widening factor relative to 1280x720. On a 4:3 screen it is 1.778/1.333,
		// about 1.33.
		float fZoomOutRatio = fDefaultRatio/fCurRatio;
		float fFov = GetComponent<Camera>().fov;

		if( GameUtil.IsRatio16_9() == true )
		{
			GetComponent<Camera>().orthographicSize = m_fSizeForRatio16_9;
		}
		else if( GameUtil.IsRatio4_3() == true )
		{
			fFov *= fZoomOutRatio;
			GetComponent<Camera>().orthographicSize = m_fSizeForRatio4_3;
		}
		else if( GameUtil.IsRatio3_2() == true )
		{
			fFov *= fZoomOutRatio;
			GetComponent<Camera>().orthographicSize = m_fSizeForRatio3_2;
		}

		GetComponent<Camera>().fov = fFov;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
