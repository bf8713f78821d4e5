/*
 * Shows one player or timer value on a text label, chosen by the strType string set on the
 * component. Start writes the first text for that type and stores a matching updater in pAcction.
 * Update calls that updater each frame with false, and a language change calls it with true to
 * redraw after the font swap. Counter updaters cache the last shown value and rewrite only when
 * the game value differs. Countdown updaters rewrite on every call, and some raise end flags on
 * battle or arena classes.
 */
using UnityEngine;

public class ShowGameDataText : MonoBehaviour {
	/// <summary>
	/// Selects what the label shows; it is compared by exact, case-sensitive match against strings
	/// such as "money" or "num itemslot".
	/// </summary>
	public string strType = string.Empty;
    private string strCurrentName = string.Empty;

    /// <summary>
    /// Main text target. Most branches write only here, while the player name also writes the
    /// TextMesh when that component is present.
    /// </summary>
    TypogenicText m_text;
    TextMesh m_textM;

    /// <summary>
    /// Gold is held as a float so it can be passed by ref to GameUtil.MoveToLimitTime, unlike the
    /// integer counters.
    /// </summary>
    float nCurrentGold;
    int nCurrentDiamond;
    int nCurrentStamina;
    int nCurrentArenaStamina;
    int nCurrentSocial;
    int nCurrentArenaPoint;
    int nCurrentMyGuildPoint;
    int nCurrentGuildPoint;
    int nCurrentGoldKey;
    int nCurrentSilverKey;
    /// <summary>
    /// Shared by the item slot and hero slot displays; holds used plus max as a single change key.
    /// </summary>
    int nCurrentItemSlot;
    /// <summary>
    /// Shared by the raid and VIP displays, since one label only ever shows one type.
    /// </summary>
    int nCurrentValue;

    /// <summary>
    /// Hidden when the black market is closed or the online reward event is absent.
    /// </summary>
    public Transform m_root;

