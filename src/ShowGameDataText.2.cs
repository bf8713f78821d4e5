/*
 * Keeps one text label in step with a player value chosen by strType, such as currencies, stamina,
 * keys, slot counts, timers, level, VIP or the display name. Start reads strType once and writes
 * the first text. For most types it also stores one refresh method in pAcction. Update calls that
 * method with false every frame, and OnLocalize calls it with true after swapping the font. Most
 * refresh methods cache the last shown value in an nCurrent field and redraw only when the live
 * value differs or the call is forced, while the countdown methods rewrite the text every frame.
 * The black market and online reward types hide m_root and return before pAcction is set when
 * their feature is not active.
 */
using UnityEngine;
using UnityEngine.UI;
using Security;
using GamePlay.data;
using GamePlay.element;
using GamePlay.Net;
using LitJson;
using GameRes;

public partial class ShowGameDataText : MonoBehaviour 
{
	/// <summary>
	/// strType must match one of these strings exactly, case and spaces included. If no branch
	/// matches, no text is written and no branch assigns pAcction.
	/// </summary>
	void Start () 
	{
		// Only the player_name branch checks these components for null; every other branch writes
		// to m_text directly and needs a TypogenicText on this object.
		m_text = gameObject.GetComponent<TypogenicText>();
		m_textM = gameObject.GetComponent<TextMesh>();
		// The event is reached through the type name, so this subscription must be undone in
		// OnDestroy.
		I2.Loc.LocalizationManager.OnLocalizeEvent += OnLocalize;
		
		if (strType.Equals("money"))
		{
			// Seeding the cache with the live gold means the first Update sees no difference and
			// does not redraw.
			nCurrentGold = GamePlay.data.Player.Gold;
			m_text.Text = GameUtil.COMMA_NUM(GamePlay.data.Player.Gold);
			pAcction = UpdateGold;
		}
		else if (strType.Equals("diamond"))
		{
			nCurrentDiamond = GamePlay.data.Player.Diamond;
			m_text.Text = GameUtil.COMMA_NUM(GamePlay.data.Player.Diamond);
			pAcction = UpdateDiamond;
		}
		else if (strType.Equals("stamina"))
		{
			nCurrentStamina = GamePlay.data.Player.Stamina;
			m_text.Text = GameUtil.COMMA_NUM(GamePlay.data.Player.Stamina) + "/" + GameUtil.COMMA_NUM(GamePlay.data.Player.MaxStamina);
			pAcction = UpdateStamina;
		}
		else if (strType.Equals("stamina_count"))
		{
			// Countdown types cache nothing, and their refresh methods rewrite the text on every
			// call.
			m_text.Text = GamePlay.data.Player.GetStaminaTimeCountDown();
			pAcction = UpdateStaminaCountDown;
		}
		else if (strType.Equals("arena"))
		{
			nCurrentArenaStamina = GamePlay.data.Player.ArenaStamina;
			m_text.Text = GameUtil.COMMA_NUM(GamePlay.data.Player.ArenaStamina) + "/" + GameUtil.COMMA_NUM(GamePlay.data.Player.MaxArenaStamina);
			pAcction = UpdateArenaStamina;
		}
		else if (strType.Equals("arena_count"))
		{
			m_text.Text = string.Empty;
			m_text.Text = GamePlay.data.Player.GetArenaStaminaTimeCountDown();
			pAcction = UpdateArenaStaminaCountDown;
		}
		else if (strType.Equals("social"))
		{
			nCurrentSocial = GamePlay.data.Player.Social;
			m_text.Text = GameUtil.COMMA_NUM(nCurrentSocial);
			pAcction = UpdateSocial;
		}
		else if (strType.Equals("arena point"))
		{
			nCurrentArenaPoint = GamePlay.data.Player.ArenaPoint;
			m_text.Text = GameUtil.COMMA_NUM(nCurrentArenaPoint);
			pAcction =  UpdateArenapoint;
		}
		else if (strType.Equals("guild point"))
		{
			nCurrentGuildPoint = GamePlay.data.Player.GuildPoint;
			m_text.Text = GameUtil.COMMA_NUM(nCurrentGuildPoint);
			pAcction =  UpdateGuildPoint;
		}
		else if (strType.Equals("my guild point"))
		{
			nCurrentMyGuildPoint = GamePlay.data.Player.MyGuildPoint;
			m_text.Text = GameUtil.COMMA_NUM(nCurrentMyGuildPoint);
			pAcction = UpdateMyGuildPoint;
		}
		else if (strType.Equals("player_level"))
		{
			m_text.Text = string.Empty + GamePlay.data.Player.LEVEL;
			pAcction=UpdatePlayerLevel;
		}
		else if (strType.Equals("player_name"))
		{
			// This branch writes to whichever text components exist. It assigns no pAcction, so
			// the name is set once here and is not refreshed later.
			if (UserDetails.get() != null)
			{
				if (m_text != null)
				{
					m_text.Text = UserDetails.get().display_name;
				}
				if (m_textM != null)
				{
					m_textM.text = UserDetails.get().display_name;
				}
			}
		}
		else if (strType.Equals("golden_key"))
		{
			m_text.Text = string.Empty + GamePlay.data.Player.GOLDEN_KEY + "/" + GamePlay.data.Player.GOLDEN_KEY_MAX;
			nCurrentGoldKey = GamePlay.data.Player.GOLDEN_KEY;
			pAcction=UpdateGoldKey;
		}
		else if (strType.Equals("silver_key"))
		{
			m_text.Text = string.Empty + GamePlay.data.Player.SILVER_KEY + "/" + GamePlay.data.Player.SILVER_KEY_MAX;
			nCurrentSilverKey = GamePlay.data.Player.SILVER_KEY;
			pAcction=UpdateSilverKey;
		}
		else if (strType.Equals("num itemslot"))
		{
			// A red bottom-left colour marks the count as full, meaning it is at or above the
			// limit.
			if (GamePlay.data.Player.NUMITEMSLOT >= GamePlay.data.Player.MAXITEMSLOT)
			{
				m_text.ColorBottomLeft = Color.red;
			}
			else
			{
				m_text.ColorBottomLeft = Color.white;
			}
			
			// The cache holds the sum of count and limit, so 20 used of 50 stores 70;
			// UpdateItemSlot compares against this same sum.
			nCurrentItemSlot = GamePlay.data.Player.NUMITEMSLOT + GamePlay.data.Player.MAXITEMSLOT;
			m_text.Text = GamePlay.data.Player.NUMITEMSLOT + "/" + GamePlay.data.Player.MAXITEMSLOT;
			pAcction=UpdateItemSlot;
		}
		else if (strType.Equals("num heroslot"))
		{
			if (GamePlay.data.CharList.NumHero >= GamePlay.data.CharList.NumHeroSlot)
			{
				m_text.ColorBottomLeft = Color.red;
			}
			else
			{
				m_text.ColorBottomLeft = Color.white;
			}
			
			// Hero slots reuse nCurrentItemSlot. Each instance shows only one strType, so item and
			// hero values never mix.
			nCurrentItemSlot = GamePlay.data.CharList.NumHero + GamePlay.data.CharList.NumHeroSlot;
			m_text.Text = GamePlay.data.CharList.NumHero + "/" + GamePlay.data.CharList.NumHeroSlot;
			pAcction = UpdateHeroSlot;
		}
		else if (strType.Equals("raid"))
		{
			m_text.Text = string.Empty + GamePlay.data.Player.RAID;
			// nCurrentValue is shared by the raid and VIP types in the same way nCurrentItemSlot
			// is shared by the slot types.
			nCurrentValue = GamePlay.data.Player.RAID;
			pAcction=UpdateRaid;
		}
		else if (strType.Equals("vip"))
		{
			m_text.Text = GameUtil.TEXT("VIP") + " " + GamePlay.data.Player.VIPLEVEL;
			nCurrentValue = GamePlay.data.Player.VIPLEVEL;
			pAcction = UpdateVIP;
		}
		else if (strType.Equals("black_market"))
		{
			// When the market is closed, the root is hidden (if set) and Start returns before
			// pAcction is assigned, so no per-frame refresh runs.
			if (!BlackMarket.Get().bIsOpen())
			{
				if (m_root != null)
				{
					m_root.gameObject.SetActive(false);
				}
				return;
			}
			
			m_text.Text = string.Empty;
			// During the tutorial the timer is left blank.
			if (!BlackMarket.Get().IsInTutorial())
			{
				m_text.Text = GameUtil.CountTimeS(BlackMarket.Get().TimeCount);
			}
			pAcction = UpdateBlackMarketCountDown;
		}
		else if (strType.Equals("online_reward_count"))
		{
			if (!PrepareEventView.ContainEvent("online_reward"))
			{
				if (m_root != null)
				{
					m_root.gameObject.SetActive(false);
				}
				return;
			}
			
			// GetIndexForKey picks this event's entry in EVENTVIEW_LIST. The ContainEvent check
			// above must come first so the lookup only runs while the event is listed.
			m_text.Text = GameUtil.CountTimeS(GamePlay.data.Player.EVENTVIEW_LIST[PrepareEventView.GetIndexForKey("online_reward")].TIMECOUNTDOWN);
			pAcction = UpdateOnlineRewardCountDown;
		}
	}
	
