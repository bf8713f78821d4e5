/*
 * Shows the guild's daily and weekly quests and handles claiming their rewards. GuildQuestBox
 * fetches both lists from the server, keeps them, and rebuilds its list view for the selected
 * type. Each row is a GuildQuestBar filled by Init with a title, a description, up to two rewards,
 * a progress gauge, and either a shortcut button, a claim button or a received marker. A claim
 * sends ClaimReward. The reply updates the save data and creates a reward display in the static
 * GuildQuestBox.m_ItmShow, left inactive. A bar's Update then reveals that display once loading
 * has finished. The display's OK callback either chains to the second reward or refreshes the
 * list, which fetches it again from the server.
 */
using UnityEngine;
using System.Collections;

public partial class GuildQuestBar : GameListItem
{
	/// <summary>
	/// m_strMode stays empty if Init is called with a quest type other than 0 or 1.
	/// </summary>
	public GuildQuestBar(){
		m_strMode = string.Empty;
	}
	void Start () {
	
	}
	void Update () {
		// The static m_ItmShow works as a shared state. While it is null, the bar polls its claim
		// button. While it exists but is inactive, because CBClaimReward or ShowSecond has just
		// created it, the bar starts the coroutine that shows it.
		if(GuildQuestBox.m_ItmShow == null){
			// A press is acted on only when no service call is in flight, so a second claim cannot
			// be sent while one is pending.
			if(m_btAccept.Up && !CallService.Use(this).IsLoading()){
				//取得獎項
				m_btAccept.ClearBtn();
				CallService.Use(this).ClaimReward(m_rewardID,m_strMode,CBClaimReward);
			}
		}else if(!GuildQuestBox.m_ItmShow.activeSelf){
			StartCoroutine(WaitLoadReallyDone());
		}
		// The button state is cleared every frame, so a press made while a reward display exists
		// is discarded rather than acted on later.
		m_btAccept.ClearBtn();
	}
	public override string GetName(){
		return "guildQuest_";
	}
	/// <summary>
	/// The lookups are cached once, keyed on textQuestName. Quest type 0 selects "gdq_events" and
	/// type 1 selects "gwq_events". That mode string is sent with ClaimReward.
	/// </summary>
	public void Init(LitJson.JsonData jsDat,int nQuestType ,System.Action RefreashListCB){
		if(textQuestName == null){
			textQuestName = transform.Find("text_name").GetComponent<TypogenicText>();
			textQuestTag = transform.Find("text_tag").GetComponent<TypogenicText>();
			goReward1 = transform.Find("rewards/reward_1").gameObject;
			goReward2 = transform.Find("rewards/reward_2").gameObject;
			m_sprItemIcon1 = transform.Find("rewards/reward_1/item").GetComponent<SpriteRenderer>();
			m_sprItemIcon2 = transform.Find("rewards/reward_2/item").GetComponent<SpriteRenderer>();
			textRewardCon1 = transform.Find("rewards/reward_1/text_num_itm").GetComponent<TypogenicText>();
			textRewardCon2 = transform.Find("rewards/reward_2/text_num_itm").GetComponent<TypogenicText>();
			m_btAccept = transform.Find("bt_accept").GetComponent<HudInput>();
			m_btShortCut = transform.Find("bt_shortcut").GetComponent<HudInput>();
			m_guage = transform.Find("LVbg").GetComponent<Guage>();
			m_goRecieved = transform.Find("text_recieved").gameObject;
		}
		if(nQuestType == 0){
			m_strMode = "gdq_events";
		}
		if(nQuestType == 1){
			m_strMode = "gwq_events";
		}

		m_btAccept.Hide();
		m_btShortCut.Hide();
		m_btShortCut.SetMouseUpCallback(OnShortCut);
		m_guage.gameObject.SetActive(true);
		textQuestName.Text = jsDat["title"].ToString();
		textQuestTag.Text = jsDat["desc"].ToString();

		m_rewardID = jsDat["gift_id"].ToString();
		m_nRewardType1 = int.Parse(jsDat["reward_id1"].ToString());
		m_nRewardType2 = int.Parse(jsDat["reward_id2"].ToString());
		m_strRewardType1 = jsDat["reward_type1"].ToString();
		m_strRewardType2 = jsDat["reward_type2"].ToString();
		//道具
		m_strItemId1 = jsDat["id1"].ToString();
		m_strItemId2 = jsDat["id2"].ToString();
		CheckIconType(m_nRewardType1,m_sprItemIcon1,m_strItemId1);
		textRewardCon1.Text = jsDat["con1"].ToString();
		// If con1 is not numeric, TryParse sets the count to 0, but the raw text is still
		// displayed.
		int.TryParse(textRewardCon1.Text,out m_nNumItm1);
		if(IsHaveTwoReward()){
			goReward2.SetActive(true);
			CheckIconType(m_nRewardType2,m_sprItemIcon2,m_strItemId2);
			textRewardCon2.Text = jsDat["con2"].ToString();
			int.TryParse(textRewardCon2.Text,out m_nNumItm2);
		}else{
			goReward2.SetActive(false);
		}

		// If a field is missing or fails to parse, the exception is swallowed. The fields parsed
		// before the failure keep their new values, and the rest keep their defaults. For example,
		// with no check_mission at all, the gauge reads 0 of 1, status stays 0, and isReceived
		// keeps whatever a previous Init left.
		LitJson.JsonData checkMission = jsDat["check_mission"];
		int nCurrent_mision = 0;
		int nMax_mission = 1;
		int nStatus = 0;
		try{
			nCurrent_mision = int.Parse(checkMission["current_mision"].ToString());
			nMax_mission = int.Parse(checkMission["max_mission"].ToString());
			nStatus = int.Parse(checkMission["status"].ToString());
			isReceived = bool.Parse (checkMission["is_recieved"].ToString());
		}catch(System.Exception){}
			
		m_goRecieved.SetActive(false);
		// Status 0 shows the gauge and may offer a shortcut. Any other status hides the gauge and
		// shows either the received marker or the claim button.
		if(nStatus == 0){
			m_btAccept.Hide();
			m_guage.gameObject.SetActive(true);
			if(GameUtil.JsonDataContainsKey(jsDat,"shortcut")){
				m_jsShortCut = jsDat["shortcut"];
				if(m_jsShortCut != null){
					m_btShortCut.Show();

					//先關閉
					m_btShortCut.m_bEnable = false;
					GameUtil.UpdateBtnSelected(m_btShortCut , GameUtil.colorDisable);
					// An "adv" shortcut is enabled only when the stage for map_id is enabled and
					// the current team has a character. Any other zone needs map "70" passed plus
					// a character in the team.
					if(m_jsShortCut["zone"].ToString().Equals("adv")){
						GameStage game = HeroDataBase.GetGameStageFromMapID(int.Parse(m_jsShortCut["map_id"].ToString()));
						if(game.IsEnable() && !GamePlay.IsNoCharInCurrentTeam()){
							m_btShortCut.m_bEnable = true;
							GameUtil.UpdateBtnSelected(m_btShortCut , Color.white);
						}
					}else{
						if(GamePlay.data.Player.IsPassedMap("70") && !GamePlay.IsNoCharInCurrentTeam()){
							m_btShortCut.m_bEnable = true;
							GameUtil.UpdateBtnSelected(m_btShortCut , Color.white);
						}
					}
				}
			}
		}else{
			if(isReceived){
				m_goRecieved.SetActive(true);
				m_btAccept.Hide();
				m_guage.gameObject.SetActive(false);
			}else{
				m_btAccept.Show();
				m_guage.gameObject.SetActive(false);
			}

		}
		// The gauge values are set on every path, even when the gauge has just been hidden.
		m_guage.SetValue(nCurrent_mision,nMax_mission,0);
		m_guage.ShowImidiate();
		m_actRefreashListCB = RefreashListCB;

	}
	/// <summary>
	/// A second reward exists when reward_id2 is 1 or more. Zero or a negative value hides the
	/// second slot.
	/// </summary>
	bool IsHaveTwoReward(){
		return m_nRewardType2 >= 1;
	}
	/// <summary>
	/// Picks a sprite and scale for a numeric reward type. A type not handled here, such as 1,
	/// leaves whatever sprite and scale the renderer already had, which matters when rows are
	/// reused.
	/// </summary>
	void CheckIconType(int nRewardType , SpriteRenderer sprItemIcon , string id){
		//道具
		if(nRewardType == 2){
			sprItemIcon.sprite = HeroDataBase.Item(id).GetItemSprite();
			sprItemIcon.transform.localScale = new Vector3(0.65f , 0.65f , 0.65f);
		}
		//角色
		if(nRewardType == 3){
			string strHeroName = "he"+id;
			sprItemIcon.sprite = HeroDataBase.CharData(strHeroName).GetCharIcon();
			sprItemIcon.transform.localScale = new Vector3(0.5f , 0.5f , 0.5f);
		}
		//鑽石
		if(nRewardType == 5){
			// GameObject.Find only returns active objects, so the special_item sprites must be
			// active in the scene at that path.
			sprItemIcon.sprite   = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(0.8f , 0.8f , 0.8f);
		}
		//金幣
		if(nRewardType == 4){
			sprItemIcon.sprite   = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(0.8f , 0.8f , 0.8f);
		}
		//體力
		if(nRewardType == 6){
			sprItemIcon.sprite   = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(0.8f , 0.8f , 0.8f);
		}
		//代幣
		if(nRewardType == 7){
			sprItemIcon.sprite   = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(0.8f , 0.8f , 0.8f);
		}
		//公會點數
		if(nRewardType == 18){
			sprItemIcon.sprite   = GameObject.Find("special_item/my_guild_point").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(1.25f , 1.25f , 1.25f);
		}
		if(nRewardType == 17){
			sprItemIcon.sprite   = GameObject.Find("special_item/guild_point").GetComponent<SpriteRenderer>().sprite;
			sprItemIcon.transform.localScale = new Vector3(1.25f , 1.25f , 1.25f);
		}
	}
	/// <summary>
	/// For the "adv" zone, the character cache is cleared, the zone and stage ids are worked out
	/// from the map id, and the retry flag is set before fading to the area map. Any other zone
	/// fades to the underworld scene.
	/// </summary>
	void OnShortCut(GameObject go){
		if(m_jsShortCut["zone"].ToString().Equals("adv")){
			int nMapID = int.Parse(m_jsShortCut["map_id"].ToString());
			ScenePrepareS.ClearCacheChar();
			HeroDataBase.CalZoneIDMapIDStageIDFromMapID(nMapID);
			SceneAreaMap.s_bRetry = true;
			SceneManage.SetNextSceneNameFade("SceneAreaMap");
		}else{
			SceneManage.SetNextSceneNameFade("SceneUnderworld");
		}
	}
	/// <summary>
	/// With status "1", the save data is applied first, then the first reward display is built.
	/// Nothing further happens for a successful call that returns any other status.
	/// </summary>
	void CBClaimReward(bool bAccess , string strResult){
		if(bAccess){
			LitJson.JsonReader reader = new LitJson.JsonReader(strResult);
			LitJson.JsonData jsBase = LitJson.JsonMapper.ToObject(reader);
			if(jsBase["status"].ToString() == "1"){
				LitJson.JsonData js = jsBase["data"];
				GamePlay.data.UpdateGameSave(js);
				GameObject itmRes = (GameObject)Resources.Load("UI/itemPlay/itemDisplayEffect");
				GuildQuestBox.m_ItmShow = Instantiate(itmRes, new Vector3(0f,0f,-12f), Quaternion.identity) as GameObject;
				CraftItemDisplay itmCD = GuildQuestBox.m_ItmShow.GetComponent<CraftItemDisplay>();
				itmCD.SetItemData(m_strRewardType1 , m_strItemId1 , m_nNumItm1);
				//第二個
				if(IsHaveTwoReward()){
					// With two rewards, pressing OK on the first display builds the second through
					// ShowSecond. The list refresh runs only after the last display.
					itmCD.m_cbOK = ShowSecond;
				}else{
					itmCD.m_cbOK = m_actRefreashListCB;
				}
				// Leaving the display inactive is what makes a bar's Update, which checks for a
				// non-null but inactive display, start WaitLoadReallyDone.
				GuildQuestBox.m_ItmShow.SetActive(false);
			}
		}else{
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR") , GameUtil.TEXT("alert_access_server_fail") , null , "UI_12" );
		}
	}
	/// <summary>
	/// Waits, frame by frame, until the scene loading flag and any pending service call are clear,
	/// then one more frame. Simulate(0) resets the particles before the object is activated and
	/// played.
	/// </summary>
	IEnumerator WaitLoadReallyDone(){
		while(SceneManage.m_bShowLoaing || CallService.Use(this).IsLoading()){
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		GuildQuestBox.m_ItmShow.GetComponentInChildren<ParticleSystem>().Simulate(0);
		GuildQuestBox.m_ItmShow.SetActive(true);
		GuildQuestBox.m_ItmShow.GetComponentInChildren<ParticleSystem>().Play();
	}
	/// <summary>
	/// Replaces the static reference with a new display for the second reward. The same
	/// inactive-then-reveal path in Update then shows it.
	/// </summary>
	void ShowSecond(){
		GameObject itmRes = (GameObject)Resources.Load("UI/itemPlay/itemDisplayEffect");
		GuildQuestBox.m_ItmShow = Instantiate(itmRes, new Vector3(0f,0f,-12f), Quaternion.identity) as GameObject;
		CraftItemDisplay itmCD = GuildQuestBox.m_ItmShow.GetComponent<CraftItemDisplay>();
		itmCD.SetItemData(m_strRewardType2 , m_strItemId2 , m_nNumItm2);
		itmCD.m_cbOK = m_actRefreashListCB;
		GuildQuestBox.m_ItmShow.SetActive(false);
	}

}

public partial class GuildQuestBox:GameListView{
	public GuildQuestBox(){}

