/*
 * Registration dialog that validates a display name, e-mail address, password and confirmation and
 * sends them to the server. With m_bSyncMode unset it creates a new account. With m_bSyncMode set
 * it links a new account to the current user id, without a display name. Start finds the four
 * input fields by path, sets their placeholder texts and wires the close and submit buttons.
 * Submitting locks every field, and each validation message and server reply unlocks them again
 * through EnableInputfield. NativeLogIn opens this dialog and supplies m_acClose and
 * m_acSubmitDone, which run on close and on a status "1" reply.
 */
using System;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x02000B46 RID: 2886
public class NativeRegis : MonoBehaviour
{
	// Token: 0x06004962 RID: 18786 RVA: 0x001F0174 File Offset: 0x001EE574
	private void Start()
	{
		this.m_textregis = base.transform.Find("DialogGuest/header/text_regis").GetComponent<TypogenicText>();
		this.m_btclose = base.transform.Find("DialogGuest/bt_close").GetComponent<HudInput>();
		this.m_btsubmit = base.transform.Find("DialogGuest/bt_submit").GetComponent<HudInput>();
		this.m_inputfielddisplayname = base.transform.Find("DialogGuest/input_FieldDisplayName").GetComponent<GameInputField>();
		this.m_inputfieldemail = base.transform.Find("DialogGuest/input_FieldEmail").GetComponent<GameInputField>();
		this.m_inputfieldpass = base.transform.Find("DialogGuest/input_FieldPass").GetComponent<GameInputField>();
		this.m_inputfieldconfirmpass = base.transform.Find("DialogGuest/input_FieldConfirmPass").GetComponent<GameInputField>();
		this.m_inputfielddisplayname.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_displayname");
		this.m_inputfieldemail.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_email");
		this.m_inputfieldpass.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_password");
		this.m_inputfieldconfirmpass.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_confirm_password");
		this.m_btclose.SetMouseUpCallback(new Action<GameObject>(this.OnBtClose));
		this.m_btsubmit.SetMouseUpCallback(new Action<GameObject>(this.OnBtSubmit));
		// In sync mode the display-name field is hidden, and OnBtSubmit skips its check.
		if (this.m_bSyncMode)
		{
			this.m_inputfielddisplayname.gameObject.SetActive(false);
		}
	}

	// Token: 0x06004963 RID: 18787 RVA: 0x001F02E0 File Offset: 0x001EE6E0
	private void Update()
	{
		// Each frame records the focused field in nIdFocus as 0 to 3; it starts at -1, and when no
		// field has focus the last value stays.
		if (this.m_inputfielddisplayname.isFocused)
		{
			this.nIdFocus = 0;
		}
		if (this.m_inputfieldemail.isFocused)
		{
			this.nIdFocus = 1;
		}
		if (this.m_inputfieldpass.isFocused)
		{
			this.nIdFocus = 2;
		}
		if (this.m_inputfieldconfirmpass.isFocused)
		{
			this.nIdFocus = 3;
		}
	}

