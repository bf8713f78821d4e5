/*
 * Marks the main scene as initialised and drives the story scripts every frame.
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
