/*
 * Shows a guild's header and member list in a dialog. The caller sets the guild id through
 * SetGuildId, and dlgReady starts a coroutine that waits for that flag before requesting the guild
 * info. The reply's guild_info is cached, and a second coroutine waits for SubStart before filling
 * the emblem, name, level, member count and a one-column list of GuildMemberInfoBar rows.
 */
using UnityEngine;
using Opencoding.Console;
using Opencoding.CommandHandlers;
using System.Collections;
using LitJson;

//===============================================
//用途：公會界面公會成員列表
//===============================================

public partial class GuildMemberInfoBox : GameListView
{
	public GuildMemberInfoBox()
	{ 
		m_nGuildId = -1;		
	} 

	//=======================================
	//	 Function
	//=======================================
	protected override void SubStart()
	{
		m_btClose = transform.Find("DLG/bt_close").GetComponent<HudInput>();
		m_btClose.SetMouseUpCallback(CBCloseClick);

		m_textGuildName = transform.Find("DLG/text_guild_name").GetComponent<TypogenicText>();
		m_textGuildName.Text = string.Empty;

		m_textLevel = transform.Find("DLG/text_lv").GetComponent<TypogenicText>();
		m_textLevel.Text = string.Empty;

		m_textMember = transform.Find("DLG/text_member").GetComponent<TypogenicText>();
		m_textMember.Text = string.Empty;

		m_guildIcon = transform.Find("DLG/guild_icon").GetComponent<GuildEmblem>();

		m_bSubStartDone = true;
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// Rows past the member count are spare pool entries and are hidden.
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);
			
			GuildMemberInfoBar gbInfo = goList.GetComponent<GuildMemberInfoBar>(); 
			// The visit callback is passed down before Init so each row can hand control back when
			// a member is visited.
			gbInfo.m_CBGotoFriend = m_CBGotoFriend;
			gbInfo.Init(m_jsMemberInfo[gbInfo.ItemId]);
		}
	}

	public override GameObject GetListItem()
	{
		GameObject goList = (GameObject)Instantiate(Resources.Load("UI/guild/guild_member_info_bar"));
		return goList;
	}

	void Update()
	{

	}

	private void CBCloseClick(GameObject go)
	{
		if (!CallService.Use(this).IsLoading())
		{
			// Closing is ignored while a service call is loading; EndDialog is what destroys the
			// dialog object.
			GetComponent<Animator>().Play("dialogOut");
		}
	}

	public void dlgReady()
	{
		// 用戶一定會先 call SetGuildId
		// 所以分開
		StartCoroutine(CheckSetGuildId());		
	}

	public void EndDialog()
	{
		Destroy(gameObject);
	}

	//=======================================
	//	 Public Method
	//=======================================
	private IEnumerator CheckSetGuildId()
	{
		// Polls every frame until SetGuildId has run, so the request never goes out with the
		// default id -1.
		while (!m_bSetGuildIdDone)
		{
			yield return new WaitForEndOfFrame();
		}

		CallService.Use(this).GetGuildInfoList(CBGetGuildInfoListDone, m_nGuildId);
	}

	public void SetGuildId(int nGuildId)
	{
		m_nGuildId = nGuildId;
		m_bSetGuildIdDone = true;
	}

	public IEnumerator UpdateGuildMemberInfoSlot()
	{
		while (!m_bSubStartDone)
		{
			yield return new WaitForEndOfFrame();
		}

		m_guildIcon.m_guildIconId = int.Parse(m_jsGuildInfo["emblem_id"].ToString());
		m_guildIcon.ShowGuildIconPic();
		m_textGuildName.Text = m_jsGuildInfo["name"].ToString();
		m_textLevel.Text = GameUtil.TEXT("guild_join_bar_level", m_jsGuildInfo["level"].ToString());

		// num_member and max_member fill the %d1 and %d2 placeholders; if the text is "%d1/%d2",
		// 12 and 30 give "12/30".
		int m_nCurrentMember = int.Parse(m_jsGuildInfo["num_member"].ToString());
		int m_nMaxMember = int.Parse(m_jsGuildInfo["max_member"].ToString());	
		string strMemberCapacity = GameUtil.TEXT("guild_join_bar_member");
		strMemberCapacity = strMemberCapacity.Replace("%d1", string.Empty + m_nCurrentMember);
		strMemberCapacity = strMemberCapacity.Replace("%d2", string.Empty + m_nMaxMember);
		m_textMember.Text = strMemberCapacity;

		// The member array length sets m_nDataCount, and each row reads its record from this array
		// by its ItemId.
		m_jsMemberInfo = m_jsGuildInfo["member"];
		m_nDataCount = m_jsMemberInfo.Count; 
		m_nNumColInRow = 1;

		InitItem(true);
	}

	//=======================================
	//	 Private & Protect Method
	//=======================================
	private void CBGetGuildInfoListDone(bool bAccess, string result)
	{
		if (bAccess)
		{
			JsonReader jr = new JsonReader(result);			
			JsonData jd = JsonMapper.ToObject(jr);
			// Any status other than "1" leaves the dialog empty without a message.
			if (jd["status"].ToString() == "1")
			{
				JsonData data = jd["data"];

				m_jsGuildInfo = data["guild_info"];
				
				StartCoroutine(UpdateGuildMemberInfoSlot());
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
