/*
 * Fits every "ui_cam" camera's orthographic size and every "3d_cam" camera's field of view to the
 * screen shape, then runs the story scripts each ready frame.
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
		float fOrthoSize = 3.2f;
		float fFieldOfView = 44f;
		// A 4:3 screen gets the wider 3.8 / 50 values; any other ratio keeps 3.2 / 44.
		if (GameUtil.IsRatio4_3())
		{
			fOrthoSize = 3.8f;
			fFieldOfView = 50f;
		}
		GameObject[] arrCams = GameObject.FindGameObjectsWithTag("ui_cam");
		GameObject[] arrCamList = arrCams;
		foreach (GameObject gameObject in arrCamList)
		{
			Camera cam = gameObject.GetComponent<Camera>();
			if (cam != null)
			{
				cam.orthographicSize = fOrthoSize;
			}
		}
		arrCams = GameObject.FindGameObjectsWithTag("3d_cam");
		arrCamList = arrCams;
		foreach (GameObject gameObject2 in arrCamList)
		{
			Camera cam2 = gameObject2.GetComponent<Camera>();
			if (cam2 != null)
			{
				cam2.fieldOfView = fFieldOfView;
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
