/*
 * Runs the summon menu: the back button, a promotional banner and the story lock on going back.
 * Start loads the "summon_pro" asset bundle asynchronously. Once the bundle is ready, the
 * placeholder banner is swapped for the prefab named by the player's m_summonPro.
 */
using System;
using UnityEngine;

public partial class SummonUI : MonoBehaviour
{
	void Start ()
    {
        m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();

        m_btBack = transform.Find("BackButton/btn").GetComponent<HudInput>();
        m_btBack.SetMouseUpCallback(OnBack);
     
        m_btStone = transform.Find("Button Stone").gameObject;

        StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("summon_pro", OnPrepareBannerDone));       
	}

    void OnPrepareBannerDone()
    {
        // An empty name keeps the placeholder banner.
        if (GamePlay.data.Player.m_summonPro.Equals(string.Empty))
        {
            return;
        }

        GameObject goProBanner = (GameObject)ABLoader.Load("summon_pro", GamePlay.data.Player.m_summonPro, typeof(GameObject));

        var rtUse = transform.Find("summon_banner").GetComponent<RectTransform>();

        var go = GameObject.Instantiate(goProBanner);
        // The new banner takes the placeholder's parent, position and scale before the placeholder
        // is destroyed.
        go.GetComponent<RectTransform>().parent = transform;
        go.GetComponent<RectTransform>().localPosition = rtUse.localPosition;
        go.GetComponent<RectTransform>().localScale = rtUse.localScale;
        
        Destroy(transform.Find("summon_banner").gameObject);        
    }

    void OnBack(GameObject go)
    {
        StorySystem.SendGameMessage("bt_back");

        // Resets the current stone selection to -1 before leaving the scene.
        SceneSummon.m_nCurrentStone = -1;
        SceneManage.SetNextSceneNameFade("ScenePrepareS", false,false);
       

    }

    void Update()
    {
        // Checked every frame, so the back button follows the story lock as soon as the lock
        // changes.
        if (StoryRuntime.Get().IsLock("bt_back"))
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
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

}
