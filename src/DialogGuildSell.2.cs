/*
 * A dialog for selling a guild's item. InitItem shows a guild item slot and stores the guild id.
 * Update maps the slider to a count from 1 up to the slot's Count and shows count times SellPrice,
 * and the sell button calls GuildSellItem with CBSell as the reply handler. On status "1", CBSell
 * updates or resets the player's guild info from the reply, passes the data to the SetSellCallback
 * action and closes the dialog.
 */
using UnityEngine;
using LitJson;
using System;

public class DialogGuildSell : GameDialog
{
	public DialogGuildSell()
	{
		m_nNumSell = 1;
	}

	void Start ()
	{
		m_BtSell				= transform.Find( "DLG/bt_yes" ).GetComponent<HudInput>();
		m_BtCancel			   	= transform.Find( "DLG/bt_no" ).GetComponent<HudInput>();

		m_SlideTab				= transform.Find( "DLG/scale_bar" ).GetComponent<SlideTab>();
	}

	void Update ()
	{
		// Buttons react whenever no service request is loading; while one is loading, presses are
		// cleared instead.
		if( !CallService.Use( this ).IsLoading() )
		{
			if( m_BtSell.Up )
			{
				strAnalyticCurrency = "GuildPoint";
				fAnalyticCurrencyAmount = m_nNumSell * m_itmSelect.SellPrice;
				strAnalyticItemType = m_itmSelect.Type;
				strAnalyticItemId = m_itmSelect.Name+"X"+m_nNumSell;

				// The slot's ItmId and the stored guild id identify what is sold; the count is
				// sent as a string.
				CallService.Use( this ).GuildSellItem( CBSell, m_nGuildId, m_itmSelect.ItmId, "" + m_nNumSell );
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
			// Step 0 means one piece, capped at the slot's Count; e.g. Count 4 and step 6 give 4,
			// shown as 4 × SellPrice, so 100 at a price of 25.
			m_nNumSell = 1 + m_SlideTab.GetCurrentStep();

			if( m_nNumSell > m_itmSelect.Count )
			{
				m_nNumSell = m_itmSelect.Count;
			}
			m_textCurrent.Text 	= GameUtil.TEXT( "PIECS_buy_sell" , m_nNumSell );
			m_textPrice.Text 	= "" + ( m_nNumSell * m_itmSelect.SellPrice );
		}
	}

	/// <summary>
	/// Finds its own components and stores the slot and the guild id used by the sell request.
	/// Slider steps equal the slot's Count, and with a Count of 1 or less the quantity controls are
	/// hidden.
	/// </summary>
	public void InitItem( GuildItemSlot itmSelected , int nGuildId )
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
		m_nGuildId = nGuildId;

		m_sprItm.sprite 		= m_itmSelect.GetItemSprite();

		m_textName.Text 		= m_itmSelect.Title.ToUpper();
		m_textVolume.Text	 	= "";
		m_textPrice.Text 		= "" + m_itmSelect.SellPrice;

		m_textMin.Text 			= GameUtil.TEXT( "PIECS_buy_sell" , 1 );
		m_textMax.Text 			= GameUtil.TEXT( "PIECS_buy_sell" , m_itmSelect.Count );
		m_textCurrent.Text 		= GameUtil.TEXT( "PIECS_buy_sell" , m_nNumSell );

		transform.Find( "DLG/img_pic/star" ).GetComponent<StarShow>().ShowStar( m_itmSelect.Star() );

		m_SlideTab.SetMaxStep( m_itmSelect.Count );
		if( m_itmSelect.Count <= 1 )
		{
			m_textMin.gameObject.SetActive( false );
			m_textMax.gameObject.SetActive( false );
			m_textCurrent.gameObject.SetActive( false );
			m_SlideTab.gameObject.SetActive( false );
		}
	}

	public void SetSellCallback( Action<JsonData> cbSell )
	{
		m_CBSell = cbSell;
	}

	/// <summary>
	/// access false shows the server error box. On status "1", guild info is updated before the
	/// callback receives the data, and the dialog closes afterwards. No save update or equip check
	/// runs here.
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

				if(GameUtil.JsonDataContainsKey(data, "myinfo"))
				{
					JsonData my_guild_info = data["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(my_guild_info);
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}

				if( m_CBSell != null )
				{
					m_CBSell( data);
				}
				
				GetComponent<Animator>().Play( "dialogOut" );
			}
		}
		else
		{
			GameUtil.ShowMessageBox( GameUtil.TEXT( "ERROR" ), GameUtil.TEXT( "alert_access_server_fail" ), null , "UI_12" );

			return;
		}
	}
	
	/// <summary>
	/// Sets bReady and readies the slider.
	/// </summary>
	public override void dlgReady()
	{
		bReady = true;
		m_SlideTab.Ready();
	}
}
