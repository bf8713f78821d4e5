/*
 * Caches a queue plate's child objects and toggles its glow and rival marker. Start hides the
 * glow, the turn text and the target text, and SetShowTurn only stores the turn, offset, speed and
 * tick values.
 */
using UnityEngine;

public partial class queueIcon : MonoBehaviour
{
	void Start()
	{
		m_grow = transform.Find("queueEffect").gameObject;
		m_rival= transform.Find("arena_rival").gameObject;
		m_textTurn = transform.Find("text_turn").GetComponent<TypogenicText>();
		transform.Find("arrow_target/text_target").gameObject.SetActive(false);
		ShowGrow(false);
		m_textTurn.gameObject.SetActive(false);
	}

	void Update()
	{
	}

	public void ShowGrow(bool bShow)
	{
		if (m_grow != null)
		{
			m_grow.SetActive(bShow);
		}
	}

	public void Rival()
	{
		// The marker is looked up again here, so Rival also works when called before Start has
		// cached it.
		m_rival = transform.Find("arena_rival").gameObject;
		if (m_rival != null)
		{
			m_rival.SetActive(true);
		}
	}

	public void SetShowTurn(int nTurn, int nTurnOff , int nSpeed , int turnTick)
	{
		m_nTurn = nTurn;
		m_nTurnOffset = nTurnOff;
		m_nSpeed = nSpeed;
		m_nTick = turnTick;
	}

	public void ShowTarget(int nType)
	{
	}
} // class queueIcon
