/*
 * Builds a friend's battle profile from a server JSON object. fbid and is_friend are read only
 * when present, while pic_id, pid, dn and lv are read directly, with pic_id parsed as an int. A
 * CharacterSlot for the friend's hero is built only when hff is not null, and IsHaveHero reports
 * whether that happened.
 */
using UnityEngine;
using LitJson;

public class FriendToBattleData
{
	public FriendToBattleData(JsonData jsData)
	{
		if(GameUtil.JsonDataContainsKey(jsData, "fbid")) {
			m_strFbid = jsData["fbid"].ToString();
		}
		m_avatarID = int.Parse(jsData["pic_id"].ToString());
		m_strPlayerId = jsData["pid"].ToString();
		m_strDisplayName = jsData["dn"].ToString();

		m_PlayerLV = jsData["lv"].ToString();
		
		if(GameUtil.JsonDataContainsKey(jsData, "is_friend")) {
			m_bIsfriendAlready = bool.Parse(jsData["is_friend"].ToString());
		}
		//可能服务器不返回这个数据，说明好友没有可以出战的英雄
		JsonData jsHff = jsData ["hff"];
		if(jsHff != null)
		{
			m_bIsHaveHero = true;
			m_charSlotHff = new CharacterSlot();
			m_charSlotHff.SetJSON(jsHff);
		}
	}

	internal bool IsHaveHero{
		get{return m_bIsHaveHero;}
	}
	
	/// <summary>
	/// Use only when IsHaveHero is true, since m_charSlotHff is otherwise never assigned. Returns 0
	/// when the hero has no ItemAttr for nId.
	/// </summary>
	public int GetEnhanceLVEquipment(int nId)
	{
		ItemAttr itemattr = m_charSlotHff.GetItemAttr(nId);
		if( itemattr != null)
		{
			return itemattr.ENCHLV;
		}
		return 0;
	}

	internal bool m_bIsfriendAlready;
	internal string m_strFbid = string.Empty;
	internal string m_strPlayerId = string.Empty;
	internal string m_strDisplayName = string.Empty;

	internal string m_PlayerLV;
	internal int m_avatarID;
	internal CharacterSlot m_charSlotHff;

	bool m_bIsHaveHero;
}
