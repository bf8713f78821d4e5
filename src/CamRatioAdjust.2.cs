/*
 * On wake, sets the camera's orthographic size from a per-ratio field and widens its field of view
 * for 4:3 and 3:2 screens; any other ratio leaves both unchanged.
 */
using UnityEngine;

public partial class CamRatioAdjust : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        float ratio642 = 16.0f / 9.0f;
        float ratioTarget = (float)(gameObject.GetComponent<Camera>().pixelWidth) / (float)(Screen.height);
        // A 1024x768 full-width camera gives 1.778 / 1.333 ≈ 1.333, so the field of view grows by
        // a third.
        float rateCorrect = ratio642 / ratioTarget;
        float fFov = gameObject.GetComponent<Camera>().fov;

        if (GameUtil.IsRatio16_9())
        {
            gameObject.GetComponent<Camera>().orthographicSize = m_fSizeForRatio16_9;
        }
        else if (GameUtil.IsRatio4_3())
        {
            fFov *= rateCorrect;
            gameObject.GetComponent<Camera>().orthographicSize = m_fSizeForRatio4_3;
        }
        else if (GameUtil.IsRatio3_2())
        {
            fFov *= rateCorrect;
            gameObject.GetComponent<Camera>().orthographicSize = m_fSizeForRatio3_2;

        }

        gameObject.GetComponent<Camera>().fov = fFov;

	}

    void Update()
    {

    }
}
