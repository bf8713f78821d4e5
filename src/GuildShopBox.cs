/*
 * Drives a scrolling guild shop list. It fetches the guild's level and a disable list from the
 * server, then builds the purchasable items for that level sorted by their starting level. Each
 * list row is filled with a buy box. CheckUpdateItemSlot starts the request, and CBGetGuildLvDone
 * parses the reply and starts UpdateItemSlot, which waits for SubStart before rebuilding the rows.
 * A purchase through the buy dialog repeats the whole cycle with the scroll reset.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class GuildShopBox : GameListView
{
	private Action m_acClose;
	private List<GameItemData> m_BuyItemSlot;
	private List<int> m_arrItemShownId;
	private int m_nSate;
	private bool bUpdateItemType;
    private int m_nGuildLv;
    private bool m_bSubStartDone;
    private List<int> m_listAtMaxLimit;
	private bool m_bForceStart;
	
	/// <summary>
	/// Scrolling is switched off while a game dialog is open (GameUtil.gd is set), so drags go to
	/// the dialog. Nothing changes until assets are loaded.
	/// </summary>
	private void Update()
	{
		if (!ABLoader.IsReady())
		{
			return;
		}
		if (GameUtil.gd != null)
		{
			m_Drag.bProcess = false;
			return;
		}
		m_Drag.bProcess = true;
	}

	/// <summary>
	/// Marks the view ready only once assets are loaded. UpdateItemSlot waits on this flag.
	/// </summary>
	protected override void SubStart()
	{
        if (!ABLoader.IsReady())
        {
            return;
        }
        m_bSubStartDone = true;
    }

	/// <summary>
	/// Row indices outside 0 to m_nDataCount-1 are hidden rather than filled. Each shown row maps
	/// through m_arrItemShownId to an item and gets its data, a guild-level lock check and the buy
	/// click handler.
	/// </summary>
	public override void UpdateListItem(GameListItem goList)
	{
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(value: false);
			return;
		}
	    goList.gameObject.SetActive(value: true);

        GuildBuyBox guildBuyBox = goList.GetComponent<GuildBuyBox>();
        int itemId = m_arrItemShownId[goList.ItemId];
		GameItemData gameItemData = m_BuyItemSlot[itemId];
		guildBuyBox.SetItem(gameItemData, "guild");
        guildBuyBox.InitCheckGuildLvLock(m_nGuildLv, gameItemData);
		guildBuyBox.SetClickCallBack(OnBuyClick);
	}

	public override GameObject GetListItem()
	{
		return (GameObject)Instantiate(Resources.Load("UI/guild/guild_shop_item_box"));
	}

    private void SetTypeItem()
    {
        m_BuyItemSlot = HeroDataBase.AllGuildItemRequestLv(this.m_nGuildLv, m_listAtMaxLimit, true);
        // Ascending by GuildShopLvStart, so items that unlock at lower guild levels come first.
        m_BuyItemSlot.Sort((GameItemData gi1, GameItemData gi2) => gi1.GuildShopLvStart().CompareTo(gi2.GuildShopLvStart()));
        if (this.m_arrItemShownId == null)
        {
            this.m_arrItemShownId = new List<int>();
        }
        else
        {
            this.m_arrItemShownId.Clear();
        }
        // The shown-index list is the identity 0 to Count-1 over the sorted items, and
        // UpdateListItem reads items through it.
        for (int i = 0; i < m_BuyItemSlot.Count; i++)
        {
            m_arrItemShownId.Add(i);
        }
    }

    /// <summary>
    /// Polls at each frame end until SubStart has run. It then optionally resets the drag position,
    /// rebuilds the item list and lays it out as a single column.
    /// </summary>
    public IEnumerator UpdateItemSlot(bool bForceStart = false)
	{
		while (!m_bSubStartDone)
		{
			yield return new WaitForEndOfFrame();
		}

		if (bForceStart)
		{
			m_Drag.SetStart();
		}
		
		SetTypeItem();

		m_nDataCount = m_arrItemShownId.Count;
		m_nNumColInRow = 1;
		m_fOffsetX = 0.1f;
		m_fOffsetY = 0.1f;
		InitItem(true);
	}

	/// <summary>
	/// Opens the shared buy dialog and moves it to the UI_2 layer at z -5. A completed purchase
	/// re-fetches the shop with the scroll reset.
	/// </summary>
	private void OnBuyClick(GameItemData itmUse)
	{
		GameUtil.ShowBuyDialog();
		DialogBuy dlgBuy = GameUtil.gd.GetComponent<DialogBuy>();
		dlgBuy.InitItem(itmUse, "guild");
		dlgBuy.SetBuyCallback(CBBuy);
		GameUtil.gd.ChangeLayers(LayerMask.NameToLayer("UI_2"));
		GameUtil.gd.transform.position = new Vector3(0f, 0f, -5f);
	}

	private void CBBuy()
	{
		CheckUpdateItemSlot(true);
	}

    /// <summary>
    /// The force flag is kept in a field because the server callback only receives the access
    /// result and the response text.
    /// </summary>
    public void CheckUpdateItemSlot(bool bForceStart=false)
    {
        m_bForceStart = bForceStart;
        CallService.Use(this).GuildShop(CBGetGuildLvDone);
    }

    /// <summary>
    /// Only a status of "1" updates state; other statuses are ignored. Player guild info is
    /// refreshed from myinfo, or reset when myinfo is absent. The disable array is parsed into ints
    /// before the list rebuild starts.
    /// </summary>
    private void CBGetGuildLvDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData dat = JsonMapper.ToObject(reader);
            if (dat["status"].ToString() == "1")
            {
                JsonData jsInfo = dat["data"];
                this.m_nGuildLv = int.Parse(jsInfo["guild_level"].ToString());
                if (GameUtil.JsonDataContainsKey(jsInfo, "myinfo"))
                {
                    JsonData mygulidinfo = jsInfo["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(mygulidinfo);
                }
                else
                {
                    GamePlay.data.Player.ResetMyGuildInfo();
                }
                JsonData jssubBuyDat = jsInfo["disable"];
                int count = jssubBuyDat.Count;
                m_listAtMaxLimit = new List<int>();
                for (int i = 0; i < count; i++)
                {
                    m_listAtMaxLimit.Add(int.Parse(jssubBuyDat[i].ToString()));
                }
                StartCoroutine(UpdateItemSlot(m_bForceStart));
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
}
