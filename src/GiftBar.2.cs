/*
 * Shows one gift in the gift list and lets the player claim it. Init reads a JSON gift record and
 * fills the labels, icon, count and expiry date. Update sends a claim request when the accept
 * button is released and no request is pending, and refreshes the countdown unless the status is
 * 5. Update does nothing while the shared static GiftBox.m_ItmShow holds a popup, so every bar
 * pauses until it is cleared. CBClaimReward spawns that popup and hands the refreshed gift list to
 * the claim-done callback. Init must run before a countdown, because CountTime writes to a text
 * component that Init caches.
 */
using UnityEngine;
using LitJson;
using System;

public partial class GiftBar : GameListItem 
{
	/// <summary>
	/// Init fetches the same button again, so the bar works whether Start or Init runs first.
	/// </summary>
	void Start () {
		m_btAccept = this.transform.Find ("bt_quest").GetComponent<HudInput> ();
	}

	void Update () 
	{
		// A reward popup stored in the shared static field blocks both claiming and the countdown
		// on every bar.
		if (GiftBox.m_ItmShow == null)
		{
			if (m_btAccept.Up && !
				CallService.Use(this).IsLoading())
			{
				CallService.Use(this).ClaimReward(
					m_giftID, "gift_box", CBClaimReward);
			}

			if (m_nStatus != 5)
			{
				CountTime ();
			}
		}
		// This runs every frame, including frames where the popup blocks claims.
		m_btAccept.ClearBtn ();
	}