	void OnDestroy()
	{
		// Removing the handler stops the event from calling OnLocalize on this component after it
		// is destroyed.
		I2.Loc.LocalizationManager.OnLocalizeEvent -= OnLocalize;
	}
	
	void OnLocalize()
	{
		if (gameObject == null)
		{
			return;
		}
		
		if (m_text != null)
		{
			// The font is swapped for the current language before the forced redraw, so the text
			// is rebuilt with the new font even when the value has not changed.
			m_text.ChangeFont(string.Empty, OptionSetting.GetCurLanguage());
			
			if (pAcction != null)
			{
				pAcction(true);
			}
		}
	}
	
	void Update () 
	{
		// Passing false lets each refresh method skip work while its cached value still matches.
		if (pAcction != null)
		{
			pAcction(false);
		}		
	}

	/// <summary>
	/// Compares the name against strCurrentName and writes it to both text components when it
	/// differs or bForce is set.
	/// </summary>
	void UpdateName(bool bForce = false)
	{
		if (!strCurrentName.Equals(UserDetails.get().display_name) || bForce)
		{
			strCurrentName = UserDetails.get().display_name;
			if (m_text != null)
			{
				m_text.Text = UserDetails.get().display_name;
			}
			if (m_textM != null)
			{
				m_textM.text = UserDetails.get().display_name;
			}
		}
	}

