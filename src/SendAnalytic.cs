  using UnityEngine;
using System;
using System.Collections.Generic;


public class SendAnalytic
{
    public SendAnalytic()
	{
	}

    public static void InitAnalytic()
	{
        string apikey = "YOUR_FLURRY_API_KEY";
        #if UNITY_EDITOR
        apikey = "YOUR_FLURRY_API_KEY";
        #endif
        
		FlurryAnalytics.Instance.SetDebugLogEnabled(true);
		FlurryAnalytics.Instance.StartSession("YOUR_FLURRY_SESSION_KEY", apikey, true);
        
	}

    public static void SetUserID(string strUserID)
    {
        FlurryAnalytics.Instance.SetUserId(strUserID);
    }

    public static void SendEvent(string strEV)
    {
        FlurryAnalytics.Instance.LogEvent(strEV);
    }

    public static void SendStoryProgress(string strType, int stat, int score, int difficulty)
	{
		if (strType.Equals ("story")) 
		{
			string zoneId = string.Empty;
			string mapId = string.Empty;
			string waveId = string.Empty;
			string statRec = "Start";
			bool isStatRec = false;
			
			if (GamePlay.data.CurrentZoneId < 10)
				zoneId = "0" + GamePlay.data.CurrentZoneId;
			else
				zoneId = string.Empty + GamePlay.data.CurrentZoneId;
			
			if (GamePlay.data.CurrentMapId + 1 < 10)
				mapId = "0" + (GamePlay.data.CurrentMapId + 1);
			else
				mapId = string.Empty + (GamePlay.data.CurrentMapId + 1);
			
			if (GamePlay.data.CurrentStageId + 1 < 10)
				mapId += "_" + (GamePlay.data.CurrentStageId + 1);
			else
				mapId += "_" + (GamePlay.data.CurrentStageId + 1);
				
			waveId = string.Empty + GamePlay.data.CurrentWaveId;
			
			// Calculate stat record.
			// 0 - start
			// 1 - complete
			// 2- fail
			if (stat == 0) 
			{
				statRec = "Start";
				isStatRec = true;
			}
			else if (stat == 1) 
			{
				statRec = "Complete";
				isStatRec = false;
			}
			else if (stat == 2) 
			{
				statRec = "Fail";
				isStatRec = false;
			}

			FlurryAnalytics.Instance.LogEventWithParameters ("play story", new Dictionary<string, string> () {
				{"zone", zoneId},
				{"map", mapId},
				{"stage", waveId},
				{"stat", statRec},
				{"score", string.Empty + score},
                {"difficultly", string.Empty + difficulty},
                

			});
		}
	}
	
