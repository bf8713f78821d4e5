using UnityEngine;

/// <summary>
/// Bar that animates a displayed value (m_fValueUse) toward a target value (m_fValue), clamped to
/// 0..1 of m_fMaxValue for the scale.
/// </summary>
public class Guage : MonoBehaviour
{

	internal float m_fMaxValue = 100, m_fValue;

	private Transform m_tHpBar;
	private Transform m_tHpDamBar;
	private float m_fValueUse = 0;
    public bool DoubleLayer = false;
    public Color barColor = Color.white;
    public float fAdditionScaleX = 1;
    public float fAdditionScaleY = 1;

	internal bool m_bRun = true;
	internal float m_fConstSpeed = 1;
	private TypogenicText m_textCon;
	private void Start()
	{
		InitControll();
		UpdateScaleBar();
	}

	private void InitControll()
	{
		if (m_tHpBar == null) m_tHpBar = transform.Find("expBar");
		{
			Transform t = transform.Find("text_con");
			if (t != null) m_textCon = t.GetComponent<TypogenicText>();
		}

        // Fallback layout: when there is no "expBar" child, the bar is "bar" plus an optional
        // damage layer "bardmg", and only this layout gets barColor.
        if (m_tHpBar == null)
        {
            m_tHpBar = transform.Find("bar");
            m_tHpDamBar = transform.Find("bardmg");
            m_tHpBar.GetComponent<SpriteRenderer>().color = barColor;
        }
	}

	/// <summary>
	/// Sets the value. Mode0=no effect, Mode1=Full when value, Mode2 = reset 0 to Value;
	/// </summary>
	/// <param name="fValue">F value.</param>
	/// <param name="fMax">F max.</param>
	/// <param name="nMode">N mode.</param>
	public void SetValue(float fValue, float fMax, int nMode = 0)
	{

		m_fValue = fValue;
		m_fMaxValue = fMax;


		// Mode 0 keeps the displayed value so the bar animates from where it is; mode 1 jumps
		// straight to the new value; mode 2 restarts from zero.
		if (nMode == 1)
		{
			m_fValueUse = m_fValue;
		}
		else if (nMode == 2)
		{
			m_fValueUse = 0;
		}
		// Speed equals the remaining distance, so with the limit time of 1 passed in Update every
		// change takes about the same time; e.g. 40 to 100 gives a speed of 60.
		m_fConstSpeed = Mathf.Abs(m_fValue - m_fValueUse);



	}


	/// <summary>
	/// Updates the scale bar.
	/// 1.sets the scale bars based on the current value and the maximum value
    /// 2.sets the text for how much HP remaining out of total HP
	/// </summary>
	private void UpdateScaleBar()
	{
        float fScale;

		// prevent devide zero
		if (m_fMaxValue == 0)
		{
			fScale = 0;
		}
		else
		{
			// Example: displayed 45 of max 180 gives a scale of 0.25.
			fScale = m_fValueUse / m_fMaxValue;
		}

		if (fScale > 1) fScale = 1;
		if (fScale < 0) fScale = 0;

		Vector3 vValue = m_tHpBar.localScale;
		vValue.x = fScale;

		// In double-layer mode the front bar jumps to the target value and the damage bar under it
		// shows the animated value, so the gap between them is what animates.
		if (DoubleLayer)
        {
            //first bar, currentHP/MaxHP
            Vector3 vValue1 = m_tHpBar.localScale;
			// Uses <= rather than == so a negative max also yields an empty bar.
			if (m_fMaxValue <= 0)
			{
				vValue1.x = 0;
			}
			else
			{
				vValue1.x = m_fValue / m_fMaxValue;
			}
			if (vValue1.x > 1) vValue1.x = 1;
			if (vValue1.x < 0) vValue1.x = 0;
			m_tHpBar.localScale = vValue1;

            //second bar, newHP/MaxHP(difference between the first and the second bar requires transition)
			m_tHpDamBar.localScale = vValue;

        }
		else
		{
			m_tHpBar.localScale = vValue;
		}

        //e.g. 34/180
		if (m_textCon != null) m_textCon.Text = string.Empty + (int)m_fValueUse + " / " + (int) m_fMaxValue;
	}


    /// <summary>
    /// Determines whether the displayed value has reached the maximum value.
    /// </summary>
    /// <returns><c>true</c> if the bar is full; otherwise, <c>false</c>.</returns>
	public bool IsFullFill()
	{
		// Compares the animated value, not the target, so it only turns true once the animation
		// has reached the maximum.
		if (m_fValueUse >= m_fMaxValue)
		{
			return true;
		}
		else return false;
	}

	// Update is called once per frame
	void Update()
	{
		// Clearing m_bRun freezes both the animation and the redraw.
		if (m_bRun)
		{
			GameUtil.MoveToLimitTime(ref m_fValueUse, m_fValue, m_fConstSpeed, 1);

			UpdateScaleBar();
		}
	}

	public bool IsValueStopUpdate()
	{
		Debug.Log("m_fValueUse = " + m_fValueUse + " m_fValue = " + m_fValue);
		// Exact float equality; this relies on MoveToLimitTime landing exactly on the target.
		return m_fValueUse == m_fValue;
	}

	/// <summary>
	/// Skips the animation; InitControll runs first so this works even when called before Start.
	/// </summary>
	public void ShowImidiate()
	{
		m_fValueUse = m_fValue;
		InitControll();
		UpdateScaleBar();

	}
}
