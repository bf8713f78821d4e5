/*
 * Runs a registration dialog that finds its buttons and four input fields under DialogGuest,
 * checks the form on submit and sends it to CallService. Fields are checked in a fixed order, and
 * the first failure shows one message box. In sync mode the display name is hidden and skipped,
 * and the form links the current user_id through UserConnectBrivaniaNew instead of UserRegisFun.
 * Both calls report back through CBRegisFunDone, which stores the returned save data and closes
 * the dialog on success.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using LitJson;

public partial class NativeRegis : MonoBehaviour {
	// Use this for initialization
	void Start () {
		m_textregis = transform.Find ("DialogGuest/header/text_regis").GetComponent<TypogenicText> ();
		m_btclose = transform.Find ("DialogGuest/bt_close").GetComponent<HudInput> ();
		m_btsubmit = transform.Find ("DialogGuest/bt_submit").GetComponent<HudInput> ();
        m_inputfielddisplayname = transform.Find ("DialogGuest/input_FieldDisplayName").GetComponent<GameInputField> ();
        m_inputfieldemail = transform.Find ("DialogGuest/input_FieldEmail").GetComponent<GameInputField> ();
		m_inputfieldpass = transform.Find ("DialogGuest/input_FieldPass").GetComponent<GameInputField> ();
		m_inputfieldconfirmpass = transform.Find ("DialogGuest/input_FieldConfirmPass").GetComponent<GameInputField> ();
		m_inputfielddisplayname.placeholder.GetComponent<Text> ().text = GameUtil.TEXT ("place_holder_displayname");
		m_inputfieldemail.placeholder.GetComponent<Text> ().text = GameUtil.TEXT ("place_holder_email");
		m_inputfieldpass.placeholder.GetComponent<Text> ().text = GameUtil.TEXT ("place_holder_password");
		m_inputfieldconfirmpass.placeholder.GetComponent<Text> ().text = GameUtil.TEXT ("place_holder_confirm_password");

		m_btclose.SetMouseUpCallback (OnBtClose);
		m_btsubmit.SetMouseUpCallback (OnBtSubmit);
        // m_bSyncMode must already be set when Start runs, because the display-name field is
        // hidden only here.
        if(m_bSyncMode){
            m_inputfielddisplayname.gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update () {
		// Records the focused field as 0 to 3 in form order; the value is kept after focus leaves,
		// so it holds the last field focused.
		if (m_inputfielddisplayname.isFocused == true) {
			nIdFocus = 0;
		}
		if (m_inputfieldemail.isFocused == true) {
			nIdFocus = 1;		
		}
		if (m_inputfieldpass.isFocused == true) {
			nIdFocus = 2;
		}
		if (m_inputfieldconfirmpass.isFocused == true) {
			nIdFocus = 3;		
		}		
	}	

	/// <summary>
	/// The m_acClose callback runs before the dialog's GameObject is destroyed.
	/// </summary>
	void OnBtClose (GameObject go) {
		if (m_acClose != null)
			m_acClose ();
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Regex.IsMatch alone would accept text that only contains an address, so every match is also
	/// removed, and the input is valid only if nothing is left.
	/// </summary>
	public static bool emailIsValid (string email) {
        string pattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
        if (Regex.IsMatch(email, pattern)){
            if (Regex.Replace(email, pattern, string.Empty).Length == 0){
                return true;
            }else{
                return false;
            }
        }else{
            return false;
        }
	}

	void OnBtSubmit (GameObject go) {
		// Every field is locked at once; each failure message and the server callback unlock them
		// again, so a second submit cannot start while one is pending.
		EnableInputfield (false);
        // The display-name check applies only outside sync mode, because that field is hidden in
        // sync mode.
        if (m_inputfielddisplayname.text == string.Empty && m_bSyncMode ==false) {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("regis_displayname_header"), GameUtil.TEXT ("regis_displayname_detail"), () => {EnableInputfield (true);}, "UI_12");
		} else if (m_inputfieldemail.text == string.Empty) {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("regis_email_header"), GameUtil.TEXT ("regis_email_detail"), () => {EnableInputfield (true);}, "UI_12");
        } else if (emailIsValid(m_inputfieldemail.text) == false) {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("regis_email_notcorrect_header"), GameUtil.TEXT ("regis_email_notcorrect_detail"), () => {EnableInputfield (true);}, "UI_12");
        } else if (m_inputfieldpass.text == string.Empty) {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("regis_passsword_header"), GameUtil.TEXT ("regis_passsword_detail"), () => {EnableInputfield (true);}, "UI_12");
		} else if (m_inputfieldconfirmpass.text == string.Empty) {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("regis_confirmpasssword_header"), GameUtil.TEXT ("regis_confirmpasssword_detail"), () => {EnableInputfield (true);}, "UI_12");
		} else if (m_inputfieldconfirmpass.text.CompareTo (m_inputfieldpass.text) != 0) {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("regis_passsword_not_confirm_header"), GameUtil.TEXT ("regis_passsword_not_confirm_detail"), () => {EnableInputfield (true);}, "UI_12");
        } else {
            // to decide mode
            if(m_bSyncMode){
                CallService.Use(this).UserConnectBrivaniaNew(CBRegisFunDone,UserDetails.get().user_id,m_inputfieldemail.text,m_inputfieldpass.text,m_inputfieldconfirmpass.text);
            }else{
			    CallService.Use(this).UserRegisFun(CBRegisFunDone,m_inputfielddisplayname.text,m_inputfieldemail.text,m_inputfieldpass.text,m_inputfieldconfirmpass.text);
            }
		}
	}

	/// <summary>
	/// access false means the server could not be reached, and an error box unlocks the fields when
	/// it closes; on access the fields are unlocked at once.
	/// </summary>
	public void CBRegisFunDone(bool access,string result){
		if(access == true)
		{
			EnableInputfield (true);
			JsonReader reader = new JsonReader(result);
			JsonData jResult = JsonMapper.ToObject(reader);

			// Only status "1" saves the data, fires m_acSubmitDone and destroys the dialog; any
			// other status leaves the dialog open with the fields editable and shows no message.
			if(jResult["status"].ToString()=="1"){
				JsonData jData = jResult["data"];
				GamePlay.data.UpdateGameSave(jData, true);
				if(m_acSubmitDone!=null)
					m_acSubmitDone();
				Destroy(this.gameObject);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"),()=>{EnableInputfield(true);}, "UI_12");
		}
	}

	/// <summary>
	/// Called with false before a request and with true when it ends, covering all four fields even
	/// when the display-name field is hidden.
	/// </summary>
	private void EnableInputfield(bool bTrue){
        m_inputfielddisplayname.interactable = bTrue;
        m_inputfieldemail.interactable = bTrue;
        m_inputfieldpass.interactable = bTrue;
        m_inputfieldconfirmpass.interactable = bTrue;
	}

	public void OnEndEdit(InputField field){
	}
}
