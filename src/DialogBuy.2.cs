/*
 * A shop purchase dialog. InitItem reads the chosen item, picks one of three currencies (guild
 * points, arena points or gold) and fills in the header, picture, stars, price and quantity range.
 * Each Update then turns the slider position into a quantity, redraws the count and total price,
 * and colors the price red when the player's balance is too low. Pressing buy, once dlgReady has
 * set bReady and no service call is loading, checks the balance again and sends BuyItem with CBBuy
 * as the reply handler. On a status of "1", CBBuy reports the sale and applies the returned save
 * data; after the equipped-item check finishes, CBDoneCheckIsItemEquiped closes the dialog, plays
 * a sound and calls the SetBuyCallback action.
 */
using UnityEngine;
using LitJson;
using System;

public class DialogBuy : GameDialog
{
	/// <summary>
	/// Starts the quantity at 1 so the price check and count text drawn by InitItem refer to one
	/// piece before any Update has read the slider.
	/// </summary>
	public DialogBuy()
	{
		m_nNumBuy = 1;
	}

	void Start ()
	{
        m_BtBuy					= transform.Find( "DLG/bt_yes" ).GetComponent<HudInput>();
		m_BtCancel			   	= transform.Find( "DLG/bt_no" ).GetComponent<HudInput>();

		m_SlideTab				= transform.Find( "DLG/scale_bar" ).GetComponent<SlideTab>();

		// Both buttons start disabled; dlgReady enables them, so presses made while the dialog is
		// still opening do nothing.
		m_BtBuy.m_bEnable 				= false;
		m_BtCancel.m_bEnable 			= false;
    }

	void Update ()
	{
		// Buy and cancel are handled only when no service request is loading and dlgReady has run;
		// otherwise the else branch clears any pending press so it is not acted on in a later
		// frame.
		if( !CallService.Use( this ).IsLoading() && bReady )
		{
			if( m_BtBuy.Up )
			{
				// m_nBuyType comes from InitItem: 0 pays gold, 1 arena points, 2 guild points.
				// Each branch checks the total cost against the balance before calling the server;
				// e.g. 3 pieces at BuyPrice 50 need at least 150 gold.
				if(m_nBuyType == 0)
				{
					if(GamePlay.data.Player.Gold >= (m_nNumBuy * (int)m_itmSelect.BuyPrice))
					{
						// The analytic fields are stored before the request because CBBuy reads
						// strAnalyticCurrency when the reply arrives to choose which event to
						// send.
						strAnalyticCurrency = "Gold";
						fAnalyticCurrencyAmount = m_nNumBuy * (int)m_itmSelect.BuyPrice;
						strAnalyticItemType = m_itmSelect.Type;
						strAnalyticItemId = m_itmSelect.Name+"X"+m_nNumBuy;
						// Item ID and quantity are sent as strings; CBBuy receives the reply.
						CallService.Use(this).BuyItem(
							CBBuy, 
							"" + m_itmSelect.ID,
							"" + m_nNumBuy
						);
					}
					else
					{
						// The gold branch is the only one whose message box has a follow-up
						// action, which opens the gold purchase screen.
						GameUtil.ShowMessageBox("", "Not enough money", () =>
						{ 
							Purchase.ShowPurchaseGold();
						}
						, "UI_12");
					}
				}
				else if(m_nBuyType == 1)
				{
					if(GamePlay.data.Player.ArenaPoint >= (m_nNumBuy * (int)m_itmSelect.ArenaPrice))
					{
						strAnalyticCurrency = "ArenaPoint";
						fAnalyticCurrencyAmount = m_nNumBuy * (int)m_itmSelect.ArenaPrice;
						strAnalyticItemType = m_itmSelect.Type;
						strAnalyticItemId = m_itmSelect.Name+"X"+m_nNumBuy;
						CallService.Use(this).BuyItem(
							CBBuy, 
							"" + m_itmSelect.ID,
							"" + m_nNumBuy
						);
					}
					else
					{
						GameUtil.ShowMessageBox("", "Not enough arena point", null, "UI_12");
					}
				}
				else if(m_nBuyType == 2)
				{
					if(GamePlay.data.Player.MyGuildPoint >= (m_nNumBuy * m_itmSelect.GuildPointPrice()))
					{
						strAnalyticCurrency = "GuildPoint";
						fAnalyticCurrencyAmount = m_nNumBuy * m_itmSelect.GuildPointPrice();
						strAnalyticItemType = m_itmSelect.Type;
						strAnalyticItemId = m_itmSelect.Name+"X"+m_nNumBuy;
						// The guild purchase passes an extra "guild" argument that the gold and
						// arena calls do not.
						CallService.Use(this).BuyItem(
							CBBuy, 
							"" + m_itmSelect.ID,
							"" + m_nNumBuy,
							"guild"
						);
					}
					else
					{
						GameUtil.ShowMessageBox("", "Not enough guild point", null, "UI_12");
					}
				}

			}

			if( m_BtCancel.Up )
			{
				// Cancel only plays the closing animation; no request is sent.
				GetComponent<Animator>().Play( "dialogOut" );
			}
		}
		else
		{
			m_BtBuy.ClearBtn();
			m_BtCancel.ClearBtn();
		}

        if (m_itmSelect != null)
        {
            // Slider step 0 means one piece. The count is capped at MaxNum; e.g. with MaxNum 5,
            // step 7 gives 8, which is cut to 5.
            m_nNumBuy = 1 + m_SlideTab.GetCurrentStep();

			if( m_nNumBuy > (int)m_itmSelect.MaxNum )
			{
				m_nNumBuy = (int)m_itmSelect.MaxNum;
			}

			// The "%d" placeholder in the localized template is replaced by the current count.
			string textNumSell	= GameUtil.TEXT ("PIECS_buy_sell");
			m_textCurrent.Text 	= textNumSell.Replace ("%d", ""+m_nNumBuy);

			// Total and color are recomputed every frame, so they follow both slider moves and
			// balance changes; red means the balance is below the total.
			int price = 0;
			if(m_nBuyType == 0)
			{
				price = m_nNumBuy * (int)m_itmSelect.BuyPrice;
				m_textPrice.Text 	= ""+ price;
				if(GamePlay.data.Player.Gold < (m_nNumBuy * (int)m_itmSelect.BuyPrice))
				{
					m_textPrice.ColorBottomLeft = Color.red;
				}
				else
				{
					m_textPrice.ColorBottomLeft = Color.white;
				}
			}
			else if(m_nBuyType == 1)
			{
				price = m_nNumBuy * (int)m_itmSelect.ArenaPrice;
				m_textPrice.Text 	= ""+ price;
				if(GamePlay.data.Player.ArenaPoint < (m_nNumBuy * (int)m_itmSelect.ArenaPrice))
				{
					m_textPrice.ColorBottomLeft = Color.red;
				}
				else
				{
					m_textPrice.ColorBottomLeft = Color.white;
				}
			}
			else if(m_nBuyType == 2)
			{
				price = m_nNumBuy * (int)m_itmSelect.GuildPointPrice();
				m_textPrice.Text 	= ""+ price;
				if(GamePlay.data.Player.MyGuildPoint < (m_nNumBuy * m_itmSelect.GuildPointPrice()))
				{
					m_textPrice.ColorBottomLeft = Color.red;
				}
				else
				{
					m_textPrice.ColorBottomLeft = Color.white;
				}
			}
        }
    }

