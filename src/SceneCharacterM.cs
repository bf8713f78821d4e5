/*
 * Sets the field of view of every "3d_cam" camera and the orthographic size of every "ui_cam"
 * camera, then runs the story each frame once loading is ready.
 */
using UnityEngine;

public class SceneCharacterM : SceneManage
{
	public SceneCharacterM()
	{
	}

	public override void Start()
	{
		base.Start();
		float fOrthographicSize = 3.2f;
		float fFieldOfView = 44f;
		// On a 4:3 screen, 3.8 and 50 replace 3.2 and 44, which widens both kinds of camera.
		if (GameUtil.IsRatio4_3())
		{
			fOrthographicSize = 3.8f;
			fFieldOfView = 50f;
		}
		foreach (GameObject goUiCam in GameObject.FindGameObjectsWithTag("ui_cam"))
		{
			Camera camUi = goUiCam.GetComponent<Camera>();
			if (camUi != null)
			{
				camUi.orthographicSize = fOrthographicSize;
			}
		}
		foreach (GameObject go3dCam in GameObject.FindGameObjectsWithTag("3d_cam"))
		{
			Camera cam3d = go3dCam.GetComponent<Camera>();
			if (cam3d != null)
			{
				cam3d.fieldOfView = fFieldOfView;
			}
		}
		StoryRuntime.Get().RunStory();
	}

	protected override void Update()
	{
		base.Update();
		if (!ABLoader.IsReady() || !SceneManage.IsReady())
		{
			return;
		}
		StoryRuntime.Get().Update();
	}
}
