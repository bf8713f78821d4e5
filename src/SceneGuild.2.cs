/*
 * Guild landing scene that shows either the joined dialog or the not-joined dialog, based on a
 * static membership flag. The server reply handler refreshes that flag and the data, then reloads
 * this scene, whose Start hands the data to the chosen dialog. Visiting a friend hides both
 * dialogs, and they come back on return.
 */
using LitJson;
using UnityEngine;

public partial class SceneGuild : SceneManage
{
	public static bool m_bHaveGuild = true;

	public SceneGuild()
	{
	}

	public override void Start()
	{
		base.Start();
		StoryRuntime.Get().RunStory();
		m_tGuildLandingSelector = GameObject.Find("GuildLandingSelector").transform;
		m_gdGuildNotJoinDialog = m_tGuildLandingSelector.Find("dialog_guild_not_join").GetComponent<GuildDialogNotJoin>();
		m_gdGuildNotJoinDialog.gameObject.SetActive(false);
		m_gdGuildJoinedDialog = m_tGuildLandingSelector.Find("dialog_guild_joined").GetComponent<GuildJoinedDialog>();
		m_gdGuildJoinedDialog.gameObject.SetActive(false);
		// Both guild boxes send friend visits here through static callbacks.
		GuildMemberInfoBox.m_CBGotoFriend = OnVisitFriend;
		GuildMemberManageBox.m_CBGotoFriend = OnVisitFriend;
		if (m_bHaveGuild)
		{
			m_gdGuildJoinedDialog.gameObject.SetActive(true);
			// The data is handed to the dialog's init coroutine and then cleared, so a later Start
			// does not reuse stale data.
			StartCoroutine(m_gdGuildJoinedDialog.init(m_jsdata));
			m_jsdata = null;
		}
		else
		{
			m_gdGuildNotJoinDialog.gameObject.SetActive(true);
			// With no guild, the pending join-request count is reset before the dialog starts.
			GuildJoinedDialog.m_nNumberGuildRequest = 0;
			StartCoroutine(m_gdGuildNotJoinDialog.init(m_jsdata));
			m_jsdata = null;
		}
		SceneManage.PlayBGMusic("arenaMain");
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
		ScenePrepareF.m_acBackFromPrepareFriend = OnClosePrepareFriend;
		base.gameObject.SetActive(false);
		m_gdGuildNotJoinDialog.gameObject.SetActive(false);
		m_gdGuildJoinedDialog.gameObject.SetActive(false);
	}

	private void OnClosePrepareFriend()
	{
		ScenePrepareS.ClearCacheChar();
		SceneManage.m_CurScene = this;
		base.gameObject.SetActive(true);
		// Reopens only the dialog that matches the current flag, which may have changed while the
		// friend scene was open.
		if (m_bHaveGuild)
		{
			Debug.Log("have guild");
			m_gdGuildJoinedDialog.gameObject.SetActive(true);
		}
		else
		{
			Debug.Log("not have guild");
			m_gdGuildNotJoinDialog.gameObject.SetActive(true);
		}
	}

	public static void CBSeclectLandingDialog(bool access, string result)
	{
		if (access)
		{
			JsonReader jsReader = new JsonReader(result);
			JsonData jsResult = JsonMapper.ToObject(jsReader);
			// Only a status of "1" is acted on; other statuses are ignored silently.
			if (jsResult["status"].ToString() == "1")
			{
				JsonData jsData = jsResult["data"];
				GamePlay.data.UpdateGameSave(jsData, true);
				bool bHadGuild = m_bHaveGuild;
				// bool.Parse takes "true"/"false" text in any case and throws on anything else,
				// such as "1".
				m_bHaveGuild = bool.Parse(jsData["have_guild"].ToString());
				if (!m_bHaveGuild)
				{
					GuildJoinedDialog.m_nNumberGuildRequest = 0;
				}
				// A change in membership resets the chat room mode and forces the socket to
				// disconnect if chat rooms exist.
				if (bHadGuild != m_bHaveGuild)
				{
					ChatBox.s_nRoomTypeMode = 0;
					if (ChatBox.m_listRoom != null)
					{
						socketmanager.StartForceDisconnect();
					}
				}
				// Stored statically, then the reload makes SceneGuild.Start consume it.
				m_jsdata = jsData;
				SceneManage.SetNextSceneNameFade("SceneGuild");
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
