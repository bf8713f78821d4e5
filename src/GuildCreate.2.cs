/*
 * Runs the guild creation form, which has an emblem, a name and an introduction. The change button
 * opens the icon list dialog and locks the inputs until ChangePicId unlocks them. The create
 * button checks the text fields and then calls the CreateGuild service. On success, the reply
 * updates the player's guild info and is passed on to SceneGuild.CBSeclectLandingDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public partial class GuildCreate : MonoBehaviour
{
	void Start ()
	{
		m_btChange = transform.Find ("bt_change").GetComponent<HudInput> ();
		m_btChange.SetMouseUpCallback (OnButtonClick);
		m_btCreate = transform.Find ("bt_pay_create").GetComponent<HudInput> ();
		m_btCreate.SetMouseUpCallback (OnButtonClick);

		// Renders the input canvas through the UI camera, one unit in front of it.
		transform.Find ("input_field").GetComponent<Canvas> ().worldCamera = GameObject.Find ("UI_Camera").GetComponent<Camera> ();
		transform.Find ("input_field").GetComponent<Canvas> ().planeDistance = 1f;

		m_inputfieldGuildName = transform.Find ("input_field/Dialog/input_FieldGuildName").GetComponent<InputField> ();
		m_inputfieldIntroduction = transform.Find ("input_field/Dialog/input_FieldIntroduction").GetComponent<InputField> ();

		m_inputfieldGuildName.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_guild_name");
		m_inputfieldIntroduction.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_guild_introduction");

		m_currentGuildIcon = transform.Find ("guild_icon").GetComponent<GuildEmblem>();
		m_currentGuildIcon.m_guildIconId = m_nCurrentPicId;
		m_currentGuildIcon.ShowGuildIconPic ();
	}

	private void OnButtonClick(GameObject go){
		// Buttons are told apart by their GameObject name, so renaming them in the scene breaks
		// this dispatch.
		if (go.name.Equals ("bt_change")) {
			GameObject picDialog = Instantiate (Resources.Load ("UI/guild/guild_dialog_list")) as GameObject;
			GuildIconDialogList guildIconList = picDialog.GetComponent<GuildIconDialogList> ();
			m_inputfieldGuildName.interactable = false;
			m_inputfieldIntroduction.interactable = false;
			// Passes the current emblem id and ChangePicId, which the icon list calls to report a
			// choice.
			guildIconList.SetStartUp (m_nCurrentPicId,ChangePicId);
			return;
		}

		if (go.name.Equals ("bt_pay_create")) {
			CreateGuild ();
			return;
		}
	}

	private void ChangePicId(int newId , bool bNeedChange){
		// A false flag means the icon list closed without a new choice. The inputs are re-enabled
		// either way.
		if (bNeedChange) {
			m_nCurrentPicId = newId;
			m_currentGuildIcon.m_guildIconId = m_nCurrentPicId;
			m_currentGuildIcon.ShowGuildIconPic ();
		}
		EnableInputField ();
	}

	private void CreateGuild(){
		// The inputs stay locked while checking. Each failed check unlocks them through the
		// message box callback.
		m_inputfieldGuildName.interactable = false;
		m_inputfieldIntroduction.interactable = false;



		// Names must be 2 to 12 characters long, so "A" fails and "Dragons" passes; the empty
		// check is also covered by the length check.
		if (m_inputfieldGuildName.text == string.Empty || m_inputfieldGuildName.text.Length > 12 || m_inputfieldGuildName.text.Length < 2) {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("guild_name_error_header"), GameUtil.TEXT ("guild_name_error_detail"), EnableInputField, "UI_12");
			return;
		}

		if (m_inputfieldIntroduction.text == string.Empty) {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("guild_introduction_error_header"), GameUtil.TEXT ("guild_introduction_error_detail"), EnableInputField, "UI_12");
			return;
		}

		// Introductions must be 1 to 50 characters long.
		if (m_inputfieldIntroduction.text.Length > 50) {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("guild_introduction_error_header"), GameUtil.TEXT ("guild_introduction_error_detail50"), EnableInputField, "UI_12");
			return;
		}

		CallService.Use(this).CreateGuild(CBCreateGuildDone , m_inputfieldGuildName.text , m_inputfieldIntroduction.text , m_nCurrentPicId);
		// The inputs are unlocked as soon as the request is sent, not when the reply arrives.
		EnableInputField();
	}

	private void EnableInputField(){
		m_inputfieldGuildName.interactable = true;
		m_inputfieldIntroduction.interactable = true;
	}

	public void CBDoneSetName(){
	}

	void Update ()
	{
	
	}

	/// <summary>
	/// On status "1", updates or resets the player's guild info from myinfo and then hands the raw
	/// reply to SceneGuild. Any other status shows nothing, and a failed request shows an error
	/// box.
	/// </summary>
	private void CBCreateGuildDone(bool bAccess,string result)
	{
		if (bAccess) {
			JsonReader reader = new JsonReader (result);
			JsonData data = JsonMapper.ToObject (reader);
			if (data ["status"].ToString () == "1") {
				JsonData messege = data ["data"];

				if(GameUtil.JsonDataContainsKey (messege , "myinfo")){
					JsonData myInfo = messege ["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo (myInfo);
				} else {
					GamePlay.data.Player.ResetMyGuildInfo ();
				}

				SceneGuild.CBSeclectLandingDialog(bAccess , result);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
}
