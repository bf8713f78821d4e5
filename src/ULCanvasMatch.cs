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
		float num = float.Parse(GameUtil.GetAspect());
		float num2 = 0f;
		// Maps the aspect linearly between the bounds, clamped to 0..1: 1.88 with 1.76..2 gives
		// 0.5.
		num2 = (num - this.m_fMinAspect) / (this.m_fMaxAspect - this.m_fMinAspect);
		if (num2 > 1f)
		{
			num2 = 1f;
		}
		else if (num2 < 0f)
		{
			num2 = 0f;
		}
		base.transform.GetComponent<CanvasScaler>().matchWidthOrHeight = num2;
	}

	public float m_fMinAspect = 1.76f;

	public float m_fMaxAspect = 2f;
}
