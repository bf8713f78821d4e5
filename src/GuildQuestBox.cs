/*
 * Shows guild quests in two tabs, daily and weekly, and lets the player claim finished ones.
 * GuildQuestBox holds both quest lists from the server reply. Its UpdateListItem hands each
 * visible row's JSON entry, the active tab and a refresh callback to GuildQuestBar.Init. A claim
 * goes to the server, and on success the bar builds a reward display into the shared static
 * GuildQuestBox.m_ItmShow and leaves it inactive; bars' Update then sees it inactive and starts a
 * coroutine that reveals it after loading ends. The display's OK callback shows the second reward
 * if there is one, then reloads the list from the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class GuildQuestBar : GameListItem
{
	/// <summary>
	/// Refresh callback from the owning list, run when the last reward display of a claim is
	/// confirmed.
	/// </summary>
	private Action m_actRefreashListCB;

	private TypogenicText textQuestName;

	private TypogenicText textQuestTag;

	private TypogenicText textRewardCon1;

	private TypogenicText textRewardCon2;

	private GameObject goReward1;

	private GameObject goReward2;

	/// <summary>
	/// Reward type codes that CheckIconType maps to icons; a second code below 1 means the quest
	/// has only one reward.
	/// </summary>
	private int m_nRewardType1;

	private int m_nRewardType2;

	/// <summary>
	/// Reward type strings as received, passed to CraftItemDisplay.SetItemData when a claim
	/// succeeds.
	/// </summary>
	private string m_strRewardType1;

	private string m_strRewardType2;

	private SpriteRenderer m_sprItemIcon1;

	private SpriteRenderer m_sprItemIcon2;

	private string m_strItemId1;

	private string m_strItemId2;

	private bool isReceived;

	/// <summary>
	/// Reward amounts parsed from con1/con2; each stays 0 when its text is not an integer.
	/// </summary>
	private int m_nNumItm1;

	private int m_nNumItm2;

	private GameObject m_goRecieved;

	private HudInput m_btAccept;

	private HudInput m_btShortCut;

	private Guage m_guage;

	private JsonData m_jsShortCut;

	private string m_rewardID;

	/// <summary>
	/// Event mode sent with a claim, set in Init from the quest type.
	/// </summary>
	internal string m_strMode = string.Empty;

	private void Start()
	{
	}

	private void Update()
	{
		// Claims are taken only while no reward display is held in the shared static field, so a
		// second claim cannot start while one is pending or showing.
		if (GuildQuestBox.m_ItmShow == null)
		{
			// Ignored while a service call is still loading, so a repeated tap does not send a
			// second claim.
			if (m_btAccept.Up && !CallService.Use(this).IsLoading())
			{
				m_btAccept.ClearBtn();
				CallService.Use(this).ClaimReward(m_rewardID, m_strMode, CBClaimReward);
			}
		}
		else if (!GuildQuestBox.m_ItmShow.activeSelf)
		{
			// Reached each frame between CBClaimReward or ShowSecond creating the display inactive
			// and the coroutine activating it.
			StartCoroutine(WaitLoadReallyDone());
		}
		// Clears the press every frame, so a release that came while a display existed is dropped
		// rather than claimed later.
		m_btAccept.ClearBtn();
	}

	public override string GetName()
	{
		return "guildQuest_";
	}

	/// <summary>
	/// Rows are reused by the list, so child lookups are cached on the first call and every visible
	/// state is set again on each call. Example: status 0 with current_mision 3 and max_mission 5
	/// shows the gauge at 3 of 5 and no accept button; a non-zero status shows accept unless
	/// is_recieved is true.
	/// </summary>
	public void Init(JsonData jsDat, int nQuestType, Action RefreashListCB)
	{
		if (textQuestName == null)
		{
			textQuestName = base.transform.Find("text_name").GetComponent<TypogenicText>();
			textQuestTag = base.transform.Find("text_tag").GetComponent<TypogenicText>();
			goReward1 = base.transform.Find("rewards/reward_1").gameObject;
			goReward2 = base.transform.Find("rewards/reward_2").gameObject;
			m_sprItemIcon1 = base.transform.Find("rewards/reward_1/item").GetComponent<SpriteRenderer>();
			m_sprItemIcon2 = base.transform.Find("rewards/reward_2/item").GetComponent<SpriteRenderer>();
			textRewardCon1 = base.transform.Find("rewards/reward_1/text_num_itm").GetComponent<TypogenicText>();
			textRewardCon2 = base.transform.Find("rewards/reward_2/text_num_itm").GetComponent<TypogenicText>();
			m_btAccept = base.transform.Find("bt_accept").GetComponent<HudInput>();
			m_btShortCut = base.transform.Find("bt_shortcut").GetComponent<HudInput>();
			m_guage = base.transform.Find("LVbg").GetComponent<Guage>();
			m_goRecieved = base.transform.Find("text_recieved").gameObject;
		}
		// Quest types other than 0 and 1 leave m_strMode as it was.
		if (nQuestType == 0)
		{
			m_strMode = "gdq_events";
		}
		if (nQuestType == 1)
		{
			m_strMode = "gwq_events";
		}
		m_btAccept.Hide();
		m_btShortCut.Hide();
		m_btShortCut.SetMouseUpCallback(OnShortCut);
		m_guage.gameObject.SetActive(true);
		textQuestName.Text = jsDat["title"].ToString();
		textQuestTag.Text = jsDat["desc"].ToString();
		m_rewardID = jsDat["gift_id"].ToString();
		m_nRewardType1 = int.Parse(jsDat["reward_id1"].ToString());
		m_nRewardType2 = int.Parse(jsDat["reward_id2"].ToString());
		m_strRewardType1 = jsDat["reward_type1"].ToString();
		m_strRewardType2 = jsDat["reward_type2"].ToString();
		m_strItemId1 = jsDat["id1"].ToString();
		m_strItemId2 = jsDat["id2"].ToString();
		CheckIconType(m_nRewardType1, m_sprItemIcon1, m_strItemId1);
		textRewardCon1.Text = jsDat["con1"].ToString();
		int.TryParse(textRewardCon1.Text, out m_nNumItm1);
		// The second slot is hidden when reward_id2 is below 1, e.g. "0".
		if (IsHaveTwoReward())
		{
			goReward2.SetActive(true);
			CheckIconType(m_nRewardType2, m_sprItemIcon2, m_strItemId2);
			textRewardCon2.Text = jsDat["con2"].ToString();
			int.TryParse(textRewardCon2.Text, out m_nNumItm2);
		}
		else
		{
			goReward2.SetActive(false);
		}
		JsonData jsCheckMission = jsDat["check_mission"];
		int nCurrentMission = 0;
		int nMaxMission = 1;
		int nStatus = 0;
		// Each value keeps its default if its key is missing or unparsable, and so do all values
		// after it, since the first failure jumps to the catch; isReceived then keeps its value
		// from an earlier Init.
		try
		{
			nCurrentMission = int.Parse(jsCheckMission["current_mision"].ToString());
			nMaxMission = int.Parse(jsCheckMission["max_mission"].ToString());
			nStatus = int.Parse(jsCheckMission["status"].ToString());
			isReceived = bool.Parse(jsCheckMission["is_recieved"].ToString());
		}
		catch (Exception)
		{
		}
		m_goRecieved.SetActive(false);
		// Status 0 means the mission is still in progress: show progress and, when the entry has
		// one, a shortcut drawn disabled unless the checks below pass.
		if (nStatus == 0)
		{
			m_btAccept.Hide();
			m_guage.gameObject.SetActive(true);
			if (GameUtil.JsonDataContainsKey(jsDat, "shortcut"))
			{
				m_jsShortCut = jsDat["shortcut"];
				if (m_jsShortCut != null)
				{
					m_btShortCut.Show();
					m_btShortCut.m_bEnable = false;
					GameUtil.UpdateBtnSelected(m_btShortCut, GameUtil.colorDisable);
					// An "adv" shortcut needs its map's stage enabled; any other zone needs map
					// "70" passed; both need a character in the current team.
					if (m_jsShortCut["zone"].ToString().Equals("adv"))
					{
						GameStage gameStage = HeroDataBase.GetGameStageFromMapID(int.Parse(m_jsShortCut["map_id"].ToString()));
						if (gameStage.IsEnable() && !GamePlay.IsNoCharInCurrentTeam())
						{
							m_btShortCut.m_bEnable = true;
							GameUtil.UpdateBtnSelected(m_btShortCut, Color.white);
						}
					}
					else if (GamePlay.data.Player.IsPassedMap("70") && !GamePlay.IsNoCharInCurrentTeam())
					{
						m_btShortCut.m_bEnable = true;
						GameUtil.UpdateBtnSelected(m_btShortCut, Color.white);
					}
				}
			}
		}
		else if (isReceived)
		{
			// Finished and already claimed: show the received label and hide both button and
			// gauge.
			m_goRecieved.SetActive(true);
			m_btAccept.Hide();
			m_guage.gameObject.SetActive(false);
		}
		else
		{
			// Finished but not claimed: only the accept button.
			m_btAccept.Show();
			m_guage.gameObject.SetActive(false);
		}
		// The gauge is set in every state, showing the defaults 0 of 1 when check_mission could
		// not be read.
		m_guage.SetValue(nCurrentMission, nMaxMission, 0);
		m_guage.ShowImidiate();
		m_actRefreashListCB = RefreashListCB;
	}

	private bool IsHaveTwoReward()
	{
		return m_nRewardType2 >= 1;
	}

	/// <summary>
	/// Code 2 loads an item sprite by id, 3 a hero icon with "he" prefixed to the id ("12" becomes
	/// "he12"), and each other listed code copies a sprite from a scene object under special_item.
	/// Unlisted codes leave the sprite and scale from the row's earlier use.
	/// </summary>
	private void CheckIconType(int nRewardType, SpriteRenderer sprItemIcon, string id)
	{
		if (nRewardType == 2)
		{
			sprItemIcon.sprite = HeroDataBase.Item(id).GetItemSprite();
			sprItemIcon.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f);
		}
		if (nRewardType == 3)
		{
			string strHeroId = "he" + id;
			sprItemIcon.sprite = HeroDataBase.CharData(strHeroId).GetCharIcon();
			sprItemIcon.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		}
		if (nRewardType == 5)
		{
			sprItemIcon.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}
		if (nRewardType == 4)
		{
			sprItemIcon.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}
		if (nRewardType == 6)
		{
			sprItemIcon.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}
		if (nRewardType == 7)
		{
			sprItemIcon.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}
		if (nRewardType == 17)
		{
			sprItemIcon.sprite = GameObject.Find("special_item/guild_point").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		}
		if (nRewardType == 18)
		{
			sprItemIcon.sprite = GameObject.Find("special_item/my_guild_point").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		}
	}

	/// <summary>
	/// For "adv" it clears cached characters, derives zone, map and stage from map_id and sets the
	/// retry flag before fading to the area map; any other zone fades to the underworld scene.
	/// </summary>
	private void OnShortCut(GameObject go)
	{
		if (m_jsShortCut["zone"].ToString().Equals("adv"))
		{
			int nMap = int.Parse(m_jsShortCut["map_id"].ToString());
			ScenePrepareS.ClearCacheChar();
			HeroDataBase.CalZoneIDMapIDStageIDFromMapID(nMap);
			SceneAreaMap.s_bRetry = true;
			SceneManage.SetNextSceneNameFade("SceneAreaMap", false, false);
		}
		else
		{
			SceneManage.SetNextSceneNameFade("SceneUnderworld", false, false);
		}
	}

	/// <summary>
	/// On status "1" the save data is applied, then the first reward's display is created inactive
	/// so that Update starts WaitLoadReallyDone to show it; its OK chains to ShowSecond or straight
	/// to the list refresh. Other statuses do nothing.
	/// </summary>
	private void CBClaimReward(bool bAccess, string strResult)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader(strResult);
			JsonData js = JsonMapper.ToObject(reader);
			if (js["status"].ToString() == "1")
			{
				JsonData dataSave = js["data"];
				GamePlay.data.UpdateGameSave(dataSave, true);
				GameObject goItemDisplayPrefab = (GameObject)Resources.Load("UI/itemPlay/itemDisplayEffect");
				GuildQuestBox.m_ItmShow = UnityEngine.Object.Instantiate(goItemDisplayPrefab, new Vector3(0f, 0f, -12f), Quaternion.identity);
				CraftItemDisplay craftItemDisplay = GuildQuestBox.m_ItmShow.GetComponent<CraftItemDisplay>();
				craftItemDisplay.SetItemData(m_strRewardType1, m_strItemId1, m_nNumItm1);
				if (IsHaveTwoReward())
				{
					craftItemDisplay.m_cbOK = ShowSecond;
				}
				else
				{
					craftItemDisplay.m_cbOK = m_actRefreashListCB;
				}
				GuildQuestBox.m_ItmShow.SetActive(false);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	/// <summary>
	/// Waits until scene loading and service loading have both ended plus one more frame, then
	/// rewinds the particle system to time 0 before activating and playing it, so the effect starts
	/// from its beginning.
	/// </summary>
	private IEnumerator WaitLoadReallyDone()
	{
		while (SceneManage.m_bShowLoaing || CallService.Use(this).IsLoading())
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		GuildQuestBox.m_ItmShow.GetComponentInChildren<ParticleSystem>().Simulate(0f);
		GuildQuestBox.m_ItmShow.SetActive(true);
		GuildQuestBox.m_ItmShow.GetComponentInChildren<ParticleSystem>().Play();
	}

	/// <summary>
	/// Same as the first reward in CBClaimReward but for the second slot; its OK ends the chain
	/// with the list refresh.
	/// </summary>
	private void ShowSecond()
	{
		GameObject goItemDisplayPrefab = (GameObject)Resources.Load("UI/itemPlay/itemDisplayEffect");
		GuildQuestBox.m_ItmShow = UnityEngine.Object.Instantiate(goItemDisplayPrefab, new Vector3(0f, 0f, -12f), Quaternion.identity);
		CraftItemDisplay craftItemDisplay = GuildQuestBox.m_ItmShow.GetComponent<CraftItemDisplay>();
		craftItemDisplay.SetItemData(m_strRewardType2, m_strItemId2, m_nNumItm2);
		craftItemDisplay.m_cbOK = m_actRefreashListCB;
		GuildQuestBox.m_ItmShow.SetActive(false);
	}
}
public class GuildQuestBox : GameListView
{
	private JsonData m_jsQuestDailyList;

	private JsonData m_jsQuestWeeklyList;

	/// <summary>
	/// Selects the shown list: 0 daily, 1 weekly; starts at 0.
	/// </summary>
	private int m_nQuestType;

	private HudInput[] m_btType;

	private bool m_bSubStartDone;

	/// <summary>
	/// Reward display shared by all bars; null means no claim result is pending or showing, and
	/// SubStart resets it.
	/// </summary>
	public static GameObject m_ItmShow;

	protected override void SubStart()
	{
		// Only indices 0 and 1 are filled here, and each index equals the quest type its button
		// selects.
		int childCount = base.transform.Find("bottom_bar").childCount;
		m_btType = new HudInput[childCount];
		m_btType[0] = base.transform.Find("bottom_bar/bt_guild_daily").GetComponent<HudInput>();
		m_btType[0].SetMouseUpCallback(OnClickChangeMode);
		m_btType[1] = base.transform.Find("bottom_bar/bt_guild_weekly").GetComponent<HudInput>();
		m_btType[1].SetMouseUpCallback(OnClickChangeMode);
		m_ItmShow = null;
		// The list coroutine waits on this flag, so a rebuild requested before SubStart still runs
		// after the buttons are set up.
		m_bSubStartDone = true;
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// Pooled rows outside the data range are hidden.
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
			return;
		}
		goList.gameObject.SetActive(true);
		if (m_nQuestType == 0)
		{
			goList.GetComponent<GuildQuestBar>().Init(m_jsQuestDailyList[goList.ItemId], m_nQuestType, RefreashListCB);
		}
		else if (m_nQuestType == 1)
		{
			goList.GetComponent<GuildQuestBar>().Init(m_jsQuestWeeklyList[goList.ItemId], m_nQuestType, RefreashListCB);
		}
	}

	public override GameObject GetListItem()
	{
		return (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/guild/guild_quest_bar"));
	}

	private void Update()
	{
	}

	/// <summary>
	/// Does nothing when the tapped tab is already active; otherwise scrolls back to the start
	/// (once set up) and rebuilds.
	/// </summary>
	private void OnClickChangeMode(GameObject gObj)
	{
		if (gObj == m_btType[0].gameObject)
		{
			if (m_nQuestType != 0)
			{
				m_nQuestType = 0;
				if (m_bSubStartDone)
				{
					m_Drag.SetStart();
				}
				StartCoroutine(UpdateGuildQuestList());
			}
		}
		else if (gObj == m_btType[1].gameObject && m_nQuestType != 1)
		{
			m_nQuestType = 1;
			if (m_bSubStartDone)
			{
				m_Drag.SetStart();
			}
			StartCoroutine(UpdateGuildQuestList());
		}
	}

	private void UpdateButtonTypeSelected()
	{
		for (int i = 0; i < m_btType.Length; i++)
		{
			if (m_nQuestType == i)
			{
				GameUtil.UpdateBtnSelected(m_btType[i].gameObject, Color.white, false);
			}
			else
			{
				GameUtil.UpdateBtnSelected(m_btType[i].gameObject, new Color(0.6f, 0.6f, 0.6f, 0.6f), false);
			}
		}
	}

	/// <summary>
	/// Waits for SubStart before touching the layout, then takes the row count from the active list
	/// (0 for an unknown type), highlights the tab and rebuilds.
	/// </summary>
	public IEnumerator UpdateGuildQuestList()
	{
		while (!m_bSubStartDone)
		{
			yield return new WaitForEndOfFrame();
		}
		if (m_nQuestType == 0)
		{
			m_nDataCount = m_jsQuestDailyList.Count;
		}
		else if (m_nQuestType == 1)
		{
			m_nDataCount = m_jsQuestWeeklyList.Count;
		}
		else
		{
			m_nDataCount = 0;
		}
		m_fOffsetY = 0.1f;
		m_nNumColInRow = 1;
		UpdateButtonTypeSelected();
		InitItem(true);
	}

	/// <summary>
	/// Passes no data, so CheckUpdateQuestList fetches fresh lists from the server.
	/// </summary>
	private void RefreashListCB()
	{
		CheckUpdateQuestList(true, null);
	}

	/// <summary>
	/// With js null it requests the lists and CBGetGuildQuestDone finishes later; a given js must
	/// already be the object holding daily, weekly and optional myinfo, i.e. the data field of a
	/// reply.
	/// </summary>
	public void CheckUpdateQuestList(bool bForceStart = false, JsonData js = null)
	{
		if (bForceStart && m_bSubStartDone)
		{
			m_Drag.SetStart();
		}
		if (js == null)
		{
			CallService.Use(this).GuildQuestList(CBGetGuildQuestDone);
			return;
		}
		m_jsQuestDailyList = js["daily"]["list"];
		m_jsQuestWeeklyList = js["weekly"]["list"];
		if (GameUtil.JsonDataContainsKey(js, "myinfo"))
		{
			JsonData myGuildData = js["myinfo"];
			GamePlay.data.Player.UpdateMyGuildInfo(myGuildData);
		}
		else
		{
			GamePlay.data.Player.ResetMyGuildInfo();
		}
		StartCoroutine(UpdateGuildQuestList());
	}

	/// <summary>
	/// Same handling as CheckUpdateQuestList with data given, read from the reply's data field;
	/// other statuses leave the list unchanged.
	/// </summary>
	private void CBGetGuildQuestDone(bool bAccess, string result)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData js = JsonMapper.ToObject(reader);
			if (js["status"].ToString() == "1")
			{
				JsonData jsData = js["data"];
				m_jsQuestDailyList = jsData["daily"]["list"];
				m_jsQuestWeeklyList = jsData["weekly"]["list"];
				if (GameUtil.JsonDataContainsKey(jsData, "myinfo"))
				{
					JsonData myGuildData = jsData["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(myGuildData);
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				StartCoroutine(UpdateGuildQuestList());
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
