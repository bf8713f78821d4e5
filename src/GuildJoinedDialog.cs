/*
 * Runs the guild screen, which has five tabs on a bottom bar: info, members, requests, quests and
 * shop. Start binds each tab's button, header text key and panel at indices 0 to 4. While
 * GameUtil.gd is null, Update polls the buttons every frame and switches m_nType, re-tints the
 * buttons and refreshes the chosen panel. init waits until Start has bound the buttons, then shows
 * the current tab and passes its data to the info panel. The static members cache a guild request
 * count that is fetched once from the server and cleared by ResetNumberGuildRequest.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class GuildJoinedDialog : MonoBehaviour
{
	/// <summary>
	/// Passed to the member and request panels; it starts at -1.
	/// </summary>
	static public int m_nGuildId = -1;
	/// <summary>
	/// A value of -1 means no count has been stored.
	/// </summary>
	static public int m_nNumberGuildRequest = -1;


	GuildInfoDialog m_InfoGuild;
	GuildMemberManageBox m_GuildMemberManage;
	GuildRequestBox m_GuildRequest;
	GuildQuestBox m_GuildQuest;
	GuildShopBox m_GuildShop;

	GameObject[] m_arrDlgGroup;
	HudInput[] m_btType;
	HudInput m_btBack;

	int m_nType = 0;

	string[] m_sTypeHeaderKey;

	TypogenicText m_txtHeaderText;

	/// <summary>
	/// bInitNumberGuildRequest becomes true once a count is stored. bLoadNumberGuildRequest is true
	/// while a fetch is outstanding and prevents a second fetch.
	/// </summary>
	public static bool bInitNumberGuildRequest = false;
	static bool bLoadNumberGuildRequest = false;

	void Start()
	{
		// If the loader is not ready, Start exits early and m_btType stays null. Update then calls
		// Start again once the loader is ready.
		if(!ABLoader.IsReady()) return;
		m_InfoGuild  = transform.Find ("dlg_guild_info").GetComponent<GuildInfoDialog>();
		m_GuildMemberManage = transform.Find ("dlg_guild_member").GetComponent<GuildMemberManageBox>();
		m_GuildRequest = transform.Find ("dlg_guild_request").GetComponent<GuildRequestBox>();
		m_GuildQuest = transform.Find ("dlg_guild_quest").GetComponent<GuildQuestBox>();
		m_GuildShop = transform.Find ("dlg_guild_shop").GetComponent<GuildShopBox>();
		m_txtHeaderText = transform.Find("head_bar/header_title/text").GetComponent<TypogenicText>();

		// The arrays are sized by the bottom bar's child count, and indices 0 to 4 are filled, so
		// the bar needs at least five children.
		int nType = transform.Find ("bottom_bar").childCount;
		m_btType = new HudInput[nType];
		m_sTypeHeaderKey = new string[nType];
		m_arrDlgGroup = new GameObject[nType];

		m_btType[0] = transform.Find ("bottom_bar/bt_info").GetComponent<HudInput>();
		m_sTypeHeaderKey[0] = "guild_joined_info_title";
		m_arrDlgGroup[0] = transform.Find("dlg_guild_info").gameObject;	
		
		m_btType[1] = transform.Find ("bottom_bar/bt_member").GetComponent<HudInput>();
		m_sTypeHeaderKey[1] = "guild_joined_member_title";
		m_arrDlgGroup[1] = transform.Find("dlg_guild_member").gameObject;

		m_btType[2] = transform.Find ("bottom_bar/bt_request").GetComponent<HudInput>();
		m_sTypeHeaderKey[2] = "guild_joined_request_title";
		m_arrDlgGroup[2] = transform.Find("dlg_guild_request").gameObject;
		
		m_btType[3] = transform.Find ("bottom_bar/bt_quest").GetComponent<HudInput>();
		m_sTypeHeaderKey[3] = "guild_joined_quest_title";
		m_arrDlgGroup[3] = transform.Find("dlg_guild_quest").gameObject;		
		
		m_btType[4] = transform.Find ("bottom_bar/bt_shop").GetComponent<HudInput>();
		m_sTypeHeaderKey[4] = "guild_joined_shop_title";
		m_arrDlgGroup[4] = transform.Find("dlg_guild_shop").gameObject;	

		m_btBack = transform.Find("bt_back").GetComponent<HudInput>();

		UpdateButtonTypeSelected();
	}

	void Update()
	{
		if(!ABLoader.IsReady()) return;
		if(null == m_btType) Start();
		// Buttons are handled only when GameUtil.gd is null. Every button is cleared each frame,
		// so one release is handled once.
		if( null == GameUtil.gd )
		{
			for(int i=0;i<m_btType.Length;i++)
			{
				if( m_btType[i].Up )
				{
					m_nType = i;
					UpdateButtonTypeSelected();
					UpdateDlg(m_nType);
				}
				m_btType[i].ClearBtn();
			}

			if( m_btBack.Up )
			{
				// The back button moves to ScenePrepareS with a fade.
				SceneManage.SetNextSceneNameFade("ScenePrepareS");
			}
			m_btBack.ClearBtn();
		}
	}

	void UpdateButtonTypeSelected()
	{
		// The selected tab's button is tinted white and supplies the uppercase header text. The
		// others get 0.6 gray at 0.6 alpha.
		for(int i=0;i<m_btType.Length;i++)
		{
			if (m_nType == i)
			{
				GameUtil.UpdateBtnSelected(m_btType[i], Color.white);
				m_txtHeaderText.Text = GameUtil.TEXT(m_sTypeHeaderKey[i]).ToUpper();

			}
			else
			{
				GameUtil.UpdateBtnSelected(m_btType[i], new Color(0.6f, 0.6f, 0.6f,0.6f));
			}
		}
	}

	void UpdateDlg(int nType)
	{
		// Shows the panel first, then asks it to refresh. Tabs 1 and 2 pass the static guild id.
		UpdateShowDlg(nType);

		if( 0 == nType )
		{
			m_InfoGuild.CheckUpdateGuildInfo();
		}
		if( 1 == nType )
		{
			m_GuildMemberManage.CheckUpdateGuildMemberManageBox(m_nGuildId);
		}
		if( 2 == nType )
		{
			m_GuildRequest.CheckUpdateGuildRequest(m_nGuildId);
		}		
		if( 3 == nType )
		{
			m_GuildQuest.CheckUpdateQuestList();
		}
		if( 4 == nType )
		{
			m_GuildShop.CheckUpdateItemSlot();
		}
	}

	void UpdateShowDlg(int nType)
	{
		for(int i=0;i<m_btType.Length;i++)
		{
			if (nType == i)
			{
				if(null != m_arrDlgGroup[i])
					m_arrDlgGroup[i].SetActive(true);
			}
			else
			{				
				if(null != m_arrDlgGroup[i])
					m_arrDlgGroup[i].SetActive(false);
			}
		}
	}

	void UpdateShowDlg(int nType, bool fristTime, JsonData jsInitData)
	{
		UpdateShowDlg(nType);
		// The first-time data goes only to the info tab, index 0.
		if(fristTime)
		{
			if( 0 == nType )
			{
				m_InfoGuild.CheckUpdateGuildInfo(jsInitData);
			}		
		}
	}

	public IEnumerator init(JsonData jsInitData)
	{
		// Start may have exited early, so this waits until it has bound the buttons.
		while(null == m_btType || null == m_btBack)
		{
			yield return new WaitForEndOfFrame();
		}
		UpdateShowDlg(m_nType, true, jsInitData);
	}

	static public int GetNumberGuildRequest()
	{
		// no guild or not leader
		if (GamePlay.data.Player.MyGuildId == 0 || GamePlay.data.Player.MyGuildPos == 0)
			return 0;

		// The first eligible call starts a single fetch. Until its callback stores a count, every
		// call returns 0.
		if(!bInitNumberGuildRequest)
		{
			if(!bLoadNumberGuildRequest)
			{
				bLoadNumberGuildRequest = true;
				CallService.Use(null).GetGuildRequestNumber(CBGetNumberGuildRequest);
			}
		}

		// For example, a stored -1 or a load still in progress both return 0.
		if(m_nNumberGuildRequest < 0 || !bInitNumberGuildRequest) return 0;
		else return m_nNumberGuildRequest;
	}


	static public void ResetNumberGuildRequest()
	{
		// After a reset, the next GetNumberGuildRequest call fetches again.
		bInitNumberGuildRequest = false;
		bLoadNumberGuildRequest = false;

		m_nNumberGuildRequest = -1;
	}

	static void CBGetNumberGuildRequest(bool bAccess, string result)
	{
		if (bAccess) {
			JsonReader reader = new JsonReader (result);
			JsonData jsData = JsonMapper.ToObject (reader);
			if(jsData["status"].ToString() == "1")
			{
				JsonData jstr = jsData["data"];
				SceneGuild.m_bHaveGuild = bool.Parse( jstr["have_guild"].ToString() );
				// If have_guild is false, or the status is not "1", bLoadNumberGuildRequest stays
				// true. No new fetch then starts until ResetNumberGuildRequest.
				if(SceneGuild.m_bHaveGuild)
				{
					m_nNumberGuildRequest = int.Parse(jstr["num_request"].ToString());
					bInitNumberGuildRequest = true;
					bLoadNumberGuildRequest = false;
				}
			}
		} else {
			// On failure the loading flag also stays set, so retrying needs
			// ResetNumberGuildRequest.
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

}
