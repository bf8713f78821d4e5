/*
 * Runs a purchase dialog for one item, where the player picks a quantity on a slider and pays in
 * gold, arena points or guild points. InitItem must run first: it looks up the child widgets,
 * stores the item and picks the currency in m_nBuyType. Start disables both buttons until dlgReady
 * turns them on. Each frame Update reads the slider into m_nNumBuy, redraws the count and the
 * total price, and on the buy button checks the balance and sends a BuyItem request. CBBuy applies
 * the returned save data and starts the equip-check coroutine, whose callback closes the dialog
 * and runs the action given to SetBuyCallback.
 */
using System;
using UnityEngine;
using LitJson;

public class DialogBuy : GameDialog
{
	/// <summary>
	/// Item being bought. It is null until InitItem runs, and Update skips the quantity and price
	/// refresh while it is null.
	/// </summary>
	private GameItemData m_itmSelect;
	private TypogenicText m_textName;
	private TypogenicText m_textVolume;
	private TypogenicText m_textPrice;
	private TypogenicText m_textMin;
	private TypogenicText m_textCurrent;
	private TypogenicText m_textMax;
	private SpriteRenderer m_sprItm;
	private HudInput m_BtBuy;
	private HudInput m_BtCancel;
	private SlideTab m_SlideTab;
	private Action m_CBBuy;

	/// <summary>
	/// Quantity to buy. It is recomputed every frame from the slider and capped at the item's
	/// MaxNum.
	/// </summary>
	private int m_nNumBuy = 1;
	private GameObject m_goldIcon;
	private GameObject m_arenaIcon;
	private GameObject m_guildPointicon;
	/// <summary>
	/// Chosen only in InitItem. Update uses it both for the affordability check and for the price
	/// it shows.
	/// </summary>
	private int m_nBuyType = 0; // 0 = gold ; 1 = arena ; 2 = guild

	/// <summary>
	/// Filled in just before a request is sent, so CBBuy can tell which currency was spent when the
	/// reply arrives later.
	/// </summary>
	string strAnalyticCurrency = "";
	float fAnalyticCurrencyAmount = 0;
	string strAnalyticItemType = "";
	string strAnalyticItemId = "";

	private void Start()
	{
		m_BtBuy = transform.Find("DLG/bt_yes").GetComponent<HudInput>();
		m_BtCancel = transform.Find("DLG/bt_no").GetComponent<HudInput>();
		m_SlideTab = transform.Find ("DLG/scale_bar").GetComponent<SlideTab>();
		// Both buttons stay inert until dlgReady enables them.
		m_BtBuy.m_bEnable = false;
		m_BtCancel.m_bEnable = false;
	}
		
