/*
 * Runs the summon menu. It wires the back button and disables it while the story system holds the
 * "bt_back" lock. Once the "summon_pro" asset bundle is prepared, it swaps the placeholder banner
 * for one loaded from that bundle.
 */
using System;
using UnityEngine;

public class SummonUI : MonoBehaviour
{
    Camera m_uiCam;

    HudInput m_btBack;

    GameObject m_btStone;

    // Use this for initialization
    void Start()
    {
        m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();

        m_btBack = transform.Find( "BackButton/btn" ).GetComponent<HudInput>();
        m_btBack.SetMouseUpCallback( OnBack );

        m_btStone = transform.Find("Button Stone").gameObject;

        StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("summon_pro", OnPrepareBannerDone));
    }

    void OnPrepareBannerDone()
    {
        // With no banner name set, the placeholder stays.
        if (GamePlay.data.Player.m_summonPro.Equals(string.Empty))
            return;
        
        GameObject prefab = ABLoader.Load("summon_pro", GamePlay.data.Player.m_summonPro, typeof(GameObject)) as GameObject;

        // prepare banner scene.
        RectTransform rectTf = transform.Find("summon_banner").GetComponent<RectTransform>();
        GameObject instance = GameObject.Instantiate(prefab);

        // The new banner takes the placeholder's position and scale before the placeholder is
        // destroyed.
        instance.GetComponent<RectTransform>().parent = transform;
        instance.GetComponent<RectTransform>().localPosition = rectTf.localPosition;
        instance.GetComponent<RectTransform>().localScale = rectTf.localScale;

        GameObject.Destroy(transform.Find("summon_banner").gameObject);
    }

    void OnBack( GameObject go )
    {
        StorySystem.SendGameMessage("bt_back");
        // Clears the remembered stone before leaving for ScenePrepareS.
        SceneSummon.m_nCurrentStone = -1;

        SceneManage.SetNextSceneNameFade( "ScenePrepareS", false, false );
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame so that the button follows lock changes.
        if ( StoryRuntime.Get().IsLock("bt_back") )
        {
            m_btBack.m_bEnable = false;
        }
        else
        {
            m_btBack.m_bEnable = true;
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
