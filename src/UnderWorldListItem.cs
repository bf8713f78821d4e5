/*
 * One stage row in the underworld list. SetData fills the boss icon, title, level, energy cost and
 * up to three drop item icons with stars from the stage found for a map id, and enables or greys
 * out the fight button. Child references are looked up on the first SetData, so SetTimeOut does
 * nothing before that. Pressing fight reports the row's ItemId through the callback set by
 * SetSelectionCallBack.
 */
using System;
using UnityEngine;
using LitJson;

public class UnderWorldListItem : GameListItem
{
	public UnderWorldListItem()
	{
	}

	internal void SetSelectionCallBack(Action<int> ac)
	{
		this.m_cbOnSelectItem = ac;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Reports ItemId, the row's index into the list's data.
	/// </summary>
	private void OnClick(GameObject go)
	{
		if (this.m_cbOnSelectItem != null)
		{
			this.m_cbOnSelectItem(base.ItemId);
		}
	}

	public void SetTimeOut(string strTime, Color cl)
	{
		if (this.m_TextTimeOut != null)
		{
			this.m_TextTimeOut.ColorBottomLeft = cl;
			this.m_TextTimeOut.Text = strTime;
		}
	}

	public void SetData(string strMapId, int mode, bool bEnable)
	{
		// m_TextTimeOut serves as the marker that the lookups were done, so they and the fight
		// callback are set up once per row object.
		if (this.m_TextTimeOut == null)
		{
			this.m_TextTimeOut = base.transform.Find("text_time/text_timecount").GetComponent<TypogenicText>();
			this.m_TextBossName = base.transform.Find("player_info/text_name").GetComponent<TypogenicText>();
			this.m_TextBossLV = base.transform.Find("player_info/text_level").GetComponent<TypogenicText>();
			this.m_sprEnemy = base.transform.Find("player_info/icon").GetComponent<SpriteRenderer>();
			this.m_sprItemReceive[0] = base.transform.Find("gain_item/icon_1").GetComponent<SpriteRenderer>();
			this.m_sprItemReceive[1] = base.transform.Find("gain_item/icon_2").GetComponent<SpriteRenderer>();
			this.m_sprItemReceive[2] = base.transform.Find("gain_item/icon_3").GetComponent<SpriteRenderer>();
			this.m_stars[0] = base.transform.Find("gain_item/icon_1/star").GetComponent<StarShow>();
			this.m_stars[1] = base.transform.Find("gain_item/icon_2/star").GetComponent<StarShow>();
			this.m_stars[2] = base.transform.Find("gain_item/icon_3/star").GetComponent<StarShow>();
			this.m_TextTime = base.transform.Find("text_time").gameObject;
			this.m_btFight = base.transform.Find("bt_fight").GetComponent<HudInput>();
			this.m_TextStamina = base.transform.Find("bt_fight/text_energy").GetComponent<TypogenicText>();
			this.m_btFight.SetMouseUpCallback(new Action<GameObject>(this.OnClick));
		}
		// Renamed per row so each pooled button gets a distinct name, e.g. bt_fight_4.
		this.m_btFight.name = "bt_fight_" + base.ItemId;
		if (bEnable)
		{
			this.m_btFight.m_bEnable = true;
			// The enabled flag and the button colour are always set together.
			GameUtil.UpdateBtnSelected(this.m_btFight, GameUtil.colorEnable);
		}
		else
		{
			this.m_btFight.m_bEnable = false;
			GameUtil.UpdateBtnSelected(this.m_btFight, GameUtil.colorDisable);
		}
		if (mode == 0)
		{
			this.m_TextTime.SetActive(false);
		}
		else
		{
			this.m_TextTime.SetActive(false);
		}
		GameStage gameStage = HeroDataBase.Stage(strMapId);
		// An unknown map id is logged and the row keeps whatever icons and texts it showed before.
		if (gameStage == null)
		{
			UnityEngine.Debug.Log("strMapId:" + strMapId);
			return;
		}
		// gameStage is used only when the lookup above found it.
		GameCharacterData lastBoss = gameStage.GetLastBoss();
		// Without a last boss none of the stage details are filled in.
		if (lastBoss != null)
		{
			this.m_sprEnemy.sprite = lastBoss.GetCharEnemyIcon();
			this.m_TextBossName.Text = gameStage.Title;
			this.m_TextBossLV.Text = GameUtil.TEXT("Level") + " " + gameStage.GetLastBossLV();
			this.m_TextStamina.Text = string.Empty + gameStage.EnergyUSe;
			// Only the first three drops are shown; slots beyond the drop count are hidden, e.g.
			// two drops hide the third icon.
			GameItemData[] itemsDrop = gameStage.GetItemsDrop(true, 0);
			for (int i = 0; i < 3; i++)
			{
				if (i < itemsDrop.Length)
				{
					this.m_stars[i].ShowStar(itemsDrop[i].Star());
					this.m_sprItemReceive[i].gameObject.SetActive(true);
					this.m_sprItemReceive[i].sprite = itemsDrop[i].GetItemSprite();
				}
				else
				{
					this.m_sprItemReceive[i].gameObject.SetActive(false);
				}
			}
		}
	}

	private StarShow[] m_stars = new StarShow[3];

	private SpriteRenderer[] m_sprItemReceive = new SpriteRenderer[3];

	private GameObject m_TextTime;

	private TypogenicText m_TextTimeOut;

	private TypogenicText m_TextBossName;

	private TypogenicText m_TextBossLV;

	private TypogenicText m_TextStamina;

	private SpriteRenderer m_sprEnemy;

	private HudInput m_btFight;

	private Action<int> m_cbOnSelectItem;
}
