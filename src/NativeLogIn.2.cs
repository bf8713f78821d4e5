/*
 * Runs a username-and-password login dialog that signs the player in or, in sync mode, links the
 * credentials to the current user. Submit locks both input fields and validates them. It then
 * either asks for confirmation and calls UserConnectBrivania, or calls UserLoginFun directly.
 * Error paths unlock the fields through a message-box callback or the reply handler. A successful
 * reply updates the game save, runs m_acSubmitDone and destroys the dialog. The register button
 * swaps this dialog for a registration dialog, whose own close and submit actions bring this one
 * back or finish it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;


using System.Text.RegularExpressions;

public partial class NativeLogIn : MonoBehaviour
{

	// Use this for initialization
    void Start()
    {
        m_textlogin = this.transform.Find("DialogGuest/header/text_login").GetComponent<TypogenicText>();
        m_inputfieldname = this.transform.Find("DialogGuest/input_FieldName").GetComponent<InputField>();
        m_inputfieldpass = this.transform.Find("DialogGuest/input_FieldPass").GetComponent<InputField>();

        m_btclose = this.transform.Find("DialogGuest/bt_close").GetComponent<HudInput>();
        m_btsubmit = this.transform.Find("DialogGuest/bt_submit").GetComponent<HudInput>();
        m_btregister = this.transform.Find("DialogGuest/bt_register").GetComponent<HudInput>();

        m_inputfieldname.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_username");
        m_inputfieldpass.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_password");

        m_btclose.SetMouseUpCallback(OnBtClose);
        m_btsubmit.SetMouseUpCallback(OnBtSubmit);
        m_btregister.SetMouseUpCallback(OnBtRegis);

        // Sync mode hides the register button, so only existing accounts can be linked.
        if (m_bSyncMode)
        {
            m_btregister.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnBtClose(GameObject go)
    {
        if (m_acClose != null) m_acClose();
        Destroy(this.gameObject);
    }

    public static bool emailIsValid(string email)
    {
        string pattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";

        if (Regex.IsMatch(email, pattern))
        {
            bool ismatch = Regex.Replace(email, pattern, String.Empty).Length == 0;
            if (ismatch)
            {
                return true;
            }
            else { return false; }
        }
        return false;
    }
    void OnBtRegis(GameObject go)
    {
        // This dialog is only hidden, so the registration dialog's close action can show it again
        // with the typed text still in place.
        this.gameObject.SetActive(false);
        GameObject goRegis = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("UI/dialog/CanvasDlgNativeRegis"));
        NativeRegis natreg = goRegis.GetComponent<NativeRegis>();
        natreg.m_acClose = () =>
        {
            this.gameObject.SetActive(true);
        };
        // After a registration submit, analytics record the init id and a sync or login event,
        // depending on mode. This dialog then runs its own completion action and destroys itself,
        // just as a direct login would.
        natreg.m_acSubmitDone = () =>
        {
            if (m_bSyncMode)
            {
                SendAnalytic.SetUserID(UserDetails.get().init_id);
                SendAnalytic.SendEvent("Sync With Existing BrivaNia");
            }
            else
            {
                SendAnalytic.SetUserID(UserDetails.get().init_id);
                SendAnalytic.SendEvent("Login With Existing BrivaNia");
            }

            if (m_acSubmitDone != null)
                m_acSubmitDone();
            m_inputfieldname.interactable = true;
            m_inputfieldpass.interactable = true;
            GameObject.Destroy(this.gameObject);
        };
    }

    void EnableInputField()
    {
        m_inputfieldname.interactable = true;
        m_inputfieldpass.interactable = true;
    }

    void OnBtSubmit(GameObject go)
    {
        // The fields stay locked while input is checked or a request is pending. Each branch below
        // unlocks them through a message-box callback or in the reply handler.
        m_inputfieldname.interactable = false;
        m_inputfieldpass.interactable = false;
        // Checks run in order: empty username, username not an email, then empty password. Only
        // the first failure is reported.
        if (m_inputfieldname.text == string.Empty)
        {
            GameUtil.ShowMessageBox(
                 GameUtil.TEXT("login_username_header"),
                 GameUtil.TEXT("login_username_detail"),
                 EnableInputField
                );
        }
        else if (!emailIsValid(m_inputfieldname.text))
        {
            GameUtil.ShowMessageBox(
                 GameUtil.TEXT("login_username_mail_header"),
                 GameUtil.TEXT("login_username_mail_detail"),
                 EnableInputField
                );
        }
        else if (m_inputfieldpass.text == string.Empty)
        {
            GameUtil.ShowMessageBox(
                 GameUtil.TEXT("login_passsword_header"),
                 GameUtil.TEXT("login_passsword_detail"),
                 EnableInputField
                );
        }
        else
        {
            if (m_bSyncMode)
            {
                // Cancelling the confirmation unlocks the fields; confirming calls DoSync.
                GameUtil.ShowMessageBoxCANCEL(
                    GameUtil.TEXT("confirm_syncfun_header"),
                    GameUtil.TEXT("confirm_syncfun_detail"),
                    DoSync,
                    EnableInputField
                );
            }
            else
            {
                CallService.Use(this).UserLoginFun(CBLogInFunDone, m_inputfieldname.text, m_inputfieldpass.text);
            }
        }

    }

    void DoSync()
    {
        // Sends the typed credentials together with the current user id; the reply goes to
        // CBSyncFunDone.
        CallService.Use(null).UserConnectBrivania(CBSyncFunDone, m_inputfieldname.text, m_inputfieldpass.text, UserDetails.get().user_id);
    }

    public void CBSyncFunDone(bool access, string result)
    {
        // A reply with a status other than "1" unlocks the fields but shows no message, and the
        // dialog stays open.
        if (access)
        {
            m_inputfieldname.interactable = true;
            m_inputfieldpass.interactable = true;
            JsonReader rd = new JsonReader(result);
            JsonData jData = JsonMapper.ToObject(rd);
            if (jData["status"].ToString() == "1")
            {
                JsonData data = jData["data"];
                GamePlay.data.UpdateGameSave(data);
                if (m_acSubmitDone != null)
                    m_acSubmitDone();
                GameObject.Destroy(this.gameObject);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () =>
            {
                m_inputfieldname.interactable = true;
                m_inputfieldpass.interactable = true;
            });
        }
    }
    public void CBLogInFunDone(bool access, string result)
    {
        if (access)
        {
            m_inputfieldname.interactable = true;
            m_inputfieldpass.interactable = true;
            JsonReader rd = new JsonReader(result);
            JsonData jData = JsonMapper.ToObject(rd);
            // Unlike the sync handler, a non-"1" login status shows the generic server-failure
            // message.
            if (jData["status"].ToString() == "1")
            {
                JsonData data = jData["data"];
                GamePlay.data.UpdateGameSave(data);
                if (m_acSubmitDone != null)
                    m_acSubmitDone();
                GameObject.Destroy(this.gameObject);
            }
            else
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), EnableInputField);
            }
        }
        else
        {
            // When the request fails, the fields unlock only after the message box is dismissed.
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () =>
            {
                m_inputfieldname.interactable = true;
                m_inputfieldpass.interactable = true;
            });
        }
    }
}