	/// <summary>
	/// The level is redrawn only when forced, which here happens from OnLocalize. Because Update
	/// passes false, a level change between language switches is not shown.
	/// </summary>
	void UpdatePlayerLevel(bool bForce = false)
	{
		if(bForce)
		{
			m_text.Text = string.Empty + GamePlay.data.Player.LEVEL;
		}
	}
	void UpdateGoldKey(bool bForce = false)
	{
		if (GamePlay.data.Player.GOLDEN_KEY != nCurrentGoldKey || bForce)
		{
			nCurrentGoldKey = GamePlay.data.Player.GOLDEN_KEY;
			m_text.Text = string.Empty + GamePlay.data.Player.GOLDEN_KEY + "/" + GamePlay.data.Player.GOLDEN_KEY_MAX;
		}
	}
	
	void UpdateSilverKey(bool bForce = false)
	{
		if (GamePlay.data.Player.SILVER_KEY != nCurrentSilverKey || bForce)
		{
			nCurrentSilverKey = GamePlay.data.Player.SILVER_KEY;
			m_text.Text = string.Empty + GamePlay.data.Player.SILVER_KEY + "/" + GamePlay.data.Player.SILVER_KEY_MAX;
		}
	}
	
	void UpdateItemSlot(bool bForce = false)
	{
		// Uses the same sum key as Start, and the colour and text are rebuilt together.
		if (GamePlay.data.Player.NUMITEMSLOT + GamePlay.data.Player.MAXITEMSLOT != nCurrentItemSlot || bForce)
		{
			if (GamePlay.data.Player.NUMITEMSLOT >= GamePlay.data.Player.MAXITEMSLOT)
			{
				m_text.ColorBottomLeft = Color.red;
			}
			else
			{
				m_text.ColorBottomLeft = Color.white;
			}
			
			nCurrentItemSlot = GamePlay.data.Player.NUMITEMSLOT + GamePlay.data.Player.MAXITEMSLOT;
			m_text.Text = GamePlay.data.Player.NUMITEMSLOT + "/" + GamePlay.data.Player.MAXITEMSLOT;
		}
	}
	
