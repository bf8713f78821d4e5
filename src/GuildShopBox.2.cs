/*
 * Lists the guild shop's items as a one-column scrolling list. CheckUpdateItemSlot asks the server
 * for the guild level and a "disable" id list, and CBGetGuildLvDone stores both before starting
 * UpdateItemSlot. That coroutine waits for SubStart, then SetTypeItem builds the items from
 * HeroDataBase, sorts them and indexes them for display. A purchase in the buy dialog calls CBBuy,
 * which repeats the whole fetch so the list reflects the new state. SubStart completes only once
 * ABLoader reports ready, so the rebuild waits until then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public partial class GuildShopBox : GameListView
{

    public GuildShopBox()
    {
    }

    protected override void SubStart()
    {
        // Until ABLoader is ready the flag stays false, and UpdateItemSlot keeps waiting.
        if (!ABLoader.IsReady())
        {
            return;
        }

        m_bSubStartDone = true;
    }

    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
            GuildBuyBox script = goList.GetComponent<GuildBuyBox>();
            
            // m_arrItemShownId maps a list position to an index in m_BuyItemSlot. SetTypeItem
            // currently fills it with the identity mapping.
            int nId = m_arrItemShownId[goList.ItemId];
            GameItemData itm = m_BuyItemSlot[nId];
            script.SetItem(itm, "guild");
            // The item is checked against the guild level from the last server reply, so it can be
            // shown as locked.
            script.InitCheckGuildLvLock(m_nGuildLv, itm);
            script.SetClickCallBack(OnBuyClick);
        }
    }

    public override GameObject GetListItem()
    {
        GameObject itm = (GameObject)GameObject.Instantiate(Resources.Load("UI/guild/guild_shop_item_box"));
        return itm;
    }

    void SetTypeItem() {
        m_BuyItemSlot = HeroDataBase.AllGuildItemRequestLv(m_nGuildLv, m_listAtMaxLimit, true);

		// The sort is ascending by the level at which each item opens in the shop. List.Sort is
		// not stable, so items with equal start levels may appear in any order.
		m_BuyItemSlot.Sort (SortByStartLv);
	
        
        // The index list is reused between rebuilds. Clearing it keeps stale indices from pointing
        // past a shorter m_BuyItemSlot.
        if (m_arrItemShownId == null) {
            m_arrItemShownId = new List<int>();
        } else {
            m_arrItemShownId.Clear();
        }

        // For five items this gives 0, 1, 2, 3, 4.
        for (int i = 0; i < m_BuyItemSlot.Count; i++)
        {
            m_arrItemShownId.Add(i);
        }


    }

    static int SortByStartLv(GameItemData gi1, GameItemData gi2)
    {
        return gi1.GuildShopLvStart().CompareTo(gi2.GuildShopLvStart());
    }
    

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

    void Update()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }

        // GameUtil.gd holds the dialog opened by ShowBuyDialog. While it is non-null, dragging the
        // list is switched off.
        if (GameUtil.gd != null)
        {
            m_Drag.bProcess = false;
        }
        else
        {
            m_Drag.bProcess = true;

        }

    }

    void OnBuyClick(GameItemData itmUse)
    {
        GameUtil.ShowBuyDialog();
        DialogBuy script = GameUtil.gd.GetComponent<DialogBuy>();
        script.InitItem(itmUse, "guild");
        script.SetBuyCallback(CBBuy);
        GameUtil.gd.ChangeLayers(LayerMask.NameToLayer("UI_2"));
        GameUtil.gd.transform.position = new Vector3(0, 0, -5);
    }

    void CBBuy()
    {
        CheckUpdateItemSlot(true);
    }

    public void CheckUpdateItemSlot(bool bForceStart = false)
    {
        // The flag is stored because the server callback takes no such argument. CBGetGuildLvDone
        // passes it on to UpdateItemSlot.
        m_bForceStart = bForceStart;
        CallService.Use(this).GuildShop(CBGetGuildLvDone); 
    }

    void CBGetGuildLvDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData api_result = JsonMapper.ToObject(reader);
            if (api_result["status"].ToString() == "1")
            {
                JsonData jsDataRoot = api_result["data"];
                // int.Parse throws if guild_level is not an integer string.
                m_nGuildLv = int.Parse(jsDataRoot["guild_level"].ToString());
                if (GameUtil.JsonDataContainsKey(jsDataRoot, "myinfo"))
                {
                    JsonData objMyInfo = jsDataRoot["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(objMyInfo);
                }
                else
                {
                    GamePlay.data.Player.ResetMyGuildInfo();
                }

                JsonData jsArrItemDisable = jsDataRoot["disable"];
                int nNumDisableItm = jsArrItemDisable.Count;
                // A new list is built for each reply, so disabled ids from an earlier fetch do not
                // carry over.
                m_listAtMaxLimit = new List<int>();
                for (int i = 0; i < nNumDisableItm; i += 1)
                {
                    m_listAtMaxLimit.Add(int.Parse(jsArrItemDisable[i].ToString()));
                }
                StartCoroutine(UpdateItemSlot(m_bForceStart));
            }
        }
        else
        {
            GameObject dlgMessageBox = GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
}
