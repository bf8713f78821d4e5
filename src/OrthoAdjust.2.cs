/*
 * Shifts this object horizontally once at start according to the UI camera's aspect ratio:
 * m_nAdjust 1 moves it right, 2 moves it left, and other values leave it in place.
 */
using UnityEngine;

public partial class OrthoAdjust : MonoBehaviour
{
        void Start()
        {
                

				m_vOriginal = transform.position;
				GameObject tmCam = GameObject.Find("UI_Camera");
				if(tmCam == null)
				{
					tmCam = GameObject.FindWithTag("ui_cam");
				}
				if(tmCam == null)
				{
					tmCam = GameObject.FindWithTag("MainCamera");
				}
				cam = tmCam.GetComponent<Camera>();
				float foffx = OrthoAdjust.GetOffsetX(cam);
				
				Vector3 vNewpos = m_vOriginal;
				if(m_nAdjust == 1)
				{
					vNewpos.x += foffx;
				}
				else if(m_nAdjust == 2)
				{
					
					vNewpos.x -= foffx;
					
				}
				
				this.transform.position = vNewpos;
		}
		
		public static float GetOffsetX(Camera cam)
		{
				// An aspect of 1.52 gives (0.255 / 0.255) * 0.8 = 0.8; aspects above 1.775 give a
				// negative offset.
				return ((1.775f - cam.aspect) / (0.255f) * 0.8f);
		}
		
        
        void Update()
        {
              
          
        }

    
}
