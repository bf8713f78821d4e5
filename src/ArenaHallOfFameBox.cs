/*
 * Dialog that shows the top three guilds and top three arena players for each season (keys "q1" to
 * "q4") of a chosen year. Start caches the UI references once the asset loader is ready, and
 * dlgReady asks the server for the current year. The reply handler fills per-season arrays, shows
 * the first season and lays out the season and year buttons. Year arrows request a neighbouring
 * year clamped to the server's range, while season buttons redraw from the cached arrays without a
 * new request. The close button plays "dialogOut"; EndDialog then destroys the object and runs the
 * callback given to SetCloseCB.
 */
using System;
using LitJson;
using UnityEngine;

public class ArenaHallOfFameBox : MonoBehaviour {
	/// <summary>
	/// Number of rank slots per box; the per-season data arrays use a literal 3 for the same size
	/// and a literal 4 for the season count.
	/// </summary>
	const int NUM_RESULT_QUALI = 3;

	HudInput m_btClose;
	HudInput m_btPreviousYear;
	HudInput m_btNextYear;
	TypogenicText m_yearText;
	HudInput[] m_btSeason;

	System.Action m_acClose = null;

	int m_nSelectYear;
	/// <summary>
	/// Both stay -1 until the first reply, and UpdateHallOfFameYear clamps only against positive
	/// bounds, so no clamping happens before then.
	/// </summary>
	int m_nStartYear = -1;
	int m_nEndYear = -1;

	int m_nSelectSeason;
	int m_nNumSeason;

	JsonData m_jsHallOfFame;
	/// <summary>
	/// Each of these jagged arrays is indexed [season 0..3][rank 0..2] and is rebuilt on every
	/// reply; the m_arrHaveRank arrays mark which slots the reply actually filled.
	/// </summary>
	int[][] m_arrGuildId;
	int[][] m_arrGuildEmblem;
	int[][] m_arrGuildLeaderNation;
	string[][] m_arrGuildName;
	bool[][] m_arrHaveRankGuild;


	int[][] m_arrPlayerId;
	int[][] m_arrPlayerIcon;
	string[][] m_arrPlayerFBID;
	int[][] m_arrPlayerNation;
	string[][] m_arrPlayerName;
	bool[][] m_arrHaveRankPlayer;


	TextMesh[] m_textGuildName = new TextMesh[NUM_RESULT_QUALI];
	GuildEmblem[] m_guildIcon = new GuildEmblem[NUM_RESULT_QUALI];
	NationalityFlag[] m_nationalityGuild = new NationalityFlag[NUM_RESULT_QUALI];
	GameObject[] m_gGuildRank = new GameObject[NUM_RESULT_QUALI];

	TextMesh[] m_textPlayerName = new TextMesh[NUM_RESULT_QUALI];
	UserAvatar[] m_playerIcon = new UserAvatar[NUM_RESULT_QUALI];
	NationalityFlag[] m_nationalityPlayer = new NationalityFlag[NUM_RESULT_QUALI];
	GameObject[] m_gPlayerRank = new GameObject[NUM_RESULT_QUALI];


