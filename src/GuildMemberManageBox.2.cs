/*
 * Runs the scrolling list of guild members. Member JSON comes either from a GetGuildMember request
 * or from data a row hands back after a kick or rank change. The player's own guild info is
 * updated from "myinfo", or reset when that key is missing, and then the list is sized and built.
 * UpdateListItem then fills each GuildMemberManageBar. m_bSubStartDone holds list building back
 * until SubStart has run. A guild id of 0 or less calls GuildHome instead.
 */
using System.Collections;
using System.Collections.Generic;
using GameStructType;

// 追加
using UnityEngine;
using LitJson;

/// <summary>
/// Guild member box.
/// </summary>
public partial class GuildMemberManageBox : GameListView {
	public GuildMemberManageBox() {
		m_nGuildId = -1;
	}

	protected override void SubStart() {
		m_bSubStartDone = true;
	}
	
	public override void UpdateListItem(GameListItem goList) {
	    // Recycled items outside 0 to m_nDataCount-1 are hidden; for example, with 5 members, item
	    // 7 is hidden.
	    if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
	        goList.gameObject.SetActive(false);
	    } else {
		    goList.gameObject.SetActive(true);
		    GuildMemberManageBar title = goList.GetComponent<GuildMemberManageBar>();
		    // The goto callback is copied before Init, and RefreashListCB is passed so a row's
		    // server replies come back here.
		    title.m_CBGotoFriend = m_CBGotoFriend;
		    title.Init(m_jsMemberInfo[title.ItemId], m_nGuildId, RefreashListCB);
	    }
	}
	
	public override GameObject GetListItem() {
		GameObject go = (GameObject)Instantiate(Resources.Load("UI/guild/guild_member_manage_bar"));
		return go;
	}
	
    // Update is called once per frame
    void Update() {}

	// =========================================			
	void RefreashListCB(int nGuildId, JsonData js) {
		// Scrolls back to the start and reuses the reply data instead of fetching again.
		CheckUpdateGuildMemberManageBox(nGuildId, true, js);
	}
		
	public void CheckUpdateGuildMemberManageBox(int nGuildId, bool bForceStart = false, JsonData js = null) {
		// SetStart runs only after SubStart has finished.
		if(bForceStart && m_bSubStartDone) {
			m_Drag.SetStart();
		}				
		
		SetGuildId(nGuildId);
		
		if(js == null) { 
			if(m_nGuildId > 0) {
				CallService.Use(this).GetGuildMember(CBGetGuildMemberDone, m_nGuildId);
			}else {
				CallService.Use(this).GuildHome(SceneGuild.CBSeclectLandingDialog);
			}
		} else {
			if(m_nGuildId > 0) {
				m_jsMemberInfo = js["member"];								
				if(GameUtil.JsonDataContainsKey(js, "myinfo")) {
					JsonData jd = js["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(jd);
				} else {
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				StartCoroutine(UpdateGuildMemberInfoSlot());
			}else {
				CallService.Use(this).GuildHome(SceneGuild.CBSeclectLandingDialog);
			}
		}			
	}	
	
	
	public void SetGuildId(int nGuildId) {
		m_nGuildId = nGuildId;
	}
	
	public IEnumerator UpdateGuildMemberInfoSlot() {
	    // Waits frame by frame until SubStart has run, so InitItem never runs before the view is
	    // set up.
	    while (!m_bSubStartDone) {
	        yield return new WaitForEndOfFrame();
	    }
	    m_nDataCount = m_jsMemberInfo.Count;
	    m_nNumColInRow = 1;
	    InitItem(true);
	}
	
	void CBGetGuildMemberDone (bool bAccess, string result )
	{
		if (bAccess) {
			JsonReader reader = new JsonReader(result);
	        JsonData info = JsonMapper.ToObject (reader);
	        if(info["status"].ToString() == "1"){
	            JsonData data = info["data"];
	            m_jsMemberInfo = data["member"];
				string strTmp = m_jsMemberInfo.ToJson();
				if(GameUtil.JsonDataContainsKey(data, "myinfo")) {
					JsonData jd = data["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(jd);
				} else {
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				StartCoroutine(UpdateGuildMemberInfoSlot());
	        }
		} else {			
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}	
}
