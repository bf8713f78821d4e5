/*
 * Walks the characters in the hero database, loading each one's model from an asset bundle in turn
 * and gathering problems into one text log. Start launches the coroutine, and the load callbacks
 * append to that shared log. The log is written to Model_Verify.text after the loop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class VerifyModel : MonoBehaviour
{
    Text m_CurrentText;
    Slider m_Slider;
    GameCharacterData gChar;
    // One line for each model that failed to load, saved to Model_Verify.text at the end.
    string strDBGInfo = string.Empty;

    void Start()
    {
        // If the loader is not ready, no coroutine starts and no report is written.
        if (!ABLoader.IsReady())
			return;
        
        StartCoroutine(Verify());
    }

    // Update is called once per frame
    void Update()
    {
    }

    System.Collections.IEnumerator Verify()
    {
        int nNum = HeroDataBase.NumCharacter();
        m_CurrentText = GameObject.Find("Canvas/Text").GetComponent<Text>();
        m_Slider = GameObject.Find("Canvas/Slider").GetComponent<Slider>();
        m_Slider.minValue = 0;
        m_Slider.maxValue = nNum;
        
		for (int i = 0; i < nNum; i++)
        {
            gChar = HeroDataBase.CharData(i);

            m_CurrentText.text = gChar.Prefab + " : " + gChar.Name;

            // Load the model only
            yield return StartCoroutine(ABLoader.InstFromAssetBundleAsync(gChar.Prefab,
                               gChar.Prefab,
			                   OnGetModelGameObjectDone,
                               0,
                               OnGetModelGameObjectError));
            m_Slider.value = i;
            // Waiting for the end of the frame lets the text and slider redraw before the next
            // load starts.
            yield return new WaitForEndOfFrame();
        }

        GameUtil.SaveToFile(strDBGInfo, "Model_Verify.text", true);

		m_CurrentText.text = " VERIFY DONE ";

    }

    void OnGetModelGameObjectError(string strFileError)
    {
        strDBGInfo += "No Model " + strFileError + "\n";
    }

    // Get an asset, import it then destroy it
    void OnGetModelGameObjectDone(GameObject go, int n)
    {
        // A null object adds nothing to the log here.
        if (go != null)
        {
            GameCharacter gc = go.GetComponent<GameCharacter>();
            gc.m_bModelOnly = true;
            // The model-only flag is set before VerifyFile, which can add to the shared log
            // through the reference.
            gc.VerifyFile(ref strDBGInfo);
            Destroy(go);
        }
    }
}
