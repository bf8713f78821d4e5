/*
 * Stress-tests rendering by spawning up to ten model-only copies of one character on mouse
 * releases, alternating right and left along x. A two-finger pinch moves the main camera a fixed
 * step each frame.
 */
using System;
using UnityEngine;

public class SceneTestPerformance : MonoBehaviour
{
	private int nNum;

	private float fDistance;

	private bool bFirstTouch;

	private void Start()
	{
	}

	private void Update()
	{
		if (Input.GetMouseButtonUp(0) && this.nNum < 10)
		{
			GameObject goModel = UnityEngine.Object.Instantiate(Resources.Load("UndeadHorseMan")) as GameObject;
			goModel.GetComponent<GameCharacter>().m_bModelOnly = true;
			if (this.nNum % 2 == 0)
			{
				// Spacing by spawn count: 0 at x 0, 1 at -2, 2 at 2, 3 at -4, 4 at 4.
				goModel.transform.position = new Vector3((float)((this.nNum + 1) / 2 * 2), 0f, 0f);
			}
			else
			{
				goModel.transform.position = new Vector3((float)(-(float)((this.nNum + 1) / 2) * 2), 0f, 0f);
			}
			this.nNum++;
		}
		if (Input.touchCount >= 2)
		{
			Touch touch = Input.GetTouch(0);
			Vector2 ptTouch0 = touch.position;
			Vector2 ptTouch1 = Input.GetTouch(1).position;
			float fPinchDistance = Vector2.Distance(ptTouch0, ptTouch1);
			// The first frame of a pinch only records the baseline, so the camera does not jump.
			if (!this.bFirstTouch)
			{
				this.fDistance = fPinchDistance;
				this.bFirstTouch = true;
			}
			// Fingers closing moves the camera 0.5 along its local z and spreading moves it back,
			// whatever the size of the change.
			if (fPinchDistance < this.fDistance)
			{
				Camera.main.transform.Translate(0f, 0f, 0.5f);
			}
			if (fPinchDistance > this.fDistance)
			{
				Camera.main.transform.Translate(0f, 0f, -0.5f);
			}
			this.fDistance = fPinchDistance;
		}
		else
		{
			this.bFirstTouch = false;
		}
	}
}