	void CBClaimReward(bool bAccess, string strResult)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader (strResult);
			JsonData jsRtn = JsonMapper.ToObject (reader);
			// Only status "1" counts as success; any other status changes nothing and shows no
			// message.
			if (jsRtn["status"].ToString() == "1")
			{
				JsonData jsData = jsRtn["data"];
				GamePlay.data.UpdateGameSave(jsData, true);

				// Show Item
				GiftBox.m_ItmShow = (GameObject)Instantiate (Resources.Load ("UI/itemPlay/itemDisplayEffect")
					, new Vector3 (0, 0, -6), Quaternion.identity);
				CraftItemDisplay item = GiftBox.m_ItmShow.GetComponent<CraftItemDisplay> ();
				item.SetItemData (m_strType, m_strItemId, m_nNumItm);
				// The popup's OK action is whatever SetAcceptCallBack stored, which may be null.
				item.m_cbOK = m_acClick;

				if (m_acClaimDone != null)
				{
					// Passes the server's updated gift list so the owner can rebuild its rows.
					m_acClaimDone (jsData ["gift_box"]);
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox (
				GameUtil.TEXT("ERROR"),
				GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	void CountTime()
	{
		// Both times are compared in UTC; m_refreshDate is already UTC from Init, and DateTime.Now
		// is local.
		DateTime now = System.TimeZoneInfo.ConvertTimeToUtc (DateTime.Now);
		DateTime result = TimeZoneInfo.ConvertTimeToUtc(m_refreshDate);
		long ticks = result.Ticks - now.Ticks;
		TimeSpan overRange = new TimeSpan(ticks);

		string strUse = string.Empty;
		// A negative span always has Days below 1, so expired gifts reach the TotalSeconds check.
		if (overRange.Days < 1)
		{
			// < 1 day
			if (overRange.TotalSeconds < 0)
			{
				txtTimeLeft.ColorBottomLeft = Color.red;
				strUse = GameUtil.TEXT("gift_box_expire");
			}
			else
			{
				// Example: 5400 seconds left gives TotalHours 1.5, Minutes 30 and Seconds 0, so
				// the text reads "1 : 30 : 00".
				strUse += (int)(overRange.TotalHours) + " : ";
				strUse += (overRange.Minutes).ToString ("00") + " : ";
				strUse += string.Format ("{0:00}", overRange.Seconds);
			}
		}
		else 
		{
			// Example: 1 day 20 hours left gives Days 1, so "%d" becomes "1".
			strUse = GameUtil.TEXT ("gift_box_time_num").Replace ("%d", string.Empty + overRange.Days);
		}
		txtTimeLeft.Text = strUse;
	}

	public void Init(JsonData js)
	{
		// Text components are looked up only on the first Init, so a reused row keeps its cached
		// references.
		if (txtTimeLeft == null)
		{
			txtTimeHeader = this.transform.Find ("text_time_left").GetComponent<TypogenicText> ();
			txtTimeLeft = this.transform.Find ("text_time_count").GetComponent<TypogenicText> ();
			txtTag = this.transform.Find ("text_tag").GetComponent<TypogenicText> ();
			textName = this.transform.Find ("text_name").GetComponent<TypogenicText> ();
			startCl = txtTimeLeft.ColorBottomLeft;

			txtNum = this.transform.Find ("text_num").GetComponent<TypogenicText> ();
			sprRender = this.transform.Find ("item").GetComponent<SpriteRenderer> ();
			m_btAccept = this.transform.Find("bt_quest").GetComponent<HudInput>();
		}

		// Set Tag
		m_giftID = js ["gift_id"].ToString();
		m_strType = js ["name"].ToString ();
		string strTag = string.Empty;
		if (GameUtil.JsonDataContainsKey(js, "desc_key"))
		{
			strTag = js ["desc_key"].ToString ();

			//giftbox_from_herolvmax
			if (strTag.Contains("giftbox_from_herolvmax"))
			{
				// Example: "giftbox_from_herolvmax_12" gives id "12" and hero "he12". The tag
				// becomes "giftbox_from_herolvmax" and is formatted with that hero's title.
				string strId = strTag.Replace ("giftbox_from_herolvmax_", string.Empty);
				GameCharacterData charData = HeroDataBase.CharData ("he" + strId);
				strTag = strTag.Replace ("_" + strId, string.Empty);
				txtTag.Text = GameUtil.TEXT (strTag, charData.Title);
			}
			else
			{
				txtTag.Text = GameUtil.TEXT (strTag);
			}
		}

		// The default icon scale is 0.4; the slot types and "social" override it below.
		sprRender.gameObject.transform.localScale = new Vector3 (0.4f, 0.4f, 0.4f);

		// Only the "item" and "hero" types assign m_strItemId.
		if (m_strType.Equals ("item"))
		{
			m_strItemId = js ["item_id"].ToString ().ToUpper ();
			sprRender.sprite = HeroDataBase.Item (m_strItemId).GetItemSprite ();
		}

		if (m_strType.Equals ("i_slot"))
		{
			textName.Text = GameUtil.TEXT ("item_slot").ToUpper();
			sprRender.gameObject.transform.localScale = new Vector3 (0.35f, 0.35f, 0.35f);
			sprRender.sprite = GameObject.Find ("special_item/i_slot").GetComponent<SpriteRenderer> ().sprite;
		}

		if (m_strType.Equals ("h_slot"))
		{
			textName.Text = GameUtil.TEXT ("hero_slot");
			sprRender.gameObject.transform.localScale = new Vector3 (0.35f, 0.35f, 0.35f);
			sprRender.sprite = GameObject.Find ("special_item/h_slot").GetComponent<SpriteRenderer> ().sprite;
		}

		if (m_strType.Equals ("hero"))
		{
			m_strItemId = js ["hero_id"].ToString();
			string strHeroId = "he" + m_strItemId;
			sprRender.sprite = HeroDataBase.CharData (strHeroId).GetCharIcon ();
		}

		if (m_strType.Equals ("gems"))
		{
			sprRender.sprite = GameObject.Find ("special_item/diamond").GetComponent<SpriteRenderer> ().sprite;
		}

		if (m_strType.Equals ("money"))
		{
			sprRender.sprite = GameObject.Find ("special_item/money").GetComponent<SpriteRenderer> ().sprite;
		}

		if (m_strType.Equals ("player_en"))
		{
			sprRender.sprite = GameObject.Find ("special_item/energy").GetComponent<SpriteRenderer> ().sprite;
		}

		if (m_strType.Equals ("arena_en"))
		{
			sprRender.sprite = GameObject.Find ("special_item/arena").GetComponent<SpriteRenderer> ().sprite;
		}

		if (m_strType.Equals ("arn_point"))
		{
			sprRender.sprite = GameObject.Find ("special_item/arenap").GetComponent<SpriteRenderer> ().sprite;
		}

		// The header is "friend" for social gifts, otherwise "invite" for the invite tag,
		// otherwise "event".
		if (m_strType.Equals ("social"))
		{
			textName.Text = GameUtil.TEXT ("gift_box_item_header_friend");
			sprRender.gameObject.transform.localScale = new Vector3 (0.6f, 0.6f, 0.6f);
			sprRender.sprite = GameObject.Find ("special_item/social").GetComponent<SpriteRenderer> ().sprite;
		}
		else if (strTag == "giftbox_from_invite")
		{
			textName.Text = GameUtil.TEXT ("gift_box_item_header_invite");
		}
		else
		{
			textName.Text = GameUtil.TEXT ("gift_box_item_header_event");
		}

		// expire_on is read as seconds since the Unix epoch, so m_refreshDate is a UTC time.
		DateTime tick = new DateTime (1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		double dTimeLeft = double.Parse (js ["expire_on"].ToString());
		m_refreshDate = tick.AddSeconds (dTimeLeft);

		m_nStatus = int.Parse (js ["status"].ToString());
		m_btAccept.gameObject.SetActive (true);
		// Status 5 means complete and hides the timer. Status 2 or a negative expire_on means
		// expired and hides the button. Anything else shows the countdown.
		if (m_nStatus == 5)
		{
			// complete
			txtTimeHeader.Text = string.Empty;
			txtTimeLeft.Text = string.Empty;
		}
		else if (dTimeLeft < 0 || m_nStatus == 2)
		{
			// Over
			txtTimeLeft.Text = " " + GameUtil.TEXT("gift_box_expire");
			m_btAccept.gameObject.SetActive (false);
		}
		else
		{
			CountTime ();
		}

		// show item number
		string strItmNum = js ["con"].ToString();
		txtNum.Text = "X " + strItmNum;
		// The label shows the raw "con" text, but m_nNumItm stays 0 if that text is not an
		// integer.
		int.TryParse (strItmNum, out m_nNumItm);
	}

	System.Action m_acClick;
	public void SetAcceptCallBack(System.Action cb)
	{
		m_acClick = cb;
	}

	System.Action<JsonData> m_acClaimDone;
	public void SetClaimDoneCallBack(System.Action<JsonData> cb)
	{
		m_acClaimDone = cb;
	}
	
	internal float Bottom ()
	{
		// Returns the height of the "bg" sprite's bounds, in world units.
		m_splUse = this.transform.Find ("bg").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}
}
