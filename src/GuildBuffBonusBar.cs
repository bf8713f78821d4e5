/*
 * Renders one guild-level row of the upgrade bonus list: the level, its gold and experience
 * bonuses, member capacity, daily and weekly quest limits, how many buff slots that level unlocks,
 * the guild-point upkeep, and up to eight upkeep material icons. Every value is looked up by the
 * row's level, using player data helpers and the guild buff and inventory tables. Rows whose level
 * differs from the guild's current level are dimmed to 0.8 alpha.
 */
using UnityEngine;

public class GuildBuffBonusBar : GameListItem {

    /// <summary>
    /// These text references are found once on the first Init and then reused.
    /// </summary>
    TypogenicText textLevel;
    TypogenicText textGoldBonus;
    TypogenicText textExpBonus;
    TypogenicText textMaxCapacity;
    TypogenicText textDailyQuest;
    TypogenicText textWeeklyQuest;
    TypogenicText textBuffSlot;
    TypogenicText textUpkeep;
    SpriteRenderer[] m_sprUpkeepItm;
    TypogenicText[] m_sprUpkeepItmTextNum;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override string GetName()
    {
        return "guildUpgradeBonus_";
    }

    /// <summary>
    /// nLv is the level this row describes, nCurrentLv is the guild's actual level, and
    /// nCurrentMember is the member count used for upkeep. Only textLevel is checked to decide
    /// whether the cached lookups are still needed.
    /// </summary>
    public void Init(int nLv , int nCurrentLv , int nCurrentMember)
    {
        if (textLevel == null)
        {
            textLevel = transform.Find("text_lv").GetComponent<TypogenicText>();
            textGoldBonus = transform.Find("text_gold_bonus").GetComponent<TypogenicText>();
            textExpBonus = transform.Find("text_exp_bonus").GetComponent<TypogenicText>();
            textMaxCapacity = transform.Find("text_max_capacity").GetComponent<TypogenicText>();
            textDailyQuest = transform.Find("text_daily_quest").GetComponent<TypogenicText>();
            textWeeklyQuest = transform.Find("text_weekly_quest").GetComponent<TypogenicText>();
            textBuffSlot = transform.Find("text_buff_slot").GetComponent<TypogenicText>();
            textUpkeep = transform.Find("text_guild_point_upkeep").GetComponent<TypogenicText>();
        }
        textLevel.Text = GameUtil.TEXT("guild_info_lv" , nLv);
        textGoldBonus.Text = GameUtil.TEXT("guild_upgrade_gold_bonus", GamePlay.data.Player.GuildGoldBonus(nLv).ToString());
        textExpBonus.Text = GameUtil.TEXT("guild_upgrade_exp_bonus", GamePlay.data.Player.GuildExpBonus(nLv).ToString());
        textMaxCapacity.Text = GameUtil.TEXT("guild_upgrade_max_capacity", GamePlay.data.Player.GuildMaxCapacity(nLv));
        textDailyQuest.Text = GameUtil.TEXT("guild_upgrade_daily_quest", GamePlay.data.Player.GuildMaxDailyQuest(nLv));
        textWeeklyQuest.Text = GameUtil.TEXT("guild_upgrade_weekly_quest", GamePlay.data.Player.GuildMaxWeeklyQuest(nLv));
        // Counts the slots whose unlock level is at or below nLv. The loop runs over
        // BuffMultiplier's length but indexes BuffUnlockLv, so both tables need matching lengths.
        // With unlock levels 1, 3, 5, 8 and nLv 5, the count is 3.
        int unLockBuffCount = 0;
        for (int i = 0; i < GuildBuffData.BuffMultiplier.Length; i++)
        {
           int unlockLv = int.Parse((string) (GuildBuffData.BuffUnlockLv[i]));
           if (unlockLv <= nLv)
           {
               unLockBuffCount++;
           }
        }
        textBuffSlot.Text = GameUtil.TEXT("guild_upgrade_buff_slot", unLockBuffCount);
        // Upkeep is a base charge plus a per-member charge. For example, a base of 100 and 5 per
        // member with 20 members gives 200.
        int nTaxUpkeep = GamePlay.data.Player.GuildPointTaxBase(nLv) + (GamePlay.data.Player.GuildPointTaxPerMember(nLv) * nCurrentMember);
        textUpkeep.Text = GameUtil.COMMA_NUM( nTaxUpkeep);

        // The arrays and child lookups are rebuilt on every call, for eight fixed material slots
        // named img_mat_1 to img_mat_8.
        m_sprUpkeepItm = new SpriteRenderer[8];
        m_sprUpkeepItmTextNum = new TypogenicText[8];
        for (int l = 0; l < 8; l++)
        {
            m_sprUpkeepItm[l] = transform.Find("upkeep_mat/img_mat_" + (l + 1)).GetComponent<SpriteRenderer>();
            m_sprUpkeepItmTextNum[l] = transform.Find("upkeep_mat/img_mat_" + (l + 1) + "/text_num").GetComponent<TypogenicText>(); 
            Sprite it = GuildItemInvetoryData.GetTaxItmIcon(l , nLv );

            // A null icon hides the slot. The null sprite is still assigned below.
            if (it == null)
            {
                m_sprUpkeepItm[l].gameObject.SetActive(false);
            }
            else
            {
                // The value returned here is shown as the amount after "X ". Text and sprite
                // colors are reset to white for each visible slot.
                int itemId = GuildItemInvetoryData.GetTaxItemIdNumUse(l, nLv);
                m_sprUpkeepItmTextNum[l].Text = "X " + itemId;
                m_sprUpkeepItmTextNum[l].ColorBottomLeft = Color.white;
                m_sprUpkeepItm[l].color = Color.white;
                m_sprUpkeepItm[l].gameObject.SetActive(true);
            }
            m_sprUpkeepItm[l].sprite = it;
        }



        // Only the row for the guild's current level stays at full alpha.
        if (nLv != nCurrentLv)
        {
            ChangeColor(0.8f);
        }
        else
        {
            ChangeColor(1);
        }
    }
    void ChangeColor(float fAlpha)
    {
        GameUtil.UpdateBtnSelected(gameObject, fAlpha);
    }
}
