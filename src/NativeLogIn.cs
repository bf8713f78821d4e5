/*
 * Login dialog that checks an e-mail address and password and sends them to the server, either as
 * a plain login or, when m_bSyncMode is set, as a request linking the current user id to that
 * account. Start looks up the child widgets by path and wires the close, submit and register
 * buttons. Submitting locks both input fields, and each later path unlocks them again: a
 * validation message box, the cancel of the sync confirmation, or a server callback. A status "1"
 * reply is stored through GamePlay.data.UpdateGameSave, then m_acSubmitDone runs and the dialog is
 * destroyed. The register button hides this dialog and hands control to a NativeRegis dialog.
 */
using System;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x02000B3C RID: 2876
public class NativeLogIn : MonoBehaviour
{
	// Token: 0x0600490C RID: 18700 RVA: 0x001EE3EC File Offset: 0x001EC7EC
	private void Start()
	{
		this.m_textlogin = base.transform.Find("DialogGuest/header/text_login").GetComponent<TypogenicText>();
		this.m_inputfieldname = base.transform.Find("DialogGuest/input_FieldName").GetComponent<InputField>();
		this.m_inputfieldpass = base.transform.Find("DialogGuest/input_FieldPass").GetComponent<InputField>();
		this.m_btclose = base.transform.Find("DialogGuest/bt_close").GetComponent<HudInput>();
		this.m_btsubmit = base.transform.Find("DialogGuest/bt_submit").GetComponent<HudInput>();
		this.m_btregister = base.transform.Find("DialogGuest/bt_register").GetComponent<HudInput>();
		this.m_inputfieldname.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_username");
		this.m_inputfieldpass.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_password");
		this.m_btclose.SetMouseUpCallback(new Action<GameObject>(this.OnBtClose));
		this.m_btsubmit.SetMouseUpCallback(new Action<GameObject>(this.OnBtSubmit));
		this.m_btregister.SetMouseUpCallback(new Action<GameObject>(this.OnBtRegis));
		// In sync mode the register button is hidden, so OnBtRegis only runs from a plain login.
		if (this.m_bSyncMode)
		{
			this.m_btregister.gameObject.SetActive(false);
		}
	}

	// Token: 0x0600490D RID: 18701 RVA: 0x00023B15 File Offset: 0x00021F15
	private void Update()
	{
	}

