/*
 * Runs the guild landing scene, showing either the joined-guild dialog or the not-joined dialog
 * depending on a static flag. The chosen dialog is initialised with JSON data left by
 * CBSeclectLandingDialog. That callback parses a server response, updates the save, records guild
 * membership, and forces a chat socket disconnect when membership changed. It then reloads this
 * scene. Visiting a friend loads a page additively and hides this scene and both dialogs until the
 * return callback runs.
 */
using System;
using LitJson;
using UnityEngine;

public class SceneGuild : SceneManage
{
	internal static bool m_bHaveGuild = true;

	private GuildDialogNotJoin m_gdGuildNotJoinDialog;

	private GuildJoinedDialog m_gdGuildJoinedDialog;

	private Transform m_tGuildLandingSelector;

	/// <summary>
	/// Response data passed from CBSeclectLandingDialog to the next Start. It is cleared as soon as
	/// a dialog takes it, so it is used only once.
	/// </summary>
	internal static JsonData m_jsdata;

	public SceneGuild()
	{
	}

	public override void Start()
	{
		base.Start();
		StoryRuntime.Get().RunStory();
		this.m_tGuildLandingSelector = GameObject.Find("GuildLandingSelector").transform;
		this.m_gdGuildNotJoinDialog = this.m_tGuildLandingSelector.Find("dialog_guild_not_join").GetComponent<GuildDialogNotJoin>();
		this.m_gdGuildNotJoinDialog.gameObject.SetActive(false);
		this.m_gdGuildJoinedDialog = this.m_tGuildLandingSelector.Find("dialog_guild_joined").GetComponent<GuildJoinedDialog>();
		this.m_gdGuildJoinedDialog.gameObject.SetActive(false);
		// Both member boxes send "go to friend" to this scene instance.
		GuildMemberInfoBox.m_CBGotoFriend = new Action(this.OnVisitFriend);
		GuildMemberManageBox.m_CBGotoFriend = new Action(this.OnVisitFriend);
		if (SceneGuild.m_bHaveGuild)
		{
			this.m_gdGuildJoinedDialog.gameObject.SetActive(true);
			StartCoroutine(this.m_gdGuildJoinedDialog.init(SceneGuild.m_jsdata));
			SceneGuild.m_jsdata = null;
		}
		else
		{
			this.m_gdGuildNotJoinDialog.gameObject.SetActive(true);
			// With no guild, the pending request count is reset before the not-joined dialog
			// starts.
			GuildJoinedDialog.m_nNumberGuildRequest = 0;
			StartCoroutine(this.m_gdGuildNotJoinDialog.init(SceneGuild.m_jsdata));
			SceneGuild.m_jsdata = null;
		}
		SceneManage.PlayBGMusic("arenaMain", true, 0f);
		SceneManage.m_bMainSceneInit = true;
	}

	protected override void Update()
	{
		base.Update();
		StoryRuntime.Get().Update();
	}

	public void OnVisitFriend()
	{
		Application.LoadLevelAdditiveAsync("ScenePrepareF");
		ScenePrepareF.m_acBackFromPrepareFriend = new Action(this.OnClosePrepareFriend);
		base.gameObject.SetActive(false);
		this.m_gdGuildNotJoinDialog.gameObject.SetActive(false);
		this.m_gdGuildJoinedDialog.gameObject.SetActive(false);
	}

	private void OnClosePrepareFriend()
	{
		ScenePrepareS.ClearCacheChar();
		SceneManage.m_CurScene = this;
		base.gameObject.SetActive(true);
		// On return, only the dialog matching the current membership flag is shown again.
		if (SceneGuild.m_bHaveGuild)
		{
			Debug.Log("have guild");
			this.m_gdGuildJoinedDialog.gameObject.SetActive(true);
		}
		else
		{
			Debug.Log("not have guild");
			this.m_gdGuildNotJoinDialog.gameObject.SetActive(true);
		}
	}

	public static void CBSeclectLandingDialog(bool access, string result)
	{
		if (access)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsResult = JsonMapper.ToObject(reader);
			// Only status "1" goes on to update the save and reload. Any other status does nothing
			// visible here.
			if (jsResult["status"].ToString() == "1")
			{
				JsonData data = jsResult["data"];
				GamePlay.data.UpdateGameSave(data, true);
				// The old flag is kept so a change in membership can be detected.
				bool haveGuild = SceneGuild.m_bHaveGuild;
				// Parses the string form of "have_guild", so it must be "True" or "False" in any
				// letter case, or bool.Parse throws.
				SceneGuild.m_bHaveGuild = bool.Parse(data["have_guild"].ToString());
				if (!SceneGuild.m_bHaveGuild)
				{
					GuildJoinedDialog.m_nNumberGuildRequest = 0;
				}
				if (haveGuild != SceneGuild.m_bHaveGuild)
				{
					// On joining or leaving, the chat room mode goes back to 0. If a room list
					// exists, the socket is force-disconnected.
					ChatBox.s_nRoomTypeMode = 0;
					if (ChatBox.m_listRoom != null)
					{
						socketmanager.StartForceDisconnect();
					}
				}
				SceneGuild.m_jsdata = data;
				SceneManage.SetNextSceneNameFade("SceneGuild", false, false);
			}
		}
		else
		{
			// A failed server call shows an error message box, and no scene change happens.
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
