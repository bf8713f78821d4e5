/*
 * Fills one row of the guild join list from a JsonData guild record handed in by the list view.
 * Init wires the join and info buttons and caches the child text, emblem and flag components on
 * first use. It copies name, level, member counts, emblem id and flag id into them, and keeps the
 * guild id and a refresh callback. The join button sends a join request for that guild. On status
 * "1", the response's data object goes to the refresh callback so the owning list can rebuild. The
 * info button opens a member info box for the same guild id.
 */
using UnityEngine;
using LitJson;

public class GuildJoinListBar : GameListItem
{

	HudInput m_btInfo;
	HudInput m_btJoin;

	/// <summary>
	/// Supplied by Init; it receives the data object of a successful join response.
	/// </summary>
	System.Action<JsonData> m_actRefreashListCB;

	//data
	int m_nCurrentMember;
	int m_nMaxMember;

	/// <summary>
	/// The numeric fields of this record must be integer text, or the int.Parse calls in Init
	/// throw.
	/// </summary>
	JsonData m_jsGuildJoin;

	TextMesh txtName;
	TextMesh txtGuildName;
	TypogenicText txtLevel;
	TypogenicText txtMember;
	GuildEmblem guildIcon;
	NationalityFlag leaderFlag;

	int m_nGuildId;

	// Use this for initialization
	void Start () 
	{
		// BtInit is guarded, so running it from both Start and Init registers callbacks only once.
		BtInit();
	}
	
	void Update () 
	{

	}
	void OnBtInfo(GameObject go) {

	}
	void OnBtJoin(GameObject go)
	{

	}

	public override string GetName() {
		return "guildjoin_";
	}

	public void Init(JsonData js, System.Action<JsonData> RefreashListCB )
	{
		m_jsGuildJoin = js;
		BtInit();
		// All six lookups are assigned together, so one null check on txtName covers them.
		if( null == txtName ) {
			txtName = transform.Find ("dialog/text_name").GetComponent<TextMesh>();
			txtGuildName = transform.Find ("dialog/text_guild_name").GetComponent<TextMesh>();
			txtLevel = transform.Find ("dialog/text_lv").GetComponent<TypogenicText>();
			txtMember = transform.Find ("dialog/text_member").GetComponent<TypogenicText>();
			guildIcon = transform.Find ("dialog/guild_icon").GetComponent<GuildEmblem>();
			leaderFlag = transform.Find ("dialog/flag").GetComponent<NationalityFlag>();
		}
		txtName.text = m_jsGuildJoin["display_name"].ToString();
		txtGuildName.text = m_jsGuildJoin["name"].ToString();
		txtLevel.Text = GameUtil.TEXT("guild_join_bar_level",m_jsGuildJoin["level"].ToString());
		m_nCurrentMember = int.Parse( m_jsGuildJoin["num_member"].ToString() );
		m_nMaxMember = int.Parse( m_jsGuildJoin["max_member"].ToString() );

		// The join button shows only while a slot is free: 19 of 20 shows it, 20 of 20 hides it.
		if( m_nCurrentMember < m_nMaxMember )
		{
			m_btJoin.gameObject.SetActive(true);
		}
		else
		{
			m_btJoin.gameObject.SetActive(false);
		}
		// The localized template carries %d1 and %d2, which are replaced by the current and
		// maximum counts. A template "%d1/%d2" with 5 and 20 gives "5/20".
		string t = GameUtil.TEXT("guild_join_bar_member");
		t = t.Replace("%d1", "" + m_nCurrentMember);
		t = t.Replace("%d2", "" + m_nMaxMember);
		txtMember.Text = t;

		guildIcon.m_guildIconId = int.Parse( m_jsGuildJoin["emblem_id"].ToString() );
		guildIcon.ShowGuildIconPic();

		Debug.Log(m_jsGuildJoin["n_id"].ToString());
		leaderFlag.m_flagId = int.Parse(m_jsGuildJoin["n_id"].ToString());
		leaderFlag.ShowFlagPic();

		// Both button handlers use this id.
		m_nGuildId = int.Parse(m_jsGuildJoin["guild_id"].ToString());

		m_actRefreashListCB = RefreashListCB;
	}

	void OnJoinButtonClick(GameObject go)
	{
		CallService.Use (this).RequestToJoinGuild (CBRequestToJoinGuildDone, m_nGuildId);

	}
	void OnInfoButtonClick(GameObject go)
	{
		// The box is parented to the scene root, outside this row's hierarchy.
		GameObject goInfoBox = (GameObject) Instantiate(Resources.Load("UI/guild/guild_member_info_box"));
		goInfoBox.transform.parent = this.transform.root;
		goInfoBox.GetComponent<GuildMemberInfoBox>().SetGuildId(m_nGuildId);
	}


	void BtInit()
	{
		// The null checks keep each mouse-up callback from being registered twice.
		if( null == m_btJoin )
		{
			m_btJoin = transform.Find ("dialog/bt_join").GetComponent<HudInput>();
			m_btJoin.SetMouseUpCallback (OnJoinButtonClick);
		}
		if( null == m_btInfo )
		{
			m_btInfo = transform.Find ("dialog/bt_info").GetComponent<HudInput>();
			m_btInfo.SetMouseUpCallback (OnInfoButtonClick);
		}
	}

	void CBRequestToJoinGuildDone(bool bAccess, string result)
	{
		// A reply whose status is not "1" is ignored silently. Only a failed server access shows a
		// message box.
		if( bAccess ) {

			JsonReader reader = new JsonReader( result );

			JsonData jsData = JsonMapper.ToObject( reader );

			if( jsData["status"].ToString() == "1" )
			{
				JsonData jstr = jsData["data"];

				if( null != m_actRefreashListCB ) {
					m_actRefreashListCB(jstr);
				}
				
			}
		} else {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
