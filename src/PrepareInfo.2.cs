/*
 * Fills a hero detail panel with a header, nine stat lines with their bonuses, an experience bar,
 * and lock and friend buttons for the character in slot m_nCurrentSlotId. PrepareComponent looks
 * up the child objects once, and ChangeData, which Show calls, reads the character from
 * GamePlay.data and writes every label. The lock and set-to-friend buttons send a request through
 * CallService. Their callbacks merge the returned player data into the save and call ChangeData
 * again, so the panel shows the state the server sent back. A request is sent only while
 * CallService reports no load in progress.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;


public partial class PrepareInfo : MonoBehaviour 
{
	void Start () 
	{

	}

	/// <summary>
	/// Caches child components by fixed hierarchy paths and clears their text. The m_bPrepared
	/// guard turns later calls into no-ops, so ChangeData can call it on every refresh. If a path
	/// is missing, Find returns null and the GetComponent call throws, which leaves m_bPrepared
	/// false.
	/// </summary>
	private void PrepareComponent()
	{
		if (m_bPrepared == true)
			return;

		m_TextHeroName = transform.Find("characterHeader/TextHeroName").GetComponent<TypogenicText>();
		m_TextRank = transform.Find("characterHeader/TextRank").GetComponent<TypogenicText>();
		m_TextLevel = transform.Find("characterHeader/TextLevel").GetComponent<TypogenicText>();
		m_TextType = transform.Find("characterHeader/iconType/Text").GetComponent<TypogenicText>();
		m_IconHero = transform.Find("characterHeader/iconHero").GetComponent<SpriteRenderer>();
		m_IconType = transform.Find("characterHeader/iconType").GetComponent<SpriteRenderer>();

		m_TextMax = transform.Find("characterHeader/TextMax").GetComponent<TypogenicText>();
		m_TextClass = transform.Find("characterHeader/iconHero/TextLimit").GetComponent<TypogenicText>();

		m_TextSpecialAttr = transform.Find("characterHeader/TextSpecialAttr").GetComponent<TypogenicText>();

		// The friend sign starts hidden; ChangeData shows it only for the hero marked as the
		// friend hero.
		m_SignSetToFriend = transform.Find("set_friend_sign").gameObject;
		m_SignSetToFriend.SetActive(false);

	//--Info--//
		m_TextValue = new TypogenicText[9];
		m_TextAddValue = new TypogenicText[9];

		// The index order HP, Atk, Def, Mag, Spr, Accuracy, Evade, Spd, Cri is shared by
		// m_TextValue, m_TextAddValue and the val array in ChangeData, so changing one means
		// changing all three.
		m_TextValue[0] = transform.Find("infoGroup/infoStat/ValueGroup/TextHP").GetComponent<TypogenicText>();
		m_TextValue[1] = transform.Find("infoGroup/infoStat/ValueGroup/TextAtk").GetComponent<TypogenicText>();
		m_TextValue[2] = transform.Find("infoGroup/infoStat/ValueGroup/TextDef").GetComponent<TypogenicText>();
		m_TextValue[3] = transform.Find("infoGroup/infoStat/ValueGroup/TextMag").GetComponent<TypogenicText>();
		m_TextValue[4] = transform.Find("infoGroup/infoStat/ValueGroup/TextSpr").GetComponent<TypogenicText>();
		m_TextValue[5] = transform.Find("infoGroup/infoStat/ValueGroup/TextAccuracy").GetComponent<TypogenicText>();
		m_TextValue[6] = transform.Find("infoGroup/infoStat/ValueGroup/TextEvade").GetComponent<TypogenicText>();
		m_TextValue[7] = transform.Find("infoGroup/infoStat/ValueGroup/TextSpd").GetComponent<TypogenicText>();
		m_TextValue[8] = transform.Find("infoGroup/infoStat/ValueGroup/TextCri").GetComponent<TypogenicText>();

		m_TextAddValue[0] = transform.Find("infoGroup/infoStat/AdditionGroup/TextHP").GetComponent<TypogenicText>();
		m_TextAddValue[1] = transform.Find("infoGroup/infoStat/AdditionGroup/TextAtk").GetComponent<TypogenicText>();
		m_TextAddValue[2] = transform.Find("infoGroup/infoStat/AdditionGroup/TextDef").GetComponent<TypogenicText>();
		m_TextAddValue[3] = transform.Find("infoGroup/infoStat/AdditionGroup/TextMag").GetComponent<TypogenicText>();
		m_TextAddValue[4] = transform.Find("infoGroup/infoStat/AdditionGroup/TextSpr").GetComponent<TypogenicText>();
		m_TextAddValue[5] = transform.Find("infoGroup/infoStat/AdditionGroup/TextAccuracy").GetComponent<TypogenicText>();
		m_TextAddValue[6] = transform.Find("infoGroup/infoStat/AdditionGroup/TextEvade").GetComponent<TypogenicText>();
		m_TextAddValue[7] = transform.Find("infoGroup/infoStat/AdditionGroup/TextSpd").GetComponent<TypogenicText>();
		m_TextAddValue[8] = transform.Find("infoGroup/infoStat/AdditionGroup/TextCri").GetComponent<TypogenicText>();

		m_ExpBar = transform.Find("characterHeader/expBG").GetComponent<Guage>();
		
		m_TextHeroName.Text		 = string.Empty;

		for( int i=0; i<9; ++i )
		{
			m_TextValue[i].Text			= string.Empty;
			m_TextAddValue[i].Text		= string.Empty;
		}

		m_TextSpecialAttr.Text  = string.Empty;
		
		m_bPrepared = true;
	}


	private void Update () 
	{
	
	}


	/// <summary>
	/// A click made while a request is still loading is dropped, not queued. This callback is
	/// attached only in ChangeData after m_CharSlot has been set, so the hero sent is the one last
	/// shown.
	/// </summary>
	void CBSetToFriendClick (GameObject gClick)
	{
		if( CallService.Use(this).IsLoading() == false )
			CallService.Use(this).SetToFriend(CBSetToFriend, m_CharSlot.CharID);
	}

	/// <summary>
	/// On access, the reply is parsed as JSON with a status field. Only status "1" updates the save
	/// from its data field and refreshes the panel; any other status leaves the panel unchanged and
	/// shows no message. A failed access shows an error box whose close handler does nothing.
	/// </summary>
	void CBSetToFriend(bool access, string result)
	{
		if (access == true)
		{
			
			JsonReader reader = new JsonReader(result);
			JsonData jsonResult = JsonMapper.ToObject(reader);
			
			if (jsonResult["status"].ToString() == "1")
			{
				JsonData jsonPlayer = jsonResult["data"];
				
				GamePlay.data.UpdateGameSave(jsonPlayer, true);
				
				ChangeData();
			}
		}
		else
		{
			GameUtil.ShowMessageBox("Error", "Access Server Fail", delegate
			                            {}, "UI_12" );
		}
	}

	
	void ACLockClick (GameObject gClick)
	{
		if( CallService.Use(this).IsLoading() == false )
			CallService.Use(this).LockChar(CBLockChar, m_CharSlot.CharID);
	}
	
	/// <summary>
	/// Handles the lock reply the same way as CBSetToFriend; once the save is updated, ChangeData
	/// redraws the lock or unlock icon from Char.IsLock.
	/// </summary>
	void CBLockChar(bool access, string result)
	{
		if (access == true)
		{
			
			JsonReader reader = new JsonReader(result);
			JsonData jsonResult = JsonMapper.ToObject(reader);
			
			if (jsonResult["status"].ToString() == "1")
			{
				JsonData jsonPlayer = jsonResult["data"];
				
				GamePlay.data.UpdateGameSave(jsonPlayer, true);
				
				ChangeData();
			}
		}
		else
		{
			GameUtil.ShowMessageBox("Error", "Access Server Fail", delegate
			                        {}, "UI_12" );
		}
	}



	/// <summary>
	/// Looks the character up from the slot on every call, so it also picks up changes made
	/// elsewhere in the save. If the slot is empty, every label keeps what the previous call wrote
	/// and the buttons are not wired.
	/// </summary>
	public void ChangeData()
	{
		PrepareComponent();

		CharacterSlot Char = GamePlay.data.CharList.CharFromSlot(m_nCurrentSlotId);

		if (Char != null)
		{
			m_CharSlot = Char;
			// Runs before ChStat and the level fields are read below.
			m_CharSlot.UpdateData(false);

			m_TextValue[0].Text			= string.Empty+m_CharSlot.ChStat.HPMAX;
			m_TextValue[1].Text			= string.Empty+m_CharSlot.ChStat.ATK;
			m_TextValue[2].Text			= string.Empty+m_CharSlot.ChStat.DEF;
			m_TextValue[3].Text			= string.Empty+m_CharSlot.ChStat.MAG;
			m_TextValue[4].Text			= string.Empty+m_CharSlot.ChStat.SPIRIT;
			m_TextValue[5].Text			= string.Empty+m_CharSlot.ChStat.ACC;
			m_TextValue[6].Text			= string.Empty+m_CharSlot.ChStat.EVD;
			m_TextValue[7].Text			= string.Empty+m_CharSlot.ChStat.SPEED;
			m_TextValue[8].Text			= string.Empty+m_CharSlot.ChStat.CRIRATE+"%";
			
			m_TextHeroName.Text			= m_CharSlot.CharData.Title+" : "+m_CharSlot.CharData.Alias;

			m_TextSpecialAttr.Text  = GameUtil.TEXT(Char.CharData.AtkType)+" : "+GameUtil.TEXT(Char.CharData.Race)+" : "+GameUtil.TEXT(Char.CharData.Gender);

			string fCurrentExp		= GameUtil.intToString((int)m_CharSlot.m_nExp);
			string fNextExp			= GameUtil.intToString((int)m_CharSlot.ChStat.EXP);


			// At max level both sides of the level text use m_nLevelMax, so a cap of 60 reads
			// 60/60, and the MAX label is shown.
			if( m_CharSlot.IsMaxLevel(false) )
			{
				m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level")+" "+m_CharSlot.m_nLevelMax+"/"+m_CharSlot.m_nLevelMax;
				m_TextMax.gameObject.SetActive(true);
			}
			else
			{
				m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level")+" "+m_CharSlot.m_nLevel+"/"+m_CharSlot.m_nLevelMax;
				m_TextMax.gameObject.SetActive(false);
			}

			// The class label appears only for a positive CLASS; for example, CLASS 2 reads "+2".
			if( m_CharSlot.CLASS > 0 )
			{
				m_TextClass.gameObject.SetActive(true);
				m_TextClass.Text = "+"+m_CharSlot.CLASS;
			}
			else
			{
				m_TextClass.gameObject.SetActive(false);
			}
	
			m_TextRank.Text = m_CharSlot.RankName;
			m_IconHero.sprite = Char.GetCharSprite();

			m_IconHero.transform.Find("star").gameObject.SetActive(false);

			// The bar shows progress inside the current level. With a level start of 100, a finish
			// of 250 and 160 experience, it is set to 60 of 150.
			int			nLevel		= m_CharSlot.GetLevelFromExp((int)Char.m_nExp);
			int			nExp		= (int)m_CharSlot.m_nExp - m_CharSlot.StartExpInLV(nLevel);
			int			nMaxExp		= m_CharSlot.FinishExpInLV(nLevel) - m_CharSlot.StartExpInLV(nLevel);


			m_ExpBar.SetValue(nExp, nMaxExp, 1);

			// At max level the bar is set to full, replacing the value just set.
			if( m_CharSlot.IsMaxLevel(false) )
			{
				m_ExpBar.SetValue(1f, 1f, 1);
			}

			m_IconType.sprite = m_CharSlot.GetElementSprite();

			// Bonuses from active item sets are summed per stat into val. Its slots follow the
			// label order above rather than the enum order, which is why SPR goes to slot 4 and
			// MAG to slot 3.
			List<ItemSetData>	lstActiveItemSetBuff	= HeroDataBase.get().CheckUseItemSet(m_CharSlot, true);
			int[]	val =  new int[9];

			if( lstActiveItemSetBuff != null )
			{
				for(int i=0; i<lstActiveItemSetBuff.Count; ++i)
				{
					ItemSetData data = lstActiveItemSetBuff[i];

					int[]	dataVal	= data.AllStatBuff(m_CharSlot);

					val[0]	+= dataVal[(int)GamePlay.EBATTLE_STAT.HP];
					val[1]	+= dataVal[(int)GamePlay.EBATTLE_STAT.ATK];
					val[2]	+= dataVal[(int)GamePlay.EBATTLE_STAT.DEF];
					val[4]	+= dataVal[(int)GamePlay.EBATTLE_STAT.SPR];
					val[3]	+= dataVal[(int)GamePlay.EBATTLE_STAT.MAG];
					val[5]	+= dataVal[(int)GamePlay.EBATTLE_STAT.ACC];
					val[6]	+= dataVal[(int)GamePlay.EBATTLE_STAT.EVD];
					val[7]	+= dataVal[(int)GamePlay.EBATTLE_STAT.SPEED];
					val[8]	+= dataVal[(int)GamePlay.EBATTLE_STAT.CRI];
				}
			}

			// Each line's bonus is the equipped value for index i plus the set bonus, and a set
			// bonus is added only when it is positive. Equipment 5 with set 3 shows "+ 8" in
			// green, equipment -4 with no set shows "- 4" in red, and a total of zero clears the
			// line.
			for(int i=0; i<8; ++i)
			{
				int		nEquipedValue	= Char.GetEquipedValFromInvId(i, null, null);

				if( val[i] > 0 )
				{
					nEquipedValue	+= val[i];
				}

				if( nEquipedValue != 0 )
				{

					if( nEquipedValue > 0 )
					{
						m_TextAddValue[i].Text		= "+ "+nEquipedValue;
						m_TextAddValue[i].ColorBottomLeft	= Color.green;
					}
					else
					{
						m_TextAddValue[i].Text		= "- "+Mathf.Abs(nEquipedValue);
						m_TextAddValue[i].ColorBottomLeft	= Color.red;
					}
				}
				else
				{
					m_TextAddValue[i].Text	= string.Empty;
				}
			}
		}

		if (Char == null)
			return;

		// The code from here on runs only when a hero is found, and then reads Char and
		// m_CharSlot; the buttons are looked up and their callbacks set again on every call.
		m_SignSetToFriend = transform.Find("set_friend_sign").gameObject;
		m_SignSetToFriend.SetActive(false);
		
		m_btSetToFriend = transform.Find("bt_settofriend").GetComponent<HudInput>();
		m_btSetToFriend.SetMouseUpCallback (CBSetToFriendClick);
		
		m_btLock = transform.Find("bt_lock").GetComponent<HudInput>();
		m_btLock.SetMouseUpCallback (ACLockClick);

		m_btLock.transform.Find("lock").gameObject.SetActive(false);
		m_btLock.transform.Find("unlock").gameObject.SetActive(false);
		
		// Both icons were hidden first, so exactly one of lock or unlock ends up visible.
		if( Char.IsLock == true )
			m_btLock.transform.Find("lock").gameObject.SetActive(true);
		else
			m_btLock.transform.Find("unlock").gameObject.SetActive(true);

		// The hero already chosen as the friend hero gets the sign and a disabled gray button; any
		// other hero gets an enabled white button.
		if( m_CharSlot.CharID.Equals( GamePlay.data.Player.HEROFORFRIEND ) )
		{
			m_SignSetToFriend.SetActive(true);
			m_btSetToFriend.m_bEnable = false;
			GameUtil.UpdateBtnSelected(m_btSetToFriend, Color.gray);
		}
		else
		{
			m_btSetToFriend.m_bEnable = true;
			GameUtil.UpdateBtnSelected(m_btSetToFriend, Color.white);
		}

		// In visit-friend mode both buttons are disabled after the checks above, overriding the
		// enable set there.
		if( GamePlay.s_bVisitFriendMode == true )
		{
			m_btSetToFriend.m_bEnable = false;
		}

		if( GamePlay.s_bVisitFriendMode == true )
		{
			m_btLock.m_bEnable = false;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The panel is activated before refreshing, so it is shown even if the slot turns out empty.
	/// </summary>
	public void Show()
	{
		gameObject.SetActive(true);

		ChangeData();
	}
}   
