/*
 * Draws a value bar that animates a displayed value, m_fValueUse, toward a target, m_fValue.
 * SetValue sets the target and speed. While m_bRun is set, Update steps the displayed value and
 * redraws. UpdateScaleBar sets the bar's x scale to a ratio clamped to 0..1 and writes "value /
 * max" when a text child exists. In double-layer mode, the main bar shows the target and the
 * "bardmg" bar shows the animated value.
 */
using UnityEngine;

public partial class Guage : MonoBehaviour 
{
	#region Control
	void Start()
	{
		InitControll ();
		UpdateScaleBar ();
	}

	void InitControll()
	{
		// The code prefers an "expBar" child and falls back to "bar" and "bardmg" tinted with
		// barColor.
		if (m_tHpBar == null)
		{
			m_tHpBar = base.transform.Find("expBar");
		}

		Transform tCon = base.transform.Find("text_con");
		if (tCon != null)
		{
			m_textCon = tCon.GetComponent<TypogenicText>();
		}

		if (m_tHpBar == null)
		{
			m_tHpBar = base.transform.Find("bar");
			m_tHpDamBar = base.transform.Find("bardmg");
			m_tHpBar.GetComponent<SpriteRenderer>().color = barColor;
		}
	}

	public void SetValue(float fValue, float fMax, int nMode = 0)
	{
		m_fValue = fValue;
		m_fMaxValue = fMax;

		// Mode 1 jumps straight to the target, mode 2 restarts from 0, and any other mode animates
		// from the current displayed value.
		if (nMode == 1)
		{
			m_fValueUse = m_fValue;
		}
		else if (nMode == 2)
		{
			m_fValueUse = 0;
		}
		// Example: moving from 80 to 30 gives speed 50, the full distance, which Update passes to
		// MoveToLimitTime with 1f.
		m_fConstSpeed = Mathf.Abs (m_fValue - m_fValueUse);
	}

	void UpdateScaleBar()
	{
		float fScaleBar;
		// Example: 150 of 100 gives 1.5, which is clamped to 1; a max of 0 gives 0.
		if (m_fMaxValue == 0)
		{
			fScaleBar = 0;
		}
		else
		{
			fScaleBar = m_fValueUse / m_fMaxValue;
		}

		if (fScaleBar > 1f)
		{
			fScaleBar = 1f;
		}

		if (fScaleBar < 0f)
		{
			fScaleBar = 0f;
		}

		Vector3 v3Scale = m_tHpBar.localScale;
		v3Scale.x = fScaleBar;

		// Double layer
		if (DoubleLayer)
		{
			Vector3 v3ScaleUnder = m_tHpBar.localScale;
			if (m_fMaxValue <= 0)
			{
				v3ScaleUnder.x = 0;
			}
			else
			{
				v3ScaleUnder.x = m_fValue / m_fMaxValue;
			}

			if (v3ScaleUnder.x > 1f)
			{
				v3ScaleUnder.x = 1f;
			}
			
			if (v3ScaleUnder.x < 0f)
			{
				v3ScaleUnder.x = 0f;
			}

			m_tHpBar.localScale = v3ScaleUnder;
			m_tHpDamBar.localScale = v3Scale;
		}
		else
		{
			m_tHpBar.localScale = v3Scale;
		}

		if (m_textCon != null)
		{
			m_textCon.Text = string.Empty + (int)m_fValueUse + " / " + (int)m_fMaxValue;
		}
	}

	public bool IsFullFill()
	{
		// This is also true when both values are 0.
		if (m_fValueUse >= m_fMaxValue)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	void Update()
	{
		if (m_bRun)
		{
			GameUtil.MoveToLimitTime (ref m_fValueUse, m_fValue, m_fConstSpeed, 1f);
			UpdateScaleBar ();
		}
	}

	public bool IsValueStopUpdate()
	{
		Debug.Log ("m_fValueUse = " + m_fValueUse + " m_fValue = " + m_fValue);
		// This uses exact float equality.
		return (m_fValueUse == m_fValue);
	}

	public void ShowImidiate()
	{
		m_fValueUse = m_fValue;
		InitControll ();
		UpdateScaleBar ();
	}
	#endregion
}
