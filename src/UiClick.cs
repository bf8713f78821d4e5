/*
 * Forwards a UI pointer click on this object to m_acClick and passes the clicked GameObject; with
 * no callback set, the click is ignored.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine;

public class UiClick : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	public UiClick()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (this.m_acClick != null)
		{
			this.m_acClick(base.gameObject);
		}
	}

	public Action<GameObject> m_acClick;
}