	private void Update()
	{
		// While a server call is running, or before dlgReady, clicks are cleared rather than kept,
		// so they cannot act once the call ends.
		if (CallService.Use(this).IsLoading() || !bReady)
		{
			m_BtBuy.ClearBtn();
			m_BtCancel.ClearBtn();
			return;
		}

		if (m_BtBuy.Up)
		{
			if(m_nBuyType == 0){//gold
				// The balance check is local and compares the whole total, so 3 items at 50 gold
				// need at least 150.
				if (GamePlay.data.Player.Gold >= m_nNumBuy * m_itmSelect.BuyPrice)
				{
					//Analytic event
					strAnalyticCurrency = "Gold";
					fAnalyticCurrencyAmount = m_nNumBuy * m_itmSelect.BuyPrice;
					strAnalyticItemType = m_itmSelect.Type;
					strAnalyticItemId = m_itmSelect.Name + "X" + m_nNumBuy.ToString();

					CallService.Use(this).BuyItem(CBBuy, string.Empty+m_itmSelect.ID, string.Empty+ m_nNumBuy);
				}
				else {				
					// Closing the box leads straight to the gold purchase screen. The arena and
					// guild branches pass no callback.
					GameUtil.ShowMessageBox (string.Empty, "Not enough money", ()=>{
						Purchase.ShowPurchaseGold();
					}, "UI_12");
				}
			}
			else if(m_nBuyType == 1){//arena
				if (GamePlay.data.Player.ArenaPoint >= m_nNumBuy * m_itmSelect.ArenaPrice)
				{
					//Analytic event
					strAnalyticCurrency = "ArenaPoint";
					fAnalyticCurrencyAmount = m_nNumBuy * m_itmSelect.ArenaPrice;
					strAnalyticItemType = m_itmSelect.Type;
					strAnalyticItemId = m_itmSelect.Name + "X" + m_nNumBuy.ToString();

					CallService.Use(this).BuyItem(CBBuy, string.Empty+m_itmSelect.ID, string.Empty+ m_nNumBuy);
				}
				else {
					GameUtil.ShowMessageBox (string.Empty, "Not enough arena point", null, "UI_12");
				}
			}
			else if(m_nBuyType == 2){//guild
				if (GamePlay.data.Player.MyGuildPoint >= m_nNumBuy * m_itmSelect.GuildPointPrice())
				{
					//Analytic event
					strAnalyticCurrency = "GuildPoint";
					fAnalyticCurrencyAmount = m_nNumBuy * m_itmSelect.GuildPointPrice();
					strAnalyticItemType = m_itmSelect.Type;
					strAnalyticItemId = m_itmSelect.Name + "X" + m_nNumBuy.ToString();

					// Only guild purchases pass the extra "guild" argument to BuyItem.
					CallService.Use(this).BuyItem(CBBuy, string.Empty+m_itmSelect.ID, string.Empty+ m_nNumBuy, "guild");
				}
				else {
					GameUtil.ShowMessageBox (string.Empty, "Not enough guild point", null, "UI_12");
				}
			}
		}

		if (m_BtCancel.Up)
		{
			GetComponent<Animator>().Play("dialogOut");
		}

		// Clearing after handling means each press is acted on in one frame only.
		m_BtBuy.ClearBtn();
		m_BtCancel.ClearBtn();

		if (m_itmSelect != null)
		{
			// Slider steps start at 0, so step 0 buys 1. With MaxNum 5, step 9 gives 10 and is
			// capped to 5.
			m_nNumBuy = 1 + m_SlideTab.GetCurrentStep();
			if (m_nNumBuy > m_itmSelect.MaxNum) {
				m_nNumBuy = m_itmSelect.MaxNum;
			}
			string strMsg = GameUtil.TEXT("PIECS_buy_sell");
			// The localized text carries a %d placeholder that is replaced with the count.
			m_textCurrent.Text = strMsg.Replace("%d", string.Empty+m_nNumBuy);
		
			//update price
			int nPrice = 0;
			if(m_nBuyType == 0){//gold
				nPrice = m_nNumBuy * m_itmSelect.BuyPrice;
				m_textPrice.Text = string.Empty+nPrice;
				// The price turns red when the total exceeds the balance and white otherwise. Only
				// the bottom-left colour corner is changed.
				if (GamePlay.data.Player.Gold < m_nNumBuy * m_itmSelect.BuyPrice) {
					m_textPrice.ColorBottomLeft = Color.red;
				} else {
					m_textPrice.ColorBottomLeft = Color.white;
				}
			}
			else if(m_nBuyType == 1){//arena
				nPrice = m_nNumBuy * m_itmSelect.ArenaPrice;
				m_textPrice.Text = string.Empty+nPrice;
				if (GamePlay.data.Player.ArenaPoint < m_nNumBuy * m_itmSelect.ArenaPrice) {
					m_textPrice.ColorBottomLeft = Color.red;
				} else {
					m_textPrice.ColorBottomLeft = Color.white;
				}
			}
			else if(m_nBuyType == 2){//guild
				nPrice = m_nNumBuy * m_itmSelect.GuildPointPrice();
				m_textPrice.Text = string.Empty+nPrice;
				if (GamePlay.data.Player.MyGuildPoint < m_nNumBuy * m_itmSelect.GuildPointPrice()) {
					m_textPrice.ColorBottomLeft = Color.red;
				} else {
					m_textPrice.ColorBottomLeft = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// shopMode "guild" takes effect only for items that report IsGuildShopItem. Otherwise the
	/// item's Type decides between arena and gold.
	/// </summary>
	public void InitItem(GameItemData itmSelected, string shopMode = "")
	{
		m_textName = transform.Find("DLG/text_header").GetComponent<TypogenicText>();
		m_textVolume = transform.Find("DLG/description_text").GetComponent<TypogenicText>();
		m_textPrice = transform.Find("DLG/text_buy_price").GetComponent<TypogenicText>();
		m_goldIcon = transform.Find("DLG/text_buy_price/icon_coin").gameObject;
		m_arenaIcon = transform.Find("DLG/text_buy_price/icon_arena").gameObject;
		m_guildPointicon = transform.Find("DLG/text_buy_price/icon_guild_point").gameObject;
		m_textMin = transform.Find("DLG/text_min").GetComponent<TypogenicText>();
		m_textCurrent = transform.Find("DLG/text_current_have").GetComponent<TypogenicText>();
		m_textMax = transform.Find("DLG/text_max").GetComponent<TypogenicText>();
		m_SlideTab = transform.Find ("DLG/scale_bar").GetComponent<SlideTab>();
		m_sprItm = transform.Find("DLG/img_pic").GetComponent<SpriteRenderer>();

		m_itmSelect = itmSelected;

		// Guild is tested first, then any Type containing "arena", and every other item falls back
		// to gold.
		if(itmSelected.IsGuildShopItem() && shopMode.Equals("guild")){
			m_textPrice.Text = string.Empty+m_itmSelect.GuildPointPrice();
			m_goldIcon.SetActive(false);
			m_arenaIcon.SetActive(false);
			m_guildPointicon.SetActive(true);
			m_nBuyType = 2;
			// On a fresh dialog m_nNumBuy is still 1 here, so this first colour reflects a single
			// unit.
			if (GamePlay.data.Player.MyGuildPoint < m_nNumBuy * m_itmSelect.GuildPointPrice())
			{
				m_textPrice.ColorBottomLeft = Color.red;
			}
			else
			{
				m_textPrice.ColorBottomLeft = Color.white;
			}
		} else if(itmSelected.Type.Contains("arena")){
			m_textPrice.Text = string.Empty+m_itmSelect.ArenaPrice;
			m_goldIcon.SetActive(false);
			m_arenaIcon.SetActive(true);
			m_guildPointicon.SetActive(false);
			m_nBuyType = 1;
			if (GamePlay.data.Player.ArenaPoint < m_nNumBuy * m_itmSelect.ArenaPrice)
			{
				m_textPrice.ColorBottomLeft = Color.red;
			}
			else
			{
				m_textPrice.ColorBottomLeft = Color.white;
			}
		} else {
			m_nBuyType = 0;
			m_textPrice.Text = string.Empty+m_itmSelect.BuyPrice;
			m_goldIcon.SetActive(true);
			m_arenaIcon.SetActive(false);
			m_guildPointicon.SetActive(false);
			if (GamePlay.data.Player.Gold < m_nNumBuy * m_itmSelect.BuyPrice)
			{
				m_textPrice.ColorBottomLeft = Color.red;
			}
			else
			{
				m_textPrice.ColorBottomLeft = Color.white;
			}
		}


		m_sprItm.sprite = m_itmSelect.GetItemSprite ();

		m_textName.Text = m_itmSelect.Title.ToUpper();
		m_textVolume.Text = string.Empty;
		string strMsg = GameUtil.TEXT("PIECS_buy_sell");
		m_textMin.Text = strMsg.Replace("%d", "1");
		m_textMax.Text = strMsg.Replace("%d", string.Empty+m_itmSelect.MaxNum);
		m_textCurrent.Text = strMsg.Replace("%d", string.Empty+m_nNumBuy);
		transform.Find ("DLG/img_pic/star").GetComponent<StarShow> ().ShowStar (m_itmSelect.Star ());

		// The slider gets MaxNum steps, which pairs with the 1 + step mapping in Update.
		m_SlideTab.SetMaxStep (m_itmSelect.MaxNum);

		// With MaxNum of 1 or less there is no quantity to choose, so the slider and the min, max
		// and count labels are hidden.
		if ((int)itmSelected.MaxNum <= 1) {
			m_textMin.gameObject.SetActive (false);
			m_textMax.gameObject.SetActive (false);
			m_textCurrent.gameObject.SetActive (false);
			m_SlideTab.gameObject.SetActive (false);
		} 
	}

	public void SetBuyCallback(Action cbBuy)
	{
		m_CBBuy = cbBuy;
	}

	/// <summary>
	/// A false access flag shows a server-failure box. A reply whose status is not "1" is ignored
	/// and the dialog stays open.
	/// </summary>
	private void CBBuy(bool access, string result)
	{
		if (access) {
			JsonReader reader = new JsonReader (result);
			JsonData jData = JsonMapper.ToObject (reader);
			if (jData ["status"].ToString () == "1") {

				// update character data
				JsonData data = jData ["data"];

				//Analytic event
				if(strAnalyticCurrency.Equals("Gold")){
					SendAnalytic.SendBuyItem(string.Empty+m_itmSelect.ID, m_itmSelect.BuyPrice, m_nNumBuy);				
				}else if(strAnalyticCurrency.Equals("ArenaPoint")){
					SendAnalytic.SendBuyArenaItem(string.Empty+m_itmSelect.ID, m_itmSelect.ArenaPrice, m_nNumBuy);				
				}else if(strAnalyticCurrency.Equals("GuildPoint")){
					SendAnalytic.SendBuyArenaItem(string.Empty+m_itmSelect.ID, m_itmSelect.GuildPointPrice(), m_nNumBuy);
					if(GameUtil.JsonDataContainsKey(data, "myinfo")){
						JsonData myinfo = data["myinfo"];
						GamePlay.data.Player.UpdateMyGuildInfo(myinfo);
					}
					else {
						GamePlay.data.Player.ResetMyGuildInfo();
					}

				}



				// The save is updated before the equip-check coroutine starts.
				GamePlay.data.UpdateGameSave(data);

				// The dialog does not close here; closing waits for the coroutine's completion
				// callback.
				StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_12");
		}
	}

	/// <summary>
	/// Once this runs, Update stops discarding input and the slider and both buttons respond.
	/// </summary>
	public override void dlgReady(){
		bReady = true;
		m_SlideTab.Ready ();
		m_BtBuy.m_bEnable = true;
		m_BtCancel.m_bEnable = true;
	}

	/// <summary>
	/// Runs after the equip check. It plays the close animation and the sound, then notifies the
	/// caller, if a callback was set.
	/// </summary>
	private void CBDoneCheckIsItemEquiped()
	{
		GetComponent<Animator>().Play("dialogOut");

		SceneManage.PlaySound("buySell", false);

		if(m_CBBuy!=null)
			m_CBBuy ();
	}
}
