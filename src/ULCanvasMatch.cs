/*
 * At Awake, sets the CanvasScaler width-or-height match from the screen aspect, mapping aspects
 * between m_fMinAspect and m_fMaxAspect linearly onto 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ULCanvasMatch : MonoBehaviour
{
	public ULCanvasMatch()
	{
	}

	private void Awake()
	{
		this.CheckCanvasMatchWidthOrHeight();
	}

	private void CheckCanvasMatchWidthOrHeight()
	{
		float fAspect = float.Parse(GameUtil.GetAspect());
		float fMatch = 0f;
		// E.g. aspect 1.88 with the defaults gives (1.88 - 1.76) / 0.24 = 0.5; below 1.76 clamps
		// to 0 and above 2 to 1.
		fMatch = (fAspect - this.m_fMinAspect) / (this.m_fMaxAspect - this.m_fMinAspect);
		if (fMatch > 1f)
		{
			fMatch = 1f;
		}
		else if (fMatch < 0f)
		{
			fMatch = 0f;
		}
		base.transform.GetComponent<CanvasScaler>().matchWidthOrHeight = fMatch;
	}

	public float m_fMinAspect = 1.76f;

	public float m_fMaxAspect = 2f;
}
