/*
 * Maps a held left mouse button over one of four tab colliders to a tab index, using a 2D raycast
 * at the UI camera's world point.
 */
using UnityEngine;

public class PrepareTabMenu : MonoBehaviour {
	HudInput[] m_Btn;
	Camera m_uiCam;
	// Use this for initialization
	void Start () {
		m_Btn = new HudInput[4];
		m_Btn[0] = transform.Find("appearanceTab").GetComponent<HudInput>();
		m_Btn[1] = transform.Find("infoTab").GetComponent<HudInput>();
		m_Btn[2] = transform.Find("skillTab").GetComponent<HudInput>();
		m_Btn[3] = transform.Find("equipmentTab").GetComponent<HudInput>();
		m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Returns 0 appearance, 1 info, 2 skill, 3 equipment, or -1 when the button is up or no tab is
	/// hit; it reports on every frame the button stays held. Start must have run first.
	/// </summary>
	public int ProcessButtonCLick()
	{
		int m_return = -1;
		if (Input.GetMouseButton(0))
		{
			RaycastHit2D hit = Physics2D.Raycast(m_uiCam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if(hit.collider != null)
			{
				for(int i=0;i<4;i++)
				{
					if(m_Btn[i].gameObject == hit.collider.gameObject)
					{
						m_return = i;
						break;
					}
				}
			}
		}
		return m_return;
	}
}