	public static void SendQuestComplete(string strQuestName)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("quest complete", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"quest_name", strQuestName},
		});
	}
	
	public static void SendPlayerLevelUp()
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("player levelup", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"level", string.Empty + GamePlay.data.Player.LEVEL},
		});
	}
	
	public static void SendHeroesLevelMax(string strName)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("hero levelmax", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"hero_name", strName},
		});
	}
	
	public static void SendPlayerCraftItem(string strItmId)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("craft item", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"itemId", strItmId},
		});
	}
	
	public static void SendPlayerGetCraftItem(string strItmId)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("get craft item", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"itemId", strItmId},
		});
	}
	
	public static void SendPlayerGetQuickCraftItem(string strItmId)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("get quick craft item", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"itemId", strItmId},
		});
	}
	
	public static void SendEnhanceItem(string strItmId, string strSoulId, int nLv)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("enhance item", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"itemId", strItmId},
			{"soulId", strSoulId},
			{"nLv", string.Empty + nLv},
		});
	}
	
	public static void SendBuyItem(string strItmId, int nPrice, int nNum)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("buy item", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"itemId", strItmId},
			{"price", string.Empty + nPrice},
			{"num", string.Empty + nNum},
		});
	}
	
	public static void SendBuyArenaItem(string strItmId, int nPrice, int nNum)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("buy arena item", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"itemId", strItmId},
			{"price", string.Empty + nPrice},
			{"num", string.Empty + nNum},
		});
	}
	
	public static void SendSellItem(string strItmId, int nPrice, int nNum)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("sell item", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"itemId", strItmId},
			{"price", string.Empty + nPrice},
			{"num", string.Empty + nNum},
		});
	}
	
	public static void SendMultiSellItem()
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("sell multi items", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
		});
	}
	
	public static void SendEvo(string strHID, string strHName)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("evolution", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"hero_id", strHID},
			{"hero_name", strHName},
		});
	}
	
	public static void SendFusion(string strHID, string strHName)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("fusion", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"hero_id", strHID},
			{"hero_name", strHName},
		});
	}
	
	public static void SendLimitbreak(string strHID, string strHName)
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("limitbreak", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
			{"hero_id", strHID},
			{"hero_name", strHName},
		});
	}
	
	public static void SendGetArenaBonus()
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("get arena bonus", new Dictionary<string, string> () {
			{"user_id", GamePlay.data.Player.PLAYERID},
		});
	}

    public static void SendArenaBattleProgress(string userId, string rivalId, string strResult)
    {
        FlurryAnalytics.Instance.LogEventWithParameters("arena battle", new Dictionary<string, string>() {
            { "user_id", userId},
            { "rival_id", rivalId},
            { "result", strResult },
        });
    }

 
    public static void SendBusinessEvent(string currency, double fPrice, string itemType, string itemId, string cartType, string receipt, string signature = "")
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("buy", new Dictionary<string, string> () {
			{"currency", currency},
			{"itemType", itemType},
			{"itemId", itemId},
		});
	}
    
    	public static void SendRevive()
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("Use Resources", new Dictionary<string, string> () {
			{"currency", "Diamond"},
			{"amount", "100"},
			{"itemType", "Battle Revieve"},
			{"itemId", "Revieve Team"},
		});
	}
	
	public static void SendRefill()
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("Use Resources", new Dictionary<string, string> () {
			{"currency", "Diamond"},
			{"amount", "100"},
			{"itemType", "Stamina"},
			{"itemId", "Stamina Refill"},
		});
	}
	
	public static void SendDiamondToGold(string strGoldShopId)
	{
		ShopItem itmShop = BrivaNiaShop.Get().GetGoldShopItemFormShopId(strGoldShopId);
		
		FlurryAnalytics.Instance.LogEventWithParameters ("Use Resources", new Dictionary<string, string> () {
			{"currency", "Diamond"},
			{"amount", string.Empty + itmShop.PRICE},
			{"itemType", "Gold"},
			{"itemId", "Gold " + (itmShop.NUM + itmShop.BONUSNUM).ToString()},
		});
	}
	
	public static void SendBuyHeroSlot()
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("Use Resources", new Dictionary<string, string> () {
			{"currency", "Diamond"},
			{"amount", "100"},
			{"itemType", "Hero Slot"},
			{"itemId", "Hero Slot X 3"},
		});
	}
	
	public static void SendBuyItemSlot()
	{
		FlurryAnalytics.Instance.LogEventWithParameters ("Use Resources", new Dictionary<string, string> () {
			{"currency", "Diamond"},
			{"amount", "100"},
			{"itemType", "Item Slot"},
			{"itemId", "Item Slot X 3"},
		});
	}
}

public class SendAnalyticGA
{
    public SendAnalyticGA()
    {
    }
	
	public static void SendStoryProgress(string strType, int stat, int score)
	{
		if (strType.Equals ("story")) 
		{
			string zoneId = string.Empty;
			string mapId = string.Empty;
			string waveId = string.Empty;
			
			if (GamePlay.data.CurrentZoneId < 10)
				zoneId = "story_Z0" + GamePlay.data.CurrentZoneId;
			else
				zoneId = "story_Z" + GamePlay.data.CurrentZoneId;
			
			if (GamePlay.data.CurrentZoneId + 1 < 10)
				mapId = "0" + (GamePlay.data.CurrentMapId + 1);
			else
				mapId = string.Empty + (GamePlay.data.CurrentMapId + 1);
			
			if (GamePlay.data.CurrentStageId + 1 < 10)
				mapId = "_" + (GamePlay.data.CurrentStageId + 1);
			else
				mapId = "_" + (GamePlay.data.CurrentStageId + 1);
				
			waveId = string.Empty + GamePlay.data.CurrentWaveId;
		}
	}
	
	public static void SendBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
	{
	}
	
	public static void SendRevive()
	{
	}
	
	public static void SendRefill()
	{
	}
	
	public static void SendDiamondToGold()
	{
	}
	
	public static void SendBuyHeroSlot()
	{
	}
	
	public static void SendBuyItemSlot()
	{
	}
}
