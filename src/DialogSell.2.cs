/*
 * A dialog for selling from an inventory slot. InitItem fills the texts and slider from the slot.
 * Update turns the slider position into a count up to the slot's Count and shows count times
 * SellPrice, and the sell button sends SellItem with the slot's InvId. On status "1", CBSell
 * applies the returned save data and starts the equipped-item check. When that check finishes,
 * CBDoneCheckIsItemEquiped closes the dialog, reports the sale, plays a sound and calls the
 * SetSellCallback action.
 */
using UnityEngine;
using LitJson;
using System;

public class DialogSell : GameDialog
{
	public DialogSell()
	{
		m_nNumSell = 1;
	}

	void Start ()
	{
		m_BtSell 				= transform.Find( "DLG/bt_yes" ).GetComponent<HudInput>();
		m_BtCancel			   	= transform.Find( "DLG/bt_no" ).GetComponent<HudInput>();

		m_SlideTab				= transform.Find( "DLG/scale_bar" ).GetComponent<SlideTab>();
	}

	void Update ()
	{
		// Input is handled only while no service request is loading; otherwise pending presses are
		// cleared.
		if( !CallService.Use( this ).IsLoading() )
		{
			if( m_BtSell.Up )
			{
				strAnalyticCurrency = "Gold";
				fAnalyticCurrencyAmount = m_nNumSell * m_itmSelect.SellPrice;
				strAnalyticItemType = m_itmSelect.Type;
				strAnalyticItemId = m_itmSelect.Name+"X"+m_nNumSell;

				// The slot's InvId identifies the stack to sell, and CBSell receives the reply.
				CallService.Use( this ).SellItem( CBSell, m_itmSelect.InvId, "" + m_nNumSell );
			}

			if( m_BtCancel.Up )
			{
				GetComponent<Animator>().Play( "dialogOut" );
			}
		}
		else
		{
			m_BtSell.ClearBtn();
			m_BtCancel.ClearBtn();
		}

		if( m_itmSelect != null )
		{
			// Step 0 means one piece; the count is capped at the slot's Count, so with Count 3 any
			// step of 2 or more gives 3.
			m_nNumSell = 1 + m_SlideTab.GetCurrentStep();

			if( m_nNumSell > m_itmSelect.Count )
			{
				m_nNumSell = m_itmSelect.Count;
			}

			m_textCurrent.Text 	= GameUtil.TEXT( "PIECS_buy_sell", m_nNumSell );

			// The shown price is the unit SellPrice times the count, e.g. 3 × 20 = 60.
			m_textPrice.Text 	= "" + ( m_nNumSell * m_itmSelect.SellPrice );
		}
	}

	public void InitItem( ItemSlot itmSelected )
	{
		m_textName				= transform.Find( "DLG/text_header" ).GetComponent<TypogenicText>();
		m_textVolume			= transform.Find( "DLG/description_text" ).GetComponent<TypogenicText>();

		m_textPrice				= transform.Find( "DLG/text_buy_price" ).GetComponent<TypogenicText>();

		m_textMin				= transform.Find( "DLG/text_min" ).GetComponent<TypogenicText>();
		m_textCurrent			= transform.Find( "DLG/text_current_have" ).GetComponent<TypogenicText>();
		m_textMax				= transform.Find( "DLG/text_max" ).GetComponent<TypogenicText>();
		m_SlideTab				= transform.Find( "DLG/scale_bar" ).GetComponent<SlideTab>();
		m_sprItm				= transform.Find( "DLG/img_pic" ).GetComponent<SpriteRenderer>();

		m_itmSelect = itmSelected;

		m_sprItm.sprite 		= m_itmSelect.GetItemSprite();

		m_textName.Text 		= m_itmSelect.Title.ToUpper();
		m_textVolume.Text	 	= "";
		m_textPrice.Text 		= "" + m_itmSelect.SellPrice;

		m_textMin.Text 			= GameUtil.TEXT( "PIECS_buy_sell", 1 );
		m_textMax.Text 			= GameUtil.TEXT( "PIECS_buy_sell", m_itmSelect.Count );
		m_textCurrent.Text 		= GameUtil.TEXT( "PIECS_buy_sell", m_nNumSell );

		transform.Find( "DLG/img_pic/star" ).GetComponent<StarShow>().ShowStar( m_itmSelect.Star() );

		// Slider steps follow how many the player holds; the item's MaxNum only affects the hiding
		// check below.
		m_SlideTab.SetMaxStep( m_itmSelect.Count );

		// NOT SHOW FOR ITEM HAVE MAX 1 AND PLAYER HAVE 1
		if( itmSelected.ITEM.MaxNum <= 1 || m_itmSelect.Count <= 1 )
		{
			m_textMin.gameObject.SetActive( false );
			m_textMax.gameObject.SetActive( false );
			m_textCurrent.gameObject.SetActive( false );
			m_SlideTab.gameObject.SetActive( false );
		}

	}

	public void SetSellCallback( Action cbSell )
	{
		m_CBSell = cbSell;
	}

	/// <summary>
	/// access false shows the server error box. Otherwise only status "1" has an effect: save data
	/// is applied before the equip-check coroutine starts, and the completion handler of that
	/// coroutine closes the dialog.
	/// </summary>
	void CBSell( bool access, string result )
	{
		if( access )
		{
			JsonReader reader = new JsonReader( result );
			JsonData json = JsonMapper.ToObject( reader );

			if( json["status"].ToString() == "1" ) 
			{
				JsonData data = json["data"];

				GamePlay.data.UpdateGameSave( data , true );
				StartCoroutine( GamePlay.data.Player.CheckIsItemEquiped( CBDoneCheckIsItemEquiped ) );
			}
		}
		else
		{
			GameUtil.ShowMessageBox( GameUtil.TEXT( "ERROR" ), GameUtil.TEXT( "alert_access_server_fail" ), null , "UI_12" );
            return;
		}
	}
	
	public override void dlgReady()
	{
		bReady = true;
		m_SlideTab.Ready();
	}

	/// <summary>
	/// The sale is reported with the item definition's ID, the unit SellPrice and the count; the
	/// caller's callback runs last.
	/// </summary>
	void CBDoneCheckIsItemEquiped()
	{
		GetComponent<Animator>().Play( "dialogOut" );

		SendAnalytic.SendSellItem( "" + m_itmSelect.ITEM.ID , m_itmSelect.SellPrice , m_nNumSell );
		SceneManage.PlaySound( "buySell" );

		if( m_CBSell != null )
		{
			m_CBSell();
		}
	}
}
