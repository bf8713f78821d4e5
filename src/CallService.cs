using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using CI.HttpClient;
using Unity.IO.Compression;
using Facebook.Unity;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using CodeStage.AntiCheat.ObscuredTypes;

public class CallService
{
	public delegate void ServiceDone(bool access, string result);

	internal static bool m_bNeedEncryption = true;
	internal static string m_strPublisher = "brivania";

	internal static string m_strServer = "sea";
	
	internal static string s_strUseId = string.Empty;
	string m_strData = string.Empty;
	bool m_isLoading = false;
	string m_strError = string.Empty;
	public float m_secTimeOut = 40.0f;
	
	private float m_fSlowestSeq;
	private float m_fFastSeq = 40.0f;
	
	public static string m_strCurrentUrl;
	
	static CallService m_inst = null;

	string strApi = "https://api-main.example:4439/services_v1/";
	string m_strNotiApi = "https://api-main.example:4439/services/push_set.php";
	bool m_bError = false;
	static MonoBehaviour unitySystem = null;

	public CallService()
	{
	}
	
	public static string CheckInternetUrl()
	{
		return Use(null).strApi + "check_connection.php";
	}

	public static CallService Use(MonoBehaviour mb = null)
	{
		if (m_inst == null){
			m_inst = new CallService();
			m_inst.ChangeURLFromServer();
			ServicePointManager.ServerCertificateValidationCallback += (o, certificate, chain, errors) => errors == SslPolicyErrors.None;
		}

		if (unitySystem == null){
			GameObject objSystem = new GameObject();
			objSystem.name = "CallService";
			unitySystem = objSystem.AddComponent<CorutineManage>();
			UnityEngine.Object.DontDestroyOnLoad(objSystem);
		}
		
		return m_inst;
	}

	internal void ChangeURLFromServer()
	{
		if(m_strServer.Equals("jap"))
		{
			m_inst.strApi = "https://api-main.example:4439/services_v1/";
			m_inst.m_strNotiApi = "https://api-main.example:4439/services/push_set.php";
		}
		else if(m_strServer.Equals("thai"))
		{
			m_inst.strApi = "http://th-api.example/services_v1/";
			m_inst.m_strNotiApi = "http://th-api.example/services/push_set.php";
		}
		else if(m_strServer.Equals("sea"))
		{
			m_inst.strApi = "https://sea-api.example/services_v1/";
			m_inst.m_strNotiApi = "https://sea-api.example/services/push_set.php";
		}
		else if(m_strServer.Equals("thaidev"))
		{
			m_inst.strApi = "http://dev-api.example/services_v1/";
			m_inst.m_strNotiApi = "http://dev-api.example/services/push_set.php";
		}
		else if(m_strServer.Equals("usa"))
		{
			CallService.m_strPublisher = "tango";
			m_inst.strApi = "http://us-west-a.example/services_v1/";
			m_inst.m_strNotiApi = "http://us-west-a.example/services/push_set.php";
		}
		else if(m_strServer.Equals("gdc"))
		{
			m_strPublisher = "brivania";
			m_inst.strApi = "http://us-west-b.example/services_v1/";
			m_inst.m_strNotiApi = "http://us-west-b.example/services/push_set.php";
		}
		else if(m_strServer.Equals("us_1"))
		{
			m_strPublisher = "us_1";
			m_inst.strApi = "http://us-west-c.example/services_v1/";
			m_inst.m_strNotiApi = "http://us-west-c.example/services/push_set.php";
		}
		else if(m_strServer.Equals("america"))
		{
			m_inst.strApi = "http://us-apis.example/services_v1/";
			m_inst.m_strNotiApi = "http://us-apis.example/services/push_set.php";
		}
		else if(m_strServer.Equals("asia"))
		{
			m_inst.strApi = "http://asia-apis.example/services_v1/";
			m_inst.m_strNotiApi = "http://asia-apis.example/services/push_set.php";
		}
		else if(m_strServer.Equals("launch_thai"))
		{
			m_inst.strApi = "https://thai-apis.example/services_v1/";
			m_inst.m_strNotiApi = "https://thai-apis.example/services/push_set.php";
		}
		else if(m_strServer.Equals("chinese_dev"))
		{
			m_inst.strApi = "http://203.0.113.10:2139/services_v1/";
			m_inst.m_strNotiApi = "http://203.0.113.10:2139/services/push_set.php";
		}
		else if(m_strServer.Equals("global"))
		{
			m_inst.strApi = "http://203.0.113.10:3139/services_v1/";
			m_inst.m_strNotiApi = "http://203.0.113.10:3139/services/push_set.php";
		}
		else if(m_strServer.Equals("global_dev"))
		{
			m_inst.strApi = "http://global-dev-api.example/services_v1/";
			m_inst.m_strNotiApi = "http://global-dev-api.example/services/push_set.php";
		}
	}
	
	public string ERROR
	{
		get {
			return this.m_strError;
		}
	}
	
	public string DATA
	{
		get {
			return this.m_strData;
		}
	}
	
	public bool IsLoading()
	{
		return m_isLoading;
	}
	
	public bool IsError()
	{
		return m_bError;
	}
	
	private bool GameErrorControl( Action<bool, string> cbHandle, JsonData jsGameError, JsonData jsGameMsgError )
	{		
		string strKey = jsGameError.ToString();
		string strMsg = jsGameMsgError.ToString();
		if( strKey.Equals( "money_not_enough" ) ){
			GameUtil.ShowMessageBox( GameUtil.TEXT( "WARNING" ) , strMsg , () =>{Purchase.ShowPurchaseGold();} , "UI_12" );
			return true;
		}else if( strKey.Equals( "en_not_enough" ) ){
			GameUtil.ShowMessageBox( GameUtil.TEXT( "WARNING" ) , strMsg , () =>{Purchase.ShowRefillEnergy();} , "UI_12" );
			return true;
		}else if( strKey.Equals( "hero_slot_not_enough" ) ){
			GameUtil.ShowMessageBox( GameUtil.TEXT( "WARNING" ) , strMsg , () =>{Purchase.ShowPurchaseHeroSlot();} , "UI_12" );
			return true;
		}else if( strKey.Equals( "item_slot_not_enough" ) ){
			GameUtil.ShowMessageBox( GameUtil.TEXT( "WARNING" ) , strMsg , () =>{Purchase.ShowPurchaseItemSlot();} , "UI_12" );
			return true;
		}else if( strKey.Equals( "convert_diamond_not_enough" ) ){
			GameUtil.ShowMessageBox( GameUtil.TEXT( "WARNING" ) , strMsg , () =>{Purchase.ShowPurchaseDiamond();} , "UI_12" );
			return true;
		}else if( strKey.Equals( "friend_slot_not_enough" ) ){
			GameUtil.ShowMessageBox( GameUtil.TEXT( "WARNING" ) , strMsg , () =>{Purchase.ShowPurchaseFriendSlot();} , "UI_12" );
			return true;
		}else if( strKey.Equals( "max_en_not_enough" ) )
		{
			GameUtil.ShowMessageBox( GameUtil.TEXT( "WARNING" ) , strMsg , null , "UI_12" );
			return true;
		}else if( strKey.Equals( "not_have_guild" ) )
		{
			GameUtil.ShowMessageBox( GameUtil.TEXT( "WARNING" ) , strMsg , ()=>{ CallService.Use(null).GuildHome(SceneGuild.CBSeclectLandingDialog); } , "UI_12" );
			return true;
		}
		
		return false;
	}