	/// <summary>
	/// Looks up its own text, icon, slider and picture components, so it does not depend on Start
	/// having run. Update's display code is skipped until this has set m_itmSelect.
	/// </summary>
	public void InitItem( GameItemData itmSelected , string shopMode="")
	{
		m_textName				= transform.Find( "DLG/text_header" ).GetComponent<TypogenicText>();
		m_textVolume			= transform.Find( "DLG/description_text" ).GetComponent<TypogenicText>();

		m_textPrice				= transform.Find( "DLG/text_buy_price" ).GetComponent<TypogenicText>();
		m_goldIcon				= transform.Find( "DLG/text_buy_price/icon_coin" ).gameObject;
		m_arenaIcon				= transform.Find( "DLG/text_buy_price/icon_arena" ).gameObject;
		m_guildPointicon		= transform.Find( "DLG/text_buy_price/icon_guild_point" ).gameObject;


		m_textMin				= transform.Find( "DLG/text_min" ).GetComponent<TypogenicText>();
		m_textCurrent			= transform.Find( "DLG/text_current_have" ).GetComponent<TypogenicText>();
		m_textMax				= transform.Find( "DLG/text_max" ).GetComponent<TypogenicText>();
		m_SlideTab				= transform.Find( "DLG/scale_bar" ).GetComponent<SlideTab>();
		m_sprItm				= transform.Find( "DLG/img_pic" ).GetComponent<SpriteRenderer>();

		m_itmSelect = itmSelected;

		// Guild pricing applies only when the item is a guild shop item and shopMode is exactly
		// "guild". Otherwise an item whose Type contains "arena" uses arena points, and every
		// other item uses gold. Each branch leaves exactly one currency icon active.
		if(itmSelected.IsGuildShopItem() && shopMode.Equals("guild"))
		{
			m_textPrice.Text 	= ""+ m_itmSelect.GuildPointPrice();

			m_goldIcon.SetActive(false);
			m_arenaIcon.SetActive(false);
			m_guildPointicon.SetActive(true);

			m_nBuyType = 2;
			// m_nNumBuy is the current count here, 1 on a fresh dialog, so this colors the price
			// against that many units.
			if(GamePlay.data.Player.MyGuildPoint < (m_nNumBuy * m_itmSelect.GuildPointPrice()))
			{
				m_textPrice.ColorBottomLeft = Color.red;
			}
			else
			{
				m_textPrice.ColorBottomLeft = Color.white;
			}
		}
		else if(itmSelected.Type.Contains("arena"))
		{
			m_textPrice.Text 	= ""+ m_itmSelect.ArenaPrice;
			
			m_goldIcon.SetActive(false);
			m_arenaIcon.SetActive(true);
			m_guildPointicon.SetActive(false);
			
			m_nBuyType = 1;
			if(GamePlay.data.Player.ArenaPoint < (m_nNumBuy * (int)m_itmSelect.ArenaPrice))
			{
				m_textPrice.ColorBottomLeft = Color.red;
			}
			else
			{
				m_textPrice.ColorBottomLeft = Color.white;
			}
		}
		else
		{
			m_nBuyType = 0;
			m_textPrice.Text 	= ""+ m_itmSelect.BuyPrice;
			
			m_goldIcon.SetActive(true);
			m_arenaIcon.SetActive(false);
			m_guildPointicon.SetActive(false);

			if(GamePlay.data.Player.Gold < (m_nNumBuy * (int)m_itmSelect.BuyPrice))
			{
				m_textPrice.ColorBottomLeft = Color.red;
			}
			else
			{
				m_textPrice.ColorBottomLeft = Color.white;
			}
		}

		m_sprItm.sprite 		= m_itmSelect.GetItemSprite();
		m_textName.Text 		= m_itmSelect.Title.ToUpper();
		m_textVolume.Text	 	= "";

		string textNumSell		= GameUtil.TEXT ("PIECS_buy_sell");
		m_textMin.Text 		= textNumSell.Replace ("%d", "1");
		m_textMax.Text 		= textNumSell.Replace ("%d", ""+m_itmSelect.MaxNum);
		m_textCurrent.Text 	= textNumSell.Replace ("%d", ""+m_nNumBuy);

		transform.Find( "DLG/img_pic/star" ).GetComponent<StarShow>().ShowStar( m_itmSelect.Star() );

		// Slider steps equal MaxNum. When MaxNum is 1 or less, the slider and count texts are
		// hidden, which leaves no control to change the count.
		m_SlideTab.SetMaxStep((int)m_itmSelect.MaxNum);

		if((int)itmSelected.MaxNum <= 1)
		{
			m_textMin.gameObject.SetActive(false);
			m_textMax.gameObject.SetActive(false);
			m_textCurrent.gameObject.SetActive(false);
			m_SlideTab.gameObject.SetActive(false);
		}
	}

