using UnityEngine;

public class SceneCharacterM : SceneManage
{
	public SceneCharacterM()
	{
	}

	public override void Start()
	{
		base.Start();
		// Defaults are 3.2 and 44; on a 4:3 screen both widen to 3.8 and 50 so the view still
		// fits.
		float num = 3.2f;
		float num2 = 44f;
		if (GameUtil.IsRatio4_3())
		{
			num = 3.8f;
			num2 = 50f;
		}
		// Every camera tagged ui_cam is resized; tagged objects without a Camera are skipped.
		GameObject[] array = GameObject.FindGameObjectsWithTag("ui_cam");
		foreach (GameObject gameObject in array)
		{
			Camera component = gameObject.GetComponent<Camera>();
			if (component != null)
			{
				component.orthographicSize = num;
			}
		}
		GameObject[] array2 = GameObject.FindGameObjectsWithTag("3d_cam");
		foreach (GameObject gameObject2 in array2)
		{
			Camera component2 = gameObject2.GetComponent<Camera>();
			if (component2 != null)
			{
				component2.fieldOfView = num2;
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
