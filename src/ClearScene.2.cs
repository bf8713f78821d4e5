/*
 * Waits frame by frame for unused assets to unload, then goes on to strNextScene; OnDestroy forces
 * a garbage collection with finalizers.
 */
using UnityEngine;
using System.Collections;
using System;

public class ClearScene : MonoBehaviour {
    public static string strNextScene = string.Empty;
    public static int nNumClear = 2;
    // Use this for initialization
    void Start () {
        GameUtil.CorutineUse().StartCoroutine(UnUsed());
    }

    IEnumerator UnUsed()
    {
        AsyncOperation asO =  Resources.UnloadUnusedAssets();
        while (!asO.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        nNumClear++;
        asO = null;

        // Because nNumClear is incremented just before this test, the direct LoadScene branch runs
        // only if nNumClear was -1 or lower beforehand.
        if (nNumClear > 0)
        {
            nNumClear = 0;
            SceneManage.SetNextSceneNameFade(strNextScene, false, true);
        }
        else
            UnityEngine.SceneManagement.SceneManager.LoadScene("NextScene");
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnDestroy()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
}
