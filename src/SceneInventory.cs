/*
 * Marks main-scene setup as done, starts the story, and updates it each frame.
 */
using UnityEngine;

public class SceneInventory : MonoBehaviour
{
	private void Start()
	{
		SceneManage.m_bMainSceneInit = true;
		StoryRuntime.Get().RunStory();
	}

	private void Update()
	{
		StoryRuntime.Get().Update();
	}
}
