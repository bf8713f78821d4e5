/*
 * One row of a stage list showing the boss icon, stage title, boss level, energy cost, up to three
 * dropped item icons with stars, and a fight button. SetData finds and caches the child objects on
 * its first call, so it works before Start has run. The fight button's mouse-up sends this row's
 * ItemId to the callback set by SetSelectionCallBack.
 */
using UnityEngine;
using System;

public class ZodiacStageListItem : GameListItem
{
	GameObject		m_TextTime;
	TypogenicText	m_TextTimeOut;
	TypogenicText	m_TextBossName;
	TypogenicText	m_TextBossLV;
	TypogenicText	m_TextStamina;

	SpriteRenderer	m_sprEnemy;
	SpriteRenderer[] m_sprItemReceive = new SpriteRenderer[3];
	StarShow[] m_stars = new StarShow[3];
	HudInput		m_btFight;

	/// <summary>
	/// Receives the ItemId of the row whose fight button was released.
	/// </summary>
	System.Action<int>				m_cbOnSelectItem;

	internal void SetSelectionCallBack(System.Action<int> ac)
	{
		m_cbOnSelectItem = ac;
	}

	void Start()
	{

	}

	void Update()
	{
	}

	void OnClick(GameObject go)
	{
		if (m_cbOnSelectItem != null)
		{
			m_cbOnSelectItem(ItemId);
		}
	}

	public void SetTimeOut(string strTime, Color cl)
	{
		// Does nothing until SetData has cached the child objects.
		if(m_TextTimeOut != null)
		{
			m_TextTimeOut.ColorBottomLeft = cl;
			m_TextTimeOut.Text = strTime;
		}
	}

	public void SetData(string strMapId, int mode, bool bEnable)
	{
		if(m_TextTimeOut == null)
		{
			m_TextTimeOut = transform.Find("text_time/text_timecount").GetComponent<TypogenicText>();
			m_TextBossName = transform.Find("player_info/text_name").GetComponent<TypogenicText>();
			m_TextBossLV = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
			m_sprEnemy = transform.Find("player_info/icon").GetComponent<SpriteRenderer>();
			m_sprItemReceive[0] = transform.Find("gain_item/icon_1").GetComponent<SpriteRenderer>();
			m_sprItemReceive[1] = transform.Find("gain_item/icon_2").GetComponent<SpriteRenderer>();
			m_sprItemReceive[2] = transform.Find("gain_item/icon_3").GetComponent<SpriteRenderer>();
			m_stars[0] = transform.Find("gain_item/icon_1/star").GetComponent<StarShow>();
			m_stars[1] = transform.Find("gain_item/icon_2/star").GetComponent<StarShow>();
			m_stars[2] = transform.Find("gain_item/icon_3/star").GetComponent<StarShow>();

			m_TextTime = transform.Find("text_time").gameObject;
			m_btFight = transform.Find("bt_fight").GetComponent<HudInput>();
			m_TextStamina = transform.Find("bt_fight/text_energy").GetComponent<TypogenicText>();
			// Inside the one-time setup, so the click handler is registered only once per row.
			m_btFight.SetMouseUpCallback(OnClick);
		}

		// Each row's button gets a distinct name from its ItemId, e.g. "bt_fight_2".
		m_btFight.name = "bt_fight_" + ItemId;
		if(bEnable)
		{
			m_btFight.m_bEnable = true;
			GameUtil.UpdateBtnSelected(m_btFight, GameUtil.colorEnable);
		}
		else
		{
			m_btFight.m_bEnable = false;
			GameUtil.UpdateBtnSelected(m_btFight, GameUtil.colorDisable);
		}

		if(mode == 0)
		{
			m_TextTime.SetActive(false);
		}
		else
		{
			m_TextTime.SetActive(false);
		}


		GameStage gsTemp = HeroDataBase.Stage(strMapId);
		// An unknown map id is logged and the row keeps whatever it showed before.
		if(gsTemp == null)
		{
			Debug.Log("strMapId:" + strMapId);
			return;
		}
		GameCharacterData gcBoss = gsTemp.GetLastBoss();
		if(gcBoss != null)
		{
			m_sprEnemy.sprite = gcBoss.GetCharEnemyIcon();
			m_TextBossName.Text = gsTemp.Title;
			m_TextBossLV.Text = GameUtil.TEXT("Level") + " "  + gsTemp.GetLastBossLV();
			m_TextStamina.Text = string.Empty + gsTemp.EnergyUSe;

			// Only the first three drops are shown; with two drops, the third icon is hidden.
			GameItemData[] listTemp = gsTemp.GetItemsDrop(true, 0);
			for (int i = 0; i < 3; ++i)
            {
                if (i < listTemp.Length)
                {
					m_stars[i].ShowStar(listTemp[i].Star());
					m_sprItemReceive[i].gameObject.SetActive(true);
					m_sprItemReceive[i].sprite = listTemp[i].GetItemSprite();
				}
				else
				{
					m_sprItemReceive[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
