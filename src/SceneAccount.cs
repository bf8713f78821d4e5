using UnityEngine;
using System.Text;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// Pre-login settings screen: restores saved toggles and server choice on start, and on any button
/// applies language, story skipping, graphics quality and server before the chosen action.
/// </summary>
public class SceneAccount : MonoBehaviour
{
    public static bool m_bTGDC = false;
    
	// Use this for initialization
	void Start ()
    {
        m_bTGDC = false;

        // Each saved setting is applied only when its key exists, so a first launch keeps the
        // scene's default toggle states and the CallService defaults.
        if (PlayerPrefs.HasKey("SkipStory"))
        {
            GameObject.Find("Canvas/Toggle").GetComponent<Toggle>().isOn = PlayerPrefs.GetInt("SkipStory") == 1;
        }

        if (PlayerPrefs.HasKey("server"))
        {
            CallService.m_strServer = PlayerPrefs.GetString("server");
        }

        if (PlayerPrefs.HasKey("publisher"))
        {
            CallService.m_strPublisher = PlayerPrefs.GetString("publisher");
        }

        // Runs after both server and publisher are restored so the service URLs are built from the
        // saved pair, not the defaults.
        CallService.Use().ChangeURLFromServer();

        GameObject.Find("Text_server").GetComponent<Text>().text = "Server " + CallService.m_strServer;

        int nLang = OptionSetting.GetCurLanguage();
        if (nLang == (int)LANG.ENG)
        {
            GameObject.Find("Canvas/Toggle_Eng").GetComponent<Toggle>().isOn = true;
        }
        if (nLang == (int)LANG.THA)
        {
            GameObject.Find("Canvas/Toggle_Thai").GetComponent<Toggle>().isOn = true;
        }        
    }

    // Update is called once per frame
    void Update()
    {        
	}

    /// <summary>
    /// Every button routes here, so all settings are applied and saved on each click whatever nId
    /// is; nId then selects the server or the move to the title scene.
    /// </summary>
    public void OnClick(int nId)
    {
        if (GameObject.Find("Canvas/Toggle_Eng").GetComponent<Toggle>().isOn)
        {
        }
        // English is set unconditionally and only replaced when the Thai toggle is on, so English
        // is the fallback when neither toggle is on.
        OptionSetting.SetLanguage((int)LANG.ENG);
        if (GameObject.Find("Canvas/Toggle_Thai").GetComponent<Toggle>().isOn)
        {
            OptionSetting.SetLanguage((int)LANG.THA);
        }

        // The InputField user id is read only when the skip toggle exists; without it the id keeps
        // its previous value.
        if (GameObject.Find("Canvas/Toggle")!=null)
        {
            StoryRuntime.s_SkipStory = GameObject.Find("Canvas/Toggle").GetComponent<Toggle>().isOn;
            CallService.s_strUseId = GameObject.Find("Canvas/InputField").GetComponent<InputField>().text;
        }
        else
        {
            StoryRuntime.s_SkipStory = false;
        }

        if (StoryRuntime.s_SkipStory)
        {
            PlayerPrefs.SetInt("SkipStory", 1);
        }
        else
        {
            PlayerPrefs.SetInt("SkipStory", 0);
        }

        if (GameObject.Find("Canvas/Toggle_AllowDebug") != null)
        {
            SceneManage.m_bAllowDebug = GameObject.Find("Canvas/Toggle_AllowDebug").GetComponent<Toggle>().isOn;
        }
        else
        {
            SceneManage.m_bAllowDebug = false;
        }

        int nScreenW = Screen.width;
        int nScreenH = Screen.height;

        float scale = 1.0f;
        // These checks are not exclusive; the last toggle that is on wins. Medium and high both
        // give level 1 at 0.7 scale.
        if (GameObject.Find("Canvas/Toggle_res_low").GetComponent<Toggle>().isOn)
        {
            QualitySettings.SetQualityLevel(0);
            scale = 0.625f;
        }
        if (GameObject.Find("Canvas/Toggle_res_med").GetComponent<Toggle>().isOn)
        {
            QualitySettings.SetQualityLevel(1);
            scale = 0.700f;
        }
        if (GameObject.Find("Canvas/Toggle_res_hi").GetComponent<Toggle>().isOn)
        {
            QualitySettings.SetQualityLevel(1);
            scale = 0.700f;
        }
        if (GameObject.Find("Canvas/Toggle_res_ultra").GetComponent<Toggle>().isOn)
        {
            QualitySettings.SetQualityLevel(2);
            scale = 1f;
        }

        // Scales the current screen size, not a stored base, so each click shrinks it again:
        // 1920x1080 at low becomes 1200x675, and a second low click gives 750x421.
        nScreenW = (int)(nScreenW * scale);
        nScreenH = (int)(nScreenH * scale);
        Screen.SetResolution(nScreenW, nScreenH, true, 60);

        // Stores the already scaled size, which is what later reads of these keys will see.
        PlayerPrefs.SetInt("ScreenW", nScreenW);
        PlayerPrefs.SetInt("ScreenH", nScreenH);

        // Server buttons clear the user id and saved user details so no login from the old server
        // carries over.
        if (nId == 0)
        {
            PlayerPrefs.DeleteKey("server");
            CallService.m_strServer = "thai";
            CallService.m_strPublisher = "brivania";
            CallService.s_strUseId = string.Empty;
            CallService.Use().ChangeURLFromServer();
            PlayerPrefs.DeleteKey("UserDetails");
            GameObject.Find("Text_server").GetComponent<Text>().text = "Server " + CallService.m_strServer;
        }
        else if (nId == 1)
        {
            PlayerPrefs.DeleteKey("server");
            CallService.m_strServer = "thaidev";
            CallService.m_strPublisher = "brivania";
            CallService.s_strUseId = string.Empty;
            CallService.Use().ChangeURLFromServer();
            PlayerPrefs.DeleteKey("UserDetails");
            GameObject.Find("Text_server").GetComponent<Text>().text = "Server " + CallService.m_strServer;
        }
        else if (nId == 3)
        {
            PlayerPrefs.DeleteKey("server");
            CallService.m_strServer = "jap";
            CallService.m_strPublisher = "publisher_jp";
            CallService.s_strUseId = string.Empty;
            CallService.Use().ChangeURLFromServer();
            PlayerPrefs.DeleteKey("UserDetails");
            GameObject.Find("Text_server").GetComponent<Text>().text = "Server " + CallService.m_strServer;
        }
        else if (nId == 2)  //bt_login
        {
            CallService.s_strUseId = string.Empty;
            PlayerPrefs.DeleteKey("UserDetails");
            SceneManage.SetNextSceneNameFade("SceneTitle", false);   
        }
        else if (nId == 4)
        {
            SceneManage.SetNextSceneNameFade("SceneTitle", false);   
        }

        // Runs after any server change, so the stored server and publisher always match the last
        // selection, including for the login buttons.
        SaveServerSetting();
    }

    void SaveServerSetting()
    {
        PlayerPrefs.SetString("server", CallService.m_strServer);
        PlayerPrefs.SetString("publisher", CallService.m_strPublisher);
    }
}