	/// <summary>
	/// Slot 0 is the daily button and slot 1 the weekly button, matching the m_nQuestType values.
	/// m_ItmShow is reset so a display left over from before does not block claim polling.
	/// m_bSubStartDone is set last because UpdateGuildQuestList waits on it.
	/// </summary>
	protected override void SubStart(){
		int nCount = transform.Find("bottom_bar").childCount;
		m_btType = new HudInput[nCount];

		//任務類型
		m_btType[0] = transform.Find("bottom_bar/bt_guild_daily").GetComponent<HudInput>();
		m_btType[0].SetMouseUpCallback(OnClickChangeMode);
		
		m_btType[1] = transform.Find("bottom_bar/bt_guild_weekly").GetComponent<HudInput>();
		m_btType[1].SetMouseUpCallback(OnClickChangeMode);

		m_ItmShow = null;
		m_bSubStartDone = true;
	}
	public override void UpdateListItem( GameListItem goList ){
		// Rows whose index is outside the current data count are hidden, so pooled rows past the
		// end of the list stay invisible.
		if( goList.ItemId >= m_nDataCount || goList.ItemId < 0){
			goList.gameObject.SetActive(false);
		}else{
			goList.gameObject.SetActive(true);
			// The quest type picks which cached list feeds the row. RefreashListCB is passed so
			// that finishing a claim triggers a fresh fetch.
			if(m_nQuestType == 0){
				goList.GetComponent<GuildQuestBar>().Init(m_jsQuestDailyList[goList.ItemId] , m_nQuestType , RefreashListCB);
			}else if( m_nQuestType == 1){
				goList.GetComponent<GuildQuestBar>().Init(m_jsQuestWeeklyList[goList.ItemId] , m_nQuestType , RefreashListCB);
			}
		}
	}
	public override GameObject GetListItem(){
		GameObject goList = (GameObject)Instantiate ( Resources.Load ( "UI/guild/guild_quest_bar" ) );
		return goList;
	}
	void Update () {
	
	}
	/// <summary>
	/// Clicking the type already selected does nothing. Otherwise the scroll position is reset, but
	/// only after SubStart has finished, and the list is rebuilt.
	/// </summary>
	void OnClickChangeMode( GameObject gObj ){
		if( gObj == m_btType[0].gameObject){
			if( m_nQuestType != 0 ){
				m_nQuestType = 0;
				if(m_bSubStartDone)
				m_Drag.SetStart();
				StartCoroutine(UpdateGuildQuestList());
			}
		}else if( gObj == m_btType[1].gameObject){
			if( m_nQuestType != 1 ){
				m_nQuestType = 1;
				if(m_bSubStartDone)
				m_Drag.SetStart();
				StartCoroutine(UpdateGuildQuestList());
			}
		}
	}
	void UpdateButtonTypeSelected( ){
		for(int i=0; i<m_btType.Length; i++){
			// The selected type's button is drawn white. The others are dimmed to 0.6 gray at 0.6
			// alpha.
			if( m_nQuestType == i ){
				GameUtil.UpdateBtnSelected( m_btType[i].gameObject , Color.white , false );
			}else{
				GameUtil.UpdateBtnSelected( m_btType[i].gameObject , new Color( 0.6f , 0.6f , 0.6f , 0.6f ) , false );
			}
		}
	}

