/*
 * Runs a dialog that sells a guild item slot back for guild points, with the quantity picked on a
 * slider up to the slot's Count. InitItem stores the slot and the guild id and fills the labels.
 * Update recomputes the count and the total each frame and sends GuildSellItem when the sell
 * button is released. On a successful reply CBSell refreshes or clears the player's guild info and
 * hands the reply's data object to the SetSellCallback action before closing. It neither touches
 * the game save nor runs an equip check.
 */
using System;
using UnityEngine;
using LitJson;

public class DialogGuildSell : GameDialog
{
	private GuildItemSlot m_itmSelect;
	private TypogenicText m_textName;
	private TypogenicText m_textVolume;
	private TypogenicText m_textPrice;
	private TypogenicText m_textMin;
	private TypogenicText m_textCurrent;
	private TypogenicText m_textMax;
	private SpriteRenderer m_sprItm;
	private HudInput m_BtSell;
	private HudInput m_BtCancel;
	private SlideTab m_SlideTab;
	private Action<JsonData> m_CBSell;

	private int m_nNumSell = 1;

	string strAnalyticCurrency = "";
	float fAnalyticCurrencyAmount = 0;
	string strAnalyticItemType = "";
	string strAnalyticItemId = "";
	/// <summary>
	/// Guild id taken from InitItem and sent with every sell request.
	/// </summary>
	int m_nGuildId = 0;


	private void Start()
	{
		m_BtSell = transform.Find("DLG/bt_yes").GetComponent<HudInput>();
		m_BtCancel = transform.Find("DLG/bt_no").GetComponent<HudInput>();
		m_SlideTab = transform.Find ("DLG/scale_bar").GetComponent<SlideTab>();
	}
		
	private void Update()
	{
		// While a server call runs, pending clicks are cleared so they cannot fire afterwards.
		if (CallService.Use(this).IsLoading())
		{
			m_BtSell.ClearBtn();
			m_BtCancel.ClearBtn();
			return;
		}

		// There is no balance or ownership check here; the request is sent straight away with the
		// current count.
		if (m_BtSell.Up)
		{
			//Analytic event
			strAnalyticCurrency = "GuildPoint";
			fAnalyticCurrencyAmount = m_nNumSell * m_itmSelect.SellPrice;
			strAnalyticItemType = m_itmSelect.Type;
			strAnalyticItemId = m_itmSelect.Name + "X" + m_nNumSell.ToString();

			CallService.Use(this).GuildSellItem(CBSell, m_nGuildId, m_itmSelect.ItmId, string.Empty+ m_nNumSell);
		}

		if (m_BtCancel.Up)
		{
			GetComponent<Animator>().Play("dialogOut");
		}

		m_BtSell.ClearBtn();
		m_BtCancel.ClearBtn();

		if (m_itmSelect != null)
		{
			// The step starts at 0, so step 0 sells 1. It is capped at the slot's Count, so Count
			// 4 with step 6 gives 4.
			m_nNumSell = 1 + m_SlideTab.GetCurrentStep();
			if (m_nNumSell > m_itmSelect.Count) {
				m_nNumSell = m_itmSelect.Count;
			}
			m_textCurrent.Text = GameUtil.TEXT("PIECS_buy_sell", m_nNumSell);
			// The total is count times unit price, so 3 at 20 shows 60.
			m_textPrice.Text = string.Empty+(m_nNumSell * m_itmSelect.SellPrice);
		}
	}

	/// <summary>
	/// Must be called before the dialog is used, because Update's refresh needs the widgets and the
	/// slot looked up here.
	/// </summary>
	public void InitItem(GuildItemSlot itmSelected, int nGuildId)
	{
		m_textName = transform.Find("DLG/text_header").GetComponent<TypogenicText>();
		m_textVolume = transform.Find("DLG/description_text").GetComponent<TypogenicText>();
		m_textPrice = transform.Find("DLG/text_buy_price").GetComponent<TypogenicText>();
		m_textMin = transform.Find("DLG/text_min").GetComponent<TypogenicText>();
		m_textCurrent = transform.Find("DLG/text_current_have").GetComponent<TypogenicText>();
		m_textMax = transform.Find("DLG/text_max").GetComponent<TypogenicText>();
		m_SlideTab = transform.Find ("DLG/scale_bar").GetComponent<SlideTab>();
		m_sprItm = transform.Find("DLG/img_pic").GetComponent<SpriteRenderer>();

		m_itmSelect = itmSelected;
		m_nGuildId = nGuildId;

		m_sprItm.sprite = m_itmSelect.GetItemSprite ();

		m_textName.Text = m_itmSelect.Title.ToUpper();
		m_textVolume.Text = string.Empty;
		m_textPrice.Text = string.Empty+m_itmSelect.SellPrice;

		m_textMin.Text = GameUtil.TEXT ("PIECS_buy_sell", 1);
		m_textMax.Text = GameUtil.TEXT ("PIECS_buy_sell", m_itmSelect.Count);
		m_textCurrent.Text = GameUtil.TEXT("PIECS_buy_sell", m_nNumSell);

		transform.Find ("DLG/img_pic/star").GetComponent<StarShow> ().ShowStar (m_itmSelect.Star ());

		m_SlideTab.SetMaxStep (m_itmSelect.Count);

		// With one item or fewer held, the slider and the quantity labels are hidden.
		if (m_itmSelect.Count <= 1) {
			m_textMin.gameObject.SetActive (false);
			m_textMax.gameObject.SetActive (false);
			m_textCurrent.gameObject.SetActive (false);
			m_SlideTab.gameObject.SetActive (false);
		} 
	}

	public void SetSellCallback(Action<JsonData> cbSell)
	{
		m_CBSell = cbSell;
	}

	private void CBSell(bool access, string result)
	{
		if (access) {
			JsonReader reader = new JsonReader (result);
			JsonData jData = JsonMapper.ToObject (reader);
			// Any status other than "1" is ignored without a message. The callback receives the
			// data object before the close animation starts.
			if (jData ["status"].ToString () == "1") {

				// update character data
				JsonData data = jData ["data"];

				if(GameUtil.JsonDataContainsKey(data, "myinfo")){
					JsonData myinfo = data["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(myinfo);
				}
				else {
					GamePlay.data.Player.ResetMyGuildInfo();
				}

				if (m_CBSell != null)
					m_CBSell (data);



				GetComponent<Animator>().Play("dialogOut");

			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_12");
		}
	}

	/// <summary>
	/// Marks the dialog ready and activates the slider. No buttons are toggled here.
	/// </summary>
	public override void dlgReady(){
		bReady = true;
		m_SlideTab.Ready ();
	}
}
