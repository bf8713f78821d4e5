/*
 * Screen-space health bar that follows its owner's "hpbar" child. The bar is visible only while
 * the owner's m_nState is 0. Its width eases toward the owner's HpScale.
 */
using UnityEngine;

public partial class HpBar : MonoBehaviour
{		
	void Start ()
	{
	}
	
	void Update ()
	{
		if (gcOwner == null)
		{
			return;
		}
		
		Color col;	
		if (gcOwner.m_nState==0)
		{
			col = GetComponent<GUITexture>().color;
			col.a = 1.0f;
			GetComponent<GUITexture>().color = col;
		}
		else
		{
			col = GetComponent<GUITexture>().color;
			col.a = 0.0f;
			GetComponent<GUITexture>().color = col;
		}
		float f = gcOwner.HpScale();
		// The drawn scale moves toward the real one at 1.0 per second and is clamped so it never
		// overshoots. A drop from 1.0 to 0.4 takes 0.6 seconds.
		if (fHpScale > f)
		{
			fHpScale -= Time.deltaTime;
			if (fHpScale < f)
			{
				fHpScale = f;
			}
		} else if (fHpScale < gcOwner.HpScale())
		{
			fHpScale += Time.deltaTime;
			if (fHpScale > f)
			{
				fHpScale = f;
			}
		}
		
		// The bar is 50 pixels wide at full health and offset by -25 so it stays centred on its
		// anchor.
		GetComponent<GUITexture>().pixelInset = new Rect (-25 , 0, fHpScale * 50, 5);
		Vector3 vScreenPos = gcOwner.transform.Find("hpbar").transform.position;
		SetPositionWorldToScreenSpace(vScreenPos, false);
	}
	
    public void SetPositionWorldToScreenSpace(Vector3 WorldPos, bool InvertY)
    {
        // Convert world position to screen position
		Vector3 ScreenPos = Camera.main.WorldToScreenPoint(WorldPos);

		float X = ScreenPos.x;
		float Y = ScreenPos.y;

		// If selected then invert the y co-ord
		if (InvertY)
		{
			Y = Screen.height - ScreenPos.y;
		}

		// Convert to GUI space
		X = X / Screen.width;
		// Dividing by screen size gives the 0 to 1 position GUITexture uses. X = 960 on a
		// 1920-wide screen gives 0.5.
		Y = Y / Screen.height;

		// Update our position
		transform.position = new Vector3(X, Y, transform.position.z);
    }	
}