	// Token: 0x06004964 RID: 18788 RVA: 0x000371CC File Offset: 0x000355CC
	private void OnBtClose(GameObject go)
	{
		// The optional m_acClose runs before the dialog is destroyed; NativeLogIn uses it to show
		// its hidden login dialog again.
		if (this.m_acClose != null)
		{
			this.m_acClose();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	// Token: 0x06004965 RID: 18789 RVA: 0x00025676 File Offset: 0x00023A76
	public static bool emailIsValid(string email)
	{
		// Same check as NativeLogIn.emailIsValid: the text must contain a match, and removing
		// every match must leave an empty string, so surrounding text is rejected.
		string pattern = "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
		if (!Regex.IsMatch(email, pattern))
		{
			return false;
		}
		return Regex.Replace(email, pattern, string.Empty).Length == 0;
	}

	// Token: 0x06004966 RID: 18790 RVA: 0x001F0358 File Offset: 0x001EE758
	private void OnBtSubmit(GameObject go)
	{
		// All fields are locked first; each message box below unlocks them on dismissal, and the
		// server path unlocks them in CBRegisFunDone.
		this.EnableInputfield(false);
		// Checks stop at the first failure, in this order: display name (normal mode only), empty
		// e-mail, malformed e-mail, empty password, empty confirmation, confirmation different
		// from the password.
		if (this.m_inputfielddisplayname.text == string.Empty && !this.m_bSyncMode)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("regis_displayname_header"), GameUtil.TEXT("regis_displayname_detail"), delegate()
			{
				this.EnableInputfield(true);
			}, "UI_12");
		}
		else if (this.m_inputfieldemail.text == string.Empty)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("regis_email_header"), GameUtil.TEXT("regis_email_detail"), delegate()
			{
				this.EnableInputfield(true);
			}, "UI_12");
		}
		else if (!NativeRegis.emailIsValid(this.m_inputfieldemail.text))
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("regis_email_notcorrect_header"), GameUtil.TEXT("regis_email_notcorrect_detail"), delegate()
			{
				this.EnableInputfield(true);
			}, "UI_12");
		}
		else if (this.m_inputfieldpass.text == string.Empty)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("regis_passsword_header"), GameUtil.TEXT("regis_passsword_detail"), delegate()
			{
				this.EnableInputfield(true);
			}, "UI_12");
		}
		else if (this.m_inputfieldconfirmpass.text == string.Empty)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("regis_confirmpasssword_header"), GameUtil.TEXT("regis_confirmpasssword_detail"), delegate()
			{
				this.EnableInputfield(true);
			}, "UI_12");
		}
		else if (this.m_inputfieldconfirmpass.text.CompareTo(this.m_inputfieldpass.text) != 0)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("regis_passsword_not_confirm_header"), GameUtil.TEXT("regis_passsword_not_confirm_detail"), delegate()
			{
				this.EnableInputfield(true);
			}, "UI_12");
		}
		else if (this.m_bSyncMode)
		{
			// The sync request sends the user_id from UserDetails in place of a display name. Both
			// requests also send the confirmation text, and both route the reply to
			// CBRegisFunDone.
			CallService.Use(this).UserConnectBrivaniaNew(new Action<bool, string>(this.CBRegisFunDone), UserDetails.get().user_id, this.m_inputfieldemail.text, this.m_inputfieldpass.text, this.m_inputfieldconfirmpass.text);
		}
		else
		{
			CallService.Use(this).UserRegisFun(new Action<bool, string>(this.CBRegisFunDone), this.m_inputfielddisplayname.text, this.m_inputfieldemail.text, this.m_inputfieldpass.text, this.m_inputfieldconfirmpass.text);
		}
	}

	// Token: 0x06004967 RID: 18791 RVA: 0x001F04E0 File Offset: 0x001EE8E0
	public void CBRegisFunDone(bool access, string result)
	{
		// Fields are unlocked as soon as the server answers; a status other than "1" leaves the
		// dialog open, shows an error message and reports the failure.
		if (access)
		{
			this.EnableInputfield(true);
			LitJson.JsonData jsonData = JsonMapper.ToObject(new JsonReader(result));
			if (jsonData["status"].ToString() == "1")
			{
				LitJson.JsonData data = jsonData["data"];
				// The reply's data object reaches UpdateGameSave before m_acSubmitDone runs. In
				// NativeLogIn that callback sends analytics and destroys the login dialog.
				GamePlay.data.UpdateGameSave(data, true);
				if (this.m_acSubmitDone != null)
				{
					this.m_acSubmitDone();
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				// m_acSubmitFailed fires right after the box is shown, without waiting for it to
				// be dismissed.
				GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), delegate()
				{
					this.EnableInputfield(true);
				}, "UI_12");
				if (this.m_acSubmitFailed != null)
				{
					this.m_acSubmitFailed();
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), delegate()
			{
				this.EnableInputfield(true);
			}, "UI_12");
		}
	}

	// Token: 0x06004968 RID: 18792 RVA: 0x001F0560 File Offset: 0x001EE960
	private void EnableInputfield(bool bTrue)
	{
		// The display-name field is toggled too, even while it is hidden in sync mode.
		this.m_inputfielddisplayname.interactable = bTrue;
		this.m_inputfieldemail.interactable = bTrue;
		this.m_inputfieldpass.interactable = bTrue;
		this.m_inputfieldconfirmpass.interactable = bTrue;
	}

	// Token: 0x06004969 RID: 18793 RVA: 0x00023B15 File Offset: 0x00021F15
	public void OnEndEdit(InputField field)
	{
	}

	// Token: 0x04005255 RID: 21077
	private TypogenicText m_textregis;

	// Token: 0x04005256 RID: 21078
	private HudInput m_btclose;

	// Token: 0x04005257 RID: 21079
	private HudInput m_btsubmit;

	// Token: 0x04005258 RID: 21080
	private GameInputField m_inputfielddisplayname;

	// Token: 0x04005259 RID: 21081
	private GameInputField m_inputfieldemail;

	// Token: 0x0400525A RID: 21082
	private GameInputField m_inputfieldpass;

	// Token: 0x0400525B RID: 21083
	private GameInputField m_inputfieldconfirmpass;

	// Token: 0x0400525C RID: 21084
	internal Action m_acClose;

	// Token: 0x0400525D RID: 21085
	internal Action m_acSubmitDone;

	// Token: 0x0400525E RID: 21086
	internal Action m_acSubmitFailed;

	// Token: 0x0400525F RID: 21087
	public bool m_bSyncMode;

	// Token: 0x04005260 RID: 21088
	private int nIdFocus = -1;
}
