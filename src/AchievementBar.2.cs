/*
 * Shows one achievement row and lets the player claim its reward. Init fills the row's texts,
 * icon, progress gauge and button visibility from one JSON record. Update sends a claim through
 * CallService when the accept button is released. CBClaimReward applies the returned save data,
 * passes its "event" node to the callback set by SetAcceptCallBack, and stores a hidden reward
 * display in the static AchievementBox.m_ItmShow. Later frames see that display inactive and start
 * WaitLoadReallyDone, which reveals it once loading has finished. Because the field is static, a
 * pending display blocks claims on every bar.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

public partial class AchievementBar : MonoBehaviour
{
	/// <summary>
	/// Looks up the same children that Init also finds, so the fields are set whichever of the two
	/// runs first.
	/// </summary>
	private void Start()
	{
		m_btAccept = base.transform.Find("bt_accept").GetComponent<HudInput>();
		m_btShortCut = base.transform.Find("bt_shortcut").GetComponent<HudInput>();
		m_guage = base.transform.Find("LVbg").GetComponent<Guage>();
	}

	private void Update()
	{
		// New claims are accepted only while no reward display exists, whether or not it is shown.
		if (AchievementBox.m_ItmShow == null)
		{
			// The IsLoading check keeps a second claim from being sent while a request is still in
			// flight.
			if (m_btAccept.Up && !CallService.Use(this).IsLoading())
			{
				m_btAccept.ClearBtn();
				CallService.Use(this).ClaimReward(m_rewardID, m_strMode, CBClaimReward);
			}
		}
		else if (!AchievementBox.m_ItmShow.activeSelf)
		{
			// CallService.Use(this) creates the display inactive, so it stays hidden until this
			// coroutine activates it.
			StartCoroutine(WaitLoadReallyDone());
		}
		// Clears the button every frame, including frames where the press was ignored because a
		// display existed.
		m_btAccept.ClearBtn();
	}

	private void OnShortCut(GameObject go)
	{
		// Shortcuts for "adv" parse map_id as an integer, set the area-map retry flag and fade to
		// the area map. Any other zone goes to the underworld scene.
		if (m_jsShortCut["zone"].ToString().Equals("adv"))
		{
			int map_id = int.Parse(m_jsShortCut["map_id"].ToString());
			ScenePrepareS.ClearCacheChar();
			HeroDataBase.CalZoneIDMapIDStageIDFromMapID(map_id);
			SceneAreaMap.s_bRetry = true;
			SceneManage.SetNextSceneNameFade("SceneAreaMap");
		}
		else
		{
			SceneManage.SetNextSceneNameFade("SceneUnderworld");
		}
	}

	/// <summary>
	/// A failed request shows an error box. A successful reply whose status is not "1" changes
	/// nothing.
	/// </summary>
	private void CBClaimReward(bool bAccess, string strResult)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader(strResult);
			JsonData jsonData = JsonMapper.ToObject(reader);
			if (jsonData["status"].ToString() == "1")
			{
				JsonData jsonData2 = jsonData["data"];
				GamePlay.data.UpdateGameSave(jsonData2);
				// m_acClick is called without a null check, so SetAcceptCallBack must run before a
				// claim succeeds.
				m_acClick(jsonData2["event"]);
				GameObject original = (GameObject)Resources.Load("UI/itemPlay/itemDisplayEffect");
				AchievementBox.m_ItmShow = Instantiate(original, new Vector3(0f, 0f, -12f), Quaternion.identity);
				CraftItemDisplay component = AchievementBox.m_ItmShow.GetComponent<CraftItemDisplay>();
				component.SetItemData(m_strType, m_strItemId, m_nNumItm);
				// The display is kept inactive until WaitLoadReallyDone turns it on after loading
				// ends.
				AchievementBox.m_ItmShow.SetActive(false);
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	public void Init(JsonData js)
	{
		TypogenicText typogenicText = base.transform.Find("text_name").GetComponent<TypogenicText>();
		TypogenicText typogenicText2 = base.transform.Find("text_tag").GetComponent<TypogenicText>();
		TypogenicText typogenicText3 = base.transform.Find("text_num_itm").GetComponent<TypogenicText>();
		SpriteRenderer component = base.transform.Find("item").GetComponent<SpriteRenderer>();
		m_btAccept = base.transform.Find("bt_accept").GetComponent<HudInput>();
		m_btShortCut = base.transform.Find("bt_shortcut").GetComponent<HudInput>();
		m_guage = base.transform.Find("LVbg").GetComponent<Guage>();
		m_goRecieved = base.transform.Find("text_recieved").gameObject;
		m_btAccept.Hide();
		m_btShortCut.Hide();
		m_btShortCut.SetMouseUpCallback(OnShortCut);
		m_guage.gameObject.SetActive(true);
		m_rewardID = js["gift_id"].ToString();
		m_strType = js["reward_type"].ToString();
		typogenicText.Text = js["title"].ToString();
		typogenicText2.Text = js["desc"].ToString();
		float size = typogenicText.Size;
		// Titles longer than 35 characters are shrunk to 80 percent, truncated to an int. For
		// example, a size of 40 becomes 32.
		if (typogenicText.Text.Length > 35)
		{
			typogenicText.Size = (int)(size * 0.8f);
		}
		// Picks the icon by reward type. A type not listed here leaves the sprite and scale as
		// they were. The two guild point types use a larger scale of 0.46.
		if (m_strType.Equals("item"))
		{
			m_strItemId = js["reward_mission_item"].ToString();
			component.sprite = HeroDataBase.Item(m_strItemId).GetItemSprite();
			component.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
		}
		if (m_strType.Equals("hero"))
		{
			m_strItemId = js["reward_mission_hero"].ToString();
			// Hero icons are looked up with a "he" prefix, so a reward id of "12" becomes "he12".
			string id = "he" + m_strItemId;
			component.sprite = HeroDataBase.CharData(id).GetCharIcon();
			component.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
		}
		if (m_strType.Equals("gems"))
		{
			component.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
			component.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
		}
		if (m_strType.Equals("money"))
		{
			component.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
			component.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
		}
		if (m_strType.Equals("player_en"))
		{
			component.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
			component.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
		}
		if (m_strType.Equals("arena_en"))
		{
			component.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
			component.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
		}
		if (m_strType.Equals("guild_point"))
		{
			component.sprite = GameObject.Find("special_item/guild_point").GetComponent<SpriteRenderer>().sprite;
			component.transform.localScale = new Vector3(0.46f, 0.46f, 0.46f);
		}
		if (m_strType.Equals("my_guild_point"))
		{
			component.sprite = GameObject.Find("special_item/my_guild_point").GetComponent<SpriteRenderer>().sprite;
			component.transform.localScale = new Vector3(0.46f, 0.46f, 0.46f);
		}
		typogenicText3.Text = js["con"].ToString();
		// If "con" is not an integer, TryParse sets m_nNumItm to 0.
		int.TryParse(typogenicText3.Text, out m_nNumItm);
		JsonData jsonData = js["check_mission"];
		int num = 0;
		int num2 = 1;
		int num3 = 0;
		// The defaults are progress 0 of 1 with status 0. Parsing stops at the first missing or
		// invalid key, so values parsed before it are kept and isReceived keeps its previous
		// value.
		try
		{
			num = int.Parse(jsonData["current_mision"].ToString());
			num2 = int.Parse(jsonData["max_mission"].ToString());
			num3 = int.Parse(jsonData["status"].ToString());
			isReceived = bool.Parse(jsonData["is_recieved"].ToString());
		}
		catch (Exception)
		{
		}
		m_goRecieved.SetActive(false);
		// Status 0 means the mission is in progress: the gauge is shown, and a shortcut button may
		// be shown. A nonzero status shows the received label if the reward was received,
		// otherwise the accept button.
		if (num3 == 0)
		{
			m_btAccept.Hide();
			m_guage.gameObject.SetActive(true);
			if (GameUtil.JsonDataContainsKey(js, "shortcut"))
			{
				m_jsShortCut = js["shortcut"];
				if (m_jsShortCut != null)
				{
					m_btShortCut.Show();
					// The shortcut starts grey and disabled. It is enabled for an "adv" stage that
					// is enabled, or for other zones once map "70" is passed, and in both cases
					// only when the current team has a character.
					m_btShortCut.m_bEnable = false;
					GameUtil.UpdateBtnSelected(m_btShortCut, GameUtil.colorDisable);
					if (m_jsShortCut["zone"].ToString().Equals("adv"))
					{
						GameStage gameStageFromMapID = HeroDataBase.GetGameStageFromMapID(int.Parse(m_jsShortCut["map_id"].ToString()));
						if (gameStageFromMapID.IsEnable() && !GamePlay.IsNoCharInCurrentTeam())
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
			m_goRecieved.SetActive(true);
			m_btAccept.Hide();
			m_guage.gameObject.SetActive(false);
		}
		else
		{
			m_btAccept.Show();
			m_guage.gameObject.SetActive(false);
		}
		// The gauge value is set even when the gauge is hidden.
		m_guage.SetValue(num, num2, 0);
		m_guage.ShowImidiate();
	}

	/// <summary>
	/// Returns true only for a claimable row: the gauge was hidden by Init because the status was
	/// nonzero, and the reward has not been received.
	/// </summary>
	public bool IsEnableAndNotRecieve()
	{
		if (m_guage.gameObject.activeSelf)
		{
			return false;
		}
		if (isReceived)
		{
			return false;
		}
		return true;
	}

	public void SetAcceptCallBack(Action<JsonData> cb)
	{
		m_acClick = cb;
	}

	/// <summary>
	/// Returns the world-space height of the "bg" sprite's bounds and caches its renderer in
	/// m_splUse.
	/// </summary>
	internal float Bottom()
	{
		m_splUse = base.transform.Find("bg").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}

	/// <summary>
	/// Waits for both the loading screen and any pending call to end, then one more frame.
	/// Simulate(0) resets the particles before the object is activated and played.
	/// </summary>
	private IEnumerator WaitLoadReallyDone()
	{
		while (SceneManage.m_bShowLoaing || CallService.Use(this).IsLoading())
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		AchievementBox.m_ItmShow.GetComponentInChildren<ParticleSystem>().Simulate(0f);
		AchievementBox.m_ItmShow.SetActive(true);
		AchievementBox.m_ItmShow.GetComponentInChildren<ParticleSystem>().Play();
	}
}
