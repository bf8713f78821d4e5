/*
 * Closes on any child button tap. A button other than 'fade', compared case-insensitively, first
 * sends its name to m_acCBSort.
 */
using UnityEngine;
using System;

public partial class SortDialog : MonoBehaviour
{
	void Start ()
	{
		foreach (HudInput btObj in transform.GetComponentsInChildren<HudInput>())
		{
			btObj.SetMouseUpCallback(OnBTCkick);
		}
	}
	
	void Update ()
	{
	}
	
	void OnBTCkick(GameObject go)
	{
		if (go.name.ToLower() != "fade")
		{
			if (m_acCBSort != null)
			{
				m_acCBSort(go.name);
			}
		}
		
		gameObject.SetActive(false);
	}
}
