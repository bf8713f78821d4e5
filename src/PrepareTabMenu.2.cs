/*
 * Maps a held left mouse button to one of four tab buttons. Start caches them in the order
 * appearance, info, skill, equipment and finds the UI camera. ProcessButtonCLick returns the index
 * of the tab under the pointer, or -1.
 */
using UnityEngine;

public partial class PrepareTabMenu : MonoBehaviour 
{
	void Start () 
	{
		m_Btn	= new HudInput[4];
		
		m_Btn[0]	= transform.Find("appearanceTab").GetComponent<HudInput>();
		m_Btn[1]	= transform.Find("infoTab").GetComponent<HudInput>();
		m_Btn[2]	= transform.Find("skillTab").GetComponent<HudInput>();
		m_Btn[3]	= transform.Find("equipmentTab").GetComponent<HudInput>();

		m_uiCam		= GameObject.Find("UI_Camera").GetComponent<Camera>();
	}

	void Update () 
	{
	
	}


	public int ProcessButtonCLick()
	{
		int		nTabId	= -1;
		
		if ( Input.GetMouseButton(0) )
		{
			// A zero-direction raycast returns the collider at the pointer's world position.
			RaycastHit2D touch = Physics2D.Raycast( m_uiCam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero );
			
			if (touch.collider != null)
			{
				for(int i=0; i<4; ++i)
				{
					if( m_Btn[i].gameObject == touch.collider.gameObject )
					{
						nTabId	= i;
						break;
					}
				}
			}
		}

		return nTabId;
	}
}
