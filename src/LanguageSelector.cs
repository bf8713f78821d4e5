/*
 * Lets the player pick Thai or English with two check boxes and sends the choice to the server
 * when the panel closes. A click changes the language and stores it in PlayerPrefs, and OnEnable
 * syncs the boxes to the current language. The back button triggers an avatar update whose reply
 * hides the panel on success.
 */
using UnityEngine;

public class LanguageSelector : MonoBehaviour {
    private GameCheckBox m_chkThai;
    private GameCheckBox m_chkEng;
    private HudInput m_btClose;

    // Use this for initialization
    void Start () {
        m_chkThai = transform.Find("check_box_thai").GetComponent<GameCheckBox>();
        m_chkEng = transform.Find("check_box_eng").GetComponent<GameCheckBox>();
        m_btClose = transform.Find("lang_back").GetComponent<HudInput>();

        m_chkThai.SetACOnClick(OnClick);
        m_chkEng.SetACOnClick(OnClick);
        m_btClose.SetMouseUpCallback(OnBack);
    }
	
	// Update is called once per frame
	void Update () {
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    void OnEnable() {
        UpdateCheckBox();
    }

    /// <summary>
    /// Clicking the box of the language already in use does nothing. Otherwise the new language is
    /// saved under the notfirst key.
    /// </summary>
    void OnClick(GameObject g) {
        if (g == m_chkThai.gameObject) {
            if (OptionSetting.GetCurLanguage() != (int)LANG.THA) {
                OptionSetting.SetLanguage((int)LANG.THA);
                PlayerPrefs.SetInt("notfirst", OptionSetting.GetCurLanguage());
                UpdateCheckBox();
            }
        }
        else if (g == m_chkEng.gameObject) {
            if (OptionSetting.GetCurLanguage() != (int)LANG.ENG) {
                OptionSetting.SetLanguage((int)LANG.ENG);
                PlayerPrefs.SetInt("notfirst", OptionSetting.GetCurLanguage());
                UpdateCheckBox();
            }
        }
    }

    /// <summary>
    /// Looks the boxes up again because OnEnable runs before Start. Any language other than these
    /// two leaves both boxes unchanged.
    /// </summary>
    void UpdateCheckBox() {
        m_chkThai = transform.Find("check_box_thai").GetComponent<GameCheckBox>();
        m_chkEng = transform.Find("check_box_eng").GetComponent<GameCheckBox>();
        
        if (OptionSetting.GetCurLanguage() == (int)LANG.ENG) {
            m_chkThai.SELECTED = false;
            m_chkEng.SELECTED = true;
        }
        else if (OptionSetting.GetCurLanguage() == (int)LANG.THA) {
            m_chkThai.SELECTED = true;
            m_chkEng.SELECTED = false;
        }
    }

    /// <summary>
    /// Ignored while another service call is loading.
    /// </summary>
    void OnBack(GameObject go) {
        if (!CallService.Use(this).IsLoading()) {
            CallService.Use(this).UpdateAvatar(CBUpdateLang, "" + GamePlay.data.Player.AVATARID);
        }
    }
    /// <summary>
    /// Only a status of "1" applies the returned data and hides the panel. Any other status leaves
    /// the panel open with no message, while a failed call shows an error box.
    /// </summary>
    public void CBUpdateLang(bool access, string result) {
        if (access) {
            LitJson.JsonReader reader = new LitJson.JsonReader(result);
            LitJson.JsonData jsonPlayer = LitJson.JsonMapper.ToObject(reader);

            if (jsonPlayer["status"].ToString() == "1") {
                LitJson.JsonData jsonSave = jsonPlayer["data"];
                GamePlay.data.UpdateGameSave(jsonSave, true);
                gameObject.SetActive(false);
            }
        }
        else {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () => { return; }, "UI_7");
        }
    }
}
