/*
 * Visual part of a queue plate. Start finds the glow, rival marker and turn text children, then
 * hides the glow, the turn text and the target text. SetShowTurn only stores the turn, offset,
 * speed and tick values it receives.
 */
using UnityEngine;

public class queueIcon : MonoBehaviour {

	GameObject m_grow;
	GameObject m_rival;
	TypogenicText m_textTurn;

	int m_nTurn = 0;
	int m_nTurnOffset=0;
	int m_nSpeed = 0;
	int m_nTick = 0;


	// Use this for initialization
	void Start () {
		m_grow = transform.Find("queueEffect").gameObject;
		m_rival = transform.Find("arena_rival").gameObject;
		m_textTurn = transform.Find("text_turn").GetComponent<TypogenicText>();
		transform.Find("arrow_target/text_target").gameObject.SetActive(false);
		ShowGrow(false);
		m_textTurn.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {

	}

	public void ShowGrow(bool bShow)
	{
		// Guards against calls made before Start has found the glow child.
		if(m_grow != null)
			m_grow.SetActive(bShow);
	}

	public void Rival()
	{
		// The child is looked up again here because QueueData calls Rival right after
		// instantiating the plate, before Start has run.
		m_rival = transform.Find ("arena_rival").gameObject;
		if(m_rival != null)
			m_rival.SetActive (true);
	}

	public void SetShowTurn(int nTurn, int nTurnOff ,int nSpeed , int turnTick)
	{
		m_nTurn = nTurn;
		m_nTurnOffset = nTurnOff;
		m_nSpeed = nSpeed;
		m_nTick =turnTick;
	}

	public void ShowTarget(int nType)
	{
	}
}
