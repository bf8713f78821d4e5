/*
 * Shows pending requests to join the player's guild and lets the player accept or deny each.
 * GuildRequestBox keeps the request list and guild id, and its UpdateListItem passes each visible
 * row's entry, the guild id and a refresh callback to GuildRequestBar.InitData. An accept or deny
 * goes to the server, and the reply's data returns through that callback to
 * CheckUpdateGuildRequest, which rebuilds the list from it without another fetch. A guild id of 0
 * or below sends the player to the guild home instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class GuildRequestBar : GameListItem
{
	private JsonData m_jsData;

	private UserAvatar m_avatar;

	private HudInput m_btAdd;

	private HudInput m_btDel;

	private int m_nRequestId;

	private Action<int, JsonData> m_actRefreashListCB;

	private TextMesh textName;

	private TypogenicText textLevel;

	private TypogenicText textLoginTime;

	private TypogenicText textHeroLevel;

	private StarShow m_starShow;

	private int m_nGuildId;

	private void Start()
	{
		BtInit();
	}

	private void Update()
	{
	}

	/// <summary>
	/// Fills a reused row from one request entry, with child lookups cached on the first call. The
	/// hero panel appears only when hff is non-null, and both buttons only when MyGuildPos is not
	/// 0.
	/// </summary>
	public void InitData(JsonData jsDat, int nGuildId, Action<int, JsonData> RefreashListCB)
	{
		m_jsData = jsDat;
		m_nGuildId = nGuildId;
		BtInit();
		JsonData jsLeadHero = m_jsData["hff"];
		if (textName == null)
		{
			textName = base.transform.Find("player_info/text_name").GetComponent<TextMesh>();
			textLevel = base.transform.Find("player_info/text_level").GetComponent<TypogenicText>();
			textLoginTime = base.transform.Find("player_info/text_login_time").GetComponent<TypogenicText>();
			textHeroLevel = base.transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
			m_starShow = base.transform.Find("hero_info/star").GetComponent<StarShow>();
			m_avatar = base.transform.Find("player_info/icon").GetComponent<UserAvatar>();
		}
		m_avatar.m_avatarId = int.Parse(m_jsData["pic_id"].ToString());
		m_avatar.strUrl = m_jsData["fbid"].ToString();
		m_avatar.ShowPic();
		textName.text = m_jsData["dn"].ToString();
		textLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_jsData["lv"].ToString();
		textLoginTime.Text = GameUtil.TEXT("last_login", m_jsData["last_connect"].ToString());
		string strHeroId = "0";
		int nHeroExp = 0;
		if (jsLeadHero != null)
		{
			base.transform.Find("hero_info").gameObject.SetActive(true);
			strHeroId = jsLeadHero["hid"].ToString();
			nHeroExp = int.Parse(jsLeadHero["exp"].ToString());
			JsonData skl = jsLeadHero["sk"];
			JsonData eqpList = jsLeadHero["eq"];
			GameCharacterData gameCharacterData = HeroDataBase.CharData("he" + strHeroId);
			textHeroLevel = base.transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
			// The level shown is GetLevel's result plus one, e.g. 4 is shown as 5.
			textHeroLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + (gameCharacterData.GetLevel(nHeroExp) + 1);
			base.transform.Find("hero_info/icon").GetComponent<SpriteRenderer>().sprite = gameCharacterData.GetCharIcon();
			base.transform.Find("hero_info/element").GetComponent<SpriteRenderer>().sprite = gameCharacterData.GetElementIcon();
			// Rank maps to 1 to 7 stars from common to ultra; an unknown rank keeps 1.
			int nNumOfStar = 1;
			if (gameCharacterData.Rank.Equals("common"))
			{
				nNumOfStar = 1;
			}
			if (gameCharacterData.Rank.Equals("basic"))
			{
				nNumOfStar = 2;
			}
			if (gameCharacterData.Rank.Equals("special"))
			{
				nNumOfStar = 3;
			}
			if (gameCharacterData.Rank.Equals("rare"))
			{
				nNumOfStar = 4;
			}
			if (gameCharacterData.Rank.Equals("legend"))
			{
				nNumOfStar = 5;
			}
			if (gameCharacterData.Rank.Equals("mega"))
			{
				nNumOfStar = 6;
			}
			if (gameCharacterData.Rank.Equals("ultra"))
			{
				nNumOfStar = 7;
			}
			m_starShow.ShowStar(nNumOfStar);
		}
		else
		{
			base.transform.Find("hero_info").gameObject.SetActive(false);
		}
		if (GamePlay.data.Player.MyGuildPos == 0)
		{
			base.transform.Find("bt_del").gameObject.SetActive(false);
			base.transform.Find("bt_add").gameObject.SetActive(false);
		}
		else
		{
			base.transform.Find("bt_del").gameObject.SetActive(true);
			base.transform.Find("bt_add").gameObject.SetActive(true);
		}
		// Sent with accept or deny to name this request.
		m_nRequestId = int.Parse(m_jsData["request_id"].ToString());
		m_actRefreashListCB = RefreashListCB;
	}

	/// <summary>
	/// Finds the buttons once and wires their handlers; called from both Start and InitData so the
	/// buttons exist whichever runs first.
	/// </summary>
	private void BtInit()
	{
		if (m_btAdd == null)
		{
			m_btAdd = base.transform.Find("bt_add").GetComponent<HudInput>();
			m_btAdd.SetMouseUpCallback(OnAddButtonClick);
		}
		if (m_btDel == null)
		{
			m_btDel = base.transform.Find("bt_del").GetComponent<HudInput>();
			m_btDel.SetMouseUpCallback(OnDelButtonClick);
		}
	}

	private void OnAddButtonClick(GameObject go)
	{
		CallService.Use(this).AcceptGuildRequest(CBLoadDone, m_nGuildId, m_nRequestId);
	}

	private void OnDelButtonClick(GameObject go)
	{
		CallService.Use(this).DenyGuildRequest(CBLoadDone, m_nGuildId, m_nRequestId);
	}

	/// <summary>
	/// On status "1", a req_accept of false tells the player the requester already has a guild; the
	/// list callback runs in both cases with the reply's data.
	/// </summary>
	private void CBLoadDone(bool bAccess, string result)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData js = JsonMapper.ToObject(reader);
			if (js["status"].ToString() == "1")
			{
				JsonData jsData = js["data"];
				if (GameUtil.JsonDataContainsKey(jsData, "req_accept"))
				{
					if (!bool.Parse(jsData["req_accept"].ToString()))
					{
						GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("request_already_have_guild"), null, "UI_12");
					}
				}
				m_actRefreashListCB?.Invoke(m_nGuildId, jsData);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
public class GuildRequestBox : GameListView
{
	private JsonData m_jsRequestList;

	/// <summary>
	/// Stays -1 until SetGuildId; any value of 0 or below leads to the guild home call.
	/// </summary>
	private int m_nGuildId = -1;

	private bool m_bSubStartDone;

	protected override void SubStart()
	{
		m_bSubStartDone = true;
	}

	public override void UpdateListItem(GameListItem goList)
	{
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
			return;
		}
		goList.gameObject.SetActive(true);
		goList.GetComponent<GuildRequestBar>().InitData(m_jsRequestList[goList.ItemId], m_nGuildId, RefreashListCB);
	}

	public override GameObject GetListItem()
	{
		return (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/guild/guild_request_bar"));
	}

	private void Update()
	{
	}

	/// <summary>
	/// Waits for SubStart, then sets the row count and header text from the request list, publishes
	/// the count to GuildJoinedDialog's static fields and rebuilds.
	/// </summary>
	public IEnumerator UpdateGuildRequest()
	{
		while (!m_bSubStartDone)
		{
			yield return new WaitForEndOfFrame();
		}
		m_nDataCount = m_jsRequestList.Count;
		m_fOffsetY = 0.1f;
		m_nNumColInRow = 1;
		TypogenicText tNumText = base.transform.Find("DLG/bg/text_youhave").GetComponent<TypogenicText>();
		tNumText.Text = GameUtil.TEXT("guild_request_num", m_jsRequestList.Count).ToUpper();
		GuildJoinedDialog.m_nNumberGuildRequest = m_jsRequestList.Count;
		GuildJoinedDialog.bInitNumberGuildRequest = true;
		InitItem(true);
	}

	/// <summary>
	/// Hands the accept/deny reply straight to CheckUpdateGuildRequest, so the list is rebuilt from
	/// it without a new request.
	/// </summary>
	private void RefreashListCB(int nGuildId, JsonData js)
	{
		CheckUpdateGuildRequest(nGuildId, true, js);
	}

	public void SetGuildId(int nGuildId)
	{
		m_nGuildId = nGuildId;
	}

	/// <summary>
	/// Stores the id first; with js null it fetches the list when the id is positive, and with js
	/// given it reads request_list and myinfo from it. In both cases an id of 0 or below calls
	/// GuildHome with SceneGuild's landing callback instead.
	/// </summary>
	public void CheckUpdateGuildRequest(int nGuildId, bool bForceStart = false, JsonData js = null)
	{
		if (bForceStart && m_bSubStartDone)
		{
			m_Drag.SetStart();
		}
		SetGuildId(nGuildId);
		if (js == null)
		{
			if (m_nGuildId > 0)
			{
				CallService.Use(this).GetGuildRequestList(CBGetGuildRequestListDone, m_nGuildId);
			}
			else
			{
				CallService.Use(this).GuildHome(SceneGuild.CBSeclectLandingDialog);
			}
			return;
		}
		if (m_nGuildId > 0)
		{
			m_jsRequestList = js["request_list"];
			// Guild info is reset when myinfo is absent.
			if (GameUtil.JsonDataContainsKey(js, "myinfo"))
			{
				JsonData myGuildData = js["myinfo"];
				GamePlay.data.Player.UpdateMyGuildInfo(myGuildData);
			}
			else
			{
				GamePlay.data.Player.ResetMyGuildInfo();
			}
			StartCoroutine(UpdateGuildRequest());
		}
		else
		{
			CallService.Use(this).GuildHome(SceneGuild.CBSeclectLandingDialog);
		}
	}

	/// <summary>
	/// Reads the data field of a successful reply the same way CheckUpdateGuildRequest reads its js
	/// argument; other statuses change nothing.
	/// </summary>
	private void CBGetGuildRequestListDone(bool bAccess, string result)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData js = JsonMapper.ToObject(reader);
			if (js["status"].ToString() == "1")
			{
				JsonData jsData = js["data"];
				m_jsRequestList = jsData["request_list"];
				if (GameUtil.JsonDataContainsKey(jsData, "myinfo"))
				{
					JsonData myGuildData = jsData["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(myGuildData);
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				StartCoroutine(UpdateGuildRequest());
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
