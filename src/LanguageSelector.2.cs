/*
 * Shows a two-option language panel. Language 0 is paired with the English check box and language
 * 1 with the Thai one. A click changes the language only if it differs from the current one,
 * stores it in PlayerPrefs, and refreshes the boxes. Closing the panel sends the player's avatar
 * ID to the server. The panel hides only after a successful reply.
 */
using UnityEngine;

public partial class LanguageSelector : MonoBehaviour
{
    void Start()
	{
        m_chkThai = transform.Find("check_box_thai").GetComponent<GameCheckBox>();
        m_chkEng = transform.Find("check_box_eng").GetComponent<GameCheckBox>();
        m_btClose = transform.Find("lang_back").GetComponent<HudInput>();

        m_chkThai.SetACOnClick(OnClick);
        m_chkEng.SetACOnClick(OnClick);
        m_btClose.SetMouseUpCallback(this.OnBack);
	}

	void Update () {
	} // function : Update()

	public void Show() {
        gameObject.SetActive(true);
	} // function : Show()

    private void OnEnable() 
    {
        // OnEnable can run before Start, which is why UpdateCheckBox looks the boxes up again
        // itself.
        UpdateCheckBox();
    }

    private void OnClick(GameObject g)
    {
        if (g == m_chkThai.gameObject)
	    {
            if (OptionSetting.GetCurLanguage() != 1)
            {
                OptionSetting.SetLanguage(1);
                // The "notfirst" preference stores the current language code.
                PlayerPrefs.SetInt("notfirst", OptionSetting.GetCurLanguage());
                UpdateCheckBox();
            }
	    }
        else if (g == m_chkEng.gameObject)
        {
            if (OptionSetting.GetCurLanguage() != 0)
            {
                OptionSetting.SetLanguage(0);
                PlayerPrefs.SetInt("notfirst", OptionSetting.GetCurLanguage());
                UpdateCheckBox();
            }
        }
    }

    private void UpdateCheckBox()
    {
        m_chkThai = transform.Find("check_box_thai").GetComponent<GameCheckBox>();
        m_chkEng = transform.Find("check_box_eng").GetComponent<GameCheckBox>();
        // Any language code other than 0 or 1 leaves both boxes as they were.
        if (OptionSetting.GetCurLanguage() == 0)
        {
            m_chkThai.SELECTED = false;
            m_chkEng.SELECTED = true;
        }
        else if (OptionSetting.GetCurLanguage() == 1)
        {
            m_chkThai.SELECTED = true;
            m_chkEng.SELECTED = false;
        }
    }


    private void OnBack(GameObject go)
    {
        // Skips the request while a call is already loading, so repeated back presses do not queue
        // duplicate updates.
        if (!CallService.Use(this).IsLoading())
        {
            CallService.Use(this).UpdateAvatar(CBUpdateLang, string.Empty+GamePlay.data.Player.AVATARID);
        }
    }

    public void CBUpdateLang(bool access, string result) {
        
		if(access){
			
			LitJson.JsonReader r = new LitJson.JsonReader(result);
			LitJson.JsonData js = LitJson.JsonMapper.ToObject(r);
			
			// A reply whose status is not "1" does nothing, and the panel stays open.
			if(js["status"].ToString() == "1"){
				
				LitJson.JsonData data = js["data"];
				
				GamePlay.data.UpdateGameSave(data, true);
                gameObject.SetActive(false);
            }
		}else{
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () => { }, "UI_7");
		}
    }
}
