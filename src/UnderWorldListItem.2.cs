/*
 * Shows one stage row in that list. The first SetData call finds the row's child components once
 * and caches them; a null m_TextTimeOut marks that they are not cached yet. Every call then
 * renames the fight button, sets whether it is enabled, and fills the boss icon, title, level,
 * energy cost and up to three drop icons from the stage data. SetTimeOut receives the countdown
 * from the owning list. OnClick passes ItemId to the callback set through SetSelectionCallBack.
 */
using System;
using UnityEngine;

public partial class UnderWorldListItem : GameListItem 
{
    public UnderWorldListItem()
	{
		// Both arrays hold three entries to match the three gain_item icon slots filled in
		// SetData.
		m_stars = new StarShow[3];
		
		m_sprItemReceive = new SpriteRenderer[3];
    }

	
	internal void SetSelectionCallBack(Action<int> ac)
	{
		m_cbOnSelectItem = ac;
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Registered as the fight button's mouse-up handler in SetData.
	/// </summary>
	void OnClick(GameObject go)
	{
		if(m_cbOnSelectItem != null)
		{
			m_cbOnSelectItem(ItemId);		
		}
	}

	public void SetTimeOut(string strTime,Color cl)
	{
		// Before the first SetData call the text is not cached yet, so countdown updates are
		// ignored.
		if(m_TextTimeOut != null)
		{
			m_TextTimeOut.ColorBottomLeft = cl;
			m_TextTimeOut.Text = strTime;
		}
	}

	public void SetData(string strMapId,int mode,bool bEnable)
	{

		// These lookups run only once per row object; rebinding a pooled row reuses the cached
		// references.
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
			m_btFight.SetMouseUpCallback(OnClick);
		}

		// Including ItemId keeps the button names distinct across rows, for example "bt_fight_4".
		m_btFight.name = "bt_fight_"+ItemId;
		if(bEnable == true)
		{
			m_btFight.m_bEnable = true;
			GameUtil.UpdateBtnSelected(m_btFight,GameUtil.colorEnable);
		}
		else
		{
			m_btFight.m_bEnable = false;
			GameUtil.UpdateBtnSelected(m_btFight,GameUtil.colorDisable);
		}
		
		if(mode == 0)
		{
			m_TextTime.SetActive(false);
		}
		else
		{
			m_TextTime.SetActive(false);
		}

		GameStage gameStage = HeroDataBase.Stage(strMapId );
		// A missing stage is logged and the rest of the row is left as is; GetLastBoss on the
		// next step needs it to be non-null.
		if(gameStage == null)
		{
			Debug.Log("strMapId:"+strMapId);
			return;
		}

		// With no last boss, the icon, texts and drops keep whatever an earlier binding put there.
		GameCharacterData cData = gameStage.GetLastBoss();
		if(cData != null)
		{
			m_sprEnemy.sprite = cData.GetCharEnemyIcon ();
			
			m_TextBossName.Text = gameStage.Title;
			m_TextBossLV.Text = GameUtil.TEXT("Level") + " " + gameStage.GetLastBossLV();		
			m_TextStamina.Text = string.Empty + gameStage.EnergyUSe;
			
			
			GameItemData[] gidReceiveItems = gameStage.GetItemsDrop(true, 0);
			// Two drops, for example, fill slots 0 and 1 with icons and stars and hide slot 2; any
			// drops past the third are not shown.
			for(int a=0;a<3;a++)
			{
				if(a < gidReceiveItems.Length)
				{
					m_stars[a].ShowStar(gidReceiveItems[a].Star());
					m_sprItemReceive[a].gameObject.SetActive(true);
					m_sprItemReceive[a].sprite = gidReceiveItems[a].GetItemSprite();				
				}
				else
				{
					m_sprItemReceive[a].gameObject.SetActive(false);				
				}
			}
		}
	}
}
