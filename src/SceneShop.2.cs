/*
 * Marks the main scene as initialised on start, then advances the story runtime every frame.
 */
using UnityEngine;

public class SceneShop : MonoBehaviour
{
	private void Start()
	{
		Debug.Log((object)"SceneShop Start");
		SceneManage.m_bMainSceneInit = true;
	}

	private void Update()
	{
		StoryRuntime.Get().Update();
	}
}
