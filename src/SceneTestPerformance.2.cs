/*
 * Spawns up to ten model-only copies of a character on mouse release, placing them alternately
 * right and left of the origin. A two-finger pinch moves the main camera 0.5 units per frame along
 * its view axis.
 */
using UnityEngine;

public partial class SceneTestPerformance : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		if (Input.GetMouseButtonUp(0) && nNum < 10)
		{
			GameObject gameObject = (GameObject)Object.Instantiate(Resources.Load("UndeadHorseMan"));
			gameObject.GetComponent<GameCharacter>().m_bModelOnly = true;
			if (nNum % 2 == 0)
			{
				// For nNum 0 to 4, the copies land at x = 0, -2, 2, -4 and 4.
				gameObject.transform.position = new Vector3((nNum + 1) / 2 * 2, 0f, 0f);
			}
			else
			{
				gameObject.transform.position = new Vector3(-((nNum + 1) / 2) * 2, 0f, 0f);
			}
			nNum++;
		}
		if (Input.touchCount >= 2)
		{
			Touch touch = Input.GetTouch(0);
			Vector2 position = Input.GetTouch(1).position;
			float num = Vector2.Distance(touch.position, position);
			// The first frame of a two-finger touch only records the distance, so the camera does
			// not jump.
			if (!bFirstTouch)
			{
				fDistance = num;
				bFirstTouch = true;
			}
			if (num < fDistance)
			{
				Camera.main.transform.Translate(0f, 0f, 0.5f);
			}
			if (num > fDistance)
			{
				Camera.main.transform.Translate(0f, 0f, -0.5f);
			}
			fDistance = num;
		}
		else
		{
			bFirstTouch = false;
		}
	}
}
