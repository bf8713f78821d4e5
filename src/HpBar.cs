/*
 * Draws a GUITexture health bar that tracks its owner's on-screen position and slides toward the
 * owner's current HP fraction.
 */
using UnityEngine;

public class HpBar : MonoBehaviour
{
	public GameCharacter gcOwner;
	private float fHpScale;
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		if(gcOwner == null) return;
		// The bar is visible only while the owner's state is 0; otherwise its alpha is zeroed but
		// it keeps updating.
		if(gcOwner.m_nState == 0)
		{
			Color color = GetComponent<GUITexture>().color;
			color.a = 1;
			GetComponent<GUITexture>().color = color;
		}
		else
		{
			Color color = GetComponent<GUITexture>().color;
			color.a = 0;
			GetComponent<GUITexture>().color = color;
		}

		float target = gcOwner.HpScale();
		if(fHpScale > target)
		{
			// Moves 1.0 per second toward the target, so emptying a full bar takes one second; the
			// clamp stops overshoot.
			fHpScale -= Time.deltaTime;
			if(fHpScale < target)
			{
				fHpScale = target;
			}
		}
		else
		if(fHpScale < gcOwner.HpScale())
		{
			fHpScale += Time.deltaTime;
			if(fHpScale > target)
			{
				fHpScale = target;
			}
		}

		// Width is 50 pixels times the fraction, offset by -25 so that a full bar is centred.
		GetComponent<GUITexture>().pixelInset = new Rect(-25, 0, fHpScale * 50, 5);
		Vector3 pos = gcOwner.transform.Find("hpbar").transform.position;
		SetPositionWorldToScreenSpace(pos, false);
	}
	public void SetPositionWorldToScreenSpace(Vector3 WorldPos, bool InvertY)
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint(WorldPos);
		float ScreenX = screenPos.x;
		float ScreenY = screenPos.y;
		
		if(InvertY)
		{
			ScreenY = Screen.height - screenPos.y;
		}
		
		// A GUITexture is positioned in viewport units from 0 to 1, so the pixel coordinates are
		// divided by the screen size.
		ScreenX /= Screen.width;
		ScreenY /= Screen.height;
		
		transform.position = new Vector3(ScreenX, ScreenY, transform.position.z);
	}
}