	void Start () 
	{
        m_text = this.GetComponent<TypogenicText>();
        m_textM = this.GetComponent<TextMesh>();

        // Subscribed here and removed in OnDestroy. Without the removal, the static event would
        // keep calling this component after it is destroyed.
        I2.Loc.LocalizationManager.OnLocalizeEvent += OnLocalize;

        if (strType.Equals("money"))
        {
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
            // Seeding the cache with the real stamina means UpdateStamina starts counting from the
            // actual value instead of from zero.
            nCurrentStamina = GamePlay.data.Player.Stamina;
            m_text.Text = GameUtil.COMMA_NUM(GamePlay.data.Player.Stamina) + "/" + GameUtil.COMMA_NUM(GamePlay.data.Player.MaxStamina);
            pAcction = UpdateStamina;
        }
        else if (strType.Equals("stamina_count"))
        {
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
            pAcction = UpdateArenapoint;
        }
        else if (strType.Equals("guild point"))
        {
            nCurrentGuildPoint = GamePlay.data.Player.GuildPoint;
            m_text.Text = GameUtil.COMMA_NUM(nCurrentGuildPoint);
            pAcction = UpdateGuildPoint;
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
            pAcction = UpdatePlayerLevel;
        }
        else if (strType.Equals("player_name"))
        {
            // Written once to whichever text component exists; no updater is stored for this type.
            if (UserDetails.get() != null)
            {
                if (m_text != null)
                    m_text.Text = UserDetails.get().display_name;
                if (m_textM != null)
                    m_textM.text = UserDetails.get().display_name;
            }
        }
        else if (strType.Equals("golden_key"))
        {
            m_text.Text = string.Empty + GamePlay.data.Player.GOLDEN_KEY + "/" + GamePlay.data.Player.GOLDEN_KEY_MAX;
            nCurrentGoldKey = GamePlay.data.Player.GOLDEN_KEY;
            pAcction = UpdateGoldKey;
        }
        else if (strType.Equals("silver_key"))
        {
            m_text.Text = string.Empty + GamePlay.data.Player.SILVER_KEY + "/" + GamePlay.data.Player.SILVER_KEY_MAX;
            nCurrentSilverKey = GamePlay.data.Player.SILVER_KEY;
            pAcction = UpdateSilverKey;
        }
        else if (strType.Equals("num itemslot"))
        {
            // The bottom-left color turns red when the bag is full or over, e.g. 40/40 or 41/40,
            // and white otherwise.
            if (GamePlay.data.Player.NUMITEMSLOT >= GamePlay.data.Player.MAXITEMSLOT)
            {
                m_text.ColorBottomLeft = Color.red;
            }
            else
            {
                m_text.ColorBottomLeft = Color.white;
            }
            // For example, 30 used of 40 stores 70; UpdateItemSlot compares against the same sum
            // on each call.
            nCurrentItemSlot = GamePlay.data.Player.NUMITEMSLOT + GamePlay.data.Player.MAXITEMSLOT;
            m_text.Text = GamePlay.data.Player.NUMITEMSLOT + "/" + GamePlay.data.Player.MAXITEMSLOT;
            pAcction = UpdateItemSlot;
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
            // Reuses nCurrentItemSlot, with heroes plus hero slots as the key, for UpdateHeroSlot.
            nCurrentItemSlot = GamePlay.data.CharList.NumHero + GamePlay.data.CharList.NumHeroSlot;
            m_text.Text = GamePlay.data.CharList.NumHero + "/" + GamePlay.data.CharList.NumHeroSlot;
            pAcction = UpdateHeroSlot;
        }
        else if (strType.Equals("raid"))
        {
            m_text.Text = string.Empty + GamePlay.data.Player.RAID;
            nCurrentValue = GamePlay.data.Player.RAID;
            pAcction = UpdateRaid;
        }
        else if (strType.Equals("vip"))
        {
            m_text.Text = GameUtil.TEXT("VIP") + " " + GamePlay.data.Player.VIPLEVEL;
            nCurrentValue = GamePlay.data.Player.VIPLEVEL;
            pAcction = UpdateVIP;
        }
        else if (strType.Equals("black_market"))
        {
            // When the market is closed, the root is hidden and no updater is set. When it is
            // open, the time is left blank during the tutorial.
            if (!BlackMarket.Get().bIsOpen())
            {
                if (m_root != null)
                {
                    m_root.gameObject.SetActive(false);
                }
            }
            else
            {
                m_text.Text = string.Empty;
                if (!BlackMarket.Get().IsInTutorial())
                {
                    m_text.Text = GameUtil.CountTimeS(BlackMarket.Get().TimeCount, true);
                }
                pAcction = UpdateBlackMarketCountDown;
            }
        }
        else if (strType.Equals("online_reward_count"))
        {
            // Without the event, the root is hidden. Otherwise the event's countdown is read at
            // its index in EVENTVIEW_LIST.
            if (!PrepareEventView.ContainEvent("online_reward"))
            {
                if (m_root != null)
                {
                    m_root.gameObject.SetActive(false);
                }
            }
            else
            {
                m_text.Text = GameUtil.CountTimeS(GamePlay.data.Player.EVENTVIEW_LIST[PrepareEventView.GetIndexForKey("online_reward")].TIMECOUNTDOWN, true);
                pAcction = UpdateOnlineRewardCountDown;
            }
        }
        else if (strType.Equals("action_time_countdown"))
        {
            m_text.Text = string.Empty;
            pAcction = UpdateActionTimeCountDown;
        }
        else if (strType.Equals("arena_popup_countdown"))
        {
            // No initial text is written; the first Update call fills it.
            pAcction = UpdateArenaPopUpCountDown;
        }
        else if (strType.Equals("arena_refresh_countdown"))
        {
            m_text.Text = string.Empty;
            pAcction = UpdateArenaRefreshCountDown;
        }
    }

    void OnDestroy() {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= OnLocalize;
    }

    private void OnLocalize()
    {
        // Guards against the localize event reaching a component whose object is already gone.
        if (gameObject == null)
        {
            return;
        }
        if (m_text != null)
        {
            // After the font changes, calling the updater with true rewrites the text even when
            // the value is unchanged. This matters for UpdatePlayerLevel, which otherwise never
            // writes.
            m_text.ChangeFont(string.Empty, OptionSetting.GetCurLanguage());
            if (pAcction != null)
            {
                pAcction(true);
            }
        }
    }