	// Use this for initialization
	void Start () {
		// While the loader is not ready, Start leaves m_btClose null, so Update calls Start again
		// on the first frame the loader is ready.
		if (! ABLoader.IsReady()) {
			return;
		}

		// reference
		m_btClose = transform.Find ("DLG/bt_close").GetComponent<HudInput> ();

		for(int i = 0; i < NUM_RESULT_QUALI; i++) {
			int nResultIndex = i+1;
			m_textGuildName[i] = transform.Find ("DLG/guildBox/rank"+nResultIndex+"/guild_icon/text_guild_name").GetComponent<TextMesh> ();
			m_guildIcon[i] = transform.Find ("DLG/guildBox/rank"+nResultIndex+"/guild_icon").GetComponent<GuildEmblem> ();
			m_nationalityGuild[i] = transform.Find ("DLG/guildBox/rank"+nResultIndex+"/flag").GetComponent<NationalityFlag> ();
			m_gGuildRank[i] = transform.Find ("DLG/guildBox/rank"+nResultIndex).gameObject;
			m_gGuildRank[i].SetActive(false);

			m_textPlayerName[i] = transform.Find ("DLG/individualBox/rank"+nResultIndex+"/icon/text_name").GetComponent<TextMesh> ();
			m_playerIcon[i] = transform.Find ("DLG/individualBox/rank"+nResultIndex+"/icon/").GetComponent<UserAvatar> ();
			m_nationalityPlayer[i] = transform.Find ("DLG/individualBox/rank"+nResultIndex+"/flag").GetComponent<NationalityFlag> ();
			m_gPlayerRank[i] = transform.Find ("DLG/individualBox/rank"+nResultIndex).gameObject;
			m_gPlayerRank[i].SetActive(false);
		}

		m_btPreviousYear = transform.Find ("DLG/yearBox/arrow_back").GetComponent<HudInput> ();
		m_btPreviousYear.SetMouseUpCallback (OnClickChangeYear);

		m_btNextYear = transform.Find ("DLG/yearBox/arrow_next").GetComponent<HudInput> ();
		m_btNextYear.SetMouseUpCallback (OnClickChangeYear);

		m_yearText = transform.Find ("DLG/yearBox/text").GetComponent<TypogenicText> ();

		m_btSeason = new HudInput[4];
		for(int i = 0; i < 4; i++) {
			int nSeasonIndex = i+1;
			m_btSeason[i] = transform.Find ("DLG/seasonBox/bt_s"+nSeasonIndex).GetComponent<HudInput> ();
			m_btSeason[i].SetMouseUpCallback (OnClickChangeSeason);
		}
	}

	// Update is called once per frame
	void Update () {
		if (! ABLoader.IsReady()) {
			return;
		}


		// A null m_btClose is the only sign that Start has not yet finished.
		if(m_btClose == null) {
			Start ();
		}

		if(m_btClose.Up) {
			GetComponent<Animator> ().Play ("dialogOut");
		}
	}

	#region Network Callback

