/*
 * Runs a dialog that sells part of an inventory slot for gold, with the quantity picked on a
 * slider up to the slot's Count. InitItem stores the slot and fills the labels. Update recomputes
 * the count and the price each frame and sends SellItem with the slot's InvId when the sell button
 * is released. On success CBSell applies the returned save data and starts the equip-check
 * coroutine. Its callback closes the dialog, sends the sale analytic, plays the sound and runs the
 * SetSellCallback action.
 */
using System;
using UnityEngine;
using LitJson;

public class DialogSell : GameDialog
{
	private ItemSlot m_itmSelect;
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
	private Action m_CBSell;

	private int m_nNumSell = 1;

	string strAnalyticCurrency = "";
	float fAnalyticCurrencyAmount = 0;
	string strAnalyticItemType = "";
	string strAnalyticItemId = "";


	private void Start()
	{
		m_BtSell = transform.Find("DLG/bt_yes").GetComponent<HudInput>();
		m_BtCancel = transform.Find("DLG/bt_no").GetComponent<HudInput>();
		m_SlideTab = transform.Find ("DLG/scale_bar").GetComponent<SlideTab>();
	}
		
	private void Update()
	{
		// While a server call runs, clicks are cleared so they cannot act afterwards.
		if (CallService.Use(this).IsLoading())
		{
			m_BtSell.ClearBtn();
			m_BtCancel.ClearBtn();
			return;
		}

		if (m_BtSell.Up)
		{
			//Analytic event
			strAnalyticCurrency = "Gold";
			fAnalyticCurrencyAmount = m_nNumSell * m_itmSelect.SellPrice;
			strAnalyticItemType = m_itmSelect.Type;
			strAnalyticItemId = m_itmSelect.Name + "X" + m_nNumSell.ToString();


			// The slot's InvId identifies which stack is sold.
			CallService.Use(this).SellItem(CBSell, m_itmSelect.InvId, string.Empty+ m_nNumSell);
		}

		if (m_BtCancel.Up)
		{
			GetComponent<Animator>().Play("dialogOut");
		}

		m_BtSell.ClearBtn();
		m_BtCancel.ClearBtn();

		if (m_itmSelect != null)
		{
			// Steps start at 0 and are capped at Count, so step 2 on a stack of 10 sells 3.
			m_nNumSell = 1 + m_SlideTab.GetCurrentStep();
			if (m_nNumSell > m_itmSelect.Count) {
				m_nNumSell = m_itmSelect.Count;
			}
			m_textCurrent.Text = GameUtil.TEXT("PIECS_buy_sell", m_nNumSell);
			// The price is the total, so 3 at 15 shows 45.
			m_textPrice.Text = string.Empty+(m_nNumSell * m_itmSelect.SellPrice);
		}
	}

	/// <summary>
	/// Must run before use, because it looks up the widgets that Update writes to every frame.
	/// </summary>
	public void InitItem(ItemSlot itmSelected)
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

		m_sprItm.sprite = m_itmSelect.GetItemSprite ();

		m_textName.Text = m_itmSelect.Title.ToUpper();
		m_textVolume.Text = string.Empty;
		m_textPrice.Text = string.Empty+m_itmSelect.SellPrice;

		m_textMin.Text = GameUtil.TEXT ("PIECS_buy_sell", 1);
		m_textMax.Text = GameUtil.TEXT ("PIECS_buy_sell", m_itmSelect.Count);
		m_textCurrent.Text = GameUtil.TEXT("PIECS_buy_sell", m_nNumSell);

		transform.Find ("DLG/img_pic/star").GetComponent<StarShow> ().ShowStar (m_itmSelect.Star ());

		m_SlideTab.SetMaxStep (m_itmSelect.Count);

		// The slider is hidden when the item cannot stack past 1 or when only one is held.
		if (itmSelected.ITEM.MaxNum <= 1 || m_itmSelect.Count <= 1) {
			m_textMin.gameObject.SetActive (false);
			m_textMax.gameObject.SetActive (false);
			m_textCurrent.gameObject.SetActive (false);
			m_SlideTab.gameObject.SetActive (false);
		} 
	}

	public void SetSellCallback(Action cbSell)
	{
		m_CBSell = cbSell;
	}

	private void CBSell(bool access, string result)
	{
		if (access) {
			JsonReader reader = new JsonReader (result);
			JsonData jData = JsonMapper.ToObject (reader);
			// A status other than "1" is ignored, and the dialog stays open.
			if (jData ["status"].ToString () == "1") {

				// update character data
				JsonData data = jData ["data"];

				GamePlay.data.UpdateGameSave(data);

				// Closing waits until the coroutine calls back.
				StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_12");
		}
	}

	public override void dlgReady(){
		bReady = true;
		m_SlideTab.Ready ();
	}

	private void CBDoneCheckIsItemEquiped()
	{
		GetComponent<Animator>().Play("dialogOut");

		// Sent only after a successful sale, with the unit price and the quantity sold.
		SendAnalytic.SendSellItem(string.Empty + m_itmSelect.ITEM.ID, m_itmSelect.SellPrice, m_nNumSell);

		SceneManage.PlaySound("buySell", false);

		if(m_CBSell!=null)
			m_CBSell ();
	}
}
