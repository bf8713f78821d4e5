/*
 * Toggles a checkbox on mouse release, unless disabled or blocked by story talk, loading or a
 * purchase, then passes its GameObject to an optional callback; the "true_sign" child shows the
 * state at start and the frame after any change.
 */
using System;
using UnityEngine;

public class GameCheckBox : MonoBehaviour
{
	private bool m_bSelected;

	private Action<GameObject> m_acOnClick;

	private bool bUpdate;

	public bool SELECTED
	{
		get
		{
			return m_bSelected;
		}
		set
		{
			// Marks only real changes, so Update refreshes the child once.
			if (m_bSelected != value)
			{
				bUpdate = true;
			}
			m_bSelected = value;
		}
	}

	private bool m_bEnable = true;

	public void SetACOnClick(Action<GameObject> acOnClick)
	{
		m_acOnClick = acOnClick;
	}

	private void Start()
	{
		base.transform.Find("true_sign").gameObject.SetActive(m_bSelected);
	}

	private void Update()
	{
		if (bUpdate)
		{
			bUpdate = false;
			base.transform.Find("true_sign").gameObject.SetActive(m_bSelected);
		}
	}

	private void OnMouseUpAsButton()
	{
		if (!m_bEnable || StoryRuntime.Get().IsTalking() || CallService.Use(this).IsLoading() || Purchase.IsPurchaseWorking())
		{
			return;
		}
		SceneManage.PlayClick();
		// Flipped before the callback, so the callback reads the new state.
		SELECTED = !SELECTED;
		if (m_acOnClick != null)
		{
			m_acOnClick(base.gameObject);
		}
	}
}