	void CBGetHallOfFameDone(bool bAccess, string result) {
		if (bAccess) {
			var jd = new JsonReader (result);
			var js = JsonMapper.ToObject (jd);
			if (js ["status"].ToString () == "1") {
				var data = js ["data"];
				GamePlay.data.UpdateGameSave(data, true);

				UpdateHallOfFameInfo(data);
			}
		} else {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	#endregion 



	void UpdateHallOfFameInfo(JsonData js) {

		m_jsHallOfFame = js["hall_of_fame"];
		m_nSelectYear = int.Parse (m_jsHallOfFame ["year"].ToString ());
		m_nStartYear = int.Parse (m_jsHallOfFame ["fame_start"].ToString ());
		m_nEndYear = int.Parse (m_jsHallOfFame ["fame_end"].ToString ());

		// m_nNumSeason decides how many season buttons are shown; it ends up as the larger of the
		// guild and arena season counts.
		m_nNumSeason = 0;
		int nMaxSeasonGuild = 0;
		int nMaxSeasonPlayer = 0;

		bool bHasGuild = GameUtil.JsonDataContainsKey(m_jsHallOfFame, "guild");
		bool bHasArena = GameUtil.JsonDataContainsKey(m_jsHallOfFame, "arena");
		// A year with neither guild nor arena data triggers a new request for the last available
		// year. If that year is empty too, it is shown with no ranks.
		if(!bHasGuild && !bHasArena && m_nSelectYear != m_nEndYear) {
			m_nSelectYear = m_nEndYear;
			CallService.Use (this).ArenaHallOfFame (m_nSelectYear, CBGetHallOfFameDone);
			return;
		}

		m_yearText.Text = "" + m_nSelectYear;


		// Guild
		{
			m_arrGuildId = new int[4][];
			m_arrGuildEmblem = new int[4][];
			m_arrGuildLeaderNation = new int[4][]; 
			m_arrGuildName = new string[4][];
			m_arrHaveRankGuild = new bool[4][];

			int nSeaonIndex = 0;
			string strSeasonKey = string.Empty;
			JsonData jdGuild = null;
			if(bHasGuild) {
				jdGuild = m_jsHallOfFame["guild"];
				// The count of season entries is only a starting value; the loop below raises it
				// to the highest season that has a rank. Example: guild data holding only "q3"
				// gives Count 1, then 3, so buttons 1 to 3 are shown.
				nMaxSeasonGuild = jdGuild.Count;
			}

			for(int i = 0; i < 4; i++) {
				nSeaonIndex = i+1;
				strSeasonKey = "q"+nSeaonIndex;

				m_arrGuildId[i] = new int[3];
				m_arrGuildEmblem[i] = new int[3];
				m_arrGuildLeaderNation[i] = new int[3];
				m_arrGuildName[i] = new string[3];
				m_arrHaveRankGuild[i] = new bool[3];

				if(bHasGuild && GameUtil.JsonDataContainsKey(jdGuild, strSeasonKey)) {
					JsonData jdSeason = jdGuild[strSeasonKey];
					for(int j = 0; j < jdSeason.Count; j++) {
						// Server ranks are 1-based and turned into slot indexes 0..2, so only
						// ranks 1 to 3 fit; two entries with the same rank leave the later one in
						// the slot.
						int nRank = int.Parse(jdSeason[j]["rank"].ToString()) - 1;
						m_arrGuildId[i][nRank] = int.Parse(jdSeason[j]["guild_id"].ToString());
						m_arrGuildEmblem[i][nRank] = int.Parse(jdSeason[j]["guild_emblem"].ToString());
						m_arrGuildLeaderNation[i][nRank] = int.Parse(jdSeason[j]["leader_n_id"].ToString());
						m_arrGuildName[i][nRank] = jdSeason[j]["guild_name"].ToString();
						m_arrHaveRankGuild[i][nRank] = true;

						if(nMaxSeasonGuild < nSeaonIndex) {
							nMaxSeasonGuild = nSeaonIndex;
						}
					}
				}
			}
		}

		// Player
		{
		m_arrPlayerId = new int[4][];
		m_arrPlayerIcon = new int[4][];
		m_arrPlayerFBID = new string[4][];
		m_arrPlayerNation = new int[4][];
		m_arrPlayerName = new string[4][];
		m_arrHaveRankPlayer = new bool[4][];


			int nSeaonIndex = 0;
			string strSeasonKey = string.Empty;
			JsonData jdPlayer = null;
			if(bHasArena) {
				jdPlayer = m_jsHallOfFame["arena"];
				// Same counting as for guilds, done separately for arena players.
				nMaxSeasonPlayer = jdPlayer.Count;
			}

			for(int i = 0; i < 4; i++) {
				nSeaonIndex = i+1;
				strSeasonKey = "q"+nSeaonIndex;

				m_arrPlayerId[i] = new int[3];
				m_arrPlayerIcon[i] = new int[3];
				m_arrPlayerFBID[i] = new string[3];
				m_arrPlayerNation[i] = new int[3];
				m_arrPlayerName[i] = new string[3];
				m_arrHaveRankPlayer[i] = new bool[3];

				if(bHasArena && GameUtil.JsonDataContainsKey(jdPlayer, strSeasonKey)) {
					JsonData jdSeason = jdPlayer[strSeasonKey];
					for(int j = 0; j < jdSeason.Count; j++) {	
						int nRank = int.Parse(jdSeason[j]["rank"].ToString()) - 1;
						m_arrPlayerId[i][nRank] = int.Parse(jdSeason[j]["players_id"].ToString());
						m_arrPlayerFBID[i][nRank] = jdSeason[j]["fbid"].ToString();
						m_arrPlayerIcon[i][nRank] = int.Parse(jdSeason[j]["pic_id"].ToString());
						m_arrPlayerNation[i][nRank] = int.Parse(jdSeason[j]["n_id"].ToString());
						m_arrPlayerName[i][nRank] = jdSeason[j]["display_name"].ToString();
						m_arrHaveRankPlayer[i][nRank] = true;
						if(nMaxSeasonPlayer < nSeaonIndex) {
							nMaxSeasonPlayer = nSeaonIndex;
						}
					}
				}
			}
		}

		// Example: guild seasons up to 2 and player seasons up to 3 give m_nNumSeason 3.
		if(nMaxSeasonGuild > m_nNumSeason) {
			m_nNumSeason = nMaxSeasonGuild;
		}
		if(nMaxSeasonPlayer > m_nNumSeason) {
			m_nNumSeason = nMaxSeasonPlayer;
		}



		// Each newly loaded year starts on its first season, and the button layout follows the new
		// season count and year bounds.
		UpdateHallOfFameSeason(0);
		UpdateSeasonButtonPos ();
		UpdateYearButtonPos ();
	}

	void UpdateHallOfFameYear(int nYear) {
		// Example: with fame_end E, pressing next on E asks for E+1, which is clamped back to E
		// and requested again.
		if (nYear > m_nEndYear && m_nEndYear > 0) {
			nYear = m_nEndYear;
		}
		if (nYear < m_nStartYear && m_nStartYear > 0) {
			nYear = m_nStartYear;
		}
		CallService.Use (this).ArenaHallOfFame (nYear, CBGetHallOfFameDone);
	}


	/// <summary>
	/// Handles events when year is changed
	/// </summary>
	public void OnClickChangeYear(GameObject go) {
		// The button is identified by its GameObject name, so the names must match the hierarchy
		// names used in Start.
		if(go.name.Equals("arrow_back")) {
			int nPreviewYear = m_nSelectYear - 1;

			UpdateHallOfFameYear(nPreviewYear);
		}
		else if(go.name.Equals("arrow_next")) {
			int nNextYear = m_nSelectYear + 1;
			
			UpdateHallOfFameYear(nNextYear);
		}
	}


	/// <summary>
	/// nSeason must be 0..3, and the rank arrays must already be filled, which happens only after a
	/// reply reaches UpdateHallOfFameInfo.
	/// </summary>
	void UpdateHallOfFameSeason(int nSeason) {
		m_nSelectSeason = nSeason;

		for(int i = 0; i < NUM_RESULT_QUALI; i++) {
			// Every slot is hidden first, so slots with no rank in this season stay hidden after
			// switching from a fuller season.
			m_gGuildRank[i].SetActive(false);
			m_gPlayerRank[i].SetActive(false);
			if(m_arrHaveRankGuild[nSeason][i]) {
				m_gGuildRank[i].SetActive(true);

				m_textGuildName[i].text = m_arrGuildName[nSeason][i];

				m_guildIcon[i].m_guildIconId = m_arrGuildEmblem[nSeason][i];
				m_guildIcon[i].ShowGuildIconPic();

				m_nationalityGuild[i].m_flagId = m_arrGuildLeaderNation[nSeason][i];
				m_nationalityGuild[i].ShowFlagPic();

			}
			if(m_arrHaveRankPlayer[nSeason][i]) {
				m_gPlayerRank[i].SetActive(true);
				
				m_textPlayerName[i].text = m_arrPlayerName[nSeason][i];
				
				m_playerIcon[i].m_avatarId = m_arrPlayerIcon[nSeason][i];
				// The avatar receives the "fbid" value from the reply as its URL field, together
				// with the numeric picture id.
				m_playerIcon[i].strUrl = m_arrPlayerFBID[nSeason][i];
				m_playerIcon[i].ShowPic();
				
				m_nationalityPlayer[i].m_flagId = m_arrPlayerNation[nSeason][i];
				m_nationalityPlayer[i].ShowFlagPic();
			}
		}

		UpdateSeasonButtonType ();
	}

	/// <summary>
	/// Handles events when season is changed
	/// </summary>
	public void OnClickChangeSeason(GameObject go) {
		for(int i = 0; i < m_btSeason.Length; i++) {
			int nSeasonIndex = i+1;
			// Button names "bt_s1" to "bt_s4" map to season indexes 0 to 3.
			if(go.name.Equals("bt_s"+nSeasonIndex)) {
				UpdateHallOfFameSeason(i);
				break;
			}
		}
	}

	void UpdateSeasonButtonType() {
		for(int i = 0; i < m_btSeason.Length; i++) {
			if(m_nSelectSeason == i) {
				// The selected season gets a full-opacity colour, and the others a darker colour
				// at 0.6 alpha.
				GameUtil.UpdateBtnSelected(m_btSeason[i], new Color(1f, 0.54f, 0.21f, 1f));
			}
			else {
				GameUtil.UpdateBtnSelected(m_btSeason[i], new Color(0.6f, 0.33f, 0.13f, 0.6f));
			}
		}
	}

	/// <summary>
	/// The first m_nNumSeason buttons are shown and centred on x: one at 0, two at -2 and 2, three
	/// at -3, 0 and 3, four at -4.5, -1.5, 1.5 and 4.5. With zero seasons every button is hidden,
	/// though the first is still moved to 0.
	/// </summary>
	void UpdateSeasonButtonPos() {
		for(int i = 0; i < m_btSeason.Length; i++) {
			if(i < m_nNumSeason) {
				m_btSeason[i].gameObject.SetActive(true);
			}
			else {
				m_btSeason[i].gameObject.SetActive(false);
			}
		}

		if(m_nNumSeason < 2) {
			m_btSeason[0].transform.localPosition = new Vector3(0f, m_btSeason[0].transform.localPosition.y, m_btSeason[0].transform.localPosition.z);
		}
		else if(m_nNumSeason < 3) {
			m_btSeason[0].transform.localPosition = new Vector3(-2f, m_btSeason[0].transform.localPosition.y, m_btSeason[0].transform.localPosition.z);
			m_btSeason[1].transform.localPosition = new Vector3(2f, m_btSeason[1].transform.localPosition.y, m_btSeason[1].transform.localPosition.z);
		}
		else if(m_nNumSeason < 4) {
			m_btSeason[0].transform.localPosition = new Vector3(-3f, m_btSeason[0].transform.localPosition.y, m_btSeason[0].transform.localPosition.z);
			m_btSeason[1].transform.localPosition = new Vector3(0f, m_btSeason[1].transform.localPosition.y, m_btSeason[1].transform.localPosition.z);
			m_btSeason[2].transform.localPosition = new Vector3(3f, m_btSeason[2].transform.localPosition.y, m_btSeason[2].transform.localPosition.z);
		}
		else {
			m_btSeason[0].transform.localPosition = new Vector3(-4.5f, m_btSeason[0].transform.localPosition.y, m_btSeason[0].transform.localPosition.z);
			m_btSeason[1].transform.localPosition = new Vector3(-1.5f, m_btSeason[1].transform.localPosition.y, m_btSeason[1].transform.localPosition.z);
			m_btSeason[2].transform.localPosition = new Vector3(1.5f, m_btSeason[2].transform.localPosition.y, m_btSeason[2].transform.localPosition.z);
			m_btSeason[3].transform.localPosition = new Vector3(4.5f, m_btSeason[3].transform.localPosition.y, m_btSeason[3].transform.localPosition.z);
		}
	}

	void UpdateYearButtonPos() {
		// Each arrow is hidden once the selected year reaches its bound, so the arrows cannot step
		// outside fame_start to fame_end.
		if (m_nSelectYear <= m_nStartYear) {
			m_btPreviousYear.gameObject.SetActive(false);
		}
		else {
			m_btPreviousYear.gameObject.SetActive(true);
		}

		if (m_nSelectYear >= m_nEndYear) {
			m_btNextYear.gameObject.SetActive(false);
		}
		else {
			m_btNextYear.gameObject.SetActive(true);
		}

	}

	/// <summary>
	/// Sets the close CB.
	/// </summary>
	/// <param name="ac">Ac.</param>
	public void SetCloseCB(System.Action ac)
	{
		m_acClose = ac;
	}

	/// <summary>
	/// User when finish Animation event.
	/// </summary>
	public void EndDialog() {
		// Unity destroys the object at the end of the frame, so the close callback still runs
		// after this call.
		Destroy (this.gameObject);
		if (m_acClose != null) {
			m_acClose();
		}
	}

	public void dlgReady() {
		// The request starts from the device's current local year; if that year has no guild or
		// arena data, the reply handler requests fame_end instead.
		var year = DateTime.Now.Year;
		m_nSelectYear = year;
		CallService.Use (this).ArenaHallOfFame (m_nSelectYear, CBGetHallOfFameDone);
	}
}
