using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClearScene : MonoBehaviour
{
	public static string strNextScene = string.Empty;

	public static int nNumClear = 2;

	private void Start()
	{
		GameUtil.CorutineUse().StartCoroutine(this.UnUsed());
	}

	private IEnumerator UnUsed()
	{
		AsyncOperation asO = Resources.UnloadUnusedAssets();
		// The next scene is loaded only after the unload finishes.
		while (!asO.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		ClearScene.nNumClear++;
		asO = null;
		// The counter is reset here, so the next pass starts counting from zero.
		if (ClearScene.nNumClear > 0)
		{
			ClearScene.nNumClear = 0;
			SceneManage.SetNextSceneNameFade(ClearScene.strNextScene, false, true);
		}
		else
		{
			SceneManager.LoadScene("NextScene");
		}
		yield break;
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		// Forces a collection as this step is destroyed.
		GC.Collect();
		GC.WaitForPendingFinalizers();
	}
}