	public void SetBuyCallback( Action cbBuy )
	{
		m_CBBuy 		= cbBuy;
	}

	/// <summary>
	/// access false shows the server error box. With access true, the reply is parsed as JSON and
	/// acted on only when its status is "1"; any other status leaves the dialog open and shows
	/// nothing from this code.
	/// </summary>
	void CBBuy( bool access, string result )
	{
		if( access )
		{
			JsonReader reader 	= new JsonReader( result );
	    	JsonData json 		= JsonMapper.ToObject( reader );

			if( json["status"].ToString() == "1" ) 
			{
				JsonData data = json["data"];

				//Analytic
				if(strAnalyticCurrency.Equals("Gold"))
				{
					SendAnalytic.SendBuyItem(""+m_itmSelect.ID, (int)m_itmSelect.BuyPrice, m_nNumBuy);
				}
				else if(strAnalyticCurrency.Equals("ArenaPoint"))
				{
					SendAnalytic.SendBuyArenaItem(""+m_itmSelect.ID, (int)m_itmSelect.ArenaPrice, m_nNumBuy);
				}
				else if(strAnalyticCurrency.Equals("GuildPoint"))
				{
					// Guild purchases are reported through SendBuyArenaItem with the guild price.
					// The player's guild info is then updated from data's "myinfo" when present,
					// or reset when it is absent.
					SendAnalytic.SendBuyArenaItem(""+m_itmSelect.ID, m_itmSelect.GuildPointPrice(), m_nNumBuy);
					if(GameUtil.JsonDataContainsKey(data, "myinfo"))
					{
						JsonData my_guild_info = data["myinfo"];
						GamePlay.data.Player.UpdateMyGuildInfo(my_guild_info);
					}
					else
					{
						GamePlay.data.Player.ResetMyGuildInfo();
					}
				}

				// The save data is applied first; the equip-check coroutine runs afterwards and
				// calls CBDoneCheckIsItemEquiped when it ends.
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

	/// <summary>
	/// Overrides the GameDialog hook: it sets bReady, which opens Update's input branch, readies
	/// the slider and enables both buttons.
	/// </summary>
	public override void dlgReady()
	{
		bReady = true;
		m_SlideTab.Ready();
        m_BtBuy.m_bEnable = true;
        m_BtCancel.m_bEnable = true;
    }


	/// <summary>
	/// Runs after the equip check: closes the dialog, plays the buy sound, then calls the
	/// SetBuyCallback action if one was set.
	/// </summary>
	void CBDoneCheckIsItemEquiped()
	{
		GetComponent<Animator>().Play( "dialogOut" );

		SceneManage.PlaySound( "buySell" );

		if( m_CBBuy != null )
		{
			m_CBBuy();
		}
	}
}
