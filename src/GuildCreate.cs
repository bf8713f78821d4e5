/*
 * Form for creating a guild from a name, an introduction and an emblem id. Start wires the change
 * and create buttons, places the input canvas on the UI camera and shows emblem 1. The change
 * button opens an emblem list that reports back through ChangePicId. The create button validates
 * the text and sends it with the emblem id to CallService, and CBCreateGuildDone uses the reply to
 * update the player's guild info and pass the raw reply to SceneGuild. The input fields are turned
 * off while a dialog or check is running and turned back on by each path that ends it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

public class GuildCreate : MonoBehaviour
{
    private HudInput m_btChange;
    private HudInput m_btCreate;

    private InputField m_inputfieldGuildName;
    private InputField m_inputfieldIntroduction;

    private GuildEmblem m_currentGuildIcon;

    private int m_nCurrentPicId = 1;

    void Start()
    {
        m_btChange = transform.Find("bt_change").GetComponent<HudInput>();
        m_btChange.SetMouseUpCallback(OnButtonClick);

        m_btCreate = transform.Find("bt_pay_create").GetComponent<HudInput>();
        m_btCreate.SetMouseUpCallback(OnButtonClick);

        // The input fields sit on a separate canvas, so it is given the UI camera and a plane
        // distance of 1 to render with the rest of the UI.
        transform.Find("input_field").GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera").GetComponent<Camera>();
        transform.Find("input_field").GetComponent<Canvas>().planeDistance = 1f;
        m_inputfieldGuildName = transform.Find("input_field/Dialog/input_FieldGuildName").GetComponent<InputField>();
        m_inputfieldIntroduction = transform.Find("input_field/Dialog/input_FieldIntroduction").GetComponent<InputField>();

        m_inputfieldGuildName.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_guild_name");
        m_inputfieldIntroduction.placeholder.GetComponent<Text>().text = GameUtil.TEXT("place_holder_guild_introduction");

        m_currentGuildIcon = transform.Find("guild_icon").GetComponent<GuildEmblem>();

        m_currentGuildIcon.m_guildIconId = m_nCurrentPicId;
        m_currentGuildIcon.ShowGuildIconPic();
    }

    void OnButtonClick(GameObject go)
    {
        // Buttons are told apart by GameObject name, so renaming the buttons would stop the click
        // from matching.
        if(go.name.Equals("bt_change"))
        {
            GameObject guildIconList = Instantiate((GameObject)Resources.Load("UI/guild/guild_dialog_list"));
            GuildIconDialogList icondialogList = guildIconList.GetComponent<GuildIconDialogList>();

            // Fields stay off while the emblem list is open; ChangePicId turns them back on
            // whether or not a new id was chosen.
            m_inputfieldGuildName.interactable = false;
            m_inputfieldIntroduction.interactable = false;

            icondialogList.SetStartUp(m_nCurrentPicId, ChangePicId);
        }
        else if(go.name.Equals("bt_pay_create"))
        {
            CreateGuild();
        }
    }

    private void ChangePicId(int newId, bool bNeedChange)
    {
        if(bNeedChange)
        {
            m_nCurrentPicId = newId;
            m_currentGuildIcon.m_guildIconId = m_nCurrentPicId;

            m_currentGuildIcon.ShowGuildIconPic();
        }
        EnableInputField();
    }

    private void CreateGuild()
    {
        m_inputfieldGuildName.interactable = false;
        m_inputfieldIntroduction.interactable = false;

        // The name must be 2 to 12 characters, so "A" or a 13-character name fails; each error box
        // re-enables the fields when dismissed.
        if (m_inputfieldGuildName.text == string.Empty || m_inputfieldGuildName.text.Length > 12 || m_inputfieldGuildName.text.Length < 2)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("guild_name_error_header"), GameUtil.TEXT("guild_name_error_detail"), EnableInputField, "UI_12");
        }
        else if(m_inputfieldIntroduction.text == string.Empty)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("guild_introduction_error_header"), GameUtil.TEXT("guild_introduction_error_detail"), EnableInputField, "UI_12");
        }
        else if(m_inputfieldIntroduction.text.Length > 100)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("guild_introduction_error_header"), GameUtil.TEXT("guild_introduction_error_detail100"), EnableInputField, "UI_12");
        }
        else
        {
            CallService.Use(this).CreateGuild(CBCreateGuildDone, m_inputfieldGuildName.text, m_inputfieldIntroduction.text, m_nCurrentPicId);
            // Fields are turned back on right after the request is sent, not when the reply
            // arrives.
            EnableInputField();
        }
    }

    private void EnableInputField()
    {
        m_inputfieldGuildName.interactable = true;
        m_inputfieldIntroduction.interactable = true;
    }

    public void CBDoneSetName()
    {
    }

    private void Update()
    {
    }

    private void CBCreateGuildDone(bool bAccess, string result)
    {
        if(bAccess)
        {
            JsonReader jsReader = new JsonReader(result);
            JsonData jsData = JsonMapper.ToObject(jsReader);

            // A reply with any status other than "1" is ignored without a message.
            if (jsData["status"].ToString() == "1")
            {
                JsonData jsGuildData = jsData["data"];

                // Without "myinfo" the player's guild info is reset instead of updated.
                if(GameUtil.JsonDataContainsKey(jsGuildData, "myinfo"))
                {
                    JsonData jsMyData = jsGuildData["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(jsMyData);
                }
                else
                {
                    GamePlay.data.Player.ResetMyGuildInfo();
                }
                SceneGuild.CBSeclectLandingDialog(bAccess, result);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
}
