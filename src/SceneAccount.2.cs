/*
 * Runs the startup account screen. Start restores the saved skip-story choice, server and
 * publisher from PlayerPrefs, rebuilds the service URLs and sets the language toggle. OnClick,
 * whatever the button id, first applies the language, skip-story, user id, debug and resolution
 * toggles. By id it then switches server, clears the saved user or moves to the title scene.
 * Finally it writes server and publisher back to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class SceneAccount : MonoBehaviour
{
    void Start()
    {
        m_bTGDC = false;

        // Each setting is applied only if its key exists; otherwise the scene's toggle and
        // CallService's current values stay as they are.
        if (PlayerPrefs.HasKey("SkipStory"))
            GameObject.Find("Canvas/Toggle").GetComponent<Toggle>().isOn = PlayerPrefs.GetInt("SkipStory") == 1 ? true : false;
        if(PlayerPrefs.HasKey("server"))
            CallService.m_strServer = PlayerPrefs.GetString("server");
        if(PlayerPrefs.HasKey("publisher"))
            CallService.m_strPublisher = PlayerPrefs.GetString("publisher");

        // Called after server and publisher are restored, so the URLs follow the saved server.
        CallService.Use(null).ChangeURLFromServer();
        GameObject.Find("Text_server").GetComponent<Text>().text = "Server " +CallService.m_strServer;

         
        int nLang = OptionSetting.GetCurLanguage();
        
        // Language values other than 0 and 1 leave both toggles unchanged.
        if(nLang == 0)
            GameObject.Find("Canvas/Toggle_Eng").GetComponent<Toggle>().isOn = true;
        if(nLang == 1)
            GameObject.Find("Canvas/Toggle_Thai").GetComponent<Toggle>().isOn = true;         
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnClick(int nId)
    {
        // English (0) unless the Thai toggle is on.
        OptionSetting.SetLanguage(0);
        if(GameObject.Find("Canvas/Toggle_Thai").GetComponent<Toggle>().isOn)
            OptionSetting.SetLanguage(1);

        // The user id is read only when the skip-story toggle exists; otherwise it keeps its
        // previous value.
        if (GameObject.Find("Canvas/Toggle") != null)
        {
            StoryRuntime.s_SkipStory = GameObject.Find("Canvas/Toggle").GetComponent<Toggle>().isOn;
            CallService.s_strUseId = GameObject.Find("Canvas/InputField").GetComponent<InputField>().text;
        }
        else
            StoryRuntime.s_SkipStory = false ;

        if(StoryRuntime.s_SkipStory)
            PlayerPrefs.SetInt("SkipStory", 1);
        else
            PlayerPrefs.SetInt("SkipStory", 0);

        if (GameObject.Find("Canvas/Toggle_AllowDebug") != null)
            SceneManage.m_bAllowDebug = GameObject.Find("Canvas/Toggle_AllowDebug").GetComponent<Toggle>().isOn;
        else
            SceneManage.m_bAllowDebug = false;


        int nWidth = Screen.width;
        int nHeight = Screen.height;
        float fResolution = 1.0f;
        // Checked in order, so if several toggles are on the last one wins. Medium and high give
        // the same quality and scale.
        if (GameObject.Find("Canvas/Toggle_res_low").GetComponent<Toggle>().isOn)
        {
            QualitySettings.SetQualityLevel(0);
            fResolution = 0.625f;
        }
        if (GameObject.Find("Canvas/Toggle_res_med").GetComponent<Toggle>().isOn)
        {
            QualitySettings.SetQualityLevel(1);
            fResolution = 0.7f;
        }
        if (GameObject.Find("Canvas/Toggle_res_hi").GetComponent<Toggle>().isOn)
        {
            QualitySettings.SetQualityLevel(1);
            fResolution = 0.7f;
        }
        if (GameObject.Find("Canvas/Toggle_res_ultra").GetComponent<Toggle>().isOn)
        {
            QualitySettings.SetQualityLevel(2);
            fResolution = 1.0f;
        }
        // Scales the current screen size: at 1920x1080, the low setting gives 1200x675. The result
        // is applied full screen at 60 Hz and saved as ScreenW and ScreenH.
        nWidth = (int)(nWidth * fResolution);
        nHeight = (int)(nHeight * fResolution);
        Screen.SetResolution(nWidth, nHeight, true, 60);
        PlayerPrefs.SetInt("ScreenW", nWidth);
        PlayerPrefs.SetInt("ScreenH", nHeight);


        // Ids 0, 1 and 3 each pick a server and publisher, clear the user id and saved
        // UserDetails, rebuild the URLs and update the label.
        if (nId == 0)
        {
            // The deleted key is written again by SaveServerSetting at the end of OnClick.
            PlayerPrefs.DeleteKey("server");
            CallService.m_strServer = "thai";
            CallService.m_strPublisher = "brivania";

            CallService.s_strUseId = string.Empty;
            CallService.Use(null).ChangeURLFromServer();

            PlayerPrefs.DeleteKey("UserDetails");

            GameObject.Find("Text_server").GetComponent<Text>().text = "Server " +CallService.m_strServer;                        
        }
        if (nId == 1)
        {
            PlayerPrefs.DeleteKey("server");
            CallService.m_strServer = "thaidev";
            CallService.m_strPublisher = "brivania";

            CallService.s_strUseId = string.Empty;
            CallService.Use(null).ChangeURLFromServer();

            PlayerPrefs.DeleteKey("UserDetails");

            GameObject.Find("Text_server").GetComponent<Text>().text = "Server " +CallService.m_strServer;
        }

        if (nId == 3)
        {
            PlayerPrefs.DeleteKey("server");
            CallService.m_strServer = "jap";
            CallService.m_strPublisher = "game moon";

            CallService.s_strUseId = string.Empty;
            CallService.Use(null).ChangeURLFromServer();

            PlayerPrefs.DeleteKey("UserDetails");

            GameObject.Find("Text_server").GetComponent<Text>().text = "Server " +CallService.m_strServer;
        }
        else if(nId == 2)
        {
            // Id 2 clears the user before going to SceneTitle; id 4 goes to SceneTitle keeping it.
            CallService.s_strUseId = string.Empty;
            PlayerPrefs.DeleteKey("UserDetails");

            SceneManage.SetNextSceneNameFade("SceneTitle", false, false);
        }
        else if (nId == 4)
        {
            SceneManage.SetNextSceneNameFade("SceneTitle", false, false);
        }

        // Runs for every id, so the current server and publisher are saved even when no server
        // button was pressed.
        SaveServerSetting();
    }

    void SaveServerSetting()
    {
        PlayerPrefs.SetString("server", CallService.m_strServer);
        PlayerPrefs.SetString("publisher", CallService.m_strPublisher);
    }
}
