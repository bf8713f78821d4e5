/*
 * Shows one guild level's stats: gold and exp bonuses, capacity, quest limits, open buff slots,
 * point upkeep and up to eight upkeep materials. Rows for any level other than the current one are
 * dimmed to alpha 0.8.
 */
using UnityEngine;
using LitJson;

public partial class GuildBuffBonusBar : GameListItem 
{
	void Start () {
	}

	void Update () {

	}

	public override string GetName ()
	{
		return "guildUpgradeBonus_";
	}

	public void Init(int nLv, int nCurrentLv, int nCurrentMember)
	{
		// Text components are looked up only on the first Init.
		if (textLevel == null)
		{
			textLevel = this.transform.Find ("text_lv").GetComponent<TypogenicText> ();
			textGoldBonus = this.transform.Find ("text_gold_bonus").GetComponent<TypogenicText> ();
			textExpBonus = this.transform.Find ("text_exp_bonus").GetComponent<TypogenicText> ();
			textMaxCapacity = this.transform.Find ("text_max_capacity").GetComponent<TypogenicText> ();
			textDailyQuest = this.transform.Find ("text_daily_quest").GetComponent<TypogenicText> ();
			textWeeklyQuest = this.transform.Find ("text_weekly_quest").GetComponent<TypogenicText> ();
			textBuffSlot = this.transform.Find ("text_buff_slot").GetComponent<TypogenicText> ();
			textUpkeep = this.transform.Find ("text_guild_point_upkeep").GetComponent<TypogenicText> ();
		}

		textLevel.Text = GameUtil.TEXT("guild_info_lv", nLv);
		textGoldBonus.Text = (GameUtil.TEXT("guild_upgrade_gold_bonus", GamePlay.data.Player.GuildGoldBonus(nLv).ToString()));
		textExpBonus.Text = (GameUtil.TEXT("guild_upgrade_exp_bonus", GamePlay.data.Player.GuildExpBonus(nLv).ToString()));
		textMaxCapacity.Text = GameUtil.TEXT("guild_upgrade_max_capacity", GamePlay.data.Player.GuildMaxCapacity(nLv));
		textDailyQuest.Text = GameUtil.TEXT("guild_upgrade_daily_quest", GamePlay.data.Player.GuildMaxDailyQuest(nLv));
		textWeeklyQuest.Text = GameUtil.TEXT("guild_upgrade_weekly_quest", GamePlay.data.Player.GuildMaxWeeklyQuest(nLv));
		
		int nBublOpen = 0;
		int nLvUnlock;
		// Counts entries whose unlock level is at or below nLv. Example: unlock levels 1, 3 and 5
		// at level 4 give 2.
		for (int i =0; i < GuildBuffData.BuffMultiplier.Length; i ++)
		{
			nLvUnlock = int.Parse((string)GuildBuffData.BuffUnlockLv[i]);
			if (nLvUnlock <= nLv)
			{
				nBublOpen ++;
			}
		}

		textBuffSlot.Text = GameUtil.TEXT("guild_upgrade_buff_slot", nBublOpen);

		// Example: a base of 1000 plus 50 per member with 20 members gives 2000, shown with
		// commas.
		int nUpkeep = GamePlay.data.Player.GuildPointTaxBase (nLv)
			+ (GamePlay.data.Player.GuildPointTaxPerMember(nLv) * nCurrentMember);
		textUpkeep.Text = GameUtil.COMMA_NUM (nUpkeep);

		// The material arrays and their lookups are rebuilt on every Init.
		m_sprUpkeepItm = new SpriteRenderer[8];
		m_sprUpkeepItmTextNum = new TypogenicText[8];
		for (int i = 0; i < 8; i ++)
		{
			m_sprUpkeepItm[i] = this.transform.Find ("upkeep_mat/img_mat_" + (i+1)).GetComponent<SpriteRenderer> ();
			m_sprUpkeepItmTextNum[i] = this.transform.Find ("upkeep_mat/img_mat_" + (i+1) + "/text_num").GetComponent<TypogenicText> ();

			// Setup
			Sprite sprTax = GuildItemInvetoryData.GetTaxItmIcon (i, nLv);
			// A slot with no tax icon is hidden, and its sprite is then set to null.
			if (sprTax == null)
			{
				m_sprUpkeepItm[i].gameObject.SetActive(false);
			}
			else
			{
				int nUseNum = GuildItemInvetoryData.GetTaxItemIdNumUse (i, nLv);
				m_sprUpkeepItmTextNum [i].Text = "X " + nUseNum;
				m_sprUpkeepItmTextNum [i].ColorBottomLeft = Color.white;

				m_sprUpkeepItm[i].color = Color.white;
				m_sprUpkeepItm[i].gameObject.SetActive(true);
			}

			m_sprUpkeepItm [i].sprite = sprTax;
		}

		// Alpha is applied to the whole row through UpdateBtnSelected.
		if (nLv != nCurrentLv)
		{
			ChangeColor (0.8f);
		}
		else
		{
			ChangeColor (1f);
		}
	}

	private void ChangeColor(float fAlpha)
	{
		GameUtil.UpdateBtnSelected(this.gameObject, fAlpha);
	}
}
