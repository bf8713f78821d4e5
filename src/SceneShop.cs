/*
 * Flags main-scene init on start, then ticks the story runtime every frame.
 */
using UnityEngine;

public class SceneShop : MonoBehaviour 
{
	private void Start()
	{
		Debug.Log("SceneShop Start");
		SceneManage.m_bMainSceneInit = true;
	}
	
	private void Update()
	{
		StoryRuntime.Get().Update();
	}
}
