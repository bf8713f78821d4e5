/*
 * Sets the CanvasScaler's width-or-height match on Awake by mapping the screen aspect linearly
 * from m_fMinAspect to m_fMaxAspect, clamped to 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class ULCanvasMatch : MonoBehaviour
{

	void Awake ()
	{
		CheckCanvasMatchWidthOrHeight();
	}

	void CheckCanvasMatchWidthOrHeight()
	{

		float a = float.Parse(GameUtil.GetAspect());
		float match = 0.0f;

		match = (a - m_fMinAspect) /(m_fMaxAspect - m_fMinAspect );

		if(match > 1.0f)
		{
			match = 1.0f;
		}
		else if(match < 0.0f)
		{
			match = 0.0f;
		}

		transform.GetComponent<CanvasScaler>().matchWidthOrHeight = match;
	}
}