	/// <summary>
	/// 重新依據狀態生出List
	/// </summary>
	public IEnumerator UpdateGuildQuestList( ){
		// Waits until SubStart has filled m_btType, which UpdateButtonTypeSelected reads.
		while(!m_bSubStartDone){
			yield return new WaitForEndOfFrame();
		}
		if(m_nQuestType == 0){
			m_nDataCount = m_jsQuestDailyList.Count ;

		}else if( m_nQuestType == 1){
			m_nDataCount = m_jsQuestWeeklyList.Count ;
		}else{
			// A type other than 0 or 1 gives an empty list.
			m_nDataCount = 0;
		}

		m_fOffsetY = 0.1f;
		m_nNumColInRow = 1;
		UpdateButtonTypeSelected();	
		InitItem(true);
	}
	void RefreashListCB( ){
		CheckUpdateQuestList(true);
	}
	/// <summary>
	/// With no JSON, the lists are fetched from the server and rebuilt in CBGetGuildQuestDone. With
	/// JSON, the same parsing is applied directly. Both paths expect daily.list and weekly.list,
	/// and a missing "myinfo" resets the player's guild info.
	/// </summary>
	public void CheckUpdateQuestList(bool bForceStart=false , LitJson.JsonData js = null){
		if(bForceStart){
			if(m_bSubStartDone)
				m_Drag.SetStart();
		}
			
		if(js==null){
			CallService.Use(this).GuildQuestList(CBGetGuildQuestDone);
		}else{
			m_jsQuestDailyList = js["daily"]["list"];
			m_jsQuestWeeklyList = js["weekly"]["list"];
			if(GameUtil.JsonDataContainsKey(js , "myinfo")){
				LitJson.JsonData myinfo = js["myinfo"];
				GamePlay.data.Player.UpdateMyGuildInfo(myinfo);
			}else{
				GamePlay.data.Player.ResetMyGuildInfo();
			}
			StartCoroutine(UpdateGuildQuestList( ));
		}
	}
	/// <summary>
	/// A failed call shows an error box. A successful call with a status other than "1" does
	/// nothing, so the old lists stay in place.
	/// </summary>
	void CBGetGuildQuestDone(bool bAccess , string result){
		if(bAccess){
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData js = LitJson.JsonMapper.ToObject(reader);
			if(js["status"].ToString() == "1"){
				LitJson.JsonData data = js["data"];
				m_jsQuestDailyList = data["daily"]["list"];
				m_jsQuestWeeklyList = data["weekly"]["list"];
				if(GameUtil.JsonDataContainsKey(data , "myinfo")){
					LitJson.JsonData myinfo = data["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(myinfo);
				}else{
					GamePlay.data.Player.ResetMyGuildInfo();
				}
				StartCoroutine(UpdateGuildQuestList( ));
			}
		}else{
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR") , GameUtil.TEXT("alert_access_server_fail") , null , "UI_12" );
		}
	}
}