	void UpdateHeroSlot(bool bForce = false)
	{
		if (GamePlay.data.CharList.NumHero + GamePlay.data.CharList.NumHeroSlot != nCurrentItemSlot || bForce)
		{
			if (GamePlay.data.CharList.NumHero >= GamePlay.data.CharList.NumHeroSlot)
			{
				m_text.ColorBottomLeft = Color.red;
			}
			else
			{
				m_text.ColorBottomLeft = Color.white;
			}
			
			nCurrentItemSlot = GamePlay.data.CharList.NumHero + GamePlay.data.CharList.NumHeroSlot;
			m_text.Text = GamePlay.data.CharList.NumHero + "/" + GamePlay.data.CharList.NumHeroSlot;
		}
	}
	
	void UpdateGold(bool bForce = false)
	{
		// Gold is read into a float and compared against nCurrentGold.
		float fGoldResource = GamePlay.data.Player.Gold;
		if (fGoldResource != nCurrentGold || bForce)
		{
			// fTime is the gap to the live value, with a floor of 10000. A gap of 250 gives 10000,
			// and a gap of 25000 stays 25000. The label below shows the live gold, not
			// nCurrentGold.
			float fTime = Mathf.Abs(fGoldResource - nCurrentGold);
			if (fTime < 10000.0f)
			{
				fTime = 10000.0f;
			}
			
			GameUtil.MoveToLimitTime(ref nCurrentGold, fGoldResource, fTime, 1.0f);
			m_text.Text = GameUtil.COMMA_NUM(GamePlay.data.Player.Gold);
		}
	}
	
	void UpdateDiamond(bool bForce = false)
	{
		if (GamePlay.data.Player.Diamond != nCurrentDiamond || bForce)
		{
			nCurrentDiamond = GamePlay.data.Player.Diamond;
			m_text.Text = GameUtil.COMMA_NUM(GamePlay.data.Player.Diamond);
		}
	}
	
	void UpdateSocial(bool bForce = false)
	{
		if (GamePlay.data.Player.Social != nCurrentSocial || bForce)
		{
			nCurrentSocial = GamePlay.data.Player.Social;
			m_text.Text = GameUtil.COMMA_NUM(nCurrentSocial);
		}
	}
	
	void UpdateArenapoint(bool bForce = false)
	{
		if (GamePlay.data.Player.ArenaPoint != nCurrentArenaPoint || bForce)
		{
			nCurrentArenaPoint = GamePlay.data.Player.ArenaPoint;
			m_text.Text = GameUtil.COMMA_NUM(nCurrentArenaPoint);
		}
	}
	void UpdateMyGuildPoint(bool bForce = false)
	{
		if (GamePlay.data.Player.MyGuildPoint != nCurrentMyGuildPoint || bForce)
		{
			nCurrentMyGuildPoint = GamePlay.data.Player.MyGuildPoint;
			m_text.Text = GameUtil.COMMA_NUM(nCurrentMyGuildPoint);
		}
	}
	void UpdateGuildPoint(bool bForce = false)
	{
		if (GamePlay.data.Player.GuildPoint != nCurrentGuildPoint || bForce)
		{
			nCurrentGuildPoint = GamePlay.data.Player.GuildPoint;
			m_text.Text = GameUtil.COMMA_NUM(nCurrentGuildPoint);
		}
	}
	
	void UpdateStamina(bool bForce = false)
	{
		if (GamePlay.data.Player.Stamina != nCurrentStamina || bForce)
		{
			// The step is one hundredth of the live stamina by integer division, with a minimum of
			// 1. For example, stamina 350 gives a step of 3, so a cached 340 shows 343, 346, 349
			// and then 350 after clamping, one step per frame.
			int bExtractNumber = GamePlay.data.Player.Stamina/100;
			if (bExtractNumber < 1) bExtractNumber = 1;
			
			// Clamping stops the shown value from stepping past the target. On a forced call with
			// equal values, neither branch runs and only the text is redrawn.
			if (nCurrentStamina < GamePlay.data.Player.Stamina)
			{
				nCurrentStamina += bExtractNumber;
				if (nCurrentStamina > GamePlay.data.Player.Stamina)
				{
					nCurrentStamina = GamePlay.data.Player.Stamina;
				}
			}
			else if (nCurrentStamina > GamePlay.data.Player.Stamina)
			{
				nCurrentStamina -= bExtractNumber;
				if (nCurrentStamina < GamePlay.data.Player.Stamina)
				{
					nCurrentStamina = GamePlay.data.Player.Stamina;
				}
			}
			
			m_text.Text = GameUtil.COMMA_NUM(nCurrentStamina) + "/" + GameUtil.COMMA_NUM(GamePlay.data.Player.MaxStamina);
		}
	}
	