	private bool ErrorControl( Action<bool, string> cbHandle, string strText )
	{
		JsonReader die = new JsonReader(strText);
		JsonData json = null;
		try{
			json = JsonMapper.ToObject( die );
			if( json[ "status" ].ToString().Equals( "0" ) )
			{
				m_bError = true;
				m_strError = json["friendly_msg_en"].ToString();
				string strLinkUpdate = string.Empty;
				if( GameUtil.JsonDataContainsKey( json , "force_update" ) ) {
					strLinkUpdate= json["force_update"].ToString();
				}

				if( !strLinkUpdate.Equals( string.Empty ) ) {
					GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR") , this.m_strError , () =>{ GameVersion.version.ForceUpdate( strLinkUpdate );  Application.Quit();} , "UI_12" );
				}
				else {
					bool bForceLogOut = bool.Parse(json["force_logout"].ToString());
					if( bForceLogOut ){
						GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR") , this.m_strError , ForceLogOut , "UI_12" );
					} else {
						if(json[ "error_code" ].ToString().Equals("14") == true)
						{
							if(cbHandle != null)
							{
								cbHandle( true , strText );
							}
						}
						else
						{
							GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR") , this.m_strError , () =>{ if(cbHandle != null)cbHandle( true , strText ); } , "UI_12" );
						}
					}
				}
				return true;
			}else if( json[ "status" ].ToString().Equals( "1" ) ) {
				JsonData jsData = json["data"];
				if( GameUtil.JsonDataContainsKey( jsData , "game_error" ) ) {
					if( GameErrorControl( cbHandle , jsData["game_error"] , json[ "friendly_msg_en" ]) )
						return true;
				}
			}
			return false;
		}catch( Exception) {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("Please try again"), ()=> {Retry();},"UI_12");
			return true;
		}
	}
	
	public void ForceLogOut( )
	{
		SceneManage.PlayBGMusic( string.Empty , true , 0 );
		SceneManage.ClearStatic();
		ScenePrepareS.ClearStatic();
		if( SceneManage.curScene != null && !SceneManage.curScene.m_SceneName.Equals("ScenePrepareS"))
		{
			ScenePrepareS.ClearCacheChar();
		}

		UserAvatar.m_bInitAvatar = false;
		SceneBattle.ClearStatic();
		StoryRuntime.ClearStory();

		ABLoader.UnloadAll( true );
		SceneSummon.ResetSaveSummonSatic();
		GuildJoinedDialog.ResetNumberGuildRequest();
		GamePlay.data.Player.ResetMyGuildInfo();

		ChatBox.s_nRoomTypeMode = 0;
		socketmanager.StartForceDisconnect();
		Resources.UnloadUnusedAssets();
		GC.Collect();
		GC.WaitForPendingFinalizers();
		
		SceneManage.SetNextSceneNameFade( "SceneSplash" );
	}

	string wwwRetryUrl = string.Empty;
	WWWForm wwwRetryForm = null;

	void Retry()
	{
		if( wwwRetryUrl == string.Empty || wwwRetryForm == null )
			return;
		unitySystem.StartCoroutine( this.WaitForRequestText( m_cbRetryHandle ) );
	}
	
	bool HttpERROR( HttpResponseMessage<string> r , System.Action acRetry , Action<bool, string> cbHandle )  {
		if( r.IsSuccessStatusCode )
			return false;

		if( (int)r.StatusCode == 500 ) {
				if( acRetry != null)
					acRetry();
		}
		else {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail") + " " + m_strError, ()=>{ if(cbHandle!=null)cbHandle(false, m_strError);} ,"UI_12");
		}
		return true;
	}
	
	float m_fTime = 0.0f;
	int nRequestMode = 0; // 0 static 1 service
	bool m_bTimeOut = false;
	Action<bool, string> m_cbRetryHandle = null;
	IEnumerator WaitForRequestText(Action<bool, string> cbHandle)
	{
		m_fTime = 0.0f;
		m_isLoading = true;
		nRequestMode = 1;
		m_bTimeOut = false;
		m_cbRetryHandle = cbHandle;

		DateTime jetzt = DateTime.Now;
		long startTick = jetzt.Ticks;
		m_strCurrentUrl = wwwRetryUrl;
		string strRetryUrl = wwwRetryUrl;
		WWWForm retryForm = wwwRetryForm;
		string strData = null;
		bool bFinish = false;
		HttpClient client = new HttpClient();
		ByteArrayContent byteArr = new ByteArrayContent(wwwRetryForm.data, "application/x-www-form-urlencoded");
		HttpResponseMessage<string> hRes = null;
		client.Post( new System.Uri(m_strCurrentUrl) , byteArr , (HttpResponseMessage<string> r) =>{
				strData = r.Data;
				hRes = r;
				r = null;
				bFinish = true;
			},
			(Action<UploadStatusMessage>)null
		);
		
		while (bFinish==false) {
			yield return new  WaitForEndOfFrame();
		}
		client.Abort();
		this.m_strData = strData;
		GC.Collect();
		GC.WaitForPendingFinalizers();

		if( HttpERROR( hRes , () => {wwwRetryUrl = strRetryUrl; wwwRetryForm = retryForm; unitySystem.StartCoroutine(WaitForRequestText(cbHandle));} , cbHandle))
		{

		}else{
			m_isLoading = false;
			wwwRetryUrl = string.Empty;
			wwwRetryForm = null;
			
			if(!ErrorControl(cbHandle, this.m_strData))
			{
				m_bError = false;
				hRes = null;

				if( m_bNeedEncryption ) {
					JsonReader jr = new JsonReader( this.m_strData );
					JsonData jsData = JsonMapper.ToObject( jr );
					
					if( GameUtil.JsonDataContainsKey( jsData , "data" ) && jsData["data"].IsString ) {
						string dataDe = GameEncryption.Decrypt( jsData["data"].ToString() );
						
						JsonReader jrData = new JsonReader( dataDe );
						JsonData jsDataData = JsonMapper.ToObject( jrData );
						
						jsData[ "data" ] = jsDataData;

						if( GameUtil.JsonDataContainsKey( jsDataData , "member"))
						{
							string strMem = jsDataData["member"].ToJson();
						}

						
						this.m_strData = jsData.ToJson();
					}
				}
				
				if( cbHandle != null )
					cbHandle( true , this.m_strData );
			}
		}
		
		DateTime jetzt2 = DateTime.Now;
		long endTick = jetzt2.Ticks;
		long dutationTick = ( endTick - startTick ) / TimeSpan.TicksPerMillisecond;
		float sec = dutationTick / 1000.0f;
		if( sec < m_fFastSeq )
			m_fFastSeq = sec;
		if( sec > m_fSlowestSeq)
			m_fSlowestSeq = sec;
		string strDbg = "sec = " + sec + " Fastest = " + m_fFastSeq + " Slowest = " + m_fSlowestSeq;
		SceneManage.m_strDBGServiceTime = strDbg;
	}
	
	IEnumerator WaitForRequestWWWText( Action<bool, string> cbHandle ) {
		m_fTime = 0.0f;
		m_isLoading = true;
		m_bTimeOut = false;
		m_cbRetryHandle = cbHandle;
		DateTime jetzt = DateTime.Now;
		long startTick = jetzt.Ticks;
		bool bFinish = false;
		m_strCurrentUrl = wwwRetryUrl;
		string strRetryUrl = wwwRetryUrl;
		WWWForm retryForm = wwwRetryForm;
		HttpClient client = new HttpClient();
		ByteArrayContent byteArr = new ByteArrayContent(wwwRetryForm.data, "application/x-www-form-urlencoded");
		HttpResponseMessage<string> hRes = null;
		client.Post( new System.Uri(m_strCurrentUrl) , byteArr , (HttpResponseMessage<string> r) =>{
				hRes = r;
				m_strData = r.Data;
				r = null;
				bFinish = true;
			},
			(Action<UploadStatusMessage>)null
		);
		
		while (bFinish==false) {
			yield return new  WaitForEndOfFrame();
		}
		client.Abort();
	
		if( HttpERROR( hRes , () => { wwwRetryUrl = strRetryUrl; wwwRetryForm = retryForm; unitySystem.StartCoroutine(this.WaitForRequestWWWText(cbHandle)); } , cbHandle))
		{

		}else{
			m_isLoading = false;
			wwwRetryUrl = string.Empty;
			wwwRetryForm = null;
			m_bError = false;
			hRes = null;
			if( cbHandle != null )
				cbHandle( true , this.m_strData );
		}

		DateTime jetzt2 = DateTime.Now;
		long endTick = jetzt2.Ticks;
		long dutationTick = ( endTick - startTick ) / TimeSpan.TicksPerMillisecond;
		float sec = dutationTick / 1000.0f;
		if( sec < m_fFastSeq )
			m_fFastSeq = sec;
		if( sec > m_fSlowestSeq)
			m_fSlowestSeq = sec;
		string strDbg = "sec = " + sec + " Fastest = " + m_fFastSeq + " Slowest = " + m_fSlowestSeq;
		SceneManage.m_strDBGServiceTime = strDbg;
	}

	string GetStringFromGzip( byte[] bytes )
	{
		string strUznized = string.Empty;
		using (Stream gzipStream = new MemoryStream(bytes)) {
			using (Stream memStreamUn = new MemoryStream())
			{
				using (GZipStream unZipper = new GZipStream(gzipStream, CompressionMode.Decompress)) {
					byte[] buffer = new byte[1024];
					try{
						int length;
						while ((length = unZipper.Read(buffer, 0, buffer.Length)) > 0) {
							memStreamUn.Write(buffer, 0, length);
						}
						byte[] bt2 = ( ( MemoryStream )memStreamUn).ToArray();
						memStreamUn.Flush();
						strUznized = Encoding.UTF8.GetString(bt2);
						bt2 = null;
					}catch(Exception){
						strUznized = Encoding.UTF8.GetString(bytes);
					}finally{
						buffer =null;
						bytes = null;
						memStreamUn.Close();
						unZipper.Close();
						gzipStream.Close();
						GC.Collect();
						GC.WaitForPendingFinalizers();
					}
				}
			}
		}
		return strUznized;
	}

	IEnumerator WaitForRequestStatic(Action<bool, string> cbHandle, bool bTextOnly)
	{
		nRequestMode = 0;
		m_fTime = 0.0f;
		m_isLoading = true;
		m_bTimeOut = false;
		m_cbRetryHandle = cbHandle;
		
		long startTick = DateTime.Now.Ticks;
		bool bFinish = false;
		bool bReceived = false;
		HttpClient client = new HttpClient();
		client.GetByteArray(new System.Uri(m_strCurrentUrl), HttpCompletionOption.AllResponseContent , ( HttpResponseMessage<byte[]> r )=>{ 
			if(r != null && r.Exception == null)
			{
				m_strData = GetStringFromGzip( r.Data );
				r = null;
				bReceived = true;
			}
			else
			{
				m_strData = string.Empty;
			}
			bFinish = true;
		});
		
		while (bFinish==false) {
			yield return new  WaitForEndOfFrame();
		}
		client.Abort();

		m_isLoading = false;
		wwwRetryUrl = string.Empty;
		wwwRetryForm = null;
		try{
			if( bTextOnly ) {
				if( cbHandle != null )
					cbHandle( bReceived , this.m_strData );
			}else{
				JsonReader jr = new JsonReader(this.m_strData);
				JsonData jsStatic = JsonMapper.ToObject( jr );
				jr.Close();
				if( jsStatic["status"].ToString().Equals("True")) {
					this.m_strData = jsStatic[ "data" ].ToJson();
					this.m_strError = string.Empty;
					this.m_bError = false;
					if( cbHandle != null )
						cbHandle( true , this.m_strData );
					this.m_strData = string.Empty;
				}else{
					this.m_bError = true;
					this.m_strError = jsStatic["friendly_msg_en"].ToString();
					bool bForceLogOut = bool.Parse( jsStatic["force_logout"].ToString() );
					
					string strLinkUpdate = string.Empty;
					string strTitle = string.Empty;

					if( GameUtil.JsonDataContainsKey( jsStatic , "force_update") ){
						strLinkUpdate = jsStatic["force_update"].ToString();
					}
					if( GameUtil.JsonDataContainsKey( jsStatic , "friendly_header") ){
						strTitle = jsStatic["friendly_header"].ToString();
					}
					if( !strLinkUpdate.Equals( string.Empty )) {
						if( strTitle == string.Empty ) {
							strTitle = GameUtil.TEXT("ERROR");
						}

						GameUtil.ShowMessageBox( strTitle , this.m_strError , () =>{GameVersion.version.ForceUpdate( strLinkUpdate );Application.Quit();} , "UI_12" );
					}else{

						if( strTitle == string.Empty ) {
							strTitle = GameUtil.TEXT("ERROR");
						}

						if( bForceLogOut ){
							GameUtil.ShowMessageBox( strTitle , this.m_strError , ForceLogOut , "UI_12" );
						}else {
							GameUtil.ShowMessageBox( strTitle , this.m_strError , ()=>{ if(cbHandle!=null)cbHandle(false, this.m_strError);} ,"UI_12");
						}
					}
				}
			}
		}catch(Exception)
		{
			this.m_strData = string.Empty;
			if( m_nRequestStaticRetryTime < 3 ) {
				unitySystem.StartCoroutine(this.WaitForRequestStatic(cbHandle ,bTextOnly));
				m_nRequestStaticRetryTime ++;
			}else {
				GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR") , GameUtil.TEXT("alert_download_unstable") , ForceLogOut , "UI_12");
			}
		}
	}

	static int m_nRequestStaticRetryTime =0;
	public void RequestStatic(Action<bool, string> cbAction , string url , bool bTextOnly = false)
	{
		m_bError = false;
		url +=  "?timestamp=" + DateTime.Now.Ticks;

		string url2 = System.Uri.EscapeUriString( url );

		Debug.Log( "RequestStatic : " + url2 );
	
		m_strCurrentUrl = url2;

		m_nRequestStaticRetryTime = 0;
		unitySystem.StartCoroutine(this.WaitForRequestStatic(cbAction ,bTextOnly));
	}

	public IEnumerator WaitRequestDirectly(Action<bool, string> cbAction , string urls ) {
		m_bError = false;
		nRequestMode = 0;
		m_fTime = 0.0f;
		m_isLoading = true;

		string strULRUse = urls +  "?timestamp=" + DateTime.Now.Ticks;
		string urlUse = System.Uri.EscapeUriString( strULRUse );
		m_strCurrentUrl = urlUse;

		bool bFinish = false;
		HttpClient client = new HttpClient();
		HttpResponseMessage<byte[]> res = null;
		client.GetByteArray(new System.Uri(m_strCurrentUrl), HttpCompletionOption.AllResponseContent , ( HttpResponseMessage<byte[]> r )=>{ 
			res = r;
			m_strData =  r.Data != null ? GetStringFromGzip( r.Data ) : string.Empty;
			r = null;
			bFinish = true;
		});
		
		while (bFinish==false) {
			yield return new  WaitForEndOfFrame();
		}
		client.Abort();

		if( res.IsSuccessStatusCode ) {
			res = null;
			cbAction( true , m_strData );
		}else if( (int)res.StatusCode == 500 ) {
			res = null;
			unitySystem.StartCoroutine( this.WaitRequestDirectly(cbAction , urls) );
		}
		else{
			cbAction( false , this.m_strData );
		}
		
		m_isLoading = false;
	}

	string meQueryString = "me?fields=id,first_name,last_name,gender,email,friends.limit(100).fields(first_name,id)";

	public void AddVersionHeader( WWWForm wForm )
	{
		JsonData json = new JsonData();
		
		string uuid = SystemInfo.deviceUniqueIdentifier;
		json["uuid"] = uuid;
		if( GamePlay.data.Player.PLAYERID != string.Empty )
			json["cmd_id"] = GamePlay.data.Player.PLAYERID + string.Empty + TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).Ticks;
		json["android_version"] = GameVersion.version.current_a_v();
		json["ios_version"] = GameVersion.version.current_i_v();
		json["api_version"] = (int)GameVersion.version.api_version;
		json["android_asset_version"] = (int)GameVersion.version.android_asset_version;
		json["ios_asset_version"] = (int)GameVersion.version.ios_asset_version;
		json["publisher_name"] = m_strPublisher;
		json["pid"] = GamePlay.data.Player.PLAYERID;
		json["lang"] = OptionSetting.GetCurLanguageCodeName();
		
		json["t"] = ( long )HeroDataBase.s_uIII;
		json["lumyai1"] = GamePlay.data.m_i > 0;
		json["lumyai3"] = (int)GamePlay.data.m_i;
		json["is_dev"] = 0;
		
		string jsonStr = json.ToJson();
		wForm.AddField( "version", jsonStr );
	}
	
	public bool UserRegisterGuest(Action<bool, string> cbAction, string displayName, string uuid, string gpsLat, string gpsLon)
	{
		m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "user_register_guest");
		JsonData json = new JsonData();
		displayName = displayName.Replace( "'" , "’" );
		json["display_name"] = displayName;
		json["uuid"] = uuid;
		json["device_name"] = GameUtil.DeviceName();
		json["create_gps_lat"] = gpsLat;
		json["create_gps_lon"] = gpsLon;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader(wForm);

		GetWWWwithForm( wForm );

		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool UserLoginToken(Action<bool, string> cbAction, string token)
	{
		m_fTime = 0.0f;
		m_isLoading = true;
		bool bOK = false;
		JsonData json = new JsonData();
		json["token"] = token;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "user_token");
		wForm.AddField("data", jsonStr);
		AddVersionHeader(wForm);
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	void GetWWWwithForm(string strPath, WWWForm formUse)
	{
		string strFull = strPath + "?timestamp=" + DateTime.Now.Ticks;
		string url = System.Uri.EscapeUriString( strFull );
		wwwRetryUrl = url;
		wwwRetryForm = formUse;
	}

	void GetWWWwithForm(WWWForm formUse)
	{
		 GetWWWwithForm( strApi , formUse );
	}
	
	public bool UserLoginUserID(Action<bool, string> cbAction, string userId)
	{
		m_fTime = 0.0f;
		m_isLoading = true;
		bool bOK = false;
		
		JsonData json = new JsonData();
		json["init_id"] = userId;
		json["device_name"] = GameUtil.DeviceName();
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "user_login_with_user_id");
		wForm.AddField("data", jsonStr);
		AddVersionHeader(wForm);
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public void RegisNoti(Action<bool, string> cbAction,  string userId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		WWWForm wForm = new WWWForm();
		wForm.AddField("deviceid", SystemInfo.deviceUniqueIdentifier );
		wForm.AddField("uid", userId);
		wForm.AddField("pushtoken", GameOption.STRNOTI_ID);
		
		string strTokenPlatform = "android";
		
#if UNITY_IPHONE && !UNITY_EDITOR
		strTokenPlatform = "ios";
#endif
		
		wForm.AddField("platform", strTokenPlatform);
		wForm.AddField("opennoti", GameOption.NOTI ? 1 : 0);
		wForm.AddField("bDev", 0);
		wForm.AddField("used_lang", "th");
		AddVersionHeader( wForm );
		GetWWWwithForm( m_strNotiApi ,wForm);
		
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestWWWText(cbAction));
		}
	}
	
	public void ManageTeam(Action<bool, string> cbAction, JsonData jsTeam)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["team"] = jsTeam;
		json["current_team"] = GamePlay.GetCurrentTeam().strCode;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "manage_team");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void UpdateCharacter(Action<bool, string> cbAction, JsonData jsChar )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["character"] = jsChar;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "update_character");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void UpdateAvatar(Action<bool, string> cbAction, string strId )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["pic_id"] = strId;
		
		string jsonStr = json.ToJson();

		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "update_pic");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void UpdatePassMap(
		Action<bool, string> cbAction, 
		string strFriend,
		string strMapId,
		string strWave,
		int nDiff,
		string strScore, 
		string strTeam, 
		JsonData jsCharAlive, 
		JsonData jsCharDead, 
		JsonData jsItemUse,
		string strSwitches = "")
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["map_id"] = strMapId;
		json["score_receive"] = strScore;
		json["team"] = strTeam.ToUpper(); // should be uppercase
		json["char_alive"] = jsCharAlive;
		json["char_dead"] = jsCharDead;
		json["item_used"] = jsItemUse;
		json["game_save"] = strSwitches;
		
		json["diff"] = string.Empty + nDiff;
		
		json["wave"] = strWave;
		json["log_id"] = GamePlay.data.m_strBattleLogId;
		//report
		HeroDataBase.MuskcehcChar();
		json["s_atkdamage"] = (int)HeroDataBase.s_AtkDamage;
		json["s_atkhits"] = (int)HeroDataBase.s_AtkHits;
		json["s_receivedamage"] = (int)HeroDataBase.s_ReceiveDamage;
		json["s_receivehits"] = (int)HeroDataBase.s_ReceiveHits;
		json["s_atkdamagewithfriend"] = (int)HeroDataBase.s_AtkDamageWithFriend;
		json["s_allatkdamageshow"] = (int)HeroDataBase.s_AllAtkDamageShow;
		json["s_friend"] = strFriend;
		
		json["time_stamp"] = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).Ticks;
		json["random_stamp"] = UnityEngine.Random.Range(0.0f , 10.0f);
		string jsonStr = json.ToJson();
		
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "adventure_map");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void ArenaEndBattle(	
		Action<bool, string> cbAction, 
		string strStatus, 
		string strBattleType, 
		JsonData jsOwner, 
		JsonData jsRival,
		string strArenaLogId = "")
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["status"] = strStatus;
		json["battle_type"] = strBattleType;
		json["owner_team"] = jsOwner;
		json["rival_team"] = jsRival;
		json["taunt_msg"] = GamePlay.data.Player.TAUNT.OffID;
		
		if( strArenaLogId.Equals( string.Empty ) == false )
		{
			json["arena_log_id"] = strArenaLogId;
		}
		
		HeroDataBase.MuskcehcChar();
		json["s_atkdamage"] = (int)HeroDataBase.s_AtkDamage;
		json["s_atkhits"] = (int)HeroDataBase.s_AtkHits;
		json["s_receivedamage"] = (int)HeroDataBase.s_ReceiveDamage;
		json["s_receivehits"] = (int)HeroDataBase.s_ReceiveHits;
		json["s_allatkdamageshow"] = (int)HeroDataBase.s_AllAtkDamageShow;
		
		json["time_stamp"] = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).Ticks;
		json["random_stamp"] = UnityEngine.Random.Range(0.0f , 10.0f);
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "save_arena");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void Summon(	
		Action<bool, string> cbAction, 
		string strSummonId,
		int nType = 0 )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["summon_id"] = strSummonId;
		json["summon_type"] = string.Empty + nType;
		
		string jsonStr = json.ToJson();
		
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "summon");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void ShowZodiacSummonList( Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;

		string jsonStr = json.ToJson();
		
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "zodiac_list");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void Evolution(	Action<bool, string> cbAction, string strBase )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["base_unit"] = strBase;
		
		string jsonStr = json.ToJson();
		
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "evo_unit");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void Fusion(	Action<bool, string> cbAction, string strBase, JsonData jsonIngre, string strType )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["base_unit"] = strBase;
		json["ingredient_unit"] = jsonIngre;
		json["type"] = strType;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "fuse_unit");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void SetBelt(
		Action<bool, string> cbAction,
		JsonData jsonBelt )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["belt"] = jsonBelt;
		
		string jsonStr = json.ToJson();
		
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "set_belt");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	
	public void SellItem(	Action<bool, string> cbAction, string strInvId, string strNum )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["invenitem_id"] = strInvId;
		json["con"] = strNum;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "sale_item");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void BuyItem( Action<bool, string> cbAction, string strItmId, string strNum , string strType = null)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["item_id"] = strItmId;
		json["con"] = strNum;
		if( strType != null )
			json["type"] = strType;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "buy_item");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void BuyItemBlackMarket( Action<bool, string> cbAction, string strItmId )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["item_id"] = strItmId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "buy_bkt");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void RefreshBlackMarket( Action<bool, string> cbAction )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "refresh_bkt");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void CheckCraftingSlot( Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "item_crafting");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void CheckCraftingSlotUseCurrentDiamonds( Action<bool, string> cbAction , int nSlotID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["slot_id"] = string.Empty + nSlotID;
		json["type"] = new JsonData("0");
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "claim_crafting");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void ClaimWithDiamonds( Action<bool, string> cbAction ,  int nSlotID )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["slot_id"] = string.Empty + nSlotID;
		json["type"] = new JsonData("5");
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "claim_crafting");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void UnlockCraftingSlot( Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "unlock_crafting");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void ClaimWhenDone( Action<bool, string> cbAction , int nSlotID )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["slot_id"] = string.Empty + nSlotID;
		json["type"] = new JsonData("6");
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "claim_crafting");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void CraftItem( Action<bool, string> cbAction, int strInvId, int nType = 0 )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["item_id"] = strInvId + string.Empty;
		json["type"] = nType + string.Empty;

		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "craft_item");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void Enhance( Action<bool, string> cbAction, string strInvId, int itmStoneID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["invenitem_id"] = "" + strInvId;
		json["item_id"] = string.Empty + itmStoneID;

		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "enhance_item");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void Purge( Action<bool, string> cbAction, string strInvId )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["invenitem_id"] = strInvId;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "purge_enhance");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public bool GetGift(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "gift_box");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool Matching(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "matching_arena");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public void ArenaHistory(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "arena_history");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void ArenaRank(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "arena_rank");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void ArenaReward(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "arena_reward");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void ArenaHallOfFame(int nYear, Action<bool, string> cbAction )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["year"] = string.Empty + nYear;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "hall_of_fame");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public bool GetAchievement(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "get_all_event");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool ClaimReward( string strGift , string strType , Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "craim_reward");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["gift_id"] = strGift;
		json["event_type"] = strType;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool ClaimArenaBonus( Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "claim_arena_bonus");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	public bool ClaimStarTreasure(string strAreaId, string strDiff, string strState, Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "craim_bonus_item");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["area_id"] = strAreaId;
		json["difficulty"] = strDiff;
		json["state"] = strState;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool Raid(string strMapId, int nNumRaid , int nDifficulty, string [] strCharId, Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "raid");
		JsonData json = new JsonData();
		JsonData jsChar = new JsonData();
		for( int i = 0; i < strCharId.Length; i ++ ) {
			if( strCharId[i].Equals("0") || strCharId[i].Equals(string.Empty))
				continue;
			
			jsChar.Add(strCharId[i]);
		}
		json["token"] = GamePlay.data.Player.StrToken;
		json["map_id"] = strMapId;
		json["device_name"] = GameUtil.DeviceName();
		json["difficulty"] = string.Empty + nDifficulty;
		json["char_id"] = jsChar;

		json["con"] = nNumRaid;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool Battle(string strMapId, int nBP, string strFriendId, Action<bool, string> cbAction, int nDifficulty = 0 )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "battle");

		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["map_id"] = strMapId;
		json["device_name"] = GameUtil.DeviceName();
		json["difficulty"] = string.Empty + nDifficulty;

		json["fri_players_id"] = strFriendId;
		json["bp"] = nBP;
		HeroDataBase.MuskcehcChar();
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool BattleUnderWorld(string strMapId, int nBP, string strFriendId, Action<bool, string> cbAction )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "battle_underworld");
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["map_id"] = strMapId;
		json["device_name"] = GameUtil.DeviceName();

		json["fri_players_id"] = strFriendId;
		json["bp"] = nBP;
		HeroDataBase.MuskcehcChar();
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool BattleZodiac(string strMapId, int nBP, string strFriendId, Action<bool, string> cbAction )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "battle_zodiac");
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["map_id"] = strMapId;
		json["device_name"] = GameUtil.DeviceName();
		
		json["fri_players_id"] = strFriendId;
		json["bp"] = nBP;
		HeroDataBase.MuskcehcChar();
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool FestRandChick(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "fest_rand_chick");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool GuildHome(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_home");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool GuildJoinList(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_join_list");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool SearchGuild( Action<bool, string> cbAction, string strSearchTerm)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_search");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["name"] = strSearchTerm;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool RequestToJoinGuild( Action<bool, string> cbAction, int nGuildId )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_request");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool CreateGuild( Action<bool, string> cbAction, string strGuildName, string strDesc, int nGuildEmblemId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_create");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["name"] = strGuildName;
		json["desc"] = strDesc;
		json["emblem_id"] = nGuildEmblemId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool GetGuildInfoList( Action<bool, string> cbAction, int nGuildId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_info_list");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool GetGuildInfo( Action<bool, string> cbAction, int nGuildId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_info");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool GetGuildMember( Action<bool, string> cbAction, int nGuildId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_member");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool EditGuildMessage( Action<bool, string> cbAction, int nGuildId, string strDesc)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_edit");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		json["desc"] = strDesc;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool LeaveGuild( Action<bool, string> cbAction, int nGuildId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_leave");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool GuildSetPosition( Action<bool , string > cbAction , int nGuildId , int nGuildPos , string strMemeberID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_set_position");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		json["position_id"] = nGuildPos;
		json["players_id"] = ( strMemeberID );
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool KickFromGuild( Action<bool, string> cbAction, int nGuildId, string strMemeberID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_kick");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		json["players_id"] = strMemeberID;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool GetGuildRequestList(Action<bool, string> cbAction, int nGuildId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_request_list");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool AcceptGuildRequest( Action<bool, string> cbAction, int nGuildId, int nInviteId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_request_accept");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		json["request_id"] = nInviteId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool DenyGuildRequest( Action<bool, string> cbAction, int nGuildId, int nInviteId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_request_deny");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		json["request_id"] = nInviteId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool GetGuildUpgradeInfo(Action<bool, string> cbAction, int nGuildId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_upgrade_info");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool SetGuildEmblem(Action<bool, string> cbAction, int nGuildId , int nEmblem_id)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_set_emblem");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		json["emblem_id"] = nEmblem_id;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool UpgradeGuild(Action<bool, string> cbAction, int nGuildId )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_upgrade");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool GuildQuestList(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_quest_list");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool GuildShop(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_shop");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;

		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool GuildArenaReward( Action<bool, string> cbAction )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_reward");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public void GuildArenaRank(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_rank");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void GuildBuffSet(Action<bool, string> cbAction, int nGuildId, JsonData jsonBuff)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		json["buff_list"] = jsonBuff;
		
		string jsonStr = json.ToJson();
		
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_buff_set");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void CheckGuildBypassUpkeep(Action<bool, string> cbAction, int nGuildId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		
		string jsonStr = json.ToJson();
		
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_check_tax_free");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void BuyGuildItemSlot(Action<bool, string> cbAction, int nGuildId , int nNum)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		json["num"] = nNum;
		
		string jsonStr = json.ToJson();
		
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_buy_slot");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void GuildSellItem(Action<bool, string> cbAction, int nGuildId, string strItemId , string nCon)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["guild_id"] = nGuildId;
		json["item_id"] = strItemId;
		json["con"] = nCon;
		
		string jsonStr = json.ToJson();
		
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_sell_item");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void GetGuildRequestNumber(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_request_number");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void GetGuildMyInfo(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_myinfo");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	public void GuildCheckIn(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;

		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "guild_checkin");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public bool CheckDoubleDiamond(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "check_dmd_pro");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	public bool OpenChest(Action<bool, string> cbAction, string strItemId , bool bMulti = false)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "open_chest");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["item_id"] = strItemId;
		json["multi"] = bMulti;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool ArenaBattle(string strRivalId, int nBP, Action<bool, string> cbAction, int nMode )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		if( nMode == 0 ){
			wForm.AddField("cmd", "arena_battle");
		}else{
			wForm.AddField("cmd", "arena_battle_dmd");
		}
		
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		json["rival_players_id"] = strRivalId;
		json["bp"] = nBP;
		HeroDataBase.MuskcehcChar();
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool StorySave( string strSave , Action<bool, string> cbAction) {
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		
		wForm.AddField("cmd", "game_save");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["game_save"] = strSave;
		
		json["time_stamp"] = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).Ticks;
		json["random_stamp"] = UnityEngine.Random.Range(0.0f , 10.0f);
		string jsonStr = json.ToJson();
		
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool RefillItem( Action<bool, string> cbAction , JsonData jsItem) {
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "refill_item");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["belt_invenid"] = jsItem;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool CheckVersion(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "check_version");
		JsonData json = new JsonData();
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool UnderWorldAreaList(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "underworld_area_lists");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool UnderWorldStageList(Action<bool, string> cbAction, string strAreaID , int nConfirm)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "underworld_stage_lists");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["area_id"] = strAreaID;
		json["confirm"] = nConfirm;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));

		return bOK;
	}

	public bool ZodiacAreaList(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "zodiac_area");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public bool ZodiacStageList(Action<bool, string> cbAction, string strAreaID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "zodiac_stage");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["area_id"] = strAreaID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );

		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public void SetToFriend(Action<bool, string> cbAction, string strCharID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["char_id"] = strCharID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "set_herolead_forfriend");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void RequestFriend(Action<bool, string> cbAction, string strFriendID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["friend_players_id"] = strFriendID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "request_friend");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void RequestFriendBYID(Action<bool, string> cbAction, string strFriendID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["friend_id"] = strFriendID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "request_friend_by_id");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void AcceptFriend(Action<bool, string> cbAction, string strCmd , string strFriendID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["request"] = strCmd;
		json["players_id"] = strFriendID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "accept_friend");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void SendInvited(Action<bool, string> cbAction, string[] strInvited)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		JsonData fids = new JsonData();
		for( int i = 0; i < strInvited.Length; i ++ ) {
			fids.Add( strInvited[i] );
		}
		json["fbid_list"] = fids;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "invite_friend");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void BattleRevive(Action<bool, string> cbAction, string strMapID, JsonData jsItemUse)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["map_id"] = strMapID;
		json["item_used"] = jsItemUse;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "battle_revive");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void BattleReviveAds(Action<bool, string> cbAction, string strMapID, JsonData jsItemUse)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["map_id"] = strMapID;
		json["item_used"] = jsItemUse;
		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "revive_by_ads");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void DeleteFriend(Action<bool, string> cbAction, string strFriendID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["players_id"] = strFriendID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "del_friend");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void SendPointToFriend(Action<bool, string> cbAction, string strFriendID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["friend_players_id"] = strFriendID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "send_social_point");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void SendPointToAll(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "send_social_all");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void SendEnergyToFriend(Action<bool, string> cbAction, string strFriendID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["friend_players_id"] = strFriendID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "send_bonus_en");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void SendEnergyToAll(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "send_bonus_en_all");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void VisitFriend(Action<bool, string> cbAction, string strFriendID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["pid"] = strFriendID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "visit_friend");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public bool SetTaunt(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "set_taunt");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["taunt_def"] = string.Empty + GamePlay.data.Player.TAUNT.DefID;
		json["taunt_off"] = string.Empty + GamePlay.data.Player.TAUNT.OffID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}

	public bool SetNationality(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		bool bOK = false;
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "update_nation");
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["nation_id"] = string.Empty + GamePlay.data.Player.NATIONALITYID;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		
		return bOK;
	}
	
	public void PurchaseDiamond(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["con"] = "1000";
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "purchase_diamond");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void RefillEnergy(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "diamond_convert_energy");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void FakePurchase( Action<bool, string> cbAction , string strShopId, string sType)
	{
	}
	
	public void VerifyInAppAndroid( Action<bool, string> cbAction, string respond, string signature)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		json["response_data"] = respond;
		json["signature"] = signature;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "verify_inapp_android");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void VerifyInAppIOS( Action<bool, string> cbAction, string respond, string strType)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		
		json["response_data"] = respond;
		json["type"] = strType;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "verify_inapp_ios");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void BuyCharSlot( Action<bool, string> cbAction, int nDiamondUse , string slotType )
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["slot_type"] = slotType;
		json["con"] = string.Empty + nDiamondUse;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "buy_slot");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void LockChar(Action<bool, string> cbAction, string strCharId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["char_id"] = strCharId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "set_lock_char_id");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void LockItem(Action<bool, string> cbAction, string strInvId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["invenitem_id"] = strInvId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "set_lock_invenitem_id");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void UnlockArcane(Action<bool, string> cbAction, string strArcaneID, string strType, JsonData jsTeam = null)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["arcane_id"] = strArcaneID;
		json["type"] = "" + strType;
		if( jsTeam != null )
		{
			json["team"] = jsTeam;
			json["current_team"] = GamePlay.GetCurrentTeam().strCode;
		}
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "unlock_arcane");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void BuyMoneyWithDiamonds(Action<bool, string> cbAction, string shopId)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["config_id"] = shopId;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "buy_money_with_dmd");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void MultiSellEq(Action<bool, string> cbAction, string strInvID)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["invenids"] = strInvID;

		
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "multi_sale_eq");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	
	public void WishingList(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "wishing_list");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void SpinReward( ObscuredUInt elapsed , Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["elapsed"] = (uint)elapsed;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "spin_reward");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void GetGold(Action<bool, string> cbAction, int nCon)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["token"] = GamePlay.data.Player.StrToken;
		json["con"] = string.Empty + nCon;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "diamond_convert_money");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void CheckBundlePro(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "check_bundle_pro");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
	public void FriendList(Action<bool, string> cbAction, string strFriendCmd)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;

		JsonData json = new JsonData();
		
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", strFriendCmd);
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}

	public void UpdateJustFinishQuest(Action<bool, string> cbAction)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		
		json["token"] = GamePlay.data.Player.StrToken;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "update_just_finish");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		if( cbAction != null )
		{
			unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
		}
	}
    public void UserConnectFacebook(Action<bool, string> cbAction, 
	            string token,
	            string fbid,
	            string email,
	            string firstname,
	            string lastname,
	            string gender,
				string strConfirm = "0")
    {
        this.m_isLoading = true;
        m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["fbid"] = fbid;
		json["token"] = token;
		json["email"] = email;
		json["firstname"] = firstname;
		json["lastname"] = lastname;
		json["gender"] = gender;
		json["confirm"] = strConfirm;
		string jsonStr = json.ToJson();

		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "user_connect_fb");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
    }

	public void UserLoginFacebook(Action<bool, string> cbAction, string fbid, string uuid)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["fbid"] = fbid;
		json["uuid"] = uuid;
		json["device_name"] = GameUtil.DeviceName();
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "user_login_with_fb");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
	}
	public void UserConnectBrivania(Action<bool, string> cbAction, string email, string password, string user_id)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["email"] = email;
		json["password"] = password;
		json["user_id"] = user_id;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "sync_with_brivania");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
	}

	public void UserConnectBrivaniaNew(Action<bool , string> cbAction , string user_id,string email, string pass, string cfmPass)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["user_id"] = user_id;
		json["email"] = email;
		json["password"] = pass;
		json["confirm_password"] = cfmPass;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "sync_with_newbrivania");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
	}
	
	
	public void UserLoginFun(Action<bool, string> cbAction, string fbid, string uuid)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		json["email"] = fbid;
		json["password"] = uuid;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );
		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "user_login_with_brivania");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
	}
	
	public void UserRegisFun(Action<bool, string> cbAction, string disName, string email, string pass, string cfmPass)
	{
		this.m_isLoading = true;
		m_fTime = 0.0f;
		JsonData json = new JsonData();
		disName = disName.Replace( "'" , "’" );
		json["display_name"] = disName;
		json["email"] = email;
		json["password"] = pass;
		json["confirm_password"] = cfmPass;
		string jsonStr = json.ToJson();
		jsonStr = GameEncryption.Encrypt( jsonStr );

		WWWForm wForm = new WWWForm();
		wForm.AddField("cmd", "user_register_brivania");
		wForm.AddField("data", jsonStr);
		AddVersionHeader( wForm );
		GetWWWwithForm( wForm );
		unitySystem.StartCoroutine(this.WaitForRequestText(cbAction));
	}
	
	Action<JsonData> m_acFinishFBLogIn = null;
	internal void FacebookLogIn(Action<JsonData> acFinishFBLogIn)
	{
		this.m_isLoading = true;
		this.m_acFinishFBLogIn = acFinishFBLogIn;
		this.InitFacebook();
	}
	void InitFacebook()
	{
		if (!FB.IsInitialized) {
			FB.Init(FacebookInitCallBack, OnHideUnity, null);
		} else {
			FB.ActivateApp();
			this.FacebookInitCallBack();
		}
		
	}
	
	void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown) {
			Time.timeScale = 0f;
		} else {
			Time.timeScale = 1f;
		}
	}

    private void FacebookInitCallBack()
    {
        List<string> perms = new List<string>(){"public_profile", "email", "user_friends"};
        FB.LogInWithReadPermissions (perms, this.FBAuthCallback);
    }
    
    private void FBAuthCallback( ILoginResult result)
    {
        if (FB.IsLoggedIn) {
            AccessToken aToken = AccessToken.CurrentAccessToken;
            
            FB.API(meQueryString, HttpMethod.GET, this.FBCallbackProfileInfo );
        } else {
			m_isLoading = false;
        }
    }
    
    private void FBCallbackProfileInfo(IResult result)
    {
       
        if (result.Error != null)
        {
			if( this.m_acFinishFBLogIn != null )
				m_acFinishFBLogIn( null );
        }
        else
        {
            JsonReader reader = new JsonReader(result.RawResult);
            JsonData jsReturn = JsonMapper.ToObject(reader);
            
			if( this.m_acFinishFBLogIn != null )
           		 m_acFinishFBLogIn( jsReturn );
        }
		m_acFinishFBLogIn = null;
		m_isLoading = false;
    }

	public static bool PrepareServerFrompPublisherCode(string strPublisherCode)
	{
		List<string> launch_thai = new List<string>();
		launch_thai.Add("echovhkg");
		launch_thai.Add("pantgch");
		launch_thai.Add("r2gamech");
		launch_thai.Add("swaymoch");
		launch_thai.Add("et2wtch");
		launch_thai.Add("xigamech");
		launch_thai.Add("6wavhkg");
		launch_thai.Add("adhjap");
		launch_thai.Add("plywthko");
		launch_thai.Add("destygaru");
		launch_thai.Add("brngrbko");

		List<string> lunch_america_eu = new List<string>();
		lunch_america_eu.Add("splgnus");
		lunch_america_eu.Add("yeggeus");
		lunch_america_eu.Add("frfyusl");
		lunch_america_eu.Add("gamuae");
		lunch_america_eu.Add("tltngus");
		lunch_america_eu.Add("thbsreus");
		lunch_america_eu.Add("rairmeus");
		lunch_america_eu.Add("crtivmus");
		lunch_america_eu.Add("itbfatn");
		lunch_america_eu.Add("pldgsfr");
		lunch_america_eu.Add("bsbgsuk");

		if (launch_thai.Contains(strPublisherCode)) {
			m_strPublisher = strPublisherCode;        
			m_strServer = "launch_thai";
			CallService.Use(null).ChangeURLFromServer();
			return true;
		}

		if (lunch_america_eu.Contains(strPublisherCode)) {
			m_strPublisher = strPublisherCode;        
			m_strServer = "launch_thai";
			CallService.Use(null).ChangeURLFromServer();
			return true;
		}

		CallService.Use(null).ChangeURLFromServer();

		return false;
	}

	public void CBServiceDone(bool access , string result) {
		if( access )
		{
			JsonReader jr = new JsonReader( result );
			JsonData js = JsonMapper.ToObject( jr );
			if( js["status"].ToString() == "1" )
			{
				JsonData jsData = js[ "data" ];
				GamePlay.data.UpdateGameSave( jsData );
			}
		}else{
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR") ,GameUtil.TEXT("alert_access_server_fail") , ()=>{ } ,"UI_12");
		}
	}
}
