/*
 * Shows one pending request to join a guild as a list row and lets the viewer accept or deny it.
 * InitData caches child components on first use and fills in the requester's avatar, name, level
 * and last-login text. The hero block is shown only when the "hff" entry is present. The accept
 * and deny buttons are wired once by BtInit and send the stored guild id and request id to the
 * server. CBLoadDone parses the reply and passes its "data" section to the callback saved by
 * InitData, so InitData has to run before any button press.
 */
using UnityEngine;

public partial class GuildRequestBar : GameListItem
{
	
	void Start () {
		// BtInit only looks up and wires a button whose field is still null, so calling it here
		// and again from InitData registers each mouse-up callback once, whichever call comes
		// first.
		BtInit( );
	}
	void Update () {
		
	}
	/// <summary>
	/// The JSON needs pic_id, fbid, dn, lv, last_connect and request_id. pic_id and request_id go
	/// through int.Parse, so a non-numeric value throws and leaves the row partly filled.
	/// </summary>
	public void InitData(LitJson.JsonData jsDat , int nGuildId , System.Action<int , LitJson.JsonData> RefreashListCB){
		m_jsData = jsDat;
		m_nGuildId = nGuildId;
		BtInit( );
		LitJson.JsonData charDat = m_jsData["hff"];
		// textName marks whether the lookups below have run, because all six fields are assigned
		// together in this one block.
		if(textName == null){
			textName = transform.Find("player_info/text_name").GetComponent<TextMesh>(); 
			textLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>(); 
			textLoginTime = transform.Find("player_info/text_login_time").GetComponent<TypogenicText>(); 
			textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>(); 
			m_starShow = transform.Find("hero_info/star").GetComponent<StarShow>();
			m_avatar = transform.Find("player_info/icon").GetComponent<UserAvatar>();
		}
		m_avatar.m_avatarId = int.Parse(m_jsData["pic_id"].ToString());
		m_avatar.strUrl = m_jsData["fbid"].ToString();
		m_avatar.ShowPic();

		textName.text = m_jsData["dn"].ToString();

		textLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_jsData["lv"].ToString();
		textLoginTime.Text = GameUtil.TEXT("last_login" , m_jsData["last_connect"].ToString() );

		string str_hid = "0";
		//無出站角色
		int nExp = 0;
		if(charDat!=null){
			transform.Find("hero_info").gameObject.SetActive(true);
			str_hid = charDat["hid"].ToString();
			nExp = int.Parse(charDat["exp"].ToString());
			LitJson.JsonData jlskill = charDat["sk"];
			LitJson.JsonData jleuip = charDat["eq"];
			
			GameCharacterData cd = HeroDataBase.CharData("he"+str_hid) ;
			textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>(); 
			// The level shown is one above what GetLevel returns, so a GetLevel result of 0 is
			// displayed as level 1.
			textHeroLevel.Text = GameUtil.TEXT("heroes_detail_level")+ " "+(cd.GetLevel(nExp)+1);
			transform.Find("hero_info/icon").GetComponent<SpriteRenderer>().sprite = cd.GetCharIcon();
			transform.Find("hero_info/element").GetComponent<SpriteRenderer>().sprite = cd.GetElementIcon();
			// Rank names map to 1 through 6 stars in the order listed. A rank not in the list
			// keeps the default of one star.
			int nCharRank = 1;
			if(cd.Rank.Equals("common")){nCharRank = 1;}
			if(cd.Rank.Equals("basic")){nCharRank = 2;}
			if(cd.Rank.Equals("special")){nCharRank = 3;}
			if(cd.Rank.Equals("rare")){nCharRank = 4;}
			if(cd.Rank.Equals("legend")){nCharRank = 5;}
			if(cd.Rank.Equals("mega")){nCharRank = 6;}
			m_starShow.ShowStar(nCharRank);
		}else{
			transform.Find("hero_info").gameObject.SetActive(false);
		}
		// A guild position of 0 hides both buttons, and any other value shows them.
		if(GamePlay.data.Player.MyGuildPos == 0){
			transform.Find("bt_del").gameObject.SetActive(false);
			transform.Find("bt_add").gameObject.SetActive(false);
		}else{
			transform.Find("bt_del").gameObject.SetActive(true);
			transform.Find("bt_add").gameObject.SetActive(true);
		}
		
		m_nRequestId = int.Parse(m_jsData["request_id"].ToString());
		m_actRefreashListCB = RefreashListCB;
	}
	void BtInit(){
		if(m_btAdd == null){
			m_btAdd = transform.Find("bt_add").GetComponent<HudInput>();
			m_btAdd.SetMouseUpCallback(OnAddButtonClick);
		}
		if(m_btDel == null){
			m_btDel = transform.Find("bt_del").GetComponent<HudInput>();
			m_btDel.SetMouseUpCallback(OnDelButtonClick);
		}
	}
	void OnAddButtonClick(GameObject go){
		CallService.Use(this).AcceptGuildRequest(CBLoadDone ,m_nGuildId , m_nRequestId);

	}
	void OnDelButtonClick(GameObject go){
		CallService.Use(this).DenyGuildRequest(CBLoadDone , m_nGuildId , m_nRequestId);

	}

	/// <summary>
	/// If the call fails, an error box is shown. If the call succeeds but the status is not "1",
	/// nothing happens. A false req_accept shows an error, but the list callback still runs with
	/// the returned data.
	/// </summary>
	void CBLoadDone(bool bAccess , string result){
		if(bAccess){
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData js = LitJson.JsonMapper.ToObject(reader);

			if(js["status"].ToString() == "1"){
				LitJson.JsonData data = js["data"];
				if(GameUtil.JsonDataContainsKey(data , "req_accept")){
					bool bReqAccept = bool.Parse( data["req_accept"].ToString() );
					if(!bReqAccept){
						GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR") , GameUtil.TEXT("request_already_have_guild") , null , "UI_12" );
					}
				}
				if( m_actRefreashListCB != null){
					m_actRefreashListCB(m_nGuildId , data);
				}
			}
		}else{
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR") , GameUtil.TEXT("alert_access_server_fail") , null , "UI_12" );
		}
	}
}
