/*
 * Shows a value as "+N" in the attached text, or nothing for zero, e.g. 3 shows "+3".
 */
using UnityEngine;

public class TextElvShow : MonoBehaviour
{
	public TextElvShow()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetELV(int nELV)
	{
		base.GetComponent<TypogenicText>().Text = string.Empty;
		if (nELV != 0)
		{
			base.GetComponent<TypogenicText>().Text = "+" + nELV;
		}
	}
}
