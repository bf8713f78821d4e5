/*
 * Lists the members of one guild, with one GuildMemberManageBar per row built from a prefab.
 * Member data comes either from a GetGuildMember request or from JSON passed in, such as the fresh
 * guild data a bar returns through RefreashListCB. Either path updates or resets the player's own
 * guild info and then starts UpdateGuildMemberInfoSlot. That coroutine waits until SubStart has
 * run before setting the row count and calling InitItem. A guild id of zero or less opens the
 * guild home instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class GuildMemberManageBox : GameListView
{
	private JsonData m_jsMemberInfo;
	private int m_nGuildId = -1;
	/// <summary>
	/// Set by SubStart; the coroutine and the drag reset both wait on it.
	/// </summary>
	private bool m_bSubStartDone;

	public static System.Action m_CBGotoFriend {get; set;}
	protected override void SubStart()
	{
		m_bSubStartDone = true;
	}

	/// <summary>
	/// Rows whose ItemId falls outside 0 to m_nDataCount-1 are hidden. Each other row gets the
	/// static visit callback and the member entry at its ItemId.
	/// </summary>
	public override void UpdateListItem(GameListItem goList)
	{
		if(goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
			return;
		}	
		goList.gameObject.SetActive(true);
		GuildMemberManageBar listdata = goList.GetComponent<GuildMemberManageBar>();
		listdata.m_CBGotoFriend = m_CBGotoFriend;
		listdata.Init(m_jsMemberInfo[listdata.ItemId] , m_nGuildId, RefreashListCB);
	}	
	
	public override GameObject GetListItem()
	{
		GameObject goBar = (GameObject)Instantiate(Resources.Load("UI/guild/guild_member_manage_bar"));
		return goBar;
	}

	private void Update()
	{
	}
	private void RefreashListCB(int nGuildId, JsonData js)
	{
		CheckUpdateGuildMemberManageBox(nGuildId, true, js);
	}
	/// <summary>
	/// With js null the members are fetched from the server; otherwise js is used directly.
	/// bForceStart resets the drag, but only once SubStart has run.
	/// </summary>
	public void CheckUpdateGuildMemberManageBox(int nGuildId, bool bForceStart = false, JsonData js = null)
	{
		if(bForceStart && m_bSubStartDone)
		{
			m_Drag.SetStart();
		}
		SetGuildId(nGuildId);
		if(js == null)
		{
			if(m_nGuildId > 0)
				CallService.Use(this).GetGuildMember(CBGetGuildMemberDone, m_nGuildId);
			else
				CallService.Use(this).GuildHome(SceneGuild.CBSeclectLandingDialog);
		}
		else
		{
			if(m_nGuildId > 0)
			{
				//	보여줄 문파 정보가 있을때
				m_jsMemberInfo = js["member"];
				if(GameUtil.JsonDataContainsKey(js, "myinfo"))
				{
					JsonData jsonMyguild = js["myinfo"];//유저는 새로불러오기
					GamePlay.data.Player.UpdateMyGuildInfo(jsonMyguild);	
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();		
				}
				StartCoroutine(UpdateGuildMemberInfoSlot());
			}
			else
			{
				//	문파에 가입되지 않은 상태에서 호출
				CallService.Use(this).GuildHome(SceneGuild.CBSeclectLandingDialog);
			}
		}
	}
	public void SetGuildId(int nGuildId)
	{
		m_nGuildId = nGuildId;
	}
	public IEnumerator UpdateGuildMemberInfoSlot()
	{
		while(m_bSubStartDone == false)
			yield return new WaitForEndOfFrame();
		// One member per row, in a single column.
		m_nDataCount = m_jsMemberInfo.Count;
		m_nNumColInRow = 1;
		//	아이템 정보를 토대로 아이템 슬롯을 표시
		InitItem(true);
	}


	// 서버 콜백 CallService결과 처리
	private void CBGetGuildMemberDone(bool bAccess, string result)
	{
		// Follows the same steps as the js branch of CheckUpdateGuildMemberManageBox, using the
		// response's data object.
		if(bAccess == true)
		{ 
			JsonReader reader = new JsonReader(result);
			JsonData jsonResult = JsonMapper.ToObject(reader);
			if(jsonResult["status"].ToString() == "1")
			{
				JsonData json = jsonResult["data"];
				m_jsMemberInfo = json["member"];
				string strType = m_jsMemberInfo.ToJson();

				if(GameUtil.JsonDataContainsKey(json, "myinfo"))
				{
					JsonData jsonMyguild = json["myinfo"];//유저는 새로불러오기
					GamePlay.data.Player.UpdateMyGuildInfo(jsonMyguild);		
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				StartCoroutine(UpdateGuildMemberInfoSlot());
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
}