	void UpdateStaminaCountDown(bool bForce = false)
	{
		// Rewritten every frame, and bForce has no effect.
		m_text.Text = GamePlay.data.Player.GetStaminaTimeCountDown();
	}
	
	void UpdateArenaStaminaCountDown(bool bForce = false)
	{
		m_text.Text = GamePlay.data.Player.GetArenaStaminaTimeCountDown();
	}
	
	void UpdateBlackMarketCountDown(bool bForce = false)
	{
		// The text is written before the open check, so the label is still updated on the frame
		// the market closes.
		if (!BlackMarket.Get().IsInTutorial())
		{
			m_text.Text = GameUtil.CountTimeS(BlackMarket.Get().TimeCount);
		}
		else
		{
			m_text.Text = string.Empty;
		}
		
		// Once the market is closed, m_root is hidden. If m_root is null, nothing is hidden.
		if (!BlackMarket.Get().bIsOpen())
		{
			if (m_root != null)
			{
				m_root.gameObject.SetActive(false);
			}
			return;
		}
	}
	
	void UpdateOnlineRewardCountDown(bool bForce = false)
	{
		// This checks that the event still exists before looking it up, so the index is only
		// used while the event is listed.
		if (!PrepareEventView.ContainEvent("online_reward"))
		{
			if (m_root != null)
			{
				m_root.gameObject.SetActive(false);
			}
			return;
		}
		
		string strTimeText = GameUtil.CountTimeS(GamePlay.data.Player.EVENTVIEW_LIST[PrepareEventView.GetIndexForKey("online_reward")].TIMECOUNTDOWN);
		m_text.Text = strTimeText;
		// A countdown of exactly 00:00:00 is replaced by the localized collect prompt.
		if (strTimeText.Equals("00:00:00"))
		{
			m_text.Text = GameUtil.TEXT("collect_online_reward_now");
		}
	}
	
	void UpdateArenaStamina(bool bForce = false)
	{
		if (GamePlay.data.Player.ArenaStamina != nCurrentArenaStamina || bForce)
		{
			// Uses the same stepping as UpdateStamina. Arena stamina of 5 gives 5/100 = 0, which
			// is raised to a step of 1.
			int bExtractNumber = GamePlay.data.Player.ArenaStamina/100;
			if (bExtractNumber < 1) bExtractNumber = 1;
			
			if (nCurrentArenaStamina < GamePlay.data.Player.ArenaStamina)
			{
				nCurrentArenaStamina += bExtractNumber;
				if (nCurrentArenaStamina > GamePlay.data.Player.ArenaStamina)
				{
					nCurrentArenaStamina = GamePlay.data.Player.ArenaStamina;
				}
			}
			else if (nCurrentArenaStamina > GamePlay.data.Player.ArenaStamina)
			{
				nCurrentArenaStamina -= bExtractNumber;
				if (nCurrentArenaStamina < GamePlay.data.Player.ArenaStamina)
				{
					nCurrentArenaStamina = GamePlay.data.Player.ArenaStamina;
				}
			}
			m_text.Text = GameUtil.COMMA_NUM(nCurrentArenaStamina) + "/" + GameUtil.COMMA_NUM(GamePlay.data.Player.MaxArenaStamina);
		}
	}

	void UpdateRaid(bool bForce = false)
	{
		// Because nCurrentValue also serves VIP, this comparison relies on the instance showing
		// only raid.
		if (GamePlay.data.Player.RAID != nCurrentValue || bForce)
		{
			nCurrentValue = GamePlay.data.Player.RAID;
			m_text.Text = string.Empty + nCurrentValue;
		}
	}
	
	void UpdateVIP(bool bForce = false)
	{
		if (GamePlay.data.Player.VIPLEVEL != nCurrentValue || bForce)
		{
			nCurrentValue = GamePlay.data.Player.VIPLEVEL;
			// The label is the localized VIP word, a space, then the level.
			m_text.Text = GameUtil.TEXT("VIP") + " " + nCurrentValue;
		}
	}
}