	// Token: 0x0600490E RID: 18702 RVA: 0x000371CC File Offset: 0x000355CC
	private void OnBtClose(GameObject go)
	{
		// m_acClose is optional; the dialog is destroyed whether or not a caller set it.
		if (this.m_acClose != null)
		{
			this.m_acClose();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	// Token: 0x0600490F RID: 18703 RVA: 0x001EE520 File Offset: 0x001EC920
	public static bool emailIsValid(string email)
	{
		string pattern = "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
		if (!Regex.IsMatch(email, pattern))
		{
			return false;
		}
		return Regex.Replace(email, pattern, string.Empty).Length == 0;
	}

	// Token: 0x06004910 RID: 18704 RVA: 0x001EE55C File Offset: 0x001EC95C
	private void OnBtRegis(GameObject go)
	{
		// The login dialog is only deactivated, not destroyed, so the registration dialog's
		// m_acClose can show it again.
		base.gameObject.SetActive(false);
		GameObject goRegis = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("UI/dialog/CanvasDlgNativeRegis"));
		NativeRegis nativeRegis = goRegis.GetComponent<NativeRegis>();
		nativeRegis.m_acClose = delegate()
		{
			base.gameObject.SetActive(true);
		};
		nativeRegis.m_acSubmitDone = delegate()
		{
			// After a successful registration the analytics user id and an event chosen by the
			// current mode are sent, then this dialog's own m_acSubmitDone is forwarded and the
			// still hidden login dialog is destroyed.
			if (this.m_bSyncMode)
			{
				SendAnalytic.SetUserID(UserDetails.get().init_id);
				SendAnalytic.SendEvent("Sync With Existing BrivaNia");
			}
			else
			{
				SendAnalytic.SetUserID(UserDetails.get().init_id);
				SendAnalytic.SendEvent("Login With Existing BrivaNia");
			}
			if (this.m_acSubmitDone != null)
			{
				this.m_acSubmitDone();
			}
			this.m_inputfieldname.interactable = true;
			this.m_inputfieldpass.interactable = true;
			UnityEngine.Object.Destroy(base.gameObject);
		};
	}

	// Token: 0x06004911 RID: 18705 RVA: 0x0003720F File Offset: 0x0003560F
	private void EnableInputField()
	{
		this.m_inputfieldname.interactable = true;
		this.m_inputfieldpass.interactable = true;
	}

	// Token: 0x06004912 RID: 18706 RVA: 0x001EE5DC File Offset: 0x001EC9DC
	private void OnBtSubmit(GameObject go)
	{
		// Both fields are locked before validation; the message boxes below unlock them through
		// EnableInputField when dismissed, and the server callbacks unlock them themselves.
		this.m_inputfieldname.interactable = false;
		this.m_inputfieldpass.interactable = false;
		// Checks stop at the first failure, in this order: empty username, username not an e-mail
		// address, empty password.
		if (this.m_inputfieldname.text == string.Empty)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("login_username_header"), GameUtil.TEXT("login_username_detail"), new Action(this.EnableInputField), "UI_12");
		}
		else if (!NativeLogIn.emailIsValid(this.m_inputfieldname.text))
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("login_username_mail_header"), GameUtil.TEXT("login_username_mail_detail"), new Action(this.EnableInputField), "UI_12");
		}
		else if (this.m_inputfieldpass.text == string.Empty)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("login_passsword_header"), GameUtil.TEXT("login_passsword_detail"), new Action(this.EnableInputField), "UI_12");
		}
		else if (this.m_bSyncMode)
		{
			// In sync mode a confirmation box comes first; confirming runs DoSync, and cancelling
			// only unlocks the fields.
			GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("confirm_syncfun_header"), GameUtil.TEXT("confirm_syncfun_detail"), new Action(this.DoSync), new Action(this.EnableInputField), "UI_12");
		}
		else
		{
			CallService.Use(this).UserLoginFun(new Action<bool, string>(this.CBLogInFunDone), this.m_inputfieldname.text, this.m_inputfieldpass.text);
		}
	}

	// Token: 0x06004913 RID: 18707 RVA: 0x001EE710 File Offset: 0x001ECB10
	private void DoSync()
	{
		// The typed credentials go out with the current user_id from UserDetails, and the reply
		// arrives in CBSyncFunDone.
		CallService.Use(null).UserConnectBrivania(new Action<bool, string>(this.CBSyncFunDone), this.m_inputfieldname.text, this.m_inputfieldpass.text, UserDetails.get().user_id);
	}

	// Token: 0x06004914 RID: 18708 RVA: 0x001EE760 File Offset: 0x001ECB60
	public void CBSyncFunDone(bool access, string result)
	{
		// access false means the request itself failed; true means a reply arrived, and its JSON
		// status field decides success.
		if (access)
		{
			this.m_inputfieldname.interactable = true;
			this.m_inputfieldpass.interactable = true;
			LitJson.JsonData jsonData = JsonMapper.ToObject(new JsonReader(result));
			// Only status "1" counts as success; any other status leaves the dialog open with the
			// fields already unlocked.
			if (jsonData["status"].ToString() == "1")
			{
				LitJson.JsonData data = jsonData["data"];
				// The reply's data object reaches UpdateGameSave before m_acSubmitDone runs, so
				// the caller sees the updated save.
				GamePlay.data.UpdateGameSave(data, true);
				if (this.m_acSubmitDone != null)
				{
					this.m_acSubmitDone();
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), delegate()
			{
				this.m_inputfieldname.interactable = true;
				this.m_inputfieldpass.interactable = true;
			}, "UI_12");
		}
	}

	// Token: 0x06004915 RID: 18709 RVA: 0x001EE838 File Offset: 0x001ECC38
	public void CBLogInFunDone(bool access, string result)
	{
		// Same handling as CBSyncFunDone, for the plain login request sent from OnBtSubmit.
		if (access)
		{
			this.m_inputfieldname.interactable = true;
			this.m_inputfieldpass.interactable = true;
			LitJson.JsonData jsonData = JsonMapper.ToObject(new JsonReader(result));
			if (jsonData["status"].ToString() == "1")
			{
				LitJson.JsonData data = jsonData["data"];
				GamePlay.data.UpdateGameSave(data, true);
				if (this.m_acSubmitDone != null)
				{
					this.m_acSubmitDone();
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), delegate()
			{
				this.m_inputfieldname.interactable = true;
				this.m_inputfieldpass.interactable = true;
			}, "UI_12");
		}
	}

	// Token: 0x04005200 RID: 20992
	private TypogenicText m_textlogin;

	// Token: 0x04005201 RID: 20993
	private InputField m_inputfieldname;

	// Token: 0x04005202 RID: 20994
	private InputField m_inputfieldpass;

	// Token: 0x04005203 RID: 20995
	private HudInput m_btclose;

	// Token: 0x04005204 RID: 20996
	private HudInput m_btsubmit;

	// Token: 0x04005205 RID: 20997
	private HudInput m_btregister;

	// Token: 0x04005206 RID: 20998
	internal Action m_acClose;

	// Token: 0x04005207 RID: 20999
	internal Action m_acSubmitDone;

	// Token: 0x04005208 RID: 21000
	internal Action m_acSubmitFailed;

	// Token: 0x04005209 RID: 21001
	public bool m_bSyncMode;
}
