/*
 * Shows a guild's upkeep panel: its level, guild points held against points owed, the tax items
 * required at that level, and a button to buy an upkeep bypass. A caller passes guild data to
 * CheckUpdateUpkeepInfo, which stores it and asks the server for the bypass status. The reply
 * callback records the status and starts a coroutine. That coroutine waits for Start to finish
 * looking up the child widgets, then UpdateGuildUpkeepInfo fills them in. Pressing the bypass
 * button queries the status again: if no bypass is held it starts a purchase whose completion
 * re-queries the status, otherwise it only redraws. Server replies are JSON whose "status" field
 * must read "1" for anything to change.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;

public class GuildUpkeepBox : MonoBehaviour
{
	#region Field
	private int m_nGuildLv;
	/// <summary>
	/// Stays -1 until CheckUpdateUpkeepInfo supplies an id; the bypass button sends whatever this
	/// holds to the server.
	/// </summary>
	private int m_nGuildId = -1;
	private int m_nCurrentMember;
	private int m_nGuildPoint;
	private GuildItemInvetoryData m_GuildItemInvetory;

	private TypogenicText m_textLevel;
	private TypogenicText m_textGuildPointUpkeep;
	private TypogenicText m_textGuildPointUpkeepInfo;
	private SpriteRenderer[] m_sprUpkeepItm;
	private TypogenicText[] m_sprUpkeepItmTextNum;

	private HudInput m_btBypass;

	/// <summary>
	/// Set as the last step of Start; the redraw coroutine polls it so it never touches widget
	/// references that Start has not yet looked up.
	/// </summary>
	private bool m_bStartDone = false;
	/// <summary>
	/// Bypass status from the latest server reply; while true the bypass button is disabled.
	/// </summary>
	private bool m_bHaveBypass = false;
	#endregion

	#region Uniyt
	// Use this for initialization
	void Start ()
	{
		m_textLevel = transform.Find("text_guild_lv").GetComponent<TypogenicText>();
		m_textLevel.Text = string.Empty;
		m_textGuildPointUpkeep = transform.Find("upkeep_cost/text_guild_point").GetComponent<TypogenicText>();
		m_textGuildPointUpkeep.Text = string.Empty;
		m_textGuildPointUpkeepInfo = transform.Find("upkeep_cost/text_guild_point_cost_info").GetComponent<TypogenicText>();
		m_textGuildPointUpkeepInfo.Text = string.Empty;

		m_btBypass = transform.Find("bt_bypass_upkeep").GetComponent<HudInput>();
		// The button starts disabled and only becomes usable after the first redraw runs
		// UpdateButtonUpdateClickAble.
		m_btBypass.m_bEnable = false;
		m_btBypass.SetMouseUpCallback(CBBypassClick);

		m_bStartDone = true;
	}
	// Update is called once per frame
	void Update ()
	{
	}

	private void CBBypassClick(GameObject go)
	{
		Debug.Log("CBBypassClick");
		// The status is checked again before buying, so the shop opens only when the server
		// reports no bypass held.
		CallService.Use(this).CheckGuildBypassUpkeep(CBBypassUpkeepOpenShop, m_nGuildId);
	}
	#endregion

	#region Methods
	public void CheckUpdateUpkeepInfo(int nGuildLv,
		int nGuildId,
		int nCurrentMember,
		int nGuildPoint,
		GuildItemInvetoryData GuildItemInvetory)
	{
		m_nGuildLv = nGuildLv;
		m_nGuildId = nGuildId;
		m_nCurrentMember = nCurrentMember;
		m_nGuildPoint = nGuildPoint;
		m_GuildItemInvetory = GuildItemInvetory;
		// Nothing is drawn here; the panel redraws only when CBCheckUpdateUpkeepInfo receives a
		// successful reply, and a failed request shows an error box instead.
		CallService.Use(this).CheckGuildBypassUpkeep(CBCheckUpdateUpkeepInfo, m_nGuildId);
	}

	public IEnumerator CheckGetGuildUpkeepInfo()
	{
		while(!m_bStartDone)
		{
			yield return new WaitForEndOfFrame();
		}
		UpdateGuildUpkeepInfo();
	}

	public void UpdateGuildUpkeepInfo()
	{
		m_textLevel.Text = GameUtil.TEXT("guild_info_lv", m_nGuildLv);
		int nBase = GamePlay.data.Player.GuildPointTaxBase(m_nGuildLv);
		int nMember = GamePlay.data.Player.GuildPointTaxPerMember(m_nGuildLv);
		// Example: base 100, per-member 20 and 15 members give 100 + 20 * 15 = 400 points owed.
		int nUpkeep = nBase + (nMember * m_nCurrentMember);
		// When the points held fall short of the upkeep, the held amount is wrapped in a markup
		// colour tag so it stands out from the owed amount.
		if(m_nGuildPoint < nUpkeep)
		{
			m_textGuildPointUpkeep.Text = "<#FF0000FF>" + GameUtil.COMMA_NUM(m_nGuildPoint)
				+ "</> / " + GameUtil.COMMA_NUM(nUpkeep);
		}
		else
		{
			m_textGuildPointUpkeep.Text = GameUtil.COMMA_NUM(m_nGuildPoint) + " / "
				+ GameUtil.COMMA_NUM(nUpkeep);
		}
		string strText = GameUtil.TEXT("guild_upkeep_cost_info");
		// The localized text carries %d1 and %d2 placeholders, which are replaced by the
		// comma-formatted base cost and per-member cost.
		strText = strText.Replace("%d1", string.Empty + GameUtil.COMMA_NUM(nBase));
		strText = strText.Replace("%d2", string.Empty + GameUtil.COMMA_NUM(nMember));
		m_textGuildPointUpkeepInfo.Text = strText;

		// Both arrays are rebuilt and the ten slots looked up again on every redraw, by the child
		// names img_mat_1 to img_mat_10.
		m_sprUpkeepItm = new SpriteRenderer[10];
		m_sprUpkeepItmTextNum = new TypogenicText[10];
		for(int i = 0; i < 10; ++i)
		{
			m_sprUpkeepItm[i] = transform.Find("upkeep_mat/img_mat_" + (i + 1)).GetComponent<SpriteRenderer>();
			m_sprUpkeepItmTextNum[i] = transform.Find("upkeep_mat/img_mat_" + (i + 1) + "/text_num").GetComponent<TypogenicText>();
			Sprite sprItmIcon = GuildItemInvetoryData.GetTaxItmIcon(i, m_nGuildLv);
			string strItemUId = GuildItemInvetoryData.GetTaxItmUse(i, m_nGuildLv);
			// A slot with no tax icon at this level is hidden, and its sprite is still cleared to
			// null below.
			if(sprItmIcon == null)
			{
				m_sprUpkeepItm[i].gameObject.SetActive(false);
			}
			else
			{
				int nNumHas = m_GuildItemInvetory.getNumItm(strItemUId);
				int nNumUse = GuildItemInvetoryData.GetTaxItemIdNumUse(i, m_nGuildLv);
				m_sprUpkeepItmTextNum[i].Text = string.Empty + nNumHas + "/" + nNumUse;
				// Example: holding 3 against a need of 5 turns the count red and greys the icon to
				// 0.7; holding 5 against 5 keeps both white.
				if(nNumUse > nNumHas)
				{
					m_sprUpkeepItmTextNum[i].ColorBottomLeft = Color.red;
					m_sprUpkeepItm[i].color = new Color(0.7f, 0.7f, 0.7f);
				}
				else
				{
					m_sprUpkeepItmTextNum[i].ColorBottomLeft = Color.white;
					m_sprUpkeepItm[i].color = Color.white;
				}
				m_sprUpkeepItm[i].gameObject.SetActive(true);
			}
			m_sprUpkeepItm[i].sprite = sprItmIcon;
		}
		UpdateButtonUpdateClickAble();
	}

	private void UpdateButtonUpdateClickAble()
	{
		// The button is enabled only when MyGuildPos is nonzero and no bypass is held; otherwise
		// it is disabled and tinted a translucent grey.
		if(GamePlay.data.Player.MyGuildPos != 0 && !m_bHaveBypass)
		{
			m_btBypass.m_bEnable = true;
			GameUtil.UpdateBtnSelected(m_btBypass, Color.white);
		}
		else
		{
			m_btBypass.m_bEnable = false;
			GameUtil.UpdateBtnSelected(m_btBypass, new Color(0.6f, 0.6f, 0.6f, 0.6f));
		}
	}
	#endregion

	#region CallBack
	private void CBCheckUpdateUpkeepInfo(bool bAccess, string result)
	{
		if(bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			string statusVal = jsonData["status"].ToString();
			if(statusVal == "1")
			{
				JsonData dataVal = jsonData["data"];
				// bool.Parse accepts only "true" or "false", ignoring case, and throws on any
				// other text; a status other than "1" leaves the state as it was and triggers no
				// redraw.
				m_bHaveBypass = bool.Parse(dataVal["tax_free_status"].ToString());

				StartCheckGetGuildUpkeepInfo();
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),
				GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	private void CBBypassUpkeepOpenShop(bool bAccess, string result)
	{
		if(bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			string statusVal = jsonData["status"].ToString();
			if(statusVal == "1")
			{
				JsonData dataVal = jsonData["data"];
				m_bHaveBypass = bool.Parse(dataVal["tax_free_status"].ToString());
				if(!m_bHaveBypass)
				{
					//BUY
					Debug.Log("bypass upkeep");
					// On completion OndoneBuy asks for the status again through
					// CBCheckUpdateUpkeepInfo, which then redraws the panel with the new value.
					Purchase.PurchaseItemByProductName("bypass_upkeep1", OndoneBuy);
				}
				else
				{
					StartCheckGetGuildUpkeepInfo();
				}

			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),
				GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	private void StartCheckGetGuildUpkeepInfo()
	{
		StartCoroutine(CheckGetGuildUpkeepInfo());
	}

	private void OndoneBuy()
	{
		Debug.Log("buy bypass");
		CallService.Use(this).CheckGuildBypassUpkeep(CBCheckUpdateUpkeepInfo, m_nGuildId);


	}

	private void CBBuyBypass(bool bAccess, string result)
	{
		if(bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			string statusVal = jsonData["status"].ToString();
			if(statusVal == "1")
			{
				JsonData dataVal = jsonData["data"];
				StartCheckGetGuildUpkeepInfo();

			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),
				GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
	#endregion
}