    /// <summary>
    /// Per-type updater chosen in Start; its bool forces a rewrite. The countdown updaters ignore
    /// the bool and write on every call.
    /// </summary>
    System.Action<bool> pAcction;

	// Update is called once per frame
	void Update () 
	{
        if (pAcction != null)
        {
            pAcction(false);
        }
	}

    void UpdateName(bool bForce = false)
    {
        // Rewrites both text components when the display name differs from the cached one, or when
        // forced.
        if (!strCurrentName.Equals(UserDetails.get().display_name) || bForce)
        {
            strCurrentName = UserDetails.get().display_name;
            if (m_text != null)
            {
                m_text.Text = UserDetails.get().display_name;
            }
            if (m_textM != null )
            {
                m_textM.text = UserDetails.get().display_name;
            }
        }
    }

    /// <summary>
    /// Only forced calls write, so after Start the level text changes only on a language change.
    /// </summary>
    void UpdatePlayerLevel(bool bForce = false) {
        if (bForce)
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
        // The change check uses the used-plus-max sum stored in nCurrentItemSlot, and the color
        // rule matches the one in Start.
        if (GamePlay.data.Player.NUMITEMSLOT + GamePlay.data.Player.MAXITEMSLOT != nCurrentItemSlot || bForce)
        {
            if (GamePlay.data.Player.NUMITEMSLOT >= GamePlay.data.Player.MAXITEMSLOT)
            {
                m_text.ColorBottomLeft = Color.red;
            }else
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
        // Example: gold goes from 5,000 to 8,000, and the gap of 3,000 is raised to the 10,000
        // floor before being passed as the rate. The label always shows the real Gold, while
        // nCurrentGold is passed by ref and keeps this branch running until it equals Gold.
        float nItemPlayerGold = GamePlay.data.Player.Gold;
        if (nItemPlayerGold != nCurrentGold || bForce)
        {
            float nValue = Mathf.Abs(nItemPlayerGold - nCurrentGold);
            if (nValue < 1.0f * 10000)
            {
                nValue = 1.0f * 10000;
            }

            GameUtil.MoveToLimitTime(ref nCurrentGold, nItemPlayerGold, nValue, 1f);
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
            // Counts toward the real value by one hundredth of the target stamina per call, with a
            // minimum of 1. Example: stamina 250 shown as 240 gives a step of 2, so the count runs
            // 242, 244 up to 250, clamped so it never passes the target. Dropping to 50 gives a
            // step of 1.
            int forScale = (GamePlay.data.Player.Stamina / 100);
			if (forScale < 1) {
				forScale = 1;
			}
            if (nCurrentStamina < GamePlay.data.Player.Stamina)
            {
                nCurrentStamina += forScale;
                if (nCurrentStamina > GamePlay.data.Player.Stamina)
                {
                    nCurrentStamina = GamePlay.data.Player.Stamina;
                }
            }else if(nCurrentStamina > GamePlay.data.Player.Stamina)
            {
                nCurrentStamina -= forScale;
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
        // The countdown string comes from the player and is rewritten on every call, whether
        // forced or not.
        m_text.Text = GamePlay.data.Player.GetStaminaTimeCountDown();
    }

    void UpdateArenaStaminaCountDown(bool bForce = false)
    {
        m_text.Text = GamePlay.data.Player.GetArenaStaminaTimeCountDown();
    }

    void UpdateBlackMarketCountDown(bool bForce = false)
    {
        // During the tutorial the time is blanked, and the root is hidden as soon as the market
        // reports it is closed.
        if (!BlackMarket.Get().IsInTutorial())
        {
            m_text.Text = GameUtil.CountTimeS(BlackMarket.Get().TimeCount, true);
        }else
        {
            m_text.Text = string.Empty;
        }
        if (!BlackMarket.Get().bIsOpen())
        {
            if (m_root != null)
            {
                m_root.gameObject.SetActive(false);
            }
        }
    }

    void UpdateActionTimeCountDown(bool bForce = false)
    {
        string strTimeCount = GameUtil.CountTimeS(SceneBattle.s_tsActionTime, false);
        // At zero, the label is cleared and, only if the battle countdown was started,
        // SceneBattle.s_bCountDownend is set. This repeats every frame while the time stays at
        // zero.
        if (strTimeCount.Equals("00:00:00"))
        {
            m_text.Text = string.Empty;
            if (SceneBattle.s_bStartCountDown)
            {
                SceneBattle.s_bCountDownend = true;
            }
        }else
        {
            m_text.Text = GameUtil.TEXT("arena_action_time") + strTimeCount;
        }
    }

    void UpdateArenaPopUpCountDown(bool bForce = false)
    {
        // Same zero handling as the action timer, using ArenaVictoryDLG's pop-up time and flags,
        // but with no text prefix.
        string strTimeCount = GameUtil.CountTimeS(ArenaVictoryDLG.s_tsPopUpTime, false);
        if (strTimeCount.Equals("00:00:00"))
        {
            m_text.Text = string.Empty;
            if (ArenaVictoryDLG.s_bStartCountDown)
            {
                ArenaVictoryDLG.s_bCountDownend = true;
            }
        }
        else
        {
            m_text.Text = strTimeCount;
        }
    }

    void UpdateArenaRefreshCountDown(bool bForce = false)
    {
        // Same pattern again, for ArenaMatchingBox's refresh timer and flags.
        string strTimeCount = GameUtil.CountTimeS(ArenaMatchingBox.s_tsRefreshTime, false);
        if (strTimeCount.Equals("00:00:00"))
        {
            m_text.Text = string.Empty;
            if (ArenaMatchingBox.s_bStartCountDown)
            {
                ArenaMatchingBox.s_bCountDownend = true;
            }
        }
        else
        {
            m_text.Text = strTimeCount;
        }
    }

    void UpdateOnlineRewardCountDown(bool bForce = false)
    {
        // Checks that the event still exists before looking it up, so the index is only used
        // while the event is listed.
        if (!PrepareEventView.ContainEvent("online_reward"))
        {
            if (m_root != null)
            {
                m_root.gameObject.SetActive(false);
            }
            return;
        }
        string strTimeCount = GameUtil.CountTimeS(GamePlay.data.Player.EVENTVIEW_LIST[PrepareEventView.GetIndexForKey("online_reward")].TIMECOUNTDOWN, true);
        m_text.Text = strTimeCount;
        // At zero, the time is replaced by the localized collect prompt.
        if (strTimeCount.Equals("00:00:00"))
        {
            m_text.Text = GameUtil.TEXT("collect_online_reward_now");
        }
    }

    void UpdateArenaStamina(bool bForce = false)
    {
        if (GamePlay.data.Player.ArenaStamina != nCurrentArenaStamina || bForce)
        {
            // Same stepped counting as UpdateStamina, based on arena stamina and its max.
            int forScale = (GamePlay.data.Player.ArenaStamina / 100);
			if (forScale < 1) {
				forScale = 1;
			}
            if (nCurrentArenaStamina < GamePlay.data.Player.ArenaStamina)
            {
                nCurrentArenaStamina += forScale;
                if (nCurrentArenaStamina > GamePlay.data.Player.ArenaStamina)
                {
                    nCurrentArenaStamina = GamePlay.data.Player.ArenaStamina;
                }
            }else if(nCurrentArenaStamina > GamePlay.data.Player.ArenaStamina)
            {
                nCurrentArenaStamina -= forScale;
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
        // nCurrentValue holds the raid count here, so a write happens only when the raid value
        // changes or on force.
        if (GamePlay.data.Player.RAID != nCurrentValue || bForce)
        {
            nCurrentValue = GamePlay.data.Player.RAID;
            m_text.Text = string.Empty + nCurrentValue;
        }
    }

    void UpdateVIP(bool bForce = false)
    {
        // The VIP label is the localized "VIP" text plus the level, rewritten only when the level
        // changes or on force.
        if (GamePlay.data.Player.VIPLEVEL != nCurrentValue || bForce)
        {
            nCurrentValue = GamePlay.data.Player.VIPLEVEL;
            m_text.Text = GameUtil.TEXT("VIP") + " " + nCurrentValue;
        }
    }
}
