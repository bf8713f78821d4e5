/*
 * Fills a hero detail panel for the character in slot m_nCurrentSlotId: header text and icons,
 * nine stats with equipment and item-set bonuses, an experience bar, and lock and set-to-friend
 * buttons. Child objects are looked up by path once through PrepareComponent, which ChangeData
 * calls first, so Show or ChangeData can be the first call made on the panel. The two button
 * handlers send a server request only when none is loading. Their callbacks merge the returned
 * data into the game save and call ChangeData again, so the panel redraws from the updated slot.
 * In visit-friend mode ChangeData leaves both buttons disabled.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class PrepareInfo : MonoBehaviour {
	SpriteRenderer m_IconHero,m_IconType;
	Guage m_ExpBar;
	TypogenicText m_TextHeroName, m_TextRank, m_TextLevel, m_TextType,m_TextMax,m_TextLimit;
	TypogenicText m_TextClass;
	TypogenicText m_TextSpecialAttr;
	TypogenicText[] m_TextValue;
	TypogenicText[] m_TextAddValue;
	int m_nState = -1;
	/// <summary>
	/// Not assigned in this class; ChangeData reads it on every call to find the character to show.
	/// </summary>
	internal int m_nCurrentSlotId;
	/// <summary>
	/// Last character found by ChangeData; the lock and set-to-friend requests send its CharID.
	/// </summary>
	CharacterSlot m_CharSlot;
	/// <summary>
	/// Guards PrepareComponent so the path lookups and text clearing run only once per instance.
	/// </summary>
	bool m_bPrepared = false;
	GameObject m_SignSetToFriend;
	HudInput m_btSetToFriend;
	HudInput m_btLock;

	void Start () {
	}

	/// <summary>
	/// The object must contain every child path used below, since Find returning null makes the
	/// following GetComponent call throw.
	/// </summary>
	void PrepareComponent()
	{
		if( m_bPrepared )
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

		m_SignSetToFriend = transform.Find("set_friend_sign").gameObject;
		m_SignSetToFriend.SetActive(false);

		// Both arrays share the index order HP, ATK, DEF, MAG, SPR, ACC, EVD, SPD, CRI, which
		// item_set_addition in ChangeData also follows.
		m_TextValue = new TypogenicText[9];
		m_TextAddValue = new TypogenicText[9];
		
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

		// Texts start empty; if the slot holds no character, ChangeData leaves them that way.
		m_TextHeroName.Text = "";

		for(int i=0;i<9;i++)
		{
			m_TextValue[i].Text = "";
			m_TextAddValue[i].Text = "";
		}
		m_TextSpecialAttr.Text = "";
		m_bPrepared = true;
	}
	
	void Update () {	
	}

	void CBSetToFriendClick(GameObject gClick )
	{
		// A click made while another request is loading sends nothing.
		if( !CallService.Use(this).IsLoading())
		{
            CallService.Use(this).SetToFriend(CBSetToFriend,m_CharSlot.CharID);
		}
	}
	/// <summary>
	/// Runs when the set-to-friend request returns: with access and status "1" the data object is
	/// merged into the save and the panel redrawn; any other status is dropped without a message.
	/// </summary>
	void CBSetToFriend(bool access,string result)
	{
		if( access )
		{
			JsonReader reader = new JsonReader(result);
			JsonData js = JsonMapper.ToObject(reader);
			if( js["status"].ToString() == "1" )
			{
				JsonData jsReturn0 = js["data"];
				GamePlay.data.UpdateGameSave(jsReturn0);
				ChangeData();
			}
		}else{
			// Only a failed connection shows a message; the empty delegate means closing it does
			// nothing further.
			GameUtil.ShowMessageBox( "Error" , "Access Server Fail" , delegate
			{},"UI_12");
		}

	}

	void ACLockClick( GameObject gClick )
	{
		if( !CallService.Use(this).IsLoading())
		{
            CallService.Use(this).LockChar(CBLockChar,m_CharSlot.CharID);
		}
	}
	/// <summary>
	/// Same flow as CBSetToFriend; after the save update, ChangeData reads IsLock again to choose
	/// the lock or unlock icon.
	/// </summary>
	void CBLockChar(bool access,string result)
	{
		if( access )
		{
			JsonReader reader = new JsonReader(result);
			JsonData js = JsonMapper.ToObject(reader);
			if( js["status"].ToString() == "1" )
			{
				JsonData jsReturn0 = js["data"];
				GamePlay.data.UpdateGameSave(jsReturn0);
				ChangeData();
			}
		}else{
			GameUtil.ShowMessageBox( "Error" , "Access Server Fail" , delegate
			{},"UI_12");
		}
	}

	public void ChangeData()
	{
		PrepareComponent();

		CharacterSlot cs = GamePlay.data.CharList.CharFromSlot(m_nCurrentSlotId);
		if(cs != null)
		{
			m_CharSlot = cs;
			// ChStat values are read only after UpdateData has run on the slot.
			m_CharSlot.UpdateData();
			m_TextValue[0].Text = "" + m_CharSlot.ChStat.HPMAX;
			m_TextValue[1].Text = "" + m_CharSlot.ChStat.ATK;
			m_TextValue[2].Text = "" + m_CharSlot.ChStat.DEF;
			m_TextValue[3].Text = "" + m_CharSlot.ChStat.MAG;
			m_TextValue[4].Text = "" + m_CharSlot.ChStat.SPIRIT;
			m_TextValue[5].Text = "" + m_CharSlot.ChStat.ACC;
			m_TextValue[6].Text = "" + m_CharSlot.ChStat.EVD;
			m_TextValue[7].Text = "" + m_CharSlot.ChStat.SPEED;
			// Only crit rate carries a percent sign.
			m_TextValue[8].Text = "" + m_CharSlot.ChStat.CRIRATE + "%";

			m_TextHeroName.Text = m_CharSlot.CharData.Title + " : " + m_CharSlot.CharData.Alias;
			m_TextSpecialAttr.Text = GameUtil.TEXT(m_CharSlot.CharData.AtkType) + " : " + GameUtil.TEXT(m_CharSlot.CharData.Race) + " : " + GameUtil.TEXT(m_CharSlot.CharData.Gender);

			string sExp = GameUtil.intToString((int)m_CharSlot.m_nExp);
			string sMaxExp = GameUtil.intToString((int)m_CharSlot.ChStat.EXP);
			// At max level the shown current level is m_nLevelMax itself and the MAX label
			// appears; otherwise level 7 of 30 gives the localized level word followed by "7/30".
			if(m_CharSlot.IsMaxLevel())
			{
				m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_CharSlot.m_nLevelMax+"/"+m_CharSlot.m_nLevelMax;	
				m_TextMax.gameObject.SetActive(true);
			}else{
				m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_CharSlot.m_nLevel+"/"+m_CharSlot.m_nLevelMax;
				m_TextMax.gameObject.SetActive(false);
			}
			// CLASS 2 shows "+2"; zero or below hides the label.
			if( m_CharSlot.CLASS > 0 )
			{
				m_TextClass.gameObject.SetActive(true);
				m_TextClass.Text = "+" + m_CharSlot.CLASS;
			}
			else
				m_TextClass.gameObject.SetActive(false);
			
			m_TextRank.Text = m_CharSlot.RankName;
			m_IconHero.sprite = cs.GetCharSprite();

			m_IconHero.transform.Find("star").gameObject.SetActive(false);

			// Progress is measured inside the current level: with 1250 exp, level start 1000 and
			// finish 1500, hasExp is 250 and maxExp 500, giving SetValue(250, 500, 1).
			int current_lv = m_CharSlot.GetLevelFromExp((int)cs.m_nExp);
			int hasExp = (int)m_CharSlot.m_nExp - m_CharSlot.StartExpInLV(current_lv);
			int maxExp = m_CharSlot.FinishExpInLV(current_lv) - m_CharSlot.StartExpInLV(current_lv);
			m_ExpBar.SetValue(hasExp,maxExp,1);
			// At max level the bar is set again to 1 of 1, replacing the within-level values.
			if(m_CharSlot.IsMaxLevel())
				m_ExpBar.SetValue(1,1,1);
			
			m_IconType.sprite = m_CharSlot.GetElementSprite();

			// set item set
			List<ItemSetData> itemset = HeroDataBase.get().CheckUseItemSet(m_CharSlot);
			// Set bonuses summed in panel order; AllStatBuff returns another order, so each slot
			// is remapped, e.g. tmpAdd[6] feeds HP at index 0 and tmpAdd[9] feeds MAG at index 3.
			int item_set_size = 9;
			int[] item_set_addition = new int[item_set_size];
			if( itemset !=null )
			{
				for( int i=0;i<itemset.Count;i++)
				{
					int[] tmpAdd = itemset[i].AllStatBuff(m_CharSlot);
					item_set_addition[0] += tmpAdd[6];
					item_set_addition[1] += tmpAdd[0];
					item_set_addition[2] += tmpAdd[1];
					item_set_addition[3] += tmpAdd[9];
					item_set_addition[4] += tmpAdd[5];
					item_set_addition[5] += tmpAdd[3];
					item_set_addition[6] += tmpAdd[4];
					item_set_addition[7] += tmpAdd[2];
					item_set_addition[8] += tmpAdd[7];
				}
			}
			// Loops over indices 0 to 7, so the crit addition text is not written here.
			for(int i=0;i<8;i++)
			{
				// Equipment bonus for the stat at index i.
				int nVal = m_CharSlot.GetEquipedValFromInvId(i);
				// Only a positive set sum is added. Equipment 12 plus set 3 shows "+ 15" in green,
				// equipment -4 with no set bonus shows "- 4" in red, and a total of 0 clears the
				// text.
				if( item_set_addition[i] > 0 )
				{
					nVal += item_set_addition[i];
				}
				if(nVal != 0)
				{
					if(nVal > 0)
					{
						m_TextAddValue[i].Text = "+ " + nVal;	
						m_TextAddValue[i].ColorBottomLeft = Color.green;
					}
					else
					{
						m_TextAddValue[i].Text = "- " + (-nVal);
						m_TextAddValue[i].ColorBottomLeft = Color.red;
					}
				}else{
					m_TextAddValue[i].Text = "";
				}
			}
		}

		// Buttons are looked up and their mouse-up callbacks set on every call, even for an empty
		// slot; both lock icons are hidden first so that exactly one is shown below.
		m_SignSetToFriend = transform.Find("set_friend_sign").gameObject;
		m_SignSetToFriend.SetActive(false);
		m_btSetToFriend = transform.Find("bt_settofriend").GetComponent<HudInput>();
        m_btSetToFriend.SetMouseUpCallback( CBSetToFriendClick );
		m_btLock = transform.Find("bt_lock").GetComponent<HudInput>();
		m_btLock.SetMouseUpCallback( ACLockClick );
		m_btLock.transform.Find("lock").gameObject.SetActive(false);
		m_btLock.transform.Find("unlock").gameObject.SetActive(false);
		// If no hero is found in the slot, both lock icons stay hidden and the rest is skipped.
		if( cs == null )
			return;
		if( cs.IsLock )
			m_btLock.transform.Find("lock").gameObject.SetActive(true);
		else
			m_btLock.transform.Find("unlock").gameObject.SetActive(true);

        // The hero currently offered to friends gets the sign and a grey, disabled button; any
        // other hero gets an enabled white one.
        if (m_CharSlot.CharID.Equals(GamePlay.data.Player.HEROFORFRIEND))
		{
			m_SignSetToFriend.SetActive(true);
			m_btSetToFriend.m_bEnable = false;
			GameUtil.UpdateBtnSelected ( m_btSetToFriend, Color.gray);
		}
		else
		{
			m_btSetToFriend.m_bEnable = true;
			GameUtil.UpdateBtnSelected ( m_btSetToFriend, Color.white);
		}
		// Runs after the checks above, so visit-friend mode overrides the enable given to a
		// non-friend hero.
		if( GamePlay.s_bVisitFriendMode )
		{
			m_btSetToFriend.m_bEnable = false;
		}
		if( GamePlay.s_bVisitFriendMode )
		{
			m_btLock.m_bEnable = false;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Activates the panel, then redraws it from the current slot.
	/// </summary>
	public void Show()
	{
		gameObject.SetActive(true);
		ChangeData();
	}
}
